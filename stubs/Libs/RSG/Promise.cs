// Stand-in for the RSG promise library (RSG.Promise, RSG.Promise<T>): synchronous promises with the
// Then/Catch/Done/All members the project calls. Written from the callers.
//
// - A callback runs when its promise settles, on the thread that settles it, or at once when the
//   promise has already settled. Resolve/Reject on a settled promise throws.
// - An exception thrown by a Then/Catch callback rejects the promise that call returned.
// - Catch(Action<Exception>) handles the rejection and resolves its promise (with default(T)).
// - Unhandled rejections are reported (Debug.LogError):
//   * Done() ends a chain: a rejection reaching it is reported at once;
//   * a promise rejected while no Then/Catch/Done is attached to it is reported at the end of that
//     frame if still nothing is attached.
//     Callers that reject a promise before returning it (the store answering synchronously) attach
//     their handlers in the same frame and are not reported.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace RSG
{
    public enum PromiseState
    {
        Pending,
        Rejected,
        Resolved
    }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise<R> Then<R>(Func<IPromise<R>> onResolved);
        IPromise Catch(Action<Exception> onRejected);
        void Done();
    }

    public interface IPromise<T>
    {
        IPromise Then(Action<T> onResolved);
        IPromise Then(Func<T, IPromise> onResolved);
        IPromise<R> Then<R>(Func<T, R> onResolved);
        IPromise<R> Then<R>(Func<T, IPromise<R>> onResolved);
        IPromise<T> Catch(Action<Exception> onRejected);
        IPromise<T> Catch(Func<Exception, IPromise<T>> onRejected);
    }

    /// <summary>
    /// State, waiting callbacks and rejection bookkeeping shared by Promise and Promise<T>.
    /// </summary>
    internal sealed class PromiseCore
    {
        private static readonly List<PromiseCore> unhandled = new List<PromiseCore>();
        private static UnhandledRejectionReporter reporter;

        private List<Action> waiting = new List<Action>();
        private bool handled;

        public PromiseState State;
        public Exception Error;

        /// <summary>Runs the callback once the promise has settled (now if it has).</summary>
        public void Subscribe(Action onSettled)
        {
            lock (this)
            {
                handled = true;
                if (State == PromiseState.Pending)
                {
                    waiting.Add(onSettled);
                    return;
                }
            }
            lock (unhandled)
            {
                unhandled.Remove(this);
            }
            onSettled();
        }

        /// <summary>Settles the promise; setValue runs under the lock before any callback.</summary>
        public void Settle(PromiseState state, Exception error, Action setValue)
        {
            List<Action> toRun;
            bool noHandler;
            lock (this)
            {
                if (State != PromiseState.Pending)
                {
                    // RSG throws its own exception type here, not InvalidOperationException, so a
                    // catch written for one of them does not catch the other.
                    throw new InvalidOperationException("Attempt to settle a promise that is already in state: " + State);
                }
                setValue?.Invoke();
                State = state;
                Error = error;
                toRun = waiting;
                waiting = new List<Action>();
                noHandler = !handled;
            }
            // RSG has no end-of-frame report. There, a rejection with no handler stays silent
            // unless its chain ends in Done.
            if (state == PromiseState.Rejected && noHandler)
            {
                lock (unhandled)
                {
                    unhandled.Add(this);
                }
                EnsureReporter();
            }
            foreach (Action onSettled in toRun)
            {
                onSettled();
            }
        }

        /// <summary>
        /// RSG sends unhandled rejections to its static Promise.UnhandledException event and logs
        /// nothing unless a handler is attached. This stub always logs, giving only the exception's
        /// type name and message, not its stack trace.
        /// </summary>
        public static void Report(Exception error)
        {
            Debug.LogError("Unhandled promise rejection: " + error.GetType().Name + ": " + error.Message);
        }

        public static void ReportUnhandled()
        {
            List<PromiseCore> found;
            lock (unhandled)
            {
                found = new List<PromiseCore>(unhandled);
                unhandled.Clear();
            }
            foreach (PromiseCore core in found)
            {
                Report(core.Error);
            }
        }

        private static void EnsureReporter()
        {
            if (reporter == null)
            {
                // This object exists only in the stub. It appears in the scene after the first
                // rejection that has no handler, and DontDestroyOnLoad keeps it across scene
                // loads.
                GameObject go = new GameObject("RSG unhandled rejections");
                UnityEngine.Object.DontDestroyOnLoad(go);
                reporter = go.AddComponent<UnhandledRejectionReporter>();
            }
        }

        /// <summary>Run a callback; an exception it throws goes to onError instead.</summary>
        public static bool Try(Action callback, Action<Exception> onError)
        {
            try
            {
                callback();
                return true;
            }
            catch (Exception ex)
            {
                onError(ex);
                return false;
            }
        }
    }

    /// <summary>Reports, at the end of each frame, the rejections that got no handler.</summary>
    internal class UnhandledRejectionReporter : MonoBehaviour
    {
        void LateUpdate()
        {
            PromiseCore.ReportUnhandled();
        }
    }

    public class Promise : IPromise
    {
        private readonly PromiseCore core = new PromiseCore();

        public void Resolve()
        {
            core.Settle(PromiseState.Resolved, null, null);
        }

        public void Reject(Exception ex)
        {
            core.Settle(PromiseState.Rejected, ex, null);
        }

        public static IPromise Resolved()
        {
            Promise promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public static IPromise Rejected(Exception ex)
        {
            Promise promise = new Promise();
            promise.Reject(ex);
            return promise;
        }

        private void Subscribe(Action onResolved, Action<Exception> onRejected)
        {
            core.Subscribe(() =>
            {
                if (core.State == PromiseState.Resolved)
                {
                    onResolved();
                }
                else
                {
                    onRejected(core.Error);
                }
            });
        }

        public IPromise Then(Action onResolved)
        {
            Promise result = new Promise();
            Subscribe(() =>
            {
                if (PromiseCore.Try(onResolved, result.Reject))
                {
                    result.Resolve();
                }
            }, result.Reject);
            return result;
        }

        public IPromise<R> Then<R>(Func<IPromise<R>> onResolved)
        {
            Promise<R> result = new Promise<R>();
            Subscribe(() =>
            {
                IPromise<R> next = null;
                if (PromiseCore.Try(() => next = onResolved(), result.Reject))
                {
                    Promise<R>.Forward(next, result);
                }
            }, result.Reject);
            return result;
        }

        public IPromise Catch(Action<Exception> onRejected)
        {
            Promise result = new Promise();
            Subscribe(result.Resolve, ex =>
            {
                if (PromiseCore.Try(() => onRejected(ex), result.Reject))
                {
                    result.Resolve();
                }
            });
            return result;
        }

        public void Done()
        {
            Subscribe(() => { }, ex => PromiseCore.Report(ex));
        }

        internal static void Forward(IPromise from, Promise to)
        {
            if (from == null)
            {
                to.Reject(new NullReferenceException("A Then callback returned no promise."));
                return;
            }
            from.Then(to.Resolve).Catch(to.Reject);
        }
    }

    public class Promise<T> : IPromise<T>
    {
        private readonly PromiseCore core = new PromiseCore();
        private T value;

        public PromiseState CurState { get { return core.State; } }

        public void Resolve(T value)
        {
            core.Settle(PromiseState.Resolved, null, () => this.value = value);
        }

        public void Reject(Exception ex)
        {
            core.Settle(PromiseState.Rejected, ex, null);
        }

        public static IPromise<T> Resolved(T value)
        {
            Promise<T> promise = new Promise<T>();
            promise.Resolve(value);
            return promise;
        }

        public static IPromise<T> Rejected(Exception ex)
        {
            Promise<T> promise = new Promise<T>();
            promise.Reject(ex);
            return promise;
        }

        /// <summary>
        /// Resolves with every value, in the order of the promises, once all have resolved; rejects
        /// with the first rejection.
        /// </summary>
        public static IPromise<IEnumerable<T>> All(IEnumerable<IPromise<T>> promises)
        {
            List<IPromise<T>> list = new List<IPromise<T>>(promises);
            Promise<IEnumerable<T>> result = new Promise<IEnumerable<T>>();
            T[] values = new T[list.Count];
            int remaining = list.Count;
            if (remaining == 0)
            {
                result.Resolve(values);
            }
            for (int i = 0; i < list.Count; i++)
            {
                int index = i;
                list[i].Then(v =>
                {
                    values[index] = v;
                    remaining--;
                    if (remaining == 0 && result.CurState == PromiseState.Pending)
                    {
                        result.Resolve(values);
                    }
                }).Catch(ex =>
                {
                    if (result.CurState == PromiseState.Pending)
                    {
                        result.Reject(ex);
                    }
                });
            }
            return result;
        }

        private void Subscribe(Action<T> onResolved, Action<Exception> onRejected)
        {
            core.Subscribe(() =>
            {
                if (core.State == PromiseState.Resolved)
                {
                    onResolved(value);
                }
                else
                {
                    onRejected(core.Error);
                }
            });
        }

        public IPromise Then(Action<T> onResolved)
        {
            Promise result = new Promise();
            Subscribe(v =>
            {
                if (PromiseCore.Try(() => onResolved(v), result.Reject))
                {
                    result.Resolve();
                }
            }, result.Reject);
            return result;
        }

        public IPromise Then(Func<T, IPromise> onResolved)
        {
            Promise result = new Promise();
            Subscribe(v =>
            {
                IPromise next = null;
                if (PromiseCore.Try(() => next = onResolved(v), result.Reject))
                {
                    Promise.Forward(next, result);
                }
            }, result.Reject);
            return result;
        }

        public IPromise<R> Then<R>(Func<T, R> onResolved)
        {
            Promise<R> result = new Promise<R>();
            Subscribe(v =>
            {
                R converted = default(R);
                if (PromiseCore.Try(() => converted = onResolved(v), result.Reject))
                {
                    result.Resolve(converted);
                }
            }, result.Reject);
            return result;
        }

        public IPromise<R> Then<R>(Func<T, IPromise<R>> onResolved)
        {
            Promise<R> result = new Promise<R>();
            Subscribe(v =>
            {
                IPromise<R> next = null;
                if (PromiseCore.Try(() => next = onResolved(v), result.Reject))
                {
                    Promise<R>.Forward(next, result);
                }
            }, result.Reject);
            return result;
        }

        public IPromise<T> Catch(Action<Exception> onRejected)
        {
            Promise<T> result = new Promise<T>();
            Subscribe(result.Resolve, ex =>
            {
                if (PromiseCore.Try(() => onRejected(ex), result.Reject))
                {
                    result.Resolve(default(T));
                }
            });
            return result;
        }

        public IPromise<T> Catch(Func<Exception, IPromise<T>> onRejected)
        {
            Promise<T> result = new Promise<T>();
            Subscribe(result.Resolve, ex =>
            {
                IPromise<T> next = null;
                if (PromiseCore.Try(() => next = onRejected(ex), result.Reject))
                {
                    Forward(next, result);
                }
            });
            return result;
        }

        internal static void Forward(IPromise<T> from, Promise<T> to)
        {
            if (from == null)
            {
                to.Reject(new NullReferenceException("A callback returned no promise."));
                return;
            }
            from.Then(to.Resolve).Catch(to.Reject);
        }
    }
}
