/*
 * Plays a sequence asset by spawning each entry's prefab once its time, counted from the last
 * SetData, has passed. Each Update spawns at most one due entry, the first in list order, and
 * removes it, so entries that fall due together come out on consecutive frames. When the list is
 * empty, the callback fires once and the component disables itself; destroying it earlier also
 * fires the callback. Play, Stop and Replay toggle enabled, and Replay restarts from the stored
 * asset.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BattleEffectSequencePlayer : MonoBehaviour
{
	[SerializeField]
	private BattleEffectSequenceData m_sequenceData	= null;

	[SerializeField]
	private float m_time	= 0 ;

	private List<BattleEffectSequenceData.Data> m_dataList ;
	private Transform m_transform ;
	private Action m_callback;

	private Color m_effect_color ;
	/// <summary>
	/// コンポーネントを追加してPlayを呼び出さなくても再生されるようになりました。
	/// </summary>
	public static BattleEffectSequencePlayer Create( GameObject parent , BattleEffectSequenceData sequenceData=null , Action callback=null )
	{
		// SetData runs here and again in Start, which resets the list and the time. Passing null
		// keeps whatever asset was already serialized.
		BattleEffectSequencePlayer player = parent.AddComponent<BattleEffectSequencePlayer>();
		player.SetData(sequenceData);
		player.m_callback = callback;
		
		return player;
	}
	
	void Awake()
	{
		m_dataList			= new List<BattleEffectSequenceData.Data>();
		m_transform			= transform ;
		//色指定なければ白にしておく
		m_effect_color = Color.white;
	}

	void Start()
	{
		SetData(m_sequenceData);
	}

	public void SetData(BattleEffectSequenceData sequenceData)
	{
		m_dataList.Clear();
		if(sequenceData != null)
		{
			m_sequenceData	= sequenceData;
		}

		if(m_sequenceData != null)
		{
			// Entries are copied into a list, so removing them as they play leaves the asset
			// unchanged.
			m_dataList.AddRange(m_sequenceData.container);
		}

		m_time				= 0 ;
	}

	public void Play()
	{
		this.enabled		= true ;
	}

	public void Stop()
	{
		this.enabled		= false ;
	}

	public void Replay()
	{
		this.enabled		= true ;
		SetData(m_sequenceData);
	}

	public void SetColor(Color color_data)
	{
		m_effect_color = color_data;
	}
	
	void OnDestroy()
	{
		if(m_callback != null)
		{
			m_callback();
			m_callback = null ;
		}
	}
	void Update()
	{
		if(m_dataList.Count == 0)
		{
			if(m_callback != null)
			{
				m_callback() ;
				m_callback = null ;
			}
			this.enabled = false ;
			return ;
		}

		BattleEffectSequenceData.Data target=null;

		m_time += Time.deltaTime ;
		foreach(BattleEffectSequenceData.Data data in m_dataList)
		{
			if(m_time >= data.time)
			{
				target = data ;
				break ;
			}
		}

		if(target != null)
		{
			// An entry above the current graphics level is not spawned, but it is still removed
			// below.
			if(Work.option.graphicLevel >= DRAW_LEVEL.GetDrawLevelParam(target.drawlevel))
			{
		 		GameObject	obj	=	Utility.Instantiate(target.prefab);
				Transform			transform	= obj.transform;

				// ロケータ指定があればロケータの子にする
				Transform t	= Array.Find(m_transform.GetComponentsInChildren<Transform>() , i => i.name == target.locator );
				if(t != null)
				{
					transform.parent		= t;
					transform.localPosition	= target.position;
				}
				else
				{
					transform.parent		= BattleBase.sceneRoot;
					transform.position		= target.position;
				}
				transform.localRotation	= Quaternion.Euler(target.rotation);
		
				// 追従しないエフェクト
				if (!target.tracking)
				{
					// Moving the effect to the scene root after placing it keeps its spawn pose
					// but stops it from following the locator.
					transform.parent = BattleBase.sceneRoot;
				}
				
				// 必要ならプレハブのスケールを変更
				BattleSSpriteEffect	se	= obj.GetComponent<BattleSSpriteEffect>();
				if (se != null)
				{
					// The entry's scale multiplies the prefab's own sprite scale or particle start
					// size.
					se.scale *= target.scale;
				}
				// 必要ならプレハブのスケールを変更
				BattleParticleEffect	pe	= obj.GetComponent<BattleParticleEffect>();
				if (pe != null)
				{
					pe.startSize *= target.scale;
				}
				
				//色指定用コンポーネントを持っていたら探す
				BattleEffectColor	be	= obj.GetComponent<BattleEffectColor>();
				if (be != null)
				{
					be.SetColor(m_effect_color);
				}
			}
			m_dataList.Remove(target);
		}
	}
}
