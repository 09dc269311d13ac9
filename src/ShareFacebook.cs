/*
 * Posts text through an Android Java plugin class; IsFinished returns true, so nothing needs
 * awaiting.
 */
using UnityEngine;

public class ShareFacebook
{
	//Android用のFacebook共有
	public static void ShareText(string text)
	{
		var javaObj = new AndroidJavaObject("csc.cs.myunityplugins.MyFacebook");
		if (javaObj == null)
		{
			Debug.Log("not found MyFacebook plugin");
			return;
		}

		javaObj.Call("PostText", text);
	}

	public static bool IsFinished()
	{
		return true;
	}
}
