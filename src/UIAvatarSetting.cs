/*
 * A Unity screen that edits the appearance of one equipment deck's avatar: face, helmet, armor and
 * arms. Create instantiates the prefab and calls Open, which copies the deck's style into a
 * working EquipStyle; Start then loads the LWF layouts, wires the buttons, builds the avatar and
 * requests equipment and avatar lists before filling the thumbnails. Choosing a part opens a list,
 * and picking an item writes into the working copy, redraws the avatar and thumbnail, and closes
 * the list. The OK button sends the copy to the server only when it differs from the deck and
 * copies it back on success. While m_lock holds a live object (request, popup, sort panel or
 * closing), most input is ignored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LWF;

public class UIAvatarSetting : MonoBehaviour
{
	// ソート設定ページ情報
	public const string FACE_SETTING	= "AvatarSettingFace";
	public const string ARMS_SETTING	= "AvatarSettingArms";
	public const string ARMOR_SETTING	= "AvatarSettingArmor";
	public const string HELMET_SETTING	= "AvatarSettingHelmet";

	[SerializeField] private LWFObjectEx m_layout;
	[SerializeField] private UIControl m_touchControl;

	[SerializeField] private LWFObjectEx m_buttonLayout;

	[SerializeField][Header("アバター制御")]
	private GameObject m_avatarObject;
	[SerializeField] private AvatarTouchView m_avatarTouch;
	[SerializeField] private Transform m_avatarPointSlash;
	[SerializeField] private Transform m_avatarPointPrick;
	[SerializeField] private Transform m_avatarPointBlunt;

	[SerializeField] private GameObject m_shadowObject;
	private AvatarBase m_avatar;
	
	[SerializeField][Header("装備中サムネイル")]
	private GameObject		m_thumbRoot;

	[SerializeField][Header("一覧制御")]
	private LWFObjectEx m_summaryLayout;
	[Serializable]
	protected class SummaryInfo
	{
		public UIAvatarPartList.Category category;
		public string label; // 一覧の種類
		public EquipThumb thumb;
		public string button;
	}
	/// <summary>
	/// One entry per part category: label selects the frame of the avt_catalog movie, button names
	/// the layout button switched on while that list is open, and thumb shows the equipped item.
	/// </summary>
	[SerializeField] private SummaryInfo[] m_summaryInfo;
	[SerializeField] private UIAvatarPartList m_equipList;
	// equip
	[SerializeField] private GameObject		m_sortPrefab;		// ソートパネルプレハブ

	private EquipDeck		m_equipDeck;
	/// <summary>
	/// Working copy edited by the lists; the deck and user style receive it only after the server
	/// accepts it in OnRequestEnded.
	/// </summary>
	private EquipStyle		m_context;
	/// <summary>
	/// Built once by ReSetThumb and reused for every later thumbnail lookup.
	/// </summary>
	private List<EquipMaster> m_equipAll = null;
	/// <summary>
	/// Null while no list is open; OnItemSelected, OpenSort and GetPageName all dereference it.
	/// </summary>
	private SummaryInfo m_currentInfo;

	// アバター面変更を分離する
	private bool m_viewMode = false;

	private bool m_destroyOnClose;
	private UnityEngine.Object m_callbackOwner;
	private Action m_closeCallback;

	/// <summary>
	/// Tested with Unity's object truthiness, so it stops blocking once the object it holds is
	/// destroyed.
	/// </summary>
	private UnityEngine.Object m_lock;


	/// <summary>
	/// Open runs right after instantiation, before Start, so m_context exists when InitAvatar
	/// builds the avatar. m_destroyOnClose is set only here, so instances not made through Create
	/// are deactivated by End instead of destroyed.
	/// </summary>
	static public UIAvatarSetting Create( GameObject prefab, EquipDeck equipDeck, UnityEngine.Object callbackOwner = null, Action closeCallback = null )
	{
		GameObject go = Utility.Instantiate( prefab );
		var comp = go.GetComponent<UIAvatarSetting>();
		comp.Open( equipDeck, callbackOwner, closeCallback );

		comp.m_destroyOnClose = true;
		return comp;
	}


	void Start()
	{
		// 表示の準備
		m_layout.Load( m_layout.lwfName, false );
		m_buttonLayout.Load( m_buttonLayout.lwfName, false );
		// Offsets the button layout vertically by twice UIScreen.difference.y.
		m_buttonLayout.Move( 0, UIScreen.difference.y * 2f );

		// 初期位置
		m_layout.GotoAndPlayMovie("_root", "avatar_setting_top", false );
		m_buttonLayout.GotoAndPlayMovie("_root", "avatar_setting_top", false );
		m_buttonLayout.GotoAndPlayMovie("btn_remove", "on", false );

		// 各部位ボタン
		m_layout.AddButtonReleaseHandler( "in_hit_btn_avt_face", () => { OpenSummary( UIAvatarPartList.Category.Face ); } );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_avt_helmet", () => { OpenSummary( UIAvatarPartList.Category.Helmet ); } );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_avt_arms", () => { OpenSummary( UIAvatarPartList.Category.Arms ); } );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_avt_armor", () => { OpenSummary( UIAvatarPartList.Category.Armor ); } );

		m_layout.AddButtonReleaseHandler( "in_hit_btn_avt_setting", () => { SetViewMode(false); } );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_sort", OpenSort );
		m_layout.AddButtonReleaseHandler( "in_hit_btn_oder_updown", ReverseSort );

		m_layout.AddButtonReleaseHandler( "in_hit_btn_back", Back );

		m_buttonLayout.AddButtonReleaseHandler( "in_hit_btn_zoom_up", () => { SetViewMode(true); } );
		m_buttonLayout.AddButtonReleaseHandler( "in_hit_btn_zoom_out", () => { SetViewMode(false); } );

		m_buttonLayout.AddButtonReleaseHandler( "in_hit_btn_remove", OnStyleReset );
		m_buttonLayout.AddButtonReleaseHandler( "in_hit_btn_ok", OnBuildUp );

		// The avatar is built before any data arrives, from the deck copy or, without Open, from
		// the user's style.
		InitAvatar();

		// 通信
		if (! Work.hasEquipAll )
		{
			// Without the full equipment list, equipment data is fetched first and OnGetEquipData
			// chains to the avatar list; otherwise only the avatar list is requested.
			m_lock = ApiCommand.GetEquipData( gameObject, OnGetEquipData );
			LoadingIcon.Add( m_lock );
		}
		else
		{
			m_lock = ApiCommand.GetAvatarList( gameObject, OnGetAvatarItem );
			LoadingIcon.Add( m_lock );
		}

		// Unsubscribed in OnDestroy.
		m_equipList.selectCallback += OnItemSelected;
	}
	/// <summary>
	/// A failed or empty result re-issues the same request with no retry count; success moves on to
	/// the avatar list request.
	/// </summary>
	private void OnGetEquipData( CommandResult result, CommandError error )
	{
		if (result == null || error != null )
		{
			m_lock = ApiCommand.GetEquipData( gameObject, OnGetEquipData );
			LoadingIcon.Add( m_lock );
		}
		else
		{
			m_lock = ApiCommand.GetAvatarList( gameObject, OnGetAvatarItem );
			LoadingIcon.Add( m_lock );
		}
	}
	private void OnGetAvatarItem( CommandResult result, CommandError error )
	{
		if (result == null || error != null )
		{
			LoadingIcon.Add( m_lock );
		}
		else
		{
			// Success imports the result into Work and draws the thumbnails from the user's stored
			// style.
			Work.Import( result );

			// サムネイル生成
			ReSetThumb( Work.userData.style );
		}
	}

	/// <summary>
	/// The cached list joins owned equipment, avatar items and the four default-style parts, so a
	/// slot still holding a default part finds a thumbnail. Each slot is then matched by equipID
	/// (Head goes to Helmet, Body to Armor); Find yields null when nothing matches and that null is
	/// passed on to the thumbnail.
	/// </summary>
	private void ReSetThumb( AvatarContext style )
	{
		if (m_equipAll == null )
		{
			m_equipAll = new List<EquipMaster>();
			m_equipAll.AddRange( Work.equipList.ToArray() );
			m_equipAll.AddRange( Work.avaterItemList.ToArray() );
			// #3273 初期装備もアバター要素として加える
			m_equipAll.Add( new EquipMaster( Work.db.defaultStyle.Arms, 1, Work.db.defaultStyle.ArmsType ) );
			m_equipAll.Add( new EquipMaster( Work.db.defaultStyle.Head, 2, 0 ) );
			m_equipAll.Add( new EquipMaster( Work.db.defaultStyle.Face, 2, 0 ) );
			m_equipAll.Add( new EquipMaster( Work.db.defaultStyle.Body, 2, Work.db.defaultStyle.BodyType ) );
		}

		SetThumb( m_equipAll.Find( i => i.equipID == style.Face ), UIAvatarPartList.Category.Face );
		SetThumb( m_equipAll.Find( i => i.equipID == style.Arms ), UIAvatarPartList.Category.Arms );
		SetThumb( m_equipAll.Find( i => i.equipID == style.Head ), UIAvatarPartList.Category.Helmet );
		SetThumb( m_equipAll.Find( i => i.equipID == style.Body ), UIAvatarPartList.Category.Armor );


	}

	// 自分のフレームで呼ばれてる&実機だと動かないからここでフィルタリングしてやる。
	private void OnEnable()
	{
		// Paired with OnDisable so taps outside the UI close the list only while this screen is
		// active.
		InputEvent.touchUp += OnTapFreeSpace;
	}
	// 自分のフレームで呼ばれてる&実機だと動かないからここでフィルタリングしてやる。
	private void OnDisable()
	{
		InputEvent.touchUp -= OnTapFreeSpace;
	}

	void OnDestroy()
	{
		m_equipList.selectCallback -= OnItemSelected;

		// The callback runs only if its owner object still exists, and is cleared so it can run at
		// most once.
		if( m_closeCallback != null )
		{
			if( m_callbackOwner )
			{
				m_closeCallback();
			}
			m_closeCallback = null;
		}
	}

	// 正面表示 オン・オフ
	private void SetViewMode( bool state )
	{
		// Skips replaying the animations when the mode does not change. Zoomed mode hides the
		// thumbnails and enables touch control of the avatar.
		if ( m_viewMode != state )
		{
			m_viewMode = state;

			m_layout.lwf.rootMovie.GotoAndPlay( m_viewMode?"zoom_up":"avatar_setting_top" );
			m_buttonLayout.lwf.rootMovie.GotoAndPlay( m_viewMode?"zoom_up":"avatar_setting_top" );

			m_thumbRoot.SetActive( !m_viewMode );

			m_avatarTouch.enabled = state;
		}		
	}


	private void InitAvatar()
	{
		// 暫定で影を隠しておく
		m_shadowObject.SetActive( false );
		// The shadow stays hidden until AvatarBase.Create reports its sprite through the callback.
		m_avatar = AvatarBase.Create( m_context ?? Work.userData.style, m_avatarObject, false, (Sprite s) => {
			m_shadowObject.SetActive( true );
		});
	}
	private void UpdateAvatar()
	{
		// Does nothing until the avatar exists and Open has supplied a working copy.
		if( m_avatar )
		{
			if( m_context != null )
			{
				m_avatar.ChangeContext( m_context );
			}
		}
	}

	private bool IsDirty()
	{
		// Compares only ids and serials of arms, body and head plus the face; ArmsType, BodyType
		// and MotionId differences alone do not count as changes.
		return
			m_context.ArmsSerial != m_equipDeck.style.ArmsSerial ||
			m_context.Arms != m_equipDeck.style.Arms ||
			m_context.BodySerial != m_equipDeck.style.BodySerial ||
			m_context.Body != m_equipDeck.style.Body ||
			m_context.HeadSerial != m_equipDeck.style.HeadSerial ||
			m_context.Head != m_equipDeck.style.Head ||
			m_context.Face != m_equipDeck.style.Face ||
			false;
	}

	/// <summary>
	/// サムネイルをセット						
	/// </summary>
	private void SetThumb( EquipMaster equip, UIAvatarPartList.Category category )
	{
		// Uses the first entry for the category; a category with no configured entry is skipped
		// silently.
		var info = Array.Find( m_summaryInfo, i => i.category == category );
		if (info == null )
		{
			return;
		}
		info.thumb.SetEquip( equip );
	}

	/// <summary>
	/// 一覧を開いているか否か
	/// </summary>
	private bool IsOpenSummay()
	{
		// Open state is read from the summary layout's active flag, not from m_currentInfo.
		return m_summaryLayout.gameObject.activeSelf;
	}

	/// <summary>
	/// 一覧を開く
	/// </summary>
	private void OpenSummary( UIAvatarPartList.Category category )
	{
		// Ignored while locked, zoomed, or before the full equipment list exists.
		if( m_lock || m_viewMode || ! Work.hasEquipAll /* #5152 */ )
		{
			return;
		}

		var info = Array.Find( m_summaryInfo, i => i.category == category );

		// 同じ一覧を指定されている場合は何もしない
		if ( info == null || m_currentInfo == info )
		{
			return;
		}

		// 別の一覧だった時はそちらを閉じてから開く
		CloseSummary();

		m_equipList.SetList( category );
		m_currentInfo = info;
		{
			// The summary layout is loaded only on the first open. Its handler converts the
			// summary_item_tgt movie's position to global coordinates and sets the list's local Y
			// to minus that Y minus 160, so a global Y of 40 puts the list at -200.
			if ( ! m_summaryLayout.isLoaded )
			{
				m_summaryLayout.Load( m_summaryLayout.lwfName, false );
				m_summaryLayout.AddMovieEventHandler( "summary_item_tgt", null, null, null, null, ( LWF.Movie m ) => {
						var p = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
						m_equipList.transform.SetLocalY( -p.y - 160f );
					} );
			}

			m_summaryLayout.gameObject.SetActive( true );
			m_summaryLayout.GotoAndPlayMovie( "avt_catalog", m_currentInfo.label, false );

			// #3273 各部位でテキストが被るのでクリアしておく
			m_summaryLayout.SetText( "txt_avt_face", string.Empty );
			m_summaryLayout.UpdateLWF( 0, int.MinValue, int.MinValue, false, false );
		}

		// 顔選択以外なら背景エフェクトを切り替える
		if ( m_currentInfo.category != UIAvatarPartList.Category.Face )
		{
			// The face list keeps the top background; every other part switches to equip_select.
			m_layout.lwf.rootMovie.GotoAndPlay( "equip_select" );
		}

		// どの一覧を開いてるか識別するために該当個所をONにしておく
		m_layout.GotoAndPlayMovie( m_currentInfo.button, "on", false );
		
		
		// 固定要素をONに。
		m_buttonLayout.lwf.rootMovie.GotoAndPlay( "equip_select" );

		// 一覧が開いた時点でソート設定がわかるので復元しておく
		{
			// Restores the sort label and the order arrow from the saved setting for this
			// category's page.
			var setting = GetSortSetting();

			m_layout.GotoAndPlayMovie( "btn_sort_set_mc", setting.sortLabel, false );
			m_layout.GotoAndPlayMovie( "btn_oder_updown", setting.bAscending ? "oder_down" : "oder_up", false );
		}
	}

	// アバター面をインタラクトしている時は無視する
	void OnTapFreeSpace( InputEventData e )
	{
		// Only taps that hit no UI close the list and leave zoomed mode.
		if ( e.tapped && !e.touchUI )
		{
			CloseSummary();
			if ( m_viewMode )
			{
				SetViewMode( false );
			}
		}	
	}

	/// <summary>
	/// 一覧を閉じる
	/// </summary>
	private void CloseSummary()
	{
		// No-op when nothing is open. Clearing m_currentInfo at the end is what lets the same
		// category be opened again.
		if ( m_currentInfo == null )
		{
			return;
		}

		m_summaryLayout.gameObject.SetActive( false );
		m_layout.lwf.rootMovie.GotoAndPlay( "avatar_setting_top" );

		m_layout.GotoAndPlayMovie( m_currentInfo.button, "off", false );
			
		{
			m_buttonLayout.lwf.rootMovie.GotoAndPlay( "avatar_setting_top" );
		}

		m_currentInfo = null;
	}

	/// <summary>
	/// アイテム選択
	/// </summary>
	private void OnItemSelected( EquipMaster equip )
	{
		// Each branch writes only when the item fits the category; a mismatched item leaves the
		// style untouched, but the list still closes at the end.
		switch (m_currentInfo.category )
		{
			case UIAvatarPartList.Category.Face:
				if ( equip.equipType == EquipType.Protector )
				{
					m_context.Face = equip.equipID;
					SetThumb( equip, UIAvatarPartList.Category.Face );
					UpdateAvatar();
					m_avatarTouch.Reset();
				}
				break;
			case UIAvatarPartList.Category.Helmet:
				if( equip.isProtector )
				{
					m_context.Head = equip.equipID;
					// Avatar items are stored with serial 0; owned items take the serial of the
					// matching entry in the player's protector or arms list.
					if( equip.isAvatar )
					{
						m_context.HeadSerial = 0;
					}
					else
					{
						m_context.HeadSerial = Work.protectorList.Find( i => i.equipID == equip.equipID ).serialNo;
					}
					
					SetThumb( equip, UIAvatarPartList.Category.Helmet );
					UpdateAvatar();
					m_avatarTouch.Reset();
				}
				break;
			case UIAvatarPartList.Category.Armor:
				if( equip.isProtector )
				{
					m_context.BodyType = equip.bodyType;
					m_context.Body = equip.equipID;
					if( equip.isAvatar )
					{
						m_context.BodySerial = 0;
					}
					else
					{
						m_context.BodySerial = Work.protectorList.Find( i => i.equipID == equip.equipID ).serialNo;
					}
					
					SetThumb( equip, UIAvatarPartList.Category.Armor );
					UpdateAvatar();
					m_avatarTouch.Reset();
				}
				break;
			case UIAvatarPartList.Category.Arms:
				if( equip.isArms )
				{ 
					m_context.ArmsType = equip.armsType;
					m_context.Arms = equip.equipID;
					if( equip.isAvatar )
					{
						m_context.ArmsSerial = 0;
					}
					else
					{
						m_context.ArmsSerial = Work.armsList.Find( i => i.equipID == equip.equipID ).serialNo;
					}
					
					SetThumb( equip, UIAvatarPartList.Category.Arms );
					UpdateAvatar();
					
					// Arms type 1 moves the touch view to the slash point, 2 to blunt and 3 to
					// prick; any other type leaves it where it is.
					switch (equip.armsType )
					{
						case 1:
							m_avatarTouch.MoveTo(m_avatarPointSlash);
							break;
						case 2:
							m_avatarTouch.MoveTo(m_avatarPointBlunt);
							break;
						case 3:
							m_avatarTouch.MoveTo(m_avatarPointPrick);
							break;
					}
				}
				break;			
		}

		CloseSummary();
	}

	/// <summary>
	/// 表示されてるアバターデータを初期状態に戻す
	/// </summary>
	private void OnStyleReset()
	{
		// Resets only the working copy; nothing reaches the server until OK is pressed.
		m_context.SetStyle( Work.db.defaultStyle );
		UpdateAvatar();
		ReSetThumb( m_context );
	}

	/// <summary>
	/// ビルトアップボタンが押されたら表示されてるアバターデータを反映・サーバに送信
	/// </summary>
	private void OnBuildUp()
	{
		if( m_lock)
		{
			return;
		}
		// When nothing changed, the screen closes without a request.
		if (IsDirty() )
		{
			// Each part sends its serial when non-zero, otherwise its item id: HeadSerial 0 with
			// Head 5001 sends 5001.
			m_lock = ApiCommand.SetStyle(
				gameObject,
				m_equipDeck.deckNo,
				m_context.ArmsSerial == 0 ? m_context.Arms : m_context.ArmsSerial,
				m_context.HeadSerial == 0 ? m_context.Head : m_context.HeadSerial,
				m_context.BodySerial == 0 ? m_context.Body : m_context.BodySerial,
				m_context.Face,
				OnRequestEnded
				);
			LoadingIcon.Add( m_lock );
		}
		else
		{
			End();
		}
	}

	// 開く時に情報叩き込んどこう。
	private void Open( EquipDeck equipDeck, UnityEngine.Object callbackOwner = null, Action closeCallback = null )
	{
		m_equipDeck		= equipDeck;
		// Copying the deck style keeps edits away from the deck until the server accepts them; the
		// motion is forced to the idle pose.
		m_context		= new EquipStyle( equipDeck.style );
		m_context.MotionId 	= AvatarDefine.MotionId.mypage_idle;
		m_callbackOwner = callbackOwner;
		m_closeCallback = closeCallback;
	}

	/// <summary>
	/// ソートボタンが押された
	/// </summary>
	private void OpenSort()
	{
		// The sort panel is kept in m_lock, blocking other input while it is open. Face maps to
		// SortType.All, Arms to Arms, and Armor and Helmet to AvatarProtector.
		if( m_lock == null )
		{
			var pageName = FACE_SETTING;
			var type = SortType.All;
			switch( m_currentInfo.category )
			{
				case UIAvatarPartList.Category.Face:
					type = SortType.All;
					pageName = FACE_SETTING; break;
				case UIAvatarPartList.Category.Arms:
					type = SortType.Arms;
					pageName = ARMS_SETTING; break;
				case UIAvatarPartList.Category.Armor:
					type = SortType.AvatarProtector;
					pageName = ARMOR_SETTING; break;
				case UIAvatarPartList.Category.Helmet:	
					type = SortType.AvatarProtector;
					pageName = HELMET_SETTING; break;
			}
			// The callback captures pageName at open time and rebuilds the list and sort label
			// only if a list is still open.
			m_lock = UIEquipSort.Create( m_sortPrefab, type, pageName,() => {
				// #3108 ソート変更したら再描画する
				if( m_equipList != null && m_currentInfo != null )
				{
					m_equipList.Clear();
					m_equipList.SetList( m_currentInfo.category );
					m_layout.GotoAndPlayMovie( "btn_sort_set_mc", Work.sortSettingsList.GetSetting(pageName).sortLabel, false );
				}
			});
		}
	}

	/// <summary>
	/// 現在のソート部位から識別ページ名を取得
	/// </summary>
	private string GetPageName()
	{
		// Face and any unlisted category share the face page.
		switch( m_currentInfo.category )
		{
			case UIAvatarPartList.Category.Face:
			default:
				return FACE_SETTING;

			case UIAvatarPartList.Category.Arms:
				return ARMS_SETTING;

			case UIAvatarPartList.Category.Armor:
				return ARMOR_SETTING;

			case UIAvatarPartList.Category.Helmet:
				return HELMET_SETTING;

		}
	}
	/// <summary>
	/// ソート設定を取得
	/// </summary>
	private EquipSortSettings GetSortSetting()
	{
		return Work.sortSettingsList.GetSetting( GetPageName() );
	}
	/// <summary>
	/// ソートの昇順降順切り替え
	/// </summary>
	private void ReverseSort()
	{
		// GetPageName reads m_currentInfo, so the flip applies to the open list's page and is
		// saved immediately.
		var setting = GetSortSetting();
		setting.bAscending = !setting.bAscending;
		SetSortSetting( setting, true );
		// 一覧再描画
		if( m_equipList != null && m_currentInfo != null )
		{
			m_equipList.Clear();
			m_equipList.SetList( m_currentInfo.category );
			m_layout.GotoAndPlayMovie( "btn_sort_set_mc", setting.sortLabel, false );
		}

		m_layout.GotoAndPlayMovie( "btn_oder_updown", setting.bAscending ? "oder_down" : "oder_up", false );
	}
	/// <summary>
	/// ソート設定保存
	/// </summary>
	private void SetSortSetting( EquipSortSettings setting, bool bSave = false )
	{
		// The setting is always stored under the current page, but written to persistent storage
		// only when bSave is true.
		string pageName = GetPageName();
		Work.sortSettingsList.SetSetting( pageName, setting );
		if( bSave )
		{
			Work.sortSettingsList.Save( pageName );
		}
	}

	/// <summary>
	/// 戻る
	/// </summary>
	public void Back()
	{
		if( m_lock )
		{
			// 通信中に操作できないように
			return;
		}
		// 一覧を開いているときは閉じる
		if( IsOpenSummay() )
		{
			// Priority is: close an open list, otherwise leave zoom, otherwise close the screen.
			CloseSummary();
		}
		else if ( m_viewMode )
		{
			SetViewMode( false );
		}
		else
		{
			End();
		}
	}
	private void OnRequestEnded( CommandResult result, CommandError error )
	{
		// A transport error closes the screen without copying the working style anywhere.
		if( error != null )
		{
			// #3187 エラー時も画面を閉じる
			End();
			return;
		}
	
		int errorId = result.GetInt("error", 0);
		if( errorId != 0 )
		{
			// A server error id shows a popup held in m_lock, and the screen closes once it is
			// dismissed.
			m_lock = MessagePopup.Check("SetStyle Error:" + errorId, () => { End(); } );
		}
		else
		{
			// On success the working copy is written to both the user's style and the deck before
			// closing.
			m_context.CopyTo( Work.userData.style );
			m_context.CopyTo( m_equipDeck.style );
			End();
		}
	}
	private void End()
	{
		// Instances from Create set m_lock to themselves so input stays blocked during the blur,
		// then are destroyed, which fires the close callback in OnDestroy; others are only
		// deactivated, which unsubscribes the tap handler.
		TransitionManager.Inst.InitLeaveTransition( this.gameObject, true );
		if ( m_destroyOnClose )
		{
			m_lock = this;
			ScreenTransitionBlur.Start( () => {
				GameObject.Destroy( this.gameObject );
			} );
		}
		else
		{
			this.gameObject.SetActive( false );
		}

	}
}
