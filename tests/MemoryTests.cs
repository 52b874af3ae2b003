/*
 * Tests Module1's memory and error helpers. They cover a checked memmove and the errno it sets,
 * overflow-checked multiplication, mapping Win32 codes to HRESULTs, turning CRT error codes into
 * exceptions, and a bounded wide-string copy that clears its destination when it fails.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class MemoryTests
{
    [Fact]
    public void MemmoveSafeChecksSizeThenPointersThenRoomAndSetsErrno()
    {
        byte* source = stackalloc byte[] { 1, 2, 3, 4 };
        byte* destination = stackalloc byte[4];
        *Module1._errno() = 0;
        // With a destination size and count of 0, the call succeeds even with null pointers and
        // leaves errno alone. A null destination or source then gives 22. Only after those checks
        // is the room checked: a count above the destination size gives 34 and leaves the
        // destination unwritten.
        Assert.Equal(0, Module1.MemmoveSafe(null, 0, null, 0));
        Assert.Equal(0, *Module1._errno());
        Assert.Equal(22, Module1.MemmoveSafe(null, 4, source, 4));
        Assert.Equal(22, *Module1._errno());
        *Module1._errno() = 0;
        // errno was cleared first, so the 22 read next comes from this call.
        Assert.Equal(22, Module1.MemmoveSafe(destination, 1, null, 4));
        Assert.Equal(22, *Module1._errno());
        Assert.Equal(34, Module1.MemmoveSafe(destination, 3, source, 4));
        Assert.Equal(34, *Module1._errno());
        Assert.Equal(0, destination[0]);
        Assert.Equal(0, Module1.MemmoveSafe(destination, 4, source, 4));
        Assert.Equal(new byte[] { 1, 2, 3, 4 }, BitmapTests.Bytes(destination, 4));
    }

    [Fact]
    public void MultiplyLeavesTheResultOnOverflowAndWin32ErrorsBecomeHresults()
    {
        uint result = 7u;
        // 65536 × 65536 = 2^32 does not fit in a uint, so an error HRESULT comes back and result
        // keeps 7. 65535 × 65537 = 2^32 − 1, exactly uint.MaxValue, so it succeeds.
        Assert.Equal(unchecked((int)0x80070216), Module1.AtlMultiplyUInt(&result, 65536u, 65536u));
        Assert.Equal(7u, result);
        Assert.Equal(0, Module1.AtlMultiplyUInt(&result, 65535u, 65537u));
        Assert.Equal(uint.MaxValue, result);

        // 0 maps to 0, and a positive code keeps only its low 16 bits under 0x8007, so 0x12345
        // becomes 0x80072345. A value that is already negative as an int passes through unchanged.
        Assert.Equal(0, Module1.HRESULT_FROM_WIN32(0u));
        Assert.Equal(unchecked((int)0x80070005), Module1.HRESULT_FROM_WIN32(5u));
        Assert.Equal(unchecked((int)0x80072345), Module1.HRESULT_FROM_WIN32(0x12345u));
        Assert.Equal(unchecked((int)0x80004005), Module1.HRESULT_FROM_WIN32(0x80004005u));
    }

    [Fact]
    public void CrtErrorCheckThrowsForEachErrorCode()
    {
        // Codes with no mapping, such as 0 and 80, are returned as they are; 12, 22, 34 and 5
        // throw, and 5 becomes a COMException with code 0x80004005.
        Assert.Equal(0, Module1.CrtErrorCheck(0));
        Assert.Equal(80, Module1.CrtErrorCheck(80));
        Assert.Throws<OutOfMemoryException>(() => Module1.CrtErrorCheck(12));
        Assert.Throws<ArgumentException>(() => Module1.CrtErrorCheck(22));
        Assert.Throws<ArgumentException>(() => Module1.CrtErrorCheck(34));
        Assert.Equal(unchecked((int)0x80004005), Assert.Throws<COMException>(() => Module1.CrtErrorCheck(5)).ErrorCode);
    }

    [Fact]
    public void CopyStringCharsMeasuresTheSourceWithItsTerminator()
    {
        char* destination = stackalloc char[6];
        for (int i = 0; i < 6; i++)
            destination[i] = 'x';
        char* source = stackalloc char[] { 'a', 'b', 'c', '\0' };
        // A length of -1 measures the source up to its NUL, so four chars are copied into the six
        // and the last two stay 'x'.
        Module1.CopyStringChars(destination, 6, source, -1);
        Assert.Equal("abc\0xx", new string(destination, 0, 6));
        // Three chars are too few for four, so it throws and leaves the first three chars zero.
        Assert.Throws<ArgumentException>(() => Module1.CopyStringChars(destination, 3, source, -1));
        Assert.Equal("\0\0\0\0xx", new string(destination, 0, 6));
        destination[0] = 'x';
        // A null source also throws and clears the first char of the destination.
        Assert.Throws<ArgumentException>(() => Module1.CopyStringChars(destination, 1, null, -1));
        Assert.Equal('\0', destination[0]);
    }
}
