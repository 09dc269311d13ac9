/*
 * When enabled with a non-empty id, waits until SoundManager exists and is set up, then plays that
 * BGM; restarting the coroutine keeps only one wait.
 */
using UnityEngine;
using System.Collections;

public class SceneBGMPlayer : MonoBehaviour
{
    [SerializeField]
    string m_bgmId;

    void OnEnable()
    {
        if( m_bgmId != null && m_bgmId != string.Empty ) {
            StopCoroutine("Play");
            StartCoroutine("Play");
        }
    }

    IEnumerator Play()
    {
        while(!SoundManager.Exists() || !SoundManager.Instance.isSetup) {
            yield return null;
        }

        SoundManager.Instance.Bgm.PlayWithName(m_bgmId);
    }
}
