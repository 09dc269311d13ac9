// Stand-in for the Java plug-in jp.garvetra.kyoshin.network.HttpsClientPlugin (reached through AndroidJavaObject by
// WTClient.RequestAsyncJava): one HTTP POST to the URL given at creation, done with HttpClient on a worker thread.
// The caller polls getStatus() each frame: 0 running, 1 a reply arrived (any HTTP status, see getResponseCode),
// -1 error (no reply), -2 timeout; a reply is there three frames after the request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace jp.garvetra.kyoshin.network
{
	public class HttpsClientPlugin
	{
		const int NONE = 0, SUCCESS = 1, ERROR = -1, TIMEOUT_ERROR = -2;

		static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		static readonly HttpClient s_untrustedClient = new HttpClient(new HttpClientHandler { ServerCertificateCustomValidationCallback = (m, c, ch, e) => true }) { Timeout = Timeout.InfiniteTimeSpan };

		public int timeoutMS = 10000;
		public bool allowUntrustedCertificate;

		readonly string m_url;
		readonly List<KeyValuePair<string, string>> m_headers = new List<KeyValuePair<string, string>>();
		byte[] m_postData = new byte[0];
		volatile int m_status = NONE;
		const int ReplyFrames = 3;	// 0.1 s at 30 frames a second
		Task m_task;
		int m_sentFrame;
		int m_responseCode;
		byte[] m_responseData;
		string m_errorMessage = string.Empty;

		public HttpsClientPlugin(string url) { m_url = url; }

		public void setHeader(string name, string value) { m_headers.Add(new KeyValuePair<string, string>(name, value)); }

		public void setPostData(byte[] data) { m_postData = data ?? new byte[0]; }

		public void sendRequest()
		{
			var client = allowUntrustedCertificate ? s_untrustedClient : s_client;
			var req = new HttpRequestMessage(HttpMethod.Post, m_url) { Content = new ByteArrayContent(m_postData) };
			foreach (var h in m_headers)
			{
				if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase)) { req.Content.Headers.ContentType = MediaTypeHeaderValue.Parse(h.Value); }
				else { req.Headers.TryAddWithoutValidation(h.Key, h.Value); }
			}
			int timeout = timeoutMS;
			m_sentFrame = UnityEngine.Time.frameCount;
			m_task = Task.Run(async () =>
			{
				using (var cts = new CancellationTokenSource(timeout > 0 ? timeout : Timeout.Infinite))
				{
					try
					{
						using (var res = await client.SendAsync(req, cts.Token))
						{
							m_responseData = await res.Content.ReadAsByteArrayAsync(cts.Token);
							m_responseCode = (int)res.StatusCode;
						}
						m_status = SUCCESS;
					}
					catch (OperationCanceledException) when (cts.IsCancellationRequested) { m_errorMessage = "timeout"; m_status = TIMEOUT_ERROR; }
					catch (Exception e) { m_errorMessage = e.Message; m_status = ERROR; }
				}
			});
		}

		// A reply is there ReplyFrames frames after its request (waited for then), so that a run goes the same way each time.
		public int getStatus()
		{
			if (m_task == null || UnityEngine.Time.frameCount - m_sentFrame < ReplyFrames) return NONE;
			m_task.Wait();
			return m_status;
		}
		public int getResponseCode() { return m_responseCode; }
		public byte[] getResponseData() { return m_responseData; }
		public string getErrorMessage() { return m_errorMessage; }
	}
}
