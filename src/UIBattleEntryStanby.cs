/*
 * Runs the waiting room for a multiplayer boss battle from asset loading to the battle scene.
 * Start resets shared Work state and queues the stage and boss bundles. Update then moves Boot to
 * Ready once loading ends and connects, and Ready sends the sign-in request. OnSignInEnded joins
 * or creates a room, OnRecieveMatchUnit imports it and reaches MatchStandby, and server pushes
 * update the member list. Starting goes through PublishBattleStart for the owner and
 * GetStartStatus for everyone, and a successful result loads the battle scene. m_lock blocks input
 * while a request or message is outstanding, and SetStep(Failed) closes the screen through
 * Utility.CheckRoomError.
 */
using UnityEngine;
using System.Collections.Generic;

//--------------------------------------------------
/// <summary>
/// ルームエントリー待機画面
/// </summary>
public class UIBattleEntryStanby : MonoBehaviour, IBattleBossList
{
    //--------------------------------------------------

    /// <summary>
    /// 進行ステップ
    /// </summary>
    protected enum Step
    {
        Boot = 0,                   // 起動開始
        Ready,                      // 準備完了
        Matching,                   // マッチング完了
        /// <summary>
        /// Entered once a room join or create succeeds. It is the only step where OnComplete opens
        /// the entry popup and where a pushed PublishBattleStart is acted on.
        /// </summary>
        MatchStandby,               // マッチング待機中
        PublishStart,               // 集会開始決定通知
        GetStartStatus,             // ステータス確認
        Done,                       // 完了
        Failed,                     // 失敗
    }

    /// <summary>
    /// OnApplicationPause(false) sets resume and LateUpdate turns it into check. The next Update
    /// then tests the connection, so the test runs one frame after the app returns.
    /// </summary>
    enum ResumeStep
    {
        none = 0,
        resume,
        check,
        disconnect,
    }

    //--------------------------------------------------

    protected Step m_step;                              // 進行ステップ

    // プレハブアセット
    [SerializeField] protected LWFObjectEx m_layout;    // レイアウト
    [SerializeField] protected LWFObjectEx m_button;    // ボタン
    [SerializeField] protected UIControl m_control;     // 操作

    // メンバー項目
    [SerializeField] protected UIBattleEntryMemberItem m_ownerUser; // 主催者
    /// <summary>
    /// Slots for members other than the owner, filled in playerList order by Refresh.
    /// </summary>
    [SerializeField] protected UIBattleEntryMemberItem[] m_entryUser;

    //
    protected BattleInfo m_battleInfo;
    protected BattleRoomInfo m_roomInfo;
    private bool m_destroyOnBack;
    /// <summary>
    /// True while a LeaveUnitRoom request sent by Back is pending, so a second Back closes at once
    /// instead of sending another.
    /// </summary>
    private bool m_leaveRoom;
    /// <summary>
    /// Set by Vanish and consumed by the next Update, which redraws the member list once.
    /// </summary>
    private bool m_vanish;
    private System.Action m_backCallback;
    /// <summary>
    /// Called when the screen closes after leaving the room or after a lost connection on resume.
    /// m_backCallback is used only on Back's direct close path.
    /// </summary>
    private System.Action m_errorBackCallback;

    // 
    [SerializeField] protected GameObject m_popupPref;
    /// <summary>
    /// Non-null blocks OnComplete. It holds this screen during a GetStartStatus request, or the
    /// object returned for a message or room-error display.
    /// </summary>
    protected UnityEngine.Object m_lock;

    private ResumeStep m_resumeFlag;

    //--------------------------------------------------

    /// <summary>
    /// ルーム待機画面を生成
    /// </summary>
    static public UIBattleEntryStanby Create(
        GameObject prefab,
        BattleInfo battleInfo, BattleRoomInfo roomInfo,
        System.Action backCallback = null, System.Action errorBackcallback = null)
    {
        UIBattleEntryStanby stanby;

        stanby = Utility.Instantiate<UIBattleEntryStanby>(prefab);
        stanby.m_battleInfo = battleInfo;
        stanby.m_roomInfo = roomInfo;
        stanby.m_backCallback = backCallback;
        stanby.m_errorBackCallback = errorBackcallback;
        // Only screens built by Create are destroyed on close; otherwise they are deactivated.
        stanby.m_destroyOnBack = true;

        return stanby;
    }

