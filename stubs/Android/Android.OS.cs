// Stands in for Android.OS of Mono.Android: Bundle, Build, the main Looper and Handler.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    public interface IBinder
    {
    }

    public enum BuildVersionCodes
    {
        M = 23, N = 24, O = 26, P = 28, Q = 29, R = 30, S = 31, SV2 = 32, Tiramisu = 33, UpsideDownCake = 34
    }

    public static class Build
    {
        public static class VERSION
        {
            /// <summary>
            /// The Android version the phone plays.
            /// </summary>
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
        }
    }

    public class Bundle : Java.Lang.Object
    {
        private readonly Dictionary<String, Object> _values = new Dictionary<String, Object>();

        public Boolean ContainsKey(String key) => _values.ContainsKey(key);

        public void PutString(String key, String value) => _values[key] = value;

        public String GetString(String key) => _values.TryGetValue(key, out Object value) ? value as String : null;
    }

    /// <summary>
    /// The message queue of one thread. The main looper is the app's one UI thread: whoever pumps it
    /// (RunOne, RunUntilIdle, Loop) is the main thread, and async continuations started there come back to it.
    /// </summary>
    public sealed class Looper
    {
        private static readonly Object Gate = new Object();
        private static Looper _main;
        private readonly List<(DateTime due, Int64 seq, Action action)> _queue = new List<(DateTime, Int64, Action)>();
        private Int64 _seq;
        private Boolean _quit;

        private Looper(Thread thread)
        {
            Thread = thread;
        }

        public Thread Thread { get; private set; }

        public Boolean IsCurrentThread => Thread == System.Threading.Thread.CurrentThread;

        /// <summary>
        /// The main looper; it belongs to the thread that called PrepareMainLooper.
        /// </summary>
        public static Looper MainLooper
        {
            get
            {
                lock (Gate)
                    return _main ?? (_main = new Looper(null));
            }
        }

        /// <summary>
        /// Makes the calling thread the main thread.
        /// </summary>
        public static void PrepareMainLooper()
        {
            Looper main = MainLooper;
            main.Thread = System.Threading.Thread.CurrentThread;
            SynchronizationContext.SetSynchronizationContext(new LooperSynchronizationContext(main));
        }

        public void Post(Action action, TimeSpan delay)
        {
            lock (_queue)
            {
                _queue.Add((DateTime.UtcNow + delay, _seq++, action));
                Monitor.PulseAll(_queue);
            }
        }

        /// <summary>
        /// The time until the next queued item is due, or null when the queue is empty.
        /// </summary>
        public TimeSpan? NextDue
        {
            get
            {
                lock (_queue)
                {
                    if (_queue.Count == 0)
                        return null;
                    TimeSpan wait = _queue[IndexOfFirst()].due - DateTime.UtcNow;
                    return wait > TimeSpan.Zero ? wait : TimeSpan.Zero;
                }
            }
        }

        /// <summary>
        /// Runs the first due item, if any.
        /// </summary>
        public Boolean RunOne()
        {
            Action action;
            lock (_queue)
            {
                if (_queue.Count == 0)
                    return false;
                Int32 index = IndexOfFirst();
                if (_queue[index].due > DateTime.UtcNow)
                    return false;
                action = _queue[index].action;
                _queue.RemoveAt(index);
            }
            action();
            return true;
        }

        /// <summary>
        /// Runs due items, also those they post, until none is due; gives the number run.
        /// </summary>
        public Int32 RunUntilIdle()
        {
            Int32 count = 0;
            while (RunOne())
                count++;
            return count;
        }

        /// <summary>
        /// Waits up to the timeout for an item to fall due (or be posted) and runs the due items.
        /// </summary>
        public Int32 WaitAndRun(TimeSpan timeout)
        {
            DateTime end = DateTime.UtcNow + timeout;
            lock (_queue)
            {
                while (true)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    TimeSpan? due = _queue.Count == 0 ? (TimeSpan?)null : _queue[IndexOfFirst()].due - DateTime.UtcNow;
                    if (due.HasValue && due.Value <= TimeSpan.Zero || left <= TimeSpan.Zero || _quit)
                        break;
                    Monitor.Wait(_queue, due.HasValue && due.Value < left ? due.Value : left);
                }
            }
            return RunUntilIdle();
        }

        /// <summary>
        /// Runs the queue until Quit is called.
        /// </summary>
        public void Loop()
        {
            _quit = false;
            while (!_quit)
                WaitAndRun(TimeSpan.FromMilliseconds(250));
        }

        public void Quit()
        {
            lock (_queue)
            {
                _quit = true;
                Monitor.PulseAll(_queue);
            }
        }

        private Int32 IndexOfFirst()
        {
            Int32 first = 0;
            for (Int32 i = 1; i < _queue.Count; i++)
            {
                if (_queue[i].due < _queue[first].due || _queue[i].due == _queue[first].due && _queue[i].seq < _queue[first].seq)
                    first = i;
            }
            return first;
        }
    }

    /// <summary>
    /// Sends async continuations of the main thread back to the main looper.
    /// </summary>
    public sealed class LooperSynchronizationContext : SynchronizationContext
    {
        private readonly Looper _looper;

        public LooperSynchronizationContext(Looper looper)
        {
            _looper = looper;
        }

        public override void Post(SendOrPostCallback callback, Object state)
        {
            _looper.Post(() => callback(state), TimeSpan.Zero);
        }

        public override void Send(SendOrPostCallback callback, Object state)
        {
            if (_looper.IsCurrentThread)
            {
                callback(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                _looper.Post(() => { try { callback(state); } finally { done.Set(); } }, TimeSpan.Zero);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
