/*
 * Six status values, covering a download phase and a package-generation phase, including failure
 * states.
 */
namespace IxveTix.Enumeration
{
    public enum DownloadDriverStatus
    {
        Downloading,
        DownloadFailed,
        GeneratingNothing,
        GeneratingPackage,
        GeneratingPackageFailed,
        GeneratingPackageComplete,
    }
}