    //--------------------------------------------------

    protected virtual void Start()
    {
        if (m_battleInfo == null)
        {
            m_battleInfo = new BattleInfo();
        }

        if (m_roomInfo == null)
        {
            m_roomInfo = new BattleRoomInfo(m_battleInfo);
            m_roomInfo.name = Work.userData.name;
            m_roomInfo.userNum = 1;
        }

        // These flags are reset so a reused, reactivated screen starts clean.
        m_leaveRoom = false;
        m_vanish = false;

		m_resumeFlag = ResumeStep.none;

        // プレハブ読み込み
        m_layout.Load(m_layout.lwfName);
        m_layout.GotoAndPlayMovie("kyojin_list_title", "standby");
        m_layout.GotoAndPlayMovie("btn_sally", "off");
        m_button.Load(m_button.lwfName);
        m_button.GotoAndPlayMovie("kyojin_list_title", "standby");
        m_button.GotoAndPlayMovie("btn_sally", "off");
        m_button.AddButtonReleaseHandler("in_hit_btn_sally", OnComplete);
        m_layout.AddButtonReleaseHandler("in_hit_btn_back", Back);

        // メンバー初期化
        m_ownerUser.Init(this, m_control);
        foreach (var item in m_entryUser)
        {
            item.Init(this, m_control);
        }

        // 冒険情報クリア
        Work.battleInfo.Clear();
        Work.myPlayer.Clear();
        Work.userData.CopyTo(Work.myPlayer);
        Work.playerList.Clear();

        // Both handlers are removed in OnDestroy, so the static events do not keep calling a
        // destroyed screen.
        Work.playerConnected += OnBtPlayerConnected;
        Work.playerDisconnected += OnBtPlayerDisconnected;

		// 受信コールバックに登録
		if(WebSocketManager.Instance != null)
		{
			// These WebSocket callbacks are also removed in OnDestroy. Without a WebSocketManager
			// instance, Boot later fails instead of connecting.
			WebSocketManager.Instance.rpcCallback += OnRecvPublish;
			WebSocketManager.Instance.connectedCallback += OnConnected;
		}

        // レイアウト反映
        Refresh();

        // 情報受信
        SetStep(Step.Boot);

		// The boss selection and its boss must both exist in the master data; if either is missing
		// the screen fails without loading anything.
		int id = m_battleInfo.bossSelectID;
		if (Work.db_master.battle.ContainsKey(id) == true) {
			BossSelectMaster bossSelect = Work.db_master.battle [id];
			if (Work.db_master.boss.ContainsKey (bossSelect.bossID) == true) {
				BossMaster boss = Work.db_master.boss [bossSelect.bossID];
				// The loading icon stays until Update's Boot step sees the loader idle, or until
				// SetStep(Failed) removes it.
				LoadingIcon.Add(this);
				ResourceManager resourceMan = ResourceManager.Instance;
				// Three bundles are queued, each reporting to OnBundleResult. Update polls
				// ResourceManager.isBusy to learn when the whole batch is done.
				resourceMan.RegisterLoadList(Work.bundleInfo[bossSelect.stageBundleName], OnBundleResult);
				resourceMan.RegisterLoadList(Work.bundleInfo[boss.textureBundleName], OnBundleResult);
				resourceMan.RegisterLoadList(Work.bundleInfo[boss.bossBundleName], OnBundleResult);
				resourceMan.LoadAssetBundle();
			} 
			else 
			{
				SetStep(Step.Failed);
			}
		} 
		else 
		{
			SetStep(Step.Failed);
		}
	}

