// Replacement for the host's package library (no registry serves it): a DDS texture. A loaded file
// is kept and written back byte for byte; images added in code are encoded in the DDS's own format.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using Package.Helper;
using Package.Squish;

namespace Package.Sims3Files
{
    public class DDS : Resource
    {
        public enum DXTFormat
        {
            DXTNone,
            DXT1,
            DXT3,
            DXT5
        }

        /// <summary>One level of the texture, decoded: Width * Height pixels, 4 bytes each in B, G, R, A order.</summary>
        public class MipMap
        {
            public MipMap(int width, int height, byte[] pixels)
            {
                Width = width;
                Height = height;
                Pixels = pixels;
            }

            public int Width { get; }
            public int Height { get; }
            public byte[] Pixels { get; }
        }

        readonly DXTFormat _format;
        byte[] _file;

        public DDS()
            : this(DXTFormat.DXTNone)
        {
        }

        public DDS(DXTFormat format)
            : base(DBPFType.DDS)
        {
            _format = format;
        }

        public List<MipMap> MipMaps { get; } = new List<MipMap>();

        public void LoadFile(string path)
        {
            _file = File.ReadAllBytes(path);
            MipMaps.Clear();
            MipMaps.AddRange(Codec.DecodeFile(_file));
        }

        public void AddImage(Bitmap image)
        {
            AddImage(image, true);
        }

        /// <summary>Replaces the levels with the image and, when mipMaps is set, its halvings down to 1x1.</summary>
        public void AddImage(Bitmap image, bool mipMaps)
        {
            _file = null;
            MipMaps.Clear();
            Bitmap level = image;
            while (true)
            {
                MipMaps.Add(new MipMap(level.Width, level.Height, ImageLoader.Pixels(level)));
                if (!mipMaps || (level.Width == 1 && level.Height == 1))
                {
                    break;
                }
                level = new Bitmap(level, Math.Max(1, level.Width / 2), Math.Max(1, level.Height / 2));
            }
        }

        public override byte[] GetData()
        {
            if (_file != null)
            {
                return _file;
            }
            List<byte[]> levels = MipMaps.ConvertAll(m => _format == DXTFormat.DXTNone ? m.Pixels : Codec.Compress(m.Pixels, m.Width, m.Height, _format));
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            w.Write(0x20534444); // "DDS "
            w.Write(124);
            // caps, height, width, pixel format and mip count, plus the pitch or the linear size
            w.Write(0x1007 | 0x20000 | (_format == DXTFormat.DXTNone ? 0x8 : 0x80000));
            w.Write(MipMaps[0].Height);
            w.Write(MipMaps[0].Width);
            w.Write(_format == DXTFormat.DXTNone ? MipMaps[0].Width * 4 : levels[0].Length);
            w.Write(0);
            w.Write(MipMaps.Count);
            w.Write(new byte[44]);
            w.Write(32);
            if (_format == DXTFormat.DXTNone)
            {
                // RGB with alpha, 32 bits: A8R8G8B8
                w.Write(0x41);
                w.Write(0);
                w.Write(32);
                w.Write(0x00FF0000);
                w.Write(0x0000FF00);
                w.Write(0x000000FF);
                w.Write(unchecked((int)0xFF000000));
            }
            else
            {
                w.Write(0x4);
                w.Write(System.Text.Encoding.ASCII.GetBytes(_format.ToString()));
                w.Write(new byte[20]);
            }
            w.Write(0x1000 | (MipMaps.Count > 1 ? 0x400008 : 0));
            w.Write(new byte[16]);
            levels.ForEach(w.Write);
            return ms.ToArray();
        }
    }
}
