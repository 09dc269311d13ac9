namespace Garvetra.WT.WebApi
{
	// 中断関数の登録 (the request hands its abort function to the command)
	public delegate void WTRegistAbortCallback(WTAbortCallback abortCallback);
}
