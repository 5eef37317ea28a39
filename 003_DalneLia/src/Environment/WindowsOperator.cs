/*
 * Restarts or powers off Windows at once by launching shutdown with a zero-second delay and either
 * /r or /s.
 */
using System.Diagnostics;

namespace DalneLia.Environment
{
    public class WindowsOperator : IOperationSystem
    {
        public void Reboot()
        {
            Process.Start("shutdown", $"/t 0 /r");
        }

        public void ShutDown()
        {
            Process.Start("shutdown", $"/t 0 /s");
        }
    }
}
