using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Sprite made by SpriteManager: an SsSprite (Spr) with the animation of each bank named by its
/// SsSpriteContext. Setup loads those animations, runs the material builders added by
/// AddCreateMaterial, calls Init, starts playing (after dispWait) and calls the setup callback.
/// Declared in the global namespace on purpose: it hides UnityEngine.Sprite in the game's files.
/// </summary>
public class Sprite : MonoBehaviour
{
	public delegate void UpdateFunc();
	public delegate void CreateMaterialDelegate(Action callback);

	/// <summary>
	/// All parts are drawn as one mesh with one packed material (avatars).
	/// </summary>
	public bool isOneMesh;
	/// <summary>
	/// Seconds between the end of setup and the start of the animation.
	/// </summary>
	public float dispWait;

	protected Transform m_transform;
	/// <summary>
	/// Called every frame once setup is done.
	/// </summary>
	protected UpdateFunc _updateFunc;

	private SsSprite m_spr;
	private bool m_cached;
	private bool m_play;
	private string[] m_animeNames = new string[4];
	private string m_baseAnimeName;
	private CreateMaterialDelegate m_createMaterial;
	private Action<Sprite> m_setupCallback;

	public SsSprite Spr { get { return m_spr; } }
	public Transform trans { get { return m_transform; } }
	public bool isSetup { get; private set; }

	public Vector3 _pos
	{
		get { return m_transform.position; }
		set { m_transform.position = value; }
	}
	public Vector3 _rot
	{
		get { return m_transform.localRotation.eulerAngles; }
		set { m_transform.localRotation = Quaternion.Euler(value); }
	}
	public Vector3 _scl
	{
		get { return m_transform.localScale; }
		set { m_transform.localScale = value; }
	}

	protected virtual void Awake()
	{
		m_transform = transform;
		m_spr = GetComponent<SsSprite>();
		if (m_spr == null)
		{
			m_spr = gameObject.AddComponent<SsSprite>();
		}
		// Plays only once set up (and after dispWait).
		m_spr.Pause();
	}

	protected virtual void OnDestroy()
	{
	}

	/// <summary>
	/// Runs when the animations and materials are ready, before the setup callback.
	/// </summary>
	protected virtual void Init()
	{
	}

	protected virtual void Update()
	{
		if (!isSetup)
		{
			return;
		}
		if (dispWait > 0f)
		{
			dispWait -= Time.deltaTime;
			if (dispWait <= 0f && m_play)
			{
				Spr.Play();
			}
		}
		if (_updateFunc != null)
		{
			_updateFunc();
		}
	}

	/// <summary>
	/// Called by SpriteManager right after the component is added.
	/// </summary>
	public void Setup(SsSpriteContext context, bool cached, bool play)
	{
		m_cached = cached;
		m_play = play;
		StartCoroutine(CoSetup(context));
	}

	private IEnumerator CoSetup(SsSpriteContext context)
	{
		// One frame lets the creator add its material builders and setup callback first.
		yield return null;
		int load_count = 0;
		Action loaded = delegate() { load_count--; };
		for (int i = 0; i < context.anim.Length; i++)
		{
			if (!string.IsNullOrEmpty(context.anim[i].name))
			{
				load_count++;
				ChangeAnime(context.anim[i].name, i, loaded);
			}
		}
		if (!string.IsNullOrEmpty(context.baseAnim))
		{
			load_count++;
			ChangeBase(context.baseAnim, loaded);
		}
		while (load_count != 0)
		{
			yield return null;
		}
		if (m_createMaterial != null)
		{
			load_count = m_createMaterial.GetInvocationList().Length;
			m_createMaterial(loaded);
			while (load_count != 0)
			{
				yield return null;
			}
		}
		Init();
		isSetup = true;
		if (m_play && dispWait <= 0f)
		{
			Spr.Play();
		}
		if (m_setupCallback != null)
		{
			m_setupCallback(this);
		}
	}

	public void AddCreateMaterial(CreateMaterialDelegate createMaterial)
	{
		m_createMaterial += createMaterial;
	}

	public void SetSetupCallback(Action<Sprite> callback)
	{
		m_setupCallback = callback;
	}

	/// <summary>
	/// Loads the animation and puts it on a bank; the callback runs when it is there.
	/// </summary>
	public void ChangeAnime(string name, int bank, Action callback)
	{
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(name, delegate(UnityEngine.Object anime) {
			m_animeNames[bank] = name;
			Spr.SetAnimation(anime as SsAnimation, bank);
			callback();
		}, null, m_cached);
	}

	/// <summary>
	/// Loads the base (skeleton) animation that the banks share.
	/// </summary>
	public void ChangeBase(string name, Action callback)
	{
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(name, delegate(UnityEngine.Object anime) {
			m_baseAnimeName = name;
			callback();
		}, null, m_cached);
	}
}
