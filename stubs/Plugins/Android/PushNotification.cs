// Stand-in for the Java plug-in jp.garvetra.kyoshin.plugin.PushNotification (reached through AndroidJavaObject by the
// project's PushNotification): no push service. registerDeviceToken answers at once, through UnitySendMessage as the
// real one does, {"result":true,"deviceToken":"APA91b" + 64 hex digits} made from the product id and the device id
// (so it stays the same for one data folder). Nothing is ever received; sendNotification only logs.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using com.unity3d.player;

namespace jp.garvetra.kyoshin.plugin
{
	public class PushNotification
	{
		string m_receiverObject, m_receiverMethod;

		public void SetNotificationReceiver(string gameObjectName, string methodName) { m_receiverObject = gameObjectName; m_receiverMethod = methodName; }

		public void registerDeviceToken(string gameObjectName, string methodName, string json)
		{
			var param = MiniJSON.Json.Deserialize(json) as IDictionary<string, object>;
			object productId = null;
			if (param != null) { param.TryGetValue("productId", out productId); }
			var hash = SHA256.HashData(Encoding.UTF8.GetBytes(productId + ":" + new DeviceService().getDeviceUUID(null)));
			var answer = new Dictionary<string, object> { { "result", true }, { "deviceToken", "APA91b" + Convert.ToHexString(hash).ToLowerInvariant() } };
			UnityPlayer.UnitySendMessage(gameObjectName, methodName, MiniJSON.Json.Serialize(answer));
		}

		public void sendNotification(string json) { Debug.Log("PushNotification.sendNotification: " + json); }

		public void funcA(string msg) { Debug.Log("PushNotification.funcA: " + msg); }
		public string funcB(string msg) { return msg; }
		public void CallbackTest(string gameObjectName, string methodName, string msg) { UnityPlayer.UnitySendMessage(gameObjectName, methodName, msg); }
	}
}
