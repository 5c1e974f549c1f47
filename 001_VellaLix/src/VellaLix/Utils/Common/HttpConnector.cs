/*
 * Sends HTTP requests whose URL carries a Base64 SHA-256 signature computed over the
 * path-and-query and up to the first 100 body bytes. Requests run either on the caller's thread or
 * queued on one of two named Handler workers. connect is the shared core: signUri appends the
 * signature, createWebRequest sets the process-wide TLS protocol and the optional proxy from
 * SetProxy, and the reply's body, headers and status are copied into an HttpResponse. HttpPostData
 * is a separate path that builds a multipart body in memory and signs it with a caller key. Proxy
 * settings and both workers are static, so every caller shares them.
 */
namespace VellaLix.Utils.Common
{
    using VellaLix.Utils.http;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.IO.Compression;
    using System.Net;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;

    public class HttpConnector
    {
        /// <summary>
        /// Two workers: thread1 takes postRunAction and postExecute work, and thread2 takes the
        /// second-thread and content-receive calls; shutdown stops both.
        /// </summary>
        private static Handler thread1 = new Handler("HttpRun0");
        private static Handler thread2 = new Handler("HttpRun1");
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(HttpConnector).Name);

        /// <summary>
        /// A 1 KB scratch buffer used only by HttpPostData to copy the assembled body into the
        /// request stream; it is static, so every caller shares it.
        /// </summary>
        private static byte[] buffer = new byte[0x400];
        /// <summary>
        /// A proxy is applied only when the port is not -1 and the host is non-empty, so these
        /// defaults mean direct connections until SetProxy is called.
        /// </summary>
        private static string mProxyHost = string.Empty;
        private static int mProxyPort = -1;
        private static bool carrySign = true;

        private const int SIGN_DATA_MAX_LEN = 100;

        public static void SetProxy(string host, int port)
        {
            if (host == null)
            {
                // A null host is stored as empty, which createWebRequest treats as no proxy.
                host = string.Empty;
            }
            mProxyHost = host;
            mProxyPort = port;
        }

        public static void shutdown()
        {
            HttpConnector.thread1.shutdown();
            HttpConnector.thread2.shutdown();
        }

        public static void initServerAuthCallback()
        {
            // The handler is added to the global validation callback, so it applies to every HTTPS
            // connection in the process, and each call adds another delegate rather than replacing
            // one.
            ServicePointManager.ServerCertificateValidationCallback += (sender, cert, chain, error) =>
            {
                if ((error == SslPolicyErrors.None)
                    || (cert.Issuer?.ToLower().Contains("vendor-alpha.example") ?? false)
                    || (cert.Subject?.ToLower().Contains("vendor-alpha.example") ?? false)
                    || (cert.Subject?.ToLower().Contains("vendor-beta.example") ?? false)
                    || (cert.Subject?.ToLower().Contains("vendor-gamma.example") ?? false)
                    )
                {
                    return true;
                }
                HttpConnector.log.Error("Fail to auth server:sender=" + sender + ", cert=" + cert + ", error=" + error);
                return false;
            };
        }

