/*
 * Spawns battle effects looked up by bomb type in the shared effect table and reports when they
 * finish. When the table entry has a prefab, Create instantiates it and wires the finish event of
 * its particle or sprite component to the caller's callback and to optional self-destruction.
 * Otherwise Create builds an empty holder and hands over to SetBomb, which plays an SSA sprite
 * animation attached through the sprite manager. The stored finish callback is nulled after each
 * call, and OnDestroy fires any callback still pending and destroys the holder. Flip, visibility,
 * event-key and Recall members act on the built effect afterwards.
 */
using UnityEngine;
using System;
using System.Collections;

// ボムエフェクトを出すクラス
public class BattleEffect : MonoBehaviour
{
	/// <summary>
	/// Holder the effect lives under; OnDestroy destroys it together with this component.
	/// </summary>
	private GameObject		m_effectObject		= null;
	/// <summary>
	/// Set only on the SSA path. A non-null value makes SetBomb refuse to run again, and Recall,
	/// IsFinished and the event hookup read it.
	/// </summary>
	private BombObject		m_effectSprite		= null;
	/// <summary>
	/// Nulled after each call, so animation end followed by OnDestroy does not report the same
	/// finish twice.
	/// </summary>
	private Action<GameObject>	m_callback		= null;
	private Action<string>		m_eventCallback		= null;

	/// <summary>
	/// Pos is added to the prefab's own local position after parenting to the scene root: a prefab
	/// offset of (0,1,0) with Pos (2,0,0) ends at (2,1,0). Returns the new object, or the fallback
	/// holder when the type has no prefab.
	/// </summary>
	static public GameObject Create(BATTLE_BOMB_EFFECT BombType , Vector3 Pos , Vector3 Scale , Quaternion Rot , int PlayCount=1 , bool auto_death=true , Action<GameObject> callback=null )
	{
		BattleEffectData.Data data = Work.effectData.Find(BombType);

		if(data != null && data.prefab != null)
		{
			GameObject	target	= UnityEngine.Object.Instantiate(data.prefab) as GameObject;
			BattleEffect	be	= target.AddComponent<BattleEffect>();

			be.m_effectObject	= target;

			target.SetLayerRecursively(data.layer);
			target.transform.parent	= BattleBase.sceneRoot;
			target.transform.localPosition += Pos;
			target.transform.localRotation	= Rot;
			target.transform.localScale	= Scale;

			BattleParticleEffect pe = target.GetComponent<BattleParticleEffect>();

			if(pe != null)
			{
				pe.playCount = PlayCount;

				//赤ジェム対応
				pe.startSize = pe.startSize*Scale.x;

				// The captured callback is nulled after its first call, so repeated finish events
				// do not repeat it. With auto_death the particle object is destroyed as well.
				pe.callback += (GameObject obj) =>
				{
					if(callback != null)
					{
						callback(obj);
						callback = null;
					}
					if(auto_death)
					{
						Destroy(obj);
					}
				};
				// Particle prefabs return here and skip the world/UI placement step below.
				return target ;
			}
			else
			{
				BattleSSpriteEffect se = target.GetComponent<BattleSSpriteEffect>();
				if(se != null)
				{
					se.playCount = PlayCount;

					se.callback += (GameObject obj) =>
					{
						if(callback != null)
						{
							callback(obj);
							callback = null;
						}
						if(auto_death)
						{
							Destroy(obj);
						}
					};

					// World effects can be made to face the camera with a billboard component, and
					// UI effects take their draw depth from the table.
					switch(data.type)
					{
					case BattleEffectData.Type.World:
						if(data.billboard)
						{
							target.AddComponent<BattleBillboard>();
						}
						break;
					case BattleEffectData.Type.UI:
						target.transform.SetDepth(data.depth);
						break;
					}
				}
				// A prefab with neither component is still returned as placed, but with no finish
				// callback wired.
				return target;
			}
		}

		// データからエフェクトが呼び出せていない
		GameObject	effectObj	= new GameObject("effect" , typeof(BattleEffect));
		// Fallback when there is no table entry or no prefab. SetBomb is called with parent_flag
		// false, so the holder stays under the scene root.
		BattleEffect	b	= effectObj.GetComponent<BattleEffect>();

		effectObj.transform.parent	= BattleBase.sceneRoot;

		b.m_effectObject	= effectObj;
		b.SetBomb(BombType , Pos , Scale , Rot , PlayCount , auto_death , false , callback );

		return effectObj;
	}

	/// <summary>
	/// Uniform-scale overload: a scale of 2 becomes (2,2,2).
	/// </summary>
	static public GameObject Create(BATTLE_BOMB_EFFECT BombType , Vector3 Pos , float	Scale , Quaternion Rot , int PlayCount=1 , bool auto_death=true , Action<GameObject> callback=null )
	{
		return Create(BombType , Pos , new Vector3(Scale , Scale , Scale) , Rot , PlayCount , auto_death , callback );
	}

