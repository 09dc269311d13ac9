/*
 * Builds request commands for the game server's web API as components attached to a Unity
 * GameObject. Every static factory goes through Create, which adds a new ApiCommand to the given
 * owner, stores a dotted server method name such as "account.SignIn" and registers the callback.
 * The factory then fills request parameters by key, through either SetParam or the inherited
 * indexer. When the base class asks for the underlying WTCommand, CreateCommand wraps the stored
 * name in a GeneralCommand, whose only job is to report that name. The name field is therefore
 * per-instance state that must be assigned before CreateCommand runs, and the factories only
 * configure and return the component without starting any request themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using Garvetra.WT.WebApi;

/// <summary>
/// アプリのAPIを管理する Command.
/// </summary>
public class ApiCommand : CommandBase
{
	/// <summary>
	/// Takes no arguments because the instance comes from AddComponent inside Create, and the name
	/// and callback are assigned on the instance after it exists.
	/// </summary>
	public ApiCommand()
	{
	}
	
	/// <summary>
	/// Command生成
	/// </summary>
	/// <returns></returns>
	protected override WTCommand CreateCommand()
	{
		// Hands whatever m_commandName holds at this moment to a new GeneralCommand, so Create
		// must already have set the name; if this runs before that, the command reports a null
		// name because the field starts as null.
		return new GeneralCommand(m_commandName);
	}
	
	/// <summary>
	/// Dotted server method name, written by Create right after the component is added and read
	/// only by CreateCommand; each component carries exactly one call name.
	/// </summary>
	private string m_commandName;
	
	/// <summary>
	/// GeneralCommand
	/// </summary>
	protected class GeneralCommand : WTCommand
	{
		/// <summary>
		/// Readonly copy of the name taken at construction, so a later write to the outer
		/// component's field does not change a GeneralCommand that already exists.
		/// </summary>
		private readonly string m_commandName;
		
		public GeneralCommand(string commandName)
		{
			// Stores the name as given; null or empty names are not checked here and pass straight
			// through to Name.
			m_commandName = commandName;
		}
		
		/// <summary>
		/// Name を返します。
		/// </summary>
		public override string Name
		{
			get
			{
				// Returns the stored name unchanged; Name is the only member this nested type
				// overrides, so the method chosen by the factory reaches WTCommand solely through
				// this property.
				return m_commandName;
			}
		}
	}
	
	/// <summary>
	/// ApiCommand生成
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="commandName"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand Create(GameObject owner, string commandName, CommandBase.Callback callback)
	{
		// Adds a fresh ApiCommand to the owner on every call, so several commands can sit on the
		// same GameObject at once; a null owner throws here before any name or callback is set.
		ApiCommand command = owner.AddComponent(typeof(ApiCommand)) as ApiCommand;
		
		// Writes the private field of the new instance directly, which is allowed because Create
		// is a member of the same class; this must happen before the base class asks CreateCommand
		// for the WTCommand.
		command.m_commandName = commandName;
		// Registers the callback through the base class; factories forward null when the caller
		// left the optional callback out, and how a null callback is treated is decided inside
		// SetCallback.
		command.SetCallback(callback);
		
		// Returns the configured component so the calling factory can add its parameters before
		// passing it on to its own caller.
		return command;
	}
	
	/// <summary>
	/// 利用規約の可否判定のAPI
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand CheckUsePolicy(GameObject owner, CommandBase.Callback callback = null)
	{
		// Builds on Create like every other factory and then attaches three values read from
		// shared static state at the moment this factory runs.
		ApiCommand command = Create(owner, "use_policy.CheckUsePolicy", callback);
		// The policy kinds and agreed versions come from Work.usePolicyData, so that data must be
		// filled in before calling this; like the other keys here, they are set through the
		// inherited indexer rather than SetParam.
		command["check_kind"] = Work.usePolicyData.UsePolicyKindArr;
		command["check_rev"] = Work.usePolicyData.AgreeVersionArr;
		// Sent together with the two arrays above, so every policy check carries all three keys
		// whatever their contents are.
		command["check_target"] = Config.platformInfo;
		
		return command;
	}
	
	/// <summary>
	/// サーバーURLの取得API
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand GetServerURL(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters; the method name alone identifies the request, the same pattern used
		// by every factory here that only calls Create.
		ApiCommand command = Create(owner, "account.GetServerURL", callback);
		return command;
	}
	
	/// <summary>
	/// 新規発行API.
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="deviceID"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand Regist(GameObject owner, string deviceID, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "account.Regist", callback);
		// Only the device id is sent, under the same device_id key that SignIn uses for it.
		command.SetParam("device_id", deviceID);
		
		return command;
	}
	
	/// <summary>
	/// サインインAPI.
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="token"></param>
	/// <param name="deviceID"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand SignIn(GameObject owner, string token, string deviceID, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "account.SignIn", callback);
		// Sends the token together with the device id; sharing the device_id key with Regist means
		// both calls identify the device in the same way.
		command.SetParam("token", token);
		command.SetParam("device_id", deviceID);
		
		return command;
	}
	
	/// <summary>
	/// パスワードの設定.
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="password"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand SetPassword(GameObject owner, string password, CommandBase.Callback callback = null)
	{
		// The plain password is never put into a parameter: it goes through Hash.Get with the
		// SHA-1 provider type and a null second argument, and the result is upper-cased before
		// use.
		string hash_password = Hash.Get<System.Security.Cryptography.SHA1CryptoServiceProvider>( password, null ).ToUpper();
		ApiCommand command = Create(owner, "account.SetPassword", callback);
		command.SetParam("password", hash_password);
		
		return command;
	}
	
	/// <summary>
	/// 引継ぎAPI.
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="playerID"></param>
	/// <param name="password"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand Transit(GameObject owner, string playerID, string password, CommandBase.Callback callback = null)
	{
		// Hashed exactly as in SetPassword; if either method changes its algorithm or letter case,
		// the same password would produce a different value here than there.
		string hash_password = Hash.Get<System.Security.Cryptography.SHA1CryptoServiceProvider>( password, null ).ToUpper();
		ApiCommand command = Create(owner, "account.Transit", callback);
		// The player id is sent as plain text beside the hashed password.
		command.SetParam("player_id", playerID);
		command.SetParam("password", hash_password);
		
		return command;
	}
	
	/// <summary>
	/// デバイストークン登録API
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="device_token"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand RegistDeviceToken(GameObject owner, string device_token, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "account.RegistDeviceToken", callback);
		// The token string is sent as given with no null or empty check.
		command.SetParam("device_token", device_token);
		
		return command;
	}
	
	/// <summary>
	/// デバイストークン削除API
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand UnregistDeviceToken(GameObject owner, CommandBase.Callback callback = null)
	{
		// Takes no token, unlike RegistDeviceToken; the request carries only the method name.
		ApiCommand command = Create(owner, "account.UnregistDeviceToken", callback);
		
		return command;
	}
	
	/// <summary>
	/// リスト取得API
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand GetDataList( GameObject owner, int app_version, int platform, CommandBase.Callback callback = null )
	{
		ApiCommand command = Create(owner, "account.GetDataList", callback);
		// The integer version is sent under the key appli_version rather than the argument name,
		// the same key DevelopAddData uses.
		command.SetParam("appli_version", app_version);
		command.SetParam("platform", platform);
		
		return command;
	}
	
	/// <summary>
	/// DLログ送信API
	/// </summary>
	/// <param name="owner"></param>
	/// <param name="callback"></param>
	/// <returns></returns>
	public static ApiCommand SetDownloadLog( GameObject owner, string resource, int asset_version, CommandBase.Callback callback = null )
	{
		ApiCommand command = Create(owner, "account.SetDownloadLog", callback);
		// Logs one downloaded resource with its asset version, using the same resource and
		// asset_version keys that DevelopAddData registers for a file.
		command.SetParam("resource", resource);
		command.SetParam("asset_version", asset_version);
		
		return command;
	}
	
	/// <summary>
	/// TOP情報一括取得API
	/// @param	CommandBase.Callback callback	: コールバック
	/// </summary>
	public static ApiCommand GetMyPage(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mypage.GetMyPage", callback);
		return command;
	}
	
	/// <summary>
	/// お知らせ一覧取得APi
	/// @param	int offset	: 取得位置開始
	/// @param	int limit	: 取得件数
	/// </summary>
	public static ApiCommand GetNewInfoList(GameObject owner, int offset, int limit, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mypage.GetNewInfoList", callback);
		// Offset and limit are passed unchecked, so zero or negative values reach the request
		// exactly as the caller gave them.
		command.SetParam("offset", offset);
		command.SetParam("limit", limit);
		
		return command;
	}
	
	/// <summary>
	/// お知らせ取得APi
	/// @param	int newInfoID	: お知らせマスタID
	/// </summary>
	public static ApiCommand GetNewInfo(GameObject owner, int newInfoID, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mypage.GetNewInfo", callback);
		// Sends one id under new_info_id; the newInfoID argument name is not used as the key.
		command.SetParam("new_info_id", newInfoID);
		
		return command;
	}
	
	/// <summary>
	/// MYページのお知らせ件数取得
	/// @param	DateTime modified	: 最終取得日時
	/// </summary>
	public static ApiCommand GetMyInfoCount(GameObject owner, System.DateTime modified, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mypage.GetCount", callback);
		// Formats the time with the 24-hour pattern yyyy-MM-dd HH:mm:ss, so a time of quarter past
		// three in the afternoon becomes 15:15:00; fractions of a second are dropped and the
		// DateTime's Kind is not included.
		command.SetParam("modified", modified.ToString("yyyy-MM-dd HH:mm:ss"));
		
		return command;
	}

	/// <summary>
	/// Fetches start-up data with no parameters, built on Create like the other mypage calls.
	/// </summary>
	public static ApiCommand GetStartUpData(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mypage.GetStartUpData", callback);
		return command;
	}
	
	/// <summary>
	/// NPC一覧取得(ボスX選択)
	/// </summary>
	public static ApiCommand GetBossSelect(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "boss_select.GetBossSelect", callback);
		return command;
	}
	
	/// <summary>
	/// NPC部屋リスト取得
	/// </summary>
	public static ApiCommand GetMatchRoomList(GameObject owner, int boss_select_id, string password, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "boss_select.GetMatchRoomList", callback);
		// boss_select_id is always sent, whether or not a password is given.
		command.SetParam("boss_select_id", boss_select_id);
		// The password key is added only when the text is neither null nor empty, so passing null
		// or an empty string leaves the key out entirely instead of sending a blank value.
		if(string.IsNullOrEmpty(password) == false)
		{
			command.SetParam("password", password);
		}
		return command;
	}
	
	/// <summary>
	/// NPC部屋の共闘通知リスト取得
	/// </summary>
	public static ApiCommand GetMatchAlertRoomList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "boss_select.GetMatchAlertRoomList", callback);
		return command;
	}
	
	/// <summary>
	/// チュートリアル用ボス
	/// </summary>
	public static ApiCommand GetTutorialBossSelect(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "boss_select.GetTutorialBossSelect", callback);
		return command;
	}
	
	/// <summary>
	/// ボスバトル開始
	/// </summary>
	public static ApiCommand GetStartStatus(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters; the boss_battle group holds this call and Retire.
		ApiCommand command = Create(owner, "boss_battle.GetStartStatus", callback);
		return command;
	}
	
	/// <summary>
	/// ボスに負け
	/// </summary>
	public static ApiCommand Retire(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "boss_battle.Retire", callback);
		return command;
	}
	
	/// <summary>
	/// チュートリアルボスバトル開始
	/// </summary>
	public static ApiCommand GetTutorialStartStatus(GameObject owner, CommandBase.Callback callback = null)
	{
		// Uses the tutorial group rather than boss_battle, though like GetStartStatus it sends no
		// parameters.
		ApiCommand command = Create(owner, "tutorial.GetTutorialStartStatus", callback);
		return command;
	}

	/// <summary>
	/// チャット
	/// </summary>
	public static ApiCommand GetComments(GameObject owner, int chat_id, int check_comment_id, int limit, CommandBase.Callback callback = null)
	{
		// All three integers go unvalidated, so a limit of zero or below is not rejected before
		// the request is built.
		ApiCommand command = Create(owner, "chat.GetComments", callback);
		command.SetParam("chat_id", chat_id);
		command.SetParam("check_comment_id", check_comment_id);
		command.SetParam("limit", limit);
		
		return command;
	}
	
	/// <summary>
	/// 装備取得 API
	/// </summary>
	public static ApiCommand GetEquipData(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.GetEquipData", callback);
		return command;
	}

	/// <summary>
	/// 装備変更 API
	/// </summary>
	public static ApiCommand SetEquip(GameObject owner, int deck_no, EquipType equipType, int[] equip_serial_no_list, CommandBase.Callback callback = null)
	{
		// Starts at 0 but is always overwritten before use, because every value other than the two
		// handled cases returns early.
		int equip_kind = 0;
		// Maps the enum to the integer sent as equip_kind: Arms becomes 1 and Protector becomes 2.
		switch(equipType)
		{
		case EquipType.Arms:
			equip_kind = 1;
			break;
		case EquipType.Protector:
			equip_kind = 2;
			break;
		// Any other EquipType logs a warning and returns null before Create runs, so no component
		// is added to owner and callers must check the result for null.
		default:
			Debug.LogWarning("Unknown EquipType. " + equipType);
			return null;
		}
		ApiCommand command = Create(owner, "equip.SetEquip", callback);
		command.SetParam("deck_no", deck_no);
		// The serial array is passed as is; unlike SetFavorite, a null array is not replaced with
		// an empty one.
		command.SetParam("equip_serial_no_list", equip_serial_no_list);
		command.SetParam("equip_kind", equip_kind);
		return command;
	}
	
	/// <summary>
	/// スタイル設定 API
	/// </summary>
	public static ApiCommand SetStyle(GameObject owner, int deck_no, CommandBase.Callback callback = null)
	{
		// This overload sends only deck_no; the six-argument overload below calls the same server
		// method with four more integers.
		ApiCommand command = Create(owner, "equip.SetStyle", callback);
		command.SetParam("deck_no", deck_no);
		return command;
	}
	
	/// <summary>
	/// デッキ名設定 API
	/// </summary>
	public static ApiCommand SetDeckName(GameObject owner, int deck_no, string name, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.SetDeckName", callback);
		command.SetParam("deck_no", deck_no);
		command.SetParam("name", name);
		return command;
	}
	
	/// <summary>
	/// スタイル設定 API
	/// </summary>
	public static ApiCommand SetStyle(GameObject owner, int deck_no, int hand, int head, int body, int face, CommandBase.Callback callback = null)
	{
		// Same server method as the one-argument SetStyle, here adding hand, head, body and face;
		// all five values are sent without validation.
		ApiCommand command = Create(owner, "equip.SetStyle", callback);
		command.SetParam("deck_no", deck_no);
		command.SetParam("hand", hand);
		command.SetParam("head", head);
		command.SetParam("body", body);
		command.SetParam("face", face);
		return command;
	}

	/// <summary>
	/// 強化 API
	/// </summary>
	public static ApiCommand ReinforceEquip(GameObject owner, int target_equip_serial_no, int point_levelup_num, int[] item_num_arr, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.ReinforceEquip", callback);
		command.SetParam("target_equip_serial_no", target_equip_serial_no);
		command.SetParam("point_levelup_num", point_levelup_num);
		// The item counts array is sent under item_num, not under the argument's own name.
		command.SetParam("item_num", item_num_arr);
		return command;
	}
	
	/// <summary>
	/// 強化 API
	/// </summary>
	public static ApiCommand TutorialReinforce(GameObject owner, int target_equip_serial_no, CommandBase.Callback callback = null)
	{
		// Calls the tutorial variant, which takes only the target serial and none of the level-up
		// or item values that ReinforceEquip sends.
		ApiCommand command = Create(owner, "equip.TutorialReinforceEquip", callback);
		command.SetParam("target_equip_serial_no", target_equip_serial_no);
		return command;
	}
	
	/// <summary>
	/// 強化経験値表 API
	/// </summary>
	public static ApiCommand EquipExpTable(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters to equip.GetEquipExpList; the factory's own name differs from the
		// server method it calls.
		ApiCommand command = Create(owner, "equip.GetEquipExpList", callback);
		return command;
	}

	/// <summary>
	/// 売却 API
	/// </summary>
	public static ApiCommand SellEquip(GameObject owner, int[] sell_equip_serial_no_arr, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.SellEquip", callback);
		// The array of serials to sell is sent as given, with no null or empty check.
		command.SetParam("sell_equip_serial_no_arr", sell_equip_serial_no_arr);
		return command;
	}
	
	/// <summary>
	/// お気に入り設定 API
	/// </summary>
	public static ApiCommand SetFavorite(GameObject owner, int[] set_list, int[] unset_list, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.SetFavorite", callback);
		// A null list is replaced with an empty array so both set_list and unset_list are always
		// present; passing null for both sends two empty arrays.
		command.SetParam("set_list",   set_list   ?? new int[0]);
		command.SetParam("unset_list", unset_list ?? new int[0]);
		return command;
	}
	
	/// <summary>
	/// お気に入り設定 API
	/// </summary>
	public static ApiCommand SetFavorite(GameObject owner, int serialNo, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.SetFavorite", callback);
		// Wraps the single serial as a one-element set_list and sends an empty unset_list, giving
		// the same request shape as the two-list overload.
		command.SetParam("set_list",   new int[1]{ serialNo });
		command.SetParam("unset_list", new int[0]);
		return command;
	}
	
	/// <summary>
	/// お気に入り設定解除 API
	/// </summary>
	public static ApiCommand UnsetFavorite(GameObject owner, int serialNo, CommandBase.Callback callback = null)
	{
		// Uses the same equip.SetFavorite method as setting, with the serial moved into
		// unset_list; clearing a favorite has no separate server method.
		ApiCommand command = Create(owner, "equip.SetFavorite", callback);
		command.SetParam("set_list",   new int[0]);
		command.SetParam("unset_list", new int[1]{ serialNo });
		return command;
	}
	
	/// <summary>
	/// 覚醒用素材取得 API
	/// </summary>
	public static ApiCommand GetAwakeMaterial(GameObject owner, int equip_serial_no, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.GetAwakeMaterial", callback);
		// GetAwakeMaterial and AwakeEquip send the same single equip_serial_no key and differ only
		// in the server method.
		command.SetParam("equip_serial_no", equip_serial_no);
		return command;
	}

	/// <summary>
	/// 覚醒 API
	/// </summary>
	public static ApiCommand AwakeEquip(GameObject owner, int equip_serial_no, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "equip.AwakeEquip", callback);
		command.SetParam("equip_serial_no", equip_serial_no);
		return command;
	}

	/// <summary>
	/// 図鑑 API
	/// </summary>
	public static ApiCommand GetAvatarList(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters; note that GetAlbum further down uses the user group for a similar
		// list.
		ApiCommand command = Create(owner, "equip.GetAvatarList", callback);
		return command;
	}
	
	/// <summary>
	/// 容量拡張 API
	/// </summary>
	public static ApiCommand ExtendEquip(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters; the request carries only the method name.
		ApiCommand command = Create(owner, "equip.ExtendEquip", callback);
		return command;
	}
	
	/// <summary>
	/// フレンド一覧取得 API
	/// </summary>
	public static ApiCommand GetFriendList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.GetFriendList", callback);
		return command;
	}
	
	/// <summary>
	/// ユーザー検索 API ( ビギナーから探す )
	/// </summary>
	public static ApiCommand SearchUserByRookie(GameObject owner, CommandBase.Callback callback = null)
	{
		// search_type 1 carries no value key; the name and player id searches below add their text
		// under value.
		ApiCommand command = Create(owner, "friend.SearchUser", callback);
		command.SetParam("search_type", 1);
		return command;
	}
	
	/// <summary>
	/// ユーザー検索 API ( おすすめから探す )
	/// </summary>
	public static ApiCommand SearchUserByRecommend(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.SearchUser", callback);
		command.SetParam("search_type", 1);
		return command;
	}
	
	/// <summary>
	/// ユーザー検索 API ( ユーザー名で検索 )
	/// </summary>
	public static ApiCommand SearchUserByName(GameObject owner, string userName, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.SearchUser", callback);
		// search_type 2 sends the user name under value; null or empty names are passed through
		// unchecked.
		command.SetParam("search_type", 2);
		command.SetParam("value", userName);
		return command;
	}
	
	/// <summary>
	/// ユーザー検索 API ( ユーザーIDで検索 )
	/// </summary>
	public static ApiCommand SearchUserByPlayerID(GameObject owner, string playerID, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.SearchUser", callback);
		// search_type 3 reuses the value key for the player id, which is passed as a string just
		// like the name.
		command.SetParam("search_type", 3);
		command.SetParam("value", playerID);
		return command;
	}
	
	/// <summary>
	/// フレンド申請 API
	/// </summary>
	public static ApiCommand RequestFriend(GameObject owner, int receive_user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.RequestFriend", callback);
		// The user to receive the request is sent by integer id under receive_user_id.
		command.SetParam("receive_user_id", receive_user_id);
		return command;
	}
	
	/// <summary>
	/// 受信フレンド申請一覧取得 API
	/// </summary>
	public static ApiCommand GetRequestFriend(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.GetRequestFriend", callback);
		return command;
	}
	
	/// <summary>
	/// フレンド承認 API
	/// </summary>
	public static ApiCommand ApprovalRequestFriend(GameObject owner, int request_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.ApprovalRequestFriend", callback);
		// Approval and rejection each send the single request_id key and differ only in the server
		// method.
		command.SetParam("request_id", request_id);
		return command;
	}
	
	/// <summary>
	/// フレンド拒絶 API
	/// </summary>
	public static ApiCommand RejectRequestFriend(GameObject owner, int request_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.RejectRequestFriend", callback);
		command.SetParam("request_id", request_id);
		return command;
	}
	
	/// <summary>
	/// 送信フレンド一覧取得 API
	/// </summary>
	public static ApiCommand GetSendRequest(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.GetSendRequest", callback);
		return command;
	}
	
	/// <summary>
	/// フレンド解消 API
	/// </summary>
	public static ApiCommand RevokeFriend(GameObject owner, int target_user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.RevokeFriend", callback);
		// The friend to remove is sent under target_user_id.
		command.SetParam("target_user_id", target_user_id);
		return command;
	}
	
	/// <summary>
	/// チャットルーム一覧取得 API
	/// </summary>
	public static ApiCommand GetChatRoom(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.GetChatRoom", callback);
		return command;
	}
	
	/// <summary>
	/// チャットルーム作成 API
	/// </summary>
	public static ApiCommand CreateChatRoom(GameObject owner, int[] invite_user_ids, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.CreateChatRoom", callback);
		// The invite list is sent as given; no null or empty check is made before building the
		// request.
		command.SetParam("invite_user_ids", invite_user_ids);
		return command;
	}
	
	/// <summary>
	/// チャットルーム退室 API
	/// </summary>
	public static ApiCommand LeaveChatRoom(GameObject owner, int chat_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.LeaveChatRoom", callback);
		command.SetParam("chat_id", chat_id);
		return command;
	}
	
	/// <summary>
	/// チャットルーム招待 API
	/// </summary>
	public static ApiCommand InviteChatRoom(GameObject owner, int chat_id, int invite_user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.InviteChatRoom", callback);
		command.SetParam("chat_id", chat_id);
		// Invites one user per call into an existing chat, identified by chat_id, the same key
		// LeaveChatRoom and GetComments use.
		command.SetParam("invite_user_id", invite_user_id);
		return command;
	}
	
	/// <summary>
	/// フレンド部屋一覧取得 API
	/// </summary>
	public static ApiCommand GetFriendBattleRoom(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "friend.GetFriendBattleRoom", callback);
		return command;
	}

	/// <summary>
	/// フォロー一覧取得 API
	/// </summary>
	public static ApiCommand GetFollowList(GameObject owner, int user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "follow.GetFollow", callback);
		// Sends only user_id; unlike GetFollowerList it has no offset or limit keys.
		command.SetParam("user_id", user_id);
		return command;
	}
	
	/// <summary>
	/// フォロワー一覧取得 API
	/// </summary>
	public static ApiCommand GetFollowerList(GameObject owner, int user_id, int offset, int limit, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "follow.GetFollower", callback);
		command.SetParam("user_id", user_id);
		command.SetParam("offset", offset);
		command.SetParam("limit", limit);
		return command;
	}
	
	/// <summary>
	/// フォロー申請 API
	/// </summary>
	public static ApiCommand Follow(GameObject owner, int follow_user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "follow.Follow", callback);
		// Follow and RemoveFollow share the follow_user_id key, while RemoveFollower below uses
		// follower_user_id instead.
		command.SetParam("follow_user_id", follow_user_id);
		return command;
	}
	
	/// <summary>
	/// フォロー解除 API
	/// </summary>
	public static ApiCommand RemoveFollow(GameObject owner, int follow_user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "follow.Remove", callback);
		command.SetParam("follow_user_id", follow_user_id);
		return command;
	}

	/// <summary>
	/// フォロワー解除 API
	/// </summary>
	public static ApiCommand RemoveFollower(GameObject owner, int follower_user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "follow.RemoveFollower", callback);
		command.SetParam("follower_user_id", follower_user_id);
		return command;
	}

	/// <summary>
	/// フォロワー報酬一覧取得 API
	/// </summary>
	public static ApiCommand GetFollowerBonusList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "follow.GetBonusList", callback);
		return command;
	}
	
	/// <summary>
	/// あなたの招待コード取得 API
	/// </summary>
	public static ApiCommand GetInviteCode(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "invite.GetInviteCode", callback);
		return command;
	}
	
	/// <summary>
	/// 招待コード登録 API
	/// </summary>
	public static ApiCommand RegistInviteCode(GameObject owner, string code, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "invite.RegistInviteCode", callback);
		// The code argument is sent under invite_code.
		command.SetParam("invite_code", code);
		return command;
	}

	/// <summary>
	/// SNSタイプ別の招待ログ登録 API
	/// </summary>
	public static ApiCommand AddInviteLog(GameObject owner, int sns_type, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "invite.AddInviteLog", callback);
		// The SNS type integer goes under the short key type.
		command.SetParam("type", sns_type);
		return command;
	}
	
	/// <summary>
	/// 招待成功フレンド一覧取得 API
	/// </summary>
	public static ApiCommand GetSuccessInviteList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "invite.GetSuccessInviteList", callback);
		return command;
	}
	
	/// <summary>
	/// シリアル入力と取得可能な参加イベント
	/// </summary>
	public static ApiCommand GetSerialOpenList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "serial.OpenList", callback);
		return command;
	}
	
	/// <summary>
	/// シリアル登録と結果表示
	/// </summary>
	public static ApiCommand InputSerial(GameObject owner, int ciID, string serial, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "serial.Input", callback);
		// The ciID argument is sent under cp_id and the serial text under serial_code.
		command.SetParam("cp_id", ciID);
		command.SetParam("serial_code", serial);
		return command;
	}
	
	/// <summary>
	/// ガチャ一覧
	/// </summary>
	public static ApiCommand GetGachaList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "gacha.GetGachaList", callback);
		return command;
	}
	
	/// <summary>
	/// ガチャ実行
	/// </summary>
	public static ApiCommand GachaExec(GameObject owner, int gacha_id, int num, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "gacha.Exec", callback);
		// gacha_id and num go unvalidated; a num of zero or below is not rejected here.
		command.SetParam("gacha_id", gacha_id);
		command.SetParam("num", num);
		return command;
	}
	
	/// <summary>
	/// メダルの獲得, 所持メダル数の表示
	/// </summary>
	public static ApiCommand GetLineup(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "medal.GetLineup", callback);
		return command;
	}
	
	/// <summary>
	/// メダル交換所の交換実行
	/// </summary>
	public static ApiCommand ExchangeMedal(GameObject owner, int medal_shop_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "medal.Exchange", callback);
		// Several factories from here on set values through the inherited indexer instead of
		// SetParam, so both forms of setting a parameter appear in this class.
		command["medal_shop_id"] = medal_shop_id;
		return command;
	}
	
	/// <summary>
	/// ミニBOSS挑障メイン（開始)
	/// </summary>
	public static ApiCommand MiniBossExec(GameObject owner, string token, int mini_boss_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mini_boss.Exec", callback);
		command.SetParam("token", token);
		// The mini boss id argument is sent under mini_boss_select_id alongside the token.
		command.SetParam("mini_boss_select_id", mini_boss_id);
		return command;
	}
	
	/// <summary>
	/// ミニBOSS撃退時のアイテム所持数更新
	/// </summary>
	public static ApiCommand MiniBossResult(GameObject owner, string token, List<int>drop_list, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mini_boss.Result", callback);
		command.SetParam("token", token);
		// Repeats the token used in MiniBossExec and sends the drops as a List<int> rather than an
		// array, under drop_temp_id_lists.
		command.SetParam("drop_temp_id_lists", drop_list);
		return command;
	}

	/// <summary>
	/// 新しいお知らせ取得API
	/// </summary>
	public static ApiCommand GetMdsList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "info.GetMdsList", callback);
		return command;
	}
	
	/// <summary>
	/// お知らせ一件取得API
	/// </summary>
	public static ApiCommand GetMds(GameObject owner, int mds_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "info.GetMds", callback);
		// The id goes under the bare key id.
		command["id"] = mds_id;
		return command;
	}
	
	/// <summary>
	/// プレゼント一覧取得API
	/// </summary>
	public static ApiCommand GetPresentList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "present.GetPresentList", callback);
		return command;
	}
	
	/// <summary>
	/// プレゼントの受け取り
	/// </summary>
	public static ApiCommand RecevePresent(GameObject owner, int act_present_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "present.RecevePresent", callback);
		// Shares its name with the list overload below, but this one calls present.RecevePresent
		// with a single integer.
		command["act_present_id"] = act_present_id;
		return command;
	}
	
	/// <summary>
	/// プレゼントの一括受け取り
	/// </summary>
	public static ApiCommand RecevePresent(GameObject owner, List<int> act_present_id_arr, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "present.RecevePresentArr", callback);
		// The list overload calls a different server method, present.RecevePresentArr, and passes
		// the List<int> as given.
		command["act_present_id_arr"] = act_present_id_arr;
		return command;
	}
	
	/// <summary>
	/// ミッション一覧取得API
	/// </summary>
	public static ApiCommand GetMissionList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mission.GetMissionList", callback);
		return command;
	}
	
	/// <summary>
	/// ミッション報酬受け取りAPI
	/// </summary>
	public static ApiCommand ReceiveMissionReward(GameObject owner, int mission_select_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "mission.ReceiveMissionReward", callback);
		// The mission to claim is sent under mission_select_id.
		command["mission_select_id"] = mission_select_id;
		return command;
	}
	
	/// <summary>
	/// 課金商品一覧取得API
	/// </summary>
	public static ApiCommand GetPurchases(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "billing.GetPurchases", callback);
		return command;
	}
	
	/// <summary>
	/// 課金要求
	/// </summary>
	public static ApiCommand BillingRegist(GameObject owner, int billing_item_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "billing.Regist", callback);
		// Only the billing item id is sent; the completion data goes in a separate call,
		// BillingComplete.
		command["billing_item_id"] = billing_item_id;
		return command;
	}
	
	/// <summary>
	/// 課金完了報告
	/// </summary>
	public static ApiCommand BillingComplete(GameObject owner, string receipt, string signature, string nonce, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "billing.Complete", callback);
		// Receipt, signature and nonce are stored exactly as given; this factory does no checking
		// of them.
		command["receipt"] = receipt;
		command["signature"] = signature;
		command["nonce"] = nonce;
		return command;
	}

	/// <summary>
	/// 年齢情報登録
	/// </summary>
	public static ApiCommand SetUserAge(GameObject owner, int age_category, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "billing.SetUserAge", callback);
		// The age_category argument is sent under the key age.
		command["age"] = age_category;
		return command;
	}
	
	/// <summary>
	/// ランキング取得API（汎用）
	/// </summary>
	public static ApiCommand GetRanking(GameObject owner, int collect_kind, int time, int rank, int limit, bool myself, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "ranking.GetRanking", callback);
		// All five ranking values are sent every time, including the bool myself; none has a
		// default, so each caller must supply all of them.
		command["collect_kind"] = collect_kind;
		command["time"] = time;
		command["rank"] = rank;
		command["limit"] = limit;
		command["myself"] = myself;
		
		return command;
	}
	
	/// <summary>
	/// ランキング報酬API
	/// </summary>
	public static ApiCommand GetRankingReward(GameObject owner, int collect_kind, int time, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "ranking.GetRankingReward", callback);
		// Sends only collect_kind and time, the first two keys that GetRanking also sends.
		command["collect_kind"] = collect_kind;
		command["time"] = time;
		
		return command;
	}

	/// <summary>
	/// ユーザーステータス
	/// </summary>
	public static ApiCommand GetUser(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.GetUserStatus", callback);
		return command;
	}
	
	/// <summary>
	/// ユーザープロフィール
	/// </summary>
	public static ApiCommand GetUserProfile(GameObject owner, int user_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.GetUserProfile", callback);
		// The profile owner is chosen by integer id under user_id.
		command.SetParam("user_id", user_id);
		return command;
	}
	
	/// <summary>
	/// ユーザー名変更
	/// </summary>
	public static ApiCommand SetUserName(GameObject owner, string userName, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.SetUserName", callback);
		// The new name is sent under name, the same key CreateUser and SetDeckName use.
		command.SetParam("name", userName);
		return command;
	}
	
	/// <summary>
	/// 自己紹介変更
	/// </summary>
	public static ApiCommand SetUserComment(GameObject owner, string comment, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.SetComment", callback);
		command.SetParam("comment", comment);
		return command;
	}
	
	/// <summary>
	/// エール一覧
	/// </summary>
	public static ApiCommand GetYell(GameObject owner, int user_id, int offset = 0, int limit = 20, CommandBase.Callback callback = null)
	{
		// offset defaults to 0 and limit to 20, so GetYell(owner, id) sends offset 0 and limit 20;
		// a caller passing the callback positionally must give both numbers first.
		ApiCommand command = Create(owner, "user.GetYell", callback);
		command.SetParam("user_id", user_id);
		command.SetParam("offset", offset);
		command.SetParam("limit", limit);
		return command;
	}
	
	/// <summary>
	/// エール送信
	/// </summary>
	public static ApiCommand SendYell(GameObject owner, int[] target_user_id_arr, int kind, string message, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.SendYell", callback);
		// The array of recipients is sent under the singular key target_user_id.
		command.SetParam("target_user_id", target_user_id_arr);
		command.SetParam("kind", kind);
		command.SetParam("message", message);
		return command;
	}
	
	/// <summary>
	/// エール削除
	/// </summary>
	public static ApiCommand DeleteYell(GameObject owner, int yell_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.DeleteYell", callback);
		// One yell is removed per call, identified by yell_id.
		command.SetParam("yell_id", yell_id);
		return command;
	}
	
	/// <summary>
	/// プッシュON/OFF取得API
	/// </summary>
	public static ApiCommand GetPushStatus(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.GetPushStatus", callback);
		return command;
	}

	/// <summary>
	/// プッシュON/OFF登録API
	/// </summary>
	public static ApiCommand SetPushStatus(GameObject owner, int send_flag, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.SetPushStatus", callback);
		// send_flag is an int rather than a bool and is sent unchanged.
		command.SetParam("send_flag", send_flag);
		return command;
	}
	
	/// <summary>
	/// 図鑑一覧取得API
	/// </summary>
	public static ApiCommand GetAlbum(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.GetAlbum", callback);
		return command;
	}

	/// <summary>
	/// 図鑑既読API
	/// </summary>
	public static ApiCommand ReadAlbum(GameObject owner, int equip_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.ReadAlbum", callback);
		// Marks a single entry by equip_id.
		command.SetParam("equip_id", equip_id);
		return command;
	}
	
	/// <summary>
	/// 称号履歴取得API
	/// </summary>
	public static ApiCommand GetTitleHistory(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.GetTitleHistory", callback);
		return command;
	}
	
	/// <summary>
	/// スタミナ回復API
	/// </summary>
	public static ApiCommand RecoverStamina(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "user.RecoverStamina", callback);
		return command;
	}

	
	/// <summary>
	/// 武器一覧・武器データ一覧取得API
	/// </summary>
	public static ApiCommand GetWeaponList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "weapon.GetWeaponList", callback);
		return command;
	}
	
	/// <summary>
	/// 武器作成一覧・作成データ一覧取得API
	/// </summary>
	public static ApiCommand GetBuildableWeaponList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "weapon.GetBuildableWeaponList", callback);
		return command;
	}
	
	/// <summary>
	/// 武器作成指示API
	/// </summary>
	public static ApiCommand BuildWeapon(GameObject owner, int weapon_id, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "weapon.BuildWeapon", callback);
		// BuildWeapon is the only weapon call keyed by weapon_id; the three below identify a
		// weapon by weapon_serial_no.
		command.SetParam("weapon_id", weapon_id);
		return command;
	}
	
	/// <summary>
	/// 武器破壊API
	/// </summary>
	public static ApiCommand DestructWeapon(GameObject owner, int weapon_serial_no, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "weapon.DestructWeapon", callback);
		// Destruct, set and shortening share the weapon_serial_no key and differ only in server
		// method.
		command.SetParam("weapon_serial_no", weapon_serial_no);
		return command;
	}
	
	/// <summary>
	/// 武器設定API
	/// </summary>
	public static ApiCommand SetWeapon(GameObject owner, int weapon_serial_no, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "weapon.SetWeapon", callback);
		command.SetParam("weapon_serial_no", weapon_serial_no);
		return command;
	}
	
	/// <summary>
	/// 武器作成時間短縮API
	/// </summary>
	public static ApiCommand ShorteningTime(GameObject owner, int weapon_serial_no, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "weapon.ShorteningTime", callback);
		command.SetParam("weapon_serial_no", weapon_serial_no);
		return command;
	}

	/// <summary>
	/// マスターデータ更新チェック API
	/// </summary>
	public static ApiCommand CheckRevisionList(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters; CheckCsDefineList below follows the same form.
		ApiCommand command = Create(owner, "db.CheckRevisionList", callback);
		return command;
	}

	/// <summary>
	/// マスターデータ取得 API
	/// </summary>
	public static ApiCommand GetMasterData(GameObject owner, string table_name, CommandBase.Callback callback = null)
	{
		// Wraps the single table name in a one-element list and delegates to the array overload,
		// so the request always carries table_name as an array; passing "x" sends ["x"].
		List<string> tmp = new List<string>();
		tmp.Add(table_name);
		
		return GetMasterData(owner, tmp.ToArray(), callback);
	}
	
	/// <summary>
	/// マスターデータ取得 API
	/// </summary>
	public static ApiCommand GetMasterData(GameObject owner, string[] table_name, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "db.GetMasterData", callback);
		// The array is sent as given; a null array or null entries are not filtered out.
		command.SetParam("table_name", table_name);
		return command;
	}
	
	/// <summary>
	/// 定義データ更新チェック API
	/// </summary>
	public static ApiCommand CheckCsDefineList(GameObject owner, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "db.CheckCsDefineList", callback);
		return command;
	}

	/// <summary>
	/// チュートリアル
	/// </summary>
	public static ApiCommand CreateUser(GameObject owner, string userName, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "tutorial.CreateUser", callback);
		// Sends the chosen user name under name, the same key SetUserName uses.
		command.SetParam("name", userName);
		return command;
	}

	/// <summary>
	/// チュートリアル ステップ保存
	/// </summary>
	public static ApiCommand SetTutorialStep(GameObject owner, int step, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "tutorial.SetStep", callback);
		// SetTutorialStep and CompleteTutorialStep both send a single step number and differ only
		// in server method.
		command.SetParam("step", step);
		return command;
	}
	

	/// <summary>
	/// チュートリアル ステップ完了
	/// </summary>
	public static ApiCommand CompleteTutorialStep(GameObject owner, int step, CommandBase.Callback callback = null)
	{
		ApiCommand command = Create(owner, "tutorial.CompleteStep", callback);
		command.SetParam("step", step);
		return command;
	}
	
	/// <summary>
	/// チュートリアルのユーザーの情報を取得する
	/// </summary>
	public static ApiCommand TutorialGetUSerStatus(GameObject owner, CommandBase.Callback callback = null)
	{
		// Sends no parameters to tutorial.GetUserStatus, separate from the user group's
		// GetUserStatus call.
		ApiCommand command = Create(owner, "tutorial.GetUserStatus", callback);
		return command;
	}
	
	/// <summary>
	/// ファイル情報登録
	/// </summary>
	public static ApiCommand DevelopAddData(GameObject owner, int app_version, int platform, int file_type, string filepath, string resource, string CRCData, int asset_version, int size, CommandBase.Callback callback = null)
	{
		// The develop.account prefix puts this call in its own group; it registers one file's data
		// using eight values.
		ApiCommand command = Create(owner, "develop.account.AddData", callback);
		// app_version goes under appli_version, matching GetDataList.
		command.SetParam("appli_version", app_version);
		command.SetParam("platform", platform);
		command.SetParam("file_type", file_type);
		// filepath is sent under path and, two lines below, CRCData under CRC, so these keys
		// differ from the argument names.
		command.SetParam("path", filepath);
		command.SetParam("resource", resource);
		command.SetParam("CRC", CRCData);
		command.SetParam("asset_version", asset_version);
		// The size integer is the last of the eight values, all sent with no validation.
		command.SetParam("size", size);
		return command;
	}
}
