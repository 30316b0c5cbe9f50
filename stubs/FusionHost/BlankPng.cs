// A stand-in for the Fusion host's image export: writes a blank (white) PNG of the asked size.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FusionHost
{
    public static class BlankPng
    {
        public static void Write(string fileName, int width, int height)
        {
            width = Math.Max(width, 1);
            height = Math.Max(height, 1);
            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
                var header = new MemoryStream();
                WriteInt(header, width);
                WriteInt(header, height);
                header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
                Chunk(file, "IHDR", header.ToArray());
                var raw = new MemoryStream();
                var row = new byte[1 + width * 3];
                for (int i = 1; i < row.Length; i++)
                    row[i] = 255;
                using (var z = new DeflateStream(raw, CompressionLevel.Fastest, true))
                {
                    for (int y = 0; y < height; y++)
                        z.Write(row, 0, row.Length);
                }
                var data = new MemoryStream();
                data.WriteByte(0x78);
                data.WriteByte(0x01);
                raw.Position = 0;
                raw.CopyTo(data);
                uint a = 1, b = 0;
                for (int y = 0; y < height; y++)
                    foreach (byte value in row)
                    {
                        a = (a + value) % 65521;
                        b = (b + a) % 65521;
                    }
                WriteInt(data, (int)((b << 16) | a));
                Chunk(file, "IDAT", data.ToArray());
                Chunk(file, "IEND", new byte[0]);
            }
        }

        private static void WriteInt(Stream stream, int value)
        {
            stream.WriteByte((byte)(value >> 24));
            stream.WriteByte((byte)(value >> 16));
            stream.WriteByte((byte)(value >> 8));
            stream.WriteByte((byte)value);
        }

        private static void Chunk(Stream stream, string type, byte[] data)
        {
            WriteInt(stream, data.Length);
            var typeBytes = Encoding.ASCII.GetBytes(type);
            stream.Write(typeBytes, 0, 4);
            stream.Write(data, 0, data.Length);
            uint crc = 0xffffffff;
            foreach (byte value in typeBytes) crc = Crc(crc, value);
            foreach (byte value in data) crc = Crc(crc, value);
            WriteInt(stream, (int)(crc ^ 0xffffffff));
        }

        private static uint Crc(uint crc, byte value)
        {
            crc ^= value;
            for (int k = 0; k < 8; k++)
                crc = (crc & 1) != 0 ? 0xedb88320 ^ (crc >> 1) : crc >> 1;
            return crc;
        }
    }
}
