/*
 * Writes an image that arrives as buffers of whole rows into one .raw file: a packed header, the
 * rows, a copy of the first wCheckHeight rows, and, for six recognised product names, LZW TIFF
 * tiles at 100%, 50%, 25% and 12.5% behind a table of their offsets. InitRaw must come first; it
 * creates the file, writes the header and reserves the table. Each WriteRawImage call appends rows
 * and cuts every tile whose source rows have all arrived. EndRaw writes the check rows and the
 * table and closes the file, while Dispose before EndRaw deletes it. LockRaw guards the shared
 * file position.
 */
using System;  
using System.Linq;  
using System.Text;  
using System.Runtime.InteropServices;  
using System.IO;  
using System.Drawing;  
using System.Drawing.Imaging;  
using System.Windows.Forms;  
using System.Windows.Media.Imaging;  
using System.Collections;  
  
namespace VelmeBex{  
    /// <summary>  
    /// 用于另存成Mii格式Raw檔案的類別  
    /// </summary>  
    public class SaveRawClass : IDisposable {  
        /// <summary>  
        /// 掃描模式種類  
        /// </summary>  
        public enum ProductName {  
            /// <summary>
            /// The values 0 to 5 are the ProductNameIndex values InitRaw assigns, and every product
            /// listed here gets the scale pyramid.
            /// </summary>
            ALMEDEX_PRODUCT_SW_CUBI = 0,/* ScanWizard Cubi */  
            ALMEDEX_PRODUCT_SW_DTG = 1,/* ScanWizard DTG */  
            ALMEDEX_PRODUCT_SW_BOTANY = 2,/* ScanWizard Botany */  
            ALMEDEX_PRODUCT_SW_HR = 3,/* ScanWizard HR */  
            ALMEDEX_PRODUCT_25D_MW = 4,/* 2.5D Modeling Wizare */  
            ALMEDEX_PRODUCT_SW_ONE=5,/* ScanWizard One*/  
        };  
        #region Declare Value  
        public const ushort CheckHeight = 5;  
        /// <summary>
        /// Sequential layout with Pack = 1 puts the fields back to back, so Marshal.SizeOf gives
        /// 608 bytes (4+1+1+64+2+2+4+4+4+4+4+2+256+256) and StructToArray writes exactly that block
        /// at file offset 0. InitRaw starts the rows right after this block, while every later read
        /// starts at dwHeaderSize, so the caller's dwHeaderSize has to equal 608 for rows and tiles
        /// to line up.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]  
        public struct SD_AlmedexRawImgHeader {  
            /// <summary>
            /// Byte offset of the first image row for every read-back: tile cutting, the check-row
            /// copy in EndRaw and the position of the scale section all add to it.
            /// </summary>
            public UInt32 dwHeaderSize;  
            public byte cVerMajor;  
            public byte cVerMinor;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]  
            public byte[] szCompany;  
            /// <summary>
            /// Bits per pixel. 24 together with wFormat 1 is the only case cut as RGB tiles; 16
            /// turns tiles off for listed products and, with wFormat 0, allows the 8-bit conversion
            /// for other products.
            /// </summary>
            public ushort wDepth;  
            /// <summary>
            /// A value of 1 triples the bytes per pixel in the descriptor and tile row-byte
            /// formulas; other values count one byte per pixel there.
            /// </summary>
            public ushort wFormat;  
            /// <summary>
            /// Stride of the stored rows. Row counts come from dividing written bytes by it, and
            /// tile row h is read at dwHeaderSize + row × dwRowBytes, so it must be nonzero and
            /// match what WriteMainImage stores.
            /// </summary>
            public UInt32 dwRowBytes;  
            public UInt32 dwWidth;  
            public UInt32 dwHeight;  
            public UInt32 XResolution;  
            public UInt32 YResolution;  
            /// <summary>
            /// Number of leading rows EndRaw copies again right after the image; the scale section
            /// begins after those copies.
            /// </summary>
            public ushort wCheckHeight;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]  
            public byte[] szICCProfileFilename;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]  
            public byte[] cReserved;/*預留欄位，要清成 0*/  
        }  
        /// <summary>
        /// Working copy of the caller's header. InitRaw may set wDepth to 8 and dwRowBytes to
        /// dwWidth for the 16-to-8-bit path before writing it, and every later method reads sizes
        /// from it.
        /// </summary>
        SD_AlmedexRawImgHeader RawImgHeader;//此參數在InitRaw() 中被填值  
        /// <summary>
        /// Packed like the header, each level descriptor is 296 bytes (4+2+2+7×4+2+2+256);
        /// WriteScaleInfo writes one per chosen level, finest first.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 1)]  
        public struct SD_AlmedexScaleImageInfo {  
            /// <summary>
            /// 1, 2, 4 or 8 for the 100%, 50%, 25% and 12.5% levels, the same bit that level sets
            /// in ScaleOptionNumber.
            /// </summary>
            public uint dwScaleImageIndex;  
            public ushort wDepth;  
            public ushort wFormat;  
            public UInt32 dwRowBytes;  
            public UInt32 dwWidth;  
            public UInt32 dwHeight;  
            public UInt32 XResolution;  
            public UInt32 YResolution;  
            /// <summary>
            /// Tile width in this level's own pixels: 1300, or the whole level width when the level
            /// is narrower. Example: a 3000-wide image gives 1300 at 50% (3000 ≥ 2600) but 750 at
            /// 25% (3000 &lt; 5200, so 3000 / 4).
            /// </summary>
            public UInt32 dwSliceImageWidth;  
            public UInt32 dwSliceImageHeight;  
            /// <summary>
            /// wSliceImageRowCounts is the number of tiles across, ceil(width / tile span), and
            /// wSliceImageColumnCounts the number down the height; their product is the level's
            /// slot count in the offset table.
            /// </summary>
            public ushort wSliceImageRowCounts;  
            public ushort wSliceImageColumnCounts;  
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 256)]  
            public byte[] cReserved;//預留欄位，要清成 0  
        }  
        /// <summary>
        /// Number of chosen levels, written as the first 2 bytes of the scale section.
        /// </summary>
        ushort ScaleOptionCount = 0;//縮圖數量  
        /// <summary>
        /// Bitmask of chosen levels, bit 1 = 100%, 2 = 50%, 4 = 25%, 8 = 12.5%. The switch in
        /// WriteScaleInfo only ever sets 0x0, 0x8, 0xC, 0xE or 0xF, a run of levels ending at
        /// 12.5%.
        /// </summary>
        UInt32 ScaleOptionNumber = 0;//縮圖值位元加總  
        /// <summary>
        /// Level descriptors filled by WriteScaleInfo; only those of chosen levels get values, and
        /// the tile loops read their counts.
        /// </summary>
        SD_AlmedexScaleImageInfo Scale100ImageInfo;  
        SD_AlmedexScaleImageInfo Scale50ImageInfo;  
        SD_AlmedexScaleImageInfo Scale25ImageInfo;  
        SD_AlmedexScaleImageInfo Scale12_5ImageInfo;  
        /// <summary>
        /// Edge in pixels of a full output tile at every level. A level of factor k cuts source
        /// blocks of 1300 × k pixels and shrinks them by k, so each full tile ends at 1300 × 1300:
        /// a 2600-row band halves to 1300 at 50%, and a 10400-row band shrinks by 8 to 1300 at
        /// 12.5%.
        /// </summary>
        private const UInt32 SliceImageWidth = 1300;  
        private const UInt32 SliceImageHeight = 1300;  
        /// <summary>
        /// File offset where the next main-image row goes; starts right after the header block and
        /// grows by the bytes each transfer writes.
        /// </summary>
        long CurrentMainPos = 0;//記錄Main image寫到raw位置  
        /// <summary>
        /// File offset of the offset table, right after the last level descriptor; EndRaw's
        /// WriteAllSlicePos fills it there.
        /// </summary>
        long OffsetBeginPos = 0;//記錄scale tiff小圖檔寫入偏移位置寫入Scale圖檔指標位置
        /// <summary>
        /// Though declared long, this and the three below hold a row index: the first image row of
        /// the next band to cut at that level, advanced by the band height after each band.
        /// </summary>
        long Current100Pos = 0;//記錄Scal100圖寫到raw位置  
        long Current50Pos = 0;//記錄Scal50圖寫到raw位置  
        long Current25Pos = 0;//記錄Scal25圖寫到raw位置  
        long Current12_5Pos = 0;//記錄Scal12_5圖寫到raw位置  
        /// <summary>
        /// File offset where the next length-prefixed TIFF tile is appended; starts just past the
        /// reserved offset table and moves on by 4 + TIFF length per tile, in the order tiles are
        /// made across all levels.
        /// </summary>
        long CurrentScaleImagePos = 0;//記錄下一張Scale圖寫到raw位置  
        /// <summary>
        /// Opened ReadWrite by CreateRawFile; null before InitRaw and after EndRaw, which is what
        /// makes EndRaw and Dispose skip their work.
        /// </summary>
        FileStream FileRaw;//Raw檔案變數  
        /// <summary>
        /// Number of non-null buffers written to the main image.
        /// </summary>
        uint XferCount = 0;  
        /// <summary>
        /// Total rows stored so far. Every end-of-image branch compares it with dwHeight for
        /// equality before cutting the last partial band.
        /// </summary>
        uint ActualXferLines = 0;  
        /// <summary>
        /// Rows received but not yet cut at each level. WriteRawImage adds the same count to all
        /// four; each cutter subtracts its band height per band, so leftovers carry over to the
        /// next transfer.
        /// </summary>
        uint Scale100Lines = 0;  
        uint Scale50Lines = 0;  
        uint Scale25Lines = 0;  
        uint Scale12_5Lines = 0;  
        uint Slice100ImageWidth = 0;//Slice100ImageWidth=MIN(1300,Width);  
        uint Slice100ImageHeight = 0;//Slice100ImageHeight = MIN(1300,Height);  
        /// <summary>
        /// Bytes per row of a full 1300-wide tile (1300 gray, 3900 RGB), used in the last-band
        /// width tests of the raw cutters.
        /// </summary>
        uint SliceImageRowBytes;  
        /// <summary>
        /// Bytes per row of a 100% tile, min(1300, width) rounded up to 4 bytes. Example: gray
        /// width 1001 gives 1004. The raw cutters step across each stored row in multiples of it.
        /// </summary>
        uint Slice100ImageRowBytes;  
        /// <summary>
        /// Slot k is the k-th tile of that level in row-major order, filled by InsertTiffToRaw in
        /// the order tiles are made; 0 means not yet written, since any real tile offset lies past
        /// the header.
        /// </summary>
        uint[] Offset100Pos;//紀錄每個Scale100 offset的大小，之後分塊可加速讀取  
        /// <summary>
        /// Next free slot of Offset100Pos; the other three counters do the same for the coarser
        /// arrays. A tile beyond the array size throws IndexOutOfRangeException.
        /// </summary>
        int CurrentOffset100Number = 0;//紀錄記錄offset的寫入次數  
        uint[] Offset50Pos;  
        int CurrentOffset50Number = 0;//紀錄記錄offset的寫入次數  
        uint[] Offset25Pos;  
        int CurrentOffset25Number = 0;//紀錄記錄offset的寫入次數  
        uint[] Offset12_5Pos;  
        int CurrentOffset12_5Number = 0;//紀錄記錄offset的寫入次數   
        string FileName;//檔案名稱  
        /// <summary>
        /// -1 until InitRaw matches a name; values 0 to 5 enable the scale section, the offset
        /// table and tile cutting.
        /// </summary>
        int ProductNameIndex = -1;//掃描模式索引值  
        /// <summary>
        /// Number of levels kept, counted from the coarsest: 1 keeps only 12.5%, 4 keeps all four,
        /// 0 keeps none.
        /// </summary>
        uint SelectSaveScale = 0;//縮圖比率值  
        /// <summary>
        /// Holds one entry per tile row of the 100% grid, each an ArrayList of 4-byte offsets.
        /// WriteScaleImagetoAlmedexRaw reads entry k as tile row k, so rows must be added in order
        /// from row 0.
        /// </summary>
        ArrayList ScaleOffset100List = new ArrayList();//arrayList的元素是Offset，這樣就可以直接用byte[]在File.Write()中擷取  
        /// <summary>
        /// Same per-tile-row lists for the 50% and 25% levels, feeding the 25% and 12.5% merges.
        /// </summary>
        ArrayList ScaleOffset50List = new ArrayList();//arrayList的元素是Offset，這樣就可以直接用byte[]在File.Write()中擷取  
        ArrayList ScaleOffset25List = new ArrayList();//arrayList的元素是Offset，這樣就可以直接用byte[]在File.Write()中擷取  
        ArrayList ScaleOffset12_5List = new ArrayList();//arrayList的元素是Offset，這樣就可以直接用byte[]在File.Write()中擷取  
        /// <summary>
        /// Index of the first tile row of the next pair the next-coarser level merges, advanced by
        /// 2 per merged pair.
        /// </summary>
        int CatchScaleOffset100Height = 0;  
        int CatchScaleOffset50Height = 0;  
        int CatchScaleOffset25Height = 0;  
        /// <summary>
        /// One monitor for all file access. lock is reentrant for the same thread, so the nested
        /// locks taken inside WriteSliceImage's callees do not block the call that already holds
        /// it.
        /// </summary>
        object LockRaw = new object();  
        /// <summary>
        /// Set only by InitRaw for non-listed products at wFormat 0 and 16 bits with mode 1;
        /// chooses the narrowing writer in WriteRawImage.
        /// </summary>
        bool IsConvert16bitsTo8bits = false;  
        #endregion  
        #region  Constructor Deconstructor  
        /// <summary>  
        /// 建構函數  
        /// </summary>  
        public SaveRawClass() {  
            // Construction opens nothing: WriteRawImage needs InitRaw first, and EndRaw before
            // InitRaw does nothing because FileRaw is null.
            XferCount = 0;  
            ActualXferLines = 0;  
            Scale100Lines = 0;  
            Scale50Lines = 0;  
            Scale25Lines = 0;  
            Scale12_5Lines = 0;  
        }  
        /// <summary>  
        /// 解構子  
        /// </summary>  
        ~SaveRawClass() {  
            // Dispose(false) only marks the object disposed, so finalization neither closes nor
            // deletes the file.
            Dispose(false);  
        }  
        #endregion  
        #region Public  
        /// <summary>  
        /// 初始化Raw參數的設定及檔案  
        /// </summary>  
        public void InitRaw(String productName, String path,SD_AlmedexRawImgHeader imageinfo,short mode) {  
            // Creates the file and writes the header. Exceptions are printed and passed on to the
            // caller.
            try {  
                //在InitRaw()中填寫imageinfo  
                String strIniPath=string.Empty;  
                // string.Compare here is case- and culture-sensitive. A name that matches none of
                // these leaves ProductNameIndex at -1, so no ini file is read and no scales are
                // written.
                if (string.Compare(productName, "Torviza ScanWizard Cubi (AP)") == 0) {  
                    ProductNameIndex = 0;  
                    // Application.StartupPath is the executable's folder, so each recognised name
                    // reads its own ini file from there.
                    strIniPath = System.IO.Path.Combine(Application.StartupPath, "SWCubi.ini");  
                }  
                else if (string.Compare(productName, "Torviza ScanWizard DTG (AP)") == 0) {  
                    ProductNameIndex = 1;  
                    strIniPath = System.IO.Path.Combine(Application.StartupPath, "SWDTG.ini");  
                }  
                else if (string.Compare(productName, "Torviza ScanWizard-Botany (AP)") == 0) {  
                    ProductNameIndex = 2;  
                    strIniPath = System.IO.Path.Combine(Application.StartupPath, "SWBotany.ini");  
                }  
                else if (string.Compare(productName, "Torviza ScanWizard-HR (AP)") == 0) {  
                    ProductNameIndex = 3;  
                    strIniPath = System.IO.Path.Combine(Application.StartupPath, "SWHR.ini");  
                }  
                else if (string.Compare(productName, "Torviza 2.5D Modeling Wizard") == 0) {  
                    ProductNameIndex = 4;  
                    strIniPath = System.IO.Path.Combine(Application.StartupPath, "SWModelWizard.ini");  
                }  
                else if (string.Compare(productName, "Torviza ScanWizard-One (AP)") == 0)
                {
                    ProductNameIndex = 5;
                    strIniPath = System.IO.Path.Combine(Application.StartupPath, "SWOne.ini");
                }  
                // The file is created before any header field is used, so an exception later in
                // this method leaves an open file that a later Dispose closes and deletes.
                CreateRawFile(path);  
                // Struct assignment copies the fields; the byte-array fields still refer to the
                // caller's arrays.
                RawImgHeader = imageinfo;  
                // These six values are every index InitRaw can assign, so only an unmatched name
                // (-1) takes the else branch.
                if (ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_BOTANY  
                || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_CUBI  
                || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_DTG  
                || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_HR  
                || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_25D_MW
                || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_ONE) {  
                    // GetPrivateProfileInt returns the default 3 when the file or key is missing,
                    // so such a product still gets 50%, 25% and 12.5% tiles unless the image is
                    // 16-bit.
                    SelectSaveScale = (uint)GetPrivateProfileInt("SaveData", "SelectSaveScale", 3, strIniPath);  
                    if (SelectSaveScale > 4)  
                        SelectSaveScale = 4;//設定超過用 4  
                    // Tiles hold one byte per gray sample, so 16-bit images get no scales.
                    if (RawImgHeader.wDepth == 16)
                        SelectSaveScale = 0;
                    // The header goes first at offset 0; CurrentMainPos then points right after
                    // it, 608 bytes in, where WriteMainImage puts the first row.
                    byte[] bData = StructToArray(RawImgHeader);  
                    FileRaw.Seek(0, SeekOrigin.Begin);  
                    FileRaw.Write(bData, 0, bData.Length);  
                    CurrentMainPos = FileRaw.Position;
                    // The scale section starts after the image and its check rows. Example:
                    // dwHeaderSize 608, dwRowBytes 3000, dwHeight 2000, wCheckHeight 5 gives 608 +
                    // 6,000,000 + 15,000 = 6,015,608.
                    Int32 scaleInfoPos = Convert.ToInt32(RawImgHeader.dwHeaderSize + RawImgHeader.dwRowBytes * RawImgHeader.dwHeight + RawImgHeader.dwRowBytes * Convert.ToUInt32(RawImgHeader.wCheckHeight));  
                    // Seeking there and writing extends the file past the still-empty image area,
                    // which the incoming rows fill later.
                    WriteScaleInfo(scaleInfoPos);  
                }  
                else {
                    // Only wFormat 0 at 16 bits with mode 1 is narrowed; the header then says 8
                    // bits with unpadded rows, e.g. width 1001 gives dwRowBytes 1001, so the
                    // division in WriteRawImage counts converted rows.
                    if (RawImgHeader.wFormat == 0 && RawImgHeader.wDepth == 16)
                    {
                        if (mode == 1)
                        {
                            RawImgHeader.wDepth = 8;
                            RawImgHeader.dwRowBytes = RawImgHeader.dwWidth;
                            IsConvert16bitsTo8bits = true;
                        }
                        else
                            IsConvert16bitsTo8bits = false;
                    }
                    else
                        IsConvert16bitsTo8bits = false;
                    // Products without a pyramid get only the header here; no scale section is
                    // reserved and EndRaw writes no offset table.
                    byte[] bData = StructToArray(RawImgHeader);  
                    FileRaw.Seek(0, SeekOrigin.Begin);  
                    FileRaw.Write(bData, 0, bData.Length);  
                    CurrentMainPos = FileRaw.Position;  
                }  
            }  
            catch (Exception ex) {  
                Console.WriteLine(ex.Message);  
                throw;
            }  
        }  
        /// <summary>  
        /// 建立Raw檔案，已存在的同名檔案會先刪除  
        /// </summary>  
        /// <param name="path"></param>  
        private void CreateRawFile(string path) {
            // Keeps the folder and base name and forces the .raw extension. Example: dir\scan.tif
            // becomes dir\scan.raw.
            FileName = System.IO.Path.GetDirectoryName(path) + (path.LastIndexOf("\\") == path.Length - 1 ? "" : "\\") +
                System.IO.Path.GetFileNameWithoutExtension(path) + ".raw";
            if (System.IO.File.Exists(FileName))
                System.IO.File.Delete(FileName);
            // ReadWrite access is needed because tiles are cut by reading stored rows back from
            // this same stream.
            FileRaw = new FileStream(FileName, FileMode.Create, FileAccess.ReadWrite);
        }
        /// <summary>  
        /// 計算預留Raw空間供分塊圖紀錄Offset  
        /// 不只要紀錄Offset,還要紀錄Offset為圖檔的長度,才能只要存Slice圖檔  
        /// 並且也要紀錄originalHeight，才知道最後讀圖位置要從哪裡開始讀  
        /// </summary>  
        private void WriteScaleInfo(Int32 scaleInfoPos) {
            // Everything below is written from scaleInfoPos onward in this order: 2-byte count,
            // 4-byte mask, descriptors, then the reserved offset table.
            FileRaw.Seek(scaleInfoPos, SeekOrigin.Begin);
            byte[] bData;
            //計算那幾張縮圖要存  
            long scalePosBegin = FileRaw.Position;
            // Each step up adds the next finer level to the set below it, so the chosen levels
            // always end at 12.5%.
            switch (SelectSaveScale) {  
                case 0://不存縮圖  
                    ScaleOptionCount = 0;
                    ScaleOptionNumber = 0;
                    break;  
                case 1://1:12.5  
                    ScaleOptionCount = 1;  
                    ScaleOptionNumber = 0x00000008;  
                    break;  
                case 2://1:25 and 1:12.5  
                    ScaleOptionCount = 2;  
                    ScaleOptionNumber = 0x0000000C;  
                    break;  
                case 3://1:50 and 1:25 and 1:12.5  
                    ScaleOptionCount = 3;  
                    ScaleOptionNumber = 0x0000000E;  
                    break;  
                case 4://1:100 and 1:50 and 1:25 and 1:12.5  
                    ScaleOptionCount = 4;//儲存縮圖數量  
                    ScaleOptionNumber = 0x0000000F;//該Bit有1表示有該縮圖,所以F代表 1,2,4,8都有  
                    break;  
            }  
            // BitConverter uses machine byte order: 2 bytes for the ushort count and 4 for the
            // mask, 6 bytes in all before the descriptors.
            FileRaw.Write(BitConverter.GetBytes(ScaleOptionCount), 0, 2);//這兩行的Bit數描述該縮圖Size之下，所有Slice圖的Offset總數量,  
            FileRaw.Write(BitConverter.GetBytes(ScaleOptionNumber), 0, 4);// 如此做的目的是,下次儲存Offset時只要將所有Offset數量算出來即可,不用再判讀ScaleOptionNumber的值,超關鍵  
            scalePosBegin = FileRaw.Position;
            //計算每一個ScaleImage需要幾個offset，等到寫Image時，可以解決最右及最下圖的問題  
            if (RawImgHeader.dwWidth < SliceImageWidth)
                Slice100ImageWidth = RawImgHeader.dwWidth;
            else
                Slice100ImageWidth = SliceImageWidth;
            // Tile size at 100% is min(1300, width) by min(1300, height); these two values also
            // set the cutting step for every level cut from raw rows.
            if (RawImgHeader.dwHeight < SliceImageHeight)
                Slice100ImageHeight = RawImgHeader.dwHeight;
            else
                Slice100ImageHeight = SliceImageHeight;
            // 100% descriptor: full image size, tiles across = ceil(width / tile width), tiles
            // down = ceil(height / tile height). Example: 3000 × 2000 gives 3 × 2 = 6 tiles.
            if (SelectSaveScale == 4) {//縮圖比例 1:100
                Scale100ImageInfo.dwScaleImageIndex = 1;
                Scale100ImageInfo.wDepth = RawImgHeader.wDepth;
                Scale100ImageInfo.wFormat = RawImgHeader.wFormat;
                Scale100ImageInfo.dwWidth = RawImgHeader.dwWidth;
                Scale100ImageInfo.dwHeight = RawImgHeader.dwHeight;
                Scale100ImageInfo.XResolution = RawImgHeader.XResolution;
                Scale100ImageInfo.YResolution = RawImgHeader.YResolution;
                Scale100ImageInfo.dwSliceImageWidth = Slice100ImageWidth;
                Scale100ImageInfo.dwSliceImageHeight = Slice100ImageHeight;
                // Rows round up to 4 bytes. Example: RGB width 1001 gives (3003 + 3) / 4 × 4 =
                // 3004; gray width 3000 stays 3000.
                Scale100ImageInfo.dwRowBytes = Convert.ToUInt32((((RawImgHeader.wFormat == 1 ? 3 * Scale100ImageInfo.dwWidth : Scale100ImageInfo.dwWidth) + 3) / 4) * 4);
                Scale100ImageInfo.wSliceImageRowCounts = Convert.ToUInt16(Math.Ceiling(Convert.ToDouble(RawImgHeader.dwWidth) / Convert.ToDouble(Scale100ImageInfo.dwSliceImageWidth)));
                Scale100ImageInfo.wSliceImageColumnCounts = Convert.ToUInt16(Math.Ceiling(Convert.ToDouble(RawImgHeader.dwHeight) / Convert.ToDouble(Scale100ImageInfo.dwSliceImageHeight)));
                // A fresh 256-byte array gives the reserved field its full marshalled length, all
                // zeros.
                Scale100ImageInfo.cReserved = new byte[256];
                // Descriptors go back to back after the 6-byte prefix, so the order of these
                // blocks (100, 50, 25, 12.5) is the order in the file.
                bData = StructToArray(Scale100ImageInfo);
                FileRaw.Write(bData, 0, bData.Length);
            }
            //計算每一個ScaleImage需要幾個offset，等到寫Image時，可以解決最右及最下圖的問題  
            if (SelectSaveScale == 4 || SelectSaveScale == 3) {//縮圖比例 1:50  
                // 50% descriptor: half the size, truncated, and tile counts over spans of 2 × the
                // 100% tile. Example: 3000 × 2000 gives 1500 × 1000 and ceil(3000/2600) ×
                // ceil(2000/2600) = 2 × 1 tiles.
                Scale50ImageInfo.dwScaleImageIndex = 2;
                Scale50ImageInfo.wDepth = RawImgHeader.wDepth;
                Scale50ImageInfo.wFormat = RawImgHeader.wFormat;
                Scale50ImageInfo.dwWidth = RawImgHeader.dwWidth / 2;
                Scale50ImageInfo.dwHeight = RawImgHeader.dwHeight / 2;
                Scale50ImageInfo.XResolution = RawImgHeader.XResolution;
                Scale50ImageInfo.YResolution = RawImgHeader.YResolution;
                //這裡是Merge 兩張2600 Image時，用到的值，所以= Slice100ImageWidth*2  
                if (RawImgHeader.dwWidth < (SliceImageWidth * 2))
                    Scale50ImageInfo.dwSliceImageWidth = RawImgHeader.dwWidth / 2;
                else
                    Scale50ImageInfo.dwSliceImageWidth = SliceImageWidth;
                // A level shorter than one 2600-row band gets a single tile row whose height is
                // half the image height, e.g. 2000 rows give 1000.
                if (RawImgHeader.dwHeight < (SliceImageHeight * 2))
                    Scale50ImageInfo.dwSliceImageHeight = RawImgHeader.dwHeight / 2;
                else
                    Scale50ImageInfo.dwSliceImageHeight = SliceImageHeight;
                Scale50ImageInfo.dwRowBytes = Convert.ToUInt32((((RawImgHeader.wFormat == 1 ? 3 * Scale50ImageInfo.dwWidth : Scale50ImageInfo.dwWidth) + 3) / 4) * 4);
                // Counts divide by Slice100ImageWidth × 2, so an image narrower than 1300 spans
                // twice its own width and gets a count of 1.
                Scale50ImageInfo.wSliceImageRowCounts = Convert.ToUInt16(Math.Ceiling(RawImgHeader.dwWidth / Convert.ToDouble(Slice100ImageWidth * 2)));
                Scale50ImageInfo.wSliceImageColumnCounts = Convert.ToUInt16(Math.Ceiling(RawImgHeader.dwHeight / Convert.ToDouble(Slice100ImageHeight * 2)));
                Scale50ImageInfo.cReserved = new byte[256];
                bData = StructToArray(Scale50ImageInfo);
                FileRaw.Write(bData, 0, bData.Length);
            }
            // 25% descriptor: quarter size and spans of 4 × the 100% tile. Example: 3000 × 2000
            // gives 750 × 500 in a single tile.
            if (SelectSaveScale == 4 || SelectSaveScale == 3 || SelectSaveScale == 2) {//縮圖比例 1:25  
                Scale25ImageInfo.dwScaleImageIndex = 4;
                Scale25ImageInfo.wDepth = RawImgHeader.wDepth;
                Scale25ImageInfo.wFormat = RawImgHeader.wFormat;
                Scale25ImageInfo.dwWidth = RawImgHeader.dwWidth / 4;
                Scale25ImageInfo.dwHeight = RawImgHeader.dwHeight / 4;
                Scale25ImageInfo.XResolution = RawImgHeader.XResolution;
                Scale25ImageInfo.YResolution = RawImgHeader.YResolution;
                if (RawImgHeader.dwWidth < (SliceImageWidth * 4))
                    Scale25ImageInfo.dwSliceImageWidth = RawImgHeader.dwWidth / 4;
                else
                    Scale25ImageInfo.dwSliceImageWidth = SliceImageWidth;
                if (RawImgHeader.dwHeight < (SliceImageHeight * 4))
                    Scale25ImageInfo.dwSliceImageHeight = RawImgHeader.dwHeight / 4;
                else
                    Scale25ImageInfo.dwSliceImageHeight = SliceImageHeight;
                Scale25ImageInfo.dwRowBytes = Convert.ToUInt32((((RawImgHeader.wFormat == 1 ? 3 * Scale25ImageInfo.dwWidth : Scale25ImageInfo.dwWidth) + 3) / 4) * 4);
                Scale25ImageInfo.wSliceImageRowCounts = Convert.ToUInt16(Math.Ceiling(RawImgHeader.dwWidth / Convert.ToDouble(Slice100ImageWidth * 4)));
                Scale25ImageInfo.wSliceImageColumnCounts = Convert.ToUInt16(Math.Ceiling(RawImgHeader.dwHeight / Convert.ToDouble(Slice100ImageHeight * 4)));
                Scale25ImageInfo.cReserved = new byte[256];
                bData = StructToArray(Scale25ImageInfo);
                FileRaw.Write(bData, 0, bData.Length);
            }
            // 12.5% descriptor: eighth size and spans of 8 × the 100% tile, so images up to 10400
            // pixels each way get a single 12.5% tile. Example: 3000 × 2000 gives 375 × 250.
            if (SelectSaveScale == 4 || SelectSaveScale == 3 || SelectSaveScale == 2 || SelectSaveScale == 1) {//縮圖比例 1:12.5  
                Scale12_5ImageInfo.dwScaleImageIndex = 8;
                Scale12_5ImageInfo.wDepth = RawImgHeader.wDepth;
                Scale12_5ImageInfo.wFormat = RawImgHeader.wFormat;
                Scale12_5ImageInfo.dwWidth = RawImgHeader.dwWidth / 8;
                Scale12_5ImageInfo.dwHeight = RawImgHeader.dwHeight / 8;
                Scale12_5ImageInfo.XResolution = RawImgHeader.XResolution;
                Scale12_5ImageInfo.YResolution = RawImgHeader.YResolution;
                if (RawImgHeader.dwWidth < (SliceImageWidth * 8))
                    Scale12_5ImageInfo.dwSliceImageWidth = RawImgHeader.dwWidth / 8;
                else
                    Scale12_5ImageInfo.dwSliceImageWidth = SliceImageWidth;
                if (RawImgHeader.dwHeight < (SliceImageHeight * 8))
                    Scale12_5ImageInfo.dwSliceImageHeight = RawImgHeader.dwHeight / 8;
                else
                    Scale12_5ImageInfo.dwSliceImageHeight = SliceImageHeight;
                Scale12_5ImageInfo.dwRowBytes = Convert.ToUInt32((((RawImgHeader.wFormat == 1 ? 3 * Scale12_5ImageInfo.dwWidth : Scale12_5ImageInfo.dwWidth) + 3) / 4) * 4);
                Scale12_5ImageInfo.wSliceImageRowCounts = Convert.ToUInt16(Math.Ceiling(RawImgHeader.dwWidth / Convert.ToDouble(Slice100ImageWidth * 8)));
                Scale12_5ImageInfo.wSliceImageColumnCounts = Convert.ToUInt16(Math.Ceiling(RawImgHeader.dwHeight / Convert.ToDouble(Slice100ImageHeight * 8)));
                Scale12_5ImageInfo.cReserved = new byte[256];
                bData = StructToArray(Scale12_5ImageInfo);
                FileRaw.Write(bData, 0, bData.Length);
            }
            // The offset table starts right after the last descriptor: scaleInfoPos + 6 + 296 per
            // chosen level.
            OffsetBeginPos = FileRaw.Position;
            // Room for 4 bytes per tile of each chosen level is skipped so tile data starts after
            // the table. Example: all four levels of 3000 × 2000 need 6 + 2 + 1 + 1 = 10 slots, so
            // tiles start 40 bytes past OffsetBeginPos. With level 0 it stays 0.
            if (SelectSaveScale == 4)
                CurrentScaleImagePos = OffsetBeginPos + (Scale100ImageInfo.wSliceImageRowCounts * Scale100ImageInfo.wSliceImageColumnCounts * 4) + (Scale50ImageInfo.wSliceImageRowCounts * Scale50ImageInfo.wSliceImageColumnCounts * 4) +
                    (Scale25ImageInfo.wSliceImageRowCounts * Scale25ImageInfo.wSliceImageColumnCounts * 4) + (Scale12_5ImageInfo.wSliceImageRowCounts * Scale12_5ImageInfo.wSliceImageColumnCounts * 4);
            else if (SelectSaveScale == 3)
                CurrentScaleImagePos = OffsetBeginPos + (Scale50ImageInfo.wSliceImageRowCounts * Scale50ImageInfo.wSliceImageColumnCounts * 4) +
                    (Scale25ImageInfo.wSliceImageRowCounts * Scale25ImageInfo.wSliceImageColumnCounts * 4) + (Scale12_5ImageInfo.wSliceImageRowCounts * Scale12_5ImageInfo.wSliceImageColumnCounts * 4);
            else if (SelectSaveScale == 2)
                CurrentScaleImagePos = OffsetBeginPos + (Scale25ImageInfo.wSliceImageRowCounts * Scale25ImageInfo.wSliceImageColumnCounts * 4) +
                    (Scale12_5ImageInfo.wSliceImageRowCounts * Scale12_5ImageInfo.wSliceImageColumnCounts * 4);
            else if (SelectSaveScale == 1)
                CurrentScaleImagePos = OffsetBeginPos + (Scale12_5ImageInfo.wSliceImageRowCounts * Scale12_5ImageInfo.wSliceImageColumnCounts * 4);
            //紀錄各Slice後要留的空間大小  
            if (SelectSaveScale == 4)
                Offset100Pos = new uint[Scale100ImageInfo.wSliceImageRowCounts * Scale100ImageInfo.wSliceImageColumnCounts];
            // One zeroed uint per tile slot; levels not chosen keep null arrays, and
            // WriteSliceImage runs no cutter for those levels.
            if (SelectSaveScale == 4 || SelectSaveScale == 3)
                Offset50Pos = new uint[Scale50ImageInfo.wSliceImageRowCounts * Scale50ImageInfo.wSliceImageColumnCounts];
            if (SelectSaveScale == 4 || SelectSaveScale == 3 || SelectSaveScale == 2)
                Offset25Pos = new uint[Scale25ImageInfo.wSliceImageRowCounts * Scale25ImageInfo.wSliceImageColumnCounts];
            if (SelectSaveScale == 4 || SelectSaveScale == 3 || SelectSaveScale == 2 || SelectSaveScale == 1)
                Offset12_5Pos = new uint[Scale12_5ImageInfo.wSliceImageRowCounts * Scale12_5ImageInfo.wSliceImageColumnCounts];
            //計算RowBytes  
            SliceImageRowBytes = Convert.ToUInt16(((RawImgHeader.wFormat == 1 ? SliceImageWidth * 3 : SliceImageWidth) + 3) / 4 * 4);
            // SliceImageRowBytes is for a full 1300-wide tile, Slice100ImageRowBytes for the
            // actual 100% tile width; both round up to 4 bytes, e.g. RGB 1300 gives 3900.
            Slice100ImageRowBytes = Convert.ToUInt32((((RawImgHeader.wFormat == 1 ? 3 * Slice100ImageWidth : Slice100ImageWidth) + 3) / 4) * 4);
        }  
        /// <summary>  
        /// 把Struct轉為 byte[]  
        /// 這個能把你的結構進行字節轉換輸出字節數組  
        /// </summary>  
        /// <param name="str"></param>  
        /// <returns></returns>  
        private static byte[] StructToArray(object str) {  
            // Copies the struct's marshalled form, with Pack = 1 and the ByValArray sizes, through
            // unmanaged memory into a byte array of Marshal.SizeOf bytes.
            int size = Marshal.SizeOf(str);  
            byte[] arr = new byte[size];  
            IntPtr ptr = Marshal.AllocHGlobal(size);  
            Marshal.StructureToPtr(str, ptr, true);  
            Marshal.Copy(ptr, arr, 0, size);  
            Marshal.FreeHGlobal(ptr);  
            return arr;  
        }  
        /// <summary>  
        /// 將原始資料存成tiff以及main Image  
        /// </summary>  
        /// <param name="rawBuff"></param>  
        public void WriteRawImage(byte[] rawBuff) {
            // Called once per transfer buffer of whole rows. Appends the rows to the image, then,
            // for the listed products, cuts every tile the rows received so far allow. Exceptions,
            // including DivideByZeroException when dwRowBytes is 0, are printed and passed on to
            // the caller.
            try {
                // Position before this buffer, so the row count below reflects only what this call
                // stored, after any padding was stripped.
                long mainPos = CurrentMainPos;
                //此處要加lock是因為有時候因為離開時，執行EndRaw()但還是有再傳圖卻又沒有Lock的情況發生  
                lock (LockRaw) {  
                    // Which writer runs was fixed by InitRaw; both append at CurrentMainPos and
                    // advance it.
                    if (IsConvert16bitsTo8bits)  
                        WriteMain16bitsTo8bitsImage(rawBuff);  
                    else  
                        WriteMainImage(rawBuff);  
                }  
                // The rows the image grew by, so padded rows are counted once each. Partial rows
                // are not counted. Completion checks compare this total with dwHeight for
                // equality, so the transfers must add up to exactly dwHeight rows.
                uint lines = Convert.ToUInt32((CurrentMainPos - mainPos) / RawImgHeader.dwRowBytes);
                // Updated before tile cutting, since the end-of-image branches test it in this
                // same call.
                ActualXferLines += lines;  
                // Products without a pyramid stop here: their rows are stored but no tile backlog
                // grows.
                if (ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_BOTANY  
                    || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_CUBI  
                    || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_DTG  
                    || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_HR  
                    || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_25D_MW
                    || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_ONE) {  
                    // Every level sees the same new rows; each keeps its own backlog because band
                    // heights differ (1300, 2600, 5200, 10400).
                    Scale100Lines += lines;  
                    Scale50Lines += lines;  
                    Scale25Lines += lines;  
                    Scale12_5Lines += lines;  
                    lock (LockRaw) {  
                        // Level 0, which includes every 16-bit image of a listed product, cuts no
                        // tiles.
                        if (SelectSaveScale != 0)  
                            WriteSliceImage();  
                    }  
                }  
            }  
            catch (Exception ex) {  
                Console.WriteLine(ex.Message);  
                throw;
            }  
        }  
        /// <summary>  
        /// 寫Main圖  
        /// </summary>  
        /// <param name="rawBuff"></param>  
        private void WriteMainImage(byte[] rawBuff) {  
            // A null buffer writes nothing and leaves XferCount and CurrentMainPos unchanged.
            if (rawBuff != null) {  
                int length = rawBuff.Length;  
                lock (LockRaw) {  
                    // Tile cutting and tile writing move the shared position between transfers, so
                    // each buffer first returns to the end of the stored rows.
                    FileRaw.Seek(CurrentMainPos, SeekOrigin.Begin);  
                }  
                // A length that is not a multiple of dwRowBytes is read as rows padded to a 4-byte
                // boundary: row i starts at i × nextBuffBegin, and only its first dwRowBytes bytes
                // are kept. Example: 16-bit gray at width 1001 steps by (2002 + 3) / 4 × 4 = 2004,
                // so the buffer holds its length / 2004 rows.
                if (rawBuff.Length % RawImgHeader.dwRowBytes != 0) {  
                    length = rawBuff.Length - rawBuff.Length % Convert.ToInt32(RawImgHeader.dwRowBytes);  
                    byte[] lastBuff = new byte[RawImgHeader.dwRowBytes];  
                    uint nextBuffBegin = 0;  
                    // Padded stride per format: 3 bytes per pixel for 24-bit wFormat 1, 2 for
                    // 16-bit wFormat 0, else 1, each rounded up to 4; e.g. RGB width 1001 steps by
                    // 3004.
                    if (RawImgHeader.wDepth == 24 && RawImgHeader.wFormat == 1) {  
                        nextBuffBegin = (3 * RawImgHeader.dwWidth + 3) / 4 * 4;  
                    }  
                    else if (RawImgHeader.wDepth == 16 && RawImgHeader.wFormat == 0) {  
                        nextBuffBegin = (RawImgHeader.dwWidth * 2 + 3) / 4 * 4;  
                    }  
                    else {  
                        nextBuffBegin = (RawImgHeader.dwWidth + 3) / 4 * 4;  
                    }  
                    // Rows are counted by the padded stride, so a trailing fragment shorter than
                    // one stride is dropped; each copy keeps the first dwRowBytes bytes of a
                    // padded row.
                    uint bfCount = Convert.ToUInt32(rawBuff.Length) / nextBuffBegin;  
                    for (int i = 0; i < bfCount; ++i) {  
                        Buffer.BlockCopy(rawBuff, Convert.ToInt32(i * nextBuffBegin), lastBuff, 0, lastBuff.Length);  
                        lock (LockRaw) {  
                            FileRaw.Write(lastBuff, 0, lastBuff.Length);  
                        }  
                    }  
                }  
                else {  
                    lock (LockRaw) {  
                        // A buffer that is a whole multiple of dwRowBytes is written unchanged in
                        // one call.
                        FileRaw.Write(rawBuff, 0, length);  
                    }  
                }  
                // Advances to the end of what was written; WriteRawImage derives this buffer's row
                // count from the change.
                CurrentMainPos = FileRaw.Position;  
                XferCount++;  
            }  
        }  
        /// <summary>  
        /// 寫16bits轉為8bits Main圖  
        /// </summary>  
        /// <param name="rawBuff"></param>  
        private void WriteMain16bitsTo8bitsImage(byte[] rawBuff) {
            if (rawBuff != null) {
                int length = rawBuff.Length;
                lock (LockRaw) {
                    FileRaw.Seek(CurrentMainPos, SeekOrigin.Begin);
                }
                // The buffer is narrowed to one byte per sample first, so the padding test below
                // works on the narrowed length.
                byte[] bbuff = Convert16bitsTo8bitsArray(rawBuff);
                if (bbuff.Length % RawImgHeader.dwRowBytes != 0) {
                    // Padded 16-bit stride halved to 8-bit bytes. Example: width 1001 pads to 2004
                    // bytes, narrowed to 1002, and the first dwRowBytes = 1001 of each are kept.
                    uint nextBuffBegin = (RawImgHeader.dwWidth * 2 + 3) / 4 * 4 / 2;
                    uint bfCount = Convert.ToUInt32(bbuff.Length) / nextBuffBegin;
                    byte[] lastBuff = new byte[RawImgHeader.dwRowBytes];
                    for (int i = 0; i < bfCount; ++i) {
                        Buffer.BlockCopy(bbuff, Convert.ToInt32(i * nextBuffBegin), lastBuff, 0, lastBuff.Length);
                        lock (LockRaw) {
                            FileRaw.Write(lastBuff, 0, lastBuff.Length);
                        }
                    }
                }
                else {
                    lock (LockRaw) {
                        FileRaw.Write(bbuff, 0, bbuff.Length);
                    }
                }
                CurrentMainPos = FileRaw.Position;
                XferCount++;
            }
        }  
        /// <summary>  
        /// 把原始16bits Stream轉為8bits Stream  
        /// </summary>  
        /// <param name="rawBuff"></param>  
        /// <returns></returns>  
        private static byte[] Convert16bitsTo8bitsArray(byte[] rawBuff) {
            //先轉成ushort完成後再來動作  
            ushort[] ushortBuff = new ushort[rawBuff.Length / 2];
            // Buffers must have an even length: for an odd length the ushort array is one byte
            // short of rawBuff.Length and Buffer.BlockCopy throws ArgumentException. Samples are
            // reassembled in machine byte order.
            Buffer.BlockCopy(rawBuff, 0, ushortBuff, 0, rawBuff.Length);
            byte[] convertbuff = new byte[rawBuff.Length / 2];
            // Each sample keeps its high byte, e.g. 0x1234 becomes 0x12; AsOrdered keeps the
            // output in input order despite the parallel query.
            convertbuff =
                (from i in ushortBuff.AsParallel().AsOrdered()
                 select (Byte)(i >> 8)).ToArray<Byte>();
            return convertbuff;

        }
        /// <summary>  
        /// 寫入切成obergrenze的Tiff檔，同時更新offset撞擊指標(FileRaw.Position)  
        /// 這裡的Tiff寫法可能尚有改善地方  
        /// </summary>  
        private void WriteSliceImage() {
            // Order matters: each coarser level reads tiles the finer level above wrote earlier in
            // this same call, including the final partial band.
            if (SelectSaveScale == 4) {
                WriteScale100ImagetoAlmedexRawFromRaw();
                WriteScale50ImagetoAlmedexRawFromScale100();
                WriteScale25ImagetoAlmedexRawFromScale50();
                WriteScale12_5ImagetoAlmedexRawFromScale25();
            }
            else if (SelectSaveScale == 3) {
                // Without the 100% level, the finest chosen level is cut straight from stored rows
                // and the coarser ones are merged from its tiles.
                WriteScale50ImagetoAlmedexRawFromRaw();
                WriteScale25ImagetoAlmedexRawFromScale50();
                WriteScale12_5ImagetoAlmedexRawFromScale25();
            }
            else if (SelectSaveScale == 2) {
                WriteScale25ImagetoAlmedexRawFromRaw();
                WriteScale12_5ImagetoAlmedexRawFromScale25();
            }
            else if (SelectSaveScale == 1) {
                WriteScale12_5ImagetoAlmedexRawFromRaw();
            }
        }  
        /// <summary>  
        /// 由Scale100轉換出來  
        /// </summary>  
        private void WriteScale50ImagetoAlmedexRawFromScale100() {
            //這裡的判斷較為單純，拿上面兩個判斷做參考即可  
            Image ScaleImage;
            // Images up to 2600 each way give one 50% tile, built only once every row has arrived;
            // larger images are merged band by band below.
            if (RawImgHeader.dwWidth <= SliceImageWidth * 2 && RawImgHeader.dwHeight <= SliceImageHeight * 2) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    //單變多只會有兩種case,小型只有一個Image,大型只有四個Image  
                    if (RawImgHeader.dwWidth <= SliceImageWidth && RawImgHeader.dwHeight <= SliceImageHeight) {//單一張  
                        // Offset100Pos[0] was filled by WriteScale100ImagetoAlmedexRawFromRaw
                        // earlier in this same call.
                        ScaleImage = GetImagefromAlmedexRawFilePosition(FileRaw, Offset100Pos[0]);
                        if (ScaleImage != null) {
                            ScaleImage = Resize(ScaleImage, 0.5);
                            InsertTiffToRaw(SaveImage(ScaleImage, ImageFormat.Tiff, TiffCompressOption.Lzw), 2);
                        }

                    }
                    else {//四張  
                        #region 四張  
                        #region 四張小Image  
                        // Lists every 100% tile row into ScaleOffset100List, returning at the
                        // first empty slot, then merges the group at the top-left. Example: 2000 ×
                        // 2000 has 2 × 2 tiles at 100% that become one 50% tile.
                        for (int height = CatchScaleOffset100Height, width; height < Scale100ImageInfo.wSliceImageColumnCounts; height++) {
                            ArrayList _alScale100_offset = new ArrayList();
                            for (width = 0; width < Scale100ImageInfo.wSliceImageRowCounts; width++) {
                                if (Offset100Pos[width + height * Scale100ImageInfo.wSliceImageRowCounts] == 0) {
                                    //若讀到未存Offset則中斷  
                                    return;
                                }
                                _alScale100_offset.Add(BitConverter.GetBytes(Offset100Pos[width + height * Scale100ImageInfo.wSliceImageRowCounts]));
                            }
                            ScaleOffset100List.Add(_alScale100_offset);
                        }
                        WriteScaleImagetoAlmedexRaw(CatchScaleOffset100Height, Scale100ImageInfo, ScaleOffset100List, 2);
                        #endregion
                    }
                    #endregion
                }
            }
            else {
                // Each 2600-row backlog means two more 100% tile rows exist, so rows
                // CatchScaleOffset100Height and the next are listed and merged. Example: height
                // 6000 has 5 tile rows; rows 0–1 merge at 2600 rows, rows 2–3 at 5200.
                while (Scale50Lines >= (SliceImageHeight * 2)) {
                    for (int height = CatchScaleOffset100Height, width; height < CatchScaleOffset100Height + 2; height++) {
                        // A row kept before an earlier return is not added twice, so entry k stays tile row k.
                        if (height < ScaleOffset100List.Count)
                            continue;
                        ArrayList _alScale100_offset = new ArrayList();
                        for (width = 0; width < Scale100ImageInfo.wSliceImageRowCounts; width++) {
                            // A zero slot means that 100% tile has not been written; returning
                            // leaves Scale50Lines untouched so the pair is retried on a later
                            // transfer.
                            if (Offset100Pos[width + height * Scale100ImageInfo.wSliceImageRowCounts] == 0) {//若讀到未存Offset則中斷  
                                return;
                            }
                            _alScale100_offset.Add(BitConverter.GetBytes(Offset100Pos[width + height * Scale100ImageInfo.wSliceImageRowCounts]));
                        }
                        ScaleOffset100List.Add(_alScale100_offset);
                    }
                    WriteScaleImagetoAlmedexRaw(CatchScaleOffset100Height, Scale100ImageInfo, ScaleOffset100List, 2);
                    // Reached only when the pair merged, so the backlog shrinks by one 2600-row
                    // band.
                    Scale50Lines -= SliceImageHeight * 2;
                    // The pair index stops advancing once it would pass the last tile row.
                    if (CatchScaleOffset100Height + 2 <= Scale100ImageInfo.wSliceImageColumnCounts)
                        CatchScaleOffset100Height += 2;//每2張做一次  
                }
                // After the last row, a leftover below 2600 merges the remaining tile rows.
                // Example: height 6000 leaves 800 rows, so tile row 4 is halved alone, with no
                // bottom neighbour.
                if (ActualXferLines == RawImgHeader.dwHeight && Scale50Lines > 0 && Scale50Lines < (SliceImageHeight * 2)) {
                    for (int height = CatchScaleOffset100Height, width; height < Scale100ImageInfo.wSliceImageColumnCounts; height++) {
                        ArrayList _alScale100_offset = new ArrayList();
                        for (width = 0; width < Scale100ImageInfo.wSliceImageRowCounts; width++) {
                            if (Offset100Pos[width + height * Scale100ImageInfo.wSliceImageRowCounts] == 0) {
                                return;
                            }
                            _alScale100_offset.Add(BitConverter.GetBytes(Offset100Pos[width + height * Scale100ImageInfo.wSliceImageRowCounts]));
                        }
                        ScaleOffset100List.Add(_alScale100_offset);
                    }
                    WriteScaleImagetoAlmedexRaw(CatchScaleOffset100Height, Scale100ImageInfo, ScaleOffset100List, 2);
                }
            }
        }  
        /// <summary>  
        /// 由Scale50轉換出來  
        /// </summary>  
        private void WriteScale25ImagetoAlmedexRawFromScale50() {
            Image ScaleImage;

            // Same scheme one level down: 50% tiles merged into 25% tiles, a single tile up to
            // 5200 each way, bands of 5200 source rows counted in Scale25Lines.
            if (RawImgHeader.dwWidth <= SliceImageWidth * 4 && RawImgHeader.dwHeight <= SliceImageHeight * 4) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    if (RawImgHeader.dwWidth <= SliceImageWidth * 2 && RawImgHeader.dwHeight <= SliceImageHeight * 2) {//單一張  
                        ScaleImage = GetImagefromAlmedexRawFilePosition(FileRaw, Offset50Pos[0]);
                        if (ScaleImage != null) {
                            ScaleImage = Resize(ScaleImage, 0.5);
                            InsertTiffToRaw(SaveImage(ScaleImage, ImageFormat.Tiff, TiffCompressOption.Lzw), 4);
                        }

                    }
                    else {//四張  
                        #region 四張  
                        #region 四張小Image  
                        for (int height = CatchScaleOffset50Height, width; height < Scale50ImageInfo.wSliceImageColumnCounts; height++) {
                            ArrayList _alScale50_offset = new ArrayList();
                            for (width = 0; width < Scale50ImageInfo.wSliceImageRowCounts; width++) {
                                if (Offset50Pos[width + height * Scale50ImageInfo.wSliceImageRowCounts] == 0) {
                                    //若讀到未存Offset則中斷  
                                    return;
                                }
                                _alScale50_offset.Add(
                                    BitConverter.GetBytes(Offset50Pos[width + height * Scale50ImageInfo.wSliceImageRowCounts]));
                            }
                            ScaleOffset50List.Add(_alScale50_offset);
                        }
                        WriteScaleImagetoAlmedexRaw(CatchScaleOffset50Height, Scale50ImageInfo, ScaleOffset50List, 4);
                        #endregion
                    }
                    #endregion
                }
            }
            else {
                // Two 50% tile rows cover 5200 source rows, so each 5200-row backlog merges one
                // pair.
                while (Scale25Lines >= (SliceImageHeight * 4)) {
                    for (int height = CatchScaleOffset50Height, width; height < CatchScaleOffset50Height + 2; height++) {
                        // A row kept before an earlier return is not added twice, so entry k stays tile row k.
                        if (height < ScaleOffset50List.Count)
                            continue;
                        ArrayList _alScale50_offset = new ArrayList();
                        for (width = 0; width < Scale50ImageInfo.wSliceImageRowCounts; width++) {
                            if (Offset50Pos[width + height * Scale50ImageInfo.wSliceImageRowCounts] == 0) {//若讀到未存Offset則中斷  
                                return;
                            }
                            _alScale50_offset.Add(
                                BitConverter.GetBytes(Offset50Pos[width + height * Scale50ImageInfo.wSliceImageRowCounts]));
                        }
                        ScaleOffset50List.Add(_alScale50_offset);
                    }
                    WriteScaleImagetoAlmedexRaw(CatchScaleOffset50Height, Scale50ImageInfo, ScaleOffset50List, 4);
                    Scale25Lines -= SliceImageHeight * 4;
                    if (CatchScaleOffset50Height + 2 <= Scale50ImageInfo.wSliceImageColumnCounts)
                        CatchScaleOffset50Height += 2;//每2張做一次  
                }
                if (ActualXferLines == RawImgHeader.dwHeight && Scale25Lines > 0 && Scale25Lines < (SliceImageHeight * 4)) {
                    for (int height = CatchScaleOffset50Height, width; height < Scale50ImageInfo.wSliceImageColumnCounts; height++) {
                        ArrayList _alScale50_offset = new ArrayList();
                        for (width = 0; width < Scale50ImageInfo.wSliceImageRowCounts; width++) {
                            if (Offset50Pos[width + height * Scale50ImageInfo.wSliceImageRowCounts] == 0) {
                                return;
                            }
                            _alScale50_offset.Add(
                                BitConverter.GetBytes(Offset50Pos[width + height * Scale50ImageInfo.wSliceImageRowCounts]));
                        }
                        ScaleOffset50List.Add(_alScale50_offset);
                    }
                    WriteScaleImagetoAlmedexRaw(CatchScaleOffset50Height, Scale50ImageInfo, ScaleOffset50List, 4);
                }
            }
        }  
        /// <summary>  
        /// 由Scale25轉換出來  
        /// </summary>  
        private void WriteScale12_5ImagetoAlmedexRawFromScale25() {
            Image ScaleImage;

            // Same scheme for 25% tiles into 12.5%: a single tile up to 10400 each way, bands of
            // 10400 source rows counted in Scale12_5Lines.
            if (RawImgHeader.dwWidth <= SliceImageWidth * 8 && RawImgHeader.dwHeight <= SliceImageHeight * 8) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    if (RawImgHeader.dwWidth <= SliceImageWidth * 4 && RawImgHeader.dwHeight <= SliceImageHeight * 4) {//單一張  
                        ScaleImage = GetImagefromAlmedexRawFilePosition(FileRaw, Offset25Pos[0]);
                        if (ScaleImage != null) {
                            ScaleImage = Resize(ScaleImage, 0.5);
                            InsertTiffToRaw(SaveImage(ScaleImage, ImageFormat.Tiff, TiffCompressOption.Lzw), 8);
                        }

                    }
                    else {//四張  
                        #region 四張  
                        #region 四張小Image  
                        for (int height = CatchScaleOffset25Height, width; height < Scale25ImageInfo.wSliceImageColumnCounts; height++) {
                            ArrayList _alScale25_offset = new ArrayList();
                            for (width = 0; width < Scale25ImageInfo.wSliceImageRowCounts; width++) {
                                if (Offset25Pos[width + height * Scale25ImageInfo.wSliceImageRowCounts] == 0) {
                                    //若讀到未存Offset則中斷  
                                    return;
                                }
                                _alScale25_offset.Add(
                                    BitConverter.GetBytes(Offset25Pos[width + height * Scale25ImageInfo.wSliceImageRowCounts]));
                            }
                            ScaleOffset25List.Add(_alScale25_offset);
                        }
                        WriteScaleImagetoAlmedexRaw(CatchScaleOffset25Height, Scale25ImageInfo, ScaleOffset25List, 8);
                        #endregion
                    }
                    #endregion
                }
            }
            else {
                // Two 25% tile rows cover 10400 source rows, so each 10400-row backlog merges one
                // pair.
                while (Scale12_5Lines >= (SliceImageHeight * 8)) {
                    for (int height = CatchScaleOffset25Height, width; height < CatchScaleOffset25Height + 2; height++) {
                        // A row kept before an earlier return is not added twice, so entry k stays tile row k.
                        if (height < ScaleOffset25List.Count)
                            continue;
                        ArrayList _alScale25_offset = new ArrayList();
                        for (width = 0; width < Scale25ImageInfo.wSliceImageRowCounts; width++) {
                            if (Offset25Pos[width + height * Scale25ImageInfo.wSliceImageRowCounts] == 0) {//若讀到未存Offset則中斷  
                                return;
                            }
                            _alScale25_offset.Add(
                                BitConverter.GetBytes(
                                    Offset25Pos[width + height * Scale25ImageInfo.wSliceImageRowCounts]));
                        }
                        ScaleOffset25List.Add(_alScale25_offset);
                    }
                    WriteScaleImagetoAlmedexRaw(CatchScaleOffset25Height, Scale25ImageInfo, ScaleOffset25List, 8);
                    Scale12_5Lines -= SliceImageHeight * 8;
                    if (CatchScaleOffset25Height + 2 <= Scale25ImageInfo.wSliceImageColumnCounts)
                        CatchScaleOffset25Height += 2;//每2張做一次  
                }
                //最後一次，可能會發生寫不到len=1300的情況，這樣會有兩種可能，第一種是超過1次以上的話寫法，第二種是只有一次的情況，會endXfer會造成的  
                if (ActualXferLines == RawImgHeader.dwHeight && Scale12_5Lines > 0 && Scale12_5Lines < (SliceImageHeight * 8)) {
                    for (int height = CatchScaleOffset25Height, width; height < Scale25ImageInfo.wSliceImageColumnCounts; height++) {
                        ArrayList _alScale25_offset = new ArrayList();
                        for (width = 0; width < Scale25ImageInfo.wSliceImageRowCounts; width++) {
                            if (Offset25Pos[width + height * Scale25ImageInfo.wSliceImageRowCounts] == 0) {
                                return;
                            }
                            _alScale25_offset.Add(
                                BitConverter.GetBytes(
                                    Offset25Pos[width + height * Scale25ImageInfo.wSliceImageRowCounts]));
                        }
                        ScaleOffset25List.Add(_alScale25_offset);
                    }
                    WriteScaleImagetoAlmedexRaw(CatchScaleOffset25Height, Scale25ImageInfo, ScaleOffset25List, 8);
                }
            }
        }  
        /// <summary>  
        /// 由原始圖切割出來  
        /// </summary>  
        private void WriteScale100ImagetoAlmedexRawFromRaw() {
            // An image that fits one 1300 tile is cut only after every row arrived; it is read as
            // one block of Slice100ImageRowBytes × height bytes, so stored rows must have that
            // stride.
            if (RawImgHeader.dwWidth <= SliceImageWidth && RawImgHeader.dwHeight <= SliceImageHeight) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    int len = Convert.ToInt32(Slice100ImageRowBytes);
                    int width = Convert.ToInt32(Slice100ImageWidth);
                    int height = Convert.ToInt32(Slice100ImageHeight);
                    byte[] lastBuff = new byte[len * height];
                    lock (LockRaw) {
                        FileRaw.Seek(RawImgHeader.dwHeaderSize, SeekOrigin.Begin);
                        FileRaw.Read(lastBuff, 0, Convert.ToInt32(len * height));
                    }
                    InsertTiffToRaw(SaveTiff(lastBuff, 1, width, height), 1);
                }
            }
            else {
                // Every whole band of 1300 source rows received so far is cut, one after another.
                // The rest stay counted in Scale100Lines for the next call.
                while (Scale100Lines >= SliceImageHeight) {
                    // saveLen walks across the row in bytes and saveWidthLen in pixels, one tile
                    // per step.
                    int saveLen = 0;
                    int saveWidthLen = 0;
                    #region Scale and Merge  
                    do {
                        // The last tile of a row takes whatever bytes remain. Example: gray width
                        // 3000 steps 0, 1300, 2600, and at 2600 only 400 bytes remain, giving a
                        // 400-wide third tile.
                        if (RawImgHeader.dwRowBytes - saveLen < Slice100ImageRowBytes) {
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen);
                            int height = Convert.ToInt32(Slice100ImageHeight);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                lock (LockRaw) {
                                    // Row h of the band sits at dwHeaderSize + (Current100Pos + h)
                                    // × dwRowBytes, plus saveLen for the tile's column. Example:
                                    // second band, h = 0, second tile of 3000-byte rows: 608 +
                                    // 1300 × 3000 + 1300 = 3,901,908.
                                    FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current100Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                    FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                }
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 1, width, height), 1);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes);
                            int width = Convert.ToInt32(Slice100ImageWidth);
                            int height = Convert.ToInt32(Slice100ImageHeight);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                lock (LockRaw) {
                                    FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current100Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                    FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                }
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 1, width, height), 1);
                        }
                        saveLen += Convert.ToInt32(Slice100ImageRowBytes);
                        saveWidthLen += Convert.ToInt32(Slice100ImageWidth);
                    } while (saveLen < RawImgHeader.dwRowBytes);
                    #endregion
                    // The next band starts 1300 rows lower, and the backlog shrinks by the same
                    // amount.
                    Current100Pos += SliceImageHeight;
                    Scale100Lines -= SliceImageHeight;
                }
                //最後一次，可能會發生寫不到len=1300的情況，這樣會有兩種可能，第一種是超過1次以上的話寫法，第二種是只有一次的情況，會endXfer會造成的  
                //特別注意最後的若Height沒滿1300的話，rowBytes也是要修正讀取及錄寫大小的  
                if (ActualXferLines == RawImgHeader.dwHeight && Scale100Lines > 0 && Scale100Lines < SliceImageHeight) {
                    //判斷剛好剩一個的情況  
                    //最後一塊Image特別發生height = 200的情形；而且最後的Width必須再判斷  
                    //這些都會造成Raw Data讀到資料不足而new 不到byte[]而當機的情形  
                    int saveLen1 = 0;
                    // The final band uses the leftover row count as tile height. Example: height
                    // 2000 leaves 700 rows, so the bottom tile row is 700 high.
                    int saveWidthLen1 = 0;
                    #region Scale and Merge  
                    do {
                        // This test uses SliceImageRowBytes, the full 1300-pixel row size, which
                        // equals Slice100ImageRowBytes whenever the image is at least 1300 wide.
                        if (RawImgHeader.dwRowBytes - saveLen1 < SliceImageRowBytes) {
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen1);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen1);
                            int height = Convert.ToInt32(Scale100Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                lock (LockRaw) {
                                    FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current100Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                    FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                }
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 1, width, height), 1);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes);//850
                            int width = Convert.ToInt32(Slice100ImageWidth);//1000
                            int height = Convert.ToInt32(Scale100Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                lock (LockRaw) {
                                    FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current100Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                    FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                }
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 1, width, height), 1);
                        }
                        saveLen1 += Convert.ToInt32(Slice100ImageRowBytes);
                        saveWidthLen1 += Convert.ToInt32(Slice100ImageWidth);//1000  
                    } while (saveLen1 < RawImgHeader.dwRowBytes);
                    #endregion
                }
            }
        }
        /// <summary>  
        /// 由原始圖切割出來  
        /// </summary>  
        private void WriteScale50ImagetoAlmedexRawFromRaw() {
            // With 50% as the finest level, source blocks are 2600 × 2600 and SaveTiff halves
            // them; an image up to 2600 each way is read whole once complete and becomes one tile.
            if (RawImgHeader.dwWidth <= SliceImageWidth * 2 && RawImgHeader.dwHeight <= SliceImageHeight * 2) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    int len = Convert.ToInt32(RawImgHeader.dwRowBytes);
                    int width = Convert.ToInt32(RawImgHeader.dwWidth);
                    int height = Convert.ToInt32(RawImgHeader.dwHeight);
                    byte[] lastBuff = new byte[len * height];
                    FileRaw.Seek(RawImgHeader.dwHeaderSize, SeekOrigin.Begin);
                    FileRaw.Read(lastBuff, 0, Convert.ToInt32(len * height));
                    InsertTiffToRaw(SaveTiff(lastBuff, 2, width, height), 2);
                }
            }
            else {
                // Bands are 2600 rows, stepped across in chunks of 2 × Slice100ImageRowBytes.
                // Example: gray width 6000 gives chunks of 2600, 2600 and 800, which halve to
                // 1300, 1300 and 400 wide.
                while (Scale50Lines >= SliceImageHeight * 2) {
                    int saveLen = 0;
                    int saveWidthLen = 0;
                    #region Scale and Merge  
                    do {
                        if (RawImgHeader.dwRowBytes - saveLen < (Slice100ImageRowBytes * 2)) {//表示 (4400 + 4300 = 8700 < 9000)  
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen);
                            int height = Convert.ToInt32(Slice100ImageHeight * 2);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current50Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 2, width, height), 2);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes * 2);
                            int width = Convert.ToInt32(Slice100ImageWidth * 2);
                            int height = Convert.ToInt32(Slice100ImageHeight * 2);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current50Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 2, width, height), 2);
                        }
                        saveLen += Convert.ToInt32(Slice100ImageRowBytes * 2);
                        saveWidthLen += Convert.ToInt32(Slice100ImageWidth * 2);
                    } while (saveLen < RawImgHeader.dwRowBytes);
                    #endregion
                    // The next 50% band starts 2600 rows lower.
                    Current50Pos += SliceImageHeight * 2;
                    Scale50Lines -= SliceImageHeight * 2;
                }
                //最後一次，可能會發生寫不到len=1300的情況，這樣會有兩種可能，第一種是超過1次以上的話寫法，第二種是只有一次的情況，會endXfer會造成的  
                //特別注意最後的若Height沒滿1300的話，rowBytes也是要修正讀取及錄寫大小的  
                if (ActualXferLines == RawImgHeader.dwHeight && Scale50Lines > 0 && Scale50Lines < SliceImageHeight * 2) {
                    //判斷剛好剩一個的情況  
                    //最後一塊Image特別發生height = 200的情形；而且最後的Width必須再判斷  
                    //這些都會造成Raw Data讀到資料不足而new 不到byte[]而當機的情形  
                    int saveLen1 = 0;
                    // Leftover rows below 2600 form the last band once all rows are stored; the
                    // width test here uses SliceImageRowBytes × 2.
                    int saveWidthLen1 = 0;
                    #region Scale and Merge  
                    do {
                        if (RawImgHeader.dwRowBytes - saveLen1 < SliceImageRowBytes * 2) {
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen1);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen1);
                            int height = Convert.ToInt32(Scale50Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current50Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 2, width, height), 2);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes * 2);//850
                            int width = Convert.ToInt32(Slice100ImageWidth * 2);//1000
                            int height = Convert.ToInt32(Scale50Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current50Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 2, width, height), 2);
                        }
                        saveLen1 += Convert.ToInt32(Slice100ImageRowBytes * 2);
                        saveWidthLen1 += Convert.ToInt32(Slice100ImageWidth * 2);
                    } while (saveLen1 < RawImgHeader.dwRowBytes);
                    #endregion
                }
            }
        }
        /// <summary>  
        /// 由原始圖切割出來  
        /// </summary>  
        private void WriteScale25ImagetoAlmedexRawFromRaw() {
            // 25% from raw rows: blocks of 5200 × 5200 reduced to a quarter; an image up to 5200
            // each way becomes one tile once complete.
            if (RawImgHeader.dwWidth <= SliceImageWidth * 4 && RawImgHeader.dwHeight <= SliceImageHeight * 4) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    int len = Convert.ToInt32(RawImgHeader.dwRowBytes);
                    int width = Convert.ToInt32(RawImgHeader.dwWidth);
                    int height = Convert.ToInt32(RawImgHeader.dwHeight);
                    byte[] lastBuff = new byte[len * height];
                    FileRaw.Seek(RawImgHeader.dwHeaderSize, SeekOrigin.Begin);
                    FileRaw.Read(lastBuff, 0, Convert.ToInt32(len * height));
                    InsertTiffToRaw(SaveTiff(lastBuff, 4, width, height), 4);
                }
            }
            else {
                // Each 5200-row backlog cuts one band across the row in chunks of 4 ×
                // Slice100ImageRowBytes.
                while (Scale25Lines >= SliceImageHeight * 4) {
                    int saveLen = 0;
                    int saveWidthLen = 0;
                    #region Scale and Merge  
                    do {
                        if (RawImgHeader.dwRowBytes - saveLen < (Slice100ImageRowBytes * 4)) {//表示 (4400 + 4300 = 8700 < 9000)  
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen);
                            int height = Convert.ToInt32(Slice100ImageHeight * 4);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current25Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 4, width, height), 4);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes * 4);
                            int width = Convert.ToInt32(Slice100ImageWidth * 4);
                            int height = Convert.ToInt32(Slice100ImageHeight * 4);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current25Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 4, width, height), 4);
                        }
                        saveLen += Convert.ToInt32(Slice100ImageRowBytes * 4);
                        saveWidthLen += Convert.ToInt32(Slice100ImageWidth * 4);
                    } while (saveLen < RawImgHeader.dwRowBytes);
                    #endregion
                    Current25Pos += SliceImageHeight * 4;
                    Scale25Lines -= SliceImageHeight * 4;
                }

                //最後一次，可能會發生寫不到len=1300的情況，這樣會有兩種可能，第一種是超過1次以上的話寫法，第二種是只有一次的情況，會endXfer會造成的  
                //特別注意最後的若Height沒滿1300的話，rowBytes也是要修正讀取及錄寫大小的  
                if (ActualXferLines == RawImgHeader.dwHeight && Scale25Lines > 0 && Scale25Lines < SliceImageHeight * 4) {
                    //判斷剛好剩一個的情況  
                    //最後一塊Image特別發生height = 200的情形；而且最後的Width必須再判斷  
                    //這些都會造成Raw Data讀到資料不足而new 不到byte[]而當機的情形  
                    int saveLen1 = 0;
                    // Final band of fewer than 5200 rows, cut once every row is stored.
                    int saveWidthLen1 = 0;
                    #region Scale and Merge  
                    do {
                        if (RawImgHeader.dwRowBytes - saveLen1 < SliceImageRowBytes * 4) {
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen1);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen1);
                            int height = Convert.ToInt32(Scale25Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current25Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 4, width, height), 4);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes * 4);//850
                            int width = Convert.ToInt32(Slice100ImageWidth * 4);//1000
                            int height = Convert.ToInt32(Scale25Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current25Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 4, width, height), 4);
                        }
                        saveLen1 += Convert.ToInt32(Slice100ImageRowBytes * 4);
                        saveWidthLen1 += Convert.ToInt32(Slice100ImageWidth * 4);
                    } while (saveLen1 < RawImgHeader.dwRowBytes);
                    #endregion
                }
            }
        }
        /// <summary>  
        /// 由原始圖切割出來  
        /// </summary>  
        private void WriteScale12_5ImagetoAlmedexRawFromRaw() {
            // 12.5% from raw rows: blocks of 10400 × 10400 reduced to an eighth; an image up to
            // 10400 each way becomes one tile once complete.
            if (RawImgHeader.dwWidth <= SliceImageWidth * 8 && RawImgHeader.dwHeight <= SliceImageHeight * 8) {
                if (ActualXferLines == RawImgHeader.dwHeight) {
                    int len = Convert.ToInt32(RawImgHeader.dwRowBytes);
                    int width = Convert.ToInt32(RawImgHeader.dwWidth);
                    int height = Convert.ToInt32(RawImgHeader.dwHeight);
                    byte[] lastBuff = new byte[len * height];
                    FileRaw.Seek(RawImgHeader.dwHeaderSize, SeekOrigin.Begin);
                    FileRaw.Read(lastBuff, 0, Convert.ToInt32(len * height));
                    InsertTiffToRaw(SaveTiff(lastBuff, 8, width, height), 8);
                }
            }
            else {
                // Each 10400-row backlog cuts one band in chunks of 8 × Slice100ImageRowBytes;
                // SaveTiff shrinks each by 0.125, so a full chunk ends 1300 wide.
                while (Scale12_5Lines >= SliceImageHeight * 8) {
                    int saveLen = 0;
                    int saveWidthLen = 0;
                    #region Scale and Merge  
                    do {
                        if (RawImgHeader.dwRowBytes - saveLen < (Slice100ImageRowBytes * 8)) {//表示 (4400 + 4300 = 8700 < 9000)  
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen);
                            int height = Convert.ToInt32(Slice100ImageHeight * 8);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current12_5Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 8, width, height), 8);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes * 8);
                            int width = Convert.ToInt32(Slice100ImageWidth * 8);
                            int height = Convert.ToInt32(Slice100ImageHeight * 8);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen + Current12_5Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 8, width, height), 8);
                        }
                        saveLen += Convert.ToInt32(Slice100ImageRowBytes * 8);
                        saveWidthLen += Convert.ToInt32(Slice100ImageWidth * 8);
                    } while (saveLen < RawImgHeader.dwRowBytes);
                    #endregion
                    Current12_5Pos += SliceImageHeight * 8;
                    Scale12_5Lines -= SliceImageHeight * 8;
                }

                //最後一次，可能會發生寫不到len=1300的情況，這樣會有兩種可能，第一種是超過1次以上的話寫法，第二種是只有一次的情況，會endXfer會造成的  
                //特別注意最後的若Height沒滿1300的話，rowBytes也是要修正讀取及錄寫大小的  
                if (ActualXferLines == RawImgHeader.dwHeight && Scale12_5Lines > 0 && Scale12_5Lines < SliceImageHeight * 8) {
                    //判斷剛好剩一個的情況  
                    //最後一塊Image特別發生height = 200的情形；而且最後的Width必須再判斷  
                    //這些都會造成Raw Data讀到資料不足而new 不到byte[]而當機的情形  
                    int saveLen1 = 0;
                    // Final band of fewer than 10400 rows, cut once every row is stored.
                    int saveWidthLen1 = 0;
                    #region Scale and Merge  
                    do {
                        if (RawImgHeader.dwRowBytes - saveLen1 < SliceImageRowBytes * 8) {
                            int len = Convert.ToInt32(RawImgHeader.dwRowBytes - saveLen1);
                            int width = Convert.ToInt32(RawImgHeader.dwWidth - saveWidthLen1);
                            int height = Convert.ToInt32(Scale12_5Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current12_5Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, len);
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 8, width, height), 8);
                        }
                        else {
                            int len = Convert.ToInt32(Slice100ImageRowBytes * 8);//850
                            int width = Convert.ToInt32(Slice100ImageWidth * 8);//1000
                            int height = Convert.ToInt32(Scale12_5Lines);
                            int fcount = 0;
                            byte[] lastBuff = new byte[len * height];
                            byte[] dataBuff = new byte[len];
                            for (int h = 0; h < height; h++) {
                                FileRaw.Seek(RawImgHeader.dwHeaderSize + h * RawImgHeader.dwRowBytes + saveLen1 + Current12_5Pos * RawImgHeader.dwRowBytes, SeekOrigin.Begin);
                                FileRaw.Read(dataBuff, 0, Convert.ToInt32(len));
                                Buffer.BlockCopy(dataBuff, 0, lastBuff, fcount, Convert.ToInt32(len));
                                fcount += Convert.ToInt32(len);
                            }
                            InsertTiffToRaw(SaveTiff(lastBuff, 8, width, height), 8);
                        }
                        saveLen1 += Convert.ToInt32(Slice100ImageRowBytes * 8);
                        saveWidthLen1 += Convert.ToInt32(Slice100ImageWidth * 8);
                    } while (saveLen1 < RawImgHeader.dwRowBytes);
                    #endregion
                }
            }
        }
        /// <summary>  
        /// 由原始圖切出小張圖後，存到Raw檔FileRaw.Position位置  
        /// </summary>  
        /// <param name="catchScaleOffsetHeight"></param>  
        /// <param name="ScaleImageInfo"></param>  
        /// <param name="_alScale_offset"></param>  
        /// <param name="scaleType"></param>  
        private void WriteScaleImagetoAlmedexRaw(int catchScaleOffsetHeight, SD_AlmedexScaleImageInfo ScaleImageInfo, ArrayList _alScale_offset, uint scaleType) {
            // Builds one coarser tile per pair of columns in tile rows catchScaleOffsetHeight and
            // the one below, reading each source tile back from the file by its offset.
            Image image_tl, image_tr, image_bl, image_br;
            image_tl = image_tr = image_bl = image_br = null;
            uint first_image_pos, second_image_pos, three_image_pos, four_image_pos;
            lock (LockRaw) {
                // Steps two tile columns at a time. Example: 3 tiles across give groups at columns
                // 0–1 and 2, so two coarser tiles per row pair, matching ceil(3000 / 2600) = 2.
                for (int columnCount = 0; columnCount < ScaleImageInfo.wSliceImageRowCounts; columnCount += 2) {
                    image_br = image_bl = image_tr = image_tl = null;
                    // Offsets are kept in the list as 4-byte arrays; BitConverter rebuilds the
                    // uint.
                    first_image_pos = BitConverter.ToUInt32((byte[])((System.Collections.ArrayList)_alScale_offset[catchScaleOffsetHeight])[columnCount], 0);
                    image_tl = GetImagefromAlmedexRawFilePosition(FileRaw, first_image_pos);
                    // Right and bottom neighbours are read only when they exist, so a last odd
                    // column or row yields a narrower or shorter tile.
                    if (columnCount + 1 < ScaleImageInfo.wSliceImageRowCounts) {
                        second_image_pos = BitConverter.ToUInt32((byte[])((System.Collections.ArrayList)_alScale_offset[catchScaleOffsetHeight])[columnCount + 1], 0);
                        image_tr = GetImagefromAlmedexRawFilePosition(FileRaw, second_image_pos);
                    }
                    if (catchScaleOffsetHeight + 1 < ScaleImageInfo.wSliceImageColumnCounts) {
                        three_image_pos = BitConverter.ToUInt32((byte[])((System.Collections.ArrayList)_alScale_offset[catchScaleOffsetHeight + 1])[columnCount], 0);
                        image_bl = GetImagefromAlmedexRawFilePosition(FileRaw, three_image_pos);
                    }
                    if (catchScaleOffsetHeight + 1 < ScaleImageInfo.wSliceImageColumnCounts && columnCount + 1 < ScaleImageInfo.wSliceImageRowCounts) {
                        four_image_pos = BitConverter.ToUInt32((byte[])((System.Collections.ArrayList)_alScale_offset[catchScaleOffsetHeight + 1])[columnCount + 1], 0);
                        image_br = GetImagefromAlmedexRawFilePosition(FileRaw, four_image_pos);
                    }
                    // Each piece is halved before joining, so four full 1300 tiles become 650 each
                    // and join to 1300 × 1300.
                    if (image_tl != null)
                        image_tl = Resize(image_tl, 0.5);
                    if (image_tr != null)
                        image_tr = Resize(image_tr, 0.5);
                    if (image_bl != null)
                        image_bl = Resize(image_bl, 0.5);
                    if (image_br != null)
                        image_br = Resize(image_br, 0.5);
                    // The top pair and the bottom pair are joined side by side, then the two
                    // strips stacked; a missing piece leaves its neighbour on its own.
                    if (image_tl != null && image_tr != null)
                        image_tl = HorizontalMergeImages(image_tl, image_tr);
                    if (image_bl != null && image_br != null)
                        image_bl = HorizontalMergeImages(image_bl, image_br);
                    if (image_tl != null && image_bl != null)
                        image_tl = VerticalMergeImages(image_tl, image_bl);
                    String newfilename = System.IO.Path.GetDirectoryName(FileName) + (FileName.LastIndexOf("\\") == FileName.Length - 1 ? "" : "\\") +
                        System.IO.Path.GetFileNameWithoutExtension(FileName) + string.Format(
                        "{0}_Merge_{1}_{2}.tif", scaleType,
                        CurrentMainPos, columnCount);
                    // Merged tiles go out as LZW TIFFs recorded in scaleType's offset array, left
                    // to right within the row pair.
                    if (image_tl != null)
                        InsertTiffToRaw(SaveImage(image_tl, ImageFormat.Tiff, TiffCompressOption.Lzw), scaleType);
                }
            }
        }  
        /// <summary>  
        /// 使用fileRaw，根據Position讀取Raw檔案中的資料，回傳為Image  
        /// </summary>  
        /// <param name="rawfile"></param>  
        /// <param name="offset"></param>  
        /// <returns></returns>  
        private Image GetImagefromAlmedexRawFilePosition(FileStream rawfile, uint offset) {
            // Reads one tile written by InsertTiffToRaw: a 4-byte length in machine byte order,
            // then that many TIFF bytes, decoded to an Image. Offset 0 means the slot was never
            // filled and gives null.
            int ret;
            uint len;
            byte[] dataCounts;
            lock (LockRaw) {
                if (offset == 0) {
                    return null;
                }
                ret = 0;
                len = 0;
                dataCounts = new byte[4];
                rawfile.Seek(offset, SeekOrigin.Begin);
                ret = rawfile.Read(dataCounts, 0, dataCounts.Length);
                len = BitConverter.ToUInt32(dataCounts, 0);
                dataCounts = new byte[len];
                ret = rawfile.Read(dataCounts, 0, dataCounts.Length);
                return ByteArrayToImage(dataCounts);
            }
        }  
        /// <summary>  
        /// Byte轉換為Bitmap Image  
        /// </summary>  
        /// <param name="byteArrayIn"></param>  
        /// <returns></returns>  
        private static Image ByteArrayToImage(byte[] byteArrayIn) {
            // GDI+ needs the stream alive for the image's lifetime, so the MemoryStream is left
            // undisposed.
            MemoryStream ms = new MemoryStream(byteArrayIn);
            return Image.FromStream(ms);
        }  
        /// <summary>  
        /// 合併圖片  
        /// </summary>  
        /// <param name="leftImage"></param>  
        /// <param name="rightImage"></param>  
        /// <returns></returns>  
        private static Image HorizontalMergeImages(Image leftImage, Image rightImage) {
            // Puts the right image after the left one's width on a canvas as tall as the taller
            // image; the area below a shorter image is left unpainted.
            Image returnImage = null;
            int width = 0;
            int height = 0;
            width = leftImage.Width + rightImage.Width;
            if (leftImage.Height >= rightImage.Height)
                height = leftImage.Height;
            else
                height = rightImage.Height;
            Bitmap bitmap = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(bitmap);
            g.DrawImage(leftImage, 0, 0);
            g.DrawImage(rightImage, leftImage.Width, 0);
            returnImage = bitmap;
            g.Dispose();
            return returnImage;
        }  
        /// <summary>  
        /// 合併圖片  
        /// </summary>  
        /// <param name="topImage"></param>  
        /// <param name="bottomImage"></param>  
        /// <returns></returns>  
        private static Image VerticalMergeImages(Image topImage, Image bottomImage) {
            // Stacks the bottom image below the top one on a canvas as wide as the wider image.
            Image returnImage = null;
            int width = 0;
            int height = 0;
            height = topImage.Height + bottomImage.Height;
            if (topImage.Width >= bottomImage.Width)
                width = topImage.Width;
            else
                width = bottomImage.Width;
            Bitmap bitmap = new Bitmap(width, height);
            Graphics g = Graphics.FromImage(bitmap);
            g.DrawImage(topImage, 0, 0);
            g.DrawImage(bottomImage, 0, topImage.Height);
            returnImage = bitmap;
            g.Dispose();
            return returnImage;
        }  
        /// <summary>  
        /// 縮小圖的Scale圖  
        /// </summary>  
        /// <param name="srcImage"></param>  
        /// <param name="scaleFactor"></param>  
        /// <returns></returns>  
        private static Image Resize(Image srcImage, double scaleFactor) {
            // Sizes truncate: 1300 x 0.5 = 650, and 401 x 0.5 = 200, but never below one pixel.
            int tw = Math.Max(1, (Int32)(srcImage.Width * scaleFactor));
            int th = Math.Max(1, (Int32)(srcImage.Height * scaleFactor));
            // new Bitmap(w, h) is 32bpp ARGB, so every resized or merged tile is stored in that
            // format rather than the 8-bit indexed or 24-bit source format.
            Bitmap output = new Bitmap(tw, th);
            using (Graphics g = Graphics.FromImage(output)) {
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(srcImage, new Rectangle(0, 0, tw, th));
            }
            return output;
        }  
        /// <summary>  
        /// 存圖  
        /// </summary>  
        /// <param name="img">Image物件</param>  
        /// <param name="format">圖像格式</param>  
        /// <param name="compression">壓縮比</param>  
        private static MemoryStream SaveImage(Image img, ImageFormat format, TiffCompressOption compression) {
            //設定編碼參數  
            var info = GetEncoder(format);//編碼資訊  
            // Encodes img into a MemoryStream with one compression parameter; LZW, CCITT3, CCITT4
            // and RLE map to GDI+ values and any other option keeps CompressionNone. The returned
            // stream sits at its end, which InsertTiffToRaw does not mind because it uses ToArray.
            var encoderParameters = new EncoderParameters(1);//EncoderParameters類描述了用來設定影象編碼器引數的引數集。  
            var encoder = System.Drawing.Imaging.Encoder.Compression;//Encoder類提供了用來獲取在Image.Save方法和Image.SaveAdd方法中使用的EncoderParameter物件的引數值的EncoderParameter。  
            var encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionNone);//編碼引數  
            switch (compression) {
                case TiffCompressOption.Lzw:
                    encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionLZW);
                    break;
                case TiffCompressOption.Ccitt3:
                    encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionCCITT3);
                    break;
                case TiffCompressOption.Ccitt4:
                    encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionCCITT4);
                    break;
                case TiffCompressOption.Rle:
                    encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionRle);
                    break;
            }
            encoderParameters.Param[0] = encoderParameter;
            MemoryStream ms = new MemoryStream();
            //儲存影象  
            img.Save(ms, info, encoderParameters);//有其他過載方法支援GIF格式對圖片。  
            return ms;
        }  
        /// <summary>  
        /// 由圖像格式獲取編碼資訊  
        /// </summary>  
        /// <param name="format"></param>  
        /// <returns></returns>  
        private static ImageCodecInfo GetEncoder(ImageFormat format) {
            //由圖像格式獲取編碼資訊  
            var encoders = ImageCodecInfo.GetImageEncoders();  
            // Returns the first installed encoder whose format GUID matches, or null when none
            // does.
            foreach (var encoder in encoders) {
                if (encoder.FormatID == format.Guid)
                    return encoder;
            }
            return null;
        }  
        /// <summary>  
        /// 將圖片寫成LZW壓縮的Tiff，回傳存有Tiff內容的MemoryStream  
        /// </summary>  
        /// <param name="fileBuff">原始檔案記憶體位置</param>  
        /// <param name="scalePercent">縮小比率(1,2,4,8)</param>  
        /// <param name="oriWidth">原始檔寬度</param>  
        /// <param name="oriHeight">原始檔高度</param>  
        /// <returns></returns>  
        private MemoryStream SaveTiff(byte[] fileBuff, ulong scalePercent, int oriWidth, int oriHeight) {
            // Turns a block of stored rows into an LZW TIFF in memory, at full size for
            // scalePercent 1 or shrunk by 1/2, 1/4 or 1/8. fileBuff must hold oriHeight rows
            // packed at exactly oriWidth bytes (gray) or 3 × oriWidth (RGB), since both copy loops
            // step by the width.
            double x_ratio = 0;
            Bitmap bm;
            MemoryStream ms = new MemoryStream();
            // Only 24-bit wFormat 1 is RGB; every other header, 16-bit included, is copied as one
            // byte per pixel gray.
            bool isFullColor = RawImgHeader.wFormat == 1 && RawImgHeader.wDepth == 24;
            if (isFullColor)
                bm = new Bitmap(oriWidth, oriHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            else
                bm = new Bitmap(oriWidth, oriHeight, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            // Any scalePercent other than 1, 2, 4 or 8 keeps ratio 1 but still goes through the
            // redraw below.
            switch (scalePercent) {
                case 2:
                    x_ratio = 0.5;
                    break;
                case 4:
                    x_ratio = 0.25;
                    break;
                case 8:
                    x_ratio = 0.125;
                    break;
                default:
                    x_ratio = 1;
                    break;
            }
            BitmapData bmData = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadWrite, bm.PixelFormat);
            IntPtr Scan0 = bmData.Scan0;
            // The header resolution is copied onto the bitmap, and again onto the shrunk one.
            bm.SetResolution((float)RawImgHeader.XResolution, (float)RawImgHeader.YResolution);
            if (isFullColor) {
                //RGB轉為Bitmap的BGR順序  
                byte[] pixelValues = new byte[bm.Height * bmData.Stride];
                for (int row = 0; row < bm.Height; ++row) {
                    for (int col = 0; col < bm.Width; ++col) {
                        int pos = 3 * col;
                        // The source offset uses width × 3 per row, the destination the bitmap
                        // stride; R and B trade places because GDI+ stores 24-bit pixels as BGR.
                        int src = row * bmData.Width * 3 + pos;
                        int dst = row * bmData.Stride + pos;
                        pixelValues[dst + 2] = fileBuff[src];
                        pixelValues[dst + 1] = fileBuff[src + 1];
                        pixelValues[dst] = fileBuff[src + 2];
                    }
                }
                Marshal.Copy(pixelValues, 0, bmData.Scan0, bmData.Height * bmData.Stride);
            }
            else {
                //灰階Pallete  
                bm.Palette = SetGrayPalette(bm.Palette);
                int bfCount = 0;
                byte[] rowBuff = new byte[bmData.Stride];
                for (int row = 0; row < bmData.Height; ++row) {
                    // Width bytes go into rowBuff, whose bytes past Width are never written and so
                    // stay zero, then a whole Stride is copied to the bitmap row.
                    Array.Copy(fileBuff, bfCount, rowBuff, 0, bmData.Width);
                    Marshal.Copy(rowBuff, 0, Scan0, bmData.Stride);
                    bfCount += bmData.Width;
                    Scan0 = IntPtr.Add(Scan0, bmData.Stride);
                }
            }
            bm.UnlockBits(bmData);
            ImageCodecInfo tiffCodec = null;
            // The loop keeps the last TIFF encoder found; without one tiffCodec stays null.
            foreach (ImageCodecInfo codec in ImageCodecInfo.GetImageEncoders()) {
                if (codec.FormatID == ImageFormat.Tiff.Guid)
                    tiffCodec = codec;
            }
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Compression, (long)EncoderValue.CompressionLZW);
            // The shrunk size truncates but never drops below one pixel. Example: a 400 × 700
            // chunk at 2 gives 200 × 350.
            if (scalePercent != 1) {
                //縮小後再存  
                int width = Math.Max(1, (int)(bm.Width * x_ratio));
                int height = Math.Max(1, (int)(bm.Height * x_ratio));
                // Drawing into new Bitmap(width, height) gives scaled tiles a 32bpp ARGB TIFF,
                // while 100% tiles keep the 8-bit indexed or 24-bit format.
                using (Bitmap output = new Bitmap(width, height)) {
                    using (Graphics g = Graphics.FromImage(output)) {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        g.DrawImage(bm, new Rectangle(0, 0, width, height));
                        output.SetResolution((float)RawImgHeader.XResolution, (float)RawImgHeader.YResolution);
                        output.Save(ms, tiffCodec, encoderParameters);
                    }
                }
                bm.Dispose();
            }
            else {
                bm.Save(ms, tiffCodec, encoderParameters);
                bm.Dispose();
            }
            return ms;
        }
        /// <summary>  
        /// 在TiffImage中，一定要有Grayscale的Pallote  
        /// </summary>  
        /// <param name="plt"></param>  
        /// <returns></returns>  
        private static ColorPalette SetGrayPalette(ColorPalette plt) {
            //用來設定灰階的Pallete  
            for (int i = plt.Entries.Length - 1; i >= 0; i--) {
                // Entry i becomes gray (i, i, i), so an 8-bit value shows as its own gray level;
                // the caller assigns the result back to bm.Palette because GDI+ hands out a copy
                // of the palette.
                plt.Entries[i] = Color.FromArgb(i, i, i);
            }
            return plt;
        }  
        /// <summary>  
        /// 將新切割出來的tiff寫進Main Raw中的Scale區塊等待回寫到原始檔(FileRaw)  
        /// </summary>  
        /// <param name="ms"></param>  
        /// <param name="scalePercent"></param>  
        private void InsertTiffToRaw(MemoryStream ms, ulong scalePercent) {
            // Records the tile's offset in the next slot for its level, then writes a 4-byte
            // length and the TIFF bytes at CurrentScaleImagePos and moves that position past them.
            // Slots fill in arrival order, which the cutters keep row-major.
            lock (LockRaw) {
                switch (scalePercent) {
                    case 1:
                        // Convert.ToUInt32 throws OverflowException once the position passes
                        // uint.MaxValue, so tile offsets must stay below 4 GiB.
                        Offset100Pos[CurrentOffset100Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset100Number;
                        break;
                    case 2:
                        Offset50Pos[CurrentOffset50Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset50Number;
                        break;
                    case 4:
                        Offset25Pos[CurrentOffset25Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset25Number;
                        break;
                    case 8:
                        Offset12_5Pos[CurrentOffset12_5Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset12_5Number;
                        break;
                }
                uint len = Convert.ToUInt32(ms.Length);
                long cur = CurrentScaleImagePos;
                // Row reads between tiles move the shared position, so it is reset whenever it
                // differs.
                if (FileRaw.Position != CurrentScaleImagePos)
                    FileRaw.Seek(CurrentScaleImagePos, SeekOrigin.Begin);
                // The length prefix is what GetImagefromAlmedexRawFilePosition reads first.
                // Example: a 12,000-byte TIFF takes 12,004 bytes and moves CurrentScaleImagePos by
                // that much.
                FileRaw.Write(BitConverter.GetBytes(len), 0, 4);
                FileRaw.Write(ms.ToArray(), 0, (int)ms.Length);
                //算出下一次指標位置  
                CurrentScaleImagePos = FileRaw.Position;//因為這次寫完FileRaw.Position的位置已經在下次要寫Tiff的起始了  
            }
        }  
        /// <summary>  
        /// 將記錄Offset的Array寫進Raw中  
        /// </summary>  
        private void WriteAllSlicePos() {
            // Writes each chosen level's slots back to back at OffsetBeginPos in the order 100,
            // 50, 25, 12.5, matching the space WriteScaleInfo reserved; slots never filled stay 0.
            FileRaw.Seek(OffsetBeginPos, SeekOrigin.Begin);
            if (SelectSaveScale == 4) {
                for (int _i = 0; _i < Scale100ImageInfo.wSliceImageRowCounts * Scale100ImageInfo.wSliceImageColumnCounts; _i++) {
                    FileRaw.Write(BitConverter.GetBytes(Offset100Pos[_i]), 0, 4);
                }
            }
            if (SelectSaveScale == 4 || SelectSaveScale == 3) {
                for (int _i = 0; _i < Scale50ImageInfo.wSliceImageRowCounts * Scale50ImageInfo.wSliceImageColumnCounts; _i++) {
                    FileRaw.Write(BitConverter.GetBytes(Offset50Pos[_i]), 0, 4);
                }
            }
            if (SelectSaveScale == 4 || SelectSaveScale == 3 || SelectSaveScale == 2) {
                for (int _i = 0; _i < Scale25ImageInfo.wSliceImageRowCounts * Scale25ImageInfo.wSliceImageColumnCounts; _i++) {
                    FileRaw.Write(BitConverter.GetBytes(Offset25Pos[_i]), 0, 4);
                }
            }
            if (SelectSaveScale == 4 || SelectSaveScale == 3 || SelectSaveScale == 2 || SelectSaveScale == 1) {
                for (int _i = 0; _i < Scale12_5ImageInfo.wSliceImageRowCounts * Scale12_5ImageInfo.wSliceImageColumnCounts; _i++) {
                    FileRaw.Write(BitConverter.GetBytes(Offset12_5Pos[_i]), 0, 4);
                }
            }
        }  
        /// <summary>  
        /// 結束寫Raw，並複製Header檔案填於Header檔位置  
        /// </summary>  
        public void EndRaw() {
            // Errors are printed and not passed on, unlike InitRaw and WriteRawImage; if one
            // occurs before Close, FileRaw stays set and a later Dispose deletes the file.
            try {
                // WriteRawImage shares the file position, so the end waits for a transfer that is
                // still writing.
                lock (LockRaw) {
                    if (FileRaw != null) {
                        long pos = FileRaw.Position;
                        // Copies the first wCheckHeight rows, e.g. dwRowBytes 3000 and 5 rows give
                        // 15,000 bytes, read from dwHeaderSize and written right after the last
                        // image row.
                        Int32 len = Convert.ToInt32(RawImgHeader.dwRowBytes) * Convert.ToInt32(RawImgHeader.wCheckHeight);
                        byte[] checkHeader = new byte[len];
                        FileRaw.Seek(RawImgHeader.dwHeaderSize, SeekOrigin.Begin);
                        FileRaw.Read(checkHeader, 0, checkHeader.Length);
                        FileRaw.Seek(RawImgHeader.dwHeaderSize + RawImgHeader.dwRowBytes * RawImgHeader.dwHeight, SeekOrigin.Begin);
                        FileRaw.Write(checkHeader, 0, len);
                        pos = FileRaw.Position;
                        //存整個Array on Raw  
                        if (ProductNameIndex == (int)ProductName.ALMEDEX_PRODUCT_SW_BOTANY  
                            || ProductNameIndex == (int)ProductName.ALMEDEX_PRODUCT_SW_CUBI  
                            || ProductNameIndex == (int)ProductName.ALMEDEX_PRODUCT_SW_DTG  
                            || ProductNameIndex == (int)ProductName.ALMEDEX_PRODUCT_SW_HR
                        || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_25D_MW
                        || ProductNameIndex == (int)SaveRawClass.ProductName.ALMEDEX_PRODUCT_SW_ONE){  
                            // Offsets are written only now because tiles keep filling slots until
                            // the last transfer.
                            WriteAllSlicePos();  
                        }  
                        // Closing and clearing FileRaw keeps the finished file from deletion by
                        // Dispose and makes a second EndRaw do nothing.
                        FileRaw.Close();  
                        FileRaw = null;  
                    }  
                }
            }  
            catch (Exception ex) {  
                Console.WriteLine(ex.Message);  
            }  
        }  
        #endregion  
        #region Private  
        #region 使用於Tiff的呼叫，但因TiffImage存成圖檔會使C語言行號顛倒，所以暫時不用  
        /// <summary>  
        /// 將圖片寫成Tiff  
        /// </summary>  
        /// <param name="fileName">所要存成檔名的名稱</param>  
        /// <param name="fileBuff">原始檔案記憶體位置</param>  
        /// <param name="scalePercent">縮小比率(1,2,4,8)</param>  
        /// <param name="oriWidth">原始檔寬度</param>  
        /// <param name="oriHeight">原始檔高度</param>  
        private void SaveTiff(string fileName, byte[] fileBuff, uint scalePercent, int oriWidth, int oriHeight) {
            // save bitmap  
            double x_ratio = 0;
            // Saves a block of stored rows as an LZW TIFF file at fileName, with the same gray or
            // RGB copy and 1/2, 1/4 or 1/8 shrink as the MemoryStream overload.
            Bitmap bm;
            if (RawImgHeader.wFormat == 1 && RawImgHeader.wDepth == 24) {
                bm = new Bitmap((int)oriWidth, (int)oriHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            }
            else {
                bm = new Bitmap((int)oriWidth, (int)oriHeight, System.Drawing.Imaging.PixelFormat.Format8bppIndexed);
            }
            switch (scalePercent) {
                case 1:
                    x_ratio = 1;
                    break;
                case 2:
                    x_ratio = 0.5;
                    break;
                case 4:
                    x_ratio = 0.25;
                    break;
                case 8:
                    x_ratio = 0.125;
                    break;
                default:
                    x_ratio = 1;
                    break;
            }
            BitmapData bmData = bm.LockBits(
                    new Rectangle(0, 0, bm.Width, bm.Height),
                    ImageLockMode.ReadWrite,
                    bm.PixelFormat);
            System.IntPtr Scan0 = bmData.Scan0;
            bm.SetResolution((float)RawImgHeader.XResolution, (float)RawImgHeader.YResolution);
            if (RawImgHeader.wFormat == 1 && RawImgHeader.wDepth == 24) {
                byte[] pixelValues = new byte[bm.Height * bmData.Stride];
                int pos = 0;
                for (int i = 0; i < bm.Height; ++i) {
                    for (int j = 0; j < bm.Width; ++j) {
                        pos = 3 * j;
                        pixelValues[i * bmData.Stride + pos + 2] = fileBuff[i * bmData.Width * 3 + pos];//B  
                        pixelValues[i * bmData.Stride + pos + 1] = fileBuff[i * bmData.Width * 3 + pos + 1];//G  
                        pixelValues[i * bmData.Stride + pos] = fileBuff[i * bmData.Width * 3 + pos + 2];//R  
                    }
                }
                Marshal.Copy(pixelValues, 0, bmData.Scan0, bmData.Height * bmData.Stride);
            }
            else {
                //set pallette gray  
                bm.Palette = SetGrayPalette(bm.Palette);
                int bfCount = 0;
                byte[] lastBuff = new byte[bmData.Stride];
                for (int i = 0; i < bmData.Height; ++i) {
                    Array.Copy(fileBuff, bfCount, lastBuff, 0, bmData.Width);
                    Marshal.Copy(lastBuff, 0, Scan0, bmData.Stride);
                    bfCount += bmData.Width;
                    // Advances the bitmap row pointer one stride per row through 64-bit
                    // arithmetic.
                    Scan0 = (IntPtr)((Int64)Scan0 + (Int64)bmData.Stride);
                }
            }
            bm.UnlockBits(bmData);
            //存tiff檔  
            //Define an ImageCodecInfo object which we will pass as an argument in the Save method  
            ImageCodecInfo info = null;
            //Create an ImageCodecInfo of type TIFF  
            ImageCodecInfo[] codec = ImageCodecInfo.GetImageEncoders();
            foreach (ImageCodecInfo ice in codec) {
                if (ice.FormatID == ImageFormat.Tiff.Guid) {
                    info = ice;
                }
            }
            EncoderParameters encoderParameters = new EncoderParameters(1);
            EncoderParameter encoderParameter;
            System.Drawing.Imaging.Encoder encoder = System.Drawing.Imaging.Encoder.Compression;
            //encoderParameter establishes settings of the compression in the TIFF storage format.  
            encoderParameter = new EncoderParameter(encoder, (Int32)EncoderValue.CompressionLZW);
            encoderParameters.Param[0] = encoderParameter;
            //decrease the percent of the original  
            if (scalePercent != 1) {
                //縮小  
                int width = (int)(bm.Width * x_ratio);//5200 / 4  
                // Sizes truncate with no lower bound; a result of 0 makes the Bitmap constructor
                // throw ArgumentException.
                int height = (int)(bm.Height * x_ratio);
                using (Bitmap output = new Bitmap(width, height)) {
                    using (Graphics g = Graphics.FromImage(output)) {
                        g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
                        g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                        g.DrawImage(bm, new Rectangle(0, 0, width, height));
                        output.SetResolution((float)RawImgHeader.XResolution, (float)RawImgHeader.YResolution);
                        //存檔  
                        output.Save(fileName, info, encoderParameters);
                    }
                }
                bm.Dispose();
            }
            else {
                bm.Save(fileName, info, encoderParameters);
                bm.Dispose();
            }
        }  
        /// <summary>  
        /// 將新切割出來的tiff寫進Main Raw中的Scale區塊等待回寫到原始檔(FileRaw)  
        /// </summary>  
        /// <param name="fileName"></param>  
        /// <param name="scalePercent"></param>  
        private void InsertTiffToRaw(string fileName, uint scalePercent) {
            // Same slot bookkeeping as the stream overload, but the tile bytes come from a file
            // that is deleted after being copied in.
            lock (LockRaw) {
                switch (scalePercent) {
                    case 1:
                        Offset100Pos[CurrentOffset100Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset100Number;
                        break;
                    case 2:
                        Offset50Pos[CurrentOffset50Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset50Number;
                        break;
                    case 4:
                        Offset25Pos[CurrentOffset25Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset25Number;
                        break;
                    case 8:
                        Offset12_5Pos[CurrentOffset12_5Number] = Convert.ToUInt32(CurrentScaleImagePos);
                        ++CurrentOffset12_5Number;
                        break;
                }
                System.IO.FileStream frs;
                // FileMode.Open throws if the file is missing, after the slot counter has already
                // advanced.
                frs = new System.IO.FileStream(fileName, FileMode.Open);
                UInt32 len = Convert.ToUInt32(frs.Length);
                long cur = CurrentScaleImagePos;
                FileRaw.Seek(CurrentScaleImagePos, SeekOrigin.Begin);
                FileRaw.Write(BitConverter.GetBytes(len), 0, 4);
                byte[] buff = new byte[frs.Length];
                int rd = frs.Read(buff, 0, (int)frs.Length);
                frs.Close();
                FileRaw.Write(buff, 0, rd);
                //算出下一次指標位置  
                CurrentScaleImagePos = FileRaw.Position;//因為這次寫完FileRaw.Position的位置已經在下次要寫Tiff的起始了  
                if (System.IO.File.Exists(fileName))
                    System.IO.File.Delete(fileName);
            }
        }  
        #endregion  
        /// <summary>  
        /// 存JPEG圖, 這裡由於存效能不好，所以改成Tiff壓縮格式  
        /// </summary>  
        /// <param name="img">Image物件</param>  
        /// <param name="format">圖像格式</param>  
        /// <param name="compression">壓縮比</param>  
        private void SaveImage(Image img, ImageFormat format, TiffCompressOption compression, string filename) {
            // Saves img to a file with the chosen compression under the same lock as file writes;
            // the option mapping matches the stream SaveImage.
            lock (LockRaw) {
                //設定編碼參數  
                var info = GetEncoder(format);//編碼資訊  
                var encoderParameters = new EncoderParameters(1);//EncoderParameters類描述了用來設定影象編碼器引數的引數集。  
                var encoder = System.Drawing.Imaging.Encoder.Compression;//Encoder類提供了用來獲取在Image.Save方法和Image.SaveAdd方法中使用的EncoderParameter物件的引數值的EncoderParameter。  
                var encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionNone);//編碼引數  
                switch (compression) {
                    case TiffCompressOption.Lzw:
                        encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionLZW);
                        break;
                    case TiffCompressOption.Ccitt3:
                        encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionCCITT3);
                        break;
                    case TiffCompressOption.Ccitt4:
                        encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionCCITT4);
                        break;
                    case TiffCompressOption.Rle:
                        encoderParameter = new EncoderParameter(encoder, (int)EncoderValue.CompressionRle);
                        break;
                }
                encoderParameters.Param[0] = encoderParameter;
                //儲存影象  
                img.Save(filename, info, encoderParameters);//有其他過載方法支援GIF格式對圖片。  
            }
        }  
        #endregion  
        #region IDisposable Members  
        /// <summary>  
        /// 清除資源  
        /// </summary>  
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);   // 防止DISPOSE執行兩次  
        }  
        /// <summary>  
        /// 清除資源  
        /// </summary>  
        /// <param name="disposing"></param>  
        protected virtual void Dispose(bool disposing) {
            // Calls after the first do nothing.
            if (!this.disposed) {
                if (disposing) {
                    // Closes the stream and deletes the file only while FileRaw is still set;
                    // after EndRaw it is null, so the finished file stays.
                    if (FileRaw != null) {
                        FileRaw.Close();
                        if (System.IO.File.Exists(FileName))
                            System.IO.File.Delete(FileName);
                    }
                }
            }
            // The flag is set on the finalizer path too, where nothing is released.
            this.disposed = true;
        }  

        private bool disposed = false;
        #endregion
        /// <summary>
        /// Win32 call that reads an integer from an ini file section, returning def when the key or
        /// file is absent.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileInt")]
        public static extern int GetPrivateProfileInt(
	      string section,
	      string key,
	      int def,
	      string filePath
	      );
    }  
} 
