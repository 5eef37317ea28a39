/*
 * Reads the first argument after the executable path once, at type initialization, and turns it
 * into two flags.
 */
using System.Linq;

namespace IxveTix.Parameter
{
    public class AppParameter
    {
        public static readonly string ArgForDPorSW = System.Environment.GetCommandLineArgs().ElementAtOrDefault(1);

        /// <summary>
        /// Exact, case-sensitive match. With no argument ArgForDPorSW is null, so both flags stay
        /// false.
        /// </summary>
        public static readonly bool IsDriverPackage = ArgForDPorSW == "-d";

        public static readonly bool IsSoftwarePackage = ArgForDPorSW == "-s";
    }
}