    protected virtual void OnDestroy()
    {
        Work.playerConnected -= OnBtPlayerConnected;
        Work.playerDisconnected -= OnBtPlayerDisconnected;

        // 受信コールバックから削除
        if(WebSocketManager.Instance != null)
        {
			// If the screen goes away while still matched but before reaching Done, the room is
			// left without waiting for a reply. Done means the room was left already or the battle
			// is starting.
			if (WebSocketManager.Instance.connected == true && m_step != Step.Done)
            {
                // パーティを削除する
                Dictionary<string, object> body = new Dictionary<string, object>();
                WebSocketManager.Instance.CallAsync("boss_select.LeaveUnitRoom", body, null, null);
            }
			WebSocketManager.Instance.rpcCallback -= OnRecvPublish;
			WebSocketManager.Instance.connectedCallback -= OnConnected;
            // The connection is closed every time the screen is destroyed, after the callbacks are
            // removed so no further pushes reach it.
            WebSocketManager.Instance.Disconnect();
        }
    }

    //--------------------------------------------------

    /// <summary>
    /// レイアウトの操作を設定
    /// </summary>
    public void UnderControl(LWFObjectEx layout)
    {
        // Gives another layout this screen's UIControl, so its input follows the same control
        // state that OnComplete checks.
        layout.control = m_control;
    }

    //--------------------------------------------------

    public virtual void Back()
    {
        // Back is ignored until matching settles or fails, so the first press while connected sends
        // LeaveUnitRoom and OnLeaveUnitRoom closes the screen. A second press, or a press while
        // disconnected, closes at once.
        if (m_step == Step.MatchStandby || m_step == Step.Done || m_step == Step.Failed)
        {
			if (WebSocketManager.Instance.connected == true && m_leaveRoom == false)
			{
				m_leaveRoom = true;
				Dictionary<string, object> body = new Dictionary<string, object>();
				WebSocketManager.Instance.CallAsync("boss_select.LeaveUnitRoom", body, this, OnLeaveUnitRoom);
				// Done stops OnConnected from restarting matching and stops OnDestroy from sending
				// a second LeaveUnitRoom while the reply is pending.
				SetStep(Step.Done);
			}
			else
			{
				// バトルルーム画面のトランジション要求
                TransitionManager.Inst.InitLeaveTransition(this.gameObject);

                // This callback runs only on this direct close path; closing after LeaveUnitRoom
                // uses m_errorBackCallback instead.
                if (m_backCallback != null)
                {
                    m_backCallback();
                    m_backCallback = null;
                }

                if (m_destroyOnBack)
                {
                    Object.Destroy(gameObject);
                }
                else
                {
                    gameObject.SetActive(false);
                }
            }
        }
    }

    //--------------------------------------------------

    void Clear()
    {
    }

    /// <summary>
    /// 表示に反映
    /// </summary>
    protected void Refresh()
    {
        // A room owner ID of 0 means no room has been imported yet, so only the member slots are
        // cleared and the owner item is left as it is.
        if (m_roomInfo.userID == 0)
        {
            foreach (var item in m_entryUser)
            {
                item.Clear();
            }
            return;
        }

        int index = 0;
        // The owner goes to m_ownerUser and everyone else fills the slots in list order. With
        // three slots and an owner plus four others, the fourth other player is not shown.
        foreach (var player in Work.playerList)
        {
            if (player.userID == m_roomInfo.userID)
            {
                m_ownerUser.SetPlayerInfo(player);
            }
            else if (index < m_entryUser.Length)
            {
                m_entryUser[index++].SetPlayerInfo(player);
            }
        }
        // Slots left over after the list ends are cleared, so players who left disappear from the
        // display.
        while (index < m_entryUser.Length)
        {
            m_entryUser[index++].Clear();
        }
    }

    /// <summary>
    /// 消えることを通知
    /// </summary>
    protected void Vanish()
    {
        // Everything is cleared at once here; the redraw from playerList waits for the next Update
        // via m_vanish.
        for (int i = 0; i < m_entryUser.Length; ++i)
        {
            m_entryUser[i].Clear();
        }
        m_vanish = true;
    }

    //--------------------------------------------------

    public void SelectBattle(UIBattleSelectItem item)
    {
    }

