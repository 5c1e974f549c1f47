/*
 * Holds a response's status code, body bytes, headers and an arbitrary callback object, with
 * helpers to test success, check for a body and read headers.
 */
using System;
using System.Collections.Generic;
using System.Timers;

namespace VellaLix.Utils.http
{
    public class HttpResponse
    {
        private byte[] data;
        private int code;

        public object RespCallbackData { get; set; }

        public Dictionary<string, string> headers = new Dictionary<string, string>();

        public byte[] Data
        {
            get { return data; }
            set { data = value; }
        }

        public int Code
        {
            get { return code; }
            set { code = value; }
        }

        public bool isSuccess()
        {
            // Only 2xx codes count as success, so 3xx, 4xx and 5xx return false.
            return code >= 200 && code < 300;
        }

        public bool hasData()
        {
            return data != null && data.Length > 0;
        }

        public String getHeader(String key)
        {
            if (headers.ContainsKey(key)) {
                return headers[key];
            }
            return null;
        }

        public void putHeader(String key, String value)
        {
            // Dictionary.Add throws if the key is already present, so each header name can be put
            // only once.
            headers.Add(key, value);
        }
    }
}
