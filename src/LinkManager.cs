/*
 * Static lookup that opens a named link either by instantiating a matching prefab from the list
 * set in the inspector or by loading a scene of that name. Open returns false when no instance is
 * alive, the name is empty, or neither a prefab nor a loadable scene matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class LinkManager : MonoBehaviour
{
    static private LinkManager s_instance;

    [SerializeField]
    private List<GameObject> m_prefabs;

    private void Awake()
    {
        // The most recently awakened instance wins.
        s_instance = this;
    }

    private void OnDestroy()
    {
        // Clears the static only if it still points here.
        if (s_instance == this)
        {
            s_instance = null;
        }
    }

    static public bool Open(string linkName)
    {
        if (s_instance == null ||
            string.IsNullOrEmpty(linkName))
        {
            return false;
        }

        // Matches prefabs by exact GameObject name; the first match is used.
        var openPrefab = s_instance.m_prefabs.Find(i => i.name == linkName);
        if (openPrefab != null)
        {
            Debug.Log("<color=yellow>openPrefab = " + openPrefab.name + "</color>");
            Utility.Instantiate(openPrefab);
            return true;
        }
        // 存在しない場合は直リンクを試して何もなければ失敗をかえす
        if (Application.CanStreamedLevelBeLoaded(linkName))
        {
            // Used only when no prefab matched and a scene of that name can be loaded.
            SceneManager.Load(linkName);
            return true;
        }
        else
        {
            Debug.LogWarning("[link not found]" + linkName);
            return false;
        }
    }
}