    /// <summary>
    /// These IBattleBossList members have empty bodies, so calling them has no effect on this
    /// screen.
    /// </summary>
    public void CreateRoom(UIBattleSelectItem item)
    {
    }

    public void SelecteRoom(UIBattleSelectItem item)
    {
    }

    public void EnterPassword(UIBattleSelectItem item)
    {
    }

    //--------------------------------------------------

    /// <summary>
    /// 完了処理
    /// </summary>
    protected virtual void OnComplete()
    {
        // Presses are ignored while this screen does not hold input or while a request or message
        // is pending.
        if (!m_control.hasControl || m_lock != null)
        {
            return;
        }

        // The confirm callback is the parameterless OnRecvPublish, which starts the battle. The
        // popup's close callback is OnEntryCancel.
        if (m_step == Step.MatchStandby)
        {
            // 参加確認ポップアップ表示
            UIBattleEntryPopup popup = UIBattleEntryPopup.Create(
                m_popupPref, m_battleInfo, m_roomInfo, UIBattleEntryPopup.PopupType.EntryCheck,
                OnRecvPublish, OnEntryCancel);
            // Parenting the popup to this screen makes it go away when the screen is destroyed.
            popup.transform.parent = transform;
        }
    }

    /// <summary>
    /// エントリーキャンセル処理
    /// </summary>
    protected virtual void OnEntryCancel()
    {
    }

    //--------------------------------------------------

    void Update()
    {
        // 復帰したら再接続チェック
        if (m_resumeFlag == ResumeStep.check)
        {
            if (WebSocketManager.Instance.connected)
            {
                m_resumeFlag = ResumeStep.none;
            }
            else
            {
                m_resumeFlag = ResumeStep.disconnect;
                // The step is set directly rather than through SetStep, so no room-error handling
                // runs; the message's OK handler closes the screen instead.
                m_step = Step.Failed;
                MessagePopup.Check(
                    Lang.Get(Lang.Error.NetRespError),
                    delegate ()
                    {
                        if (m_errorBackCallback != null)
                        {
                            m_errorBackCallback();
                            m_errorBackCallback = null;
                        }
                        if (m_destroyOnBack)
                        {
                            Object.Destroy(gameObject);
                        }
                        else
                        {
                            gameObject.SetActive(false);
                        }
                    },
                    null
                    );
            }
        }

        switch (m_step)
        {
        case Step.Boot:
            // Boot waits for the whole bundle batch. Success connects the socket and moves to
            // Ready; a load failure or a missing manager fails the screen.
            if (!ResourceManager.Instance.isBusy)
            {
                LoadingIcon.Remove(this);
                if (ResourceManager.Instance.resultCode == AssetBundleLoader.ResultCode.SUCCESS
                    && WebSocketManager.Instance != null)
                {
                    WebSocketManager.Instance.Connect();
                    SetStep(Step.Ready);
                }
                else
                {
                    SetStep(Step.Failed);
                }
            }
            break;

        // マッチング要求
        case Step.Ready:
            // Ready polls every frame until the socket is connected, then sends the sign-in once
            // and moves to Matching so the request is not repeated.
            if (WebSocketManager.Instance.connected)
            {
                Dictionary<string, object> body = new Dictionary<string, object>();
                WebSocketManager.Instance.CallAsync("boss_select.WebSocketWaitRoom", body, this, OnSignInEnded);
                SetStep(Step.Matching);
            }
            break;
        }

        // 消滅処理
        if (m_vanish)
        {
            // The flag is reset before Refresh so the redraw happens once per Vanish.
            m_vanish = false;
            Refresh();
        }
    }

    void LateUpdate()
    {
        // Promoting the flag here, after the frame's Update, delays the connection check by one
        // frame.
        if (m_resumeFlag == ResumeStep.resume)
        {
            m_resumeFlag = ResumeStep.check;
        }
    }

