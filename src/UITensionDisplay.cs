/*
 * A floating number showing how much tension went up, pinned to a point in the battle world.
 * Create places it under the battle scene root and picks the highlight style. It calls LateUpdate
 * once so the first frame is already in the right place. From then on, every LateUpdate projects
 * the point from the battle camera into UI space, so the number follows the camera.
 */
using UnityEngine;

/// <summary>
/// 上がったテンションの数字を、バトル上の位置から浮かべて出す.
/// </summary>
public class UITensionDisplay : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	Camera m_camera;
	Vector3 m_position;

	/// <summary>
	/// 弱点を突いた時は強調した表示にする. isMe は自分の攻撃による上昇.
	/// </summary>
	public static UITensionDisplay Create(int value, Vector3 position, Camera camera, bool physicalWeakness, bool attributeWeakness, bool isMe)
	{
		var display = PrefabCache.Instantiate<UITensionDisplay>("UI/Prefabs/TensionDisplay");
		display.transform.parent = BattleBase.sceneRoot;
		display.m_camera = camera;
		display.m_position = position;
		// Both weaknesses give "excellent", either one gives "good", and neither gives "normal".
		display.Init(value, physicalWeakness && attributeWeakness ? "excellent" : (physicalWeakness || attributeWeakness ? "good" : "normal"), isMe);
		display.LateUpdate();
		return display;
	}

	void Init(int value, string label, bool isMe)
	{
		m_layout.Load(m_layout.lwfName, false);
		// Moving the root movie back by half its width and height centres the animation on the
		// object's position.
		m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
		// 最後まで再生したら破棄
		m_layout.AddEventHandler("vanish", (m, b) => Destroy(gameObject));

		m_layout.GotoAndPlayMovie("_root", isMe ? "myself" : "other");
		m_layout.GotoAndPlayMovie("tension_type", label);
		m_layout.SetNumberMovie("_root.tension_counter", value);
	}

	void LateUpdate()
	{
		// バトルカメラの位置を UI カメラの位置に直す
		if (m_camera != null)
		{
			// The point goes from battle world to screen, then from screen to UI world. Only X and
			// Y are set, so the UI depth stays as it was.
			Utility.SetXY(transform, UICamera.instance.ScreenToWorldPoint(m_camera.WorldToScreenPoint(m_position)));
		}
	}
}
