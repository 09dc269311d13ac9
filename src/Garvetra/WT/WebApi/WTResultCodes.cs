namespace Garvetra.WT.WebApi
{
	// WebAPI 結果コード
	// The "resultCode" of a reply, and the HTTP status of a failed request, are read into this enum
	// ((WTResultCodes)(int)status when defined here). A code not defined here is read as 999 (OTHER).
	public enum WTResultCodes
	{
		Success				= 200,	// 正常終了 (the WebSocket replies are checked against 200 too)
		SessionError		= 401,	// セッション切れ: back to the title and sign in again
		MaintenanceError	= 503,	// メンテナンス中: result.maintenance_info is shown
		REQUEST_ERROR		= 900,	// リクエスト処理中の例外
		OTHER_HTTP_ERROR	= 901,	// 上記以外の HTTP エラー
		OTHER				= 999,	// 結果コードなし / 不明な結果コード
	}
}
