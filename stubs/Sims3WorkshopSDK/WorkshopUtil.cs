// Replacement for the host's SDK (no registry serves it): colours as "RRGGBB" hex text.
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace Sims3WorkshopSDK
{
    public static class WorkshopUtil
    {
        public static string ColorToHex(Color color)
        {
            return string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }

        /// <summary>An opaque colour from six hex digits; any other text throws a FormatException.</summary>
        public static Color GetColorfromHex(string hex)
        {
            if (hex.Length != 6 || !hex.All(Uri.IsHexDigit))
            {
                throw new FormatException("Not an RRGGBB colour: " + hex);
            }
            return Color.FromArgb(255, Color.FromArgb(int.Parse(hex, NumberStyles.HexNumber)));
        }
    }
}
