// Stand-in runtime part: the device's UI thread (Android's main looper) with a SynchronizationContext, so that
// Handler.Post, RunOnUiThread and every `await` in UI code run their continuations on it.
using System;
using System.Collections.Generic;
using System.Threading;

namespace AndroidStandIn
{
    internal sealed class UiThread : SynchronizationContext
    {
        readonly object gate = new object();
        readonly LinkedList<Action> queue = new LinkedList<Action>();
        readonly List<Timer> timers = new List<Timer>();
        readonly Dictionary<Timer, DateTime> dues = new Dictionary<Timer, DateTime>();

        /// <summary>Whether a delayed post is due within the next milliseconds.</summary>
        internal bool HasDelayedWithin(int millis)
        {
            var limit = DateTime.UtcNow.AddMilliseconds(millis);
            lock (gate) foreach (var d in dues.Values) if (d <= limit) return true;
            return false;
        }
        readonly Thread thread;
        bool running, stopped;
        internal int PendingDelayed;

        internal UiThread()
        {
            thread = new Thread(Loop) { IsBackground = true, Name = "android-main" };
            thread.Start();
        }

        internal bool IsCurrent => Thread.CurrentThread == thread;

        internal bool Idle { get { lock (gate) return queue.Count == 0 && !running; } }

        void Loop()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                Action next;
                lock (gate)
                {
                    while (queue.Count == 0 && !stopped) Monitor.Wait(gate);
                    if (stopped) return;
                    next = queue.First.Value;
                    queue.RemoveFirst();
                    running = true;
                }
                try { next(); }
                catch (Exception e) { Host.ReportCrash(e); }
                finally { lock (gate) { running = false; Monitor.PulseAll(gate); } }
            }
        }

        internal void Enqueue(Action action, bool front = false)
        {
            lock (gate)
            {
                if (stopped) return;
                if (front) queue.AddFirst(action); else queue.AddLast(action);
                Monitor.PulseAll(gate);
            }
        }

        internal void EnqueueDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0) { Enqueue(action); return; }
            Interlocked.Increment(ref PendingDelayed);
            Timer timer = null;
            var due = DateTime.UtcNow.AddMilliseconds(delayMillis);
            timer = new Timer(_ =>
            {
                lock (gate) { timers.Remove(timer); dues.Remove(timer); }
                timer.Dispose();
                Interlocked.Decrement(ref PendingDelayed);
                Enqueue(action);
            }, null, Timeout.Infinite, Timeout.Infinite);
            lock (gate) { timers.Add(timer); dues[timer] = due; }
            timer.Change(delayMillis, Timeout.Infinite);
        }

        public override void Post(SendOrPostCallback d, object state) => Enqueue(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) d(state);
            else Invoke(() => { d(state); return 0; });
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs a function on the UI thread and waits for it; its exception is thrown here.</summary>
        internal T Invoke<T>(Func<T> func)
        {
            if (IsCurrent) return func();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Enqueue(() =>
            {
                try { result = func(); }
                catch (Exception e) { error = e; }
                finally { done.Set(); }
            });
            while (!done.Wait(100)) { lock (gate) if (stopped) throw new InvalidOperationException("the device was stopped"); }
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        internal void Stop()
        {
            lock (gate)
            {
                stopped = true;
                foreach (var t in timers) t.Dispose();
                timers.Clear();
                queue.Clear();
                Monitor.PulseAll(gate);
            }
        }
    }
}
