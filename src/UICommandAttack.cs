/*
 * Drives one attack card in the battle command hand: dragging through a UIDragger added at
 * runtime, and tension-lock visuals through two LWF layouts and a gauge. Init loads the layouts
 * and registers their event handlers, so it has to run before SetCard or UpdateTension play any
 * animation. UpdateTension derives m_tensionLock from the card data and replays the front and back
 * animations only when that lock flips or is forced. UpdateBody is the shared refresh that
 * recomputes tint, scale and depth from the lock and drag state. Nearly every state change ends by
 * calling it. Drop hands the card off by playing a release effect whose "vanish" event clears the
 * card.
 */
using System;
using UnityEngine;

public class UICommandAttack : UICard {
	[SerializeField] EquipThumb m_thumb;
	[SerializeField] LWFObjectEx m_layoutFront;
	[SerializeField] LWFObjectEx m_layoutBack;
	[SerializeField] UIGuage m_tensionGuage;
	/// <summary>
	/// True while the card's accumulated tension is below its equipment's tension cost. It blocks
	/// canExec and shows the gauge in place of the lit frame.
	/// </summary>
	bool m_tensionLock = false;
	
	[Header("ドラッグ制御")]
	[SerializeField] float m_holdingScale;
	[SerializeField] float m_holdingDepthOffset;
	UIDragger m_dragger;
	Action<UICommandAttack, bool, bool> m_dropCallback;

	float m_offsetZ;

	public Action pressCallback;

	protected override void Awake() {
		base.Awake();
		// The dragger lives on this same GameObject, so the iTween.Stop in UpdateBody also stops
		// this card's own tweens, such as the ScaleFrom started by Appear.
		m_dragger = gameObject.AddComponent<UIDragger>();
		// Resting scale that UpdateBody uses whenever the card is not held.
		baseScale = 0.9f;
	}

	public override void Init(UIControl control) {
		m_layoutFront.Load(m_layoutFront.lwfName, false);
		// "end" hides the front layout once a one-shot animation finishes. "vanish" clears the
		// card, which is how the release effect started by Drop finishes.
		m_layoutFront.AddEventHandler("end", (m, b) =>
			{ m_layoutFront.gameObject.SetActive(false); });
		m_layoutFront.AddEventHandler("vanish", (m, b) =>
			{ Clear(); });
		// Copies the front movie's alpha onto the thumbnail, skill name, gauge and back layout, so
		// they all fade with the front animation. It then updates the back layout once and stops
		// its automatic updates.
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
		m_layoutBack.gameObject.SetActive(false);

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
		m_layoutBack.gameObject.SetActive(false);
		// Runs after m_tensionLock is reset, so the tint and scale reflect an empty, unlocked
		// card.
		UpdateBody();
	}

	public override bool SetCard(Card data) {
		if (!base.SetCard(data)) return false;

		m_thumb.SetEquip(data.equip);
		// m_tensionLock was false before this call, so a new card whose totaltension is below its
		// cost flips to locked here and plays "skill_gauge".
		UpdateTension(0);
		UpdateBody();

		return true;
	}

	/// <summary>
	/// A card can be picked up only when it has data, is not locked by status or by SetLock, and is
	/// not already being dragged.
	/// </summary>
	public bool canDrag { get { return m_data != null && !statusLock && !m_lock && !m_dragger.isDragged; } }
	public bool isMoving { get { return m_dragger.isMoving; } }
	public bool isLongPress { get { return m_dragger.isLongPress; } }

	public void DragBegan(bool hasOffset, Action<UICommandAttack, bool, bool> dropCallback) {
		m_dropCallback = dropCallback;
		// The dragger calls DragEnded on release and OnLongPress on a long press. UpdateBody then
		// applies the holding scale and depth at once.
		m_dragger.DragBegan(DragEnded, hasOffset, OnLongPress);
		UpdateBody();
	}

