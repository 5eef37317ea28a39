/*
 * Holder for a device's instance ID, description, status and problem code, all settable after
 * construction.
 */
namespace DalneLia.Infrastructure
{
    public class ProblemDeviceInformation
    {
        /// <summary>
        /// Defaults to empty strings and the "No Problem" code, so no property starts out null.
        /// </summary>
        public ProblemDeviceInformation()
        {
            InstanceID = string.Empty;
            Description = string.Empty;
            Status = string.Empty;
            ProblemCode = @"No Problem";
        }

        public ProblemDeviceInformation(string instanceID, string description, string status, string problemCode)
        {
            InstanceID = instanceID;
            Description = description;
            Status = status;
            ProblemCode = problemCode;
        }

        public string InstanceID { get; set; }

        public string Description { get; set; }

        public string Status { get; set; }

        public string ProblemCode { get; set; }
    }
}
