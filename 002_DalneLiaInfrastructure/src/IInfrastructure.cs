/*
 * Contract for model-name, manufacturer and BIOS queries, which Infrastructure answers through
 * WMI.
 */
namespace DalneLia.Infrastructure
{
    public interface IInfrastructure
    {
        bool IsCertainModel(string[] modelNames);
        bool IsBriveriaProduct();
        string GetDevicePrimaryModelName();
        string GetDeviceSecondModelName();
        string GetBiosInformation(string field);
    }
}
