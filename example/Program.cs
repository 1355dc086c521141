// The start: a short host program that does the host's part for both plug-ins, with the stand-in
// host from stubs/Sims3WorkshopSDK. Uploads land in workshop-uploads in the temp folder.
using System;
using System.IO;
using System.Windows.Forms;
using PatternTool;
using Sims3WorkshopSDK;

namespace Example
{
    static class Program
    {
        /// <summary>
        /// Windows Forms needs a single-threaded apartment for its dialogs, clipboard and drag and
        /// drop.
        /// </summary>
        [STAThread]
        static void Main()
        {
            StandInWorkshop workshop = new StandInWorkshop
            {
                CreatorName = Environment.UserName,
                UploadFolder = Path.Combine(Path.GetTempPath(), "workshop-uploads")
            };
            // Workshop is set in the initializer, so it is in place before Initialize is called;
            // the same workshop object goes to both plug-ins.
            Sims3PackExport.Sims3PackExport export = new Sims3PackExport.Sims3PackExport { Workshop = workshop };
            export.Initialize();

            Form main = new Form { Text = "Workshop", ClientSize = new System.Drawing.Size(420, 200) };
            MenuStrip menu = new MenuStrip();
            // Each click builds a new PatternForm and gives it the workshop before showing it
            // modally, with main as owner.
            menu.Items.Add("Pattern Tool", null, (s, e) =>
            {
                PatternForm form = new PatternForm();
                form.SetWorkshopInstance(workshop);
                form.ShowDialog(main);
            });
            menu.Items.Add("New pattern project", null, (s, e) =>
            {
                PatternForm form = new PatternForm(true);
                form.SetWorkshopInstance(workshop);
                // Only an OK result with a non-null Complate replaces CurrentProject; a cancel or
                // a null Complate leaves the earlier project in place.
                if (form.ShowDialog(main) == DialogResult.OK && form.Complate != null)
                {
                    workshop.CurrentProject = new StandInProject("pattern", form.Complate, form.RGBMask);
                }
            });
            menu.Items.Add(export.MenuItemText, null, (s, e) => export.Export());
            main.Controls.Add(menu);
            main.MainMenuStrip = menu;
            // Run blocks until main closes, so Close is called only after the window is gone.
            Application.Run(main);
            export.Close();
        }
    }
}
