/*
 * Spawns a touch effect: Add places the cached prefab at a position, and Start loads its LWF
 * animation, centres it and destroys the object on its "end" event.
 */
using UnityEngine;

public class TouchCircle : MonoBehaviour
{
    [SerializeField] private LWFObjectEx		m_layout;

	public static void Add(Vector2 position)
	{
        GameObject	prefab = PrefabCache.Load("UI/Prefabs/TouchCircle");
        GameObject obj = Utility.Instantiate(prefab);
        Utility.SetXY(obj.transform, position);
	}

    void Start()
    {
        m_layout.Load(m_layout.lwfName);
        m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        m_layout.AddEventHandler("end", delegate(LWF.Movie m, LWF.Button b) { Destroy(this.gameObject); });
    }
}
