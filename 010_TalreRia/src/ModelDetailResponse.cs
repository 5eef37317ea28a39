/*
 * Carries a model's name and its ModelCategory, with the category stored in a private backing
 * field.
 */
namespace TalreRia
{
    public class ModelDetailResponse
    {
        private Enums.ModelCategory _category;    

        public string Name { get; set; }

        public Enums.ModelCategory Category
        {
            get { return _category; }
            set { _category = value; }
        }


    }
}
