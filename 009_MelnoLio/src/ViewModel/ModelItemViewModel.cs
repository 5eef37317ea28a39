using TalreRia.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace MelnoLio.ViewModel
{
    public class ModelItemViewModel : ObservableRecipient
    {
        private ModelCategory _category;
        private string _modelName = "";
        private bool _isSelected;
        
        public string Name
        {
            get => _modelName;
            set
            {
                _modelName = value;
                OnPropertyChanged(nameof(Name));
            }
        }   
        
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChanged(nameof(IsSelected));
            }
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

        public override string ToString()
        {
            return Name;
        }
    }
}
