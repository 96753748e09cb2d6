/*
 * Fetches the configuration entries from the puzzle service and falls back to a built-in set of
 * ads settings. AllowsOffline lets Prepare pass without a connection, and in that case the base
 * class has already set the defaults as Result. Execute issues a GET and deserializes the reply as
 * a Configuration array. A failed request or unreadable JSON stores the defaults through
 * LoadFailed. SignalEnd is reached in every branch because deserialization errors are caught.
 */
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Configurations;
using Assets.scripts.Kernel.Networks;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public class LoadConfigurationsTask : InternetTask<Configuration[]>
    {
        public LoadConfigurationsTask()
        {
            AllowsOffline = true;
        }

        protected override Configuration[] GetDefaultResult()
        {
            return CreateDefaultConfigurations();
        }

        protected override IEnumerator Execute(JigsawBehaviour behaviour)
        {
            SignalStart();

            var endpoint = PuzzleServiceEndpoint.GetConfigurationsUrl();
            var www = NetworkAdapter.GetFromPuzzleService(endpoint);
            yield return www;

            if (NetworkAdapter.IsSuccess(www))
            {
                JPLog.Debug("Result: " + www.text);
                try
                {
                    Result = JsonConvert.DeserializeObject<Configuration[]>(www.text);
                }
                catch (System.Exception exception)
                {
                    LoadFailed(exception);
                }
            }
            else
            {
                LoadFailed(www.error);
            }

            SignalEnd();
        }

        private Configuration[] CreateDefaultConfigurations()
        {
            // Every value is a string; the last entry packs a comma-separated list into a single
            // value.
            var configurationsDefault = new[]
            {
                new Configuration("ads", "banner_enable", "true"),
                new Configuration("ads", "game_count_banner", "2"),
                new Configuration("ads", "game_count_interstitial", "2"),
                new Configuration("ads", "interstitial_after_game", "true"),
                new Configuration("ads", "interstitial_before_game", "true"),
                new Configuration("ads", "interstitial_enable", "true"),
                new Configuration("ads", "interstitial_on_start", "true"),
                new Configuration("ads", "banner_disable_views", "StartView, DetailView")
            };
            return configurationsDefault;
        }


    }
}
