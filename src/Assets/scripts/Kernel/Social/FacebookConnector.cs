/*
 * Signs a player in through the SPFacebook plugin and registers them with the puzzle service.
 * Login resets and rewires the plugin's auth and user-data callbacks. A successful auth requests
 * user data, which builds a User from the plugin profile and starts the LogOn coroutine on the
 * plugin object. LogOn posts the user as JSON and takes the numeric id from the reply. It then
 * loads the small profile picture, and only after that stores the user in GameSettings and raises
 * OnLoginCompleted. OnInitCompleted fires either at once or from the plugin's init callback.
 */
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Social
{
    public class FacebookConnector : ISocialNetwork
    {
        /// <summary>
        /// The three callbacks start as empty lambdas, so raising them does nothing until a caller
        /// replaces them; the null checks only matter if a caller assigns null.
        /// </summary>
        public System.Action OnLoginFailed = () => { };
        public System.Action OnLoginCompleted = () => { };
        public System.Action OnInitCompleted = () => { };

        public void Init()
        {
            // An already initialized plugin is not initialized again, so OnInitCompleted is raised
            // here directly instead of through the plugin callback.
            if (SPFacebook.instance.IsInited)
            {
                JPLog.Debug("Is already inited!");
                if (OnInitCompleted != null)
                    OnInitCompleted();
                return;
            }

            // The handler is subscribed before Init is called so it is attached when the plugin
            // raises its completion event.
            SPFacebook.instance.OnInitCompleteAction += OnInitCompleteInternal;
            SPFacebook.instance.Init();
        }

        private void OnInitCompleteInternal()
        {
            if(OnInitCompleted != null)
                OnInitCompleted();
        }

        private void OnInternalUserDataRequestComplete(FBResult fbResult)
        {
            if (fbResult.Error == null)
            {
                var user = CreateUserInfoFromFacebook();
                SPFacebook.instance.StartCoroutine(LogOn(user));
            }
            else
            {
                JPLog.Error("request facebook userdata failed: " + fbResult.Error);
            }
        }

        public void Login()
        {
            // Assigning null drops every handler on these two plugin events, including those from
            // earlier Login calls, so each login runs the chain below once.
            SPFacebook.instance.OnAuthCompleteAction = null;
            SPFacebook.instance.OnUserDataRequestCompleteAction = null;

            SPFacebook.instance.OnAuthCompleteAction += OnInternalAuth;
            SPFacebook.instance.OnUserDataRequestCompleteAction +=
                OnInternalUserDataRequestComplete;

            SPFacebook.instance.Login();
        }

        public bool IsLoggedIn()
        {
            return SPFacebook.instance.IsLoggedIn;
        }

        /// <summary>
        /// Posts the user as JSON. The response body must be the numeric user id; any other text
        /// fails the login.
        /// </summary>
        private IEnumerator LogOn(User user)
        {
            var form = new WWWForm();
            var userJson = GetUserJsonForServer(user);
            form.AddField("userAsJson", userJson);
            var url = PuzzleServiceEndpoint.GetLogOnUrl();
            var www = NetworkAdapter.PostToPuzzleService(url, form);

            yield return www;
            int userId;
            // With a reply body of "42", UserId becomes 42; a failed request, or a body such as
            // "OK" or an empty string, ends in OnLoginFailed.
            if (NetworkAdapter.IsSuccess(www) && int.TryParse(www.text, out userId))
            {
                user.UserId = userId;
                // The user is stored and OnLoginCompleted raised only inside the avatar callback,
                // so listeners see a user whose AvatarData already holds the JPG bytes.
                LoadAvatar(userInfo =>
                {
                    var avatar = userInfo.GetProfileImage(FacebookProfileImageSize.small);
                    user.AvatarData = avatar.EncodeToJPG();
                    GameSettings.Instance.User = user;
                    if (OnLoginCompleted != null)
                        OnLoginCompleted();
                });
            }
            else
            {
                if (OnLoginFailed != null)
                    OnLoginFailed();
                JPLog.Error("Error:" + www.error);
            }
        }

        private static void LoadAvatar(System.Action<FacebookUserInfo> avatarLoaded)
        {
            // The handler is added before the load is requested so it is attached when the plugin
            // raises the image-loaded event.
            SPFacebook.instance.userInfo.OnProfileImageLoaded += avatarLoaded;
            SPFacebook.instance.userInfo.LoadProfileImage(FacebookProfileImageSize.small);
        }

        private static User CreateUserInfoFromFacebook()
        {
            // UserId is not set here; LogOn fills it in from the server reply.
            var user = new User
            {
                FirstName = SPFacebook.instance.userInfo.first_name,
                LastName = SPFacebook.instance.userInfo.last_name,
                SocialId = SPFacebook.instance.userInfo.id,
                SocialType = SocialType.Facebook
            };
            return user;
        }

        private void OnInternalAuth(FBResult result)
        {
            // Success is judged by the plugin's IsLoggedIn flag, not by the result object; the
            // user-data request then continues the chain in OnInternalUserDataRequestComplete.
            if (SPFacebook.instance.IsLoggedIn)
            {
                SPFacebook.instance.LoadUserData();
            }
            else if (OnLoginFailed != null)
            {
                // The error is logged only in this branch, so when OnLoginFailed is null a failed
                // auth leaves no log.
                OnLoginFailed();
                JPLog.Error("Failed to log in: " + result.Error);
            }
        }

        /// <summary>
        /// Shape of the user sent to the server: only these seven fields are serialized, so other
        /// User members such as AvatarData stay out of the posted JSON.
        /// </summary>
        private class UserJson
        {
            public int UserId { get; set; }
            public string SocialId { get; set; }
            public SocialType SocialType { get; set; }
            public string FirstName { get; set; }
            public string MiddleName { get; set; }
            public string LastName { get; set; }
            public System.DateTime? Birthday { get; set; }
        }

        private static string GetUserJsonForServer(User user)
        {
            var userJson = ConverToUserJson(user);
            return JsonConvert.SerializeObject(userJson);
        }

        private static UserJson ConverToUserJson(User user)
        {
            return new UserJson
            {
                UserId = user.UserId,
                SocialId = user.SocialId,
                SocialType = user.SocialType,
                FirstName = user.FirstName,
                MiddleName = user.MiddleName,
                LastName = user.LastName,
                Birthday = user.Birthday
            };
        }
    }
}
