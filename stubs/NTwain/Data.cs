// Stand-in for the NTwain library's NTwain.Data types (TWAIN's data structures), which no
// registry here serves: only the members the program uses.
using System.Reflection;

namespace NTwain.Data
{
    public enum DataGroups
    {
        Control = 1,
        Image = 2
    }

    public enum ReturnCode
    {
        Success = 0,
        Failure = 1,
        Cancel = 3
    }

    public enum FileFormat
    {
        Tiff = 0,
        Bmp = 2
    }

    public class TWIdentity
    {
        public string ProductName { get; private set; }
        public DataGroups DataGroup { get; private set; }

        public static TWIdentity CreateFromAssembly(DataGroups supportedGroups, Assembly assembly)
        {
            // NTwain also fills manufacturer, version and protocol fields; this stub sets two.
            return new TWIdentity { ProductName = assembly != null ? assembly.GetName().Name : string.Empty, DataGroup = supportedGroups };
        }
    }

    public class TWSetupFileXfer
    {
        public string FileName { get; set; }
        public FileFormat Format { get; set; }
        public short VRefNum { get; set; }
    }

    public class TWImageInfo
    {
        public int ImageWidth { get; set; }
        public int ImageLength { get; set; }
        public float XResolution { get; set; }
        public float YResolution { get; set; }
    }
}
