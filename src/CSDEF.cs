/**
 * 通信構造体定義
 */
public class CSDEF {

	/// <summary>
	/// Creates an instance that holds no state, because CSDEF declares no instance fields and each
	/// nested class holds only const ints, which C# treats as static. Callers read values through
	/// the type path, as in CSDEF.BATTLE.RESULT_KIND_DAMAGE, and never need an object. Being const,
	/// every value is copied into the code that uses it when that code is compiled. Changing a
	/// number here therefore takes effect in another assembly only after that assembly is rebuilt
	/// as well.
	/// </summary>
	public CSDEF() {
	}
	/** チャット定数 */
	public class CHAT {
		/** 不明なチャットＩＤ */
		public const int UNKNOWN_CHAT_ID = 0;

		/** チャット種類：チーム */
		public const int TYPE_TEAM = 2;

		/** チャット種類：バトル */
		public const int TYPE_BATTLE = 3;

		/** チャット種類：フレンド */
		public const int TYPE_FRIEND = 4;

		/** 固定209文言：○○さんが入室しました。 */
		public const int SYSTEM_ID_ADMISSION = 1;

		/** 固定210文言：○○さんが退室しました。　*/
		public const int SYSTEM_ID_EXIT = 2;

		/** 固定203文言：○○さんがルームを作成しました。　*/
		public const int SYSTEM_ID_CREATE_ROOM = 3;
	}

	/** 装備定数 */
	public class EQUIP {
		/** 武器デッキ */
		public const int ARMS_DECK = 1;
		/** 防具デッキ */
		public const int PROTECTOR_DECK = 2;

		/** ステータス：インベントリに残っている */
		public const int STATUS_NONE = 0;
		/** ステータス：ユーザ保持中 */
		public const int STATUS_USER = 1;
		/** ステータス：プレゼント中 */
		public const int STATUS_PRESENT = 2;
		/** ステータス：トレード中 */
		public const int STATUS_TRADE = 3;
		/** ステータス：錬成素材中 */
		public const int STATUS_MATERIAL = 4;
		/** ステータス：売却中 */
		public const int STATUS_SELL = 5;
		/** ステータス：装備中 */
		public const int STATUS_EQUIP = 6;
		/** ステータス：錬成中 */
		public const int STATUS_REINFORCE = 7;
		/** ステータス：進化中 */
		public const int STATUS_EVOLUSION = 8;
		
		/** 種類武器：不明 */
		public const int ARMS_TYPE_UNKNOWN = 0;
		/** 種類武器：剣 */
		public const int ARMS_TYPE_SLASH = 1;
		/** 種類武器：鈍器 */
		public const int ARMS_TYPE_BLUNT = 2;
		/** 種類武器：突 */
		public const int ARMS_TYPE_PRICK = 3;
		
		/** 属性：不明 */
		public const int ATTRIBUTE_UNKNOWN = 0;
		/** 属性：炎 */
		public const int ATTRIBUTE_FIRE = 1;
		/** 属性：氷 */
		public const int ATTRIBUTE_ICE = 2;
		/** 属性：雷 */
		public const int ATTRIBUTE_THUNDER = 3;
		/** 属性：無 */
		public const int ATTRIBUTE_NONE = 4;
		
		/** 格納可能な装備数 */
		public const int EQUIP_MAX_NUM = 12;
		
		/** 不明な装備ＩＤ */
		public const int UNKNOWN_EQUIP_ID = 0;
		/** 特殊固有装備はコードで使うので数字を保存しておく */
		public const int UNKNOWN_EQUIP_SERIAL_NO = 0;

		/** 装備種類：不明 */
		public const int EQUIP_KIND_UNKNOWN = 0;
		/** 装備種類：武器 */
		public const int EQUIP_KIND_ARMS = 1;
		/** 装備種類：防具 */
		public const int EQUIP_KIND_PROTECTOR = 2;
		/** 装備種類：素材 */
		public const int EQUIP_KIND_MATERIAL = 4;
		
		/** 防具種類：不明 */
		public const int PROTECTOR_KIND_UNKNOWN = 0;
		/** 防具種類：頭装備 */
		public const int PROTECTOR_KIND_HEAD = 2;
		/** 防具種類：胴装備 */
		public const int PROTECTOR_KIND_BODY = 3;
		
		/** 不明なスキルＩＤ */
		public const int SKILL_ID_UNKNOWN = 0;

		/** 外見種類：手 */
		public const int STYLE_TYPE_HAND = 1;
		/** 外見種類：頭 */
		public const int STYLE_TYPE_HEAD = 2;
		/** 外見種類：胴 */
		public const int STYLE_TYPE_BODY = 3;
		/** 外見種類：顔 */
		public const int STYLE_TYPE_FACE = 4;

		/** デッキの最大数 */
		public const int EQUIP_DECK_MAX_NUM = 5;
		
		/** ボディタイプ：不明 */
		public const int BODY_TYPE_UNKNOWN = 0;
		/** ボディタイプ：Aオス系 */
		public const int BODY_TYPE_MALE_A = 11;
		/** ボディタイプ：Bオス系 */
		public const int BODY_TYPE_MALE_B = 12;
		/** ボディタイプ：Cオス系 */
		public const int BODY_TYPE_MALE_C = 13;
		/** ボディタイプ：Dオス系 */
		public const int BODY_TYPE_MALE_D = 14;
		/** ボディタイプ：Eオス系 */
		public const int BODY_TYPE_MALE_E = 15;
		/** ボディタイプ：Aメス系 */
		public const int BODY_TYPE_FEMALE_A = 21;
		/** ボディタイプ：Bメス系 */
		public const int BODY_TYPE_FEMALE_B = 22;
		/** ボディタイプ：Cメス系 */
		public const int BODY_TYPE_FEMALE_C = 23;
		/** ボディタイプ：Dメス系 */
		public const int BODY_TYPE_FEMALE_D = 24;
		/** ボディタイプ：Eメス系 */
		public const int BODY_TYPE_FEMALE_E = 25;

		/** 相性UP率 */
		public const int ATTRIBUTE_MATCH_UP_RATE = 5;
		/** 相性UP率 */
		public const int TYPE_MATCH_UP_RATE = 5;
		/** 系統相性UP率 */
		public const int KIND_MATCH_UP_RATE = 3;
		
		/** 錬成結果：成功 */
		public const int REINFORCE_NORMAL_SUCCESS = 0;
		/** 錬成結果：大成功 */
		public const int REINFORCE_BIG_SUCCESS = 1;
		/** 錬成結果：超成功 */
		public const int REINFORCE_GREAT_SUCCESS = 2;
		
		/** 髪外見 */
		public const int BODY_TYPE_HAIR = 1;
		
		/** 保存時の名前 */
		public const int SET_NAME_LENGTH = 10;
		
		/** レンタル武器ID */
		public const int RENTAL_ARMS_EQUIP_ID = 11100000;

		/** レンタル防具ID */
		public const int RENTAL_PROTECTOR_EQUIP_ID = 31100000;
		
		/** 拡張に必要なストーン数 */
		public const int EXTEND_REQUIRE_STONE_NUM = 100;
		
		/** 初期外見ＩＤ：頭 */
		public const int DEFAULT_STYLE_HEAD_ID = 21150001;
		/** 初期外見ＩＤ：顔 */
		public const int DEFAULT_STYLE_FACE_ID = 40000001;
		
		/** N装備の錬成素材数 */
		public const int REINFORCE_REQUIRE_ITEM_NUM_N = 10;
		/** R装備の錬成素材数 */
		public const int REINFORCE_REQUIRE_ITEM_NUM_R = 5;
		/** SR装備の錬成素材数 */
		public const int REINFORCE_REQUIRE_ITEM_NUM_SR = 1;

		/** N装備の最大レベル */
		public const int LEVEL_MAX_N = 30;
		/** R装備最大レベル */
		public const int LEVEL_MAX_R = 40;
		/** SR装備最大レベル */
		public const int LEVEL_MAX_SR = 50;
		/** SSR装備最大レベル */
		public const int LEVEL_MAX_SSR = 60;
		
		/** 進化で１度にレベルUpできる回数 */
		public const int EVOLUTION_MAX_LEVEL_UP = 10;
		/** N装備の最大回数 */
		public const int EVOLUTION_MAX_COUNT_N = 2;
		/** R装備の最大回数 */
		public const int EVOLUTION_MAX_COUNT_R = 2;
		/** SR装備の最大回数 */
		public const int EVOLUTION_MAX_COUNT_SR = 3;
		/** SSR装備の最大回数 */
		public const int EVOLUTION_MAX_COUNT_SSR = 3;

		// プリセットを編集する時にセットできない装備があったのでエラーとして保存しておく用
		/** プリセット編集時のエラー */
		public const int ERROR_EQUIP_NUM = 3;
		/** プリセット編集時のエラー */
		public const int ERROR_EQUIP_TYPE = 6;
		/** プリセット編集時のエラー */
		public const int ERROR_EQUIP_COST_OVER = 7;
	}

	/** ガチャ定数 */
	public class GACHA {
		/** 通常ガチャ */
		public const int GACHA_TYPE_NORMAL = 0;
		/** 限定ガチャ */
		public const int GACHA_TYPE_LIMIT = 1;
		/** 限定ガチャ（本日のみ表示） GACHA_TYPE_LIMITからの派生 */
		public const int GACHA_TYPE_LIMIT_TODAY = 2;

		/** 課金種類：ポイント */
		public const int GACHA_KIND_POINT = 0;
		/** 課金種類：ストーン */
		public const int GACHA_KIND_STONE = 1;
		/** 課金種類：ポンチケ */
		public const int GACHA_KIND_TICKET = 2;
		/** 課金種類：デイリーミッション */
		public const int GACHA_KIND_DAILY_MISSION = 3;
		/** 課金種類：石１１連鎖 */
		public const int GACHA_KIND_STONE_11CHAIN = 4;
		

