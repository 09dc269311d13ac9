/*
 * Name-entry popup. Create stores the initial text, length limit, callback and empty-input rule
 * before Init wires up the LWF buttons. Keyboard input is rejected when it is empty or changed by
 * the NG-word mask; otherwise it is cut to the limit and shown. OK plays the "out" animation, and
 * its "end" event runs OnOk, which hands the text to the callback and closes the popup.
 */
using System;
using UnityEngine;

public class UIEditText : MonoBehaviour
{
	const	string	kTextField = "txt_friend_name";
	
	[SerializeField]LWFObjectEx m_layout;
	[SerializeField]Keyboard m_keyboard;
	public static UIEditText Create(GameObject prefab,string input,int txtLength,Action<string> callback,bool bEmptyNg = false)
	{
		UIEditText	ui = Utility.Instantiate<UIEditText>(prefab);
		
		ui.m_input = input;
		ui.m_nameLength = txtLength;
		ui.m_callback = callback;
		ui.m_emptyNg = bEmptyNg;
		ui.Init();
		return ui;
	}
	void Init()
	{
		m_layout.Load(m_layout.lwfName);
		
		m_layout.SetText(kTextField,m_input);
		m_layout.SetText("txt_excuse",Lang.Get(Lang.Equip.SetNameEdit));

		m_layout.AddButtonReleaseHandler("in_hit_input_name",delegate(){
			m_keyboard.Open(m_input,delegate(string txt){
				if(string.IsNullOrEmpty(txt))
				{
					MessagePopup.Check(Lang.Get(Lang.Error.InputNullWord),null);
					return;
				}
				// With a limit of 8, a 10-character entry keeps its first 8 characters, is masked,
				// and if it passes, the over-length notice is shown.
				bool	bChopping = (txt.Length > m_nameLength);

				if(bChopping)
				{
					txt = txt.Substring(0,m_nameLength);	//文字数調整
				}
				
				string mask_name = NgWord.mask(txt,NgWord.MatchType.NAME,true,true);

				if(mask_name != txt)
				{
					MessagePopup.Check(Lang.Get(Lang.Error.InputNGWord),null,Lang.Get(Lang.Error.Error));
					return;
				}
				
				if(bChopping)	MessagePopup.Check(Lang.Format(Lang.Error.InputOverWord,m_nameLength),null);
				
                m_input = txt;
                m_layout.SetText(kTextField, m_input);
			});
		});

		m_layout.AddButtonReleaseHandler("in_hit_btn_ok",delegate(){
			//close status
			m_layout.GotoAndPlayMovie("_root","out",false);
			// The end handler is added only once, so pressing OK again does not register a second
			// OnOk.
			if(!m_bSetEnd){
				m_layout.AddEventHandler("end",delegate(LWF.Movie m,LWF.Button b){
					OnOk();
				});
				m_bSetEnd = true;
			}
		});
	}
	void OnOk()
	{
		if(m_emptyNg && string.IsNullOrEmpty(m_input))
		{
			//空OKじゃないところ
			MessagePopup.Check(Lang.Get(Lang.Error.InputNullWord),delegate(){
				m_layout.GotoAndPlayMovie("_root",0,false);
			},Lang.Get(Lang.Error.Error));
			return;
		}
		if(m_callback != null)
		{
			m_callback(m_input);
			// Cleared after use so the callback cannot run twice.
			m_callback = null;
		}
		Close();
	}
	
	public void Close()
	{
		Destroy(this.gameObject);
	}
	
	string m_input;
	Action<string> m_callback;
	int m_nameLength;
	bool m_emptyNg = false;
	bool m_bSetEnd = false;
}
