// Stands in for Android.OS from Mono.Android: Bundle (values by key), Build, and the main thread's Looper. The main
// looper is one thread that runs posted work in order, with a SynchronizationContext, as Android's UI thread does.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<string, Java.Lang.Object> _values = new Dictionary<string, Java.Lang.Object>();

        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        /// <summary>
        /// Any stored value comes back as its text here; Android's getString gives null when the
        /// value under the key is not a string.
        /// </summary>
        public string GetString(string key) => Get(key)?.ToString();

        internal void Put(string key, Java.Lang.Object value) => _values[key] = value;
    }

    public enum BuildVersionCodes
    {
        Q = 29
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// API level 29 here, whatever machine runs it; on Android this is the device's own
            /// level.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Q;
        }
    }

    public sealed class Looper
    {
        private static readonly object Gate = new object();
        private static Looper _mainLooper;

        private readonly Queue<Action> _queue = new Queue<Action>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private int _running;
        private int _operations;
        private int _delayed;
        private long _lastActivity;

        private Looper()
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
            // The main thread is a background thread made on first use of MainLooper, so it does
            // not keep the process running; on Android it is the thread the app starts on.
            Thread = new Thread(Loop) { IsBackground = true, Name = "main" };
            Thread.Start();
        }

        public static Looper MainLooper
        {
            get
            {
                lock (Gate)
                {
                    return _mainLooper ?? (_mainLooper = new Looper());
                }
            }
        }

        public Thread Thread { get; }

        public SynchronizationContext SynchronizationContext { get; }

        public bool IsCurrentThread => Thread.CurrentThread == Thread;

        /// <summary>Errors thrown by work on the main thread; on a phone each one would end the app.</summary>
        public static event Action<Exception> UnhandledException;

        /// <summary>Work queued or running, plus operations begun and not yet ended.</summary>
        public int PendingCount
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count + _running + _operations;
                }
            }
        }

        /// <summary>Time since the main thread last finished a piece of work.</summary>
        public TimeSpan SinceLastActivity => TimeSpan.FromTicks(_clock.Elapsed.Ticks - Interlocked.Read(ref _lastActivity));

        /// <summary>Runs whenever the queue has been emptied, as MessageQueue.IdleHandler does.</summary>
        internal event Action Idle;

        public void Post(Action action)
        {
            lock (_queue)
            {
                _queue.Enqueue(action);
                Monitor.Pulse(_queue);
            }
        }

        /// <summary>Work posted with a delay that has not come due yet.</summary>
        public int DelayedCount => Volatile.Read(ref _delayed);

        public void PostDelayed(Action action, long delayMillis)
        {
            Timer timer = null;
            Interlocked.Increment(ref _delayed);
            timer = new Timer(_ =>
            {
                timer.Dispose();
                Post(action);
                Interlocked.Decrement(ref _delayed);
            });
            timer.Change(Math.Max(0, delayMillis), Timeout.Infinite);
        }

        /// <summary>Marks work that is under way off the main thread (a page load, a pending script timer).</summary>
        public IDisposable BeginOperation()
        {
            lock (_queue)
            {
                _operations++;
            }
            return new Operation(this);
        }

        /// <summary>Runs the action on the main thread and waits for it; inline when already there.</summary>
        public void Invoke(Action action)
        {
            Invoke<object>(() =>
            {
                action();
                return null;
            });
        }

        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrentThread)
            {
                return func();
            }
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try
                    {
                        result = func();
                    }
                    catch (Exception ex)
                    {
                        error = ex;
                    }
                    finally
                    {
                        done.Set();
                    }
                });
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
            return result;
        }

        private void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            while (true)
            {
                Action action;
                lock (_queue)
                {
                    while (_queue.Count == 0)
                    {
                        Monitor.Wait(_queue);
                    }
                    action = _queue.Dequeue();
                    _running = 1;
                }
                Run(action);
                bool empty;
                lock (_queue)
                {
                    empty = _queue.Count == 0;
                }
                if (empty)
                {
                    Run(() => Idle?.Invoke());
                }
                lock (_queue)
                {
                    _running = 0;
                }
                Interlocked.Exchange(ref _lastActivity, _clock.Elapsed.Ticks);
            }
        }

        /// <summary>
        /// The error is reported and the loop goes on with the next work, so later posts still run
        /// where Android would have stopped the app.
        /// </summary>
        private static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                Report(ex);
            }
        }

        internal static void Report(Exception ex)
        {
            Console.Error.WriteLine("Unhandled exception on the main thread: " + ex);
            UnhandledException?.Invoke(ex);
        }

        private sealed class Operation : IDisposable
        {
            private Looper _looper;

            public Operation(Looper looper)
            {
                _looper = looper;
            }

            public void Dispose()
            {
                var looper = Interlocked.Exchange(ref _looper, null);
                if (looper == null)
                {
                    return;
                }
                lock (looper._queue)
                {
                    looper._operations--;
                }
                Interlocked.Exchange(ref looper._lastActivity, looper._clock.Elapsed.Ticks);
            }
        }

        private sealed class LooperSynchronizationContext : SynchronizationContext
        {
            private readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state) => _looper.Invoke(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}
