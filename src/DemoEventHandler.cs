/*
 * Passes the one-argument animation event EvFunc, which Unity calls by name, to the callback set
 * with SetCallback; DemoData receives its clip events this way.
 */
using UnityEngine;

public class DemoEventHandler : MonoBehaviour
{
    public delegate void Callback(string a);

    private Callback m_callback;

    public void SetCallback(Callback callback)
    {
        m_callback = callback;
    }

    private void EvFunc(string param)
    {
        if (m_callback != null)
        {
            m_callback(param);
        }
    }
}
