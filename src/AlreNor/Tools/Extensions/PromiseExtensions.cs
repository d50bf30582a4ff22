using System;
using AlreNor.Tools.Unity;
using RSG;

namespace AlreNor.Tools.Extensions
{
    /// <summary>
    /// Promise callbacks run on the main thread through MainThreadExecutor, in the Update after the
    /// promise settles, whatever thread settled it.
    /// </summary>
    public static class PromiseExtensions
    {
        /// <summary>
        /// The returned promise settles once onResolved has run: resolved, or rejected with what
        /// onResolved threw or what rejected this promise.
        /// </summary>
        public static IPromise ThenInMainThread<T>(this IPromise<T> promise, Action<T> onResolved)
        {
            Func<T, IPromise> runInMainThread = value =>
            {
                var done = new Promise();
                MainThreadExecutor.ExecuteInUpdate(() =>
                {
                    try
                    {
                        onResolved(value);
                    }
                    catch (Exception e)
                    {
                        done.Reject(e);
                        return;
                    }
                    done.Resolve();
                });
                return done;
            };
            return promise.Then(runInMainThread);
        }

        public static IPromise<T> CatchInMainThread<T>(this IPromise<T> promise, Action<Exception> onRejected)
        {
            return promise.Catch(e =>
            {
                MainThreadExecutor.ExecuteInUpdate(() => onRejected(e));
            });
        }
    }
}
