/*
 * Builds an HTTP request whose method is set to PUT for the given URI.
 */
using System;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP PUT请求
    /// </summary>
    public class HttpPut : HttpRequest
    {
        public HttpPut(Uri uri) : base(uri)
        {
            this.Method = HttpRequest.METHOD_PUT;
        }
    }
}
