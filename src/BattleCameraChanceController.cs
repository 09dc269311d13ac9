/*
 * Places the camera at the player's position, adds the position of an assigned transform and
 * copies that transform's rotation. It wakes only during the player's chance time, and only once
 * both the player and the transform are set.
 */
using UnityEngine;

[AddComponentMenu("Quest/BattleCamera/BattleCameraChanceController")]
public class BattleCameraChanceController : BattleCameraController
{
    #region constants and enums

    #endregion
    #region variables



    /// <summary>
    /// チャンスタイムの地面が見える限度角度.
    /// </summary>
    [SerializeField]
    float MinY;

    [SerializeField]
    float Distance;

    /// <summary>
    /// 地面だけを見たった時に限度角度を上げる.
    /// </summary>
    [SerializeField]
    float OverDistance;

    public float DeltaTime;

	[SerializeField]
	private float m_clipPlane;
	
	[SerializeField]
	private float m_farClipPlane;
	
	[SerializeField]
	private float m_fieldOfView;


	private Transform m_CameraPostion;
    #endregion
    #region properties
	private BattlePlayer _Player;

    #endregion
    #region public methods

    /// <summary>
    /// アクティブフラグ.
    /// </summary>
    public override bool WakeupCheck()
    {
        // Both SetPlayer and SetCameraPosition must have been called; if either is missing, the
        // controller stays asleep.
        return (_Player != null) && _Player.IsPlayerChanceTime() && m_CameraPostion != null;
    }

    #endregion
    #region MonoBehaviour methods

    void LateUpdate()
    {
        // A destroyed or cleared player disables the controller at once, and BattleCamera drops it
        // on its next selection pass.
        if (_Player == null) {
            enabled = false;
            return;
        }

        // 場所と角度を設定.
        _camTrans.position = _Player.transform.position;
        _camTrans.localPosition += m_CameraPostion.position;
        _camTrans.rotation = m_CameraPostion.rotation;
    }

#endregion

	public void SetPlayer(BattlePlayer player)
	{
		_Player = player;
	}
	public void SetCameraPosition(Transform posistionData)
	{
		this.m_CameraPostion = posistionData;
	}
}
