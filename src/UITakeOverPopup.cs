/*
 * Provides a popup form of the take-over screen. Create instantiates it from a cached prefab.
 * Start wires the same buttons as the full screen but opens directly in TakeOver mode. Back closes
 * the popup, first clearing and redoing authentication if a take-over has already happened.
 */
using System.Security.Cryptography;
using UnityEngine;

public class UITakeOverPopup : TakeOverBase
{

  public static UITakeOverPopup Create()
  {
    GameObject prefab = PrefabCache.Load("UI/Prefabs/TakeOverPopup");
    UITakeOverPopup popup = Utility.Instantiate<UITakeOverPopup>(prefab);
    return popup;
  }

  private void Start()
  {
    m_layout.Load(m_layout.lwfName, false);

    m_layout.AddButtonReleaseHandler("in_hit_btn_decide",           Decide);
    m_layout.AddButtonReleaseHandler("in_hit_btn_inheriting",       delegate() { SetMode(Mode.Inherit); });
    m_layout.AddButtonReleaseHandler("in_hit_btn_take_over",        delegate() { SetMode(Mode.TakeOver); });
    m_layout.AddButtonReleaseHandler("in_hit_btn_back",             Back);
    m_layout.AddButtonReleaseHandler("in_hit_password",             InputPassword);
    m_layout.AddButtonReleaseHandler("in_hit_password_reenter",     InputPasswordCheck);
    m_layout.AddButtonReleaseHandler("in_hit_user_id",              InputUserID);

    m_layout.SetText("txt_announce", Lang.Get(Lang.Option.TakeOverMsg));

    SetMode(Mode.TakeOver);
  }

  public override void Back()
  {
    if (m_isTakeOver)
    {
      // ここでいう戻るは、移行をすでにしているときの戻るボタンのこと、
      // 戻る前が引き継ぎ画面なので、移行している場合は認証情報を消して戻ることしかできない。
      SingletonMonoBehaviour<GameManager>.Instance.ClearAuth();
      // The popup is destroyed only inside the Auth callback, whatever its bool result, so it
      // stays open until authentication finishes.
      SingletonMonoBehaviour<GameManager>.Instance.Auth(
        delegate (bool b) {
          Destroy(gameObject);
        }
      );
    }
    else {
      Destroy(gameObject);
    }
  }

}
