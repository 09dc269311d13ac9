/*
 * Stores named, timed demo events as an asset and writes them into an AnimationClip as animation
 * events. Each written event calls a given function with the event name as its string argument.
 */
using UnityEngine;

public class DemoEventData : ScriptableObject
{
    [System.Serializable]
    public class Event
    {
        public string name;
        public float time;
        public string general_message;
        public Transform general_trans;
    }
    [SerializeField]
    private string m_funcName;
    [HideInInspector]
    public Event[] m_events = new Event[0];

    /// <summary>
    /// Uses the function name stored on the asset.
    /// </summary>
    public void ExportTo(AnimationClip clip)
    {
        ExportTo(clip, m_funcName);
    }
    public void ExportTo(AnimationClip clip, string funcName)
    {
        if (string.IsNullOrEmpty(funcName))
        {
            Debug.LogWarning("FuncName is null or empty.");
            return;
        }

        foreach (Event ev in m_events)
        {
            // Events with no name are skipped; the message and transform fields are never written
            // to the clip.
            if (string.IsNullOrEmpty(ev.name))
            {
                continue;
            }
            AnimationEvent animEvent = new AnimationEvent();
            animEvent.functionName = funcName;
            animEvent.time = ev.time;
            animEvent.stringParameter = ev.name;
            // AddEvent appends, so exporting twice duplicates events unless the caller first
            // removes them, as DemoData.Play does.
            clip.AddEvent(animEvent);
        }
    }
}
