using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using WebAPI = Garvetra.WT.WebApi;

/// <summary>
/// ElicensingAPIExp通信エラー.
/// </summary>
public class CommandError : WebAPI.WTCommandResult
{
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	public CommandError( )
	{
	}
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="result">通信結果.</param>
	public CommandError( WebAPI.WTCommandResult result )
	{
		// Copies the wrapped result's raw response dictionary into this error, so ResultCode and
		// ErrorMessage read from the same data the server returned.
		SetResponseData( result.Raw );
	}
	
	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="responseData">HTTPレスポンス.</param>
	public CommandError( IDictionary<string, object> responseData )
	{
		SetResponseData( responseData );
	}
	
	/// <summary>
	/// WTCommandResult.ErrorCodeに強制的にエラーを設定する.
	/// ※HTTPレスポンスにErrorCodeが含まれていない場合用
	/// </summary>
	/// <param name="errorCode"> エラー時のエラーコード </param>
	public void SetForceError( WebAPI.WTResultCodes errorCode )
	{
		// Overwrites whatever resultCode the response carried, so later ResultCode checks see this
		// value.
		Raw[ "resultCode" ] = errorCode;
	}
}
