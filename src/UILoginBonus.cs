/*
 * Steps through the pending login bonuses in Work.loginBonus.bonusList, one page per bonus, and
 * destroys itself after the last one. For each bonus it picks the serialized BonusLayout whose
 * naviID matches, activates it and hides the others. It then fills the reward texts, thumbnails,
 * title, navigator comment and day counter. The OK button on every layout calls Next, which
 * advances the index and redraws. The callback given to Create runs from OnDestroy, including when
 * Start closes at once because the bonuses were already seen.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UILoginBonus : MonoBehaviour
{	
	[SerializeField] BonusLayout[] m_bonusLayoutArr = null;
	[SerializeField] GameObject m_ItemThumbPrefab = null;
	[SerializeField] GameObject m_EquipThumbPrefab = null;
	
	Action m_callback;
	
	int m_CurrentBonusIndex;
	BonusLayout m_CurrentLayout;

	bool bClosed = false;

	
	public static UILoginBonus Create(
		GameObject prefab,
		Action callback)
	{
		var ev = Utility.Instantiate<UILoginBonus>(prefab);
		ev.m_callback = callback;
		return ev;
	}
	
	// Use this for initialization
	void Start()
	{
		// bLooked is set the first time through, so a later instance closes without showing
		// anything.
		if(Work.loginBonus.bLooked)
		{
			Debug.Log("LoginBonus locked");
			Close();
			return;
		}
		Work.loginBonus.bLooked = true;
		m_CurrentBonusIndex = 0;
		foreach(BonusLayout l in m_bonusLayoutArr)
			l.layout.AddButtonReleaseHandler("in_hit_btn_ok", Next);	// 次のボーナスへ(最後なら閉じる)
		
		UpdateBonusLayout();
	}
	
	void OnDestroy()
	{
		if(m_callback != null)
		{
			m_callback();
		}
	}
	
	public void Next()
	{
		m_CurrentBonusIndex++;
		UpdateBonusLayout();
	}
	
	void Close()
	{
		// Prevents a second Destroy, since Close can be reached from both Start and
		// UpdateBonusLayout.
		if(bClosed)
			return;

		bClosed = true;
		Destroy(gameObject);
	}

	void UpdateBonusLayout()
	{
		// Running past the end, including an empty list, closes the screen.
		if(m_CurrentBonusIndex >= Work.loginBonus.bonusList.Count)
		{
			Close();
			return;
		}
		
		LoginBonus.BonusData curBonusData = Work.loginBonus.bonusList[m_CurrentBonusIndex];		
		
		int numRewards = curBonusData.rewardList.Count;
		
		string mainMCName = "_root.navi_w_base.wind_logbo";
		string balloonMCName = "_root.navi_w_base.logbo_balloon";
		
		if(m_CurrentLayout != null)
		{
			// Switching to another navigator's layout loads it on first use. A layout that is
			// already loaded is reset with Init and updated once, so the reset takes effect before
			// the movies below are driven.
			if(m_CurrentLayout.naviID != curBonusData.naviID)
			{
				m_CurrentLayout = ToActiveBonusLayout(curBonusData.naviID);
				if(!m_CurrentLayout.layout.isLoaded)
				{
					m_CurrentLayout.layout.Load(m_CurrentLayout.layout.lwfName, false);
				}
				else
				{
					m_CurrentLayout.layout.Init();
					// Update LWF Behaviour
					// Update() is called after processing of soucebuilder of GotoandPlay
					m_CurrentLayout.layout.UpdateLWF(0, int.MinValue, int.MinValue, false, false);
				}
			}
			else
			{
				// Same navigator as the previous bonus, so the layout is only reset.
				m_CurrentLayout.layout.Init();	
			}
		}
		else
		{
			m_CurrentLayout = ToActiveBonusLayout(curBonusData.naviID);
			m_CurrentLayout.layout.Load(m_CurrentLayout.layout.lwfName, false);
		}
		
		InitThumbnails(curBonusData.rewardList);
		
		// Picks the frame for the reward count in two digits; 3 rewards play "material03".
		m_CurrentLayout.layout.GotoAndPlayMovie(mainMCName, string.Format("material{0:00}", numRewards), false);
		
		int i = 0;
		foreach(LoginBonus.BonusData.Reward curReward in curBonusData.rewardList)
		{
			// Text slots are numbered from 1 in two digits, so reward index 0 fills
			// txt_material_num_01.
			string textMCStr = mainMCName + string.Format(".txt_material_num_{0:00}.txt_material_num_{0:00}", i+1);
			m_CurrentLayout.layout.SetText(textMCStr,  curReward.GetMsg());
			
			
			// Item rewards set the thumbnail image here; equipment rewards set it inside the movie
			// handler.
			if(curReward.item != null)
			{
				m_CurrentLayout.thumbList[i].itemThumb.SetItem(curReward.item.itemID, ItemThumbnail.Type.Item);
				SetThumbEventHandler(m_CurrentLayout.thumbList[i].itemThumb, i);
			}
			else if(curReward.equip != null)
			{
				SetThumbEventHandler(m_CurrentLayout.thumbList[i].equipThumb, i, curReward.equip);
			}
			
			i++;
		}
		
		
		
		m_CurrentLayout.layout.SetText(mainMCName + ".txt_logbo_tittle", curBonusData.loginScheduleName);
		m_CurrentLayout.layout.SetText(balloonMCName + ".txt_balloon", curBonusData.naviComment);
		
		// A day of 0 or less hides the login counter.
		if(curBonusData.day > 0)
		{
			m_CurrentLayout.layout.GotoAndPlayMovie(mainMCName + ".log_in_counter_set", "visible", false);
			m_CurrentLayout.layout.SetNumberMovie(mainMCName + ".log_in_counter_set.day_counter", curBonusData.day, false);
		}
		else
		{
			m_CurrentLayout.layout.GotoAndPlayMovie(mainMCName + ".log_in_counter_set", "invisible", false);
		}
		
		
		// Update LWF Behaviour
		// Update() is called after processing of soucebuilder of GotoandPlay
		m_CurrentLayout.layout.UpdateLWF(0, int.MinValue, int.MinValue, false, false);
	}
	
	/// <summary>
	/// Activates each layout with the given naviID and deactivates the rest. Returns the last
	/// match, or null when none matches.
	/// </summary>
	BonusLayout ToActiveBonusLayout(int naviID)
	{
		BonusLayout ret = null;
		
		foreach(BonusLayout l in m_bonusLayoutArr)
		{
			if(l.naviID == naviID)
			{
				ret = l;
				ret.layout.gameObject.SetActive(true);
			}
			else
			{
				l.layout.gameObject.SetActive(false);
			}
		}
		
		return ret;
	}
	
	
	
	
	
	[Serializable]
	public class BonusLayout
	{
		public int naviID;
		public LWFObjectEx layout;
		public List<Thumbnail> thumbList;
	};
	
	/// <summary>
	/// Not serializable; the entries are built at runtime by InitThumbnails.
	/// </summary>
	public class Thumbnail
	{
		public ItemThumbnail itemThumb;
		public EquipThumb equipThumb;
	};
	
	/// <summary>
	/// Grows the current layout's thumbnail list to at least the reward count and never shrinks it;
	/// 2 existing entries and 4 rewards add 2 pairs. Each pair holds an item thumbnail and an equip
	/// thumbnail under the layout at local z -1, and all of them stay hidden until a movie handler
	/// shows one.
	/// </summary>
	void InitThumbnails(List<LoginBonus.BonusData.Reward> rewardList)
	{
		if(m_CurrentLayout.thumbList == null)
			m_CurrentLayout.thumbList = new List<Thumbnail>();
		
		// 不足分
		if(rewardList.Count > m_CurrentLayout.thumbList.Count)
		{
			int increaseLen = rewardList.Count - m_CurrentLayout.thumbList.Count;
			for(int i = 0; i < increaseLen; i++)
			{
				Thumbnail th = new Thumbnail();
				th.itemThumb = Utility.Instantiate<ItemThumbnail>(m_ItemThumbPrefab);
				th.itemThumb.transform.parent = m_CurrentLayout.layout.transform;
				Utility.SetLocalZ(th.itemThumb.transform, -1);
				
				th.equipThumb = Utility.Instantiate<EquipThumb>(m_EquipThumbPrefab);
				th.equipThumb.transform.parent = m_CurrentLayout.layout.transform;
				Utility.SetLocalZ(th.equipThumb.transform, -1);
				
				m_CurrentLayout.thumbList.Add(th);
			}
		}

		foreach(Thumbnail th in m_CurrentLayout.thumbList)
		{
			th.itemThumb.gameObject.SetActive(false);
			th.equipThumb.gameObject.SetActive(false);
		}
	}

	void SetThumbEventHandler(ItemThumbnail thumb, int i)
	{
		LWFObjectEx lwf = m_CurrentLayout.layout;

		Action<LWF.Movie> onMouseOver = (LWF.Movie m)=>
		{
			// The placeholder movie turns transparent, and the thumbnail moves to its global
			// position with y negated for the Unity transform. It is scaled to 96 units times the
			// movie's scale.
			m.alpha = 0;
			LWF.Point p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
			Utility.SetLocalXY(thumb.transform, p.x, -p.y);
			thumb.transform.localScale = new Vector3(96.0f * m.scaleX, 96.0f *  m.scaleY, 1f);
			thumb.gameObject.SetActive(true);
		};

		lwf.SetMovieEventHandler(string.Format("_root.navi_w_base.wind_logbo.stone_img_tgt_{0:00}", i + 1), null, null, null, null, onMouseOver, null);
	}
	
	void SetThumbEventHandler(EquipThumb thumb, int i, EquipData equip)
	{
		// 再生中のLWFデータを受け取る
		LWFObjectEx lwf = m_CurrentLayout.layout;
		
		Action<LWF.Movie> onMouseOver = (LWF.Movie m)=>
		{
			m.alpha = 0;
			LWF.Point p = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
			Utility.SetLocalXY(thumb.transform, p.x, -p.y);
			// SetEquip runs only while the thumbnail is inactive, so repeated events on the movie
			// don't set it again.
			if(!thumb.gameObject.activeSelf)
			{
				thumb.SetEquip(equip);
			}
		};

		lwf.SetMovieEventHandler(string.Format("_root.navi_w_base.wind_logbo.stone_img_tgt_{0:00}", i + 1), null, null, null, null, onMouseOver, null);
	}
}
