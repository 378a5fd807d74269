/*
 * A one-way WPF value converter that turns a System.Drawing.Image into a BitmapImage for binding.
 * It re-encodes the image into a memory stream in its own format. ConvertBack always returns null,
 * so changes made on the view side are not passed back.
 */
using System;
using System.Drawing;
using System.Windows.Data;
using System.Globalization;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    [ValueConversion(typeof(System.Drawing.Image),typeof(System.Windows.Media.ImageSource))]
    public class ImageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return null;
            }

            // A value that is not an Image throws InvalidCastException here.
            Image imgInput = (Image)value;

            if (imgInput != null)
            {
                BitmapImage bmpImage = new BitmapImage();
                bmpImage.BeginInit();
                MemoryStream stream = new MemoryStream();
                // Save leaves the stream position at the end; rewinding to 0 lets BitmapImage read
                // the encoded bytes instead of an empty remainder.
                imgInput.Save(stream, imgInput.RawFormat);
                stream.Seek(0, SeekOrigin.Begin);
                bmpImage.StreamSource = stream;
                bmpImage.EndInit();
                return bmpImage;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter,
            System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
