using UnityEngine;
using System.Collections.Generic;
using Garvetra.WT.WebApi;

/// <summary>
/// ビルド・環境設定.
/// サーバーのアドレスと環境名は Resources/Settings/Config (JSON) から読む.
/// </summary>
public static class Config
{
	/// <summary>
	/// 設定ファイル (Resources).
	/// </summary>
	private const string	kSettingsPath	= "Settings/Config";

	/// <summary>
	/// WebAPI のタイムアウト (ms).
	/// </summary>
	private const int		kWebApiTimeout	= 10000;

	private static IDictionary< string, object >	s_settings;

	static Config()
	{
		var asset = Resources.Load( kSettingsPath, typeof( TextAsset ) ) as TextAsset;
		s_settings = ( asset != null ) ? MiniJSON.Json.Deserialize( asset.text ) as IDictionary< string, object > : null;
		if( s_settings == null )
		{
			Debug.LogError( "Config: Resources/" + kSettingsPath + " is missing or not JSON." );
			s_settings = new Dictionary< string, object >();
		}
	}

	private static string Get( string key )
	{
		object value;
		return s_settings.TryGetValue( key, out value ) ? System.Convert.ToString( value ) : string.Empty;
	}

	//----------------------------------------------------------------
	// 環境.
	//----------------------------------------------------------------
	/// <summary>
	/// 環境名 (セーブデータのファイル名を環境ごとに分ける).
	/// </summary>
	public static string Env { get { return Get( "env" ); } }

	/// <summary>
	/// アプリバージョン (全てのリクエストの params.version).
	/// </summary>
	public const int version = 1;

	/// <summary>
	/// プラットフォーム (1: iOS, 2: Android).
	/// </summary>
#if UNITY_IOS
	public static readonly int platformInfo = 1;
#else
	public static readonly int platformInfo = 2;
#endif

	/// <summary>
	/// アプリの識別子 (URL スキーム).
	/// </summary>
	public const string BundleIdentifier = "jp.garvetra.kyoshin";

	/// <summary>
	/// プッシュ通知の送信者ID (実際の値は無い).
	/// </summary>
	public const string ProductId = "000000000000";

	/// <summary>
	/// 課金の公開鍵 (実際の鍵は無い: 課金はストアの代役が未購入で答える).
	/// </summary>
	public static readonly string PublicKey = string.Empty;

	/// <summary>
	/// 信頼できない証明書を許すか.
	/// </summary>
	public static readonly bool AllowUntrustedCertificate = false;

	//----------------------------------------------------------------
	// サーバーURI.
	//----------------------------------------------------------------
	/// <summary>
	/// WebAPI のベースURI (既定値: Work.BaseURIWebRoot はここから始まり、server_url.api で置き換わる).
	/// </summary>
	public static string BaseURIWebRoot { get { return Get( "webRoot" ); } }

	/// <summary>
	/// WebAPI の送信先 (現在の Work.BaseURIWebRoot の下).
	/// </summary>
	public static string BaseURIWebApi { get { return Work.BaseURIWebRoot + Get( "webApiPath" ); } }

	/// <summary>
	/// WebSocket のベースURI (既定値).
	/// </summary>
	public static string BaseURIWebSocket { get { return Get( "webSocket" ); } }

	/// <summary>
	/// AssetBundle のベースURI (既定値).
	/// </summary>
	public static string BaseURIAssetBundle { get { return Get( "assetBundle" ); } }

	/// <summary>
	/// お知らせページ.
	/// </summary>
	public static string SiteURLInformation { get { return Get( "siteURLInformation" ); } }

	//----------------------------------------------------------------
	// 端末.
	//----------------------------------------------------------------
	/// <summary>
	/// 保存先フォルダ.
	/// </summary>
	public static string persistentDataPath { get { return Application.persistentDataPath; } }

	/// <summary>
	/// フレームレート.
	/// </summary>
	public const int targetFrameRate = 30;

	/// <summary>
	/// UI の基準サイズ (縦画面).
	/// </summary>
	public static readonly Vector2 ScreenSize = new Vector2( 640, 1136 );

	/// <summary>
	/// 端末の画面サイズ (ピクセル).
	/// </summary>
	public static float defaultScreenWidth { get { return Screen.width; } }
	public static float defaultScreenHeight { get { return Screen.height; } }

	//----------------------------------------------------------------
	// 初期化.
	//----------------------------------------------------------------
	/// <summary>
	/// WebAPI の初期化 (暗号化は使わない).
	/// </summary>
	public static void InitWebApi()
	{
		WTClientConfig.Url							= BaseURIWebApi;
		WTClientConfig.Timeout						= kWebApiTimeout;
		WTClientConfig.UseEncription				= false;
		WTClientConfig.AllowUntrustedCertificate	= AllowUntrustedCertificate;
	}
}
