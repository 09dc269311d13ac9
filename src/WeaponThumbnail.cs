/*
 * Shows a weapon thumbnail texture from Resources on a square plane sized by m_size. Small 128
 * textures are shared by every instance through a static reference-counted cache keyed by
 * weaponID, with each instance holding one reference recorded in m_cacheID. Large 384 textures are
 * loaded per instance into m_texture. SetWeapon clears the previous texture first, and OnDestroy
 * clears too, so each reference taken is given back.
 */
using System.Collections.Generic;
using UnityEngine;

public class WeaponThumbnail : SimplePlane
{
    class Cache
    {
        public readonly int weaponID;
        public readonly Texture2D texture;
        private int m_refNum;

        public Cache(int weaponID, Texture2D texture)
        {
            this.weaponID = weaponID;
            this.texture = texture;
        }
        public int Ref()
        {
            return m_refNum += 1;
        }
        public int Unref()
        {
            return m_refNum -= 1;
        }
        public int RefCount()
        {
            return m_refNum;
        }
    }
    /// <summary>
    /// Static, so entries outlive individual thumbnails; an entry is removed once its count drops
    /// to zero.
    /// </summary>
    static Dictionary<int, Cache> s_cache = new Dictionary<int, Cache>();

    protected enum Size
    {
        x128,
        x384,
    }
    [SerializeField]
    private Size m_size;

    /// <summary>
    /// Zero means this instance holds no cache reference.
    /// </summary>
    private int m_cacheID = 0;
    private Texture2D m_texture;

    protected override void Awake()
    {
        switch (m_size)
        {
        case Size.x128:
        default:
            m_width = m_height = 128;
            break;
        case Size.x384:
            m_width = m_height = 384;
            break;
        }
        m_cacheID = 0;
        base.Awake();
    }
    protected override void OnDestroy()
    {
        Clear();
        base.OnDestroy();
    }

    public void Clear()
    {
        this.gameObject.SetActive(false);
        // The texture is detached from the material before either kind is unloaded.
        material.mainTexture = null;
        if (m_texture)
        {
            Resources.UnloadAsset(m_texture);
            m_texture = null;
        }
        if (m_cacheID != 0)
        {
            Cache cache;
            // Two thumbnails showing weapon 3 bring the count to 2; clearing one leaves 1, and
            // clearing the second reaches 0, which unloads the texture and removes the entry.
            if (s_cache.TryGetValue(m_cacheID, out cache) && cache.Unref() <= 0)
            {
                Resources.UnloadAsset(cache.texture);
                s_cache.Remove(m_cacheID);
            }
            m_cacheID = 0;
        }
    }

    public void SetWeapon(int weaponID)
    {
        Clear();
        this.gameObject.SetActive(true);
        if (m_mesh == null)
        {
            Awake();
        }
        switch (m_size)
        {
        case Size.x128:
            Cache cache;
            if (s_cache.TryGetValue(weaponID, out cache) == false)
            {
                var image = Resources.Load(
                        string.Format("Weapon/Thumb/weapon_{0:D2}_m", weaponID),
                        typeof(Texture2D)) as Texture2D;
                cache = new Cache(weaponID, image);
                s_cache[weaponID] = cache;
            }
            cache.Ref();
            m_cacheID = weaponID;
            material.mainTexture = cache.texture;
            break;
        case Size.x384:
            m_texture = Resources.Load(
                    string.Format("Weapon/Thumb/weapon_{0:D2}_l", weaponID),
                    typeof(Texture2D)) as Texture2D;
            material.mainTexture = m_texture;
            break;
        }
    }
}
