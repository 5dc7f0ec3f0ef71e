// Stand-in for UnityEngine.Networking.UnityWebRequest (Unity engine), for building and running off-engine.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// An HTTP request made for real with HttpClient on a worker thread. Send returns an
    /// AsyncOperation that is done when the answer (or the failure) is in. isError means the
    /// request could not be made (host unknown, connection refused, timed out); an HTTP error
    /// status is a normal answer with its responseCode.
    /// </summary>
    public class UnityWebRequest : IDisposable
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly List<KeyValuePair<string, string>> requestHeaders = new List<KeyValuePair<string, string>>();
        private Dictionary<string, string> responseHeaders;
        private CancellationTokenSource cancellation;
        private volatile bool done;
        private volatile bool failed;
        private volatile bool aborted;
        private string errorMessage;
        private long code = -1;

        public UnityWebRequest()
        {
            method = "GET";
            useHttpContinue = true;
        }

        public UnityWebRequest(string url) : this()
        {
            this.url = url;
        }

        public UnityWebRequest(string url, string method) : this(url)
        {
            this.method = method;
        }

        public string url { get; set; }

        public string method { get; set; }

        /// <summary>
        /// Whether a request with a body first asks the server with "Expect: 100-continue".
        /// </summary>
        public bool useHttpContinue { get; set; }

        /// <summary>
        /// Seconds before the request is given up (isError); 0 waits as long as the HTTP client does.
        /// </summary>
        public int timeout { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        public UploadHandler uploadHandler { get; set; }

        public bool isDone
        {
            get { return done; }
        }

        public bool isError
        {
            get { return failed; }
        }

        public string error
        {
            get { return done ? errorMessage : null; }
        }

        /// <summary>
        /// The HTTP status of the answer; -1 while there is none.
        /// </summary>
        public long responseCode
        {
            get { return done ? code : -1; }
        }

        public void SetRequestHeader(string name, string value)
        {
            requestHeaders.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            requestHeaders.Add(new KeyValuePair<string, string>(name, value));
        }

        public string GetResponseHeader(string name)
        {
            string value;
            if (done && responseHeaders != null && responseHeaders.TryGetValue(name, out value))
                return value;
            return null;
        }

        public AsyncOperation Send()
        {
            AsyncOperation operation = new AsyncOperation();
            string requestUrl = url;
            string requestMethod = method;
            bool expectContinue = useHttpContinue;
            KeyValuePair<string, string>[] headers = requestHeaders.ToArray();
            byte[] body = uploadHandler == null ? null : uploadHandler.data;
            string contentType = uploadHandler == null ? null : uploadHandler.contentType;
            DownloadHandler receiver = downloadHandler;
            cancellation = new CancellationTokenSource();
            if (timeout > 0)
                cancellation.CancelAfter(TimeSpan.FromSeconds(timeout));
            CancellationToken token = cancellation.Token;

            Task.Run(async () =>
            {
                try
                {
                    using (HttpRequestMessage message = new HttpRequestMessage(new HttpMethod(requestMethod), requestUrl))
                    {
                        if (body != null)
                        {
                            message.Content = new ByteArrayContent(body);
                            message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType ?? "application/octet-stream");
                        }
                        message.Headers.ExpectContinue = expectContinue && body != null;
                        foreach (KeyValuePair<string, string> header in headers)
                        {
                            if (!message.Headers.TryAddWithoutValidation(header.Key, header.Value) && message.Content != null)
                            {
                                // Content headers (Content-Type and the like) go on the body.
                                message.Content.Headers.Remove(header.Key);
                                message.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                            }
                        }

                        using (HttpResponseMessage response = await client.SendAsync(message, token))
                        {
                            byte[] bytes = await response.Content.ReadAsByteArrayAsync(token);
                            Dictionary<string, string> received = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers.Concat(response.Content.Headers))
                                received[header.Key] = string.Join(", ", header.Value);
                            responseHeaders = received;
                            code = (long)response.StatusCode;
                            if (receiver != null)
                                receiver.ReceiveData(bytes);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    errorMessage = aborted ? "Request aborted" : "Request timeout";
                    failed = true;
                }
                catch (Exception e)
                {
                    errorMessage = e.GetBaseException().Message;
                    failed = true;
                }
                finally
                {
                    done = true;
                    operation.MarkDone();
                }
            });
            return operation;
        }

        /// <summary>
        /// Gives up a request still running (it ends as an error) and releases the handlers.
        /// </summary>
        public void Dispose()
        {
            if (cancellation != null && !done)
            {
                aborted = true;
                cancellation.Cancel();
            }
            if (downloadHandler != null)
                downloadHandler.Dispose();
            if (uploadHandler != null)
                uploadHandler.Dispose();
        }
    }
}
