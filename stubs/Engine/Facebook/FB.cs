// Stand-in for the Facebook SDK for Unity's FB class (Facebook.Unity): FB, FB.Mobile, FB.Canvas as the
// scripts call them. Login signs in the user of FacebookUser (FACEBOOK_USER_FILE); env var
// FACEBOOK_CANCEL=1 makes every login answer Cancelled. Graph calls answer from that user ("/me" or an id
// with ?fields=..., POST "/me/feed"); shares and app requests succeed with a fresh id; FB.Canvas.Pay
// answers unpaid (the order cancelled). Every callback runs on the next engine frame, as the SDK answers
// later on the main thread. EngineHost.Reset signs out and forgets FB.Init.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public static class FB
    {
        private static FacebookUser _user;
        private static int _nextId;

        static FB()
        {
            EngineHost.Resetting += () =>
            {
                LogOut();
                IsInitialized = false;
            };
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return _user != null; }
        }

        public static void Init(string appId, string clientToken = null, bool cookie = true, bool logging = true,
            bool status = true, bool xfbml = false, bool frictionlessRequests = true, string authResponse = null,
            string javascriptSDKLocale = "en_US", HideUnityDelegate onHideUnity = null, InitDelegate onInitComplete = null)
        {
            // Every argument but onInitComplete is ignored here, and login and Graph calls work
            // without this call, where the SDK throws if FB.Init has not been called.
            IsInitialized = true;
            if (onInitComplete != null) EngineHost.Later(() => onInitComplete());
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null,
            FacebookDelegate<ILoginResult> callback = null)
        {
            FacebookResult result;
            if (Environment.GetEnvironmentVariable("FACEBOOK_CANCEL") == "1")
            {
                LogOut();
                result = FacebookResult.Cancel(new Dictionary<string, object> { { "cancelled", true } });
            }
            else
            {
                // No login dialog is shown; the permissions asked for are echoed back as granted.
                _user = FacebookUser.Load();
                AccessToken.CurrentAccessToken = new AccessToken(_user.Token);
                result = FacebookResult.Success(new Dictionary<string, object>
                {
                    { "access_token", _user.Token }, { "user_id", _user.Id },
                    { "granted_permissions", string.Join(",", permissions ?? new string[0]) }
                });
            }
            Answer(callback, result);
        }

        public static void LogOut()
        {
            _user = null;
            AccessToken.CurrentAccessToken = null;
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null,
            IDictionary<string, string> formData = null)
        {
            // formData is ignored here, unlike the SDK, which sends it with the request.
            Answer(callback, Graph(query, method));
        }

        private static FacebookResult Graph(string query, HttpMethod method)
        {
            if (_user == null)
            {
                return FacebookResult.Failure("An active access token must be used to query information about the current user.", 2500);
            }
            string[] parts = query.TrimStart('/').Split(new[] { '?' }, 2);
            string fields = null;
            if (parts.Length > 1)
            {
                foreach (string pair in parts[1].Split('&'))
                {
                    if (pair.StartsWith("fields=")) fields = Uri.UnescapeDataString(pair.Substring(7));
                }
            }
            string[] path = parts[0].Split('/');
            FacebookUser node = _user.Find(path[0]);
            if (node != null && path.Length == 1 && method == HttpMethod.GET)
            {
                return FacebookResult.Success(node.Node(fields, node == _user));
            }
            if (node == _user && path.Length == 2 && path[1] == "feed" && method == HttpMethod.POST)
            {
                return FacebookResult.Success(new Dictionary<string, object> { { "id", NewId(_user.Id + "_") } });
            }
            if (node == null && path.Length == 1)
            {
                return FacebookResult.Failure("(#803) Some of the aliases you requested do not exist: " + path[0], 803);
            }
            return FacebookResult.Failure("Unsupported " + method + " request: " + query, 100);
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "",
            Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            string postId = NewId((_user != null ? _user.Id : "0") + "_");
            Answer(callback, FacebookResult.Success(new Dictionary<string, object> { { "postId", postId } }, postId));
        }

        public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null,
            IEnumerable<string> excludeIds = null, int? maxRecipients = null, string data = "", string title = "",
            FacebookDelegate<IAppRequestResult> callback = null)
        {
            // filters, excludeIds, maxRecipients, data and title are ignored, and with no to list
            // every friend counts as a recipient instead of the SDK's friend picker.
            List<object> recipients = new List<object>();
            if (to != null) recipients.AddRange(to);
            else if (_user != null) _user.Friends.ForEach(f => recipients.Add(f.Id));
            Answer(callback, FacebookResult.Success(new Dictionary<string, object>
            {
                { "request", NewId("") }, { "to", recipients }
            }));
        }

        /// <summary>
        /// Empty here, so no app event is recorded, unlike the SDK, which sends it to Facebook's
        /// analytics.
        /// </summary>
        public static void LogAppEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
        {
        }

        public static class Mobile
        {
            public static void RefreshCurrentAccessToken(FacebookDelegate<IAccessTokenRefreshResult> callback = null)
            {
                Answer(callback, _user == null
                    ? FacebookResult.Failure("No current access token.", 190)
                    : FacebookResult.Success(new Dictionary<string, object> { { "access_token", _user.Token }, { "user_id", _user.Id } }));
            }
        }

        public static class Canvas
        {
            public static void Pay(string product, string action = "purchaseitem", int quantity = 1, int? quantityMin = null,
                int? quantityMax = null, string requestId = null, string pricepointId = null, string testCurrency = null,
                FacebookDelegate<IPayResult> callback = null)
            {
                const string message = "User canceled the order.";
                Dictionary<string, object> data = new Dictionary<string, object>
                {
                    { "error_code", 1383010 }, { "error_message", message }
                };
                if (requestId != null) data["request_id"] = requestId;
                Answer(callback, FacebookResult.Cancel(data, message));
            }
        }

        private static string NewId(string prefix)
        {
            return prefix + (++_nextId + 1000000000L);
        }

        private static void Answer<T>(FacebookDelegate<T> callback, T result) where T : IResult
        {
            if (callback != null) EngineHost.Later(() => callback(result));
        }

    }
}
