using UnityEngine;
using System;

/// <summary>
/// Motion table of the avatar: for each motion, the animation of each part layer and how it plays.
/// </summary>
public class AvatarMotionData : ScriptableObject
{
	public Data[] container = new Data[0];

	public Data Find(AvatarDefine.MotionId id)
	{
		return Array.Find(container, (i) => i.id == id);
	}

	[Serializable]
	public class Data
	{
		public AvatarDefine.MotionId id;
		public string body_mot;
		public string head_mot;
		public string face_mot;
		public string arms_mot;
		public bool backflip;	// 背面のバンク(UseBank 1)と背面の基本アニメーションで再生する
		public bool playloop;	// false なら一回再生して AnimationFinished を呼ぶ
	}
}
