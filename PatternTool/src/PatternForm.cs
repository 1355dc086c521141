/*
 * A window for building a recolourable pattern from an RGB mask image and up to four channel
 * colours, then saving it as a package file, uploading it, or, in editor mode, handing the built
 * preset back to the caller. Control handlers copy their state into the shared WorkshopPattern
 * through UpdatePattern, which redraws the preview only once a mask DDS has been loaded. Export
 * and upload first fetch creator details on the form's thread. They then run export() on a
 * BackgroundWorker while a modal ProgressForm blocks, and read the resulting _package only after
 * the completion handler closes that dialog. CreateComplate builds the preset XML for both export
 * and Done, so its output must keep matching the mask key and instance ids those callers pass in.
 * SetWorkshopInstance must be called before Export, Upload or Done, because each of them calls
 * into the workshop host.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sims3WorkshopSDK;
using Sims3WorkshopSDK.Interfaces;
using Sims3WorkshopSDK.Classes;
using Package;
using Package.Sims3Files;
using Package.Squish;
using System.Xml;
using System.IO;
using System.Drawing.Imaging;
using Package.Helper;
namespace PatternTool
{

    public class PatternForm : Form, RunnableWorkshopExtensionForm
    {
        const string Filter = "Image file |*.gif;*.jpg;*.png;*.bmp";
        /// <summary>
        /// Only the DDS branch of maskImage_MouseClick reads .dds files. PNG and BMP files go
        /// through Image.FromFile and are rescaled to 256x256.
        /// </summary>
        const string FilterMask = "Mask file (*.dds, *.png, *.bmp)|*.dds;*.png;*.bmp";

        /// <summary>
        /// The mask as a bitmap: the first mipmap of a loaded DDS, or the picked image scaled to
        /// 256x256. When palette4Enabled is disabled, export and Done re-encode this bitmap.
        /// </summary>
        Image _mask = null;
        Image _image1 = null;
        Image _image2 = null;
        Image _image3 = null;
        Image _image4 = null;

        /// <summary>
        /// These start white to match the "FFFFFF" text the colour boxes are given in
        /// InitializeComponent.
        /// </summary>
        Color _color1 = Color.White;
        Color _color2 = Color.White;
        Color _color3 = Color.White;
        Color _color4 = Color.White;
        /// <summary>
        /// Set only by bgFillPanel_MouseClick. UpdatePattern copies it into the pattern, and
        /// CreateComplate writes it into the first ColorFill step.
        /// </summary>
        Color _bgFill;

        /// <summary>
        /// The model that every handler writes into. PatternPreview, CreateComplate and the upload
        /// attributes read from it.
        /// </summary>
        WorkshopPattern _pattern;
        /// <summary>
        /// Host services for creator details, GUID creation and uploading. It stays null until
        /// SetWorkshopInstance is called.
        /// </summary>
        IWorkshop _workshop;

        /// <summary>
        /// The mask in DDS form. While it is null, no preview is generated, and Export and Done
        /// refuse to run. Export and Done overwrite its instance ids.
        /// </summary>
        DDS _dds;
        /// <summary>
        /// The untiled 256x256 preview. RefreshPreview and the upload's tiled image both draw from
        /// it.
        /// </summary>
        Image _preview; 
        /// <summary>
        /// The 256x256 thumbnail that export composes from the preview plus an overlay.
        /// </summary>
        Bitmap finalBmp;
        /// <summary>
        /// True when the form is hosted as an editor. It swaps Export and Upload for Done and skips
        /// the close confirmation.
        /// </summary>
        bool _isEditor;
        /// <summary>
        /// The preset built by doneBtn_Click. It stays null until Done succeeds.
        /// </summary>
        Preset _complate;
        /// <summary>
        /// A fresh worker is created for each export or upload and disposed once the progress
        /// dialog returns.
        /// </summary>
        System.ComponentModel.BackgroundWorker _worker;
     
        /// <summary>
        /// Opens in normal, non-editor mode.
        /// </summary>
        public PatternForm()
            : this(false)
        {

        }
       
        /// <summary>
        /// The order matters here: _pattern must exist and InitializeComponent must have created
        /// the controls before the SelectedIndex assignments below fire handlers that write into
        /// both.
        /// </summary>
        public PatternForm(bool isEditor)
        {
            _isEditor = isEditor;
            _pattern = new WorkshopPattern();
            InitializeComponent();
            // type is selected before category because category_SelectedIndexChanged reads
            // type.SelectedItem. With the order swapped, that read would hit a null selection.
            type.SelectedIndex = 0;
            category.SelectedIndex = 0;
            // Editor mode shows only Done, so exporting and uploading are not reachable from it.
            exportBtn.Visible = uploadToTsr.Visible = !_isEditor;
            doneBtn.Visible = _isEditor;
        }

        /// <summary>
        /// Must be called before Export, Upload or Done, since all three call into the workshop.
        /// </summary>
        public void SetWorkshopInstance(IWorkshop workshop)
        {
            _workshop = workshop;
        }

        /// <summary>
        /// Picks channel 1's colour. The swatch's BackColor, not _color1, is what UpdatePattern
        /// reads into the pattern.
        /// </summary>
        private void palette1Image_MouseClick(object sender, MouseEventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                _color1 = colorDialog1.Color;
                palette1Image.BackColor = colorDialog1.Color;
                UpdatePattern();
                // Setting the text fires Color1Change through TextChanged. That parses the same
                // value back and calls UpdatePattern a second time.
                color1.Text = WorkshopUtil.ColorToHex(_color1);
            }
        }

        /// <summary>
        /// Same flow as channel 1, for channel 2 (the pattern's G).
        /// </summary>
        private void palette2Image_MouseClick(object sender, MouseEventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                _color2 = colorDialog1.Color;
                palette2Image.BackColor = colorDialog1.Color;
                UpdatePattern();
                color2.Text = WorkshopUtil.ColorToHex(_color2);
            }
        }

        /// <summary>
        /// Same flow as channel 1, for channel 3 (the pattern's B).
        /// </summary>
        private void palette3Image_MouseClick(object sender, MouseEventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                _color3 = colorDialog1.Color;
                palette3Image.BackColor = colorDialog1.Color;
                UpdatePattern();
                color3.Text = WorkshopUtil.ColorToHex(_color3);
            }
        }

        /// <summary>
        /// Same flow as channel 1, for channel 4 (the pattern's A).
        /// </summary>
        private void palette4Image_MouseClick(object sender, MouseEventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                _color4 = colorDialog1.Color;
                palette4Image.BackColor = colorDialog1.Color;
                UpdatePattern();
                color4.Text = WorkshopUtil.ColorToHex(_color4);
            }
        }

        /// <summary>
        /// Passed as the abort callback that GetThumbnailImage requires.
        /// </summary>
        private static bool DummyDelegate()
        {
            return true;
        }

        /// <summary>
        /// Loads the RGB mask. DDS files are kept as loaded and allow the alpha channel; other
        /// images are scaled to 256x256, wrapped in an uncompressed DDS, and limited to three
        /// channels.
        /// </summary>
        private void maskImage_MouseClick(object sender, MouseEventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = FilterMask;
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                string path = ofd.FileName;

                // The branch is chosen by whether ".dds" appears anywhere in the lowercased path,
                // not only at its end.
                if (path.ToLowerInvariant().Contains(".dds"))
                {
                    _dds = new DDS();
                    _dds.LoadFile(path);
                    // Mipmap 0 is the full-size image, so _mask gets the largest level.
                    DDS.MipMap mip = _dds.MipMaps[0];
                    _mask = ImageLoader.Load(mip);
                    // palette4Enabled stays enabled for DDS masks. Export and Done read that
                    // Enabled state to decide whether to use the DDS as loaded.
                    palette4Enabled.Enabled = true;
                    // Compression is switched off and locked because a DDS mask is packaged as
                    // loaded, so the checkbox would have no effect.
                    useCompression.Enabled = false;
                    useCompression.Checked = false;
                }
                else
                {
                    try
                    {
                        _mask = Image.FromFile(ofd.FileName);
                        // Any size other than 256x256 is stretched to fit. For example, 512x512
                        // halves cleanly, while 300x200 is squeezed horizontally and stretched
                        // vertically.
                        if ((_mask.Width != 256) || (_mask.Height != 256))
                        {
                            if (DialogResult.No == MessageBox.Show(this, "The image need to be scaled and as a result it can look distorted, to avoid this please make the image dimension 256x256 pixels. Do you want to continue?", "Notice", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation))
                            {
                                // The declined image is dropped: the mask stays the one shown.
                                _mask = maskImage.Image;
                                // Returns before UpdatePattern, so the preview keeps showing the
                                // previous mask.
                                return;
                            }
                            Bitmap img = new Bitmap(256, 256);
                            Graphics graph = Graphics.FromImage(img);
                            graph.DrawImage(_mask, new Rectangle(0, 0, 256, 256), 0, 0, _mask.Width, _mask.Height, GraphicsUnit.Pixel);
                            _mask = img;
                        }
                        // An uncompressed copy used for the preview. Export and Done rebuild it
                        // from _mask with the chosen compression.
                        _dds = new DDS(DDS.DXTFormat.DXTNone);
                        _dds.AddImage(_mask as Bitmap);

                        // Unchecking fires palette4Enabled_CheckedChanged if the box was checked.
                        // By then _dds and _mask already hold the new image, so that refresh uses
                        // it.
                        palette4Enabled.Checked = false;
                        palette4Enabled.Enabled = false;
                        // The DXT option applies only to bitmap masks, because only those are
                        // re-encoded at export.
                        useCompression.Enabled = true;
                    }
                    catch (System.Exception)
                    {
                        // This also covers failures in the scaling and DDS steps above, not only
                        // unreadable files.
                        MessageBox.Show("Invalid image file");
                        return;
                    }
                }


                // Clearing the background removes the browse icon from behind the loaded mask.
                maskImage.Image = _mask;
                maskImage.BackgroundImage = null;
                // Regenerates the preview now that _dds holds the new mask.
                UpdatePattern();
            }
        }

        /// <summary>
        /// Ticking a channel enables its group box, restores its label colour and refreshes the
        /// pattern. The other three Enabled handlers do the same for their channel.
        /// </summary>
        private void palette1Enabled_CheckedChanged(object sender, EventArgs e)
        {
            p1.Enabled = palette1Enabled.Checked;
            palette1Enabled.ForeColor = p1.Enabled ? Color.Black : SystemColors.InactiveCaptionText;
            UpdatePattern();
        }

        private void palette2Enabled_CheckedChanged(object sender, EventArgs e)
        {
            p2.Enabled = palette2Enabled.Checked;
            palette2Enabled.ForeColor = p2.Enabled ? Color.Black : SystemColors.InactiveCaptionText;
            UpdatePattern();
        }

        private void palette3Enabled_CheckedChanged(object sender, EventArgs e)
        {
            p3.Enabled = palette3Enabled.Checked;
            palette3Enabled.ForeColor = p3.Enabled ? Color.Black : SystemColors.InactiveCaptionText;
            UpdatePattern();
        }

        private void palette4Enabled_CheckedChanged(object sender, EventArgs e)
        {
            p4.Enabled = palette4Enabled.Checked;
            palette4Enabled.ForeColor = p4.Enabled ? Color.Black : SystemColors.InactiveCaptionText;
            UpdatePattern();
        }

        /// <summary>
        /// Checked shows the flat channel colour. Unchecked shows a thumbnail of _image1 if one
        /// exists, or else the browse icon on white.
        /// </summary>
        private void palette1Solid_CheckedChanged(object sender, EventArgs e)
        {
            // Assumes the sender is a CheckBox; any other sender would throw here.
            if (((CheckBox)sender).Checked)
            {
                palette1Image.Image = null;
                palette1Image.BackgroundImage = null;
                palette1Image.BackColor = _color1;
            }
            else
            {
                if (_image1 != null)
                {
                    palette1Image.Image = _image1.GetThumbnailImage(palette1Image.Width, palette1Image.Height, new Image.GetThumbnailImageAbort(DummyDelegate), IntPtr.Zero);
                }
                else
                {
                    palette1Image.BackgroundImage = PatternTool.Properties.Resources.browse;
                    palette1Image.BackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Same display switch as palette1Solid_CheckedChanged, for channel 2.
        /// </summary>
        private void palette2Solid_CheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
            {
                palette2Image.Image = null;
                palette2Image.BackgroundImage = null;
                palette2Image.BackColor = _color2;
            }
            else
            {
                if (_image2 != null)
                {
                    palette2Image.Image = _image2.GetThumbnailImage(palette2Image.Width, palette2Image.Height, new Image.GetThumbnailImageAbort(DummyDelegate), IntPtr.Zero);
                }
                else
                {
                    palette2Image.BackgroundImage = PatternTool.Properties.Resources.browse;
                    palette2Image.BackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Same display switch as palette1Solid_CheckedChanged, for channel 3.
        /// </summary>
        private void palette3Solid_CheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
            {
                palette3Image.Image = null;
                palette3Image.BackgroundImage = null;
                palette3Image.BackColor = _color3;
            }
            else
            {
                if (_image3 != null)
                {
                    palette3Image.Image = _image3.GetThumbnailImage(palette3Image.Width, palette3Image.Height, new Image.GetThumbnailImageAbort(DummyDelegate), IntPtr.Zero);
                }
                else
                {
                    palette3Image.BackgroundImage = PatternTool.Properties.Resources.browse;
                    palette3Image.BackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Same display switch as palette1Solid_CheckedChanged, for channel 4.
        /// </summary>
        private void palette4Solid_CheckedChanged(object sender, EventArgs e)
        {
            if (((CheckBox)sender).Checked)
            {
                palette4Image.Image = null;
                palette4Image.BackgroundImage = null;
                palette4Image.BackColor = _color4;
            }
            else
            {
                if (_image4 != null)
                {
                    palette4Image.Image = _image4.GetThumbnailImage(palette4Image.Width, palette4Image.Height, new Image.GetThumbnailImageAbort(DummyDelegate), IntPtr.Zero);
                }
                else
                {
                    palette4Image.BackgroundImage = PatternTool.Properties.Resources.browse;
                    palette4Image.BackColor = Color.White;
                }
            }
        }

        /// <summary>
        /// Shared by all four Blending boxes. UpdatePattern rereads every box, so the handler does
        /// not need to know which one changed.
        /// </summary>
        private void Blending_CheckedChanged(object sender, EventArgs e)
        {
            UpdatePattern();
        }

        /// <summary>
        /// The chosen colour becomes the background fill painted under all channels.
        /// </summary>
        private void bgFillPanel_MouseClick(object sender, MouseEventArgs e)
        {
            if (colorDialog1.ShowDialog() == DialogResult.OK)
            {
                _bgFill = colorDialog1.Color;
                bgFillPanel.BackColor = colorDialog1.Color;
                UpdatePattern();
            }
        }

        /// <summary>
        /// Runs on both TextChanged and Leave. Text that GetColorfromHex rejects turns the box
        /// salmon and leaves the swatch, and therefore the pattern, on the last good colour.
        /// </summary>
        private void Color1Change(object sender, EventArgs e)
        {
            Color newColor = palette1Image.BackColor;
            try
            {
                // Whatever GetColorfromHex throws on text it cannot parse is caught below, and
                // nothing after it runs.
                newColor = WorkshopUtil.GetColorfromHex(color1.Text);
                color1.BackColor = Color.White;
                // The swatch is set before UpdatePattern, which reads the colour from it.
                palette1Image.BackColor = newColor;
                UpdatePattern();
            }
            catch (Exception)
            {
                color1.BackColor = Color.LightSalmon;
            }
        }

        /// <summary>
        /// Same parsing and fallback as Color1Change, for channel 2.
        /// </summary>
        private void Color2Change(object sender, EventArgs e)
        {
            Color newColor = palette2Image.BackColor;
            try
            {
                newColor = WorkshopUtil.GetColorfromHex(color2.Text);
                color2.BackColor = Color.White;
                palette2Image.BackColor = newColor;
                UpdatePattern();
            }
            catch (Exception)
            {
                color2.BackColor = Color.LightSalmon;
            }
        }

        /// <summary>
        /// Same parsing and fallback as Color1Change, for channel 3.
        /// </summary>
        private void Color3Change(object sender, EventArgs e)
        {
            Color newColor = palette3Image.BackColor;
            try
            {
                newColor = WorkshopUtil.GetColorfromHex(color3.Text);
                color3.BackColor = Color.White;
                palette3Image.BackColor = newColor;
                UpdatePattern();
            }
            catch (Exception)
            {
                color3.BackColor = Color.LightSalmon;
            }
        }

        /// <summary>
        /// Same parsing and fallback as Color1Change, for channel 4.
        /// </summary>
        private void Color4Change(object sender, EventArgs e)
        {
            Color newColor = palette4Image.BackColor;
            try
            {
                newColor = WorkshopUtil.GetColorfromHex(color4.Text);
                color4.BackColor = Color.White;
                palette4Image.BackColor = newColor;
                UpdatePattern();
            }
            catch (Exception)
            {
                color4.BackColor = Color.LightSalmon;
            }
        }

        /// <summary>
        /// Copies the whole form into _pattern. Channels map as palette 1 to R, 2 to G, 3 to B and
        /// 4 to A, with colours taken from the swatches. It then rebuilds the preview if a mask DDS
        /// exists.
        /// </summary>
        private void UpdatePattern()
        {
            _pattern.Title = title.Text;
            _pattern.Description = description.Text;
            if (category.SelectedItem != null)
            {
                // Slashes become underscores, so "Carpet/Rug" is stored as "Carpet_Rug".
                _pattern.Category = category.SelectedItem.ToString().Replace("/", "_");
            }
            // Relies on type always having a selection, which the constructor sets to index 0.
            _pattern.SurfaceType = type.SelectedItem.ToString();
            _pattern.UseCompression = useCompression.Checked;
            _pattern.BgFill = _bgFill;

            _pattern.R.Enabled = palette1Enabled.Checked;
            _pattern.R.Color = palette1Image.BackColor;
            _pattern.R.Blending = palette1Blending.Checked;

            _pattern.G.Enabled = palette2Enabled.Checked;
            _pattern.G.Color = palette2Image.BackColor;
            _pattern.G.Blending = palette2Blending.Checked;

            _pattern.B.Enabled = palette3Enabled.Checked;
            _pattern.B.Color = palette3Image.BackColor;
            _pattern.B.Blending = palette3Blending.Checked;

            _pattern.A.Enabled = palette4Enabled.Checked;
            _pattern.A.Color = palette4Image.BackColor;
            _pattern.A.Blending = palette4Blending.Checked;

            // A null _mask leaves the pattern's previous mask in place.
            if (_mask != null)
            {
                _pattern.Mask = (Bitmap)_mask;
            }

            // Before a mask is loaded, edits only update the model, and the preview box keeps its
            // background image.
            if (_dds != null)
            {
                _preview = PatternPreview.GeneratePreview(_pattern, _dds);
                RefreshPreview();
            }

        }

        /// <summary>
        /// Creates an attribute in doc with its value set. The caller still has to append it to a
        /// node.
        /// </summary>
        private XmlAttribute CreateAttribute(XmlDocument doc, string name, string value)
        {
            XmlAttribute attr = doc.CreateAttribute(name);
            attr.Value = value;
            return attr;
        }

        /// <summary>
        /// The preset built by Done. It is null until Done has succeeded.
        /// </summary>
        public Preset Complate
        {
            get { return _complate; }
            set { _complate = value; }
        }
        /// <summary>
        /// Exposes the mask DDS. After Done, this is the DDS whose key the preset's rgbmask
        /// parameter refers to.
        /// </summary>
        public DDS RGBMask
        {
            get { return _dds; }
            set { _dds = value; }
        }

        /// <summary>
        /// Written by worker_DoWork and nulled by the completion handler on failure. Both the
        /// export and upload handlers read it after the progress dialog closes.
        /// </summary>
        Sims3Package _package;
        ProgressForm _progress;
        /// <summary>
        /// Fetched on the form's thread before the worker starts, because export() reads its Name.
        /// </summary>
        CreatorDetails _creatorDetails;
        /// <summary>
        /// Checks the mask, title and description, gets creator details, asks for a target file,
        /// then builds the package in the background behind a modal progress dialog.
        /// </summary>
        private void exportBtn_Click(object sender, EventArgs e)
        {
            if (_dds == null)
            {
                MessageBox.Show(this, "No RGB mask file chosen.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(_pattern.Title))
            {
                MessageBox.Show(this, "Title can not be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (string.IsNullOrEmpty(_pattern.Description))
            {
                MessageBox.Show(this, "Description can not be empty.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            // A null result ends the export without a message.
            _creatorDetails = _workshop.GetCreatorDetails();
            if (_creatorDetails == null)
            {
                return;
            }
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Sims3Package |*.Sims3Pack";
            if (sfd.ShowDialog(this) == DialogResult.OK)
            {
                _worker = new System.ComponentModel.BackgroundWorker();
                _worker.WorkerSupportsCancellation = false;
                _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
                _worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);

                // The worker starts before the dialog is created. Its completion handler is posted
                // to this thread and runs only once ShowDialog pumps messages, so _progress is
                // assigned by then.
                _worker.RunWorkerAsync();
                _progress = new ProgressForm();
                // Blocks until _worker_RunWorkerCompleted closes the dialog.
                _progress.ShowDialog(this);
                _worker.Dispose();

                // A null package here means the background export failed, and said so.
                if (_package == null)
                {
                    return;
                }
                // FileMode.Create overwrites any existing file at the chosen path.
                using (FileStream fs = new FileStream(sfd.FileName, FileMode.Create))
                {
                    fs.Write(_package.Data, 0, _package.Data.Length);
                }
                MessageBox.Show("File exported ok!", "Success", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        void _worker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            // A failed export leaves no package, so neither caller saves or uploads an earlier one.
            if (e.Error != null)
            {
                _package = null;
                MessageBox.Show(_progress, "Export failed: " + e.Error.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            // Closing the dialog returns control to whichever button handler started the worker.
            _progress.Close();
        }

        /// <summary>
        /// Runs export() off the form's thread. An exception from export reaches the completion
        /// handler as e.Error.
        /// </summary>
        void worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            _package = export();
        }

        /// <summary>
        /// Builds one DBPF holding the mask DDS, complate preset, pattern list, thumbnail and
        /// package descriptor, all keyed by the same instance ids. It wraps the DBPF in a
        /// Sims3Package and serialises it.
        /// </summary>
        public Sims3Package export()
        {
            // Make instanceIds
            int instanceId = new Random().Next();
            // Yields a value from 0 up to one less than instanceId; for example, 1000 gives 0 to
            // 999. An instanceId of 0 gives 0.
            int instanceId2 = new Random().Next(instanceId);

            string category = _pattern.Category;

            // A creator name of "A B" gives "TSW_A_B_pattern_" followed by the current time as a
            // file time.
            string name = "TSW_" + _creatorDetails.Name.Replace(" ", "_") + "_pattern_" + DateTime.Now.ToFileTime();
            // The GUID is derived from the title plus that name. With dashes removed and
            // lowercased, it becomes a "0x"-prefixed id.
            string packageId = "0x" + _workshop.CreateGuid(_pattern.Title + "_" + name).Replace("-", "").ToLower();
            // From here, name is the package id. The pattern list, complate name, localized keys
            // and descriptor id all carry it.
            name = packageId;

            DBPF package = new DBPF();
            package.Name = packageId + ".package";

            // Add rgb mask
            DDS maskDds = _dds;
            // palette4Enabled is disabled only after a bitmap mask was loaded. That mask is
            // re-encoded here as DXT3 or uncompressed, while a DDS mask is packed as loaded.
            if (!palette4Enabled.Enabled)
            {
                maskDds = new DDS(_pattern.UseCompression ? DDS.DXTFormat.DXT3 : DDS.DXTFormat.DXTNone);
                maskDds.AddImage(_mask as Bitmap, false);
            }
            // When maskDds is _dds itself, these ids are written onto the form's DDS.
            maskDds.InstanceID = instanceId;
            maskDds.SecondInstanceID = instanceId2;
            package.AddEntry(maskDds);
            // This key is reused as the complate's rgbmask default and in the descriptor's key
            // list.
            string maskResKey = maskDds.GenerateResKey();

            // Add complate xml
            Preset preset = CreateComplate(name, instanceId, instanceId2, maskResKey);
            string complateResKey = preset.GenerateResKey();
            package.AddEntry(preset);

            // Add patternlist
            XML patternList = new XML(0xD4D9FBE5);
            patternList.InstanceID = instanceId;
            patternList.SecondInstanceID = instanceId2;
            string patternListResKey = patternList.GenerateResKey();
            package.AddEntry(patternList);

            // Produces a patternlist element holding a category element, which holds a pattern
            // element that points at the complate by its key.
            XmlDocument doc = new XmlDocument();
            XmlNode patternListNode = doc.CreateElement("patternlist");
            XmlNode patternsNode = doc.CreateElement("category");
            patternsNode.Attributes.Append(CreateAttribute(doc, "name", category));

            XmlNode patternNode = doc.CreateElement("pattern");
            patternNode.Attributes.Append(CreateAttribute(doc, "reskey", complateResKey));
            patternNode.Attributes.Append(CreateAttribute(doc, "name", name));
            patternNode.Attributes.Append(CreateAttribute(doc, "complexity", ""));
            patternsNode.AppendChild(patternNode);
            patternListNode.AppendChild(patternsNode);
            doc.AppendChild(patternListNode);
            patternList.Documents.Add(doc);

            // The thumbnail takes the mask's first instance id. Its key is listed in the
            // descriptor and named as its thumbnail.
            PNG thumbnail = new PNG();
            thumbnail.TypeID = (DBPFType)0x2E75C765;
            thumbnail.InstanceID = maskDds.InstanceID;
            string thumbnailKey = thumbnail.GenerateResKey();
            finalBmp = new Bitmap(256, 256);
            Graphics graph = Graphics.FromImage(finalBmp);
            // Draws whatever the preview box currently shows, tiled or not, scaled from 256 to 222
            // pixels at offset 18. That leaves 18 pixels free at the top and left and 16 at the
            // right and bottom (256 - 240) for the overlay drawn next.
            // The draw runs on the form's thread, which also paints the preview box from this image.
            Invoke((MethodInvoker)delegate { graph.DrawImage(preview.Image, new Rectangle(18, 18, 222, 222), 0, 0, 256, 256, GraphicsUnit.Pixel); });
            // The overlay is drawn last, so it sits on top of the scaled preview.
            graph.DrawImage(PatternTool.Properties.Resources.thumboverlay, new Point(0, 0));

            thumbnail.Image = finalBmp;
            package.AddEntry(thumbnail);

            // Add packagedescriptor
            PackageDescriptor packageDescriptor = new PackageDescriptor();
            package.AddEntry(packageDescriptor);
            // These four manifest entries are fixed for every pattern export.
            packageDescriptor.Manifest.Add("version", 3);
            packageDescriptor.Manifest.Add("packagetype", "pattern");
            packageDescriptor.Manifest.Add("packagesubtype", "0x00000000");
            packageDescriptor.Manifest.Add("paidcontent", "true");
            // The descriptor stores the thumbnail key without its "key:" prefix.
            packageDescriptor.Thumbnail = thumbnail.GenerateResKey().Replace("key:", "");
            packageDescriptor.Title = StringHelpers.XmlValue(_pattern.Title);
            packageDescriptor.Id = name;
            packageDescriptor.Description = StringHelpers.XmlValue(_pattern.Description);
            packageDescriptor.DependencyList.Add("0x050cffe800000000050cffe800000000");
            // The descriptor lists its own package id among its dependencies.
            packageDescriptor.DependencyList.Add(name);
            // Each listed key has "key" replaced by "1", so a key beginning "key:" is stored
            // beginning "1:".
            packageDescriptor.KeyyList.Add(complateResKey.Replace("key", "1"));
            packageDescriptor.KeyyList.Add(maskResKey.Replace("key", "1"));
            packageDescriptor.KeyyList.Add(patternListResKey.Replace("key", "1"));
            packageDescriptor.KeyyList.Add(thumbnailKey.Replace("key", "1"));
            packageDescriptor.MetaTags.Add("numofthumbs", 1);
            // The category tag is the underscore form set in UpdatePattern.
            packageDescriptor.MetaTags.Add("matcategory", category);

            Sims3Package sims3Package = new Sims3Package();
            sims3Package.DisplayName = _pattern.Title;
            sims3Package.Description = _pattern.Description;
            sims3Package.Type = "pattern";
            // Equals the DBPF Guid and the stem of the DBPF file name.
            sims3Package.PackageId = packageId;
            sims3Package.SubType = "0x00000000";
            sims3Package.LocalizedNames.Add(new LocalizedString(_pattern.Title));
            sims3Package.LocalizedDescriptions.Add(new LocalizedString(_pattern.Description));
            // Matches the first dependency in the package descriptor.
            sims3Package.Dependencies.Add("0x050cffe800000000050cffe800000000");

            package.Guid = packageId;
            package.ContentType = "pattern";

            sims3Package.AddFile(package);

            // Serialised before returning. After this, the callers read only Data.
            sims3Package.Serialize();
            return sims3Package;
        }

        /// <summary>
        /// Builds the complate preset XML. It holds a colour parameter for each enabled channel,
        /// fixed rgbmask and specmap textures, and a step list: background fill, then each enabled
        /// channel selected from the mask and filled with its colour, then the spec map.
        /// </summary>
        private Preset CreateComplate(string name, int instanceId, int instanceId2, string maskResKey)
        {
            XmlDocument doc = new XmlDocument();
            Preset preset = new Preset();
            preset.InstanceID = instanceId;
            preset.SecondInstanceID = instanceId2;
            // The preset's own key is written into the complate's reskey attribute.
            string complateResKey = preset.GenerateResKey();

            XmlNode complate = doc.CreateElement("complate");
            complate.Attributes.Append(CreateAttribute(doc, "category", _pattern.Category));
            complate.Attributes.Append(CreateAttribute(doc, "type", "fabric"));
            complate.Attributes.Append(CreateAttribute(doc, "name", name));
            complate.Attributes.Append(CreateAttribute(doc, "typeConverter", "Medator.ComplateConvertor,Medator"));
            complate.Attributes.Append(CreateAttribute(doc, "surfaceMaterial", _pattern.SurfaceType));
            complate.Attributes.Append(CreateAttribute(doc, "reskey", complateResKey));

            XmlNode guidnode = doc.CreateElement("GUID");
            // In export, name is already the package id, so this GUID input differs from the one
            // export used for the package id.
            guidnode.InnerText = _workshop.CreateGuid(_pattern.Title + "_" + name);
            complate.AppendChild(guidnode);

            XmlNode variables = doc.CreateElement("variables");

            XmlNode param1 = doc.CreateElement("param");
            param1.Attributes.Append(CreateAttribute(doc, "name", "Color 0"));
            param1.Attributes.Append(CreateAttribute(doc, "type", "color"));
            param1.Attributes.Append(CreateAttribute(doc, "default", WorkshopPattern.ColorAsString(_pattern.R.Color)));
            param1.Attributes.Append(CreateAttribute(doc, "uiEditor", "Medator.Color4TypeEditor, Medator"));
            param1.Attributes.Append(CreateAttribute(doc, "uiCategory", "Colors"));
            // Each colour parameter is built but appended only for an enabled channel. The
            // matching fill steps below are likewise emitted only for enabled channels.
            if (_pattern.R.Enabled)
            {
                variables.AppendChild(param1);
            }
            XmlNode param2 = doc.CreateElement("param");
            param2.Attributes.Append(CreateAttribute(doc, "name", "Color 1"));
            param2.Attributes.Append(CreateAttribute(doc, "type", "color"));
            param2.Attributes.Append(CreateAttribute(doc, "default", WorkshopPattern.ColorAsString(_pattern.G.Color)));
            param2.Attributes.Append(CreateAttribute(doc, "uiEditor", "Medator.Color4TypeEditor, Medator"));
            param2.Attributes.Append(CreateAttribute(doc, "uiCategory", "Colors"));
            if (_pattern.G.Enabled)
            {
                variables.AppendChild(param2);
            }
            XmlNode param3 = doc.CreateElement("param");
            param3.Attributes.Append(CreateAttribute(doc, "name", "Color 2"));
            param3.Attributes.Append(CreateAttribute(doc, "type", "color"));
            param3.Attributes.Append(CreateAttribute(doc, "default", WorkshopPattern.ColorAsString(_pattern.B.Color)));
            param3.Attributes.Append(CreateAttribute(doc, "uiEditor", "Medator.Color4TypeEditor, Medator"));
            param3.Attributes.Append(CreateAttribute(doc, "uiCategory", "Colors"));
            if (_pattern.B.Enabled)
            {
                variables.AppendChild(param3);
            }
            XmlNode param4 = doc.CreateElement("param");
            param4.Attributes.Append(CreateAttribute(doc, "name", "Color 3"));
            param4.Attributes.Append(CreateAttribute(doc, "type", "color"));
            param4.Attributes.Append(CreateAttribute(doc, "default", WorkshopPattern.ColorAsString(_pattern.A.Color)));
            param4.Attributes.Append(CreateAttribute(doc, "uiEditor", "Medator.Color4TypeEditor, Medator"));
            param4.Attributes.Append(CreateAttribute(doc, "uiCategory", "Colors"));
            if (_pattern.A.Enabled)
            {
                variables.AppendChild(param4);
            }
            // The mask parameter is always present. The channel steps refer to it as "($rgbmask)".
            XmlNode param5 = doc.CreateElement("param");
            param5.Attributes.Append(CreateAttribute(doc, "type", "texture"));
            param5.Attributes.Append(CreateAttribute(doc, "name", "rgbmask"));
            param5.Attributes.Append(CreateAttribute(doc, "uiVisible", "false"));
            param5.Attributes.Append(CreateAttribute(doc, "default", maskResKey));
            variables.AppendChild(param5);

            XmlNode param6 = doc.CreateElement("param");
            param6.Attributes.Append(CreateAttribute(doc, "type", "texture"));
            param6.Attributes.Append(CreateAttribute(doc, "name", "specmap"));
            param6.Attributes.Append(CreateAttribute(doc, "uiVisible", "false"));
            param6.Attributes.Append(CreateAttribute(doc, "default", @"($assetRoot)\InGame\GlobalTextures\Objects\defaultBlackSpecular.tga"));
            variables.AppendChild(param6);


            complate.AppendChild(variables);

            XmlNode texturePart = doc.CreateElement("texturePart");



            XmlNode destination = doc.CreateElement("destination");

            // Background
            XmlNode bgfill = doc.CreateElement("step");
            // The background fill is emitted first, so channel fills paint over it.
            bgfill.Attributes.Append(CreateAttribute(doc, "type", "ColorFill"));
            bgfill.Attributes.Append(CreateAttribute(doc, "color", WorkshopPattern.ColorAsString(_pattern.BgFill)));
            destination.AppendChild(bgfill);

            // Channel 0
            if (_pattern.R.Enabled && _pattern.R.Background == null)
            {
                XmlNode channelSelect = doc.CreateElement("step");
                channelSelect.Attributes.Append(CreateAttribute(doc, "type", "ChannelSelect"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "texture", "($rgbmask)"));
                // The select weights pick the mask's red channel, and colorWrite puts it into the
                // destination alpha for the fill that follows.
                channelSelect.Attributes.Append(CreateAttribute(doc, "select", "1.0000,0.0000,0.0000,0.0000"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "colorWrite", "Alpha"));
                destination.AppendChild(channelSelect);

                XmlNode colorFill = doc.CreateElement("step");
                colorFill.Attributes.Append(CreateAttribute(doc, "type", "ColorFill"));
                colorFill.Attributes.Append(CreateAttribute(doc, "color", "($Color 0)"));
                colorFill.Attributes.Append(CreateAttribute(doc, "enableBlending", _pattern.R.Blending.ToString()));
                // With blending on, these factors give colour × destination alpha + existing × (1
                // − destination alpha). A mask value of 255 gives the full Color 0, and about 128
                // gives roughly an even mix with what lies beneath.
                colorFill.Attributes.Append(CreateAttribute(doc, "srcBlend", "DestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "dstBlend", "InvDestAlpha"));
                // The fill covers the whole unit rectangle.
                colorFill.Attributes.Append(CreateAttribute(doc, "sourceRect", "0,0,1,1"));
                destination.AppendChild(colorFill);

            }
            // Channel 1
            if (_pattern.G.Enabled && _pattern.G.Background == null)
            {
                XmlNode channelSelect = doc.CreateElement("step");
                channelSelect.Attributes.Append(CreateAttribute(doc, "type", "ChannelSelect"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "texture", "($rgbmask)"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "select", "0.0000,1.0000,0.0000,0.0000"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "colorWrite", "Alpha"));
                destination.AppendChild(channelSelect);

                XmlNode colorFill = doc.CreateElement("step");
                colorFill.Attributes.Append(CreateAttribute(doc, "type", "ColorFill"));
                colorFill.Attributes.Append(CreateAttribute(doc, "color", "($Color 1)"));
                colorFill.Attributes.Append(CreateAttribute(doc, "enableBlending", _pattern.G.Blending.ToString()));
                colorFill.Attributes.Append(CreateAttribute(doc, "srcBlend", "DestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "dstBlend", "InvDestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "sourceRect", "0,0,1,1"));
                destination.AppendChild(colorFill);
            }
            // Channel 2
            if (_pattern.B.Enabled && _pattern.B.Background == null)
            {
                XmlNode channelSelect = doc.CreateElement("step");
                channelSelect.Attributes.Append(CreateAttribute(doc, "type", "ChannelSelect"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "texture", "($rgbmask)"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "select", "0.0000,0.0000,1.0000,0.0000"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "colorWrite", "Alpha"));
                destination.AppendChild(channelSelect);

                XmlNode colorFill = doc.CreateElement("step");
                colorFill.Attributes.Append(CreateAttribute(doc, "type", "ColorFill"));
                colorFill.Attributes.Append(CreateAttribute(doc, "color", "($Color 2)"));
                colorFill.Attributes.Append(CreateAttribute(doc, "enableBlending", _pattern.B.Blending.ToString()));
                colorFill.Attributes.Append(CreateAttribute(doc, "srcBlend", "DestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "dstBlend", "InvDestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "sourceRect", "0,0,1,1"));
                destination.AppendChild(colorFill);
            }
            // Channel 3
            if (_pattern.A.Enabled && _pattern.A.Background == null)
            {
                XmlNode channelSelect = doc.CreateElement("step");
                channelSelect.Attributes.Append(CreateAttribute(doc, "type", "ChannelSelect"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "texture", "($rgbmask)"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "select", "0.0000,0.0000,0.0000,1.0000"));
                channelSelect.Attributes.Append(CreateAttribute(doc, "colorWrite", "Alpha"));
                destination.AppendChild(channelSelect);

                XmlNode colorFill = doc.CreateElement("step");
                colorFill.Attributes.Append(CreateAttribute(doc, "type", "ColorFill"));
                colorFill.Attributes.Append(CreateAttribute(doc, "color", "($Color 3)"));
                colorFill.Attributes.Append(CreateAttribute(doc, "enableBlending", _pattern.A.Blending.ToString()));
                colorFill.Attributes.Append(CreateAttribute(doc, "srcBlend", "DestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "dstBlend", "InvDestAlpha"));
                colorFill.Attributes.Append(CreateAttribute(doc, "sourceRect", "0,0,1,1"));
                destination.AppendChild(colorFill);
            }

            // Emitted after all colour fills, so the spec map's red channel ends up in the final
            // alpha.
            XmlNode specSelect = doc.CreateElement("step");
            specSelect.Attributes.Append(CreateAttribute(doc, "type", "ChannelSelect"));
            specSelect.Attributes.Append(CreateAttribute(doc, "texture", "($specmap)"));
            specSelect.Attributes.Append(CreateAttribute(doc, "select", "1.0,0.0,0.0,0.0"));
            specSelect.Attributes.Append(CreateAttribute(doc, "colorWrite", "Alpha"));
            destination.AppendChild(specSelect);

            texturePart.AppendChild(destination);

            complate.AppendChild(texturePart);

            // The name and description use the same "Name:" key.
            XmlNode localName = doc.CreateElement("localizedName");
            localName.Attributes.Append(CreateAttribute(doc, "key", "Name:" + name));
            complate.AppendChild(localName);

            XmlNode contentTypeNode = doc.CreateElement("contentType");
            contentTypeNode.Attributes.Append(CreateAttribute(doc, "type", "kCustomContent"));
            complate.AppendChild(contentTypeNode);
            XmlNode localDesc = doc.CreateElement("localizedDescription");
            localDesc.Attributes.Append(CreateAttribute(doc, "key", "Name:" + name));
            complate.AppendChild(localDesc);

            doc.AppendChild(complate);
            preset.Documents.Add(doc);
            return preset;
        }

        /// <summary>
        /// Obtains creator details, runs the same background export as Export, then uploads the
        /// package together with a preview and a 3x3 tiled image. It reports the upload result in a
        /// message.
        /// </summary>
        private void uploadToTsr_Click(object sender, EventArgs e)
        {
            _creatorDetails = _workshop.GetCreatorDetails();
            if (_creatorDetails == null)
            {
                return;
            }
            _worker = new System.ComponentModel.BackgroundWorker();
            _worker.WorkerSupportsCancellation = false;
            _worker.DoWork += new System.ComponentModel.DoWorkEventHandler(worker_DoWork);
            _worker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(_worker_RunWorkerCompleted);

            _worker.RunWorkerAsync();
            _progress = new ProgressForm();
            _progress.ShowDialog(this);
            _worker.Dispose();

            // A null package here means the background export failed, and said so.
            if (_package == null) {
               return;
            }
            UploadingForm uploadingForm = new UploadingForm();
            // Spaces become underscores, and the result is the stem for every file name in the
            // upload.
            string title = _pattern.Title.Replace(" ", "_");
            TsrPack tsr = new TsrPack("pattern", _pattern.Title, _pattern.Description);
            tsr.Version = 1;
            tsr.Attributes.Add("category", _pattern.Category);
            tsr.Attributes.Add("surfaceType", _pattern.SurfaceType);
            // Counts the enabled channels; for example, R and G enabled gives 2.
            tsr.Attributes.Add("channels", (_pattern.A.Enabled ? 1 : 0) + (_pattern.B.Enabled ? 1 : 0) + (_pattern.R.Enabled ? 1 : 0) + (_pattern.G.Enabled ? 1 : 0));
            tsr.Files.Add(new TsrPackFile(title + ".Sims3pack", "pack", _package.Data));

            MemoryStream ms = new MemoryStream();
            // Saves whatever the preview box shows, tiled or not, as PNG bytes.
            preview.Image.Save(ms, ImageFormat.Png);
            ms.Flush();
            tsr.Files.Add(new TsrPackFile(title + "_preview.jpg", "preview", ms.ToArray()));

            // A 768x768 image holding nine full-size copies of the untiled preview in a 3x3 grid.
            Bitmap bmp = new Bitmap(256 * 3, 256 * 3);
            Graphics graph = Graphics.FromImage(bmp);
            graph.DrawImage(_preview, 0, 0, 256, 256);
            graph.DrawImage(_preview, 256, 0, 256, 256);
            graph.DrawImage(_preview, 512, 0, 256, 256);
            graph.DrawImage(_preview, 0, 256, 256, 256);
            graph.DrawImage(_preview, 256, 256, 256, 256);
            graph.DrawImage(_preview, 512, 256, 256, 256);
            graph.DrawImage(_preview, 0, 512, 256, 256);
            graph.DrawImage(_preview, 256, 512, 256, 256);
            graph.DrawImage(_preview, 512, 512, 256, 256);

            ms = new MemoryStream();
            bmp.Save(ms, ImageFormat.Png);
            ms.Flush();
            tsr.Files.Add(new TsrPackFile(title + "_tiled.jpg", "tiled", ms.ToArray()));

            // Upload starts the transfer, and ShowDialog waits for it. Result is read only after
            // the dialog closes.
            uploadingForm.Upload(_workshop, title + ".s3wpack", tsr.Serialize());
            uploadingForm.ShowDialog(this);
            switch (uploadingForm.Result)
            {
                case UploadResult.Ok:
                    MessageBox.Show(this, "File uploaded ok!", "Success");
                    break;
                case UploadResult.Error:
                    // Includes the enum name of the result in the message.
                    MessageBox.Show(this, "Failed to upload file. Error code: " + uploadingForm.Result, "Failed");
                    break;
                case UploadResult.InvalidLogin:
                    MessageBox.Show(this, "Failed to upload file, incorrect email/password.", "Failed");
                    break;
                case UploadResult.QuotaReached:
                    MessageBox.Show(this, "Failed to upload file, quota reached.", "Failed");
                    break;
                case UploadResult.Canceled:
                    MessageBox.Show(this, "Upload canceled", "Canceled");
                    break;

            }
            
        }

        /// <summary>
        /// Goes through PatternForm_FormClosing, so non-editor mode still asks for confirmation.
        /// </summary>
        private void closeBtn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// In editor mode the form closes without a prompt, so Done's DialogResult is not
        /// interrupted. Otherwise the close is cancelled unless the user confirms.
        /// </summary>
        private void PatternForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (_isEditor)
            {
                return;
            }
            if (DialogResult.Yes == MessageBox.Show(this, "Are you sure?", "Confirm close", MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                e.Cancel = false;
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Switches between the plain and tiled preview without regenerating the pattern.
        /// </summary>
        private void tile_CheckedChanged(object sender, EventArgs e)
        {
            RefreshPreview();
        }

        /// <summary>
        /// Shows the preview either as is or as a 3x3 grid of 85-pixel tiles. 3 × 85 = 255, so the
        /// last pixel row and column of the 256x256 bitmap stay empty.
        /// </summary>
        private void RefreshPreview()
        {
            // Nothing is drawn until UpdatePattern has generated a preview.
            if (_preview == null)
            {
                return;
            }
            if (!tile.Checked)
            {
                preview.Image = _preview;
                return;
            }

            Bitmap tiledPreview = new Bitmap(256, 256);
            Graphics graph = Graphics.FromImage(tiledPreview);
            graph.DrawImage(_preview, new Rectangle(0, 0, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(85, 0, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(170, 0, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(0, 85, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(85, 85, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(170, 85, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(0, 170, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(85, 170, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.DrawImage(_preview, new Rectangle(170, 170, 85, 85), 0, 0, 256, 256, GraphicsUnit.Pixel);
            graph.Dispose();

            preview.Image = tiledPreview;
        }

        /// <summary>
        /// These text and selection handlers update the model only. The preview is regenerated by
        /// the next UpdatePattern.
        /// </summary>
        private void title_TextChanged(object sender, EventArgs e)
        {
            _pattern.Title = title.Text;
        }

        private void description_TextChanged(object sender, EventArgs e)
        {
            _pattern.Description = description.Text;
        }

        private void category_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (category.SelectedItem != null)
            {
                _pattern.Category = category.SelectedItem.ToString().Replace("/", "_");
            }
            // Refreshes SurfaceType too, which depends on type already having a selection.
            _pattern.SurfaceType = type.SelectedItem.ToString();
        }

        private void type_SelectedIndexChanged(object sender, EventArgs e)
        {
            _pattern.SurfaceType = type.SelectedItem.ToString();
        }

        private void useCompression_CheckedChanged(object sender, EventArgs e)
        {
            _pattern.UseCompression = useCompression.Checked;
        }

        /// <summary>
        /// The editor-mode result. It assigns new instance ids to the mask, encodes it as export
        /// does, and builds the preset into Complate before closing with OK.
        /// </summary>
        private void doneBtn_Click(object sender, EventArgs e)
        {
            if (_dds == null)
            {
                MessageBox.Show(this, "No RGB mask file chosen.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            int instanceId = new Random().Next();
            int instanceId2 = new Random().Next(instanceId);
            // A null result leaves the form open with no result.
            CreatorDetails creatorDetails = _workshop.GetCreatorDetails();
            if (creatorDetails == null)
            {
                return;
            }

            // Add rgb mask
            DDS maskDds = _dds;
            if (!palette4Enabled.Enabled)
            {
                maskDds = new DDS(_pattern.UseCompression ? DDS.DXTFormat.DXT3 : DDS.DXTFormat.DXTNone);
                maskDds.AddImage(_mask as Bitmap, false);
            }
            maskDds.InstanceID = instanceId;
            maskDds.SecondInstanceID = instanceId2;

            // Replacing _dds makes RGBMask return the DDS whose key the preset refers to.
            _dds = maskDds;

            string maskResKey = _dds.GenerateResKey();
            // Unlike export, this name is not replaced by a package id, so the preset carries the
            // "TSW_…" form.
            string name = "TSW_" + creatorDetails.Name.Replace(" ", "_") + "_pattern_" + DateTime.Now.ToFileTime();
            _complate = CreateComplate(name, instanceId, instanceId2, maskResKey);
            // Set only now, so an early return above leaves the form open with no result.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires their handlers. Properties such as Checked
        /// and Text are set before each handler is attached, so none run during construction.
        /// Channel group boxes start disabled with their Enabled boxes unchecked, and every
        /// Blending box starts checked.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PatternForm));
            this.p1 = new GroupBox();
            this.label2 = new Label();
            this.color1 = new TextBox();
            this.palette1Blending = new CheckBox();
            this.palette1Image = new PictureBox();
            this.palette1Enabled = new CheckBox();
            this.colorDialog1 = new ColorDialog();
            this.p2 = new GroupBox();
            this.label4 = new Label();
            this.color2 = new TextBox();
            this.palette2Blending = new CheckBox();
            this.palette2Image = new PictureBox();
            this.palette2Enabled = new CheckBox();
            this.p3 = new GroupBox();
            this.label3 = new Label();
            this.color3 = new TextBox();
            this.palette3Blending = new CheckBox();
            this.palette3Image = new PictureBox();
            this.palette3Enabled = new CheckBox();
            this.p4 = new GroupBox();
            this.label10 = new Label();
            this.color4 = new TextBox();
            this.palette4Blending = new CheckBox();
            this.palette4Image = new PictureBox();
            this.palette4Enabled = new CheckBox();
            this.label5 = new Label();
            this.title = new TextBox();
            this.description = new TextBox();
            this.label6 = new Label();
            this.category = new ComboBox();
            this.label7 = new Label();
            this.label8 = new Label();
            this.type = new ComboBox();
            this.label1 = new Label();
            this.exportBtn = new Button();
            this.closeBtn = new Button();
            this.bgFillLabel = new Label();
            this.bgFillPanel = new Panel();
            this.maskImage = new PictureBox();
            this.preview = new PictureBox();
            this.useCompression = new CheckBox();
            this.uploadToTsr = new Button();
            this.tile = new CheckBox();
            this.doneBtn = new Button();
            this.p1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette1Image)).BeginInit();
            this.p2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette2Image)).BeginInit();
            this.p3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette3Image)).BeginInit();
            this.p4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette4Image)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.maskImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.preview)).BeginInit();
            this.SuspendLayout();
            // 
            // p1
            // 
            this.p1.BackColor = Color.Transparent;
            this.p1.Controls.Add(this.label2);
            this.p1.Controls.Add(this.color1);
            this.p1.Controls.Add(this.palette1Blending);
            this.p1.Controls.Add(this.palette1Image);
            this.p1.Enabled = false;
            this.p1.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.p1.ForeColor = Color.Black;
            this.p1.Location = new Point(13, 149);
            this.p1.Name = "p1";
            this.p1.Size = new Size(180, 114);
            this.p1.TabIndex = 0;
            this.p1.TabStop = false;
            this.p1.Text = "           ";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(107, 86);
            this.label2.Name = "label2";
            this.label2.Size = new Size(16, 13);
            this.label2.TabIndex = 8;
            this.label2.Text = "#";
            // 
            // color1
            // 
            this.color1.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.color1.Location = new Point(124, 83);
            this.color1.Name = "color1";
            this.color1.Size = new Size(44, 21);
            this.color1.TabIndex = 7;
            this.color1.Text = "FFFFFF";
            this.color1.TextChanged += new EventHandler(this.Color1Change);
            this.color1.Leave += new EventHandler(this.Color1Change);
            // 
            // palette1Blending
            // 
            this.palette1Blending.AutoSize = true;
            this.palette1Blending.Checked = true;
            this.palette1Blending.CheckState = CheckState.Checked;
            this.palette1Blending.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.palette1Blending.Location = new Point(107, 18);
            this.palette1Blending.Name = "palette1Blending";
            this.palette1Blending.Size = new Size(66, 17);
            this.palette1Blending.TabIndex = 1;
            this.palette1Blending.Text = "Blending";
            this.palette1Blending.UseVisualStyleBackColor = true;
            this.palette1Blending.CheckedChanged += new EventHandler(this.Blending_CheckedChanged);
            // 
            // palette1Image
            // 
            this.palette1Image.BackColor = SystemColors.Window;
            this.palette1Image.BackgroundImageLayout = ImageLayout.Center;
            this.palette1Image.BorderStyle = BorderStyle.FixedSingle;
            this.palette1Image.ErrorImage = null;
            this.palette1Image.ImageLocation = "center";
            this.palette1Image.InitialImage = null;
            this.palette1Image.Location = new Point(14, 18);
            this.palette1Image.Name = "palette1Image";
            this.palette1Image.Size = new Size(85, 85);
            this.palette1Image.TabIndex = 0;
            this.palette1Image.TabStop = false;
            this.palette1Image.MouseClick += new MouseEventHandler(this.palette1Image_MouseClick);
            // 
            // palette1Enabled
            // 
            this.palette1Enabled.AutoSize = true;
            this.palette1Enabled.BackColor = Color.Transparent;
            this.palette1Enabled.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.palette1Enabled.ForeColor = SystemColors.InactiveCaptionText;
            this.palette1Enabled.Location = new Point(23, 148);
            this.palette1Enabled.Name = "palette1Enabled";
            this.palette1Enabled.Size = new Size(68, 17);
            this.palette1Enabled.TabIndex = 4;
            this.palette1Enabled.Text = "Red (1)";
            this.palette1Enabled.UseVisualStyleBackColor = false;
            this.palette1Enabled.CheckedChanged += new EventHandler(this.palette1Enabled_CheckedChanged);
            // 
            // p2
            // 
            this.p2.BackColor = Color.Transparent;
            this.p2.Controls.Add(this.label4);
            this.p2.Controls.Add(this.color2);
            this.p2.Controls.Add(this.palette2Blending);
            this.p2.Controls.Add(this.palette2Image);
            this.p2.Enabled = false;
            this.p2.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.p2.ForeColor = Color.Black;
            this.p2.Location = new Point(199, 149);
            this.p2.Name = "p2";
            this.p2.Size = new Size(180, 114);
            this.p2.TabIndex = 4;
            this.p2.TabStop = false;
            this.p2.Text = "              ";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(107, 86);
            this.label4.Name = "label4";
            this.label4.Size = new Size(16, 13);
            this.label4.TabIndex = 9;
            this.label4.Text = "#";
            // 
            // color2
            // 
            this.color2.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.color2.Location = new Point(124, 83);
            this.color2.Name = "color2";
            this.color2.Size = new Size(44, 21);
            this.color2.TabIndex = 8;
            this.color2.Text = "FFFFFF";
            this.color2.TextChanged += new EventHandler(this.Color2Change);
            this.color2.Leave += new EventHandler(this.Color2Change);
            // 
            // palette2Blending
            // 
            this.palette2Blending.AutoSize = true;
            this.palette2Blending.Checked = true;
            this.palette2Blending.CheckState = CheckState.Checked;
            this.palette2Blending.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.palette2Blending.Location = new Point(106, 18);
            this.palette2Blending.Name = "palette2Blending";
            this.palette2Blending.Size = new Size(66, 17);
            this.palette2Blending.TabIndex = 1;
            this.palette2Blending.Text = "Blending";
            this.palette2Blending.UseVisualStyleBackColor = true;
            this.palette2Blending.CheckedChanged += new EventHandler(this.Blending_CheckedChanged);
            // 
            // palette2Image
            // 
            this.palette2Image.BackColor = SystemColors.Window;
            this.palette2Image.BackgroundImageLayout = ImageLayout.Center;
            this.palette2Image.BorderStyle = BorderStyle.FixedSingle;
            this.palette2Image.ErrorImage = null;
            this.palette2Image.ImageLocation = "center";
            this.palette2Image.InitialImage = null;
            this.palette2Image.Location = new Point(13, 18);
            this.palette2Image.Name = "palette2Image";
            this.palette2Image.Size = new Size(85, 85);
            this.palette2Image.TabIndex = 0;
            this.palette2Image.TabStop = false;
            this.palette2Image.MouseClick += new MouseEventHandler(this.palette2Image_MouseClick);
            // 
            // palette2Enabled
            // 
            this.palette2Enabled.AutoSize = true;
            this.palette2Enabled.BackColor = Color.Transparent;
            this.palette2Enabled.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.palette2Enabled.ForeColor = SystemColors.InactiveCaptionText;
            this.palette2Enabled.Location = new Point(209, 149);
            this.palette2Enabled.Name = "palette2Enabled";
            this.palette2Enabled.Size = new Size(80, 17);
            this.palette2Enabled.TabIndex = 6;
            this.palette2Enabled.Text = "Green (2)";
            this.palette2Enabled.UseVisualStyleBackColor = false;
            this.palette2Enabled.CheckedChanged += new EventHandler(this.palette2Enabled_CheckedChanged);
            // 
            // p3
            // 
            this.p3.BackColor = Color.Transparent;
            this.p3.Controls.Add(this.label3);
            this.p3.Controls.Add(this.color3);
            this.p3.Controls.Add(this.palette3Blending);
            this.p3.Controls.Add(this.palette3Image);
            this.p3.Enabled = false;
            this.p3.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.p3.ForeColor = Color.Black;
            this.p3.Location = new Point(13, 298);
            this.p3.Name = "p3";
            this.p3.Size = new Size(180, 114);
            this.p3.TabIndex = 4;
            this.p3.TabStop = false;
            this.p3.Text = "                   ";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(107, 87);
            this.label3.Name = "label3";
            this.label3.Size = new Size(16, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "#";
            // 
            // color3
            // 
            this.color3.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.color3.Location = new Point(124, 84);
            this.color3.Name = "color3";
            this.color3.Size = new Size(44, 21);
            this.color3.TabIndex = 11;
            this.color3.Text = "FFFFFF";
            this.color3.TextChanged += new EventHandler(this.Color3Change);
            this.color3.Leave += new EventHandler(this.Color3Change);
            // 
            // palette3Blending
            // 
            this.palette3Blending.AutoSize = true;
            this.palette3Blending.Checked = true;
            this.palette3Blending.CheckState = CheckState.Checked;
            this.palette3Blending.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.palette3Blending.Location = new Point(107, 19);
            this.palette3Blending.Name = "palette3Blending";
            this.palette3Blending.Size = new Size(66, 17);
            this.palette3Blending.TabIndex = 1;
            this.palette3Blending.Text = "Blending";
            this.palette3Blending.UseVisualStyleBackColor = true;
            this.palette3Blending.CheckedChanged += new EventHandler(this.Blending_CheckedChanged);
            // 
            // palette3Image
            // 
            this.palette3Image.BackColor = SystemColors.Window;
            this.palette3Image.BackgroundImageLayout = ImageLayout.Center;
            this.palette3Image.BorderStyle = BorderStyle.FixedSingle;
            this.palette3Image.ErrorImage = null;
            this.palette3Image.ImageLocation = "center";
            this.palette3Image.InitialImage = null;
            this.palette3Image.Location = new Point(14, 19);
            this.palette3Image.Name = "palette3Image";
            this.palette3Image.Size = new Size(85, 85);
            this.palette3Image.TabIndex = 0;
            this.palette3Image.TabStop = false;
            this.palette3Image.MouseClick += new MouseEventHandler(this.palette3Image_MouseClick);
            // 
            // palette3Enabled
            // 
            this.palette3Enabled.AutoSize = true;
            this.palette3Enabled.BackColor = Color.Transparent;
            this.palette3Enabled.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.palette3Enabled.ForeColor = SystemColors.InactiveCaptionText;
            this.palette3Enabled.Location = new Point(23, 297);
            this.palette3Enabled.Name = "palette3Enabled";
            this.palette3Enabled.Size = new Size(70, 17);
            this.palette3Enabled.TabIndex = 5;
            this.palette3Enabled.Text = "Blue (3)";
            this.palette3Enabled.UseVisualStyleBackColor = false;
            this.palette3Enabled.CheckedChanged += new EventHandler(this.palette3Enabled_CheckedChanged);
            // 
            // p4
            // 
            this.p4.BackColor = Color.Transparent;
            this.p4.Controls.Add(this.label10);
            this.p4.Controls.Add(this.color4);
            this.p4.Controls.Add(this.palette4Blending);
            this.p4.Controls.Add(this.palette4Image);
            this.p4.Enabled = false;
            this.p4.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.p4.ForeColor = Color.Black;
            this.p4.Location = new Point(199, 298);
            this.p4.Name = "p4";
            this.p4.Size = new Size(180, 114);
            this.p4.TabIndex = 5;
            this.p4.TabStop = false;
            this.p4.Text = "                      ";
            // 
            // label10
            // 
            this.label10.AutoSize = true;
            this.label10.Location = new Point(107, 87);
            this.label10.Name = "label10";
            this.label10.Size = new Size(16, 13);
            this.label10.TabIndex = 11;
            this.label10.Text = "#";
            // 
            // color4
            // 
            this.color4.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.color4.Location = new Point(124, 84);
            this.color4.Name = "color4";
            this.color4.Size = new Size(44, 21);
            this.color4.TabIndex = 9;
            this.color4.Text = "FFFFFF";
            this.color4.TextChanged += new EventHandler(this.Color4Change);
            this.color4.Leave += new EventHandler(this.Color4Change);
            // 
            // palette4Blending
            // 
            this.palette4Blending.AutoSize = true;
            this.palette4Blending.Checked = true;
            this.palette4Blending.CheckState = CheckState.Checked;
            this.palette4Blending.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.palette4Blending.Location = new Point(106, 19);
            this.palette4Blending.Name = "palette4Blending";
            this.palette4Blending.Size = new Size(66, 17);
            this.palette4Blending.TabIndex = 1;
            this.palette4Blending.Text = "Blending";
            this.palette4Blending.UseVisualStyleBackColor = true;
            this.palette4Blending.CheckedChanged += new EventHandler(this.Blending_CheckedChanged);
            // 
            // palette4Image
            // 
            this.palette4Image.BackColor = SystemColors.Window;
            this.palette4Image.BackgroundImageLayout = ImageLayout.Center;
            this.palette4Image.BorderStyle = BorderStyle.FixedSingle;
            this.palette4Image.ErrorImage = null;
            this.palette4Image.ImageLocation = "center";
            this.palette4Image.InitialImage = null;
            this.palette4Image.Location = new Point(13, 20);
            this.palette4Image.Name = "palette4Image";
            this.palette4Image.Size = new Size(85, 85);
            this.palette4Image.TabIndex = 0;
            this.palette4Image.TabStop = false;
            this.palette4Image.MouseClick += new MouseEventHandler(this.palette4Image_MouseClick);
            // 
            // palette4Enabled
            // 
            this.palette4Enabled.AutoSize = true;
            this.palette4Enabled.BackColor = Color.Transparent;
            this.palette4Enabled.Font = new Font("Tahoma", 8.25F, FontStyle.Bold, GraphicsUnit.Point, ((byte)(0)));
            this.palette4Enabled.ForeColor = SystemColors.InactiveCaptionText;
            this.palette4Enabled.Location = new Point(209, 296);
            this.palette4Enabled.Name = "palette4Enabled";
            this.palette4Enabled.Size = new Size(78, 17);
            this.palette4Enabled.TabIndex = 7;
            this.palette4Enabled.Text = "Alpha (4)";
            this.palette4Enabled.UseVisualStyleBackColor = false;
            this.palette4Enabled.CheckedChanged += new EventHandler(this.palette4Enabled_CheckedChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.BackColor = Color.Transparent;
            this.label5.ForeColor = Color.Black;
            this.label5.Location = new Point(10, 9);
            this.label5.Name = "label5";
            this.label5.Size = new Size(27, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Title";
            // 
            // title
            // 
            this.title.Location = new Point(13, 25);
            this.title.Name = "title";
            this.title.Size = new Size(366, 21);
            this.title.TabIndex = 7;
            this.title.TextChanged += new EventHandler(this.title_TextChanged);
            // 
            // description
            // 
            this.description.Location = new Point(13, 65);
            this.description.Name = "description";
            this.description.Size = new Size(366, 21);
            this.description.TabIndex = 9;
            this.description.TextChanged += new EventHandler(this.description_TextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.BackColor = Color.Transparent;
            this.label6.ForeColor = Color.Black;
            this.label6.Location = new Point(10, 49);
            this.label6.Name = "label6";
            this.label6.Size = new Size(60, 13);
            this.label6.TabIndex = 8;
            this.label6.Text = "Description";
            // 
            // category
            // 
            this.category.DropDownStyle = ComboBoxStyle.DropDownList;
            this.category.FormattingEnabled = true;
            this.category.Items.AddRange(new object[] {
            "Abstract",
            "Carpet/Rug",
            "Fabric",
            "Geometric",
            "Leather/Fur",
            "Masonry",
            "Metal",
            "Miscellaneous",
            "Theme",
            "Tile/Mosaic",
            "Paint",
            "Plastic/Rubber",
            "Rock/Stone",
            "Weave/Wicker",
            "Wood"});
            this.category.Location = new Point(13, 107);
            this.category.Name = "category";
            this.category.Size = new Size(226, 21);
            this.category.TabIndex = 10;
            this.category.SelectedIndexChanged += new EventHandler(this.category_SelectedIndexChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.BackColor = Color.Transparent;
            this.label7.ForeColor = Color.Black;
            this.label7.Location = new Point(10, 91);
            this.label7.Name = "label7";
            this.label7.Size = new Size(52, 13);
            this.label7.TabIndex = 11;
            this.label7.Text = "Category";
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.BackColor = Color.Transparent;
            this.label8.ForeColor = Color.Black;
            this.label8.Location = new Point(242, 91);
            this.label8.Name = "label8";
            this.label8.Size = new Size(71, 13);
            this.label8.TabIndex = 13;
            this.label8.Text = "Surface Type";
            // 
            // type
            // 
            this.type.DropDownStyle = ComboBoxStyle.DropDownList;
            this.type.FormattingEnabled = true;
            this.type.Items.AddRange(new object[] {
            "cloth",
            "cment",
            "concrete",
            "cpet",
            "glass",
            "gravel",
            "livleath",
            "marble",
            "metal",
            "plas",
            "wood"});
            this.type.Location = new Point(245, 107);
            this.type.Name = "type";
            this.type.Size = new Size(134, 21);
            this.type.TabIndex = 12;
            this.type.SelectedIndexChanged += new EventHandler(this.type_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.BackColor = Color.Transparent;
            this.label1.ForeColor = Color.Black;
            this.label1.Location = new Point(393, 9);
            this.label1.Name = "label1";
            this.label1.Size = new Size(87, 13);
            this.label1.TabIndex = 16;
            this.label1.Text = "RGB Mask Image";
            // 
            // exportBtn
            // 
            this.exportBtn.Image = PatternTool.Properties.Resources.exportarrow;
            this.exportBtn.ImageAlign = ContentAlignment.MiddleLeft;
            this.exportBtn.Location = new Point(133, 426);
            this.exportBtn.Name = "exportBtn";
            this.exportBtn.Padding = new Padding(2, 0, 0, 0);
            this.exportBtn.Size = new Size(64, 23);
            this.exportBtn.TabIndex = 17;
            this.exportBtn.Text = "Export";
            this.exportBtn.TextAlign = ContentAlignment.MiddleRight;
            this.exportBtn.UseVisualStyleBackColor = true;
            this.exportBtn.Click += new EventHandler(this.exportBtn_Click);
            // 
            // closeBtn
            // 
            this.closeBtn.Image = PatternTool.Properties.Resources.close;
            this.closeBtn.ImageAlign = ContentAlignment.MiddleLeft;
            this.closeBtn.Location = new Point(596, 426);
            this.closeBtn.Name = "closeBtn";
            this.closeBtn.Padding = new Padding(2, 0, 0, 0);
            this.closeBtn.Size = new Size(56, 23);
            this.closeBtn.TabIndex = 18;
            this.closeBtn.Text = "Close";
            this.closeBtn.TextAlign = ContentAlignment.MiddleRight;
            this.closeBtn.UseVisualStyleBackColor = true;
            this.closeBtn.Click += new EventHandler(this.closeBtn_Click);
            // 
            // bgFillLabel
            // 
            this.bgFillLabel.AutoSize = true;
            this.bgFillLabel.BackColor = Color.Transparent;
            this.bgFillLabel.ForeColor = Color.Black;
            this.bgFillLabel.Location = new Point(552, 134);
            this.bgFillLabel.Name = "bgFillLabel";
            this.bgFillLabel.Size = new Size(76, 13);
            this.bgFillLabel.TabIndex = 20;
            this.bgFillLabel.Text = "Background fill";
            // 
            // bgFillPanel
            // 
            this.bgFillPanel.BackColor = SystemColors.MenuText;
            this.bgFillPanel.BorderStyle = BorderStyle.FixedSingle;
            this.bgFillPanel.Location = new Point(632, 131);
            this.bgFillPanel.Name = "bgFillPanel";
            this.bgFillPanel.Size = new Size(20, 20);
            this.bgFillPanel.TabIndex = 21;
            this.bgFillPanel.MouseClick += new MouseEventHandler(this.bgFillPanel_MouseClick);
            // 
            // maskImage
            // 
            this.maskImage.BackColor = SystemColors.Window;
            this.maskImage.BackgroundImage = PatternTool.Properties.Resources.browse;
            this.maskImage.BackgroundImageLayout = ImageLayout.Center;
            this.maskImage.BorderStyle = BorderStyle.FixedSingle;
            this.maskImage.Location = new Point(396, 25);
            this.maskImage.Name = "maskImage";
            this.maskImage.Size = new Size(103, 103);
            this.maskImage.SizeMode = PictureBoxSizeMode.Zoom;
            this.maskImage.TabIndex = 8;
            this.maskImage.TabStop = false;
            this.maskImage.MouseClick += new MouseEventHandler(this.maskImage_MouseClick);
            // 
            // preview
            // 
            this.preview.BackColor = Color.Black;
            this.preview.BackgroundImage = PatternTool.Properties.Resources.preview;
            this.preview.BackgroundImageLayout = ImageLayout.Center;
            this.preview.BorderStyle = BorderStyle.FixedSingle;
            this.preview.Location = new Point(396, 156);
            this.preview.Name = "preview";
            this.preview.Size = new Size(256, 256);
            this.preview.TabIndex = 14;
            this.preview.TabStop = false;
            // 
            // useCompression
            // 
            this.useCompression.AutoSize = true;
            this.useCompression.BackColor = Color.Transparent;
            this.useCompression.Location = new Point(396, 430);
            this.useCompression.Name = "useCompression";
            this.useCompression.Size = new Size(128, 17);
            this.useCompression.TabIndex = 23;
            this.useCompression.Text = "Use DXT compression";
            this.useCompression.UseVisualStyleBackColor = false;
            this.useCompression.CheckedChanged += new EventHandler(this.useCompression_CheckedChanged);
            // 
            // uploadToTsr
            // 
            this.uploadToTsr.Image = PatternTool.Properties.Resources.tsruploadnew;
            this.uploadToTsr.ImageAlign = ContentAlignment.MiddleLeft;
            this.uploadToTsr.Location = new Point(12, 426);
            this.uploadToTsr.Name = "uploadToTsr";
            this.uploadToTsr.Size = new Size(115, 23);
            this.uploadToTsr.TabIndex = 24;
            this.uploadToTsr.Text = "Upload to TSR";
            this.uploadToTsr.TextAlign = ContentAlignment.MiddleRight;
            this.uploadToTsr.UseVisualStyleBackColor = true;
            this.uploadToTsr.Click += new EventHandler(this.uploadToTsr_Click);
            // 
            // tile
            // 
            this.tile.AutoSize = true;
            this.tile.BackColor = Color.Transparent;
            this.tile.Location = new Point(396, 133);
            this.tile.Name = "tile";
            this.tile.Size = new Size(89, 17);
            this.tile.TabIndex = 25;
            this.tile.Text = "Show as tiled";
            this.tile.UseVisualStyleBackColor = false;
            this.tile.CheckedChanged += new EventHandler(this.tile_CheckedChanged);
            // 
            // doneBtn
            // 
            this.doneBtn.ImageAlign = ContentAlignment.MiddleLeft;
            this.doneBtn.Location = new Point(13, 426);
            this.doneBtn.Name = "doneBtn";
            this.doneBtn.Padding = new Padding(2, 0, 0, 0);
            this.doneBtn.Size = new Size(64, 23);
            this.doneBtn.TabIndex = 26;
            this.doneBtn.Text = "Done";
            this.doneBtn.UseVisualStyleBackColor = true;
            this.doneBtn.Click += new EventHandler(this.doneBtn_Click);
            // 
            // PatternForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackgroundImage = PatternTool.Properties.Resources.uiback1;
            this.ClientSize = new Size(665, 461);
            this.Controls.Add(this.doneBtn);
            this.Controls.Add(this.tile);
            this.Controls.Add(this.uploadToTsr);
            this.Controls.Add(this.useCompression);
            this.Controls.Add(this.bgFillPanel);
            this.Controls.Add(this.bgFillLabel);
            this.Controls.Add(this.palette3Enabled);
            this.Controls.Add(this.palette4Enabled);
            this.Controls.Add(this.palette1Enabled);
            this.Controls.Add(this.palette2Enabled);
            this.Controls.Add(this.closeBtn);
            this.Controls.Add(this.exportBtn);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.maskImage);
            this.Controls.Add(this.preview);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.type);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.category);
            this.Controls.Add(this.description);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.title);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.p4);
            this.Controls.Add(this.p3);
            this.Controls.Add(this.p2);
            this.Controls.Add(this.p1);
            this.Font = new Font("Tahoma", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "PatternForm";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Sims 3 Workshop - Pattern Tool";
            this.FormClosing += new FormClosingEventHandler(this.PatternForm_FormClosing);
            this.p1.ResumeLayout(false);
            this.p1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette1Image)).EndInit();
            this.p2.ResumeLayout(false);
            this.p2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette2Image)).EndInit();
            this.p3.ResumeLayout(false);
            this.p3.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette3Image)).EndInit();
            this.p4.ResumeLayout(false);
            this.p4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.palette4Image)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.maskImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.preview)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Each channel N has a paletteNImage swatch, a colorN hex box, a paletteNBlending box and
        /// a paletteNEnabled box. The group box pN is enabled and disabled by paletteNEnabled.
        /// </summary>
        private GroupBox p1;
        private PictureBox palette1Image;
        private GroupBox p2;
        private CheckBox palette2Blending;
        private PictureBox palette2Image;
        private CheckBox palette1Blending;
        private ColorDialog colorDialog1;
        private GroupBox p3;
        private CheckBox palette3Blending;
        private PictureBox palette3Image;
        private GroupBox p4;
        private CheckBox palette4Blending;
        private PictureBox palette4Image;
        private Label label5;
        private TextBox title;
        private TextBox description;
        private Label label6;
        private ComboBox category;
        private Label label7;
        private Label label8;
        private ComboBox type;
        /// <summary>
        /// Export and upload read this box's Image, so they see the tiled version when tiling is
        /// on.
        /// </summary>
        private PictureBox preview;
        private CheckBox palette1Enabled;
        private CheckBox palette2Enabled;
        private CheckBox palette3Enabled;
        /// <summary>
        /// Its Enabled state also tells export and Done whether the mask came from a DDS file,
        /// which is used as loaded, or from a bitmap, which is re-encoded.
        /// </summary>
        private CheckBox palette4Enabled;
        private PictureBox maskImage;
        private Label label1;
        private Button exportBtn;
        private Button closeBtn;
        private Label bgFillLabel;
        private Panel bgFillPanel;
        private TextBox color1;
        private TextBox color2;
        private TextBox color3;
        private TextBox color4;
        private Label label2;
        private Label label4;
        private Label label3;
        private Label label10;
        /// <summary>
        /// Read only for bitmap masks. It chooses DXT3 or uncompressed when export and Done rebuild
        /// the mask.
        /// </summary>
        private CheckBox useCompression;
        private Button uploadToTsr;
        private CheckBox tile;
        private Button doneBtn;
    }
}
