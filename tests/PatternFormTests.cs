using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using PatternTool;
using Sims3WorkshopSDK;
using Xunit;

public class PatternFormTests
{
    static PatternForm NewForm(StandInWorkshop workshop, bool isEditor = false)
    {
        PatternForm form = new PatternForm(isEditor);
        form.SetWorkshopInstance(workshop);
        return form;
    }

    static List<string> PickMask(PatternForm form, string path, params string[] answers)
    {
        return Ui.Run(() => Ui.Click(form, "maskImage_MouseClick"), new[] { path }.Concat(answers).ToArray());
    }

    static void PickColor(PatternForm form, string handler, Color color)
    {
        Ui.Get<ColorDialog>(form, "colorDialog1").Color = color;
        Ui.Run(() => Ui.Click(form, handler), "OK");
    }

    static T Control<T>(PatternForm form, string name)
    {
        return Ui.Get<T>(form, name);
    }

    static void Describe(PatternForm form, string title, string description)
    {
        Control<TextBox>(form, "title").Text = title;
        Control<TextBox>(form, "description").Text = description;
    }

    static PatternForm ReadyForm(StandInWorkshop workshop)
    {
        PatternForm form = NewForm(workshop);
        PickMask(form, Ui.MaskPng());
        Describe(form, "My Pattern", "A test pattern");
        Control<CheckBox>(form, "palette1Enabled").Checked = true;
        return form;
    }

