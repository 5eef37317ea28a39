/*
 * Checks the Win32_ComputerSystem Model and Manufacturer fields for substrings through WmiHelper.
 */
namespace DalneLia.Infrastructure
{
    public static class InfrastructureHelper
    {
        public static bool IsCertainModel(string[] modelNames)
        {
            var field = "Model";
            var result = false;
            // Stops at the first name found in any instance's Model text; an empty array gives
            // false.
            foreach (var modelName in modelNames)
            {
                if (WmiHelper.CheckWmiComputerSystemField(field, modelName))
                {
                    result = true;
                    break;
                }
            }
            return result;
        }

        public static bool IsBriveriaProduct()
        {
            var field = "Manufacturer";
            var key = "ObroDor COMPUTER INC";
            return WmiHelper.CheckWmiComputerSystemField(field, key);
        }
    }
}
