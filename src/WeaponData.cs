/*
 * Holds one weapon's identity, level and combo count, plus damage and boss HP from the last attack
 * result. Clear and Import raise updated with this instance, while ImportResult only stores the
 * attack figures and raises nothing.
 */
using UnityEngine;

public class WeaponData
{
	public const string weaponIDKey = "weapon_id";
	
	private int m_weaponId;
	private int m_weaponSerialNo;
	private string m_name;
	private int m_level;
	
	private int m_combo;
	private int m_value;
    private int m_boss_hp;
	private int m_userID;
	
	
	public WeaponData()
	{
		Clear();
	}
	
	/// <summary>
	/// This constructor skips Clear, so keys missing from param keep the field defaults, leaving
	/// the name null rather than empty.
	/// </summary>
	public WeaponData(CommandResult param)
	{
		Import(param);
	}
	
	// データ更新した時点で時点で呼び出される
	public event System.Action<WeaponData> updated;
	
	// 装備情報クリア
	public void Clear()
	{
		m_weaponId = 0;
		m_weaponSerialNo = 0;
		m_name = string.Empty;
		m_level = m_combo = 0;
		m_value = 0;
		m_userID = 0;
		
		// During construction no handler can be attached yet, so the call made from the
		// constructor raises nothing.
		if (updated != null)
		{
			updated(this);
		}
	}
	
	// 武器装備情報 インポート
	public void Import(CommandResult param)
	{
		if (param == null)
		{
			return;
		}
		
		foreach (ComValue i in param)
		{
			switch (i.Key)
			{
			case weaponIDKey: m_weaponId = i.GetInt(); break;
			case "weapon_serial_no": m_weaponSerialNo = i.GetInt(); break;
			case "name": m_name = i.GetString(); break;
			case "level": m_level = i.GetInt(); break;
			case "combo_count": m_combo = i.GetInt(); break;
			case "user_id": m_userID = i.GetInt(); break;
			}
		}
		
		if (updated != null)
		{
			updated(this);
		}
	}
	
	// 攻撃時の武器実績
	public void ImportResult(CommandResult param)
	{
		if (param == null)
		{
			return;
		}
		
		foreach (ComValue i in param)
		{
			switch (i.Key)
			{
			case "damage":				m_value = i.GetInt();    	break;
			case "boss_hp":				m_boss_hp = i.GetInt();     break;
			case "knock_down":	/* not use */						break;
			}
		}
	}
	
	public bool EnableToPowerup(WeaponData target)
	{
		// Requires this weapon to be non-empty and both to share the same weapon ID; serial
		// numbers and levels are not compared.
		return (!isEmpty && m_weaponId == target.m_weaponId);
	}
	
	// 空情報か？
	public bool isEmpty { get { return (m_weaponId == 0); } }
	
	public int weaponId { get { return m_weaponId; } }
	public int serialNo { get { return m_weaponSerialNo; } }
	public string name   { get { return m_name; } }
	public int level    { get { return m_level; } }
	public int combo    { get { return m_combo; } }
	public int value    { get { return m_value; } }
    public int bossHp   { get { return m_boss_hp; } }
	public int userID { get { return m_userID; } }
}
