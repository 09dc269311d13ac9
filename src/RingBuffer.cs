/*
 * Keeps a static list of live instances for each group name, in creation order, and destroys the
 * oldest one when a group's list reaches the Work.db.MaxNestCountForFollower limit.
 */
using UnityEngine;
using System.Collections.Generic;

public class RingBuffer :MonoBehaviour {
    [SerializeField]
    string m_groupName;

    static Dictionary<string, List<RingBuffer>> s_map;
    static RingBuffer() {
        s_map = new Dictionary<string, List<RingBuffer>>();
    }

    void Awake() {
        List<RingBuffer> list = null;
        if (!s_map.TryGetValue(m_groupName, out list)) {
            list = new List<RingBuffer>();
            s_map.Add(m_groupName, list);
        }

        list.Add(this);
        // With a limit of 3, the third Awake brings the count to 3, so the first instance is
        // removed and destroyed, leaving 2.
        if (list.Count >= Work.db.MaxNestCountForFollower) {
            RingBuffer oldest = list[0];
            list.Remove(oldest);
            // Unity's null check also catches an oldest entry that was already destroyed
            // elsewhere.
            if (oldest != null && oldest.gameObject != null) {
                Destroy(oldest.gameObject);
            }
        }
    }
}
