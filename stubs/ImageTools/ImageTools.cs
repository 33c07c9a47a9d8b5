// Stand-in for the ImageTools library: an image by address and the registry of format decoders.
using System;
using System.Collections.Generic;

namespace ImageTools
{
    public class ExtendedImage
    {
        /// <summary>
        /// Setting UriSource here only stores the address; the library's ExtendedImage also loads
        /// the image.
        /// </summary>
        public Uri UriSource { get; set; }
    }
}

namespace ImageTools.IO
{
    public interface IImageDecoder
    {
    }

    public static class Decoders
    {
        private static readonly List<Type> types = new List<Type>();

        public static void AddDecoder<T>() where T : IImageDecoder, new()
        {
            lock (types)
            {
                if (!types.Contains(typeof(T)))
                {
                    types.Add(typeof(T));
                }
            }
        }
    }
}

namespace ImageTools.IO.Png
{
    public class PngDecoder : IO.IImageDecoder { }
}

namespace ImageTools.IO.Jpeg
{
    public class JpegDecoder : IO.IImageDecoder { }
}

namespace ImageTools.IO.Gif
{
    public class GifDecoder : IO.IImageDecoder { }
}

namespace ImageTools.IO.Bmp
{
    public class BmpDecoder : IO.IImageDecoder { }
}
