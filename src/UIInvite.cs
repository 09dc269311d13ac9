/*
 * Shows the invite screen. It fetches the player's own invite code, the invite count and any code
 * already registered, then builds the banners, texts and buttons from that reply. Start sends the
 * request, and OnGetInviteCodeEnd calls Init only on success, so every button handler is attached
 * after the data arrives; a failure closes the screen through Back. The handlers share m_lock:
 * while it holds a live request, popup, list window or Facebook wait object, the send, list and
 * SNS buttons return early.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIInvite : MonoBehaviour
{
	/// <summary>
	/// Maps each sharing target to the app package id that Installed looks up. Every Types value
	/// has an entry, so the indexer in Installed finds a key for each of them.
	/// </summary>
	private Dictionary<Types, string> s_appIdentifications = new Dictionary<Types, string>{
		{ Types.LINE, "jp.naver.line.android" },
		{ Types.FACEBOOK, "com.facebook.katana" },
		{ Types.TWITTER, "com.twitter.android" },
	};
	public enum Types
	{
		LINE	=1,
		FACEBOOK=2,
		TWITTER	=3,
	}

	//----------------------------------------------------------
 	// フィールドの定義
 	//----------------------------------------------------------
	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private LWFObjectEx m_layoutTitle;
	[SerializeField] private UIListItem m_layoutItem;
	[SerializeField] private UIScrollList m_scrollList;
	[SerializeField] private Keyboard m_keyboard;
	[SerializeField] private UIScrollList m_bannerScrollList;
	[SerializeField] private GameObject m_bannerPrefab;
	[SerializeField] private GameObject m_listPrefab;

	/// <summary>
	/// The player's own code from the server. It is shown on screen, copied by OnCopy and put into
	/// every share message through GetMsgBody.
	/// </summary>
	private string m_myCode = string.Empty;
	/// <summary>
	/// The code typed by the player, cut to six characters, or the registered code when the server
	/// reports one.
	/// </summary>
	private string m_inputCode = string.Empty;
	/// <summary>
	/// Set from the server reply or after a successful registration. Once it is true, input and
	/// sending are refused.
	/// </summary>
	private bool m_isRegisted;
	private int m_inviteCount;
	/// <summary>
	/// Shared busy guard. Unity's bool conversion of an Object is false when the object is null or
	/// destroyed, so handlers that test it stay idle while a request, popup or wait object lives.
	/// </summary>
	private Object m_lock;	// 排他用
	static private UIInvite s_instance;

	void Start()
	{
		// Only the first live instance stays; a later copy destroys itself before sending any
		// request.
		if (s_instance)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;

		// Shifts the list down by the screen's extra height and grows its visible height by twice
		// that. With difference.y of 40, the list moves 40 down and gains 80 in height.
		m_scrollList.transform.Translate(0f, -UIScreen.difference.y, 0f);
		m_scrollList.viewableArea = new Vector2(m_scrollList.viewableArea.x, m_scrollList.viewableArea.y + UIScreen.difference.y*2f);

		// 招待コードの取得
		m_lock = ApiCommand.GetInviteCode(gameObject, OnGetInviteCodeEnd);
		// m_lock now holds the request, so the guarded buttons stay idle until it ends.
		LoadingIcon.Add(m_lock);
	}

	void OnEnable()
	{
		MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.Invite));
	}

	/// <summary>
	/// Runs from the successful code reply, because it reads m_isRegisted, m_inputCode, m_myCode
	/// and m_inviteCount, which are set there.
	/// </summary>
	void Init()
	{
		//----------------------------------------------------------
		// バナー生成
		//----------------------------------------------------------
		List<BannerData> bannerList = Work.bannerList.GetCategoryList(BannerData.Category.INVITE);
		foreach (BannerData info in bannerList)
		{
			UIGachaBannerListItem item = UIGachaBannerListItem.Create(m_bannerPrefab, info.image);
			Utility.SetLayerRecursively(item.gameObject, m_layout.gameObject.layer);

			m_bannerScrollList.AddItem(item);
		}

		//----------------------------------------------------------
		// レイアウト初期設定
		//----------------------------------------------------------
		m_layoutTitle.Load(m_layoutTitle.lwfName);

		// ボタン類
		m_layoutTitle.AddButtonReleaseHandler("_root.btn_back.in_hit_btn_back", Back);

		m_layout.Load(m_layout.lwfName);

		//----------------------------------------------------------
		// リスト初期化
		//----------------------------------------------------------
		m_scrollList.AddItem(m_layoutItem);

		m_layout.AddButtonReleaseHandler("in_hit_invite_id", OnInputField);
		m_layout.AddButtonReleaseHandler("in_hit_btn_invite_list", OpenSuccessList);
		
		// Sets one of three states for the input field. A registered code is shown with sending
		// turned off; level 20 or above shows the limit with sending turned off; otherwise the
		// default prompt is shown.
		if (m_isRegisted)
		{
			// コードを登録済みの場合
			string registedCodeString = Lang.Format(Lang.Invite.RegistedCode, m_inputCode);
			m_layout.SetText("txt_invite_id", registedCodeString);
			m_layout.GotoAndPlayMovie("_root.btn_send", "off");
		}
		else if (Work.userData.level >= 20)
		{
			// レベルが20以上の場合
			string overString = Lang.Format(Lang.Invite.LevelLimitOver, 20);
			m_layout.SetText("txt_invite_id", overString);
			m_layout.GotoAndPlayMovie("_root.btn_send", "off");
		}
		else
		{
			// 何も登録してない場合
			m_layout.SetText("txt_invite_id", Lang.Get(Lang.Invite.DefaultCode));
		}
		m_layout.SetText("txt_invite_my_id", m_myCode);
		m_layout.SetNumberMovie("_root.invite_counter", m_inviteCount);

		// ボタン類
		m_layout.AddButtonReleaseHandler("in_hit_btn_send", OnSend);
		m_layout.AddButtonReleaseHandler("in_hit_btn_id_copy", OnCopy);
		m_layout.AddButtonReleaseHandler("_root.btn_invite_mail.in_hit_btn_invite", OnMail);
		m_layout.AddButtonReleaseHandler("_root.btn_invite_line.in_hit_btn_invite", OnSnsLine);
		m_layout.AddButtonReleaseHandler("_root.btn_invite_fb.in_hit_btn_invite", OnSnsFaceBook);
		m_layout.AddButtonReleaseHandler("_root.btn_invite_tw.in_hit_btn_invite", OnSnsTwitter);

		// The marker frame is picked by banner count, two digits wide: three banners select
		// "marker_03".
		m_layout.GotoAndPlayMovie("_root.pos_marker", string.Format("marker_{0:00}", m_bannerScrollList.Count));

		// Starts with the first banner marked active.
		UpdateBannerMarker(0);
	}

	/// <summary>
	/// Builds the share text from the own code and the invite URL; mail, LINE and Twitter all use
	/// it.
	/// </summary>
	private string GetMsgBody()
	{
		string urlString = Work.db.GetInviteURL();
		return Lang.Format(Lang.Invite.MsgBody, m_myCode, urlString);
	}

	/// <summary>
	/// Markers are numbered from 01, so index i maps to pos_marker_{i+1}. With current 0 and three
	/// banners, pos_marker_01 is active and 02 and 03 are inactive.
	/// </summary>
	private void UpdateBannerMarker(int current)
	{
		int count = m_bannerScrollList.Count;
		for (int i = 0;i < count;i++)
		{
			m_layout.GotoAndPlayMovie(string.Format("_root.pos_marker.pos_marker_{0:00}", i+1), (i == current) ? "active" : "inactive");
		}
	}

	//----------------------------------------------------------
 	// 招待コードの取得
 	//----------------------------------------------------------
	private void OnGetInviteCodeEnd(CommandResult result, CommandError error)
	{
		// Any failure closes the whole screen, so Init never runs without server data.
		if (result == null || error != null) 
		{ // API失敗
			Back();
			return;
		}

		m_inviteCount = result.GetInt("invite_count");
		m_myCode = result.GetString("invite_code");
		string registedCode = result.GetString("registed_invite_code");
		// An empty or missing registered code leaves the screen in the unregistered state.
		if (!string.IsNullOrEmpty(registedCode))
		{
			m_isRegisted = true;
			m_inputCode = registedCode;
		}

		Init();
	}

	//----------------------------------------------------------
 	// 招待コードの入力
 	//----------------------------------------------------------
	private void OnInputField()
	{
		// Uses the same conditions under which Init turned sending off; the keyboard does not open
		// in those cases.
		if (m_isRegisted || Work.userData.level >= 20)
		{
			return;
		}

		m_keyboard.Open(m_inputCode, (string txt) => 
		{
			// Keeps at most six characters: "ABCDEFGH" becomes "ABCDEF". Shorter input is kept as
			// is.
			if (txt.Length > 6) m_inputCode = txt.Substring(0, 6);
			else m_inputCode = txt;

			m_layout.SetText("txt_invite_id", m_inputCode);
		});
	}

	//----------------------------------------------------------
 	// 招待コードの登録
 	//----------------------------------------------------------
	private void OnSend()
	{
		if (m_lock) return; 
		// Refuses once a code is registered or the player's level reaches the invite level cap
		// from the defines.
		if (m_isRegisted || Work.userData.level >= Work.csdef.invite[CSDefine.Invite.INVITE_LEVEL_MAX]) return;
		// 招待コードの長さ
		var codeCountMin = Work.csdef.invite[CSDefine.Invite.INVITE_CODE_LENGTH];
		// A code shorter than the defined length only raises a popup, and that popup becomes the
		// lock until it closes.
		if (m_inputCode.Length < codeCountMin)
		{
			string errorLength = Lang.Format(Lang.Invite.ErrorCodeLengthShot, codeCountMin);
			m_lock = MessagePopup.Check(errorLength, null, Lang.Get(Lang.Invite.InviteTitle));
		}
		else
		{
			// The request itself is the lock while it runs. The callback then replaces m_lock with
			// the error check result or the success popup.
			m_lock = ApiCommand.RegistInviteCode(gameObject, m_inputCode, (CommandResult r,CommandError e) =>
			{
				if (r != null && e == null)
				{
					// A non-null result from the error check is kept as the lock. The screen stays
					// blocked while it lives, and nothing is marked registered.
					m_lock = Utility.CheckInviteError(r, e);
					if (m_lock == null)
					{
						m_isRegisted = true;

						string registedCodeString = Lang.Format(Lang.Invite.RegistedCode, m_inputCode);
						m_layout.SetText("txt_invite_id", registedCodeString);
						m_layout.GotoAndPlayMovie("_root.btn_send", "off");
						// Pushes the changed text and button state into the layout at once.
						m_layout.UpdateLWF();
						int inviteExpansion = Work.csdef.invite[CSDefine.Invite.INVITED_GET_STONE_NUM];
						int inviteLevelMax = Work.csdef.invite[CSDefine.Invite.INVITE_LEVEL_MAX];
						int inviteReward = Work.csdef.invite[CSDefine.Invite.INVITE_LEVELUP_REWARD];

						// The success popup takes over the lock, so further taps wait until it
						// closes.
						m_lock = MessagePopup.Check(Lang.Format(Lang.Invite.Success, 
							inviteExpansion, inviteLevelMax, inviteReward), null, 
							Lang.Get(Lang.Invite.InviteTitle));
					}
				}
			});
			LoadingIcon.Add(m_lock);
		}
	}

	//----------------------------------------------------------
 	// 成功した人一覧リストを開く
 	//----------------------------------------------------------
	private void OpenSuccessList()
	{
		// Opens at most one member list at a time; the list window itself becomes the lock.
		if (m_lock)
		{
			return;
		}
		m_lock = UIMemberList.Create(m_listPrefab);
	}

	/// <summary>
	/// Starts the leave transition for this object before destroying it. It is also used when the
	/// code request fails.
	/// </summary>
	public void Back()
	{
		TransitionManager.Inst.InitLeaveTransition(this.gameObject, true);
		Destroy(gameObject);
	}

	private void OnCopy()
	{
		// Copies the own code as is, without checking the lock.
		ClipboardHelper.SetText(m_myCode);
	}

	private void OnMail()
	{
		string title = Lang.Get(Lang.Invite.MailTitle);
		string body = GetMsgBody();

		// Both parts are percent-escaped, so spaces or '&' in the text cannot break the mailto
		// query. This button neither checks nor sets the lock.
		body = System.Uri.EscapeDataString (body);
		title = System.Uri.EscapeDataString (title);
		Application.OpenURL("mailto:?subject=" + title + "&body=" + body);
	}

	private void OnSnsLine()
	{
		if (m_lock)
		{
			return;
		}

		// When the app is missing, a popup is shown instead and no log request is sent.
		if (Installed(Types.LINE))
		{
			// The invite is logged first, and LINE opens only after a successful reply, with the
			// message URL-escaped into the line scheme.
			m_lock = ApiCommand.AddInviteLog(gameObject, 1, (r,e) => 
			{
				if (r != null && e == null) 
				{
					Application.OpenURL(string.Format("line://msg/text/{0}", WWW.EscapeURL(GetMsgBody())));
				}
			});
			LoadingIcon.Add(m_lock);
		}
		else
		{
			AppNotFound();
		}
	}

	private void OnSnsFaceBook()
	{
		if (m_lock)
		{
			return;
		}
		
		bool isInstalled = false;
		isInstalled = Installed(Types.FACEBOOK);
		if (isInstalled)
		{
			m_lock = ApiCommand.AddInviteLog(gameObject, 2, (r,e) =>
			{
			    if (r != null && e == null) 
				{
					// Shares an empty text. A new object named "waitFB" then becomes the lock, and
					// yWaitFB destroys it once sharing has finished, which frees the buttons
					// again.
					ShareFacebook.ShareText(string.Empty);
	
					MonoBehaviour mb = new GameObject("waitFB").AddComponent<MonoBehaviour>();
					m_lock = mb.gameObject;
					mb.StartCoroutine(yWaitFB(mb.gameObject));
				}
			});
			LoadingIcon.Add(m_lock);
		}
		else
		{
			AppNotFound();
		}
	}

	private void OnSnsTwitter()
	{
		if (m_lock) return;
		if (Installed(Types.TWITTER))
		{
			// As with LINE, the Twitter app opens only after the log request succeeds.
			m_lock = ApiCommand.AddInviteLog(gameObject, 3, (r,e) =>
			{
			    if (r != null && e == null) 
				{
					Application.OpenURL(string.Format("twitter://post?message={0}", WWW.EscapeURL(GetMsgBody())));
				}
			});
			LoadingIcon.Add(m_lock);
		}
		else
		{
			AppNotFound();
		}
	}

	/// <summary>
	/// Polls once per frame until the Facebook share reports finished, then destroys the given
	/// object so m_lock reads false.
	/// </summary>
	private IEnumerator yWaitFB(GameObject go)
	{
		while(ShareFacebook.IsFinished() == false)
		{
			yield return null;
		}

		Destroy(go);
	}

	/// <summary>
	/// The popup becomes the lock and blocks the guarded buttons until it closes.
	/// </summary>
	private void AppNotFound()
	{
		m_lock = MessagePopup.Check(Lang.Get(Lang.Invite.ErrorAppNotFound), null, Lang.Get(Lang.Invite.InviteTitle));
	}

	private bool Installed(Types type)
	{
		return InstalledApps.Installed(s_appIdentifications[type]);
	}
}