		/** ガチャの子区分：通常 */
		public const int GACHA_SUB_KIND_NORMAL = 1;
		/** ガチャの子区分：混合 */
		public const int GACHA_SUB_KIND_STONE_MIX = 2;
		/** ガチャの子区分：武器 */
		public const int GACHA_SUB_KIND_STONE_ARMS = 3;
		/** ガチャの子区分：防具 */
		public const int GACHA_SUB_KIND_STONE_PROTECTOR = 4;
		/** ガチャの子区分：無 */
		public const int GACHA_SUB_KIND_STONE_NONE = 5;
		/** ガチャの子区分：炎 */
		public const int GACHA_SUB_KIND_STONE_FIRE = 6;
		/** ガチャの子区分：氷 */
		public const int GACHA_SUB_KIND_STONE_ICE = 7;
		/** ガチャの子区分：雷 */
		public const int GACHA_SUB_KIND_STONE_THUNDER = 8;
		/** ガチャの子区分：デイリーミッション */
		public const int GACHA_SUB_KIND_DAILY_MISSION = 9;

	}

	/** アイテム定数 */
	public class ITEM {
		/** 不明なアイテムＩＤ */
		public const int UNKNOWN_ITEM_ID = 0;

		/** 種類：不明 */
		public const int UNKNOWN_KIND = 0;
		/** 種類：ガチャストーン */
		public const int KIND_STONE = 1;
		/** 種類：強化ポイント */
		public const int KIND_REINFORCE_POINT = 2;
		/** 種類：経験値 */
		public const int KIND_EXP = 3;
		/** 種類：バッジ */
		public const int KIND_MEDAL = 4;
		/** 種類：ガチャチケット */
		public const int KIND_GACHATICKET = 5;
		/** 種類：工員 */
		public const int KIND_WORKER = 6;
		/** 種類：GOLDガチャチケット */
		public const int KIND_GOLD_TICKET = 7;
		/** 種類：イベントポイント */
		public const int KIND_EVENT_POINT = 8;
		/** 種類：レアガチャチケット */
		public const int KIND_RARE_GACHATICKET = 996;
		/** 種類：錬成石 */
		public const int KIND_REINFORCE_ITEM = 997;
		/** 種類：進化石 */
		public const int KIND_EVOLUTION_ITEM = 998;

		/** アイテムＩＤ：錬成石Ｎ−Ｎ */
		public const int ITEM_ID_REINFORCE_STONE_N_N = 10001;
		/** アイテムＩＤ：錬成石Ｆ−Ｎ */
		public const int ITEM_ID_REINFORCE_STONE_F_N = 10002;
		/** アイテムＩＤ：錬成石Ｔ−Ｎ */
		public const int ITEM_ID_REINFORCE_STONE_T_N = 10003;
		/** アイテムＩＤ：錬成石Ｉ−Ｎ */
		public const int ITEM_ID_REINFORCE_STONE_I_N = 10004;
		/** アイテムＩＤ：錬成石Ｎ−Ｒ */
		public const int ITEM_ID_REINFORCE_STONE_N_R = 10005;
		/** アイテムＩＤ：錬成石Ｆ−Ｒ */
		public const int ITEM_ID_REINFORCE_STONE_F_R = 10006;
		/** アイテムＩＤ：錬成石Ｔ−Ｒ */
		public const int ITEM_ID_REINFORCE_STONE_T_R = 10007;
		/** アイテムＩＤ：錬成石Ｉ−Ｒ */
		public const int ITEM_ID_REINFORCE_STONE_I_R = 10008;
		/** アイテムＩＤ：錬成石Ｎ−SR */
		public const int ITEM_ID_REINFORCE_STONE_N_SR = 10009;
		/** アイテムＩＤ：錬成石Ｆ−SR */
		public const int ITEM_ID_REINFORCE_STONE_F_SR = 10010;
		/** アイテムＩＤ：錬成石Ｔ−SR */
		public const int ITEM_ID_REINFORCE_STONE_T_SR = 10011;
		/** アイテムＩＤ：錬成石Ｉ−SR */
		public const int ITEM_ID_REINFORCE_STONE_I_SR = 10012;
		
		/** アイテムＩＤ：ダイリーガチャ */
		public const int ITEM_ID_DAILY_GACHA = 1000;
		
		/** 属性：不明 */
		public const int ATTRIBUTE_UNKNOWN = 0;
		/** 属性：炎 */
		public const int ATTRIBUTE_FIRE = 1;
		/** 属性：氷 */
		public const int ATTRIBUTE_ICE = 2;
		/** 属性：雷 */
		public const int ATTRIBUTE_THUNDER = 3;
		/** 属性：無 */
		public const int ATTRIBUTE_NONE = 4;
		
		/** レアリティ：不明 */
		public const int REALITY_UNKNOWN = 0;
		/** レアリティ：Ｎ */
		public const int REALITY_N = 1;
		/** レアリティ：Ｒ */
		public const int REALITY_R = 2;
		/** レアリティ：ＳＲ */
		public const int REALITY_SR = 3;
		/** レアリティ：ＳＳＲ */
		public const int REALITY_SSR = 4;
		
		/** レアリティに対しての錬成Level加算値：強化ポイント */
		public const int LV_RATE_REINFORCE_PT = 1;
		/** レアリティに対しての錬成Level加算値：Ｎ */
		public const int LV_RATE_REINFORCE_STONE_N = 1;
		/** レアリティに対しての錬成Level加算値：Ｒ */
		public const int LV_RATE_REINFORCE_STONE_R = 5;
		/** レアリティに対しての錬成Level加算値：ＳＲ */
		public const int LV_RATE_REINFORCE_STONE_SR = 10;
		
		/// <summary>
		/// Caps a count of reinforcement items at 999, which is the largest three-digit number. It
		/// sits just after the 996, 997 and 998 codes used by KIND_RARE_GACHATICKET,
		/// KIND_REINFORCE_ITEM and KIND_EVOLUTION_ITEM, but it is a quantity and not a kind code.
		/// It must not be compared with ITEM kind values even though the numbers run on in
		/// sequence.
		/// </summary>
		public const int REINFORCE_ITEM_NUM_MAX = 999;


		/** アイテムＩＤ：Ｌv1進化石Ｎ */
		public const int ITEM_ID_EVOLUTION_STONE_N_LV1 = 20001;
		/** アイテムＩＤ：Lv1進化石F */
		public const int ITEM_ID_EVOLUTION_STONE_F_LV1 = 20002;
		/** アイテムＩＤ：Ｌv1進化石Ｔ */
		public const int ITEM_ID_EVOLUTION_STONE_T_LV1 = 20003;
		/** アイテムＩＤ：Ｌv1進化石I */
		public const int ITEM_ID_EVOLUTION_STONE_I_LV1 = 20004;
		/** アイテムＩＤ：Ｌv1進化石剣 */
		public const int ITEM_ID_EVOLUTION_STONE_SLASH_LV1 = 20005;
		/** アイテムＩＤ：Lv1進化石鈍器 */
		public const int ITEM_ID_EVOLUTION_STONE_BLUNT_LV1 = 20006;
		/** アイテムＩＤ：Lv1進化石突 */
		public const int ITEM_ID_EVOLUTION_STONE_PRICK_LV1 = 20007;
		/** アイテムＩＤ：lv1進化石胴 */
		public const int ITEM_ID_EVOLUTION_STONE_BODY_LV1 = 20008;
		/** アイテムＩＤ：Lv1進化石頭 */
		public const int ITEM_ID_EVOLUTION_STONE_HEAD_LV1 = 20009;
		/** アイテムＩＤ：Ｌv2進化石Ｎ */
		public const int ITEM_ID_EVOLUTION_STONE_N_LV2 = 20010;
		/** アイテムＩＤ：Ｌｖ２進化石Ｆ */
		public const int ITEM_ID_EVOLUTION_STONE_F_LV2 = 20011;
		/** アイテムＩＤ：Ｌｖ２進化石Ｔ */
		public const int ITEM_ID_EVOLUTION_STONE_T_LV2 = 20012;
		/** アイテムＩＤ：Ｌｖ２進化石Ｉ */
		public const int ITEM_ID_EVOLUTION_STONE_I_LV2 = 20013;
		/** アイテムＩＤ：Ｌｖ２進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_SLASH_LV2 = 20014;
		/** アイテムＩＤ：Ｌｖ２進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_BLUNT_LV2 = 20015;
		/** アイテムＩＤ：Ｌｖ２進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_PRICK_LV2 = 20016;
		/** アイテムＩＤ：Ｌｖ２進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_BODY_LV2 = 20017;
		/** アイテムＩＤ：Ｌｖ２進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_HEAD_LV2 = 20018;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_N_LV3 = 20019;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_F_LV3 = 20020;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_T_LV3 = 20021;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_I_LV3 = 20022;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_SLASH_LV3 = 20023;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_BLUNT_LV3 = 20024;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_PRICK_LV3 = 20025;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_BODY_LV3 = 20026;
		/** アイテムＩＤ：Ｌｖ３進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_HEAD_LV3 = 20027;
		/** アイテムＩＤ：ＳＲ専用進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_SR = 20028;
		/** アイテムＩＤ：ＳＳＲ専用進化石 */
		public const int ITEM_ID_EVOLUTION_STONE_SSR = 20029;
		
	}

