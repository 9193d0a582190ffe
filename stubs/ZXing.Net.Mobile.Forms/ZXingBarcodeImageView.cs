// Stand-in for ZXing.Net.Mobile.Forms' barcode view (that package is not served here): an Image
// that encodes BarcodeValue through ZXing.Net and shows the pixels as a bitmap image source.
using System;
using System.IO;
using Xamarin.Forms;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        public static readonly BindableProperty BarcodeValueProperty = BindableProperty.Create(nameof(BarcodeValue), typeof(string), typeof(ZXingBarcodeImageView), propertyChanged: Regenerate);
        public static readonly BindableProperty BarcodeOptionsProperty = BindableProperty.Create(nameof(BarcodeOptions), typeof(EncodingOptions), typeof(ZXingBarcodeImageView), new EncodingOptions(), propertyChanged: Regenerate);
        public static readonly BindableProperty BarcodeFormatProperty = BindableProperty.Create(nameof(BarcodeFormat), typeof(BarcodeFormat), typeof(ZXingBarcodeImageView), BarcodeFormat.QR_CODE, propertyChanged: Regenerate);

        public string BarcodeValue
        {
            get => (string)GetValue(BarcodeValueProperty);
            set => SetValue(BarcodeValueProperty, value);
        }

        public EncodingOptions BarcodeOptions
        {
            get => (EncodingOptions)GetValue(BarcodeOptionsProperty);
            set => SetValue(BarcodeOptionsProperty, value);
        }

        public BarcodeFormat BarcodeFormat
        {
            get => (BarcodeFormat)GetValue(BarcodeFormatProperty);
            set => SetValue(BarcodeFormatProperty, value);
        }

        static void Regenerate(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (ZXingBarcodeImageView)bindable;
            if (string.IsNullOrEmpty(view.BarcodeValue))
                return;
            var writer = new BarcodeWriterPixelData { Format = view.BarcodeFormat, Options = view.BarcodeOptions };
            byte[] bitmap = ToBitmap(writer.Write(view.BarcodeValue));
            view.Source = ImageSource.FromStream(() => new MemoryStream(bitmap));
        }

        // A 32-bit BMP: the encoder's BGRA rows under a 54-byte header, bottom row first.
        static byte[] ToBitmap(Rendering.PixelData pixels)
        {
            // Four bytes per pixel, so a 21 by 21 code gives row = 84 and size = 54 + 84 * 21 =
            // 1818 bytes, the value written into the header's file-size field.
            int row = pixels.Width * 4, size = 54 + row * pixels.Height;
            var stream = new MemoryStream(size);
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B'); writer.Write((byte)'M'); writer.Write(size); writer.Write(0); writer.Write(54);
            writer.Write(40); writer.Write(pixels.Width); writer.Write(pixels.Height); writer.Write((short)1); writer.Write((short)32);
            writer.Write(0); writer.Write(row * pixels.Height); writer.Write(2835); writer.Write(2835); writer.Write(0); writer.Write(0);
            for (int y = pixels.Height - 1; y >= 0; y--)
                writer.Write(pixels.Pixels, y * row, row);
            return stream.ToArray();
        }
    }
}
