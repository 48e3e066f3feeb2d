// Stand-in for Microsoft.Azure.WebJobs 2.x: lets the host wait for a function written as
// `async void`, by counting the operations it starts and keeping the exception it ends with.
using System;
using System.Threading;

namespace Microsoft.Azure.WebJobs
{
    internal class FunctionContext : SynchronizationContext
    {
        private readonly ManualResetEventSlim _done = new ManualResetEventSlim(true);
        private int _pending;

        public Exception Error { get; private set; }

        public override void OperationStarted()
        {
            if (Interlocked.Increment(ref _pending) == 1)
            {
                _done.Reset();
            }
        }

        public override void OperationCompleted()
        {
            if (Interlocked.Decrement(ref _pending) == 0)
            {
                _done.Set();
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            OperationStarted();
            ThreadPool.QueueUserWorkItem(_ =>
            {
                Run(d, state);
                OperationCompleted();
            });
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            Run(d, state);
        }

        /// <summary>
        /// Runs the function with this context current and waits until all it started has ended.
        /// </summary>
        public object Invoke(Func<object> function)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                return function();
            }
            finally
            {
                SetSynchronizationContext(previous);
                _done.Wait();
            }
        }

        private void Run(SendOrPostCallback d, object state)
        {
            var previous = Current;
            SetSynchronizationContext(this);
            try
            {
                d(state);
            }
            catch (Exception ex)
            {
                Error = ex;
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
