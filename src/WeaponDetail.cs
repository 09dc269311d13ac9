/*
 * Shows a popup for one stored weapon with its name, attack and thumbnail, and offers close, break
 * and select buttons. Break and select start a server command. When that command succeeds, its
 * result is imported into Work and the popup destroys itself. m_lock holds the pending command, so
 * further presses are ignored while it is set.
 */
using System;
using UnityEngine;

public class WeaponDetail : MonoBehaviour
{
    [SerializeField]
    private UIControl m_control;

    [SerializeField]
    private LWFObjectEx m_layout;

    [SerializeField]
    private WeaponThumbnail m_thumbnail;

    /// <summary>
    /// 選択中武器
    /// </summary>
    private WeaponStock m_selected;

    /// <summary>
    /// 通信中フラグ
    /// </summary>
    private UnityEngine.Object m_lock;

    /// <summary>
    /// 生成
    /// </summary>
    public static WeaponDetail Create(GameObject prefab, WeaponStock weapon)
    {
        WeaponDetail detail = Utility.Instantiate<WeaponDetail>(prefab);
        detail.Init(weapon);
        return detail;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    private void Init(WeaponStock weapon)
    {
        m_selected = weapon;

        // 表示初期化
        m_layout.Load(m_layout.lwfName);
        m_layout.SetText("txt_weapon_name", m_selected.name);
        m_layout.SetText("txt_weapon_descript", string.Empty);
        m_layout.SetNumberMovie("_root.weapon_attack_counter", m_selected.attack);
        // The select button looks active only for status 2, which matches the check in the select
        // handler below.
        m_layout.GotoAndPlayMovie("btn_select_set_s", m_selected.status == 2 ? "normal" : "grayout");
        m_thumbnail.SetWeapon(weapon.weaponID);

        // ボタン初期化
        m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
        m_layout.AddButtonReleaseHandler("in_hit_btn_break", () =>
        {
            // Unity's bool conversion of m_lock is false both when it is unset and when the stored
            // object has been destroyed.
            if (!m_lock && m_control.hasControl)
            {
                m_lock = ApiCommand.DestructWeapon(gameObject, m_selected.serialNo, OnCommandEnded);
                LoadingIcon.Add(m_lock);
            }
        });
        m_layout.AddButtonReleaseHandler("in_hit_btn_choice", () =>
        {
            if (!m_lock && m_control.hasControl && m_selected.status == 2)
            {
                m_lock = ApiCommand.SetWeapon(gameObject, m_selected.serialNo, OnCommandEnded);
                LoadingIcon.Add(m_lock);
            }
        });
    }

    /// <summary>
    /// 通信完了
    /// </summary>
    private void OnCommandEnded(CommandResult result, CommandError error)
    {
        // On error the popup stays open and nothing is imported.
        if (error != null)
        {
            return;
        }
        Work.Import(result);
        // Destroying the popup also lets a caller that stored it as its own lock see that lock
        // released.
        Destroy(gameObject);
    }

    /// <summary>
    /// 閉じる
    /// </summary>
    public void Close()
    {
        if (!m_lock && m_control.hasControl)
        {
            Destroy(gameObject);
        }
    }
}
