/*
 * Exception carrying a WTResultCodes value, which WTCommand.Execute copies into the resultCode of
 * the error result it builds.
 */
using System;

namespace Garvetra.WT.WebApi
{
	// WebAPIプロキシで発生した例外クラス
	public class WTException : ApplicationException
	{
		// 結果コード
		public WTResultCodes ResultCode { get; protected set; }

		public WTException (WTResultCodes resultCode, string message, System.Exception innerException)
			: base (message, innerException)
		{
			ResultCode = resultCode;
		}

		public WTException (WTResultCodes resultCode, string message)
			: base (message)
		{
			ResultCode = resultCode;
		}
	}
}
