/*
 * Shows a one-shot flash demo. Create instantiates the cached player prefab and loads the named
 * movie into its layout. When the movie raises its "end" event, the whole object is destroyed. A
 * layout given a movie name in the inspector loads it on Start instead. DestroyDemoObject removes
 * every object tagged Demo.
 */
using UnityEngine;

public class DemoFlashPlayer : MonoBehaviour
{
    [SerializeField]
    private LWFObjectEx m_layout;

    public static void DestroyDemoObject()
    {
        var objs = GameObject.FindGameObjectsWithTag("Demo");
        foreach (GameObject obj in objs)
        {
            Destroy(obj);
        }
    }

    public static DemoFlashPlayer Create(string lwfName)
    {
        GameObject res = PrefabCache.Load("Demo/DemoFlashPlayer");
        GameObject go = Instantiate(res) as GameObject;
        DemoFlashPlayer player = go.GetComponent<DemoFlashPlayer>();
        player.Load(lwfName);
        return player;
    }

    private void Load(string lwfName)
    {
        if (m_layout.isLoaded)
        {
            Debug.LogWarning("DemoFlashPlayer already loaded");
            return;
        }
        m_layout.Load(lwfName, false);
        m_layout.AddEventHandler("end", (movie, button) =>
        {
            Destroy(gameObject);
        }, null);
    }

    private void Start()
    {
        // Create loads before Start runs, so this load happens only for players set up without
        // Create.
        if(m_layout.isLoaded == false && !string.IsNullOrEmpty(m_layout.lwfName))
        {
            Load(m_layout.lwfName);
        }
    }
}
