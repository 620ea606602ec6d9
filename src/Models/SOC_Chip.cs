/*
 * Describes one color chip row read from the local SQLite table, holding stored CMYK and RGB
 * channels and a noise level. The properties marked [Ignore] are not mapped to columns. Each one
 * is computed from the stored values for display: an overlay image name, an MP-prefixed number, a
 * swatch color and slash-separated channel text.
 */
using SQLite;
using Xamarin.Forms;

namespace WellaZo.Models
{
    public class SOC_Chip
    {
        public long ColorNo { get; set; }
        public int MPNumber { get; set; }
        public string ColorName { get; set; }
        public int CyanValue { get; set; }
        public int MagentaValue { get; set; }
        public int YellowValue { get; set; }
        public int BlackValue { get; set; }
        public int RedValue { get; set; }
        public int GreenValue { get; set; }
        public int BlueValue { get; set; }
        public int NoiseLevel { get; set; }

        [Ignore]
        public string Source
        {
            get
            {
                // A NoiseLevel from 1 to 3 selects overlayN.png, so 2 gives overlay2.png. Both 0
                // and any other value give null, meaning no overlay.
                switch(this.NoiseLevel)
                {
                    case 0:
                        return null;
                    case 1:
                        return "overlay1.png";
                    case 2:
                        return "overlay2.png";
                    case 3:
                        return "overlay3.png";
                    default:
                        return null;
                }
            }
        }

        [Ignore]
        public string MPNumberString
        {
            get
            {
                // For example, MPNumber 1234 gives "MP1234".
                return "MP" + MPNumber.ToString();
            }
        }

        [Ignore]
        public Color BackgroundColor
        {
            get
            {
                // Only the RGB channels are used; the CMYK values have no effect on the swatch.
                return Color.FromRgb(RedValue, GreenValue, BlueValue);
            }
        }

        [Ignore]
        public string CMYKString
        {
            get
            {
                // For example, channels 10, 0, 100, 5 give "10 / 0 / 100 / 5".
                return CyanValue.ToString() + " / " + MagentaValue.ToString() + " / " + YellowValue.ToString() + " / " + BlackValue.ToString();
            }
        }

        [Ignore]
        public string RGBString
        {
            get
            {
                return RedValue.ToString() + " / " + GreenValue.ToString() + " / " + BlueValue.ToString();
            }
        }
    }
}
