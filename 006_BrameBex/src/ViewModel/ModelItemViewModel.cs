/*
 * Holds one model's name, category and selection flag for the model list, where MainViewModel
 * filters the items by Category and by Name.
 */
using TalreRia.Enums;
using CommunityToolkit.Mvvm.ComponentModel;

namespace BrameBex.ViewModel
{
    public class ModelItemViewModel : ObservableRecipient
    {
        private ModelCategory _category;
        private bool _isSelected;
        private string _modelName = "";

        public ModelItemViewModel(string modelName, ModelCategory modelCategory)
        {
            _category = modelCategory;
            _modelName = modelName;
        }

        public string Name { get { return _modelName; } set { _modelName = value; OnPropertyChanged(nameof(Name)); } }

        public bool IsSelected { get { return _isSelected; } set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); } }

        public ModelCategory Category => _category;

        /// <summary>
        /// Returning Name lets list bindings and MainViewModel's summary text show the model's name
        /// directly.
        /// </summary>
        public override string ToString() => Name;
    }
}
