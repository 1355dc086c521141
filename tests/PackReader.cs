/*
 * Reads back the bytes the plug-ins produce so tests can check them. Manifest parses the
 * container's header and XML manifest, Package uses that manifest to cut the one embedded package
 * out of the container, and Entries walks that package's index into a map from resource key to
 * bytes. Xml then parses a single resource. Each reader asserts on the magic text it expects, so a
 * malformed file fails the calling test instead of returning partial data.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Xunit;

/// <summary>Reads back what the plug-ins write: the Sims3Pack container and its DBPF packages.</summary>
static class PackReader
{
    /// <summary>
    /// Layout read here: a 32-bit length, that many ASCII bytes, a 16-bit word, then a 32-bit
    /// length and that many UTF-8 bytes of manifest XML.
    /// </summary>
    public static XmlDocument Manifest(byte[] pack)
    {
        BinaryReader r = new BinaryReader(new MemoryStream(pack));
        Assert.Equal("TS3Pack", Encoding.ASCII.GetString(r.ReadBytes(r.ReadInt32())));
        // The 16-bit word is read only to move past it; its value is not checked.
        r.ReadUInt16();
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(Encoding.UTF8.GetString(r.ReadBytes(r.ReadInt32())));
        return doc;
    }

    /// <summary>The one package the container embeds, found through the manifest.</summary>
    public static byte[] Package(byte[] pack)
    {
        // Assert.Single fails the test if the manifest lists no packaged file or more than one.
        XmlNode file = Assert.Single(Manifest(pack).SelectNodes("/Sims3Package/PackagedFile").Cast<XmlNode>());
        // The payload area begins right after the manifest: 4 + 7 + 2 + 4 = 17 header bytes plus
        // the manifest length, which sits at byte 13 (4 + 7 + 2), and the manifest's Offset counts
        // from there. Example: a 900-byte manifest and Offset 0 give a start of 917.
        int start = 17 + BitConverter.ToInt32(pack, 13) + int.Parse(file["Offset"].InnerText);
        return pack.Skip(start).Take(int.Parse(file["Length"].InnerText)).ToArray();
    }

    /// <summary>The package's resources by key ("key:type:group:instance"), found through its index.</summary>
    public static Dictionary<string, byte[]> Entries(byte[] dbpf)
    {
        Assert.Equal("DBPF", Encoding.ASCII.GetString(dbpf, 0, 4));
        // Entry count and index position come from fixed header offsets 36 and 64; 4 is added to
        // step over the index's leading 32-bit word before the first record.
        int count = BitConverter.ToInt32(dbpf, 36);
        int index = BitConverter.ToInt32(dbpf, 64) + 4;
        Dictionary<string, byte[]> entries = new Dictionary<string, byte[]>();
        // Records are 32 bytes apart, and only the first seven 32-bit words of each are read.
        for (int i = 0; i < count; i++, index += 32)
        {
            uint[] f = Enumerable.Range(0, 7).Select(k => BitConverter.ToUInt32(dbpf, index + k * 4)).ToArray();
            // Words 0 to 3 form the key, with words 2 and 3 printed back to back as one 16-digit
            // instance, all in lower-case hex so keys match the strings the tests build.
            string key = string.Format("key:{0:x8}:{1:x8}:{2:x8}{3:x8}", f[0], f[1], f[2], f[3]);
            // Word 4 is the data's byte offset in the package and word 6 its length; Add throws on
            // a repeated key, so two records with the same key fail the test.
            entries.Add(key, dbpf.Skip((int)f[4]).Take((int)f[6]).ToArray());
        }
        return entries;
    }

    /// <summary>
    /// Loading from a stream lets the XML reader take the encoding from the bytes themselves.
    /// </summary>
    public static XmlDocument Xml(byte[] data)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(new MemoryStream(data));
        return doc;
    }
}
