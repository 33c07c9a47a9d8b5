/*
 * Hosts the login browser control: the constructor starts the Logion flow at once and, when its
 * callback reports no error, navigates to the picture page on the UI dispatcher; on error the page
 * stays.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using FlickrNet;
using ImageViewer.Helper;
using Microsoft.Phone.Tasks;

namespace ImageViewer.View
{
    public partial class LoginPage : PhoneApplicationPage
    {
        public LoginPage()
        {
            // Required to initialize variables
            InitializeComponent();

            logionBrowser1.Logion(callback =>
            {
                if (!callback.HasError)
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        this.NavigationService.Navigate(new Uri("/View/PicturePage.xaml", UriKind.Relative));
                    });
                }
            });
        }
    }
}
