/*
 * Answers IInfrastructure by delegating to InfrastructureHelper and WmiHelper, then trims the
 * first WMI model string with regular expressions to get a primary or second model name.
 */
using System.Linq;
using System.Text.RegularExpressions;

namespace DalneLia.Infrastructure
{
    public class Infrastructure : IInfrastructure
    {
        public bool IsBriveriaProduct()
        {
            return InfrastructureHelper.IsBriveriaProduct();
        }
        public bool IsCertainModel(string[] modelNames)
        {
            return InfrastructureHelper.IsCertainModel(modelNames);
        }

        public string GetDevicePrimaryModelName()
        {
            return GetModelNameFromDeviceModelName(WmiHelper.GetDeviceModelNames("Model").First());
        }

        public string GetDeviceSecondModelName()
        {
            return GetSecondModelNameFromDeviceModelName(WmiHelper.GetDeviceModelNames("Model").First());
        }

        public string GetBiosInformation(string field)
        {
            return WmiHelper.GetBiosInformation(field).First();
        }

        private static string GetModelNameFromDeviceModelName(string modelName)
        {
            // Drops each underscore with the word characters after it, then every word followed by
            // whitespace; e.g. "Ab Cd_E1" becomes "Ab Cd", then "Cd".
            return Regex.Replace(Regex.Replace(modelName, "[_]\\w+", string.Empty), "\\w*\\s", string.Empty);
        }

        private static string GetSecondModelNameFromDeviceModelName(string modelName)
        {
            string secondModelName = "";
            string[] modelNames = modelName.Split('_');
            if (modelNames.Length > 2)
            {
                // More than two segments: e.g. "A_B_C" loses every occurrence of "A", then its
                // leading underscore, giving "B_C".
                secondModelName = modelName.Replace(modelNames[0], "").Remove(0, 1);
            }
            else if (modelNames.Length <= 2)
            {
                // The greedy match removes everything up to the last underscore, so "A B_C" gives
                // "C"; a name with no underscore is unchanged.
                secondModelName = Regex.Replace(modelName, @"[\w\s_]*[_]", string.Empty);
            }
            return Regex.Replace(secondModelName, "\\w*\\s", string.Empty);
        }
    }
}
