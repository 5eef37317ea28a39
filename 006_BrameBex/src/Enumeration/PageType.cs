/*
 * Seven wizard page identifiers, the type reported by CurrentPage and PageChangeHandler.
 */
namespace BrameBex.Enumeration
{
    public enum PageType
    {
        SelectModelPage,
        InputBiosPasswordPage,
        GenerateTaskSequencePage,
        DeployTaskSequencePage,
        InformationConfirmPage,
        DownloadPage,
        CompletedPage
    }
}
