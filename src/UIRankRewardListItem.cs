/*
 * Shows one row of a ranking reward list: the rank or rank range it covers, one thumbnail and
 * counter per slot for each reward, and a slash-joined summary of reward names. Init loads the
 * layouts once and wires the detail button. SetData fills the slots from a list of RewardData.
 * Pressing detail passes the row back through the callback given to SetData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIRankRewardListItem : UIListItem
{

  #region フィールド
  [SerializeField]
  private LWFObjectEx m_layout;

  [SerializeField]
  private EquipThumb[] m_equipThumbArr;

  [SerializeField]
  private ItemThumbnail[] m_itemThumbArr;

  [SerializeField]
  private LWFObjectEx[] m_counterArr;

  private List<RewardData> m_dataList;
  private Action<UIRankRewardListItem> m_callback;
  #endregion

  public List<RewardData> dataList
  {
    get { return m_dataList; }
  }

  /// <summary>
  /// Must run before Clear, since Clear uses the list created here; SetData later replaces it with
  /// the caller's list.
  /// </summary>
  public void Init(UIControl control)
  {
    m_dataList = new List<RewardData>();

    m_layout.Load(m_layout.lwfName, false);

    this.width  = m_layout.lwf.width;
    this.height = m_layout.lwf.height;

    m_layout.control = control;

    m_layout.AddButtonReleaseHandler("in_hit_btn_detail", OnDetail);

    // 詳細と同じ表示にする
    m_layout.SetAlphaMovie("_root.reward_item_list.item_image_tgt01", 0.0f);
    m_layout.SetAlphaMovie("_root.reward_item_list.item_image_tgt02", 0.0f);
    m_layout.SetAlphaMovie("_root.reward_item_list.item_image_tgt03", 0.0f);
    m_layout.SetAlphaMovie("_root.reward_item_list.item_image_tgt04", 0.0f);
    m_layout.SetAlphaMovie("_root.reward_item_list.item_image_tgt05", 0.0f);

    // Counter layouts are loaded here so that SetData can set their numbers.
    foreach (var counter in m_counterArr)
    {
      counter.Load(counter.lwfName, false);
    }
  }

  public void Clear()
  {
    // After SetData, m_dataList is the caller's own list, so this empties that list as well.
    m_dataList.Clear();
    m_callback = null;
  }

  /// <summary>
  /// Expects at least one entry, and item and counter arrays at least as long as m_equipThumbArr,
  /// whose length sets the slot count.
  /// </summary>
  public void SetData(List<RewardData> dataList, Action<UIRankRewardListItem> callback)
  {
    m_dataList = dataList;
    m_callback = callback;

    string rank_text  = string.Empty;
    string item_text  = string.Empty;
    bool   is_first   = true;

    for (int i = 0; i < m_equipThumbArr.Length; i++)
    {
      if (m_dataList.Count > i)
      {
        // An equipment reward shows the equip thumbnail; otherwise a title or a plain item shows
        // the item thumbnail, tested in that order.
        var data = m_dataList[i];

        if (is_first == false)
        {
          item_text += "/";
        }

        is_first = false;
        item_text += data.itemName;

        // アイテム関連
        if (data.equip != null)
        {
          m_equipThumbArr[i].gameObject.SetActive(true);
          m_equipThumbArr[i].SetEquip(data.equip);

          m_itemThumbArr[i].Clear();
          m_itemThumbArr[i].gameObject.SetActive(false);
        }
        else if (data.title != null)
        {
          m_equipThumbArr[i].Clear();
          m_equipThumbArr[i].gameObject.SetActive(false);

          m_itemThumbArr[i].gameObject.SetActive(true);
          m_itemThumbArr[i].SetItem(data.title.titleID, ItemThumbnail.Type.Item);
        }
        else if (data.itemID != 0)
        {
          m_equipThumbArr[i].Clear();
          m_equipThumbArr[i].gameObject.SetActive(false);

          m_itemThumbArr[i].gameObject.SetActive(true);
          m_itemThumbArr[i].SetItem(data.itemID, ItemThumbnail.Type.Item);
        }

        // アイテム個数
        m_counterArr[i].gameObject.SetActive(true);
        // A count of zero or less is shown as 1.
        m_counterArr[i].SetNumberMovie("_root.material_have_counter", data.num > 0 ? data.num : 1);
      }
      else
      {
        m_equipThumbArr[i].Clear();
        m_itemThumbArr[i].Clear();

        m_equipThumbArr[i].gameObject.SetActive(false);
        m_itemThumbArr[i].gameObject.SetActive(false);

        // Counters are hidden for empty slots and reactivated for filled ones.
        m_counterArr[i].gameObject.SetActive(false);
      }
    }

    // Rank text uses the first entry only: minOrder 3 and maxOrder 3 give the single form, while 4
    // and 10 give the range form.
    if (m_dataList[0].minOrder == m_dataList[0].maxOrder)
    {
      rank_text = Lang.Format(Lang.Ranking.RankingSingle, m_dataList[0].minOrder);
    }
    else
    {
      rank_text = Lang.Format(Lang.Ranking.RankingRange, m_dataList[0].minOrder, m_dataList[0].maxOrder);
    }

    // With 3 slots and 5 rewards the text reads "A/B/C/etc", since only the first three names were
    // added above.
    if(m_dataList.Count > m_equipThumbArr.Length)
    {
      item_text += "/etc";
    }

    m_layout.SetText("_root.reward_item_list.txt_ranking", rank_text);
    m_layout.SetText("_root.reward_item_list.txt_content", item_text);
  }

  private void OnDetail()
  {
    // Passes this row so the receiver can read its dataList.
    if (m_callback != null) m_callback(this);
  }

}