	public void SetBomb(BATTLE_BOMB_EFFECT BombType , Vector3 Pos , float	Scale , Quaternion Rot , int PlayCount=1 , bool auto_death=true , bool parent_flag = true , Action<GameObject> callback=null )
	{
		SetBomb(BombType , Pos , new Vector3(Scale , Scale , Scale) , Rot , PlayCount , auto_death , parent_flag , callback );
	}

	public void SetBomb(BATTLE_BOMB_EFFECT BombType , Vector3 Pos , Vector3 Scale , Quaternion Rot , int PlayCount=1 , bool auto_death=true , bool parent_flag = true , Action<GameObject> callback=null )
	{
		// A second call is ignored once an SSA sprite has been attached.
		if(m_effectSprite != null)
		{
			Debug.LogWarning("BattleEffect already init.");
			return;
		}

		BattleEffectData.Data data = Work.effectData.Find(BombType);

		if(data == null)
		{
			Debug.LogWarning("effect data not found. " + BombType);
			// With no table entry the caller is told at once, with null in place of an object.
			if(callback != null) callback(null);
			return;
		}

		// Needed when SetBomb is called on a component that Create did not set up.
		if(m_effectObject == null)
		{
			m_effectObject = new GameObject("effect");
			m_effectObject.transform.parent	= BattleBase.sceneRoot;
		}

		m_callback = callback ;
		m_effectObject.name	= data.name;
		m_effectObject.SetLayerRecursively(data.layer);

		// エフェクト作成
		if(data.prefab != null)
		{
			GameObject	obj = UnityEngine.Object.Instantiate(data.prefab) as GameObject;

			// The instance becomes a sibling of the holder, not its child. This path returns
			// early, so parent_flag does not apply to it.
			obj.transform.parent		= m_effectObject.transform.parent;
			obj.transform.localPosition	+= Pos;
			obj.transform.localRotation	= Rot;
			obj.transform.localScale	= Scale;

			BattleParticleEffect pe = obj.GetComponent<BattleParticleEffect>();

			if(pe != null)
			{
				pe.startSize *= Scale.x;

				pe.callback += (GameObject obj2) =>
				{
					if(m_callback != null)
					{
						m_callback(m_effectObject);
						m_callback = null ;
					}
					if(auto_death)
					{
						Destroy(obj);
						// Destroying this component runs OnDestroy, which destroys the holder too.
						Destroy(this);
					}
				};
			}
			else
			{
				BattleSSpriteEffect se = obj.GetComponent<BattleSSpriteEffect>();
				if(se != null)
				{
					se.callback += (GameObject obj2) =>
					{
						if(m_callback != null)
						{
							m_callback(m_effectObject);
							m_callback = null ;
						}
						if(auto_death)
						{
							// Only this component, and through OnDestroy the holder, is destroyed
							// here; the prefab instance itself is not.
							Destroy(this);
						}
					};

					switch(data.type)
					{
					case BattleEffectData.Type.World:
						if(data.billboard)
						{
							obj.AddComponent<BattleBillboard>();
						}
						break;
					case BattleEffectData.Type.UI:
						obj.transform.SetDepth(data.depth);
						break;
					}
				}
			}
			return ;
		}
		else  // SSAエフェクト
		{
			// Without an SSA path or a name nothing can play. The callback gets the empty holder
			// and the component removes itself.
			if(String.IsNullOrEmpty(data.ssaPath) || String.IsNullOrEmpty(data.name))
			{
				if(m_callback != null)
				{
					m_callback(m_effectObject);
					m_callback = null ;
				}
				Destroy(this);
				return ;
			}
			SsSpriteContext	context	= new SsSpriteContext();

			context.name		= data.name;
			context.anim[0].name		= data.ssaPath;
			// Placement is set on the sprite wrapper rather than on the holder's transform, with
			// rotation stored as Euler angles.
			m_effectSprite				= SpriteManager.Attach<BombObject>(m_effectObject , context , true , true);
			m_effectSprite._pos			= Pos;
			m_effectSprite._scl			= Scale;
			m_effectSprite._rot			= Rot.eulerAngles;
			m_effectSprite.Spr.PlayCount		= PlayCount;
			m_effectSprite.Spr.FixTimeFlag		= data.fixTime;

			switch(data.type)
			{
			case BattleEffectData.Type.World:
				if(data.billboard)
				{
					m_effectSprite.gameObject.AddComponent<BattleBillboard>();
				}
				break;
			case BattleEffectData.Type.UI:
				m_effectSprite.transform.SetDepth(data.depth);
				break;
			}

			// Reports finish when the SSA animation ends.
			m_effectSprite.Spr.AnimationFinished += (SsSprite s) =>
			{
				if(m_callback != null)
				{
					m_callback(m_effectObject);
					m_callback = null ;
				}
				if(auto_death)
				{
					Destroy(this);
				}
			};

		}

		// Reached only on the SSA path. The holder is moved under this component's object so the
		// two move together.
		if (parent_flag)
		{
			m_effectObject.transform.parent = gameObject.transform;
		}
	}

