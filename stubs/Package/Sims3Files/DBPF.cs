// Replacement for the host's package library (no registry serves it): a DBPF 2.0 package, a
// 96-byte header, the resources one after another, then the index that locates each of them.
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Package.Sims3Files
{
    public class DBPF
    {
        readonly List<Resource> _entries = new List<Resource>();

        public string Name { get; set; }
        public string Guid { get; set; }
        public string ContentType { get; set; }

        public void AddEntry(Resource entry)
        {
            _entries.Add(entry);
        }

        /// <summary>
        /// Index entries: type, group, instance high, instance low, offset, stored size (with the
        /// high bit set), memory size, compression (0: none) and a committed flag.
        /// </summary>
        public byte[] Serialize()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(new byte[96]);
            MemoryStream index = new MemoryStream();
            BinaryWriter iw = new BinaryWriter(index);
            iw.Write(0u);
            foreach (Resource entry in _entries)
            {
                byte[] data = entry.GetData();
                iw.Write((uint)entry.TypeID);
                iw.Write(0u);
                iw.Write((uint)(entry.Instance >> 32));
                iw.Write((uint)entry.Instance);
                iw.Write((uint)ms.Position);
                iw.Write((uint)data.Length | 0x80000000);
                iw.Write((uint)data.Length);
                iw.Write((ushort)0);
                iw.Write((ushort)1);
                w.Write(data);
            }
            uint indexOffset = (uint)ms.Position;
            w.Write(index.ToArray());

            ms.Position = 0;
            w.Write(Encoding.ASCII.GetBytes("DBPF"));
            w.Write(2);
            w.Write(0);
            ms.Position = 36;
            w.Write(_entries.Count);
            ms.Position = 44;
            w.Write((int)index.Length);
            ms.Position = 60;
            w.Write(3);
            w.Write(indexOffset);
            return ms.ToArray();
        }
    }
}
