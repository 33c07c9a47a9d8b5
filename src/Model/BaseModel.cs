/*
 * Base for models that raise PropertyChanged; NotifyPropertyChanged queues the event on the UI
 * dispatcher, so setters may run on any thread and handlers fire later on the UI thread.
 */
using System.ComponentModel;
using System.Windows;

namespace ImageViewer.Model
{
    public abstract class BaseModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(string propertyName)
        {
            Deployment.Current.Dispatcher.BeginInvoke(() =>
                {
                    if (PropertyChanged != null)
                    {
                        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                    }
                });
        }
    }
}
