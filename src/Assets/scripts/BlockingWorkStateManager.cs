/*
 * Tracks startup tasks registered by id and raises AllFinished when one is marked done and no
 * registered task is still loading. The single instance is created on first access to Instance.
 */
using System;
using System.Collections.Generic;
using Assets.scripts.Kernel.Common;

namespace Assets.scripts
{
    public class BlockingWorkStateManager
    {
        public enum WorkId
        {
            LoadConfigurations,
            InitAdBanner,
            LoadProductInfo,
            InitFacebook
        }
        public enum WorkState
        {
            Idle,
            Loading,
            Finished
        }

        private static BlockingWorkStateManager _instance;
        private readonly Dictionary<WorkId, WorkState> _currentWorks = new Dictionary<WorkId, WorkState>();

        public event EventHandler<EventArgs> AllFinished;

        public void RegisterWork(WorkId workId)
        {
            JPLog.Debug("RegisterWork: " + workId);
            // Registering an id again sets it back to Loading.
            _currentWorks[workId] = WorkState.Loading;
        }

        public void NotifyWorkDone(WorkId workId)
        {
            JPLog.Debug("NotifyWorkDone: " + workId);
            // An id that was never registered is added here directly as Finished. AllFinished
            // fires on every such call made while nothing is Loading, so it can fire more than
            // once.
            _currentWorks[workId] = WorkState.Finished;
            if (IsAllWorksFinished())
            {
                JPLog.Debug("IsAllWorksFinished: true");
                if (AllFinished != null)
                {
                    AllFinished(this, EventArgs.Empty);
                }
            }
        }

        public static BlockingWorkStateManager Instance
        {
            get
            {
                if (_instance != null) return _instance;
                _instance = new BlockingWorkStateManager();
                return _instance;
            }
        }

        public bool IsAllWorksFinished()
        {
            // Also true when nothing is registered, since an empty dictionary holds no Loading
            // value.
            return !_currentWorks.ContainsValue(WorkState.Loading);
        }

    }
}
