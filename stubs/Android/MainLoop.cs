// Stand-in for Android's main (UI) thread looper as Xamarin.Forms' Android platform uses it: one
// thread runs every piece of UI work in order; its SynchronizationContext brings awaits back to it.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLoop
    {
        private static readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static readonly Thread _thread;
        private static int _pending;
        private static long _lastDoneMs;

        static MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public static bool IsMainThread => Thread.CurrentThread == _thread;

        /// Runs after every work item, on the loop (the platform's page tracking).
        internal static event Action AfterEach;

        public static void Post(Action action)
        {
            Interlocked.Increment(ref _pending);
            _queue.Add(action);
        }

        public static void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public static T Invoke<T>(Func<T> func)
        {
            return IsMainThread ? func() : Schedule(func).GetAwaiter().GetResult();
        }

        public static Task InvokeAsync(Func<Task> func)
        {
            return IsMainThread ? func() : Schedule(func).Unwrap();
        }

        private static Task<T> Schedule<T>(Func<T> func)
        {
            var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() =>
            {
                try
                {
                    done.SetResult(func());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task;
        }

        /// <summary>
        /// Checks the condition on the loop every few milliseconds until it holds or time runs out.
        /// </summary>
        public static bool WaitFor(Func<bool> condition, TimeSpan timeout)
        {
            var end = _clock.Elapsed + timeout;
            while (!Invoke(condition))
            {
                if (_clock.Elapsed > end)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        /// <summary>
        /// Waits until the queue has been empty for a short while; false when time runs out first.
        /// </summary>
        public static bool WaitIdle(TimeSpan timeout)
        {
            var end = _clock.Elapsed + timeout;
            // Android's looper has no such wait; timers still in their delay are not counted, so
            // this can return just before one of them fires.
            while (Volatile.Read(ref _pending) > 0 || _clock.ElapsedMilliseconds - Interlocked.Read(ref _lastDoneMs) < 100)
            {
                if (_clock.Elapsed > end)
                {
                    return false;
                }
                Thread.Sleep(10);
            }
            return true;
        }

        internal static void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Task.Delay(interval).ContinueWith(_ => Post(() =>
            {
                if (callback())
                {
                    StartTimer(interval, callback);
                }
            }));
        }

        private static void Run()
        {
            SynchronizationContext.SetSynchronizationContext(new LoopContext());
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                    AfterEach?.Invoke();
                }
                catch (Exception e)
                {
                    // An exception on Android's main thread ends the app; here it is printed and
                    // the loop goes on to the next item.
                    Console.Error.WriteLine($"UNHANDLED on main loop: {e}");
                }
                Interlocked.Exchange(ref _lastDoneMs, _clock.ElapsedMilliseconds);
                Interlocked.Decrement(ref _pending);
            }
        }

        private sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
