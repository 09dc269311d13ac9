/*
 * Master definition of one equipment item, converted to and from the key/value CommandResult
 * format. Import reads kind, stats and skill fields, then uses the resulting equipType to decide
 * whether offense or defense, and arms type or body type, lands in the shared m_param and
 * m_subType fields. Skill name, description, type, SkillInfo and SkillCategory are fetched lazily
 * from Work.db_master and cached in the fields. The static comparers rank larger values first and
 * are chained by EquipData sorting.
 */
using UnityEngine;
using System;

public class EquipMaster
{
    public const string kindKey = "equip_kind";

    protected int m_equipID;
    protected int m_kind;
    /// <summary>
    /// Holds the arms type for weapons and the body type for protectors; which one applies depends
    /// on m_kind.
    /// </summary>
    protected int m_subType;
    protected string m_name;
    protected string m_description;
    protected int m_rarity;
    protected int m_attribute;
    protected int m_cost;
    /// <summary>
    /// Offense for weapons, defense for protectors.
    /// </summary>
    protected int m_param;
    protected int m_paramStart;
    protected int m_paramLevelMax;
    protected int m_paramEvo1Max;
    protected int m_paramEvo2Max;
    protected int m_paramEvo3Max;
    protected int m_critical;
    protected int m_skillID;
    protected string m_skillName;
    protected string m_skillDesc;
    protected string m_skillType;
    protected int m_buffID;
    protected SkillInfo m_skillInfo;
    protected SkillCategory m_skillCate;
    protected int m_tension;
    /// <summary>
    /// Non-zero marks an avatar item, which reports rarity 1.
    /// </summary>
    protected int m_avatarKind;

    public EquipMaster(){Clear();}
    public EquipMaster(int equipID, int kind, int subType = 0)
    {
        Clear();
        m_equipID = equipID;
        m_kind = kind;
        m_subType = subType;
    }

    public virtual void Clear()
    {
        m_equipID = 0;
        m_kind = 0;
        m_name = m_description = m_skillType = m_skillName = m_skillDesc = null;
        // A cleared item starts at rarity 1 and the Normal attribute, not at 0.
        m_rarity = 1;
        m_attribute = (int)EquipAttribute.Normal;
        m_cost = m_param = m_tension = m_critical = m_paramStart = m_paramLevelMax = 0;
        m_paramEvo1Max = m_paramEvo2Max = m_paramEvo3Max = 0;
        m_skillInfo = null;
        m_skillCate = null;
        m_skillID = 0;
        m_buffID = 0;
        m_avatarKind = m_subType = 0;
    }

    /// <summary>
    /// Copies every field, including the cached skill objects, which end up shared by reference
    /// between source and destination.
    /// </summary>
    public void CopyTo(EquipMaster dst)
    {
        dst.m_equipID = m_equipID;
        dst.m_kind = m_kind;
        dst.m_subType = m_subType;
        dst.m_name = m_name;
        dst.m_description = m_description;
        dst.m_rarity = m_rarity;
        dst.m_attribute = m_attribute;
        dst.m_cost = m_cost;
        dst.m_param = m_param;
        dst.m_paramStart = m_paramStart;
        dst.m_paramLevelMax = m_paramLevelMax;
        dst.m_paramEvo1Max = m_paramEvo1Max;
        dst.m_paramEvo2Max = m_paramEvo2Max;
        dst.m_paramEvo3Max = m_paramEvo3Max;
        dst.m_critical = m_critical;
        dst.m_skillID = m_skillID;
        dst.m_skillName = m_skillName;
        dst.m_skillDesc = m_skillDesc;
        dst.m_skillType = m_skillType;
        dst.m_buffID = m_buffID;
        dst.m_tension = m_tension;
        dst.m_avatarKind = m_avatarKind;
        dst.m_skillInfo = m_skillInfo;
        dst.m_skillCate = m_skillCate;
    }

    /// <summary>
    /// HEAD and BODY both read as Protector, but setting Protector stores BODY, so assigning back
    /// changes a HEAD item's kind; Unknown stores 0.
    /// </summary>
    public EquipType equipType
    {
        get
        {
            switch (m_kind)
            {
                case (int)Service.ItemKind.ARMS: return EquipType.Arms;
                case (int)Service.ItemKind.HEAD:
                case (int)Service.ItemKind.BODY: return EquipType.Protector;
            }
            return EquipType.Unknown;
        }
        set
        {
            switch (value)
            {
                case EquipType.Arms: m_kind = (int)Service.ItemKind.ARMS; break;
                case EquipType.Protector: m_kind = (int)Service.ItemKind.BODY; break;
                default: m_kind = 0; break;
            }
        }
    }

