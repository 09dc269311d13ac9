/*
 * Maps a sound-effect ID to a sound name and plays it through the SoundManager singleton. Stone
 * and Door have fixed names, Light depends on the serialized rarity, and FireFlower steps through
 * m_kitaiArr. FireFlower plays only when the object at the current step is active.
 */
using UnityEngine;

public class AnimationEventHandler : MonoBehaviour
{
    public enum SeID
    {
        Stone,
        Door,
        FireFlower,
        Light,
    }

    public enum Rarity
    {
        N,
        R,
        SR,
        Daily,
    }

    [SerializeField]
    private Rarity m_rarity;
    [SerializeField]
    private GameObject[] m_kitaiArr;

    /// <summary>
    /// Counts FireFlower requests and only ever increases, so the third FireFlower call checks
    /// m_kitaiArr[2].
    /// </summary>
    private int m_FireFlowerIndex = 0;

    public void PlaySe(SeID seID)
    {
        string seName = string.Empty;

        switch(seID)
        {
            case SeID.Stone:
                seName = "se_gacha_01_stone";
                break;
            case SeID.Door:
                seName = "se_gacha_02_door";
                break;
            case SeID.FireFlower:
                seName = GetFireFlowerSeName();
                break;
            case SeID.Light:
                seName = GetLightSeName();
                break;
        }

        // An empty name plays nothing. It comes from a skipped firework, a rarity without a match
        // or an unlisted ID.
        if (!string.IsNullOrEmpty(seName))
        {
            SoundManager sound = SingletonMonoBehaviour<SoundManager>.Instance;
            sound.Se.PlayWithName(seName, true, true);
        }
    }

    private string GetFireFlowerSeName()
    {
        string seName = string.Empty;

        // Calls past the end of the array stay silent but still advance the counter.
        if(m_FireFlowerIndex < m_kitaiArr.Length)
        {
            if(m_kitaiArr[m_FireFlowerIndex].activeSelf)
            {
                seName = "se_gacha_04_fire_flower";
            }
        }

        m_FireFlowerIndex++;
        return seName;
    }

    private string GetLightSeName()
    {
        switch(m_rarity)
        {
            case Rarity.N:
            case Rarity.Daily:
                return "se_gacha_03_light_blue";
            case Rarity.R:
                return "se_gacha_03_light_gold";
            case Rarity.SR:
                return "se_gacha_03_light_rainbow";
        }

        return string.Empty;
    }
}
