using System;

/// <summary>
/// What an avatar looks like: the part of each slot (the fields of AvatarStyle), the motion, and
/// whether the back side is drawn. The names of its textures and animations come from these.
/// </summary>
[Serializable]
public class AvatarContext
{
	/// <summary>
	/// Part layers; the value is the SsSprite bank of the part (arms 3, head 2, face 1, body 0).
	/// </summary>
	public enum Category { Body, Face, Head, Arms }
	/// <summary>
	/// Slots of the avatar's texture sheet, in the order of its regions (AvatarBase.CoCreateMaterial).
	/// </summary>
	public enum TextureType { Body, Face, Head, Arms, BackBody, BackFace, BackHead }

	public int Arms;
	public int ArmsType;
	public int Head;
	public int Body;
	public int BodyType;
	public int Face;
	public AvatarDefine.MotionId MotionId;
	public bool BackSide;
	public bool Cached;
	public string Name;

	// TextureType order; the id is the part of the same slot.
	private static readonly string[] kTextureNames = { "tex_{0}_body_f", "tex_{0}_face_f", "tex_{0}_head_f", "tex_{0}_arms", "tex_{0}_body_b", "tex_{0}_face_b", "tex_{0}_head_b" };

	public AvatarContext() {}
	public AvatarContext(AvatarContext src)
	{
		src.CopyTo(this);
	}

	/// <summary>
	/// Clears the parts only; motion, back side and name stay as their owner set them.
	/// </summary>
	public virtual void Clear()
	{
		Arms = ArmsType = Head = Body = BodyType = Face = 0;
	}

	public virtual void Import(CommandResult param)
	{
		// Missing keys reset the part to 0, as EquipStyle does with the serials.
		Arms = param.GetInt("hand", 0);
		ArmsType = param.GetInt("arms_type", 0);
		Head = param.GetInt("head", 0);
		Body = param.GetInt("body", 0);
		BodyType = param.GetInt("body_type", 0);
		Face = param.GetInt("face", 0);
	}

	public void CopyTo(AvatarContext dst)
	{
		dst.Arms = Arms;
		dst.ArmsType = ArmsType;
		dst.Head = Head;
		dst.Body = Body;
		dst.BodyType = BodyType;
		dst.Face = Face;
		dst.MotionId = MotionId;
		dst.BackSide = BackSide;
		dst.Cached = Cached;
		dst.Name = Name;
	}

	/// <summary>
	/// No part set at all.
	/// </summary>
	public bool isEmpty { get { return Arms == 0 && Head == 0 && Body == 0 && Face == 0; } }

	/// <summary>
	/// Animation of a part layer for a motion: arms animations differ by arms type, the others by
	/// body type, e.g. "avatar_arms_02_battle_idle".
	/// </summary>
	public string GetAnimationName(Category category, string motion)
	{
		int type = (category == Category.Arms) ? ArmsType : BodyType;
		return string.Format("avatar_{0}_{1:00}_{2}", category.ToString().ToLower(), type, motion);
	}

	/// <summary>
	/// Base (skeleton) animation of a body type, front or back ("_f" / "_b" as the textures).
	/// </summary>
	public string GetBaseAnimationName(bool backflip, int bodyType)
	{
		return string.Format("avatar_base_{0:00}_{1}", bodyType, backflip ? "b" : "f");
	}

	/// <summary>
	/// e.g. "tex_1001_face_f"; AvatarBase falls back to "tex_noimage_..." when it is not found.
	/// </summary>
	public string GetTextureName(TextureType type)
	{
		int[] ids = { Body, Face, Head, Arms, Body, Face, Head };
		return string.Format(kTextureNames[(int)type], ids[(int)type]);
	}
}