	/** プレゼント定数 */
	public class PRESENT {
		/** 種別：すべて */
		public const int TYPE_ALL = -1;
		/** 種別：アイテム */
		public const int TYPE_ITEM = 1;
		/** 種別：装備 */
		public const int TYPE_EQUIP = 2;
		/** 種別：称号 */
		public const int TYPE_TITLE = 3;
		/** 種別：ガチャ */
		public const int TYPE_GACHA = 4;
		/** 種別：アバター */
		public const int TYPE_AVATAR = 5;
		/** 種別：スタンプ */
		public const int TYPE_STAMP = 6;
		/** 種別：兵器 */
		public const int TYPE_WEAPON = 7;
		
		/** ステータス：送った */
		public const int STATUS_SEND = 0;
		/** ステータス：受け取った */
		public const int STATUS_RECEIVE = 1;
		/** ステータス：取られた */
		public const int STATUS_INVALID = 2;
		/** ステータス：期限切れ */
		public const int STATUS_TIME_OVER = 3;
		
		/** 期限：すべて */
		public const int END_ALL = -1;
		/** 期限：期限切れ */
		public const int NO_END = -1;
		/** 期限：期限なし */
		public const int EXIST_END = -1;
		/** 期限：期限間近 */
		public const int NEARLY_END = -1;
	}

	/** 名鑑定数 */
	public class ALBUM {
		/** 種類：剣 */
		public const int KIND_SLASH = 1;

		/** 種類：鈍器 */
		public const int KIND_BLUNT = 2;

		/** 種類：突 */
		public const int KIND_PRICK = 3;

		/** 種類：頭装備 */
		public const int KIND_HELM = 4;

		/** 種類：胴装備 */
		public const int KIND_ARMER = 5;

		/** フラグON */
		public const int OPEN_ON = 1;

		/** フラグOFF */
		public const int OPEN_OFF = 0;

		/** DONEフラグON */
		public const int DONE_ON = 1;

		/** DONEフラグOFF */
		public const int DONE_OFF = 0;
	}

	/** フレンド定数 */
	public class FRIEND {
		/** 連絡先の登録できる最大数 */
		public const int REGIST_MAX = 20;
		/** 招待コードの利用できる最大数 */
		public const int INVITE_USE_MAX = 10;

		/** 招待コードステータス：無 */
		public const int INVITE_CODE_STATUS_NONE = 0;
		/** 招待コードステータス：正常 */
		public const int INVITE_CODE_STATUS_NORMAL = 0;
		/** 招待コードステータス：不正 */
		public const int INVITE_CODE_STATUS_BAD = 0;

		/** 招待タイプ：LIINE */
		public const int INVITE_TYPE_LINE = 1;
		/** 招待タイプ：FACEBOOK */
		public const int INVITE_TYPE_FACEBOOK = 2;
		/** 招待タイプ：TWITTER */
		public const int INVITE_TYPE_TWITTER = 3;

		/** フレンド状態：無　*/
		public const int STATUS_NONE = 0;
		/** フレンド状態：正常　*/
		public const int STATUS_NORMAL = 1;
		/** フレンド状態：解除　*/
		public const int STATUS_REVOKE = 2;
		/** フレンド状態：リクエスト = 自分へのリクエスト　*/
		public const int STATUS_TARGET_REQUEST = 3;
		/** フレンド状態：リクエスト = 相手へのリクエスト　*/
		public const int STATUS_MY_REQUEST = 4;

		/** エール状態：無 */
		public const int YELL_STATUS_NONE = 0;
		/** エール状態：正常 */
		public const int YELL_STATUS_NORMAL = 1;
		/** エール状態：削除 */
		public const int YELL_STATUS_DELETE = 2;

		/** 検索タイプ：おすすめ検索 */
		public const int SEARCH_USER_TYPE_RECOMMENDED = 1;
		/** 検索タイプ：ビギナー検索 */
		public const int SEARCH_USER_TYPE_ROOKIE = 1;
		/** 検索タイプ：名前検索 */
		public const int SEARCH_USER_TYPE_NAME = 2;
		/** 検索タイプ：プレイヤーＩＤ検索 */
		public const int SEARCH_USER_TYPE_PLAYERID = 3;

		/** トークチャットの参加できる最大数　*/
		public const int CHAT_JOIN_MAX = 5;

		/** リクエスト状態：無　*/
		public const int REQUEST_NONE = 0;
		/** リクエスト状態：リクエスト*/
		public const int REQUEST_SEND = 1;

		/** バトルのルーム最大数　*/
		public const int BATTLE_ROOM_MAX = 3;
		
		/** エール内容の表示文字数　*/
		public const int YELL_BYTE_LENGTH = 73;

		/** 一度に取得するエール数　*/
		public const int GET_YELL_LIMIT = 20;

		// フレンド申請
		/** エラー：トークチャットの参加人数オーバー　*/
		public const int ERROR_CHAT_JOIN_MAX = 1;
		/** エラー：すでにリクエスト済みです　*/
		public const int ERROR_ALREADY_REQUEST = 2;
		/** エラー：すでにフレンドです　*/
		public const int ERROR_ALREADY_FRIEND = 3;
		/** エラー：ユーザがいません　*/
		public const int ERROR_NOTFOUND_USER = 4;
		/** エラー：リクエストが見つかりません　*/
		public const int ERROR_NOTFOUND_REQUEST = 5;
		/** エラー：自分のフレンド数オーバー　*/
		public const int ERROR_MY_OVER_FRIEND = 6;
		/** エラー：相手のフレンド数オーバー　*/
		public const int ERROR_TARGET_OVER_FRIEND = 7;
		
		// フレンド申請
		/** 成功：フレンドリクエスト　*/
		public const int SUCCESS_FRIEND_REQUEST = 1;
		/** 成功：フレンド成立　*/
		public const int SUCCESS_FRIEND_MUTUAL = 2;

		/** エラー：すでに削除されています  */
		public const int ERROR_YELL_ALREADY_DELETE = 201;
		/** エラー：自分以外のユーザからエールの投稿が削除できません */
		public const int ERROR_YELL_NOTMINE = 202;
	}

	/** ストーン定数 */
	public class STONE {
		/** ステータス：無 */
		public const int STATUS_NONE = 0;
		/** ステータス：ユーザ保持中 */
		public const int STATUS_USER = 1;
		/** ステータス：プレゼント中 */
		public const int STATUS_PRESENT = 2;
		/** ステータス：トレード中 */
		public const int STATUS_TRADE = 3;
		/** ステータス：素材中 */
		public const int STATUS_MATERIAL = 4;
		/** ステータス：売却中 */
		public const int STATUS_SELL = 5;
	}

	/**
	 * 攻城兵器定数 
	 */
	public class WEAPON {
		# region 攻城兵器IDリスト
		/** 不明な攻城兵器ＩＤ */
		public const int UNKNOWN_WEAPON_ID = 0;
		# endregion
		
		# region 状態

		/** ステータス：建築中 */
		public const int STATUS_BUILD = 1;
		/** ステータス：建築完了 */
		public const int STATUS_COMPLETE = 2;
		/** ステータス：使用可能 */
		public const int STATUS_READY = 3;
		/** ステータス：使用中 */
		public const int STATUS_FIRE = 4;
		/** ステータス：使用済 */
		public const int STATUS_USED = 5;
		/** ステータス：破壊 */
		public const int STATUS_DESTRUCT = 6;

		# endregion

		# region 兵器種類

		/** 兵器種類：戦車 */
		public const int KIND_OFFENSE = 1;
		/** 兵器種類：防衛 */
		public const int KIND_DEFENSE = 2;

		/** 攻撃兵器 子：衝車 */
		public const int KIND_RAM = 1;
		/** 攻撃兵器 子：投石機 */
		public const int KIND_CATAPULT = 2;
		/** 応援兵器 子：旗 */
		public const int KIND_FLAG = 3;
		/** 防衛兵器 子：防壁 */
		public const int KIND_WALL = 4;
		/** 防衛兵器 子：油樽 */
		public const int KIND_TUB = 5;
		/** 防衛兵器 子：テントx */
		public const int KIND_TENT = 6;

		#endregion

		/** 兵器を保持できる数 */
		public const int WEAPON_MAX_NUM = 3;

		/** 通常兵器の構築時間 */
		public const int WEAPON_BUILD_TIME = 28800;

		/** 構築時間を縮めるのに必要なルビー */
		public const int WEAPON_RUBY_SHORTENING_TIME = 7200;
		
		# region エラー

		/** エラー：建築時、技術が足りない */
		public const int ERROR_BUILD_WEAPON_NONE_MASTER = 1;
		/** エラー：建築時、保持数の制限 */
		public const int ERROR_BUILD_WEAPON_NUM_MAX = 2;
		/** エラー：建築時、BSが足りない */
		public const int ERROR_BUILD_WEAPON_COST_NOT_ENOUGH = 3;
		/** エラー：建築時、同じ兵器がもうすでに構築されている */
		public const int ERROR_BUILD_WEAPON_EXIST = 4;
		
		/** エラー：兵器が存在していない */
		public const int ERROR_WEAPON_NOT_EXIST = 1;
		/** エラー：兵器は未構築 */
		public const int ERROR_WEAPON_NOT_BUILD = 2;
		/** エラー：兵器は未使用可能 */
		public const int ERROR_WEAPON_NOT_READY = 3;
		/** エラー：兵器のカテゴリＩＤが違うのでバトルデータを書き換える */
		public const int ERROR_WEAPON_ID_UNMATCH = 4;
		/** エラー：ルビー数が足りない */
		public const int ERROR_RUBY_NOT_ENOUGH = 5;
		/** エラー：すでに使っているので使わせない */
		public const int ERROR_WEAPON_ALREADY_USE = 6;

		# endregion
	}

	/** ボス定数 */
	public class BOSS {
		/** モード種類：通常 */
		public const int MODE_NORMAL = 1;
		/** モード種類：怒り */
		public const int MODE_ANGER = 2;
		/** モード種類：激怒 */
		public const int MODE_RAGE = 3;
		/** モード種類：激怒２ */
		public const int MODE_RAGE_2 = 4;

