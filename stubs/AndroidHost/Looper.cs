// Part of AndroidHost, which stands in for the Android device and OS (none exists here): the
// app's one UI thread, as Android's main looper. Everything posted to it (Forms'
// BeginInvokeOnMainThread, every await's continuation, the host's commands) runs there in turn.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace AndroidHost
{
    public sealed class Looper : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> _queue =
            new BlockingCollection<(SendOrPostCallback, object)>();

        public Thread Thread { get; private set; }

        public override void Post(SendOrPostCallback d, object state)
        {
            try
            {
                _queue.Add((d, state));
            }
            catch (InvalidOperationException)
            {
                // The phone is off: nothing runs any more.
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, null);
                done.Wait();
            }
        }

        /// <summary>Runs the work once everything posted before it, and all that this posts in
        /// turn, has run: as a person's next key comes after the screen has settled.</summary>
        public void PostWhenIdle(Action work)
        {
            Post(_ =>
            {
                if (_queue.Count > 0)
                {
                    PostWhenIdle(work);
                    return;
                }
                work();
            }, null);
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>Runs posted work on the calling thread until Quit. A failure is printed, as
        /// a crash report would be, and the loop goes on.</summary>
        public void Run()
        {
            Thread = Thread.CurrentThread;
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine("[ui] unhandled: " + ex);
                }
            }
        }

        public void Quit()
        {
            _queue.CompleteAdding();
        }
    }
}
