using UnityEngine;

/// <summary>
/// The player's avatar standing on the home screen (the home twin of HallAvatar); touching it
/// opens the profile.
/// </summary>
public class HomeAvatar : MonoBehaviour
{
	/// <summary>
	/// Touch area in local units: centred on the avatar's x, from its feet upwards.
	/// </summary>
	[SerializeField]
	private Vector2 m_touchSize = new Vector2(200f, 400f);

	private MemberData m_memberData;
	private AvatarBase m_avatar;
	private bool m_ready;
	private float m_alpha = 1f;

	public MemberData memberData { get { return m_memberData; } }
	public bool visible { get { return gameObject.activeSelf; } }
	public Vector3 localPosition { get { return transform.localPosition; } }
	public int avatarLayer { set { gameObject.SetLayerRecursively(value); } }

	public void SetMemberData(MemberData memberData)
	{
		m_memberData = memberData;
		m_avatar = AvatarBase.Create(HomeStyle(memberData.style), gameObject, false, (Sprite s) => {
			m_ready = true;
			SetAlpha(m_alpha);
		});
	}

	public void UpdateContext(AvatarContext context)
	{
		m_avatar.ChangeContext(HomeStyle(context));
	}

	public void SetVisible(bool flag)
	{
		gameObject.SetActive(flag);
	}

	public void SetAlpha(float alpha)
	{
		m_alpha = alpha;
		// The colour goes to the packed material, which exists only once the avatar is set up.
		if (m_ready)
		{
			m_avatar.SetColor(new Color(1f, 1f, 1f, alpha));
		}
	}

	public void SetLocalPos(Vector3 position, float scale)
	{
		transform.localPosition = position;
		transform.localScale = new Vector3(scale, scale, scale);
	}

	public bool Contains(Vector2 position)
	{
		Vector3 p = transform.position;
		Vector3 s = transform.lossyScale;
		return new Rect(p.x - m_touchSize.x * s.x * 0.5f, p.y, m_touchSize.x * s.x, m_touchSize.y * s.y).Contains(position);
	}

	private static AvatarContext HomeStyle(AvatarContext style)
	{
		AvatarContext context = new AvatarContext(style);
		context.MotionId = AvatarDefine.MotionId.mypage_idle;
		return context;
	}
}
