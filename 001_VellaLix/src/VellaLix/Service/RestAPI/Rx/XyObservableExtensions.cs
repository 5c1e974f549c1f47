/*
 * Reactive Extensions helpers. SubscribeOnTaskPool moves subscription work onto the task pool, and
 * the XySubscribe overloads let callers pass only the handlers they need. Every shorter overload
 * forwards to the four-argument one with nulls, and that one swaps each missing handler for a
 * shared stub from RxStubs before wrapping them with Observer.Create. A missing onError therefore
 * logs the exception instead of leaving the sequence without an error handler, and a missing
 * onNext logs each value.
 */
using System;
using System.Reactive;
using System.Reactive.Concurrency;
using System.Reactive.Linq;

namespace VellaLix.Service.RestAPI.Rx
{
    public static class XyObservableExtensions
    {
        /// <summary>
        /// 使用线程池的线程
        /// </summary>
        /// <typeparam name="TSource"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static IObservable<TSource> SubscribeOnTaskPool<TSource>(this IObservable<TSource> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            // SubscribeOn runs the subscribe call, and later disposal, on
            // TaskPoolScheduler.Default; it does not control which thread delivers notifications,
            // so values may still arrive on the producer's thread.
            return Observable.SubscribeOn<TSource>(source, TaskPoolScheduler.Default);
        }

        /// <summary>
        /// 订阅，无参数方法
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <returns></returns>
        public static System.IDisposable XySubscribe<T>(this System.IObservable<T> source)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            return XySubscribe<T>(source, (Action<T>)null, (Action<Exception>)null, (Action)null);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="onNext"></param>
        /// <returns></returns>
        public static System.IDisposable XySubscribe<T>(this System.IObservable<T> source, System.Action<T> onNext)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return XySubscribe(source, onNext, (System.Action<Exception>)null, (System.Action)null);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="onNext"></param>
        /// <param name="onError"></param>
        /// <returns></returns>
        public static System.IDisposable XySubscribe<T>(this System.IObservable<T> source, System.Action<T> onNext, System.Action<Exception> onError)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            return XySubscribe(source, onNext, onError, (System.Action)null);
        }

        /// <summary>
        /// 订阅
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="source"></param>
        /// <param name="onNext"></param>
        /// <param name="onError"></param>
        /// <param name="onComplete"></param>
        /// <returns></returns>
        public static System.IDisposable XySubscribe<T>(this System.IObservable<T> source, System.Action<T> onNext, System.Action<Exception> onError, System.Action onComplete)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // Null handlers are replaced rather than passed on because Observer.Create rejects a
            // null argument; the stubs keep every overload usable with any mix of omitted
            // handlers.
            if (onNext == null)
            {
                onNext = RxStubs<T>.DefaultOnNext;
            }
            if (onError == null)
            {
                onError = RxStubs.DefaultOnError;
            }
            if (onComplete == null)
            {
                onComplete = RxStubs.DefaultOnComplete;
            }

            // The returned IDisposable ends the subscription; if it is never disposed, the
            // subscription lasts until the source completes or fails.
            return source.Subscribe(Observer.Create(onNext, onError, onComplete));
        }

    }

    public static class RxStubs
    {
        /// <summary>
        /// Shared by every element type: completion does nothing, and an error is written together
        /// with its exception through RxRestAPI.Log.Error.
        /// </summary>
        public static readonly Action DefaultOnComplete = () => { };
        public static readonly Action<Exception> DefaultOnError = ex => RxRestAPI.Log.Error("Rx Default OnError", ex);
    }

    public static class RxStubs<T>
    {
        /// <summary>
        /// Generic, so each element type gets its own typed delegate; the value is placed into the
        /// message with string.Format, which renders a null value as an empty string.
        /// </summary>
        public static readonly Action<T> DefaultOnNext = t => RxRestAPI.Log.Error(string.Format("Rx Default OnNext: {0}", t));
        public static readonly Func<T, T> I = t => t;
    }
}
