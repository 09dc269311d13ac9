/*
 * Holds the lens, shake and touch-tuning values for a battle camera, and derives a position offset
 * and rotation from an optional point transform.
 */
using UnityEngine;

public class DefaultCameraParameter : MonoBehaviour
{
    public Transform point;
    public float NearClip = 2f;
    public float FarClip = 1000f;
    public float FieldOfView = 60f;
    public float xShakeRate = 0;
    public float xShakeSpeed = 0;
    public float yShakeRate = 0;
    public float yShakeSpeed = 0;
    public float zShakeRate = 0;
    public float zShakeSpeed = 0;

    public float RotGain = 0.8f;
    public float PosGain = 0.8f;
    public float FovGain = 0.8f;
    public float PinchRate = 1f;

    public float SwipeRate = -0.1f;

    public float SwipeRotxMax = 5;
    public float SwipeRotxMin = -50;
    public float SwipeRotyMax = 30;
    public float SwipeRotyMin = -30;

    public float FovMax = 20;
    public float FovMin = -30;

    public Vector3 Offset
    {
        // Offset and Rotate read the point's local values, so the point's parent sets their space;
        // with no point both are zero.
        get { return point ? point.localPosition : Vector3.zero; }
    }
    public Vector3 Rotate
    {
        get { return point ? point.localRotation.eulerAngles : Vector3.zero; }
    }
}
