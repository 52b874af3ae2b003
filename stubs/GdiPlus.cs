// Stand-in for the GDI+ flat API the helpers call: each hands on to libgdiplus, which Mono maps
// gdiplus.dll to.
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    private const string GdiPlusLibrary = "gdiplus.dll";

    [DllImport(GdiPlusLibrary)] internal static extern void* GdipAlloc(uint size);
    [DllImport(GdiPlusLibrary)] internal static extern void GdipFree(void* ptr);
    [DllImport(GdiPlusLibrary)] internal static extern Gdiplus.Status GdipCloneStringFormat(Gdiplus.GpStringFormat* format, Gdiplus.GpStringFormat** newFormat);
    [DllImport(GdiPlusLibrary)] internal static extern Gdiplus.Status GdipSaveImageToFile(Gdiplus.GpImage* image, char* filename, _GUID* clsidEncoder, Gdiplus.EncoderParameters* encoderParams);
    [DllImport(GdiPlusLibrary)] internal static extern Gdiplus.Status GdipGetImageEncodersSize(uint* numEncoders, uint* size);
    [DllImport(GdiPlusLibrary)] internal static extern Gdiplus.Status GdipGetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders);
    [DllImport(GdiPlusLibrary)] internal static extern Gdiplus.Status GdiplusStartup(System.UIntPtr* token, void* input, void* output);
    [DllImport(GdiPlusLibrary)] internal static extern void GdiplusShutdown(uint token);
}
