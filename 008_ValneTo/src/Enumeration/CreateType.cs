/*
 * Declares two creation modes, New and UseExist, and no others.
 */
namespace ValneTo.Enumeration
{
    public enum CreateType
    {
        New,
		UseExist,
    }
}
