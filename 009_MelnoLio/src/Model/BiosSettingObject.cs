using System.Collections.Generic;

namespace MelnoLio.Model
{
    /// <summary>
    /// The BIOS settings file as the editor writes it: {"data":[{"item_string":"…","value":"…"}]}.
    /// </summary>
    public class BiosSettingObject
    {
        public List<BiosSettingItem> Data { get; set; }
    }

    public class BiosSettingItem
    {
        public string item_string { get; set; }
        public string value { get; set; }
    }
}
