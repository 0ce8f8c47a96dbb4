// Part of the DroidHost stand-in for the Android device: the main thread. One thread runs every
// posted callback in turn, as Android's main looper does, and keeps count of the work still open
// so the host can tell when the app has settled.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace DroidHost
{
    public sealed class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<(SendOrPostCallback callback, object state)> _queue = new BlockingCollection<(SendOrPostCallback, object)>();
        readonly Thread _thread;
        int _queued;
        int _operations;

        public MainLoop()
        {
            _thread = new Thread(Run) { IsBackground = true, Name = "main" };
            _thread.Start();
        }

        public bool IsMainThread => Thread.CurrentThread == _thread;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in _queue.GetConsumingEnumerable())
            {
                try
                {
                    callback(state);
                }
                catch (Exception ex)
                {
                    // An exception nothing caught would crash the app on a phone.
                    Console.WriteLine($"[crash] {ex}");
                }
                finally
                {
                    Interlocked.Decrement(ref _queued);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            Interlocked.Increment(ref _queued);
            _queue.Add((d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsMainThread)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
                throw new InvalidOperationException("The main thread failed.", error);
        }

        public T Invoke<T>(Func<T> func)
        {
            T result = default(T);
            Send(_ => result = func(), null);
            return result;
        }

        public void Invoke(Action action) => Send(_ => action(), null);

        public override SynchronizationContext CreateCopy() => this;

        // async void methods (event handlers, commands, OnStart) count as open work until they end.
        public override void OperationStarted() => Interlocked.Increment(ref _operations);

        public override void OperationCompleted() => Interlocked.Decrement(ref _operations);

        /// <summary>
        /// Waits until nothing is queued and no async void method is still running, twice in a
        /// row; false when that does not happen within the timeout.
        /// </summary>
        public bool WaitSettled(TimeSpan timeout)
        {
            var deadline = DateTime.UtcNow + timeout;
            var quiet = 0;
            while (DateTime.UtcNow < deadline)
            {
                quiet = Volatile.Read(ref _queued) == 0 && Volatile.Read(ref _operations) == 0 ? quiet + 1 : 0;
                if (quiet >= 3)
                    return true;
                Thread.Sleep(20);
            }
            return false;
        }
    }
}
