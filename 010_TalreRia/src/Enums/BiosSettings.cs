using System;

namespace TalreRia.Enums
{
    /// <summary>
    /// Function: BiosUpdateCommand's Settings
    /// </summary>
    public enum BiosSettingType
    {
        None,
        SetPassword,
        SetKey,
    }

    /// <summary>
    /// Function: SetPassword Type
    /// </summary>
    public enum PasswordType
    {
        New,
        Change,
        Clear,
        Skip
    }

    /// <summary>
    /// Function: SetKey Type
    /// </summary>
    public enum SigningKeyType
    {
        Enroll,
        Update,
        Revocate,
        Skip
    }
}
