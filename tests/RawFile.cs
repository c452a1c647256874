/*
 * Builds raw-image headers for the tests, writes image rows through SaveRawClass in fixed-height
 * strips, and reads a header back by marshalling the first bytes of a finished file. Write slices
 * rows by the header's dwRowBytes, so a test that changes the depth must change dwRowBytes to
 * match.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using VelmeBex;

namespace MiFP.Tests
{
    /// <summary>Makes raw files through SaveRawClass and reads their header back.</summary>
    static class RawFile
    {
        /// <summary>
        /// Colour means 24 bits at 3 bytes per pixel and grey means 8 bits at 1 byte, so a 30-pixel
        /// colour row is 90 bytes. The byte arrays are allocated at full length and zero-filled.
        /// </summary>
        public static SaveRawClass.SD_AlmedexRawImgHeader Header(int width, int height, bool colour, uint dpi)
        {
            var header = new SaveRawClass.SD_AlmedexRawImgHeader
            {
                dwHeaderSize = (uint)Marshal.SizeOf(typeof(SaveRawClass.SD_AlmedexRawImgHeader)),
                cVerMajor = 1,
                szCompany = new byte[64],
                wDepth = (ushort)(colour ? 24 : 8),
                wFormat = (ushort)(colour ? 1 : 0),
                dwRowBytes = (uint)(width * (colour ? 3 : 1)),
                dwWidth = (uint)width,
                dwHeight = (uint)height,
                XResolution = dpi,
                YResolution = dpi,
                wCheckHeight = SaveRawClass.CheckHeight,
                szICCProfileFilename = new byte[256],
                cReserved = new byte[256]
            };
            // The company text fills the start of its 64-byte field, and Company trims the zeros
            // after it.
            Encoding.ASCII.GetBytes("Torviza").CopyTo(header.szCompany, 0);
            return header;
        }

        /// <summary>Writes rows (width x height samples) in strips of stripRows.</summary>
        public static void Write(string product, string path, SaveRawClass.SD_AlmedexRawImgHeader header, byte[] rows, int stripRows)
        {
            using (var raw = new SaveRawClass())
            {
                raw.InitRaw(product, path, header, 0);
                // Each transfer holds stripRows whole rows and the last is cut to what remains: 20
                // colour rows of 90 bytes in strips of 8 go as 720, 720 and 360 bytes.
                int stripBytes = (int)header.dwRowBytes * stripRows;
                for (int offset = 0; offset < rows.Length; offset += stripBytes)
                {
                    byte[] strip = new byte[Math.Min(stripBytes, rows.Length - offset)];
                    Array.Copy(rows, offset, strip, 0, strip.Length);
                    raw.WriteRawImage(strip);
                }
                // EndRaw must come before the using block disposes the writer, because disposing
                // without it discards the file.
                raw.EndRaw();
            }
        }

        public static SaveRawClass.SD_AlmedexRawImgHeader ReadHeader(string path)
        {
            byte[] bytes = File.ReadAllBytes(path);
            int size = Marshal.SizeOf(typeof(SaveRawClass.SD_AlmedexRawImgHeader));
            // Pinning keeps the array's address fixed while PtrToStructure reads from offset zero,
            // and the handle is freed even if the read throws.
            GCHandle pin = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                return (SaveRawClass.SD_AlmedexRawImgHeader)Marshal.PtrToStructure(pin.AddrOfPinnedObject(), typeof(SaveRawClass.SD_AlmedexRawImgHeader));
            }
            finally
            {
                pin.Free();
            }
        }

        public static string Company(byte[] field)
        {
            return Encoding.ASCII.GetString(field).TrimEnd('\0');
        }
    }
}
