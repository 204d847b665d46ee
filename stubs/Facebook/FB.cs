// Stand-in for the Facebook SDK's Facebook.Unity.FB: one local user (fixed id and name). Facebook's own dialogs are the
// user's to answer, as the device's dialogs are (StandIn.Dialogs, the start's answer line): the log-in dialog
// (`answer Continue` logs in granting the permissions asked for, `answer Cancel` leaves it), the app request dialog
// (`answer Send <friend id>...` sends it to the friends picked, `answer Cancel`) and the share dialog (`answer Post`,
// `answer Cancel`). Graph calls are answered at once from what the stand-in was told: the user, the permissions
// granted, the score the game posted (friends post none); every call prints what it was asked (a file sent in a form
// by its size in bytes).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using Facebook.MiniJSON;

namespace Facebook.Unity
{
    public class FB
    {
        private const string LocalUserId = "local-player";
        private const string LocalUserName = "Local Player";
        /// <summary>The app id the SDK settings would hold; the stand-in has no settings, so a fixed local id.</summary>
        private const string LocalAppId = "local-app";

        private static readonly List<string> s_GrantedPermissions = new List<string>();
        private static int? s_PostedScore;
        private static int s_PostCount;

        protected FB()
        {
        }

        public static string AppId
        {
            get { return LocalAppId; }
        }

        public static bool IsInitialized { get; private set; }

        public static bool IsLoggedIn
        {
            get { return AccessToken.CurrentAccessToken != null; }
        }

        /// <summary>The logged-in user's id, or an empty string when nobody is logged in.</summary>
        public static string UserId
        {
            get { return IsLoggedIn ? AccessToken.CurrentAccessToken.UserId : string.Empty; }
        }

        public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
        {
            Debug.Log("[FB] Init");
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn("LogInWithReadPermissions", permissions, callback);
        }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            LogIn("LogInWithPublishPermissions", permissions, callback);
        }

        public static void LogOut()
        {
            Debug.Log("[FB] LogOut");
            AccessToken.CurrentAccessToken = null;
            s_GrantedPermissions.Clear();
        }

        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
        {
            string form = formData == null ? "" : " {" + string.Join(", ", formData.Select(p => p.Key + "=" + p.Value)) + "}";
            Debug.Log("[FB] API " + method + " " + query + form);
            Result result = Graph(query, method, formData);
            Debug.Log("[FB] API " + method + " " + query + " -> " + (result.Error != null ? "error: " + result.Error : result.RawResult));
            if (callback != null)
            {
                callback(result);
            }
        }

