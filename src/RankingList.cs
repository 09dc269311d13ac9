/*
 * Parses a server ranking response into a RankingList, which holds header fields and an ordered
 * list of RankingData entries. RankingList.Import walks the top-level keys. For each child of
 * "ranking_list" it creates a RankingData that parses its own rank, score and member. Callers then
 * read the header fields and iterate the entries with foreach.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class RankingData
{

  #region フィールド
  public int            rank;
  public int            score;
  public UIRanking.Type type;
  public MemberData     memberData;
  #endregion

  #region メソッド
  /// <summary>
  /// Resets rank and score to 0 and hands memberData back to UserBank; type is not changed here.
  /// </summary>
  public void Clear()
  {
    rank = score = 0;

    UserBank.SafeRelease(ref memberData);
  }

  public void Import(CommandResult param)
  {
    // Clearing first means a key missing from param leaves its field at 0 rather than at a value
    // from an earlier import.
    Clear();

    foreach (var item in param)
    {
      switch(item.Key)
      {
        case "rank":
                rank = item.GetInt();
                break;
        case "score":
                score = item.GetInt();
                break;
        case "user":
                // The member comes from UserBank, which pairs with the SafeRelease call in Clear.
                memberData = UserBank.Get(item.GetChild());
                break;
      }
    }
  }
  #endregion
}

public class RankingList : IEnumerable<RankingData>
{
  private List<RankingData>   m_list;
  public  int                 rankingMax;
  public  int                 finalWarEntryNum;
  public  int                 rankingID;
  public  string              rankingName;
  public  DateTime            rankingBegin;
  public  DateTime            rankingEnd;

  #region コンストラクタ
  public RankingList()
  {
    rankingName = string.Empty;

    m_list = new List<RankingData>();
  }
  #endregion

  #region メソッド
  IEnumerator IEnumerable.GetEnumerator()
  {
    return m_list.GetEnumerator();
  }

  public void Import(CommandResult param)
  {
    // Only the entry list is reset, so header fields keep their previous values when their key is
    // absent from param.
    m_list.Clear();

    foreach (var item in param)
    {
      switch (item.Key)
      {
        case "id":
                    this.rankingID = item.GetInt();
                    break;
        case "open_time":
                    this.rankingBegin = item.GetDate();
                    break;
        case "end_time":
                    this.rankingEnd = item.GetDate();
                    break;
        case "war_info":
                    {
                        var warInfo = item.GetChild();
                        if (warInfo != null)
                        {
                            warInfo.TryGetInt("final_war_entry_num", ref finalWarEntryNum);
                        }
                    }
                    break;
        case "ranking_list":
                    // Entries are added in the order of the children, so list position matches the
                    // response order.
                    foreach (var child in item.GetChildren())
                    {
                      RankingData data = new RankingData();
                      data.Import(child);
                      m_list.Add(data);
                    }
                    break;
        case "ranking_max":
                    rankingMax = item.GetInt();
                    break;
        case "ranking_name":
                    rankingName = item.GetString();
                    break;
      }
    }
  }

  /// <summary>
  /// Both enumerators return the inner list's enumerator, so foreach over a RankingList walks the
  /// entries directly.
  /// </summary>
  public IEnumerator<RankingData> GetEnumerator()
  {
    return m_list.GetEnumerator();
  }
  #endregion
}
