// Stand-in for the Java plug-in jp.garvetra.kyoshin.plugin.DeviceService (reached through AndroidJavaObject by the
// project's DeviceService): a device id and an advertising id kept in files of the data folder (stable per folder),
// ad tracking not limited, network always available.
using System;
using System.IO;
using UnityEngine;
using com.unity3d.player;

namespace jp.garvetra.kyoshin.plugin
{
	public class DeviceService
	{
		static string Stored(string fileName)
		{
			var path = Path.Combine(Application.persistentDataPath, fileName);
			if (File.Exists(path)) { return File.ReadAllText(path).Trim(); }
			var id = Guid.NewGuid().ToString();
			var dir = Path.GetDirectoryName(path);
			if (!string.IsNullOrEmpty(dir)) { Directory.CreateDirectory(dir); }
			File.WriteAllText(path, id);
			return id;
		}

		public string getDeviceUUID(string key) { return Stored(".device_uuid"); }
		public string getAdvertisingId() { return Stored(".advertising_id"); }
		public bool isLimitAdTrackingEnabled() { return false; }
		public bool isNetworkAvailable() { return true; }

		public void registerAdvertisingId(string gameObjectName, string methodName)
		{
			UnityPlayer.UnitySendMessage(gameObjectName, methodName, getAdvertisingId());
		}
	}
}
