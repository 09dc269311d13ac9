/*
 * Plays a demo by instantiating a prefab from the Demo resource folder under this object and
 * letting its legacy Animation run. The instance's own transform is the camera
 * BattleCameraDemoController follows. Play loads the prefab, writes the event data onto the clip
 * as EvFunc events relayed back through DemoEventHandler, optionally starts a battle effect
 * sequence and enables the component. OnEnable starts the animation and hands this demo to the
 * battle camera. LateUpdate stops it when the animation ends, and OnDisable destroys the instance
 * and clears per-playback state.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemoData : MonoBehaviour
{
    public event DemoEventHandler.Callback eventCallback;
    /// <summary>
    /// Gets every event eventCallback gets, but is cleared whenever playback ends, while
    /// eventCallback lasts until destroy.
    /// </summary>
    public event DemoEventHandler.Callback tmpEventCallback;

    [SerializeField]
    private string m_animationName;

    [SerializeField]
    private bool m_bindCamParam = false;
    [SerializeField]
    private DemoEventData m_event;
    [SerializeField]
    private string m_battleEffectData;

    private GameObject m_instance;
    private Transform m_camTrans;
    private Animation m_animation;
    private Dictionary<string, Transform> m_objectTrans = new Dictionary<string,Transform>();

    private void Awake()
    {
        // Starts disabled, so OnEnable, which needs the animation that Play sets, runs only
        // through Play.
        this.enabled = false;
    }
    private void OnEnable()
    {
        m_animation.Play();
        OnEvent("start");

        // カメラ関連付け
        if (BattleCamera.Instance)
        {
            BattleCamera.Instance.DemoCamera.SetDemo(this);
        }
    }
    private void OnDisable()
    {
        // Cleanup and the "end" event happen only when an instance exists; UnloadUnusedAssets then
        // frees assets no longer referenced after the destroy.
        if (m_instance)
        {
            Destroy(m_instance);
            m_instance = null;
            Resources.UnloadUnusedAssets();
            OnEvent("end");
        }

        // Cleared on every disable, so name lookups and temporary listeners never carry over to
        // the next Play.
        m_camTrans = null;
        m_objectTrans.Clear();
        tmpEventCallback = null;
    }
    private void OnDestroy()
    {
        eventCallback = null;
    }
    private void LateUpdate()
    {
        // Stop disables this component, which runs the OnDisable cleanup.
        if (m_animation == null || m_animation.isPlaying == false)
        {
            Stop();
        }
    }
    public bool Play(BattleEffectSequencePlayer battleEffectPlayer = null)
    {
        // Playback already in progress makes Play return false instead of restarting.
        if (m_instance)
        {
            return false;
        }

        GameObject prefab = Resources.Load("Demo/" + m_animationName, typeof(GameObject)) as GameObject;
        if (prefab == null)
        {
            Debug.LogError("DemoData is not found." + m_animationName);
            return false;
        }
        // The instance root is the demo camera; parenting it here makes its local position and
        // rotation, which BattleCameraDemoController reads, relative to this object.
        m_instance = Instantiate(prefab) as GameObject;
        m_camTrans = m_instance.transform;
        m_camTrans.parent=this.transform;

        m_animation = m_instance.animation;

        if (m_event)
        {
            // The handler sits on the instance beside its Animation, because animation events are
            // sent to components on that object.
            DemoEventHandler handler = m_instance.AddComponent<DemoEventHandler>();
            handler.SetCallback(OnEvent);
            // Adds events to the shared clip each time. Events added by an earlier playback are
            // removed first, so each event fires once.
            List<AnimationEvent> keptEvents = new List<AnimationEvent>();
            foreach (AnimationEvent clipEvent in m_animation.clip.events)
            {
                if (clipEvent.functionName != "EvFunc")
                {
                    keptEvents.Add(clipEvent);
                }
            }
            m_animation.clip.events = keptEvents.ToArray();
            m_event.ExportTo(m_animation.clip, "EvFunc");
        }

        //BattleEffectSequence
        if (battleEffectPlayer != null && m_battleEffectData != null)
        {
            // Effect data is loaded only when a player is passed and a name is set; a null result
            // skips it.
            BattleEffectSequenceData data = SingletonMonoBehaviour<ResourceManager>.Instance.LoadSync<BattleEffectSequenceData>("BattleEffectSeq/" + m_battleEffectData);
            if (data != null)
            {
                battleEffectPlayer.SetData(data);
                battleEffectPlayer.Play();
            }
        }

        this.enabled = true;
        return true;
    }

    public void Stop()
    {
        this.enabled = false;
    }

    private void OnEvent(string ev)
    {
        // Both the lasting and the temporary listener get each event.
        if (eventCallback != null)
        {
            eventCallback(ev);
        }
        if(tmpEventCallback != null)
        {
            tmpEventCallback(ev);
        }
    }

    public bool isPlaying
    {
        get { return m_animation && m_animation.isPlaying; }
    }

    public Transform camTrans
    {
        get { return m_camTrans; }
    }

    /// <summary>
    ///カメラパラメータをバインドするかどうか
    /// </summary>
    public bool bindCamParam
    {
        get { return m_bindCamParam; }
    }

    public string battleEffectData
    {
        get { return m_battleEffectData; }
    }

    /// <summary>
    /// Looks up a child of the demo instance by name. This works only during playback, while
    /// m_camTrans is set.
    /// </summary>
    public Transform GetCamera(string objectName)
    {
        Transform trans;
        // Results are cached by name, including misses (null), and the cache is cleared when
        // playback ends.
        if (!m_objectTrans.TryGetValue(objectName, out trans))
        {
            trans = m_camTrans.Find(objectName);
            m_objectTrans.Add(objectName, trans);
        }
        return trans;
    }
}
