/*
 * Holds the equipment list filter and sort choices: three BitFlag filters, a sort order and a
 * direction, saved to and read from PlayerPrefs under fixed keys or under keys with a page name
 * appended. Mask applies the filters to one item and sortLabel maps the order to a button label
 * name. As a struct, copies are independent, so a changed copy must be saved or stored back to
 * take effect.
 */
using System;
using UnityEngine;


public struct EquipSortSettings
{
	//----------------------------------------------
	// public const
	//----------------------------------------------
	public const string kKindKey = "EquipSortSet.kind";
	public const string kArmsKey = "EquipSortSet.armsType";
	public const string kAttrKey = "EquipSortSet.attribute";
	public const string kOrderKey = "EquipSortSet.order";
	public const string kAscendingKey = "EquipSortSet.ascending";


	private const int IS_NOT_ASCENDING = 0;
	private const int IS_ASCENDING = 1;

	//----------------------------------------------
	// public
	//----------------------------------------------
	public BitFlag kind;
	public BitFlag armsType;
	public BitFlag attribute;
	public EquipOrder order;
	public bool bAscending;

	//----------------------------------------------
	// public method
	//----------------------------------------------
	public void Load()
	{
		// A missing filter key loads Int32.MaxValue, every bit set, which is the state the all
		// property reports as true.
		kind.flags = PlayerPrefs.HasKey(kKindKey) ? PlayerPrefs.GetInt(kKindKey) : Int32.MaxValue;
		armsType.flags = PlayerPrefs.HasKey(kArmsKey) ? PlayerPrefs.GetInt(kArmsKey) : Int32.MaxValue;
		attribute.flags = PlayerPrefs.HasKey(kAttrKey) ? PlayerPrefs.GetInt(kAttrKey) : Int32.MaxValue;
		// A missing order key keeps the current order value; a missing direction key means not
		// ascending.
		order = (EquipOrder)PlayerPrefs.GetInt(kOrderKey, (int)order);
		bAscending = PlayerPrefs.GetInt(kAscendingKey, IS_NOT_ASCENDING) == IS_ASCENDING ? true : false;
	}

	public void Load(string pageName)
	{
		// The page name is appended to each key, so a page "X" reads "EquipSortSet.kindX" and so
		// on, separate from the unsuffixed keys.
		kind.flags = PlayerPrefs.HasKey(kKindKey + pageName) ? PlayerPrefs.GetInt(kKindKey + pageName) : Int32.MaxValue;
		armsType.flags = PlayerPrefs.HasKey(kArmsKey + pageName) ? PlayerPrefs.GetInt(kArmsKey + pageName) : Int32.MaxValue;
		attribute.flags = PlayerPrefs.HasKey(kAttrKey + pageName) ? PlayerPrefs.GetInt(kAttrKey + pageName) : Int32.MaxValue;
		order = (EquipOrder)PlayerPrefs.GetInt(kOrderKey + pageName, (int)order);
		bAscending = PlayerPrefs.GetInt(kAscendingKey + pageName, IS_NOT_ASCENDING) == IS_ASCENDING ? true : false;
	}

	public void Save()
	{
		PlayerPrefs.SetInt(kKindKey, kind.flags);
		PlayerPrefs.SetInt(kArmsKey, armsType.flags);
		PlayerPrefs.SetInt(kAttrKey, attribute.flags);
		PlayerPrefs.SetInt(kOrderKey, (int)order);
		PlayerPrefs.SetInt(kAscendingKey, bAscending ? IS_ASCENDING : IS_NOT_ASCENDING);		
	}

	public void Save(string pageName)
	{
		PlayerPrefs.SetInt(kKindKey + pageName, kind.flags);
		PlayerPrefs.SetInt(kArmsKey + pageName, armsType.flags);
		PlayerPrefs.SetInt(kAttrKey + pageName, attribute.flags);
		PlayerPrefs.SetInt(kOrderKey + pageName, (int)order);
		PlayerPrefs.SetInt(kAscendingKey + pageName, bAscending ? IS_ASCENDING : IS_NOT_ASCENDING);
	}

	public bool all
	{ 
		get { return kind.flags == Int32.MaxValue 
						&& armsType.flags == Int32.MaxValue 
						&& attribute.flags == Int32.MaxValue; }
		// Setting false clears all three filters to 0.
		set { kind.flags = armsType.flags = attribute.flags = value ? Int32.MaxValue : 0; }
	}

	public string sortLabel
	{
		get 
		{
		switch (order)
		{
			case EquipOrder.Serial:		return "btn_order";
			case EquipOrder.Level: 		return "btn_lv";
			case EquipOrder.Rarity: 	return "btn_rarity";
			case EquipOrder.Favorite:	return "btn_favorite";
			case EquipOrder.Offense: 	return "btn_attack";
			case EquipOrder.Defense: 	return "btn_defense";
			case EquipOrder.Cost: 		return "btn_cost";
			case EquipOrder.Equiped: 	return "btn_equip";
			case EquipOrder.Skill: 		return "btn_skill";
			case EquipOrder.AlbumNo: 	return "btn_number";
			// Any order without its own label falls back to the same label as Serial.
			default: 					return "btn_order";
		}
		}
	}

	public bool Mask(EquipMaster equip)
	{
		// Arms are filtered by attribute and arms type, protectors by kind and attribute; any
		// other equip type always gives false.
		switch (equip.equipType)
		{
			case EquipType.Arms:
				return attribute[equip.attribute] && armsType[equip.armsType];
			case EquipType.Protector:
				return kind[equip.kind] && attribute[equip.attribute];
		}

		return false;
	}
}
