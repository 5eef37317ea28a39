/*
 * Ends the current process with the given exit code through System.Environment.Exit.
 */
namespace DalneLia.Environment
{
    public class DotNetEnvironment : IEnvironment
    {
        public void Exit(int exitCode)
        {
            System.Environment.Exit(exitCode);
        }
    }
}