        /// <summary>
        /// 使用POST方式提交数据
        /// </summary>
        public static bool HttpPostData(string url,
                                        string pathAndQuery,
                                        int timeOut,
                                        Dictionary<string, MemoryStream> data,
                                        string key)
        {
            // The boundary is unique per call because it uses the current tick count in hex; the
            // same string opens each part and, with a trailing --, closes the body.
            String boundary = "---------------" + DateTime.Now.Ticks.ToString("x");

            Byte[] boundarybytes = Encoding.ASCII.GetBytes("--" + boundary + "\r\n");
            Byte[] newlinebytes = Encoding.ASCII.GetBytes("\r\n");
            Byte[] trailer = Encoding.ASCII.GetBytes("--" + boundary + "--\r\n");

            HttpWebRequest httpWebRequest = null;

            using (MemoryStream memoryStream = new MemoryStream())
            {
                foreach (KeyValuePair<string, MemoryStream> item in data)
                {
                    memoryStream.Write(boundarybytes, 0, boundarybytes.Length);
                    // Each part uses the dictionary key as both the field name and the filename,
                    // and its bytes follow as application/octet-stream.
                    string formdataTemplate = String.Format("Content-Disposition: form-data; name=\"{0}\"; filename=\"{1}\"\r\nContent-Type: application/octet-stream\r\n\r\n", item.Key, item.Key);
                    byte[] formItemBytes = Encoding.UTF8.GetBytes(formdataTemplate);
                    memoryStream.Write(formItemBytes, 0, formItemBytes.Length);

                    // Write the contents of the file binary
                    item.Value.WriteTo(memoryStream);
                    memoryStream.Write(newlinebytes, 0, newlinebytes.Length);
                }

                // End marker bytes
                memoryStream.Write(trailer, 0, trailer.Length);

                // Only the first 100 bytes of the finished body are signed: a 250-byte body signs
                // bytes 0..99, and a 60-byte body signs all 60.
                Int64 copyLength = Math.Min(memoryStream.Length, 100);

                Byte[] arrayContentForSign = new Byte[copyLength];
                // Rewind, because writing the parts left the position at the end.
                memoryStream.Position = 0;
                memoryStream.Read(arrayContentForSign, 0, (int)copyLength);
                String sign = generateSign(pathAndQuery, arrayContentForSign, key);
                // The signature is appended with &, so url is expected to already contain a query
                // string.
                url = url + "&sign=" + sign;
                httpWebRequest = createWebRequest(url);
                httpWebRequest.Method = "POST";
                httpWebRequest.Timeout = timeOut;
                httpWebRequest.ContentType = "multipart/form-data; boundary=" + boundary;
                // ContentLength must equal the full in-memory body before the request stream is
                // opened.
                httpWebRequest.ContentLength = memoryStream.Length;
                Stream outStream = null;
                try
                {
                    outStream = httpWebRequest.GetRequestStream();
                    // Rewind again after the signing read, so the whole body is sent from byte 0.
                    memoryStream.Position = 0;
                    int outputBytesCount = 0;
                    while ((outputBytesCount = memoryStream.Read(buffer, 0, buffer.Length)) != 0)
                    {
                        outStream.Write(buffer, 0, outputBytesCount);
                    }
                }
                catch (Exception e)
                {
                    log.Warn("HttpPostData fail " + e.Message);
                    // A send failure returns false before any response is requested; the finally
                    // still closes the request stream.
                    return false;
                }
                finally
                {
                    if (outStream != null) outStream.Close();
                }
            }

            if (httpWebRequest == null)
            {
                return false;
            }
            HttpWebResponse httpWebResponse = null;
            Boolean result = false;
            try
            {
                httpWebResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                int status = (int)httpWebResponse.StatusCode;
                // Only a 2xx status counts as success. A WebException, including one for 4xx or
                // 5xx, leaves result false, and its response, if any, is closed in the finally.
                if (status >= 200 && status < 300)
                {
                    result = true;
                }
            }
            catch (WebException we)
            {
                httpWebResponse = (HttpWebResponse)we.Response;
            }
            finally
            {
                if (httpWebResponse != null)
                    httpWebResponse.Close();
            }
            // Abort releases the connection even after the response was closed.
            httpWebRequest.Abort();
            return result;
        }

        private static string generateSign(string pathAndQuery, Byte[] data, string key)
        {
            // This is the keyed variant of RestStringSign.sign, and the result is returned as
            // standard Base64, which may contain +, / and =.
            Byte[] signBytes = RestStringSign.sign(pathAndQuery, data, key);
            string sign = Convert.ToBase64String(signBytes);
            return sign;
        }

        public static void postRunAction(Action cmd)
        {
            // Queues the action on thread1, the same worker that postExecute uses.
            thread1.postAction(cmd);
        }

        /// <summary>
        /// HttpConnector connect the network cannot request
        /// put the method in a task and then call
        /// </summary>
        /// <param name="request"></param>
        public static HttpResponse sendExecute(HttpRequest request, int timeout = 3, Action<long> onDataSendLen = null)
        {
            // Runs on the caller's thread and blocks until connect returns. timeout is in seconds,
            // and the empty key selects the native unkeyed signature.
            return connect(request, string.Empty, timeout, onDataSendLen);
        }

