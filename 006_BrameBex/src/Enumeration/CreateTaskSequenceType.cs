/*
 * Two values, New and AddExist, naming how a task sequence is created.
 */
namespace BrameBex.Enumeration
{
    public enum CreateTaskSequenceType
    {
        New,
        AddExist
    }
}
