namespace DalneLia.Environment
{
    public interface IOperationSystem
    {
        void Reboot();

        void ShutDown();
    }
}