    private void OnBundleResult(AssetBundleInfo.BundleData request, AssetBundleLoader.ResultCode result, AssetBundle ab)
    {
        // A bundle failure ends the screen only while still in Boot.
        if (result != AssetBundleLoader.ResultCode.SUCCESS)
        {
            if (m_step == Step.Boot)
            {
                // リクエスト失敗
                SetStep(Step.Failed);
            }
        }

        if (request != null && ab != null)
        {
            // The bundle is unloaded by name as soon as its result arrives; only results that
            // include a bundle are unloaded.
            ResourceManager.Instance.UnloadBundle(request.name, false);
        }
    }

    // 集会開始決定
    protected virtual void OnRecvPublish()
    {
        // ルーム主催者の場合
        if (m_roomInfo.userID == Work.userData.userID)
        {
            // 集会開始決定通知送信
            Dictionary<string, object> body = new Dictionary<string, object>();
            // The owner first announces the start. OnPublishBattleStart then sends GetStartStatus
            // only if the step is still PublishStart.
            WebSocketManager.Instance.CallAsync("boss_select.PublishBattleStart", body, this, OnPublishBattleStart);
            SetStep(UIBattleEntryStanby.Step.PublishStart);
        }
        else
        {
            // サーバに自分の出撃判定を送る
            Dictionary<string, object> body = new Dictionary<string, object>();
            // A non-owner asks for its own start status directly and locks input until
            // OnGetStartStatus answers.
            WebSocketManager.Instance.CallAsync("boss_battle.GetStartStatus", body, this, OnGetStartStatus);
            SetStep(UIBattleEntryStanby.Step.GetStartStatus);

            m_lock = this;
            LoadingIcon.Add(this);
        }
    }

	//サーバーとの通信状態がConnectedになった
    protected void OnConnected()
    {
        // A reconnect restarts matching from Ready unless the screen is already there or finished.
        // From MatchStandby this resends the sign-in, and OnSignInEnded then skips the rejoin.
        if (m_step != Step.Ready && m_step != Step.Done)
        {
            SetStep(Step.Ready);
        }
    }

	///	サインイン時のコールバック
    ///	接続時に動く
    private void OnSignInEnded(CommandResult result, CommandError error)
    {
        if (result == null || error != null)
        {
            // Failure does not end the screen: Ready resends the sign-in on the next connected
            // frame.
            SetStep(Step.Ready);
        }
        else
        {
            if (Work.battleInfo.bossSelectID != 0)
            {
                // A nonzero ID here is treated as matching already under way, so the screen
                // returns to MatchStandby without another join or create request.
                SetStep(Step.MatchStandby);
            }
            else
            {
                // This copy is what later sign-ins see at the check above.
                m_battleInfo.CopyTo(Work.battleInfo);
                // サインイン完了後、アバターと集会IDを送ってマッチング
                if (m_roomInfo.roomID != 0)
                {
                    // 部屋IDを指定したルーム参加枠
                    Dictionary<string, object> body = new Dictionary<string, object>();
                    // A known room ID means joining an existing room; otherwise a new room is
                    // created for this boss selection.
                    body["room_id"] = m_roomInfo.roomID;
                    body["match_mode"] = m_roomInfo.matchMode;

                    WebSocketManager.Instance.CallAsync("boss_select.JoinUnitRoom", body, this, OnRecieveMatchUnit);
                }
                // チャレンジクエストの場合はここ
                else
                {
                    // クエストIDもしくはルームIdを指定してマッチング
                    Dictionary<string, object> body = new Dictionary<string, object>();
                    // The create request carries the boss selection, match mode, password and
                    // helper user; the chat ID is sent as 0.
                    body["boss_select_id"] = this.m_battleInfo.bossSelectID;
                    body["match_mode"] = m_roomInfo.matchMode;
                    body["chat_id"] = 0;	//まだ集会チャットが存在していないので0を送る
                    body["password"] = m_roomInfo.password;
                    body["help_user_id"] = m_roomInfo.helpMemberID;
                    WebSocketManager.Instance.CallAsync("boss_select.CreateUnitRoom", body, this, OnRecieveMatchUnit);
                }
            }
        }
    }

    //--------------------------------------------------

