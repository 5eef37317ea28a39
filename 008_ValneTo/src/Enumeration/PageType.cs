/*
 * Names eight page identifiers; INavigationService exposes the current one and passes it to each
 * PageChange handler.
 */
namespace ValneTo.Enumeration
{
    public enum PageType
    {
        SelectBaselinesPage,
        ManageBIOSPasswordPage,
        EditBIOSPasswordPage,
        ManageBIOSSigningKeyPage,
        EditBIOSSigningKeyPage,
        DeployPage,
        InformationConfirmPage,
        CompletePage
    }
}
