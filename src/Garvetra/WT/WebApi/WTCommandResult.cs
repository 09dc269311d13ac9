/*
 * Wraps one deserialized response dictionary and exposes typed lookups over it. Top-level keys
 * such as resultCode and errorMessage are read through GetData, and the nested result and
 * gameState objects through their own getters. A lookup returns the caller's default when the
 * dictionary, the key or a value of the requested type is missing, so a null response gives
 * defaults rather than exceptions.
 */
using System;
using System.Collections.Generic;

namespace Garvetra.WT.WebApi
{
	// 結果クラス
	public class WTCommandResult
	{
		#region Constant Number
		private const string RKEY_RESULT_CODE = "resultCode";
		private const string RKEY_ERROR_CODE = "errorCode";
		private const string RKEY_ERROR_MESSAGE = "errorMessage";
		private const string RKEY_DEBUG_MESSAGE = "debugMessage";
		private const string RKEY_PROCESS_TIME = "processTime";
		#endregion

		#region Variables
		// WebAPIレスポンスで取得したResultデータ
		private IDictionary<string, object> _resultData;
		#endregion

		#region Properties
		// サーバーから取得した生のデータを取得
		public IDictionary<string, object> Raw { get { return _resultData; } }

		// 実行結果の結果コードを取得
		public WTResultCodes ResultCode
		{
			get
			{
				// An absent code falls back to OTHER. A number not defined in WTResultCodes
				// becomes 999; for example, an HTTP status written by the async failure path keeps
				// its value only if the enum defines it.
				int resultCode = Convert.ToInt32( GetData<object>( RKEY_RESULT_CODE, WTResultCodes.OTHER ) );
				return (WTResultCodes)( EnumEx.IsDefined<WTResultCodes>( resultCode )
									  ? resultCode
									  : 999 );
			}
		}

		// 実行結果のエラーコードを取得（WebAPI内のエラーコード）
		public string ErrorCode
		{
			get
			{
				// Only a string value counts, so a numeric errorCode falls through to the Code:N
				// form, for example Code:999.
				string code = GetData( RKEY_ERROR_CODE, string.Empty );
				if( !string.IsNullOrEmpty( code ) )
				{
					return code;
				}
				return string.Format( "Code:{0}", (int)ResultCode );
			}
		}

		// 実行結果のエラーメッセージを取得
		public string ErrorMessage { get { return GetData( RKEY_ERROR_MESSAGE, string.Empty ); } }
		// 実行結果の内部エラーメッセージを取得（デバック用メッセージ）
		public string DebugMessage { get { return GetData( RKEY_DEBUG_MESSAGE, string.Empty ); } }
		// WebAPIの処理時間
		public double ProcessTime { get { return GetData( RKEY_PROCESS_TIME, 0d ); } }

		// Resultデータのインデクサ
		internal object this [string key]{ get { return GetData<object>( key, null ); } }
		#endregion

		public WTCommandResult ()
		{
		}

		public WTCommandResult (IDictionary<string, object> resultData)
		{
			SetResponseData (resultData);
		}

		// レスポンスで取得した値をセットします
		protected void SetResponseData (IDictionary<string, object> responseData)
		{
			_resultData = responseData;
		}

		// レスポンスで取得した値を取得します
		protected T GetData<T> (string name, T defaultValue)
		{
			// Matching is by runtime type, not by conversion: a value boxed as long is not a
			// double, so ProcessTime would return 0 for it.
			if ((_resultData != null) && (_resultData.ContainsKey (name))) {
				object value = _resultData [name];
				if (value is T) {
					return (T)value;
				}
			}

			return defaultValue;
		}

		// レスポンスで取得した値を所定の型に変更して取得（成功したかどうかを返す）
		protected bool TryGetData<T> (string name, ref T value)
		{
			// Leaves value untouched on failure, so the caller's initial value acts as the
			// default.
			if ((_resultData != null) && (_resultData.ContainsKey (name))) {
				object result = _resultData [name];
				if (result is T) {
					value = (T)result;
					return true;
				}
			}
			return false;
		}

		// result要素の中身を取得
		public IDictionary<string, object> GetResult ()
		{
			// Returns null when there is no result key or when its value is not an object.
			return ((_resultData != null) && (_resultData.ContainsKey ("result"))) ? _resultData ["result"] as IDictionary<string, object> : null;
		}

		// result要素の中身から所定の型を取得
		public T GetResultData<T> (string name, T defaultValue)
		{
			// Follows the same rule as GetData, but one level down inside the result object.
			IDictionary<string, object> data = GetResult ();
			if ((data != null) && (data.ContainsKey (name))) {
				object value = data [name];
				if (value is T) {
					return (T)value;
				}
			}

			return defaultValue;
		}

		// result要素の中身を所定の型に変更して取得（成功したかどうかを返す）
		public bool TryGetResultData<T> (string name, ref T value)
		{
			IDictionary<string, object> data = GetResult ();
			if ((data != null) && (data.ContainsKey (name))) {
				object result = data [name];
				if (result is T) {
					value = (T)result;
					return true;
				}
			}
			return false;
		}

		// gameState要素の中身を取得
		public IDictionary<string, object> GetGameState ()
		{
			return ((_resultData != null) && (_resultData.ContainsKey ("gameState"))) ? _resultData ["gameState"] as IDictionary<string, object> : null;
		}


	}
}
