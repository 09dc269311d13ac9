/*
 * Holds process-wide settings for the WebAPI client in static properties that request code reads
 * directly. The static constructor fills in defaults before first use. Each key or IV string
 * setter keeps a UTF-8 byte copy in a matching internal Bin property, so the string and byte forms
 * stay in step. SessionID is rewritten by WTCommand whenever a response carries a new one.
 */
using UnityEngine;
using System;
using System.Text;
using System.Net;
using System.Security.Cryptography.X509Certificates;

namespace Garvetra.WT.WebApi
{
	// WebAPI-Client 設定クラス
	[Serializable]
	public static class WTClientConfig
	{
		// 暗号化設定
		public static bool			UseEncription { get; set; }
		private static string		_RequestKey;
		private static string		_RequestIV;
		private static string		_ResponseKey;
		private static string		_ResponseIV;

		// リクエスト設定
		public static System.Text.Encoding	Encoding { get; set; }
		public static int			Timeout { get; set; }			// WebAPIのタイムアウト時間。単位はms。
		public static string		Url { get; set; }
		public static bool			AllowUntrustedCertificate { get; set; }
		public static IWebProxy		Proxy { get; set; }

		// WebAPI設定
		public static string		SessionID { get; set; }			// WTサーバーのSessionID
		internal static byte[] RequestKeyBin { get; private set; }
		internal static byte[] RequestIVBin { get; private set; }
		internal static byte[] ResponseKeyBin { get; private set; }
		internal static byte[] ResponseIVBin { get; private set; }

		// User-Agent
		public static string UserAgent { get; private set; }

		// 静的初期化クラス
		static WTClientConfig()
		{
			Url = string.Empty;
			Encoding = System.Text.Encoding.UTF8;
			// 1500 ms, so a request times out after one and a half seconds unless a caller changes
			// it.
			Timeout = 1500;
			UseEncription = false;
			SessionID = string.Empty;

			// Assigned through the setters rather than the fields, so the Bin arrays are filled
			// before any caller configures keys.
			RequestKey = string.Empty;
			RequestIV = string.Empty;
			ResponseKey = string.Empty;
			ResponseIV = string.Empty;
			// Reads as operating system, device model and engine version joined by slashes.
			UserAgent =  String.Format ("{0}/{1}/{2}",
				SystemInfo.operatingSystem,
				SystemInfo.deviceModel,
				Application.unityVersion);
		}

		public static string RequestKey
		{
			get { return _RequestKey; }
			set
			{
				_RequestKey = value;
				RequestKeyBin = System.Text.Encoding.UTF8.GetBytes(_RequestKey);
			}
		}

		public static string RequestIV
		{
			get { return _RequestIV; }
			set
			{
				_RequestIV = value;
				RequestIVBin = System.Text.Encoding.UTF8.GetBytes( _RequestIV );
			}
		}

		public static string ResponseKey
		{
			get { return _ResponseKey; }
			set
			{
				_ResponseKey = value;
				ResponseKeyBin = System.Text.Encoding.UTF8.GetBytes( _ResponseKey );
			}
		}

		public static string ResponseIV
		{
			get { return _ResponseIV; }
			set
			{
				_ResponseIV = value;
				ResponseIVBin = System.Text.Encoding.UTF8.GetBytes( _ResponseIV );
			}
		}
	}
}
