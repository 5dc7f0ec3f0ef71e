using System;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;

namespace Core.Network.Core
{
    /// <summary>
    /// Builds UnityWebRequests from RestRequestInfo descriptions and turns their responses into
    /// status values and response objects.
    /// </summary>
    public static class RestAPIHelper
    {
        /// <summary>
        /// Builds the request for one call. The URL is the host, the call's path, then each path
        /// argument escaped and preceded by "/": host "http://h", path "/api/friends" and args
        /// ("c1", "facebook") give "http://h/api/friends/c1/facebook". A null body sends nothing,
        /// a string is sent as it is (UTF-8), any other object is sent as JSON written with the
        /// given serializer settings. The response body is always kept for reading.
        /// </summary>
        public static UnityWebRequest CreateRequest(string host, RestRequestInfo info, object body, JsonSerializerSettings jsonSerializerSettings, params string[] pathArgs)
        {
            var url = new StringBuilder(host.TrimEnd('/'));
            url.Append(info.path);
            if (pathArgs != null)
            {
                foreach (var arg in pathArgs)
                {
                    url.Append('/');
                    url.Append(Uri.EscapeDataString(arg ?? string.Empty));
                }
            }

            var request = new UnityWebRequest(url.ToString(), info.method);
            request.downloadHandler = new DownloadHandlerBuffer();

            if (body != null)
            {
                var text = body as string;
                if (text == null)
                    text = JsonConvert.SerializeObject(body, jsonSerializerSettings);

                var contentType = info.contentType ?? (body is string ? "text/plain" : "application/json");
                request.uploadHandler = new UploadHandlerRaw(Encoding.UTF8.GetBytes(text));
                request.uploadHandler.contentType = contentType;
                request.SetRequestHeader("Content-Type", contentType);
            }

            return request;
        }

        /// <summary>
        /// Status of a finished request whose response body is not needed.
        /// </summary>
        public static TStatus ProcessRequestResponse<TStatus>(UnityWebRequest request, RestRequestInfo info) where TStatus : struct, IConvertible
        {
            object response;
            return ProcessRequestResponse<TStatus>(request, info, null, out response);
        }

        /// <summary>
        /// Status of a finished request, and its response object when the matching handling
        /// declares a type. A transport failure gives ConnectionFailed; a response code the call
        /// does not expect, a content type other than the declared one, or a body that does not
        /// read as the declared type gives InvalidResponse. A byte[] type hands back the raw body.
        /// </summary>
        public static TStatus ProcessRequestResponse<TStatus>(UnityWebRequest request, RestRequestInfo info, JsonSerializerSettings jsonSerializerSettings, out object response) where TStatus : struct, IConvertible
        {
            response = null;

            if (request.isError)
            {
                Debug.LogWarningFormat("REST request {0} failed: {1}", info, request.error);
                return ToStatus<TStatus>((int)GenericNetworkStatus.ConnectionFailed);
            }

            var handling = info.FindResponse(request.responseCode);
            if (handling == null)
            {
                Debug.LogWarningFormat("REST request {0}: unexpected response code {1}.", info, request.responseCode);
                return ToStatus<TStatus>((int)GenericNetworkStatus.InvalidResponse);
            }

            if (handling.type != null)
            {
                if (handling.type == typeof(byte[]))
                {
                    response = request.downloadHandler.data ?? new byte[0];
                }
                else
                {
                    if (handling.contentType != null && !IsContentType(request.GetResponseHeader("Content-Type"), handling.contentType))
                    {
                        Debug.LogWarningFormat("REST request {0}: response content type '{1}', expected '{2}'.", info, request.GetResponseHeader("Content-Type"), handling.contentType);
                        return ToStatus<TStatus>((int)GenericNetworkStatus.InvalidResponse);
                    }

                    try
                    {
                        response = JsonConvert.DeserializeObject(request.downloadHandler.text, handling.type, jsonSerializerSettings);
                    }
                    catch (JsonException e)
                    {
                        Debug.LogWarningFormat("REST request {0}: response does not read as {1}: {2}", info, handling.type.Name, e.Message);
                        return ToStatus<TStatus>((int)GenericNetworkStatus.InvalidResponse);
                    }

                    if (response == null)
                    {
                        Debug.LogWarningFormat("REST request {0}: empty response.", info);
                        return ToStatus<TStatus>((int)GenericNetworkStatus.InvalidResponse);
                    }
                }
            }

            return ToStatus<TStatus>(handling.status);
        }

        /// <summary>
        /// Compares media types only: "application/json; charset=utf-8" is "application/json".
        /// </summary>
        static bool IsContentType(string header, string expected)
        {
            if (string.IsNullOrEmpty(header))
                return false;
            var mediaType = header.Split(';')[0].Trim();
            return string.Equals(mediaType, expected, StringComparison.OrdinalIgnoreCase);
        }

        static TStatus ToStatus<TStatus>(int value) where TStatus : struct, IConvertible
        {
            return (TStatus)Enum.ToObject(typeof(TStatus), value);
        }
    }
}
