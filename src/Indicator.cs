/*
 * Wraps the platform's native activity spinner. Enable starts it once with the small Android style
 * and Disable stops it; the flag keeps start and stop calls paired, including on destroy.
 */
using UnityEngine;

// Indicator
public class Indicator : MonoBehaviour
{
    [SerializeField]
    private bool m_dispIndicator;

    public static Indicator Create()
    {
        GameObject prefab = PrefabCache.Load("UI/Prefabs/SystemIndicator");
        Indicator indicator = Utility.Instantiate<Indicator>(prefab);
        indicator.name = prefab.name;
        return indicator;
    }

    private void Awake()
    {
        m_dispIndicator = false;
        // The component starts disabled; Enable and Disable still work because they are called
        // directly.
        enabled = false;
    }

    private void OnDestroy()
    {
        Disable();
    }

    // 有効化.
    public void Enable()
    {
        if (!m_dispIndicator)
        {
            Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
            Handheld.StartActivityIndicator();

            m_dispIndicator = true;
        }
    }

    // 無効化.
    public void Disable()
    {
        if (m_dispIndicator)
        {
            Handheld.StopActivityIndicator();

            m_dispIndicator = false;
        }
    }
}
