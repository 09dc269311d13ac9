/*
 * Age-confirmation popup with three buttons. Each button opens a yes/no dialog, and confirming it
 * sends the chosen age category to the server. On success the result is imported, the optional
 * callback receives the category, and the popup is then destroyed or hidden. Back reports 0 to the
 * callback instead. The callback is nulled after its first call, so it fires at most once.
 */
using System;
using UnityEngine;

//******************************************************************************
// UIAgeVerifyPopup
//******************************************************************************

/// <summary>
/// （青少年条例年齢確認）クレジットで課金する時に表示するポップアップ
/// </summary>
public class UIAgeVerifyPopup : MonoBehaviour {
	[SerializeField] UIControl m_control;
	[SerializeField] LWFObjectEx m_layout;

	UnityEngine.Object m_lock;
	int m_ageCategory;	// 選択した年齢（確認画面の通信前データ保存用）
	bool m_destroyOnBack;
	Action<int> m_checkCallback;	// UIBuyCastから呼ばれる場合用
	
	/// <summary>
	/// Instances made here are destroyed rather than hidden when they close, because
	/// m_destroyOnBack is set to true.
	/// </summary>
	public static UIAgeVerifyPopup Create(GameObject prefab, Action<int> checkCallback = null) {
		UIAgeVerifyPopup instance = Utility.Instantiate<UIAgeVerifyPopup>(prefab);
		instance.m_checkCallback = checkCallback;
		instance.m_destroyOnBack = true;
		return instance;
	}

	void Start() {
		m_layout.Load(m_layout.lwfName);
		
		// Moves the root movie by minus half its width and height, so the layout sits around this
		// object's origin.
		m_layout.lwf.rootMovie.Move( m_layout.lwf.width * -0.5f, m_layout.lwf.height * -0.5f );
		m_layout.AddButtonReleaseHandler("in_hit_btn_o18", ()=>OnEntry( 3 ));
		m_layout.AddButtonReleaseHandler("in_hit_btn_u18", ()=>OnEntry( 2 ));
		m_layout.AddButtonReleaseHandler("in_hit_btn_u15", ()=>OnEntry( 1 ));
	}

	void OnEntry( int age_category ) {
		// While the confirmation dialog or the server request is pending, m_lock is set and
		// further button presses are ignored.
		if( m_lock == null ) {
			var message = Lang.Shop.AgeVerifyO18;
			switch( age_category ) {
			case 2:
				message	= Lang.Shop.AgeVerifyU18;
				break;
			case 1:
				message	= Lang.Shop.AgeVerifyU15;
				break;
			}
			string confirmMessage = Lang.Get(message);
			m_lock = MessagePopup.YesNo( confirmMessage, ()=> {
				// The category is stored before the request so that OnSetUserAge can later pass it
				// to the callback.
				m_ageCategory = age_category;
				m_lock = ApiCommand.SetUserAge( gameObject, age_category, OnSetUserAge );
				LoadingIcon.Add( m_lock );
			}, null, Lang.Get(Lang.Shop.AgeVerifyTitle),false, true );
		}
	}
	
	void OnSetUserAge( CommandResult result, CommandError error ) {
		// On error the popup stays open and the callback is not called.
		if( error != null ) return;
		
		Work.Import( result );
		if( m_checkCallback != null ) {
			m_checkCallback(m_ageCategory);
			m_checkCallback = null;
		}
		
		if( m_destroyOnBack ) {
			Destroy( gameObject );
		} else {
			gameObject.SetActive(false);
		}
	}
	
	public void Back() {
		// 戻ると課金待機になる
		if( m_checkCallback != null) {
			m_checkCallback(0);	// 未設定
			m_checkCallback = null;
		}
		
		if( m_destroyOnBack ) {
			Destroy( gameObject );
		} else {
			gameObject.SetActive(false);
		}
	}
}
