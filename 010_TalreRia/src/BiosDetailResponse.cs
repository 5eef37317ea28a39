/*
 * Carries one BIOS version with its release date and link; Link uses a plain backing field.
 */
using System;

namespace TalreRia
{
    public class BiosDetailResponse
    {
        private string _link;
        public string Version { get; set; }

        public string Link
        {
            get { return _link; }
            set { _link = value; }
        }

        public string Release_date { get; set; }

    }
}
