/*
 * A popup showing how many workers the player has. Start subscribes to the user data update event
 * and draws the current count at once. OnDestroy unsubscribes so the event does not keep calling a
 * destroyed popup. Every import of user data redraws the counter.
 */
using UnityEngine;

/// <summary>
/// 兵器研究所の工員の倉庫. 持っている工員の数を見せる.
/// </summary>
public class WorkerBank : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	public static WorkerBank Create(GameObject prefab)
	{
		return Utility.Instantiate<WorkerBank>(prefab);
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
		Work.userData.updateCallbacks += OnUserDataUpdated;
		OnUserDataUpdated(Work.userData);
	}

	void OnDestroy()
	{
		// Removing a handler that was never added does nothing, so this is harmless even if Start
		// never ran.
		Work.userData.updateCallbacks -= OnUserDataUpdated;
	}

	void OnUserDataUpdated(UserData userData)
	{
		m_layout.SetNumberMovie("_root.weapon_eng_have_counter", userData.worker);
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
