// Stand-in for WPF's PresentationCore assembly, which does not run here: it holds only the
// TiffCompressOption enum that VelmeBex's SaveRawClass names (WPF itself is not rebuilt).
namespace System.Windows.Media.Imaging
{
    public enum TiffCompressOption
    {
        Default,
        None,
        Ccitt3,
        Ccitt4,
        Lzw,
        Rle,
        Zip
    }
}
