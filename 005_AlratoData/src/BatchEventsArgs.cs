/*
 * Carries one batch of change events together with the session they came from and the thread that
 * created the batch.
 */
using System;
using DataObjects.NET;
using System.Threading;

namespace Alrato.Data
{
    public class BatchEventsArgs : EventArgs
    {
        readonly ChangeEventArgsCollection events;
        readonly Session session;
        readonly Thread thread;

        public BatchEventsArgs(ChangeEventArgsCollection events, Session session)
        {
            this.events = events;
            this.session = session;
            // Records the creating thread so that a handler can skip batches raised on a different
            // thread, as the auto-refresh manager does.
            thread = Thread.CurrentThread;
        }

        public ChangeEventArgsCollection Events
        {
            get { return events; }
        }

        public Session Session
        {
            get { return session; }
        }

        public Thread Thread
        {
            get { return thread; }
        }
    }
}
