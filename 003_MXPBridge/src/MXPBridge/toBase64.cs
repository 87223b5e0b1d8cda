/*
 * Converts images to and from Base64 text by passing the image bytes through a MemoryStream in the
 * requested image format.
 */
namespace MXPBridge
{
    using System;
    using System.Linq;
    using System.IO;

    class toBase64
    {
        public static string ImageToBase64(System.Drawing.Image image,
          System.Drawing.Imaging.ImageFormat format)
        {
            // The stream can be disposed here because the Base64 string holds its own copy of the
            // bytes.
            using (MemoryStream ms = new MemoryStream())
            {
                image.Save(ms, format);
                byte[] imageBytes = ms.ToArray();
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }
        }
        public static System.Drawing.Image Base64ToImage(string base64String)
        {
            // Text that is not valid Base64 throws a FormatException here.
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // This stream is not disposed, since an image loaded with Image.FromStream needs its
            // stream to stay open while the image is used.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

            ms.Write(imageBytes, 0, imageBytes.Length);
            // The true argument tells the decoder to apply colour management data embedded in the
            // image.
            System.Drawing.Image image = System.Drawing.Image.FromStream(ms, true);
            return image;
        }
    }
}
