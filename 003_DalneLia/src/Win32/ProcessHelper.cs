using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace DalneLia.Win32
{
    public static class ProcessHelper
    {
        /// <summary>
        ///     Sets information for the specified process, such as its power throttling ("Eco QoS") state
        /// </summary>
        /// <param name="hProcess">Process Handler</param>
        /// <param name="ProcessInformationClass">PROCESS_INFORMATION_CLASS to modify</param>
        /// <param name="ProcessInformation">Structure of type PROCESS_POWER_THROTTLING_STATE</param>
        /// <param name="ProcessInformationSize">Size of the structure "ProcessInformation"</param>
        /// <returns>If false, check out GetLastError WIN32 API function</returns>
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetProcessInformation(
            [In] IntPtr hProcess,
            [In] PROCESS_INFORMATION_CLASS ProcessInformationClass,
            IntPtr ProcessInformation,
            uint ProcessInformationSize);
        
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern bool SetPriorityClass(IntPtr handle, PriorityClass priorityClass);
        
        /// <summary>
        /// Pass <c>null</c> to use your current process' handle
        /// </summary>
        public static void ControlEcoQoS(bool isEnabled, IntPtr? processHandler = null)
        {
            int processStateSize = 0;
            IntPtr stateGlobalRawPointerEnable = IntPtr.Zero;
            IntPtr stateGlobalRawPointerDisable = IntPtr.Zero;
            
            processStateSize = Marshal.SizeOf(typeof(PROCESS_POWER_THROTTLING_STATE));
            stateGlobalRawPointerEnable = Marshal.AllocHGlobal(processStateSize);
            stateGlobalRawPointerDisable = Marshal.AllocHGlobal(processStateSize);
            
            PROCESS_POWER_THROTTLING_STATE enable = new()
            {
                Version = PROCESS_POWER_THROTTLING_STATE.PROCESS_POWER_THROTTLING_CURRENT_VERSION,
                ControlMask = ProcessorPowerThrottlingFlags.PROCESS_POWER_THROTTLING_EXECUTION_SPEED,
                StateMask = ProcessorPowerThrottlingFlags.PROCESS_POWER_THROTTLING_EXECUTION_SPEED
            };
            
            PROCESS_POWER_THROTTLING_STATE disable = new()
            {
                Version = PROCESS_POWER_THROTTLING_STATE.PROCESS_POWER_THROTTLING_CURRENT_VERSION,
                ControlMask = ProcessorPowerThrottlingFlags.PROCESS_POWER_THROTTLING_EXECUTION_SPEED,
                StateMask = ProcessorPowerThrottlingFlags.None
            };
            
            Marshal.StructureToPtr(enable, stateGlobalRawPointerEnable, false);
            Marshal.StructureToPtr(disable, stateGlobalRawPointerDisable, false);
            IntPtr finalHandle = processHandler ?? Process.GetCurrentProcess().Handle;

            SetProcessInformation(finalHandle, PROCESS_INFORMATION_CLASS.ProcessPowerThrottling, isEnabled ? stateGlobalRawPointerEnable : stateGlobalRawPointerDisable, (uint)processStateSize);
            SetPriorityClass(finalHandle, isEnabled ? PriorityClass.IDLE_PRIORITY_CLASS : PriorityClass.NORMAL_PRIORITY_CLASS);

            Marshal.FreeHGlobal(stateGlobalRawPointerEnable);
            Marshal.FreeHGlobal(stateGlobalRawPointerDisable);
        }
        
        [Flags]
        public enum ProcessorPowerThrottlingFlags : uint
        {
            None = 0,
            /// <summary>
            /// This is the "Eco Qos" mode
            /// </summary>
            PROCESS_POWER_THROTTLING_EXECUTION_SPEED = 0x1
        }
        
        public enum PriorityClass : uint
        {
            /// <summary>
            /// Process that has priority above <c>NORMAL_PRIORITY_CLASS</c> but below
            /// <c>HIGH_PRIORITY_CLASS</c>.
            /// Windows 2000/XP: This value is not supported.
            /// </summary>
            ABOVE_NORMAL_PRIORITY_CLASS = 0x00008000,
            /// <summary>
            /// Process that has priority above <c>IDLE_PRIORITY_CLASS</c> but below
            /// <c>NORMAL_PRIORITY_CLASS</c>.
            /// Windows 2000/XP: This value is not supported.
            /// </summary>
            BELOW_NORMAL_PRIORITY_CLASS = 0x00004000,
            /// <summary>
            /// Process that performs time-critical tasks that must be executed immediately.
            /// The threads of the process preempt the threads of normal or idle priority class processes.
            /// </summary>
            HIGH_PRIORITY_CLASS = 0x00000080,
            /// <summary>
            /// Process whose threads run only when the system is idle.
            /// The threads of the process are preempted by the threads of any process running in a higher priority class.
            /// </summary>
            IDLE_PRIORITY_CLASS = 0x00000040,
            /// <summary>
            /// Process with no special scheduling needs.
            /// </summary>
            NORMAL_PRIORITY_CLASS = 0x00000020,
            /// <summary>
            /// Begin background processing mode. The system lowers the resource scheduling priorities
            /// of the process (and its threads) so that it can perform background work
            /// without significantly affecting activity in the foreground.
            /// This value can be specified only if the process handle
            /// is a handle to the current process. The function fails if the process is already in
            /// background processing mode.
            /// Windows Server 2003 and Windows XP/2000: This value is not supported.
            /// </summary>
            PROCESS_MODE_BACKGROUND_BEGIN = 0x00100000,
            /// <summary>
            /// End background processing mode of process.
            /// This value can be specified only if the process handle is a handle to the current process.
            /// The function fails if the process is not in background processing mode.
            /// Windows Server 2003 and Windows XP: This value is not supported.
            /// </summary>
            PROCESS_MODE_BACKGROUND_END = 0x00200000,
            /// <summary>
            /// Process that has the highest possible priority.
            /// The threads of the process preempt the threads of all other processes.
            /// </summary>
            REALTIME_PRIORITY_CLASS = 0x00000100
        }
        
        public enum PROCESS_INFORMATION_CLASS
        {
            ProcessMemoryPriority,
            ProcessMemoryExhaustionInfo,
            ProcessAppMemoryInfo,
            ProcessInPrivateInfo,
            ProcessPowerThrottling,
            ProcessReservedValue1,
            ProcessTelemetryCoverageInfo,
            ProcessProtectionLevelInfo,
            ProcessLeapSecondInfo,
            ProcessInformationClassMax
        }
        
        public struct PROCESS_POWER_THROTTLING_STATE
        {
            public const uint PROCESS_POWER_THROTTLING_CURRENT_VERSION = 1;
            
            public uint Version;
            public ProcessorPowerThrottlingFlags ControlMask;
            public ProcessorPowerThrottlingFlags StateMask;
        }
    }
}
