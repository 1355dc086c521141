// Replacement for the host's package library (no registry serves it): the Sims3Pack container,
// an XML manifest followed by the packages it embeds.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Package.Sims3Files;

namespace Package
{
    public class LocalizedString
    {
        public LocalizedString(string text)
        {
            Text = text;
        }

        public string Language { get; set; } = "en-US";
        public string Text { get; set; }
    }

    public class Sims3Package
    {
        const string Magic = "TS3Pack";
        readonly List<DBPF> _files = new List<DBPF>();

        public string DisplayName { get; set; }
        public string Description { get; set; }
        public string Type { get; set; }
        public string PackageId { get; set; }
        public string SubType { get; set; }
        public List<LocalizedString> LocalizedNames { get; } = new List<LocalizedString>();
        public List<LocalizedString> LocalizedDescriptions { get; } = new List<LocalizedString>();
        public List<string> Dependencies { get; } = new List<string>();
        public byte[] Data { get; private set; }

        public void AddFile(DBPF file)
        {
            _files.Add(file);
        }

        /// <summary>
        /// Fills Data: the magic, the manifest's length and text, then each embedded package at the
        /// offset (counted from the end of the manifest) that the manifest gives it.
        /// </summary>
        public void Serialize()
        {
            List<byte[]> packages = _files.Select(f => f.Serialize()).ToList();
            StringBuilder xml = new StringBuilder();
            using (XmlWriter x = XmlWriter.Create(xml, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                x.WriteStartElement("Sims3Package");
                x.WriteAttributeString("Type", Type);
                x.WriteAttributeString("SubType", SubType);
                x.WriteElementString("PackageId", PackageId);
                x.WriteElementString("DisplayName", DisplayName);
                x.WriteElementString("Description", Description);
                WriteList(x, "Dependencies", "Dependency", Dependencies);
                WriteLocalized(x, "LocalizedNames", "LocalizedName", LocalizedNames);
                WriteLocalized(x, "LocalizedDescriptions", "LocalizedDescription", LocalizedDescriptions);
                long offset = 0;
                for (int i = 0; i < _files.Count; i++)
                {
                    x.WriteStartElement("PackagedFile");
                    x.WriteElementString("Name", _files[i].Name);
                    x.WriteElementString("Guid", _files[i].Guid);
                    x.WriteElementString("ContentType", _files[i].ContentType);
                    x.WriteElementString("Offset", offset.ToString());
                    x.WriteElementString("Length", packages[i].Length.ToString());
                    x.WriteEndElement();
                    offset += packages[i].Length;
                }
                x.WriteEndElement();
            }
            byte[] manifest = Encoding.UTF8.GetBytes(xml.ToString());
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(Magic.Length);
            w.Write(Encoding.ASCII.GetBytes(Magic));
            w.Write((ushort)0x0101);
            w.Write(manifest.Length);
            w.Write(manifest);
            packages.ForEach(w.Write);
            Data = ms.ToArray();
        }

        /// <summary>Writes Data, serialising first only if that has not been done yet.</summary>
        public void SaveToFile(string path)
        {
            if (Data == null)
            {
                Serialize();
            }
            File.WriteAllBytes(path, Data);
        }

        static void WriteList(XmlWriter x, string list, string item, IEnumerable<string> values)
        {
            x.WriteStartElement(list);
            foreach (string value in values)
            {
                x.WriteElementString(item, value);
            }
            x.WriteEndElement();
        }

        static void WriteLocalized(XmlWriter x, string list, string item, IEnumerable<LocalizedString> values)
        {
            x.WriteStartElement(list);
            foreach (LocalizedString value in values)
            {
                x.WriteStartElement(item);
                x.WriteAttributeString("Language", value.Language);
                x.WriteString(value.Text);
                x.WriteEndElement();
            }
            x.WriteEndElement();
        }
    }
}
