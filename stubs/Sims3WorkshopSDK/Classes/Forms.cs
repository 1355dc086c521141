// Replacement for the host's SDK (no registry serves it): the modal dialogs shown while packing and
// while uploading.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sims3WorkshopSDK.Interfaces;

namespace Sims3WorkshopSDK.Classes
{
    public enum UploadResult
    {
        Ok,
        Error,
        InvalidLogin,
        QuotaReached,
        Canceled
    }

    /// <summary>Shown modally while work runs; whoever started the work closes it.</summary>
    public class ProgressForm : Form
    {
        public ProgressForm()
        {
            Text = "Please wait";
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 50);
            Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Location = new Point(12, 14), Size = new Size(236, 22) });
        }
    }

    /// <summary>Runs the upload through the host once shown, and closes with its Result; Cancel gives Canceled.</summary>
    public class UploadingForm : Form
    {
        readonly BackgroundWorker _worker = new BackgroundWorker();
        IWorkshop _workshop;
        string _fileName;
        byte[] _data;

        public UploadingForm()
        {
            Text = "Uploading";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(260, 80);
            Controls.Add(new Label { Text = "Uploading, please wait...", Location = new Point(12, 14), AutoSize = true });
            Button cancel = new Button { Text = "Cancel", Location = new Point(173, 45), DialogResult = DialogResult.Cancel };
            Controls.Add(cancel);
            CancelButton = cancel;
            _worker.DoWork += (s, e) => e.Result = _workshop.Upload(_fileName, _data);
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;
        }

        public UploadResult Result { get; private set; } = UploadResult.Canceled;

        public void Upload(IWorkshop workshop, string fileName, byte[] data)
        {
            _workshop = workshop;
            _fileName = fileName;
            _data = data;
        }

        protected override void OnShown(System.EventArgs e)
        {
            base.OnShown(e);
            _worker.RunWorkerAsync();
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (DialogResult == DialogResult.Cancel)
            {
                return;
            }
            Result = e.Error == null ? (UploadResult)e.Result : UploadResult.Error;
            DialogResult = DialogResult.OK;
        }
    }
}
