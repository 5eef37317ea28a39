/*
 * Site code and server name pair, both defaulting to empty rather than null.
 */
namespace TalreRia.SMSClass
{
    public class DistributionPointInfo
    {
        public string SiteCode { get; set; } = "";
        public string ServerName { get; set; } = "";
    }
}
