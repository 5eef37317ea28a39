/*
 * A property bag for the BIOS password, signing key and BIOS setting choices of one baseline; it
 * holds no logic, so keeping the fields consistent is left to its users.
 */
namespace TalreRia.Model
{
    public class BaselineInfo
    {
        /// <summary>
        /// Both selections default to Skip until a caller sets them.
        /// </summary>
        public Enums.PasswordType SelectedPasswordType { get; set; } = Enums.PasswordType.Skip;
        public Enums.SigningKeyType SelectedSignKeyType { get; set; } = Enums.SigningKeyType.Skip;

        public string CurrentPassword { get; set; }
        public string NewPassword { get; set; }
        public string PasswordDoneKey { get; set; }
        public string PasswordBase64 { get; set; }
        public bool Enrolled { get; set; }

        public string SignPassword { get; set; }
        public string SignKeyFile {  get; set; }
        public string SignPublicKey { get; set; }
        public string SignKeyFilePassword { get; set; }

        public bool IsSetBIOSSetting { get; set; }
        public string BiosSettingModel { get; set; }
        public string ShareFolderPath { get; set; }
        public Enums.BiosSettingType SelectBiosSettingType {  get; set; }
        public string SettingFile { get; set; }
        public string SettingFileSource {  get; set; }

        public string BaselineDoneKey { get; set; }
    }
}