    /// <summary>Exports through the Export button and returns the saved package's resources.</summary>
    static Dictionary<string, byte[]> Export(PatternForm form)
    {
        string path = Ui.TempFile("pattern.Sims3Pack");
        Assert.Equal(new[] { "File exported ok!" }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), path, "OK"));
        return PackReader.Entries(PackReader.Package(File.ReadAllBytes(path)));
    }

    [Fact]
    public void ExportSavesTheMaskComplatePatternListThumbnailAndDescriptor()
    {
        Dictionary<string, byte[]> entries = Export(ReadyForm(Ui.Workshop()));

        Assert.Equal(5, entries.Count);
        XmlDocument descriptor = PackReader.Xml(entries.Single(e => e.Key.StartsWith("key:0604abda")).Value);
        List<string> keys = descriptor.SelectNodes("//keylist/reskey").Cast<XmlNode>().Select(n => n.InnerText.Replace("1:", "key:")).ToList();
        Assert.Equal(4, keys.Count);
        Assert.All(keys, key => Assert.Contains(key, entries.Keys));
        XmlDocument complate = PackReader.Xml(entries[keys[0]]);
        Assert.Contains(complate.SelectSingleNode("//param[@name='rgbmask']/@default").Value, entries.Keys);
        Assert.Equal("My Pattern", descriptor.SelectSingleNode("//packagetitle").InnerText);
        using (Image thumbnail = Image.FromStream(new MemoryStream(entries[keys[3]])))
        {
            Assert.Equal(new Size(256, 256), thumbnail.Size);
        }
    }

    [Fact]
    public void ExportAsksForAMaskATitleAndADescriptionFirst()
    {
        PatternForm form = NewForm(Ui.Workshop());
        Assert.Equal(new[] { "No RGB mask file chosen." }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), "OK"));
        PickMask(form, Ui.MaskPng());
        Assert.Equal(new[] { "Title can not be empty." }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), "OK"));
        Describe(form, "Title", "");
        Assert.Equal(new[] { "Description can not be empty." }, Ui.Run(() => Ui.Click(form, "exportBtn_Click"), "OK"));

        // A user who gives no creator details is not asked where to save.
        StandInWorkshop anonymous = Ui.Workshop();
        anonymous.CreatorName = "";
        form = ReadyForm(anonymous);
        Assert.Empty(Ui.Run(() => Ui.Click(form, "exportBtn_Click")));
    }

    [Fact]
    public void UploadSendsThePackToTheHost()
    {
        StandInWorkshop workshop = Ui.Workshop();
        PatternForm form = ReadyForm(workshop);

        Assert.Equal(new[] { "File uploaded ok!" }, Ui.Run(() => Ui.Click(form, "uploadToTsr_Click"), "OK"));

        XmlDocument pack = PackReader.Xml(File.ReadAllBytes(Path.Combine(workshop.UploadFolder, "My_Pattern.s3wpack")));
        Assert.Equal("1", pack.SelectSingleNode("//attribute[@name='channels']/@value").Value);
        Assert.Equal("Abstract", pack.SelectSingleNode("//attribute[@name='category']/@value").Value);
        Assert.Equal(new[] { "pack", "preview", "tiled" }, pack.SelectNodes("//file/@type").Cast<XmlNode>().Select(n => n.Value));
        byte[] sims3Pack = System.Convert.FromBase64String(pack.SelectSingleNode("//file[@type='pack']").InnerText);
        Assert.Equal(5, PackReader.Entries(PackReader.Package(sims3Pack)).Count);
    }

    [Fact]
    public void AFailedUploadSaysSo()
    {
        StandInWorkshop workshop = Ui.Workshop();
        workshop.UploadFolder = Ui.MaskPng() + "/below-a-file";

        PatternForm form = ReadyForm(workshop);

        Assert.Equal(new[] { "Failed to upload file. Error code: Error" }, Ui.Run(() => Ui.Click(form, "uploadToTsr_Click"), "OK"));
    }

    [Fact]
    public void EditorModeHandsBackAComplateForItsMaskAndClosesWithoutAsking()
    {
        PatternForm form = NewForm(Ui.Workshop(), true);
        form.Show();
        Assert.False(Control<Button>(form, "exportBtn").Visible);
        Assert.False(Control<Button>(form, "uploadToTsr").Visible);
        PickMask(form, Ui.MaskPng());

        Assert.Empty(Ui.Run(() => Ui.Click(form, "doneBtn_Click")));

        Assert.Equal(DialogResult.OK, form.DialogResult);
        Assert.False(form.Visible);
        XmlDocument complate = form.Complate.Documents[0];
        Assert.Equal(form.RGBMask.GenerateResKey(), complate.SelectSingleNode("//param[@name='rgbmask']/@default").Value);
    }

    [Fact]
    public void ClosingTheStandaloneToolAsksFirst()
    {
        PatternForm form = NewForm(Ui.Workshop());
        form.Show();
        Assert.Equal(new[] { "Are you sure?" }, Ui.Run(form.Close, "No"));
        Assert.True(form.Visible);
        Assert.Equal(new[] { "Are you sure?" }, Ui.Run(form.Close, "Yes"));
        Assert.False(form.Visible);
    }

    [Fact]
    public void TheComplateHoldsParamsAndStepsOfEnabledChannelsOnly()
    {
        PatternForm form = NewForm(Ui.Workshop(), true);
        PickMask(form, Ui.MaskPng());
        Control<CheckBox>(form, "palette1Enabled").Checked = true;
        Control<CheckBox>(form, "palette3Enabled").Checked = true;
        Control<CheckBox>(form, "palette3Blending").Checked = false;

        Ui.Call(form, "doneBtn_Click", form, System.EventArgs.Empty);

        XmlDocument complate = form.Complate.Documents[0];
        Assert.Equal(new[] { "Color 0", "Color 2" }, complate.SelectNodes("//param[@type='color']/@name").Cast<XmlNode>().Select(n => n.Value));
        Assert.Equal(new[] { "($Color 0)", "($Color 2)" }, complate.SelectNodes("//step[@type='ColorFill' and @enableBlending]/@color").Cast<XmlNode>().Select(n => n.Value));
        Assert.Equal(new[] { "True", "False" }, complate.SelectNodes("//step/@enableBlending").Cast<XmlNode>().Select(n => n.Value));
    }
}
