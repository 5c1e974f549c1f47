/*
 * Request subclass whose constructor only sets the HTTP method to DELETE for the URI.
 */
using System;

namespace VellaLix.Utils.http
{
    /// <summary>
    /// HTTP DELETE请求
    /// </summary>
    public class HttpDelete : HttpRequest
    {
        public HttpDelete(Uri uri) : base(uri)
        {
            this.Method = HttpRequest.METHOD_DELETE;
        }
    }
}
