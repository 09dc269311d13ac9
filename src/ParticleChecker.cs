/*
 * Draws an Emit button, also in edit mode, that emits m_count particles from the assigned particle
 * system; with none assigned it draws nothing.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ParticleChecker : MonoBehaviour
{

    /// <summary>
    /// パーティクルシステム
    /// </summary>
    public ParticleSystem m_particle = null;

    /// <summary>
    /// 放出数
    /// </summary>
    public int m_count = 0;

    void OnGUI()
    {
        if (m_particle == null)
        {
            return;
        }

        if (GUILayout.Button("Emit"))
        {
            m_particle.Emit(m_count);
        }
    }

}