        public static void postExecute(HttpRequest request, Action<HttpResponse> onDone, int timeout = 3, Action<long> onDataSendLen = null, bool carrySign = true)
        {
            // The request runs on thread1. onDone gets whatever connect returns, which is null
            // when the call failed and RespCallbackData was not set.
            thread1.postAction(() =>
            {
                HttpResponse response = null;
                response = connect(request, string.Empty, timeout, onDataSendLen, carrySign);
                try
                {
                    onDone(response);
                }
                catch (Exception ex)
                {

                    // An exception from onDone is logged with the response headers and stack trace
                    // and is not rethrown.
                    if (response != null)
                    {
                        log.Info("HttpConnector, exception in onDone, response headers:" + response.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in onDone, exception:" + ex.StackTrace);
                }
            });
        }

        public static void postExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> onDone, int timeout, double delay = 0)
        {
            // Runs on thread2 after the delay; delay is cast to long, so any fraction is dropped
            // (2.9 becomes 2).
            thread2.postActionDelay(() =>
            {
                HttpResponse response = null;

                // No progress callback is passed and carrySign keeps its default, so the signature
                // is always appended.
                response = connect(request, string.Empty, timeout, null);
                try
                {
                    onDone(response);
                }
                catch (Exception ex)
                {

                    if (response != null)
                    {
                        log.Info("HttpConnector, exception in onDone, response headers:" + response.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in onDone, exception:" + ex.StackTrace);
                }
            }, (long)delay);
        }

        public static void postExecuteForContentRecv(HttpRequest request, string key, Action<HttpResponse> onDone, Action<Exception> onException)
        {
            log.Info("HttpConnector, uri:" + LogUtil.Base64Log(request.Uri.ToString()) + ", requestMethod:" + request.Method);

            thread2.postAction(() =>
            {
                try
                {
                    // Passing the caller's key makes signUri take the managed keyed SHA-256 path,
                    // and the timeout is fixed at 30 seconds.
                    HttpResponse response = connect(request, key, 30);
                    if (response == null)
                    {
                        // A null response (a failure without RespCallbackData) is reported as
                        // onException(null), so handlers must accept a null exception.
                        onException(null);
                    }
                    else
                    {
                        onDone(response);
                    }
                }
                catch (Exception e)
                {
                    try
                    {
                        // Exceptions that escape connect or are thrown by onDone end up here; one
                        // thrown by onException itself is only logged.
                        onException(e);
                    }
                    catch (Exception ex)
                    {
                        log.Warn("onException exception ", ex);
                    }
                }
            });
        }

        static private string replaceQueryPhoneURLCode(string QueryString)
        {
            // Encodes the plus after phone= as %2B so the server does not read it as a space; for
            // example ?phone=+123 becomes ?phone=%2B123. Only the literal text phone=+ is changed.
            return QueryString.Replace("phone=+", "phone=%2B");
        }

        /// <summary>
        /// Signs the URI, builds the request, sends the body and turns the reply into an
        /// HttpResponse. Errors never propagate: a protocol error still yields the server's body
        /// and status, other failures yield null, or a 504 response when RespCallbackData is set.
        /// </summary>
        protected static HttpResponse connect(HttpRequest request, string key, int timeout, Action<long> onDataSendLen = null, bool carrySign = true)
        {
            HttpResponse response = null;
            HttpWebRequest httpRequest = null;
            HttpWebResponse httpResponse = null;
            Stream requestStream = null;
            Stream responseStream = null;

            try
            {
                // The signature is taken before the phone replacement is applied to the full URL
                // below; signUri applies the same replacement to the path it signs, so both agree.
                Uri uriWithSign = signUri(request.Uri, request.Data, key, carrySign);
                log.Debug("invoke Uri path:" + uriWithSign.AbsolutePath);

                string url = uriWithSign.ToString();
                url = replaceQueryPhoneURLCode(url);
                Uri tempUri = ResourceHelper.CreateUri(url);
                httpRequest = createWebRequest(url, request.Bypassproxy);

                httpRequest.Method = request.Method;
                // timeout is in seconds here, so sendExecute's default of 3 becomes 3000 ms.
                httpRequest.Timeout = timeout * 1000;
                httpRequest.ContentLength = request.Data == null ? 0 : request.Data.Length;
                httpRequest.Accept = "application/json";
                string contentType = string.Empty;
                // Content-Type cannot be added through Headers on an HttpWebRequest, so it is
                // moved to the ContentType property. Removing it changes the caller's request
                // object, so sending the same object again falls back to JSON.
                if (request.Headers.ContainsKey(HttpRequest.HEADER_CONTENT_TYPE))
                {
                    request.Headers.TryGetValue(HttpRequest.HEADER_CONTENT_TYPE, out contentType);
                    request.Headers.Remove(HttpRequest.HEADER_CONTENT_TYPE);
                }
                if(string.IsNullOrEmpty(contentType))
                {
                    contentType = HttpRequest.CONTENT_TYPE_JSON;
                }

                httpRequest.ContentType = contentType;

                foreach (var header in request.Headers)
                {
                    httpRequest.Headers.Add(header.Key, header.Value);
                }

                // Requests that gzip responses be decompressed automatically.
                httpRequest.AutomaticDecompression = DecompressionMethods.GZip;

                if (request.Data != null)
                {
                    requestStream = httpRequest.GetRequestStream();
                    // Without a progress callback, the whole body is written in one call.
                    if (onDataSendLen == null)
                    {
                        requestStream.Write(request.Data, 0, request.Data.Length);
                    }
                    else
                    {
                        // With buffering disabled, each write goes to the connection rather than
                        // to a local copy, so progress reflects bytes handed to the network.
                        httpRequest.AllowWriteStreamBuffering = false;

                        long sent = 0;
                        long bufMax = 4096;
                        // Writes 4096-byte chunks and reports each chunk size: a 10000-byte body
                        // reports 4096, 4096, then 1808. An empty body still runs once and reports
                        // 0.
                        do
                        {
                            long left = request.Data.Length - sent;
                            long bufSize = (left > bufMax) ? bufMax : left;

                            requestStream.Write(request.Data, (int)sent, (int)bufSize);
                            sent += bufSize;
                            onDataSendLen(bufSize);
                        } while (sent < request.Data.Length);
                    }
                }

                httpResponse = (HttpWebResponse)httpRequest.GetResponse();
                if (httpResponse != null)
                {
                    // The body is wrapped in a GZipStream when the Content-Encoding header names
                    // gzip; otherwise the stream is used as is.
                    if (httpResponse.ContentEncoding.ToLower().Contains("gzip"))
                    {
                        responseStream = new GZipStream(httpResponse.GetResponseStream(), CompressionMode.Decompress);
                    }
                    else
                    {
                        responseStream = httpResponse.GetResponseStream();
                    }
                    response = new HttpResponse();
                    response.RespCallbackData = request.RespCallbackData;
                    //copy all the response header
                    string[] keys = httpResponse.Headers.AllKeys;
                    // Every response header is copied by name before the body is read.
                    for (int index = 0; index < keys.Length; index++)
                    {
                        response.headers.Add(keys[index], httpResponse.Headers.Get(keys[index]));
                    }

                    using (MemoryStream memory = new MemoryStream())
                    {
                        // The whole body is buffered in memory, and the status and bytes are
                        // stored together.
                        responseStream.CopyTo(memory);

                        response.Code = (int)httpResponse.StatusCode;
                        response.Data = memory.ToArray();
                    }
                }
            }
            catch (WebException e)
            {
                log.Error("connect, failed to invoke uri:" + LogUtil.Base64Log(request.Uri.ToString()));
                log.Error("connect, WebException=" + e.ToString());
                // For 4xx and 5xx the server's body is still returned: it is read as text,
                // re-encoded as UTF-8, and paired with the error response's status code. Other
                // statuses, such as timeouts, leave response null.
                if (e.Status == WebExceptionStatus.ProtocolError)
                {
                    using (Stream exceptionStream = e.Response.GetResponseStream())
                    {
                        using (StreamReader reader = new StreamReader(exceptionStream))
                        {
                            string respContent = reader.ReadToEnd();

                            response = new HttpResponse();
                            response.RespCallbackData = request.RespCallbackData;
                            response.Data = Encoding.UTF8.GetBytes(respContent);
                        }
                    }
                    response.Code = (int)((HttpWebResponse)e.Response).StatusCode;
                }
            }
            catch (Exception e)
            {
                // Any other exception is logged and leaves response null.
                log.Error(e.StackTrace);
            }
            finally
            {
                // Cleanup runs on success and on failure, and the response stream is closed before
                // the response itself.
                if (httpRequest != null)
                    httpRequest.Abort();

                if (requestStream != null)
                    requestStream.Close();

                if (responseStream != null)
                    responseStream.Close();

                if (httpResponse != null)
                    httpResponse.Close();

                // When the caller attached callback data but no response was produced, a 504
                // response carrying that data is returned instead of null.
                if (request.RespCallbackData != null && response == null)
                {
                    response = new HttpResponse();
                    response.RespCallbackData = request.RespCallbackData;
                    response.Code = 504;
                }
            }

            return response;
        }

        /// <summary>
        /// Returns the URI with sign=&lt;Base64 SHA-256&gt; appended, or unchanged when carrySign
        /// is false; the signature is computed either way. An empty key picks the native unkeyed
        /// hash and any other key the managed keyed hash. key must not be null, because its Length
        /// is read.
        /// </summary>
        public static Uri signUri(Uri uri, byte[] urlData, string key, bool carrySign)
        {
            StringBuilder urlBuilder = new StringBuilder(uri.ToString());
            // Decides between & and ?: /a?b=1 becomes /a?b=1&sign=..., while /a becomes
            // /a?sign=...
            bool containParam = (uri.Query != null && uri.Query.Length > 0);
            string pathAndQuery = uri.PathAndQuery;

            // The signature is computed over the path and query with the phone replacement
            // applied, which matches the URL connect sends.
            pathAndQuery = replaceQueryPhoneURLCode(pathAndQuery);
            byte[] signData = null;
            if (key.Length == 0)
            {
                signData = RestStringSign.sign(pathAndQuery, urlData);
            }
            else
            {
                signData = RestStringSign.sign(pathAndQuery, urlData, key);
            }

            string sign = "sign=" + Convert.ToBase64String(signData, 0, signData.Length);
            if (carrySign)
            {
                if (containParam)
                {
                    urlBuilder.Append("&");
                }
                else
                {
                    urlBuilder.Append("?");
                }

                urlBuilder.Append(sign);
            }

            try
            {
                return ResourceHelper.CreateUri(urlBuilder.ToString());
            }
            catch (UriFormatException e)
            {
                log.Warn("sign url error.", e);
                // If the signed string no longer parses as a URI, the unsigned input uri is
                // returned, and the request goes out without a signature.
                return uri;
            }
        }

        public static HttpWebRequest createWebRequest(string url, bool bypassproxy = false)
        {
            // SecurityProtocol is a process-wide setting, so this choice is reapplied on every
            // request and affects every connection in the process.
            if(SysInfoUtil.IsSupportTls12()) {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
            } else {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
            }

            HttpWebRequest result = (HttpWebRequest)WebRequest.Create(url);

            log.Info($"current protocol:{ServicePointManager.SecurityProtocol}");

            // A proxy is used only when SetProxy set a port other than -1 and a non-empty host,
            // and the request does not bypass it. Setting Proxy to null makes the request connect
            // directly, ignoring any system proxy.
            if (mProxyPort != -1 && mProxyHost.Length > 0 && !bypassproxy)
            {
                result.Proxy = new WebProxy(mProxyHost, mProxyPort);
            }
            else
            {
                result.Proxy = null;
            }
            return result;
        }

        public static void sendExecuteOnSecondThread(HttpRequest request, Action<HttpResponse> onDone, int timeout)
        {
            // Works like postExecuteOnSecondThread without a delay, but the work is submitted
            // through thread2.sendAction instead of postAction.
            thread2.sendAction(() =>
            {
                HttpResponse response = null;

                response = connect(request, string.Empty, timeout);
                try
                {
                    onDone(response);
                }
                catch (Exception ex)
                {

                    if (response != null)
                    {
                        log.Info("HttpConnector, exception in sendExecuteOnSecondThread, response headers:" + response.headers.ToString());
                    }
                    log.Info("HttpConnector, exception in sendExecuteOnSecondThread, exception:" + ex.StackTrace);
                }
            });
        }
    };
}