	public bool hFlip {
		get {
			// Reads the first SsSprite under the holder and returns false when there is none. The
			// setter applies the value to all of them.
			SsSprite s	=	m_effectObject.GetComponentInChildren<SsSprite>();
			if(s != null)
				return s.hFlip;
			return false;
		}
		set {
			foreach(SsSprite s in m_effectObject.GetComponentsInChildren<SsSprite>())
			{
				s.hFlip	= value;
			}
		}
	}

	public bool vFlip {
		get {
			SsSprite s	=	m_effectObject.GetComponentInChildren<SsSprite>();
			if(s != null)
				return s.vFlip;
			return false;
		}
		set {
			foreach(SsSprite s in m_effectObject.GetComponentsInChildren<SsSprite>())
			{
				s.vFlip	= value;
			}
		}
	}

	// エフェクトを壊す
	void OnDestroy()
	{
		// A callback still pending fires here, so callers are told even when the effect is removed
		// before it finishes.
		if(m_callback != null)
		{
			m_callback(m_effectObject);
			m_callback = null ;
		}
		Destroy(m_effectObject);
	}

	public void SetFinishCallback(Action<GameObject> callback) 
	{ 
		if(m_callback == null)
		{
			m_callback = callback ;
		}
		else
		{
			// Adds to any callback already stored rather than replacing it.
			m_callback += callback ;
		} 
	}
	
	public void SetEventCallback(Action<string> callback) 
	{ 
		if (m_eventCallback == null)
		{
			// The coroutine starts only while no event callback is set. Later calls just swap the
			// callback that the hooked parts forward to.
			StartCoroutine(CoSetCallback());
		}

		m_eventCallback = callback ;
	}

	IEnumerator CoSetCallback()
	{
		if (m_effectSprite == null)
		{
			// Prefab-based effects have no sprite, so there is nothing to hook.
			yield break;
		}

		// リソースのロードを待つ.
		while (m_effectSprite.isSetup == false)
		{
			yield return null;
		}

		// Hooks the parts returned by GetParts for indexes 0 through 3.
		for (int i = 0; i < 4; i++)
		{
			foreach (var part in m_effectSprite.Spr.GetParts(i))
			{
				part.OnUserDataKey += OnUserDataKey;
			}
		}
	}

	void OnUserDataKey(SsPart part, SsAttrValueInterface val)
	{
		SsUserDataKeyValue user_value = val as SsUserDataKeyValue;

		// void Foo(string)のコールバックが呼ばれる
		if (m_eventCallback != null)
		{
			m_eventCallback(user_value.String);
		}
	}

	public bool IsFinished()
	{
		// False when there is no SSA sprite, which is the case for prefab-based effects.
		return m_effectSprite && m_effectSprite.IsAnimeFinished();
	}

	public Sprite GetEffectSprite()
	{
		return m_effectSprite;
	}


	// エフェクト再表示.
	public void SetVisible(bool state)
	{
		if (m_effectObject)
		{
			m_effectObject.SetActive(state);
		}
	}

	// エフェクト再配置.
	public void Recall(Vector3 Pos , Vector3 Scale , Quaternion Rot , float timer_data = 0)
	{
		// Needs the SSA sprite. Rewinds to frame 0, and plays at once only when timer_data is 0;
		// any other value is handed to the sprite as a wait time.
		m_effectSprite._pos						= Pos;
		m_effectSprite._scl						= Scale;
		m_effectSprite._rot						= Rot.eulerAngles;
		m_effectSprite.Spr.SetAnimFrame(0.0f , 0);
		
		m_effectSprite.SetEffectRecallWaitTime(timer_data);
		if(timer_data == 0.0f)
			m_effectSprite.Spr.Play();
		m_effectSprite.SetEffectFinishFlag(false);	// 再配置完了したのでフラグを戻す.
	}
	
	// エフェクト再配置.
	public void Recall(float timer_data = 0)
	{
		// Same restart as above, but keeps the current placement.
		m_effectSprite.Spr.SetAnimFrame(0.0f , 0);
		m_effectSprite.SetEffectRecallWaitTime(timer_data);
		if(timer_data == 0.0f)
			m_effectSprite.Spr.Play();
		m_effectSprite.SetEffectFinishFlag(false);	// 再配置完了したのでフラグを戻す.
		
	}
}
