/*
 * Renders text as a QR code image via QRCoder, at the given error-correction level with 20 pixels
 * per module.
 */
using QRCoder;
using System.Drawing;

namespace Common.Utils
{
	public class QRCodeGeneratorWrapper
	{
		public static Image RenderToQRImage(string text, QRCodeGenerator.ECCLevel eccLevel)
		{
			QRCodeGenerator qrGenerator = new QRCodeGenerator();
			QRCodeData qrCodeData = qrGenerator.CreateQrCode(text, eccLevel, false, false);
			QRCode qrCode = new QRCode(qrCodeData);
			return qrCode.GetGraphic(20);
		}
	}
}
