/*
 * Runs one web command per component as a state machine advanced once per frame. Update creates
 * and sends the subclass's command, then waits for OnEndCommand to record a result or an error. It
 * handles server status codes with popups, and finally invokes the callback and destroys itself.
 * Parameters take effect when a send happens, so values set after the first send only reach a
 * later retry. A static list tracks live commands, and a static popup reference makes every
 * command pause while any popup is open. A static event reports errors that raise no popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using WebAPI = Garvetra.WT.WebApi;

/// <summary>
/// コマンドの実行を行う抽象クラス.
/// 継承先で通信先のコマンドを定義すれば自動で通信が行われる.
/// </summary>
public abstract class CommandBase : MonoBehaviour
{
	//----------------------------------------------------------------
	// 公開デリゲート宣言.
	//----------------------------------------------------------------
	/// <summary>
	/// 完了時処理.
	/// </summary>
	public delegate void Callback( CommandResult result, CommandError error );

	/// <summary>
	/// そのコマンドでエラーが発生した場合の周知デリゲート.
	/// </summary>
	/// <param name="command">コマンドの実装.</param>
	/// <param name="error">受けた通信エラー.</param>
	public delegate void ErrorNotification( CommandBase command, CommandError error );

	/// <summary>
	/// シーン名.
	/// </summary>
	private const string	kDefaultSceneName	= "StartUp";

	/// <summary>
	/// 全てのコマンドでエラーが発生した場合に周知するデリゲート.
	/// ※ゲームデータバージョンエラーなど.
	/// </summary>
	public static event ErrorNotification		errorNotification
	{
		// The public event wraps a private static delegate, so handlers are shared by all command
		// instances and stay registered until removed.
		add { s_errorNotification += value; }
		remove { s_errorNotification -= value; }
	}
	private static ErrorNotification			s_errorNotification	= null;

	//----------------------------------------------------------------
	// メンバ変数.
	//----------------------------------------------------------------
	/// <summary>
	/// ステップ管理の列挙体.
	/// </summary>
	private enum Step
	{
		Create,
		Wait,
		Error,
		Success,
		Retry,
		Title,
		End,
	}

	/// <summary>
	/// 現在のステップ.
	/// </summary>
	private CommandBase.Step	m_step;

	/// <summary>
	/// 操作先のコマンド.
	/// </summary>
	private WebAPI.WTCommand	m_command;

	/// <summary>
	/// パラメータ辞書
	/// </summary>
	private Dictionary< string, object >	m_parameters;

	/// <summary>
	/// 完了時処理.
	/// </summary>
	private CommandBase.Callback m_callback;

	/// <summary>
	/// 対象の通信結果.
	/// </summary>
	private CommandResult		m_result;

	/// <summary>
	/// 対象のエラー情報.
	/// </summary>
	private	CommandError		m_error;

	/// <summary>
	/// ポップアップ.
	/// </summary>
	private	static Object		m_popup;

	/// <summary>
	/// ダウンロード先.
	/// </summary>
	private string				m_downloadURL;

	/// <summary>
	/// エラーを無視するフラグ.
	/// </summary>
	private	bool				m_ignoreError	= false;

	/// <summary>
	/// インジケーターを表示しないフラグ.
	/// </summary>
	private bool				m_hideIndicator		= false;

	/// <summary>
	/// ゲームオブジェクトも破棄するフラグ.
	/// </summary>
	private bool				m_destoyGameObject	= false;

	/// <summary>
	/// ゲームデータ.
	/// </summary>
	private CommandResult		m_gameState;

	/// <summary>
	/// 起動中のコマンド一覧
	/// </summary>
	private static List< CommandBase >
								s_request	= new List< CommandBase >();

	//----------------------------------------------------------------
	// 抽象メソッド.
	//----------------------------------------------------------------
	/// <summary>
	/// 対象コマンドを作成する抽象メソッド.
	/// </summary>
	/// <returns>作成したコマンド.</returns>
	protected	abstract WebAPI.WTCommand	CreateCommand();

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	protected CommandBase()
	{
	}

	/// <summary>
	/// インスタンス時のイベント関数.
	/// </summary>
	private void Awake()
	{
		// Registration in Awake and removal in OnDestroy let Inspect see each command from
		// creation until it is destroyed.
		s_request.Add( this );
	}

	/// <summary>
	/// 開始時のイベント関数.
	/// </summary>
	private void Start()
	{
		m_step		= Step.Create;
	}

	/// <summary>
	/// 停止時のイベント関数.
	/// </summary>
	private void OnDisable()
	{
		if( m_command != null )
		{
			// Aborting drops the request in flight. If no response was recorded yet, returning to
			// Create makes a re-enabled component send the command again.
			m_command.Abort();
			m_command	= null;
		}

		// 待機中に停止するとコマンドを作り直す
		if( m_step == Step.Wait )
		{
			m_step	= Step.Create;
		}
	}

	/// <summary>
	/// 破棄時のイベント関数.
	/// </summary>
	private void OnDestroy()
	{
		m_callback	= null;

		s_request.Remove( this );
	}
	
	/// <summary>
	/// 更新処理のイベント関数.
	/// </summary>
	private void Update()
	{
		switch( m_step )
		{
		case Step.Create:
			m_command	= CreateCommand();
			if( m_command != null )
			{
				m_step		= Step.Wait;
				m_result	= null;
				m_error		= null;

				// This is written on every send, including a retry or a resend after Title. It
				// also creates the parameter dictionary before ExecuteAsync receives it.
				SetParam( "version", Config.version );

				if( m_hideIndicator == false )
				{
					// The icon is removed again once the Wait step sees a response.
					LoadingIcon.Add( this );
				}

				// OnEndCommand runs when the request answers. Until then m_result and m_error stay
				// null, which keeps isDone false.
				m_command.ExecuteAsync(m_parameters, null, OnEndCommand, this);
			}
			else
			{
				// If a subclass returns null from CreateCommand, the component ends without a
				// request or a callback.
				Finish();
			}
			break;

		case Step.Wait:
			if( isDone == false )
			{
				break;
			}

			LoadingIcon.Remove( this );
			// m_popup is static, so a popup raised by any command holds every finished command
			// here until it closes.
			if( m_popup != null )
			{
				break;
			}

			if( m_result != null )
			{
				CommandResult	system	= m_result.GetChild( "system" );
				// A successful response can still carry a non-zero system status. Its message is
				// shown, the optional url is opened after the popup closes, and the flow moves to
				// Title.
				if( system != null && system.GetInt( "status" ) != 0 )
				{
					m_error		= new CommandError( system.Raw );
					m_popup		= MessagePopup.Check( system.GetString( "message" ), null, null, false, true );
					m_downloadURL	= system.GetString( "url" );
					m_step		= Step.Title;
					break;
				}
			}

			if( m_error != null )
			{
				// Error is the fallback when no popup is raised. The callback then runs from the
				// Error step on a later frame.
				m_step	= Step.Error;
				//メンテナンス中だったら
				if( m_error.ResultCode == WebAPI.WTResultCodes.MaintenanceError )
				{
					m_popup	= MaintenancePopup.Create(
								  	new CommandResult( m_error.GetResult() as IDictionary<string,object> ),
								  	SingletonMonoBehaviour<GameManager>.Instance.ClearAuth );
					m_step	= Step.Title;
				}
				//セッションエラー
				else if( m_error.ResultCode == WebAPI.WTResultCodes.SessionError )
				{
					m_popup	= ErrorPopup.Create( m_error.ErrorCode,
													 Lang.Get( Lang.Error.NetRespErrorSession ),
													 SingletonMonoBehaviour<GameManager>.Instance.ClearAuth );
					m_step	= Step.Title;
				}
				else if( (m_ignoreError == false) && ( m_error.ResultCode != WebAPI.WTResultCodes.Success ) )
				{
					// Unless errors are ignored, any non-success code shows its message. Once the
					// popup closes, Retry returns to Create and sends the same parameters again.
					m_popup	= ErrorPopup.Create( m_error.ErrorCode,
												 m_error.ErrorMessage, null );
					m_step	= Step.Retry;
				}
				else
				{
					// Ignored errors skip the popup and notify global listeners, and the Error
					// step then passes the error to the callback.
					if( s_errorNotification != null )
					{
						s_errorNotification( this, m_error );
					}
				}
				break;
			}

			Complete();
			break;

		case Step.Success:
			Complete();
			break;

		case Step.Error:
			// Waits for any popup to close, then reports the result and error together and ends
			// the component.
			if( m_popup == null )
			{
				if( m_callback != null )
				{
					m_callback( m_result, m_error );
					m_callback	= null;
				}
				Finish();
			}
			break;

		case Step.Retry:
			if( m_popup == null )
			{
				m_step		= Step.Create;
			}
			break;

		case Step.Title:
			// After the popup closes, a stored url is opened and the start-up scene is loaded if
			// it is not already current. The command is then sent again from Create.
			if( m_popup == null )
			{
				if( string.IsNullOrEmpty( m_downloadURL ) == false )
				{
					Application.OpenURL( m_downloadURL );
				}
				if( SceneManager.currentSceneName != kDefaultSceneName )
				{
					SceneManager.Load( kDefaultSceneName );
				}
				m_step		= Step.Create;
			}
			break;

		// End and any unlisted step destroy the component.
		default:
			Finish();
			break;
		}
	}

	/// <summary>
	/// 成功時の完了処理.
	/// </summary>
	private void Complete()
	{
		if( m_popup != null )
		{
			// Returning leaves m_step unchanged, so completion is tried again on a later frame.
			return;
		}

		if( m_gameState != null )
		{
			// The response's game state is imported into GameManager before the callback runs, so
			// handlers see the updated game data.
			SingletonMonoBehaviour<GameManager>.Instance.Import( m_gameState );
		}

		if( m_callback != null )
		{
			m_callback( m_result, m_error );
			// Clearing it ensures the callback fires at most once.
			m_callback	= null;
		}

		Finish();
	}

	/// <summary>
	/// 終了して破棄する.
	/// </summary>
	private void Finish()
	{
		m_step	= Step.End;

		if( m_destoyGameObject == true )
		{
			// Destroying the whole GameObject is opt-in through DestroyWithGameObject; otherwise
			// only this component is removed.
			Destroy( gameObject );
		}
		else
		{
			Destroy( this );
		}
	}

	/// <summary>
	/// コマンドの応答記録.
	/// </summary>
	/// <param name="result">通信結果.</param>
	/// <param name="tag">通信応答を取り違えないようにするための目印.</param>
	private void OnEndCommand(WebAPI.WTCommandResult result, System.Object tag)
	{
		// Clearing m_command stops OnDisable from aborting a request that has already answered.
		m_command	= null;

		if( result.ResultCode != WebAPI.WTResultCodes.Success )
		{
			// Each response sets either m_error or m_result, never both, and isDone tests for
			// either one.
			m_error	= new CommandError(result);
		}
		else
		{
			m_result    = new CommandResult(result.GetResult() as IDictionary<string,object>);
			m_gameState = new CommandResult(result.GetGameState() as IDictionary<string,object>);
		}
	}

	/// <summary>
	/// 現在の処理状態を取得.
	/// </summary>
	private bool isDone
	{
		get { return ( m_result != null || m_error != null ); }
	}
	
	/// <summary>
	/// パラメータ取得.
	/// </summary>
	/// <param name="key">文字列.</param>
	public object this[ string key ]
	{
		get {
			if( m_parameters.TryGetValue( key, out object value ) == true )
			{
				return value;
			}
			else
			{
				return null;
			}
		}
		set {
			SetParam( key, value );
		}
	}

	/// <summary>
	/// パラメータを設定する.
	/// </summary>
	/// <param name="key"> キー名 </param>
	/// <param name="value"> 値 </param>
	protected void SetParam( string key, System.Object value )
	{
		// The dictionary is created lazily, and a repeated key overwrites the earlier value.
		if( m_parameters == null )
		{
			m_parameters	= new Dictionary< string, object >();
		}
		m_parameters[ key ]	= value;
	}
	
	/// <summary>
	/// パラメータの整数値を取得する.
	/// </summary>
	/// <param name="key"> キー名 </param>
	/// <returns> 値 </returns>
	public int GetParamInt( string key )
	{
		if( m_parameters.TryGetValue( key, out object value ) == true )
		{
			// A missing key gives 0 here, and GetParamString gives an empty string rather than
			// null.
			return System.Convert.ToInt32( value );
		}
		return 0;
	}

	/// <summary>
	/// パラメータの文字列値を取得する.
	/// </summary>
	/// <param name="key"> キー名 </param>
	/// <returns> 文字列 </returns>
	public string GetParamString( string key )
	{
		if( m_parameters.TryGetValue( key, out object value ) == true )
		{
			return System.Convert.ToString( value );
		}
		return string.Empty;
	}

	/// <summary>
	/// インジケーターを表示しない.
	/// </summary>
	/// <returns>コマンド基底クラス.</returns>
	public CommandBase hideIndicator()
	{
		if( m_hideIndicator == true )
		{
			return this;
		}

		// Removes an icon that may already have been added. It also turns on IgnoreError, so a
		// hidden command never shows the retry popup.
		LoadingIcon.Remove( this );
		m_hideIndicator	= true;
		IgnoreError();

		return this;
	}

    /// <summary>
    /// エラーを無視する.
    /// </summary>
    public void IgnoreError()
    {
		m_ignoreError	= true;
    }

	/// <summary>
	/// 完了時処理を設定する.
	/// </summary>
	/// <param name="callback"> 完了時デリゲート </param>
	public void SetCallback( Callback callback )
	{
		m_callback	= callback;
	}

	/// <summary>
	/// GameObjectを破棄する.
	/// </summary>
	public void DestroyWithGameObject()
	{
		m_destoyGameObject	= true;
	}

	/// <summary>
	/// 進行中の通信を検査する.
	/// </summary>
	/// <param name="func">起動中の全てのコマンドを処理するコールバック.</param>
	public static void Inspect( System.Action< CommandBase > func )
	{
		// Calls func for each registered command, in the order the commands were added.
		s_request.ForEach( obj =>
		{
			func( obj );
		} );
	}

	/// <summary>
	/// 実行中のコマンド.
	/// </summary>
	public WebAPI.WTCommand command
	{
		get { return ( m_command ); }
	}
}
