// Stand-in for SpriteStudio Player for Unity (Web Technology), in the form of this project's multi-bank
// fork: the sprite component SsSprite, its parts SsPart, the user-data key value and the curve parameters.
// The enums and interfaces of the library are declared by the project (ObjectEnum.cs) and used from there.
// The animation data is missing art: a sprite plays AnimationFrames frames per round (at FrameRate frames
// a second, or one frame an update with FixTimeFlag), PlayCount rounds (0: for ever), then stops and calls
// AnimationFinished once; parts are made on demand by name. An animation put on a bank (SsAnimation: what
// the art has of it here, the user-data keys of its parts) makes its parts, which raise its keys as their
// frames are played.
using System;
using System.Collections.Generic;
using UnityEngine;

public class SsSprite : MonoBehaviour
{
	public const int AnimationFrames = 30;
	public const float FrameRate = 30f;

	public delegate void AnimationCallback(SsSprite sprite);

	/// <summary>Called when the last round has played; cleared before the call, so it runs once.</summary>
	[NonSerialized] public AnimationCallback AnimationFinished;
	/// <summary>Rounds to play; 0 loops.</summary>
	public int PlayCount;
	public bool hFlip;
	public bool vFlip;
	public bool FixTimeFlag;
	/// <summary>Sprite bank in use (front/back).</summary>
	public int UseBank;
	public float baseTexSize;
	[NonSerialized] public SsTexData[] texData;
	[NonSerialized] public Material _pack_mat;

	float m_frame;
	int m_rounds;
	bool m_playing = true;
	Dictionary<int, List<SsPart>> m_parts = new Dictionary<int, List<SsPart>>();
	SsAnimation[] m_animations = new SsAnimation[4];

	public float AnimFrame
	{
		get { return m_frame; }
		set { m_frame = value; }
	}

	public void Play()
	{
		m_playing = true;
	}

	public void Pause()
	{
		m_playing = false;
	}

	public void ResetAnimationStatus()
	{
		m_frame = 0f;
		m_rounds = 0;
	}

	/// <summary>Starts the animations just set on the banks from their first frame.</summary>
	public void ApplyEntryAnimation()
	{
		ResetAnimationStatus();
		m_playing = true;
	}

	public float GetAnimFrame(int bank)
	{
		return m_frame;
	}

	public void SetAnimFrame(float frame, int bank)
	{
		m_frame = frame;
		m_rounds = 0;
	}

	List<SsPart> Parts(int bank)
	{
		List<SsPart> list;
		if (!m_parts.TryGetValue(bank, out list)) m_parts[bank] = list = new List<SsPart>();
		return list;
	}

	/// <summary>Puts the animation on a bank and makes its parts; the bank's parts lose their key handlers, as new parts would.</summary>
	public void SetAnimation(SsAnimation animation, int bank)
	{
		m_animations[bank] = animation;
		foreach (SsPart part in Parts(bank)) part.ClearKeyHandlers();
		if (animation != null) foreach (SsPartRes res in animation.PartList) GetPart(res.Name, bank);
	}

	public SsPart GetPart(string name, int bank)
	{
		List<SsPart> list = Parts(bank);
		SsPart part = list.Find(p => p.name == name);
		if (part == null) list.Add(part = new SsPart(this, name));
		return part;
	}

	public SsPart[] GetParts(int bank)
	{
		return Parts(bank).ToArray();
	}

	void Update()
	{
		if (!m_playing) return;
		float from = m_frame;
		m_frame += FixTimeFlag ? 1f : Time.deltaTime * FrameRate;
		RaiseUserKeys(from, Mathf.Min(m_frame, AnimationFrames));
		if (m_frame < AnimationFrames) return;
		m_rounds++;
		if (PlayCount <= 0 || m_rounds < PlayCount) {
			m_frame -= AnimationFrames;
			return;
		}
		m_frame = AnimationFrames;
		m_playing = false;
		AnimationCallback finished = AnimationFinished;
		AnimationFinished = null;
		if (finished != null) finished(this);
	}

	// The user-data keys of the banks' animations at the frames from 'from' up to 'to'.
	void RaiseUserKeys(float from, float to)
	{
		for (int bank = 0; bank < m_animations.Length; bank++)
			if (m_animations[bank] != null)
				foreach (SsPartRes res in m_animations[bank].PartList)
					foreach (SsUserDataKeyFrame key in res.UserKeys)
						if (key.Time >= from && key.Time < to) GetPart(res.Name, bank).RaiseUserDataKey(key.Value);
	}
}

public class SsPart
{
	public delegate void KeyframeCallback(SsPart part, SsAttrValueInterface value);

	/// <summary>User-data keys of the animation, as its frames are played.</summary>
	public event KeyframeCallback OnUserDataKey;

	SsSprite m_sprite;
	Transform m_transform;
	internal string name;

	internal SsPart(SsSprite sprite, string name)
	{
		m_sprite = sprite;
		this.name = name;
	}

	internal void RaiseUserDataKey(SsAttrValueInterface value)
	{
		if (OnUserDataKey != null) OnUserDataKey(this, value);
	}

	internal void ClearKeyHandlers()
	{
		OnUserDataKey = null;
	}

	/// <summary>A transform that follows the part: a child of the sprite named after it.</summary>
	public Transform CreateTransform()
	{
		if (m_transform == null) {
			m_transform = new GameObject(name).transform;
			m_transform.parent = m_sprite.transform;
			m_transform.localPosition = Vector3.zero;
		}
		return m_transform;
	}
}

/// <summary>An animation asset: of its art only the user-data keys of its parts are here.</summary>
public class SsAnimation : ScriptableObject
{
	public SsPartRes[] PartList = new SsPartRes[0];
}

[Serializable]
public class SsPartRes
{
	public string Name;
	public SsUserDataKeyFrame[] UserKeys = new SsUserDataKeyFrame[0];
}

[Serializable]
public class SsUserDataKeyFrame
{
	public int Time;
	public SsUserDataKeyValue Value;
}

[Serializable]
public class SsUserDataKeyValue : SsAttrValueInterface
{
	public string String;

	public SsAttrValueInterface Clone()
	{
		var v = new SsUserDataKeyValue();
		v.String = String;
		return v;
	}
}

public class SsCurveParams
{
}
