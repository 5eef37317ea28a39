using System;

namespace DalneLia.Timers
{
    public interface IScheduler
    {
        event Action Alarm;

        void Start();

        void Stop();
    }
}
