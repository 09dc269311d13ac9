/*
 * Holds the client's shared game state in static fields: server records, the battle roster,
 * equipment and decks, social lists, and thumbnail texture sheets. The static constructor creates
 * every container and loads the settings assets, then runs the section constructors in a fixed
 * order, so nothing is null on first access. Server responses go through Import, which sends each
 * top-level key to the import method of the object that owns that data. ImportStartStatus handles
 * battle-start keys first and then hands the rest to Import. Update and LateUpdate keep the
 * server-synced clock and the texture sheets current, and OnApplicationQuit frees the sheets.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Garvetra.WT.WebApi;

public static class Work
{
	//-----------------------------------
	//アセットバンドル名
	//-----------------------------------
	public const string stampBundleName = "Stamp";
	public const string equipBundleName = "EquipBundle";
	public const string itemBundleName = "Item";
	public const string avatarBundleName = "Avatar";
	public const string avatarTextureBundleName = "AvatarTexture";
	public const string soundBundleName = "Audio";
	public const string LWFBundleName = "LWF";
	public const string bannerBundleName = "Banner";

	//-----------------------------------
	//	static変数
	//-----------------------------------
	// 前回フレームとの描画完了時間差を保持する
	private static System.TimeSpan m_systemTimeDelta;
	// １フレーム毎にフレーム描画時間を計測するストップウォッチ
	private static System.Diagnostics.Stopwatch m_systemStopWatch;

	public static LocalDatabase db;
	public static BattleSkillData battle_skill_eff;
	public static BattleTutorialData battle_tutorial_data;
	public static DBMasterData db_master;
	public static CSDefine csdef;
	public static GameSystemInfo gameSystemInfo;
	public static UsePolicy usePolicyData;
	public static UserData userData;
	public static HomeInfo homeInfo;
	public static WarInfo warInfo;
	public static OptionData option;
	public static ChatConfig config;
	public static LoginBonus loginBonus;
	public static FollowBonus followBonus;
	public static TutorialStep tutorial;
	public static CampaignList campaign;
	public static BannerList bannerList;
	public static BoostList boostList;
	public static AssetBundleInfo bundleInfo;
	public static List<ShopItem> shopItemList;
	/// <summary>
	/// A non-empty value makes needVersionUp true; the static constructor starts it as an empty
	/// string.
	/// </summary>
	public static string applicationUrl;

	/// <summary>
	/// Containers are created before the section constructors run because those constructors use
	/// them. BattleConstructor reads userData and myPlayer, and BaseStateConstructor fills
	/// m_fortList.
	/// </summary>
	static Work()
	{
		m_btBossData = new List<BtBossData>();
		m_btMainData = new BtMainData();
		weapon = new WeaponData();
		battleInfo = new BattleInfo();
		result = new BtResult();
		myPlayer = new BtPlayerData();
		playerList = new List<BtPlayerData>();
		removeList = new List<BtPlayerData>();
		m_fortList = new List<BtFortState>();
		m_fortDummy = new BtFortState(-1);
		commandStackList = new List<BattleComStack>();
		commandLog = new CommandLog();
		handAttack = new Hand();
		handEnchant = new Hand();
		m_avaterItemList = new List<AvaterItem>();
		chat = new ChatData();
		m_itemRef = new Dictionary<string, int>();
		m_equipRef = new Dictionary<string, int>();

		applicationUrl = string.Empty;

		m_systemStopWatch = new System.Diagnostics.Stopwatch();

		userData = new UserData();
		homeInfo = new HomeInfo();
		warInfo = new WarInfo();
		loginBonus = new LoginBonus();
		followBonus = new FollowBonus();
		tutorial = new TutorialStep();
		bundleInfo = new AssetBundleInfo();
		usePolicyData = new UsePolicy();
		campaign = new CampaignList();
		bannerList = new BannerList();
		boostList = new BoostList();
		// The "as" cast leaves db null if the asset is missing or of another type; the two loads
		// below behave the same way.
		db = Resources.Load("Settings/LocalDatabase", typeof(LocalDatabase)) as LocalDatabase;
		battle_skill_eff = Resources.Load("Battle/BattleSkillData", typeof(BattleSkillData)) as BattleSkillData;
		battle_tutorial_data = Resources.Load("Battle/BattleTutorialData", typeof(BattleTutorialData)) as BattleTutorialData;
		db_master = new DBMasterData();
		csdef = new CSDefine();

		gameSystemInfo = new GameSystemInfo();
		shopItemList = new List<ShopItem>();

		// SocialConstructor, AccountConstructor, ServerUrlConstructor, BattleConstructor,
		// EquipConstructor, DeckConstructor and UIConstructor each run once, in this order, inside
		// the static constructor. BattleConstructor depends on userData and myPlayer created
		// above.
		SocialConstructor();
		AccountConstructor();
		ServerUrlConstructor();
		BattleConstructor();
		EquipConstructor();
		DeckConstructor();
		UIConstructor();
	}

	/// <summary>
	/// Looks in four places in order: the local user, the battle roster, the friend list, then the
	/// friend room. The first match wins, and null is returned when the ID is in none of them.
	/// </summary>
	public static AvatarContext SearchAvatarContext(int userID)
	{
		if (userID == userData.userID) return userData.style;

		BtPlayerData btPlayer = playerList.Find( i => i.userID == userID );
		if( btPlayer != null )return btPlayer.style;

		MemberData memberData = friends.Get( userID );
		if(memberData != null)return memberData.style;

		memberData = friendRoom.Get( userID );
		if(memberData != null)return memberData.style;

		return null;
	}
	

	//-----------------------------------
	//  アカウント
	//-----------------------------------

	public static bool needVersionUp
	{
		get
		{
			// Only reports whether applicationUrl holds text; the field is public, so anything may
			// set it.
			return (!string.IsNullOrEmpty(applicationUrl));
		}
	}

	//WebAPI認証用ID
	public static string sessionID { get; private set; }

	/// <summary>
	/// 通信時刻を基準した現在時刻
	/// </summary>
	public static System.DateTime serverSyncTime { get; private set; }

	/// <summary>
	/// 通信時刻から落ちたゲームの内部時刻が同期した時刻
	/// </summary>
	public static System.DateTime currentTime { get { return serverSyncTime + m_systemTimeDelta; } }


	/// <summary>
	/// MinValue marks "not yet synced". Until a server_time key is imported, currentTime is
	/// MinValue plus whatever Update has added to the delta.
	/// </summary>
	private static void AccountConstructor()
	{
		serverSyncTime = System.DateTime.MinValue;
	}

	/// <summary>
	/// サーバー認証トークン
	/// </summary>
	public static string token
	{
		// Backed by the save data: the getter returns an empty string when there is no save data.
		// The setter drops the value when there is no save data; otherwise it writes the save file
		// on every assignment.
		get { return (SaveLoadManager.SaveData != null) ? SaveLoadManager.SaveData.Token : string.Empty; }
		set
		{
			if (SaveLoadManager.SaveData != null)
			{
				SaveLoadManager.SaveData.Token = value;
				SaveLoadManager.Save();
			}
		}
	}

	/// <summary>
	/// 端末トークン
	/// </summary>
	public static string deviceToken
	{
		// Same pattern as token: reads from the save data, and every set with save data present
		// triggers SaveLoadManager.Save.
		get { return (SaveLoadManager.SaveData != null) ? SaveLoadManager.SaveData.deviceToken : string.Empty; }
		set
		{
			if (SaveLoadManager.SaveData != null)
			{
				SaveLoadManager.SaveData.deviceToken = value;
				SaveLoadManager.Save();
			}
		}
	}
	//-----------------------------------
	//  サーバーURI
	//-----------------------------------

	/// <summary>
	/// WebAPIのベースURI
	/// </summary>
	public static string BaseURIWebRoot { get; private set; }

	/// <summary>
	/// WebSocketのベースURI
	/// </summary>
	public static string BaseURIWebSocket { get; private set; }

	/// <summary>
	/// AssetBundleのベースURI
	/// </summary>
	public static string BaseURIAssetBundle { get; private set; }

	private static void ServerUrlConstructor()
	{
		// These are the default endpoints from Config; a server_url key imported later can replace
		// each one separately.
		BaseURIWebRoot = Config.BaseURIWebRoot;
		BaseURIWebSocket = Config.BaseURIWebSocket;
		BaseURIAssetBundle = Config.BaseURIAssetBundle;
	}

	#region サーバーURI情報の更新
	/// <summary>
	/// Collects the api, socket and asset entries and ignores other keys. A missing or empty entry
	/// leaves the current URI untouched, so the server can update just one endpoint.
	/// </summary>
	private static void ImportServerUrl(CommandResult result)
	{
		string uriApi = string.Empty;
		string uriSocket = string.Empty;
		string uriAsset = string.Empty;

		foreach (var providableValue in result)
		{
			switch (providableValue.Key)
			{
				case "api": uriApi = providableValue.GetString(); break;
				case "socket": uriSocket = providableValue.GetString(); break;
				case "asset": uriAsset = providableValue.GetString(); break;
			}
		}

		if (!string.IsNullOrEmpty(uriApi))
		{
			BaseURIWebRoot = uriApi;
			// WTClientConfig.Url is refreshed only when an api entry arrives; it does not change
			// when only the socket or asset entries are sent.
			WTClientConfig.Url = Config.BaseURIWebApi;
		}

		if (!string.IsNullOrEmpty(uriSocket))
		{
			BaseURIWebSocket = uriSocket;
		}

		if (!string.IsNullOrEmpty(uriAsset))
		{
			BaseURIAssetBundle = uriAsset;
		}
	}
	#endregion
	
	/// <summary>
	/// Returns at once on a null result. Otherwise it walks the keys in the order the result yields
	/// them and ignores unknown keys. Keys whose handlers depend on each other rely on that order
	/// within a single response.
	/// </summary>
	public static void Import(CommandResult result, CommandError error = null)
	{
		if (result == null) return;

		foreach (var providableValue in result)
		{
			switch (providableValue.Key)
			{
				// ゲームシステム情報
				// 近いうちにこんな大きな括りでは一気に取得しないかも
				case "system":
					providableValue.Export(gameSystemInfo.Import);
					break;

				// WebAPIセッションID
				// 認証済みリクエスト用
				case "ssid":
					// The session ID has a private setter, so this case is the only way it changes
					// after startup.
					sessionID = providableValue.GetString();
					break;

				// キャッシュを全て削除してください
				case "caching_clean":
					AssetBundleLoader.CleanCache();
					break;

				// サーバー側で返却先シーン指定
				case "return_title":
					// Starts loading the title scene, but the loop keeps going, so any keys after
					// return_title in the same response are still imported.
					SceneManager.Load("StartUp");
					break;

				// 認証用トークン
				// サーバー側で統計的な値を管理した時に使っていたので定期的に予定
				case "token":
					// Goes through the token property, so the save data is updated and saved right
					// away.
					token = providableValue.GetString();
					break;

				// 端末固有ID
				case "device_token":
					break;

				// ゲームデータのダウンロードリスト
				case "data_list":
					providableValue.Export(bundleInfo.Import);
					break;

				// 通信接続先
				case "server_url":
					providableValue.Export(ImportServerUrl);
					break;

				// ユーザー情報
				case "user":
					// The same user child is read into both the profile and the local battle
					// player, keeping the roster's own entry in line with the profile.
					CommandResult userParams = providableValue.GetChild();
					userData.Import(userParams);
                    myPlayer.Import(userParams);
					break;

				// ログインボーナス
				case "login_bonus":
					providableValue.Export(loginBonus.Import);
					break;

				// フォロー報酬
				case "follow_incentive":
					providableValue.Export(followBonus.Import);
					break;

				// キャンペーン
				case "campaign_list":
					providableValue.Export(campaign.Import);
					break;

				// バナー広告
				case "banner_list":
					providableValue.Export(bannerList.Import);
					break;

				// 経験値ブースト
				case "boost":
					providableValue.Export(boostList.Import);
					break;

				// 装備デッキ
				case "equip_set":
					providableValue.Export(ImportEquipDeckList);
					break;

				// 装備デッキ
				case "equip_deck":
					providableValue.Export(ImportEquipDeck);
					break;

				// 装備デッキNo.
				case "equip_deck_no":
					// SetEquipDeck searches m_equipDecks, so an equip_set import must already have
					// filled that array, either earlier in this response or in an earlier one.
					SetEquipDeck(providableValue.GetInt());
					break;

				// 装備リスト
				case "equip_list":
					providableValue.Export(ImportEquipList);
					break;

				// 新しい装備リスト
				case "receve_equip_list":
					providableValue.Export(AddEquipList);
					break;

				// アバターアイテムリスト
				case "avatar_list":
					providableValue.Export(ImportAvatarItemList);
					break;

				// 武器のレアリティ、経験値情報
				case "rarity":
					// A new table replaces the old one on every rarity key; after the first one,
					// IsLoadedEquipExpTable returns true.
					m_equipExpTable = new EquipExpTable();
					providableValue.Export(m_equipExpTable.Import);
					break;

				//コメントリスト
				case "comment_list":
					providableValue.Export(chat.Import);
					break;

				// コメント投稿
				case "post_comment":
					providableValue.Export(chat.ImportComment);
					break;

				// 装備ストックリスト
				case "used_weapon":
					providableValue.Export(ImportUsedWeaponList);
					break;

				// 装備ストック
				case "weapon":
					providableValue.Export(weapon.Import);
					break;

				// バトルコマンド
				case "command":
					providableValue.Export(DeckImport);
					break;

				// プレイヤーリスト
				case "room_user_list":
					providableValue.Export(ImportBtPlayerList);
					break;

				// バトルログ
				case "command_log":
					providableValue.Export(commandLog.Import);
					break;

				// ボスバトル基礎情報
				case "boss":
					providableValue.Export(ImportBossData);
					break;

				// バトル戦況
				case "battle":
					providableValue.Export(battleData.ImportStatus);
					break;

				// チャットID
				case "chat_id":
					chat.chatID = providableValue.GetInt();
					break;

				// 途中装備選択保存
				case "stock_command":
					// The same stock_command value is exported twice, once to each hand, and each
					// hand's importer reads its own part.
					providableValue.Export(handEnchant.ImportProtectStockCommand);	// 腕飾り
					providableValue.Export(handAttack.ImportArmsStockCommand);		// 武器
					break;

				// NPCのみのバトルモードで使用
				case "npc_list":
					providableValue.Export(battleData.ImportNPCList);
					break;

				// 中断したバトルの部屋(ホームで復帰するか聞く)
				case "return_room":
					providableValue.Export(returnRoomInfo.Import);
					break;

				// 掲示板
				case "alert_list":
					alertInfo.Import(providableValue.GetChild());
					break;

				// 時間確保
				// なるべく沢山のレスポンスについて回るのは禁止
				case "server_time":
					// Re-bases the clock: currentTime becomes exactly the server time, and Update
					// starts adding elapsed frame time from zero again.
					serverSyncTime = providableValue.GetDate();
					m_systemTimeDelta = System.TimeSpan.Zero;
					break;

				// レコメンドユーザー情報
				case "recommend_user":
					providableValue.Export(homeInfo.ImportRecommendUser);
					break;

				// フレンドリスト
				case "friend_list":
					providableValue.Export(friends.Import);
					break;

				// フレンド部屋
				case "friend_chat":
					providableValue.Export(friendRoom.Import);
					break;

				// フォローリスト
				case "follow_list":
					providableValue.Export(follows.Import);
					break;

				// フォロワーリスト
				case "follower_list":
					providableValue.Export(followers.Import);
					break;

				// 報酬取得フォロワーリスト
				case "follow_bonus_list":
					providableValue.Export(followerBonusList.Import);
					break;

				// 戦争情報
				case "war_info":
					providableValue.Export(warInfo.Import);
					break;

				// 対戦相手リスト
				case "area_list":
					providableValue.Export(warInfo.ImportAreaList);
					break;

				// 所属ギルド応援情報
				case "effect_list":
					homeInfo.ImportEffectList(providableValue.GetIntArray());
					break;

				// 連絡事項
				case "count":
					// Passes the whole result, not this key's value, so homeInfo.Import sees every
					// key in the response.
					homeInfo.Import(result);	// Homeのリクエスト系全部に被るので活かしています。
					break;

				// ストック武器
				case "weapon_list":
					providableValue.Export(ImportWeaponStock);
					break;

				// プレゼント箱
				case "present_list":
					providableValue.Export(homeInfo.ImportPresentList);
					break;
				// info and mds_list share one handler.
				case "info":
				case "mds_list":
					providableValue.Export(homeInfo.ImportInformationList);
					break;
				case "mission_list":
					providableValue.Export(homeInfo.ImportMissionList);
					break;
				case "daily_mission":
					providableValue.Export(homeInfo.ImportDailyMission);
					break;

				// ストア購入状態
				case "purchases":
					// Rebuilds the purchase list from scratch, so items missing from the latest
					// response disappear.
					shopItemList.Clear();
					foreach (CommandResult purchaseParam in providableValue.GetChildren())
					{
						ShopItem item = new ShopItem();
						item.Import(purchaseParam);
						shopItemList.Add(item);
					}
					break;

				// マスターデータ変更通知
				case "ms_revision_list":
					providableValue.Export(db_master.ImportMasterRevision);
					break;
					
				//マスターデータ
				case "ms_table_list":
					providableValue.Export(db_master.ImportMasterData);
					break;

				// サーバ定数管理
				case "cs_define_list":
					providableValue.Export(csdef.Import);
					break;
			}
		}
	}

	/// <summary>
	/// 時間管理を更新する
	/// </summary>
	public static void Update()
	{
		// The first call only starts the stopwatch. Each later call adds the time since the
		// previous call to the clock delta and the stamina delta, then restarts. Example: calls at
		// 0 ms, 16 ms and 33 ms add 16 ms and then 17 ms.
		if (m_systemStopWatch.IsRunning)
		{
			m_systemTimeDelta += m_systemStopWatch.Elapsed;
			userData.staminaGetDelta += m_systemStopWatch.Elapsed;
			m_systemStopWatch.Reset();
		}

		m_systemStopWatch.Start();
	}

	public static void LateUpdate()
	{
		// Asks each of the three thumbnail sheets to rebuild its texture after the frame's
		// updates.
		m_stampSheet.RebuildTexture();
		m_equipSheet.RebuildTexture();
		m_itemSheet.RebuildTexture();
	}

	public static void OnApplicationQuit()
	{
		m_stampSheet.Free();
		m_equipSheet.Free();
		m_itemSheet.Free();
	}

	public static void OnApplicationPause(bool pause)
	{
		// The pause flag is not checked, so the sheets are rebuilt both when the app pauses and
		// when it resumes.
		m_stampSheet.RebuildTexture();
		m_equipSheet.RebuildTexture();
		m_itemSheet.RebuildTexture();
	}



	//-----------------------------------
	//	戦闘
	//-----------------------------------
	public static event System.Action<BtPlayerData> playerConnected;
	/// <summary>
	/// Raised by RemovePlayer after the player has moved from playerList to removeList;
	/// playerConnected is raised the same way by AddPlayer.
	/// </summary>
	public static event System.Action<BtPlayerData> playerDisconnected;
	/// <summary>
	/// Raised by ImportWeaponStock after each import, and by CleanWeaponStock when it discards an
	/// existing stock.
	/// </summary>
	public static event System.Action weaponStockUpdated;

	
	//-----------------------------------
	//  メインステータス
	//-----------------------------------
	private static BtMainData m_btMainData;
	/// <summary>
	/// 戦闘開始時に保存しておく値たち
	/// </summary>
	public static BtMainData battleData
	{
		get
		{
			// Always the same instance, made in the static constructor; FinalizeBattle clears it
			// rather than replacing it, so references to it stay valid.
			return m_btMainData;
		}
	}

	/// <summary>
	/// バトルパラメータ
	/// </summary>
	public static BattleParam param;									// バトルパラメータ	

	/// <summary>
	/// デッキ情報
	/// </summary>
	public static WeaponData weapon;     						// 武器情報

	/// <summary>
	/// システム情報(ミッション行動、ミッション状態)
	/// </summary>
	public static BattleInfo battleInfo;						// システム（ミッション行動、ミッション状態）
	public static BtResult result;								// 戦果情報

	/// <summary>
	/// エフェクト設定
	/// </summary>
	private static BattleEffectData m_effectData;

	public static BattleEffectData effectData
	{
		get
		{
			// Loaded on first access. FinalizeBattle sets the field back to null, so the next
			// access after a battle loads the asset again.
			if ( m_effectData == null )
			{
				m_effectData = (BattleEffectData)Resources.Load("Battle/BattleEffectData", typeof(BattleEffectData));
			}

			return m_effectData;
		}
	}

	/// <summary>
	/// バトル終了後に各画面で共用しているRoomInfoへ戻すため一時保管する
	/// </summary>
	public static BattleRoomInfo returnRoomInfo;

	/// <summary>
	/// チャットデータ
	/// </summary>
	public static ChatData chat;

	public static BtPlayerData myPlayer;
	public static List<BtPlayerData> playerList;
	public static List<BtPlayerData> removeList;

	private static void BattleConstructor()
	{
		// The direct cast throws if the asset has another type; a missing asset leaves param null.
		param = (BattleParam)Resources.Load("Settings/BattleParam", typeof(BattleParam));

		// バトルで使われる各種変数初期値
		BaseStateConstructor();

		// 自分のフォロワー情報をアップデート
		userData.updateCallbacks += new UserData.UpdateCallback(myPlayer.Import);
		// The subscription sends later profile updates to the local battle player, and this call
		// seeds it once with the current profile.
		myPlayer.Import((MemberData)userData);

		returnRoomInfo = new BattleRoomInfo();
	}

	/// <summary>
	/// Resets the per-battle state before a battle. result is cleared before levelInfo.Store, so
	/// the level snapshot taken afterwards is not wiped again. InitPlayerList puts myPlayer back in
	/// the roster, which raises playerConnected.
	/// </summary>
	public static void InitBattle()
	{
		// 要塞　接続先をクリアして接続前に戻す
		m_fortList.ForEach( delegate(BtFortState i){ i.Clear(); } );

		//	戦果情報初期化
		result.Clear();

		// プレイヤー
		InitPlayerList();

		// デッキ関連
		weapon.Clear();
		InitDeck();

		// 戦果情報初期化(レベルアップ状態の更新)
		result.levelInfo.Store(userData);
	}

	/// <summary>
	/// Bundle names are read from battleData and boss 0 before battleData.Clear and InitBoss run,
	/// because those calls would discard them. GetBossData(0) must return a boss here when
	/// ResourceManager exists, or the call on it fails.
	/// </summary>
	public static void FinalizeBattle()
	{
		if(SingletonMonoBehaviour<ResourceManager>.Exists())
		{
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadBundle(Work.battleData.stageBundleName);
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadBundle(Work.battleData.weaponBundleName);
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadBundle(GetBossData(0).kyoshinTexBundleName);
			SingletonMonoBehaviour<ResourceManager>.Instance.UnloadBundle(GetBossData(0).kyoshinBundleName);
		}

		// Resets the chat ID to 0 when the battle ends.
		chat.chatID = 0;

		// システム
		battleInfo.Clear();

		// 戦果情報初期化
		result.Clear();

		// プレイヤー
		InitPlayerList();

		// デッキ関連
		weapon.Clear();
		InitDeck();

		battleData.Clear();

		InitBoss();

		m_effectData = null;
	}

	/// <summary>
	/// Handles the battle-start keys, then passes the same result to Import. equip_deck is removed
	/// from Raw after the loop, so myPlayer.ImportEquip still gets it, but Import does not rewrite
	/// the equipment deck from it. used_weapon and npc_list are not removed, so Import's handlers
	/// also run for them. The removal changes the caller's result.
	/// </summary>
	public static void ImportStartStatus( CommandResult param )
	{
		CommandResult helpUser = null;
		foreach(var providableValue in param)
		{
			switch( providableValue.Key )
			{
				// 使用弾一覧(戦国弾メタ処理)
				case "used_weapon":
					providableValue.Export(userData.weapon.Import);
					break;
				
				// NPCリスト（NPCバトル）
				case "npc_list":
					providableValue.Export(battleData.ImportNPCList);
					break;

				// 装備デッキ情報(自分のデータをセットするために)
				case "equip_deck":
					providableValue.Export(myPlayer.ImportEquip);
					break;

				// 戦利品
				case "drop":
					providableValue.Export(battleData.ImportReward);
					break;

				case "help_user":
					helpUser = providableValue.GetChild();
					if( helpUser != null )
					{
						// A missing help_user_id reads as 0. The helper's data is stored only if
						// that user is already in the follow list; otherwise the entry is ignored.
						MemberData support = follows.Get( helpUser.GetInt("help_user_id",0) );
						if( support != null )
						{
							support.Import(helpUser);
						}
					}
					break;
			}
		}
		param.Raw.Remove("equip_deck");

		Import(param);
	}

	/// <summary>
	/// Each entry is imported into the same WeaponData in turn.
	/// </summary>
	public static void ImportUsedWeaponList(CommandResult[] weaponParams)
	{
		foreach( var result in weaponParams )
		{
			weapon.Import(result);
		}
	}

	/// <summary>
	/// 離脱を含むプレイヤーリストを取得する
	/// </summary>
	public static List<BtPlayerData> playerListAll
	{
		// Returns a new list each time: active players first, then departed ones. Changing it does
		// not affect the roster.
		get
		{
			List<BtPlayerData> resultList = new List<BtPlayerData>();
			resultList.AddRange(playerList);
			resultList.AddRange(removeList);
			return resultList;
		}
	}

	public static List<int> playerUserIDList
	{
		get
		{
			// Every roster entry adds its userID, NPC entries included, in roster order.
			List<int> resultList = new List<int>();
			playerList.ForEach(delegate(BtPlayerData i) { resultList.Add(i.userID); });
			return resultList;
		}
	}

	/// <summary>
	/// Empties both lists and adds only the local player back, raising playerConnected for it. The
	/// local player's enchant status is also reset.
	/// </summary>
	private static void InitPlayerList()
	{
		playerList.Clear();
		removeList.Clear();

		AddPlayer(myPlayer);

		// 初期化
		myPlayer.ClearEnchantStatus();
		myPlayer.ClearUpdateEnchantStatus();

	}

	public static BtPlayerData GetBtPlayer( int userID, int npcID = 0)
	{
		// A non-zero npcID looks only for an NPC with that npcID and ignores userID. With npcID 0,
		// the first entry with a matching userID is returned, whatever its npcID.
		if (npcID!=0)
		{	// npc
			return playerList.Find( i => i.npcID == npcID );
		}
		else
		{	// user or undefined
			return playerList.Find( i => i.userID == userID );
		}
	}

	public static bool AddPlayer( BtPlayerData newcommer )
	{
		// Uses the same lookup rule as GetBtPlayer; an entry that already matches is logged and
		// rejected with false.
		BtPlayerData btPlayer = GetBtPlayer( newcommer.userID, newcommer.npcID );
		if( btPlayer != null )
		{
			Debug.LogWarning("Already registered. "+ newcommer.userID +" "+ newcommer.npcID );
			return false;
		}

		playerList.Add( newcommer );
		// A player who left and came back is taken off the departed list, so playerListAll does
		// not show them twice.
		removeList.Remove( newcommer );
		if(playerConnected != null) playerConnected(newcommer);

		return true;		
	}


	public static bool RemovePlayer( BtPlayerData player )
	{
		// A null player returns false; otherwise the player is looked up again by its IDs, not by
		// reference.
		if( player != null ) return RemovePlayer( player.userID, player.npcID );
		return false;
	}
	public static bool RemovePlayer( int userID, int npcID = 0)
	{
		// Moves the matched entry from playerList to removeList, then raises playerDisconnected.
		// An unknown ID is logged and returns false.
		BtPlayerData btPlayer = GetBtPlayer( userID, npcID );
		if( btPlayer == null )
		{
			Debug.LogWarning("Not registered. "+userID+" "+npcID );
			return false;
		}

		removeList.Add(btPlayer);
		playerList.Remove( btPlayer );
		if(playerDisconnected != null) playerDisconnected(btPlayer);

		return true;
	}

	/// <summary>
	/// Entries are matched by user_id only, with npcID 0. A known player is updated whatever its
	/// status. An unknown player is created and added only when status is 2; otherwise it is
	/// skipped. This method never removes anyone.
	/// </summary>
	public static void ImportBtPlayerList(params CommandResult[] UserParams)
	{
		// バトルルーム裁きエリア処理含むので順番はラウンドトリップによる偶然レベルに気をつける
		foreach(var param in UserParams)
		{
			// user_id->userID、npc_id->npcIDも行っているのでIDクラス作ってそれを見る形がスマートそう
			BtPlayerData btPlayer = GetBtPlayer( param.GetInt("user_id",0), 0 );
			if(btPlayer == null)
			{
				if( param.GetInt("status",0) == 2 )
				{
					btPlayer = new BtPlayerData();
					btPlayer.Import( param );
					AddPlayer( btPlayer );
				}
			}
			else
			{
				btPlayer.Import( param );
			}
		}
	}

	// damage系のアクションの時に呼ばれる
	public static void DamageImport( CommandResult[] Results )
	{
		foreach(var param in Results)
		{
			// Unknown actors are skipped. buff_id is added even when the damage is 0. Life cannot
			// go below zero: life 30 with damage 50 gives 0, and a missing damage key gives 0
			// damage.
			BtPlayerData btPlayer = GetBtPlayer( param.GetInt("user_id",0), param.GetInt("npc_id",0) );
			if( btPlayer != null)
			{
				int buffID = param.GetInt("buff_id",0);

				btPlayer.AddEnchantStatus( buffID, 0 );
				btPlayer.SetLife(System.Math.Max(0, btPlayer.life - param.GetInt("damage",0)));
			}
		}
	}

	public static void ReviveImport( CommandResult[] Results )
	{
		foreach(var param in Results)
		{
			BtPlayerData btPlayer = GetBtPlayer( param.GetInt("user_id",0), param.GetInt("npc_id",0) );
			if( btPlayer != null)
			{
				// Sets life to hp directly instead of adding to it; a missing hp key sets life to
				// 0.
				btPlayer.SetLife(param.GetInt("hp",0));
			}
		}
	}

	//-----------------------------
	//	戦闘基地
	//-----------------------------
	private static List<BtFortState> m_fortList;
	private static BtFortState m_fortDummy;

	/// <summary>
	/// Creates forts with ids 0, 1 and 2. m_fortDummy (id -1) is the object returned for any other
	/// id.
	/// </summary>
	private static void BaseStateConstructor()
	{
		//必要な数だけ基地を作り保存しておく
		for (int i = 0; i < 3; i++)
		{
			BtFortState newFort = new BtFortState( i );
			m_fortList.Add(newFort);
		}
	}

	public static void AddFort(BtFortState fort)
	{
		// A fort whose id is already in the list is logged and not added.
		if(m_fortList.Find(i => i.id == fort.id) != null)
		{
			Debug.LogWarning("Fort alredy builded. "+fort.id);
			return;
		}

		m_fortList.Add(fort);
	}

	public static int GetFortCount()
	{
		return m_fortList.Count;
	}

	public static BtFortState GetFortState(int fortId)
	{
		// An unknown id returns the shared dummy instead of null, so every unknown lookup gets the
		// same object, and any change to it is seen by all of them.
		BtFortState fort = m_fortList.Find(i => i.id == fortId);
		if( fort == null )
		{
			return m_fortDummy;
		}
		return fort;
	}

	public static void InspectBaseState( System.Action<BtFortState> func )
	{
		m_fortList.ForEach( func );
	}



	//-----------------------------
	//	指揮系統
	//-----------------------------
	public static List<BattleComStack> commandStackList;

	public static void ClearCommandStack()
	{
		commandStackList.Clear();
	}


	public static CommandLog commandLog;

	//-----------------------------
	//	ボス
	//-----------------------------
	private static List<BtBossData> m_btBossData;

	public static BtBossData GetBossData(int index_id = 0)
	{
		// Matches on indexID, not list position; returns null when no boss has that index.
		return m_btBossData.Find( i => i.indexID == index_id );
	}

	public static BtBossData GetBossDataInStatusID(int status_id)
	{
		return m_btBossData.Find( i => i.statusID == status_id );
	}

	public static int GetBossCount()
	{
		return m_btBossData.Count;
	}

	public static void AddBossData( BtBossData boss_data )
	{
		// indexID is the count before the add, so bosses get 0, 1, 2 and so on while none are
		// removed.
		boss_data.indexID = m_btBossData.Count;
		m_btBossData.Add( boss_data );
	}

	public static void ImportBossData(CommandResult[] resultsData)
	{
		if( resultsData == null) return;
		
		lock(m_btBossData)
		{
			foreach(var param in resultsData)
			{
				// Bosses are matched by boss_status_id. A known boss is updated in place and keeps
				// its indexID. A new one gets the current count: with bosses 0 and 1 held, a third
				// status ID becomes index 2.
				int key = param.GetInt("boss_status_id", 0);
				BtBossData data = GetBossDataInStatusID( key );
				if( data != null )
				{
					data.Import(param);
					Debug.Log("update boss data:"+key);
				}
				else
				{
					BtBossData newData = new BtBossData();
					newData.Clear();
					newData.Import(param);
					newData.indexID = GetBossCount();
					m_btBossData.Add( newData );
					Debug.Log("new boss data:"+key);
				}
			}
		}
	}

	public static void ClearBoss()
	{
		m_btBossData.Clear();
	}

	public static void InitBoss()
	{
		// Does exactly what ClearBoss does.
		m_btBossData.Clear();
	}

	/// <summary>
	/// 強震体のAssetBundleを使用するAssetFileパスを返す
	/// </summary>
	/// <param name="categoryID">強震体の分類番号</param>
	/// <param name="managementID">その分類内での管理番号</param>
	/// <returns></returns>
	public static string MakeKyoshinDataPath(int categoryID, int managementID)
	{
		// Zero-pads the category to two digits and the management ID to three, reusing the
		// category in several places. Example: (3, 12) gives
		// kyoshin/03/03_012/Prefabs/kyoshin_03_012_pre, and larger values print all their digits.
		return string.Format("kyoshin/{0:D2}/{0:D2}_{1:D3}/Prefabs/kyoshin_{0:D2}_{1:D3}_pre", categoryID, managementID);
	}

    //-----------------------------
    //	デッキ
    //-----------------------------
	public static Hand handAttack;
	public static Hand handEnchant;

	public static List<int> holdCardSerialNoList
	{
		get
		{
			// Holds zero to two serials, attack hand first, adding only the hands that hold a
			// card.
			List<int> serials = new List<int>();
			if( handAttack.holdCard != null ) serials.Add(handAttack.holdCard.equip.serialNo);
			if( handEnchant.holdCard != null ) serials.Add(handEnchant.holdCard.equip.serialNo);
			return serials;
		}
	}

	public static void DeckImport(CommandResult param)
	{
		// Splits the command payload between the two hands and ignores other keys.
		foreach (var providableValue in param)
		{
			switch (providableValue.Key)
			{
				case "equip_arms":
					providableValue.Export(handAttack.Import);
					break;

				case "equip_protector":
					providableValue.Export(handEnchant.Import);
					break;
			}
		}
	}

	private static void DeckConstructor()
	{
	}

	private static void InitDeck()
	{
		// Empties both hands and the command log; FinalizeBattle and InitBattle both call this.
		handAttack.Clear(true);
		handEnchant.Clear(true);
		commandLog.Clear();
	}

	//-----------------------------
	//	装備
	//-----------------------------
	private static List<EquipData> m_equipList;
	/// <summary>
	/// A null cache means stale. armsList and protectorList rebuild from m_equipList on next
	/// access, so every change to m_equipList must null these or update them too.
	/// </summary>
	private static List<EquipData> m_cacheArms;
	private static List<EquipData> m_cacheProtector;
	/// <summary>
	/// Set to true by the first full equipment import and not cleared anywhere in this class;
	/// RequestAllEquip skips the request once it is true.
	/// </summary>
	private static bool m_hasEquipAll;
	private static EquipDeck[] m_equipDecks;
	private static EquipDeck m_equip;

	public static EquipSortSettings sortSettings;
	public static EquipSortSettingsList sortSettingsList;

	private static EquipExpTable m_equipExpTable;

	private static void EquipConstructor()
	{
		m_equipList = new List<EquipData>();
		m_cacheArms = null;
		m_cacheProtector = null;
		sortSettingsList = new EquipSortSettingsList();
	}

	/// <summary>
	/// Mark and sweep: every held item is flagged as removed, and each item in the payload is found
	/// by serial and type, or created, then unflagged. Whatever is still flagged is dropped.
	/// Existing EquipData objects keep their identity, so decks that hold them stay valid. Example:
	/// arms 1, 2, 3 held and 2, 3, 4 received: 1 is dropped, 2 and 3 are updated, and 4 is added.
	/// </summary>
	private static void ImportEquipList(CommandResult param)
	{
		m_equipList.ForEach(i => i.removed = true);

		foreach (var providableValue in param)
		{
			switch (providableValue.Key)
			{
				case "equip_arms":
					foreach (var arms in providableValue.GetChildren())
					{
						EquipData equip = GetArms(arms.GetInt("equip_serial_no", 0));
						if (equip == null)
						{
							equip = new EquipData();
							m_equipList.Add(equip);
						}
						equip.Import(arms);
						equip.removed = false;
					}
					break;

				case "equip_protector":
					foreach (var protector in providableValue.GetChildren())
					{
						EquipData equip = GetProtector(protector.GetInt("equip_serial_no", 0));
						if (equip == null)
						{
							equip = new EquipData();
							m_equipList.Add(equip);
						}
						equip.Import(protector);
						equip.removed = false;
					}
					break;
			}
		}

		m_equipList.RemoveAll(i => i.removed);

		m_cacheArms = null;
		m_cacheProtector = null;
		m_hasEquipAll = true;
	}

	public static void AddEquipList(CommandResult[] equipParams)
	{
		List<EquipData> newerList = new List<EquipData>();
		foreach (var param in equipParams)
		{
			int serial = param.GetInt("equip_serial_no", 0);
			// Skips any serial already held, whatever its type. The check is only against
			// m_equipList, so a serial repeated within the same payload is added twice.
			if(m_equipList.Find(i => i.serialNo == serial) == null)
			{
				EquipData equip = new EquipData();
				equip.Import(param);
				newerList.Add(equip);
			}
		}

		// The caches are reset only when at least one new item was added.
		if(newerList.Count > 0) AddEquipList(newerList);
	}

	public static void AddEquipList(List<EquipData> additiveList)
	{
		// Does not check for duplicates; callers pass only items that are not yet held.
		m_equipList.AddRange(additiveList);

		m_cacheArms = null;
		m_cacheProtector = null;
	}

	public static void RemoveEquipList( List<EquipData> removeList )
	{
		bool bRemoved = false;
		removeList.ForEach(
			i =>
			{
				// Only the first held item with each serial is removed, and the caches are reset
				// only if something was actually removed.
				int ind = m_equipList.FindIndex( i2 => i2.serialNo == i.serialNo );
				if( ind >= 0 )
				{
					m_equipList.RemoveAt(ind);
					bRemoved = true;
				}
			}
		);

		if( bRemoved == true )
		{
			m_cacheArms = null;
			m_cacheProtector = null;
		}
	}

	public static bool hasEquipAll { get { return m_hasEquipAll; } }

	public static ApiCommand RequestAllEquip(GameObject owner, System.Action callback)
	{
		// Already loaded: the callback runs right away and null is returned, so callers must
		// handle a null ApiCommand.
		if (m_hasEquipAll)
		{
			if (callback != null) callback();
			return null;
		}

		return ApiCommand.GetEquipData(owner, delegate(CommandResult result, CommandError error)
		{
			// The response goes through Import, where its equip_list key sets m_hasEquipAll. The
			// callback runs even when result is null, and it is set to null so a repeated
			// invocation of this delegate calls it only once.
			if (result != null) Work.Import(result);
			if (callback != null)
			{
				callback();
				callback = null;
			}
		});
	}

	public static EquipData GetEquip( int serialNo )
	{
		EquipData equip = m_equipList.Find(i => i.serialNo == serialNo);
		return equip;
	}

	public static EquipData GetArms(int serialNo)
	{
		// Unlike GetEquip, this also requires the item to be arms, so a protector with the same
		// serial is not matched.
		return m_equipList.Find(i => i.serialNo == serialNo && i.isArms);
	}

	public static EquipData GetProtector(int serialNo)
	{
		return m_equipList.Find(i => i.serialNo == serialNo && i.isProtector);
	}

	public static List<EquipData> equipList { get { return m_equipList; } }

	public static List<EquipData> armsList
	{
		get
		{
			// Built on first access from the equipType field and reused until an equipment change
			// sets the cache back to null.
			if (m_cacheArms == null)
			{
				m_cacheArms = new List<EquipData>();
				foreach (var equip in m_equipList)
				{
					if (equip.equipType == EquipType.Arms) m_cacheArms.Add(equip);
				}
			}
			return m_cacheArms;
		}
	}

	public static List<EquipData> protectorList
	{
		get
		{
			if (m_cacheProtector == null)
			{
				m_cacheProtector = new List<EquipData>();
				foreach (var equip in m_equipList)
				{
					if (equip.equipType == EquipType.Protector) m_cacheProtector.Add(equip);
				}
			}
			return m_cacheProtector;
		}
	}

	private static void ImportEquipDeckList(CommandResult[] setParams)
	{
		// Resizes the deck array to the payload length. Existing decks are kept by position, not
		// by deck_no. Example: with three held and four received, slots 0 to 2 are reused and slot
		// 3 is filled below; with two received, slot 2 is dropped.
		EquipDeck[] deckList = new EquipDeck[setParams.Length];
		if (m_equipDecks != null) System.Array.Copy(m_equipDecks, deckList, Mathf.Min(m_equipDecks.Length, deckList.Length));
		m_equipDecks = deckList;

		for (int i = 0; i < m_equipDecks.Length; i++)
		{
			EquipDeck deck = m_equipDecks[i];
			if (deck == null)
			{
				int deckNo = setParams[i].GetInt("deck_no", 0);
				// A new slot whose deck_no matches the current deck reuses that object, so m_equip
				// and the array keep pointing at the same deck.
				if (m_equip != null && m_equip.deckNo == deckNo)
				{
					deck = m_equip;
				}
				else
				{
					deck = new EquipDeck();
					deck.deckNo = deckNo;
				}
				m_equipDecks[i] = deck;
			}

			deck.Import(setParams[i]);
		}
	}

	private static void ImportEquipDeck(CommandResult param)
	{
		// Clears every equipped flag, so after this only items named in this payload are marked.
		m_equipList.ForEach(i => i.equiped = false);

		int deckNo = 0;
		List<EquipData> arms = new List<EquipData>();
		List<EquipData> protectors = new List<EquipData>();

		foreach (var providableValue in param)
		{
			switch (providableValue.Key)
			{
				case "deck_no":
          			deckNo = providableValue.GetInt();
					break;

				case "arms_serial":
				case "arms":
					foreach (var serial in providableValue.GetIntArray())
					{
						// Serial-only keys refer to equipment already held. An unknown serial gets
						// a placeholder EquipData of the right type that is not added to
						// m_equipList.
						EquipData equip = GetArms(serial);
						if (equip == null)
						{
							equip = new EquipData();
							equip.equipType = EquipType.Arms;
						}
						equip.equiped = true;
						arms.Add(equip);
					}
					break;

				case "protector_serial":
				case "protector":
					foreach (var serial in providableValue.GetIntArray())
					{
						EquipData equip = GetProtector(serial);
						if (equip == null)
						{
							equip = new EquipData();
							equip.equipType = EquipType.Protector;
						}
						equip.equiped = true;
						protectors.Add(equip);
					}
					break;

				case "equip_arms":
					foreach (var child in providableValue.GetChildren())
					{
						// Full records import the item. New ones go into m_equipList and also into
						// a built cache, so the cache stays correct without being rebuilt.
						EquipData equip = GetArms(child.GetInt("equip_serial_no", 0));
						if (equip == null)
						{
							equip = new EquipData();
							if (m_cacheArms != null) m_cacheArms.Add(equip);
							m_equipList.Add(equip);
						}
						equip.Import(child);
						equip.equiped = true;
						arms.Add(equip);
					}
					break;

				case "equip_protector":
					foreach (var child in providableValue.GetChildren())
					{
						EquipData equip = GetProtector(child.GetInt("equip_serial_no", 0));
						if (equip == null)
						{
							equip = new EquipData();
							if (m_cacheProtector != null) m_cacheProtector.Add(equip);
							m_equipList.Add(equip);
						}
						equip.Import(child);
						equip.equiped = true;
						protectors.Add(equip);
					}
					break;
			}
		}

		m_equip = null;
		if (m_equipDecks != null)
		{
			// The deck is chosen by deck_no. If the deck list is missing or has no match, a new
			// deck is created that is not in m_equipDecks.
			m_equip = System.Array.Find(m_equipDecks, i => i.deckNo == deckNo);
			if (m_equip == null) Debug.LogWarning("EqupiDeck not found. -deckNo:" + deckNo);
		}
		if (m_equip == null)
		{
			m_equip = new EquipDeck();
			m_equip.deckNo = deckNo;
		}

		m_equip.SetArms(arms);
		m_equip.SetProtectors(protectors);
	}

	public static void SetEquipDeck(int deckNo)
	{
		// Falls back to the first deck when deckNo is not found, so m_equipDecks must be non-null
		// and non-empty.
		m_equip = System.Array.Find(m_equipDecks, i => i.deckNo == deckNo);
		if (m_equip == null)
		{
			Debug.LogWarning("EquipDeck not found." + deckNo);
			m_equip = m_equipDecks[0];
		}

		MarkCurrentEquip();

		userData.SetEquipDeck(m_equip);
	}

	public static EquipDeck[] equipDecks { get { return m_equipDecks; } }

	public static EquipDeck equip { get { return m_equip; } }

	public static void MarkCurrentEquip()
	{
		// Marks only the items in the current deck as equipped.
		m_equipList.ForEach(i => i.equiped = false);
		if (m_equip != null)
		{
			foreach (var equip in m_equip.arms) equip.equiped = true;
			foreach (var equip in m_equip.protectors) equip.equiped = true;
		}
	}

	public static void MarkSomeEquip()
	{
		// Marks every item that is in any deck; MarkCurrentEquip marks only the current deck's
		// items.
		m_equipList.ForEach(i => i.equiped = false);
		if (m_equipDecks != null)
		{
			foreach (var deck in m_equipDecks)
			{
				foreach (var equip in deck.arms) equip.equiped = true;
				foreach (var equip in deck.protectors) equip.equiped = true;
			}
		}
	}

	public static bool IsLoadedEquipExpTable()
	{
		return (m_equipExpTable != null) ? true : false;
	}

	public static int GetEquipNextExp(int rarity, int nowLv)
	{
		// Needs the table from a rarity import; call IsLoadedEquipExpTable first, because a null
		// table makes this call fail.
		return m_equipExpTable.GetNextExp(rarity, nowLv);
	}

	public static int CalcReinforceExp(EquipData main, EquipData material)
	{
		// The rate starts at the material's paramRate. It gains 5 for a matching attribute, and
		// another 5 for a matching arms type or protector kind, but only when both items have the
		// same equip type.
		float rate = material.paramRate;
		if (main.attribute == material.attribute) rate += 5f;
		if (main.equipType == material.equipType)
		{
			switch (main.equipType)
			{
				case EquipType.Arms:
					if (main.armsType == material.armsType) rate += 5f;
					break;

				case EquipType.Protector:
					if (main.kind == material.kind) rate += 5f;
					break;
			}
		}
		// Rounds up. Example: param 200 with rate 20 gives 40, and param 150 with rate 15 gives
		// 22.5, which becomes 23.
		return Mathf.CeilToInt(material.param / 100f * rate);
	}

	//-----------------------------
	//	アバター
	//-----------------------------
	private static List<AvaterItem> m_avaterItemList;

	public static List<AvaterItem> avaterItemList { get { return m_avaterItemList; } }

	private static void ImportAvatarItemList(CommandResult[] setParams)
	{
		// Rebuilds the avatar item list from scratch on every import.
		m_avaterItemList.Clear();
		foreach (var setParam in setParams)
		{
			AvaterItem item = new AvaterItem();
			item.Import(setParam);
			m_avaterItemList.Add(item);
		}
	}

	//-----------------------------
	//	マイ情報
	//-----------------------------

	public static FriendList friends;
	public static FriendRoom friendRoom;
	public static FollowList follows;
	public static FollowList followers;
	public static FollowBonusList followerBonusList;
	public static AlertInfo alertInfo;

	private static void SocialConstructor()
	{
		friends = new FriendList();
		friendRoom = new FriendRoom();
		follows = new FollowList();
		followers = new FollowList();
		followerBonusList = new FollowBonusList();
		alertInfo = new AlertInfo();

		memberSortSettings.Load();
	}

	public static MemberSortSettings memberSortSettings;

	public static List<MemberData> SortList(IEnumerable<MemberData> list)
	{
		// Picks the comparer from the saved order; an unmatched order uses MemberSortBase. The
		// input is copied, so only the returned list is sorted.
		bool bAscending = memberSortSettings.bAscending;
		MemberSortBase compare = null;

		switch (memberSortSettings.order)
		{
			case MemberOrder.LoginTime:
				compare = new LoginMemberSort(bAscending);
				break;

			case MemberOrder.Level:
				compare = new LevelMemberSort(bAscending);
				break;

			case MemberOrder.Rank:
				compare = new RankMemberSort(bAscending);
				break;

			case MemberOrder.Power:
				compare = new PowerMemberSort(bAscending);
				break;

			case MemberOrder.Follow:
				compare = new FollowMemberSort(bAscending);
				break;

			case MemberOrder.Follower:
				compare = new FollowerMemberSort(bAscending);
				break;

			default:
				compare = new MemberSortBase(bAscending);
				break;
		}

		List<MemberData> sortedList = new List<MemberData>(list);
		sortedList.Sort(compare);
		return sortedList;
	}

	//-----------------------------
	//	UI
	//-----------------------------
	/// <summary>
	/// ユーザーの使用言語
	/// </summary>
	private static LangType m_langType;

	public static LangType langType { get { return m_langType; } }

	/// <summary>
	/// 最新の武器ストックリスト。自動生成ストックも含めて
	/// </summary>
	public static WeaponStock[] weaponStock;

	public static void CleanWeaponStock()
	{
		// Raises weaponStockUpdated only when a stock existed. UIConstructor registers this method
		// on SceneManager.cleanCacheCallback.
		if( weaponStock != null )
		{
			weaponStock = null;
			if( weaponStockUpdated != null ) weaponStockUpdated();
		}
	}

	private static void ImportWeaponStock(CommandResult[] weaponList)
	{
		// A null payload gives an empty array, not null, so IsWeaponStockNeedUpdate does not
		// report a need just because the payload was null.
		int num = (weaponList == null) ? 0 : weaponList.Length;
		weaponStock = new WeaponStock[num];
		
		for(int i=0; i<num; ++i)
		{
			WeaponStock stock = new WeaponStock();
			stock.Import( weaponList[i] );
			weaponStock[i] = stock;
		}

		// The stock is sorted by ascending serialNo before listeners are told about it.
		System.Array.Sort( weaponStock, (x, y) => SortWeaponStock(x, y) );

		if( weaponStockUpdated != null ) weaponStockUpdated();
	}

	//追加順に並ぶようにソートするための関数
	//サーバからまともに弾の並びがもらえなかったので。
	//リストの格納場所は配列からリストにすれば問題ないけど、一応。
	private static int SortWeaponStock(WeaponStock x, WeaponStock y){
		return x.serialNo.CompareTo(y.serialNo);
	}

	public static bool IsWeaponStockNeedUpdate()
	{
		// Needs an update when no stock is held, or when any stock with status 1 has a launchTime
		// already past. The check uses the device clock DateTime.Now, not currentTime.
		if (weaponStock == null) return true;

		System.DateTime now = System.DateTime.Now;
		foreach (var stock in weaponStock)
		{
			if (stock.status == 1 && stock.launchTime < now)
			{
				return true;
			}
		}
		return false;
	}

//---------------------------------
//	アイテムサムネイル
//---------------------------------
	private static AssetBundle m_itemBundle;
	private static Dictionary<string,int> m_itemRef;

	/// <summary>
	/// アイテム（ストック武器）のサムネを大量にロード、アンロードするためのシート
	/// </summary>
	private static FixedSizeTextureSheet m_itemSheet;

	/// <summary>
	/// アイテム（ストック武器）のサムネを大量にロード、アンロードするためのシート
	/// </summary>
	public static FixedSizeTextureSheet itemSheet { get { return m_itemSheet; } }

	public static void SetItemBundle(AssetBundle ab)
	{
		m_itemBundle = ab;
	}

	// itemIDからアイテムサムネのUnityEngine.Texture2Dを作る
	private static Texture2D ItemLoader( int itemID )
	{
		if( m_itemBundle == null)
		{
			Debug.LogError("ItemBundle not exists.");
			return null;
		}

		// The loader for m_itemSheet uses five-digit names with the _s suffix: 42 becomes
		// item_00042_s. A missing texture falls back to the no-image thumbnail.
		string assetName = string.Format("item_{0:D5}_s", itemID);
		Texture2D texture = (Texture2D)m_itemBundle.Load(assetName, typeof(Texture2D));
		if (texture == null)
		{
			texture = (Texture2D)m_itemBundle.Load("item_noimage_s", typeof(Texture2D));
			Debug.LogWarning("Item Load error."+itemID);
		}
		if (texture == null) return null;

		// The sheet takes only kItemSize-square textures; any other size is unloaded, and null is
		// returned.
		if (texture.width != kItemSize || texture.height != kItemSize)
		{
			Debug.LogWarning("TextureSize error. => "+ texture.width + "x" + texture.height);
			ItemUnloader(texture);
			return null;
		}
		return texture;
	}

	private static void ItemUnloader( Texture2D texture )
	{
		Resources.UnloadAsset(texture);
	}

	/// <summary>
	/// アイテム（ストック武器）のサムネのサイズ
	/// </summary>
	private const int kItemSize = 128;

	/// <summary>
	/// アイテム（ストック武器）のサムネの隙間接続回避パディング
	/// </summary>
	private const int kItemPadding = 0;

	/// <summary>
	/// m_itemBundleから取り出したUnityEngine.Texture2Dを管理する
	/// </summary>
	public static Texture2D LoadItemTexture(int itemID)
	{
		if (m_itemBundle == null)
		{
			Debug.LogError("ItemBundle not exists.");
			return null;
		}

		// Uses eight-digit names without the suffix: 42 becomes item_00000042. This is a different
		// asset from the sheet thumbnail.
		string assetName = string.Format("item_{0:D8}", itemID);
		Texture2D texture = (Texture2D)m_itemBundle.Load(assetName, typeof(Texture2D));
		if (texture == null)
		{
			texture = (Texture2D)m_itemBundle.Load("item_noimage", typeof(Texture2D));
			Debug.LogWarning("Item Load error."+itemID);
		}

		if(texture != null)
		{
			// Counts references by texture name, so every fallback no-image load shares one count.
			if(m_itemRef.ContainsKey(texture.name))
			{
				m_itemRef[texture.name]++;
			}
			else
			{
				m_itemRef.Add(texture.name,1);
			}
		}
		return texture;
	}
	public static void ReleaseItemTexture( Texture2D texture )
	{
		// Textures with no count are ignored. The asset is unloaded only when its count drops to
		// zero: two loads and one release leave it loaded with a count of 1.
		if(texture != null && m_itemRef.ContainsKey(texture.name))
		{
			int i=(--m_itemRef[texture.name]);
			if(i==0)
			{
				m_itemRef.Remove(texture.name);
				Resources.UnloadAsset(texture);
			}
		}
	}

//---------------------------------
//	ゲーム内通信スタンプ
//---------------------------------

	/// <summary>
	/// ゲーム内通信スタンプのTextureAssets
	/// </summary>
	private static AssetBundle m_stampAB;

	/// <summary>
	/// StampData
	/// </summary>
	private static StampData m_stampData;

	/// <summary>
	/// ゲーム内通信スタンプのサムネを管理するためのシート
	/// </summary>
	private static FixedSizeTextureSheet m_stampSheet;

	public static void SetStampBundle(AssetBundle ab)
	{
		m_stampAB = ab;
		// StampData is loaded from the same bundle; if it is missing, an error is logged, and
		// stampData returns null.
		m_stampData = (StampData)m_stampAB.Load("StampData", typeof(StampData) );
		if ( m_stampData == null )
		{
			Debug.LogError("StampAssetBundle hasnot StampData.");
		}
	}

	// stampIDからUnityEngine.Texture2Dを作る
	private static Texture2D StampLoader( int stampID )
	{
		if( m_stampAB == null)
		{
			Debug.LogError("StampAB not exists.");
			return null;
		}

		// Stamps use three-digit names: 7 becomes stamp_007. Unlike items and equipment, there is
		// no fallback image, so a missing stamp yields null.
		string assetName = string.Format("stamp_{0:D3}", stampID);
		Texture2D texture = (Texture2D)m_stampAB.Load(assetName, typeof(Texture2D));
		if (texture == null)
		{
			Debug.LogError("Stamp Load error."+stampID);
			return null;
		}

		if (texture.width != kStampSize || texture.height != kStampSize)
		{
			Debug.LogWarning("TextureSize error. => "+ texture.width + "x" + texture.height);
			StampUnloader(texture);
			return null;
		}

		return texture;
	}

	private static void StampUnloader( Texture2D texture)
	{
		Resources.UnloadAsset(texture);
	}

	/// <summary>
	/// ゲーム内通信スタンプのサムネのサイズ
	/// </summary>
	private const int kStampSize = 128;

	/// <summary>
	/// ゲーム内通信スタンプのサムネの隙間接続回避パディング
	/// </summary>
	private const int kStampPadding = 14;

	public static StampData stampData { get { return m_stampData; } }

	/// <summary>
	/// ゲーム内通信スタンプのサムネを管理するためのシート
	/// </summary>
	public static FixedSizeTextureSheet stampSheet { get { return m_stampSheet; } }

//---------------------------------
//	装備プレビュー
//---------------------------------

	/// <summary>
	/// 装備のサムネTextureAssets
	/// </summary>
	private static AssetBundle m_equipAB;

	/// <summary>
	/// 装備のサムネ（複数使用を考慮して正方形)、戦国器の描画のサムネでないことに注意する
	/// </summary>
	private static FixedSizeTextureSheet m_equipSheet;

	public static void SetEquipBundle(AssetBundle ab)
	{
		m_equipAB = ab;
	}

	/// <summary>
	/// equipIDからUnityEngine.Texture2Dを作る
	/// </summary>
	private static Texture2D EquipLoader( int equipID )
	{
		if(m_equipAB == null)
		{
			Debug.LogError("m_equipAB not exists.");
			return null;
		}

		// The loader for m_equipSheet uses eight-digit names with the _s suffix, and falls back to
		// equip_noimage_s.
		string textureName = string.Format("equip_{0:D8}_s", equipID);
		Texture2D texture = (Texture2D)m_equipAB.Load( textureName, typeof(Texture2D) );
		if(texture == null)
		{
			texture = (Texture2D)m_equipAB.Load( "equip_noimage_s", typeof(Texture2D) );
			Debug.LogWarning("Texture Load error. "+textureName);
		}
		if(texture == null) return null;

		// Equipment thumbnails must be kEquipThumbSize square; any other size is unloaded and
		// rejected.
		if(texture.width != kEquipThumbSize || texture.height != kEquipThumbSize)
		{
			Debug.LogWarning("TextureSize error. => "+ texture.width + "x" + texture.height);
			EquipUnloader(texture);
			return null;
		}

		return texture;
	}

	private static void EquipUnloader(Texture2D texture)
	{
		Resources.UnloadAsset(texture);
	}

	/// <summary>
	/// 装備のサムネのサイズ
	/// </summary>
	private const int kEquipThumbSize = 128;

	/// <summary>
	/// 装備のサムネの隙間接続回避パディング
	/// </summary>
	private const int kEquipThumbPadding = 0;

	public static void InspectCacheEquipThumb( System.Action<string, int> func )
	{
		// Calls func with each texture name and its reference count. func must not load or release
		// equipment textures, because changing the dictionary while it is being enumerated throws.
		foreach(KeyValuePair<string, int> kvp in m_equipRef)
		{
			func(kvp.Key, kvp.Value);
		}
	}

	/// <summary>
	/// m_equipBundleから取り出したUnityEngine.Texture2Dを管理する
	/// </summary>
	private static Dictionary<string,int> m_equipRef;

	public static Texture2D LoadEquipTexture( int equipID )
	{
		if(m_equipAB == null)
		{
			Debug.LogError("m_equipAB not exists.");
			return null;
		}

		// Loads the full-size equip_{8 digits} texture, falls back to equip_noimage, and counts
		// references by name, just as LoadItemTexture does.
		string assetName = string.Format("equip_{0:D8}", equipID);
		Texture2D texture = (Texture2D)m_equipAB.Load( assetName, typeof(Texture2D) );
		if(texture == null)
		{
			texture = (Texture2D)m_equipAB.Load( "equip_noimage", typeof(Texture2D) );
			Debug.LogWarning("EquipTexture not found. "+assetName);
		}

		if(texture != null)
		{
			if(m_equipRef.ContainsKey(texture.name))
			{
				m_equipRef[texture.name]++;
			}
			else
			{
				m_equipRef.Add(texture.name,1);
			}
		}
		return texture;
	}
	public static void ReleaseEquipTexture( Texture2D texture )
	{
		if(texture != null && m_equipRef.ContainsKey(texture.name))
		{
			// Decrements the name's count and removes the entry and unloads the asset only when
			// the count reaches zero.
			int i=(--m_equipRef[texture.name]);
			if(i==0)
			{
				m_equipRef.Remove(texture.name);
				Resources.UnloadAsset(texture);
			}
		}
	}

	/// <summary>
	/// equipID毎のサムネイルを作る場合は1回しか処理を行わない
	/// </summary>
	public static FixedSizeTextureSheet equipSheet { get { return m_equipSheet; } }

// UI処理

	private static void UIConstructor()
	{
		// The language is fixed to jp here, and langType has no setter.
		m_langType = LangType.jp;
		SceneManager.cleanCacheCallback += CleanWeaponStock;

		// Each sheet is given its cell size, padding, and its own loader and unloader pair.
		// LateUpdate, OnApplicationPause and OnApplicationQuit use the sheets created here.
		m_itemSheet = new FixedSizeTextureSheet();
		m_itemSheet.Init(kItemSize, kItemSize, kItemPadding, ItemLoader, ItemUnloader);

		m_stampSheet = new FixedSizeTextureSheet();
		m_stampSheet.Init(kStampSize, kStampSize, kStampPadding, StampLoader, StampUnloader);

		m_equipSheet = new FixedSizeTextureSheet();
		m_equipSheet.Init(kEquipThumbSize, kEquipThumbSize, kEquipThumbPadding, EquipLoader, EquipUnloader);
	}
}
