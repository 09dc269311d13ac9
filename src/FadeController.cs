/*
 * Runs one screen fade as a coroutine: after an optional delay it waits for any running transition
 * to end, starts a fade in or out with the set color and time, then waits for that fade to finish
 * before it destroys itself when m_autoDestroy is set.
 */
using UnityEngine;
using System.Collections;

public class FadeController : MonoBehaviour {
	[SerializeField] private FadeType m_fadeType;
	[SerializeField] private float m_startDelay;
	[SerializeField] private float m_fadeSecond;
	[SerializeField] private Color m_fadeColor;
	[SerializeField] private bool m_autoDestroy;
	IEnumerator Start () {
		if(0.0f < m_startDelay)
		{
			yield return new WaitForSeconds(m_startDelay);
		}
		
		#region

		// なんらかのトランジション中だった場合、終了するまで待機
		while (ScreenTransition.IsTransition())
		{
			yield return null;
		}
		
		#endregion
		
		// Starting the fade only after the previous wait keeps it from cutting into another
		// transition.
		switch (m_fadeType)
		{
			case FadeType.FadeOut:
				ScreenTransition.FadeOut(m_fadeColor, m_fadeSecond);
				break;
	
			case FadeType.FadeIn:
				ScreenTransition.FadeIn(m_fadeColor, m_fadeSecond);
				break;
		}
		
		#region
		
		// なんらかのトランジション中だった場合、終了するまで待機
		while (ScreenTransition.IsTransition())
		{
			yield return null;
		}

		#endregion

		// This runs only after the second wait, so auto-destroy never happens mid-fade.
		if (m_autoDestroy)
		{
			Destroy(gameObject);
		}
	}

	private enum FadeType
	{
		FadeOut,
		FadeIn,
	}
}
