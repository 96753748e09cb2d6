/*
 * Signs a player in through the Android Twitter plugin and registers them with the puzzle service.
 * Init attaches the auth and user-data callbacks to the shared plugin instance. Login starts
 * authentication, and a successful auth requests user data. The user-data callback builds a User
 * and runs LogOn as a coroutine on the plugin object. LogOn posts the serialized User, and on a
 * numeric reply stores the user with its id in GameSettings; no completion event is raised.
 */
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Social
{
    public class Twitter : ISocialNetwork
    {
        /// <summary>
        /// When this object is finalized both plugin callbacks are set to null, which also removes
        /// any other subscribers on the shared plugin instance.
        /// </summary>
        ~Twitter()
        {
            SA_Singleton<AndroidTwitterManager>.instance.OnUserDataRequestCompleteAction = null;
            SA_Singleton<AndroidTwitterManager>.instance.OnAuthCompleteAction = null;
        }

        public void Init()
        {
            // Returning here also skips subscribing, so the callbacks are attached only by an Init
            // call that finds the plugin uninitialized.
            if (SA_Singleton<AndroidTwitterManager>.instance.IsInited)
            {
                JPLog.Debug("Is already inited!");
                return;
            }

            SA_Singleton<AndroidTwitterManager>.instance.OnUserDataRequestCompleteAction +=
                OnUserDataRequestCompleteAction;
            SA_Singleton<AndroidTwitterManager>.instance.OnAuthCompleteAction += OnAuthCompleteAction;

            SA_Singleton<AndroidTwitterManager>.instance.Init();
        }

        public void Login()
        {
            // An already authenticated session starts nothing here, so this call then leads to no
            // user-data request and no log-on.
            if (!SA_Singleton<AndroidTwitterManager>.instance.IsAuthed)
            {
                SA_Singleton<AndroidTwitterManager>.instance.AuthenticateUser();
            }
        }

        private void OnUserDataRequestCompleteAction(TWResult obj)
        {
            if (obj.IsSucceeded)
            {
                JPLog.Debug("User Data fetched from twitter!");

                var user = CreateUserFromTwitter();
                SA_Singleton<AndroidTwitterManager>.instance.StartCoroutine(LogOn(user));
            }
            else
            {
                JPLog.Error("Error on fetching user data from twitter");
            }
        }

        /// <summary>
        /// Only the name from the plugin is used, placed in FirstName; LastName and UserId stay
        /// unset until LogOn sets the id.
        /// </summary>
        private User CreateUserFromTwitter()
        {
            return new User
            {
                SocialId = SA_Singleton<AndroidTwitterManager>.instance.userInfo.id,
                SocialType = SocialType.Twitter,
                FirstName = SA_Singleton<AndroidTwitterManager>.instance.userInfo.name
            };
        }

        private void OnAuthCompleteAction(TWResult obj)
        {
            JPLog.Debug("OnAuthCompleteAction");
            if (obj.IsSucceeded == false)
                return;
            SA_Singleton<AndroidTwitterManager>.instance.LoadUserData();
        }

        /// <summary>
        /// The response text of a successful request is parsed as the numeric user id.
        /// </summary>
        private IEnumerator LogOn(User user)
        {
            var form = new WWWForm();
            // The whole User object is serialized here, not a trimmed field set as on the Facebook
            // path.
            form.AddField("userAsJson", JsonConvert.SerializeObject(user));
            var client = NetworkAdapter.PostToPuzzleService(PuzzleServiceEndpoint.GetLogOnUrl(), form);

            yield return client;

            int userId;
            if (NetworkAdapter.IsSuccess(client) && int.TryParse(client.text, out userId))
            {
                user.UserId = userId;
                GameSettings.Instance.User = user;
            }
            else
            {
                JPLog.Error("Error on log-on: " + client.error);
            }
        }
    }
}
