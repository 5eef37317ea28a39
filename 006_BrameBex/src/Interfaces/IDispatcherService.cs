namespace BrameBex.Interfaces
{
    using System;

    /// <summary>
    /// Service that can be used to dispatch actions to the UI thread through Dispatcher interface.
    /// </summary>
    public interface IDispatcherService
    {
        /// <summary>
        /// Dispatch action to UI thread asynchronously.
        /// </summary>
        /// <param name="action">Action to be dispatched.</param>
        /// <returns>Return true if invoke asynchronously.</returns>
        public bool Dispatch(Action action);
    }
}
