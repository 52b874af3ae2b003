/*
 * Tests Module1's GDI+ image wrappers. It starts GDI+, finds the PNG encoder by its MIME type in
 * the encoder list, and wraps a bitmap made directly through gdiplus.dll in a hand-laid Image
 * object. It then saves that image as PNG and checks that a failed save is stored in the object's
 * status field. A second test checks how row pitch is rounded.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class GdiPlusTests
{
    [DllImport("gdiplus.dll")] static extern Gdiplus.Status GdipCreateBitmapFromScan0(int width, int height, int stride, int format, IntPtr scan0, out IntPtr bitmap);
    [DllImport("gdiplus.dll")] static extern Gdiplus.Status GdipDisposeImage(IntPtr image);

    [Fact]
    public void ImageSaveWritesAPngWithTheEncoderFoundInTheList()
    {
        Assert.True(Module1.ImageInitGdiPlus());
        uint count, size;
        Assert.Equal(Gdiplus.Status.Ok, Module1.GetImageEncodersSize(&count, &size));
        // The buffer is sized by the reported byte size, which covers the codec array together
        // with the data its entries point to.
        var codecs = (Gdiplus.ImageCodecInfo*)Marshal.AllocHGlobal((int)size);
        Assert.Equal(Gdiplus.Status.Ok, Module1.GetImageEncoders(count, size, codecs));
        int png = 0;
        // The search has no upper bound, so a PNG encoder must be present in the list.
        while (new string(codecs[png].MimeType) != "image/png")
            png++;

        IntPtr bitmap;
        Assert.Equal(Gdiplus.Status.Ok, GdipCreateBitmapFromScan0(3, 2, 0, 0x26200A, IntPtr.Zero, out bitmap));
        // 16 bytes hold the Image object; the status of its last call is read at offset 8.
        byte* image = stackalloc byte[16];
        Module1.ImageSetNativeImage((Gdiplus.Image*)image, (Gdiplus.GpImage*)bitmap);
        string path = Path.GetTempFileName();
        fixed (char* name = path)
            Assert.Equal(Gdiplus.Status.Ok, Module1.ImageSave((Gdiplus.Image*)image, name, &codecs[png].Clsid, null));
        byte[] file = File.ReadAllBytes(path);
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { file[0], file[1], file[2], file[3] });
        // In a PNG, byte 19 is the low byte of the big-endian IHDR width, which must be 3.
        Assert.Equal(3, file[19]);

        // This path uses the temp file as if it were a folder, so the save must fail.
        fixed (char* name = Path.Combine(path, "no-folder.png"))
        {
            Gdiplus.Status failed = Module1.ImageSave((Gdiplus.Image*)image, name, &codecs[png].Clsid, null);
            Assert.NotEqual(Gdiplus.Status.Ok, failed);
            Assert.Equal(failed, *(Gdiplus.Status*)(image + 8));
        }
        GdipDisposeImage(bitmap);
    }

    [Fact]
    public void PitchRoundsRowsUpToWholeWords()
    {
        // The pitch is width times bits, rounded up to whole 32-bit words, in bytes: 3×24 = 72
        // bits becomes 96, so 12; 1 bit becomes 32, so 4; 8×32 = 256 bits, so 32.
        Assert.Equal(12, Module1.ComputePitch(3, 24));
        Assert.Equal(4, Module1.ComputePitch(1, 1));
        Assert.Equal(32, Module1.ComputePitch(8, 32));
    }
}
