using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// From the title (StartUp) to the home screen (MainMenu) against the server stand-in; the second run
// with the save data of the first.
public class StartUpTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid().ToString("N"));

	readonly List<string> m_scenes = new List<string>();

	public StartUpTests() { Host.sceneLoaded += m_scenes.Add; }

	public void Dispose()
	{
		Host.sceneLoaded -= m_scenes.Add;
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	string[] Boot()
	{
		int from = m_server.Received.Length;
		m_scenes.Clear();
		Host.Boot(m_data);
		Assert.True(Host.RunUntilScene("MainMenu"), "MainMenu not reached; scene: " + Host.scene);
		return m_server.Received.Skip(from).ToArray();
	}

	[Fact]
	public void FirstRunRegistersDownloadsAndReachesMainMenu()
	{
		var sent = Boot();
		int Index(string c) { Assert.Contains(c, sent); return Array.IndexOf(sent, c); }
		Assert.True(Index("account.GetServerURL") < Index("account.Regist"));
		Assert.True(Index("account.Regist") < Index("account.SignIn"));
		Assert.True(Index("account.SignIn") < Index("account.RegistDeviceToken"));
		Assert.True(Index("account.RegistDeviceToken") < Index("account.GetDataList"));
		Assert.True(Index("account.GetDataList") < Index("db.CheckRevisionList"));
		Assert.True(Index("db.CheckRevisionList") < Index("db.GetMasterData"));
		Assert.True(Index("db.GetMasterData") < Index("db.CheckCsDefineList"));
		Assert.Contains("account.SetDownloadLog", sent);
		Assert.Equal(new[] { "StartUp", "Download", "MainMenu" }, m_scenes);
		Assert.Equal(64, Work.token.Length);
		Assert.Equal(GameManager.serverDataVersion, ResourceManager.clientDataVersion);

		// What went out through MiniJSON and the HTTP plug-in, and what came back: the token that Regist gave is
		// saved and signed in with; the session of SignIn goes with every later request; each carries params.version.
		var signIn = m_server.Requests("account.SignIn").Single();
		Assert.Equal(Work.token, (string)signIn["params"]["token"]);
		Assert.Equal(DeviceService.deviceUUID, (string)signIn["params"]["device_id"]);
		Assert.Equal(Config.version, (int)signIn["params"]["version"]);
		Assert.Null(signIn["ssid"]);
		var token = m_server.Requests("account.RegistDeviceToken").Single();
		Assert.Equal(Work.sessionID, (string)token["ssid"]);
		Assert.Equal(Work.deviceToken, (string)token["params"]["device_token"]);
		Assert.Equal(Work.sessionID, (string)m_server.Requests("db.CheckCsDefineList").Single()["ssid"]);
	}

	[Fact]
	public void SecondRunSignsInWithTheSavedToken()
	{
		Boot();
		var token = Work.token;
		var device = Work.deviceToken;
		// the save data keeps the tutorial progress and the agreed use-policy versions too (SaveLoadManager is internal)
		var save = (SaveData)typeof(Work).Assembly.GetType("SaveLoadManager").GetProperty("SaveData").GetValue(null);
		save.versionOfContensUsePolicy = 2;
		save.versionOfKStoneUsePolicy = 3;
		Work.tutorial.SetStartFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_EQUIP);
		Work.tutorial.SetEndFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_EQUIP);
		Work.tutorial.SetStep(CSDEF.TUTORIAL.TUTORIAL_STEP_OVER);
		var sent = Boot();
		Assert.DoesNotContain("account.Regist", sent);
		Assert.Contains("account.SignIn", sent);
		Assert.DoesNotContain("account.RegistDeviceToken", sent);	// the push token is unchanged
		Assert.DoesNotContain("account.SetDownloadLog", sent);
		Assert.DoesNotContain("Download", m_scenes);
		Assert.Equal(token, Work.token);
		Assert.Equal(token, (string)m_server.Requests("account.SignIn").Last()["params"]["token"]);
		Assert.Equal(device, Work.deviceToken);
		Assert.Equal(CSDEF.TUTORIAL.TUTORIAL_STEP_OVER, Work.tutorial.Step);
		Assert.True(Work.tutorial.CheckStartFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_EQUIP) && Work.tutorial.CheckEndFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_EQUIP));
		Assert.False(Work.tutorial.CheckStartFlag(CSDEF.TUTORIAL.TUTORIAL_FLAG_FOLLOW));
		Assert.Equal(new[] { 2, 3 }, Work.usePolicyData.AgreeVersionArr);
		// in a file of its own, encrypted: the token is nowhere in plain text
		var file = Directory.GetFiles(m_data, ".*").Single(f => Path.GetFileName(f).Length == 41);	// "." + SHA1 hex
		Assert.DoesNotContain(token, System.Text.Encoding.ASCII.GetString(File.ReadAllBytes(file)));

		// a saved token that is not 64 characters long is registered again
		Work.token = "short";
		Assert.Contains("account.Regist", Boot());
		Assert.NotEqual(token, Work.token);
		Assert.Equal(64, Work.token.Length);

		// a save file cut short (the program stopped while writing it) is dropped: the next start registers anew
		File.WriteAllBytes(file, File.ReadAllBytes(file).Take(16).ToArray());
		Assert.Contains("account.Regist", Boot());
	}
}
