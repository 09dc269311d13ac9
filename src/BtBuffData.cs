/*
 * Holds one buff as an ID and value pair, read from buff_id and buff_value, with equality on both
 * fields so hash sets treat equal pairs as one buff.
 */
using UnityEngine;
using System;

public class BtBuffData : IEquatable<BtBuffData>
{
	public int	id;				// BuffID
	public int  value;			// BuffValue

	public BtBuffData( int id = 0, int value = 0 )
	{
		this.id		= id;
		this.value	= value;
	}
	
	public void Import( CommandResult param )
	{
		this.id 	= param.GetInt( "buff_id",    0 );
		this.value	= param.GetInt( "buff_value", 0 );
	}

    public bool Equals(BtBuffData other)
    {
        //Other項目がnullの場合は、常にfalseを返します。
        if( object.ReferenceEquals( other , null ) )
        {
            return false;
        }

        //同じ参照かどうか
        if( object.ReferenceEquals( this , other ) )
        {
            return true;
        }

        return id.Equals( other.id ) && value.Equals( other.value );
    }

    public override int GetHashCode()
    {
        // The hash is the XOR of the two field hashes, so equal pairs always hash alike as Equals
        // requires.
        int	hashID		= ( id    == 0 )	? 0 : id.GetHashCode();
        int	hashValue	= ( value == 0 )	? 0 : value.GetHashCode(); 
        return hashID ^ hashValue;
    } 
}
