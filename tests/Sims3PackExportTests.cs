/*
 * Exercises the Sims3PackExport plug-in against a StandInWorkshop whose current project is set
 * directly: no project, a project built from the pattern editor's output, and a project that
 * cannot be packed. Export's save dialog and result box are answered through Ui.Run, and the saved
 * file is compared byte for byte with what the project itself produces and with the resources it
 * was given.
 */
using System.Collections.Generic;
using System.IO;
using Package;
using PatternTool;
using Package.Sims3Files;
using Sims3WorkshopSDK;
using Sims3WorkshopSDK.Interfaces;
using Xunit;

public class Sims3PackExportTests
{
    /// <summary>
    /// The plug-in gets only its Workshop set; Initialize is never called.
    /// </summary>
    static Sims3PackExport.Sims3PackExport Plugin(IProjectModel project)
    {
        StandInWorkshop workshop = Ui.Workshop();
        workshop.CurrentProject = project;
        return new Sims3PackExport.Sims3PackExport { Workshop = workshop };
    }

    [Fact]
    public void WithoutAProjectItSaysSo()
    {
        // A null current project gives one message box and no save dialog.
        Assert.Equal(new[] { "No project loaded." }, Ui.Run(Plugin(null).Export, "OK"));
    }

    [Fact]
    public void AnEditedPatternProjectIsSavedWhereTheUserPicks()
    {
        // As the example host does: the editor's complate and mask become the current project.
        PatternForm editor = new PatternForm(true);
        editor.SetWorkshopInstance(Ui.Workshop());
        // Only the mask path is needed, as picking it in editor mode shows no further dialog.
        Ui.Run(() => Ui.Click(editor, "maskImage_MouseClick"), Ui.MaskPng());
        Ui.Call(editor, "doneBtn_Click", editor, System.EventArgs.Empty);
        // The complate and mask become the project's two resources, in that order.
        StandInProject project = new StandInProject("pattern", editor.Complate, editor.RGBMask);
        string path = Ui.TempFile("out.sims3pack");

        Assert.Equal(new[] { "Export done!" }, Ui.Run(Plugin(project).Export, path, "OK"));

        byte[] saved = File.ReadAllBytes(path);
        // Exporting the project again yields identical bytes, so the plug-in writes the
        // Sims3Package's Data unchanged.
        Assert.Equal(((Sims3Package)project.ExportSims3Pack()).Data, saved);
        Dictionary<string, byte[]> entries = PackReader.Entries(PackReader.Package(saved));
        // Each resource is stored under its own generated key with its data unchanged.
        Assert.Equal(editor.Complate.GetData(), entries[editor.Complate.GenerateResKey()]);
        Assert.Equal(editor.RGBMask.GetData(), entries[editor.RGBMask.GenerateResKey()]);
    }

    /// <summary>
    /// The only answer is "OK", so the failure is reported before any save dialog could take it.
    /// </summary>
    [Fact]
    public void AFailingExportSaysWhyAndACancelledSaveDoesNothing()
    {
        // A PNG resource without an image cannot be packed.
        Assert.StartsWith("Export failed: ", Assert.Single(Ui.Run(Plugin(new StandInProject("bad", new PNG())).Export, "OK")));

        // Only "Cancel" is queued and no message comes back: cancelling the save dialog ends the
        // export silently.
        Assert.Empty(Ui.Run(Plugin(new StandInProject("proj")).Export, "Cancel"));
    }
}
