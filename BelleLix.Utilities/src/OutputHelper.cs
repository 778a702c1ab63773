/*
 * Exports a laid-out WPF element either as an image file or to a printer. The OutputAsImage
 * overload that takes an owner window asks for a save path, then passes an open stream to the
 * stream overload. That overload renders the element at its current actual size and encodes it as
 * PNG or JPEG. Print scales the element uniformly to fit the printable area and prints it. It then
 * restores the element's layout transform and lays it out again at its former size, with optional
 * callbacks before and after.
 */
namespace BelleLix.Utilities
{
	using System;
	using System.IO;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;
	using BelleLix.Utilities.Dialogs;

	public class OutputHelper
	{
		public static void OutputToPicture(FrameworkElement objectToOutput)
		{

		}

		public static bool? OutputAsImage(Window owner, FrameworkElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element", "Paremeter 'element' should not be null.");
			}

			// Both filters and the default extension are set before ShowSave is called.
			FileDialog dlg = new FileDialog();
			dlg.Filter.Add(new FilterEntry("PNG 图像文件(*.png)", "*.png"));
			dlg.Filter.Add(new FilterEntry("JPG 图像文件(*.jpg)", "*.jpg"));
			dlg.DefaultExtension = "png";
			bool? result = dlg.ShowSave(owner);
			// ShowSave returns a nullable bool. A file is written only when it is true, and the
			// same value is returned to the caller.
			if (result == true)
			{
				string fileName = dlg.FileName;
				// FileMode.Create truncates an existing file, so no old bytes remain past the end
				// of the new image.
				using (FileStream output = File.Open(fileName, FileMode.Create))
				{
					// The extension is lower-cased without its dot, so "Chart.PNG" gives "png".
					// Any other extension falls through to JPEG in the overload.
					string ext = Path.GetExtension(fileName).TrimStart('.').ToLower();
					OutputAsImage(element, output, ext);
				}
			}

			return result;
		}

		public static void OutputAsImage(FrameworkElement element, Stream output, string format)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			if (output == null)
			{
				throw new ArgumentNullException("output");
			}

			// Measure and Arrange at the element's current actual size refresh its layout without
			// resizing it before rendering.
			double actualWidth = element.ActualWidth;
			double actualHeight = element.ActualHeight;
			Size renderSize = new Size(actualWidth, actualHeight);
			element.Measure(renderSize);
			element.Arrange(new Rect(0, 0, actualWidth, actualHeight));

			// Create a render bitmap and push the surface to it
			RenderTargetBitmap renderBitmap = new RenderTargetBitmap(Convert.ToInt32(actualWidth), Convert.ToInt32(actualHeight), 96d, 96d, PixelFormats.Pbgra32);
			// The bitmap above has its size rounded by Convert.ToInt32, which rounds to nearest
			// with ties to even, so a width of 100.5 becomes 100. At 96 DPI, one pixel equals one
			// device-independent unit.
			renderBitmap.Render(element);

			BitmapEncoder encoder;
			// The comparison is exact and case-sensitive, so callers of this overload must pass
			// lower-case "png". Any other string, including null, selects JPEG.
			if (format == "png")
			{
				//Create a png bitmap encoder which knows how to save a .png file
				encoder = new PngBitmapEncoder();
			}
			else
			{
				encoder = new JpegBitmapEncoder();
			}
			//Create frame from the writable bitmap and add to encoder
			encoder.Frames.Add(BitmapFrame.Create(renderBitmap));
			//Write the new file to disk
			encoder.Save(output);
		}

		public static void Print(FrameworkElement objectToPrint, string title)
		{
			Print(objectToPrint, title, null, null);
		}

		public static void Print(FrameworkElement objectToPrint, string title, Action<FrameworkElement> prePrint, Action<FrameworkElement> postPrint)
		{
			// Nothing happens, and neither callback runs, unless the user confirms the print
			// dialog.
			PrintDialog printDialog = new PrintDialog();
			if (printDialog.ShowDialog() == true)
			{
				// prePrint runs before the element's ActualWidth and ActualHeight are read.
				if (prePrint != null) prePrint(objectToPrint);

				//Get visual size
				System.Printing.PrintCapabilities capabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
				// The fit-to-page scale is the smaller of the two ratios, which keeps the aspect
				// ratio. For example, a 700×1000 printable area and a 350×200 element give ratios
				// of 2 and 5, so 2 is used.
				double zoomFactorX = capabilities.PageImageableArea.ExtentWidth / objectToPrint.ActualWidth;
				double zoomFactorY = capabilities.PageImageableArea.ExtentHeight / objectToPrint.ActualHeight;
				double zoomFactor = Math.Min(zoomFactorX, zoomFactorY);

				// The transform and size are saved so the element can be restored after
				// PrintVisual.
				Transform originalTransform = objectToPrint.LayoutTransform;
				ScaleTransform scaleTransform = new ScaleTransform(zoomFactor, zoomFactor);
				Size originalSize = new Size(objectToPrint.ActualWidth, objectToPrint.ActualHeight);
				objectToPrint.LayoutTransform = scaleTransform;

				Size sz = new Size(capabilities.PageImageableArea.ExtentWidth, capabilities.PageImageableArea.ExtentHeight);
				objectToPrint.Measure(sz);
				// The element is arranged at the origin of the imageable area, so the printed
				// visual begins at the printer's first printable point.
				objectToPrint.Arrange(new Rect(new Point(capabilities.PageImageableArea.OriginWidth, capabilities.PageImageableArea.OriginHeight), sz));

				printDialog.PrintVisual(objectToPrint, title);
				// Restoring the transform and laying out again at the saved size returns the
				// on-screen element to its former layout before postPrint runs.
				objectToPrint.LayoutTransform = originalTransform;
				objectToPrint.Measure(originalSize);
				objectToPrint.Arrange(new Rect(new Point(), originalSize));

				if (postPrint != null) postPrint(objectToPrint);
			}
		}
	}
}
