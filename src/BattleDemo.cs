/*
 * Times a battle demo and raises named events through eventCallback as its clock passes each
 * event's time. Play resets the clock, optionally starts a battle effect sequence, loads event
 * data by name and enables the component. Update advances the clock and fires both the loaded
 * events and three built-in ones. LateUpdate stops the demo once demoLifeTime has passed. Enabling
 * raises "start" and disabling raises "end", and the enabled flag is what IsPlaying reports.
 */
using UnityEngine;
using System.Collections.Generic;

public class BattleDemo : MonoBehaviour
{
    /// <summary>
    /// Receives the event name, its message and its transform.
    /// </summary>
    public event BattleDemoEventHandler.Callback eventCallback;
    /// <summary>
    /// Total length in seconds; it also sets when the built-in turn and callback events fire.
    /// </summary>
    [SerializeField]
    private float demoLifeTime;
    [SerializeField]
    private string demoName;


    [System.Serializable]
    public class Data
    {
        public AnimationList _animationName;
        public Transform _viewPoint;
    }
    [SerializeField]
    Data _actionData;

    [System.Serializable]
    protected class Event
    {
        public string name;
        public float time;
        public string fu_message;
        public Transform effect_trans;
    }
    DemoEventData m_event;
    [SerializeField]
    string m_eventDataName;
    [SerializeField]
    string m_battleEffectData;
    List<Event> m_general_event = new List<Event>();

    [SerializeField]
    DemoData _demoData = default(DemoData);

    float demoElapsedTime = 0f;
    float demoElapsedTimePrev = 0f;

    private void Awake()
    {
        demoElapsedTime = 0f;
        demoElapsedTimePrev = 0f;

        // Built-in events are "boss_turn" 1 s in, "player_turn" 1 s before the end and "callback"
        // 0.5 s before the end. With demoLifeTime 5 they fire at 1, 4 and 4.5 s, using
        // demoLifeTime as it is at Awake.
        m_general_event.Add(
            CreateEvent("boss_turn", 1.0f, string.Empty, null)
        );

        m_general_event.Add(
            CreateEvent("player_turn", demoLifeTime - 1.0f, string.Empty, null)
        );
        m_general_event.Add(
            CreateEvent("callback", demoLifeTime - 0.5f, string.Empty, null)
        );
        // Starts disabled, so Update runs only after Play.
        this.enabled = false;
    }

    Event CreateEvent(string eventName, float eventTime, string messageData, Transform trans_data)
    {
        return new Event()
        {
            name = eventName,
                time = eventTime,
                fu_message = messageData,
                effect_trans = trans_data
        };
    }

    private void OnDestroy()
    {
        // Dropping the subscribers on destroy releases this object's references to them.
        eventCallback = null;
    }
    private void OnEnable()
    {
        OnEvent("start", string.Empty ,null);
    }
    private void OnDisable()
    {
        OnEvent("end", string.Empty ,null);
    }
    private void Update()
    {
        demoElapsedTime += Time.deltaTime;

        if (m_event != null)
        {
            for (int i = 0; i < m_event.m_events.Length; ++i)
            {
                // An event fires when its time lies in [previous, current), so it fires once per
                // pass. With frames at 0.98 s and 1.01 s, an event at 1.0 s fires on the second
                // frame, and an event at 0 fires on the first frame.
                if (m_event.m_events[i].time < demoElapsedTime && m_event.m_events[i].time >= demoElapsedTimePrev)
                {
                    OnEvent(m_event.m_events[i].name, m_event.m_events[i].general_message ,m_event.m_events[i].general_trans);
                }
            }
        }

        // The built-in events fire with or without event data.
        foreach (Event g_event in m_general_event)
        {
            if (g_event.time < demoElapsedTime && g_event.time >= demoElapsedTimePrev)
            {
                OnEvent(g_event.name, g_event.fu_message ,g_event.effect_trans);
            }
        }
        // Saving the clock makes the next frame test only the span it adds.
        demoElapsedTimePrev = demoElapsedTime;
    }

    private void LateUpdate()
    {
        // Runs after Update, so events due before the end still fire in the frame the demo stops.
        if (demoLifeTime <= demoElapsedTime)
        {
            Stop();
        }
    }

    private void OnEvent(string ev, string fu_mes, Transform ef_trans)
    {

        if (eventCallback != null)
        {
            eventCallback(ev ,fu_mes , ef_trans);
        }
    }


    public bool Play(BattleEffectSequencePlayer battleEffectPlayer = null)
    {
        demoElapsedTime = 0.0f;
        demoElapsedTimePrev = 0.0f;

        //BattleEffectSequence
        if (battleEffectPlayer != null && m_battleEffectData != string.Empty)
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

        //DemoEvent
        if (m_eventDataName != string.Empty)
        {
            // Without a name, m_event keeps whatever an earlier Play loaded, or null.
            m_event = SingletonMonoBehaviour<ResourceManager>.Instance.LoadSync<DemoEventData>("Demo/" + m_eventDataName);
        }

        this.enabled = true;
        return true;
    }

    public void Stop()
    {
        this.enabled = false;
    }

    public bool IsPlaying()
    {
        return this.enabled;
    }

    public string battleEffectData
    {
        get { return m_battleEffectData; }
    }

    public Data action
    {
        get { return _actionData; }
    }

    public DemoData cameraDemoData
    {
        get { return _demoData; }
    }
}
