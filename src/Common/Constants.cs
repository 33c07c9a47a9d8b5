/*
 * Shared string constants for the app; FullScreenPhoto is passed as the storage key to
 * SaveIsoStorage by both photo view models.
 */
namespace ImageViewer.Common
{
    public class Constants
    {
        public const string Path = "Images";
        public const string ApiGetPhoto = "http://www.flickr.com/services/rest/?flickr.photos.search";
        public const string DetailPhoto = "DetailPhoto";
        public const string FullScreenPhoto = "FullScreenPhoto";
        public const string checkUpdateTime = "checkUpdateTime";
    }
}
