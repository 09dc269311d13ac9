namespace Garvetra.WT.WebApi
{
	// WebAPI 非同期実行の完了通知
	public delegate void WTExecuteAsyncCallback(WTCommandResult result, object tag);
}