        /// <summary>The Graph call with a form that may carry files: each file is recorded by its size in bytes.</summary>
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback, WWWForm formData)
        {
            Dictionary<string, string> form = new Dictionary<string, string>(formData.Fields);
            foreach (KeyValuePair<string, byte[]> file in formData.BinaryData)
            {
                form[file.Key] = file.Value.Length + " bytes";
            }
            API(query, method, callback, form);
        }

        public static void AppRequest(string message, IEnumerable<string> to, string filters, IEnumerable<string> excludeIds, int? maxRecipients, string data, string title, FacebookDelegate<IAppRequestResult> callback)
        {
            Debug.Log("[FB] AppRequest title '" + title + "', message '" + message + "'"
                + (to == null ? "" : ", to " + to.ToCommaSeparateList()) + (string.IsNullOrEmpty(data) ? "" : ", data '" + data + "'"));
            if (!IsLoggedIn)
            {
                Answer(callback, Failure("no user is logged in"));
                return;
            }
            Dialogs.Open("[FB] app request dialog '" + title + "': pick the friends to send it to [Send <friend id>...] [Cancel]", words =>
            {
                // The friends the user picked: the words after Send (ids may also be given separated by commas).
                List<string> picked = words.Skip(1).SelectMany(w => w.Split(',')).Where(id => id.Length > 0).ToList();
                bool sent = words.Length > 0 && words[0].Equals("Send", StringComparison.OrdinalIgnoreCase) && picked.Count > 0;
                Debug.Log("[FB] AppRequest " + (sent ? "sent to " + picked.ToCommaSeparateList() : "cancelled"));
                Answer(callback, sent ? Success(new Dictionary<string, object> { { "request", NewPostId() }, { "to", picked.ToCommaSeparateList() } })
                    : Cancelled());
            });
        }

        public static void ShareLink(Uri contentURL = null, string contentTitle = "", string contentDescription = "", Uri photoURL = null, FacebookDelegate<IShareResult> callback = null)
        {
            string post = contentURL + " title '" + contentTitle + "', description '" + contentDescription + "'" + (photoURL == null ? "" : ", photo " + photoURL);
            Debug.Log("[FB] ShareLink " + post);
            if (!IsLoggedIn)
            {
                Answer(callback, Failure("no user is logged in"));
                return;
            }
            Dialogs.Open("[FB] share dialog: " + post + " [Post] [Cancel]", words =>
            {
                bool posted = words.Length > 0 && words[0].Equals("Post", StringComparison.OrdinalIgnoreCase);
                string id = posted ? NewPostId() : null;
                Debug.Log("[FB] ShareLink " + (posted ? "posted as " + id + ": " + post : "cancelled"));
                Answer(callback, posted ? Success(new Dictionary<string, object> { { "postId", id } }) : Cancelled());
            });
        }

        private static void LogIn(string call, IEnumerable<string> permissions, FacebookDelegate<ILoginResult> callback)
        {
            List<string> asked = permissions == null ? new List<string>() : permissions.ToList();
            Debug.Log("[FB] " + call + "(" + asked.ToCommaSeparateList() + ")");
            Dialogs.Open("[FB] log-in dialog: continue as '" + LocalUserName + "', allowing " + asked.ToCommaSeparateList() + " [Continue] [Cancel]", words =>
            {
                if (words.Length == 0 || !words[0].Equals("Continue", StringComparison.OrdinalIgnoreCase))
                {
                    Debug.Log("[FB] " + call + ": cancelled" + (IsLoggedIn ? ", still logged in" : ""));
                    Answer(callback, Cancelled());
                    return;
                }
                foreach (string permission in asked)
                {
                    if (!s_GrantedPermissions.Contains(permission))
                    {
                        s_GrantedPermissions.Add(permission);
                    }
                }
                AccessToken.CurrentAccessToken = new AccessToken(LocalUserId, s_GrantedPermissions);
                Debug.Log("[FB] " + call + ": logged in local user '" + LocalUserName + "' (id " + LocalUserId + "), permissions " + s_GrantedPermissions.ToCommaSeparateList());
                Answer(callback, Success(new Dictionary<string, object>
                {
                    { "user_id", LocalUserId },
                    { "permissions", s_GrantedPermissions.ToCommaSeparateList() }
                }));
            });
        }

        private static void Answer<T>(FacebookDelegate<T> callback, Result result) where T : IResult
        {
            if (callback != null)
            {
                callback((T)(IResult)result);
            }
        }

        /// <summary>A dialog the user closed: no error, nothing done.</summary>
        private static Result Cancelled()
        {
            return new Result(null, Json.Serialize(new Dictionary<string, object> { { "cancelled", true } }));
        }

        /// <summary>Answers a Graph API path from what is known of the local user.</summary>
        private static Result Graph(string query, HttpMethod method, IDictionary<string, string> formData)
        {
            if (!IsLoggedIn)
            {
                return Failure("no user is logged in");
            }
            string path = query ?? string.Empty;
            int queryStart = path.IndexOf('?');
            if (queryStart >= 0)
            {
                path = path.Substring(0, queryStart);
            }
            string[] parts = path.Trim('/').Split('/');
            string node = parts[0];
            string edge = parts.Length > 1 ? parts[1] : string.Empty;
            bool isUser = node == "me" || node == LocalUserId;
            bool isApp = node == LocalAppId;

            if (method == HttpMethod.GET)
            {
                if (isUser && parts.Length == 1)
                {
                    return Success(new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName } });
                }
                if (isUser && edge == "permissions")
                {
                    Dictionary<string, object> granted = new Dictionary<string, object>();
                    foreach (string permission in s_GrantedPermissions)
                    {
                        granted[permission] = 1;
                    }
                    return Success(new Dictionary<string, object> { { "data", new List<object> { granted } } });
                }
                if (isUser && edge == "friends")
                {
                    return Success(new Dictionary<string, object> { { "data", new List<object>() } });
                }
                if ((isUser || isApp) && edge == "scores")
                {
                    // The scores of the user and of friends who play: only the local user's, once posted.
                    List<object> scores = new List<object>();
                    if (s_PostedScore.HasValue)
                    {
                        scores.Add(new Dictionary<string, object>
                        {
                            { "user", new Dictionary<string, object> { { "id", LocalUserId }, { "name", LocalUserName } } },
                            { "score", s_PostedScore.Value }
                        });
                    }
                    return Success(new Dictionary<string, object> { { "data", scores } });
                }
            }
            else
            {
                if (isUser && edge == "scores")
                {
                    string text;
                    int score;
                    if (formData == null || !formData.TryGetValue("score", out text) || !int.TryParse(text, out score))
                    {
                        return Failure("a score must be given as a whole number");
                    }
                    s_PostedScore = score;
                    return Success(new Dictionary<string, object> { { "success", true } });
                }
                if (isUser && (edge == "feed" || edge == "photos"))
                {
                    return Success(new Dictionary<string, object> { { "id", NewPostId() } });
                }
            }
            return Failure("unknown path " + method + " " + query);
        }

        private static string NewPostId()
        {
            s_PostCount++;
            return LocalUserId + "_" + s_PostCount;
        }

        private static Result Success(Dictionary<string, object> answer)
        {
            return new Result(null, Json.Serialize(answer));
        }

        private static Result Failure(string message)
        {
            return new Result(message, Json.Serialize(new Dictionary<string, object>
            {
                { "error", new Dictionary<string, object> { { "message", message } } }
            }));
        }
    }
}

namespace Facebook
{
    /// <summary>
    /// The same FB as Facebook.Unity.FB, for code written against the older SDK that reaches FB through
    /// `using Facebook;` (ScaleformMovie).
    /// </summary>
    public sealed class FB : Facebook.Unity.FB
    {
        private FB()
        {
        }
    }
}
