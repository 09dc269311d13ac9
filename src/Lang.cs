/*
 * Looks up localized strings from a LangData asset, loading a default asset from Resources on
 * first use when none was set. Typed lookups turn a Category and an enum value into array
 * positions, categories[category].str[id], so each nested enum's member order must match the
 * string order in the asset's matching category. Name lookups go through dictionaries that the
 * ready property builds lazily from each category's name and its parallel label and str arrays.
 * SetLangData swaps the asset and clears those dictionaries so the next ready call rebuilds them.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Lang {
	/// <summary>
	/// Resources path of the fallback asset, tried whenever no asset is held. A failed load leaves
	/// the field null, and the next lookup tries again.
	/// </summary>
	private const string kDefaultAssetPath = "Settings/LangData_jp";

	private static LangData m_langData;

	// labeling lookup
	private static Dictionary<string,Dictionary<string,string>> m_langDataList;
	/// <summary>
	/// The dictionary is created once here. SetLangData and ready only clear and refill it.
	/// </summary>
	static Lang() {
		m_langDataList = new Dictionary<string,Dictionary<string,string>>();
	}

	/// <summary>
	/// Clearing here matters because ready rebuilds only when the dictionary is empty, so labels
	/// from the previous asset would otherwise stay. Passing null makes the next lookup load the
	/// default asset.
	/// </summary>
	public static void SetLangData(LangData langData) {
		m_langData = langData;
		m_langDataList.Clear();
	}

	/// <summary>
	/// Indexes by position, not by name: Category.Battle is 3 and Battle.GameOver is 6, so
	/// Get(Battle.GameOver) returns categories[3].str[6]. An id past the end of str, or an asset
	/// with too few categories, throws IndexOutOfRangeException.
	/// </summary>
	public static string Get(Category category, int id) {
		// if load failed.
		if (m_langData == null)
		{
			m_langData = Resources.Load(kDefaultAssetPath,typeof(LangData)) as LangData;
		}
		
		// Returns an empty string only when no asset could be loaded.
		return (m_langData == null) ? string.Empty : m_langData.categories[(int)category].str[id];
	}

	public static string Get(string category, string label) {
		// ready loads the asset and builds the dictionaries if needed, and returns false when no
		// asset exists.
		if (!ready) return string.Empty;

		Dictionary<string,string> dic;
		string ret;
		// A missing category name or label yields an empty string rather than an exception.
		if (m_langDataList.TryGetValue(category, out dic) && dic.TryGetValue(label, out ret)) return ret;

		return string.Empty;
	}

	/// <summary>
	/// Building happens on the first read after startup or after SetLangData. When the asset has no
	/// categories, the dictionary stays empty, so the empty loop runs again on every read.
	/// </summary>
	public static bool ready {
		get {
			if(m_langData == null) {
				m_langData = Resources.Load(kDefaultAssetPath,typeof(LangData)) as LangData;

				if (m_langData == null) return false;
			}

			if(m_langDataList.Count == 0) {
				// initialize dictionary
				foreach (LangData.Category cat in m_langData.categories) {
					Dictionary<string,string> labelHash = new Dictionary<string,string>();

					int i = 0;
					foreach (string text in cat.str) {
						// label and str are parallel arrays, and str[i] is stored under label[i].
						// A label array shorter than str throws IndexOutOfRangeException, and a
						// repeated label within one category makes Add throw ArgumentException.
						labelHash.Add(cat.label[i], text);
						i++;
					}

					// Category names must be unique across the asset, because a repeated name
					// makes Add throw as well.
					m_langDataList.Add(cat.name, labelHash);
				}
			}

			return true;
		}
	}





	/// <summary>
	/// Declaration order sets the index into LangData.categories, from System at 0 to Error at 30.
	/// The asset's categories must therefore appear in this order, and a new category belongs at
	/// the end unless the asset is reordered to match.
	/// </summary>
	public enum Category { System, Rarity, Chat, Battle, Result, Download, Home, User, Profile, Yell, Equip, EquipEvolution, Guild, Gacha, Shop, BattleSelect, Friend, Follow, Invite, Medal, Present, Mission, Ranking, Character, SerialCode, Marquee, Campaign, Help, Option, Purchase, Error, }

	// wrapper methods
	public static string Get(System id) { return Get(Category.System, (int)id); }
	/// <summary>
	/// Fills {0}, {1} and so on in the looked-up string from args. A placeholder beyond args.Length
	/// throws FormatException, and an empty lookup result formats to an empty string.
	/// </summary>
	public static string Format(System id, params object[] args) { return string.Format(Get(Category.System, (int)id), args); }
	/// <summary>
	/// Inside Lang this nested enum hides the System namespace, so framework types referenced here
	/// need global::System. Members index categories[0].str: for example, Loading is 5 and
	/// DateTimeFormat is 7.
	/// </summary>
	public enum System { TimeLimitDays, TimeLimitHours, TimeLimitMinutes, TimeLimitSeconds, TimeLimitOver, Loading, UnknownUserName, DateTimeFormat, MonthDayFormat, HourMinutesFormat, Making, MultiNum, Maintenance, DefaultYesNoPopupTitle, DefaultCheckPopupTitle, }


	// wrapper methods
	public static string Get(Rarity id) { return Get(Category.Rarity, (int)id); }
	public static string Format(Rarity id, params object[] args) { return string.Format(Get(Category.Rarity, (int)id), args); }
	/// <summary>
	/// N, R and SR read categories[1].str[0], [1] and [2].
	/// </summary>
	public enum Rarity { N, R, SR, }


	// wrapper methods
	public static string Get(Chat id) { return Get(Category.Chat, (int)id); }
	public static string Format(Chat id, params object[] args) { return string.Format(Get(Category.Chat, (int)id), args); }
	/// <summary>
	/// Category.Chat is 2, so these members read categories[2].str[0] through [2].
	/// </summary>
	public enum Chat { Admission, Exit, CreateRoom, }


	// wrapper methods
	public static string Get(Battle id) { return Get(Category.Battle, (int)id); }
	public static string Format(Battle id, params object[] args) { return string.Format(Get(Category.Battle, (int)id), args); }
	/// <summary>
	/// Indices follow declaration order, not the digits in member names: BossHealth39 is 19 and
	/// EndAction is 20, both read from categories[3].str. Inserting a member in the middle shifts
	/// every later index.
	/// </summary>
	public enum Battle { ReviveTitle, Revive, ReviveConfirmTitle, ReviveConfirm, ReviveNoStone, ReviveNoContinueNum, GameOver, BossMode01, BossMode02, BossMode03, BossMode04, BossHealth01, BossHealth02, BossHealth03, BossHealth04, BossHealth05, BossHealth06, BossHealth07, BossHealth08, BossHealth39, EndAction, TensionUP01, TensionUP02, TensionUP03, TensionUP04, TensionUP05, PlayerJoin, playerSecession, SetWeapon, EffectWeapon01, EffectWeapon02, EffectWeapon03, EffectWeapon04, EffectWeapon05, EffectWeapon06, PartsBreak, VitalPartsBreak, BossDownSoon, BossDown, OtherName, PlayerTurnEndNotice, ChanceTurnEndNotice, BossParalysis, BossConfuse, BattleTimeOut, BattleIntrusion, BattleAlreadyFinish, BattleReturnRoomTitle, BattleReturnRoomBody, BattleSyncWait, BattleStartPreparation, BattleTurnPreparation, BattleCannotFight, BattleRevive, BattleBuff026, BattleTutorialTitle, BattleTutorialBody, BattleReconnectPreparation, BattleReconnectWait, }


	// wrapper methods
	public static string Get(Result id) { return Get(Category.Result, (int)id); }
	public static string Format(Result id, params object[] args) { return string.Format(Get(Category.Result, (int)id), args); }
	/// <summary>
	/// Category.Result is 4, so UnlockBoss reads categories[4].str[4].
	/// </summary>
	public enum Result { LevelupTitle, Levelup, StaminaFullTitle, StaminaFull, UnlockBoss, }


	// wrapper methods
	public static string Get(Download id) { return Get(Category.Download, (int)id); }
	public static string Format(Download id, params object[] args) { return string.Format(Get(Category.Download, (int)id), args); }
	/// <summary>
	/// The single member reads categories[5].str[0].
	/// </summary>
	public enum Download { CancelConfirm, }


	// wrapper methods
	public static string Get(Home id) { return Get(Category.Home, (int)id); }
	public static string Format(Home id, params object[] args) { return string.Format(Get(Category.Home, (int)id), args); }
	/// <summary>
	/// Category.Home is 6, and FollowBonusMsg, the last member, is 14, so that category's str needs
	/// at least 15 entries.
	/// </summary>
	public enum Home { BackPopupTitle, QuitApplication, BackToTop, WeaponLevelMax, LackWorker, WeaponBuildTimeDHMS, WeaponBuildTimeHMS, WeaponBuildTimeMS, WeaponBuildTimeS, PresentLimit, RecoveryTimeHMS, RecoveryTimeMS, RecoveryTimeS, FollowBonus, FollowBonusMsg, }


	// wrapper methods
	public static string Get(User id) { return Get(Category.User, (int)id); }
	public static string Format(User id, params object[] args) { return string.Format(Get(Category.User, (int)id), args); }
	/// <summary>
	/// Members with the same name in different enums map to different slots:
	/// User.ERROR_USE_STONE_NONE reads categories[7].str[6], while
	/// BattleSelect.ERROR_USE_STONE_NONE reads categories[15].str[14].
	/// </summary>
	public enum User { RECOMMEND_USER_TOTAL_KILL_TOP, RECOMMEND_USER_ENTRY_TOP, RECOMMEND_USER_MAX_DAMAGE, RECOMMEND_USER_AREA_KILL_TOP, RECOMMEND_USER_FOLLOW, RECOMMEND_USER_FRIEND, ERROR_USE_STONE_NONE, ERROR_ALREADY_STAMINA_MAX, }


	// wrapper methods
	public static string Get(Profile id) { return Get(Category.Profile, (int)id); }
	public static string Format(Profile id, params object[] args) { return string.Format(Get(Category.Profile, (int)id), args); }
	/// <summary>
	/// Category.Profile is 8, with members at indices 0 to 2.
	/// </summary>
	public enum Profile { RequestFriend, CancelFriend, RevokeFriend, }


	// wrapper methods
	public static string Get(Yell id) { return Get(Category.Yell, (int)id); }
	public static string Format(Yell id, params object[] args) { return string.Format(Get(Category.Yell, (int)id), args); }
	/// <summary>
	/// Category.Yell is 9. Title here is index 0, separate from SerialCode.Title at
	/// categories[24].str[0].
	/// </summary>
	public enum Yell { Title, SendSuccess, CommentDefault, ErrorEmpty, }


	// wrapper methods
	public static string Get(Equip id) { return Get(Category.Equip, (int)id); }
	public static string Format(Equip id, params object[] args) { return string.Format(Get(Category.Equip, (int)id), args); }
	/// <summary>
	/// Category.Equip is 10, and the asset's string list for it must follow this member order
	/// exactly.
	/// </summary>
	public enum Equip { SellTitle, SellConfirm, SellConfirmRareTxt, SellConfirmLvTxt, SellConfirm2, SetNameEdit, ReinforceTitle, ReinforceAnnounce1, ReinforceAnnounce2, ReinforceConfirm, ReinforceRemainderLv, ReinforceSuccess, EvolutionTitle, EvolutionConfirm, EvolutionSuccess, EvolutionLimit, SkillNameNone, AnnounceList1, LimitPopupTitle, LimitPopupMsgNormal, LimitPopupMsgShop, ExtendEquipEndTitle, ExtendEquipEndMsg, ExtendEquipEndLimitMsg, StrongSortTitle, StrongSortSuccess, NormalTitle, EquipTitle, CostOverTitle, EmptyMsgEquip, EmptyMsgSort, ErrorNone, ErrorLevelMax, ErrorEquiped, ErrorFavorite, ErrorStyled, ErrorCantEvolute1, ErrorCantEvolute2, ErrorCantEvolute3, ErrorCostOver, ErrorStrongSort, ErrorStrongSortAttri, ErrorSellMax, ErrorSetEquipNum, ErrorSetEquipType, ErrorSetEquipOver, }


	// wrapper methods
	public static string Get(EquipEvolution id) { return Get(Category.EquipEvolution, (int)id); }
	public static string Format(EquipEvolution id, params object[] args) { return string.Format(Get(Category.EquipEvolution, (int)id), args); }
	/// <summary>
	/// This enum has no members, so its wrappers only accept cast integers such as
	/// (EquipEvolution)0, which reads categories[11].str[0].
	/// </summary>
	public enum EquipEvolution { }


	// wrapper methods
	public static string Get(Guild id) { return Get(Category.Guild, (int)id); }
	public static string Format(Guild id, params object[] args) { return string.Format(Get(Category.Guild, (int)id), args); }
	/// <summary>
	/// Category.Guild is 12, so these two members read categories[12].str[0] and [1].
	/// </summary>
	public enum Guild { DepositWorker, BorrowWorker, }


	// wrapper methods
	public static string Get(Gacha id) { return Get(Category.Gacha, (int)id); }
	public static string Format(Gacha id, params object[] args) { return string.Format(Get(Category.Gacha, (int)id), args); }
	/// <summary>
	/// Category.Gacha is 13, and its members read categories[13].str in declaration order.
	/// </summary>
	public enum Gacha { Confirm, NotEnough, ToShopMsg, SkitGachaStoneTitle, SkitGachaStoneMsg, }


	// wrapper methods
	public static string Get(Shop id) { return Get(Category.Shop, (int)id); }
	public static string Format(Shop id, params object[] args) { return string.Format(Get(Category.Shop, (int)id), args); }
	/// <summary>
	/// Category.Shop is 14, and its members read categories[14].str in declaration order.
	/// </summary>
	public enum Shop { Message, Price, StaminaTitle, StaminaMsg, ExtendEquipTitle, ExtendEquipMsg1, ExtendEquipMsg2, ErrorSTMax, AgeVerifyTitle, AgeVerifyU15, AgeVerifyU18, AgeVerifyO18, }


	// wrapper methods
	public static string Get(BattleSelect id) { return Get(Category.BattleSelect, (int)id); }
	public static string Format(BattleSelect id, params object[] args) { return string.Format(Get(Category.BattleSelect, (int)id), args); }
	/// <summary>
	/// Category.BattleSelect is 15, and AboutWarTitle is its last index, 18.
	/// </summary>
	public enum BattleSelect { Timeout, NotEnoughStamina, NotEnoughStone, RemoveMatch, StaminaTitle, StaminaMsg, RecoveryStamina, ERROR_MATCH_JOIN_OVER, ERROR_MATCH_NOTNUMBER_PASS, ERROR_MATCH_ALREADY_HELP, ERROR_BATTLE_ALREADY_END, ERROR_BATTLE_DEFEAT, ERROR_BATTLE_FAILED, ERROR_MATCH_NOTSTAMINA, ERROR_USE_STONE_NONE, ERROR_MATCH_NOTJOIN_FINAL, ERROR_MATCH_NOTJOIN_HP, ERROR_BATTLE_FINAL_WAR_END, AboutWarTitle, }


	// wrapper methods
	public static string Get(Friend id) { return Get(Category.Friend, (int)id); }
	public static string Format(Friend id, params object[] args) { return string.Format(Get(Category.Friend, (int)id), args); }
	/// <summary>
	/// Category.Friend is 16, and its members read categories[16].str in declaration order.
	/// </summary>
	public enum Friend { SearchTitle, NotFound, RequestConfirm, RequestApproval, RequestReject, ConnectFriendRoom, YellDeleteTitle, YellDeleteConfirm, InviteConfirm, LeaveConfirm, EmptyMsgFriend, EmptyMsgSearch, EmptyMsgSendRequest, EmptyMsgRecvRequest, ERROR_CHAT_JOIN_MAX, ERROR_ALREADY_REQUEST, ERROR_ALREADY_FRIEND, ERROR_NOTFOUND_USER, ERROR_NOTFOUND_REQUEST, ERROR_MY_OVER_FRIEND, ERROR_TARGET_OVER_FRIEND, }


	// wrapper methods
	public static string Get(Follow id) { return Get(Category.Follow, (int)id); }
	public static string Format(Follow id, params object[] args) { return string.Format(Get(Category.Follow, (int)id), args); }
	/// <summary>
	/// Category.Follow is 17, and its members read categories[17].str in declaration order.
	/// </summary>
	public enum Follow { FollowTitle, FollowTxt, RemoveTitle, RemoveTxt, RemoveFollowerTitle, RemoveFollowerTxt, FollowerBonusTitle, FollowerBonus, FollowerNum, NextFollowerBonus, FollowerBonusEnable, EmptyMsgFollow, EmptyMsgFollower, ERROR_FOLLOWER_OVER, ERROR_ALREADY_FOLLOW, ERROR_ALREADY_REMOVE, ERROR_FOLLOW_OVER, ERROR_NOT_REMOVE, }


	// wrapper methods
	public static string Get(Invite id) { return Get(Category.Invite, (int)id); }
	public static string Format(Invite id, params object[] args) { return string.Format(Get(Category.Invite, (int)id), args); }
	/// <summary>
	/// Category.Invite is 18, and its members read categories[18].str in declaration order.
	/// </summary>
	public enum Invite { InviteTitle, DefaultCode, RegistedCode, LevelLimitOver, MailTitle, MsgBody, Success, EmptyInviteList, ErrorCodeLengthShot, ErrorAppNotFound, ErrorInvalidID, ErrorSelfID, ErrorLevelOver, ErrorRegisted, ErrorInviteNumOver, }


	// wrapper methods
	public static string Get(Medal id) { return Get(Category.Medal, (int)id); }
	public static string Format(Medal id, params object[] args) { return string.Format(Get(Category.Medal, (int)id), args); }
	/// <summary>
	/// Category.Medal is 19. Title here is index 3.
	/// </summary>
	public enum Medal { Exchange, MedalNotEnough, UseMedal, Title, ExchangeSuccess, ExchangeLimit, }


	// wrapper methods
	public static string Get(Present id) { return Get(Category.Present, (int)id); }
	public static string Format(Present id, params object[] args) { return string.Format(Get(Category.Present, (int)id), args); }
	/// <summary>
	/// Category.Present is 20, and its members read categories[20].str[0] through [4].
	/// </summary>
	public enum Present { ConfirmGetAllMessage, ConfirmGetAllTitle1, ConfirmGetAllTitle2, ReceiveableCount, AlertNoPresent, }


	// wrapper methods
	public static string Get(Mission id) { return Get(Category.Mission, (int)id); }
	public static string Format(Mission id, params object[] args) { return string.Format(Get(Category.Mission, (int)id), args); }
	/// <summary>
	/// Category.Mission is 21, and its members read categories[21].str[0] through [5].
	/// </summary>
	public enum Mission { MissionAnnounce, MissionRewardTitle, MissionRewardPresentTxt, MissionRewardDirectTxt, MissionEquipRewardGet, MissionItemRewardGet, }


	// wrapper methods
	public static string Get(Ranking id) { return Get(Category.Ranking, (int)id); }
	public static string Format(Ranking id, params object[] args) { return string.Format(Get(Category.Ranking, (int)id), args); }
	/// <summary>
	/// Category.Ranking is 22. Its DateTimeFormat is index 0 there, separate from
	/// System.DateTimeFormat at categories[0].str[7].
	/// </summary>
	public enum Ranking { DateTimeFormat, Period, Reward, RankingSingle, RankingRange, }


	// wrapper methods
	public static string Get(Character id) { return Get(Category.Character, (int)id); }
	public static string Format(Character id, params object[] args) { return string.Format(Get(Category.Character, (int)id), args); }
	/// <summary>
	/// Category.Character is 23, and its members read categories[23].str[0] through [3].
	/// </summary>
	public enum Character { Narration, ManNaviName, WomanNaviName, PigManName, }


	// wrapper methods
	public static string Get(SerialCode id) { return Get(Category.SerialCode, (int)id); }
	public static string Format(SerialCode id, params object[] args) { return string.Format(Get(Category.SerialCode, (int)id), args); }
	/// <summary>
	/// Category.SerialCode is 24, and its members read categories[24].str in declaration order.
	/// </summary>
	public enum SerialCode { Title, LimitFormat, SuccessLimit, SuccessLimitEnd, SuccessUnlimited, ErrorCPIsEnd, ErrorBadCodeLimit, ErrorBadCodeLimitEnd, ErrorBadCodeUnlimited, ErrorSuccessOver, ErrorInputLocked, ErrorUsed, }


	// wrapper methods
	public static string Get(Marquee id) { return Get(Category.Marquee, (int)id); }
	public static string Format(Marquee id, params object[] args) { return string.Format(Get(Category.Marquee, (int)id), args); }
	/// <summary>
	/// Category.Marquee is 25. The members named Home and Equip are values of this enum and index
	/// categories[25].str, not the Home or Equip categories.
	/// </summary>
	public enum Marquee { Home, Map_Normal, Map_Rare, Map_Boost, Map_LastBattle, BossList, BattleEntry, EquipMenu, Equip, Sell, Reinforce, Evolution, Gacha, CommunityMenu, FrinedList, FrinedSearch, FrinedRequest, FollowFollower, YellList, Chat, SubMenu, Ranking, DamageRanking, Shop, MedalShop, Profile, Information, Present, Mission, Achivement, Album, Invite, SerialCode, PushSetting, PhraseSetting, Option, TakeOver, Help, }


	// wrapper methods
	public static string Get(Campaign id) { return Get(Category.Campaign, (int)id); }
	public static string Format(Campaign id, params object[] args) { return string.Format(Get(Category.Campaign, (int)id), args); }
	/// <summary>
	/// Category.Campaign is 26, and its members read categories[26].str[0] through [7].
	/// </summary>
	public enum Campaign { CAMPAIGN_KIND_GET_EXP_UP, CAMPAIGN_KIND_GET_REINFORCE_POINT_UP, CAMPAIGN_KIND_USE_REINFORCE_POINT_DOWN, CAMPAIGN_KIND_SELL_REINFORCE_POINT_UP, CAMPAIGN_KIND_GET_REINFORCE_ITEM_UP, CAMPAIGN_KIND_BOSS_EVENT, CAMPAIGN_KIND_BOSS_EVENT_POINT_UP, CAMPAIGN_KIND_BOSS_EVENT_ARMS_UP, }


	// wrapper methods
	public static string Get(Help id) { return Get(Category.Help, (int)id); }
	public static string Format(Help id, params object[] args) { return string.Format(Get(Category.Help, (int)id), args); }
	/// <summary>
	/// Category.Help is 27, and its members read categories[27].str[0] through [2].
	/// </summary>
	public enum Help { TokushoTitle, ContensUsePolicyTitle, KStoneUsePolicyTitle, }


	// wrapper methods
	public static string Get(Option id) { return Get(Category.Option, (int)id); }
	public static string Format(Option id, params object[] args) { return string.Format(Get(Category.Option, (int)id), args); }
	/// <summary>
	/// Category.Option is 28, and its members read categories[28].str in declaration order.
	/// </summary>
	public enum Option { TakeOverMsg, SetPasswordTitle, TakeOverTitle, ErrorEmptyID, ErrorWrongID, ErrorEmptyString, ErrorCheckPassword, ErrorBadWordPassword, ErrorUpdateFaild, ErrorAccountNotExist, ErrorNotChangePassword, ErrorInput, ErrorBan, ErrorTakeOverCount, PhraseInitTitle, PhraseInitMessage, }


	// wrapper methods
	public static string Get(Purchase id) { return Get(Category.Purchase, (int)id); }
	public static string Format(Purchase id, params object[] args) { return string.Format(Get(Category.Purchase, (int)id), args); }
	/// <summary>
	/// Category.Purchase is 29, and its members read categories[29].str[0] through [9].
	/// </summary>
	public enum Purchase { PurchaseTitle, ExistsInventory, ConfirmInventory, Error, ErrorOverLimit, ErrorConnectionFail, ErrorCanceled, ErrorPaymentNotAllowed, ErrorHasInventory, ErrorProducts }


	// wrapper methods
	public static string Get(Error id) { return Get(Category.Error, (int)id); }
	public static string Format(Error id, params object[] args) { return string.Format(Get(Category.Error, (int)id), args); }
	/// <summary>
	/// Category.Error is 30. None is index 0 and, like any other member, still reads a string,
	/// categories[30].str[0].
	/// </summary>
	public enum Error { None, Error, InputNGWord, InputNullWord, InputOverWord, AssetBundle, NetNotReachable, NetRespError, NetRespErrorRetry, NetRespErrorSession, NetRespErrorReboot, NetRespErrorMaintenance, NetRespErrorServer, NetRespErrorUpdate, NetRespErrorServiceOff }
}
