using System;

namespace Core.Network.Core
{
    /// <summary>
    /// Describes one REST call: its HTTP method, the path under the host (path arguments are
    /// appended by RestAPIHelper.CreateRequest), the content type of its body, and how each
    /// expected HTTP response code maps to a status value and a response type.
    /// </summary>
    public class RestRequestInfo
    {
        /// <summary>
        /// One expected response: its HTTP code, the status value it stands for (an int of the
        /// caller's status enum) and, when the response has a body to read, the type to read it
        /// into (byte[] for a raw body) and the content type it must come with (null: any).
        /// </summary>
        public class ResponseHandling
        {
            public long code { get; private set; }
            public int status { get; private set; }
            public Type type { get; private set; }
            public string contentType { get; private set; }

            public ResponseHandling(long code, int status)
                : this(code, status, null, null)
            {
            }

            public ResponseHandling(long code, int status, Type type, string contentType)
            {
                this.code = code;
                this.status = status;
                this.type = type;
                this.contentType = contentType;
            }
        }

        public string method { get; private set; }
        public string path { get; private set; }
        /// <summary>
        /// Content type of the request body; null when the call sends none of its own.
        /// </summary>
        public string contentType { get; private set; }
        public ResponseHandling[] responses { get; private set; }

        public RestRequestInfo(string method, string path, ResponseHandling[] responses)
            : this(method, path, null, responses)
        {
        }

        public RestRequestInfo(string method, string path, string contentType, ResponseHandling[] responses)
        {
            this.method = method;
            this.path = path;
            this.contentType = contentType;
            this.responses = responses ?? new ResponseHandling[0];
        }

        /// <summary>
        /// The handling declared for this HTTP code, or null when the code is not expected.
        /// </summary>
        public ResponseHandling FindResponse(long code)
        {
            return Array.Find(responses, r => r.code == code);
        }

        /// <summary>
        /// "POST /api/login": used in log messages.
        /// </summary>
        public override string ToString()
        {
            return method + " " + path;
        }
    }
}
