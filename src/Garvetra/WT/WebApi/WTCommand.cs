/*
 * Base class for one server command: a subclass supplies Name, and the base builds a JSON request
 * holding that name, the current session ID and the parameters. Execute sends it synchronously,
 * wraps the reply in a WTCommandResult and turns a WTException into an error result. ExecuteAsync
 * starts a coroutine on the given MonoBehaviour and finishes in RequestAsyncCallback. Both paths
 * copy a non-empty ssid from the reply's result element into WTClientConfig.SessionID so later
 * requests carry it. Abort forwards to whatever cancel delegate the coroutine registered.
 */
using System;
using System.Collections.Generic;
using System.Net;
using MiniJSON;
using UnityEngine;

namespace Garvetra.WT.WebApi
{
	//
	// WebAPI Command 実行クラス
	//
	public abstract class WTCommand
	{
		#region Constant Number
		private const string REQ_MSG_COMMAND_NAME = "command_name";
		private const string REQ_MSG_SESSION_ID = "ssid";
		private const string REQ_MSG_PARAMETERS = "params";
		#endregion

		#region Variables
		private HttpWebRequest m_webRequest;
		private WWW m_wwwRequest;
		private WTAbortCallback m_abortCallback;
		private bool m_isRunning;
		#endregion

		#region Properties
		// Commandの名前を取得する
		public abstract string Name { get;}
		#endregion

		protected WTCommand()
		{
		}

		// Resultデータ生成
		protected virtual WTCommandResult CreateResult( IDictionary<string, object> responseData )
		{
			return new WTCommandResult( responseData );
		}

		// リクエストメッセージ生成
		protected virtual string CreateRequestMessage( IDictionary<string, object> parameters )
		{
			//
			// WebAPIのリクエスト仕様に従って送信データ(JSON)を生成する
			//
			IDictionary<string, object> requestData = new Dictionary<string, object>();

			// コマンド名
			requestData.Add( REQ_MSG_COMMAND_NAME, Name );

			// セッションID
			if( (WTClientConfig.SessionID != null) && (WTClientConfig.SessionID.Length > 0) )
			{
				// The key is left out entirely when no session exists yet, for example before the
				// first reply has supplied one.
				requestData.Add( REQ_MSG_SESSION_ID, WTClientConfig.SessionID );
			}

			// パラメータ
			requestData.Add(REQ_MSG_PARAMETERS, parameters ?? new Dictionary<string, object>());

			return Json.Serialize( requestData );
		}

		// WebAPIを実行する
		public virtual WTCommandResult Execute()
		{
			return Execute( null );
		}

		// WebAPIを実行する
		public virtual WTCommandResult Execute( IDictionary<string, object> parameters )
		{
			try
			{
				// リクエストを生成する
				string requestMsg = CreateRequestMessage( parameters );

				// HTTPリクエストを送信する
				string responseJson = WTClient.Request( requestMsg );

				// A reply that is not a JSON object gives null here, and the result then answers
				// every lookup with its defaults.
				IDictionary<string, object> response = Json.Deserialize( responseJson ) as IDictionary<string, object>;

				// WTResultを生成
				WTCommandResult result = CreateResult( response );

				// SessionIDの更新
				string sessionId = result.GetResultData<string>( REQ_MSG_SESSION_ID, string.Empty );
				// An empty or absent ssid leaves the stored session unchanged.
				if( sessionId.Length > 0 )
				{
					WTClientConfig.SessionID = sessionId;
				}

				// 処理結果を返す。
				return result;
			}
			catch( WTException ex )
			{
				// Builds a reply shaped like a server response so callers read failures through
				// the same result properties.
				var response = new Dictionary<string, object>();
				response["commandName"] = Name;
				response["resultCode"] = (int)ex.ResultCode;
				response["gameState"] = new Dictionary<string, object>();
				response["result"] = new Dictionary<string, object>();
				response["errorMessage"] = string.Empty;
				response["debugMessage"] = ex != null ? ex.ToString() : string.Empty;

				// 処理結果を返す。
				return CreateResult( response );
			}
		}

