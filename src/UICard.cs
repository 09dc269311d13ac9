using UnityEngine;

/// <summary>
/// バトルのコマンドカード (攻撃 / 付与) の基底.
/// </summary>
public abstract class UICard : MonoBehaviour {
	[SerializeField] protected TextMesh m_skillName;
	[SerializeField] protected Color m_skillUnlockColor = Color.white;
	[SerializeField] Vector2 m_size;	// タッチ判定の大きさ

	protected Transform m_transform;
	protected Card m_data;
	protected bool m_lock;
	bool m_statusLock;

	protected virtual void Awake() {
		m_transform = transform;
	}

	public virtual void Init(UIControl control) {
		Clear();
	}

	public virtual void Clear() {
		m_data = null;
		m_statusLock = false;
		m_skillName.text = string.Empty;
	}

	/// <summary>
	/// Returns false for no data, so the subclass skips its own setup.
	/// </summary>
	public virtual bool SetCard(Card data) {
		if (data == null) {
			Clear();
			return false;
		}
		m_data = data;
		m_skillName.text = (data.skillID != 0) ? data.equip.skillName : string.Empty;
		SetState(DeckState.Normal);
		return true;
	}

	public virtual void SetLock(bool flag) {
		m_lock = flag;
	}

	/// <summary>
	/// Ice (buff 3) and paralysis (buff 4) on the card, or those states on the deck, stop it
	/// from being used.
	/// </summary>
	public virtual void SetState(DeckState state) {
		int buff = (m_data != null) ? m_data.buff_id : 0;
		m_statusLock = state == DeckState.Ice || state == DeckState.Paralysis || buff == 3 || buff == 4;
	}

	public bool IsEmpty() {
		return m_data == null;
	}

	public bool Contains(Vector2 position) {
		var s = m_transform.lossyScale;
		var w = m_size.x * s.x;
		var h = m_size.y * s.y;
		return new Rect(m_transform.position.x - w * 0.5f, m_transform.position.y - h * 0.5f, w, h).Contains(position);
	}

	protected bool statusLock { get { return m_statusLock; } }

	public Card data { get { return m_data; } }
	public EquipData equipData { get { return (m_data != null) ? m_data.equip : null; } }
	public bool isLocked { get { return m_lock; } }
}
