/*
 * List item holding one message. Init loads its layout once and takes the layout's size;
 * SetMessage writes the text and then resizes the item's height to the rendered text.
 */
using UnityEngine;

public class MessageScrollItem : UIListItem
{
    [SerializeField]
    private LWFObjectEx m_layout;

    private string m_message;
    private TextMesh m_textMesh;

    public void Init(UIControl control)
    {
        if(m_layout.isLoaded)
        {
            return;
        }
        
        //ほかがくっついて開かないように
        m_layout.control = control;
        m_layout.interactiveInView = true;
        m_layout.Load(m_layout.lwfName, false);

        this.width = m_layout.lwf.width;
        this.height = m_layout.lwf.height;
    }

    public void SetMessage(string message, bool bWide)
    {
        m_message = message ?? string.Empty;
        if(bWide)
        {
            m_layout.GotoAndPlayMovie("_root", "block_lw");
        }
        else
        {
            m_layout.GotoAndPlayMovie("_root", "block_l");
        }
        m_layout.SetText("txt_announce", m_message);
        // The layout is updated before measuring so the text mesh bounds reflect the new text; the
        // measured height then replaces the one taken in Init.
        m_layout.UpdateLWF(0f);

        //サイズ取得
        if(m_textMesh == null)
        {
            m_textMesh = gameObject.GetComponentInChildren<TextMesh>();
        }
        height = m_textMesh.GetComponent<Renderer>().bounds.size.y;
    }

    public void Clear()
    {
        m_message = string.Empty;
    }
}
