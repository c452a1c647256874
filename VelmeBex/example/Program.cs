// Example: writes a picture into an Almedex raw file through VelmeBex's SaveRawClass.
// Usage: mono VelmeBexExample.exe "<product name>" <picture> <output.raw>
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Text;
using VelmeBex;

class Program
{
    static int Main(string[] args)
    {
        if (args.Length != 3)
        {
            Console.Error.WriteLine("usage: VelmeBexExample \"<product name>\" <picture> <output.raw>");
            return 2;
        }
        // Exit code 2 marks wrong usage; a finished write returns 0 at the end.
        using (var picture = new Bitmap(args[1]))
        using (var rgb = picture.Clone(new Rectangle(0, 0, picture.Width, picture.Height), PixelFormat.Format24bppRgb))
        using (var raw = new SaveRawClass())
        {
            // dwRowBytes is width times 3 with nothing added, e.g. 640 pixels give 1920, while the
            // locked bitmap's Stride can be larger because GDI+ pads rows to four bytes;
            // wCheckHeight is capped at the picture's height for short pictures.
            var header = new SaveRawClass.SD_AlmedexRawImgHeader
            {
                dwHeaderSize = (uint)Marshal.SizeOf(typeof(SaveRawClass.SD_AlmedexRawImgHeader)),
                cVerMajor = 1,
                szCompany = new byte[64],
                wDepth = 24,
                wFormat = 1,
                dwRowBytes = (uint)rgb.Width * 3,
                dwWidth = (uint)rgb.Width,
                dwHeight = (uint)rgb.Height,
                XResolution = (uint)Math.Round(rgb.HorizontalResolution),
                YResolution = (uint)Math.Round(rgb.VerticalResolution),
                wCheckHeight = (ushort)Math.Min(SaveRawClass.CheckHeight, rgb.Height),
                szICCProfileFilename = new byte[256],
                cReserved = new byte[256]
            };
            Encoding.ASCII.GetBytes("Torviza").CopyTo(header.szCompany, 0);
            // The header is complete before InitRaw receives it along with the product name and
            // the output path; the strips follow, then EndRaw.
            raw.InitRaw(args[0], args[2], header, 0);

            // Rows go in strips of 100, in R,G,B order with no padding.
            BitmapData data = rgb.LockBits(new Rectangle(0, 0, rgb.Width, rgb.Height), ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
            byte[] line = new byte[data.Stride];
            // A 250-row picture gives strips of 100, 100 and 50 rows, and each strip's buffer is
            // sized by its own row count.
            for (int top = 0; top < rgb.Height; top += 100)
            {
                int rows = Math.Min(100, rgb.Height - top);
                byte[] strip = new byte[rows * header.dwRowBytes];
                for (int y = 0; y < rows; y++)
                {
                    // Each source row is copied whole, padding included, from Scan0 plus the row
                    // index times Stride; the one line buffer is reused for every row.
                    Marshal.Copy(IntPtr.Add(data.Scan0, (top + y) * data.Stride), line, 0, data.Stride);
                    for (int x = 0; x < rgb.Width; x++)
                    {
                        // Source pixels sit as blue, green, red, so byte x*3+2 is taken first to
                        // put red at the front.
                        strip[y * header.dwRowBytes + x * 3] = line[x * 3 + 2];
                        strip[y * header.dwRowBytes + x * 3 + 1] = line[x * 3 + 1];
                        strip[y * header.dwRowBytes + x * 3 + 2] = line[x * 3];
                    }
                }
                raw.WriteRawImage(strip);
            }
            rgb.UnlockBits(data);
            raw.EndRaw();
            // Only the horizontal resolution is reported.
            Console.WriteLine("{0}: {1} x {2} at {3} dpi", args[2], header.dwWidth, header.dwHeight, header.XResolution);
        }
        return 0;
    }
}
