/*
 * Three states of a generation run: in progress, failed, or complete.
 */
namespace MelnoLio.Enumeration
{
    public enum GeneratingStatus
    {
        Generating,
        GeneratingFailed,
        GeneratingComplete
    }
}
