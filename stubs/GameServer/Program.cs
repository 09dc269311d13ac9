// Game-server stand-in: `dotnet run --project stubs/GameServer` listens on 127.0.0.1 at the port of webRoot in the
// client's settings file (Resources/Settings/Config.txt) until Ctrl+C, printing each command of the web API and each WAMP
// call and publish it receives.
using System;

namespace GameServer
{
	static class Program
	{
		static void Main()
		{
			using (var server = Server.Start())
			{
				Console.WriteLine("Game-server stand-in listening on " + server.WebRoot + " (Ctrl+C to stop)");
				server.requested += r => Console.WriteLine(r["command_name"] + " " + (r["params"]?.ToJsonString(Server.s_json) ?? "{}"));	// each command as it comes
				server.wampReceived += (name, arg) => Console.WriteLine(name + " " + (arg?.ToJsonString(Server.s_json) ?? "{}"));	// each WAMP call and publish
				server.WaitForShutdown();
			}
		}
	}
}
