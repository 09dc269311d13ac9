/*
 * A popup that spends stones to restore stamina. Start shows the cost and the stones the player
 * has. OnRecover first checks the balance on the device, then calls the API. It maps a nonzero
 * "error" field to a message and otherwise imports the result and closes. m_lock keeps a request
 * from starting while a popup or command is active.
 */
using UnityEngine;

/// <summary>
/// スタミナ不足の時に結晶石でスタミナを回復するポップアップ (user.RecoverStamina).
/// </summary>
public class UIStRecoveryPopup : MonoBehaviour
{
	[SerializeField] LWFObjectEx m_layout;

	Object m_lock;

	public static UIStRecoveryPopup Create(GameObject prefab)
	{
		return Utility.Instantiate<UIStRecoveryPopup>(prefab);
	}

	void Start()
	{
		m_layout.Load(m_layout.lwfName);
		m_layout.SetText("txt_subhead", Lang.Get(Lang.BattleSelect.StaminaTitle));
		m_layout.SetText("txt_announce", Lang.Get(Lang.Shop.StaminaMsg));
		m_layout.SetNumberMovie("_root.use_stone_counter", CSDEF.BILLING.STAMINA_RECOVER_NUM);
		m_layout.SetNumberMovie("_root.have_stone_counter", Work.userData.ruby);
		m_layout.AddButtonReleaseHandler("in_hit_btn_yes", OnRecover);
		m_layout.AddButtonReleaseHandler("in_hit_btn_no", Close);
		m_layout.AddButtonReleaseHandler("in_hit_btn_close", Close);
	}

	void OnRecover()
	{
		if (m_lock) return;

		// If the player does not have enough stones, only a message is shown and no request is
		// sent.
		if (Work.userData.ruby < CSDEF.BILLING.STAMINA_RECOVER_NUM)
		{
			m_lock = MessagePopup.Check(Lang.Get(Lang.BattleSelect.NotEnoughStone), null, Lang.Get(Lang.Shop.StaminaTitle), false, true);
			return;
		}

		m_lock = ApiCommand.RecoverStamina(gameObject, (result, error) =>
		{
			m_lock = null;
			// If the request failed, nothing is shown and the popup stays open for another try.
			if (result == null || error != null) return;

			// A missing "error" key counts as success.
			int code = 0;
			if (result.TryGetInt("error", ref code) && code != 0)
			{
				// 1: stones short, 2: stamina already full (CSDEF.USER.ERROR_*)
				var msg = (code == CSDEF.USER.ERROR_ALREADY_STAMINA_MAX) ? Lang.User.ERROR_ALREADY_STAMINA_MAX : Lang.User.ERROR_USE_STONE_NONE;
				m_lock = MessagePopup.Check(Lang.Get(msg), null, Lang.Get(Lang.Shop.StaminaTitle), false, true);
				return;
			}

			Work.Import(result);
			MessagePopup.Check(Lang.Get(Lang.BattleSelect.RecoveryStamina), null, Lang.Get(Lang.Shop.StaminaTitle), false, true);
			Close();
		});
		LoadingIcon.Add(m_lock);
	}

	public void Close()
	{
		Destroy(gameObject);
	}
}
