/*
 * Drives Module1's ATL helpers through raw pointers into stack memory, laying each object out by
 * hand at fixed byte offsets. The tests cover copying a BSTR that holds embedded NULs, copying a
 * VARIANT and the error value left behind when a type is refused, moving a registry key wrapper,
 * the size check in WinModuleTerm, and the reference count of the GDI+ start-up helper. Each test
 * reads its results back through the same offsets it wrote.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class AtlTests
{
    [Fact]
    public void BstrCopyKeepsEmbeddedNulls()
    {
        // Six bytes make the three UTF-16 units 'a', NUL and 'b', so the byte length 6 carries an
        // inner NUL that a length found by scanning would cut short.
        sbyte* text = stackalloc sbyte[] { (sbyte)'a', 0, 0, 0, (sbyte)'b', 0 };
        char* source = Module1.SysAllocStringByteLen(text, 6);
        char* copy = null;
        // The addresses of the pointer variables are passed, so each char* slot is treated as the
        // wrapper object itself.
        Module1.ComBstrCopy((ATL.CComBSTR*)&copy, (ATL.CComBSTR*)&source);
        Assert.True(copy != source);
        Assert.Equal(6u, Module1.SysStringByteLen(copy));
        Assert.Equal("a\0b", new string(copy, 0, 3));
        // A null source must make the destination null too, replacing the earlier copy.
        source = null;
        Module1.ComBstrCopy((ATL.CComBSTR*)&copy, (ATL.CComBSTR*)&source);
        Assert.True(copy == null);
    }

    [Fact]
    public void VariantCopyCopiesAStringAndMarksARefusedType()
    {
        // 32 bytes are enough for a VARIANT on both 32- and 64-bit; the type tag is the first
        // short and the payload sits at offset 8.
        byte* source = stackalloc byte[32];
        byte* copy = stackalloc byte[32];
        Marshal.GetNativeVariantForObject("fish", (IntPtr)source);
        Module1.ComVariantCopy((ATL.CComVariant*)copy, (ATL.CComVariant*)source);
        // The copy must carry the tag the marshaller wrote for the string, and its payload pointer
        // must differ from the source's, so the string was duplicated and not shared.
        Assert.Equal(8, *(short*)copy);
        Assert.True(*(IntPtr*)(copy + 8) != *(IntPtr*)(source + 8));
        Assert.Equal("fish", Marshal.GetObjectForNativeVariant((IntPtr)copy));

        *(short*)source = 0x48;
        // Once the source's tag is changed, the copy must throw, yet still leave the destination
        // tagged 10 with the thrown exception's HRESULT as its value.
        var thrown = Assert.ThrowsAny<Exception>(() => Module1.ComVariantCopy((ATL.CComVariant*)copy, (ATL.CComVariant*)source));
        Assert.Equal(10, *(short*)copy);
        Assert.Equal(thrown.HResult, *(int*)(copy + 8));
    }

    [Fact]
    public void RegKeyMoveLeavesTheSourceEmpty()
    {
        // The write to byte 4 below puts 0x100 over the upper half of the first long, so the ints
        // at offsets 0, 4 and 8 read 0x1234, 0x100 and 0x5678.
        long* key = stackalloc long[] { 0x1234, 0x5678 };
        *(uint*)((byte*)key + 4) = 0x100u;
        long* moved = stackalloc long[] { -1, -1 };
        // The destination starts as all ones, so every field the move writes is visible; the
        // source must end up all zero.
        Module1.RegKeyMove((ATL.CRegKey*)moved, (ATL.CRegKey*)key);
        Assert.Equal(new long[] { 0, 0 }, new[] { key[0], key[1] });
        Assert.Equal(new[] { 0x1234, 0x100, 0x5678 }, new[] { *(int*)moved, *((int*)moved + 1), *((int*)moved + 2) });
    }

    [Fact]
    public void WinModuleTermTakesSize0And44Only()
    {
        // A null module is refused, and only size fields of 0 or 44 are accepted; a refused size
        // is left as it was.
        Assert.Equal(unchecked((int)0x80070057), Module1.WinModuleTerm(null, null));
        byte* module = stackalloc byte[48];
        Assert.Equal(0, Module1.WinModuleTerm((ATL._ATL_WIN_MODULE70*)module, null));
        *(uint*)module = 40u;
        Assert.Equal(unchecked((int)0x80070057), Module1.WinModuleTerm((ATL._ATL_WIN_MODULE70*)module, null));
        Assert.Equal(40u, *(uint*)module);
        *(uint*)module = 44u;
        // With size 44, the block holds a critical section at offset 4 and an int at offset 40,
        // and termination must succeed and zero both the size and that int.
        Module1.CriticalSectionInit((ATL.CComCriticalSection*)(module + 4));
        *(int*)(module + 40) = 5;
        Assert.Equal(0, Module1.WinModuleTerm((ATL._ATL_WIN_MODULE70*)module, null));
        Assert.Equal(new[] { 0, 0 }, new[] { *(int*)module, *(int*)(module + 40) });
    }

    [Fact]
    public void GdiPlusImageCountReleasesAtZero()
    {
        // The windows' System.Drawing runs GDI+ in this process too: start it first, so that this
        // release leaves GDI+ running for them.
        new System.Drawing.Bitmap(1, 1).Dispose();
        // 36 bytes of stack hold the helper, and its first uint is the count read below.
        byte* memory = stackalloc byte[36];
        ATL.CImage.CInitGDIPlus* init = Module1.InitGdiPlusInit((ATL.CImage.CInitGDIPlus*)memory);
        Assert.True(Module1.InitGdiPlusStartup(init));
        Module1.InitGdiPlusIncrementCount(init);
        Module1.InitGdiPlusIncrementCount(init);
        Module1.InitGdiPlusDecrementCount(init);
        // After two increments and one decrement the count is still above zero; only the second
        // decrement brings it to zero.
        Assert.NotEqual(0u, *(uint*)init);
        Module1.InitGdiPlusDecrementCount(init);
        Assert.Equal(0u, *(uint*)init);
        // Destroy runs last, after the count has reached zero.
        Module1.InitGdiPlusDestroy(init);
    }
}
