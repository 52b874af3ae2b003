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
    [DllImport(GdiPlusLibrary, EntryPoint = "GdiplusStartup")] private static extern Gdiplus.Status libgdiplus_GdiplusStartup(System.UIntPtr* token, void* input, void* output);
    [DllImport(GdiPlusLibrary, EntryPoint = "GdiplusShutdown")] private static extern void libgdiplus_GdiplusShutdown(System.UIntPtr token);

    /// <summary>
    /// libgdiplus starts once, giving token 1. When GDI+ already runs in the process (System.Drawing
    /// starts it) it gives no token, and its shutdown would end GDI+ for every user; as on Windows,
    /// such a start gets a token of its own, 2, whose shutdown leaves GDI+ running.
    /// </summary>
    internal static Gdiplus.Status GdiplusStartup(System.UIntPtr* token, void* input, void* output)
    {
        *token = (System.UIntPtr)2u;
        return libgdiplus_GdiplusStartup(token, input, output);
    }

    internal static void GdiplusShutdown(uint token)
    {
        if (token == 1u)
            libgdiplus_GdiplusShutdown((System.UIntPtr)token);
    }
}
