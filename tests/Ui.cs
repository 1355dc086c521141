/*
 * Lets tests work WinForms code on Mono as a user would. Run starts a 50 ms timer on the test
 * thread and then calls the action; a modal dialog runs its own message loop, so the timer keeps
 * ticking while the action is blocked and answers each framework dialog from the queue. Get, Call
 * and Click reach private fields and handlers by reflection, and TempFile, MaskPng, Workshop and
 * Images.Dxt1File make fresh inputs. Parallel runs are off because Application.OpenForms and the
 * timer see every open dialog in the process.
 */
using Xunit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sims3WorkshopSDK;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the forms as a user would, answering Mono's dialogs from a timer.</summary>
static class Ui
{
    /// <summary>
    /// Runs the action and answers each dialog it opens, in order: a path fills a file dialog and
    /// confirms it; other text clicks the button of that text. Returns the message boxes' texts.
    /// </summary>
    public static List<string> Run(Action action, params string[] answers)
    {
        List<string> messages = new List<string>();
        Queue<string> queue = new Queue<string>(answers);
        // A dialog stays in OpenForms over several ticks; the set gives each one exactly one
        // answer.
        HashSet<Form> answered = new HashSet<Form>();
        // This WinForms timer fires on the thread's message loop, including the loop a modal
        // dialog runs.
        Timer timer = new Timer { Interval = 50 };
        timer.Tick += (s, e) =>
        {
            // Only modal forms from System.Windows.Forms count, which leaves out the tool's own
            // forms; ToList copies the list because answering closes dialogs and changes
            // OpenForms.
            foreach (Form dialog in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.GetType().Namespace == "System.Windows.Forms").ToList())
            {
                if (!dialog.Visible || !answered.Add(dialog))
                {
                    continue;
                }
                // Dialogs beyond the queued answers are cancelled, and a message box's text is
                // still recorded.
                string answer = queue.Count > 0 ? queue.Dequeue() : "Cancel";
                // Mono's message box form holds its text in this private field; file dialogs lack
                // it and add nothing to messages.
                FieldInfo text = dialog.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
                if (text != null)
                {
                    messages.Add((string)text.GetValue(dialog));
                }
                // Any answer containing "/" is taken as a path, so button captions cannot be given
                // that way.
                if (answer.Contains("/"))
                {
                    // The plain editable combo box is the file name box; the exact type check
                    // skips subclasses.
                    dialog.Controls.OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = answer;
                    // The confirm button is "Save" in a dialog titled "Save As" and "Open"
                    // otherwise.
                    answer = dialog.Text == "Save As" ? "Save" : "Open";
                }
                // Buttons can sit inside panels, so the whole control tree is searched; First
                // throws if no button has the answer text.
                All(dialog).OfType<Button>().First(b => b.Text == answer).PerformClick();
            }
        };
        timer.Start();
        try
        {
            action();
        }
        finally
        {
            // Stopped in finally so a failing action leaves no timer answering later tests'
            // dialogs.
            timer.Stop();
            timer.Dispose();
        }
        // Every queued answer must be used, so an expected dialog that never appeared fails here.
        Assert.Empty(queue);
        return messages;
    }

    static IEnumerable<Control> All(Control parent)
    {
        // Depth-first: each control followed by all its descendants.
        return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));
    }

    public static T Get<T>(object target, string field)
    {
        // Private instance fields only; a wrong name gives null, and GetValue then throws
        // NullReferenceException.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    public static void Call(object target, string method, params object[] args)
    {
        try
        {
            // Public or private instance methods; GetMethod returns null for a missing name and
            // throws if the name is overloaded.
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(target, args);
        }
        catch (TargetInvocationException e)
        {
            // Rethrows the handler's own exception with its stack trace, so assertions see it
            // unwrapped.
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    public static void Click(object form, string handler)
    {
        // The form is passed as sender; MouseEventArgs also fits handlers that take plain
        // EventArgs.
        Call(form, handler, form, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
    }

    public static string TempFile(string name)
    {
        // A new folder per call, so names never collide across tests or runs; only the folder is
        // created, not the file.
        string dir = Path.Combine(Path.GetTempPath(), "pattern-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        return Path.Combine(dir, name);
    }

    /// <summary>A 256x256 mask: left half red, right half green, blue in the bottom quarter.</summary>
    public static string MaskPng(int width = 256, int height = 256)
    {
        Bitmap bmp = new Bitmap(width, height);
        using (Graphics g = Graphics.FromImage(bmp))
        {
            g.FillRectangle(Brushes.Red, 0, 0, width / 2, height);
            // Green fills width - width / 2 columns, so odd widths leave no column unpainted.
            g.FillRectangle(Brushes.Lime, width / 2, 0, width - width / 2, height);
            // Blue is painted last over the bottom height - height * 3 / 4 rows: at 256 rows, rows
            // 192 to 255.
            g.FillRectangle(Brushes.Blue, 0, height * 3 / 4, width, height - height * 3 / 4);
        }
        string path = TempFile("mask.png");
        bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png);
        return path;
    }

    public static StandInWorkshop Workshop()
    {
        // Each call gives a creator name and an upload folder path that does not exist yet.
        return new StandInWorkshop { CreatorName = "Test Creator", UploadFolder = TempFile("uploads") };
    }
}

/// <summary>Test images made in code.</summary>
static class Images
{
    /// <summary>A 4x4 DXT1 file of one block: red in the top two rows, blue in the bottom two.</summary>
    public static string Dxt1File()
    {
        MemoryStream ms = new MemoryStream();
        BinaryWriter w = new BinaryWriter(ms);
        w.Write(System.Text.Encoding.ASCII.GetBytes("DDS "));
        // Header words after the 124 size: flags, height 4, width 4, linear size 8 for one 8-byte
        // block, depth 0, one mip level.
        foreach (int value in new[] { 124, 0x81007, 4, 4, 8, 0, 1 })
        {
            w.Write(value);
        }
        // Eleven reserved words.
        w.Write(new byte[44]);
        // Pixel format: its size and flags words, then the FourCC.
        w.Write(32);
        w.Write(4);
        w.Write(System.Text.Encoding.ASCII.GetBytes("DXT1"));
        // Bit count and four masks, left zero.
        w.Write(new byte[20]);
        // Capability flags, then the remaining caps and reserved words.
        w.Write(0x1000);
        w.Write(new byte[16]);
        // The block's two colours in 5:6:5: 0xF800 is full red and 0x001F full blue.
        w.Write((ushort)0xF800);
        w.Write((ushort)0x001F);
        // One byte per row of four 2-bit indices: 0x00 picks colour 0 for the top two rows, 0x55
        // picks colour 1 for the bottom two.
        w.Write(new byte[] { 0x00, 0x00, 0x55, 0x55 });
        string path = Ui.TempFile("mask.dds");
        File.WriteAllBytes(path, ms.ToArray());
        return path;
    }
}
