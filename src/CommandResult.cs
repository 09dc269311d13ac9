/*
 * Wraps a decoded response dictionary, keeping a reference to the caller's dictionary rather than
 * a copy, and offers typed reads with defaults. Get methods return the default only when the key
 * is absent. TryGet methods report whether the key was present through their return value. Child
 * accessors wrap nested dictionaries, or lists of them, as further CommandResults. Enumeration
 * yields a ComValue for each entry, so values can be converted without knowing the keys in
 * advance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// コマンド通信共通結果
public class CommandResult : IEnumerable< ComValue >
{
	private IDictionary< string, object >	m_data;
	/// <summary>
	/// Shared empty array that GetChildren returns when the key is missing or its value is
	/// unusable.
	/// </summary>
	private static readonly CommandResult[]	DefaultArray	= new CommandResult[0];

	public CommandResult()
	{
		m_data = new Dictionary< string, object >();
	}

	public CommandResult( IDictionary< string, object > responseData )
	{
		// A null dictionary is replaced by an empty one, so every accessor can rely on m_data
		// being non-null.
		m_data	= ( responseData != null ) ? responseData : new Dictionary< string, object >();
	}

	IEnumerator IEnumerable.GetEnumerator()
	{
		return( GetEnumerator() );
	}
	
	public IEnumerator< ComValue > GetEnumerator()
	{
		foreach( KeyValuePair< string, object > pair in m_data )
		{
			yield return new ComValue( pair );
		}
	}

	public object this[ string key ]
	{
		get	{
			// A missing key reads as null. The setter adds or replaces the entry, and the change
			// goes into the wrapped dictionary itself.
			return( m_data.ContainsKey( key ) ? m_data[ key ] : null );
		}
		set {
			m_data[ key ] = value;
		}
	}

	public IDictionary< string, object > Raw
	{
		get	{ return( m_data ); }
	}

	/// <summary>
	/// nullかどうかの検査.
	/// </summary>
	public bool IsNull( string key )
	{
		// True both for an absent key and for a key stored with null.
		return( !m_data.ContainsKey( key ) || m_data[ key ] == null );
	}

	/// <summary>
	/// 真偽値を取得する.
	/// </summary>
	public bool GetBool( string key , bool def = false)
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			// The default applies only to a missing key. A present null goes through Convert, so
			// with {"x": null}, GetInt("x", 5) returns 0, not 5.
			def	= System.Convert.ToBoolean( value );
		}
		return( def );
	}

	/// <summary>
	/// 文字列を取得する.
	/// </summary>
	public string GetString( string key, string def = null )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			// A present null becomes an empty string here, not def.
			def	= System.Convert.ToString( value );
		}

        return (def);
	}

	/// <summary>
	/// int型で取得する.
	/// </summary>
	public int GetInt( string key, int def = 0 )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			def	= System.Convert.ToInt32( value );
		}

		return( def );
	}

    /// <summary>
    /// long型で取得する.
    /// </summary>
    public long GetLong(string key, long def = 0)
    {
        if (m_data.TryGetValue(key, out object value) == true)
        {
            def = System.Convert.ToInt64(value);
        }

        return (def);
    }

	/// <summary>
	/// float型で取得する.
	/// </summary>
	public float GetFloat( string key, float def = 0 )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			def	= System.Convert.ToSingle( value );
		}

		return( def );
	}

	/// <summary>
	/// double型で取得する.
	/// </summary>
	public double GetDouble( string key, double def = 0 )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			def	= System.Convert.ToDouble( value );
		}
		return( def );
	}

	/// <summary>
	/// 日時で取得する.
	/// </summary>
	public System.DateTime GetDateTime( string key, System.DateTime def )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			// Text that does not parse falls back to def, the same as a missing key.
			if( System.DateTime.TryParse( System.Convert.ToString( value ), out System.DateTime date ) == true )
			{
				return( date );
			}
		}
		return( def );
	}

	/// <summary>
	/// int配列で取得する.
	/// </summary>
	public int[] GetIntArray( string key )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			List< object >	list	= value as List< object >;
			if( list != null )
			{
				int[]		values	= new int[ list.Count ];
				for( var i = 0; i < list.Count; i ++ )
				{
					values[ i ]	= System.Convert.ToInt32( list[ i ] );
				}
				return( values );
			}

			// A scalar is wrapped in a one-element array, and a missing key gives a new empty
			// array.
			int[]		values2	= new int[ 1 ];
			values2[ 0 ]	= System.Convert.ToInt32( value );
			return( values2 );
		}

		return( new int[ 0 ] );
	}

	public T[] GetArray< T >( string key )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			List< object >	list	= value as List< object >;
			if( list != null )
			{
				T[]		values		= new T[ list.Count ];
				for( var i = 0; i < list.Count; i ++ )
				{
					// This is a direct cast, not a conversion, so each boxed element must already
					// be exactly T. For example, a list of boxed long read as int throws
					// InvalidCastException.
					values[ i ]	= ( T )list[ i ];
				}
				return( values );
			}

			// A single value of type T becomes a one-element array. Any other present value logs a
			// warning and yields an empty array.
			if( value is T )
			{
				return( new T[]{ ( T )value } );
			}

			Debug.LogWarning( key + " is " + value );
		}
		return( new T[ 0 ] );
	}

	/// <summary>
	/// bool型で取得する.
	/// </summary>
	public bool TryGetBool( string key, ref bool value )
	{
		// On a missing key, the ref value is left untouched and false is returned, so a caller can
		// preload a default.
		if( m_data.TryGetValue( key, out object raw ) == true )
		{
			value	= System.Convert.ToBoolean( raw );
			return( true );
		}

		return false;
	}

	/// <summary>
	/// string型で取得する.
	/// </summary>
	public bool TryGetString( string key, ref string value )
	{
		if( m_data.TryGetValue( key, out object raw ) == true )
		{
			value	= System.Convert.ToString( raw );
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// int型で取得する.
	/// </summary>
	public bool TryGetInt( string key, ref int value )
	{
		if( m_data.TryGetValue( key, out object raw ) == true )
		{
			value	= System.Convert.ToInt32( raw );
			return( true );
		}

		return( false );
	}

	public bool TryGetInt( string key, out int value, int defaultValue = 0 )
	{
		// Seeds the out value with the default, then delegates to the ref overload, which
		// overwrites it only when the key exists.
		value	= defaultValue;
		return( TryGetInt( key, ref value ) );
	}

    /// <summary>
    /// long型で取得する.
    /// </summary>
    public bool TryGetLong(string key, ref long value)
    {
        if (m_data.TryGetValue(key, out object raw) == true)
        {
            value = System.Convert.ToInt64(raw);
            return (true);
        }

        return (false);
    }

	/// <summary>
	/// float型で取得する.
	/// </summary>
	public bool TryGetFloat( string key, ref float value )
	{
		if( m_data.TryGetValue( key, out object raw ) == true )
		{
			value	= System.Convert.ToSingle( raw );
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// double型で取得する.
	/// </summary>
	public bool TryGetDouble( string key, ref double value )
	{
		if( m_data.TryGetValue( key, out object raw ) == true )
		{
			value	= System.Convert.ToDouble( raw );
			return( true );
		}

		return( false );
	}

	/// <summary>
	/// 日時で取得する.
	/// </summary>
	public bool TryGetDateTime( string key, ref System.DateTime value )
	{
		if( m_data.TryGetValue( key, out object raw ) == true )
		{
			// If the key exists but parsing fails, TryParse sets value to DateTime.MinValue and
			// returns false, so the caller's earlier value is lost.
			return( System.DateTime.TryParse( System.Convert.ToString( raw ), out value ) );
		}

		return( false );
	}

	/// <summary>
	/// 子要素で取得する.
	/// </summary>
	public CommandResult GetChild( string key )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			IDictionary< string, object >	child	= value as IDictionary< string, object >;
			if( child != null )
			{
				return( new CommandResult( child ) );
			}
			else
			{
				// A missing key returns null silently, but a present value that is not a
				// dictionary logs a warning first.
				Debug.LogWarning( string.Format( "key[{0}] is {1}", key , value != null ? value : "null" ) );
			}
		}
		return( null );
	}

	/// <summary>
	/// 子要素で配列で取得する.
	/// </summary>
	public CommandResult[] GetChildren( string key )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			List< object >	list	= value as List< object >;
			if( list != null )
			{
				CommandResult[]		values	= new CommandResult[ list.Count ];
				for( var i = 0; i < list.Count; i ++ )
				{
					// Elements that are not dictionaries become empty results, so the array length
					// always equals the list count.
					values[ i ]	= new CommandResult( list[ i ] as IDictionary< string, object > );
				}
				return( values );
			}

			IDictionary< string, object >	child	= value as IDictionary< string, object >;
			if( child != null )
			{
				return( new CommandResult[]{ new CommandResult( child ) } );
			}
			else
			{
				Debug.LogWarning( string.Format( "key[{0}] is {1}", key , value != null ? value : "null" ) );
			}
		}
		return( DefaultArray );
	}

	/// <summary>
	/// 子要素で配列で取得する.
	/// </summary>
	public bool TryGetChildren( string key, out CommandResult[] children )
	{
		if( m_data.TryGetValue( key, out object value ) == true )
		{
			List< object >	list	= value as List< object >;
			if( list != null )
			{
				children	= new CommandResult[ list.Count ];
				for( var i = 0; i < list.Count; i ++ )
				{
					children[ i ]	= new CommandResult( list[ i ] as IDictionary< string, object > );
				}
				return( true );
			}

			IDictionary< string, object >	child	= value as IDictionary< string, object >;
			if( child != null )
			{
				children	= new CommandResult[ 1 ] {  new CommandResult( child ) };
				return( true );
			}
			else
			{
				Debug.LogWarning( string.Format( "key[{0}] is {1}", key , value != null ? value : "null" ) );
			}
		}
		// On failure children is null, not an empty array, unlike GetChildren.
		children	= null;
		return( false );
	}

}
