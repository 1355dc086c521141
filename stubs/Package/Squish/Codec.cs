// Replacement for the host's package library (no registry serves it): DXT block compression and
// decompression, handed on to the BCnEncoder.Net package.
using System.Collections.Generic;
using System.IO;
using BCnEncoder.Decoder;
using BCnEncoder.Encoder;
using BCnEncoder.Shared;
using BCnEncoder.Shared.ImageFiles;
using Package.Sims3Files;

namespace Package.Squish
{
    public static class Codec
    {
        /// <summary>Compresses B, G, R, A pixels into DXT blocks.</summary>
        public static byte[] Compress(byte[] pixels, int width, int height, DDS.DXTFormat format)
        {
            BcEncoder encoder = new BcEncoder();
            encoder.OutputOptions.GenerateMipMaps = false;
            encoder.OutputOptions.Format = format == DDS.DXTFormat.DXT1 ? CompressionFormat.Bc1 : format == DDS.DXTFormat.DXT5 ? CompressionFormat.Bc3 : CompressionFormat.Bc2;
            return encoder.EncodeToRawBytes(pixels, width, height, PixelFormat.Bgra32)[0];
        }

        /// <summary>Decodes every mip map of a DDS file (DXT1, DXT3, DXT5 or uncompressed) into B, G, R, A pixels.</summary>
        public static List<DDS.MipMap> DecodeFile(byte[] file)
        {
            DdsFile dds = DdsFile.Load(new MemoryStream(file));
            ColorRgba32[][] levels = new BcDecoder().DecodeAllMipMaps(dds);
            List<DDS.MipMap> mipMaps = new List<DDS.MipMap>();
            for (int i = 0; i < levels.Length; i++)
            {
                byte[] pixels = new byte[levels[i].Length * 4];
                for (int p = 0; p < levels[i].Length; p++)
                {
                    pixels[p * 4] = levels[i][p].b;
                    pixels[p * 4 + 1] = levels[i][p].g;
                    pixels[p * 4 + 2] = levels[i][p].r;
                    pixels[p * 4 + 3] = levels[i][p].a;
                }
                DdsMipMap mip = dds.Faces[0].MipMaps[i];
                mipMaps.Add(new DDS.MipMap((int)mip.Width, (int)mip.Height, pixels));
            }
            return mipMaps;
        }
    }
}
