/*
 * Tests helpers that need the Windows desktop runtime; the category on the class marks both tests
 * for filtering.
 */
using Common.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using QRCoder;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    [TestCategory("WindowsDesktop")]
    public class WindowsOnlyUtilsTests
    {
        [TestMethod]
        public void QRCodeImageHasTwentyPixelsPerModule()
        {
            using (var image = QRCodeGeneratorWrapper.RenderToQRImage("https://example.invalid/order/1001", QRCodeGenerator.ECCLevel.M))
            {
                Assert.AreEqual(image.Width, image.Height);
                // A square image whose side divides by 20 is what twenty pixels per module
                // implies.
                Assert.AreEqual(0, image.Width % 20);
            }
        }

        [TestMethod]
        public void DesignatedPrinterPrintingRefusesAnEmptyFileWithoutAPrinterName()
        {
            // An empty file with no printer name yields its error through the out parameter rather
            // than an exception.
            new PDFPrinterService().PrintWithDesignatedPrinter(out var error, new byte[0], null);

            Assert.AreEqual("PDF file is required.", error);
        }
    }
}
