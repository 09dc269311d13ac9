/*
 * Drives the user profile window. Create instantiates the prefab with a member and a close
 * callback. Start runs Init to load the layout and hook the buttons, then requests the full
 * profile, and OnReceiveProfile imports it before Refresh redraws the fields. m_lock is shared by
 * the actions as a busy marker holding the current request, popup or child window, and the
 * handlers do nothing while it is set. s_meCount limits the player's own profile to one counted
 * window, and OnDestroy fires the close callback.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;
using LWF;

// ユーザープロフィールウィンドウのスクリプトです
public class UserProfile : MonoBehaviour
{
	// 下部ボタンの置き場
	private const string	kBottomName	= "bottom_set";
	// 各部品
	private const string	kName		= "txt_name";
	private const string	kComment	= "txt_comment";
	private const string	kLastLogin	= "txt_last_log_in";

	[SerializeField] protected	LWFObjectEx	m_layout;

	// 操作制御クラス
	[SerializeField] private UIControl		m_control;
	// 読み込み先のキーボード
	[SerializeField] private Keyboard		m_keyboard;

	[Header( "装備表示" )]
	[SerializeField] private EquipThumb		m_thumbArms;
	[SerializeField] private EquipThumb		m_thumbHelmet;
	[SerializeField] private EquipThumb		m_thumbArmor;
	private EquipData						m_arms;
	private EquipData						m_helmet;
	private EquipData						m_armor;

	// 称号
	[SerializeField] private ItemThumbnail	m_thumbTitle1;
	[SerializeField] private ItemThumbnail	m_thumbTitle2;

	[Header( "アバター" )]
	[SerializeField] private		GameObject			m_avatarObject;
	[SerializeField] private		Transform			m_avatarPreviewPoint;
	[SerializeField] private		AvatarTouchView		m_avatarTouch;

	[SerializeField] private		GameObject			m_shadowObject;

	private AvatarBase				m_avatar;

	[Header( "エール" )]
	[SerializeField] private	GameObject			m_yellListPrefab;
	[Header( "フォロワー" )]
	[SerializeField] private	GameObject			m_followerPrefab;
	[Header( "称号履歴" )]
	[SerializeField] private	GameObject			m_historyPrefab;

	/// <summary>
	/// Which record tab is showing; SwapRecord flips it and SetRecord stores it.
	/// </summary>
	private Record							m_record;
	/// <summary>
	/// Raid battle figures filled from boss_normal and drawn on the Result tab.
	/// </summary>
	private RecordData						m_recordResult	= new RecordData();
	private RecordData						m_recordRanking	= new RecordData();

	// SPバトル得点表示
	private int								m_warRankPoint;
	private int								m_warRankDamage;

	// 表示モード
	private Mode							m_mode;

	// パネルのモードです

	private	enum Mode
	{
		Portal,
		Preview,
	}

	// 記録の場所です

	private enum Record
	{
		Result,
		Ranking,
	}

	// 戦績の記録です
	private class RecordData
	{
		public int join;
		public int defeat;
		public int rank_ss;
		public int rank_s;
		public int rank_a;
		public int rank_b;
		public int rank_c;
		public int rank_d;
		public int rank_e;
		public int rank_f;

		/// <summary>
		/// Copies each known key into its field. Unknown keys are ignored, and absent keys keep
		/// their previous value, which is 0 for a fresh instance.
		/// </summary>
		public void Import( CommandResult param )
		{
			foreach ( ComValue x in param )
			{
				switch ( x.Key )
				{
				case "boss_join_count":
					join = x.GetInt();
					break;

				case "boss_defeat_count":
					defeat = x.GetInt();
					break;

				case "rank_ss":
					rank_ss = x.GetInt();
					break;

				case "rank_s":
					rank_s = x.GetInt();
					break;

				case "rank_a":
					rank_a = x.GetInt();
					break;

				case "rank_b":
					rank_b = x.GetInt();
					break;

				case "rank_c":
					rank_c = x.GetInt();
					break;

				case "rank_d":
					rank_d = x.GetInt();
					break;

				case "rank_e":
					rank_e = x.GetInt();
					break;

				case "rank_f":
					rank_f = x.GetInt();
					break;
				}
			}
		}
	}

	protected MemberData					m_memberData;

	/// <summary>
	/// Busy marker holding the pending request, open popup or child window. EditName and
	/// EditComment test it through Unity's Object-to-bool conversion, which is false for null or
	/// destroyed objects.
	/// </summary>
	private Object							m_lock;

	/// <summary>
	/// Invoked from OnDestroy and then cleared, so it runs at most once.
	/// </summary>
	protected System.Action					m_callback;

	// プロフィールウィンドウを表示
	public static UserProfile CreateMyself( System.Action callback = null )
	{
		return Create( Work.userData, callback );
	}

	// プロフィールウィンドウを表示
	public static UserProfile Create( MemberData memberData, System.Action callback = null )
	{
		// For the own profile, this returns null while one window is already counted, so callers
		// must allow for a null result. Otherwise the count is raised here for the window being
		// created.
		if ( memberData.isMe )
		{
			// メニューにもあるので2つ以上開かない
			if ( s_meCount > 0 )
			{
				return null;
			}
			s_meCount++;
		}

		GameObject prefab = PrefabCache.Load( "UI/Prefabs/UserProfile" );
		UserProfile instance = Utility.Instantiate<UserProfile>( prefab );

		// Assigned before Start runs, so Init and the profile request use this member.
		instance.m_memberData = memberData;
		instance.m_callback = callback;
		return instance;
	}

	// 自分のプロフィール
	private static int		s_meCount;

	// 引数で指定したメンバーをセットします
	private void Init( MemberData memberData )
	{
		// Set first because UnsetViewMode and Refresh below read it.
		m_memberData	= memberData;

		// 既に読み込んであるなら処理しない
		if ( !m_layout.isLoaded )
		{
			// 画面読み込み
			m_layout.Load( m_layout.lwfName );

			// 戻るボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_btn_back", Back );

			// 画面拡大ボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_btn_zoom_up", SetViewMode );

			// 画面縮小ボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_btn_zoom_out", UnsetViewMode );

			// Both the request and cancel hit areas go to FriendRequest, which picks the action
			// from the member's current state.
			m_layout.AddButtonReleaseHandler( "in_hit_btn_friend_request", FriendRequest );
			m_layout.AddButtonReleaseHandler( "in_hit_btn_friend_cancel", FriendRequest );

			// 記録の呼び出しボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_tab_ranking", SwapRecord );
			// Either tab calls SwapRecord, which flips the tab whichever one was pressed.
			m_layout.AddButtonReleaseHandler( "in_hit_tab_result", SwapRecord );

			// エールボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_btn_comment", Yell );
			// エール履歴ボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_btn_comment_history", CreateYellList );
			// フォロワー一覧ボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_follower_summary", CreateFollowList );
			// 称号履歴ボタンアクション
			m_layout.AddButtonReleaseHandler( "in_hit_btn_badge_history", CreateTitleList );

			m_layout.AddButtonReleaseHandler( "in_hit_btn_follow", FollowRequest );

			// 各自分の情報カスタムボタン
			m_layout.AddButtonReleaseHandler( "in_hit_btn_my_name", EditName );
			m_layout.AddButtonReleaseHandler( "in_hit_comment_edit", EditComment );

			// 装備アイテムの呼び出しボタン
			m_layout.AddMovieEventHandler( "img_arms_tgt",		null, null, null, null, ( m ) =>
			{
				// Places the thumbnail at the target's position converted to root coordinates. The
				// y value is negated to map the LWF axis onto the transform's axis, and the four
				// handlers below do the same.
				LWF.Point pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
				m_thumbArms.transform.SetLocalXY( pos.x, -pos.y );
			} );
			m_layout.AddMovieEventHandler( "img_helmet_tgt",	null, null, null, null, ( m ) =>
			{
				LWF.Point pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
				m_thumbHelmet.transform.SetLocalXY( pos.x, -pos.y );
			} );
			m_layout.AddMovieEventHandler( "img_armor_tgt",		null, null, null, null, ( m ) =>
			{
				LWF.Point pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
				m_thumbArmor.transform.SetLocalXY( pos.x, -pos.y );
			} );

			m_layout.AddMovieEventHandler( "badge_bg01",		null, null, null, null, ( m ) =>
			{
				LWF.Point pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
				m_thumbTitle1.transform.SetLocalXY( pos.x, -pos.y );
			} );
			m_layout.AddMovieEventHandler( "badge_bg02",		null, null, null, null, ( m ) =>
			{
				LWF.Point pos = m.parent.LocalToGlobal( new LWF.Point( m.x, m.y ) );
				m_thumbTitle2.transform.SetLocalXY( pos.x, -pos.y );
			} );
		}

		// ボタン処理を表示によって切り替え
		m_layout.GotoAndPlayMovie( kBottomName, GetButtonSetLabel(), false );

		// キャプション反映
		UpdateYellButton();

		// 縮小した状態で初期化する
		UnsetViewMode();

		// 装備を初期化
		m_thumbArms		.Clear();
		m_thumbHelmet	.Clear();
		m_thumbArmor	.Clear();

		// 自分自身の情報をセットして画面を開いたら最初に見えないパーツを隠し切る
		m_layout.MoveMovie( kBottomName, 0.0f, UIScreen.difference.y );
		// The shadow stays hidden until AvatarBase.Create reports back through the callback below.
		m_shadowObject.SetActive( false );

		// アバター作成
		m_avatar = AvatarBase.Create( m_memberData.style, m_avatarObject, false, ( s ) =>
		{
				m_shadowObject.SetActive( true );
		} );

		Refresh();
	}

	/// <summary>
	/// Redraws every field from m_memberData, then the friend and follow state and the record
	/// panel. The panel is always set back to the Result tab, so zoom toggles and newly received
	/// data also reset the tab.
	/// </summary>
	protected virtual void Refresh()
	{
		// プロフィール項目反映
		m_layout.SetText( kName, m_memberData.name, false );
		m_layout.SetText( "txt_user_id", m_memberData.playerID );
		m_layout.SetText( kComment, m_memberData.comment, false );

		// レベル
		m_layout.SetNumberMovie( "_root.lv_counter", m_memberData.level );
		// タフネス＝体力
		m_layout.SetNumberMovie( "_root.hp_counter", m_memberData.lifeMax );
		// アタック
		m_layout.SetNumberMovie( "_root.battle_point_counter", m_memberData.totalPower );
		// ランク
		m_layout.SetNumberMovie( "_root.rank_counter", m_memberData.rank );
		// ファイター力
		m_layout.SetNumberMovie( "_root.attack_counter", m_memberData.offense );
		// ブレイド力
		m_layout.SetNumberMovie( "_root.defense_counter", m_memberData.defense );
		// メイジ力
		m_layout.SetNumberMovie( "_root.critical_counter", m_memberData.critical );
		// 最終ログイン
		m_layout.SetText( kLastLogin, m_memberData.login.ToString( Lang.Get( Lang.System.DateTimeFormat ) ) );
		// 装備変更の表示
		m_layout.GotoAndPlayMovie( "prof_baloon", ( m_memberData.isMe ) ? "mypc" : "pc", false );

		UpdateFriendButton();

		// 記録の表示
		SetRecord( Record.Result, m_recordResult );
	}

	// ボタンの状態を取得
	private string GetButtonSetLabel()
	{
		// Preview uses one zoomed button set for every profile; otherwise the own profile and
		// other profiles use different sets.
		if ( m_mode == Mode.Preview )
		{
			return "bottom_pc_zoom_in";
		}
		
		return ( m_memberData.isMe ) ? "bottom_my_pc" : "bottom_pc";
	}

	// プロフィールウィンドウ開始
	protected virtual void Start()
	{
		// Init runs before the request, so the window shows the data already held while the full
		// profile loads. m_lock blocks other actions during the request.
		Init( m_memberData ?? Work.userData );
		m_lock = ApiCommand.GetUserProfile( gameObject, m_memberData.userID, OnReceiveProfile );
		LoadingIcon.Add( m_lock );
	}

	// 自分のプロフィールならカウントする
	private void OnEnable()
	{
		// When enabling happens inside Instantiate, m_memberData is still null and nothing is
		// counted here, because Create has already counted that window.
		if ( m_memberData != null && m_memberData.isMe )
		{
			s_meCount++;
		}
		MenuDock.ShowMarquee( Lang.Get( Lang.Marquee.Profile ) );
	}

	// 自分のウィンドウか判断
	private void OnDisable()
	{
		if ( m_memberData != null && m_memberData.isMe )
		{
			s_meCount--;
		}
	}

	// 受信時の処理
	private void OnReceiveProfile( CommandResult result, CommandError error )
	{
		// On failure the window keeps what Init drew and skips Refresh.
		if ( error != null || result == null )
		{
			return;
		}

		foreach ( ComValue x in result )
		{
			switch ( x.Key )
			{
			case "user":
				CommandResult com_user = x.GetChild();
				m_memberData.Import( com_user );
				// friend_request_id is read from the same user block so that cancelling a pending
				// request has an id to send.
				ImportRequestID( com_user );
				m_avatar.ChangeContext( m_memberData.style );
				{
					// Only the first two titles are shown, and a thumbnail whose item id stays 0
					// is hidden.
					int[] titles = m_memberData.titleList;
					if ( titles.Length > 0 )
					{
						m_thumbTitle1.SetItem( titles[0], ItemThumbnail.Type.Item );
					}
					if ( titles.Length > 1 )
					{
						m_thumbTitle2.SetItem( titles[1], ItemThumbnail.Type.Item );
					}
				}
				m_thumbTitle1.gameObject.SetActive( m_thumbTitle1.itemID != 0 );
				m_thumbTitle2.gameObject.SetActive( m_thumbTitle2.itemID != 0 );
				break;

			case "equip":
				x.Export( ImportStyleEquip );
				break;

			case "score":
				break;

			case "result":
				foreach ( ComValue x1 in x.GetChild() )
				{
					switch ( x1.Key )
					{
					// レイド戦の記録
					case "boss_normal":
						// boss_normal feeds the Result tab record and boss_super the ranking
						// record.
						x1.Export( m_recordResult.Import );
						break;

					// SPバトルの記録
					case "boss_super":
						x1.Export( m_recordRanking.Import );
						break;
					}

				}
				break;

			case "war_info":
				foreach ( ComValue x1 in x.GetChild() )
				{
					switch ( x1.Key )
					{
					case "point_ranking_rank":
						m_warRankPoint = x1.GetInt();
						break;

					case "damage_ranking_rank":
						m_warRankDamage = x1.GetInt();
						break;
					}
				}
				break;
			}
		}

		// Redraws with the imported data, which also resets the record panel to the Result tab.
		Refresh();
	}

	// 装備のインポート
	private void ImportStyleEquip( CommandResult param )
	{
		// Maps the hand, head and body slots to the arms, helmet and armor thumbnails, building a
		// fresh AvaterItem for each slot; other keys are ignored.
		foreach ( ComValue x in param )
		{
			switch ( x.Key )
			{
			case "hand":
				AvaterItem element = new AvaterItem();
				x.Export( element.Import );
				m_thumbArms.SetEquip( element );
				break;

			case "head":
				AvaterItem helmet = new AvaterItem();
				x.Export( helmet.Import );
				m_thumbHelmet.SetEquip( helmet );
				break;

			case "body":
				AvaterItem body = new AvaterItem();
				x.Export( body.Import );
				m_thumbArmor.SetEquip( body );
				break;
			}
		}
	}

	// フレンド情報のインポート
	private void ImportRequestID( CommandResult param )
	{
		// Only friend_request_id is read; if it is absent, requestID keeps its value.
		foreach ( ComValue x in param )
		{
			switch ( x.Key )
			{
			case "friend_request_id":
				m_memberData.requestID = x.GetInt();
				break;
			}
		}
	}

	// 終了告知---------------------------------------
	private void OnDestroy()
	{
		// ウィンドウが閉じられたら、次のウィンドウを呼び出す
		if ( m_callback != null )
		{
			m_callback();
			// Cleared so the callback cannot run a second time.
			m_callback = null;
		}
	}


	// 表示モードのトグル ====================================================

	// 拡大モードで呼び出し
	private void SetViewMode()
	{
		// In zoom mode the thumbnails are hidden, the bottom buttons switch to the zoom set, and
		// touch control is enabled while the avatar moves to the preview point. Back leaves this
		// mode through UnsetViewMode.
		m_layout.lwf.rootMovie.GotoAndPlay( "pc_zoom_in" );
		m_thumbArms		.gameObject.SetActive( false );
		m_thumbHelmet	.gameObject.SetActive( false );
		m_thumbArmor	.gameObject.SetActive( false );
		m_thumbTitle1.gameObject.SetActive( false );
		m_thumbTitle2.gameObject.SetActive( false );

		m_mode = Mode.Preview;
		m_layout.GotoAndPlayMovie( kBottomName, GetButtonSetLabel(), false );
		m_avatarTouch.enabled = true;
		m_avatarTouch.MoveTo( m_avatarPreviewPoint.localPosition );
		Refresh();
	}

	// 縮小モードに戻す
	private void UnsetViewMode()
	{
		m_layout.lwf.rootMovie.GotoAndPlay( m_memberData.isMe ? "my_pc" : "pc" );
		m_thumbArms		.gameObject.SetActive( true );
		m_thumbHelmet	.gameObject.SetActive( true );
		m_thumbArmor	.gameObject.SetActive( true );
		// Title thumbnails come back only when they hold an item, while equipment thumbnails are
		// always shown again.
		m_thumbTitle1.gameObject.SetActive( m_thumbTitle1.itemID != 0 );
		m_thumbTitle2.gameObject.SetActive( m_thumbTitle2.itemID != 0 );

		m_mode = Mode.Portal;
		m_layout.GotoAndPlayMovie( kBottomName, GetButtonSetLabel(), false );
		m_avatarTouch.enabled = false;
		Refresh();
	}


	// エール送信者のリスト ========================================================

	// エール一覧を表示
	private void CreateYellList()
	{
		if ( m_lock == null )
		{
			// The returned window becomes m_lock, so other actions stay blocked while it is open;
			// the follower and title lists below do the same.
			m_lock = UIYellList.Create( m_yellListPrefab, m_memberData.userID );
		}
	}


	// フォロワーのリスト =============================

	// フォロワー一覧を表示
	protected virtual void CreateFollowList()
	{
		if ( m_lock == null )
		{
			m_lock = UIMemberList.Create( m_followerPrefab, null, null, m_memberData.userID );
		}
	}


	// 称号獲得歴の表示 =========================

	// 称号獲得歴一覧を表示
	private void CreateTitleList()
	{
		if ( m_lock == null )
		{
			// 装飾品の獲得歴簡易ダイアログ
			m_lock = Instantiate( m_historyPrefab ) as GameObject;
		}
	}


	// 記録の表示のスワップ ====================

	private void SwapRecord()
	{
		// Result switches to Ranking and Ranking to Result, with the tab sound played by
		// OnSetRecord. Refresh calls SetRecord directly and plays no sound.
		switch ( m_record )
		{
		// レイド戦の記録
		case Record.Result:
			OnSetRecord( Record.Ranking, m_recordRanking );
			break;

		// SPバトル
		case Record.Ranking:
			OnSetRecord( Record.Result, m_recordResult );
			break;
		}
	}

	// 記録をセットする
	private void OnSetRecord( Record record, RecordData data )
	{
		SoundManager.Instance.Se.PlayWithName( "se_ui_tabchange" );
		SetRecord( record, data );
	}

	// 記録をセットする
	private void SetRecord( Record record, RecordData data )
	{
		// 記録を保存
		m_record = record;

		// スワップ時のアニメ再生
		m_layout.GotoAndPlayMovie( "wind_tabs", ( m_memberData.isMe ) ? "my_pc_tabs" : "pc_tabs", false );

		// The own profile and other profiles use separate clips for the same counters.
		string	searchName	= ( m_memberData.isMe ) ? "_root.result_ranking" : "_root.pc_result_ranking";

		// 項目名の表示
		switch ( m_record )
		{
		// レイド戦の記録
		case Record.Result:
			m_layout.GotoAndPlayMovie( searchName, "battle_result" );

			//  参戦回数 
			m_layout.SetNumberMovie( searchName + ".battle_join_counter", data.join );
			// 撃破数 
			m_layout.SetNumberMovie( searchName + ".subjugation_counter", data.defeat );
			// SS
			m_layout.SetNumberMovie( searchName + ".evaluation_ss_counter", data.rank_ss );
			// S
			m_layout.SetNumberMovie( searchName + ".evaluation_s_counter", data.rank_s );
			// A
			m_layout.SetNumberMovie( searchName + ".evaluation_a_counter", data.rank_a );
			// B
			m_layout.SetNumberMovie( searchName + ".evaluation_b_counter", data.rank_b );
			// C
			m_layout.SetNumberMovie( searchName + ".evaluation_c_counter", data.rank_c );
			// D
			m_layout.SetNumberMovie( searchName + ".evaluation_d_counter", data.rank_d );
			// E
			m_layout.SetNumberMovie( searchName + ".evaluation_e_counter", data.rank_e );
			// F
			m_layout.SetNumberMovie( searchName + ".evaluation_f_counter", data.rank_f );
			break;

		// SPバトルのランキング
		case Record.Ranking:
			m_layout.GotoAndPlayMovie( searchName, "superbattle" );

			// A rank of 0 counts as unranked, so the counter plays the digit_yoko label instead of
			// showing a number.
			if ( m_warRankPoint == 0 )
			{
				m_layout.GotoAndPlayMovie( searchName + ".pt_ranking_counter", "digit_yoko" );
			}
			else
			{
				m_layout.SetNumberMovie( searchName + ".pt_ranking_counter", m_warRankPoint );
			}

			if ( m_warRankDamage == 0 )
			{
				m_layout.GotoAndPlayMovie( searchName + ".dmg_ranking_counter", "digit_yoko" );
			}
			else
			{
				m_layout.SetNumberMovie( searchName + ".dmg_ranking_counter", m_warRankDamage );
			}

			break;
		}
	}


	// ひとこと =======================================================

	private void Yell()
	{
		if ( m_lock == null )
		{
			// The callback redraws the yell button when the send window reports back.
			m_lock = UISendYell.Create( m_memberData, () => UpdateYellButton() );
		}
	}

	private void UpdateYellButton()
	{
		m_layout.GotoAndPlayMovie( "btn_aid", m_memberData.canYell ? "off" : "on" );
	}


	// フレンド ============================

	// フレンド申請
	protected virtual void FriendRequest()
	{
		// There are three paths chosen by the member's state. A friend is revoked, a member with
		// no pending request gets a request, and a pending request is withdrawn by its requestID.
		// Each path first asks for confirmation, and m_lock holds the popup, then the request,
		// then any error result.
		if ( m_lock != null )
		{
			return;
		}

		if ( m_memberData.isFriend )
		{
			// 削除申請
			m_lock = MessagePopup.YesNo( Lang.Get( Lang.Profile.RevokeFriend ),
				() =>
				{
					m_lock = ApiCommand.RevokeFriend( gameObject, m_memberData.userID, ( result, error ) =>
						{
							// A non-null result from CheckFriendError stays in m_lock, blocking
							// further actions, and the local state is left unchanged.
							m_lock = Utility.CheckFriendError( result, error );

							if ( m_lock == null )
							{
								Work.friends.Remove( m_memberData );
								m_memberData.isFriend = false;

								UpdateFriendButton();
							}
						} );
					LoadingIcon.Add( m_lock );
				}, null, null, false, true );
		}
		else
		if ( m_memberData.hasSendRequest == false )
		{
			// 申請
			m_lock = MessagePopup.YesNo( Lang.Get( Lang.Profile.RequestFriend ),
				() =>
				{
					m_lock = ApiCommand.RequestFriend( gameObject, m_memberData.userID, ( result, error ) =>
						{
							m_lock = Utility.CheckFriendError( result, error );

							if ( m_lock == null )
							{
								// A value of 1 means the request was sent, and its id is kept for
								// cancelling. A value of 2 means the other side had already asked,
								// so both become friends at once. Other values change nothing.
								switch ( result.GetInt( "success", 0 ) )
								{
								// 送信した
								case 1:
									m_memberData.requestID = result.GetInt( "request_id", 0 );
									break;
								// 相互だからフレンドになった
								case 2:
									m_memberData.isFriend = true;
									break;
								}
								UpdateFriendButton();
							}
						} );
					LoadingIcon.Add( m_lock );
				}, null, null, false, true );
		}
		else
		{
			// 申請取消
			m_lock = MessagePopup.YesNo( Lang.Get( Lang.Profile.CancelFriend ),
				() =>
				{
					m_lock = ApiCommand.RejectRequestFriend( gameObject, m_memberData.requestID, ( result, error ) =>
						{
							m_lock = Utility.CheckFriendError( result, error );

							if ( m_lock == null )
							{
								m_memberData.requestID = 0;
								UpdateFriendButton();
							}
						} );
					LoadingIcon.Add( m_lock );
				}, null, null, false, true );
		}
	}

	// フレンドステータスをセットアップ
	private void UpdateFriendButton()
	{
		// 自分以外のプロフィールなら相互かまたは片思いかを表示
		if ( !m_memberData.isMe )
		{
			// The queue holds at most two labels: friend, plus one follow label. For example,
			// isFriend, isFollow and isFollower together give friend and then w_follow, and
			// isFollower alone gives follower with tag2 invisible.
			Queue<string> list = new Queue<string>();

			// 相互フォローなら両方表示
			if ( m_memberData.isFriend )
			{
				list.Enqueue( "friend" );
			}
			if ( m_memberData.isFollow )
			{
				list.Enqueue( ( m_memberData.isFollower ) ? "w_follow" : "follow" );
			}
			else
			if ( m_memberData.isFollower )
			{
				list.Enqueue( "follower" );
			}
			m_layout.GotoAndPlayMovie( "friend_foiiow_tag1", ( list.Count > 0 ) ? list.Dequeue() : "invisible", false );
			m_layout.GotoAndPlayMovie( "friend_foiiow_tag2", ( list.Count > 0 ) ? list.Dequeue() : "invisible", false );
		}

		// The friend button shows cancel for friends, req_cancel while a request is pending, and
		// request otherwise. Follow shows follow_off when either side's maxFollowerCount is 0,
		// matching the early returns in FollowRequest.
		m_layout.GotoAndPlayMovie( "btn_friend_request", ( m_memberData.isFriend ) ? "cancel" : ( m_memberData.hasSendRequest ) ? "req_cancel" : "request", false );
		m_layout.GotoAndPlayMovie( "btn_follow",  ( Work.userData.maxFollowerCount == 0 || m_memberData.maxFollowerCount == 0 ) ? "follow_off" : ( m_memberData.isFollow ) ? "cancel" : "follow", false );

		m_layout.SetNumberMovie( "_root.follower_summary_base.follower_counter", m_memberData.followerCount );
	}


	// プロフィール編集 ====================================

	protected virtual void EditName()
	{
		// Works only on the own profile, while control is held and nothing is in m_lock.
		if ( !m_control.hasControl || m_lock || !m_memberData.isMe )
		{
			return;
		}

		m_keyboard.Open( Work.userData.name, ( txt ) =>
		{
			if ( String.IsNullOrEmpty( txt ) )
			{
				m_lock = MessagePopup.Check( Lang.Get( Lang.Error.InputNullWord ), null, null, false, true );
				return;
			}

			// Names are cut to 8 characters, so a 10-character entry keeps only its first 8.
			if ( txt.Length > 8 )
			{
				txt = txt.Substring( 0, 8 );
			}

			// An unchanged name sends nothing.
			if ( txt != m_memberData.name )
			{
				string match = NgWord.mask( txt, NgWord.MatchType.NAME, true, true );	// NGワードが含まれているかのチェック

				// mask returns altered text when it finds an NG word, so any difference rejects
				// the name.
				if ( match != txt )
				{
					m_lock = MessagePopup.Check( Lang.Get( Lang.Error.InputNGWord ), null, null, false, true );
					return;
				}

				m_lock = ApiCommand.SetUserName( gameObject, txt, ( CommandResult result, CommandError error ) =>
				{
					if ( error != null )
					{
						return;
					}

					// The local name and label change only after the server call succeeds; on
					// error nothing changes.
					Work.userData.SetUserName( txt );
					m_layout.SetText( kName, Work.userData.name, false );
				} );
				LoadingIcon.Add( m_lock );
			}
		}, null );
	}

	private void EditComment()
	{
		if ( !m_control.hasControl || m_lock || !m_memberData.isMe )
		{
			return;
		}

		m_keyboard.Open( Work.userData.comment, ( txt ) =>
		{
			if ( String.IsNullOrEmpty( txt ) )
			{
				m_lock = MessagePopup.Check( Lang.Get( Lang.Error.InputNullWord ), null, null, false, true );
				return;
			}

			// Comments are cut to 35 characters, so a 40-character entry keeps its first 35.
			if ( txt.Length > 35 )
			{
				txt = txt.Substring( 0, 35 );
			}

			if ( txt != Work.userData.comment )
			{
				m_lock = ApiCommand.SetUserComment( gameObject, txt, ( result, error ) =>
				{
					if ( error != null )
					{
						return;
					}

					Work.userData.SetComment( txt );
					m_layout.SetText( kComment, Work.userData.comment, false );
				} );
				LoadingIcon.Add( m_lock );
			}
		}, null );
	}

	private void FollowRequest()
	{
		if ( m_lock != null )
		{
			return;
		}

		// フォローの数が無い場合
		if ( Work.userData.maxFollowerCount == 0 )
		{
			return;
		}

		// 相手のフォロー可能上限あるなしを確認
		if ( m_memberData.maxFollowerCount == 0 )
		{
			return;
		}

		if ( !m_memberData.isFollow )
		{
			// フォローしよ
			m_lock = MessagePopup.YesNo( Lang.Format( Lang.Follow.FollowTxt, 10 ),
				() =>
				{
					m_lock = ApiCommand.Follow( gameObject, m_memberData.userID, ( result, error ) =>
					{
						m_lock = Utility.CheckFollowError( result, error );

						if ( m_lock == null )
						{
							// On success the member is added to the local follow list, the result
							// is imported into it, and only then is isFollow set.
							Work.follows.Add( m_memberData );
							m_memberData.Import( result );
							m_memberData.isFollow = true;
							UpdateFriendButton();
						}
					} );
					LoadingIcon.Add( m_lock );
				}, null, Lang.Get( Lang.Follow.FollowTitle ), false, true );
		}
		else
		{
			// フォローやめよ
			m_lock = MessagePopup.YesNo( Lang.Get( Lang.Follow.RemoveTxt ),
				() =>
				{
					m_lock = ApiCommand.RemoveFollow( gameObject, m_memberData.userID, ( result, error ) =>
					{
						m_lock = Utility.CheckFollowError( result, error );

						if ( m_lock == null )
						{
							Work.follows.Remove( m_memberData );
							m_memberData.isFollow = false;
							UpdateFriendButton();
						}
					} );
					LoadingIcon.Add( m_lock );
				}, null, Lang.Get( Lang.Follow.RemoveTitle ), false, true );
		}
	}


	// 画面を戻る ==============================

	public void Back()
	{
		if ( m_lock == null )
		{
			// With nothing pending, Back first leaves zoom mode. From Portal it closes the window:
			// m_lock is set to this window so no other action starts during the leave transition,
			// and destroying the object runs the callback in OnDestroy.
			switch ( m_mode )
			{
			// 小さくして表示窓へ
			case Mode.Preview:
				UnsetViewMode();
				break;

			// 画面を閉じる
			default:
				m_lock = this;
				TransitionManager.Inst.InitLeaveTransition( gameObject, true );
				Destroy( gameObject );
				break;
			}
		}
	}
}
