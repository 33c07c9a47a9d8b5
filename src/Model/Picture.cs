/*
 * Bindable model with a Url and a Name, both starting as empty strings; each setter stores and
 * notifies only when the new value differs, through BaseModel's dispatcher-queued event.
 */
namespace ImageViewer.Model
{
    public class Picture: BaseModel
    {
        private string url = string.Empty;
        public string Url
        {
            get { return url; }
            set { if (url!=value)
            {
                url = value;
                NotifyPropertyChanged("Url");
            }}
        }

        private string name = string.Empty;
        public string Name
        {
            get { return name; }
            set { 
                if (name!=value)
                {
                    name = value;
                    NotifyPropertyChanged("Name");
                }
            }
        }
    }
}
