/*
 * Player HUD showing name, optional player color tint, life, and a chat balloon. Init binds it to
 * player data and, if a balloon exists, subscribes to chat updates so the player's own messages
 * pop up above them. It unsubscribes and unregisters from HUDManager when destroyed.
 */
using UnityEngine;
using System;

public class HUDPlayer : HUD
{
	[SerializeField] protected string m_nameTextName;
	[SerializeField] protected bool m_nameHasColor;

	private const string kHateName = "hate_switch";
	
	// プレイヤーの情報
	BtPlayerData m_playerData;

	// 選択状態時に設定されるセレクタ
	bool m_targeted;

	// HUDにくっついているチャットバルーン
	[SerializeField] private ChatBalloon m_balloon;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		HUDManager.RemoveHUD(this);

		Work.chat.updated -= OnChangeChat;
	}
	
	public void Init(Transform attachPoint, BtPlayerData playerData)
	{
		// With no player data, the HUD stays unbound, and userID and npcID then read 0.
		if (playerData == null)
		{
			Debug.LogWarning("playerData is null.");
			return;
		}

		if (m_layout.isLoaded == false)
		{
			InitLayout();
			// The layout component is disabled after loading; changes are pushed with the explicit
			// UpdateLWF call below.
			m_layout.enabled = false;
		}

		m_attachPoint = attachPoint;
		m_playerData = playerData;
		name = "HUD_" + m_playerData.name;
		
		if (m_nameHasColor)
		{
			// Tints the whole layout with the player's RGB color at full alpha, with no additive
			// offset.
			m_layout.lwf.rootMovie.SetColorTransform(new LWF.ColorTransform(playerData.color.r, playerData.color.g, playerData.color.b, 1f, 0f, 0f, 0f, 0f));
		}
		
		// 名前再設定
		m_layout.SetText(m_nameTextName, m_playerData.name);

		// A zero-time update applies the new name and tint while the component is disabled.
		m_layout.UpdateLWF(0f, int.MinValue, int.MinValue);

		InitLife(m_playerData.life,m_playerData.lifeMax);

		// The chat subscription is tied to having a balloon, which matches the unsubscribe in
		// OnDestroy.
		if( m_balloon )
		{
			m_balloon.Clear();
			
			// チャット欄にメッセージを追加
			Work.chat.updated += OnChangeChat;
		}
	}

	public void UpdateLife()
	{
		if (m_playerData != null)
		{
			UpdateLife(m_playerData.life, m_playerData.lifeMax);
		}
	}

	public Int32 userID{ get{ return (m_playerData == null) ? 0 : m_playerData.userID; } }
	public Int32 npcID{ get{ return (m_playerData == null) ? 0 : m_playerData.npcID; } }

	private void OnChangeChat(ChatData chat)
	{
		// Only the log entry at index 0 is examined, and it is shown only when it belongs to this
		// HUD's user.
		ChatLog log = chat[0];
		if (log == null || log.userID != m_playerData.userID) return;
		
		// キャラ吹き出しに表示する
		m_balloon.SetLog(log);
		m_balloon.Bound();
		m_balloon.Fade();
	}

	public bool targeted{
		get{ return m_targeted; }
		set{
			// 値に変化が起きたら
			if( m_targeted != value ){
				// 値の切り替え
				m_targeted = value;
			}
		}
	}
}
