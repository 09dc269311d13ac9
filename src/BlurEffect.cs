using UnityEngine;

/// <summary>
/// Blur image effect of the battle camera; boss actions turn it on and off by enabling it.
/// </summary>
public class BlurEffect : MonoBehaviour
{
}
