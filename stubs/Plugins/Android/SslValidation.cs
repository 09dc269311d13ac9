// Stand-in for the Java plug-in jp.garvetra.kyoshin.network.SslValidation (reached through AndroidJavaObject by the
// project's SslValidation): httpsTest() sends one request (testMethod, e.g. HEAD) to the URL on a worker thread;
// the certificate is checked by HttpClient. getStatus(): 0 running, 1 done; getResult(): 0 not yet, 1 verified, -1 not.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace jp.garvetra.kyoshin.network
{
	public class SslValidation
	{
		static readonly HttpClient s_client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

		public int timeoutMS = 10000;
		public string testMethod = "HEAD";

		readonly string m_url;
		volatile int m_status;
		volatile int m_result;
		string m_errorMessage = string.Empty;

		public SslValidation(string httpsUri) { m_url = httpsUri; }

		public void httpsTest()
		{
			m_status = 0; m_result = 0;
			var req = new HttpRequestMessage(new HttpMethod(testMethod), m_url);
			int timeout = timeoutMS;
			Task.Run(async () =>
			{
				using (var cts = new CancellationTokenSource(timeout > 0 ? timeout : Timeout.Infinite))
				{
					try { using (await s_client.SendAsync(req, cts.Token)) { } m_result = 1; }
					catch (Exception e) { m_errorMessage = e.Message; m_result = -1; }
				}
				m_status = 1;
			});
		}

		public int getResult() { return m_result; }
		public int getStatus() { return m_status; }
		public string getErrorMessage() { return m_errorMessage; }
	}
}
