/*
 * BiosFiles groups a BIOS version and release date with a list of BiosFilesDetails, each pairing a
 * BIOS type with its link.
 */
using System;
using System.Collections.Generic;

namespace TalreRia
{  
    public class BiosFiles
    {
        public string Version { get; set; }
        public List<BiosFilesDetails> Bios_files { get; set; }
        public string Release_date { get; set; }
    }

    public class BiosFilesDetails
    {
        public string Bios_type { get; set; }
        public string Link { get; set; }
    }
}
