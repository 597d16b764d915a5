// Stand-in for the Facebook account behind the SDK: the user the Facebook stand-in signs in and the Graph
// answers built from it. Env var FACEBOOK_USER_FILE names a JSON file, read at each login:
//   { "id": "...", "name": "...", "email": "...", "access_token": "...", "picture": "https://...",
//     "friends": [ { "id": "...", "name": "..." } ] }
// (email and picture optional). Unset: a small default user with two friends. Picture URLs point at
// graph.facebook.com/<id>/picture, which the WWW stand-in sends to the local server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Facebook.Unity
{
    internal sealed class FacebookUser
    {
        public string Id;
        public string Name;
        public string Email;
        public string Token;
        public string Picture;
        public List<FacebookUser> Friends = new List<FacebookUser>();

        public static FacebookUser Load()
        {
            string path = Environment.GetEnvironmentVariable("FACEBOOK_USER_FILE");
            if (string.IsNullOrEmpty(path))
            {
                FacebookUser user = Make("10000000000001", "Sam Player");
                user.Email = "sam.player@example.com";
                user.Token = "stand-in-token-sam";
                user.Friends.Add(Make("10000000000002", "Alex Friend"));
                user.Friends.Add(Make("10000000000003", "Maria Friend"));
                return user;
            }

            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path)))
            {
                JsonElement root = doc.RootElement;
                FacebookUser user = Make(Text(root, "id"), Text(root, "name"));
                user.Email = Text(root, "email");
                user.Token = Text(root, "access_token") ?? "stand-in-token-" + user.Id;
                user.Picture = Text(root, "picture") ?? user.Picture;
                JsonElement friends;
                if (root.TryGetProperty("friends", out friends))
                {
                    foreach (JsonElement f in friends.EnumerateArray())
                    {
                        user.Friends.Add(Make(Text(f, "id"), Text(f, "name")));
                    }
                }
                return user;
            }
        }

        private static FacebookUser Make(string id, string name)
        {
            return new FacebookUser { Id = id, Name = name, Picture = "https://graph.facebook.com/" + id + "/picture" };
        }

        private static string Text(JsonElement e, string key)
        {
            JsonElement v;
            if (!e.TryGetProperty(key, out v) || v.ValueKind == JsonValueKind.Null) return null;
            return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
        }

        public FacebookUser Find(string id)
        {
            if (id == "me" || id == Id) return this;
            return Friends.Find(f => f.Id == id);
        }

        // The Graph node of this user with the fields asked for, e.g. "email,name,friends.fields(id,name)".
        public Dictionary<string, object> Node(string fields, bool self)
        {
            // Graph always answers a node's id, asked for or not.
            Dictionary<string, object> node = new Dictionary<string, object> { { "id", Id } };
            foreach (string field in SplitFields(string.IsNullOrEmpty(fields) ? "id,name" : fields))
            {
                int open = field.IndexOfAny(new[] { '(', '{' });
                string key = (open < 0 ? field : field.Substring(0, open)).Replace(".fields", "").Trim();
                string sub = open < 0 ? null : field.Substring(open + 1, field.Length - open - 2);
                switch (key)
                {
                    case "id": node["id"] = Id; break;
                    case "name": node["name"] = Name; break;
                    case "first_name": node["first_name"] = Name.Split(' ')[0]; break;
                    case "email": if (self && Email != null) node["email"] = Email; break;
                    case "picture":
                        node["picture"] = new Dictionary<string, object> { { "data", new Dictionary<string, object> { { "url", Picture } } } };
                        break;
                    case "friends":
                        if (!self) break;
                        List<object> data = new List<object>();
                        foreach (FacebookUser f in Friends) data.Add(f.Node(sub, false));
                        node["friends"] = new Dictionary<string, object>
                        {
                            { "data", data }, { "summary", new Dictionary<string, object> { { "total_count", Friends.Count } } }
                        };
                        break;
                }
            }
            return node;
        }

        // Splits on commas that are not inside parentheses or braces.
        private static List<string> SplitFields(string fields)
        {
            List<string> parts = new List<string>();
            int depth = 0, from = 0;
            for (int i = 0; i <= fields.Length; i++)
            {
                char c = i < fields.Length ? fields[i] : ',';
                if (c == '(' || c == '{') depth++;
                else if (c == ')' || c == '}') depth--;
                else if (c == ',' && depth == 0)
                {
                    if (i > from) parts.Add(fields.Substring(from, i - from).Trim());
                    from = i + 1;
                }
            }
            return parts;
        }
    }
}