    /// <summary>
    /// 集会情報受信時のコールバック
    /// </summary>
    /// 接続し、集会が立てられて情報が送られてきた時に動く。
    private void OnRecvPublish(string topics, CommandResult result)
    {
        if (result != null)
        {
            // Pushes are routed by command name; unknown names fall to default and are ignored.
            string name = result.GetString("command_name");
            switch (name)
            {
            // 他のプレイヤーが参加
            case "boss_select.JoinUnitRoom":
                {
                    BtPlayerData player = Work.GetBtPlayer(result.GetInt("user_id"));
                    if (player == null)
                    {
                        player = new BtPlayerData();
                        player.Import(result.GetChild("user"));

                        // userNum grows only when AddPlayer accepts the new player; a player
                        // already in the list is just reimported below.
                        if (Work.AddPlayer(player))
                        {
                            ++m_roomInfo.userNum;
                        }
                    }
                    else
                    {
                        // 情報更新
                        player.Import(result.GetChild("user"));
                    }
                }
                break;

			// 他のプレイヤーが退出
			case "boss_select.LeaveUnitRoom":
				{
					// userNum shrinks only when a player was actually removed, so a duplicate
					// leave notice does not change the count twice.
					if (Work.RemovePlayer(result.GetInt("user_id")))
					{
						--m_roomInfo.userNum;
					}
				
					int roomStatus = result.GetInt("room_status");
					switch (roomStatus)
					{
					case (int)BossSelectMaster.BattleRoomStatus.end:				
						// The room is marked gone with -1. Unless the screen is already at Ready
						// or Done, a message is shown whose OK runs Back, and the step becomes
						// Done.
						m_roomInfo.roomID = -1;
						//マッチング中の処理ではなかったら、終了
						if (m_step != Step.Ready && m_step != Step.Done)
						{
							m_lock = MessagePopup.Check(Lang.Format(Lang.BattleSelect.RemoveMatch, m_roomInfo.name), Back);
							SetStep(Step.Done);
						}
						break;
					
					default:
						break;
					}
				}
				break;       

			case "account.WebSocketSignOut":
				break;

            case "boss_select.PublishBattleStart":
                // マッチング状態で通知が来たときだけ処理
                if (m_step == Step.MatchStandby)
                {                    
					// サーバに自分の出撃判定を送る
					Dictionary<string, object> body = new Dictionary<string, object>();
					// The owner is in PublishStart here, so only other members react to this push
					// by requesting their start status.
					WebSocketManager.Instance.CallAsync("boss_battle.GetStartStatus", body, this, OnGetStartStatus);
					SetStep(UIBattleEntryStanby.Step.GetStartStatus);

					m_lock = this;
					LoadingIcon.Add(this);
				}
                break;

            // 他のプレイヤーが出撃
            case "boss_battle.GetStartStatus":
                {
                    BtPlayerData player = Work.GetBtPlayer(result.GetInt("user_id"));
                    if (player != null && !player.isMe)
                    {
                        // Only other players are marked; the local player's entry is left as it
                        // is.
                        player.phaseStatus = 2;
                        Refresh();
                    }
                }
                break;

            // 全員読み込み完了
            case "boss_battle.SyncLoading":
                    // The sortie buttons on both layouts become active once this push arrives.
                    m_layout.GotoAndPlayMovie("btn_sally", "normal");
                    m_button.GotoAndPlayMovie("btn_sally", "normal");
                break;

            default:
                break;
            }
        }
    }

    /// <summary>
    /// 集会開始時のコールバック
    /// </summary>
    void OnPublishBattleStart(CommandResult result, CommandError error)
    {
        if (result == null || error != null)
        {
            Debug.LogWarning("PublishBattleStart Failed");
            // SetStep(Failed) hands the result to Utility.CheckRoomError, which closes the screen
            // through Back.
            SetStep(Step.Failed, result, error);
        }
        else
        {
            // If the step changed while waiting, for example after a leave or a room end, the
            // start is not continued.
            if (m_step == Step.PublishStart)
            {
                // サーバに自分の出撃判定を送る
                Dictionary<string, object> body = new Dictionary<string, object>();
                WebSocketManager.Instance.CallAsync("boss_battle.GetStartStatus", body, this, OnGetStartStatus);
                SetStep(Step.GetStartStatus);

                m_lock = this;
                LoadingIcon.Add(this);
            }
        }
    }

