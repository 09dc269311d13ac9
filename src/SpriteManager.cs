using UnityEngine;

/// <summary>
/// Makes Sprites from an SsSpriteContext: Create makes a new object under a parent, Attach adds
/// the sprite to an existing owner. cached keeps the loaded animations in the ResourceManager
/// cache; play starts the animation once setup is done.
/// </summary>
public static class SpriteManager
{
	public static T Create<T>(SsSpriteContext context, GameObject parent, bool cached, bool play) where T : Sprite
	{
		GameObject go = new GameObject(context.name);
		if (parent != null)
		{
			go.transform.parent = parent.transform;
			go.layer = parent.layer;
		}
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return Attach<T>(go, context, cached, play);
	}

	public static T Attach<T>(GameObject owner, SsSpriteContext context, bool cached, bool play) where T : Sprite
	{
		T sprite = owner.AddComponent<T>();
		sprite.Setup(context, cached, play);
		return sprite;
	}
}