    public virtual void Import(CommandResult param)
    {
        int equipID = m_equipID;
        // A previous non-zero ID that differs from the new one clears every field before the rest
        // of param is read. With a previous ID of 0, existing values stay.
        if (param.TryGetInt("equip_id", ref m_equipID) && m_equipID != equipID && equipID != 0) 
        {
            equipID = m_equipID;
            Clear();
            m_equipID = equipID;
        }

        // Both candidates start from the stored values, so a key absent from param leaves m_param
        // and m_subType unchanged for the type chosen below.
        int offense = m_param;
        int defense = m_param;
        int armsType = m_subType;
        int bodyType = m_subType;
        foreach (var v in param)
        {
            switch (v.Key)
            {
                case kindKey:               m_kind = v.GetInt(); break;
                case "name":                m_name = v.GetString(); break;
                case "description":         m_description = v.GetString(); break;
                case "rarity":              m_rarity = v.GetInt(); break;
                case "arms_type":           armsType = v.GetInt(); break;
                case "body_type":           bodyType = v.GetInt(); break;
                case "attribute":           m_attribute = v.GetInt(); break;
                case "cost":                m_cost = v.GetInt(); break;
                case "para_start":          m_paramStart = v.GetInt(); break;
                case "para_level_max":      m_paramLevelMax = v.GetInt(); break;
                case "para_evo1_max":       m_paramEvo1Max = v.GetInt(); break;
                case "para_evo2_max":       m_paramEvo2Max = v.GetInt(); break;
                case "para_evo3_max":       m_paramEvo3Max = v.GetInt(); break;
                case "skill_id":            m_skillID = v.GetInt(); break;
                case "skill_name":          m_skillName = v.GetString(); break;
                case "skill_description":   m_skillDesc = v.GetString(); break;
                case "buff_id":             m_buffID = v.GetInt(); break;
                case "offense_para":        offense = v.GetInt(); break;
                case "defense_para":        defense = v.GetInt(); break;
                case "critical":            m_critical = v.GetInt(); break;
                case "skill_tension_conditions":    m_tension = v.GetInt(); break;
                
                case "log_id": m_kind = (int)Service.ItemKind.ARMS; break; // battle_logは武器しかこないらしい
            }
        }

        // Decided after the loop, so equip_kind takes effect wherever it appears in param.
        // Anything not Arms, including Unknown, takes the defense and body values.
        if (equipType == EquipType.Arms)
        {
            m_param = offense;
            m_subType = armsType;
        }
        else
        {
            m_param = defense;
            m_subType = bodyType;
        }
    }

    public virtual CommandResult Export()
    {
        var result = new CommandResult();

        result[kindKey] = m_kind;
        result["equip_id"] = m_equipID;
        result["name"] = m_name;
        result["description"] = m_description;
        result["rarity"] = m_rarity;
        // Subtype and stat are written under both keys, with 0 for the one that does not apply,
        // e.g. a protector exports arms_type 0 and offense_para 0.
        result["arms_type"] = armsType;
        result["body_type"] = bodyType;
        result["attribute"] = m_attribute;
        result["cost"] = m_cost;
        result["para_start"] = m_paramStart;
        result["para_level_max"] = m_paramLevelMax;
        result["para_evo1_max"] = m_paramEvo1Max;
        result["para_evo2_max"] = m_paramEvo2Max;
        result["para_evo3_max"] = m_paramEvo3Max;
        result["skill_id"] = m_skillID;
        result["skill_name"] = m_skillName;
        result["skill_description"] = m_skillDesc;
        result["buff_id"] = m_buffID;
        result["offense_para"] = attack;
        result["defense_para"] = defense;
        result["critical"] = m_critical;
        result["skill_tension_conditions"] = m_tension;
        return result;
    }

    public string GetLabel()
    {
        switch (equipType)
        {
            case EquipType.Arms: return "arms";
            case EquipType.Protector: return "protector";
        }
        return string.Empty;
    }

    /// <summary>
    /// Returns three item IDs chosen by attribute: Fire, Water and Earth each have their own set,
    /// and every other attribute gets the remaining one.
    /// </summary>
    public int[] GetReinforceItemIdArr()
    {
        switch (m_attribute)
        {
            case (int)EquipAttribute.Fire:
                return new int[]{ 10002, 10006, 10010 };
            case (int)EquipAttribute.Water:
                return new int[]{ 10004, 10008, 10012 };
            case (int)EquipAttribute.Earth:
                return new int[]{ 10003, 10007, 10011 };
        }
        return new int[]{ 10001, 10005, 10009 };
    }