    /// <summary>
    /// マッチング完了時のコールバック
    /// boss_select.JoinUnitRoom
    /// </summary>
    void OnRecieveMatchUnit(CommandResult result, CommandError error)
    {
        if (result == null || error != null)
        {
            Debug.LogWarning("Matching Failed");
            SetStep(Step.Failed, result, error);
        }
        else
        {
            // ルーム情報の差し替え
            m_lock = Utility.CheckRoomError(result, error, Back);
            if (m_lock != null)
            {
                SetStep(Step.Done);
            }
            else
            {
                // Shared battle state is reset before the new room data is imported.
                Work.InitBattle();      // 変更情報をクリア

                Work.Import(result);

                // ルーム情報反映
                foreach (var child in result.GetChild("battle_room"))
                {
                    // Only the listed keys of battle_room are copied; any other key is ignored.
                    switch (child.Key)
                    {
                    case "room_id":
                        m_roomInfo.roomID = child.GetInt();
                        break;
                    case "boss_select_id":
                        m_roomInfo.bossSelectID = child.GetInt();
                        break;
                    case "battle_start_time":
                        m_roomInfo.startTime = child.GetDate();
                        break;
                    case "match_mode":
                        m_roomInfo.matchMode = child.GetInt();
                        break;
                    case "status":
                        m_roomInfo.status = (BossSelectMaster.BattleRoomStatus)child.GetInt();
                        break;
                    case "user_num":
                        m_roomInfo.userNum = child.GetInt();
                        break;
                    case "create_user_id":
                        m_roomInfo.userID = child.GetInt();
                        break;
                    }					
                }

                // 援軍ユーザー
                if (m_roomInfo.helpMember != null)
                {
                    // The helper is added before the room's user list is read, so the helper
                    // counts as a player too.
                    BtPlayerData player = new BtPlayerData();
                    player.Import(m_roomInfo.helpMember);

                    Work.AddPlayer(player);
                }

                BtPlayerData owner = null;
                // プレイヤー情報反映
                foreach (var res in result.GetChildren("room_user_list"))
                {
                    // Players already known are reimported in place, so repeated room data does
                    // not create duplicates.
                    BtPlayerData player = Work.GetBtPlayer(res.GetInt("user_id"));
                    if (player == null)
                    {
                        player = new BtPlayerData();
                        player.Import(res);

                        Work.AddPlayer(player);
                    }
                    else
                    {
                        // 情報更新
                        player.Import(res);
                    }

                    // The owner is found by matching the room's creator ID against each listed
                    // user.
                    if (m_roomInfo.userID == player.userID)
                    {
                        owner = player;
                    }
                }

                if (owner == null || owner.isMe || m_roomInfo.status == BossSelectMaster.BattleRoomStatus.explain)
                {
                    // The sortie buttons are enabled when the owner is missing from the list, is
                    // the local player, or the room status is explain.
                    m_layout.GotoAndPlayMovie("btn_sally", "normal");
                    m_button.GotoAndPlayMovie("btn_sally", "normal");
                }

                Refresh();

                // 終了済み
                if (m_roomInfo.isEnded)
                {
                    // A room that has already ended shows a message whose OK runs Back, and the
                    // step becomes Done so matching is not resumed.
                    m_lock = MessagePopup.Check(Lang.Format(Lang.BattleSelect.RemoveMatch, m_roomInfo.name), Back);
                    SetStep(Step.Done);
                }
                else
                {
                    SetStep(Step.MatchStandby);
                }
            }
        }
    }

    //--------------------------------------------------

