/*
 * Ten page identifiers. INavigationService exposes the current one through CurrentPage and passes
 * it to PageChange handlers.
 */
namespace IxveTix.Enumeration
{
    public enum PageType
    {
        SelectModelPage,
        SelectOsPage,
        SelectDriverClassPage,
        GeneratePackagePage,
        GenerateSoftwarePackagePage,
        DeployTaskSequencePage,
        UploadPage,
        InformationConfirmPage,
        DownloadPage,
        CompletedPage,
    }
}
