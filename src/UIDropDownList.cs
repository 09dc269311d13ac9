using UnityEngine;
using System;

public class UIDropDownList : MonoBehaviour {

    [SerializeField]
    DropDownItem[]	m_items;
	[SerializeField]
	GameObject		m_itemPref;
    [SerializeField]
    UIControl       m_control;

    System.Action<string, int>	m_callback;

    bool				m_init;

	/// ------------------------------------------------------
	/// <summary>
	/// Create the specified prefab, selectedID, callback.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="selectedID">Selected ID.</param>
	/// <param name="callback">Callback.</param>
    public static UIDropDownList Create(GameObject prefab, int selectedID, Action<string, int> callback)
    {
        // Uses the item list serialized on the prefab.
        var instance = Utility.Instantiate<UIDropDownList>(prefab);
        instance.Init(instance.m_items, selectedID, callback);

        return instance;
    }

	/// ------------------------------------------------------
	/// <summary>
	/// Create the specified prefab, items, selectedID and callback.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="items">Items.</param>
	/// <param name="selectedID">Selected ID.</param>
	/// <param name="callback">Callback.</param>
    public static UIDropDownList Create(GameObject prefab, DropDownItem[] items, int selectedID, Action<string, int> callback)
    {
        var instance = Utility.Instantiate<UIDropDownList>(prefab);
		instance.Init(items, selectedID, callback);

        return instance;
    }

	/// ------------------------------------------------------
	/// <summary>
	/// Create the specified prefab, data, selectedID and callback.
	/// </summary>
	/// <param name="prefab">Prefab.</param>
	/// <param name="data">Data.</param>
	/// <param name="selectedID">Selected ID.</param>
	/// <param name="callback">Callback.</param>
	public static UIDropDownList Create(GameObject prefab, IDData[] data, int selectedID, Action<string, int> callback)
	{
		// Elements are assigned in place, so DropDownItem must be a struct; with a class this
		// would throw on null.
		DropDownItem[] items	= new DropDownItem[data.Length];
		
		for (int i=0; i<items.Length; i++) {
			items[i].name		= data[i].name;
			items[i].id			= data[i].id;
		}
		
		var instance			= Utility.Instantiate<UIDropDownList>(prefab);
		instance.Init(items, selectedID, callback);
		
		return instance;
	}

	/// ------------------------------------------------------
	/// <summary>
	/// Init the specified items, selectedID and callback.
	/// </summary>
	/// <param name="items">Items.</param>
	/// <param name="selectedID">Selected ID.</param>
	/// <param name="callback">Callback.</param>
	void Init(DropDownItem[] items, int selectedID, Action<string, int> callback)
	{
		m_items					= items;
		m_callback				= callback;

        float y = 0;
        // Items stack downward; each starts at the previous y minus its height, e.g. heights 40
        // and 40 put items at 0, -40 and -80.
        for (int i = 0; i < items.Length; i++)
            y = AddItem(items[i], y);
    }

	/// ------------------------------------------------------
	/// <summary>
	/// Adds the item.
	/// </summary>
	/// <returns>The item.</returns>
	/// <param name="item">Item.</param>
	/// <param name="y">The y coordinate.</param>
	float AddItem(DropDownItem item, float y)
    {
        var obj							= Utility.Instantiate<LWFObjectEx>(m_itemPref);
        obj.gameObject.SetActive(true);

        obj.gameObject.name				= item.name;
        obj.Load(obj.lwfName, false);
        obj.SetText("txt", item.name);

        obj.AddButtonReleaseHandler("hit", () =>
        {
            Selected(item);
        });

        var t							= obj.transform;
		t.parent						= transform;
		// Centred horizontally by shifting left by half the item width.
		t.localPosition					= new Vector3(obj.lwf.width * -0.5f, y, 0f);

        obj.control						= m_control;

		y								-= obj.lwf.height;
		return y;
	}

	/// ------------------------------------------------------
	/// <summary>
	/// Selected the specified item.
	/// </summary>
	/// <param name="item">Item.</param>
	void Selected(DropDownItem item)
	{
		// The callback is cleared after one call so a second press before destruction cannot
		// select twice.
		if (m_callback != null) {
			m_callback(item.name, item.id);
            m_callback = null;
		}
		Destroy(gameObject);
	}

	/// ------------------------------------------------------
	/// <summary>
	/// Close this instance.
	/// </summary>
	public void Close()
	{
		Destroy(gameObject);
	}
}
