/*
 * Shows a damage or skill balloon from an LWF layout, with up to two TextMesh labels placed over
 * movies in the layout. SetStatus loads and centers the layout once, stores the type and damage,
 * fills the labels and plays the frame for the type. Player and Enemy frames also get a damage
 * counter, and the Skill frame gets none. Each label follows its movie through an event handler
 * that sets position and alpha, and the layout's "vanish" event destroys the object. Clear hides
 * the balloon and empties both labels without destroying it.
 */
using UnityEngine;

public class StatusBalloon : MonoBehaviour
{
    #region Enum
    public enum InfoType
    {
        Player,
        Enemy,
        Skill,
    }
    #endregion

    [SerializeField]
    private LWFObjectEx m_layout;

    [SerializeField]
    private InfoType m_infoType;
    /// <summary>
    /// Each SetStatus call overwrites this, along with m_infoType, before the switch reads them.
    /// </summary>
    [SerializeField]
    private int m_damage;
    [SerializeField, Header("メッセージ")]
    private TextMesh m_text;
    [SerializeField]
    private Vector2 m_textArea;
    [SerializeField]
    private TextMesh m_descript;
    [SerializeField]
    private Vector2 m_descriptArea;

    public void Clear()
    {
        enabled = false;
        m_text.text = string.Empty;
        m_descript.text = string.Empty;
        gameObject.SetActive(false);
    }

    public void SetStatus(InfoType infoType, int damage, string text, string descript)
    {
        if (!m_layout.isLoaded)
        {
            m_layout.Load(m_layout.lwfName);
            // Shifts the root movie by half the layout's width and height so the layout is
            // centered on the object.
            m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
        }
        // When the layout raises "vanish" the balloon destroys itself.
        m_layout.AddEventHandler("vanish", (m, b) => { Destroy(gameObject); });
        gameObject.SetActive(true);
        
        m_infoType = infoType;
        m_damage = damage;
        // An empty text or descript leaves the TextMesh unchanged, so the checks below read
        // whatever the label already holds: empty after Clear, or text from an earlier call.
        if (!string.IsNullOrEmpty(text))
        {
            Utility.SetText(m_text, text, m_textArea.x, m_textArea.y);
        }
        if (!string.IsNullOrEmpty(descript))
        {
            Utility.SetText(m_descript, descript, m_descriptArea.x, m_descriptArea.y);
        }
        switch (m_infoType)
        {
            case InfoType.Player:
                {
                    // A player balloon with a name uses frame bal_pc2 and places the name; without
                    // one it uses bal_pc3. Each frame has its own damage counter path.
                    if (!string.IsNullOrEmpty(m_text.text))
                    {
                        m_layout.GotoAndPlayMovie("_root", "bal_pc2", false);
                        m_layout.SetNumberMovie("_root.bal_pc_base2.bal_pc_damage.pc_damage", m_damage);
                        m_layout.AddMovieEventHandler("pc_atk_name", m =>
                        {
                            // Takes the global point of the name movie and flips the sign of y for
                            // the transform; alpha follows the parent so the name fades with the
                            // balloon.
                            var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
                            Utility.SetLocalXY(m_text.transform, pos.x, -pos.y);
                            m_text.gameObject.SetActive(true);
                            var color = m_text.color;
                            color.a = m.parent.alpha;
                            m_text.color = color;
                        });
                    }
                    else
                    {
                        m_layout.GotoAndPlayMovie("_root", "bal_pc3", false);
                        m_layout.SetNumberMovie("_root.bal_pc_base3.bal_pc_damage.pc_damage", m_damage);
                    }
                    break;
                }
            case InfoType.Enemy:
                {
                    m_layout.GotoAndPlayMovie("_root", "bal_kyojin", false);
                    m_layout.SetNumberMovie("_root.bal_kyojin_base.bal_kyojin_damage.pc_damage", m_damage);
                    // The enemy frame and damage are shown either way; only placing the name
                    // depends on text.
                    if (!string.IsNullOrEmpty(m_text.text))
                    {
                        m_layout.AddMovieEventHandler("kyojin_atk_name", m =>
                        {
                            var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
                            Utility.SetLocalXY(m_text.transform, pos.x, -pos.y);
                            m_text.gameObject.SetActive(true);
                            var color = m_text.color;
                            color.a = m.parent.alpha;
                            m_text.color = color;
                        });
                    }
                    break;
                }
            case InfoType.Skill:
                {
                    m_layout.GotoAndPlayMovie("_root", "bal_skill", false);

                    if (!string.IsNullOrEmpty(m_text.text))
                    {
                        m_layout.AddMovieEventHandler("skill_name", m =>
                        {
                            var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
                            Utility.SetLocalXY(m_text.transform, pos.x, -pos.y);
                            m_text.gameObject.SetActive(true);
                            var color = m_text.color;
                            color.a = m.parent.alpha;
                            m_text.color = color;
                        });
                    }
                    // The description label is placed only in the Skill case, so it is not shown
                    // for Player or Enemy.
                    if (!string.IsNullOrEmpty(m_descript.text))
                    {
                        m_layout.AddMovieEventHandler("txt_skill_descript", m =>
                        {
                            var pos = m.parent.LocalToGlobal(new LWF.Point(m.x, m.y));
                            Utility.SetLocalXY(m_descript.transform, pos.x, -pos.y);
                            m_descript.gameObject.SetActive(true);
                            var color = m_descript.color;
                            color.a = m.parent.alpha;
                            m_descript.color = color;
                        });
                    }
                    break;
                }
        }
    }

    public void SetMove(Vector3 position)
    {
        transform.position = position;
    }

    public void SetDepth(float depth)
    {
        // Only z is replaced, so a depth can be set without undoing an earlier SetMove.
        var pos = transform;
        pos.position = new Vector3(pos.position.x, pos.position.y, depth);
    }
}
