/*
 * Drives PatternForm end to end as a user would: a form is opened on a StandInWorkshop, a mask and
 * colours are picked, the title and description are set through private controls via Ui, and
 * handlers are pressed while Ui answers their message boxes and file dialogs in order. Results are
 * read back from disk or the workshop's upload folder with PackReader, or taken from the form's
 * Complate, RGBMask and preview bitmaps. Ui.Run needs its answer list used up exactly, so the
 * number and order of dialogs a handler shows is part of what these tests assert.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using PatternTool;
using Sims3WorkshopSDK;
using Sims3WorkshopSDK.Classes;
using Sims3WorkshopSDK.Interfaces;
using Xunit;

public class PatternFormTests
{
    /// <summary>
    /// isEditor false gives the standalone tool with export and upload buttons; true gives the mode
    /// that hands back a complate through Done.
    /// </summary>
    static PatternForm NewForm(StandInWorkshop workshop, bool isEditor = false)
    {
        PatternForm form = new PatternForm(isEditor);
        // The workshop is set before any handler runs, since export, upload and creator details
        // all go through it.
        form.SetWorkshopInstance(workshop);
        // Open, as the user has it: the thumbnail is drawn on the form's thread.
        form.Show();
        return form;
    }

    /// <summary>A host whose creator details can come without the name that export needs.</summary>
    class HostWithoutCreatorName : StandInWorkshop, IWorkshop
    {
        /// <summary>
        /// Flipped between calls so the next export sees creator details that carry no name.
        /// </summary>
        public bool NameMissing;

        /// <summary>
        /// Listing IWorkshop again on this class re-implements the interface, so calls made through
        /// IWorkshop reach this hiding method instead of the base one.
        /// </summary>
        public new CreatorDetails GetCreatorDetails()
        {
            // An empty CreatorDetails has no Name, unlike the base, which returns null when
            // CreatorName is empty.
            return NameMissing ? new CreatorDetails() : base.GetCreatorDetails();
        }
    }

    static List<string> PickMask(PatternForm form, string path, params string[] answers)
    {
        // The path answers the open-file dialog; any extra answers go to the dialogs that follow,
        // such as the scaling question or an error box.
        return Ui.Run(() => Ui.Click(form, "maskImage_MouseClick"), new[] { path }.Concat(answers).ToArray());
    }

    static void PickColor(PatternForm form, string handler, Color color)
    {
        // The colour is preset on the form's own dialog, so answering "OK" keeps it as the chosen
        // colour.
        Ui.Get<ColorDialog>(form, "colorDialog1").Color = color;
        Ui.Run(() => Ui.Click(form, handler), "OK");
    }

    static void Describe(PatternForm form, string title, string description)
    {
        Ui.Get<TextBox>(form, "title").Text = title;
        Ui.Get<TextBox>(form, "description").Text = description;
    }

    /// <summary>
    /// Leaves a form that passes every export check: a 256x256 mask, a non-empty title and
    /// description, and one channel enabled.
    /// </summary>
    static PatternForm ReadyForm(StandInWorkshop workshop)
    {
        PatternForm form = NewForm(workshop);
        PickMask(form, Ui.MaskPng());
        Describe(form, "My Pattern", "A test pattern");
        // The upload test expects a channel count of 1 from this single enabled channel.
        Ui.Get<CheckBox>(form, "palette1Enabled").Checked = true;
        return form;
    }

    /// <summary>Exports through the Export button and returns the saved package's resources.</summary>
    static Dictionary<string, byte[]> Export(PatternForm form)
    {
        // A fresh temp folder per call, so repeated exports in one test never overwrite each
        // other.
        string path = Ui.TempFile("pattern.Sims3Pack");
        // The path answers the save dialog and "OK" closes the success box; any other message or
        // dialog count fails here.
        Assert.Equal(new[] { "File exported ok!" }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), path, "OK"));
        return PackReader.Entries(PackReader.Package(File.ReadAllBytes(path)));
    }

    /// <summary>
    /// Five resources: the descriptor plus the four keys it lists.
    /// </summary>
    [Fact]
    public void ExportSavesTheMaskComplatePatternListThumbnailAndDescriptor()
    {
        PatternForm form = ReadyForm(Ui.Workshop());
        Describe(form, "Tom & Jerry's", "<b>bold</b>");
        Dictionary<string, byte[]> entries = Export(form);

        Assert.Equal(5, entries.Count);
        // The descriptor is found by its key prefix alone; Single fails if none or several
        // resources share it.
        XmlDocument descriptor = PackReader.Xml(entries.Single(e => e.Key.StartsWith("key:0604abda")).Value);
        // The descriptor writes keys with a "1:" prefix; swapping it for "key:" gives PackReader's
        // format. Order matters below: the first key is the complate and the fourth the thumbnail.
        List<string> keys = descriptor.SelectNodes("//keylist/reskey").Cast<XmlNode>().Select(n => n.InnerText.Replace("1:", "key:")).ToList();
        Assert.Equal(4, keys.Count);
        Assert.All(keys, key => Assert.Contains(key, entries.Keys));
        XmlDocument complate = PackReader.Xml(entries[keys[0]]);
        // The complate names the mask by key, and that key must belong to a resource in the same
        // package.
        Assert.Contains(complate.SelectSingleNode("//param[@name='rgbmask']/@default").Value, entries.Keys);
        // Escaped once, by the form.
        Assert.Equal("Tom & Jerry's", descriptor.SelectSingleNode("//packagetitle").InnerText);
        // The tags come back as plain text of packagedesc, so the description was stored as
        // escaped text and not as elements.
        Assert.Equal("<b>bold</b>", descriptor.SelectSingleNode("//packagedesc").InnerText);
        using (Image thumbnail = Image.FromStream(new MemoryStream(entries[keys[3]])))
        {
            // The fourth listed resource must decode as an image of exactly 256 by 256.
            Assert.Equal(new Size(256, 256), thumbnail.Size);
        }
    }

    [Fact]
    public void ExportAsksForAMaskATitleAndADescriptionFirst()
    {
        PatternForm form = NewForm(Ui.Workshop());
        // Checks run mask first, then title, then description, and each stops the export after one
        // message box.
        Assert.Equal(new[] { "No RGB mask file chosen." }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), "OK"));
        PickMask(form, Ui.MaskPng());
        Assert.Equal(new[] { "Title can not be empty." }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), "OK"));
        // A title with an empty description reaches the third check.
        Describe(form, "Title", "");
        Assert.Equal(new[] { "Description can not be empty." }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), "OK"));

        // A user who gives no creator details is not asked where to save.
        StandInWorkshop anonymous = Ui.Workshop();
        // An empty CreatorName makes GetCreatorDetails return null.
        anonymous.CreatorName = "";
        form = ReadyForm(anonymous);
        // No answers are queued and none may be needed, so this export ends without showing any
        // dialog.
        Assert.Empty(Ui.Run(() => Ui.Click(form, "exportBtn_Click")));

        // A failing export says why, and neither saves nor uploads the package made before it.
        HostWithoutCreatorName host = new HostWithoutCreatorName { CreatorName = "Test Creator", UploadFolder = Ui.TempFile("uploads") };
        form = ReadyForm(host);
        // A first export succeeds, so the form has already built one package before the failing
        // export.
        Export(form);
        host.NameMissing = true;
        string path = Ui.TempFile("pattern.Sims3Pack");
        // Both answers are used: the save dialog still appears and takes the path, then the error
        // box takes "OK", yet the file is never written.
        Assert.StartsWith("Export failed: ", Assert.Single(Ui.Run(() => Ui.Click(form, "exportBtn_Click"), path, "OK")));
        Assert.False(File.Exists(path));
        Assert.StartsWith("Export failed: ", Assert.Single(Ui.Run(() => Ui.Click(form, "uploadToTsr_Click"), "OK")));
        // TempFile creates only the parent of "uploads", so that folder exists only if Upload ran.
        Assert.False(Directory.Exists(host.UploadFolder));
    }

    [Fact]
    public void UploadSendsThePackToTheHost()
    {
        StandInWorkshop workshop = Ui.Workshop();
        PatternForm form = ReadyForm(workshop);

        // The upload asks nothing before its single result box.
        Assert.Equal(new[] { "File uploaded ok!" }, Ui.Run(() => Ui.Click(form, "uploadToTsr_Click"), "OK"));

        // The file name is the title "My Pattern" with its space turned into an underscore.
        XmlDocument pack = PackReader.Xml(File.ReadAllBytes(Path.Combine(workshop.UploadFolder, "My_Pattern.s3wpack")));
        // "1" matches the single channel ReadyForm enables.
        Assert.Equal("1", pack.SelectSingleNode("//attribute[@name='channels']/@value").Value);
        Assert.Equal("Abstract", pack.SelectSingleNode("//attribute[@name='category']/@value").Value);
        // The three files must appear in exactly this order.
        Assert.Equal(new[] { "pack", "preview", "tiled" }, pack.SelectNodes("//file/@type").Cast<XmlNode>().Select(n => n.Value));
        // The pack entry carries the whole Sims3Pack as base64 text, read back like an exported
        // file.
        byte[] sims3Pack = System.Convert.FromBase64String(pack.SelectSingleNode("//file[@type='pack']").InnerText);
        Assert.Equal(5, PackReader.Entries(PackReader.Package(sims3Pack)).Count);
    }

    [Fact]
    public void AFailedUploadSaysSo()
    {
        StandInWorkshop workshop = Ui.Workshop();
        // A folder below an existing file cannot be created, so Directory.CreateDirectory throws
        // and StandInWorkshop.Upload returns UploadResult.Error.
        workshop.UploadFolder = Ui.MaskPng() + "/below-a-file";

        PatternForm form = ReadyForm(workshop);

        // The message ends with the enum member's name, "Error".
        Assert.Equal(new[] { "Failed to upload file. Error code: Error" }, Ui.Run(() => Ui.Click(form, "uploadToTsr_Click"), "OK"));
    }

    [Fact]
    public void EditorModeHandsBackAComplateForItsMaskAndClosesWithoutAsking()
    {
        PatternForm form = NewForm(Ui.Workshop(), true);
        // Both export and upload are hidden in editor mode, leaving Done as the way out.
        Assert.False(Ui.Get<Button>(form, "exportBtn").Visible);
        Assert.False(Ui.Get<Button>(form, "uploadToTsr").Visible);
        // Done without a mask says so and leaves the form open with no result.
        Assert.Equal(new[] { "No RGB mask file chosen." }, Ui.Run(() => Ui.Click(form, "doneBtn_Click"), "OK"));
        Assert.True(form.Visible);
        // Complate stays null until Done succeeds.
        Assert.Null(form.Complate);
        PickMask(form, Ui.MaskPng());

        // With a mask chosen, Done shows no dialog at all.
        Assert.Empty(Ui.Run(() => Ui.Click(form, "doneBtn_Click")));

        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.False(form.Visible);
        XmlDocument complate = form.Complate.Documents[0];
        // The complate's rgbmask parameter holds exactly the key of the mask kept in RGBMask,
        // which ties the two together when a host packs them.
        Assert.Equal(form.RGBMask.GenerateResKey(), complate.SelectSingleNode("//param[@name='rgbmask']/@default").Value);
    }

    [Fact]
    public void ClosingTheStandaloneToolAsksFirst()
    {
        PatternForm form = NewForm(Ui.Workshop());
        // "No" cancels the close, so the form stays shown.
        Assert.Equal(new[] { "Are you sure?" }, Ui.Run(form.Close, "No"));
        Assert.True(form.Visible);
        Assert.Equal(new[] { "Are you sure?" }, Ui.Run(form.Close, "Yes"));
        Assert.False(form.Visible);
    }

    [Fact]
    public void TheComplateHoldsParamsAndStepsOfEnabledChannelsOnly()
    {
        // Editor mode, so Done neither exports nor asks where to save.
        PatternForm form = NewForm(Ui.Workshop(), true);
        PickMask(form, Ui.MaskPng());
        Ui.Get<CheckBox>(form, "palette1Enabled").Checked = true;
        Ui.Get<CheckBox>(form, "palette3Enabled").Checked = true;
        // Channel 3 is enabled with blending off, while channel 1 keeps its default, which the
        // last assertion shows to be on.
        Ui.Get<CheckBox>(form, "palette3Blending").Checked = false;

        // Called directly rather than through Ui.Run because Done shows no dialog once a mask is
        // chosen.
        Ui.Call(form, "doneBtn_Click", form, System.EventArgs.Empty);

        XmlDocument complate = form.Complate.Documents[0];
        // Parameter names count from zero: the first and third checkboxes give "Color 0" and
        // "Color 2", and the disabled channels leave no parameter.
        Assert.Equal(new[] { "Color 0", "Color 2" }, complate.SelectNodes("//param[@type='color']/@name").Cast<XmlNode>().Select(n => n.Value));
        // Each enabled channel gets one ColorFill step that refers to its parameter in "($name)"
        // form.
        Assert.Equal(new[] { "($Color 0)", "($Color 2)" }, complate.SelectNodes("//step[@type='ColorFill' and @enableBlending]/@color").Cast<XmlNode>().Select(n => n.Value));
        // Blending flags follow the steps in channel order: channel 1 on, channel 3 off.
        Assert.Equal(new[] { "True", "False" }, complate.SelectNodes("//step/@enableBlending").Cast<XmlNode>().Select(n => n.Value));
    }

    [Fact]
    public void ADdsMaskIsDecodedForTheFormAndPackedAsLoaded()
    {
        PatternForm form = NewForm(Ui.Workshop());
        // One 4x4 DXT1 block, red in its top two rows and blue in its bottom two.
        string dds = Images.Dxt1File();
        PickMask(form, dds);

        Bitmap mask = (Bitmap)Ui.Get<PictureBox>(form, "maskImage").Image;
        // Compared through ToArgb, since Color equality also looks at whether a colour is named.
        Assert.Equal(Color.FromArgb(255, 0, 0).ToArgb(), mask.GetPixel(1, 1).ToArgb());
        Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), mask.GetPixel(1, 3).ToArgb());
        Assert.True(Ui.Get<CheckBox>(form, "palette4Enabled").Enabled);
        // The compression box is disabled for a DDS mask, which goes into the package byte for
        // byte as the last assertion shows.
        Assert.False(Ui.Get<CheckBox>(form, "useCompression").Enabled);

        Describe(form, "Title", "Description");
        // Some resource in the exported package must equal the DDS file's bytes exactly.
        Assert.Contains(File.ReadAllBytes(dds), Export(form).Values);
    }

    [Fact]
    public void AnImageMaskIsPackedAsDxt3OnlyWithCompressionTicked()
    {
        PatternForm form = ReadyForm(Ui.Workshop());
        Ui.Get<CheckBox>(form, "useCompression").Checked = true;
        // The mask resource is found by its key prefix.
        byte[] compressed = Export(form).Single(e => e.Key.StartsWith("key:00b2d882")).Value;
        // In a DDS file byte 84 is the pixel format's FourCC: 4 magic bytes, 72 header bytes
        // before the pixel format, then its size and flags words.
        Assert.Equal("DXT3", System.Text.Encoding.ASCII.GetString(compressed, 84, 4));
        // 128 header bytes plus one byte per pixel, since DXT3 stores each 4x4 block in 16 bytes:
        // 256x256 takes 65536.
        Assert.Equal(128 + 256 * 256, compressed.Length);

        Ui.Get<CheckBox>(form, "useCompression").Checked = false;
        byte[] plain = Export(form).Single(e => e.Key.StartsWith("key:00b2d882")).Value;
        // Without compression the pixel-format flags word at byte 80 must be 0x41 instead.
        Assert.Equal(0x41, System.BitConverter.ToInt32(plain, 80));
        // Uncompressed means four bytes per pixel: 128 + 262144.
        Assert.Equal(128 + 256 * 256 * 4, plain.Length);
    }

    [Fact]
    public void AMaskImageOfAnotherSizeIsScaledOnlyIfTheUserAgreesAndABadImageIsRefused()
    {
        PatternForm form = NewForm(Ui.Workshop());
        PickMask(form, Ui.MaskPng());
        // The form's private mask image, compared by identity below.
        Image first = Ui.Get<Image>(form, "_mask");
        string wide = Ui.MaskPng(300, 200);
        // Answering "No" to the scaling question keeps the very same object, not just an equal
        // image.
        Assert.StartsWith("The image need to be scaled", Assert.Single(PickMask(form, wide, "No")));
        Assert.Same(first, Ui.Get<Image>(form, "_mask"));

        PickMask(form, wide, "Yes");
        // Agreeing scales the 300x200 image to 256x256.
        Assert.Equal(new Size(256, 256), Ui.Get<Image>(form, "_mask").Size);

        string bad = Ui.TempFile("bad.png");
        File.WriteAllText(bad, "not an image");
        // Text saved as a .png is refused with a message box, answered "OK".
        Assert.Equal(new[] { "Invalid image file" }, PickMask(form, bad, "OK"));
    }

    [Fact]
    public void TheHexBoxColoursTheSwatchOrTurnsSalmon()
    {
        PatternForm form = NewForm(Ui.Workshop());
        TextBox hex = Ui.Get<TextBox>(form, "color1");
        // 'G' is not a hex digit, so the box turns LightSalmon rather than throwing.
        hex.Text = "12G456";
        Assert.Equal(Color.LightSalmon, hex.BackColor);
        hex.Text = "00FF80";
        // A valid six-digit value restores white and sets the first swatch's colour, compared
        // through ToArgb.
        Assert.Equal(Color.White, hex.BackColor);
        Assert.Equal(Color.FromArgb(0, 255, 128).ToArgb(), Ui.Get<PictureBox>(form, "palette1Image").BackColor.ToArgb());
    }

    [Fact]
    public void ThePreviewPaintsEnabledChannelsOverTheFillAndTiles()
    {
        PatternForm form = NewForm(Ui.Workshop());
        PickMask(form, Ui.MaskPng());
        // White background; channel 1 then paints blue over the mask's red areas.
        PickColor(form, "bgFillPanel_MouseClick", Color.White);
        Ui.Get<CheckBox>(form, "palette1Enabled").Checked = true;
        PickColor(form, "palette1Image_MouseClick", Color.Blue);

        Bitmap preview = (Bitmap)Ui.Get<PictureBox>(form, "preview").Image;
        // MaskPng is red in the top-left, so channel 1 paints blue there.
        Assert.Equal(Color.Blue.ToArgb(), preview.GetPixel(10, 10).ToArgb());
        // The right half of the mask has no red, so only the white fill shows.
        Assert.Equal(Color.White.ToArgb(), preview.GetPixel(200, 10).ToArgb());
        // The bottom quarter is blue in the mask with no red, so white shows.
        Assert.Equal(Color.White.ToArgb(), preview.GetPixel(10, 250).ToArgb());

        Ui.Get<CheckBox>(form, "tile").Checked = true;
        Bitmap tiled = (Bitmap)Ui.Get<PictureBox>(form, "preview").Image;
        // Tiling puts the mask's second copy at x = 85: 10 pixels into it is its red left half,
        // and 70 pixels in is past its midpoint, in the green half.
        Assert.Equal(Color.Blue.ToArgb(), tiled.GetPixel(85 + 10, 10).ToArgb());
        Assert.Equal(Color.White.ToArgb(), tiled.GetPixel(85 + 70, 10).ToArgb());
    }
}
