/*
 * Sends a JSON payload as an HTTP POST to WTClientConfig.Url and gives back the response body as a
 * string, over four transports: a blocking HttpWebRequest, an HttpWebRequest driven by Begin/End
 * callbacks, a Unity WWW polled by a coroutine, and an Android Java plugin polled by a coroutine.
 * Every path turns the payload into bytes with Encrypt and the reply back into text with Decrypt.
 * When WTClientConfig.UseEncription is set, those two AES-encrypt with the request key and IV and
 * decrypt with a separate response key and IV; otherwise they only encode text, and Content-Type
 * switches from octet-stream to JSON to match. The blocking path throws WTException, while the
 * async paths report through a WTRequestAsyncCallback taking a nullable status code, a body, the
 * caller's tag and an exception. Coroutines enforce async timeouts by comparing DateTime.Now
 * against WTClientConfig.Timeout milliseconds.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;

namespace Garvetra.WT.WebApi
{

    /// <summary>
    /// The connection processing of a server
    /// </summary>
    internal static class WTClient
    {
        /// <summary>
        /// Chunk size for copying response streams into memory; a longer body is read in several
        /// passes of this size.
        /// </summary>
        const int BUFFER_SIZE = 4096;

        /// <summary>
        /// Encrypt
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        static byte[] Encrypt(string s)
        {
            // Falls back to UTF-8 when no encoding is configured; Decrypt uses the same fallback,
            // so both directions agree.
            System.Text.Encoding encoding = WTClientConfig.Encoding == null ? Encoding.UTF8 : WTClientConfig.Encoding;
            if (WTClientConfig.UseEncription)
            {
                byte[] inBytes = encoding.GetBytes(s);
                // With a 128-bit block size this Rijndael instance is AES. KeySize is set to 256,
                // but the key actually used is the byte array passed to CreateEncryptor below.
                var rijndael = new RijndaelManaged();
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.Mode = CipherMode.CBC;
                rijndael.KeySize = 256;
                rijndael.BlockSize = 128;
                byte[] result;
                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, rijndael.CreateEncryptor(WTClientConfig.RequestKeyBin, WTClientConfig.RequestIVBin), CryptoStreamMode.Write))
                {
                    cs.Write(inBytes, 0, inBytes.Length);
                    // FlushFinalBlock writes the last PKCS7-padded block; without it the tail of
                    // the data would be missing from ms. Example: a 20-byte payload gets 12
                    // padding bytes and becomes 32 bytes of ciphertext.
                    cs.FlushFinalBlock();
                    result = ms.ToArray();
                }
                return result;
            }
            else
            {
                // Plain mode: the request bytes are the encoded JSON, unchanged.
                return encoding.GetBytes(s);
            }
        }

        /// <summary>
        /// Decrypt
        /// </summary>
        /// <param name="b"></param>
        /// <returns></returns>
        static string Decrypt(Byte[] b)
        {
            System.Text.Encoding encoding = WTClientConfig.Encoding == null ? Encoding.UTF8 : WTClientConfig.Encoding;
            if (WTClientConfig.UseEncription)
            {
                // Mirrors Encrypt but uses ResponseKeyBin and ResponseIVBin, so replies are
                // decrypted with a different key pair than the one requests are encrypted with.
                var rijndael = new RijndaelManaged();
                rijndael.Padding = PaddingMode.PKCS7;
                rijndael.Mode = CipherMode.CBC;
                rijndael.KeySize = 256;
                rijndael.BlockSize = 128;
                byte[] result;
                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, rijndael.CreateDecryptor(WTClientConfig.ResponseKeyBin, WTClientConfig.ResponseIVBin), CryptoStreamMode.Write))
                {
                    cs.Write(b, 0, b.Length);
                    // On decryption FlushFinalBlock checks and strips the PKCS7 padding. A body
                    // whose length is not a multiple of 16, or whose padding is wrong, throws
                    // here, and each caller turns that into REQUEST_ERROR or a callback carrying
                    // the exception.
                    cs.FlushFinalBlock();
                    result = ms.ToArray();
                }
                return encoding.GetString(result);
            }
            else
            {
                return encoding.GetString(b);
            }
        }

        /// <summary>
        /// Execute the HTTP request (synchronous).
        /// </summary>
        /// <param name="json">The request data</param>
        /// <returns></returns>
        internal static string Request(string json)
        {
            // A normal return always carries the decoded body, because every failure below leaves
            // by throwing WTException.
            string result = null;
            try
            {
                byte[] requestData = Encrypt(json);
                // A new request is built on every call; Timeout applies to both GetRequestStream
                // and GetResponse.
                var req = WebRequest.Create(WTClientConfig.Url) as HttpWebRequest;
                req.Timeout = WTClientConfig.Timeout;
                req.Method = "POST";
                req.UserAgent = WTClientConfig.UserAgent;
                if (WTClientConfig.UseEncription)
                {
                    req.ContentType = "application/octet-stream";
                }
                else
                {
                    req.ContentType = "application/json";
                }
                // ContentLength must be set before GetRequestStream, and it is the length after
                // encryption, not the length of the JSON string.
                req.ContentLength = requestData.Length;
                // Disposing the request stream finishes the upload before GetResponse is called.
                using (var reqSt = req.GetRequestStream())
                {
                    reqSt.Write(requestData, 0, requestData.Length);
                }
                HttpWebResponse res = null;
                try
                {
                    res = req.GetResponse() as HttpWebResponse;
                    using (var ms = new MemoryStream())
                    {
                        using (var sr = res.GetResponseStream())
                        {
                            int recv = 0;
                            byte[] buffer = new byte[BUFFER_SIZE];
                            // Read returns 0 only at the end of the stream, so the loop copies the
                            // whole body.
                            while ((recv = sr.Read(buffer, 0, BUFFER_SIZE)) > 0)
                            {
                                ms.Write(buffer, 0, recv);
                            }
                        }
                        ms.Position = 0;
                        result = Decrypt(ms.ToArray());
                    }
                }
                finally
                {
                    // res is null when GetResponse threw; only a response that was actually
                    // obtained is closed.
                    if (res != null)
                    {
                        res.Close();
                    }
                }
            }
            catch (WebException e)
            {
                // HTTP error statuses arrive as a WebException carrying the server's Response.
                if (e.Response != null)
                {
                    var hrsp = e.Response as HttpWebResponse;
                    if (hrsp != null)
                    {
                        // Keeps the HTTP status as the result code when WTResultCodes has a member
                        // with the same integer value, else uses OTHER_HTTP_ERROR. Example: a 503
                        // becomes WTResultCodes 503 only if that value is defined.
                        var code = !EnumEx.IsDefined<WTResultCodes>((int)hrsp.StatusCode) ? WTResultCodes.OTHER_HTTP_ERROR : (WTResultCodes)(int)hrsp.StatusCode;
                        throw new WTException(code, "リクエスト処理中に例外が発生しました。(CODE:101)", e);
                    }
                }
                // Reached when there is no HTTP response at all, such as a connection failure or a
                // timeout.
                throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:102)", e);
            }
            catch (Exception e)
            {
                // Catches other failures, including decryption errors. WTExceptions thrown inside
                // the WebException handler are not caught again here, because sibling catch
                // clauses do not cover each other.
                throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:103)", e);
            }
            return result;
        }


		/// <summary>
		/// Values returned by the plugin's getStatus; NONE means the request is still in progress.
		/// </summary>
		enum HttpPluginResult
		{
			NONE 			= 0,
			SUCCESS			= 1,
			ERROR			= -1,
			TIMEOUT_ERROR	= -2,
		};


		/// <summary>
		/// Coroutine that the caller must run with StartCoroutine. registAbortCallback receives an
		/// action that sets aborted, which lets the caller end polling early.
		/// </summary>
		internal static IEnumerator RequestAsyncJava(string json, WTRequestAsyncCallback callBack, object tag, WTRegistAbortCallback registAbortCallback )
		{
			string endpoint = WTClientConfig.Url;

			// The using block releases the Java object reference when the coroutine finishes.
			using(var plugin = new AndroidJavaObject("jp.garvetra.kyoshin.network.HttpsClientPlugin", endpoint))
			{
				bool aborted = false;
				// Registered before anything is sent, so an abort works from the first frame.
				registAbortCallback(()=>{ aborted = true; } );

				// Timeout and certificate settings must be on the plugin before sendRequest is
				// called.
				plugin.Set<int>("timeoutMS", WTClientConfig.Timeout);
				plugin.Set<bool>("allowUntrustedCertificate", WTClientConfig.AllowUntrustedCertificate);

				if (WTClientConfig.UseEncription)
				{
					plugin.Call("setHeader", "Content-Type", "application/octet-stream");
				}
				else
				{
					plugin.Call("setHeader", "Content-Type", "application/json");
				}

				byte[] requestData = Encrypt(json);
				plugin.Call("setPostData", requestData);
				plugin.Call("sendRequest");

				HttpPluginResult status = HttpPluginResult.NONE;
				
				//status
				do 
				{
					// Polls once per frame. The do-while always yields at least one frame, and it
					// ends on any non-NONE status or an abort, so status can still be NONE after
					// an abort.
					status = (HttpPluginResult)plugin.Call<int>("getStatus");
					
					yield return null;
				
				}while( status == HttpPluginResult.NONE && !aborted );

				Debug.Log( "status:" + status );

				// Read whatever the outcome; the code is 0 when no HTTP response arrived.
				var responseCode = (HttpStatusCode)plugin.Call<int>("getResponseCode");

				Debug.Log( "responseCode:" + responseCode.ToString() );


				switch( status )
				{
					case HttpPluginResult.SUCCESS:
					{
						// On SUCCESS the plugin's code is passed through unchanged, together with
						// the decrypted body.
						var responseData = plugin.Call<byte[]>("getResponseData");

						string responseJson = Decrypt(responseData);

						callBack( responseCode, responseJson, tag, null );
					}
					break;

					case HttpPluginResult.TIMEOUT_ERROR:
					{
						var error = plugin.Call<string>("getErrorMessage");

						Debug.Log( "error:" + error );

						// A plugin timeout is always reported as 408, whatever getResponseCode
						// returned.
						callBack( HttpStatusCode.RequestTimeout, null, tag, null );
					}
					break;

					case HttpPluginResult.ERROR:
					// NONE lands here only when the polling loop ended because of an abort.
					case HttpPluginResult.NONE:
					default:
					{
						var error = plugin.Call<string>("getErrorMessage");
						
						Debug.Log( "error:" + error );

						// Aborts and errors without any HTTP response (code 0) are reported as
						// 408. Otherwise the server's error code is passed on with a null body.
						if( aborted || responseCode == 0 )
						{
							Debug.Log( "Request was Aborted!" );
							responseCode = HttpStatusCode.RequestTimeout;
						}

						callBack( responseCode, null, tag, null );
					}
					break;
				}

				yield break;
			}
		}

        /// <summary>
        /// Execute the HTTP request (asynchronous)
        /// </summary>
        /// <param name="json"></param>
        /// <param name="callBack"></param>
        /// <param name="tag"></param>
        /// <param name="mono"></param>
        /// <returns></returns>
        internal static HttpWebRequest RequestAsync(string json,
                                                    WTRequestAsyncCallback callBack,
                                                    object tag, MonoBehaviour mono)
        {
            // Created before the try so the catch blocks can reach the callback and tag. It
            // carries everything the async callbacks and the timeout coroutine share.
            WTRequestState state = new WTRequestState();
            try
            {
                // Encrypt runs before CallBack is assigned, so an encryption failure leaves
                // CallBack null and the general catch throws CODE:112 instead of calling back.
                state.RequestData = Encrypt(json);
                state.CallBack = callBack;
                state.Tag = tag;

                state.Request = WebRequest.Create(WTClientConfig.Url) as HttpWebRequest;
                state.Request.Timeout = WTClientConfig.Timeout;
                state.Request.Method = "POST";
                state.Request.UserAgent = WTClientConfig.UserAgent;
                // ContentLength must be set before BeginGetRequestStream is called.
                state.Request.ContentLength = state.RequestData.Length;

                if (WTClientConfig.UseEncription)
                {
                    state.Request.ContentType = "application/octet-stream";
                }
                else
                {
                    state.Request.ContentType = "application/json";
                }

                // Starts the chain: request stream, then BeginGetRequestStreamCompleted writes the
                // body, then BeginGetResponseCompleted reads the reply. These completion methods
                // run when the I/O finishes, not inside a Unity frame.
                state.Request.BeginGetRequestStream(new AsyncCallback(BeginGetRequestStreamCompleted), state);
                // The timeout runs in parallel on mono; if that behaviour's coroutines stop, no
                // timeout is reported.
                mono.StartCoroutine(SetHttpRequestTimeout(state));
            }
            catch (WTException)
            {
                // Rethrown as is so the general handler below does not wrap it a second time.
                throw;
            }
            catch (WebException e)
            {
                HttpWebResponse hrsp = e.Response as HttpWebResponse;
                if (hrsp != null)
                {
                    state.CallBack(hrsp.StatusCode, null, state.Tag, e);
                }
                else
                {
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:111)", e);
                }
            }
            catch (Exception e)
            {
                // state is never null here because it is assigned before the try; only CallBack
                // decides between calling back and throwing.
                if (state != null && state.CallBack != null)
                {
                    state.CallBack(default(HttpStatusCode?), null, state.Tag, e);
                }
                else
                {
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:112)", e);
                }
            }
            // Returned even after an error was reported, so the caller can Abort it; it is null if
            // the failure happened before WebRequest.Create.
            return state.Request;
        }

        internal static WWW RequestAsyncWWW(string json,
                                                    WTRequestAsyncCallback callBack,
                                                    object tag, MonoBehaviour mono)
        {
            WTRequestState state = new WTRequestState();
            try
            {
                state.RequestData = Encrypt(json);
                state.CallBack = callBack;
                state.Tag = tag;

                string url = WTClientConfig.Url;
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // WWW takes its headers as a dictionary; the values mirror the ContentLength and
                // ContentType set on HttpWebRequest elsewhere.
                headers.Add( "Content-Length", state.RequestData.Length.ToString() );
                if (WTClientConfig.UseEncription)
                {
                    headers.Add( "Content-Type", "application/octet-stream" );
                }
                else
                {
                    headers.Add( "Content-Type", "application/json; charset=utf-8" );
                }
                // Constructing a WWW with post data starts the POST immediately; WWWRequest only
                // polls it.
                state.www = new WWW(url, state.RequestData, headers);
                mono.StartCoroutine(WWWRequest(state));
            }
            catch (WTException)
            {
                throw;
            }
            catch (WebException e)
            {
                HttpWebResponse hrsp = e.Response as HttpWebResponse;
                if (hrsp != null)
                {
                    state.CallBack(hrsp.StatusCode, null, state.Tag, e);
                }
                else
                {
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:111)", e);
                }
            }
            catch (Exception e)
            {
                if (state != null && state.CallBack != null)
                {
                    state.CallBack(default(HttpStatusCode?), null, state.Tag, e);
                }
                else
                {
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:112)", e);
                }
            }
            // WWWRequest disposes this WWW and clears state.www once it has reported, so the
            // returned reference is disposed after completion.
            return state.www;
        }

        /// <summary>
        /// Fetching of HttpRequest completion event
        /// </summary>
        /// <param name="ar"></param>
        static void BeginGetRequestStreamCompleted(IAsyncResult ar)
        {
            // AsyncState is the WTRequestState handed to BeginGetRequestStream.
            WTRequestState state = ar.AsyncState as WTRequestState;
            try
            {
                if (state != null)
                {
                    // Throws WebException with status RequestCanceled if the timeout coroutine has
                    // already aborted the request.
                    using (var reqSt = state.Request.EndGetRequestStream(ar))
                    {
                        reqSt.Write(state.RequestData, 0, state.RequestData.Length);
                    }
                    // Passes the same state on to the response stage.
                    state.Request.BeginGetResponse(new AsyncCallback(BeginGetResponseCompleted), state);
                }
                else
                {
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "予期しない非同期処理が実行されました。(CODE:113)");
                }
            }
            catch (WTException)
            {
                // WTException escapes this completion method without being reported through the
                // callback.
                throw;
            }
            catch (WebException e)
            {
                HttpWebResponse hrsp = e.Response as HttpWebResponse;
                if (hrsp != null && state != null)
                {
                    state.CallBack(hrsp.StatusCode, null, state.Tag, e);
                }
                else if (e.Status == WebExceptionStatus.RequestCanceled)
                {
                    // The timeout coroutine reports the aborted request.
                }
                else if (state != null && state.CallBack != null)
                {
                    // Network failures without an HTTP response are reported with a null status
                    // and the exception.
                    state.CallBack(default(HttpStatusCode?), null, state.Tag, e);
                }
                else
                {
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:114)", e);
                }
            }
            catch (Exception e)
            {
                if (state != null && state.CallBack != null)
                {
                    state.CallBack(default(HttpStatusCode?), null, state.Tag, e);
                }
                else
				{
                    throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:115)", e);
                }
            }
        }

        /// <summary>
        /// Request the completion of the reception event
        /// </summary>
        /// <param name="ar"></param>
        static void BeginGetResponseCompleted(IAsyncResult ar)
        {
            // The using block disposes the state once this stage finishes, on every path through
            // the try.
            using (WTRequestState state = ar.AsyncState as WTRequestState)
            {
                try
                {
                    if (state != null)
                    {

                        string result = null;
                        WebRequest request = state.Request;
                        // EndGetResponse throws WebException for non-success statuses; the handler
                        // below reports them with the response's status code.
                        HttpWebResponse res = request.EndGetResponse(ar) as HttpWebResponse;
                        try
                        {
                            using (MemoryStream ms = new MemoryStream())
                            {
                                using (var sr = res.GetResponseStream())
                                {
                                    Int32 recv = 0;
                                    Byte[] buffer = new Byte[BUFFER_SIZE];

                                    while ((recv = sr.Read(buffer, 0, BUFFER_SIZE)) > 0)
                                    {
                                        ms.Write(buffer, 0, recv);
                                    }
                                }
                                ms.Position = 0;
                                result = Decrypt(ms.ToArray());
                            }
                            if (state.CallBack != null)
                            {
                                // Success reports the response's own status code together with the
                                // decrypted body.
                                state.CallBack(res.StatusCode, result, state.Tag, null);
                            }
                        }
                        finally
                        {
                            if (res != null)
                            {
                                res.Close();
                            }
                        }
                    }
                    else
                    {
                        throw new WTException(WTResultCodes.REQUEST_ERROR, "予期しない非同期処理が実行されました。(CODE:116)");
                    }
                }
                catch (WTException)
                {
                    throw;
                }
                catch (WebException e)
                {
                    HttpWebResponse hrsp = e.Response as HttpWebResponse;
                    // HTTP error responses carry their status code to the callback with a null
                    // body.
                    if (hrsp != null && state != null)
                    {
                        state.CallBack(hrsp.StatusCode, null, state.Tag, e);
                    }
                    else if (e.Status == WebExceptionStatus.RequestCanceled)
                    {
                        // The timeout coroutine reports the aborted request.
                    }
                    else if (state != null && state.CallBack != null)
                    {
                        state.CallBack(default(HttpStatusCode?), null, state.Tag, e);
                    }
                    else
                    {
                        throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:117)", e);
                    }
                }
                catch (Exception e)
                {
                    if (state != null && state.CallBack != null)
                    {
                        state.CallBack(default(HttpStatusCode?), null, state.Tag, e);
                    }
                    else
                    {
                        throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:118)", e);
                    }
                }
            }
        }


		static IEnumerator WWWRequest(WTRequestState state)
		{
			if(state != null && state.www != null)
			{
				// Wall-clock deadline. Example: with Timeout 10000 it lies 10 seconds after the
				// coroutine's first step.
				DateTime timeoutTime = DateTime.Now.AddMilliseconds(WTClientConfig.Timeout);
				while(DateTime.Now < timeoutTime)
				{
					// A non-null error ends polling early, even before isDone.
					if(state.www.isDone || state.www.error != null)
					{
						break;
					}
					yield return null;
				}
				
				string result = null;
				try
				{
					// OK is the default and stays OK when the WWW finished with no error and
					// carries no usable STATUS header.
					HttpStatusCode statusCode = HttpStatusCode.OK;
					if( state.www.isDone || state.www.error != null )
					{
						if( state.www.error != null )
						{
							// Any WWW error starts as 408, and is replaced below if a STATUS
							// header carries a known code.
							statusCode = HttpStatusCode.RequestTimeout;
						}
						string str = string.Empty;
						// Takes the first run of three digits from the STATUS header. Example:
						// "HTTP/1.1 404 Not Found" yields 404, because "1.1" has no three
						// consecutive digits.
						if( state.www.responseHeaders != null && state.www.responseHeaders.TryGetValue("STATUS", out str) )
						{
							Match m = Regex.Match( str, "[0-9]{3}" );
							if(m.Success)
							{
								int i_code = int.Parse(m.Value);

								// Codes that HttpStatusCode does not define are ignored, and the
								// earlier value is kept.
								if (EnumEx.IsDefined<HttpStatusCode>(i_code))
								{
									statusCode = (HttpStatusCode)i_code;
								}
							}
						}
					}
					else
					{
						// The deadline passed without completion or error.
						statusCode = HttpStatusCode.RequestTimeout;
					}
					
					// Only a 200 has its body decrypted; every other status is reported with a
					// null body.
					if(statusCode == HttpStatusCode.OK)
					{
						result = Decrypt(state.www.bytes);
					}

                    if (state.CallBack != null)
                    {
                        state.CallBack( statusCode, result, state.Tag, null);
                    }
				}
				catch (Exception e)
				{
					if (state != null && state.CallBack != null)
					{
						state.CallBack( default(HttpStatusCode?), null, state.Tag, e);
					}
					else
					{
						throw new WTException(WTResultCodes.REQUEST_ERROR, "リクエスト処理中に例外が発生しました。(CODE:118)", e);
					}
				}
				finally
				{
					// Runs on every path, so the WWW is always disposed and cleared after
					// reporting.
					if (state.www != null)
					{
						state.www.Dispose();
						state.www = null;
					}
				}
				
			}
			else
			{
				// Thrown from the coroutine's first step, which StartCoroutine runs immediately.
				throw new WTException(WTResultCodes.REQUEST_ERROR, "予期しない非同期処理が実行されました。(CODE:116)");
			}
		}


        /// <summary>
        /// Set HTTP timeout
        /// </summary>
        /// <returns></returns>
        static IEnumerator SetHttpRequestTimeout(WTRequestState state)
        {
            if (state != null && state.Request != null)
            {
                // Deadline measured from the coroutine's first step, which StartCoroutine runs
                // during the RequestAsync call.
                DateTime timeoutTime = DateTime.Now.AddMilliseconds(WTClientConfig.Timeout);
                while (DateTime.Now < timeoutTime)
                {
                    // The loop ends early only if something has cleared state.Request.
                    if (state.Request == null) break;
                    // Yielding 0 waits one frame, the same as yielding null.
                    yield return 0;
                }
                if (state.Request != null)
                {
                    // Abort makes any pending End call throw WebException with RequestCanceled;
                    // the completion handlers ignore that status, leaving the report to this
                    // coroutine.
                    state.Request.Abort();
                    state.Request = null;
                }
                if (state.CallBack != null)
                {
                    // Reached after the deadline or after Request was cleared; in both cases the
                    // callback gets 408 with no body and no exception.
                    state.CallBack(HttpStatusCode.RequestTimeout, null, state.Tag, null);
                }
            }
            else
            {
                throw new WTException(WTResultCodes.REQUEST_ERROR, "予期しない非同期処理が実行されました。(CODE:116)");
            }
            yield break;
        }
    }
}
