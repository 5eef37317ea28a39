/*
 * Declares one Dispatch method that takes an Action and returns a bool.
 */
using System;

namespace IxveTix.Interfaces
{
    public interface IDispatcherService
    {
        bool Dispatch(Action action);
    }
}