		/** 攻撃種類：攻撃Ａ */
		public const int ACTION_TYPE_ATTACK_A = 1;
		/** 攻撃種類：攻撃Ｂ */
		public const int ACTION_TYPE_ATTACK_B = 2;
		/** 攻撃種類：攻撃Ｃ */
		public const int ACTION_TYPE_ATTACK_C = 3;
		/** 攻撃種類：力をためる */
		public const int ACTION_TYPE_CHARGE_UP = 4;
		/** 攻撃種類：守りをたかめる */
		public const int ACTION_TYPE_DEFENSE_UP = 5;
		/** 攻撃種類：静かに様子を見ている */
		public const int ACTION_TYPE_NOT_ACTION = 6;
		/** 攻撃種類：逃げる */
		public const int ACTION_TYPE_ESCAPE = 7;
		/** 攻撃種類：攻撃Ｄ */
		public const int ACTION_TYPE_ATTACK_D = 8;
		/** 攻撃種類：超魔王による暗黒波 */
		public const int ACTION_TYPE_ATTACK_E = 9;
		/** 攻撃種類：超魔王による暗黒波 */
		public const int ACTION_TYPE_KAKERA_A = 10;
		/** 攻撃種類：ギフトブレス */
		public const int ACTION_TYPE_BLACKOUT = 11;
		/** 攻撃種類：ギフトスロウ */
		public const int ACTION_TYPE_PARALYSIS = 12;
		/** 攻撃種類：ギフトアビスタ */
		public const int ACTION_TYPE_CONFUSION = 13;

		/** 待機種類：通常 */
		public const int IDLE_TYPE_NORMAL = 0;
		/** 待機種類：防御態勢 */
		public const int IDLE_TYPE_DEFENSE_UP = 1;
		/** 待機種類：ノックダウン */
		public const int IDLE_TYPE_KNOCK_DOWN = 2;

		/** セレクトマスタ：ボスの種類：通常 */
		public const int SELECT_KIND_NORMAL = 1;
		/** セレクトマスタ：ボスの種類：スーパー */
		public const int SELECT_KIND_SUPER = 2;
		/** セレクトマスタ：ボスの種類：ミニ */
		public const int SELECT_KIND_MINI = 3;
		/** セレクトマスタ：ボスの種類：レア */
		public const int SELECT_KIND_RARE = 4;
        
		/** セレクトマスタ：ボスの種類：通常 */
		public const int POSTURE_STATUS_STANDING = 0;
		/** セレクトマスタ：ボスの種類：ダウン */
		public const int POSTURE_STATUS_KNOCK_DOWN = 1;
		/** セレクトマスタ：ボスの種類：部位破壊 */
		public const int POSTURE_STATUS_PARTS_DESTRUCTION = 2;

        /** セレクトマスタ：状態：閉じている */
        public const int SELECT_STATUS_CLOSE = 0;
        /** セレクトマスタ：状態：新規 */
        public const int SELECT_STATUS_NEW = 1;
        /** セレクトマスタ：状態：開いているが未クリア */
        public const int SELECT_STATUS_OPEN = 2;
        /** セレクトマスタ：状態：開きかつクリア済み */
        public const int SELECT_STATUS_CLEAR = 3;

        /** エリア種別：ノーマル */
        public const int AREA_KIND_NORMAL = 1;
        /** エリア種別：最終決戦 */
        public const int AREA_KIND_FINAL_WAR = 2;
        /** エリア種別：イベント */
        public const int AREA_KIND_EVENT = 3;
        /** エリア種別：希少 */
        public const int AREA_KIND_RARE = 4;

        /** 有効化状態：なし */
        public const int EFFECT_ID_NONE = 0;
        /** 有効化状態：燃焼 */
        public const int EFFECT_ID_BURN = 1;
        /** 有効化状態：闇 */
        public const int EFFECT_ID_DARK = 2;
        /** 有効化状態：凍結 */
        public const int EFFECT_ID_FREEZE = 3;
        /** 有効化状態：痲痺 */
        public const int EFFECT_ID_PARALYSIS = 4;
        /** 有効化状態：猛毒 */
        public const int EFFECT_ID_POISON = 5;
        /** 有効化状態：沈黙 */
        public const int EFFECT_ID_SILENCE = 6;
        /** 有効化状態：混乱 */
        public const int EFFECT_ID_CONFUSION = 7;
        /** 有効化状態：ブラックアウト */
        public const int EFFECT_ID_BLACKOUT = 8;
        /** 有効化状態：ディフェンスアップ */
        public const int EFFECT_ID_DEFENSE_UP = 9;
        /** 有効化状態：ノーマルモード */
        public const int EFFECT_ID_MODE_NORMAL = 10;
        /** 有効化状態：アンガーモード */
        public const int EFFECT_ID_MODE_ANGER = 11;
        /** 有効化状態：レイジモード */
        public const int EFFECT_ID_MODE_RAGE = 12;
	}

	/** バトル定数 */
	public class BATTLE {
		/** バトル状態：バトル中 */
		public const int BATTLE_STATUS_NORMAL = 1;
		/** バトル状態：勝利 */
		public const int BATTLE_STATUS_WINS = 2;
		/** バトル状態：敗北 */
		public const int BATTLE_STATUS_LOSE = 3;
		/** バトル状態：敗北（あえてまだ違う状態として考えてみるか） */
		public const int BATTLE_STATUS_USER_LOSE = 3;
		/** バトル状態：敗北（あえてまだ違う状態として考えてみるか） */
		public const int BATTLE_STATUS_TIMEOUT_LOSE = 4;

		
		/** バトルポジション状態：ボスを攻撃していない */
		public const int BATTLE_POSITION_NONE = 0;
		/** バトルポジション状態：ボスを攻撃している */
		public const int BATTLE_POSITION_BOSS = 1;
		
		/** スコアランク：F */
		public const int SCORE_RANK_F = 1;
		/** スコアランク：E */
		public const int SCORE_RANK_E = 2;
		/** スコアランク：D */
		public const int SCORE_RANK_D = 3;
		/** スコアランク：C */
		public const int SCORE_RANK_C = 4;
		/** スコアランク：B */
		public const int SCORE_RANK_B = 5;
		/** スコアランク：A */
		public const int SCORE_RANK_A = 6;
		/** スコアランク：S */
		public const int SCORE_RANK_S = 7;
		/** スコアランク：SS */
		public const int SCORE_RANK_SS = 8;
		
		/** マッチモード：フリー */
		public const int MATCH_MODE_FREE = 0;

		/** マッチモード：フレンド */
		public const int MATCH_MODE_FRIEND = 1;

		/** マッチモード：チュートリアル */
		public const int MATCH_MODE_TUTORIAL = 2;
		
		/** ルームに突入できる人数 */
		public const int BATTLE_USER_MAX = 5;
		
		/// <summary>
		/// Result-kind codes run from 0 to 8 with no gaps or repeats. Zero here means every kind at
		/// once, whereas PRESENT.TYPE_ALL and PRESENT.END_ALL use -1 for the same idea. A
		/// zero-initialized int field therefore reads as ALL unless it is set.
		/// </summary>
		public const int RESULT_KIND_ALL = 0;
		/// <summary>
		/// Damage is 1 in this group and also SCORE_KIND_DAMAGE in the score group below, but the
		/// two numberings diverge after this point. A result kind cannot be reused as a score kind
		/// without an explicit mapping.
		/// </summary>
		public const int RESULT_KIND_DAMAGE = 1;
		/// <summary>
		/// A single tension result kind, whereas the score group splits tension into levels 1 to 3
		/// as codes 2, 3 and 4. Only level 1 shares the value 2 with this constant.
		/// SCORE_KIND_TENSION2 and TENSION3 equal RESULT_KIND_OTHER and RESULT_KIND_LASTATTACK
		/// numerically, so a value taken from one group and read in the other lands on a different
		/// meaning.
		/// </summary>
		public const int RESULT_KIND_TENSION = 2;
		/// <summary>
		/// Code 3 is also BATTLE_STATUS_LOSE and BATTLE_STATUS_USER_LOSE in this class. Since every
		/// one of these is a plain int, the compiler cannot stop a status from being passed where a
		/// result kind is expected. Callers must keep the groups apart themselves.
		/// </summary>
		public const int RESULT_KIND_OTHER = 3;
		/// <summary>
		/// Last attack is 4 as a result kind but 7 as SCORE_KIND_LASTATTACK. For example,
		/// converting a score record of kind 7 into a result kind must yield 4, not 7, which would
		/// be RESULT_KIND_FIRSTCOOPERATION.
		/// </summary>
		public const int RESULT_KIND_LASTATTACK = 4;
		/// <summary>
		/// Despite its name, this is not the highest code in the group. RANKBONUS, FIRSTCOOPERATION
		/// and MASTERBONUS follow with 6, 7 and 8. A loop bounded by this value, such as kind &lt;
		/// RESULT_KIND_MAX, visits kinds 0 to 4 only, and kind &lt;= RESULT_KIND_MAX also stops
		/// short of 6.
		/// </summary>
		public const int RESULT_KIND_MAX = 5;
		/// <summary>
		/// Code 6 coincides in value with SCORE_RANK_A and SCORE_KIND_ARMS_SKILL_BREAK in the same
		/// class. This is only a numeric match. Nothing here links a rank or a score kind to this
		/// result kind.
		/// </summary>
		public const int RESULT_KIND_RANKBONUS = 6;
		/// <summary>
		/// Code 7 matches SCORE_KIND_LASTATTACK numerically, so this is where mixing the result and
		/// score numberings does the most visible harm.
		/// </summary>
		public const int RESULT_KIND_FIRSTCOOPERATION = 7;//はじめての共闘
		/// <summary>
		/// Highest result kind, so a table indexed directly by result kind needs nine slots, 0
		/// through 8. Sizing it as RESULT_KIND_MAX + 1, which is 6, would leave codes 6, 7 and 8
		/// out of range. Adding a new kind after this one means choosing 9 and growing any such
		/// table to match.
		/// </summary>
		public const int RESULT_KIND_MASTERBONUS = 8;//看板英雄

