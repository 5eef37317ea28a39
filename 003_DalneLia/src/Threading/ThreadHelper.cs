/*
 * Runs an action and then busy-waits on the high-resolution performance counter until at least the
 * given number of milliseconds has passed since the action began.
 */
using System;
using System.Runtime.InteropServices;

namespace DalneLia.Threading
{
    public static class ThreadHelper
    {
        [DllImport(dllName: "Kernel32.dll")]
        static extern bool QueryPerformanceCounter(out long performanceCount);

        [DllImport(dllName: "Kernel32.dll")]
        static extern bool QueryPerformanceFrequency(out long frequency);

        public static void DoTaskAndWaitForMinimumTime(Action mainTask, int minimumTaskMinisecond)
        {
            QueryPerformanceCounter(out long start);

            QueryPerformanceFrequency(out long frequency);

            mainTask();

            long stop;
            // Spins without sleeping. With 250 ms and a frequency of 10000000, it exits once more
            // than 2500000 ticks separate stop and start; a task that already took longer exits
            // after one query.
            do
            {
                QueryPerformanceCounter(out stop);
            } while (((double)(stop - start) / frequency) <= minimumTaskMinisecond / 1000d);
        }
    }
}
