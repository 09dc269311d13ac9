/*
 * Pairs an async caller's callback with its tag; WTCommand passes it through the request as the
 * tag and recovers it in the completion callback.
 */
using System;

namespace Garvetra.WT.WebApi
{
	// 非同期実行で渡されたコールバック処理を記憶するクラス
	internal class WTExecuteState : IDisposable
	{
		public WTExecuteState()
		{
			CallBack = null;
			Tag = null;
		}

		public WTExecuteAsyncCallback CallBack { get; set; }// コールバック処理
		public object Tag { get; set; }// コールバック引数

		public void Dispose()
		{
			Tag = null;
			CallBack = null;
		}
	}
}
