// Stand-in for the Java plug-in csc.cs.myunityplugins.MyFacebook (reached through AndroidJavaObject by ShareFacebook):
// no Facebook; the text to post is logged.
using UnityEngine;

namespace csc.cs.myunityplugins
{
	public class MyFacebook
	{
		public void PostText(string text) { Debug.Log("MyFacebook.PostText: " + text); }
	}
}