		/** ルーム状態：無（空きルーム） */
		public const int ROOM_STATUS_NONE = 0;
		/** ルーム状態：バトル中 */
		public const int ROOM_STATUS_BATTLING = 1;
		/** ルーム状態：戦わずに見てるステータス */
		public const int ROOM_STATUS_NOTJOIN_BATTLING = 90;
		/** ルーム状態：終了（戦うことがあったときだけしか処理で使うことはないだろうけど） */
		public const int ROOM_STATUS_END = 99;

		/** ルームに死亡した後、リバイブ(生き返る)にかかる時間 */
		public const int REVIVE_TIME = 10;

		/** ユーザ状態：無（空きポジション） */
		public const int USER_STATUS_NONE = 0;
		/** ユーザ状態：バトル待ち中 */
		public const int USER_STATUS_BATTLEWAIT = 1;
		/** ユーザ状態：バトル中 */
		public const int USER_STATUS_BATTLING = 2;
		/** ユーザ状態：ダウン中 */
		public const int USER_STATUS_DOWN = 97;
		/** ユーザ状態：ディスコネクト中 */
		public const int USER_STATUS_DISCONNECT = 98;
		/** ユーザ状態：終了中 */
		public const int USER_STATUS_END = 99;

		/** バトルスコア種類：ダメージ */
		public const int SCORE_KIND_DAMAGE = 1;
		/** バトルスコア種類：テンションレベル１貯めた回数 */
		public const int SCORE_KIND_TENSION1 = 2;
		/** バトルスコア種類：テンションレベル２貯めた回数 */
		public const int SCORE_KIND_TENSION2 = 3;
		/** バトルスコア種類：テンションレベル３貯めた回数 */
		public const int SCORE_KIND_TENSION3 = 4;
		/** バトルスコア種類：兵器を使った回数 */
		public const int SCORE_KIND_WEAPON = 5;
		/** バトルスコア種類：スキル技で部位破壊時Summonを使った回数 */
		public const int SCORE_KIND_ARMS_SKILL_BREAK = 6;
		/** バトルスコア種類：ラスト攻撃をした回数 */
		public const int SCORE_KIND_LASTATTACK = 7;
		
		/** バトルスキップ時のテンション加算数 */
		public const int ADD_COMMAND_TENSION = 100;

		/** 報酬種類：アイテム */
		public const int REWARD_KIND_ITEM = 1;
		/** 報酬種類：装備 */
		public const int REWARD_KIND_EQUIP = 2;

		/** エラー：石を使うかの問いに対しての返答ではなかった */
		public const int ERROR_USE_STONE_NONE = 1;
		/** エラー：バトル終了は戦闘終了後送られてきた */
		public const int ERROR_BATTLE_ALREADY_END = 101;
		/** エラー：誰も戦闘不能になってないのに敗北した */
		public const int ERROR_BATTLE_FAILED = 102;
		/** エラー：ボスは倒れていないのに戦闘不能になった */
		public const int ERROR_BATTLE_DEFEAT = 103;
		/** エラー：最終決戦が終わっているためランキングに名前を登録させない */
		public const int ERROR_BATTLE_FINAL_WAR_END = 104;

		/** エラー：マッチングの「数字のパスワード」で入らない場合 */
		public const int ERROR_MATCH_NOTNUMBER_PASS = 201;
		/** エラー：マッチングで入る部屋がなかった場合 */
		public const int ERROR_MATCH_JOIN_OVER = 202;
		/** エラー：体力がないとバトルに入れない場合 */
		public const int ERROR_MATCH_NOTSTAMINA = 203;
		/** エラー：救援要請を1日3回より多く利用している場合 */
		public const int ERROR_MATCH_ALREADY_HELP = 204;
		/** エラー：まだ最終決戦に参戦していない */
		public const int ERROR_MATCH_NOTJOIN_FINAL = 205;
		/** エラー：体力をフルまでに回復していない */
		public const int ERROR_MATCH_NOTJOIN_HP = 206;

		/** 攻撃演出種類 */
		public const int BATTLE_ATTACK_EFFECT_NORMAL = 0;
		/// <summary>
		/// The second attack-presentation code. The group starts at BATTLE_ATTACK_EFFECT_NORMAL =
		/// 0, so an int field left at its C# default of 0 selects the normal presentation rather
		/// than this one.
		/// </summary>
		public const int BATTLE_ATTACK_EFFECT_LINE = 1;
		/// <summary>
		/// Highest attack-presentation code, closing a contiguous range of 0 to 2. A value can be
		/// checked as 0 &lt;= v &lt;= BATTLE_ATTACK_EFFECT_CUTIN. A new presentation added after
		/// this should take 3 so that the range stays unbroken.
		/// </summary>
		public const int BATTLE_ATTACK_EFFECT_CUTIN = 2;
	}

	/** アバター定数 */
	public class AVATAR {
		/** ステータス：無 */
		public const int AVATAR_STATUS_NONE = 0;
		/** ステータス：セット中 */
		public const int AVATAR_STATUS_SET = 1;
		
		# region アバターIDリスト
		/** 不明なアバターＩＤ */
		public const int UNKNOWN_AVATAR_ID = 0;
		# endregion

		/** メダル種別：顔 */
		public const int AVATAR_KIND_FACE = 1;
		/** メダル種別：髪 */
		public const int AVATAR_KIND_HAIR = 2;
	}
	
	/** プッシュ定数 */
	public class PUSH {
		/** プッシュOFF設定：フレンドのバトルスタート */
		public const int PUSH_FRIEND_BATTLE_START = 1;
		/** プッシュOFF設定：フォローのバトルスタート */
		public const int PUSH_FOLLOW_BATTLE_START = 2;
		/** プッシュOFF設定：戦争ステータス */
		public const int PUSH_FINAL_WAR_STATUS = 4;
		/** プッシュOFF設定：イベントスタート */
		public const int PUSH_EVENT_START = 8;
		
		/** プッシュメッセージＩＤ：なし */
		public const int PUSH_MESSAGE_NONE = 0;
		/** プッシュメッセージＩＤ：プッシュメッセージＩＤ:バトルスタート */
		public const int PUSH_MESSAGE_BATTLE_START = 1;
		/** プッシュメッセージＩＤ：プッシュメッセージＩＤ:バトル弾UP */
		public const int PUSH_MESSAGE_BATTLE_POINT_UP_BOOST = 2;
		/** プッシュメッセージＩＤ：プッシュメッセージＩＤ:ボス出現Boost */
		public const int PUSH_MESSAGE_BOSS_COMING_BOOST = 3;
		/** プッシュメッセージＩＤ：プッシュメッセージＩＤ:ボス撃破Boost */
		public const int PUSH_MESSAGE_BOSS_KILL_BOOST = 4;
		/** プッシュメッセージＩＤ：プッシュメッセージＩＤ:最終決戦Boost */
		public const int PUSH_MESSAGE_FINAL_WAR_BOOST = 5;

        /** プッシュ種別：フレンド・フォローのバトルスタート */
        public const int PUSH_KIND_FRIEND_BATTLE_START = 1;

        /** プッシュ種別：戦争ステータス */
        public const int PUSH_KIND_WAR_STATUS_CHANGE = 2;

        /** プッシュ種別：戦争開始 */
        public const int PUSH_KIND_WAR_START = 3;

        /** プッシュ種別：決戦開始 */
        public const int PUSH_KIND_FINAL_WAR_START = 4;

        /** プッシュ種別：BOOST開始 */
        public const int PUSH_KIND_BOOST_START = 5;

        /** プッシュ種別：キャンペーン開始 */
        public const int PUSH_KIND_CAMPAIGN_START = 6;
	}

    /** インフォ定数 */
    public class INFO {
        /** インフォメッセージ種類：インフォメッセージ */
        public const int INFO_TYPE_INFO = 1;
        /** インフォメッセージ種類：新しいバージョン */
        public const int INFO_TYPE_UPDATE = 2;
        /** インフォメッセージ種類：キャンペーンメッセージ */
        public const int INFO_TYPE_CAMPAIGN = 3;
        /** インフォメッセージ種類：プレゼントをお送りしました */
        public const int INFO_TYPE_PRESENT = 4;

        /** 発信ユーザ：SVからの配信：全員 */
        public const int TARGET_ALL = 0;
        /** 発信ユーザ：SVからの配信：ユーザ */
        public const int TARGET_USER= 1;
        /** 発信ユーザ：管理ユーザ */
        public const int TARGET_MNG_USER = 2;

        /** プラットフォーム：全部 */
        public const int PLATFORM_ALL = 0;
        /** プラットフォーム：iphone */
        public const int PLATFORM_IPHONE = 1;
        /** プラットフォーム：android */
        public const int PLATFORM_ANDROID = 2;
    }

