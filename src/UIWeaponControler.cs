/*
 * A weapon fire button that several battle owners can block through a shared LockObject. Update
 * checks the lock and whether a weapon is equipped every frame, and swaps the button's movie only
 * when that state changes. OnWeapon checks the same conditions again before passing the equipped
 * weapon's serial number to the callback.
 */
using System;
using UnityEngine;

/// <summary>
/// バトル中の兵器発射ボタン. ロックしている持ち主が1つでもあれば押せない.
/// </summary>
public class UIWeaponControler : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	LockObject m_lock = new LockObject();
	Action<int> m_weaponCallback;
	bool m_locked;

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.AddButtonReleaseHandler("in_hit_btn_weapon", OnWeapon);
		// m_locked holds the last state drawn. Update replays the button movie only when the newly
		// computed state differs from it.
		m_locked = !m_lock.isLocked;
		Update();
	}

	void Update()
	{
		// 兵器を持っていない時も押せない
		bool locked = m_lock.isLocked || Work.userData.weapon.serialNo == 0;
		// Until the layout has loaded, m_locked is not updated, so the change is drawn once
		// loading finishes.
		if (m_locked != locked && m_layout.isLoaded)
		{
			m_locked = locked;
			m_layout.GotoAndPlayMovie("btn_weapon", m_locked ? "off" : "on");
		}
	}

	public void SetWeaponCallback(Action<int> callback)
	{
		m_weaponCallback = callback;
	}

	public void Lock(BattleBase owner)
	{
		m_lock.Lock(owner);
	}

	public void Unlock(BattleBase owner)
	{
		m_lock.Unlock(owner);
	}

	void OnWeapon()
	{
		if (m_lock.isLocked || Work.userData.weapon.serialNo == 0 || m_weaponCallback == null) return;

		m_weaponCallback(Work.userData.weapon.serialNo);
	}
}
