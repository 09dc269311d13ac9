/*
 * Shared declarations for the game: enums for animations, battle commands, states and effects,
 * equipment and friend lists, scene IDs and sprite-animation key data; small data structs; and
 * interfaces that let battle, boss, loader, pinch and WAMP code call each other through abstract
 * members. Nothing here holds state or runs logic. Most enums take implicit values, so member
 * order is part of their meaning wherever a value is stored, compared or sent as a number.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Values are implicit, so inserting an entry shifts every later one. Num counts the entries before
/// it (34 here); the names after it are other names of entries (boss animations use die, appear and
/// MAX).
/// </summary>
public enum AnimationList
{
	none = 0,
	idle,		// 待機
	nockback_1,	// 強ノックバック
	nockback_2,	// 弱ノックバック
	attack_1_attack,
	attack_1_goback,
	attack_1_posture,
	attack_2_attack,	// ハンマー
	attack_2_goback,
	attack_2_posture,
	attack_3_attack,
	attack_3_goback,
	attack_3_posture,
	guard,	// ガード準備
	guard_posture,	// ガードモーション
	guard_goback,	// ガード戻りモーション
	charge_up,		// TAMEモーション	モーション終了時既定の姿勢になっている
	charge_up_posture,		// TAMEモーション	モーション終了時既定の姿勢になっている
	charge_up_goback,		// TAMEモーション	モーション終了時既定の姿勢になっている
	down,		// ダウンモーション中
	entry,
	attack_4_attack,
	attack_4_goback,
	attack_4_posture,
	attack_5_attack,
	attack_5_goback,
	attack_5_posture,
	down_start,	// ダウン開始
	down_loop,	// ダウンループ
	down_recover,// ダウン解除
	violent, 
	cooperate_idle,	// 協力待機
	myself_idle,	// 単独待機
	NPC,		// NPCの行動（ボスのモーション無し）
	Num,
	/// <summary>
	/// Counting from none = 0, down is 19 and entry is 20, so die is 19 and appear is 20. When two
	/// names share a value, turning the value back into a name (ToString, Enum.GetName) may return
	/// either of them.
	/// </summary>
	die = down,
	appear = entry,
	MAX = Num,
}


/// <summary>
/// As a [Serializable] struct with public fields it can be stored by Unity's serializer inside
/// another serialized object; renaming a field drops the value already stored under the old name.
/// </summary>
[Serializable]
public struct AvatarStyle
{
	public int Arms;
	public int ArmsType;
	public int Head;
	public int Body;
	public int BodyType;
	public int Face;
}

public enum BATTLE_BOMB_EFFECT
{
	UNKNOWN = 0,			///< 不明なもの
	NONE = UNKNOWN,			///< 無し
	/// <summary>
	/// Counting resumes from NONE, so DAMAGE_BASE is 1 and each later effect is one more than the
	/// line above it. UNKNOWN and NONE both hold 0, so formatting 0 may print either name.
	/// </summary>
	DAMAGE_BASE,			///< ダメージ
	DAMAGE_FIRE,			///< ダメージ(炎)
	DAMAGE_ICE,				///< ダメージ(氷)
	DAMAGE_THUNDER,			///< ダメージ(雷)
	AURA_01,				///< オーラ
	ARMS_CHANGE,			///< 光
	BOSS_ATTACK,			///< ボス攻撃演出
	BOSS_ATTACK_FIRE,		///< ボス炎攻撃演出
	BOSS_ATTACK_ICE,		///< ボス氷攻撃演出
	BOSS_ATTACK_THUNDER,	///< ボス雷攻撃演出
	BOSS_DEAD,				///< ボス死亡演出
	PLAYER_DEFENCE,			///< ガード成功演出
	PLAYER_RECOVER,			///< 回復演出
	GUARD_BREAK,			///< ガード破壊演出
	PLAYER_POISON,			///< 毒発生
	PLAYER_DEFENCE_UP,		///< 防御アップ
	PLAYER_BERSERK,			///< 狂戦士
	PLAYER_GUTS,			///< 根性
	PLAYER_DESPERATE,		///< 奮起
	PLAYER_COUNTER,			///< カウンター戦士
	DAMAGE_IAI,				///< 居合
	PLAYER_POISON_GUARD,	///< 毒防止
	PLAYER_CONFUSION,		///< 混乱発生
	PLAYER_OFFENSE_UP,		///< 攻撃アップ
	PLAYER_CRITICAL_UP,		///< 必殺アップ
	PLAYER_TENSION_UP,		///< テンションアップ
	DAMAGE_POISON,			///< 毒
	PLAYER_FIRE_DEF_UP,		///< 炎防御アップ
	PLAYER_ICE_DEF_UP,		///< 氷防御アップ
	PLAYER_THUNDER_DEF_UP,	///< 雷防御アップ
	PLAYER_CONFUSION_GUARD,	///< 混乱防止
	PLAYER_HEAL,			///< 耐性
	DAMAGE_SILENCE,			///< 沈黙
	DAMAGE_FREEZE,			///< 凍結
	PLAYER_FREEZE,			///< 凍結発生
	PLAYER_ATTACK_SLASH_01,
	PLAYER_ATTACK_SLASH_02,
	PLAYER_ATTACK_SLASH_03,
	PLAYER_ATTACK_SLASH_04,
	PLAYER_ATTACK_BLUNT_01,
	PLAYER_ATTACK_BLUNT_02,
	PLAYER_ATTACK_BLUNT_03,
	PLAYER_ATTACK_BLUNT_04,
	PLAYER_ATTACK_PRICK_01,
	PLAYER_ATTACK_PRICK_02,
	PLAYER_ATTACK_PRICK_03,
	PLAYER_ATTACK_PRICK_04,
	DAMAGE_ABSORB,			///< ダメージ吸収
	PARTS_BREAK_SUCCESS,	///< 部位破壊成功
	DAMAGE_CRITICAL,		///< 必殺攻撃ダメージ
	PLAYER_MULTI_TENSION,
	PLAYER_ARMS_TYPE_TENSION,
	PLAYER_ATTRIBUTE_TENSION,
	PLAYER_BURN,			///< 燃焼発生
	PLAYER_DARK,			///< 暗闇発生
	BOSS_DEATH_DUST,		///< 死亡時土煙
	PLAYER_PARALYSIS,		///< 麻痺発生
	PLAYER_SILENCE,			///< 沈黙発生
	BOSS_DEATH_EXPLOTION,	///< 死亡時爆発
	PLAYER_DEATH,			///< 死亡
	PLAYER_REVIVAL,			///< 起き上がり
	BOSS_FAINTING,			///< 気絶演出
	PLAYER_SILENCE_GUARD,	///< 沈黙防止演出
	PLAYER_DARK_GUARD,		///< 暗闇防止演出
	PLAYER_BURN_GUARD,		///< 燃焼防止演出
	PLAYER_FREEZE_GUARD,	///< 凍結防止演出
	PLAYER_PARALYSIS_GUARD,	///< 麻痺防止演出
	PLAYER_PROTECTION,		///< 庇う
	REGEN_HEAL_1,			///< リジェネ1
	REGEN_HEAL_2,			///< リジェネ2
	PROVOCATION,			///< 挑発
	OTHER_PROTECT,			///< 他キャラ庇う
	DAMAGE_CONFUSION,		///< 混乱ダメージ
	DAMAGE_BURN,			///< 燃焼ダメージ
	DAMAGE_PARALYSIS,		///< 麻痺ダメージ
	DAMAGE_DARK,			///< 暗闇(攻撃力低下)
	PLAYER_DAMAGE_HIT,		///< ダメージヒット
	DAMAGE_SKILL_FIRE,		///< スキル炎ダメージ
	DAMAGE_SKILL_ICE,		///< スキル氷ダメージ
	DAMAGE_SKILL_THUNDER,	///< スキル雷ダメージ
	DAMAGE_WEAK_HIT,		///< 弱点ダメージ
}

// OBJのNN(ラベル名)に対応する状態一覧
public enum BATTLE_COM_COMMAND
{
	/// <summary>
	/// JOIN is 0 and each later command is one more, so inserting or moving a line renumbers every
	/// command after it.
	/// </summary>
	JOIN,				// 委譲を受ける所から
	ATTACK,				// 攻撃
	ATTACK_RESULT,		// 攻撃結果
	STICK_ATTACK,		// 忠誠攻撃
	WEAPON_MAKE,		// 開発準備
	WEAPON_POWERUP,		// 開発中から当日までの攻撃力上げるボタン
	WEAPON_DISCHARGE,	// 開発完了後に発射するボタン
	STICK,				// 忠誠を誓う
	FALL,				// 墜落
	SYNCHRONAIZE,		// 更新
	PLAYER_RECOVER,		// プレイヤー回復
	MOVE_BASE,			// エイム設置ポイント移動
	MOVE_BASE_FIRST,	// エイム設置ポイント移動 ※初手
	GOUP,				// ボスが上昇
	HEAD_ATTACK,		// 頭攻撃
	WEAPON_SYNC,		// ウェポン情報取得
	BASE_RECOVER,		// 機壁回復
	BOSS_ATTACK,		// ボス攻撃
	MAKE_DATA,			// MENU一覧データ生成
	ATTACK_HISTORY,		// ログ情報取得
	GET_START_STATUS,   // バトル開始時ステータス 
	GET_COMMAND_LIST,	// MENUコマンドデータリスト取得
	SET_TURN_END,		// ターンエンドディレクションリスト送信
	GET_BOSS_ATTACK,	// ボス攻撃情報取得
	GET_WEAPON_LIST,	// ウェポンリスト情報取得
	SET_WEAPON,			// EQUIP反映
	ADD_WEAPON,			// ウェポン追加
	USE_WEAPON,			// ウェポン発射
	DEBUG_FORCE_WIN,	// 勝利
	DEBUG_FORCE_LOSE,	// 敗北
	GET_BOSS_INFO,		// ボス情報取得
	GET_RESULT,			// バトル結果
	USE_ARMS,			// アームズスキル使用
	USE_PROTECTOR,		// プロテクターシールド使用 
	TENSION_DEBUG,		// テンション量増減 
	GET_KNOCKDOWN_STATUS, // PHASE2移行時の待機
	GET_ADD_COMMAND,	// 追加MENU取得
	EXEC_OFFENSE_WEAPON,// ウェポンにオフェンス(ピラー)の送信
	CONTINUE_BATTLE,	// 継続戦闘
	RETIRE,				// 撤退
	UPDATE_DEBUG_BOSS_STATUS,// ボス割合更新コマンド(TIMER時に呼ばれるコマンド[キャラクターが離席しても進む]...)
	UPDATE_HP,			// HP更新処理
	USE_NPC,			// NPC発動
	MOVIE_SKIP,			// ムービースキップ(復旧時のみ)
	SYNC_LOADING,		// ロード時のみ、各プレイヤーが同期をとる
	SYNC_TURN_START, 	// ターン開始時、各プレイヤーが同期をとる。
	TUTORIAL_TENSION,   // チュートリアル用テンション増減
	TUTORIAL_KNOCKDOWN, // チュートリアル用ダウン変化
}

public enum BATTLE_FLAG_COLOR
{
	BLUE = 0,
	RED,
	GREEN,
	/// <summary>
	/// MAX is 3, the number of colors before it.
	/// </summary>
	MAX
}

// フェーズ制御
public enum BATTLE_PHASE
{
	/// <summary>
	/// UNKNOWN is 0, so a default or zero-initialized BATTLE_PHASE reads as UNKNOWN.
	/// </summary>
	UNKNOWN = 0,	//!< 不明
	PLAYER,			//!< プレイヤー
	ENEMY,			//!< 敵
	INTERVAL,		//!< インターバル
}


// 移動タイプ
public enum BATTLE_PLAYER_MOVE_TYPE
{
	NONE = 0,		//!< 移動しない
	LINEAR,			//!< 直線移動
	BEZIER,			//!< ベジェ移動
	CURVE,			//!< 曲線移動
}

// プレイヤーの状態
public enum BATTLE_PLAYER_STATE
{
	/// <summary>
	/// Because START, not NONE, holds 0, a field of this type that is never assigned reads as
	/// START; NONE must be set explicitly.
	/// </summary>
	NONE = -1,		//!< 無し（毎フレームの処理を止める）
	START = 0,		//!< 開始処理
	STICK,      	//!< 忠誠を誓う
	DIE,        	//!< 死亡
	REVIVE,     	//!< 生き返る
	NORMAL,     	//!< 通常
	END,        	//!< 終了演出
	ATTACK,     	//!< 攻撃
	STICK_ATTACK,	//!< 忠誠攻撃
	MOVE,       	//!< 移動
	WEAPON_WAIT,	//!< 開発中（硬直）（なってる人いないと思いますが一応）
	CHANCE_TIME,	//!< チャンスタイム
	CHANCE_TIME_MOVE,	//!< チャンスタイム移動
	CHANCE_TIME_ATTACK,	//!< チャンスタイム攻撃
	ATTACK_BACK,		//!< 攻撃前の位置に戻る
	SKILL,				//!< スキル攻撃
	CHANCE_TIME_SKILL,	//!< チャンスタイムスキル攻撃
	RETIRE,				//!< 撤退
	RETIRE_CONFIRM,		//!< おかえり待機中
}

// バトルの状態
public enum BATTLE_STATE
{
	/// <summary>
	/// IDLE is 0, so an unassigned BATTLE_STATE field reads as IDLE.
	/// </summary>
	IDLE = 0,			//!< アイドリング
	CHANGE_PHASE,		//!< フェーズ切り替え
	END,				//!< 終了
	WEAPON_ATTACK,		//!< 機壁攻撃
	BOSS_STAMINA_RECOVER,//!< ボスのスタミナ回復
	GAMEOVER,			//!< ゲームオーバー
	BOSS_DEFEAT,		//!< ボス撃破時演出中
	PLAYER_TURN,		//!< プレイヤーターン
	BOSS_TURN,			//!< ボスターン
	PLAYER_TURN_WAIT,	//!< プレイヤーターン終了待機
	BOSS_TURN_WAIT,		//!< ボスターン終了待機
	START,				//!< バトル開始
	CHANGE_BOSS,
	BOSS_ATTACK_DEBUG,  //!< ボス攻撃デバッグ再生用
}

// バトルウェポンの種別
public enum BATTLE_WEAPON_TYPE
{
	NONE = 0,	//!< なし
	STAKE,		//!< 楔
}

/// <summary>
/// Its fields line up with the messageData, emotinalType and faceType parameters of
/// IBattleManager.SetMessage, plus a priority. A default instance has a null messageData and
/// priority 0.
/// </summary>
public struct BattleAnnounce
{
	public string messageData;
	public int priority;
	public Navico.Face faceType;
	public Navico.Type EmotinalType;
}

public enum BattleAnnounceTrigger
{
	/// <summary>
	/// Members start at 1, so a default value of 0 matches no trigger. Num is 14, one past
	/// playerSecession at 13.
	/// </summary>
	useArms = 1,
	effectArms,
	useProtector,
	bossDown,
	bossChangeState,
	bossChangePosture,
	bossPartsBreak,
	useWeapon,
	effectWeapon,
	bossTurn,
	bossAttack,
	playerJoin,
	playerSecession,
	Num,
}

public struct BossActionData
{
	public CommandResult resultData;
	public int bossStatusID;
}

/// <summary>
/// Like the other [Serializable] structs here, its public fields are what Unity stores, so field
/// names act as stored keys.
/// </summary>
[Serializable]
public struct BuffData
{
	public string name;
	public int id;
	public int value;
}

public enum DeckState
{
	Normal = 0,	// 通常
	Fire,		// 炎
	Dark,		// 暗
	Ice,		// 氷
	Paralysis,	// 麻痺
	Confusion,	// 混乱
}


public enum DrawLevel
{
	LOW,    //!< 小
	MIDDLE, //!< 中
	HIGH,   //!< 大
	MAX,    //!< 最もでかいもの
	/// <summary>
	/// NOTING follows MAX and is 4, one above it.
	/// </summary>
	NOTING,
}

[Serializable]
public struct DropDownItem
{
	public string name;
	public int id;
}

public enum EquipListType
{
	List = 0,
	SelectArms,
	SelectProtector,
	ReinforceBase,
	ReinforceMaterial,
	EvolutionBase,
	Equip,
	AllSelectArms,
	AllSelectProtector
}

public enum EquipOrder
{
	/// <summary>
	/// Serial is 0, so an unassigned EquipOrder reads as Serial.
	/// </summary>
	Serial = 0,	// 購入順
	Level,      // Level
	Rarity,     // Rarity
	Favorite,   // お気に入り
	Offense,    // 攻撃力
	Defense,    // 防御力
	Cost,       // Cost
	Equiped,    // 装備中
	Skill,		// アームズスキル
	AlbumNo,	// 図鑑全て（全図鑑のみ）
}

public enum EquipType
{
	/// <summary>
	/// Unknown is 0, the value of an unassigned EquipType.
	/// </summary>
	Unknown = 0,
	Arms,
	Protector,
	Avatar
}

[Serializable]
public struct FollowerBonusKind
{
	public int kind;
	public string name;
}

// Boss List操作。
// リストインスタンスを生成し複製して行く。
public interface IBattleBossList
{
	/// 選択されたイベントを更新
	void SelectBattle(UIBattleSelectItem item);
	/// 部屋を作成
	void CreateRoom(UIBattleSelectItem item);
	/// 部屋を選択
	void SelecteRoom(UIBattleSelectItem item);
	/// パスワード入力
	void EnterPassword(UIBattleSelectItem item);
	/// コントール
	void UnderControl(LWFObjectEx layout);
}

public interface IBattleManager
{
	BattleWall GetFort(int fortId);
	Transform GetVanguardPoint(int fortId);
	Vector3 GetVanguardPointAround(int fortId);
	Vector3 GetMobPoint(int fortId, int pointId);
	void CardLock();
	void CardUnLock(bool recastFlag); // 引数：フラグ登録有無
	UIMenu GetUIMenu();
	UIDeck GetUIDeck();
	UICommandLog GetUICommandLog();
	void UpdateUIMenu( bool bossLifeFlag, bool userLife, bool commandFlag,bool tensionFlag);
	BattleComController GetBattleComController();
	BattlePlayer GetBattlePlayer();
	List<BattlePlayerMob> GetBattlePlayerMobs();
	/// <summary>
	/// global:: makes Navico resolve from the root namespace; BattleAnnounce names the same Navico
	/// types without it.
	/// </summary>
	void SetMessage(string messageData,BattleAnnounceTrigger announceTrigger ,global::Navico.Type emotinalType, global::Navico.Face faceType);
	int 						targetPartsID{ get; }
	BattleAnnounceManager 		announceManager{ get; }
	void UpdatePlayerAbnormality();
	void ChangeBossStateFall();
	int							bossIdleType { get; }
	bool						battleLock { get; }
}

public interface IBoss
{
	Transform trans { get; }
	Transform DrainPoint { get; }
	Transform GetStickPosition(int index);
	int StickPositionCount { get; }
	/// <summary>
	/// Two overloads let a route be looked up either by its string name or by an int id.
	/// </summary>
	ClimbRoute GetClimbRoute(string routeName);
	ClimbRoute GetClimbRoute(int routeId);
	/// <summary>
	/// The default for stop is compiled into each call site, so changing it has no effect on
	/// callers until they are rebuilt.
	/// </summary>
	void Play(string animationClipName, bool stop = false);
	void Pause(bool stop);
	/// <summary>
	/// The parameter defaults to null, so callers may omit the effect player entirely.
	/// </summary>
	void NockBackAction(BattleEffectSequencePlayer battleEffectPlayer = null);
	void UpdateHealthStatus();
	void SetNeutralMotion(bool flagData);
	BossPart focusPart { get; }
	BattleWall aimBase { get; }
	Transform getAttackPoint(int view_index,int fortID);
	ClimbRoute[] climbRoutes { get; }
}

public interface IEPinchListener
{
	/// ピンチ開始時に呼ばれます
	void OnPinchBegan();
	/// 拡大はscale>1、縮小はscale<1で渡されます
	void OnPinch(float scale);
}

/// LWF loader
public interface ILWFLoader
{
	byte[] LwfDataLoader(string lwfName);
	Texture2D TextureLoader(string textureName);
	void TextureUnloader(Texture2D texture);
}


/// <summary>
/// In WAMP a call result or call error carries the callId of the Call it answers, which is how
/// OnCallResult and OnCallError can be matched back to the request.
/// </summary>
public interface IWampListener
{
	/// WAMPメッセージイベントハンドラー: WELCOME
	void OnWelcome(string sessionId, int protocolVersion, string serverIdent);

	/// WELCOME以外の相手からのメッセージを無造作に渡します
	void OnCallResult(string callId, object payload);

	/// WELCOME以外の相手からのメッセージを無造作に渡します
	void OnCallError(string callId, string errorId, string errorDesc, string errorDetails);

	/// WELCOME以外の相手からのメッセージを無造作に渡します
	void OnEvent(string topic, object payload);

	/// 通信相手或いは自分の都合による切断が見つかったとき
	void OnConnectClosed();	// 切断された
}


// 入力イベント
public struct InputEventData {
	public Vector2 posBegan; // 始点
	public Vector2 pos; // 終点
	public Vector2 screenPos; // 終点(スクリーン座標)
	public Vector2 prev; // 一つ前の座標
	public float duration; // 押下時間
	public bool touchUI; // タッチ時にUIに触れたか
	/// <summary>
	/// Like the other fields, tapped is false in a default instance, and all vectors start at zero.
	/// </summary>
	public bool tapped;
}


/// <summary>
/// These are const strings, so their text is copied into each compiled caller; changing one
/// requires rebuilding the code that uses it.
/// </summary>
public static class LWFLabel
{
	public const string root = "_root";
	public const string visible = "visible";
	public const string invisible = "invisible";
	public const string active = "active";
	public const string inactive = "inactive";
	public const string on = "on";
	public const string off = "off";
	public const string start = "start";
	public const string end = "end";
	public const string play = "play";
	public const string stop = "stop";
	public const string vanish = "vanish";
	public const string open = "open";
	public const string close = "close";
	public const string arms = "arms";
	public const string protector = "protector";
	public const string helmet = "helmet";
	public const string armor = "armor";
	public const string invalid_num = "digit_yoko"; // 存在しないラベル
}

public enum LangType
{
	/// <summary>
	/// jp is 0, so an unassigned LangType reads as jp.
	/// </summary>
	jp = 0,
	en,
}

public enum MascotMotionID
{
	Building = 0,
	Completed,
}

public enum MemberListType
{
	/// <summary>
	/// The four blank entries occupy 0 to 3, which puts FriendSearch at 4 and InviteSuccessList at
	/// 14.
	/// </summary>
	blank0= 0,
	blank1,
	blank2,
	blank3,
	FriendSearch,
	ReceiveRequest,
	SendRequest,
	FriendList,
	FriendRoomCreation,
	RoomMember,
	AddRoomMember,
	FollowList,
	FollowerList,
	
	FriendRoomMain,
	InviteSuccessList,
}

public enum MemberOrder
{
	Level = 0,
	Power,
	Rank,
	Follow,
	Follower,
	LoginTime,
}

[Serializable]
public struct MissionEventCategory{
	public int category;
	public string label;
}

public enum PresentType
{
	Item= 0,
	Material,
	Equip,
	Avatar,
}

// アセットバンドルを再設計される際は、この値も合わせて修正を行います。
public enum SceneID
{
	/// <summary>
	/// Values are written out so each scene keeps its number if lines are reordered.
	/// </summary>
	StartUp			= 0,
	Battle			= 1,
	Common			= 2,
	BattleSelect	= 3,
	Download		= 4,
	Equip			= 5,
	EquipEvolution	= 6,
	EquipList		= 7,
	EquipReinforce	= 8,
	Friend			= 9,
	Gacha			= 10,
	MainMenu		= 11,
	Weapon			= 12,
	Shop			= 13,
	TutorialReinforce = 14,
	LastBattle		= 15,
	TutorialBattle = 16,
	/// <summary>
	/// Counting resumes after TutorialBattle = 16, so Tutorial is 17 and TutorialGacha is 21;
	/// inserting a line among these shifts the ones below it.
	/// </summary>
	Tutorial,
	TutorialMainMenu,
	TutorialBattleSelect,
	TutorialEquip,
	TutorialGacha,
}

public enum SortType
{
	All = 0,
	Arms,
	Protector,
	Album,
	AvatarProtector,
}

/// <summary>
/// Non through Sub take 0 to 4 in the same order as NonColor through SubColor in SsShaderType; Num
/// is 5.
/// </summary>
public enum SsAlphaBlendOperation {
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num,
}


public enum SsAnimeFormatVersion
{
	/// <summary>
	/// Each version has an explicit value, and the values rise from V100 to V400 in declaration
	/// order, so comparing two values as numbers orders the versions.
	/// </summary>
	V100 = 0x00010070,
	V199 = 0x00019900,
	V200 = 0x00020000,
	V300 = 0x00030000,
	V315 = 0x00031500,
	V320 = 0x00032000,
	V332 = 0x00033200,
	V400 = 0x00040000,
}

public enum SsAnimePlayDirection {
	Forward,
	Reverse,
	RoundTrip,
	ReverseRoundTrip,
}

public interface SsAttrValue {
	bool HasValue { get; }
	int RefKeyIndex { get; set; }

	void SetValue (object v);
}

public interface SsAttrValueInterface {
	SsAttrValueInterface Clone ();
}



public enum SsColorBlendOperation {
	Non,
	Mix,
	Mul,
	Add,
	Sub,
	Num,
}

/// <summary>
/// Num is 3, the count of targets before it.
/// </summary>
public enum SsColorBlendTarget {
	None,
	Overall,
	Vertex,
	Num,
}

public enum SsInheritanceType
{
	Parent,
	Self,
	Num,
}

public interface SsInterpolatable {
	SsInterpolatable GetInterpolated (SsCurveParams curve, float time, SsInterpolatable startValue, SsInterpolatable endValue, int startTime, int endTime);
	SsInterpolatable Interpolate (SsCurveParams curve, float time, SsInterpolatable startValue, SsInterpolatable endValue, int startTime, int endTime);
}


/// <summary>
/// Num is 4, the count of interpolation types before it.
/// </summary>
public enum SsInterpolationType {
	None,
	Linear,
	Hermite,
	Bezier,
	Num,
}




/// <summary>
/// PosX is 0 and OriginOffsetY is 20, so Num is 21, the count of key attributes.
/// </summary>
public enum SsKeyAttr {
	PosX,
	PosY,
	Angle,
	ScaleX,
	ScaleY,
	Trans,
	Prio,
	FlipH,
	FlipV,
	Hide,
	PartsCol,
	PartsPal,
	Vertex,
	User,
	Sound,
	ImageOffsetX,
	ImageOffsetY,
	ImageOffsetW,
	ImageOffsetH,
	OriginOffsetX,
	OriginOffsetY,
	Num,
}



public enum SsKeyCastType {
	Int,
	Float,
	Bool,
	Hex,
	Degree,
	Other,
	Num,
}

public interface SsKeyFrameInterface {

	SsKeyValueType ValueType { get; set; }
	int Time { get; set; }
	object ObjectValue { get; set; }
	bool EqualsValue (SsKeyFrameInterface rhs);

	SsCurveParams Curve { get; set; }
}

/// <summary>
/// Num is 8, the count of value types before it.
/// </summary>
public enum SsKeyValueType {
	Data,
	Param,
	Point,
	Palette,
	Color,
	Vertex,
	User,
	Sound,
	Num,
}


/// <summary>
/// Mul is 1, the same number that SsShaderType shifts left by MatColShift to form MulMatColor.
/// </summary>
public enum SsMaterialColorBlendOperation
{
	Non,
	Mul,
	Num,
}


public enum SsPartType {
	Normal,
	Root,
	Null,
	Bound,
	Sound,
	Num,
}


/// <summary>
/// V300 through V332 hold the same values as the matching members of SsAnimeFormatVersion.
/// </summary>
public enum SsSceneFormatVersion {
	V300 = 0x00030000,
	V315 = 0x00031500,
	V320 = 0x00032000,
	V332 = 0x00033200,
}

[System.Flags]
public enum SsShaderType {
	/// <summary>
	/// Despite [Flags], the color operations 0 to 4 are small numbers packed in the low four bits,
	/// not single bits. For example, MulColor | AddAlpha is 2 | (3 &lt;&lt; 4) = 2 | 48 = 50, and
	/// 50 &amp; ColorMask gives back 2.
	/// </summary>
	NonColor = 0,
	MixColor = 1,
	MulColor = 2,
	AddColor = 3,
	SubColor = 4,

	ColorMask = 0x0f,

	/// <summary>
	/// AlphaShift and MatColShift are shift counts stored as members; AlphaShift holds 4, the same
	/// value as SubColor.
	/// </summary>
	AlphaShift = 4,

	NonAlpha = 0 << AlphaShift,
	MixAlpha = 1 << AlphaShift,
	MulAlpha = 2 << AlphaShift,
	AddAlpha = 3 << AlphaShift,
	SubAlpha = 4 << AlphaShift,

	AlphaMask = 0xf0,

	MatColShift = 8,

	NonMatColor = 0 << MatColShift,
	MulMatColor = 1 << MatColShift,

	/// <summary>
	/// This works out to 0x0f | 0xf0 | 0x100 = 0x1ff, covering the color, alpha and material-color
	/// fields.
	/// </summary>
	Mask = NonColor | NonAlpha | NonMatColor | ColorMask | AlphaMask | MulMatColor,

	Num = 50,
}

[System.Flags]
public enum SsSoundKeyFlags {
	/// <summary>
	/// Each flag is a single bit, so they combine freely: Note | Volume is 3, and all three
	/// together make 7.
	/// </summary>
	Note = 1,
	Volume = 2,
	UserData = 4,
}

public enum SsSourceObjectType {
	Anim,
	Root,
	Null,
	Num,
}
/// <summary>
/// Unknown is 0, the value of an unassigned StateCutInType.
/// </summary>
public enum StateCutInType {
	Unknown,		//!< 不明

	AttackSuccessSelf,     		//!< 自分攻撃成功
	AttackSuccessAnyone,   		//!< 誰かの攻撃成功
	BossAngly,             		//!< ボスを怒らせた
	BossDown,             		//!< ボス撃破
	BossTired,            		//!< ボス疲労
	StickMyself,          		//!< 自分が忠誠攻撃を行った
	StickAnyone,          		//!< 誰かが忠誠攻撃を行った
	WeaponDeveloping,     		//!< 機壁開発中
	WeaponSuccessMyself,  		//!< 自分機壁攻撃成功
	WeaponSuccessAnyone,  		//!< 誰かが機壁攻撃成功
	BossClear,            		//!< ボスクリア
	ClimbSuccess,         		//!< 登攀成功
	BossHateMine,         		//!< 自分がボスの反感を買った
	CatleRestRed,         		//!< 赤の城で一息ついた
	CatleRestBlue,        		//!< 青の城で一息ついた
	CatleRestGreen,       		//!< 緑の城で一息ついた 
	StartDemo,				//!< バトル開始演出判定用
}

/// <summary>
/// Default is 0, so an unassigned field means Default rather than Yes or No.
/// </summary>
public enum UseUnifiedShaderEnum{
	Default,
	Yes,
	No
}

/// <summary>
/// Values are written out because each one is the type code that opens a WAMP message, so the
/// numbers must not change.
/// </summary>
public enum WampMessageType
{
	//--- Session Management ---
	Welcome = 0,
	Prefix = 1,

	//--- Remote Proceduge Calls ---
	Call = 2,
	CallResult = 3,
	CallError = 4,

	//--- Publish & Subscribe ---
	Subscribe = 5,
	Unsubscribe = 6,
	Publish = 7,
	Event = 8,
}
