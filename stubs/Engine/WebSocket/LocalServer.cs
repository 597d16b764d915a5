// Stand-in helper (no Unity counterpart): the one address every WWW request and WebSocket connection
// goes to. The environment variable SLOTS_SERVER (default http://127.0.0.1:5080) replaces the scheme,
// host and port of each URL; path and query are kept and the original host travels as the Host header.
using System;

namespace UnityEngine
{
    internal static class LocalServer
    {
        public const string Variable = "SLOTS_SERVER";
        public const string DefaultAddress = "http://127.0.0.1:5080";

        public static Uri Address
        {
            get
            {
                string value = Environment.GetEnvironmentVariable(Variable);
                return new Uri(string.IsNullOrEmpty(value) ? DefaultAddress : value);
            }
        }

        // The URL the request is really sent to; webSocket turns http/https into ws/wss.
        public static Uri Redirect(Uri original, bool webSocket)
        {
            Uri server = Address;
            string scheme = server.Scheme;
            if (webSocket)
            {
                scheme = scheme == Uri.UriSchemeHttps ? "wss" : "ws";
            }
            return new Uri(scheme + "://" + server.Authority + server.AbsolutePath.TrimEnd('/') + original.PathAndQuery);
        }
    }
}
