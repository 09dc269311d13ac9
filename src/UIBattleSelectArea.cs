/*
 * Shows one battle area on the war map and tells whether a point falls inside its bounds. Init
 * loads the layout once, centres it on the object and hides its markers; SetData then picks the
 * land artwork from the area's kind. Contains and depth read the transform cached in Awake.
 */
using System;
using UnityEngine;

public class UIBattleSelectArea : MonoBehaviour
{
    //-------------------------------------------------------------------------
    // SerializeField
    //-------------------------------------------------------------------------

    [SerializeField]
    private LWFObjectEx m_layout;
    [SerializeField]
    private Vector2 m_size;

    //-------------------------------------------------------------------------
    // フィールド
    //-------------------------------------------------------------------------

    Transform m_transform;
    BattleAreaInfo m_data;


    //-------------------------------------------------------------------------
    // Unity
    //-------------------------------------------------------------------------

    void Awake()
    {
        m_transform = transform;
    }

    //-------------------------------------------------------------------------
    // メソッド
    //-------------------------------------------------------------------------

    public void Init(BattleAreaInfo areaInfo)
    {
        if (!m_layout.isLoaded)
        {
            m_layout.Load(m_layout.lwfName, false);
            // Shifting the root by half the layout size centres the artwork on the object's
            // position.
            m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
            m_layout.GotoAndPlayMovie("land_state", "invisible", false);
            m_layout.GotoAndPlayMovie("icn_ptup", "invisible", false);
            m_layout.GotoAndPlayMovie("icn_new_tex_base", "invisible", false);
            m_layout.GotoAndPlayMovie("state_gauge_base", "invisible", false);
        }

        this.gameObject.SetActive(true);

        this.SetData(areaInfo);
    }


    public void SetData(BattleAreaInfo areaInfo)
    {
        m_data = areaInfo;

        // ONLY_NORMAL uses the area's own frame, so bossAreaID 7 gives "area_007"; EVENT_GOLD uses
        // "area_event"; other kinds keep the current frame.
        switch (m_data.kind)
        {
            case WarInfo.WarAreaID.ONLY_NORMAL:
                m_layout.GotoAndPlayMovie("land_base", string.Format("area_{0:D3}", m_data.bossAreaID), false);
                break;

            case WarInfo.WarAreaID.EVENT_GOLD:
                m_layout.GotoAndPlayMovie("land_base", "area_event", false);
                break;
        }
    }

    public BattleAreaInfo data { get { return m_data; } }

    void OnDrawGizmosSelected()
    {
        var transform = m_transform;
        // Nothing is drawn until Awake has cached the transform.
        if (transform == null)
        {
            return;
        }

        Vector3 position = transform.position;

        Gizmos.color = Color.cyan;
        Gizmos.DrawWireCube(position, m_size);
    }

    public bool Contains(Vector2 position)
    {
		// The box is m_size scaled by lossyScale and centred on the position, and z is ignored.
		// Example: size (200, 100), scale 0.5 and position (10, 20) give x from -40 to 60 and y
		// from -5 to 45.
		var s = m_transform.lossyScale;
		var width = m_size.x * s.x;
		var height = m_size.y * s.y;

		return new Rect(
			m_transform.position.x - width * 0.5f,
			m_transform.position.y - height * 0.5f,
			width,
			height
		).Contains(position);
    }

    /// <summary>
    /// Rounds the world z, so a z of 2.6 gives 3.
    /// </summary>
    public int depth { get { return Mathf.RoundToInt(m_transform.position.z); } }
}
