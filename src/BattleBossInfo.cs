/*
 * Stores a boss's inspector-set climb routes, each a named chain of transforms with attack, camera
 * and effect points, plus camera and avatar staging points. Routes are looked up by a linear
 * search, either by name or by an id cached from the name's hash code. A miss logs a warning and
 * returns null.
 */
using UnityEngine;


/// <summary>
/// 登攀ルート.
/// </summary>
[System.Serializable]
public class ClimbRoute
{
	public string              name;
	public Transform[]         points;
	public Transform           effect_point;
	public GameObject          break_effect;
	public Transform[]         attack_points;
	public Transform     	   camera_point;
	public BattleEffectSequenceData sequenceData;
	public int id{
		get{
			// Zero marks the id as not yet computed, so it is filled on first read. A name whose
			// hash is exactly zero is rehashed on every read.
			if(m_id == 0){
				m_id = name.GetHashCode();
			}
			return m_id;
		}
	}
	private int m_id;
	public int Count{ get{ return points.Length; } }
	public Transform this[int index]{
		// An index at or past the end returns null instead of throwing; a negative index still
		// throws.
		get{ return index < points.Length ? points[index] : null; }
	}
	
	/// <summary>
	/// start and end assume at least one point; an empty array throws.
	/// </summary>
	public Transform start{ get{ return points[0]; } }
	public Transform end{ get{ return points[points.Length-1]; } }
	
	public Transform getAttackPoint( int view_index )
	{
		return view_index < attack_points.Length ? attack_points[view_index] : null;
	}
}

[System.Serializable]
public class DeathEffectData
{
	public Vector3	 point_data;
	public float     delay_time;
}

public class BattleBossInfo : MonoBehaviour
{
	/// <summary>
	/// 登攀ルートデータ.
	/// </summary>
	[SerializeField]
	ClimbRoute[]       ClimbRoutes;
	
	/// <summary>
	/// カメラ演出用のポイント
	/// </summary>
	public Transform DreinPoint;
	/// <summary>
	/// アバター演出用のポイント
	/// </summary>
	public Transform[] AvatarPoint;
	#region public methods
	/// <summary>
	/// ルート名でルートを取得.
	/// </summary>
	/// <param name="route_name">Route_name.</param>
	public ClimbRoute GetClimbRoute( string route_name )
	{
		foreach( ClimbRoute r in ClimbRoutes )
		{
			if( r.name == route_name ){
				return r;
			}
		}
		
		Debug.LogWarning( "ClimbRoute not found."+route_name);
		
		return null;
	}
	/// <summary>
	/// ルートIDからルートを取得.
	/// </summary>
	/// <returns>The climb route.</returns>
	/// <param name="route_id">Route_id.</param>
	public ClimbRoute GetClimbRoute( int route_id )
	{
		foreach( ClimbRoute r in ClimbRoutes )
		{
			// Compares against the cached hash id, so if two route names share a hash the first
			// route in array order wins.
			if( r.id == route_id ){
				return r;
			}
		}
		
		Debug.LogWarning( "ClimbRoute not found. id:"+route_id);
		
		return null;
	}
    
    public ClimbRoute[] climbRoutes
    {
        get { return ClimbRoutes; }
        set { ClimbRoutes = value; }
    }

    #endregion
}
