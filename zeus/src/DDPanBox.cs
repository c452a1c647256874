/*
 * Displays a raw image that MainForm resizes to fit the control, centred, with a crop frame kept
 * in source-image pixels and mapped to the screen through imageScale. Mouse handlers move, resize
 * or turn that frame and report it to Owner on mouse up. During a scan, InitGradualImage prepares
 * a white bitmap fitted to the control and each UpdateGradualImage call draws the next strip below
 * the last. While that bitmap or a progress text exists, painting shows it instead of the picture.
 * Owner must be set before loading or levelling.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using zeus;

namespace DDPanBox
{
    /// <summary>
    /// MainForm's viewer: shows the selected raw image fitted and centred with its crop frame (red,
    /// 2 px), which the user moves (drag inside), resizes (drag the lower right corner) and, for a
    /// finger frame, turns (drag with the right button); shows a scan's strips while it runs.
    /// </summary>
    public class DDPanBox : Control
    {
        /// <summary>
        /// Tolerance, in painted pixels, around the lower right corner for a resize and around the
        /// frame's edges for a move.
        /// </summary>
        private const int CornerGrip = 8;
        private enum DragMode { None, Move, Resize, Turn }

        private readonly Pen framePen = new Pen(Color.Red, 2);
        private Image image;
        /// <summary>
        /// Empty means no frame is painted or dragged. Coordinates refer to the image after any
        /// quarter turn, not to realimage.
        /// </summary>
        private RectangleF cropRect = RectangleF.Empty;   // image pixels
        /// <summary>
        /// Degrees, applied with RotateTransform about the frame's centre. With y pointing down,
        /// positive angles turn clockwise.
        /// </summary>
        private float frameAngle;
        private int printType;
        /// <summary>
        /// For example, a 1000-pixel-wide image fitted into 500 painted pixels gives 0.5.
        /// </summary>
        private float imageScale = 1f;                    // realimage pixels per image pixel
        private Size imageSize = Size.Empty;              // image pixels

        /// <summary>
        /// Drag state is captured at mouse down. dragRect and dragStart are the frame and the mouse
        /// position at that moment, and dragAngle is the offset that keeps a turn relative.
        /// </summary>
        private DragMode dragMode = DragMode.None;
        private PointF dragStart;
        private RectangleF dragRect;
        private float dragAngle;

        private Bitmap gradualImage;
        private int gradualWidth;
        /// <summary>
        /// Scan rows drawn so far; it places each new strip below the previous one.
        /// </summary>
        private int gradualRow;
        /// <summary>
        /// 0 until the first strip decides between RGB (3) and grey (1).
        /// </summary>
        private int gradualBytesPerPixel;
        private string progressText;

        public DDPanBox()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true);
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public MainForm Owner { get; set; }

        /// <summary>
        /// The image shown, fitted to the control.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Image realimage
        {
            get { return image; }
            set { image = value; Invalidate(); }
        }

        /// <summary>
        /// Loads rawFile fitted to the control, turned by rotate quarter turns; false when it cannot
        /// be loaded.
        /// </summary>
        public bool imagechanged(string rawFile, float dpi, int rotate, bool fitImageApplied, float cropAngle, int printType)
        {
            SD_AlmedexRawImgHeader header = new SD_AlmedexRawImgHeader();
            // Without an Owner, or when the header query returns anything but 1, the current
            // picture is left as it is.
            if (Owner == null || NativeMethods.MIIDTGAPI.MIIDTGAPI_GatAlmedexRAWInfo(rawFile, ref header) != 1)
            {
                return false;
            }
            bool quarter = rotate == 1 || rotate == 3;
            // For quarter turns the fit box is swapped, so the image fits the control once it is
            // rotated.
            Size fit = quarter ? new Size(Height, Width) : ClientSize;
            // Max(1, …) keeps a zero-sized control from requesting an empty image.
            Image loaded = Owner.AlmedexRawResized_IAPPIPRESIZE(rawFile, header, (uint)Math.Max(1, fit.Width), (uint)Math.Max(1, fit.Height), PixelFormat.Format24bppRgb);
            if (loaded == null)
            {
                return false;
            }
            if (rotate >= 1 && rotate <= 3)
            {
                loaded.RotateFlip(rotate == 1 ? RotateFlipType.Rotate90FlipNone : rotate == 2 ? RotateFlipType.Rotate180FlipNone : RotateFlipType.Rotate270FlipNone);
            }
            // The old picture is disposed only once the new one has loaded, so a failed load keeps
            // it on screen.
            if (image != null)
            {
                image.Dispose();
            }
            image = loaded;
            // Size of the turned source image; for example, an 800×1000 raw turned once gives
            // 1000×800.
            imageSize = quarter ? new Size((int)header.dwHeight, (int)header.dwWidth) : new Size((int)header.dwWidth, (int)header.dwHeight);
            // Derived from widths only; for example, 1000 source pixels shown in a 500-pixel-wide
            // image gives 0.5.
            imageScale = (float)image.Width / imageSize.Width;
            frameAngle = cropAngle;
            this.printType = printType;
            Invalidate();
            return true;
        }

        /// <summary>
        /// The rectangle, in image pixels, moved and cut to lie inside the image header describes.
        /// </summary>
        public Rectangle setCropRect(Rectangle rect, SD_AlmedexRawImgHeader header)
        {
            // The size is cut to the image first, so the origin can then be pulled back until the
            // rectangle ends inside it. Negative sizes become 0.
            int width = Math.Max(0, Math.Min(rect.Width, (int)header.dwWidth));
            int height = Math.Max(0, Math.Min(rect.Height, (int)header.dwHeight));
            int x = Math.Max(0, Math.Min(rect.X, (int)header.dwWidth - width));
            int y = Math.Max(0, Math.Min(rect.Y, (int)header.dwHeight - height));
            return new Rectangle(x, y, width, height);
        }

        /// <summary>
        /// Shows the crop frame for rect, in image pixels.
        /// </summary>
        public void convertCropRectFromDraw2Paint(RectangleF rect)
        {
            // Stored without clamping; callers pass a rectangle already in image pixels.
            cropRect = rect;
            Invalidate();
        }

        /// <summary>
        /// Clears the view: no picture, no frame.
        /// </summary>
        public void initparam()
        {
            if (image != null)
            {
                image.Dispose();
                image = null;
            }
            cropRect = RectangleF.Empty;
            frameAngle = 0;
            imageSize = Size.Empty;
            Invalidate();
        }

        /// <summary>
        /// Levels the area under the frame and shows the result.
        /// </summary>
        public void AutoLevelOnImage()
        {
            if (Owner == null || image == null || cropRect.IsEmpty)
            {
                return;
            }
            // Converts the frame into realimage pixels; for example, X 100 at a scale of 0.5
            // becomes 50.
            Rectangle frame = Rectangle.Round(new RectangleF(cropRect.X * imageScale, cropRect.Y * imageScale, cropRect.Width * imageScale, cropRect.Height * imageScale));
            Image leveled = Owner.AutoLevelOnImage(image, frame, frameAngle);
            // A null result keeps the picture. A new bitmap replaces it, and the old one is
            // disposed.
            if (leveled != null && leveled != image)
            {
                image.Dispose();
                image = leveled;
            }
            Invalidate();
        }

        /// <summary>
        /// Readies an empty picture of the scan's size for its strips.
        /// </summary>
        public void InitGradualImage(int width, int height, float xres)
        {
            ClearGradual();
            // Fits the scan into the control. For example, a 1600×1000 scan in a 400×500 control
            // gives min(0.25, 0.5) = 0.25, so the bitmap is 400×250.
            float scale = Math.Min((float)Math.Max(1, ClientSize.Width) / Math.Max(1, width), (float)Math.Max(1, ClientSize.Height) / Math.Max(1, height));
            gradualImage = new Bitmap(Math.Max(1, (int)(width * scale)), Math.Max(1, (int)(height * scale)), PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(gradualImage))
            {
                g.Clear(Color.White);
            }
            gradualWidth = width;
            gradualRow = 0;
            gradualBytesPerPixel = 0;
            Invalidate();
            // Update paints at once, so the blank area shows before any strip arrives.
            Update();
        }

        /// <summary>
        /// Paints the next strip of scanned rows (RGB, or 8-bit grey when the strip is not a whole
        /// number of RGB rows).
        /// </summary>
        public void UpdateGradualImage(byte[] rows)
        {
            if (gradualImage == null || rows == null || gradualWidth <= 0)
            {
                return;
            }
            // Drops any pre-pass message so the strips are painted instead.
            progressText = null;
            if (gradualBytesPerPixel == 0)
            {
                // Decided once, from the first strip. With a width of 100, a 3000-byte strip gives
                // 3 (10 RGB rows) and a 1000-byte strip gives 1.
                gradualBytesPerPixel = rows.Length % (gradualWidth * 3) == 0 ? 3 : 1;
            }
            int rowBytes = gradualWidth * gradualBytesPerPixel;
            // Bytes past the last whole row are not drawn. A strip shorter than one row draws
            // nothing and does not advance gradualRow.
            int count = rows.Length / rowBytes;
            if (count == 0)
            {
                return;
            }
            using (Bitmap strip = new Bitmap(gradualWidth, count, PixelFormat.Format24bppRgb))
            {
                BitmapData data = strip.LockBits(new Rectangle(0, 0, gradualWidth, count), ImageLockMode.WriteOnly, PixelFormat.Format24bppRgb);
                byte[] line = new byte[data.Stride];
                for (int y = 0; y < count; y++)
                {
                    for (int x = 0; x < gradualWidth; x++)
                    {
                        int src = y * rowBytes + x * gradualBytesPerPixel;
                        // The source's first byte is red. GDI+ stores 24-bit pixels as blue,
                        // green, red, so red goes to offset 2. A grey byte is copied to all three
                        // channels.
                        byte r = rows[src];
                        line[x * 3 + 2] = r;
                        line[x * 3 + 1] = gradualBytesPerPixel == 3 ? rows[src + 1] : r;
                        line[x * 3] = gradualBytesPerPixel == 3 ? rows[src + 2] : r;
                    }
                    // Copies the whole stride, including the row's padding bytes.
                    Marshal.Copy(line, 0, IntPtr.Add(data.Scan0, y * data.Stride), data.Stride);
                }
                strip.UnlockBits(data);
                // Maps scan rows to bitmap rows; each strip starts at gradualRow times this scale.
                float scale = (float)gradualImage.Width / gradualWidth;
                using (Graphics g = Graphics.FromImage(gradualImage))
                {
                    // Nearest neighbour, so the strips meet without a blended seam.
                    g.InterpolationMode = InterpolationMode.NearestNeighbor;
                    // Half-pixel offset aligns pixel centres, so nearest-neighbour scaling does
                    // not shift the strip by half a pixel.
                    g.PixelOffsetMode = PixelOffsetMode.Half;
                    g.DrawImage(strip, new RectangleF(0, gradualRow * scale, gradualImage.Width, count * scale));
                }
            }
            gradualRow += count;
            Invalidate();
            Update();
        }

        /// <summary>
        /// Shows a message in place of the picture, e.g. during the auto-exposure pre-pass.
        /// </summary>
        public void ShowTextImage(string text)
        {
            progressText = text;
            Invalidate();
            Update();
        }

        /// <summary>
        /// Ends the scan view.
        /// </summary>
        public void ClearScanProgressImage()
        {
            // Only the scan view is cleared; the picture shown before the scan stays.
            ClearGradual();
            Invalidate();
        }

        /// <summary>
        /// Clears the scan view; with all, the picture shown before the scan goes too.
        /// </summary>
        public void ClearAllImage(bool all)
        {
            ClearGradual();
            if (all)
            {
                initparam();
            }
            Invalidate();
        }

        private void ClearGradual()
        {
            if (gradualImage != null)
            {
                gradualImage.Dispose();
                gradualImage = null;
            }
            progressText = null;
        }

        /// <summary>
        /// Where the realimage is painted: fitted and centred.
        /// </summary>
        private RectangleF ImageBounds()
        {
            // Centres realimage in the control. A 400×300 image in a 500×500 control lands at
            // (50,100).
            return new RectangleF((ClientSize.Width - image.Width) / 2f, (ClientSize.Height - image.Height) / 2f, image.Width, image.Height);
        }

        private RectangleF FrameToPaint(RectangleF frame)
        {
            RectangleF bounds = ImageBounds();
            // Offsets the scaled frame by the image's painted origin; this inverts the mouse
            // handlers' division by imageScale.
            return new RectangleF(bounds.X + frame.X * imageScale, bounds.Y + frame.Y * imageScale, frame.Width * imageScale, frame.Height * imageScale);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            g.Clear(BackColor);
            // The scan view takes precedence over the picture, and the message over the strips.
            if (progressText != null || gradualImage != null)
            {
                if (progressText != null)
                {
                    TextRenderer.DrawText(g, progressText, Font, ClientRectangle, ForeColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
                }
                else
                {
                    g.DrawImage(gradualImage, (ClientSize.Width - gradualImage.Width) / 2, (ClientSize.Height - gradualImage.Height) / 2, gradualImage.Width, gradualImage.Height);
                }
                return;
            }
            if (image == null)
            {
                return;
            }
            g.DrawImage(image, ImageBounds());
            // The frame is drawn turned about its own centre, so moving it does not change its
            // angle.
            if (!cropRect.IsEmpty && !imageSize.IsEmpty)
            {
                RectangleF frame = FrameToPaint(cropRect);
                GraphicsState state = g.Save();
                g.TranslateTransform(frame.X + frame.Width / 2, frame.Y + frame.Height / 2);
                g.RotateTransform(frameAngle);
                g.DrawRectangle(framePen, -frame.Width / 2, -frame.Height / 2, frame.Width, frame.Height);
                g.Restore(state);
            }
        }

        /// <summary>
        /// The mouse position in the frame's own (unturned) painted coordinates, its centre at 0,0.
        /// </summary>
        private PointF ToFrame(Point location, RectangleF frame)
        {
            float dx = location.X - (frame.X + frame.Width / 2);
            float dy = location.Y - (frame.Y + frame.Height / 2);
            // Rotating by the negative angle undoes the frame's turn, so edge and corner tests
            // work on an upright rectangle.
            double radians = -frameAngle * Math.PI / 180.0;
            return new PointF((float)(dx * Math.Cos(radians) - dy * Math.Sin(radians)), (float)(dx * Math.Sin(radians) + dy * Math.Cos(radians)));
        }

        private float AngleTo(Point location)
        {
            RectangleF frame = FrameToPaint(cropRect);
            // Direction from the frame's centre to the mouse in degrees, with y pointing down,
            // matching RotateTransform.
            return (float)(Math.Atan2(location.Y - (frame.Y + frame.Height / 2), location.X - (frame.X + frame.Width / 2)) * 180.0 / Math.PI);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (image == null || cropRect.IsEmpty || gradualImage != null)
            {
                return;
            }
            RectangleF frame = FrameToPaint(cropRect);
            PointF local = ToFrame(e.Location, frame);
            // Counts as inside up to CornerGrip beyond each edge.
            bool inside = Math.Abs(local.X) <= frame.Width / 2 + CornerGrip && Math.Abs(local.Y) <= frame.Height / 2 + CornerGrip;
            // Turning is checked first and applies only to finger frames. The corner test comes
            // before the move test, because the corner also lies inside the frame. Any other press
            // leaves dragMode at None, so later moves do nothing.
            if (e.Button == MouseButtons.Right && printType == (int)PRINTTYPE.FINGER)
            {
                dragMode = DragMode.Turn;
                // The offset keeps the frame from jumping when the press is not at 0°. For
                // example, a frame at 0° pressed at 10° gives -10, and moving the mouse to 100°
                // then sets the angle to 90°.
                dragAngle = frameAngle - AngleTo(e.Location);
            }
            else if (e.Button == MouseButtons.Left && Math.Abs(local.X - frame.Width / 2) <= CornerGrip && Math.Abs(local.Y - frame.Height / 2) <= CornerGrip)
            {
                dragMode = DragMode.Resize;
            }
            else if (e.Button == MouseButtons.Left && inside)
            {
                dragMode = DragMode.Move;
            }
            dragStart = e.Location;
            dragRect = cropRect;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragMode == DragMode.None)
            {
                return;
            }
            // Converts painted pixels into image pixels; for example, 20 painted pixels at a scale
            // of 0.5 are 40 image pixels.
            float dx = (e.X - dragStart.X) / imageScale;
            float dy = (e.Y - dragStart.Y) / imageScale;
            if (dragMode == DragMode.Turn)
            {
                frameAngle = dragAngle + AngleTo(e.Location);
            }
            else if (dragMode == DragMode.Move)
            {
                // Keeps the size and clamps the origin so the frame stays inside the image.
                cropRect = new RectangleF(
                    Math.Max(0, Math.Min(dragRect.X + dx, imageSize.Width - dragRect.Width)),
                    Math.Max(0, Math.Min(dragRect.Y + dy, imageSize.Height - dragRect.Height)),
                    dragRect.Width, dragRect.Height);
            }
            else
            {
                // The mouse delta is rotated into the frame's own axes, so dragging along a turned
                // side grows that side. The size stays at least 1 and does not reach past the
                // image's right or bottom edge from the original origin.
                double radians = -frameAngle * Math.PI / 180.0;
                float dw = (float)(dx * Math.Cos(radians) - dy * Math.Sin(radians));
                float dh = (float)(dx * Math.Sin(radians) + dy * Math.Cos(radians));
                cropRect = new RectangleF(dragRect.X, dragRect.Y,
                    Math.Max(1, Math.Min(dragRect.Width + dw, imageSize.Width - dragRect.X)),
                    Math.Max(1, Math.Min(dragRect.Height + dh, imageSize.Height - dragRect.Y)));
            }
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (dragMode == DragMode.None)
            {
                return;
            }
            dragMode = DragMode.None;
            if (Owner != null)
            {
                // Every drag ends in a save, a turn included. The rectangle is rounded to whole
                // image pixels.
                Owner.SaveCropFrameForDDPanBox(Rectangle.Round(cropRect), (ushort)printType);
                // Only the finger frame keeps an angle (column 70); the palm frame stays upright.
                if (printType == (int)PRINTTYPE.FINGER)
                {
                    Owner.SaveCropFrameRotateAngleForDDPanBox(frameAngle);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Frees the scan bitmap and the pen with the control.
                ClearGradual();
                framePen.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
