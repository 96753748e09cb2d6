/*
 * Sends an array of play histories to the service as one JSON string in a form field named data,
 * and sets Result to whether the post succeeded.
 */
using System.Collections;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Networks;
using Assets.scripts.Kernel.Stats;
using Newtonsoft.Json;
using UnityEngine;

namespace Assets.scripts.Kernel.Tasks
{
    public sealed class PushHistoryTask : InternetTask<bool>
    {
        private readonly PlayHistory[] _histories;


        public PushHistoryTask(PlayHistory[] histories)
        {
            _histories = histories;
            AllowsOffline = true;
        }


        protected override bool GetDefaultResult()
        {
            return false;
        }


        protected override IEnumerator Execute(JigsawBehaviour behaviour)
        {
            SignalStart();

            var form = new WWWForm();
            // The whole array is serialized into this single field, and a null array is sent as
            // JSON null.
            form.AddField("data", JsonConvert.SerializeObject(_histories));
            var client = NetworkAdapter.PostToPuzzleService(PuzzleServiceEndpoint.GetInsertPlayHistoryUrl(), form);

            yield return client;

            if (NetworkAdapter.IsSuccess(client))
            {
                Result = true;
            }
            else
            {
                // Failure is only logged. SignalError is not called, so the Error event does not
                // fire for this task.
                Result = false;
                JPLog.Error(client.error);
            }

            SignalEnd();
        }
    }
}
