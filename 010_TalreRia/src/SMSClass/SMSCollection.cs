/*
 * Plain record of a collection's ID, name and member count.
 */
namespace TalreRia.SMSClass
{
    public class SMSCollection
    {
        public string CollectionID { get; set; }
        public string Name { get; set; }
        public int MemberCount { get; set; }
    }
}
