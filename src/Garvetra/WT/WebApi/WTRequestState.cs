/*
 * Bundles the pieces of one HTTP send: the request object, a WWW handle, the body bytes, and the
 * completion callback with its argument.
 */
using System;
using System.Net;
using UnityEngine;

namespace Garvetra.WT.WebApi
{
	// WebAPI送受信用クラス
	internal class WTRequestState : IDisposable
	{
		public WTRequestState()
		{
			Request = null;
			RequestData = null;
			CallBack = null;
			Tag = null;
		}

		public HttpWebRequest Request { get; set; }				// HTTPリクエスト（包含）
		public WWW www { get; set; }
		public byte[] RequestData { get; set; }					// 送信データ
		public WTRequestAsyncCallback CallBack { get; set; }	// コールバック処理
		public object Tag { get; set; }							// コールバック引数

		/// <summary>
		/// Only the WWW handle is disposed; the other members are just set to null.
		/// </summary>
		public void Dispose()
		{
			Tag = null;
			CallBack = null;
			RequestData = null;
			if( Request != null )
			{
				Request = null;
			}
			if( www != null )
			{
				www.Dispose();
				www = null;
			}
		}
	}
}
