using Microsoft.ConfigurationManagement.DesiredConfigurationManagement;

namespace MelnoLio.ViewModel
{
    /// <summary>
    /// One baseline of the site in the baseline list; Content is its name, shown and searched.
    /// </summary>
    public class BaselineViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableRecipient
    {
        public BaselineViewModel(BaselineConfigurationItem baselineItem)
        {
            BaselineItem = baselineItem;
        }

        public BaselineConfigurationItem BaselineItem { get; set; }

        public string Content
        {
            get => BaselineItem.Name;
        }
    }
}
