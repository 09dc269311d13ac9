/*
 * Keeps the assigned object inactive from Awake until ScreenTransitionBlur invokes the Activate
 * callback, which shows it.
 */
using UnityEngine;

/// <summary>
/// Activation.
/// スクリーントランジション明けにオブジェクトをアクティベートする
/// InActiveなUIで使う
/// </summary>
public class Activation : MonoBehaviour
{
    [SerializeField]
    private GameObject m_activate;

    private void Awake()
    {
        m_activate.SetActive(false);
        ScreenTransitionBlur.Start(Activate);
    }

    private void Activate()
    {
        m_activate.SetActive(true);
    }
}
