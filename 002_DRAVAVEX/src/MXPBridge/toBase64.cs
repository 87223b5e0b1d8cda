using System;
using System.Drawing.Imaging;
using System.Drawing;
using System.IO;

namespace MXPBridge
{
    class toBase64
    {
        public static string ImageToBase64(Image image, System.Drawing.Imaging.ImageFormat format)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // Save the image in the format we want to display.
                image.Save(ms, format);

                // Convert the memoryStream into a byte array
                byte[] imageBytes = ms.ToArray();

                // Convert the byte array into a Base64 Encoded String.
                string base64String = Convert.ToBase64String(imageBytes);
                return base64String;
            }
        }

        public static Image Base64ToImage(string base64String)
        {
            // Convert Base64 String to byte[]
            byte[] imageBytes = Convert.FromBase64String(base64String);
            // The stream stays open after return because Image.FromStream needs it for as long as
            // the image is used.
            MemoryStream ms = new MemoryStream(imageBytes, 0, imageBytes.Length);

            // Convert byte[] to Image
            ms.Write(imageBytes, 0, imageBytes.Length);
            Image image = Image.FromStream(ms, true);

            return image;
        }
    }
}
