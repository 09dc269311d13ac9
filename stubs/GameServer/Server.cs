// Game-server stand-in: the HTTP side. One POST per command ({"command_name","ssid","params"}) is answered in the
// envelope the client reads ({"resultCode","result","gameState"}) from the in-memory state (Store). GET /ab/... gives a
// placeholder asset bundle, any other GET a tiny web page. Listens on 127.0.0.1 only. Tests start it in-process
// (Server.Start), may force the answer of a command (result code, system status, game error, data version) or fail a bundle, and
// reset the state. The state's maintenance window ("maintenance_info") and forced update ("system") answer every command
// as a real server's would. Every success carries gameState.data_version, the state's "data_version".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
	public partial class Server : IDisposable
	{
		/// <summary>Result codes of the envelope (the client's WTResultCodes).</summary>
		public const int Success = 200, SessionError = 401, MaintenanceError = 503, Other = 999;

		internal static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		class Rule { public string command; public bool always; public int? resultCode, systemStatus, dataVersion, error; public string message, url; }

		WebApplication m_app;
		readonly List<Rule> m_rules = new List<Rule>();
		readonly HashSet<string> m_sessions = new HashSet<string>();
		readonly List<string> m_received = new List<string>();
		readonly List<JsonObject> m_requests = new List<JsonObject>();

		/// <summary>The player state, shared with the WebSocket side.</summary>
		public Store Store { get; private set; }
		public int Port { get; private set; }
		public string WebRoot { get { return "http://127.0.0.1:" + Port; } }
		public string WebSocketUrl { get { return "ws://127.0.0.1:" + Port + "/ws"; } }
		public string AssetUrl { get { return WebRoot + "/ab"; } }

		/// <summary>Command names received so far (HTTP and anything passed to Call), oldest first.</summary>
		public string[] Received { get { lock (m_received) return m_received.ToArray(); } }

		/// <summary>Raised on each HTTP request ({command_name, ssid, params}) as it comes.</summary>
		public event Action<JsonObject> requested;

		/// <summary>The HTTP requests ({command_name, ssid, params}) of that command received so far, oldest first.</summary>
		public JsonObject[] Requests(string command) { lock (m_requests) return m_requests.Where(r => (string)r["command_name"] == command).ToArray(); }

		/// <summary>The port of webRoot in the client's settings file (Resources/Settings/Config.txt).</summary>
		public static int ConfigPort
		{
			get
			{
				var path = Path.Combine(AppContext.BaseDirectory, "Resources", "Settings", "Config.txt");
				var settings = JsonNode.Parse(File.ReadAllText(path));
				return new Uri((string)settings["webRoot"]).Port;
			}
		}

		public static string DefaultDataDir { get { return Path.Combine(AppContext.BaseDirectory, "GameServerData"); } }

		public static Server Start() { return Start(ConfigPort); }

		/// <summary>Starts listening on 127.0.0.1:port (0: any free port) with the state read from dataDir.</summary>
		public static Server Start(int port, string dataDir = null)
		{
			var server = new Server { Store = new Store(dataDir ?? DefaultDataDir) };
			var builder = WebApplication.CreateSlimBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
			builder.Logging.ClearProviders();
			builder.WebHost.UseKestrel(o => o.Listen(IPAddress.Loopback, port));
			var app = builder.Build();
			app.UseWebSockets();
			server.MapWebSocket(app);
			app.MapPost("/{**path}", server.Api);
			app.MapGet("/ab/{**path}", (string path) => server.Bundle(path));
			app.MapGet("/{**path}", (string path) => Results.Content(server.Page(path), "text/html; charset=utf-8"));
			app.StartAsync().GetAwaiter().GetResult();
			server.m_app = app;
			server.Port = new Uri(app.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>().Addresses.First()).Port;
			return server;
		}

		/// <summary>The WAMP side (/ws) maps itself here, in its own file of this partial class.</summary>
		partial void MapWebSocket(WebApplication app);

		public void Stop()
		{
			if (m_app == null) return;
			m_app.StopAsync().GetAwaiter().GetResult();
			((IDisposable)m_app).Dispose();
			m_app = null;
		}

		public void Dispose() { Stop(); }

		/// <summary>Blocks until Ctrl+C or SIGTERM.</summary>
		public void WaitForShutdown() { m_app.WaitForShutdown(); }

		/// <summary>State back to the data files; forced answers forgotten. Sessions stay valid.</summary>
		public void Reset()
		{
			Store.Reset();
			lock (m_rules) m_rules.Clear();
			lock (m_received) m_received.Clear();
			lock (m_requests) m_requests.Clear();
		}

		// ---- test hooks: command null or "*" = any command; always false = the next call only ----

		/// <summary>Answers the command with this resultCode (503: with maintenance_info) without running it.</summary>
		public void SetResultCode(string command, int resultCode, bool always = false, string message = "")
		{
			AddRule(new Rule { command = command, always = always, resultCode = resultCode, message = message });
		}

		/// <summary>Answers the command with success and result.system {status,message,url} without running it.</summary>
		public void SetSystemStatus(string command, int status, string message = "", string url = "", bool always = false)
		{
			AddRule(new Rule { command = command, always = always, systemStatus = status, message = message, url = url });
		}

		/// <summary>Answers the command with success and result {"error": error} (a game-level failure) without running it.</summary>
		public void SetError(string command, int error, bool always = false)
		{
			AddRule(new Rule { command = command, always = always, error = error });
		}

		/// <summary>Runs the command and answers this gameState.data_version instead of the state's.</summary>
		public void SetDataVersion(string command, int dataVersion, bool always = false)
		{
			AddRule(new Rule { command = command, always = always, dataVersion = dataVersion });
		}

		/// <summary>Answers the download of that asset bundle (its name) with HTTP 404.</summary>
		public void FailBundle(string name, bool always = false)
		{
			AddRule(new Rule { command = "ab/" + name, always = always, resultCode = 404 });
		}

		public void ClearRules() { lock (m_rules) m_rules.Clear(); }

		void AddRule(Rule rule) { lock (m_rules) m_rules.Add(rule); }

		/// <summary>True for a session id given by account.SignIn / account.Transit.</summary>
		public bool HasSession(string ssid) { lock (m_sessions) return ssid != null && m_sessions.Contains(ssid); }

		internal string NewSession()
		{
			var ssid = Guid.NewGuid().ToString("N");
			lock (m_sessions) m_sessions.Add(ssid);
			return ssid;
		}

		/// <summary>Runs one command on the state and gives its result object (no envelope, no rules).</summary>
		public JsonObject Call(string command, JsonObject param)
		{
			lock (m_received) m_received.Add(command);
			lock (Store.Lock) return Commands.Run(new Call(this, command, param ?? new JsonObject()));
		}

		/// <summary>The whole answer of one request: the envelope.</summary>
		public JsonObject Answer(string command, string ssid, JsonObject param)
		{
			List<Rule> rules;
			lock (m_rules)
			{
				rules = m_rules.Where(r => r.command == null || r.command == "*" || r.command == command).ToList();
				m_rules.RemoveAll(r => !r.always && rules.Contains(r));
			}
			var state = StateRule();
			if (state != null) rules.Add(state);	// after the forced answers
			var env = new JsonObject { ["resultCode"] = Success, ["result"] = new JsonObject(), ["gameState"] = new JsonObject() };
			var code = rules.Where(r => r.resultCode != null).Select(r => r.resultCode).FirstOrDefault();
			var system = rules.FirstOrDefault(r => r.systemStatus != null);
			if (code != null)
			{
				lock (m_received) m_received.Add(command);
				env["resultCode"] = code;
				env["errorCode"] = "Code:" + code;
				env["errorMessage"] = rules.First(r => r.resultCode != null).message ?? string.Empty;
				if (code == MaintenanceError)
				{
					var now = DateTime.Now;
					JsonNode info;
					lock (Store.Lock) info = Store.Data["maintenance_info"]?.DeepClone();	// the state's, else one hour from now
					env["result"] = new JsonObject { ["maintenance_info"] = info ?? new JsonObject { ["start_time"] = Store.Time(now), ["end_time"] = Store.Time(now.AddHours(1)), ["title"] = "メンテナンス", ["body"] = "ただいまメンテナンス中です。" } };
				}
				return env;
			}
			if (system != null)
			{
				lock (m_received) m_received.Add(command);
				env["result"] = new JsonObject { ["system"] = new JsonObject { ["status"] = system.systemStatus, ["message"] = system.message ?? string.Empty, ["url"] = system.url ?? string.Empty } };
				return env;
			}
			var failure = rules.FirstOrDefault(r => r.error != null);
			if (failure != null)
			{
				lock (m_received) m_received.Add(command);
				env["result"] = new JsonObject { ["error"] = failure.error };
				return env;
			}
			if (!HasSession(ssid) && !Commands.Sessionless(command))
			{
				lock (m_received) m_received.Add(command);
				env["resultCode"] = SessionError;
				env["errorCode"] = "Code:" + SessionError;
				env["errorMessage"] = string.Empty;
				return env;
			}
			try { env["result"] = Call(command, param); }
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + command + ": " + e);
				env["resultCode"] = Other;
				env["errorCode"] = "Code:" + Other;
				env["errorMessage"] = e.Message;
				env["result"] = new JsonObject();
			}
			var version = rules.FirstOrDefault(r => r.dataVersion != null);
			if (version != null) env["gameState"]["data_version"] = version.dataVersion;
			else lock (Store.Lock) if (Store.Data["data_version"] != null) env["gameState"]["data_version"] = Store.I(Store.Data["data_version"]);
			if (command == "account.SignIn") env["gameState"]["refresh_name"] = "mypage.all";	// the first home after a sign-in reads the whole my page
			return env;
		}

		/// <summary>The data's service state as a rule: maintenance while its window is open (maintenance_info start_time to
		/// end_time), else a forced update while its system.status is not 0 (with its message and url); null if neither.</summary>
		Rule StateRule()
		{
			lock (Store.Lock)
			{
				var info = Store.Obj("maintenance_info");
				if (info != null && Store.Date(info["start_time"]) <= Store.Now && Store.Now < Store.Date(info["end_time"])) return new Rule { resultCode = MaintenanceError };
				var system = Store.Obj("system");
				if (Store.I(system?["status"]) != 0) return new Rule { systemStatus = Store.I(system["status"]), message = Store.S(system["message"]), url = Store.S(system["url"]) };
			}
			return null;
		}

		async Task Api(HttpContext context)
		{
			string body;
			using (var reader = new StreamReader(context.Request.Body, Encoding.UTF8)) body = await reader.ReadToEndAsync();
			JsonObject request = null;
			try { request = JsonNode.Parse(body) as JsonObject; } catch (JsonException) { }
			request = request ?? new JsonObject();
			lock (m_requests) m_requests.Add((JsonObject)request.DeepClone());
			requested?.Invoke(request);
			var env = Answer((string)request["command_name"] ?? string.Empty, request["ssid"] as JsonValue != null ? (string)request["ssid"] : null, request["params"] as JsonObject);
			context.Response.ContentType = "application/json";
			await context.Response.WriteAsync(env.ToJsonString(s_json));
		}

		IResult Bundle(string path)
		{
			Rule rule;
			lock (m_rules)
			{
				rule = m_rules.FirstOrDefault(r => r.command == "ab/" + Path.GetFileNameWithoutExtension(path));
				if (rule != null && !rule.always) m_rules.Remove(rule);
			}
			return rule != null ? Results.StatusCode(404) : Results.Bytes(Encoding.ASCII.GetBytes("UnityFS placeholder"), "application/octet-stream");
		}

		/// <summary>A help / information page: a title and links the client's web view handles (scene://, by the link names
		/// of LinkManager: UIWebView takes Uri.Host, which is lower case). Reading the information page (info) reads the notices.</summary>
		string Page(string path)
		{
			if (path == "info") lock (Store.Lock) Store.Obj("count")["info"] = 0;
			var title = WebUtility.HtmlEncode(string.IsNullOrEmpty(path) ? "top" : path);
			return "<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + title + "</title></head><body><h1>" + title +
				"</h1><p>ゲームサーバーの代役のページです。</p><p><a href=\"scene://present\">プレゼントへ</a></p><p><a href=\"scene://mission\">ミッションへ</a></p></body></html>";
		}
	}
}
