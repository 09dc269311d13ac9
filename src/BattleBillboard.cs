using UnityEngine;

/// <summary>
/// Keeps a battle effect turned to the battle camera.
/// </summary>
public class BattleBillboard : MonoBehaviour
{
	void LateUpdate()
	{
		if (BattleCamera.Instance != null && BattleCamera.Instance.main_cam_trans != null) {
			transform.rotation = BattleCamera.Instance.main_cam_trans.rotation;
		}
	}
}
