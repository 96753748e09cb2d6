/*
 * Runs one GET as a coroutine and keeps its outcome in a status object that others can poll. Get
 * checks the download on each frame, and on each check it looks for a close and for the 30-second
 * deadline. Close only changes that status, and Get notices it on its next check or once the
 * download ends. IsFinished is true for every state except Idle and Running, so an owner can poll
 * it or drop finished clients.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets.scripts.Kernel.Networks
{
    /// <summary>
    /// One request to the puzzle service, run as a coroutine. It ends Completed with its Result,
    /// Error, Timeout when the service takes too long, or Closed when it is closed first.
    /// </summary>
    public class HttpAsyncClient
    {
        private static readonly TimeSpan RequestTimeout = TimeSpan.FromSeconds(30);

        private readonly string _url;

        public HttpAsyncClient(string url)
        {
            _url = url;
            State = new RequestStatus();
        }

        public enum RequestState
        {
            Idle,
            Running,
            Completed,
            Timeout,
            Error,
            Closed
        }

        public RequestStatus State { get; private set; }

        public object Result { get; private set; }

        public bool IsFinished
        {
            get { return State.State != RequestState.Idle && State.State != RequestState.Running; }
        }

        public IEnumerator Get(ContentType contentType)
        {
            State.State = RequestState.Running;
            var www = new WWW(_url);
            // The deadline is fixed when the download starts and is kept in UTC; a request started
            // at time t gives up on the first frame after t plus 30 seconds.
            var deadline = DateTime.UtcNow + RequestTimeout;
            while (!www.isDone)
            {
                // A close takes priority over a timeout in the same frame, and it leaves Result
                // null and Error unset.
                if (State.State == RequestState.Closed)
                {
                    yield break;
                }
                if (DateTime.UtcNow > deadline)
                {
                    State.State = RequestState.Timeout;
                    yield break;
                }
                yield return null;
            }
            // This check runs again after the loop because a close that lands in the frame the
            // download ends is not seen inside the loop, and Completed or Error would otherwise
            // replace it.
            if (State.State == RequestState.Closed)
            {
                yield break;
            }
            if (NetworkAdapter.IsSuccess(www))
            {
                // Result is set before the state turns Completed, so anyone who sees Completed
                // also sees the parsed body.
                Result = contentType.Parse(www.bytes);
                State.State = RequestState.Completed;
            }
            else
            {
                State.Error = new Exception(www.error);
                State.State = RequestState.Error;
            }
        }

        public void Close()
        {
            // A finished request keeps its outcome, and only an Idle or Running one is marked
            // Closed.
            if (!IsFinished)
            {
                State.State = RequestState.Closed;
            }
        }

        public class RequestStatus
        {
            public RequestState State { get; set; }

            public Exception Error { get; set; }
        }

        /// <summary>
        /// What the response body is turned into.
        /// </summary>
        public abstract class ContentType
        {
            public abstract object Parse(byte[] body);
        }

        public class BinaryContentType : ContentType
        {
            public override object Parse(byte[] body)
            {
                return body;
            }
        }
    }
}
