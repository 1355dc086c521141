/*
 * Adds a Sims3Pack export command to the workshop. It takes the current project, has it export
 * itself as a Sims3Pack package, then asks the user for a file and writes the package there.
 * Initialize and Close do no work and return OK.
 */
using Sims3WorkshopSDK;
using Sims3WorkshopSDK.Interfaces;
using System;
using System.Windows.Forms;

namespace Sims3PackExport
{
    public class Sims3PackExport : WorkshopExtension, IExportPlugin
    {
        public override string Name
        {
            get
            {
                return "Sims3Pack";
            }
        }

        public override PluginResult Initialize()
        {
            return PluginResult.OK;
        }

        public override PluginResult Close()
        {
            return PluginResult.OK;
        }

        public string MenuItemText
        {
            get
            {
                return "To Sims3Pack";
            }
        }

        public void Export()
        {
            IProjectModel project = Workshop.GetCurrentProjectModel();
            // With no loaded project there is nothing to export, so the user is told and the
            // method stops before any dialog opens.
            if (project == null)
            {
                MessageBox.Show("No project loaded.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            Package.Sims3Package package = null;
            try
            {
                package = project.ExportSims3Pack() as Package.Sims3Package;
            }
            catch (Exception ex)
            {
                // The export's exception is shown by its message alone and ends the method, so no
                // save dialog appears.
                MessageBox.Show("Export failed: " + ex.Message);
                return;
            }

            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Filter = "Sim3Pack (*.sims3pack)|*.sims3pack";
                // FilterIndex counts from 1, so 1 picks the single .sims3pack entry.
                dlg.FilterIndex = 1;
                // Cancelling the dialog skips saving and shows no message.
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    package.SaveToFile(dlg.FileName);
                    MessageBox.Show("Export done!", "Done", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }
    }
}
