/*
 * Supplies a fixed list of ten packaged image paths as Picture objects.
 */
using System.Collections.Generic;

namespace ImageViewer.Model
{
    public class Pictures
    {
        public List<Picture> picture;
        public List<Picture> GetPerson()
        {
            // Each call builds a new list and replaces the public field, so a list returned by an
            // earlier call is no longer the one held here.
            picture = new List<Picture>() 
            { 
               new Picture() { Url ="/Images/012.jpg"}, 
               new Picture() { Url ="/Images/013.jpg"},
               new Picture() { Url ="/Images/014.jpg"},
               new Picture() { Url ="/Images/015.jpg"},
               new Picture() { Url ="/Images/017.jpg"},
               new Picture() { Url ="/Images/018.jpg"},
               new Picture() { Url ="/Images/99.jpg"},
               new Picture() { Url ="/Images/104.jpg"},
               new Picture() { Url ="/Images/105.jpg"},
               new Picture() { Url ="/Images/106.jpg"}
            };
            return picture;
        }
        public Pictures() { }
    }
}
