/*
 * Two-way choice between creating a new item and reusing an existing one.
 */
namespace MelnoLio.Enumeration
{
    public enum CreateType
    {
        New,
        UseExist
    }
}
