/*
 * Passes the three-argument animation event EvFunc, which Unity calls by name, to the single
 * callback set with SetCallback. A later SetCallback replaces the earlier callback.
 */
using UnityEngine;

public class BattleDemoEventHandler : MonoBehaviour
{
    public delegate void Callback(string a, string b, Transform t);

    private Callback m_callback;

    public void SetCallback(Callback callback)
    {
        m_callback = callback;
    }

    private void EvFunc(string param, string param2 , Transform param3)
    {
        if (m_callback != null)
        {
            m_callback(param , param2 , param3);
        }
    }

}
