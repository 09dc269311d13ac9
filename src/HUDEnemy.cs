/*
 * Enemy HUD that reports clicks on its hit area through the selected event and shows or hides its
 * targeting look through the targeted property. It registers with HUDManager when created and
 * removes itself from it on destroy.
 */
using UnityEngine;
using System;

public class HUDEnemy : HUD {
	// セレクトされた時のイベント
	public event Action<HUDEnemy> selected;

	private UIControl m_control;

	private bool m_targeted;

	protected override void OnDestroy()
	{
		base.OnDestroy();
		// Unregisters from the manager so LateUpdate stops positioning an object that is being
		// destroyed.
		HUDManager.RemoveHUD(this);
	}
	
	public void Init(Transform attachPoint, UIControl control = null )
	{
		// HUDの上にカーソルが乗った時に UIControlのhasControlを利用して反応するか変更する場合に使用
		m_control = control;

		m_attachPoint = attachPoint;
		InitLayout();

		// HUDを押した時に HUDEnemyのセレクトしたイベントを呼ぶ
		m_layout.AddButtonReleaseHandler("in_hit_monster_tgt", () => {
			// 登録されている UIControl の情報がない場合　または
			// 登録されている UIControl が HUDの上にカーソルが乗ったと判断された場合に反応する
			if( m_control == null || m_control.hasControl ){
				// ターゲット指定されていない
				if( !m_targeted && selected != null ){
					// ターゲット指定されたイベントを通知
					selected(this);
				}
			}
		});
		
		// 中心に配置
		m_layout.lwf.rootMovie.Move(m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f);
		// The gauge starts full; real values come from later UpdateLife calls.
		InitLife(1,1);
	}

	public bool targeted{
		get{ return m_targeted; }
		set{
			// 値に変化が起きたら
			if( m_targeted != value ){
				// Targeting用のレイアウトを再生
				m_targeted = value;
				// Targeted plays the "none" label and untargeted plays "invisible"; setting the
				// same value again plays nothing.
				m_layout.GotoAndPlayMovie(m_bodyName, m_targeted ? "none" : "invisible", false);
			}
		}
	}
}
