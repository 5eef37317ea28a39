/*
 * Contract for handing an Action to a dispatcher; each implementation decides what the returned
 * bool means.
 */
using System;

namespace MelnoLio.Interfaces
{
    public interface IDispatcherService
    {
        bool Dispatch(Action action);
    }
}
