/*
 * Draws an arrow onto an embedded SRI scale image at the position of a given SRI value. The
 * scale's twelve intervals are stored as pixel ranges on a reference width of 922 and rescaled to
 * the actual image width, so CalculateArrowLeftOffset works for any image size. CreateSRIImage
 * loads the images, computes the offset and copies the arrow's visible pixels onto the scale.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;

namespace AlvoRio.Data
{
    public class SRIGraphicsHelper
    {
        /// <summary>
        /// Entry n-1 holds the pixel start and end of SRI class n on the reference image.
        /// </summary>
        private static readonly List<(double start, double end)> _sriImageRefIntervalPositions = new List<(double start, double end)>()
        {
            (256,336), // 1
            (336,416), // 2
            (422,476), // 3
            (476,529), // 4
            (529,582), // 5
            (589,669), // 6
            (669,749), // 7
            (755,787), // 8
            (787,816), // 9
            (816,850), // 10
            (850,883), // 11
            (883,915), // 12
        };

        private static readonly int _sriImageRefWidth = 922;

        public static double CalculateArrowLeftOffset(double sri, int sriImageWidth, int arrowWidth, bool sriRunden)
        {
            // sri must lie in [1, 13) so that sriIntValue - 1 indexes one of the twelve intervals.
            var sriIntValue = (int)sri;
            var sriFraction = sri - sriIntValue;

            var refIntervallPos = _sriImageRefIntervalPositions[sriIntValue - 1];
            var leftPos = refIntervallPos.start / _sriImageRefWidth * sriImageWidth;
            var rightPos = refIntervallPos.end / _sriImageRefWidth * sriImageWidth;

            var refHalfIntervallWidth = (rightPos - leftPos) / 2;
            var offset = (int)refHalfIntervallWidth;
            
            // Unrounded values place the arrow proportionally inside the interval; rounded values
            // put it at the interval's middle.
            if (!sriRunden) offset = (int)(sriFraction * (rightPos - leftPos));

            var additionalOffsetByRounding = 0;
            // Example: for sri 12.x unrounded, about half of 915 - 883, that is 16 pixels, is
            // added.
            if (!sriRunden && sriIntValue == 12) // Sonderfall bei SRI-Werten deren Intervall über rechten Bildrand geht
                additionalOffsetByRounding = (int)(rightPos - leftPos)/2;

            // Example: sri 3.5 on a 922-wide image with a 40-wide arrow uses (422,476), giving
            // about 422 + 27 - 20 = 429.
            return (int)(leftPos + offset - (arrowWidth / 2d) + additionalOffsetByRounding);
        }
        public static System.Drawing.Image CreateSRIImage(double sri, bool sriRunden, bool withCitation = false)
        {
            var asm = Assembly.GetExecutingAssembly();
            System.IO.Stream resStream;
            if (!withCitation)
            {
                resStream = asm.GetManifestResourceStream("AlvoRio.Data.Images.sri.jpg");
            }
            else resStream = asm.GetManifestResourceStream("AlvoRio.Data.Images.sri_with_citation.jpg");
            // The returned bitmap is this loaded image, modified in place and handed to the caller
            // undisposed.
            Bitmap sriImage = (Bitmap)Image.FromStream(resStream);

            using var arrowStream = asm.GetManifestResourceStream("AlvoRio.Data.Images.arrow.png");
            using Bitmap arrow = (Bitmap)Image.FromStream(arrowStream);

            var left = CalculateArrowLeftOffset(sri, sriImage.Width, arrow.Width, sriRunden);
            // The arrow's top row is drawn at y 920 of the scale image.
            var upper = 920;
            
            for (var y = 0; y < arrow.Height; y++)
            {
                for (var x = 0; x < arrow.Width; x++)
                {
                    var pixelColor = arrow.GetPixel(x, y);
                    // Fully transparent pixels are skipped so the background shows through; all
                    // others overwrite the image pixels without blending.
                    if (pixelColor.A != 0)
                        sriImage.SetPixel((int)(left + x), upper + y, pixelColor);
                }
            }
            return sriImage;
        }
    }
}
