/*
 * Raises Alarm repeatedly at a fixed interval in milliseconds once started, on a
 * System.Timers.Timer thread-pool thread, until Stop is called.
 */
using System;
using System.Timers;

namespace DalneLia.Timers
{
    public class TimerChecker : IScheduler
    {
        public event Action Alarm;
        private readonly Timer _checker;
        public TimerChecker(int checkInterval = 30 * 1000)
        {
            _checker = new Timer();
            _checker.Enabled = false;
            // Interval is in milliseconds; the default 30000 fires every 30 seconds.
            _checker.Interval = checkInterval; // 30 * 1000 = 30 sec
            _checker.Elapsed += new ElapsedEventHandler(OnElapsed);
        }

        public void Start()
        {
            // Start enables the timer; the default AutoReset makes it fire on every interval, not
            // once.
            _checker.Start();
        }

        public void Stop()
        {
            _checker.Stop();
        }

        private void OnElapsed(object sender, ElapsedEventArgs e)
        {
            Alarm?.Invoke();
        }
    }
}