	/** バフ定数 */
	public class BUFF {
		/** バフＩＤ：なし */
		public const int BUFF_ID_NONE = 0;
		/** バフＩＤ：燃焼 */
		public const int BUFF_ID_BURN= 1;
		/** バフＩＤ：闇 */
		public const int BUFF_ID_DARK= 2;
		/** バフＩＤ：凍結 */
		public const int BUFF_ID_FREEZE= 3;
		/** バフＩＤ：痲痺 */
		public const int BUFF_ID_PARALYSIS= 4;
		/** バフＩＤ：猛毒 */
		public const int BUFF_ID_POISON= 5;
		/** バフＩＤ：沈黙 */
		public const int BUFF_ID_SILENCE= 6;
		/** バフＩＤ：混乱 */
		public const int BUFF_ID_CONFUSION= 7;
		/** バフＩＤ：ブラックアウト */
		public const int BUFF_ID_BLACKOUT= 8;
		/** バフＩＤ：攻撃力アップ */
		public const int BUFF_ID_OFFENSE_UP = 21;
		/** バフＩＤ：攻撃力ダウン */
		public const int BUFF_ID_OFFENSE_DOWN = 22;
		/** バフＩＤ：防御力アップ */
		public const int BUFF_ID_DEFENSE_UP = 23;
		/** バフＩＤ：防御力ダウン */
		public const int BUFF_ID_DEFENSE_DOWN = 24;
		/** バフＩＤ：異常防止 */
		public const int BUFF_ID_PREVENTION_BUFF = 25;
		/** バフＩＤ：ダメージ防御 */
		public const int BUFF_ID_REDUCE_DAMAGE = 26;
		/** バフＩＤ：根性 */
		public const int BUFF_ID_GUTS= 28;
		/** バフＩＤ：カウンター */
		public const int BUFF_ID_COUNTER= 29;
		/** バフＩＤ：バーサーク */
		public const int BUFF_ID_BERSERK= 30;
		/** バフＩＤ：同属性が攻撃時ステータスUP */
		public const int BUFF_ID_ARMS_TYPE_TENSION = 31;
		/** バフＩＤ：同系統が攻撃時テンションUP */
		public const int BUFF_ID_ATTRIBUTE_TENSION = 32;
		/** バフＩＤ：３回に一回テンション２倍 */
		public const int BUFF_ID_MULTI_TENSION = 33;
		/** バフＩＤ：会心UP */
		public const int BUFF_ID_CRITICAL_UP = 34;
		/** バフＩＤ：行動する毎にテンションＵＰ */
		public const int BUFF_ID_ADD_TENSION = 35;
		/** バフＩＤ：ターンの経過時にHP回復 */
		public const int BUFF_ID_DELAYED_RECOVERY = 36;
		/** バフＩＤ：行動する毎にＨＰ回復 */
		public const int BUFF_ID_PROTECT_OTHERS = 37;
		/** バフＩＤ：SPダメージを２倍受ける。 */
		public const int BUFF_ID_PROVOCATION = 38;
		/** バフＩＤ：防御を無視して攻撃する */
		public const int BUFF_ID_GUARD_BREAK = 39;

		/** バフ状態：プラス */
		public const int PLUS_STATUS = 1;
        /** バフ状態：マイナス*/
        public const int MINUS_STATUS = 2;
	}

    /** ユーザ定数 */
    public class USER{ 
        /** 不明なユーザＩＤ */
        public const int UNKNOWN_USER_ID = 0;
        /** エール */
        public const int YELL_KIND_NONE = 0;
        /** エール_フレンド */
        public const int YELL_KIND_FRIEND = 1;
        /** ステータス：無 */
        public const int STATUS_NONE = 0;
        /** ステータス：正常 */
        public const int STATUS_NORMAL = 1;
        /** ステータス：解除 */
        public const int STATUS_REVOKE = 2;
        /** エール状態：無 */
        public const int YELL_STATUS_NONE = 0;
        /** エール状態：正常 */
        public const int YELL_STATUS_NORMAL = 1;
        /** エール状態：削除     */
        public const int YELL_STATUS_DELETE = 2;

        /** ユーザ名の文字制限 */
        public const int NAME_LENGTH = 8;

        /** エラー：石を使うかの問いに対しての返答ではなかった */
        public const int ERROR_USE_STONE_NONE = 1;
        /** エラー：すでに体力が最大 */
        public const int ERROR_ALREADY_STAMINA_MAX = 2;
        
        /** ユーザ概況　コメント最大文字数 */
        public const int LENGTH_COMMENT_MAX = 80;
        
        /** ユーザ概況　所属国家／ポジション最大文字数 */
        public const int LENGTH_AMOUNT_MAX = 27;
        
        /** おすすめユーザの分類 : 無 */
        public const int RECOMMEND_USER_NONE = 0;
        
        /** おすすめユーザの分類 : トータルキル（撃破数） */
        public const int RECOMMEND_USER_TOTAL_KILL_TOP = 1;
        
        /** おすすめユーザの分類 : 参戦（参加数／戦争での再會の回数） */
        public const int RECOMMEND_USER_ENTRY_TOP = 2;
        
        /** おすすめユーザの分類 : マックスダメージ（単独砲弾最大ダメージ） */
        public const int RECOMMEND_USER_MAX_DAMAGE = 3;
        
        /** おすすめユーザの分類 : ベストキル（単独戦争中の最大撃破回数） */
        public const int RECOMMEND_USER_AREA_KILL_TOP = 4;
        
        /** おすすめユーザの分類 : フォロー */
        public const int RECOMMEND_USER_FOLLOW = 5;
        
        /** おすすめユーザの分類 : フレンド */
        public const int RECOMMEND_USER_FRIEND = 6;

		/** 初期経験値 */
		public const int DEFAULT_EXP = 10;
		
		/** 初期化最大装備数 */
		public const int DEFAULT_MAX_EQUIP_NUM = 100;

		/** 拡張装備数 */
		public const int EQUIP_UP_NUM = 5;

		/** 従属時の最大装備数 */
		public const int MAX_EQUIP_NUM_LIMIT = 300;

    }

    /** ランキング定数 */
    public class RANKING {
        /** ボスの種類：ノーマル */
        public const int BOSS_KIND_NORMAL = 1;
        /** ボスの種類：スーパー */
        public const int BOSS_KIND_SUPER = 2;
        
        /** ランキングの種類：ノーマル */
        public const int RANKING_KIND_SOLO = 1;
        
        /** 集計単位 : 撃破数 */
        public const int COLLECT_KIND_DEFEAT = 1;
        /** 集計単位 : 獲得ポイント */
        public const int COLLECT_KIND_POINT = 2;
        /** 集計単位 : 総ダメージ */
        public const int COLLECT_KIND_DAMAGE = 3;
        
        /** 報酬種別 : アイテム */
        public const int REWARD_KIND_ITEM = 1;
        /** 報酬種別 : 武器 */
        public const int REWARD_KIND_EQUIP = 2;
        /** 報酬種別 : 称号 */
        public const int REWARD_KIND_TITLE = 3;
        /**現在のランキング */
		public const int CURRENT_RANKING = 1;
		/**前回のランキング */
		public const int PREVIOUS_RANKING = 2;
    }
    
    /** メダル定数 */
    public class MEDAL {
        /** 当選品種別 : アイテム */
        public const int KIND_ITEM = 1;
        /** 当選品種別 : 武器 */
        public const int KIND_EQUIP = 2;
        /** 当選品種別 : アバター */
        public const int KIND_AVATAR = 5;
        /** 当選品種別 : スタンプ */
        public const int KIND_STAMP = 6;
        /** 当選品種別 : アーマメント */
        public const int KIND_WEAPON = 7;
    }

	/** スキル定数 */
	public class SKILL {
		# region スキルカテゴリー種類

		/** スキルカテゴリー種類：攻撃 */
		public const int KIND_ATTACK = 1;
		/** スキルカテゴリー種類：連続攻撃 */
		public const int KIND_CONTINUOUS_ATTACK = 2;
		/** スキルカテゴリー種類：会心 */
		public const int KIND_CRITICAL = 3;
		/** スキルカテゴリー種類：吸収 */
		public const int KIND_ABSORPTION = 4;
		/** スキルカテゴリー種類：防御 */
		public const int KIND_DEFENSE_UP = 5;
		/** スキルカテゴリー種類：盾バフ */
		public const int KIND_SHIELD = 6;
		/** スキルカテゴリー種類：回復バフ */
		public const int KIND_BUFF_RECOVERY = 8;
		/** スキルカテゴリー種類：防御無視 */
		public const int KIND_GUARD_BREAK = 9;
		/** スキルカテゴリー種類：根性 */
		public const int KIND_GUTS = 10;
		/** スキルカテゴリー種類：死力の力 */
		public const int KIND_DESPERATE = 11;
		/** スキルカテゴリー種類：カウンター */
		public const int KIND_COUNTER = 12;
		/** スキルカテゴリー種類：一閃 */
		public const int KIND_IAI = 13;
		/** スキルカテゴリー種類：異常防止 */
		public const int KIND_PREVENTION_BUFF = 14;
		/** スキルカテゴリー種類：バーサーク */
		public const int KIND_BERSERK = 15;
		/** スキルカテゴリー種類：全体攻撃力 */
		public const int KIND_ATTACK_UP = 16;
		/** スキルカテゴリー種類：全体会心 */
		public const int KIND_CRITICAL_UP = 17;
		/** スキルカテゴリー種類：全体テンション */
		public const int KIND_TENSION_UP = 18;
		/** スキルカテゴリー種類：ＨＰ回復 */
		public const int KIND_HP_RECOVERY = 19;
		/** スキルカテゴリー種類：属性別攻撃力 */
		public const int KIND_ATTRIBUTE_ATTACK = 20;
		/** スキルカテゴリー種類：お報母報 */
		public const int KIND_SPRITS = 24;
		/** スキルカテゴリー種類：支援遠距離攻撃 */
		public const int KIND_SUPPORT = 31;
		
		/** スキル範囲：自分 */
		public const int RANGE_MYSELF = 1;
		/** スキル範囲：他人 */
		public const int RANGE_OTHERS = 2;
		/** スキル範囲：パーティ */
		public const int RANGE_PARTY = 3;
		
		#endregion
	}

