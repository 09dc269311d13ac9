namespace Garvetra.WT.WebApi
{
	// 実行中のリクエストを中断する
	public delegate void WTAbortCallback();
}
