/*
 * Request subclass whose constructor sets the HTTP method to GET for the URI.
 */
using System;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP GET请求
    /// </summary>
    public class HttpGet : HttpRequest
    {

        public HttpGet(Uri uri) : base(uri)
        {
            this.Method = HttpRequest.METHOD_GET;
        }

    }
}
