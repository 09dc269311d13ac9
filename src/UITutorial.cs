/*
 * Runs the opening tutorial. It picks a player name, then starts step 1000 with a skit. When the
 * skit raises "name_setting", it asks for a name and registers the user, then resumes the skit
 * through the callback. When the skit closes, step 1100 starts and the game loads MainMenu.
 */
using UnityEngine;
using System;

public class UITutorial : MonoBehaviour
{
	[SerializeField] GameObject m_editNamePref;
	
	Action m_callback;
	private SkitPlayer m_skit;
	UnityEngine.Object m_lock;
	private string m_Name;

	// Use this for initialization
	void Start ()
	{
		UITips.Close(false);

		if (string.IsNullOrEmpty (Work.userData.name)) {
			var defaultNameArr = Work.db.DefaultUserNameArr;
			// The int overload of Random.Range excludes its upper bound, so any default name can
			// be picked.
			var randomIndex = UnityEngine.Random.Range(0, defaultNameArr.Length);
			m_Name = defaultNameArr [randomIndex];
		} else {
			m_Name = Work.userData.name;
		}

		m_lock = Work.tutorial.StartStep(1000, this.gameObject, ()=>{
			m_skit = SkitPlayer.Create("tutorial01", OnClose);
			m_skit.AddEventHandler("name_setting", OnOpenNameWindow);
		});
		LoadingIcon.Add(m_lock);
	}

	void CreateNamePopup()
	{
		m_lock = UIEditText.Create( m_editNamePref, m_Name, 8, OnInputName, true );
	}

	void OnOpenNameWindow(System.Action callback)
	{
		if(m_lock) {return;}
		m_callback = callback;
		m_lock = Work.tutorial.StartStep(1001, this.gameObject, CreateNamePopup);
	}

	void OnInputName(string name)
	{
		// An empty entry reopens the name popup instead of sending a request.
		if(string.IsNullOrEmpty(name))
		{
			CreateNamePopup();
			return;
		}

		m_Name = name;
				
		m_lock = ApiCommand.CreateUser(this.gameObject, m_Name, OnSetUserNameEnd);
		LoadingIcon.Add(m_lock);
	}

	void OnSetUserNameEnd(CommandResult result, CommandError error){
		// A failed registration also reopens the popup, so the player can retry.
		if(result == null || error != null){
			CreateNamePopup();
			return;
		}
		Work.Import(result);
		
		// The stored callback is the one the skit gave with "name_setting", so calling it resumes
		// the skit.
		if(m_callback != null){
			m_callback();
		}
	}
	
	void OnClose()
	{
		int progress = 1100;
		Work.tutorial.StartStep(progress, this.gameObject, ()=>{
			SceneManager.Load("MainMenu");
			UITips.Open(0);
		});
	}
}
