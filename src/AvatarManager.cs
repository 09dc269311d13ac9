using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Avatar resources: the motion table (read when the Avatar bundle arrives), the SpriteManager
/// context of an avatar, the arms textures and the prefetch of an avatar's part textures.
/// </summary>
public class AvatarManager : SingletonMonoBehaviour<AvatarManager>
{
	private const string kMotionDataPath = "Settings/AvatarMotionData";

	private AvatarMotionData m_motionData;

	public AvatarMotionData motionData { get { return m_motionData; } }

	public void Initialize()
	{
		// Looked up in the loaded bundles by file name first, then in Resources.
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(kMotionDataPath, delegate(UnityEngine.Object obj) {
			m_motionData = obj as AvatarMotionData;
		}, typeof(AvatarMotionData), true);
	}

	/// <summary>
	/// The animations of the context's current motion, so that a new avatar starts in it.
	/// </summary>
	public static SsSpriteContext creatSsSpriteContext(AvatarContext context)
	{
		SsSpriteContext ssContext = new SsSpriteContext();
		ssContext.name = "avatar_" + context.Name;
		AvatarMotionData.Data motion = Instance.motionData.Find(context.MotionId);
		if (motion != null)
		{
			ssContext.anim[(int)AvatarContext.Category.Body].name = context.GetAnimationName(AvatarContext.Category.Body, motion.body_mot);
			ssContext.anim[(int)AvatarContext.Category.Face].name = context.GetAnimationName(AvatarContext.Category.Face, motion.face_mot);
			ssContext.anim[(int)AvatarContext.Category.Head].name = context.GetAnimationName(AvatarContext.Category.Head, motion.head_mot);
			ssContext.anim[(int)AvatarContext.Category.Arms].name = context.GetAnimationName(AvatarContext.Category.Arms, motion.arms_mot);
			ssContext.baseAnim = context.GetBaseAnimationName(motion.backflip, context.BodyType);
		}
		return ssContext;
	}

	public void LoadArmsTexture(int equipID, Action<UnityEngine.Object> callback)
	{
		AvatarContext context = new AvatarContext();
		context.Arms = equipID;
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(context.GetTextureName(AvatarContext.TextureType.Arms), callback, null, true);
	}

	/// <summary>
	/// The callback gets true when every texture was found.
	/// </summary>
	public void LoadArmsTexture(List<EquipData> arms, Action<bool> callback)
	{
		int load_count = arms.Count;
		bool found = true;
		if (load_count == 0)
		{
			callback(true);
			return;
		}
		foreach (EquipData equip in arms)
		{
			LoadArmsTexture(equip.equipID, delegate(UnityEngine.Object obj) {
				found &= (obj != null);
				if (--load_count == 0)
				{
					callback(found);
				}
			});
		}
	}

	/// <summary>
	/// Starts loading every part texture of the context that the bundles have, so they are ready
	/// when the avatar is built.
	/// </summary>
	public void ResourcePrefetch(AvatarContext context)
	{
		ResourceManager manager = SingletonMonoBehaviour<ResourceManager>.Instance;
		foreach (AvatarContext.TextureType type in Enum.GetValues(typeof(AvatarContext.TextureType)))
		{
			string name = context.GetTextureName(type);
			if (manager.Contains(name))
			{
				manager.Load(name, null, null, true);
			}
		}
	}
}
