/*
 * Names six pages; INavigationService reports its current page and page changes as values of this
 * type.
 */
namespace MelnoLio.Enumeration
{
    public enum PageType
    {
        SelectBaselinesPage,
        SelectModelPage,
        ConfigureBIOSSettingPage,
        DeployPage,
        InformationConfirmPage,
        CompletePage
    }
}
