/*
 * Provides the full-screen account take-over screen built on TakeOverBase. Start keeps only the
 * first instance, loads the title and main layouts, binds the buttons to the base handlers and
 * opens in Portal mode. When it is destroyed after a take-over, it reloads the StartUp scene.
 */
using UnityEngine;

public class UITakeOver : TakeOverBase
{
  [SerializeField]
  private LWFObjectEx m_layoutTitle;

  private static UITakeOver s_instance;

  private void Start()
  {
    // An instance started while s_instance is set destroys itself before doing any setup.
    if (s_instance != null)
    {
      Destroy(gameObject);
      return;
    }
    s_instance = this;

    m_layoutTitle.Load(m_layoutTitle.lwfName, false);

    m_layout.Load(m_layout.lwfName, false);

    m_layout.AddButtonReleaseHandler("in_hit_btn_decide",           Decide);
    m_layout.AddButtonReleaseHandler("in_hit_btn_inheriting",       delegate() { SetMode(Mode.Inherit); });
    m_layout.AddButtonReleaseHandler("in_hit_btn_take_over",        delegate() { SetMode(Mode.TakeOver); });
    m_layout.AddButtonReleaseHandler("in_hit_btn_back",             Back);
    m_layout.AddButtonReleaseHandler("in_hit_password",             InputPassword);
    m_layout.AddButtonReleaseHandler("in_hit_password_reenter",     InputPasswordCheck);
    m_layout.AddButtonReleaseHandler("in_hit_user_id",              InputUserID);

    m_layout.SetText("txt_announce", Lang.Get(Lang.Option.TakeOverMsg));

    SetMode(Mode.Portal);
  }

  private void OnEnable()
  {
    MenuDock.ShowMarquee(Lang.Get(Lang.Marquee.TakeOver));
  }

  private void OnDisable()
  {
  }

  private void OnDestroy()
  {
    if (m_isTakeOver)
    {
      SceneManager.Load("StartUp");
      m_isTakeOver = false;
    }
  }

}
