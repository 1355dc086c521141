using System.IO;
using System.Xml;
using Package.Sims3Files;
using Sims3WorkshopSDK;
using Sims3WorkshopSDK.Interfaces;
using Xunit;

public class Sims3PackExportTests
{
    static Sims3PackExport.Sims3PackExport Plugin(IProjectModel project)
    {
        StandInWorkshop workshop = Ui.Workshop();
        workshop.CurrentProject = project;
        return new Sims3PackExport.Sims3PackExport { Workshop = workshop };
    }

    [Fact]
    public void WithoutAProjectItSaysSo()
    {
        Assert.Equal(new[] { "No project loaded." }, Ui.Run(Plugin(null).Export, "OK"));
    }

    [Fact]
    public void TheProjectIsSavedWhereTheUserPicks()
    {
        XML resource = new XML(0x12345678) { InstanceID = 7 };
        resource.Documents.Add(PackReader.Xml(System.Text.Encoding.UTF8.GetBytes("<a>b</a>")));
        string path = Ui.TempFile("out.sims3pack");

        Assert.Equal(new[] { "Export done!" }, Ui.Run(Plugin(new StandInProject("proj", resource)).Export, path, "OK"));

        byte[] package = PackReader.Package(File.ReadAllBytes(path));
        Assert.Equal("<a>b</a>", System.Text.Encoding.UTF8.GetString(PackReader.Entries(package)[resource.GenerateResKey()]));
    }

    [Fact]
    public void AFailingExportSaysWhyAndACancelledSaveDoesNothing()
    {
        // A PNG resource without an image cannot be packed.
        Assert.StartsWith("Export failed: ", Assert.Single(Ui.Run(Plugin(new StandInProject("bad", new PNG())).Export, "OK")));

        Assert.Empty(Ui.Run(Plugin(new StandInProject("proj")).Export, "Cancel"));
    }
}
