/*
 * Persistent singleton component that boots the app and drives its server-facing startup chains.
 * Start hooks input, back-key and error events, waits for social sign-in and sound setup, loads
 * local options and config, then sets isBoot and flushes callbacks queued by AddSetupCallback.
 * Init, Auth and Setup each start a coroutine by name that adds each API command to m_lock and
 * polls isLocked until it clears, so commands run strictly one after another. Auth and Setup
 * gather caller callbacks and fire them once at the end, or for Setup also on a failed bundle
 * load. It also serves the purchase service as its IPurchaseServiceContent, relaying product
 * lists, registration and completion to the server.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using GooglePlayGames;

/// <summary>
/// ゲームのシステム周りを担います。
/// 主に通信周りの制御
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager>
    , IPurchaseServiceContent
    , IEPinchListener
{
    /// <summary>
    /// Static so callbacks can be queued through AddSetupCallback before any instance exists; Start
    /// invokes and clears it once isBoot is set, and OnDestroy drops it.
    /// </summary>
    private static Action m_setupdCallback = null;

    /// <summary>
    /// サーバ側のステータスを問い合わせたりする。
    /// </summary>
    private Action<bool> m_authorized = null;

    /// <summary>
    /// データのロード等も行う。
    /// </summary>
    private Action<bool> m_setupended = null;

    /// <summary>
    /// 通信を行うとロックして、通信が終了するまで
    /// 画面を操作できないようにする。
    /// </summary>
    private LockObject m_lock;

    /// <summary>
    /// 各フィールドシーンで一時的に開くTipsを利用するためのフラグ
    /// </summary>
    private bool m_bCloseTips = false;

    // Set while the application is paused, so that only a resume starts a new session.
    private bool m_paused = false;

    // 初回のアプリケーション起動から設定された状態かどうか。
    public bool isBoot { get; protected set; }
    // アプリケーション起動直後に必要な処理が終わったかどうか
    public bool isInit { get; protected set; }
    // サーバとのやり取りが有効かどうか。
    public bool isAuth { get; protected set; }
    // 初期化、データのダウンロード等も含めてアプリケーションの準備が
    // できているかどうか
    public bool isSetup { get; protected set; }
    // 通信のロック状態かどうか。
    public bool isLock { get { return this.m_lock.isLocked; } }

    /// <summary>
    /// 最新のデータ
    /// </summary>
    public static int serverDataVersion { get; private set; }

    /// <summary>
    /// A set, so a table name reported more than once is kept only once; Import adds to it and
    /// nothing in this class removes entries.
    /// </summary>
    public static HashSet<string> refreshList = new HashSet<string>();

    /// <summary>
    /// 汎用通信インターフェース
    /// </summary>
    /// <param name="result">受け取り対象のデータ</param>
    public void Import(CommandResult result)
    {
        // Each result item is matched by key; keys other than the two below are ignored here.
        foreach (var item in result)
            switch (item.Key)
            {
                // サーバーデータのバージョン
                case "data_version":
                    // Overwritten on every import, so the last data_version received wins.
                    serverDataVersion = item.GetInt();
                    break;
                // 指定DBがサーバー側で編集された
                case "refresh_name":
                    refreshList.Add(item.GetString());
                    break;
            }
    }

    /// <summary>
    /// コルーチンの実行
    /// </summary>
    /// <param name="yCoroutine">実行するコルーチン</param>
    public static void Run(IEnumerator yCoroutine)
    {
        // With no instance the coroutine is dropped after the warning and never runs.
        if (!Instance)
        {
            Debug.LogWarning("GameObject not found.");
            return;
        }

        // The coroutine runs on the singleton, so destroying that object stops it.
        Instance.StartCoroutine(yCoroutine);
    }

    /// <summary>
    /// 起動
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // All four state flags start false; Start, InitConcrete, AuthConcrete and SetupConcrete
        // each set one of them to true.
        this.isBoot = false;
        this.isInit = false;
        this.isAuth = false;
        this.isSetup = false;

        // ロック用のインスタンスを作る。
        this.m_lock = new LockObject();

        // ネットワークインターフェースの初期化
        Config.InitWebApi();

        // シェーダキャッシュを初期化
        Handheld.ClearShaderCache();
        
        UnityApplilink.AppliId = "YOUR_APPLILINK_APP_ID";
        UnityApplilink.Env = UnityApplilinkPlugin.Env.development;
       
        UnityApplilink.AddAd<UnityApplilink.Recommend>("IchioshiButton", UnityApplilinkPlugin.AdModel.UnityApplilinkPluginRecommend2, "ADL_TOP");

        // SendMessage targets only components on this GameObject; DontRequireReceiver keeps it
        // from logging an error when none of them has the method.
        SendMessage("OnApplilinkInitialized", SendMessageOptions.DontRequireReceiver);
      
       
        // Fox起動通知を出す
        FoxPlugin.sendStartSession();
        
        // Activating Play Games here, in Awake, makes it the Social platform before Start calls
        // Social.localUser.Authenticate.
        PlayGamesPlatform.Activate();
    }

    /// <summary>
    /// Runs as a coroutine, so boot finishes over several frames and isBoot stays false until every
    /// wait below is done.
    /// </summary>
    private IEnumerator Start()
    {
        // クリックイベントの割り込みを登録する
        // UGUIにイベントを通知するかを決定する
        InputEvent.uiCheck += CheckTouchUI;
        // Androidのバックキー入力のイベント
        InputEvent.back += OnBack;
        // クリック操作のイベント
        InputEvent.touchUp += OnTouchUp;
        InputEvent.touchDown += OnTouchDown;

        // Androidのバックキー入力のデフォルトイベントを登録
        BackEventNotice.defaultCallback += Quit;

        // Player ID changes are forwarded to the plugins through OnUpdatePlayerID; OnDestroy
        // removes this handler.
        Work.userData.updatePlayerIdCallbacks += OnUpdatePlayerID;

        // エラーハンドラをオーバーライドする。
        CommandBase.errorNotification += OnCommandError;

        // The counter goes up with Ref and down with Unref; the loop below waits until it reaches
        // zero.
        var wait = new WaitCounter();

        SoundManager.Instance.Initialize();

        wait.Ref();
        // The sign-in result is only logged; boot carries on whether it succeeded or not.
        Social.localUser.Authenticate(result =>
        {
            Debug.Log("Social.localUser.Authenticate:" + result);
            wait.Unref();
        });

        while (0 < wait.Count)
            yield return null;

        // Option and config loading waits for the sound setup to finish.
        while (!SoundManager.Instance.isSetup)
            yield return null;

        Work.option.Load();
        Work.config.Load();

        this.isBoot = true;

        // Callbacks queued before boot run exactly once here and the queue is cleared; later
        // AddSetupCallback calls run at once instead.
        if (m_setupdCallback != null)
        {
            m_setupdCallback();
            m_setupdCallback = null;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Each subscription made in Start is removed here so the static events do not keep calling
        // a destroyed instance.
        m_setupdCallback = null;

        InputEvent.uiCheck -= CheckTouchUI;
        InputEvent.back -= OnBack;
        InputEvent.touchUp -= OnTouchUp;
        InputEvent.touchDown -= OnTouchDown;

        // Androidのバックキー入力のデフォルトイベントを削除
        BackEventNotice.defaultCallback -= Quit;

        Work.userData.updatePlayerIdCallbacks -= OnUpdatePlayerID;

        // エラーハンドラをオーバーライドを解除する
        CommandBase.errorNotification -= OnCommandError;

        // Google Playゲームのログアウト
        PlayGamesPlatform.Instance.SignOut();
    }

    protected override void OnApplicationQuit()
    {
        base.OnApplicationQuit();

        Work.OnApplicationQuit();
    }

    protected override void OnApplicationPause(bool pause)
    {
        base.OnApplicationPause(pause);

        // Work is told about every pause change before the resume checks below.
        Work.OnApplicationPause(pause);

        // Only a resume that follows a recorded pause counts; m_paused still holds the previous
        // state here because it is updated last.
        if (!pause && m_paused)
        {
            UnityApplilink.Resume();
        }

        if (!pause && m_paused)
        {
            // Fox起動通知を出す
            FoxPlugin.sendStartSession();
          
        }
        // Updating m_paused after the checks lets the next call compare against this state.
        m_paused = pause;
    }

    private void Update()
    {
        // Work gets its per-frame update from this component, so it stops updating if the object
        // is destroyed.
        Work.Update();
    }

    private void LateUpdate()
    {
        Work.LateUpdate();
    }

    private void OnCommandError(CommandBase command, CommandError error)
    {
    }

    private bool CheckTouchUI(Vector2 position)
    {
        // True while a blur transition is running, any LWF button is pressed or any scroll list is
        // being touched, e.g. a tap during a screen transition counts as a UI touch.
        return
            ScreenTransitionBlur.isTransition ||
            LWFObjectEx.IsPressAnyButton() ||
            UIScrollList.IsTouchAnyInstance();
    }

    private void OnTouchUp(InputEventData ev)
    {
        // Only a tap that did not land on UI is reported as a touch on free space.
        if (ev.tapped && !ev.touchUI)
        {
            BackEventNotice.NoticeOnTouchFreeSpace(ev.pos);
        }
    }

    private void OnTouchDown(InputEventData ev)
    {
        // Every tap gets a touch circle at its position, whether or not it hit UI.
        if (ev.tapped)
        {
            TouchCircle.Add(ev.pos);
        }
    }

    private void OnBack()
    {
        // The back key is ignored during either kind of screen transition.
        if (ScreenTransitionBlur.isTransition ||
            TransitionManager.Inst.isTransition )
        {
            return;
        }
        BackEventNotice.Notice();
    }

    /// <summary>
    /// データの初期化を行うコルーチンを停止する。
    /// </summary>
    public void ClearSetup()
    {
        // The coroutine was started by name, and a string-started coroutine can only be stopped by
        // name in Unity.
        this.StopCoroutine("SetupConcrete");

        this.isSetup = false;
        // Pending callbacks are dropped without being called.
        this.m_setupended = null;
    }

    /// <summary>
    /// データの初期化を行う。
    /// </summary>
    public void Setup()
    {
        this.Setup(null);
    }

    /// <summary>
    /// データの初期化を行う。
    /// </summary>
    /// <param name="callback">初期化終了時に呼び出される関数。</param>
    public void Setup(Action<bool> callback)
    {
        // 既に終了しているならコールバックを
        // すぐ呼び出す。
        if (this.isSetup)
        {
            // Already set up: the callback gets true right away and no coroutine starts.
            if (callback != null)
            {
                callback(this.isSetup);
                callback = null;
            }
            return;
        }

        // Callbacks pile up on the delegate, so every caller waiting on one run is notified
        // together.
        if (callback != null)
            this.m_setupended += callback;

        // Stopping first means repeated calls restart the sequence rather than running two copies.
        this.StopCoroutine("SetupConcrete");
        this.StartCoroutine("SetupConcrete");
    }

    /// <summary>
    /// データの初期化を行う。
    /// </summary>
    private IEnumerator SetupConcrete()
    {
        {
            // Set only when a bundle load fails, which ends the coroutine early.
            var loadFlag = false;

            // バンドルの情報が取れてない場合は、新規に
            // 取得する。
            if (Work.bundleInfo.Count == 0)
            {
                this.m_lock += ApiCommand.GetDataList(
                    this.gameObject,
                    Config.version,
                    Config.platformInfo,
                    Work.Import);

                while (this.m_lock.isLocked)
                    yield return null;
            }

            var manager = ResourceManager.Instance;

            // 各データ
            manager.RegisterLoadList(Work.bundleInfo["Stamp"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["EquipBundle"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["Item"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["Avatar"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["AvatarTexture"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["Audio"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["LWF"], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo["Banner"], OnLoadAssetBundle);

            //TutorialDataで指定されているID番球
            manager.RegisterLoadList(Work.bundleInfo[string.Format("kyoshin_tex_{0}", Work.battle_tutorial_data.tutorialBossData[0].texturePath)], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo[string.Format("Stage{0:D2}", Work.battle_tutorial_data.tutorialBossData[0].StageID)], OnLoadAssetBundle);
            manager.RegisterLoadList(Work.bundleInfo[string.Format("kyoshin_{0:D2}_{1:D3}", Work.battle_tutorial_data.tutorialBossData[0].categoryID, Work.battle_tutorial_data.tutorialBossData[0].managementID)], OnLoadAssetBundle);

            // When a download is pending, LoadAssetBundle is not called in this branch and the
            // client data version is reset to 0.
            if (manager.hasDownloadRequest)
            {
                // ダウンロードを行わないバージョンチェクの
                // スキップは無効にする。
                ResourceManager.clientDataVersion = 0;
            }
            else
            {
				// The icon and wait are used only when this call returns true.
				if (manager.LoadAssetBundle())
				{
					// 通信ロードを行う場合だけ
					LoadingIcon.Add(this);
					while (manager.isBusy)
						yield return null;
					LoadingIcon.Remove(this);

					// On failure the callbacks get isSetup, which is still false at this point,
					// and are cleared.
					if (manager.resultCode != AssetBundleLoader.ResultCode.SUCCESS)
					{
						loadFlag = true;
						if (m_setupended != null)
						{
							m_setupended(this.isSetup);
							m_setupended = null;
						}
					}
				}
			}

            // ロードの失敗時
            if (loadFlag)
                yield break;

            // テーブルとネームテーブルの初期化
            Work.db_master.Initialize();

            // マスターデータを取得するしないの判定
            this.m_lock += ApiCommand.CheckRevisionList(this.gameObject, Work.Import);

            // Every command below is added to m_lock and awaited before the next one starts, so
            // server calls never overlap.
            while (m_lock.isLocked)
                yield return null;

            // 必要なマスターデータだけ通信
            if (Work.db_master.hasRequest)
            {
                // Tables are fetched one at a time, each waiting for the previous response; an
                // empty list sends nothing.
                var requestList = Work.db_master.GetRequestList();
                for (var i = 0; i < requestList.Length; ++i)
                {
                    var name = requestList[i];
                    this.m_lock += ApiCommand.GetMasterData(this.gameObject, name, Work.Import);
                    while (this.m_lock.isLocked)
                        yield return null;
                }
            }

            // Loads every master table after the fetches, whether or not any were requested.
            Work.db_master.LoadMasterAll();


            ////////
            // 【CIdefine同期の公開ラインここから】

            this.m_lock += ApiCommand.CheckCsDefineList(this.gameObject, Work.Import);

            while (this.m_lock.isLocked)
                yield return null;

            // 【CIdefine同期の公開ラインここまで】


            WaitCounter waiter = new WaitCounter();

            // NGワードを取る
#region Setup NgWord
            if (NgWord.IsSetup == false)
            {
                waiter.Ref();
                var ng = NgWord.Instantiate(this.gameObject);
                ng.UpdateWords(waiter.Unref);
            }
            #endregion Setup NgWord


            // Waits only when the NG word list was not yet set up; otherwise the counter is
            // already zero.
            while (0 < waiter.Count)
                yield return null;
            // isSetup becomes true only after every step above has finished.
            this.isSetup = true;

            if (m_setupended != null)
            {
                m_setupended(this.isSetup);
                m_setupended = null;
            }
        }
    }

    /// <summary>
    /// ロード完了時の処理。
    /// </summary>
    /// <param name="request"></param>
    private void OnLoadAssetBundle(AssetBundleInfo.BundleData request, AssetBundleLoader.ResultCode result, AssetBundle ab)
    {
        // Failed or empty loads are ignored, so their data is never handed on.
        if (result != AssetBundleLoader.ResultCode.SUCCESS || ab == null)
        {
            return;
        }

        // Bundles are matched by id; ids with no case here, such as the tutorial bundles, get no
        // handling.
        switch (request.id)
        {
            case "Stamp":
                {
                    Work.SetStampBundle(ab);
                }
                break;
            case "EquipBundle":
                {
                    Work.SetEquipBundle(ab);
                }
                break;
            case "Item":
                {
                    Work.SetItemBundle(ab);
                }
                break;
            case "Avatar":
                {
                    // アバター用の情報はアバターマネージャー側で持つ
                    AvatarManager.Instance.Initialize();
                }
                break;
            // The Avatar case does not use the bundle itself; it only starts the avatar manager.
            case "AvatarTexture":
                {
                    // 中身を取り出していないのでここで何かはしない
                }
                break;
            case "Audio":
                {
                    SoundManager.Instance.SetAssetBundle(ab);
                }
                break;
            case "LWF":
                {
                    LWFResourceManager.Instance.SetLWFDataBundle(ab);
                }
                break;
            case "Banner":
                {
                    // 中身を取り出していないのでここで何かはしない
                }
                break;
        }
    }

    public void ClearAuth()
    {
        this.StopCoroutine("AuthConcrete");

        this.isAuth = false;

        this.m_authorized = null;
    }

    /// <summary>
    /// サーバとの通信を行うための認証を行う。
    /// </summary>
    public void Auth()
    {
        this.Auth(null);
    }

    /// <summary>
    /// サーバとの通信を行うための認証を行う。
    /// </summary>
    /// <param name="callback">認証中に呼ばれるコールバック</param>
    public void Auth(Action<bool> callback)
    {
        // Passes the inverse of the limit-ad-tracking setting; this and the conversion report run
        // on every call, even when already authorized.
        FoxPlugin.setOptout(DeviceService.IsLimitAdTrackingEnabled() ? false : true);
        FoxPlugin.sendConversion(Config.BundleIdentifier + "://", Work.userData.playerID);
        // Already authorized: the callback gets true at once and no coroutine starts.
        if (this.isAuth)
        {
            if (callback != null)
            {
                callback(this.isAuth);
                callback = null;
            }
            return;
        }

        if (callback != null)
            this.m_authorized += callback;

        // Restarts rather than doubles the coroutine; the name is needed so StopCoroutine can find
        // it.
        this.StopCoroutine("AuthConcrete");
        this.StartCoroutine("AuthConcrete");
    }

    /// <summary>
    /// 実際の認証処理を行います。
    /// </summary>
    /// <returns>The concrete.</returns>
    private IEnumerator AuthConcrete()
    {
#region Regist && SignIn
        {
            // A stored token of exactly 64 characters is used as-is; any other length, or none,
            // triggers a new registration.
            var token = Work.token;

            if (string.IsNullOrEmpty(token) || 64 != token.Length)
            {
                this.m_lock += ApiCommand.Regist(
                    gameObject,
                    DeviceService.deviceUUID,
                    Work.Import);

                while (this.m_lock.isLocked)
                    yield return null;
                    
                // Re-read after the register response has been imported.
                token = Work.token;
            }

            this.m_lock += ApiCommand.SignIn(
                gameObject,
                token,
                DeviceService.deviceUUID,
                Work.Import);

            while (this.m_lock.isLocked)
                yield return null;

        }
#endregion Regist && SignIn

        // Push通知初期化
        PushNotification.RegisterDeviceToken(Config.ProductId, delegate(PushRegisterResult registerData)
        {
            // Sent only when registration succeeded, produced a non-empty token and that token
            // differs from the stored one, e.g. an unchanged token is not resent.
            if(registerData.isSuccess &&
              string.IsNullOrEmpty(registerData.deviceToken) == false && 
              Work.deviceToken != registerData.deviceToken)
            {
                // デバイストークンを登録
                this.m_lock += ApiCommand.RegistDeviceToken(gameObject, registerData.deviceToken, delegate(CommandResult result, CommandError error)
                {
                    // Stored from the response callback, which does not check result or error.
                    Work.deviceToken = registerData.deviceToken;
                });
            }
        });

        // Push通知の初期化が終わるまで待つ；
        while (this.m_lock.isLocked)
            yield return null;

        // 認証が完了
        this.isAuth = true;

        // コールバックを呼び出す
        if (this.m_authorized != null)
        {
            // Each queued callback gets true, then the queue is cleared.
            this.m_authorized(this.isAuth);
            this.m_authorized = null;
        }
    }

    /// <summary>
    /// インスタンス化後にコールバックを登録できるメソッド
    /// </summary>
    /// <param name="callback"></param>
    public static void AddSetupCallback(System.Action callback)
    {
        // Runs the callback at once when the instance exists and has booted; otherwise it waits in
        // the static queue for Start.
        if (Exists() && Instance.isBoot)
            callback();
        else
            m_setupdCallback += callback;
    }

    /// サーバや端末の情報を取得する。
    /// この処理は起動直後等に一度だけ呼び出す。
    public void Init()
    {
        // Runs once per instance; later calls do nothing once isInit is set.
        if (this.isInit)
            return;

        this.StopCoroutine("InitConcrete");
        this.StartCoroutine("InitConcrete");
    }

    /// サーバや端末の情報を取得する。
    private IEnumerator InitConcrete()
    {
        // isInit turns true after the server URL request leaves m_lock, with no result check here.
        this.m_lock += ApiCommand.GetServerURL(this.gameObject, Work.Import);

        while (this.m_lock.isLocked)
            yield return null;

        this.isInit = true;
    }

    public void Quit()
    {
        // Ignored while any command or popup holds the lock.
        if (this.m_lock.isLocked)
            return;
        // An open Tips panel is closed and flagged so a No answer can reopen it.
        if (UITips.isOpen)
        {
            m_bCloseTips = true;
            UITips.Close(false);
        }

		// The popup is added to m_lock like a command; Yes quits the application.
		this.m_lock += MessagePopup.YesNo(
        Lang.Get(Lang.Home.QuitApplication),
        delegate
        {
            UnityEngine.Application.Quit();
        },
        delegate
        {
            if (m_bCloseTips)
            {
                UITips.Open(TipsDefine.TypeEnum.Value_Growth_Tips);
            }
        });
    }

    /// <summary>
    /// Sends the new player ID to both plugins whenever Work reports a change.
    /// </summary>
    public void OnUpdatePlayerID(string playerID)
    {
        UnityApplilink.SetUserId(playerID);
        FoxPlugin.sendConversion(Config.BundleIdentifier + "://", playerID);
    }


    // 売上実績送信用
    public void ReportLTV()
    {
        FoxPlugin.sendLtv(4656, Work.userData.playerID);
    }

    //////////////////////////////////////////////////////////////////
    //	in-App購入のレシートインベントリ（アイテム一覧を取得し復元）
    //////////////////////////////////////////////////////////////////

    // 一つだけ予約を取る奴で重複を防ぐ
    private bool m_purchaseInventoryProcessing = false;

    public void ProcessPurchaseInvoentory(LockObject objLock)
    {
        // Does nothing while payment is disabled.
        if (Work.gameSystemInfo.IsEnablePayment == false)
        {
            return;
        }

        // The flag allows one restore run at a time; extra calls during a run are ignored.
        if (PurchaseService.HasInventory && this.m_purchaseInventoryProcessing == false)
        {
            this.m_purchaseInventoryProcessing = true;
            this.StartCoroutine(this.yProcessPurchaseInvoentory(objLock));
        }
    }

    /// <summary>
    /// Waits for the caller's lock, asks the user, then on Yes sets up the purchase service and
    /// restarts its inventory.
    /// </summary>
    IEnumerator yProcessPurchaseInvoentory(LockObject objLock)
    {
        // A null lock skips this wait.
        while (objLock != null && objLock.isLocked == true)
        {
            yield return null;
        }

        var waitCounter = new WaitCounter();

        bool isContinue = false;

        waitCounter.Ref();
        // Both buttons release the counter; only Yes sets isContinue first, so the code after the
        // wait knows which was pressed.
        var popup = MessagePopup.YesNo(
            Lang.Get(Lang.Purchase.ExistsInventory),
            delegate ()
           {
               isContinue = true;
               waitCounter.Unref();
           },
           waitCounter.Unref,
           Lang.Get(Lang.Purchase.PurchaseTitle));

        if (objLock != null)
        {
            objLock += popup;
        }

        while (waitCounter.Count > 0)
        {
            yield return null;
        }

        if (isContinue)
        {
            if (objLock != null)
            {
                // This component is added to the caller's lock during the restore and removed at
                // the end.
                objLock += this;
            }
            LoadingIcon.Add(this);
            // Setup is not called while the service reports itself busy.
            while (PurchaseService.IsBusy)
            {
                yield return null;
            }

            waitCounter.Ref();
            // Setup and RestartInventory each wait on the counter, so the restart begins only
            // after setup has answered.
            PurchaseService.Setup(SingletonMonoBehaviour<GameManager>.Instance, this, (result) =>
            {
                waitCounter.Unref();
            });
            while (waitCounter.Count > 0)
            {
                yield return null;
            }
            waitCounter.Ref();
            PurchaseService.RestartInventory(this, (result) =>
                {
                    waitCounter.Unref();
                });
            while (waitCounter.Count > 0)
            {
                yield return null;
            }

            if (objLock != null)
            {
                objLock -= this;
            }

            LoadingIcon.Remove(this);
        }

        // Cleared on both answers, so a later call can start another run.
        this.m_purchaseInventoryProcessing = false;

        yield break;
    }

    int IPurchaseServiceContent.GetPaymentTotal()
    {
        return Work.userData.paymentTotal;
    }
    int IPurchaseServiceContent.GetPaymentLimit()
    {
        return Work.userData.paymentLimit;
    }

    void IPurchaseServiceContent.GetProductIDList(PurchaseProductCallback callback)
    {
        // On failure the callback gets null instead of a list.
        ApiCommand.GetPurchases(this.gameObject, delegate (CommandResult result, CommandError error)
       {
           List<string> ret = null;

           // 通信成功後
           if (result != null)
           {
               // 価格リストとして取得
               Work.Import(result, null);
               // Product IDs come from the shop list after the response is imported.
               ret = Work.shopItemList.ConvertAll(i => i.productID);
           }

           if (callback != null)
           {
               callback(ret);
               callback = null;
           }
       });
    }

    void IPurchaseServiceContent.PurchaseRegister(PurchaseProduct product, PurchaseRegisterCallback callback)
    {
        Debug.Log("PurchaseRegister:" + product.productID);
        // Product IDs are matched against the shop list loaded by GetProductIDList.
        var shopItem = Work.shopItemList.Find(i => i.productID == product.productID);
        if (shopItem == null)
        {
            Debug.LogWarning("ShopItem not found:" + product.productID);
            if (callback != null)
            {
                callback(false, string.Empty);
                callback = null;
            }
            return;
        }

        ApiCommand.BillingRegist(this.gameObject, shopItem.purchaseID, delegate (CommandResult result, CommandError error)
        {
            if (result == null || error != null)
            {
                if (callback != null)
                {
                    callback(false, string.Empty);
                    callback = null;
                }
                return;
            }

            Work.Import(result, null);

            // 仮Nonce登録に成功
            string nonce = string.Empty;
            // The nonce stays empty when the response has no billing_state child.
            var child = result.GetChild("billing_state");
            if (child != null)
            {
                nonce = child.GetString("nonce");
            }

            if (callback != null)
            {
                callback(true, nonce);
                callback = null;
            }
        });
    }

    void IPurchaseServiceContent.PurchaseComplete(PurchaseItem purchaseItem, PurchaseCompleteCallback callback)
    {
        // Sends the receipt, signature and nonce; the callback gets true only after the response
        // is imported.
        ApiCommand.BillingComplete(this.gameObject, purchaseItem.receipt, purchaseItem.signature, purchaseItem.nonce, delegate (CommandResult result, CommandError error)
                {
                    if (result == null || error != null)
                    {
                        if (callback != null)
                        {
                            callback(false);
                            callback = null;
                        }
                        return;
                    }

                    Work.Import(result, null);

                    if (callback != null)
                    {
                        callback(true);
                        callback = null;
                    }
                });
    }

    // 公開鍵を返す
    string IPurchaseServiceContent.base64EncodedPublicKey
    {
        get
        {
            return Config.PublicKey;
        }
    }

    public void OnPinchBegan()
    {
        // Any pressed LWF button state is cleared when a pinch starts.
        LWFObjectEx.ClearPressButton();
    }

    public void OnPinch(float scale)
    {
    }
}
