/*
 * Three values for how a task sequence is handled: None, New or AddExist.
 */
namespace IxveTix.Enumeration
{
    public enum CreateTaskSequenceType
    {
        None,
        New,
        AddExist,
    }
}
