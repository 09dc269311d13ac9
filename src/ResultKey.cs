using UnityEngine;

/// <summary>
/// ジョブの結果に含まれるキー
/// </summary>
public class ResultKey
{
	/// <summary>
	/// エラー文字列
	/// </summary>
	public const string Error = "error";
	/// <summary>
	/// リセット文字列
	/// </summary>
	public const string System = "system";
	/// <summary>
	/// SSID
	/// </summary>
	public const string SSID = "ssid";
	/// <summary>
	/// キャッシュクリア
	/// </summary>
	public const string CleanCache = "caching_clean";
	/// <summary>
	/// タイトルへ戻す
	/// </summary>
	public const string ReturnTitle = "return_title";
	/// <summary>
	/// デバイストークン
	/// </summary>
	public const string DeviceToken = "device_token";
	/// <summary>
	/// アセットデータリスト
	/// </summary>
	public const string AssetDataList = "data_list";
	/// <summary>
	/// サーバーURL
	/// </summary>
	public const string ServerURL = "server_url";
	/// <summary>
	/// ユーザートークン
	/// </summary>
	public const string Token = "token";
	/// <summary>
	/// ユーザー情報
	/// </summary>
	public const string UserData = "user";
	/// <summary>
	/// 装備セット
	/// </summary>
	public const string EquipDeckList = "equip_set";
	/// <summary>
	/// 装備セット
	/// </summary>
	public const string EquipDeck = "equip_deck";
	/// <summary>
	/// 装備セットNo
	/// </summary>
	public const string EquipDeckNo = "equip_deck_no";
	/// <summary>
	/// 装備リスト
	/// </summary>
	public const string EquipList = "equip_list";
	/// <summary>
	/// 追加入手による装備リスト
	/// </summary>
	public const string EquipAdditive = "receve_equip_list";
	/// <summary>
	/// 武器ストック
	/// </summary>
	public const string WeaponStock = "weapon_list";
	/// <summary>
	/// アバター装備
	/// </summary>
	public const string AvatarItemList = "avatar_list";
	/// <summary>
	/// 装備経験値テーブル
	/// </summary>
	public const string EquipExpTable = "rarity";	
	/// <summary>
	/// エリアリスト
	/// </summary>
	public const string AreaList = "area_list";	
	/// <summary>
	/// 巨神戦情報
	/// </summary>
	public const string GigantWarInfo = "war_info";	
	/// <summary>
	/// デモエフェクトリスト
	/// </summary>
	public const string EffectDemoList = "effect_list";
	/// <summary>
	/// ブーストリスト
	/// </summary>
	public const string BoostList = "boost";
	/// <summary>
	/// フレンドリスト
	/// </summary>
	public const string FriendList = "friend_list";
	/// <summary>
	/// フレンドのルーム
	/// </summary>
	public const string FriendRoom = "friend_chat";
	/// <summary>
	/// フォローリスト
	/// </summary>
	public const string FollowList = "follow_list";
	/// <summary>
	/// フォロワーリスト
	/// </summary>
	public const string FollowerList = "follower_list";
	/// <summary>
	/// フォローボーナスリスト
	/// </summary>
	public const string FollowerBonusList = "follow_bonus_list";	
	/// <summary>
	/// コメントリスト
	/// </summary>
	public const string CommentList = "comment_list";
	/// <summary>
	/// ポストコメントリスト
	/// </summary>
	public const string PostComment = "post_comment";
	/// <summary>
	/// バトル情報
	/// </summary>
	public const string Battle = "battle";
	/// <summary>
	/// ボス情報
	/// </summary>
	public const string Boss = "boss";	
	/// <summary>
	/// 使用した武器
	/// </summary>
	public const string UsedWeapon = "used_weapon";
	/// <summary>
	/// 武器データ
	/// </summary>
	public const string BattleWeapon = "weapon";
	/// <summary>
	/// コマンドリスト
	/// </summary>
	public const string CommandList = "command";
	/// <summary>
	/// コマンドログ
	/// </summary>
	public const string CommandLog = "command_log";
	/// <summary>
	/// バトルユーザーリスト
	/// </summary>
	public const string BattleUserList = "room_user_list";
	/// <summary>
	/// バトルチャットID
	/// </summary>
	public const string BattleChatID = "chat_id";	
	/// <summary>
	/// コマンドストック
	/// </summary>
	public const string StockCommand = "stock_command";
	/// <summary>
	/// NPCリスト
	/// </summary>
	public const string BattleNpcList = "npc_list";
	/// <summary>
	/// ルームリスト
	/// </summary>
	public const string HomeInfoList = "info";
	/// <summary>
	/// プレゼントリスト
	/// </summary>
	public const string PresentList = "present_list";
	/// <summary>
	/// インフォメーションリスト
	/// </summary>
	public const string InformationList = "mds_list";
	/// <summary>
	/// インフォメーション
	/// </summary>
	public const string Information = "mds";
	/// <summary>
	/// ミッションリスト
	/// </summary>
	public const string MissionList = "mission_list";
	/// <summary>
	/// デイリーミッション
	/// </summary>
	public const string DailyMission = "daily_mission";
	/// <summary>
	/// ログインボーナス
	/// </summary>
	public const string LoginBonus = "login_bonus";
	/// <summary>
	/// フォローボーナス
	/// </summary>
	public const string FollowBonus = "follow_incentive";
	/// <summary>
	/// アラートリスト
	/// </summary>
	public const string AlertBattleList = "alert_list";	
	/// <summary>
	/// サーバー同期時間
	/// </summary>
	public const string ServerSyncTime = "server_time";	
	/// <summary>
	/// おすすめフレンド
	/// </summary>
	public const string RecommendUser = "recommend_user";	
	/// <summary>
	/// DB_Masterのリビジョンリスト
	/// </summary>
	public const string DBMasterRevision = "ms_revision_list";	

	/// <summary>
	/// DB_Masterのデータリスト
	/// </summary>
	public const string DBMasterData = "ms_table_list";	

	/// <summary>
	/// S端末スタイル情報
	/// </summary>
	public const string CSDEF = "cs_define_list";	

	/// <summary>
	/// Raw key names with no comment; they match server response fields literally.
	/// </summary>
	public const string Purchases = "purchases";	
	public const string RecordCount = "count";
	
	/// <summary>
	/// キャンペーンリスト
	/// </summary>
	public const string CampaignList = "campaign_list";	
	
	/// <summary>
	/// banner情報リスト
	/// </summary>
	public const string BannerList = "banner_list";	
}
