/*
 * Base for world-attached HUD widgets that show a life gauge and text and are placed in screen
 * space by HUDManager. A HUD destroys itself once its attach point is gone, and subclasses load
 * their LWF layout through InitLayout.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
	[SerializeField] protected Transform m_attachPoint;
	[SerializeField] protected Vector2 m_dispOffset;
	[SerializeField] protected LWFObjectEx m_layout;
	[SerializeField] protected string m_bodyName;
	[SerializeField] protected string m_bodyLabel;

	[Header("ライフ")]
	[SerializeField] protected UIGuage m_lifeGuage;
	[SerializeField] protected TextMesh m_lifeTxt;

	protected Transform m_transform;

	protected virtual void Awake()
	{
		m_transform = transform;
	}

	protected virtual void OnDestroy()
	{
	}
	
	/// <summary>
	/// Subclasses that override this should call base to keep the self-destruction.
	/// </summary>
	protected virtual void LateUpdate()
	{
		// 登録されている情報が破棄されてたらHUDをdestoryする
		if (m_attachPoint == null)
		{
			Destroy(gameObject);
			return;			
		}
	}

	protected void InitLayout()
	{
		m_layout.Load(m_layout.lwfName, false);
		
		if (!string.IsNullOrEmpty(m_bodyName))
		{
			m_layout.GotoAndPlayMovie(m_bodyName, m_bodyLabel, false);
		}
	}

	public virtual void InitLife(int life, int lifeMax)
	{
		if (m_lifeGuage)
		{
			// The gauge gets a ratio: life 30 of 120 gives 0.25, and lifeMax 0 or below gives 0
			// instead of a division by zero.
			m_lifeGuage.Init(0 < lifeMax ? (float)life / lifeMax : 0f);
		}
		
		if (m_lifeTxt)
		{
			m_lifeTxt.text = string.Format("{0}/{1}", life, lifeMax);
		}
	}

	public virtual void UpdateLife(int life, int lifeMax)
	{
		if (m_lifeGuage)
		{
			// Unlike InitLife, this passes the raw values and leaves the ratio to the gauge.
			m_lifeGuage.SetRatio(life, lifeMax);
		}

		if (m_lifeTxt)
		{
			m_lifeTxt.text = string.Format("{0}/{1}", life, lifeMax);
		}
	}
	
	public void FixLife()
	{
		if (m_lifeGuage)
		{
			m_lifeGuage.Fix();
		}
	}
	
	public void SetScreenPosition(Vector3 point)
	{
		Utility.SetXY(m_transform, point.x + m_dispOffset.x, point.y + m_dispOffset.y);
		// The HUD is hidden whenever the projected point's z is not positive.
		gameObject.SetActive(0f < point.z);
	}

	public void SetOffset(float zOffset)
	{
		// The offset is applied only when the layout has a factory; otherwise the call does
		// nothing.
		if(m_layout.factory != null)
		{
			m_layout.factory.zOffset = zOffset;
		}
	}

	public Transform attachPoint{ get{ return m_attachPoint; } }
}
