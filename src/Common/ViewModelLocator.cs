/*
 * Gives bindings one PublicPicViewModel: the static field is shared by every locator instance, is
 * created on first read, and is replaced for all of them by the setter.
 */
using ImageViewer.ViewModel;

namespace ImageViewer.Common
{
    public class ViewModelLocator
    {
        public static PublicPicViewModel _PublicPicViewModel;
        public PublicPicViewModel PublicPicViewModel
        {
            get
            {
                if (_PublicPicViewModel == null)
                    _PublicPicViewModel = new PublicPicViewModel();
                return _PublicPicViewModel;
            }
            set { _PublicPicViewModel = value; }
        }
    }
}
