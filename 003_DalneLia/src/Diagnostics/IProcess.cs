using System.Diagnostics;

namespace DalneLia.Diagnostics
{
    public interface IProcess
    {
        bool CheckProcessExistence(string processName);

        void CloseProcessesIfExist(string processName);

        int StartProcess(ProcessStartInfo startInfo, out string result);

        void StartProcess(ProcessStartInfo startInfo, bool needWaiting = true);
    }
}
