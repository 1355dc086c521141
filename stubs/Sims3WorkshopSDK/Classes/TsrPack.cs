// Replacement for the host's SDK (no registry serves it): the creator's details, and the upload
// pack, one XML file holding the pack's fields and its files in base 64.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Sims3WorkshopSDK.Classes
{
    public class CreatorDetails
    {
        public string Name { get; set; }
    }

    public class TsrPackFile
    {
        public TsrPackFile(string name, string type, byte[] data)
        {
            Name = name;
            Type = type;
            Data = data;
        }

        public string Name { get; }
        public string Type { get; }
        public byte[] Data { get; }
    }

    public class TsrPack
    {
        readonly string _type;
        readonly string _title;
        readonly string _description;

        public TsrPack(string type, string title, string description)
        {
            _type = type;
            _title = title;
            _description = description;
        }

        public int Version { get; set; }
        public Dictionary<string, object> Attributes { get; } = new Dictionary<string, object>();
        public List<TsrPackFile> Files { get; } = new List<TsrPackFile>();

        public byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            using (XmlWriter x = XmlWriter.Create(ms))
            {
                x.WriteStartElement("tsrpack");
                x.WriteAttributeString("type", _type);
                x.WriteAttributeString("version", Version.ToString());
                x.WriteElementString("title", _title);
                x.WriteElementString("description", _description);
                foreach (KeyValuePair<string, object> attribute in Attributes)
                {
                    x.WriteStartElement("attribute");
                    x.WriteAttributeString("name", attribute.Key);
                    x.WriteAttributeString("value", Convert.ToString(attribute.Value, System.Globalization.CultureInfo.InvariantCulture));
                    x.WriteEndElement();
                }
                foreach (TsrPackFile file in Files)
                {
                    x.WriteStartElement("file");
                    x.WriteAttributeString("name", file.Name);
                    x.WriteAttributeString("type", file.Type);
                    x.WriteBase64(file.Data, 0, file.Data.Length);
                    x.WriteEndElement();
                }
                x.WriteEndElement();
            }
            return ms.ToArray();
        }
    }
}
