/*
 * Request subclass whose constructor sets the HTTP method to POST for the URI.
 */
using System;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP POST请求
    /// </summary>
    public class HttpPost : HttpRequest
    {
        public HttpPost(Uri uri) : base(uri)
        {
            this.Method = HttpRequest.METHOD_POST;
        }
    }
}
