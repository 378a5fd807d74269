/*
 * Saves an image to a stream by wrapping the stream in a MidStream and passing that to Image.Save;
 * both overloads leave the wrapper and the caller's stream undisposed.
 */
namespace ElnoVan
{
	#region using Directives...

	using System.Drawing;
	using System.Drawing.Imaging;
	using System.IO;

	#endregion

	public static class ImageStreamer
	{
		public static void Save2(this Image image, Stream stream, ImageFormat format)
		{
			var midstream = new MidStream(stream);

			image.Save(midstream, format);
		}

		public static void Save2(this Image image, Stream stream, ImageCodecInfo encoder, EncoderParameters encoderParameters)
		{
			var midstream = new MidStream(stream);

			image.Save(midstream, encoder, encoderParameters);
		}
	}
}
