/*
 * Drives a layered sprite avatar: it composites separate arms, body, head and face textures (plus
 * optional back-side variants) into one shared RenderTexture sheet and swaps the layered
 * animations that draw from it. Create or Attach sets up the sprite, then the registered
 * CreateMaterial coroutine builds the sheet and material and loads every texture. ChangeContext
 * and ChangeArms reload only the parts that differ, and ChangeMot swaps the four part animations
 * plus a base animation. Each of these coroutines counts its pending async loads and waits for
 * zero before continuing. Loaded textures are cached so the sheet can be redrawn after its
 * contents are lost, and attached effects are re-parented around each motion swap.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class AvatarBase : Sprite
{
	public AvatarBase.OnAnimationLabel callAnimationLabel;
	/// <summary>
	/// Setting this starts the asynchronous ChangeContext coroutine, so the new parts appear only
	/// after their loads finish; the getter returns the internal instance.
	/// </summary>
	public AvatarContext style
	{
		get
		{
			return this.m_context;
		}
		set
		{
			this.ChangeContext(value, null);
		}
	}
	public bool isHalf { get; protected set; }
	/// <summary>
	/// Create builds a new sprite object and Attach adds one to an existing owner; both apply the
	/// same setup and register CreateMaterial so the texture sheet is built once the sprite asks
	/// for its material.
	/// </summary>
	public static AvatarBase Create(AvatarContext context, GameObject parent = null, bool ishalf = false, Action<Sprite> callback = null)
	{
		SsSpriteContext ssSpriteContext = AvatarManager.creatSsSpriteContext(context);
		AvatarBase avatarBase = SpriteManager.Create<AvatarBase>(ssSpriteContext, parent, context.Cached, true);
		avatarBase.SetContext(context);
		avatarBase.isHalf = ishalf;
		avatarBase.isOneMesh = true;
		avatarBase.SetSetupCallback(callback);
		avatarBase.AddCreateMaterial(new Sprite.CreateMaterialDelegate(avatarBase.CreateMaterial));
		return avatarBase;
	}
	public static AvatarBase Attach(AvatarContext context, GameObject owner, bool ishalf = false, Action<Sprite> callback = null)
	{
		SsSpriteContext ssSpriteContext = AvatarManager.creatSsSpriteContext(context);
		AvatarBase avatarBase = SpriteManager.Attach<AvatarBase>(owner, ssSpriteContext, context.Cached, true);
		avatarBase.SetContext(context);
		avatarBase.isHalf = ishalf;
		avatarBase.isOneMesh = true;
		avatarBase.SetSetupCallback(callback);
		avatarBase.AddCreateMaterial(new Sprite.CreateMaterialDelegate(avatarBase.CreateMaterial));
		return avatarBase;
	}
	protected override void Awake()
	{
		base.Awake();
		this.m_cacheTexture = new Dictionary<AvatarContext.TextureType, Texture2D>();
	}
	protected override void OnDestroy()
	{
		base.OnDestroy();
		foreach (KeyValuePair<AvatarContext.TextureType, Texture2D> keyValuePair in this.m_cacheTexture)
		{
			UnityEngine.Resources.UnloadAsset(keyValuePair.Value);
		}
		this.m_isDestroyed = true;
		if (this.m_textureSheet != null)
		{
			this.m_textureSheet.Release();
			UnityEngine.Object.Destroy(this.m_textureSheet);
			this.m_textureSheet = null;
		}
		if (Spr._pack_mat != null)
		{
			UnityEngine.Object.Destroy(Spr._pack_mat);
			Spr._pack_mat = null;
		}
	}
	/// <summary>
	/// The first call creates the avatar's own AvatarContext from the argument; later calls CopyTo
	/// into that same instance. It also resets the state flags, leaving the avatar disabled until
	/// Init runs.
	/// </summary>
	public void SetContext(AvatarContext context)
	{
		if (this.m_context == null)
		{
			this.m_context = new AvatarContext(context);
		}
		else
		{
			context.CopyTo(this.m_context);
		}
		this.m_is_arms_change = false;
		this.m_is_enable = false;
		this.m_depthEnable = true;
		this._updateFunc = new Sprite.UpdateFunc(this.updateFunc);
	}
	/// <summary>
	/// m_is_enable gates part lookups, user-data callbacks and the reload work in CoChangeContext.
	/// </summary>
	protected override void Init()
	{
		this.m_is_enable = true;
	}
	private void OnApplicationPause(bool pause)
	{
		this.RebuildTexture();
	}
	/// <summary>
	/// Keys that parse as numbers are treated as animation frames, and every callback whose frame
	/// has been reached fires. Fired indices are removed in reverse so earlier removals do not
	/// shift later ones. For example, with keys "5" and "12" at frame 8, only index 0 fires and is
	/// removed.
	/// </summary>
	private void updateFunc()
	{
		if (this.m_updateCallbacks != null)
		{
			float f = Spr.GetAnimFrame(0);
			List<int> fired = new List<int>();
			int callbackIndex = 0;
			foreach (KeyValuePair<string, Action> item in this.m_updateCallbacks)
			{
				float frame;
				if (float.TryParse(item.Key, out frame) && f >= frame)
				{
					item.Value();
					fired.Add(callbackIndex);
				}
				callbackIndex++;
			}
			fired.Reverse();
			foreach (int index in fired)
			{
				this.m_updateCallbacks.RemoveAt(index);
			}
		}
	}
	/// <summary>
	/// Each frame, a lost sheet is rebuilt and attached effects have their local rotation reset so
	/// they do not inherit the parent's rotation.
	/// </summary>
	private void LateUpdate()
	{
		this.RebuildTexture();
		foreach (AvatarBase.AvatarHookEffect avatarHookEffect in this.m_effects)
		{
			if (avatarHookEffect.ef_obj != null)
			{
				avatarHookEffect.ef_obj.transform.localRotation = Quaternion.identity;
			}
		}
	}
	public bool depthTest
	{
		get
		{
			return this.m_depthEnable;
		}
		set
		{
			// The shader property is written only on an actual change; the material must already
			// exist, so this depends on CoCreateMaterial having run.
			if (this.m_depthEnable != value)
			{
				Spr._pack_mat.SetInt(AvatarBase.s_propertyID_ZTest, value ? 4 : 8);
				this.m_depthEnable = value;
			}
		}
	}
	public Vector3 bodyPosition
	{
		get
		{
			return this.GetPartsPosition("waist");
		}
	}
	public Vector3 armsPosition
	{
		get
		{
			return this.GetPartsPosition("weapon_hook");
		}
	}
	public Vector3 headPosition
	{
		get
		{
			return this.GetPartsPosition("head_hook");
		}
	}
	public Vector3 facePosition
	{
		get
		{
			return this.GetPartsPosition("face_hook");
		}
	}
	public Transform bodyTransform
	{
		get
		{
			return this.GetPartsTransform("waist");
		}
	}
	public Transform armsTransform
	{
		get
		{
			return this.GetPartsTransform("weapon_hook");
		}
	}
	public Transform headTransform
	{
		get
		{
			return this.GetPartsTransform("head_hook");
		}
	}
	public Transform faceTransform
	{
		get
		{
			return this.GetPartsTransform("face_hook");
		}
	}
	/// <summary>
	/// Falls back to the avatar's own transform when it is not yet enabled or the named part is
	/// absent, so the position properties never return null.
	/// </summary>
	private Transform GetPartsTransform(string name)
	{
		if (this.m_is_enable && Spr != null)
		{
			SsPart part = Spr.GetPart(name, 0);
			if (part != null)
			{
				return part.CreateTransform();
			}
		}
		return this.m_transform;
	}
	private Vector3 GetPartsPosition(string name)
	{
		return this.GetPartsTransform(name).localPosition;
	}
	/// <summary>
	/// The frame is rounded to a whole-number string, e.g. 12.6 becomes "13", which updateFunc
	/// later parses back.
	/// </summary>
	public void AddUpdateCallBack(float frame, Action callback)
	{
		this.AddUpdateCallBack(frame.ToString("0"), callback);
	}
	public void AddUpdateCallBack(string label, Action callback)
	{
		if (this.m_updateCallbacks == null)
		{
			this.m_updateCallbacks = new List<KeyValuePair<string, Action>>();
		}
		this.m_updateCallbacks.Add(new KeyValuePair<string, Action>(label, callback));
	}
	/// <summary>
	/// Runs for user-data keys on every part; only the first callback whose key equals the key's
	/// string fires and is removed, and callAnimationLabel receives the same string.
	/// </summary>
	private void OnUserDataKey(SsPart part, SsAttrValueInterface val)
	{
		SsUserDataKeyValue ukv = val as SsUserDataKeyValue;
		if (!this.m_is_enable)
		{
			return;
		}
		if (this.m_updateCallbacks != null)
		{
			int num = this.m_updateCallbacks.FindIndex((KeyValuePair<string, Action> c) => c.Key == ukv.String);
			if (num >= 0)
			{
				this.m_updateCallbacks[num].Value.Invoke();
				this.m_updateCallbacks.RemoveAt(num);
			}
		}
		if (this.callAnimationLabel != null)
		{
			this.callAnimationLabel.Invoke(ukv.String, this);
		}
	}
	public void ChangeContext(AvatarContext context, Action callback = null)
	{
		base.StartCoroutine(this.CoChangeContext(context, callback));
	}
	/// <summary>
	/// Only fields that differ from the current context are copied and reloaded; back-side textures
	/// load only when the current context has BackSide set. load_count rises once per started load
	/// and falls in each completion, so the wait loop ends only after every load has reported back.
	/// </summary>
	private IEnumerator CoChangeContext(AvatarContext context, Action callback = null)
	{
		if (this.m_is_enable)
		{
			int load_count = 0;
			if (this.m_context.Arms != context.Arms)
			{
				load_count++;
				this.m_context.Arms = context.Arms;
				this.LoadTexture(context, AvatarContext.TextureType.Arms, delegate()
				{
					load_count--;
				});
			}
			if (this.m_context.Body != context.Body)
			{
				this.m_context.Body = context.Body;
				load_count++;
				this.LoadTexture(context, AvatarContext.TextureType.Body, delegate()
				{
					load_count--;
				});
				if (this.m_context.BackSide)
				{
					load_count++;
					this.LoadTexture(context, AvatarContext.TextureType.BackBody, delegate()
					{
						load_count--;
					});
				}
			}
			if (this.m_context.Head != context.Head)
			{
				this.m_context.Head = context.Head;
				load_count++;
				this.LoadTexture(context, AvatarContext.TextureType.Head, delegate()
				{
					load_count--;
				});
				if (this.m_context.BackSide)
				{
					load_count++;
					this.LoadTexture(context, AvatarContext.TextureType.BackHead, delegate()
					{
						load_count--;
					});
				}
			}
			if (this.m_context.Face != context.Face)
			{
				this.m_context.Face = context.Face;
				load_count++;
				this.LoadTexture(context, AvatarContext.TextureType.Face, delegate()
				{
					load_count--;
				});
				if (this.m_context.BackSide)
				{
					load_count++;
					this.LoadTexture(context, AvatarContext.TextureType.BackFace, delegate()
					{
						load_count--;
					});
				}
			}
			// Motion identity packs three values, e.g. motion 7, arms type 2, body type 11 gives
			// 70211; a change to any of them requires a new motion.
			int motionType = (int)context.MotionId * 10000 + context.ArmsType * 100 + context.BodyType;
			if (motionType != this.m_prevMotionType)
			{
				this.m_context.ArmsType = context.ArmsType;
				this.m_context.BodyType = context.BodyType;
				this.m_context.MotionId = context.MotionId;
				load_count++;
				Action endPlay = delegate()
				{
					load_count--;
				};
				// endPlay is passed in the setPlay position with this as owner, so the counter
				// drops once the new motion is set up rather than when it finishes playing.
				base.StartCoroutine(this.CoChangeMot(context.MotionId, this, endPlay, null));
			}
			while (load_count != 0)
			{
				yield return null;
			}
		}
		// The callback runs even when the avatar is not enabled and nothing was reloaded.
		if (callback != null)
		{
			callback();
		}
		yield break;
	}
	/// <summary>
	/// When the named texture is missing, the front types fall back to a placeholder, and the body
	/// fallback also forces BodyType to 11; back-side types keep their original name. Any earlier
	/// cached texture of the same type is unloaded before being replaced, then the new one is drawn
	/// into the sheet.
	/// </summary>
	private void LoadTexture(AvatarContext context, AvatarContext.TextureType textureType, Action callback)
	{
		string text = context.GetTextureName(textureType);
		if (!SingletonMonoBehaviour<ResourceManager>.Instance.Contains(text))
		{
			switch (textureType)
			{
			case AvatarContext.TextureType.Face:
				text = "tex_noimage_face_f";
				break;
			case AvatarContext.TextureType.Arms:
				text = "tex_noimage_arms";
				break;
			case AvatarContext.TextureType.Head:
				text = "tex_noimage_head_f";
				break;
			case AvatarContext.TextureType.Body:
				text = "tex_noimage_body_f";
				context.BodyType = 11;
				break;
			}
		}
		SingletonMonoBehaviour<ResourceManager>.Instance.Load(text, delegate(UnityEngine.Object texture)
		{
			if (this.m_cacheTexture.ContainsKey(textureType))
			{
				UnityEngine.Resources.UnloadAsset(this.m_cacheTexture[textureType]);
				this.m_cacheTexture[textureType] = (texture as Texture2D);
			}
			else
			{
				this.m_cacheTexture.Add(textureType, texture as Texture2D);
			}
			this.OnLoadTexture(textureType, texture as Texture2D);
			callback();
		}, null, true);
	}
	/// <summary>
	/// Each type is drawn at a fixed offset that matches its region in CoCreateMaterial, and every
	/// value is halved for half-size sheets. For example, Head at (0,512) with a 256-pixel texture
	/// lands at (0,256) with size 128 when isHalf is set.
	/// </summary>
	private void OnLoadTexture(AvatarContext.TextureType textureType, Texture2D texture)
	{
		if (texture == null)
		{
			return;
		}
		int div = (!this.isHalf) ? 1 : 2;
		Rect rectangle = new Rect(0f, 0f, (float)texture.width, (float)texture.height);
		switch (textureType)
		{
		case AvatarContext.TextureType.BackFace:
			rectangle.x = 128f;
			rectangle.y = 768f;
			break;
		case AvatarContext.TextureType.Face:
			rectangle.x = 0f;
			rectangle.y = 768f;
			break;
		case AvatarContext.TextureType.Arms:
			rectangle.x = 512f;
			rectangle.y = 512f;
			break;
		case AvatarContext.TextureType.BackHead:
			rectangle.x = 256f;
			rectangle.y = 512f;
			break;
		case AvatarContext.TextureType.Head:
			rectangle.x = 0f;
			rectangle.y = 512f;
			break;
		case AvatarContext.TextureType.BackBody:
			rectangle.x = 512f;
			rectangle.y = 0f;
			break;
		case AvatarContext.TextureType.Body:
			rectangle.x = 0f;
			rectangle.y = 0f;
			break;
		}
		TextureSheetCamera.ShotThumb(this.m_textureSheet, (int)rectangle.x / div, (int)rectangle.y / div, (int)rectangle.width / div, (int)rectangle.height / div, texture, this, delegate(Texture t)
		{
			Resources.UnloadAsset(texture);
		});
	}
	/// <summary>
	/// A RenderTexture can lose its contents (IsCreated returns false); when that happens the sheet
	/// is recreated and every cached texture is redrawn into it.
	/// </summary>
	private void RebuildTexture()
	{
		if (this.m_textureSheet != null && !this.m_textureSheet.IsCreated())
		{
			this.m_textureSheet.Create();
			foreach (KeyValuePair<AvatarContext.TextureType, Texture2D> keyValuePair in this.m_cacheTexture)
			{
				this.OnLoadTexture(keyValuePair.Key, keyValuePair.Value);
			}
		}
	}
	public void ChangeMot(AvatarDefine.MotionId motionId, object owner = null, Action setPlay = null, Action endPlay = null)
	{
		// Does nothing on an inactive or destroyed avatar, so the setPlay and endPlay callbacks
		// never run in that case.
		if (base.gameObject.activeSelf && !this.m_isDestroyed)
		{
			base.StartCoroutine(this.CoChangeMot(motionId, owner, setPlay, endPlay));
		}
	}
	private IEnumerator CoChangeMot(AvatarDefine.MotionId motionId, object owner = null, Action setPlay = null, Action endPlay = null)
	{
		// When the avatar is not enabled, this waits only a single frame before continuing.
		if (!this.m_is_enable)
		{
			yield return null;
		}
		// Motion swaps are serialized through m_is_motion_change; ClearChangeFlag can release a
		// stuck flag.
		while (this.m_is_motion_change)
		{
			yield return null;
		}
		// A pending finish handler gets one more frame, then is invoked and cleared, so the
		// previous motion's end callbacks fire before it is replaced.
		if (Spr.AnimationFinished != null)
		{
			yield return null;
		}
		if (Spr.AnimationFinished != null)
		{
			Spr.AnimationFinished(Spr);
			Spr.AnimationFinished = null;
		}
		int motionType = (int)motionId * 10000 + this.m_context.ArmsType * 100 + this.m_context.BodyType;
		// When the packed motion is unchanged, the current animation restarts without any reload,
		// and the callbacks are wired the same way as after a full swap.
		if (this.m_prevMotionType == motionType)
		{
			Spr.ResetAnimationStatus();
			Spr.Play();
			if (owner != null)
			{
				if (setPlay != null)
				{
					setPlay();
				}
				if (endPlay != null)
				{
					Spr.AnimationFinished += delegate(SsSprite ob)
					{
						if (owner != null)
						{
							endPlay();
						}
					};
				}
			}
			yield break;
		}
		this.m_prevMotionType = motionType;
		this.m_context.MotionId = motionId;
		AvatarMotionData.Data motion = SingletonMonoBehaviour<AvatarManager>.Instance.motionData.Find(this.m_context.MotionId);
		// On a missing motion the callbacks still run, so callers waiting on them are not left
		// hanging; m_prevMotionType has already been updated at this point.
		if (motion == null)
		{
			Debug.LogWarning("motion not found = " + this.m_context.MotionId);
			if (owner != null)
			{
				if (setPlay != null)
				{
					setPlay();
				}
				if (endPlay != null)
				{
					endPlay();
				}
			}
			yield break;
		}
		this.m_is_motion_change = true;
		string body_mot = motion.body_mot;
		string head_mot = motion.head_mot;
		string arms_mot = motion.arms_mot;
		string face_mot = motion.face_mot;
		Spr.UseBank = ((!motion.backflip) ? 0 : 1);
		Transform sceneRoot = SceneManager.sceneObject.transform;
		// Entries whose effect object is gone are pruned, and the survivors are moved to the scene
		// root so that swapping part animations does not disturb them; they are reattached after
		// the load.
		this.m_effects.RemoveAll((AvatarBase.AvatarHookEffect s) => s.ef_obj == null);
		foreach (AvatarBase.AvatarHookEffect effect in this.m_effects)
		{
			effect.ef_obj.transform.parent = sceneRoot;
		}
		Spr.AnimationFinished = null;
		Spr.Pause();
		int load_count = 0;
		load_count++;
		// The four part animations load into layers 3 to 0 (arms, head, face, body), plus the base
		// animation chosen by backflip and BodyType.
		this.ChangeAnime(this.m_context.GetAnimationName(AvatarContext.Category.Arms, arms_mot), 3, delegate()
		{
			load_count--;
		});
		load_count++;
		this.ChangeAnime(this.m_context.GetAnimationName(AvatarContext.Category.Head, head_mot), 2, delegate()
		{
			load_count--;
		});
		load_count++;
		this.ChangeAnime(this.m_context.GetAnimationName(AvatarContext.Category.Face, face_mot), 1, delegate()
		{
			load_count--;
		});
		load_count++;
		this.ChangeAnime(this.m_context.GetAnimationName(AvatarContext.Category.Body, body_mot), 0, delegate()
		{
			load_count--;
		});
		load_count++;
		this.ChangeBase(this.m_context.GetBaseAnimationName(motion.backflip, this.m_context.BodyType), delegate()
		{
			load_count--;
		});
		while (load_count != 0)
		{
			yield return null;
		}
		Spr.ApplyEntryAnimation();
		// 1 plays once and 0 loops.
		Spr.PlayCount = ((!motion.playloop) ? 1 : 0);
		// Layers 0 to 3 are the four part layers loaded above; their parts are subscribed after
		// the swap so that user-data keys reach OnUserDataKey.
		for (int i = 0; i < 4; i++)
		{
			foreach (SsPart ssPart in Spr.GetParts(i))
			{
				ssPart.OnUserDataKey += this.OnUserDataKey;
			}
		}
		foreach (AvatarBase.AvatarHookEffect avatarHookEffect in this.m_effects)
		{
			this.AttachEffect(avatarHookEffect.ef_obj, avatarHookEffect.hookId);
		}
		if (owner != null)
		{
			if (setPlay != null)
			{
				setPlay();
			}
			if (endPlay != null)
			{
				Spr.AnimationFinished += delegate(SsSprite ob)
				{
					if (owner != null)
					{
						endPlay();
					}
				};
			}
		}
		this.m_is_motion_change = false;
		yield break;
	}
	public void ChangeArms(int equipID, int armsType, bool motion = false, Action callback = null)
	{
		base.StartCoroutine(this.CoChangeArms(equipID, armsType, motion, callback));
	}
	/// <summary>
	/// Arms changes are serialized by m_is_arms_change, and every branch of the load callback
	/// clears it. With motion set, the new texture and the effect are applied only after
	/// battle_change_1 finishes, and the callback waits for that effect to finish; if the effect is
	/// skipped, AttachEffect calls it at once with null.
	/// </summary>
	private IEnumerator CoChangeArms(int equipID, int arms_type, bool motion, Action callback = null)
	{
		if (!this.m_is_enable)
		{
			yield return null;
		}
		while (this.m_is_arms_change)
		{
			yield return null;
		}
		this.m_is_arms_change = true;
		SingletonMonoBehaviour<AvatarManager>.Instance.LoadArmsTexture(equipID, delegate(UnityEngine.Object obj)
		{
			if (obj != null)
			{
				this.m_context.Arms = equipID;
				if (motion)
				{
					Action endPlay = delegate()
					{
						this.m_context.ArmsType = arms_type;
						this.OnLoadTexture(AvatarContext.TextureType.Arms, obj as Texture2D);
						this.AttachEffect(BATTLE_BOMB_EFFECT.ARMS_CHANGE, false, AvatarDefine.HookId.origin, delegate(GameObject eo)
						{
							if (callback != null)
							{
								callback();
							}
							this.m_is_arms_change = false;
						});
					};
					this.ChangeMot(AvatarDefine.MotionId.battle_change_1, this, null, endPlay);
				}
				else
				{
					this.m_context.ArmsType = arms_type;
					this.OnLoadTexture(AvatarContext.TextureType.Arms, obj as Texture2D);
					this.AttachEffect(BATTLE_BOMB_EFFECT.ARMS_CHANGE, false, AvatarDefine.HookId.origin, null);
					if (callback != null)
					{
						callback();
					}
					this.m_is_arms_change = false;
				}
			}
			else
			{
				if (callback != null)
				{
					callback();
				}
				this.m_is_arms_change = false;
			}
		});
		yield break;
	}
	/// <summary>
	/// Effects follow the avatar's transform, or the scene root once the avatar is destroyed; the
	/// body hook uses the "ef_null_1" part when it exists.
	/// </summary>
	private BattleEffect AttachEffect(GameObject effect, AvatarDefine.HookId hookId = AvatarDefine.HookId.origin)
	{
		effect.transform.parent = this.m_transform;
		if (this.m_isDestroyed)
		{
			effect.transform.parent = SceneManager.sceneObject.transform;
		}
		if (hookId == AvatarDefine.HookId.body)
		{
			SsPart part = Spr.GetPart("ef_null_1", 0);
			if (part != null)
			{
				effect.transform.parent = part.CreateTransform();
			}
		}
		return effect.GetComponent<BattleEffect>();
	}
	/// <summary>
	/// At most one entry per effect kind is kept, and nothing is created at low graphic levels; in
	/// both cases the callback receives null. The completion delegate drops the entry before
	/// forwarding the callback.
	/// </summary>
	public BattleEffect AttachEffect(BATTLE_BOMB_EFFECT effect, bool loop = false, AvatarDefine.HookId hookId = AvatarDefine.HookId.origin, Action<GameObject> callback = null)
	{
		if (this.m_effects.FirstOrDefault((AvatarBase.AvatarHookEffect p) => p.effect == effect) != null || Work.option.graphicLevel <= DRAW_LEVEL.GetDrawLevelParam(DrawLevel.LOW))
		{
			if (callback != null)
			{
				callback(null);
			}
			return null;
		}
		GameObject gameObject = BattleEffect.Create(effect, this._pos, this._scl, Quaternion.identity, (!loop) ? 1 : 0, true, delegate(GameObject ef_spr)
		{
			AvatarBase.AvatarHookEffect avatarHookEffect = this.m_effects.FirstOrDefault((AvatarBase.AvatarHookEffect p) => p.ef_obj == ef_spr);
			if (avatarHookEffect != null)
			{
				this.m_effects.Remove(avatarHookEffect);
			}
			if (callback != null)
			{
				callback(ef_spr);
			}
		});
		// DestroyImmediate removes the billboard component at once, before the effect is parented
		// to the avatar.
		UnityEngine.Object.DestroyImmediate(gameObject.GetComponent<BattleBillboard>());
		AvatarBase.AvatarHookEffect item = new AvatarBase.AvatarHookEffect
		{
			effect = effect,
			hookId = hookId,
			ef_obj = gameObject
		};
		this.m_effects.Add(item);
		return this.AttachEffect(gameObject, hookId);
	}
	/// <summary>
	/// Only the first matching entry's object is destroyed; the entry itself leaves m_effects
	/// through the completion delegate or the prune in CoChangeMot.
	/// </summary>
	public void RemoveEffect(BATTLE_BOMB_EFFECT effect)
	{
		AvatarBase.AvatarHookEffect avatarHookEffect = this.m_effects.FirstOrDefault((AvatarBase.AvatarHookEffect p) => p.effect == effect);
		if (avatarHookEffect != null)
		{
			UnityEngine.Object.Destroy(avatarHookEffect.ef_obj);
		}
	}
	public void RemoveEffect(BattleEffect effect)
	{
		UnityEngine.Object.Destroy(effect);
	}
	public void SetColor(Color color)
	{
		Spr._pack_mat.SetColor(AvatarBase.s_propertyID_Color, color);
	}
	public void ClearChangeFlag()
	{
		this.m_is_arms_change = false;
		this.m_is_motion_change = false;
	}
	public void CreateMaterial(Action callback)
	{
		base.StartCoroutine(this.CoCreateMaterial(callback));
	}
	/// <summary>
	/// The sheet is 1024 square, or 512 when half-size. The regions are body (0,0,512), face
	/// (0,768,128), head (0,512,256), arms (512,512,512), back body (512,0,512), back face
	/// (128,768,128), back head (256,512,256) and arms again; all are halved when half-size. A
	/// shared material then samples the sheet.
	/// </summary>
	public IEnumerator CoCreateMaterial(Action callback = null)
	{
		int div = this.isHalf ? 2 : 1;
		this.m_textureSheet = new RenderTexture(1024 / div, 1024 / div, 0, RenderTextureFormat.ARGB32);
		this.m_textureSheet.generateMips = false;
		this.m_textureSheet.useMipMap = false;
		this.m_textureSheet.antiAliasing = 1;
		this.m_textureSheet.anisoLevel = 0;
		List<SsTexData> tex_dat = new List<SsTexData>();
		tex_dat.Add(new SsTexData(0 / div, 0 / div, 512 / div, 512 / div));
		tex_dat.Add(new SsTexData(0 / div, 768 / div, 128 / div, 128 / div));
		tex_dat.Add(new SsTexData(0 / div, 512 / div, 256 / div, 256 / div));
		tex_dat.Add(new SsTexData(512 / div, 512 / div, 512 / div, 512 / div));
		tex_dat.Add(new SsTexData(512 / div, 0 / div, 512 / div, 512 / div));
		tex_dat.Add(new SsTexData(128 / div, 768 / div, 128 / div, 128 / div));
		tex_dat.Add(new SsTexData(256 / div, 512 / div, 256 / div, 256 / div));
		tex_dat.Add(new SsTexData(512 / div, 512 / div, 512 / div, 512 / div));
		Spr.texData = tex_dat.ToArray();
		Spr.baseTexSize = this.m_textureSheet.width;
		Spr._pack_mat = new Material(Shader.Find("SsAvatar/SsAvatarNormal"));
		Spr._pack_mat.mainTexture = this.m_textureSheet;
		// Seeding m_prevMotionType with the initial context means a first ChangeMot to the same
		// motion only restarts playback.
		this.m_prevMotionType = (int)this.m_context.MotionId * 10000 + this.m_context.ArmsType * 100 + this.m_context.BodyType;
		int load_count = 0;
		load_count++;
		this.LoadTexture(this.m_context, AvatarContext.TextureType.Arms, delegate()
		{
			load_count--;
		});
		load_count++;
		this.LoadTexture(this.m_context, AvatarContext.TextureType.Body, delegate()
		{
			load_count--;
		});
		load_count++;
		this.LoadTexture(this.m_context, AvatarContext.TextureType.Face, delegate()
		{
			load_count--;
		});
		load_count++;
		this.LoadTexture(this.m_context, AvatarContext.TextureType.Head, delegate()
		{
			load_count--;
		});
		if (this.m_context.BackSide)
		{
			load_count++;
			this.LoadTexture(this.m_context, AvatarContext.TextureType.BackBody, delegate()
			{
				load_count--;
			});
			load_count++;
			this.LoadTexture(this.m_context, AvatarContext.TextureType.BackFace, delegate()
			{
				load_count--;
			});
			load_count++;
			this.LoadTexture(this.m_context, AvatarContext.TextureType.BackHead, delegate()
			{
				load_count--;
			});
		}
		while (load_count != 0)
		{
			yield return null;
		}
		// One extra frame passes after all loads finish before the callback runs.
		yield return null;
		if (callback != null)
		{
			callback();
		}
		yield break;
	}
	[SerializeField]
	private AvatarContext m_context;
	private bool m_is_arms_change;
	private bool m_is_motion_change;
	private bool m_is_enable;
	/// <summary>
	/// Packed value MotionId*10000 + ArmsType*100 + BodyType of the motion currently loaded.
	/// </summary>
	private int m_prevMotionType;
	private RenderTexture m_textureSheet;
	/// <summary>
	/// Holds the last texture loaded for each type, used by RebuildTexture and unloaded in
	/// OnDestroy.
	/// </summary>
	private Dictionary<AvatarContext.TextureType, Texture2D> m_cacheTexture;
	/// <summary>
	/// Keys are either frame numbers, fired by updateFunc, or animation labels, fired by
	/// OnUserDataKey.
	/// </summary>
	private List<KeyValuePair<string, Action>> m_updateCallbacks;
	[SerializeField]
	private bool m_depthEnable;
	private bool m_isDestroyed;
	private static int s_propertyID_Color = Shader.PropertyToID("_Color");
	private static int s_propertyID_ZTest = Shader.PropertyToID("_ZTest");
	private List<AvatarBase.AvatarHookEffect> m_effects = new List<AvatarBase.AvatarHookEffect>();
	public delegate void OnAnimationLabel(string label, Sprite sprite);
	/// <summary>
	/// Records the effect kind, hook and spawned object, so effects can be deduplicated, detached
	/// and reattached around motion swaps.
	/// </summary>
	private class AvatarHookEffect
	{
		public BATTLE_BOMB_EFFECT effect;
		public AvatarDefine.HookId hookId;
		public GameObject ef_obj;
	}
}
