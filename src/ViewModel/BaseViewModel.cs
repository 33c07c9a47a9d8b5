/*
 * Base for view models that raises PropertyChanged on the UI dispatcher, so properties can be set
 * from worker threads. Handlers run later, and subscribers are read when the queued call executes.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace ImageViewer.ViewModel
{
    public abstract class BaseViewModel:INotifyPropertyChanged
    {
        public BaseViewModel()
        {
        }
       
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(String propertyName)
        {
            System.Windows.Deployment.Current.Dispatcher.BeginInvoke(() =>
            {
                if (null != this.PropertyChanged)
                {
                    this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            );
                
        }
    }
}
