using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Job 1-3: from the title (StartUp) to the home screen (MainMenu) against the server stand-in.
public class StartUpTests : IDisposable
{
	readonly GameServer.Server m_server = GameServer.Server.Start();
	readonly string m_data = Path.Combine(Path.GetTempPath(), "startup-" + Guid.NewGuid().ToString("N"));

	public void Dispose()
	{
		EngineHost.Reset();
		m_server.Dispose();
		Directory.Delete(m_data, true);
	}

	string[] Boot()
	{
		int from = m_server.Received.Length;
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
		Assert.True(Index("account.SignIn") < Index("account.GetDataList"));
		Assert.True(Index("account.GetDataList") < Index("db.CheckRevisionList"));
		Assert.True(Index("db.CheckRevisionList") < Index("db.GetMasterData"));
		Assert.True(Index("db.GetMasterData") < Index("db.CheckCsDefineList"));
		Assert.Contains("account.SetDownloadLog", sent);
		Assert.Equal(64, Work.token.Length);
		Assert.Equal(GameManager.serverDataVersion, ResourceManager.clientDataVersion);
	}

	[Fact]
	public void SecondRunSignsInWithTheSavedToken()
	{
		Boot();
		var token = Work.token;
		var sent = Boot();
		Assert.DoesNotContain("account.Regist", sent);
		Assert.Contains("account.SignIn", sent);
		Assert.DoesNotContain("account.SetDownloadLog", sent);
		Assert.Equal(token, Work.token);
	}
}
