// Stand-in for the FlickrNet library: the data types its calls return and take.
using System;
using System.Collections.ObjectModel;

namespace FlickrNet
{
    public class FlickrResult<T>
    {
        public bool HasError { get; set; }
        public T Result { get; set; }
        public string ErrorMessage { get; set; }
    }

    public class Photo
    {
        public string PhotoId { get; set; }
        public string Title { get; set; }
        public Collection<string> Tags { get; set; }
        public string ThumbnailUrl { get; set; }
        public string SmallUrl { get; set; }
        public string LargeUrl { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public GeoAccuracy Accuracy { get; set; }
    }

    public class PhotoCollection : Collection<Photo>
    {
        public int Total { get; set; }
    }

    public class Contact
    {
        public string UserName { get; set; }
    }

    public class ContactCollection : Collection<Contact>
    {
        public int Total { get; set; }
    }

    public class PhotoSearchOptions
    {
        public string Tags { get; set; }
        public int PerPage { get; set; }
    }

    public class OAuthRequestToken
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
    }

    public class OAuthAccessToken
    {
        public string Token { get; set; }
        public string TokenSecret { get; set; }
        public string UserId { get; set; }
    }

    // The service always fills in every field, whatever extras are asked for.
    [Flags]
    public enum PhotoSearchExtras
    {
        None = 0,
        /// <summary>
        /// Only None and All are defined here, whereas the library's enum has one flag for each
        /// extra field.
        /// </summary>
        All = -1
    }

    public enum GeoAccuracy
    {
        None = 0, World = 1, Level2 = 2, Country = 3, Level4 = 4, Level5 = 5, Region = 6, Level7 = 7, Level8 = 8,
        Level9 = 9, Level10 = 10, City = 11, Level12 = 12, Level13 = 13, Level14 = 14, Level15 = 15, Street = 16
    }

    public enum ContentType { None = 0, Photo = 1, Screenshot = 2, Other = 3 }

    public enum SafetyLevel { None = 0, Safe = 1, Moderate = 2, Restricted = 3 }

    public enum HiddenFromSearch { None = 0, Visible = 1, Hidden = 2 }
}