    void OnLeaveUnitRoom(CommandResult result, CommandError error)
    {
        if (result == null || error != null)
        {
            // 失敗処理
            // リクエスト失敗
            Debug.LogWarning("LeaveUnitRoom Failed");
            // Even after a failure the screen still closes below, using the error back callback,
            // not m_backCallback.
            SetStep(Step.Failed, result, error);

        }
        if (m_errorBackCallback != null)
        {
            m_errorBackCallback();
            m_errorBackCallback = null;
        }

        if (m_destroyOnBack)
        {
            Object.Destroy(gameObject);
        }
        else
        {
            gameObject.SetActive(false);
        }
        // The flag is reset last so a deactivated screen can leave a room again when reactivated.
        m_leaveRoom = false;
    }


    /// <summary>
    /// 出撃可のコールバック
    /// 出撃可信号は誰かが送るとルーム中の全員に送信される
    /// </summary>
    protected virtual void OnGetStartStatus(CommandResult result, CommandError error)
    {
        // The lock is released on every outcome.
        m_lock = null;
        if (result == null || error != null)
        {
            // 失敗処理
            LoadingIcon.Remove(this);
            Debug.LogWarning("GetStartStatus Failed");
            SetStep(Step.Failed, result, error);

        }
            else if (result != null && result.GetInt("error") != 0)
        {
            // エラー
            LoadingIcon.Remove(this);
            Debug.LogWarning("GetStartStatus Failed");
            // A server error code ends the screen through CheckRoomError and Back.
            SetStep(UIBattleEntryStanby.Step.Done);

            Utility.CheckRoomError(result, error, () => Back());
        }
        else
        {
            // The player list is rebuilt as just the local player before ImportStartStatus fills
            // in the battle participants.
            Work.playerList.Clear();
            Work.removeList.Clear();
            Work.AddPlayer(Work.myPlayer);

            m_battleInfo.CopyTo(Work.battleInfo);
            Work.ImportStartStatus(result);

            // Done is set before any scene load, so OnDestroy does not send LeaveUnitRoom for a
            // battle that is starting.
            SetStep(Step.Done);

            /// 敗北確認
            if (Work.battleData.vd_state != BattleData.CommonData.END_WIN)
            {
                // Any state other than END_WIN shows a message naming the room, and its OK runs
                // Back instead of loading a scene.
                LoadingIcon.Remove(this);
                m_lock = MessagePopup.Check(
                    Lang.Format(Lang.BattleSelect.ERROR_BATTLE_DEFEAT, m_roomInfo.name),
                    Back);
                return;
            }

            // The LAST boss kind loads the LastBattle scene; NORMAL and any other value load
            // Battle.
            switch (m_battleInfo.bossKind)
            {
            case (int)BossSelectMaster.BossKind.LAST:
                SceneManager.Load("LastBattle");
                break;

            case (int)BossSelectMaster.BossKind.NORMAL:
            default:
                SceneManager.Load("Battle");
                break;
            }

            UITips.Open(UITips.Genre.Battle);
            
        }
    }

    //--------------------------------------------------

    /// <summary>
    /// 参加プレイヤー発生時のイベント
    /// </summary>
    void OnBtPlayerConnected(BtPlayerData player)
    {
        Refresh();
    }

    /// <summary>
    /// 参加プレイヤー不可時のイベント
    /// </summary>
    void OnBtPlayerDisconnected(BtPlayerData player)
    {
        // Only players without an NPC ID trigger a redraw when they disconnect.
        if (player.npcID != 0) return;
        Vanish();
    }

	private void OnApplicationPause(bool pauseStatus)
	{
		if (pauseStatus == false)
		{
			// Only resuming is recorded; pausing leaves the flag unchanged.
			m_resumeFlag = ResumeStep.resume;
		}
	}

    //--------------------------------------------------

    /// <summary>
    /// ステップ更新処理
    /// </summary>
    protected void SetStep(Step step, CommandResult result = null, CommandError error = null)
    {
        // Only Failed has side effects: it drops the loading icon and lets CheckRoomError show the
        // error and call Back.
        m_step = step;
        switch (m_step)
        {
        case Step.Failed:
            LoadingIcon.Remove(this);
            Utility.CheckRoomError(result, error, () => Back());
            break;
        }
    }
}
