/*
 * Shows a weapon description layout. It loads the logo and description textures for the weapon ID,
 * then loads the LWF layout, answering its requests for "weapon_perform_1" and "weapon_perform_4"
 * with those two textures. A missing texture makes the object destroy itself, and the layout's
 * "end" event destroys it as well. During play both textures are unloaded on destroy, and the
 * unloader hook leaves them alone so the layout does not release them first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class WeaponDescription : MonoBehaviour
{
	[SerializeField]
	private LWFObjectEx m_layout = null;

	[SerializeField]
	private int m_weaponID = 0;

	private Texture2D m_texture1 = null;
	private Texture2D m_texture2 = null;

	public static WeaponDescription Create(int weaponID)
	{
		GameObject prefab = PrefabCache.Load("Battle/WeaponDescription");
		WeaponDescription instance = Utility.Instantiate<WeaponDescription>(prefab);
		instance.m_weaponID = weaponID;

		return instance;
	}

	void Start()
	{
		StartCoroutine(CoLoadWeaponDescription(m_weaponID));
	}

	void OnDestroy()
	{
		if (Application.isPlaying)
		{
			if (m_texture1)
			{
				Resources.UnloadAsset(m_texture1);
			}
			if (m_texture2)
			{
				Resources.UnloadAsset(m_texture2);
			}
		}
	}

	Texture2D LoadLogo(int weaponID)
	{
		// The same ID is padded two ways: weaponID 7 gives "Weapon/0007/Logo/weapon_logo_07".
		string assetPath = string.Format("Weapon/{0:D4}/Logo/weapon_logo_{0:D2}", weaponID);

		return ResourceManager.Instance.LoadSync<Texture2D>(assetPath);
	}

	Texture2D LoadDescription(int weaponID)
	{
		string assetPath = string.Format("Weapon/{0:D4}/Logo/weapon_descript_{0:D2}", weaponID);

		return ResourceManager.Instance.LoadSync<Texture2D>(assetPath);
	}

	IEnumerator CoLoadWeaponDescription(int weaponID)
	{
		string assetPath = string.Format("Weapon/{0:D4}/Logo/weapon_logo_{0:D2}", weaponID);

		// The description load sits inside the logo callback, so it starts only after the logo
		// arrives, and the layout loads only after both have arrived.
		ResourceManager.Instance.Load(assetPath, (logo_obj) =>
		{
			m_texture1 = logo_obj as Texture2D;
			if (m_texture1 == null)
			{
				Debug.LogWarning("WeaponID not found.");

				// 武器画像がなければ破棄する.
				Destroy(this.gameObject);
				return;
			}

			assetPath = string.Format("Weapon/{0:D4}/Logo/weapon_descript_{0:D2}", weaponID);
			ResourceManager.Instance.Load(assetPath, (desc_obj) =>
			{
				m_texture2 = desc_obj as Texture2D;
				if (m_texture2 == null)
				{
					Debug.LogWarning("WeaponID not found.");

					// 武器画像がなければ破棄する.
					Destroy(this.gameObject);
					return;
				}

				// The two hooks route texture loading and unloading through this component.
				m_layout.Load(m_layout.lwfName, string.Empty, string.Empty, 0, 1F, 0, null, true, false,
							  null, null, null, null,
							  TextureLoader, TextureUnloader);

				m_layout.SetEventHandler("end", (LWF.Movie m, LWF.Button b) =>
				{
					// 武器説明が表示されたら自分を破棄する.
					// レイアウトに設定したイベントで実行される.
					Destroy(this.gameObject);
				});
			});
		});

		if (m_texture1 == null || m_texture2 == null)
		{
			yield return null;
		}
	}

	Texture2D TextureLoader(string filename)
	{
		switch (filename)
		{
		case "weapon_perform_1":
			return m_texture1;

		case "weapon_perform_4":
			return m_texture2;

		default:
			// Other files go to the shared LWF resource manager when it exists; otherwise the
			// result is null.
			if (LWFResourceManager.Instance)
			{
				return LWFResourceManager.Instance.TextureLoader(filename);
			}
			return null;
		}
	}

	void TextureUnloader(Texture2D texture)
	{
		if (m_texture1 == texture || m_texture2 == texture)
		{
			return; // 武器説明のテクスチャは自分が読んだものなので開放しない.
		}
		if (LWFResourceManager.Instance)
		{
			LWFResourceManager.Instance.TextureUnloader(texture);
		}
	}
}
