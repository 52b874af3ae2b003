// Stand-in for the Windows SDK, C runtime, EasyBMP, ATL, GDI+ and C++ library types the helpers in
// Module1 name. Each is an unmanaged struct sized to the 32-bit layout the helpers read by offset;
// handles and types the helpers only pass on are opaque.
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _GUID { }
internal struct HWND__ { }
internal struct HKEY__ { }
internal struct HINSTANCE__ { }
internal struct HRSRC__ { }
internal struct HDC__ { }
[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct tagVARIANT { }
[StructLayout(LayoutKind.Sequential, Size = 24)] internal struct _RTL_CRITICAL_SECTION { }
/// <summary>C's FILE, opaque: glibc owns it.</summary>
internal struct _iobuf { }

[StructLayout(LayoutKind.Sequential, Size = 16)] internal struct BMFH { }
[StructLayout(LayoutKind.Sequential, Size = 40)] internal struct BMIH { }
internal struct RGBApixel
{
    internal byte Blue;
    internal byte Green;
    internal byte Red;
    internal byte Alpha;
}
[StructLayout(LayoutKind.Explicit, Size = 28)]
internal unsafe struct BMP
{
    [FieldOffset(0)] internal int BitDepth;
    [FieldOffset(4)] internal int Width;
    [FieldOffset(8)] internal int Height;
    /// <summary>One column of Height pixels for each x.</summary>
    [FieldOffset(12)] internal RGBApixel** Pixels;
    [FieldOffset(20)] internal int XPelsPerMeter;
    [FieldOffset(24)] internal int YPelsPerMeter;
}

namespace ATL
{
    internal struct ATLSTRINGRESOURCEIMAGE { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CAtlBaseModule { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CAtlException { }
    internal struct CAtlReleaseManagedClassFactories { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct CAtlStringMgr { }
    internal struct CAtlTransactionManager { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CComBSTR { }
    [StructLayout(LayoutKind.Sequential, Size = 24)] internal struct CComCriticalSection { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CComVariant { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CHandle { }
    [StructLayout(LayoutKind.Sequential, Size = 20)] internal struct CNilStringData { }
    [StructLayout(LayoutKind.Sequential, Size = 4)] internal struct CPreserveLastError { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CRegKey { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct CStringData { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CTraceFileAndLineInfo { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CWin32Heap { }
    internal struct IAtlStringMgr { }
    [StructLayout(LayoutKind.Sequential, Size = 44)] internal struct _ATL_WIN_MODULE70 { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct CHeapPtr { }
    /// <summary>An array of class atoms: pointer at 0, count at 4, capacity at 8.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct CSimpleArray { }

    [StructLayout(LayoutKind.Sequential, Size = 12)]
    internal struct CImage
    {
        /// <summary>The GDI+ token at 0, a critical section at 4, the image count at 28, an HRESULT at 32.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 36)] internal struct CInitGDIPlus { }
        /// <summary>Four pooled device contexts.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 32)] internal struct CDCCache { }
    }

    namespace ATLImplementationDetails
    {
        internal struct CAtlStringMgrStaticInitializer { }
        internal struct CImageStaticInitializer { }
    }
}

namespace Gdiplus
{
    internal enum Status { Ok = 0 }
    internal struct EncoderParameters { }
    internal struct GpImage { }
    internal struct GpPath { }
    internal struct GpStringFormat { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct GraphicsPath { }
    [StructLayout(LayoutKind.Sequential, Size = 12)] internal struct Image { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct StringFormat { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct Point { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct PointF { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct Size { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct SizeF { }

    /// <summary>One codec as GdipGetImageEncoders lays it out.</summary>
    internal unsafe struct ImageCodecInfo
    {
        internal _GUID Clsid;
        internal _GUID FormatID;
        internal char* CodecName, DllName, FormatDescription, FilenameExtension, MimeType;
        internal int Flags, Version, SigCount, SigSize;
        internal byte* SigPattern, SigMask;
    }
}

namespace std
{
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Compressed_pair { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Container_base12 { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Container_proxy { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Iterator_base12 { }
    internal struct _String_const_iterator { }
    internal struct _String_iterator { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct _String_val { }
    internal struct _Unused_parameter { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct _Vector_alloc { }
    internal struct _Vector_val { }
    internal struct _Wstring_const_iterator { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct _Wstring_val { }
    internal struct allocator { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct codecvt { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct codecvt_base { }
    internal struct et { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct exception_ptr { }
    /// <summary>A file stream buffer: a stream buffer, its converter at 56, put-back byte at 60, FILE at 76, saved get area at 80 and 84.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 88)]
    internal struct filebuf
    {
        internal enum _Initfl { _Newfl, _Openfl, _Closefl }
    }
    /// <summary>An input file stream: its stream buffer at 4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ifstream { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct ios { }
    /// <summary>An input stream: its stream buffer at 4.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 8)]
    internal struct istream
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct sentry { }
        /// <summary>Its stream at 0.</summary>
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct _Sentry_base { }
    }
    internal struct locale { }
    internal struct ly { }
    [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct lz { }
    internal struct mm { }
    internal struct mp { }
    internal struct ostream
    {
        [StructLayout(LayoutKind.Sequential, Size = 8)] internal struct sentry { }
    }
    /// <summary>A stream buffer: the get area's start, next and end at 4, 8 and 12, the put area's at 16, 20 and 24.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 56)] internal struct streambuf { }
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct streampos { }
    /// <summary>A narrow string: proxy at 0, text at 4 (inline below capacity 16), size at 20, capacity at 24.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct @string { }
    /// <summary>A vector of strings: proxy at 0, first at 4, last at 8, end of storage at 12.</summary>
    [StructLayout(LayoutKind.Sequential, Size = 16)] internal struct vector { }
    [StructLayout(LayoutKind.Sequential, Size = 28)] internal struct wstring { }
}
