/*
 * Drives a particle prefab. Awake stops every child system, and Start scales their size and speed
 * by startSize, adds startDelay and plays them. Update watches the first system found: each time
 * it has played and is no longer alive, it restarts until playCount plays are done, or forever
 * when playCount is 0. After the last play it fires the callback once and, if DestroyAtEnd is set,
 * destroys the object; destroying the object earlier also fires a pending callback.
 */
using UnityEngine;
using System;

// パーティクルエフェクトを利用したエフェクト
[RequireComponent(typeof(ParticleSystem))]
public class BattleParticleEffect : MonoBehaviour {

		[Range(0, 20f)]
		public float startDelay;

		private ParticleSystem[] m_particles;
		
		[Range(0, 200f)]
		public float startSize = 1.0f;

		private ParticleSystem m_particleSystem ;

		public int	playCount	= 1 ;
		public bool		DestroyAtEnd = true ;
		private bool	is_playing	 = false ;
		private int m_playCounter ;

		private event Action<GameObject> m_callback ;

		public event Action<GameObject> callback
		{
			add
			{
				m_callback += value;
			}
			remove
			{
				m_callback -= value;
			}
		}

		// エフェクトを壊す
		void OnDestroy()
		{
			if(m_callback != null)
			{
				m_callback(gameObject);
				m_callback = null ;
			}
		}

		/// <summary>
		/// The default effectSize of 0 reaches BattleEffect.Create as a uniform scale of 0.
		/// </summary>
		public static GameObject Create(BATTLE_BOMB_EFFECT BombType , Vector3 pos , float effectSize=0 , Action<GameObject> callback=null)
		{
			return BattleEffect.Create(BombType , pos , effectSize , Quaternion.identity , 1 , true , callback);
		}

		public static GameObject Create(string name , Vector3 pos , float effectSize=0 , Action<GameObject> callback=null)
		{
			GameObject prefab = PrefabCache.Load("BattleEffect/" + name );
			GameObject	obj		=	UnityEngine.Object.Instantiate(prefab) as GameObject;
			BattleParticleEffect	bpe	=	obj.GetComponent<BattleParticleEffect>();
			if(bpe != null)
			{
				// startSize is changed before Start applies it to the systems. The default
				// effectSize of 0 leaves startSize at 0.
				bpe.startSize *= effectSize;
				bpe.callback += callback;
			}
			obj.transform.localPosition = pos;
			return obj;
		}
		
		void Awake()
		{
			m_playCounter = 0 ;
			m_particles = GetComponentsInChildren<ParticleSystem>();
			foreach (var v in m_particles)
			{
				v.playOnAwake = false;
				v.Stop(true);
			}

			m_particleSystem = GetComponentInChildren<ParticleSystem>();
		}

		void Start()
		{
			foreach (var v in m_particles)
			{
				v.startSize *= startSize;
				v.startSpeed *= startSize;
				v.startDelay += startDelay;
				v.Play(true);
			}

			if(m_particleSystem == null && DestroyAtEnd)
			{
				Destroy(gameObject);
			}
		}


		void Update()
		{
			

			if(is_playing == false && m_particleSystem.isPlaying == true)
			{
				is_playing = true ;
			}

			if(is_playing == true)
			{
				if(m_particleSystem.IsAlive(true) == false)
				{
					is_playing = false ;
					// With playCount 2, the first end raises the counter to 1 and restarts; the
					// second end raises it to 2, which is not below 2, so the effect finishes.
					if(playCount == 0 || ++m_playCounter < playCount)
					{
						m_particleSystem.time = 0 ;
						m_particleSystem.Play(true);
					}
					else
					{
						if(m_callback != null )
						{
							m_callback(gameObject);
							m_callback = null ;
						}
						if(DestroyAtEnd)
						{
							Destroy(gameObject);
						}
					}
				}
			}
		}
}
