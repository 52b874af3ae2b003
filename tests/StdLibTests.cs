/*
 * Tests Module1's standard library helpers on objects laid out by hand. They cover a small string
 * with inline storage, vector growth and allocation limits, the orphaning of iterators when their
 * container is destroyed, and a file buffer's put-back. Objects whose fields hold 32-bit pointers
 * are placed in memory from Low, which maps zeroed pages below 2 GiB so that an address fits in an
 * int.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;

public unsafe class StdLibTests
{
    [DllImport("libc")] static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int file, IntPtr offset);
    [DllImport("libc")] static extern int munmap(IntPtr address, UIntPtr length);

    // Zeroed memory below 2 GiB, where the helpers' 32-bit pointer fields hold (they read back sign-extended).
    // Each address is asked for with MAP_PRIVATE | MAP_ANONYMOUS | MAP_FIXED_NOREPLACE, the same flags on
    // x86-64 and arm64, going on to the next 64 KiB where one is taken.
    static byte* Low(int bytes)
    {
        // Candidate addresses step by 64 KiB from 256 MiB up to just under 2 GiB.
        for (long address = 0x10000000; address < 0x80000000L; address += 0x10000)
        {
            long got = (long)mmap((IntPtr)address, (UIntPtr)(uint)bytes, 3, 0x100022, -1, IntPtr.Zero);
            // Only an exact match is accepted, because any other address could land above the
            // range the int fields can hold.
            if (got == address)
                return (byte*)got;
            if (got != -1)
                munmap((IntPtr)got, (UIntPtr)(uint)bytes); // a kernel without the flag took the address as a hint
        }
        Assert.Fail("No memory below 2 GiB came back from mmap.");
        return null;
    }

    [Fact]
    public void InlineStringsAssignAppendAndCompare()
    {
        // 28 bytes hold each string; the characters read below start at offset 4.
        byte* left = stackalloc byte[28];
        byte* right = stackalloc byte[28];
        sbyte* fishy = stackalloc sbyte[] { (sbyte)'f', (sbyte)'i', (sbyte)'s', (sbyte)'h', (sbyte)'y', 0 };
        Module1.InitString((std.@string*)left);
        // fishy + 5 points at the terminating NUL, so this assigns an empty string of size 0.
        Module1.AssignString((std.@string*)left, fishy + 5);
        Assert.Equal(0u, Module1.StringSize((std.@string*)left));
        Module1.AssignString((std.@string*)left, fishy);
        Module1.AppendChar((std.@string*)left, (sbyte)'!');
        Assert.Equal(6u, Module1.StringSize((std.@string*)left));
        // The six characters and their NUL lie inside the object itself, from offset 4.
        Assert.Equal("fishy!\0", new string((sbyte*)left + 4, 0, 7));

        Module1.InitString((std.@string*)right);
        Module1.AssignString((std.@string*)right, fishy);
        // At this point right holds "fishy" and left holds "fishy!", so they differ.
        Assert.True(Module1.AreNotEqual((std.@string*)right, (std.@string*)left));
        Module1.AppendChar((std.@string*)right, (sbyte)'?');
        Assert.False(Module1.AreEqual((std.@string*)left, (std.@string*)right));
        // EraseFrom(5) cuts "fishy?" back to "fishy", and the '!' then makes it equal to left.
        // Erasing from 7, past the size of 6, must throw and leave the size unchanged.
        Module1.EraseFrom((std.@string*)right, 5u);
        Module1.AppendChar((std.@string*)right, (sbyte)'!');
        Assert.True(Module1.AreEqual((std.@string*)left, (std.@string*)right));
        Assert.Throws<ArgumentOutOfRangeException>(() => Module1.EraseFrom((std.@string*)right, 7u));
        Assert.Equal(6u, Module1.StringSize((std.@string*)right));
    }

    [Fact]
    public void GrowthAndAllocationAtTheirLimits()
    {
        // With 10 × 28 at index 3 and zeros elsewhere, the vector counts as having room for 10
        // elements of 28 bytes. Growth for a request of 11 is 10 plus half of 10, so 15; a request
        // of 20, above that, is returned as asked. After the capacity is zeroed, a request of 1
        // gives 1.
        int* vector = stackalloc int[] { 0, 0, 0, 10 * 28 };
        Assert.Equal(15u, Module1.CalculateGrowth((std.vector*)vector, 11u));
        Assert.Equal(20u, Module1.CalculateGrowth((std.vector*)vector, 20u));
        vector[3] = 0;
        Assert.Equal(1u, Module1.CalculateGrowth((std.vector*)vector, 1u));

        // Zero elements give null, and 146 and 147 elements (4088 and 4116 bytes) must both
        // succeed.
        Assert.True(Module1.Allocate(null, 0u) == null);
        Assert.True(Module1.Allocate(null, 146u) != null);
        Assert.True(Module1.Allocate(null, 147u) != null);
        // 153391690 * 28 wraps to 24 bytes; the size asked for is uint.MaxValue instead.
        Assert.Throws<OutOfMemoryException>(() => Module1.Allocate(null, 153391690u));
    }

    [Fact]
    public void DestroyingAContainerOrphansItsIterators()
    {
        // The low block holds the container at 0, its proxy at 8, two iterators at 16 and 32, and
        // a source iterator at 48. The writes below make the container and the proxy point at each
        // other and the source point at the proxy.
        byte* memory = Low(64);
        int* container = (int*)memory;
        int* proxy = (int*)(memory + 8);
        std._Iterator_base12* first = (std._Iterator_base12*)(memory + 16);
        std._Iterator_base12* second = (std._Iterator_base12*)(memory + 32);
        std._Iterator_base12* source = (std._Iterator_base12*)(memory + 48);
        *container = (int)proxy;
        *proxy = (int)container;
        *(int*)source = (int)proxy;
        // Each copy takes the source's proxy, and the proxy's list head at proxy[1] ends up
        // pointing at second, the last one copied.
        Module1.IteratorBaseCopy(first, source);
        Module1.IteratorBaseCopy(second, source);
        Assert.Equal(new[] { (int)proxy, (int)proxy, (int)second }, new[] { *(int*)first, *(int*)second, proxy[1] });

        // Destroying the container must clear both iterators' proxy pointers and the proxy's list
        // head.
        Module1.ContainerBaseDestroy((std._Container_base12*)container);
        Assert.Equal(new[] { 0, 0, 0 }, new[] { *(int*)first, *(int*)second, proxy[1] });
    }

    [Fact]
    public void PutBackStepsBackThenUsesItsOneByteAreaOnce()
    {
        // The filebuf sits at the start of a 128-byte low block, with its text at offset 100, so
        // the get area pointers fit in 32-bit fields.
        byte* memory = Low(128);
        std.filebuf* buffer = (std.filebuf*)memory;
        std.streambuf* stream = (std.streambuf*)buffer;
        sbyte* text = (sbyte*)memory + 100;
        text[0] = (sbyte)'a';
        text[1] = (sbyte)'b';
        // The get area is "ab", with the next position at its end.
        Module1.SetGetArea(stream, text, text + 2, text + 2);
        // Putting back 'x' fails with -1 because the char before the position is 'b'. Putting back
        // 'b' matches and steps back. Passing -1 steps back over 'a' without writing and returns
        // 0, leaving the position at the start.
        Assert.Equal(-1, Module1.PutBack(buffer, 'x'));
        Assert.Equal('b', Module1.PutBack(buffer, 'b'));
        Assert.Equal(0, Module1.PutBack(buffer, -1));
        Assert.True(Module1.GetAreaNext(stream) == text);

        // A FILE and a converter are set, so the byte goes to the put-back area.
        *(int*)(memory + 76) = 1;
        *(int*)(memory + 56) = 1;
        // With no char left to step back over, 'x' goes into the one-byte area at offset 60, and
        // the get area is narrowed to just that byte.
        Assert.Equal('x', Module1.PutBack(buffer, 'x'));
        Assert.Equal((sbyte)'x', *(sbyte*)(memory + 60));
        Assert.True(Module1.GetAreaStart(stream) == memory + 60 && Module1.GetAreaEnd(stream) == memory + 61);
        // A second put-back finds that area already used and fails with -1.
        Assert.Equal(-1, Module1.PutBack(buffer, 'y'));
        // SetPutbackBuffer and then RestoreBuffer must bring back the original "ab" get area, with
        // the position at its start as it was before.
        Module1.SetPutbackBuffer(buffer);
        Module1.RestoreBuffer(buffer);
        Assert.True(Module1.GetAreaStart(stream) == text && Module1.GetAreaNext(stream) == text
            && Module1.GetAreaEnd(stream) == text + 2);
    }
}
