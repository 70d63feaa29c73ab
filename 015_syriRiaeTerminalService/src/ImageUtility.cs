using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;
using System;
using System.IO;

namespace syriRia.eTerminalService
{
    public static class ImageUtility
    {
        /// <summary>
        /// The image file as a PNG data URI; an empty string when the path is empty or the file is missing.
        /// </summary>
        public static string ConvertToB64Image(string filePath)
        {
            if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
            {
                return "";
            }

            using (var image = Image.Load(filePath))
            {
                return ConvertToB64Image(image);
            }
        }

        /// <summary>
        /// A rendered barcode (BGRA pixels) as a PNG data URI.
        /// </summary>
        public static string ConvertToB64Image(ZXing.Rendering.PixelData pixelData)
        {
            using (var image = Image.LoadPixelData<Bgra32>(pixelData.Pixels, pixelData.Width, pixelData.Height))
            {
                return ConvertToB64Image(image);
            }
        }

        private static string ConvertToB64Image(Image image)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                image.SaveAsPng(ms);
                return $"data:image/png;base64,{Convert.ToBase64String(ms.ToArray())}";
            }
        }
    }
}
