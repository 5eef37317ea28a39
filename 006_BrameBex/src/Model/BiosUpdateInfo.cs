/*
 * Describes the BIOS update that SccmFunctionManager serializes into the act.exe --update_bios
 * argument. The JsonProperty names fix the lower-case keys in that JSON, whatever the C# property
 * names are.
 */
using Newtonsoft.Json;
using System;

namespace BrameBex.Model
{
    public class BiosUpdatePrerequisite
    {
        [JsonProperty("model")]
        public string Model { get; set; }
    }

    public class BiosUpdateTarget
    {
        [JsonProperty("version")]
        public int Version { get; set; }
        [JsonProperty("file")]
        public string File { get; set; }
        [JsonProperty("hash")]
        public string Hash { get; set; }
    }

    public class BiosUpdateInfo
    {
        [JsonProperty("prerequisite")]
        public BiosUpdatePrerequisite Prerequisite { get; set; }
        
        [JsonProperty("target")]
        public BiosUpdateTarget Target { get; set; }
    }
}
