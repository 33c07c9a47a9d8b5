// Stand-in for the ImageTools library: an image by address and the registry of format decoders.
using System;
using System.Collections.Generic;

namespace ImageTools
{
    public class ExtendedImage
    {
        public Uri UriSource { get; set; }
    }
}

namespace ImageTools.IO
{
    public interface IImageDecoder
    {
        bool IsSupportedFileFormat(byte[] header);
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
    public class PngDecoder : IO.IImageDecoder
    {
        public bool IsSupportedFileFormat(byte[] header)
        {
            return header.Length >= 4 && header[0] == 0x89 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G';
        }
    }
}

namespace ImageTools.IO.Jpeg
{
    public class JpegDecoder : IO.IImageDecoder
    {
        public bool IsSupportedFileFormat(byte[] header)
        {
            return header.Length >= 2 && header[0] == 0xFF && header[1] == 0xD8;
        }
    }
}

namespace ImageTools.IO.Gif
{
    public class GifDecoder : IO.IImageDecoder
    {
        public bool IsSupportedFileFormat(byte[] header)
        {
            return header.Length >= 3 && header[0] == 'G' && header[1] == 'I' && header[2] == 'F';
        }
    }
}

namespace ImageTools.IO.Bmp
{
    public class BmpDecoder : IO.IImageDecoder
    {
        public bool IsSupportedFileFormat(byte[] header)
        {
            return header.Length >= 2 && header[0] == 'B' && header[1] == 'M';
        }
    }
}