    public int equipID{get{return m_equipID;}}
    public int kind{get{return m_kind;} set{m_kind = value;}}
    public virtual string name{get{return m_name;}}
    public string description{get{return m_description;}}
    /// <summary>
    /// Avatar items report 1 here, while CompareByRarity reads m_rarity directly.
    /// </summary>
    public int rarity{get{ return isAvatar ? 1 : m_rarity; }}
    public int attribute{get{return m_attribute;}}
    public int cost{get{return m_cost;}}
    public int param{get{return m_param;}}
    public int paramStart { get { return m_paramStart; } }
    public int paramLevelMax { get { return m_paramLevelMax; } }
    public int paramEvo1Max { get { return m_paramEvo1Max; } }
    public int paramEvo2Max { get { return m_paramEvo2Max; } }
    public int paramEvo3Max { get { return m_paramEvo3Max; } }
    public int critical{get{return m_critical;}}
    public int skillID{get{return m_skillID;}}
    /// <summary>
    /// Falls back to the SkillInfo name on first read and caches it; returns an empty string rather
    /// than null.
    /// </summary>
    public string skillName{
        get{
            if (m_skillName == null && skillInfo != null)
            {
                m_skillName = skillInfo.name;
            }
            return (m_skillName != null) ? m_skillName : string.Empty;
        }
    }
    public string skillType{
        get{
            if (m_skillType == null && skillCate != null)
            {
                m_skillType = skillCate.name;
            }
            return (m_skillType != null) ? m_skillType : string.Empty;
        }
    }
    public string skillDesc{
        get{
            if (m_skillDesc == null && skillInfo != null)
            {
                m_skillDesc = skillInfo.description;
            }
            return (m_skillDesc != null) ? m_skillDesc : string.Empty;
        }
    }
    public int buffID{get{return m_buffID;}}

    public bool isArms{get{return equipType == EquipType.Arms;}}
    public int armsType{get{return (equipType == EquipType.Arms)? m_subType : 0;}}
    public int attack{get{return (equipType == EquipType.Arms)? param : 0;}}
    public bool isProtector { get { return equipType == EquipType.Protector; } }
    public int bodyType { get { return (equipType == EquipType.Protector) ? m_subType : 0; } }
    public int defense { get { return (equipType == EquipType.Protector) ? param : 0; } }
    public int tension { get { return m_tension; } }

    public bool isAvatar { get { return m_avatarKind != 0; } }
    public int avatarKind { get { return m_avatarKind; } }
    
    /// <summary>
    /// Looked up only when a skill ID is set, so ID 0 yields null. A null lookup result is not
    /// cached, and the lookup is retried on the next read.
    /// </summary>
    public SkillInfo skillInfo{get{
        if (m_skillID != 0 && m_skillInfo == null)
        {
            m_skillInfo = Work.db_master.GetSkill(m_skillID);
        }
        return m_skillInfo;
    }}

    /// <summary>
    /// Depends on skillInfo, so an item without a skill has no category.
    /// </summary>
    public SkillCategory skillCate{get{
        if (m_skillCate == null && skillInfo != null)
        {
            m_skillCate = Work.db_master.GetSkillCategory(skillInfo.categoryID);
        }
        return m_skillCate;
    }}

    public static int CompareByRarity(EquipMaster x, EquipMaster y){return y.m_rarity.CompareTo(x.m_rarity);}
    public static int CompareByParam(EquipMaster x, EquipMaster y){return y.m_param.CompareTo(x.m_param);}
    public static int CompareByCost(EquipMaster x, EquipMaster y){return y.m_cost.CompareTo(x.m_cost);}
    public static int CompareByEquipID(EquipMaster x, EquipMaster y){return y.m_equipID.CompareTo(x.m_equipID);}
    public static int CompareByAttribute(EquipMaster x, EquipMaster y){return y.m_attribute.CompareTo(x.m_attribute);}
    public static int CompareByKind(EquipMaster x, EquipMaster y){return y.m_kind.CompareTo(x.m_kind);}
    /// <summary>
    /// Weapons sort before non-weapons, and two items of the same group compare equal, e.g. (arms,
    /// protector) gives -1.
    /// </summary>
    public static int CompareByIsArms(EquipMaster x, EquipMaster y){return x.isArms ? (y.isArms ? 0 : -1) : (y.isArms ? 1 : 0);}
    public static int CompareByIsProtector(EquipMaster x, EquipMaster y){return x.isProtector ? (y.isProtector ? 0 : -1) : (y.isProtector ? 1 : 0);}
    public static int CompareBySkillID(EquipMaster x, EquipMaster y){return y.skillID.CompareTo(x.skillID);}
}
