// Replacement for the host's SDK (no registry serves it): a pattern as the Pattern Tool edits it,
// and its preview.
using System.Drawing;
using System.Globalization;
using Package.Helper;
using Package.Sims3Files;

namespace Sims3WorkshopSDK.Classes
{
    public class PatternChannel
    {
        public bool Enabled { get; set; }
        public Color Color { get; set; }
        public bool Blending { get; set; }

        /// <summary>A background image for the channel; null for a plain colour.</summary>
        public Image Background { get; set; }
    }

    public class WorkshopPattern
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string SurfaceType { get; set; }
        public bool UseCompression { get; set; }
        public Color BgFill { get; set; }
        public Bitmap Mask { get; set; }
        public PatternChannel R { get; } = new PatternChannel();
        public PatternChannel G { get; } = new PatternChannel();
        public PatternChannel B { get; } = new PatternChannel();
        public PatternChannel A { get; } = new PatternChannel();

        /// <summary>"r,g,b,a", each from 0 to 1 with four decimals.</summary>
        public static string ColorAsString(Color color)
        {
            return string.Format(CultureInfo.InvariantCulture, "{0:0.0000},{1:0.0000},{2:0.0000},{3:0.0000}", color.R / 255f, color.G / 255f, color.B / 255f, color.A / 255f);
        }
    }

    public static class PatternPreview
    {
        /// <summary>
        /// Paints the 256x256 preview as the complate's steps do: the background fill, then each
        /// enabled plain-colour channel in R, G, B, A order, over what is there in proportion to
        /// that channel of the mask. Without blending a channel covers fully where its mask is at
        /// least half set, and not at all elsewhere.
        /// </summary>
        public static Image GeneratePreview(WorkshopPattern pattern, DDS mask)
        {
            DDS.MipMap mip = mask.MipMaps[0];
            PatternChannel[] channels = { pattern.R, pattern.G, pattern.B, pattern.A };
            int[] maskOffsets = { 2, 1, 0, 3 };
            byte[] pixels = new byte[256 * 256 * 4];
            for (int y = 0; y < 256; y++)
            {
                for (int x = 0; x < 256; x++)
                {
                    int m = ((y * mip.Height / 256) * mip.Width + x * mip.Width / 256) * 4;
                    float[] c = { pattern.BgFill.B, pattern.BgFill.G, pattern.BgFill.R, pattern.BgFill.A };
                    for (int i = 0; i < 4; i++)
                    {
                        if (!channels[i].Enabled || channels[i].Background != null)
                        {
                            continue;
                        }
                        float cover = mip.Pixels[m + maskOffsets[i]] / 255f;
                        if (!channels[i].Blending)
                        {
                            cover = cover >= 0.5f ? 1 : 0;
                        }
                        Color color = channels[i].Color;
                        float[] src = { color.B, color.G, color.R, color.A };
                        for (int k = 0; k < 4; k++)
                        {
                            c[k] = src[k] * cover + c[k] * (1 - cover);
                        }
                    }
                    for (int k = 0; k < 4; k++)
                    {
                        pixels[(y * 256 + x) * 4 + k] = (byte)(c[k] + 0.5f);
                    }
                }
            }
            return ImageLoader.Load(new DDS.MipMap(256, 256, pixels));
        }
    }
}
