// Replacement for the host's package library (no registry serves it): the resource base that every
// entry of a DBPF package shares, and the resources that hold XML, PNG and the package descriptor.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Text;
using System.Xml;
using Package.Helper;

namespace Package.Sims3Files
{
    public enum DBPFType : uint
    {
        DDS = 0x00B2D882,
        Preset = 0x0333406C,
        PNG = 0x2E75C764,
        PackageDescriptor = 0x0604ABDA
    }

    public abstract class Resource
    {
        protected Resource(DBPFType type)
        {
            TypeID = type;
        }

        public DBPFType TypeID { get; set; }
        public int InstanceID { get; set; }
        public int SecondInstanceID { get; set; }

        /// <summary>The 64-bit instance: InstanceID in the high half, SecondInstanceID in the low.</summary>
        public ulong Instance
        {
            get { return ((ulong)(uint)InstanceID << 32) | (uint)SecondInstanceID; }
        }

        /// <summary>"key:type:group:instance" in lowercase hex; the group is always 0.</summary>
        public string GenerateResKey()
        {
            return string.Format("key:{0:x8}:{1:x8}:{2:x16}", (uint)TypeID, 0, Instance);
        }

        /// <summary>The bytes this resource is stored as inside a package.</summary>
        public abstract byte[] GetData();
    }

    public class XML : Resource
    {
        public XML(uint type)
            : base((DBPFType)type)
        {
        }

        public List<XmlDocument> Documents { get; } = new List<XmlDocument>();

        public override byte[] GetData()
        {
            StringBuilder text = new StringBuilder();
            Documents.ForEach(doc => text.Append(doc.OuterXml));
            return Encoding.UTF8.GetBytes(text.ToString());
        }
    }

    public class Preset : XML
    {
        public Preset()
            : base((uint)DBPFType.Preset)
        {
        }
    }

    public class PNG : Resource
    {
        public PNG()
            : base(DBPFType.PNG)
        {
        }

        public Image Image { get; set; }

        public override byte[] GetData()
        {
            MemoryStream ms = new MemoryStream();
            Image.Save(ms, ImageFormat.Png);
            return ms.ToArray();
        }
    }

    /// <summary>
    /// The package's XML manifest. Title and Description are written as given: the caller escapes them.
    /// </summary>
    public class PackageDescriptor : Resource
    {
        public PackageDescriptor()
            : base(DBPFType.PackageDescriptor)
        {
        }

        public Dictionary<string, object> Manifest { get; } = new Dictionary<string, object>();
        public string Thumbnail { get; set; }
        public string Title { get; set; }
        public string Id { get; set; }
        public string Description { get; set; }
        public List<string> DependencyList { get; } = new List<string>();
        public List<string> KeyyList { get; } = new List<string>();
        public Dictionary<string, object> MetaTags { get; } = new Dictionary<string, object>();

        public override byte[] GetData()
        {
            StringBuilder xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<manifest");
            foreach (KeyValuePair<string, object> attribute in Manifest)
            {
                xml.AppendFormat(" {0}=\"{1}\"", attribute.Key, StringHelpers.XmlValue(attribute.Value.ToString()));
            }
            xml.Append(">\n");
            xml.AppendFormat("<packageid>{0}</packageid>\n", StringHelpers.XmlValue(Id));
            xml.AppendFormat("<packagetitle>{0}</packagetitle>\n", Title);
            xml.AppendFormat("<packagedesc>{0}</packagedesc>\n", Description);
            xml.AppendFormat("<thumbnail>{0}</thumbnail>\n", StringHelpers.XmlValue(Thumbnail));
            AppendList(xml, "dependencylist", "packageid", DependencyList);
            AppendList(xml, "keylist", "reskey", KeyyList);
            xml.Append("<metatags>\n");
            foreach (KeyValuePair<string, object> tag in MetaTags)
            {
                xml.AppendFormat("<{0}>{1}</{0}>\n", tag.Key, StringHelpers.XmlValue(tag.Value.ToString()));
            }
            xml.Append("</metatags>\n</manifest>\n");
            return Encoding.UTF8.GetBytes(xml.ToString());
        }

        static void AppendList(StringBuilder xml, string list, string item, List<string> values)
        {
            xml.AppendFormat("<{0}>\n", list);
            values.ForEach(value => xml.AppendFormat("<{0}>{1}</{0}>\n", item, StringHelpers.XmlValue(value)));
            xml.AppendFormat("</{0}>\n", list);
        }
    }
}
