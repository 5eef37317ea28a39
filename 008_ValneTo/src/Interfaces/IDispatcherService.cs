/*
 * Declares one operation that hands an Action to a dispatcher and returns a bool.
 */
using System;

namespace ValneTo.Interfaces
{
    public interface IDispatcherService
    {
        bool Dispatch(Action action);
    }
}
