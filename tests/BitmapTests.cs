/*
 * Tests Module1's bitmap helpers: initialising and byte-swapping the file and info headers,
 * converting resolution between dots per inch and pixels per metre, counting colours from the bit
 * depth, a clipped copy that skips a transparent colour, and a checked read over C stdio. Header
 * buffers are filled with 0xAA first, so any byte an initialiser leaves alone still reads 0xAA.
 * The copy test builds bitmaps on the unmanaged heap as arrays of pixel columns. The read test
 * opens its file with libc's fopen and closes it with fclose.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class BitmapTests
{
    [DllImport("libc")] internal static extern _iobuf* fopen(string path, string mode);
    [DllImport("libc")] internal static extern int fclose(_iobuf* file);

    [Fact]
    public void HeadersAreInitialisedAndASecondSwapRestoresThem()
    {
        byte* file = stackalloc byte[16];
        for (int i = 0; i < 16; i++)
            file[i] = 0xAA;
        Module1.InitFileHeader((BMFH*)file);
        // InitFileHeader must write the type bytes 0x42 0x4D and zero bytes 8 to 11, leaving every
        // other byte as it was.
        Assert.Equal(new byte[] { 0x42, 0x4D, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0xAA, 0, 0, 0, 0, 0xAA, 0xAA, 0xAA, 0xAA }, Bytes(file, 16));
        *(uint*)(file + 4) = 0x11223344;
        *(ushort*)(file + 8) = 0x0102;
        *(uint*)(file + 12) = 0x55667788;
        byte[] before = Bytes(file, 16);
        // One swap reverses each field's bytes separately: the 2-byte type, the 4-byte field at 4,
        // the 2-byte field at 8 and the 4-byte field at 12, so 0x11223344 becomes 0x44332211.
        Module1.SwapFileHeaderBytes((BMFH*)file);
        Assert.Equal(0x424D, *(ushort*)file);
        Assert.Equal(0x44332211u, *(uint*)(file + 4));
        Assert.Equal(0x0201, *(ushort*)(file + 8));
        Assert.Equal(0x88776655u, *(uint*)(file + 12));
        // Swapping is its own inverse, so a second call must give back exactly the bytes from
        // before.
        Module1.SwapFileHeaderBytes((BMFH*)file);
        Assert.Equal(before, Bytes(file, 16));

        byte* info = stackalloc byte[40];
        for (int i = 0; i < 40; i++)
            info[i] = 0xAA;
        // The info initialiser leaves offset 4 alone, sets the short at 12 to 1, and writes 0,
        // 3780, 3780, 0, 0 at offsets 16, 24, 28, 32 and 36; 3780 is also the value
        // TellVerticalDPI writes back for 96 dpi below.
        Module1.InitInfoHeader((BMIH*)info);
        Assert.Equal(0xAAAAAAAAu, *(uint*)(info + 4));
        Assert.Equal(1, *(short*)(info + 12));
        Assert.Equal(new[] { 0, 3780, 3780, 0, 0 }, new[] { *(int*)(info + 16), *(int*)(info + 24), *(int*)(info + 28), *(int*)(info + 32), *(int*)(info + 36) });
        for (int i = 0; i < 40; i++)
            info[i] = (byte)i;
        // Filling each byte with its own offset exposes the field widths: offset 0 reverses as one
        // 4-byte field, 12 and 14 as two 2-byte fields, and 16 and 36 as 4-byte fields.
        Module1.SwapInfoHeaderBytes((BMIH*)info);
        Assert.Equal(new byte[] { 3, 2, 1, 0 }, Bytes(info, 4));
        Assert.Equal(new byte[] { 13, 12, 15, 14, 19, 18, 17, 16 }, Bytes(info + 12, 8));
        Assert.Equal(new byte[] { 39, 38, 37, 36 }, Bytes(info + 36, 4));
        Module1.SwapInfoHeaderBytes((BMIH*)info);
        for (int i = 0; i < 40; i++)
            Assert.Equal(i, info[i]);
    }

    [Fact]
    public void ResolutionIsKeptAsTruncatedPixelsPerMetreAndDepth32CountsTwoTo24Colours()
    {
        BMP bitmap = new BMP();
        // Pixels per metre are stored truncated: 96 dpi is 3779.5, kept as 3779, and 72 dpi is
        // 2834.6, kept as 2834. Reading 3779 back gives 95.99, so the horizontal value reports 95
        // rather than 96.
        Module1.SetDPI(&bitmap, 96, 72);
        Assert.Equal(3779, bitmap.XPelsPerMeter);
        Assert.Equal(2834, bitmap.YPelsPerMeter);
        Assert.Equal(95, Module1.TellHorizontalDPI(&bitmap));
        // A zero vertical resolution counts as unset: TellVerticalDPI reports 96 and writes 3780
        // back into the field.
        bitmap.YPelsPerMeter = 0;
        Assert.Equal(96, Module1.TellVerticalDPI(&bitmap));
        Assert.Equal(3780, bitmap.YPelsPerMeter);

        bitmap.BitDepth = 32;
        // Depth 32 must count 2^24 colours, while depth 8 counts 2^8.
        Assert.Equal(16777216, Module1.TellNumberOfColors(&bitmap));
        bitmap.BitDepth = 8;
        Assert.Equal(256, Module1.TellNumberOfColors(&bitmap));
    }

    /// <summary>
    /// Builds a heap bitmap whose pixel at column x, row y has red x, green y and the given blue,
    /// so a copied pixel shows where it came from.
    /// </summary>
    static BMP* Bitmap(int width, int height, byte blue)
    {
        BMP* bitmap = (BMP*)Marshal.AllocHGlobal(sizeof(BMP));
        bitmap->Width = width;
        bitmap->Height = height;
        // Pixels is indexed by column first, then row.
        bitmap->Pixels = (RGBApixel**)Marshal.AllocHGlobal(width * sizeof(IntPtr));
        for (int x = 0; x < width; x++)
        {
            // One more pixel in each column, to see that nothing is written past it.
            bitmap->Pixels[x] = (RGBApixel*)Marshal.AllocHGlobal((height + 1) * sizeof(RGBApixel));
            for (int y = 0; y <= height; y++)
                bitmap->Pixels[x][y] = new RGBApixel { Red = (byte)x, Green = (byte)y, Blue = blue };
        }
        return bitmap;
    }

    [Fact]
    public void RangedCopyClampsToBothBitmapsAndSkipsTheTransparentColour()
    {
        // The source is 4×3 with blue 1, and the destination is 3×2 with blue 9.
        BMP* from = Bitmap(4, 3, 1);
        BMP* to = Bitmap(3, 2, 9);
        RGBApixel transparent = new RGBApixel { Red = 1, Green = 1, Blue = 1, Alpha = 7 };
        // Left and top below 0, right and bottom past the source, bottom and top swapped.
        Module1.RangedPixelToPixelCopyTransparent(from, -2, 9, -1, 5, to, 1, 0, &transparent);
        // The source range (x from -2 to 9, y from -1 to 5) is clamped to the source, placed at
        // destination (1,0), and clipped to the destination, so destination column x gets source
        // column x-1 for x = 1 and 2, rows 0 and 1. Destination (2,1) reads source (1,1), whose
        // red, green and blue are all 1, the transparent colour, so it keeps its own pixel even
        // though the transparent colour's alpha of 7 differs.
        for (int x = 0; x < 3; x++)
        {
            for (int y = 0; y <= 2; y++)
            {
                bool copied = x > 0 && y < 2 && !(x == 2 && y == 1);
                RGBApixel pixel = to->Pixels[x][y];
                // Copied pixels carry red x-1, green y and blue 1; all others keep red x, green y
                // and blue 9, including the extra row at y = 2.
                Assert.Equal(copied ? new[] { x - 1, y, 1 } : new[] { x, y, 9 }, new int[] { pixel.Red, pixel.Green, pixel.Blue });
            }
        }
    }

    [Fact]
    public void SafeFreadFailsOnAShortReadAndAtEndOfFile()
    {
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "ABCDE");
        _iobuf* file = fopen(path, "rb");
        sbyte* buffer = stackalloc sbyte[4];
        // Reads of three 1-byte items from the five-byte file: the first fills "ABC" and succeeds.
        // The second gets only D and E, writes them over the start of the buffer and returns
        // false, so the third byte keeps the earlier C.
        Assert.True(Module1.SafeFread(buffer, 1, 3, file));
        Assert.Equal("ABC", new string(buffer, 0, 3));
        Assert.False(Module1.SafeFread(buffer, 1, 3, file));
        Assert.Equal("DEC", new string(buffer, 0, 3));
        // Even a read of nothing fails once the end was reached.
        Assert.False(Module1.SafeFread(buffer, 1, 0, file));
        fclose(file);
    }

    /// <summary>
    /// Copies count bytes from unmanaged memory into a new array so Assert.Equal can compare them;
    /// MemoryTests uses it too.
    /// </summary>
    internal static byte[] Bytes(byte* p, int count)
    {
        byte[] bytes = new byte[count];
        Marshal.Copy((IntPtr)p, bytes, 0, count);
        return bytes;
    }
}
