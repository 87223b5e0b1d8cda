/*
 * Implements IAsyncResult with plain settable properties that the code completing an operation
 * fills in. Reading AsyncState rethrows a stored exception instead of returning the state, so a
 * failure reaches whoever reads the result.
 */
using System;
using System.Threading;

namespace MXPBridge
{
    internal class SimpleAsyncResult : IAsyncResult
    {
        #region other properties
        #region isCompleted
        
        public bool IsCompleted { get; set; }

        #endregion
        #region asyncWaitHandle

        public WaitHandle AsyncWaitHandle { get; internal set; }

        #endregion
        #region asyncState

        public object AsyncState
        {
            get
            {
                // A stored Exception takes priority, so callers get the failure rather than a
                // state object that may never have been set.
                if (this.Exception != null)
                    throw this.Exception;
                return this._state;
            }
            internal set
            {
                _state = value;
            }
        }
        private object _state;
        #endregion
        #region completedSynchronously

        /// <summary>
        /// Mirrors IsCompleted, so any operation marked complete also reports that it completed
        /// synchronously.
        /// </summary>
        public bool CompletedSynchronously
        {
            get { return IsCompleted; }
        }
        #endregion
        #region exception

        /// <summary>
        /// Gets the exception.
        /// </summary>
        internal Exception Exception { get; set; }

        #endregion 
        #endregion
    }
}
