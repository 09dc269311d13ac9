/*
 * Drives one skill card in the battle command hand. It has the same drag, tension-lock and drop
 * flow as the attack card, but its back layout stays active and rests on an "off_bg" animation
 * instead of being hidden. Init loads the layouts and registers their handlers, so it has to run
 * before SetCard or UpdateTension. UpdateTension derives the lock from the card data and switches
 * between the gauge and the lit skill animations when the lock flips. UpdateBody recomputes tint,
 * scale and depth after each change.
 */
using System;
using UnityEngine;

public class UICommandSkill : UICard {
	[SerializeField] EquipThumb m_thumb;
	[SerializeField] LWFObjectEx m_layoutFront;
	[SerializeField] LWFObjectEx m_layoutBack;
	[SerializeField] UIGuage m_tensionGuage;
	/// <summary>
	/// True while totaltension is below the equipment's tension cost. It hides the lit frame and
	/// blocks canExec.
	/// </summary>
	bool m_tensionLock = false;
	
	[Header("ドラッグ制御")]
	[SerializeField] float m_holdingScale;
	[SerializeField] float m_holdingDepthOffset;
	UIDragger m_dragger;
	Action<UICommandSkill, bool, bool> m_dropCallback;

	float m_offsetZ;

	public Action pressCallback;

	protected override void Awake() {
		base.Awake();
		// Added to this GameObject, so the iTween.Stop in UpdateBody halts this card's own tweens.
		m_dragger = gameObject.AddComponent<UIDragger>();
		baseScale = 0.9f;
	}

	public override void Init(UIControl control) {
		m_layoutFront.Load(m_layoutFront.lwfName, false);
		m_layoutFront.AddEventHandler("end", (m, b) =>
			{ 
				m_layoutFront.gameObject.SetActive(false); 
			});
		m_layoutFront.AddEventHandler("vanish", (m, b) =>
			{ Clear(); });
		// Keeps the thumbnail, name, gauge and back layout at the front movie's alpha. It updates
		// the back layout once and stops its automatic updates.
		m_layoutFront.AddMovieEventHandler("dummy", null, null, null, null, (m) =>
			{
				Color color = Color.white;
				color.a = m.alpha;
				m_thumb.SetColor(color);
				m_skillName.color = color;
				m_tensionGuage.renderer.material.color = color;
				m_layoutBack.lwf.rootMovie.SetAlpha(m.alpha);
				m_layoutBack.UpdateLWF(0, int.MinValue, int.MinValue, false, false);
				m_layoutBack.enabled = false;
			}, null);
		m_layoutFront.gameObject.SetActive(false);
		m_layoutBack.Load(m_layoutBack.lwfName, false);
		// The back layout starts on its idle "off_bg" animation rather than being hidden.
		m_layoutBack.lwf.rootMovie.GotoAndPlay("off_bg");

		base.Init(control);
	}

	public override void Clear() {
		// 状態のリセット
		m_dragger.ResetPosition();
		base.Clear();
		m_thumb.Clear();
		m_tensionLock = false;
		m_tensionGuage.gameObject.SetActive(false);
		m_layoutFront.gameObject.SetActive(false);
		// Rewinds the back layout to "off_bg" and stops its updates. Clear does not hide it.
		m_layoutBack.lwf.Init();
		m_layoutBack.lwf.rootMovie.GotoAndPlay("off_bg");
		m_layoutBack.enabled = false;
		UpdateBody();
	}

	public override bool SetCard(Card data) {
		if (!base.SetCard(data)) return false;

		m_thumb.SetEquip(data.equip);
		// A new card below its cost flips from unlocked to locked here and shows the gauge.
		UpdateTension(0);
		UpdateBody();

		return true;
	}

	public bool canDrag { get { return m_data != null && !statusLock && !m_lock && !m_dragger.isDragged; } }
	public bool isMoving { get { return m_dragger.isMoving; } }
	public bool isLongPress { get { return m_dragger.isLongPress; } }

	public void DragBegan(bool hasOffset, Action<UICommandSkill, bool, bool> dropCallback) {
		m_dropCallback = dropCallback;
		// The dragger reports release through DragEnded and a long press through OnLongPress.
		m_dragger.DragBegan(DragEnded, hasOffset, OnLongPress);
		UpdateBody();
	}

	void OnLongPress() {
		if (pressCallback != null) {
			pressCallback();
			pressCallback = null;
		}
	}

	void DragEnded(bool isDrop, bool isFlicked) {
		UpdateBody();
		// The drop callback runs once and is then cleared.
		if (m_dropCallback != null) {
			m_dropCallback(this, isDrop, isFlicked);
			m_dropCallback = null;
		}
	}

