using System;
using System.Threading;
using SelsaRen.Common;
using SelsaRen.Common.Logging;

namespace SelsaRen.Engine.Exports
{
    /// <summary>
    /// Runs a visitor on a thread-pool thread while the caller enqueues operations; visit errors
    /// are raised again on the caller's thread.
    /// </summary>
    public sealed class ExportVisitorWorker : IDisposable
    {
        #region Constants
        /// <summary>
        /// Capacity given to the bounded operation buffer.
        /// </summary>
        const int MAX_PENDING_OPERATIONS = 1000;
        #endregion

        #region Construction
        public ExportVisitorWorker(LogExportVisitor visitor)
        {
            m_processingFinished = false;
            m_visitor = visitor;
            m_operations = new OneOnOneBoundedBuffer<ILogOperation>(MAX_PENDING_OPERATIONS);

            // The consumer starts in the constructor, so it is running before the first operation
            // is enqueued.
            ThreadPool.QueueUserWorkItem(delegate(Object threadParam)
            {
                VisitAll();
            });
        }
        #endregion

        #region Public methods
        public void Dispose()
        {
            // Disposes the visitor, which also closes its output; this does not wait for queued
            // operations. The end mark lets a consumer that stopped early stop taking operations.
            m_operations.EnqueueEnd();
            if (m_visitor != null)
                m_visitor.Dispose();
        }

        public void Abort()
        {
            m_abort = true;
        }

        /// <summary>
        /// Enqueues an operation to be visited.
        /// </summary>
        /// <param name="operation">An operation.</param>
        public void EnqueueOperation(ILogOperation operation)
        {
            m_operations.Enqueue(operation);
            // Raises any earlier visit failure at enqueue time, so the producer stops feeding a
            // worker that has quit.
            ThrowVisitExceptionIfExists();
        }

        /// <summary>
        /// Enqueues queue end operation.
        /// </summary>
        public void EnqueueEnd()
        {
            m_operations.EnqueueEnd();
        }

        /// <summary>
        /// Waits the until all enqueued operations processing is finished.
        /// </summary>
        public void WaitUntilFinished()
        {
            // If the worker stopped on an exception, finished is never set and the exception is
            // thrown here instead.
            while (!m_processingFinished)
            {
                // propagate exception if any
                ThrowVisitExceptionIfExists();

                // After Abort this returns without processing finishing.
                if (m_abort) return;

                Thread.Sleep(10);
            }
        }
        #endregion

        #region Private methods
        private void VisitAll()
        {
            do
            {
                // Stops at the first visit failure; the remaining queued operations are taken
                // without being visited, so a producer waiting on the full buffer goes on.
                if (m_abort || m_visitException != null)
                {
                    while (!m_operations.EndIsDequeued)
                        m_operations.Dequeue();
                    return;
                }

                ILogOperation operation = m_operations.Dequeue();

                // A null dequeue is skipped, not treated as the end.
                if (operation != null)
                {
                    ProcessOperation(operation);
                }
            } while (!m_operations.EndIsDequeued);

            m_processingFinished = true;
        }

        private void ThrowVisitExceptionIfExists()
        {
            if (m_visitException != null)
                throw m_visitException;
        }

        private void ProcessOperation(ILogOperation operation)
        {
            try
            {
                operation.Accept(m_visitor);
            }
            catch (Exception ex)
            {
                Logger.Exception(ex);
                // Keeps the exception for the producer; only the first failure stops the loop.
                m_visitException = ex;
            }
        }
        #endregion

        #region Data members
        private bool m_abort;
        private OneOnOneBoundedBuffer<ILogOperation> m_operations;
        private bool m_processingFinished;
        private volatile Exception m_visitException;
        private LogExportVisitor m_visitor;
        #endregion
    }
}
