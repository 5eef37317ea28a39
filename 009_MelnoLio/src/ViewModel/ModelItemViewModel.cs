using TalreRia.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MelnoLio.ViewModel
{
    public class ModelItemViewModel : ObservableRecipient
    {
        private ModelCategory _category;
        private string _modelName = "";
        
        public string Name
        {
            get => _modelName;
        }

        public ModelCategory Category
        {
            get => _category;
        }
        
        public ModelItemViewModel(string modelName, ModelCategory modelCategory)
        {            
            _category = modelCategory;
            _modelName = modelName;
        }
    }
}
