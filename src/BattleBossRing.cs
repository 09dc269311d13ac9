/*
 * Plays a named animation clip on every ring object together with a ring sound, both at Start and
 * on PlayRing, and StopRing stops both. Destroying the component stops the animations but not the
 * sound.
 */
using UnityEngine;

public class BattleBossRing : MonoBehaviour 
{
    [SerializeField]
    GameObject[] _ringObejects;

    [SerializeField]
    string _ringmotionName;


    void Start () 
	{
	    // With no ring objects nothing plays, including the sound.
	    if(_ringObejects != null && _ringObejects.Length > 0)
        {
            foreach (GameObject i in _ringObejects)
            {
                i.animation.Play(_ringmotionName);
            }

            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_kyoshin_02_ring");
        }
	}

    void OnDestroy()
    {
        foreach (GameObject i in _ringObejects)
        {
			i.animation.Stop();
		}
    }

    public void StopRing()
    {
        // StopRing stops every ring animation and the sound even if nothing was playing.
        foreach (GameObject i in _ringObejects)
        {
            i.animation.Stop();
        }

        SingletonMonoBehaviour<SoundManager>.Instance.Se.Stop(SoundDefine.Label.se_kyoshin_02_ring);
    }

    public void PlayRing()
    {
        if (_ringObejects != null && _ringObejects.Length > 0)
        {
            foreach (GameObject i in _ringObejects)
            {
                i.animation.Play(_ringmotionName);
            }

            SingletonMonoBehaviour<SoundManager>.Instance.Se.PlayWithName("se_kyoshin_02_ring");
        }
    }

    public GameObject[] ringObejects
    {
        get { return _ringObejects; }
        set { _ringObejects = value; }
    }

    public string ringmotionName
    {
        get { return _ringmotionName; }
        set { _ringmotionName = value; }
    }
}
