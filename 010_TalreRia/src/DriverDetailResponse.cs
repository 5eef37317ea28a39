/*
 * Carries a driver's vendor, internal category, link and install command; Link is a plain property
 * over a private field.
 */
namespace TalreRia
{
    public class DriverDetailResponse
    {

        private string _link;
        public string Vendor { get; set; }

        public string Internal_category { get; set; }

        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public string Install_command { get; set; }


    }
}
