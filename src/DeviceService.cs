/*
 * Wraps a native Android plugin object behind static members that report the advertising ID, the
 * ad-tracking limit setting, network state and a device UUID. The plugin is created when this
 * component wakes. Before that, or after it is destroyed, every query returns a default.
 * RegisterAdvertisingId stores a callback and asks the plugin to reply to this component's
 * GameObject by name. OnRecvAdvertisingId then passes the ID on.
 */
using UnityEngine;

/// <summary>
/// デバイスサービスクラス
/// </summary>
public class DeviceService : MonoBehaviour
{
	/// <summary>
	/// コールバック登録
	/// </summary>
	/// <param name="callback">コールバック（引数は広告ＩＤ）</param>
	public static void RegisterAdvertisingId(System.Action<string> callback)
	{
		m_callback = callback;

		if (m_plugin != null) {
			// m_plugin is set only in Awake, which also sets m_instance, so the instance's name is
			// available here.
			m_plugin.Call("registerAdvertisingId", m_instance.name, "OnRecvAdvertisingId");
		}
	}

	/// <summary>
	/// Awake
	/// </summary>
	void Awake()
	{
		m_instance = this;

		m_plugin = new AndroidJavaObject("jp.garvetra.kyoshin.plugin.DeviceService");
	}

	/// <summary>
	/// Destroy時
	/// </summary>
	void OnDestroy()
	{
		if (m_plugin != null) {
			m_plugin.Dispose();
			// Nulling makes the static members fall back to their defaults once this component is
			// gone.
			m_plugin = null;
		}
	}

	/// <summary>
	/// 広告ＩＤ取得（ネイティブからの返答用）
	/// </summary>
	/// <param name="advertisingId">広告ＩＤ</param>
#pragma warning disable 0168
	public void OnRecvAdvertisingId(string advertisingId)
	{
		if (m_callback != null) {
			m_callback(advertisingId);
			// The callback fires once; further replies are ignored until RegisterAdvertisingId is
			// called again.
			m_callback = null;
		}
	}
#pragma warning restore 0168

	/// <summary>
	/// 広告ＩＤ取得（取得できない場合は空文字が返却される）
	/// </summary>
#pragma warning disable 0169
	static public string AdvertisingId {
		get {
			string ret = string.Empty;
			if (m_plugin != null) {
				ret = m_plugin.Call<string>("getAdvertisingId");
			}
			return ret;
		}
	}
#pragma warning restore 0169

	/// <summary>
	/// ユーザからの広告追跡制限設定状況を取得する
	/// </summary>
	/// <returns><c>true</c>, ユーザからの広告追跡制限設定がある場合。</returns>
	/// <returns><c>false</c>, ユーザからの広告追跡制限設定がない場合。</returns>
	public static bool IsLimitAdTrackingEnabled()
	{
		bool ret = false;
		if (m_plugin != null) {
			ret = m_plugin.Call<bool>("isLimitAdTrackingEnabled");
		}
		return ret;
	}

	/// <summary>
	/// ネットワーク接続の有無を判断する
	/// </summary>
	/// <returns><c>true</c>, ネットワーク接続中の場合。</returns>
	/// <returns><c>false</c>, ネットワーク未接続の場合。</returns>
	public static bool IsNetworkAvailable()
	{
		// Without the plugin, the network is assumed available rather than offline.
		bool ret = true;
		if (m_plugin != null) {
			ret = m_plugin.Call<bool>("isNetworkAvailable");
		}
		return ret;
	}

	/// <summary>
	/// 端末UUIDを取得する
	/// </summary>
#pragma warning disable 0169
	static public string deviceUUID {
		get {
			string ret = string.Empty;
			if (m_plugin != null) {
				ret = m_plugin.Call<string>("getDeviceUUID"
					,"YOUR_DEVICE_UUID_KEY");
			}
			return ret;
		}
	}
#pragma warning restore 0169

	// メンバ変数
	static private DeviceService		m_instance	= null;
	static private AndroidJavaObject	m_plugin	= null;
	static private System.Action<string>	m_callback	= null;
}
