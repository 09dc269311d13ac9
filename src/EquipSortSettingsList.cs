/*
 * Caches one EquipSortSettings per page name, loading it from PlayerPrefs on first request and
 * publishing each result to Work.sortSettings.
 */
using System.Collections.Generic;
using UnityEngine;

public class EquipSortSettingsList 
{
	private Dictionary<string, EquipSortSettings> m_settings;
	public EquipSortSettingsList() { 
		m_settings = new Dictionary<string, EquipSortSettings>();
	}
	
	public EquipSortSettings GetSetting(string pageName)
	{
		EquipSortSettings setting;
		
		if (m_settings.TryGetValue(pageName, out setting))
		{
			// A cached page is reloaded from PlayerPrefs into the local copy; since it is a
			// struct, the dictionary entry itself is not changed.
			setting.Load(pageName);
		}
		else
		{
			setting = Load(pageName);
		}
		
		Work.sortSettings = setting;
		return setting;
	}
	
	public void SetSetting(string pageName, EquipSortSettings setting)
	{
		// Only pages already loaded through GetSetting are replaced; an unknown page name is
		// ignored.
		if (m_settings.ContainsKey(pageName))
		{
			m_settings[pageName] = setting;
		}
	}

	public void Save(string pageName)
	{
		EquipSortSettings setting;
		if (m_settings.TryGetValue(pageName, out setting))
		{
			setting.Save(pageName);
		}
	}
	
	private EquipSortSettings Load(string pageName)
	{
		EquipSortSettings setting;
		setting = new EquipSortSettings();
		
		setting.Load(pageName);
		
		m_settings.Add(pageName, setting);
		
		return setting;
	}
}