	void OnLongPress() {
		// One-shot: the callback is cleared after it fires, so a caller has to assign it again for
		// the next long press.
		if (pressCallback != null) {
			pressCallback();
			pressCallback = null;
		}
	}

	void DragEnded(bool isDrop, bool isFlicked) {
		UpdateBody();
		if (m_dropCallback != null) {
			m_dropCallback(this, isDrop, isFlicked);
			// Cleared after use, so a later drag end without a new DragBegan won't call the old
			// callback.
			m_dropCallback = null;
		}
	}

	/// <summary>
	/// The lock comes from m_data.totaltension compared with equip.tension. Example: with
	/// totaltension 30 and cost 50 the card locks and the gauge shows 30 of 50. When totaltension
	/// reaches 50 it unlocks and plays the light animations. Cards without a skill are left
	/// untouched.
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
				m_layoutBack.gameObject.SetActive(false);
				m_tensionGuage.Init(0);
			} else {
				m_layoutFront.lwf.rootMovie.GotoAndPlay("arms_front_light");
				m_layoutFront.enabled = true;
				m_layoutBack.GotoAndPlayMovie("_root", "arms_edge", false);
				m_layoutBack.GotoAndPlayMovie("arms_edge", "arms_edge_light", false);
				m_layoutBack.gameObject.SetActive(true);
				m_layoutBack.enabled = true;
			}
		}
		m_tensionGuage.gameObject.SetActive(m_tensionLock);
		// A zero cost never locks the card, and SetRatio is skipped so the gauge isn't given a
		// zero total.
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
		// Clearing m_data first makes canDrag, canExec and useSkill all false while the release
		// effect plays.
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
		if (m_lock != flag) {
			m_lock = flag;
			UpdateBody();
			// Whenever the card is locked, any drag in progress is cancelled.
			if (m_lock && m_dragger.isDragged) m_dragger.Cancel();
		}
		if (flag && m_dragger.isDragged) m_dragger.Cancel();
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
	public bool isStateLock() {
		return statusLock;
	}
	public void Appear(float scale, float time) {
		// Snaps to the dragger's base point, then grows from the given scale back to the current
		// scale with an elastic ease.
		Utility.SetXY(m_transform, m_dragger.basePoint);
		iTween.ScaleFrom(gameObject, iTween.Hash("scale", Vector3.one * scale, "time", time, "easetype", iTween.EaseType.easeOutElastic));
	}

	public void SetBasePoint(Vector3 position) {
		m_dragger.SetBasePoint(position, false);
		// The position's z is kept as the resting depth for UpdateBody and Drop.
		m_offsetZ = position.z;
	}

	public Vector2 basePoint { get { return m_dragger.basePoint; } }
	public float baseScale { protected get; set; }

	public void MoveTo(Vector2 position) {
		m_dragger.SetBasePoint(position, true);
	}

	public void Trace(UICommandAttack target) {
		// Follows another card's dragger. When it ends, only the look is refreshed and no drop
		// callback runs.
		m_dragger.TraceBegan(target.m_dragger, (isDrop, isFlicked) => {UpdateBody();});
		UpdateBody();
	}
	
	public void TranceCancel() {
		if (m_dragger.isDragged) {
			m_dragger.Cancel();	
		}
	}
	
	void UpdateBody() {
		// Locked cards turn grey (0.3) across the thumbnail, name, gauge and back layout, the last
		// through an LWF color transform. An unlocked card with a skill also multiplies the name
		// color by m_skillUnlockColor.
		Color color = m_lock ? new Color(0.3f, 0.3f, 0.3f, 1.0f) : Color.white;
		m_thumb.SetColor(color);
		m_skillName.color = color;
		m_tensionGuage.renderer.material.color = color;
        if (useSkill && !m_tensionLock) m_skillName.color *= m_skillUnlockColor;

		float scale = baseScale;
		float offset = m_offsetZ;
		// The holding look applies only to an unlocked card that is being dragged.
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
