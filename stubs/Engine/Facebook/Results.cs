// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces the scripts' callbacks
// take, the delegates, HttpMethod and AccessToken. One plain result class carries every answer.
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);

    public enum HttpMethod
    {
        GET,
        POST,
        DELETE
    }

    public interface IResult
    {
        string Error { get; }
        IDictionary<string, object> ResultDictionary { get; }
        string RawResult { get; }
        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult { }
    public interface IGraphResult : IResult { }
    public interface IPayResult : IResult { }
    public interface IAppRequestResult : IResult { }
    public interface IAccessTokenRefreshResult : IResult { }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public class AccessToken
    {
        public static AccessToken CurrentAccessToken { get; internal set; }

        /// <summary>
        /// Only the token string is kept; the SDK's AccessToken also carries the user id,
        /// permissions and expiry.
        /// </summary>
        public string TokenString { get; private set; }

        internal AccessToken(string tokenString)
        {
            TokenString = tokenString;
        }
    }

    // The answer the stand-in hands to every callback: RawResult is the JSON text of ResultDictionary.
    internal sealed class FacebookResult : ILoginResult, IGraphResult, IPayResult, IAppRequestResult,
        IAccessTokenRefreshResult, IShareResult
    {
        private static readonly JsonSerializerOptions _json = new JsonSerializerOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        public string Error { get; private set; }
        public IDictionary<string, object> ResultDictionary { get; private set; }
        public string RawResult { get; private set; }
        public bool Cancelled { get; private set; }
        public string PostId { get; private set; }

        public static FacebookResult Success(Dictionary<string, object> data, string postId = null)
        {
            return new FacebookResult { ResultDictionary = data, RawResult = JsonSerializer.Serialize(data, _json), PostId = postId };
        }

        public static FacebookResult Failure(string message, int code, bool cancelled = false)
        {
            Dictionary<string, object> error = new Dictionary<string, object>
            {
                { "message", message }, { "type", "OAuthException" }, { "code", code }
            };
            FacebookResult r = Success(new Dictionary<string, object> { { "error", error } });
            r.Error = message;
            r.Cancelled = cancelled;
            return r;
        }

        public static FacebookResult Cancel(Dictionary<string, object> data, string error = null)
        {
            FacebookResult r = Success(data);
            r.Cancelled = true;
            r.Error = error;
            return r;
        }

        public override string ToString()
        {
            return RawResult;
        }
    }
}
