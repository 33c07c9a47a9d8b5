/*
 * Code-behind for the map page, which binds its view to a new PhotoDetailViewModel created with
 * each page instance, not to the one held by PhotoDetailPage.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using Microsoft.Phone.Controls;
using ImageViewer.ViewModel;

namespace ImageViewer.View
{
    public partial class BigMapPage : PhoneApplicationPage
    {
        private PhotoDetailViewModel photoDetailViewModel=new PhotoDetailViewModel();
        public BigMapPage()
        {
            InitializeComponent();
            this.DataContext = photoDetailViewModel;
           
        }

    }
}
