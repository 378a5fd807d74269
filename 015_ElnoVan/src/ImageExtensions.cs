/*
 * Converts System.Drawing images for display: GetThumbnail letterboxes an image into a fixed-size
 * transparent bitmap, and the GetImageSource overloads turn images and icons into WPF bitmap
 * sources.
 */
namespace ElnoVan
{
	#region Using Directives

	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Windows.Interop;
	using System.Windows.Media.Imaging;

	#endregion

	public static class ImageExtensions
	{
		public static Bitmap GetThumbnail(this Image image, Size endSize)
		{
			int width = image.Width;
			int height = image.Height;

			double ratio = width / (double)height;

			int newWidth = endSize.Width;
			int newHeight = endSize.Height;

			// The side that fills the target first sets the scale; a 400x200 image into 100x100 becomes
			// 100x50 drawn at y 25.
			if (ratio > endSize.Width / (double)endSize.Height)
			{
				newHeight = (int)(newWidth / ratio);
			}
			else
			{
				newWidth = (int)(newHeight * ratio);
			}

			// Centres the scaled image, leaving transparent margins on the shorter side.
			int x = (endSize.Width - newWidth) / 2;
			int y = (endSize.Height - newHeight) / 2;

			var output = new Bitmap(endSize.Width, endSize.Height, PixelFormat.Format32bppArgb);

			using (var grap_ = Graphics.FromImage(output))
			{

				grap_.Clear(Color.Transparent);
				// Nearest-neighbour sampling copies pixels without smoothing.
				grap_.InterpolationMode = InterpolationMode.NearestNeighbor;
				grap_.DrawImage(image, new Rectangle(x, y, newWidth, newHeight), new Rectangle(0, 0, width, height), GraphicsUnit.Pixel);
			}

			return output;
		}

		public static BitmapImage GetImageSource(this Image image)
		{
			if (ReferenceEquals(image, null)) return null;

			// The image is re-encoded in its own original format; in-memory bitmaps have none, so they use PNG.
			return image.GetImageSource(image.RawFormat.Guid == ImageFormat.MemoryBmp.Guid ? ImageFormat.Png : image.RawFormat);
		}

		public static BitmapImage GetImageSource(this Image image, ImageFormat format)
		{
			// Win-Form image and winfrom image wpf convertor

			if (ReferenceEquals(image, null)) return null;

			using (var buffer = new MemoryStream())
			{
				// The image is encoded into the memory stream and rewound, so BitmapImage reads it
				// from the start.
				image.Save(buffer, format);

				buffer.Position = 0;

				#region Wpf Image Source

				var source = new BitmapImage();

				source.BeginInit();
				try
				{
					// OnLoad makes EndInit read the whole stream, so the MemoryStream can be
					// disposed when the using block ends.
					source.CacheOption = BitmapCacheOption.OnLoad;
					source.StreamSource = buffer;
				}
				finally
				{
					// EndInit runs in finally, so BeginInit is always paired with it.
					source.EndInit();
				}

				#endregion

				return source;
			}
		}

		public static BitmapSource GetImageSource(this Icon icon)
		{
			if (ReferenceEquals(icon, null)) return null;
			// Builds the source from the icon's native handle; Int32Rect.Empty selects the whole
			// icon.
			var source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			return source;
		}
	}
}
