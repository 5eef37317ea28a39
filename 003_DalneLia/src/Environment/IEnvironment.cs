namespace DalneLia.Environment
{
    public interface IEnvironment
    {
        void Exit(int exitCode);
    }
}
