/*
 * Pops an equipment thumbnail over a battle-world position: it scales in from m_equipAppearScale
 * while fading to transparent, then destroys itself when the scale tween completes. Each frame it
 * projects the stored world point through the battle camera into UI space, so it follows camera
 * movement. The optional callback runs on destruction only while the owner object still exists.
 */
using UnityEngine;
using System;

public class EquipThumbApper : MonoBehaviour {
	[SerializeField] private EquipThumb m_equipAppearThumb;
	[SerializeField] private float		m_equipAppearScale;
	[SerializeField] private float		m_equipAppearTime;
	[SerializeField] private iTween.EaseType	m_equipAppearType;
	[SerializeField] private Vector3 m_offset;

	private Camera m_camera;
	private Vector3 m_position;
	private UnityEngine.Object m_owner;
	private Action m_callback;

	public static EquipThumbApper Create(EquipMaster equip, Vector3 position, UnityEngine.Object owner = null, Action callback = null) {
		EquipThumbApper equipApper = PrefabCache.Instantiate<EquipThumbApper>("Battle/EquipThumbApper");
		equipApper.m_equipAppearThumb.SetEquip(equip);
		equipApper.m_camera = BattleCamera.Instance.main_cam;
		equipApper.m_position = position;
		equipApper.m_owner = owner;
		equipApper.m_callback = callback;
		Utility.SetXY(equipApper.transform, position + equipApper.m_offset);
		return equipApper;
	}

	void Start () {
		m_equipAppearThumb.gameObject.SetActive(true);
		// Only the scale tween has an oncomplete, and it sets the object's lifetime; the color
		// tween runs for the same m_equipAppearTime with no completion handler.
		iTween.ScaleFrom(m_equipAppearThumb.gameObject, iTween.Hash( "scale", Vector3.one * m_equipAppearScale, "time", m_equipAppearTime, "easetype", m_equipAppearType, "oncomplete", "OnComplete", "oncompletetarget", gameObject));
		iTween.ColorTo(m_equipAppearThumb.gameObject, iTween.Hash( "color", new Color(1f, 1f, 1f, 0f), "time", m_equipAppearTime, "easetype", m_equipAppearType ));
	}
	
	void LateUpdate () {
		// The world point goes to screen pixels through the battle camera, then into UI world
		// space, and m_offset is added after the conversion.
		if (m_camera != null) {
			// バトルカメラの座標をUIカメラに変換
			Vector3 pos = UICamera.instance.ScreenToWorldPoint(m_camera.WorldToScreenPoint(m_position));
			Utility.SetXY(transform, pos + m_offset);
		}
	}

	void OnDestroy() {
		// Unity's null check on the owner is also true once the owner is destroyed, so the
		// callback is skipped if its owner is gone.
		if (m_owner != null && m_callback != null)
			m_callback();
	}

	void OnComplete() {
		GameObject.Destroy(gameObject);
	}
}
