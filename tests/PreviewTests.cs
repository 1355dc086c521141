/*
 * Checks PatternPreview.GeneratePreview without a form: a two-pixel mask in an uncompressed DDS is
 * stretched over the 256x256 preview, and channels paint over the background fill in order. The
 * blending channel is scaled by its mask value; the other paints at full strength where its value
 * is high (200) and not at all where it is low (100).
 */
using System.Drawing;
using Package.Sims3Files;
using Sims3WorkshopSDK.Classes;
using Xunit;

public class PreviewTests
{
    [Fact]
    public void ChannelsPaintInOrderBlendedByTheMaskOrFullWhereItIsHalfSet()
    {
        // Left half: red 128, green 100. Right half: red 255, green 200.
        Bitmap mask = new Bitmap(2, 1);
        mask.SetPixel(0, 0, Color.FromArgb(255, 128, 100, 0));
        mask.SetPixel(1, 0, Color.FromArgb(255, 255, 200, 0));
        // DXTNone keeps the mask values uncompressed, so exactly 128, 100, 255 and 200 reach the
        // preview.
        DDS dds = new DDS(DDS.DXTFormat.DXTNone);
        dds.AddImage(mask, false);
        WorkshopPattern pattern = new WorkshopPattern { BgFill = Color.White };
        pattern.R.Enabled = pattern.R.Blending = true;
        pattern.R.Color = Color.Blue;
        pattern.G.Enabled = true;
        pattern.G.Color = Color.Red;

        // (0, 0) falls in the left mask pixel and the x = 255 column in the right one.
        Bitmap preview = (Bitmap)PatternPreview.GeneratePreview(pattern, dds);

        // Blue blends over white by red 128 of 255: red and green become 255 * 127 / 255 = 127,
        // blue stays 255, and green 100 leaves the second channel unpainted.
        Assert.Equal(Color.FromArgb(255, 127, 127, 255), preview.GetPixel(0, 0));
        // Green 200 paints red at full strength on top of the blue layer, since later channels
        // paint over earlier ones.
        Assert.Equal(Color.FromArgb(255, 255, 0, 0), preview.GetPixel(255, 255));

        pattern.G.Enabled = false;
        preview = (Bitmap)PatternPreview.GeneratePreview(pattern, dds);
        // With the second channel off, red 255 leaves the blue layer at full strength.
        Assert.Equal(Color.FromArgb(255, 0, 0, 255), preview.GetPixel(255, 0));
    }
}
