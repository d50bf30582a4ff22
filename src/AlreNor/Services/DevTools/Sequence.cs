using System;
using System.Collections;
using System.Collections.Generic;
using AlreNor.Tools.Unity;
using UnityEngine;

namespace AlreNor.Services.DevTools
{
    /// <summary>
    /// A list of delays and actions run one after the other as a coroutine on MainThreadExecutor.
    /// Built with Create and the Add* calls, started with Run. Steps before the first delay run
    /// inside Run itself.
    /// </summary>
    public class Sequence
    {
        private readonly List<Func<IEnumerator>> _steps = new List<Func<IEnumerator>>();
        private int _runId;

        /// <summary>
        /// True from Run until the last step has run or StopNow is called.
        /// </summary>
        public bool IsRunning { get; private set; }

        private Sequence() { }

        public static Sequence Create()
        {
            return new Sequence();
        }

        /// <summary>
        /// Waits the given seconds of game time (scaled by Time.timeScale).
        /// </summary>
        public Sequence AddDelay(float seconds)
        {
            _steps.Add(() => WaitGameTime(seconds));
            return this;
        }

        /// <summary>
        /// Waits the given seconds of real time, which still passes while Time.timeScale is 0.
        /// </summary>
        public Sequence AddRealTimeDelay(float seconds)
        {
            _steps.Add(() => WaitRealTime(seconds));
            return this;
        }

        public Sequence AddFrameDelay(int frames = 1)
        {
            _steps.Add(() => WaitFrames(frames));
            return this;
        }

        public Sequence AddAction(Action action)
        {
            _steps.Add(() =>
            {
                action();
                return null;
            });
            return this;
        }

        /// <summary>
        /// Starts the steps after delay seconds of game time. Running again restarts from the first
        /// step and ends the previous run.
        /// </summary>
        public void Run(float delay = 0f)
        {
            _runId++;
            IsRunning = true;
            MainThreadExecutor.ExecuteCoroutine(RunSteps(_runId, delay));
        }

        /// <summary>
        /// Ends the run: no further step starts.
        /// </summary>
        public void StopNow()
        {
            _runId++;
            IsRunning = false;
        }

        private IEnumerator RunSteps(int runId, float delay)
        {
            if (delay > 0f)
            {
                yield return WaitGameTime(delay);
            }

            foreach (Func<IEnumerator> step in _steps.ToArray())
            {
                if (runId != _runId)
                {
                    yield break;
                }

                IEnumerator wait = step();
                if (wait != null)
                {
                    yield return wait;
                }
            }

            if (runId == _runId)
            {
                IsRunning = false;
            }
        }

        private static IEnumerator WaitGameTime(float seconds)
        {
            yield return new WaitForSeconds(seconds);
        }

        private static IEnumerator WaitRealTime(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end)
            {
                yield return null;
            }
        }

        private static IEnumerator WaitFrames(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                yield return null;
            }
        }
    }
}
