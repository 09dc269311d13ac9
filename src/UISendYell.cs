/*
 * A popup for writing and sending a short yell to one member. Create stores the target and an
 * optional close callback. Start fills the layout with a default message. OnInput edits the
 * message through the keyboard, and OnSend posts it, imports the result and closes. m_lock holds
 * the active popup or API command so that sends cannot overlap.
 */
using System;
using UnityEngine;

/// <summary>
/// エール (ひとこと) を送るポップアップ. user.SendYell で送る.
/// </summary>
public class UISendYell : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;
	[SerializeField] Keyboard m_keyboard;

	MemberData m_target;
	Action m_closeCallback;
	string m_message;
	UnityEngine.Object m_lock;

	public static UISendYell Create(MemberData target, Action closeCallback = null)
	{
		var ui = Utility.Instantiate<UISendYell>(PrefabCache.Load("UI/Prefabs/SendYell"));
		ui.m_target = target;
		ui.m_closeCallback = closeCallback;
		return ui;
	}

	void Start()
	{
		m_message = Lang.Get(Lang.Yell.CommentDefault);

		m_layout.Load(m_layout.lwfName);
		m_layout.SetText("txt_subhead", Lang.Get(Lang.Yell.Title));
		m_layout.SetText("txt_name", m_target.name);
		m_layout.SetText("txt_message", m_message);
		m_layout.AddButtonReleaseHandler("in_hit_input_message", OnInput);
		m_layout.AddButtonReleaseHandler("in_hit_btn_send", OnSend);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
	}

	void OnInput()
	{
		m_keyboard.Open(m_message, (txt) =>
		{
			// A null keyboard result is treated as empty text. Text longer than LENGTH_COMMENT_MAX
			// is cut to that length before the word check.
			txt = txt ?? string.Empty;
			if (txt.Length > CSDEF.USER.LENGTH_COMMENT_MAX)
			{
				txt = txt.Substring(0, CSDEF.USER.LENGTH_COMMENT_MAX);
			}
			// If masking would change the text, it contains a blocked word. The input is rejected
			// and the previous message is kept.
			if (NgWord.mask(txt, NgWord.MatchType.CHAT, true, true) != txt)
			{
				MessagePopup.Check(Lang.Get(Lang.Error.InputNGWord), null, Lang.Get(Lang.Error.Error));
				return;
			}
			m_message = txt;
			m_layout.SetText("txt_message", m_message);
		});
	}

	void OnSend()
	{
		if (m_lock) return;

		if (string.IsNullOrEmpty(m_message))
		{
			// The warning popup is held in m_lock, so further sends are ignored while it is open.
			m_lock = MessagePopup.Check(Lang.Get(Lang.Yell.ErrorEmpty), null, Lang.Get(Lang.Yell.Title), false, true);
			return;
		}

		// The kind sent depends only on whether the target is a friend.
		int kind = m_target.isFriend ? CSDEF.USER.YELL_KIND_FRIEND : CSDEF.USER.YELL_KIND_NONE;
		m_lock = ApiCommand.SendYell(gameObject, new int[] { m_target.userID }, kind, m_message, (result, error) =>
		{
			m_lock = null;
			// After a failure, only the lock is released and the popup stays open.
			if (result == null || error != null) return;

			Work.Import(result);
			MessagePopup.Check(Lang.Get(Lang.Yell.SendSuccess), null, Lang.Get(Lang.Yell.Title), false, true);
			Close();
		});
		LoadingIcon.Add(m_lock);
	}

	public void Close()
	{
		if (m_closeCallback != null)
		{
			m_closeCallback();
			m_closeCallback = null;
		}
		Destroy(gameObject);
	}
}