	/// <summary>
	/// Example: totaltension 20 with cost 40 locks the card, puts the back layout on "off_bg" and
	/// fills the gauge to 20 of 40. When totaltension reaches 40 it plays "skill_front_light" and
	/// "skill_edge_light".
	/// </summary>
	public void UpdateTension(int tension, bool force = false, bool hold = false) {
		if (IsEmpty()) return;
		if (m_data.skillID == 0) return; // スキルなし

		bool isLock = m_tensionLock;

		m_tensionLock = m_data.totaltension < m_data.equip.tension;

		if (isLock != m_tensionLock || force) {
			m_layoutFront.gameObject.SetActive(true);
			if (m_tensionLock) {
				m_layoutFront.lwf.Init();
				m_layoutFront.lwf.rootMovie.GotoAndPlay("skill_gauge");
				m_layoutFront.enabled = false;
				m_layoutBack.lwf.Init();
				m_layoutBack.lwf.rootMovie.GotoAndPlay("off_bg");
				m_layoutBack.enabled = false;
				m_tensionGuage.Init(0);
			} else {
				m_layoutFront.lwf.rootMovie.GotoAndPlay("skill_front_light");
				m_layoutFront.enabled = true;
				m_layoutBack.lwf.rootMovie.GotoAndPlay("skill_edge_light");
				m_layoutBack.enabled = true;
			}
		}
		m_tensionGuage.gameObject.SetActive(m_tensionLock);
		// SetRatio is skipped for a cost of zero.
		if (m_data.equip.tension > 0) {
			m_tensionGuage.SetRatio(m_data.totaltension, m_data.equip.tension);
		}
		UpdateBody();
	}

	public void Drop() {
		if (IsEmpty()) {
			Clear();
			return;
		}
		// With m_data cleared, canDrag, canExec and useSkill read false during the release effect,
		// and the "vanish" handler clears the card afterwards.
		m_data = null;
		Utility.SetZ(m_transform, m_offsetZ + m_holdingDepthOffset);
		m_transform.localScale = Vector3.one * m_holdingScale;
		m_layoutFront.gameObject.SetActive(true);
		m_layoutFront.lwf.Init();
		m_layoutFront.lwf.rootMovie.GotoAndPlay("release_effect");
		m_layoutFront.enabled = true;
	}

	public bool canExec { get { return m_data != null && !m_tensionLock && !statusLock && !m_lock && m_data.skillID != 0; } }
	public bool useSkill { get { return m_data != null && m_data.skillID != 0; } }
	
	public override void SetLock(bool flag) {
		// Unlike the attack card, this only retints and leaves any drag in progress running.
		if (m_lock != flag) {
			m_lock = flag;
			UpdateBody();
		}
	}

	public override void SetState(DeckState state) {
		if (m_data == null) return;
        base.SetState(state);
        switch (m_data.buff_id) {
        case 2:
                // 追補絆成立中は特殊表示
                m_skillName.gameObject.SetActive(false);
            break;
        default:
                m_skillName.gameObject.SetActive(true);
            break;
        }
    }

	public void Appear(float scale, float time) {
		Utility.SetXY(m_transform, m_dragger.basePoint);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.one * scale, "time", time, "easetype", iTween.EaseType.easeOutElastic));
	}

	public void SetBasePoint(Vector3 position) {
		m_dragger.SetBasePoint(position, false);
		// The position's z becomes the resting depth used by UpdateBody and Drop.
		m_offsetZ = position.z;
	}

	public Vector2 basePoint { get { return m_dragger.basePoint; } }
	public float baseScale { protected get; set; }

	public void MoveTo(Vector2 position) {
		m_dragger.SetBasePoint(position, true);
	}

	public void Trace(UICommandSkill target) {
		// Follows another skill card's dragger and refreshes the look when the trace ends.
		m_dragger.TraceBegan(target.m_dragger, (isDrop, isFlicked) => {UpdateBody();});
		UpdateBody();
	}
	
	public void TranceCancel() {
		if (m_dragger.isDragged) {
			m_dragger.Cancel();	
		}
	}
	
	void UpdateBody() {
		// Locked cards use the 0.3 grey tint everywhere, including the back layout through an LWF
		// color transform. An unlocked card with a skill gets m_skillUnlockColor on its name.
		Color color = m_lock ? new Color(0.3f, 0.3f, 0.3f, 1.0f) : Color.white;
		m_thumb.SetColor(color);
		m_skillName.color = color;
		m_tensionGuage.renderer.material.color = color;
        if (useSkill && !m_tensionLock) m_skillName.color *= m_skillUnlockColor;

		float scale = baseScale;
		float offset = m_offsetZ;
		// The holding scale and depth apply only while the card is dragged and not locked.
		if (!m_lock && m_dragger.isDragged) {
			scale = m_holdingScale;
			offset += m_holdingDepthOffset;
			iTween.Stop(m_dragger.gameObject);
		}

		Utility.SetZ(m_transform, offset);
		m_transform.localScale = Vector3.one * scale;

		LWF.ColorTransform ct = new LWF.ColorTransform(color.r, color.g, color.b, color.a, 0, 0, 0, 0);
		m_layoutBack.lwf.rootMovie.SetColorTransform(ct);
		m_layoutBack.UpdateLWF(0, int.MinValue, int.MinValue, false, false);
	}
}
