using System;
using System.IO;
using System.Linq;
using VelmeBex;
using Xunit;

namespace MiFP.Tests
{
    public class SaveRawClassTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "velmebex-" + Guid.NewGuid().ToString("N"));

        public SaveRawClassTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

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
            Assert.Equal(608 + rows.Length + 90 * 5, file.Length);
            Assert.Equal(rows, file.Skip(608).Take(rows.Length).ToArray());
            Assert.Equal(rows.Take(90 * 5).ToArray(), file.Skip(608 + rows.Length).ToArray());
        }

        [Fact]
        public void ListedProductAddsScaleTilesAfterCheckRows()
        {
            var header = RawFile.Header(64, 48, false, 300);
            byte[] rows = Pattern(64 * 48);
            string path = Path.Combine(dir, "tiles.raw");

            RawFile.Write("Torviza ScanWizard-One (AP)", path, header, rows, 16);

            byte[] file = File.ReadAllBytes(path);
            int scaleBlock = 608 + rows.Length + 64 * 5;
            Assert.True(file.Length > scaleBlock);
            // Without an SWOne.ini beside the program the default of three scales is kept.
            Assert.Equal(3, BitConverter.ToUInt16(file, scaleBlock));
            Assert.Equal(0x0Eu, BitConverter.ToUInt32(file, scaleBlock + 2));
            Assert.Equal(rows, file.Skip(608).Take(rows.Length).ToArray());
        }

        [Fact]
        public void DisposeWithoutEndRawDiscardsTheFile()
        {
            string path = Path.Combine(dir, "partial.raw");
            using (var raw = new SaveRawClass())
            {
                raw.InitRaw("plain product", path, RawFile.Header(10, 10, false, 500), 0);
                raw.WriteRawImage(new byte[50]);
            }
            Assert.False(File.Exists(path));
        }
    }
}
