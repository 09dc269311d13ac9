/*
 * Spawns the DamageStones prefab at the given transform's position, turned 270 degrees about Y. It
 * destroys that prefab once timer seconds have counted down frame by frame.
 */
using UnityEngine;
/*当たる際のパーティクル：BattleCheck.csでペアレンツされて来る*/
public class BattleParticle : MonoBehaviour
{
	public float timer_data;
	
	public static GameObject Create( Transform transformData , float timer = 1.0f )
	{
		GameObject		obj		=	GameObject.Instantiate(Resources.Load("ModelData/prefabs/DamageStones")) as GameObject;
		BattleParticle	b		=	obj.AddComponent<BattleParticle>();
		b.timer_data			=	timer;
		
		obj.transform.position	=	transformData.position;
		obj.transform.Rotate( new Vector3(0,270,0) );
		return obj;
	}	
	
	void Update()
	{
		timer_data -= Time.deltaTime;
		if( timer_data <= 0 )
		{
			Destroy(gameObject);
		}
	}
}