		// WebAPIを非同期実行する
		public virtual void ExecuteAsync(IDictionary<string, object> parameters, object tag, WTExecuteAsyncCallback callBack, MonoBehaviour mono)
		{
			// Rejects a second call while the previous one is still waiting for its completion
			// callback.
			if (m_isRunning || m_webRequest != null || m_wwwRequest != null)
			{
				Debug.LogError("WTCommand already running.");
				return;
			}
			m_isRunning = true;

			// Cleared so that Abort cannot reach a delegate left from an earlier run before the
			// new request registers its own.
			m_abortCallback = null;

			// コールバック処理を記憶
			WTExecuteState state = new WTExecuteState();
			state.CallBack = callBack;
			state.Tag = tag;

			// リクエストを生成する
			string req = CreateRequestMessage( parameters );

			// HTTPリクエストを送信する
			mono.StartCoroutine(WTClient.RequestAsyncJava(req, RequestAsyncCallback, state, RegistAbortCallback));
		}

		// 中断関数の登録
		private void RegistAbortCallback(WTAbortCallback abortCallback)
		{
			m_abortCallback = abortCallback;
		}

		// 非同期リクエスト完了時の処理
		private void RequestAsyncCallback(HttpStatusCode? responseCode, string responseJson, object tag, Exception ex)
		{
			// Resets the running flag first, so code reached from the callback below may start
			// another run.
			m_webRequest = null;
			m_wwwRequest = null;
			m_isRunning = false;


			WTExecuteState state = tag as WTExecuteState;
			if( state != null )
			{
				// Only an HTTP 200 status is treated as success; any other status, or none, goes
				// to the failure branch, where a missing status is reported as 999.
				if( (responseCode != null) && ((int)responseCode == (int)HttpStatusCode.OK) )
				{
					// JSON解析
					IDictionary<string, object> data = Json.Deserialize( responseJson ) as IDictionary<string, object>;

					// レスポンスデータ
					WTCommandResult result = CreateResult( data );

					// SessionIDの更新
					string sessionId = result.GetResultData<string>( REQ_MSG_SESSION_ID, string.Empty );
					if( sessionId.Length > 0 )
					{
						WTClientConfig.SessionID = sessionId;
					}

					// 通知処理
					if( state.CallBack != null )
					{
						state.CallBack( result, state.Tag );
					}
				}
				else
				{
					// 失敗の場合
					if( state.CallBack != null )
					{
						// 通知処理
						var response = new Dictionary<string, object>();
						response["commandName"] = Name;
						response["resultCode"] = (responseCode == null ) ? 999 : (int)responseCode;
						response["gameState"] = new Dictionary<string, object>();
						response["result"] = new Dictionary<string, object>();
						response["errorMessage"] = string.Empty;
						response["debugMessage"] = ex != null ? ex.ToString() : string.Empty;

						// 処理結果を返す。
						state.CallBack( CreateResult( response ), state.Tag );
					}
					else
					{
						// 例外を投げる
						throw new WTException( WTResultCodes.REQUEST_ERROR,
												  string.Format( "リクエスト処理中に例外が発生しました。(STATUS:{0}, CODE:121)", responseCode == null ? 999 : (int)responseCode ), ex );
					}
				}
			}
			else
			{
				// パラメータが異常
				if( ex != null )
				{
					// 例外を投げる
					throw ex;
				}
				// Reached only when the tag is not a WTExecuteState and no exception was supplied;
				// a supplied exception is rethrown above instead.
				throw new WTException( WTResultCodes.REQUEST_ERROR,
									   string.Format( "リクエスト処理中に例外が発生しました。(STATUS:{0}, CODE:122)", responseCode == null ? 999 : (int)responseCode ), ex );
			}
		}

		/// <summary>
		/// Does nothing until the request coroutine has registered a cancel delegate through
		/// RegistAbortCallback.
		/// </summary>
		public void Abort()
		{
			if (m_abortCallback != null)
			{
				m_abortCallback();
			}
		}
	}
}
