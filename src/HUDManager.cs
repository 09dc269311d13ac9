/*
 * Scene singleton that creates player and enemy HUDs, keeps them in two lists, and each LateUpdate
 * drops the ones whose attach point is destroyed. It sorts the rest nearest-first, gives them
 * rising layout z offsets, and projects each attach point through the battle camera into UI space.
 * The static API returns null or does nothing when no manager exists.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class HUDManager : MonoBehaviour {
	[SerializeField] Camera		m_camera;
	Transform m_camTrans;

	private static HUDManager s_instance;
	/// <summary>
	/// Falls back to a scene search when Awake has not run yet or the instance was destroyed.
	/// </summary>
	private static HUDManager instance
	{
		get
		{
			if(s_instance == null)
			{
				s_instance = FindObjectOfType(typeof(HUDManager)) as HUDManager;
			}
			return s_instance;
		}
	}

	[SerializeField] private GameObject m_hudPrefab;
	[SerializeField] private GameObject m_mypcHudPrefab;
	[SerializeField] private GameObject m_enemyHudPrefab;
	
	// Playerの管理
	List<HUDPlayer> m_playerHUD = new List<HUDPlayer>();
	public static HUDPlayer CreateHUD(Transform attachPoint, BtPlayerData playerData)
	{
		if (instance)
		{
			// The local player's HUD uses its own prefab; every other player, including NPCs, uses
			// m_hudPrefab.
			GameObject prefab = playerData.userID == Work.myPlayer.userID ? instance.m_mypcHudPrefab : instance.m_hudPrefab;
			HUDPlayer hud = Utility.Instantiate<HUDPlayer>(prefab);
			hud.transform.parent = instance.transform;
			hud.Init(attachPoint, playerData);
			instance.m_playerHUD.Add(hud);
			return hud;
		}

		return null;
	}

	// Enemy用の管理
	List<HUDEnemy> m_enemyHUD = new List<HUDEnemy>();
	[SerializeField] private float zOffset;

	[SerializeField] private UIControl m_enemyControl;
	public static HUDEnemy CreateEnemyHUD(Transform attachPoint )
	{
		if (instance)
		{
			HUDEnemy hud = Utility.Instantiate<HUDEnemy>(instance.m_enemyHudPrefab);
			hud.transform.parent = instance.transform;
			hud.Init(attachPoint,instance.m_enemyControl);
			instance.m_enemyHUD.Add(hud);
			return hud;
		}

		return null;
	}

	public static void RemoveHUD(HUDPlayer hud)
	{
		if (instance)
		{
			instance.m_playerHUD.Remove(hud);
			Transform hudtransform = hud.transform;
			// The HUD is detached only if it is still under the manager, so a HUD re-parented
			// elsewhere keeps its new parent.
			if(hudtransform.parent == instance.transform)
			{
				hudtransform.parent = null;
			}
		}
	}

	public static void RemoveHUD(HUDEnemy hud )
	{
		if (instance)
		{
			instance.m_enemyHUD.Remove(hud);
			Transform hudtransform = hud.transform;
			if(hudtransform.parent == instance.transform)
			{
				hudtransform.parent = null;
			}
		}
	}

	public static HUD GetHUD(Int32 userID)
	{
		if(instance)
		{
			// Returns the first HUD with that userID, or null if there is none.
			return instance.m_playerHUD.Find(i=>i.userID == userID);
		}
		return null;
	}

	public static HUD GetHUDForNPC(Int32 npcID)
	{
		if(instance)
		{
			return instance.m_playerHUD.Find(i=>i.npcID == npcID);
		}
		return null;
	}

	/// <summary>
	/// Claims the singleton slot directly, so the newest manager to wake up wins.
	/// </summary>
	void Awake () {
		s_instance = this;
	}

	void Start () {
		if (m_camera == null)
		{
			m_camera = Camera.main;
		}

		m_camTrans = m_camera.transform;
	}

	void OnDestroy ()
	{
		if(s_instance == this)
		{
			s_instance = null;
		}
	}
	
	// 表示位置
	public bool screenCorrection;
	/// <summary>
	/// Pruning must come first, because SortHUD and UpdatePosition read attachPoint.position and
	/// would fail on a destroyed transform.
	/// </summary>
	void LateUpdate ()
	{
		// ターゲットが破棄されてたら
		m_playerHUD.RemoveAll(i=>i.attachPoint == null);
		m_enemyHUD.RemoveAll(i=>i.attachPoint == null);

		// カメラとの距離に応じてZ軸をソートする
		m_playerHUD.Sort(SortHUD);
		m_enemyHUD.Sort(SortHUD);

		// Offsets continue across both lists: with zOffset 0.1, two players and one enemy get 0,
		// 0.1 and 0.2, in distance order within each list.
		float zOffset = 0.0f;
		foreach (var hud in m_playerHUD)
		{
			hud.SetOffset(zOffset);
			zOffset += this.zOffset;
		}
		foreach (var hud in m_enemyHUD)
		{
			hud.SetOffset(zOffset);
			zOffset += this.zOffset;
		}

		m_playerHUD.ForEach(UpdatePosition);
		m_enemyHUD.ForEach(UpdatePosition);
	}
	
	int SortHUD(HUD x, HUD y)
	{
		// Squared distances keep the same order as distances, so no square root is needed.
		float xx = (m_camTrans.position - x.attachPoint.position).sqrMagnitude;
		float yy = (m_camTrans.position - y.attachPoint.position).sqrMagnitude;
		return xx.CompareTo(yy);
	}

	void UpdatePosition(HUD hud)
	{
		// The attach point goes through the battle camera to screen pixels, then into UI world
		// space, which is what HUD.SetScreenPosition expects.
		Vector3 pos = m_camera.WorldToScreenPoint(hud.attachPoint.position);
		pos = UICamera.instance.ScreenToWorldPoint(pos);

		if (screenCorrection)
		{
			// When correction is on, off-screen units keep their HUD pinned to the nearest screen
			// edge, inside ±half the UI width and height.
			pos.x = Mathf.Clamp(pos.x, UIScreen.width / -2f, UIScreen.width / 2f);
			pos.y = Mathf.Clamp(pos.y, UIScreen.height / -2f, UIScreen.height / 2f);
		}

		hud.SetScreenPosition(pos);
	}

	public void UpdateLife()
	{
		foreach (HUDPlayer hud in m_playerHUD)
		{
			hud.UpdateLife();
		}
	}

	public void SetCamera(Camera cam) {
		m_camera = cam;
		// m_camTrans must change along with the camera, because SortHUD measures distances from
		// it.
		m_camTrans = m_camera.transform;
	}
}
