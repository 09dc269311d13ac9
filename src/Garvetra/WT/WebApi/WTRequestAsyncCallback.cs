using System;
using System.Net;

namespace Garvetra.WT.WebApi
{
	// HTTP リクエスト完了時の通知 (responseCode is null when no HTTP status was received)
	public delegate void WTRequestAsyncCallback(HttpStatusCode? responseCode, string responseJson, object tag, Exception ex);
}
