/*
 * Wraps one key and its raw value from a decoded response dictionary, as produced when
 * CommandResult is enumerated, and turns the value into typed data on request. Scalar getters use
 * System.Convert, so a numeric string such as "12" and a boxed number both convert. Array and
 * child getters accept either a List<object> or a single value, and wrap a lone value as a
 * one-element array. The two Export overloads pass the same wrapped results to a caller-supplied
 * delegate instead of returning them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 配下の取得値.
/// </summary>
public struct ComValue
{
	/// <summary>
	/// キー値と対象の配列.
	/// </summary>
	private KeyValuePair< string, object >	pair;

	/// <summary>
	/// コンストラクタ.
	/// </summary>
	/// <param name="pair">キー値と対象の配列.</param>
	public ComValue( KeyValuePair< string, object > pair )
	{
		this.pair	= pair;
	}

	/// <summary>
	/// キー名.
	/// </summary>
	public string Key
	{
		get { return( pair.Key ); }
	}

	/// <summary>
	/// 真偽値を取得する.
	/// </summary>
	/// <returns> 真偽値 </returns>
	public bool GetBool()
	{
		return( System.Convert.ToBoolean( pair.Value ) );
	}

	/// <summary>
	/// 文字列を取得する.
	/// </summary>
	/// <returns> 文字列 </returns>
	public string GetString()
	{
		return( pair.Value.ToString() );
	}

	/// <summary>
	/// 整数値を取得する.
	/// </summary>
	/// <returns> 整数値 </returns>
	public int GetInt()
	{
		// A null value gives 0. A boxed double is rounded to even, so 2.5 gives 2 and 3.5 gives 4.
		return( System.Convert.ToInt32( pair.Value ) );
	}

    /// <summary>
    /// long値を取得する.
    /// </summary>
    /// <returns> 整数値 </returns>
    public long GetLong()
    {
		return( System.Convert.ToInt64( pair.Value ) );
    }

	/// <summary>
	/// 実数値を取得する.
	/// </summary>
	/// <returns> 実数値 </returns>
	public float GetFloat()
	{
		return( System.Convert.ToSingle( pair.Value ) );
	}

	/// <summary>
	/// 倍精度実数値を取得する.
	/// </summary>
	/// <returns> 倍精度実数値 </returns>
	public double GetDouble()
	{
		return( System.Convert.ToDouble( pair.Value ) );
	}

	/// <summary>
	/// 日時を取得する.
	/// </summary>
	/// <returns></returns>
	public System.DateTime GetDate()
	{
		try
		{
			// Any failure falls back to DateTime.MinValue, whether the text does not parse or a
			// null value makes ToString throw. Callers detect a bad date by comparing with
			// MinValue, not by catching.
			return( System.DateTime.Parse( pair.Value.ToString() ) );
		}catch{
			return( System.DateTime.MinValue );
		}
	}

	/// <summary>
	/// カラーを取得する.
	/// ※ RRGGBBAA形式
	/// </summary>
	/// <returns> 色 </returns>
	public Color GetColor()
	{
		try
		{
			string	hex	= pair.Value.ToString();
			// The leading '#' is optional, and missing channels default to FF. For example,
			// "#FF8000" gives R 1, G 128/255 ≈ 0.502, B 0 and A 1. Non-hex characters throw
			// FormatException, which the catch below turns into white.
			hex	= hex.TrimStart( new char[]{ '#' } );

            return new Color(
                System.Convert.ToInt32(hex.Length >= 2 ? hex.Substring(0, 2) : "FF", 16) / 255f,
                System.Convert.ToInt32(hex.Length >= 4 ? hex.Substring(2, 2) : "FF", 16) / 255f,
                System.Convert.ToInt32(hex.Length >= 6 ? hex.Substring(4, 2) : "FF", 16) / 255f,
                System.Convert.ToInt32(hex.Length >= 8 ? hex.Substring(6, 2) : "FF", 16) / 255f
                );
		}
		catch
		{
			return( Color.white );
		}
	}

	/// <summary>
	/// 文字列配列を取得する.
	/// </summary>
	/// <returns> 文字列配列 </returns>
	public string[] GetStringArray()
	{
		// A List<object> is converted element by element. Any other value becomes a one-element
		// array, and Convert.ToString turns a null value into an empty string.
		List< object >	list	= pair.Value as List< object >;
		if( list != null )
		{
			string[]	values	= new string[ list.Count ];
			for( var i = 0; i < list.Count; i ++ )
			{
				values[ i ]	= System.Convert.ToString( list[ i ] );
			}
			return( values );
		}

		string[]	values2	= new string[ 1 ];
		values2[ 0 ]	= System.Convert.ToString( pair.Value );
		return( values2 );
	}

	/// <summary>
	/// 整数値配列を取得する.
	/// </summary>
	/// <returns> 整数値配列 </returns>
	public int[] GetIntArray()
	{
		List< object >	list	= pair.Value as List< object >;
		if( list != null )
		{
			int[]		values	= new int[ list.Count ];
			for( var i = 0; i < list.Count; i ++ )
			{
				values[ i ]	= System.Convert.ToInt32( list[ i ] );
			}
			return( values );
		}
		int[]		values2	= new int[ 1 ];
		// A scalar becomes a single-element array, and a null value converts to 0.
		values2[ 0 ]	= System.Convert.ToInt32( pair.Value );
		return( values2 );
	}

	/// <summary>
	/// Shared empty array. GetChildren returns it, and the array Export passes it for a null value,
	/// so every caller gets the same instance.
	/// </summary>
	private static readonly CommandResult[] kNullValue = new CommandResult[0];

	/// <summary>
	/// 子要素の通信結果を取得する.
	/// </summary>
	/// <returns> 通信結果 </returns>
	public CommandResult GetChild()
	{
		IDictionary< string, object >	child	= pair.Value as IDictionary< string, object >;
		if( child != null )
		{
			return( new CommandResult( child ) );
		}

		// An empty list counts as an empty object. Here child is null, so the CommandResult
		// constructor substitutes an empty dictionary.
		List<object> list = pair.Value as List<object>;
		if ((list != null) && (list.Count == 0))
		{
			return (new CommandResult(child));
		}
		
		// Any other shape, such as a scalar, a non-empty list or null, logs a warning and yields
		// null.
		Debug.LogWarning(string.Format("key[{0}] is {1}", pair.Key, pair.Value != null ? pair.Value : "null"));

		return( null );
	}

	/// <summary>
	/// 子要素の通信結果配列を取得する.
	/// </summary>
	/// <returns> 通信結果配列 </returns>
	public CommandResult[] GetChildren()
	{
		List< object >	list	= pair.Value as List< object >;
		if( list != null )
		{
			CommandResult[]	values	= new CommandResult[ list.Count ];
			for( var i = 0; i < list.Count; i ++ )
			{
				// Elements that are not dictionaries become empty CommandResults, not nulls.
				values[ i ]	= new CommandResult( list[ i ] as IDictionary< string, object > );
			}
			return( values );
		}

		IDictionary< string, object >	child	= pair.Value as IDictionary< string, object >;
		if( child != null )
		{
			return( new CommandResult[]{ new CommandResult( child ) } );
		}

		return kNullValue;
	}

	/// <summary>
	/// 通信結果を取り込む.
	/// </summary>
	/// <param name="import">通信結果を取り込むのに使う完了時デリゲート.</param>
	/// <returns>成否.</returns>
	public bool Export( System.Action< CommandResult > import )
	{
		IDictionary< string, object >	child	= pair.Value as IDictionary< string, object >;
		if( child != null )
		{
			import( new CommandResult( child ) );
			return( true );
		}

		List< object >	list	= pair.Value as List< object >;
		if( list != null )
		{
			// An empty list still invokes the delegate once, with an empty result.
			if( list.Count == 0 )
			{
				import( new CommandResult( child ) );
				return( true );
			}

			// Each list element triggers its own delegate call, in list order.
			for( var i = 0; i < list.Count; i ++ )
			{
				import( new CommandResult( list[ i ] as IDictionary< string, object > ) );
			}
			return( true );
		}
		
		@Debug.LogWarning( string.Format( "key[{0}] is {1}", pair.Key , pair.Value != null ? pair.Value : "null" ) );
		return( false );
	}

	/// <summary>
	/// 通信結果を取り込む.
	/// </summary>
	/// <param name="import">通信結果を取り込むのに使う完了時デリゲート.</param>
	/// <returns> 成否.</returns>
	public bool Export( System.Action< CommandResult[] > import )
	{
		// Null counts as success and passes the shared empty array. The single-result overload
		// instead logs a warning and returns false for null.
		if( pair.Value == null )
		{
			import( kNullValue );
			return( true );
		}

		List< object >	list	= pair.Value as List< object >;
		if( list != null )
		{
			CommandResult[]	values	= new CommandResult[ list.Count ];
			for( var i = 0; i < list.Count; i ++ )
			{
				values[ i ]	= new CommandResult( list[ i ] as IDictionary< string, object > );
			}
			import( values );
			return( true );
		}
		IDictionary< string, object >	dict	= pair.Value as IDictionary< string, object >;
		if( dict != null )
		{
			import( new CommandResult[]{ new CommandResult( dict ) } );
			return( true );
		}
		
		@Debug.LogWarning( string.Format( "key[{0}] is {1}", pair.Key , pair.Value != null ? pair.Value : "null" ) );
		return( false );
	}
}