	/** 招待定数 */
	public class INVITE {
		/** 招待で入手できるストーン */
		public const int INVITE_GET_STONE_NUM = 300;
		/** 招待された時に入手できるストーン */
		public const int INVITED_GET_STONE_NUM = 200;
		/** ストーン入手上限に超えて招待をして入手できるストーン */
		public const int INVITE_GET_STONE_NUM_LIMIT_OVER= 100;
		/** 招待を行える数 */
		public const int INVITE_LIMIT_MAX = 30;
		/** 招待を行える際の最大プレイヤーレベル（このレベルを超えたプレイヤーは行えない）*/
		public const int INVITE_LEVEL_MAX = 20;
		/** ストーンが上限を超えている時の招待を受けられる数 */
		public const int STONE_LIMIT_REGIST = 5;
		/** 招待コード文字列の長さ */
		public const int INVITE_CODE_LENGTH = 6;
		/** 招待報酬を受け取るためのレベル */
		public const int INVITE_REWARD_LEVEL = 20;
		/** 招待報酬を受け取るためのレベル */
		public const int INVITE_LEVELUP_REWARD= 1000;

		/** エラー：エラーなし*/
		public const int ERROR_NONE = 0;
		/** エラー：送られてきたプレイヤーＩＤはユーザ情報にない */
		public const int ERROR_INVALID_PLAYER_ID = 1;
		/** エラー：自分のプレイヤーＩＤだったので登録できない */
		public const int ERROR_SELF_PLAYER_ID= 2;
		/** エラー：招待できる期間は過ぎた */
		public const int ERROR_PLAYER_LEVEL_OVER= 3;
		/** エラー：招待する人はすでに招待コードを登録済み */
		public const int ERROR_CODE_REGISTED= 4;
		/** エラー：すでに他人の招待報酬を受け取りすぎた */
		public const int ERROR_INVITE_NUM_OVER= 5;
    }

    /** 条件クリアミッション定数（大分類：一回限りのミッション（初心者ミッション/一週間リワード/永続イベントミッション/時限イベントミッション） */
    public class MISSION {
        /** 報酬受け取りステータス：未受け取り */
        public const int RECEIVE_STATUS_STILL = 0;
        /** 報酬受け取りステータス：ミッション開始日以降／報酬受け取り済み */
        public const int RECEIVE_STATUS_ALREADY = 1;
        /** 報酬受け取りステータス：ミッション開始日以降／報酬未受け取り */
        public const int RECEIVE_STATUS_RETRY = 2;
        /** タブカテゴリ：常時開催ミッション */
        public const int TAB_CATEGORY_ALLWAYS = 1;
        /** タブカテゴリ：イベントミッション */
        public const int TAB_CATEGORY_EVENT = 2;
        /** 状態：対象外 */
        public const int STATUS_NONE = 0;
        /** 状態：クリア済み／未受け取り */
        public const int STATUS_CLEAR = 1;
        /** 状態：受け取り済み／クリア済み／未受け取り*/
        public const int STATUS_RECEIVE = 2;
        /** イコンマスタ：非表示 */
        public const int ICON_ID_INVISIBLE = 0;
        /** イコンマスタ：初心者ミッション */
        public const int ICON_ID_NOVICE = 1;
        /** イコンマスタ：戦場ミッション */
        public const int ICON_ID_BATTLE = 2;
        /** イコンマスタ：永続イベントミッション */
        public const int ICON_ID_LIMITED = 3;
        /** イコンマスタ：時限イベントミッション */
        public const int ICON_ID_DAILY = 4;
        
        /** 報酬品種別 : アイテム */
        public const int REWARD_KIND_ITEM = 1;
        /** 報酬品種別 : 武器 */
        public const int REWARD_KIND_EQUIP = 2;
        /** 報酬品種別 : ガチャ*/
        public const int REWARD_KIND_GACHA = 4;
    }

    /** 課金定数 */
    public class BILLING {
        /** 年齢区分 : 不明 */
        public const int AGE_UNKNOWN = 0;
        /** 年齢区分 : １５歳未満 */
        public const int AGE_U15 = 1;
        /** 年齢区分 : １５歳以上１８歳未満 */
        public const int AGE_U18 = 2;
        /** 年齢区分 : １８歳以上 */
        public const int AGE_O18 = 3;
        
        /** 購入ストーン上限 : 月間上限10000円 */
        public const int LIMIT_U15 = 5000;
        /** 購入ストーン上限 : 月間上限20000円 */
        public const int LIMIT_U18 = 10000;
        /** 購入ストーン上限 : 制限なし */
        public const int LIMIT_O18 = 0;
        
        /** 戦闘中に石を使って戦闘を続けた際の消費数 */
        public const int CONTINUE_STONE_NUM = 100;
        
        /** 体力回復で消費するストーン数 */
        public const int STAMINA_RECOVER_NUM = 100;
    }

    /** データ定数 */
    public class DATA {
        /** データ管理区分：アセットバンドル */
        public const int FILE_TYPE_ASSET_BUNDLE = 1;
    }
	
	
	/** 戦争定数 */
	public class WAR {
		/** 指定範囲の戦時演出を再生できるSTATUS */
		public const int AREA_STATUS_10 = 10;
		/** 指定範囲の戦時演出を再生できるSTATUS */
		public const int AREA_STATUS_20 = 20;
		/** 指定範囲の戦時演出を再生できるSTATUS */
		public const int AREA_STATUS_30 = 30;
		/** 指定範囲の戦時演出を再生できるSTATUS */
		public const int AREA_STATUS_40 = 40;
		/** 指定範囲の戦時演出を再生できるSTATUS */
		public const int AREA_STATUS_50 = 50;
	}
	
	/** フォロー定数 */
	public class FOLLOW {
		/** フォロー状態：無 */
		public const int STATUS_REMOVE = 0;
		/** フォロー状態：フォロー中 */
		public const int STATUS_FOLLOW = 1;
		/** フォロー状態：フォロワー */
		public const int STATUS_FOLLOWER = 2;
		/** フォロー状態：相互フォロー */
		public const int STATUS_FOLLOW_EACH_OTHER = 3;
		
		/** ボーナス種類：HP */
		public const int BONUS_KIND_HP = 1;
		/** ボーナス種類：武器装備枠 */
		public const int BONUS_KIND_ARMS = 2;
		/** ボーナス種類：防具装備枠 */
		public const int BONUS_KIND_PROTECTOR = 3;
		/** ボーナス種類：体力 */
		public const int BONUS_KIND_STAMINA = 4;
		
		/** フォロー上限 */
		public const int MAX_FOLLOW_NUM = 10;

		/** 被フォロー上限 */
		public const int MAX_FOLLOWER_NUM = 1000;
		
		/** フォロワー解除できるまでの日数 */
		public const int FOLLOWER_REMOVEABLE_DAYS = 7;
		
		/** エラー：フォロワー上限オーバー */
		public const int ERROR_FOLLOWER_OVER = 1;
		/** エラー：すでにフォロー済みです */
		public const int ERROR_ALREADY_FOLLOW = 2;
		/** エラー：すでに解除済みです */
		public const int ERROR_ALREADY_REMOVE = 3;
		/** エラー：フォロー上限オーバー */
		public const int ERROR_FOLLOW_OVER = 4;
		/** エラー：解除不可です */
		public const int ERROR_NOT_REMOVE = 5;
		
		/** フォロー可能になるユーザレベル */
		public const int FOLLOW_UNLOCK_LEVEL = 5;
	}
	
	/** 称号定数 */
	public class TITLE {
		/** 称号種類：勇者 */
		public const int KIND_HERO = 1;
		/** 称号種類：撃破 */
		public const int KIND_KILLER = 2;
	}

	/** マイページ定数 */
	public class MYPAGE {
		/** 演出種別:戦争開始 */
		public const int EFFECT_WAR_START = 1;
		/** 演出種別:決戦開始 */
		public const int EFFECT_FINAL_WAR_START = 2;
		/** 演出種別:戦争勝利 */
		public const int EFFECT_WAR_WIN = 3;
		/** 演出種別:戦争敗北 */
		public const int EFFECT_WAR_LOSE = 4;
	}

	/** キャンペーン定数 */
	public class CAMPAIGN{
		/** BOOST時間帯種別:無 */
		public const int BOOST_KIND_NONE = 0;
		/** BOOST時間帯種別:希少ボスイベントBOOST時間 */
		public const int BOOST_KIND_RARE_BOSS = 1;
		/** BOOST時間帯種別:BP2倍BOOST時間 */
		public const int BOOST_KIND_POINT_UP = 2;
		/** BOOST時間帯種別:ボス侵攻BOOST時間 */
		public const int BOOST_KIND_BOSS_INVASION = 3;
		/** BOOST時間帯種別:ボス消滅BOOST時間 */
		public const int BOOST_KIND_BOSS_EXPULSION = 4;
		/** BOOST時間帯種別:最終決戦BOOST時間 */
		public const int BOOST_KIND_FINAL_WAR = 5;
		/** BOOST時間帯種別:スタミナ無限BOOST時間 */
		public const int BOOST_KIND_STAMINA_INFINITY = 6;
		
		/** 期間区分:無 */
		public const int CAMPAIGN_KIND_NONE = 0;
		/** 期間区分:獲得経験値UP */
		public const int CAMPAIGN_KIND_GET_EXP_UP = 1;
		/** 期間区分:強化pt獲得量UP */
		public const int CAMPAIGN_KIND_GET_REINFORCE_POINT_UP = 2;
		/** 期間区分:錬成pt消費量DOWN */
		public const int CAMPAIGN_KIND_USE_REINFORCE_POINT_DOWN = 3;
		/** 期間区分:武器売却/売却量UP */
		public const int CAMPAIGN_KIND_SELL_REINFORCE_POINT_UP = 4;
		/** 期間区分:強化素材入手量UP */
		public const int CAMPAIGN_KIND_GET_REINFORCE_ITEM_UP = 5;
		/** 期間区分:希少ボスイベント開催 */
		public const int CAMPAIGN_KIND_BOSS_EVENT = 6;
		/** 期間区分:希少ボスイベントBP獲得量UP */
		public const int CAMPAIGN_KIND_BOSS_EVENT_POINT_UP = 7;
		/** 期間区分:希少ボスイベント限定武器の入手UP */
		public const int CAMPAIGN_KIND_BOSS_EVENT_ARMS_UP = 8;
		
