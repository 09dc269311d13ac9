/*
 * Shows a short-lived skill-name balloon drawn from an LWF layout prefab. Create instantiates the
 * prefab under a parent and keeps the owner and callback. SetData loads the layout, keeps the text
 * on its movie and plays the frame for the balloon type. When the layout raises "end" the object
 * destroys itself, and OnDestroy then runs the callback.
 */
using UnityEngine;

public class SkillBalloon : MonoBehaviour
{
    #region Enum
    public enum Type
    {
        Normal,
        Arms,
        Protector,
    }
    #endregion

    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private TextMesh m_text;
    [SerializeField]
    private Vector2 m_textArea;

    private UnityEngine.Object m_owner;
    private System.Action m_callback;
    public static SkillBalloon Create(Transform parent, Type type, string text, UnityEngine.Object owner = null, System.Action callback = null)
    {
        var obj = PrefabCache.Instantiate<SkillBalloon>("UI/Prefabs/SkillBalloon");
        // Setting transform.parent keeps the world position, so the prefab's local position is
        // read first and restored under the new parent.
        var pos = obj.transform.localPosition;
        obj.transform.parent = parent;
        obj.transform.localRotation = Quaternion.identity;
        obj.transform.localPosition = pos;
        obj.m_owner = owner;
        obj.m_callback = callback;
        obj.SetData(type, text);
        return obj;
    }

    public static SkillBalloon Create(Vector3 position, Type type, string text)
    {
        var obj = Create(BattleBase.sceneRoot, type, text);
        obj.transform.localPosition = position;
        return obj;
    }

    private void SetData(Type type, string text)
    {
        if (!m_layout.isLoaded)
        {
            m_layout.Load(m_layout.lwfName);
            // Centers the layout on the object: a 200 by 100 layout moves its root movie by (-100,
            // -50).
            m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        }
        m_layout.AddEventHandler("end", (m, b) => { Destroy(gameObject); });
        m_layout.AddMovieEventHandler("txt_skill_balloon", m =>
 {
     // Maps the text movie's point into global layout space and flips the sign of y for the
     // transform; copying the parent's alpha makes the text fade with the balloon.
     var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
     Utility.SetLocalXY(m_text.transform, pos.x, -pos.y);
     m_text.gameObject.SetActive(true);
     var color = m_text.color;
     color.a = m.parent.alpha;
     m_text.color = color;
 });
        Utility.SetText(m_text, text, m_textArea.x, m_textArea.y);
        m_layout.GotoAndPlayMovie("skill_balloon_base", "start", false);
        switch (type)
        {
            case Type.Normal:
                {
                    m_layout.GotoAndPlayMovie("skill_balloon", "normal", false);
                    break;
                }
            case Type.Arms:
                {
                    m_layout.GotoAndPlayMovie("skill_balloon", "arms", false);
                    break;
                }
            case Type.Protector:
                {
                    m_layout.GotoAndPlayMovie("skill_balloon", "protector", false);
                    break;
                }
        }
        gameObject.SetActive(true);
    }

    private void OnDestroy()
    {
        // A destroyed owner compares equal to null under Unity's object comparison, so the
        // callback is skipped once the owner is gone.
        if (m_owner != null && m_callback != null)
        {
            m_callback();
        }
    }
}
