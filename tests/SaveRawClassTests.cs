/*
 * Checks the file SaveRawClass produces: the header, the image rows starting 608 bytes in, five
 * check rows after them, and, for the listed product name, a block of scaled tiles after those.
 * Each test writes into its own temporary folder, which the constructor creates and Dispose
 * removes along with its contents. Rows go in through RawFile.Write in strips or are built by
 * hand, which covers padded rows, 16-bit narrowing, failing writes and a file left unfinished.
 */
using System;
using System.IO;
using System.Linq;
using VelmeBex;
using Xunit;

namespace MiFP.Tests
{
    public class SaveRawClassTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own uniquely named
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "velmebex-" + Guid.NewGuid().ToString("N"));

        public SaveRawClassTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        /// <summary>
        /// Byte i is i × 7 cut to 8 bits, so i = 37 gives 259, stored as 3. The values repeat only
        /// every 256 bytes, so a row stored in the wrong place shows up as a mismatch.
        /// </summary>
        private static byte[] Pattern(int length)
        {
            return Enumerable.Range(0, length).Select(i => (byte)(i * 7)).ToArray();
        }

        [Fact]
        public void WritesHeaderRowsAndCheckRows()
        {
            var header = RawFile.Header(30, 20, true, 500);
            byte[] rows = Pattern(30 * 3 * 20);
            string path = Path.Combine(dir, "scan.raw");

            RawFile.Write("plain product", path, header, rows, 8);

            var back = RawFile.ReadHeader(path);
            Assert.Equal(30u, back.dwWidth);
            Assert.Equal(20u, back.dwHeight);
            Assert.Equal(500u, back.XResolution);
            Assert.Equal("Torviza", RawFile.Company(back.szCompany));
            byte[] file = File.ReadAllBytes(path);
            // The five rows after the image are copies of its first five, 450 bytes here, so the
            // file is 608 + 1800 + 450 = 2858 bytes.
            Assert.Equal(608 + rows.Length + 90 * 5, file.Length);
            Assert.Equal(rows, file.Skip(608).Take(rows.Length).ToArray());
            Assert.Equal(rows.Take(90 * 5).ToArray(), file.Skip(608 + rows.Length).ToArray());
        }

        [Fact]
        public void ListedProductAddsScaleTilesAfterCheckRows()
        {
            var header = RawFile.Header(100, 6000, false, 500);
            byte[] rows = Pattern(100 * 6000);
            string path = Path.Combine(dir, "tiles.raw");

            // The whole image in one transfer.
            RawFile.Write("Torviza ScanWizard-One (AP)", path, header, rows, 6000);

            byte[] file = File.ReadAllBytes(path);
            Assert.Equal(rows, file.Skip(608).Take(rows.Length).ToArray());
            // The scale block starts after the five 100-byte check rows. It opens with a 16-bit
            // count and a 32-bit value, followed by one 296-byte record per scale.
            int scaleBlock = 608 + rows.Length + 100 * 5;
            // Without an SWOne.ini beside the program the default of three scales is kept.
            Assert.Equal(3, BitConverter.ToUInt16(file, scaleBlock));
            Assert.Equal(0x0Eu, BitConverter.ToUInt32(file, scaleBlock + 2));
            int slots = 0;
            for (int k = 0; k < 3; k++)
            {
                int record = scaleBlock + 6 + 296 * k;
                // The two 16-bit fields 36 and 38 bytes into a record multiply to that scale's
                // number of slots.
                slots += BitConverter.ToUInt16(file, record + 36) * BitConverter.ToUInt16(file, record + 38);
            }
            // 50%: 3 bands of 2600 source rows, 25%: 2 of 5200, 12.5%: 1; each slot holds a TIFF.
            Assert.Equal(6, slots);
            for (int k = 0; k < slots; k++)
            {
                // A table of 32-bit file offsets, one per slot, follows the three records, and the
                // little-endian TIFF signature begins 4 bytes past each offset.
                uint offset = BitConverter.ToUInt32(file, scaleBlock + 6 + 296 * 3 + 4 * k);
                Assert.NotEqual(0u, offset);
                Assert.Equal(new byte[] { (byte)'I', (byte)'I', 42, 0 }, file.Skip((int)offset + 4).Take(4).ToArray());
            }
        }

        [Fact]
        public void PaddedRowsOverSeveralTransfersAreStoredWhole()
        {
            var header = RawFile.Header(1001, 800, false, 500);
            byte[] rows = Pattern(1001 * 800);
            string path = Path.Combine(dir, "padded.raw");

            using (var raw = new SaveRawClass())
            {
                raw.InitRaw("plain product", path, header, 0);
                // Two transfers of 400 rows each. Every 1001-byte source row is copied into a
                // 1004-byte slot, which leaves three zero bytes of padding.
                for (int top = 0; top < 800; top += 400)
                {
                    // Each row padded to 1004 bytes.
                    byte[] strip = new byte[400 * 1004];
                    for (int y = 0; y < 400; y++)
                    {
                        Array.Copy(rows, (top + y) * 1001, strip, y * 1004, 1001);
                    }
                    raw.WriteRawImage(strip);
                }
                raw.EndRaw();
            }

            // The stored rows are 1001 bytes again, so the padding was dropped across both
            // transfers.
            Assert.Equal(rows, File.ReadAllBytes(path).Skip(608).Take(rows.Length).ToArray());
        }

        [Fact]
        public void SixteenBitGrayKeepsItsOrderAsEightBitsAndGetsNoScales()
        {
            var header = RawFile.Header(3000, 100, false, 500);
            header.wDepth = 16;
            header.dwRowBytes = 6000;
            // The ushort cast keeps the low 16 bits, so sample 20 is 260 (0x0104). BlockCopy then
            // lays the samples out in the machine's byte order.
            ushort[] samples = Enumerable.Range(0, 3000 * 100).Select(i => (ushort)(i * 13)).ToArray();
            byte[] rows = new byte[samples.Length * 2];
            Buffer.BlockCopy(samples, 0, rows, 0, rows.Length);

            // Narrowed to 8 bits: each sample keeps its high byte, in order.
            string narrow = Path.Combine(dir, "narrow.raw");
            using (var raw = new SaveRawClass())
            {
                // The last argument 1 asks for 16-bit samples to be narrowed to 8 bits.
                raw.InitRaw("plain product", narrow, header, 1);
                raw.WriteRawImage(rows);
                raw.EndRaw();
            }
            // Sample 20 (260) must be stored as 1, its high byte.
            Assert.Equal(samples.Select(v => (byte)(v >> 8)).ToArray(), File.ReadAllBytes(narrow).Skip(608).Take(samples.Length).ToArray());

            // Kept at 16 bits for a listed product, whose tiles only take 8-bit samples.
            string wide = Path.Combine(dir, "wide.raw");
            RawFile.Write("Torviza ScanWizard-One (AP)", wide, header, rows, 100);
            byte[] file = File.ReadAllBytes(wide);
            Assert.Equal(rows, file.Skip(608).Take(rows.Length).ToArray());
            // The 16-bit scale count, read after the five 6000-byte check rows, is zero.
            Assert.Equal(0, BitConverter.ToUInt16(file, 608 + rows.Length + 6000 * 5));
        }

        [Fact]
        public void AFailedWriteReachesTheCaller()
        {
            var header = RawFile.Header(10, 10, false, 500);
            using (var raw = new SaveRawClass())
            {
                // ThrowsAny also accepts subclasses, so a missing-directory error from InitRaw
                // passes.
                Assert.ThrowsAny<IOException>(() => raw.InitRaw("plain product", Path.Combine(dir, "missing", "x.raw"), header, 0));
            }
            using (var raw = new SaveRawClass())
            {
                raw.InitRaw("plain product", Path.Combine(dir, "ended.raw"), header, 0);
                raw.EndRaw();
                // The file is closed: a late transfer cannot be stored.
                Assert.ThrowsAny<Exception>(() => raw.WriteRawImage(new byte[100]));
            }
        }

        [Fact]
        public void DisposeWithoutEndRawDiscardsTheFile()
        {
            string path = Path.Combine(dir, "partial.raw");
            using (var raw = new SaveRawClass())
            {
                raw.InitRaw("plain product", path, RawFile.Header(10, 10, false, 500), 0);
                // 50 bytes is half of the 10 × 10 grey image, so the file is left unfinished when
                // the writer is disposed.
                raw.WriteRawImage(new byte[50]);
            }
            Assert.False(File.Exists(path));
        }
    }
}
