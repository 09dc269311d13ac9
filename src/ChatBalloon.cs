/*
 * Shows one chat log in a speech balloon above a character: SetLog fills the name with either
 * wrapped text or a stamp and picks a balloon shape, Bound plays a scale pop, and Fade waits
 * m_fadeDelay before Update lowers the alpha. The component stays disabled except during the fade,
 * so Update runs only while m_fadeTime counts down. When the fade ends, the balloon is destroyed
 * if m_lifetime is positive; otherwise it is cleared and hidden so it can be reused.
 */
using UnityEngine;
using System;

public class ChatBalloon : MonoBehaviour
{
	private const int kVertexNum = 16;

	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private Vector2 m_divide;
	[SerializeField] private TextMesh m_userName;
	[SerializeField] private TextMesh m_text;
	[SerializeField] private float m_textWidthMax;
	[SerializeField] private TextTable[] m_textTable;
	[SerializeField] private StampObject m_stamp;
	[SerializeField] private Vector3 m_scaleAmount;
	[SerializeField] private float m_scaleTime;
	[SerializeField] private float m_lifetime;
	[SerializeField] private float m_fadeDelay;
	[SerializeField] private float m_fadeDuration;
	[SerializeField] private iTween.EaseType m_easeType;

	[Serializable]
	protected struct TextTable
	{
		public int charaNum;
		public int charaSize;
	}

	private float m_fadeTime;
	private float m_depthDef;

	private void Start()
	{
		InitLayout();
	}

	/// <summary>
	/// Keeps Update from running on activation unless a fade is already in progress.
	/// </summary>
	private void OnEnable()
	{
		enabled = (m_fadeTime > 0.0f);
	}

	private void Update()
	{
		m_fadeTime -= Time.deltaTime;

		if (m_fadeTime <= 0.0f)
		{
			// A positive lifetime marks a one-shot balloon that floats away (see SetMove), so it
			// is destroyed; a zero lifetime marks a reusable balloon, which is only cleared.
			if (0.0f < m_lifetime)
			{
				Destroy(gameObject);
			}
			else
			{
				Clear();
			}
		}
		else
		{
			// Alpha falls linearly with the remaining time: with m_fadeDuration 2 and m_fadeTime
			// 0.5, alpha is 0.25.
			SetAlpha(m_fadeTime / m_fadeDuration);
		}
	}

	private void InitLayout()
	{
		// The isLoaded guard lets both Start and SetLog call this without loading or registering
		// the handlers twice.
		if (m_layout.isLoaded == false)
		{
			m_layout.Load(m_layout.lwfName, false);

			// 吹き出しの原点をレイアウトの中央に備える
			m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);

			// userNameの取得
			m_layout.AddMovieEventHandler("txt_ttl_tgt", null, null, null, null, (LWF.Movie m) =>
			{
				// Each handler puts the Unity object at the LWF movie's global position with y
				// negated, so the text and stamp follow the balloon layout.
				LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
				Utility.SetLocalXY(m_userName.transform, pos.x, -pos.y);
			});

			// 他のTextMeshと同じ要領でtxt_balloonの座標を取得
			m_layout.AddMovieEventHandler("txt_balloon", null, null, null, null, (LWF.Movie m) =>
			{
				LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
				Utility.SetLocalXY(m_text.transform, pos.x, -pos.y);
			});

			// スタンプはTextMeshではなく座標による管理をしているので
			// 上記2個の要領でtxt_ttl_syampの座標を取得
			m_layout.AddMovieEventHandler("txt_ttl_syamp", null, null, null, null, (LWF.Movie m) =>
			{
				LWF.Point pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
				Utility.SetLocalXY(m_stamp.transform, pos.x, -pos.y);
			});
		}
	}

	public void Clear()
	{
		enabled = false;
		// Clearing both texts and the stamp stops old content from showing when the balloon is
		// reused.
		m_userName.text = m_text.text = string.Empty;
		m_stamp.Clear();
		gameObject.SetActive(false);
	}

	public void SetLog(ChatLog log)
	{
		InitLayout();
		gameObject.SetActive(true);
		SetAlpha(1.0f);

		m_userName.text = log.username;
		string wing = string.Empty;

		switch (log.type)
		{
			case ChatLog.Type.Message:
				m_stamp.gameObject.SetActive(false);
				m_stamp.Clear();
				m_text.gameObject.SetActive(true);
				Utility.SetText(m_text, log.message, m_textWidthMax);
				// The line count is taken after Utility.SetText has applied m_textWidthMax, so a
				// message of more than one line gets the medium "_m" balloon and a single line
				// gets "_s".
				if (1 < m_text.text.Split('\n').Length)
				{
					// Balloons for the local user's own messages get the "mypc" frame; everyone
					// else's get "pc".
					wing = log.userID == Work.userData.userID ? "mypc_m" : "pc_m";
				}
				else
				{
					wing = log.userID == Work.userData.userID ? "mypc_s" : "pc_s";
				}
				break;
			case ChatLog.Type.Stamp:
				m_text.gameObject.SetActive(false);
				m_text.text = string.Empty;
				m_stamp.gameObject.SetActive(true);
				m_stamp.SetStamp(log.stampID);
				wing = log.userID == Work.userData.userID ? "mypc_stamp" : "pc_stamp";
				break;
		}

		// If log.type matches neither case, wing stays empty and that empty label is passed on.
		m_layout.GotoAndPlayMovie("chat_baloon_set", wing, false);
	}

	public void SetMove(Vector3 position, float moveUp)
	{
		transform.position = position;

		// The drift upward runs only for balloons with a lifetime, and lasts exactly that long.
		if (0.0f < m_lifetime)
		{
			position.y += moveUp;
			iTween.MoveTo(gameObject, iTween.Hash("y", position.y, "time", m_lifetime, "easetype", m_easeType));
		}
	}

	public void SetDepth(float depth)
	{
		Utility.SetZ(transform, depth);
	}

	public void Bound()
	{
		if (0.0f < m_scaleTime)
		{
			iTween.ScaleFrom(gameObject, m_scaleAmount, m_scaleTime);
		}
	}

	public void Fade()
	{
		SetAlpha(1.0f);
		enabled = false;
		// Cancelling a FadeConcrete that is still pending restarts the delay, so a new message
		// arriving mid-delay keeps the balloon fully visible for the whole m_fadeDelay again.
		CancelInvoke("FadeConcrete");
		Invoke("FadeConcrete", m_fadeDelay);
	}

	private void FadeConcrete()
	{
		m_fadeTime = m_fadeDuration;
		enabled = true;
	}

	public void SetAlpha(float a)
	{
		// The clamp keeps values below 0 from Update's final frame from reaching the colors.
		a = Mathf.Clamp01(a);

		Color c = m_text.color;
		c.a = a;
		m_text.color = c;

		c = m_userName.color;
		c.a = a;
		m_userName.color = c;

		m_layout.SetAlpha(a);
		m_stamp.SetAlpha(a);
	}

	/// <summary>
	/// Passes each configured charaNum to the caller in table order; charaSize is not passed.
	/// </summary>
	public void InspectCharaTable(Action<int> func)
	{
		foreach (var table in m_textTable)
		{
			func(table.charaNum);
		}
	}
}
