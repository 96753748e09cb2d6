/*
 * On scene start, runs the queued cross actions from AfterGameActionQueue. After a one-second wait
 * it dequeues and runs one action per frame until the queue is empty, and it clears the queue when
 * the object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.scripts.Kernel.Common;
using Assets.scripts.Kernel.Products;
using UnityEngine;

namespace Assets.scripts
{
    public class MainSceneStartBehavior : JigsawBehaviour
    {
        private void Start()
        {
            StartCoroutine(RunOnce());
        }

        private static IEnumerator RunOnce()
        {
            var actions = AfterGameActionQueue.Instance.CrossActions;
            // An empty queue ends the coroutine at once and skips the wait.
            if (actions.Count == 0)
                yield break;

            yield return new WaitForSeconds(1);
            // Count is checked on each pass, so actions enqueued in the meantime also run.
            while (actions.Count > 0)
            {
                var action = actions.Dequeue();
                action.Act();
                yield return null;
            }
        }


        private void OnDestroy()
        {
            // Actions still queued are dropped here rather than left for a later scene.
            AfterGameActionQueue.Instance.CrossActions.Clear();
        }
    }
}