		/** 毎週区分:無 */
		public const int CAMPAIGN_REPEAT_TYPE_NONE = 0;
		/** 毎週区分:日曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_SUNDAY = 1;
		/** 毎週区分:月曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_MONDAY = 2;
		/** 毎週区分:火曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_TUESDAY = 3;
		/** 毎週区分:水曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_WEDNESDAY = 4;
		/** 毎週区分:木曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_THURSDAY = 5;
		/** 毎週区分:金曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_FRIDAY = 6;
		/** 毎週区分:土曜日 */
		public const int CAMPAIGN_REPEAT_TYPE_SATURDAY = 7;
	}

    /** チュートリアル定数 */
    public class TUTORIAL {
        /** チュートリアルステップ：ゲーム開始 */
        public const int TUTORIAL_STEP_START = 1000;
        /** チュートリアルステップ：名前入力 */
        public const int TUTORIAL_STEP_NAME = 1001;

        /** チュートリアルステップ：なんちゃってバトル１待ち */
        public const int TUTORIAL_STEP_BATTLE1_START = 1100;
        /** チュートリアルステップ：なんちゃってバトル１一回終わったとこ */
        public const int TUTORIAL_STEP_BATTLE1_TUNEEND1 = 1101;
        /** チュートリアルステップ：なんちゃってバトル１二回終わったとこ */
        public const int TUTORIAL_STEP_BATTLE1_TUNEEND2 = 1102;
        /** チュートリアルステップ：なんちゃってバトル１三回終わったとこ */
        public const int TUTORIAL_STEP_BATTLE1_TUNEEND3 = 1103;
        /** チュートリアルステップ：なんちゃってバトル１終わり */
        public const int TUTORIAL_STEP_BATTLE1_END = 1104;

        /** チュートリアルステップ：メインメニュー表示後 */
        public const int TUTORIAL_STEP_MAIN_MENU = 1200;

        /** チュートリアルステップ：バトルセレクト表示後 */
        public const int TUTORIAL_STEP_BATTLE_SELECT = 1201;

        /** チュートリアルステップ：なんちゃってバトル２待ち */
        public const int TUTORIAL_STEP_BATTLE2_START = 1300;
        /** チュートリアルステップ：なんちゃってバトル２一回終わったとこ */
        public const int TUTORIAL_STEP_BATTLE2_TUNEEND1 = 1301;
        /** チュートリアルステップ：なんちゃってバトル２終わり（戦闘報酬情報待ち） */
        public const int TUTORIAL_STEP_BATTLE2_END = 1302;
        /** チュートリアルステップ：フレンド申請待ち */
        public const int TUTORIAL_STEP_FRIEND_REQUEST = 1303;

        /** チュートリアルステップ：チュートリアル終了 */
        public const int TUTORIAL_STEP_END = 1400;

        /** チュートリアルステップ：終わっている */
        public const int TUTORIAL_STEP_OVER = 1500;

		/** チュートリアルフラグ */
        /** 装備したことがあるフラグ */
        public const int TUTORIAL_FLAG_EQUIP = 1;
        /** 錬成したことがあるフラグ */
        public const int TUTORIAL_FLAG_REINFORCE = 2;
        /** 進化したことがあるフラグ */
        public const int TUTORIAL_FLAG_EVOLUTION = 4;
        /** フォローしたことがあるフラグ */
        public const int TUTORIAL_FLAG_FOLLOW = 8;
		/**　戦争したことがあるフラグ　*/
		public const int TUTORIAL_FLAG_WAR = 16;
		/** あの火の山以下略にいったことあるフラグ */
		public const int TUTORIAL_FLAG_LAST_WAR = 32;
		/** ガチャをしたことあるフラグ（突入完了ポップアップでガチャ回すか聞くか聞かないかの判断に使う） */
		public const int TUTORIAL_FLAG_GACHA = 64;
        

        /** チュートリアルバトル種別 */
        public const int TUTORIAL_BATTLE_KIND = 1;
        /** チュートリアルバトルエリア */
        public const int TUTORIAL_BATTLE_AREA = 1;
        /** チュートリアル戦闘用ダミーエリア（backgrundの情報確認用↑と似てるので間違えないようにね） */
        public const int TUTORIAL_MOCK_BLUE_AREA = 2;
        /** チュートリアル強化ダミーエリア（backgrundの情報確認用↑と似てるので間違えないようにね） */
        public const int TUTORIAL_MOCK_YELLOW_AREA = 3;
        /** チュートリアルボスID */
        public const int TUTORIAL_BOSS_ID = 1;
        /** チュートリアル報酬アイテム種別 */
        public const int TUTORIAL_INSENTIVE_TYPE = 1;
        /** チュートリアル報酬アイテムID */
        public const int TUTORIAL_INSENTIVE_ID = 1;
        /** チュートリアル報酬数 */
        public const int TUTORIAL_INSENTIVE_NUM = 5;
    }
    
    /** シリアルコード定数 */
    public class SERIAL {
        /** 毎週区分:固有 */
        public const int SERIAL_KIND_UNIQUE = 1;
        /** 毎週区分:固定 */
        public const int SERIAL_KIND_FIX = 2;
        /** 使用可能なシリアルが１度のみの場合 */
        public const int INPUT_KIND_INSTANT = 1;
        /** 使用可能なシリアルが繰り返し使える場合 */
        public const int INPUT_KIND_REPEAT = 2;
        /** ステータス：無 */
        public const int STATUS_NONE = 0;
        /** ステータス：入力済み */
        public const int STATUS_INPUT = 1;
        /** ハングアップしない OK の意味 */
        public const int INPUT_SUCCESS = 0;
        /** エラー：シリアルコードが指定されていない */
        public const int ERROR_MISSING_SERIAL = 101;
        /** エラー：シリアルコードが半角英数字ではない */
        public const int ERROR_DIGIT = 102;
        /** エラー：最大入力数を上回っている  */
        public const int ERROR_INPUT_FULL = 103;
        /** エラー：入力ロックされている */
        public const int ERROR_INPUT_LOCKED = 104;
        /** エラー：有効なシリアルではない　*/
        public const int ERROR_INPUT_INVALID = 105;
        /** エラー：既に入力されてあ */
        public const int ERROR_INPUT_ENTERED = 106;
    }
    
    /** デバッグ定数 */
    public class DEBUG {
        /** 未指定 */
        public const int DEBUG_NONE = 0;
        /** デバッグオン */
        public const int DEBUG_ON = 1;
        /** デバッグオフ */
        public const int DEBUG_OFF = 2;
    }

	/** アカウント定数 */
	public class ACCOUNT {
		/** アカウントエラー：エラーなし */ 
		public const int ERROR_NONE = 0;
		/** アカウントエラー：ユーザアカウント更新失敗 */ 
		public const int ERROR_USER_ACCOUNT_UPDATE_FAILED = 1;
		/** アカウントエラー：ユーザアカウント叩いてない */ 
		public const int ERROR_USER_ACCOUNT_NOT_EXIST = 2;
		/** アカウントエラー：パスワード変更されてない */ 
		public const int ERROR_PASSWORD_NOT_CHANGED = 3;
		
		/** 機種変更エラー：未認証 */ 
		public const int ERROR_ACCOUNT_UNAUTHORIZED = 1;
		/** 機種変更エラー：BAN */ 
		public const int ERROR_ACCOUNT_IS_BAN = 2;
		/** 機種変更エラー：アカウント機種変更回数超過 */ 
		public const int ERROR_ACCOUNT_TRANSIT_NUM_OVER = 3;
		/** 機種変更エラー：機種変更失敗 */ 
		public const int ERROR_ACCOUNT_TRANSIT_FAILED = 4;
	}

	/** バナー定数 */
	public class BANNER {
		/** バナータイプ：ホーム */
		public const int BANNER_TYPE_HOME = 1;
		/** バナータイプ：ガチャ */
		public const int BANNER_TYPE_GACHA = 2;
		/** バナータイプ：招待 */
		public const int BANNER_TYPE_INVITE = 3;

		/** 表示タイプ：全部 */
		public const int DISPLAY_TYPE_ALL = 0;
		/** 表示タイプ：iOSのみ */
		public const int DISPLAY_TYPE_IOS = 1;
		/** 表示タイプ：Androidのみ */
		public const int DISPLAY_TYPE_ANDROID = 2;
		/** 表示タイプ：表示なし */
		public const int DISPLAY_TYPE_NONE = 3;

		/** リピートタイプ:無 */
		public const int REPEAT_TYPE_NONE = 0;
		/** リピートタイプ:日曜日 */
		public const int REPEAT_TYPE_SUNDAY = 1;
		/** リピートタイプ:月曜日 */
		public const int REPEAT_TYPE_MONDAY = 2;
		/** リピートタイプ:火曜日 */
		public const int REPEAT_TYPE_TUESDAY = 3;
		/** リピートタイプ:水曜日 */
		public const int REPEAT_TYPE_WEDNESDAY = 4;
		/** リピートタイプ:木曜日 */
		public const int REPEAT_TYPE_THURSDAY = 5;
		/** リピートタイプ:金曜日 */
		public const int REPEAT_TYPE_FRIDAY = 6;
		/** リピートタイプ:土曜日 */
		public const int REPEAT_TYPE_SATURDAY = 7;
		
	}
}
