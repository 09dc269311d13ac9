/*
 * Connects the game to an Android push notification plugin: Awake creates the Java plugin object
 * and tells it which GameObject and method to call when a notification arrives. Requests to the
 * plugin carry JSON built with MiniJSON, and the plugin answers by calling methods on this
 * component by name with JSON strings. Those strings become PushNotificationData or
 * PushRegisterResult, whose string constructors swallow parse errors and keep default fields.
 * Token registration keeps one pending callback in a static field until the reply arrives, while
 * notifications go to subscribers of a static event.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using MiniJSON;

/// <summary>
/// プッシュ通知受信データ
/// </summary>
public class PushNotificationData
{
	public int kind;
	public string message;

	public PushNotificationData(string json)
	{
		// Null or empty JSON, or any exception while parsing, leaves kind 0 and message null; JSON
		// that is not an object reaches SetData as null.
		if (string.IsNullOrEmpty(json) == true) { return; }
		try
		{
			SetData(Json.Deserialize(json) as IDictionary<string, object>);
		}
		catch { }
	}

	public PushNotificationData(IDictionary<string, object> data)
	{
		SetData(data);
	}

	public void SetData(IDictionary<string, object> data)
	{
		// A null dictionary resets to kind 0 and an empty message; absent keys keep current
		// values. Conversion errors propagate from here and are swallowed only by the string
		// constructor.
		if (data == null) { kind = 0; message = string.Empty; return; }

		object value;
		if (data.TryGetValue("kind", out value) == true) { kind = Convert.ToInt32(value); }
		if (data.TryGetValue("message", out value) == true) { message = Convert.ToString(value); }
	}
}

/// <summary>
/// プッシュ通知登録
/// </summary>
public class PushRegisterResult
{
	public string deviceToken;

	public PushRegisterResult(string json)
	{
		if (string.IsNullOrEmpty(json) == true) { return; }
		try
		{
			SetData(Json.Deserialize(json) as IDictionary<string, object>);

		}
		catch { }
	}
	public PushRegisterResult(IDictionary<string, object> data)
	{
		SetData(data);
	}

	public void SetData(IDictionary<string, object> data)
	{
		// Same rules as the notification data: null input gives failure with an empty token, and a
		// missing result key leaves isSuccess false.
		if (data == null) { m_result = false; deviceToken = string.Empty; return; }

		object value;
		if (data.TryGetValue("result", out value) == true) { m_result = Convert.ToBoolean(value); }
		if (data.TryGetValue("deviceToken", out value) == true) { deviceToken = Convert.ToString(value); }
	}

	public bool isSuccess { get { return m_result; } }
	private bool m_result = false;
}

/// <summary>
/// プッシュ通知プラグインの修正
/// </summary>
public class PushNotification : MonoBehaviour
{
    //通知受信時に呼ばれるコールバック処理
    public static event Action<PushNotificationData> recvNotificationEvent;

    //単体テスト時に呼ばれるコールバック処理
    public static event Action<string> callbackTestEvent;

    //コールバック先の実態
    private static PushNotification m_instance;

    //プラグイン本体
    private static AndroidJavaObject m_plugin;

    //登録時のコールバックを受けるもの
    private static Action<PushRegisterResult> m_callback;

    void Awake()
    {
        m_instance = this;
        // The plugin calls back by GameObject name and method name, so the receiver methods below
        // must keep their names.
        m_plugin = new AndroidJavaObject("jp.garvetra.kyoshin.plugin.PushNotification");

        if (m_plugin != null)
        {
            //プッシュ通知の受信コールバック
            m_plugin.Call("SetNotificationReceiver", m_instance.name, "OnRecvNotification");
        }
    }

    void OnDestroy()
    {
        if (m_plugin != null)
        {
            // The plugin is static, so disposing it turns every static call below into a no-op
            // until another instance wakes.
            m_plugin.Dispose();
            m_plugin = null;
        }
    }

    //単体テスト用のコールメソッド
    public static void CallFuncA(string msg)
    {
        if (m_plugin != null)
        {
            m_plugin.Call("funcA", msg);
        }
    }

    //単体テスト用のコールメソッド
    public static string CallFuncB(string msg)
    {
        string ret = null;
        if (m_plugin != null)
        {
            // Stays null when the plugin is absent.
            ret = m_plugin.Call<string>("funcB", msg);
        }
        return ret;
    }

    //コールバックテスト用のコールメソッド
    public static void CallFuncC(string msg)
    {
        if (m_plugin != null)
        {
            m_plugin.Call("CallbackTest", m_instance.name, "OnCallBack", msg);
        }
    }

    //単体テスト用のコールバック
    public void OnCallBack(string msg)
    {
        if (callbackTestEvent != null) { callbackTestEvent(msg); }
    }


    //デバイストークンの取得
    public static void RegisterDeviceToken(string productId, Action<PushRegisterResult> callback = null)
    {
		string json;
		var data = new Dictionary<string, object>();
		data.Add("productId", productId);
		json = Json.Serialize(data);

		//コールバックを保持しておく
        m_callback = callback;

        // Only one callback is kept: registering again before the reply replaces it, and the reply
        // clears it so it fires once.
        if (m_plugin != null)
        {
            m_plugin.Call("registerDeviceToken", m_instance.name, "OnRecvDeviceToken", json);
        }
    }

    //デバイストークンの受信コールバック
    public void OnRecvDeviceToken(string json)
    {
        PushRegisterResult resultData = new PushRegisterResult(json);

        //保持していたコールバックを返す
        if (m_callback != null)
        {
            m_callback(resultData);
            m_callback = null;
        }
    }

    //プッシュ通知受信のコールバック
    public void OnRecvNotification(string json)
    {
        PushNotificationData data = new PushNotificationData(json);

        // Parse failures still raise the event, with default data.
        if (recvNotificationEvent != null) { recvNotificationEvent(data); }
    }


    //プッシュ通知の送信テスト
    public static void SendNotification(string msg)
    {
		//ローカル送信の場合はタイトルをデフォルトで用意。
        SendNotification("巨神戦争からのお知らせです", "巨神戦争", msg);
    }
    /// <summary>
    /// Sent to the plugin as JSON under the keys ticker, title and msg.
    /// </summary>
    public static void SendNotification(string ticker, string title, string msg)
    {
		string json;
		{
			var data = new Dictionary<string, object>();
			data.Add("ticker", ticker);
			data.Add("title", title);
			data.Add("msg", msg);
			json = Json.Serialize(data);
		}

		if (m_plugin != null)
		{
			m_plugin.Call("sendNotification", json);
		}
    }
}
