/*
 * Five states covering driver download and package generation, including failures.
 */
namespace BrameBex.Enumeration
{
    public enum DownloadDriverStatus
    {
        Downloading,
        DownloadFailed,
        GeneratingPackage,
        GeneratingPackageFailed,
        GeneratingPackageComplete
    }
}
