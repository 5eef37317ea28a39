/*
 * Query shape that names a set of integer ids and an os string.
 */
namespace TalreRia
{
    public class CertainIdsQuery
    {
        public int[] ids { get; set; }

        public string os { get; set; }
    }
}
