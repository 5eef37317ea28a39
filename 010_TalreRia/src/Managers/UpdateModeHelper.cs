/*
 * Maps an encrypted mode string to an UpdateMode by exact lookup: only the one stored constant
 * gives debug, and null, empty or any other text gives None.
 */
using System.Collections.Generic;

namespace TalreRia.Managers
{
    public static class UpdateModeHelper
    {
        private static readonly string _encryptedDebugModeValue = "U2FsdGVkX1+67oGW1AQ/duu7IhpLFoNXR4AuA4q6QCY=";

        public static CCWebApiManager.UpdateMode DecrypMode(string encryptedMode)
        {
            var ret = CCWebApiManager.UpdateMode.None;
            var modeDic = new Dictionary<string, CCWebApiManager.UpdateMode>();
            modeDic.Add(_encryptedDebugModeValue, CCWebApiManager.UpdateMode.debug);

            if (!string.IsNullOrEmpty(encryptedMode) && modeDic.ContainsKey(encryptedMode))
            {
                ret = modeDic[encryptedMode];
            }

            return ret;
        }
    }
}
