/*
 * Gathers static helpers and extension methods used across the game: a camera lookup, a shared
 * list of UI objects that count as touched, conversions between battle-camera and UI-camera space,
 * Unix-time countdowns, a textured quad builder, recursive debug dumps and mappings from server
 * error codes to message popups. It also holds Rijndael string encryption (CBC, 256-bit block),
 * Transform and TextMesh helpers, and rich-text utilities. The shared mutable state is the touch
 * list, which TouchUI and UntouchUI edit and IsTouchUI prunes and reads, and a cached newline
 * length. SetText depends on kTagPtn, GetPlainText, the two restriction tables and that cached
 * length, so changing any of them changes how wrapped text is rebuilt.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

public static class Utility
{
	// ///////////////////////////////////////////////////////////
	// Camera
	// ///////////////////////////////////////////////////////////

	public static Camera GetCamera(string cam_name)
	{
		// Returns the first camera in Camera.allCameras whose name matches exactly, or null when
		// none does; allCameras holds only enabled cameras, so a disabled camera with that name is
		// not found.
		Camera camera = null;
		Camera[] cameras = Camera.allCameras;
		foreach (Camera cam in cameras)
		{
			if (cam.name == cam_name)
			{
				camera = cam;
				break;
			}
		}
		return camera;
	}

	// ///////////////////////////////////////////////////////////
	// Touch
	// ///////////////////////////////////////////////////////////
	static List<UnityEngine.Object> _touchUI = new List<UnityEngine.Object>();

	/// <summary>
	/// Returns true when the filter, an LWF button press, a scroll list or any registered object
	/// reports a touch. Destroyed Unity objects compare equal to null, so pruning must come before
	/// the Count check, or a destroyed registration would keep this returning true.
	/// </summary>
	public static bool IsTouchUI()
	{
		// 既に削除されている場合のみ反応していたUIがあるため、この時点で削除しておく
		_touchUI.RemoveAll( i => i == null );
		return UIFilter.isExist || LWFObjectEx.IsPressAnyButton() || UIScrollList.IsTouchAnyInstance() || _touchUI.Count > 0;
	}

	/// <summary>
	/// Registers obj at most once, so one UntouchUI call clears it; the two calls must pair up,
	/// since a registered object that stays alive keeps IsTouchUI returning true.
	/// </summary>
	public static void TouchUI(UnityEngine.Object obj)
	{
		if (!_touchUI.Contains(obj))
		{
			_touchUI.Add(obj);
		}
	}

	public static void UntouchUI(UnityEngine.Object obj)
	{
		_touchUI.Remove(obj);
	}

	/// <summary>
	/// Runs func on every registered entry in registration order; destroyed objects are only pruned
	/// by IsTouchUI, so func may receive entries that compare equal to null.
	/// </summary>
	public static void TouchUIInspect(Action<UnityEngine.Object> func)
	{
		_touchUI.ForEach(func);
	}

	/// <summary>
	/// Maps a world point seen by the battle camera to the point at the same viewport position for
	/// the UI camera; the viewport z, the distance from the battle camera, is reused as the
	/// distance from the UI camera. UIToWorldPoint runs the same two steps in reverse.
	/// </summary>
	public static Vector3 WorldToUIPoint(Vector3 point)
	{
		point = BattleCamera.Instance.main_cam.WorldToViewportPoint(point);
		return UICamera.instance.ViewportToWorldPoint(point);
	}

	public static Vector3 UIToWorldPoint(Vector3 point)
	{
		point = UICamera.instance.WorldToViewportPoint(point);
		return BattleCamera.Instance.main_cam.ViewportToWorldPoint(point);
	}


	// /////////////////////////////////////////////////////////////////////////////
	// Other
	// /////////////////////////////////////////////////////////////////////////////

	/// <summary>
	/// 変数名をキャメルケースに変換 (Ex.onAttackEffect -> OnAttackEffect)
	/// </summary>
	/// <returns>The camel case.</returns>
	/// <param name="fromText">変換したい変数命</param>
	public static string GetCamelCaseString (string fromText) {
		// Splits on underscores, lowers each part and upper-cases its first letter before joining:
		// "on_attack_effect" gives "OnAttackEffect", while "onAttackEffect" has no underscore and
		// gives "Onattackeffect". Every part must be non-empty; a leading, trailing or doubled
		// underscore makes Substring(0,1) throw.
		string[] partsOfName = fromText.Split('_');
		string result = string.Empty;
		foreach (string part in partsOfName) {
			string target = part.ToLower ();
			target = target.Substring(0,1).ToUpper() + target.Substring(1);
			result += target;
		}
		return result;
	}

	/// <summary>
	/// Adds the seconds to the Unix epoch taken as UTC and converts the result to the device's
	/// local time zone, so 0 gives the epoch itself expressed in local time.
	/// </summary>
	public static DateTime GetLocalTimeFromUnixTime(int unixTime) {
		DateTime converted = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return converted.AddSeconds(unixTime).ToLocalTime();
	}

	/// <summary>
	/// Splits a count of seconds into days, hours, minutes and seconds, keeping the raw count in
	/// total.
	/// </summary>
	public class LeftTime {
		public readonly int day;
		public readonly int hour;
		public readonly int min;
		public readonly int sec;
		public readonly long total;

		/// <summary>
		/// For 90061 seconds: day = 90061 / 86400 = 1, hour = 3661 / 3600 = 1, min = 61 / 60 = 1
		/// and sec = 1. A count of zero or below leaves all four parts at 0 while total still holds
		/// the value, so callers can test total &lt;= 0 to see that the time has passed.
		/// </summary>
		public LeftTime(long totalSec) {
			if (totalSec > 0) {
				day = (int)(totalSec / 86400);
				hour = (int)((totalSec % 86400) / 3600);
				min = (int)((totalSec % 3600) / 60);
				sec = (int)(totalSec % 60);
			} 
			total = totalSec;
		}
	}

	/// <summary>
	/// Converts the Unix time to local time and subtracts Work.currentTime in ticks; dividing by
	/// TicksPerSecond truncates toward zero, so a deadline less than a second away in either
	/// direction gives 0.
	/// </summary>
	public static LeftTime GetLeftTimeToUnixTime(int unixTime) {
		DateTime end = GetLocalTimeFromUnixTime(unixTime);
		DateTime now = Work.currentTime;
		long sec = (end.Ticks - now.Ticks) / TimeSpan.TicksPerSecond;
		return new LeftTime(sec);
	}

	/// <summary>
	/// Coroutine that yields one frame at a time until check returns true; check is called once per
	/// resume, and if it is already true the coroutine ends without yielding.
	/// </summary>
	public static IEnumerator CoWaitTrue(Func<bool> check)
	{
		while (!check())
		{
			yield return null;
		}
	}

	/// <summary>
	/// Half-open window measured against Work.currentTime: true from start inclusive up to but not
	/// including end; with end at or before start it is always false.
	/// </summary>
	public static bool IsInTime(DateTime start, DateTime end)
	{
		DateTime now = Work.currentTime;
		return start <= now && now < end;
	}

	/// <summary>
	/// Builds a GameObject with its own new Mesh and Material that draw tex on a width × height
	/// quad centred on its local origin in the XY plane. With a parent it is attached and zeroed
	/// locally; without one, the zeroed localPosition is the world origin.
	/// </summary>
	public static GameObject Create2D(string name, Texture2D tex, float width, float height, GameObject parent = null, string layer = null, string shader = "Ss/NonColorMixAlpha")
	{
		GameObject self = new GameObject(name);

		if (parent != null)
		{
			self.transform.parent = parent.transform;
		}

		self.transform.localPosition = Vector3.zero;
		self.transform.localRotation = Quaternion.identity;

		MeshFilter	meshFilter = self.AddComponent(typeof(MeshFilter)) as MeshFilter;
		MeshRenderer meshRender = self.AddComponent(typeof(MeshRenderer)) as MeshRenderer;
		
		Mesh mesh = new Mesh();
		Material material = new Material(Shader.Find(shader));
		
		// Half extents: width 4 and height 2 put the corners at x = ±2 and y = ±1.
		float X = width * 0.5f;
		float _X = -X;
		float Y = height * 0.5f;
		float _Y = -Y;

		// Vertex order is top-left, top-right, bottom-left, bottom-right; the UVs map the whole
		// texture onto them and the triangles (0,1,2) and (3,2,1) index this order, so the three
		// arrays must be changed together.
		mesh.vertices = new Vector3[] {
				new Vector3(_X, Y, 0),
				new Vector3(X, Y, 0),
				new Vector3(_X, _Y, 0),
				new Vector3(X, _Y, 0)
		};
		mesh.uv = new Vector2[] {
				new Vector2(0f, 1f),
				new Vector2(1f, 1f),
				new Vector2(0f, 0f),
				new Vector2(1f, 0f)
		};
		mesh.colors = Enumerable.Repeat(Color.white, 4).ToArray ();
		mesh.triangles = new int[] {
				0, 1, 2, 3, 2, 1,
		};

		material.color = Color.white;
		material.mainTexture = tex;

		meshRender.sharedMaterial = material;
		meshFilter.sharedMesh = mesh;

		// An explicit layer name wins, then the parent's layer; with neither the object keeps the
		// layer a new GameObject starts with.
		if (!String.IsNullOrEmpty(layer))
		{
			self.layer = LayerMask.NameToLayer(layer);
		}
		else if (parent != null)
		{
			self.layer = parent.layer;
		}

		return self;
	}

	// ハッシュ,配列の値をデバッグ表示する
	public static void Dump(string label, object map)
	{
		// Only dictionaries and lists are dumped; any other value, including null, logs nothing.
		if (map is IDictionary)
		{
			DumpHash(label, map as IDictionary);
		}
		else if (map is IList)
		{
			DumpList(label, map as IList);
		}
	}

	/// <summary>
	/// Appends one line per key, indented two spaces per nesting level, and recurses into nested
	/// dictionaries and lists with indent + 1 while sharing the same builder. Only the outermost
	/// call, with indent 0, adds the label line and writes the text to the log, so nested values
	/// are logged once as part of their parent.
	/// </summary>
	static void DumpHash(string label, IDictionary map, StringBuilder sb = null, int indent = 0) {
		if (sb == null) {
			sb = new StringBuilder ();
			sb.AppendLine (label);
		}
		
		foreach (var key in map.Keys) {
			for(int i = 0; i < indent; ++i) {
				sb.Append("  ");
			}
			
			var obj = map [key];
			if (obj == null) {
				sb.AppendLine (string.Format ("{0} : null", key));
			} else if (obj is IDictionary) {
				sb.AppendLine (string.Format ("{0} : Hash", key));
				DumpHash(string.Empty, obj as IDictionary, sb, indent + 1);
			} else if (obj is IList) {
				sb.AppendLine (string.Format ("{0} : Array", key));
				DumpList(string.Empty, obj as IList, sb, indent + 1);
			} else if (obj is Array) {
				sb.AppendLine (string.Format ("{0} : Array", key));
				DumpList(string.Empty, (obj as Array).OfType<object>().ToList(), sb, indent + 1);
			} else {
				// Leaf values print as "key : value [type]", using the value's ToString and
				// runtime type.
				sb.AppendLine (string.Format ("{0} : {1} [{2}]", key, obj.ToString (), obj.GetType ()));
			}
		}

		if (indent == 0) {
			Debug.Log(sb.ToString ());
		}
	}
	
	/// <summary>
	/// Same scheme as DumpHash, but each item is labelled by its index in brackets, such as "[0] :
	/// Hash", and the list is walked in index order.
	/// </summary>
	static void DumpList(string label, IList list, StringBuilder sb = null, int indent = 0) {
		if (sb == null) {
			sb = new StringBuilder ();
			sb.AppendLine (label);
		}

		for (int i = 0; i < list.Count; ++i) {
			for(int j = 0; j < indent; ++j) {
				sb.Append("  ");
			}
			
			var obj = list[i];
			if (obj == null) {
				sb.AppendLine (string.Format ("[{0}] : null", i));
			} else if (obj is IDictionary) {
				sb.AppendLine (string.Format ("[{0}] : Hash", i));
				DumpHash(string.Empty, obj as IDictionary, sb, indent + 1);
			} else if (obj is IList) {
				sb.AppendLine (string.Format ("[{0}] : Array", i));
				DumpList(string.Empty, obj as IList, sb, indent + 1);
			} else if (obj is Array) {
				sb.AppendLine (string.Format ("[{0}] : Array", i));
				DumpList(string.Empty, (obj as Array).OfType<object>().ToList(), sb, indent + 1);
			} else {
				sb.AppendLine (string.Format ("[{0}] : {1} [{2}]", i, obj.ToString (), obj.GetType ()));
			}
		}
		
		if (indent == 0) {
			Debug.Log(sb.ToString ());
		}
	}
	
	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckFriendError(CommandResult result,  CommandError error = null, Action callback = null)
	{
		// Maps a friend command reply to a popup. A null result shows the generic error, an error
		// field of 0 returns null, codes 1 to 7 show their own friend message and any other code
		// shows the generic error. A result without an integer error field also returns null, like
		// success. A shown popup's object from MessagePopup.Check is returned, with callback
		// passed on to it.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;
		
		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // フレンドルーム参加上限
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_CHAT_JOIN_MAX), callback);
			case 2: // 申請済み
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_ALREADY_REQUEST), callback);
			case 3: // フレンド登録済み
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_ALREADY_FRIEND), callback);
			case 4: // 対象のユーザーが存在しない
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_NOTFOUND_USER), callback);
			case 5: // 申請が存在しない
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_NOTFOUND_REQUEST), callback);
			case 6: // 自分の登録数いっぱい
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_MY_OVER_FRIEND), callback);
			case 7: // 相手の登録数いっぱい
				return MessagePopup.Check(Lang.Get(Lang.Friend.ERROR_TARGET_OVER_FRIEND), callback);
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}
		
		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Same flow as CheckFriendError for follow replies, but known codes pass a title: the follow
	/// title for codes 1 to 4 and the remove-follower title for code 5; the generic error popup has
	/// no title.
	/// </summary>
	public static UnityEngine.Object CheckFollowError(CommandResult result,  CommandError error = null, Action callback = null)
	{
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;
		
		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // 登録数いっぱい
				return MessagePopup.Check(Lang.Get(Lang.Follow.ERROR_FOLLOWER_OVER), callback, Lang.Get(Lang.Follow.FollowTitle));
			case 2: // 登録済み
				return MessagePopup.Check(Lang.Get(Lang.Follow.ERROR_ALREADY_FOLLOW), callback, Lang.Get(Lang.Follow.FollowTitle));
			case 3: // 既に解除されている
				return MessagePopup.Check(Lang.Get(Lang.Follow.ERROR_ALREADY_REMOVE), callback, Lang.Get(Lang.Follow.FollowTitle));
			case 4: // 登録できる最大数をこえている
				return MessagePopup.Check(Lang.Get(Lang.Follow.ERROR_FOLLOW_OVER), callback, Lang.Get(Lang.Follow.FollowTitle));
			case 5: // 解除できない
				return MessagePopup.Check(Lang.Get(Lang.Follow.ERROR_NOT_REMOVE), callback, Lang.Get(Lang.Follow.RemoveFollowerTitle));
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}
		
		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckRoomError(CommandResult result,  CommandError error = null, Action callback = null)
	{
		// Same flow for battle room replies; besides code 1 the known codes lie in the 101–104 and
		// 201–206 ranges, and their order in the switch does not matter.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;

		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // 魔石がない
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_USE_STONE_NONE), callback);
			case 101: // 終わったバトル
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_BATTLE_ALREADY_END), callback);
			case 103: // 敗北した終わったバトル
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_BATTLE_DEFEAT), callback);
			case 102: // 失敗した終わったバトル
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_BATTLE_FAILED), callback);
			case 202: // マッチング人数以上の参加者
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_MATCH_JOIN_OVER), callback);
			case 201: // マッチング人数5人以上で人数が足りない
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_MATCH_NOTNUMBER_PASS), callback);
			case 203: // 加入したスタミナがなくなった
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_MATCH_NOTSTAMINA), callback);
			case 204: // もうヘルプしている
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_MATCH_ALREADY_HELP), callback);
			case 205: // 決勝戦に到達している
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_MATCH_NOTJOIN_FINAL), callback);
			case 206: // HPが足りない
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_MATCH_NOTJOIN_HP), callback);
			case 104: // バトル中にも関わらず決勝戦が終わってしまったエラー
				return MessagePopup.Check(Lang.Get(Lang.BattleSelect.ERROR_BATTLE_FINAL_WAR_END), callback);

			default:
				proErr = Lang.Error.Error;
				break;
			}
		}

		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckStRecoveryError(CommandResult result,  CommandError error = null, Action callback = null)
	{
		// Same flow for stamina recovery replies, with known codes 1 and 2.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;

		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // 魔石がない
				return MessagePopup.Check(Lang.Get(Lang.User.ERROR_USE_STONE_NONE), callback);
			case 2: // スタミナが全回復しているため使用できない
				return MessagePopup.Check(Lang.Get(Lang.User.ERROR_ALREADY_STAMINA_MAX), callback);
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}

		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckEquipError(CommandResult result,  CommandError error = null, Action callback = null)
	{
		// Same flow for equip replies; only codes 3, 6 and 7 have messages, so codes 1, 2, 4 and 5
		// fall to the generic error popup.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;
		
		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 3: // 装備スロット不足
				return MessagePopup.Check(Lang.Get(Lang.Equip.ErrorSetEquipNum), callback, Lang.Get(Lang.Equip.EquipTitle));
			case 6: // 装備スロット空き
				return MessagePopup.Check(Lang.Get(Lang.Equip.ErrorSetEquipType), callback, Lang.Get(Lang.Equip.EquipTitle));
			case 7: // 装備上限
				return MessagePopup.Check(Lang.Get(Lang.Equip.ErrorSetEquipOver), callback, Lang.Get(Lang.Equip.EquipTitle));				
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}
		
		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckSetPasswardError(CommandResult result,  CommandError error = null, Action callback = null)
	{
		// Same flow for password replies, with known codes 1 to 3 shown under the password-setting
		// title.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;
		
		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // DB更新に失敗
				return MessagePopup.Check(Lang.Get(Lang.Option.ErrorUpdateFaild), callback, Lang.Get(Lang.Option.SetPasswordTitle));
			case 2: // そもそもそのアカウントが存在していない
				return MessagePopup.Check(Lang.Get(Lang.Option.ErrorAccountNotExist), callback, Lang.Get(Lang.Option.SetPasswordTitle));
			case 3: // 同じパスワードを設定しようとしているエラー
				return MessagePopup.Check(Lang.Get(Lang.Option.ErrorNotChangePassword), callback, Lang.Get(Lang.Option.SetPasswordTitle));
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}
		
		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckTakeOverError(CommandResult result, CommandError error = null, Action callback = null)
	{
		// Same flow for take-over replies; code 4 shows the network response error text under the
		// take-over title rather than the untitled generic error.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;
		
		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // 入力値チェック
				return MessagePopup.Check(Lang.Get(Lang.Option.ErrorInput), callback, Lang.Get(Lang.Option.TakeOverTitle));
			case 2: // 禁止ワードチェック
				return MessagePopup.Check(Lang.Get(Lang.Option.ErrorBan), callback, Lang.Get(Lang.Option.TakeOverTitle));
			case 3: // 引き継ぎ回数チェック
				return MessagePopup.Check(Lang.Get(Lang.Option.ErrorTakeOverCount), callback, Lang.Get(Lang.Option.TakeOverTitle));
			case 4: // システムエラー
				return MessagePopup.Check(Lang.Get(Lang.Error.NetRespError), callback, Lang.Get(Lang.Option.TakeOverTitle));
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}
		
		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}

	/// <summary>
	/// Errorのチェック
	/// </summary>
	public static UnityEngine.Object CheckInviteError(CommandResult result, CommandError error = null, Action callback = null)
	{
		// Same flow for invite replies; code 3 formats its message with the INVITE_LEVEL_MAX entry
		// read from Work.csdef.invite when the popup is built.
		int errorCode = 0;
		Lang.Error	proErr = Lang.Error.None;
		
		if (result == null)
		{
			// ネットに繋げ無かった
			proErr = Lang.Error.Error;
		}
		else if (result.TryGetInt("error", out errorCode))
		{
			switch (errorCode)
			{
			case 0: // 0以外は失敗
				return null;
			case 1: // 入力値チェック
				return MessagePopup.Check(Lang.Get(Lang.Invite.ErrorInvalidID), callback, Lang.Get(Lang.Invite.InviteTitle));
			case 2: // 自分のIDは入力出来ない
				return MessagePopup.Check(Lang.Get(Lang.Invite.ErrorSelfID), callback, Lang.Get(Lang.Invite.InviteTitle));
			case 3: // 指定したレベル以下
				var level = Work.csdef.invite[CSDefine.Invite.INVITE_LEVEL_MAX];
				return MessagePopup.Check(Lang.Format(Lang.Invite.ErrorLevelOver, level), callback, Lang.Get(Lang.Invite.InviteTitle));
			case 4: // 既に登録済み
				return MessagePopup.Check(Lang.Get(Lang.Invite.ErrorRegisted), callback, Lang.Get(Lang.Invite.InviteTitle));
			case 5: // 招待回数を超過している
				return MessagePopup.Check(Lang.Get(Lang.Invite.ErrorInviteNumOver), callback, Lang.Get(Lang.Invite.InviteTitle));
			default:
				proErr = Lang.Error.Error;
				break;
			}
		}
		
		if (proErr != Lang.Error.None)
		{
			return MessagePopup.Check(Lang.Get(proErr), callback);
		}
		return null;
	}
	
	// 暗号化のハッシュを取る
	public static string GetHashCode(string key)
	{
		// hashを取る
		UTF8Encoding encoding = new UTF8Encoding();
		// Hashes the UTF-8 bytes of key with SHA-1 and returns the 20-byte digest as 40 upper-case
		// hex digits, since BitConverter.ToString writes pairs such as "AB-CD" and the dashes are
		// removed.
		byte[] hash = encoding.GetBytes(key);
		SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider();
		byte[] hashed = sha1.ComputeHash(hash);
		string key_hash = BitConverter.ToString(hashed).Replace("-", string.Empty);
		return key_hash;
	}

	// 暗号化
	public static byte[] Encryptic(string key, string data)
	{
		// Encrypts data with Rijndael in CBC mode with PKCS7 padding and a 256-bit block. The key
		// is the UTF-8 bytes of key and must be 16, 24 or 32 bytes long; other lengths make
		// CreateEncryptor throw, and any failure returns an empty array instead of an exception.
		try {
			RijndaelManaged rijndaelManaged = new RijndaelManaged(); 
			rijndaelManaged.Padding = PaddingMode.PKCS7; 
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.KeySize = 256; 
			rijndaelManaged.BlockSize = 256; 
			rijndaelManaged.GenerateIV();
			byte[] IV = rijndaelManaged.IV; 
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes (key);
			ICryptoTransform ictE = rijndaelManaged.CreateEncryptor(keyBytes, IV);
			MemoryStream msEncrypt = new MemoryStream();
			CryptoStream csEncrypt = new CryptoStream(msEncrypt, ictE, CryptoStreamMode.Write);
			UTF8Encoding encoding = new UTF8Encoding();
			byte[] xs = encoding.GetBytes(data);
		
			// A fresh random IV is written through the encryptor ahead of the data, so the output
			// is the ciphertext of IV followed by data, one 32-byte block longer than the data
			// alone; Decryptic relies on this layout.
			csEncrypt.Write(IV, 0, IV.Length);
			csEncrypt.Write(xs, 0, xs.Length);
			csEncrypt.FlushFinalBlock();
			return msEncrypt.ToArray();
		}
		catch {
			return new byte[0];
		}
	}

	// 複合化
	public static string Decryptic(string key, byte[] dataBytes)
	{
		// Reverses Encryptic with the same settings and key. It takes the first 32-byte ciphertext
		// block as the IV and decrypts only the blocks after it: in CBC each block is decrypted
		// and XORed with the ciphertext block before it, so the rest yields the original data
		// without needing the random IV. Input of one block or less returns an empty string, as
		// does any exception, such as one from bad padding.
		try {
			RijndaelManaged rijndaelManaged = new RijndaelManaged();
			rijndaelManaged.Padding = PaddingMode.PKCS7; 
			rijndaelManaged.Mode = CipherMode.CBC;
			rijndaelManaged.KeySize = 256;
			rijndaelManaged.BlockSize = 256;
			// KeySize and BlockSize are both 256 bits, so KeySize / 8 gives the 32-byte block
			// length; this holds only while the two stay equal.
			byte[] IV = new byte[(rijndaelManaged.KeySize)/8];
			if(IV.Length >= dataBytes.Length) return string.Empty;
			System.Buffer.BlockCopy(dataBytes, 0, IV, 0, IV.Length);
			byte[] keyBytes = System.Text.Encoding.UTF8.GetBytes (key);
			ICryptoTransform ictD = rijndaelManaged.CreateDecryptor(keyBytes, IV);
			MemoryStream msDecrypt = new MemoryStream(dataBytes, (int)IV.Length, ((int)dataBytes.Length) - (int)IV.Length);
			CryptoStream csDecrypt = new CryptoStream(msDecrypt, ictD, CryptoStreamMode.Read);
			UTF8Encoding encoding = new UTF8Encoding();
			// The buffer is as long as the ciphertext, so after PKCS7 padding is removed the rest
			// stays zero bytes. Only the bytes actually read are decoded into the returned
			// string.
			byte[] xs = new byte[dataBytes.Length - IV.Length];
			int readLength = 0;
			int readCount;
			// CryptoStream may return fewer bytes than asked, so reading loops until it returns 0,
			// with readLength counting the plaintext bytes.
			while ((readCount = csDecrypt.Read(xs, readLength, xs.Length - readLength)) > 0)
			{
				readLength += readCount;
			}
			return encoding.GetString(xs, 0, readLength);
		}
		catch {
			return string.Empty;
		}
	}

	/// <summary>
	/// Comparison for List.Sort that orders components by name with string.CompareTo, which is
	/// culture-sensitive.
	/// </summary>
	public static int ComponentSortByName(Component x, Component y)
	{
		return x.name.CompareTo(y.name);
	}

	/// <summary>
	/// Sets the layer recursively.
	/// http://wiki.unity3d.com/index.php?title=Utilities/Set_LayerRecursively
	/// </summary>
	/// <param name="This">This.</param>
	/// <param name="layer">Layer.</param>
	public static void SetLayerRecursively(this GameObject This, int layer) { 
		// Sets the layer on this object and, depth first, on every descendant, inactive ones
		// included.
		This.layer = layer;
		foreach (Transform child in This.transform) {
			SetLayerRecursively(child.gameObject, layer);
		}
	}

	public static GameObject Instantiate(this GameObject This)
	{
		return UnityEngine.Object.Instantiate(This) as GameObject;
	}

	/// <summary>
	/// Clones the object and returns its T component, or null when the clone has none; the clone is
	/// created either way and stays in the scene.
	/// </summary>
	public static T Instantiate<T>(this GameObject This) where T : Component
	{
		GameObject go = UnityEngine.Object.Instantiate(This) as GameObject;
		return go.GetComponent<T>();
	}

	public static GameObject CreateGameObject(string name, UnityEngine.Object prefab, Transform parent)
	{
		// prefab must be a GameObject: the as cast gives null for any other object and the next
		// line then throws. Assigning transform.parent keeps the clone's world position, so its
		// local values change.
		GameObject go = UnityEngine.Object.Instantiate(prefab) as GameObject;
		go.name = name;
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Returns the first descendant with the given name. Direct children are checked first, then
	/// each child that has children is searched in turn by the same rule, so a match deep in an
	/// earlier child's subtree wins over a shallower match under a later child.
	/// </summary>
	private static Transform FindChild(this Transform transform, string name)
	{
		// まずは直下で探す
		foreach (Transform child in transform)
		{
			if (child.name == name)
				return child;
		}

		// 無かったら再起処理で階層を深くして探す
		foreach (Transform child in transform)
		{
			if (0 < child.childCount)
			{
				Transform t = FindChild(child, name);
				if (t) // 見つかったら
					return t;
			}
		}

		// どっちも見つからなかったらnullで返す
		return null;
	}
	
	/// <summary>
	/// These setters replace one or two world-space coordinates and keep the rest; the SetLocal
	/// forms do the same on localPosition, relative to the parent.
	/// </summary>
	public static void SetX(this Transform transform, float x)
	{
		transform.position = new Vector3(x, transform.position.y, transform.position.z);
	}

	public static void SetY(this Transform transform, float y)
	{
		transform.position = new Vector3(transform.position.x, y, transform.position.z);
	}

	public static void SetZ(this Transform transform, float z)
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, z);
	}

	public static void SetXY(this Transform transform, Vector2 position)
	{
		transform.position = new Vector3(position.x, position.y, transform.position.z);
	}

	public static void SetXY(this Transform transform, float x, float y)
	{
		transform.position = new Vector3(x, y, transform.position.z);
	}

	public static void SetLocalX(this Transform transform, float x)
	{
		transform.localPosition = new Vector3(x, transform.localPosition.y, transform.localPosition.z);
	}

	public static void SetLocalY(this Transform transform, float y)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, y, transform.localPosition.z);
	}

	public static void SetLocalZ(this Transform transform, float z)
	{
		transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, z);
	}

	public static void SetLocalXY(this Transform transform, Vector2 position)
	{
		transform.localPosition = new Vector3(position.x, position.y, transform.localPosition.z);
	}

	public static void SetLocalXY(this Transform transform, float x, float y)
	{
		transform.localPosition = new Vector3(x, y, transform.localPosition.z);
	}

	/// <summary>
	/// Keeps world x and y and sets world z from the named entry of UIDepthSetting; the float
	/// overload sets z directly.
	/// </summary>
	public static void SetDepth(this Transform transform, string depthName)
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, UIDepthSetting.GetZ(depthName));
	}

	public static void SetDepth(this Transform transform, float depth)
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, depth);
	}

	/// <summary>
	/// Opening or closing b, i, color and size tags, where color and size may carry a value such as
	/// =#FF0000 or =24. SetText also uses these patterns to find the tags it puts back.
	/// </summary>
	public static readonly string[] kTagPtn = new string[] { @"</?b>", @"</?i>", @"</?color[=#a-zA-Z0-9]*>", @"</?size[=0-9]*>" };

	/// <summary>
	/// Removes every match of each pattern in turn; other text, including unlisted tags, is kept.
	/// </summary>
	public static string GetPlainText(string text)
	{
		for (int i = 0; i < kTagPtn.Length; ++i)
		{
			text = Regex.Replace(text, kTagPtn[i], string.Empty);
		}
		return text;
	}

	/// <summary>
	/// Shows text on one line within width. The full text is set first and only replaced when a
	/// line break or an overflow is found; with rich text on, widths are measured on the plain
	/// text, and a cut result is plain, without its tags.
	/// </summary>
	public static void SetTextOneLine(this TextMesh tm, string text, float width)
	{
		tm.text = text;
		if(tm.richText)
		{
			text = GetPlainText(text);
		}
		// Glyph widths are scaled by characterSize / 10; characters without glyph info add no
		// width.
		float scale = (tm.characterSize / 10f);
		Font f = tm.font;
		CharacterInfo ci;
		float w = 0;
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			if (c == '\n' || c == '\r')
			{
				tm.text = text.Substring(0, i);
				break;
			}
			else if(f.GetCharacterInfo(c, out ci, tm.fontSize))
			{
				float cw = ci.width * scale;
				w += cw;
				// On overflow the last glyph's width is taken back, then characters are dropped
				// from the end while the width plus 13 × scale still exceeds width, and an
				// ellipsis is appended; with scale 0.5 the kept text must leave 6.5 units free.
				if (w > width)
				{
					w -= cw;
					while(i > 0 && (w + 13 * scale) > width)
					{
						if(!f.GetCharacterInfo(text[--i], out ci, tm.fontSize)) break;
						w -= ci.width * scale;
					}
					tm.text = text.Substring(0, i) + "…";
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Searched with Array.BinarySearch in SetText, so it must stay in ascending order; when the
	/// overflowing character is found here, the break moves after it, keeping it at the end of the
	/// current line.
	/// </summary>
	static ushort[] s_HeadRestrain = new ushort[]{
		0x0021, 0x0029, 0x002C, 0x002E, 0x003A,
		0x003B, 0x003F, 0x005D, 0x00A2, 0x00B0,
		0x00BB, 0x2010, 0x2013, 0x2019, 0x201D,
		0x2032, 0x2033, 0x203C, 0x2047, 0x2048,
		0x2049, 0x2103, 0x3001, 0x3002, 0x3003,
		0x3005, 0x3009, 0x300B, 0x300D, 0x300F,
		0x3011, 0x3015, 0x3017, 0x3019, 0x301C,
		0x301F, 0x3041, 0x3043, 0x3045, 0x3047,
		0x3049, 0x3063, 0x3083, 0x3085, 0x3087,
		0x308E, 0x309D, 0x309E, 0x30A0, 0x30A1,
		0x30A3, 0x30A5, 0x30A7, 0x30A9, 0x30C3,
		0x30E3, 0x30E5, 0x30E7, 0x30EE, 0x30F5,
		0x30F6, 0x30FB, 0x30FC, 0x30FD, 0x30FE,
		0xFF01, 0xFF05, 0xFF09, 0xFF0C, 0xFF0E,
		0xFF1A, 0xFF1B, 0xFF1D, 0xFF1E, 0xFF1F,
		0xFF3D, 0xFF3F, 0xFF5D, 0xFF5E, 0xFF60,
		0xFF61, 0xFF63, 0xFF64,
	};

	/// <summary>
	/// Also binary searched, so it must stay sorted; when the character before the break is found
	/// here, the break moves one character later.
	/// </summary>
	static ushort[] s_EndRestrain = new ushort[]{
		0x0028, 0x005B, 0x00AB, 0x2018, 0x201C,
		0x201D, 0x3008, 0x300A, 0x300C, 0x300E,
		0x3010, 0x3014, 0x3016, 0x3018, 0x301D,
		0xFF04, 0xFF08, 0xFF1C, 0xFF3B, 0xFF5B,
		0xFF5F, 0xFFE5,
	};
	/// <summary>
	/// Cached length of the newline AppendLine writes; 0 means it has not been measured yet.
	/// </summary>
	static int s_returnCodeLength = 0;
	
	/// <summary>
	/// Measures Environment.NewLine through AppendLine once: 1 for "\n", 2 for "\r\n".
	/// </summary>
	static int GetReturnCodeRength()
	{
		if (s_returnCodeLength == 0)
		{
			StringBuilder sb = new StringBuilder();
			string target = sb.AppendLine(string.Empty).ToString();
			s_returnCodeLength = target.Length;
		}
		return s_returnCodeLength;
	}

	/// <summary>
	/// Wraps text into lines no wider than width and, when height &gt; 0, drops the text past that
	/// height. Rich-text tags are recorded with their positions, stripped for measuring and put
	/// back into the wrapped text. If no wrap is needed, tm.text keeps the original text with its
	/// tags.
	/// </summary>
	public static void SetText(this TextMesh tm, string text, float width, float height = 0)
	{
		tm.text = text;
		if (string.IsNullOrEmpty(tm.text))
		{
			return;
		}

		List<System.Text.RegularExpressions.Match> tags = new List<System.Text.RegularExpressions.Match>();
		List<int> returnCodeIndexes = new List<int>();
		if (tm.richText)
		{
			for (int i = 0; i < kTagPtn.Length; ++i)
			{
				System.Text.RegularExpressions.MatchCollection matches = Regex.Matches(text, kTagPtn[i]);
				foreach (System.Text.RegularExpressions.Match m in matches)
				{
					tags.Add(m);
				}
			}

			text = GetPlainText(text);
		}
		
		StringBuilder sb = null;
		float scale = (tm.characterSize / 10f);
		float w = 0;
		float l = 0;
		int start = 0;
		int end = text.Length;
		CharacterInfo ci;
		
		for (int i = 0; i < text.Length; ++i)
		{
			char c = text[i];
			// An explicit line break resets the running width but is not recorded as a break; the
			// newline stays in the text itself, so re-inserting tags needs no shift for it.
			if (c == '\n' || c == '\r')
			{
				w = 0;
			}
			
			else if (tm.font.GetCharacterInfo(c, out ci, tm.fontSize))
			{
				float cw = ci.width * scale;
				w += cw;
				// A break is made only once the line holds at least one character, so a single
				// glyph wider than width still gets its own line. l adds the overflowing glyph's
				// size for each break, and from the second break on, once l passes height, the
				// rest of the text is dropped.
				if (w > width && i != start)
				{
					l += ci.size;
					if (sb != null && height > 0 && l > height)
					{
						end = i;
						break;
					}
					
					if (System.Array.BinarySearch(s_HeadRestrain, (ushort)c) >= 0 || (i >= 0 && System.Array.BinarySearch(s_EndRestrain, (ushort)text[i - 1]) >= 0))
					{
						++i;
					}
					if (sb == null)
					{
						sb = new StringBuilder();
					}
					// Each finished line is written with AppendLine and its break position in the
					// plain text is recorded; the next line starts at i with the overflowing
					// glyph's width.
					sb.AppendLine(text.Substring(start, i - start));
					returnCodeIndexes.Add(i);
					start = i;
					w = cw;
				}
			}
		}

		int returnCodeLength = GetReturnCodeRength();

		if (sb != null)
		{
			// Re-inserts tags in order of their position in the original text, shifting each by
			// one newline per earlier break. Break positions are compared with offset, the length
			// of tags already put back, added, because tag positions count earlier tags and break
			// positions do not. For "<b>ab</b>cd" wrapped after "ab" with a one-character newline,
			// "<b>" goes in at 0 and "</b>" at 5, giving "<b>ab</b>\ncd".
			string sub = sb.Append(text.Substring(start, end - start)).ToString();
			tags.Sort((a, b) => a.Index.CompareTo(b.Index));
			int returnCodeIndex = 0;
			int offset = 0;
			foreach (System.Text.RegularExpressions.Match m in tags)
			{
				for (; returnCodeIndex < returnCodeIndexes.Count && m.Index > returnCodeIndexes[returnCodeIndex] + offset; ++returnCodeIndex);

				int index = m.Index + returnCodeIndex * returnCodeLength;
				// Tags whose position lies past the end of a cut text are appended at the end.
				if (index >= sub.Length)
				{
					sub += m.Value;
				}
				else
				{
					sub = sub.Insert(index, m.Value);
				}
				offset += m.Value.Length;
			}

			tm.text = sub;
		}
	}

	/// <summary>
	/// Replaces only the alpha of the text color; color is a struct returned as a copy, so the
	/// changed value must be written back.
	/// </summary>
	public static void SetAlpha(this TextMesh tm, float alpha)
	{
		Color c = tm.color;
		c.a = alpha;
		tm.color = c;
	}
	
	// 桁数を取得
	public static int GetDigit(this int value)
	{
		// Counts decimal digits by dividing by 10: 12345 gives 5 and 0 gives 1. Any negative value
		// also gives 1, since the first division leaves a value that is not above 0.
		int digit = 1;

		value /= 10;
		while(value > 0)
		{
			++digit;
			value /= 10;
		}
		
		return digit;
	}
	
	/// <summary>
	/// 改行の回数+1を返す
	/// </summary>
	public static int GetLineCount(this string str)
	{
		// Counts '\n' characters by the length lost when removing them: "a\nb\nc" gives 2 + 1 = 3,
		// an empty string gives 1, and a lone '\r' is not counted.
		return str.Length - str.Replace("\n", string.Empty).Length + 1;
	}
	
	/// <summary>
	/// 指定された文字列(Unicode)からJISに定義されていない文字を除外する
	/// </summary>
	/// <returns></returns>
	public static string TrimEx(this string src)
	{
		// Keeps each UTF-16 code unit for which JIS.CodeContains is true, then trims whitespace
		// from both ends; null or empty input gives an empty string.
		if (string.IsNullOrEmpty(src)) {
			return string.Empty;
		}
		StringBuilder retSB = new StringBuilder();
		for (int i = 0; i < src.Length; i++)
		{
			string tgt = src[i].ToString();
			// Encoding.Unicode is little-endian, so the low byte is shifted by 0 and the high byte
			// by 8 and code equals the code unit's value; each half of a surrogate pair is tested
			// alone.
			byte[] bytes = System.Text.Encoding.Unicode.GetBytes(tgt);
			ulong code = 0;
			int shift = 0;
			foreach (byte b in bytes)
			{
				code |= (ulong)((ulong)b << shift);
				shift += 8;
			}

			if (JIS.CodeContains(code)) {
				retSB.Append(tgt);
			}
		}
		return retSB.ToString().Trim();
	}
	
	
	/// <summary>
	/// Matches opening color tags that carry a value; closing tags and a bare &lt;color&gt; are not
	/// matched.
	/// </summary>
	static readonly Regex kColorTagRegex = new Regex( @"<color=[#a-zA-Z0-9]+>" );
	// set color tag alpha
	public static string SetColorTagAlpha(this string str, float alpha)
	{
		// Maps 0–1 to 0–255 by flooring 255 × alpha, so 0.5 gives 127; values outside that range
		// are clamped by the int overload.
		return SetColorTagAlpha(str, Mathf.FloorToInt(255f * alpha));
	}
	
	/// <summary>
	/// Rewrites each opening color tag to carry the given alpha and copies the text between tags
	/// unchanged; a string with no such tag is returned as is. Names in the switch are first turned
	/// into #RRGGBBAA.
	/// </summary>
	public static string SetColorTagAlpha(this string str, int alpha)
	{
		alpha = Mathf.Clamp(alpha, 0, 255);
		
		const int length_color_tag = 7;	// <color=
		int endath = 0;
		StringBuilder sb = null;
		Match m = kColorTagRegex.Match( str );
		while (m.Success) {
			if (sb == null) {
				sb = new StringBuilder();
			}
			sb.Append(str.Substring(endath, m.Index - endath));
			endath = m.Index + m.Length;
			// The value sits between the 7 characters of "<color=" and the closing '>'.
			string col = str.Substring(m.Index + length_color_tag, m.Length - length_color_tag - 1);
			switch(col) {
			case "clear":
				col = "#00000000";
				break;
			case "white":
				col = "#FFFFFFFF";
				break;
			case "grey":
			case "gray":
				col = "#808080FF";
				break;
			case "black":
				col = "#000000FF";
				break;
			case "red":
				col = "#FF0000FF";
				break;
			case "green":
				col = "#00FF00FF";
				break;
			case "blue":
				col = "#0000FFFF";
				break;
			case "cyan":
				col = "#00FFFFFF";
				break;
			case "magenta":
				col = "#FF00FFFF";
				break;
			case "yellow":
				col = "#FFEB04FF";
				break;
			}
			// Only 9-character values, '#' plus eight hex digits, are rewritten; anything else,
			// such as a 7-character #RRGGBB or an unlisted name, logs a warning and becomes
			// <color=black> with no alpha applied.
			if (col.Length != 9) {
				Debug.LogWarning(string.Format("unknown color tag[{0}] in {1}", col, str));
				sb.Append("<color=black>");
				m = m.NextMatch();
				continue;
			}
			// Keeps '#' and the six RGB digits and appends alpha as two upper-case hex digits: red
			// with alpha 128 becomes <color=#FF000080>.
			sb.AppendFormat("<color={0}{1:X2}>", col.Remove(7), alpha);
			m = m.NextMatch();
		}
		if (sb != null) {
			sb.Append(str.Remove(0, endath));
			return sb.ToString();
		}
		return str;
	}
	
	/// <summary>
	/// Every test is strict, so rects that only touch do not intersect: a = (0,0,10,10) and b =
	/// (10,0,5,5) give false because a.xMax 10 &lt;= b.xMin 10. The rects are passed by value, so
	/// normalizing does not change the caller's copies.
	/// </summary>
	public static bool Intersect(this Rect a, Rect b)
	{
		// a、bともにx、y属性が座標で保持されるケースが考えられるので正しい形式に補正しておく
		FlipNegative(ref a);
		FlipNegative(ref b);

		bool rectAOverlapB =
			!(a.xMin >= b.xMax) &&
			!(a.xMax <= b.xMin) &&
			!(a.yMin >= b.yMax) &&
			!(a.yMax <= b.yMin);
		
		return rectAOverlapB;
	}
	/// <summary>
	/// Turns a negative width or height positive and moves x or y so the rect covers the same area:
	/// x = 10 with width -4 becomes x = 6, width 4.
	/// </summary>
	public static void FlipNegative(ref Rect r) {
		float newValue;

		if (r.width < 0) {
			float currentXMax = r.x;
			r.width = newValue = r.width * -1;
			r.x = currentXMax - newValue;
		}
		if (r.height < 0) {
			float currentYMax = r.y;
			r.height = newValue = r.height * -1;
			r.y = currentYMax - newValue;
		}
	}
	
	/// <summary>
	/// Converts a point from the movie's local space with LocalToGlobal and adds it to the
	/// transform's world position with its y negated; z is kept.
	/// </summary>
	public static Vector3 GetMoviePosition(this Transform transform, LWF.Movie movie, float x = 0, float y = 0)
	{
		LWF.Point mpos = movie.LocalToGlobal(new LWF.Point(x, y));
		return new Vector3(transform.position.x + mpos.x, transform.position.y - mpos.y, transform.position.z);
	}
	
	/// <summary>
	/// Returns only that converted offset, with y negated and z set to 0; the transform is not
	/// read.
	/// </summary>
	public static Vector3 GetMovieLocalPosition(this Transform transform, LWF.Movie movie, float x = 0, float y = 0)
	{
		LWF.Point mpos = movie.LocalToGlobal(new LWF.Point( x, y ));
		return new Vector3( mpos.x, -mpos.y, 0 );
	}
	
	/// <summary>
	/// Runs Exec with both arguments 0, then PostExec(false), in that order.
	/// </summary>
	public static void Update(this LWF.Movie movie)
	{
		movie.Exec(0, 0);
		movie.PostExec(false);
	}
	
	/// <summary>
	/// True only for platform ids 0 and 2; every other id gives false.
	/// </summary>
	public static bool CheckPlatform(int platformID)
	{
		if (platformID == 0)
		{
	   		return true;
		}
		else if(platformID == 2)
		{
			 return true;
		}
		else
		{
	   		 return false;
		}
	}
}
