/*
 * Owned equipment instance that adds per-item progress (serial number, level, experience,
 * evolution count, price, favorite) to the master data it inherits. Import resets the object when
 * a different serial number arrives, copies master data from Work.db_master when the equipment ID
 * changes, and then lets the base class and its own key loop overwrite fields. evoCountMax is
 * recomputed from the evolution caps at the end. FilterList masks a list with the sort settings
 * and sorts it through the static comparer chain m_sort_list, which each call rebuilds before
 * sorting.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EquipData : EquipMaster
{
    public const string serialKey = "equip_serial_no";

    public int serialNo;
    public int level;
    public int levelMax;
    public int expNext;
    public int evoCount;
    public int evoCountMax;
    public int price;
    public float paramRate;
    public bool favorite;
    public int expReinforce;
    public DateTime timestamp;
    public bool isNew;

    /// <summary>
    /// True when any deck in Work.equipDecks contains this serial number; every deck is checked,
    /// because the loop does not stop at the first match.
    /// </summary>
    public bool bStyle
    {
        get
        {
            bool contained = false;
            foreach (EquipDeck deck in Work.equipDecks)
            {
                contained |= deck.ConteinsStyle(serialNo);
            }
            return contained;
        }
    }
    
    int m_exp;
    float m_requireGold;
    
    public int pos;
    public bool equiped;
    public bool removed;
    public bool read;

    public static EquipData Create(CommandResult param)
    {
        // ARMS, HEAD and BODY all build a plain EquipData the same way. Any other kind, including
        // a missing key read as 0, logs a warning and returns null.
        int kind = param.GetInt(kindKey, 0);
        switch (kind)
        {
			case (int)Service.ItemKind.ARMS:
            {
                EquipData data = new EquipData();
                data.Import(param);
                return data;
            }
            case (int)Service.ItemKind.HEAD:
            case (int)Service.ItemKind.BODY:
            {
                EquipData data = new EquipData();
                data.Import(param);
                return data;
            }
        }
        Debug.LogWarning("Unknown EquipKind: " + kind);
        return null;
    }

    public override void Clear()
    {
        base.Clear();

        serialNo = 0;
        timestamp = DateTime.MinValue;
        level = levelMax = m_exp = expNext = evoCount = evoCountMax = pos = price = 0;
        m_requireGold = paramRate = 0;
        favorite = equiped = removed = false;
    }

    public void CopyTo(EquipData dst)
    {
        base.CopyTo(dst);
        dst.serialNo = serialNo;
        dst.level = level;
        dst.levelMax = levelMax;
        // Copies through exp, so at or past max level the destination's raw experience becomes
        // expNext.
        dst.m_exp = exp;
        dst.expNext = expNext;
        dst.evoCount = evoCount;
        dst.evoCountMax = evoCountMax;
        dst.price = price;
        dst.m_requireGold = m_requireGold;
        dst.paramRate = paramRate;
        dst.favorite = favorite;
        dst.equiped = equiped;
        dst.removed = removed;
        dst.timestamp = timestamp;
        dst.isNew = isNew;
        dst.pos = pos;
    }

    public override void Import(CommandResult param)
    {
        // The serial check runs first, so a different item clears everything and keeps only the
        // new serial. The master copy below then starts from a cleared object whose equip ID is 0.
        // A first import, with an old serial of 0, never clears.
        int serialNo = this.serialNo;
        if (param.TryGetInt(serialKey, ref this.serialNo) && serialNo != 0 && serialNo != this.serialNo) 
        {
            serialNo = this.serialNo;
            Clear();
            this.serialNo = serialNo;
        }

        int equipID = m_equipID;
        // Master data is copied only when equip_id changes and the master table contains that ID.
        // Because m_equipID is already updated here, the reset inside base.Import does not fire
        // again; it only reapplies fields present in param.
        if (param.TryGetInt("equip_id", ref m_equipID) && equipID != m_equipID && Work.db_master.equip.ContainsKey(m_equipID))
        {
            Work.db_master.equip[m_equipID].CopyTo(this);
        }
        base.Import(param);
        foreach (var v in param)
        {
            switch (v.Key)
            {
                case "equip_level":         level = v.GetInt(); break;
                case "max_level":           levelMax = v.GetInt(); break;
                case "equip_exp":           m_exp = v.GetInt(); break;
                case "max_exp":             expNext = v.GetInt(); break;
                case "sell_price":          price = v.GetInt(); break;
                case "evolution_count":     evoCount = v.GetInt(); break;
                case "require_gold":        m_requireGold = v.GetFloat(); break;
                case "takeover_rate":       paramRate = v.GetFloat(); break;
                case "favorite":            favorite = v.GetBool(); break;
                case "own_time":            timestamp = v.GetDate(); break;
                case "is_new":              isNew = v.GetBool(); break;
                case "pos":                 pos = v.GetInt(); break;
            }
        }
        // Counts the non-zero evolution caps after all imports, e.g. Evo1 and Evo2 set with Evo3
        // zero gives 2.
        evoCountMax = 0;
        if (paramEvo1Max != 0) ++evoCountMax;
        if (paramEvo2Max != 0) ++evoCountMax;
        if (paramEvo3Max != 0) ++evoCountMax;
    }

    /// <summary>
    /// Scales the per-unit gold by num and rounds, e.g. 12.4 × 3 = 37.2 gives 37.
    /// </summary>
    public int GetRequireGold(int num)
    {
        return (int)Mathf.Round(m_requireGold * num);
    }

    /// <summary>
    /// Sums the next-experience values for levels level through level+num-1, e.g. level 5 with num
    /// 2 adds the values for 5 and 6; num 0 or less gives 0.
    /// </summary>
    public int GetRequirePt(int num)
    {
        int reinforcepoint = 0;
        for (int i=level; i<level+num; ++i){
            reinforcepoint += Work.GetEquipNextExp(m_rarity, i);
        }
        return reinforcepoint;
    }

    /// <summary>
    /// At or past the level cap, the stored experience is ignored and expNext is reported instead.
    /// </summary>
    public int exp{get{return (level >= levelMax)? expNext : m_exp;}}
    /// <summary>
    /// Needs a known cap (levelMax &gt; 0), that cap reached, and at least one evolution left.
    /// </summary>
    public bool evolutable{get{return levelMax > 0 && level >= levelMax && evoCount < evoCountMax;}}
    /// <summary>
    /// The parameter range moves up one stage per evolution: stage 0 runs from start to level max,
    /// and stage 1 from level max to evo1 max. Any evoCount outside 1 to 3 uses the stage 0 range.
    /// </summary>
    public int minParam{get{
        switch (evoCount)
        {
            case 1: return m_paramLevelMax;
            case 2: return m_paramEvo1Max;
            case 3: return m_paramEvo2Max;
        }
        return m_paramStart;
    }}
    public int maxParam{get{
        switch (evoCount)
        {
            case 1: return m_paramEvo1Max;
            case 2: return m_paramEvo2Max;
            case 3: return m_paramEvo3Max;
        }
        return m_paramLevelMax;
    }}
    /// <summary>
    /// Linear interpolation within the current stage: before any evolution, levels span 1 to
    /// levelMax, and afterwards only the last ten levels. E.g. evoCount 0, levelMax 50, range 100
    /// to 200, afterLevel 25 gives 100 + 100/49 × 24, which truncates to 148.
    /// </summary>
    public int GetAfterParam(int afterLevel)
    {
        int lvMin = 1;
        int lvMax = levelMax - lvMin;
        float lvRate = afterLevel - lvMin;
        if (evoCount > 0)
        {
            lvMin = levelMax - 10;
            lvMax = levelMax - lvMin;
            lvRate = afterLevel - lvMin;
        }
        // Avoids dividing by zero when levelMax is 1 before any evolution; after an evolution the
        // span is always 10.
        if (lvMax == 0) return minParam;
        return minParam + (int)((float)(maxParam - minParam) / lvMax * lvRate);
    }

    public override string name
    {
        get
        {
            return base.name;
        }
    }

    /// <summary>
    /// Each comparer orders y against x, so larger values, later timestamps and true flags come
    /// first.
    /// </summary>
    public static int CompareBySerial(EquipData x, EquipData y){return y.serialNo.CompareTo(x.serialNo);}
    public static int CompareByTimestamp(EquipData x, EquipData y){return y.timestamp.CompareTo(x.timestamp);}
    public static int CompareByLevel(EquipData x, EquipData y){return y.level.CompareTo(x.level);}
    public static int CompareByFavorite(EquipData x, EquipData y){return y.favorite.CompareTo(x.favorite);}
    public static int CompareByEquiped(EquipData x, EquipData y){return y.equiped.CompareTo(x.equiped);}

    public static List<Comparison<EquipData>> m_sort_list = new List<Comparison<EquipData>>();
    /// <summary>
    /// Tries each comparer in order and returns the first non-zero result; items equal on all of
    /// them compare as 0.
    /// </summary>
    public static int CompareBySortList(EquipData x, EquipData y)
    {
        int result = 0;
        foreach (var comp in m_sort_list)
        {
            if ((result = comp(x, y)) != 0)
            {
                break;
            }
        }
        return result;
    }

    public static List<EquipData> FilterList(List<EquipData> equipList, EquipSortSettings sortSettings)
    {
        List<EquipData> result = new List<EquipData>();

        foreach(var data in equipList)
        {
            if (sortSettings.Mask(data))
            {
                result.Add(data);
            }
        }

        // Default tie-break chain, rebuilt on every call; the chosen order is moved to the front
        // below.
        m_sort_list.Clear();
        m_sort_list.Add(CompareByRarity);
        m_sort_list.Add(CompareByAttribute);
        m_sort_list.Add(CompareByKind);
        m_sort_list.Add(CompareByEquipID);
        m_sort_list.Add(CompareByLevel);
        m_sort_list.Add(CompareByFavorite);
        m_sort_list.Add(CompareByEquiped);
        m_sort_list.Add(CompareByParam);
        m_sort_list.Add(CompareByCost);
        m_sort_list.Add(CompareBySkillID);
        m_sort_list.Add(CompareBySerial);
        
        Comparison<EquipData> tmp = null;
        switch (sortSettings.order)
        {
            case EquipOrder.Serial: tmp = CompareBySerial; break;
            case EquipOrder.Level: tmp = CompareByLevel; break;
            case EquipOrder.Favorite: tmp = CompareByFavorite; break;
            case EquipOrder.Equiped: tmp = CompareByEquiped; break;
            case EquipOrder.Rarity: tmp = CompareByRarity; break;
            case EquipOrder.Offense: tmp = CompareByParam; break;
            case EquipOrder.Defense: tmp = CompareByParam; break;
            case EquipOrder.Cost: tmp = CompareByCost; break;
            case EquipOrder.Skill: tmp = CompareBySkillID; break;
        }
        
        // Removing before inserting keeps the chosen comparer from running twice. Offense and
        // Defense both pick CompareByParam and then get a kind check in front, so weapons or
        // protectors group first.
        m_sort_list.RemoveAll(a => a == tmp);
        m_sort_list.Insert(0, tmp);
        switch (sortSettings.order)
        {
            case EquipOrder.Offense: m_sort_list.Insert(0, CompareByIsArms); break;
            case EquipOrder.Defense: m_sort_list.Insert(0, CompareByIsProtector); break;
        }

        result.Sort(CompareBySortList);

        // Reversing the descending result gives ascending order, and it also reverses the
        // tie-break keys and the arms/protector grouping.
        if (sortSettings.bAscending)
        {
            result.Reverse();
        }

        return result;
    }
}
