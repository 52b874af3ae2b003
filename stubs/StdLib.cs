// Stand-in for the C++ standard library internals the helpers call, over the 32-bit layout the
// helpers read (pointers kept in 4-byte fields). Iterator debugging, strings and the vector of
// strings do the real work; the stream internals are plain and keep only what each caller needs.
using System;

internal unsafe partial class Module1
{
    private static std.codecvt* charCodecvt;

    /// <summary>Orphans every iterator of the container's proxy.</summary>
    internal static void OrphanAll(std._Container_base12* container)
    {
        std._Iterator_base12** first = GetFirstIterator(container);
        if (first == null)
            return;
        for (std._Iterator_base12* iterator = (std._Iterator_base12*)*(int*)first; iterator != null;
            iterator = (std._Iterator_base12*)*(int*)GetNextIteratorSlot(iterator))
            ClearIteratorProxy(iterator);
        *(int*)first = 0;
    }

    /// <summary>The iterator adopts _Right's proxy and joins the front of its list.</summary>
    internal static void IteratorBaseAssign(std._Iterator_base12* iterator, std._Iterator_base12* _Right)
    {
        int proxy = *(int*)_Right;
        *(int*)iterator = proxy;
        if (proxy == 0)
            return;
        *(int*)GetNextIteratorSlot(iterator) = *(int*)(proxy + 4);
        *(int*)(proxy + 4) = (int)iterator;
    }

    /// <summary>Swaps two containers' proxies, each proxy then pointing back at its new container.</summary>
    internal static void SwapProxy(std._Container_base12* container, std._Container_base12* _Right)
    {
        int left = *(int*)container;
        int right = *(int*)_Right;
        *(int*)container = right;
        *(int*)_Right = left;
        if (right != 0)
            *(int*)right = (int)container;
        if (left != 0)
            *(int*)left = (int)_Right;
    }

    internal static void CheckIteratorsCompatible(std._Wstring_const_iterator* iterator, std._Wstring_const_iterator* _Right)
    {
        if (*(int*)iterator != *(int*)_Right)
            throw new InvalidOperationException("string iterators incompatible");
    }

    /// <summary>Moves the text to a heap buffer with room for _Capacity chars and a terminator.</summary>
    private static void ReserveString(std.@string* str, uint _Capacity)
    {
        uint capacity = (uint)*(int*)((byte*)str + 24);
        sbyte* data = (sbyte*)@new(_Capacity + 1u);
        memmove(data, StringData(str), StringSize(str) + 1u);
        if (16u <= capacity)
            delete((void*)*(int*)((byte*)str + 4), null);
        *(int*)((byte*)str + 4) = (int)data;
        *(int*)((byte*)str + 24) = (int)_Capacity;
    }

    /// <summary>assign(_Ptr, _Count).</summary>
    internal static std.@string* AssignString(std.@string* str, sbyte* _Ptr, uint _Count)
    {
        if ((uint)*(int*)((byte*)str + 24) < _Count)
            ReserveString(str, _Count);
        memmove(StringData(str), _Ptr, _Count);
        SetStringSize(str, _Count);
        return str;
    }

    /// <summary>push_back: a full string grows by half.</summary>
    internal static void StringPushBack(std.@string* str, sbyte _Ch)
    {
        uint size = StringSize(str);
        uint capacity = (uint)*(int*)((byte*)str + 24);
        if (size == capacity)
            ReserveString(str, capacity + (capacity >> 1));
        StringData(str)[size] = _Ch;
        SetStringSize(str, size + 1u);
    }

    /// <summary>Copy-constructs a string with no proxy.</summary>
    internal static void InitString(std.@string* _Dest, std.@string* _Src)
    {
        *(int*)_Dest = 0;
        InitString(_Dest);
        AssignString(_Dest, StringData(_Src), StringSize(_Src));
    }

    internal static void StringOutOfRange()
    {
        throw new ArgumentOutOfRangeException(null, "invalid string position");
    }

    internal static void WideStringOutOfRange()
    {
        throw new ArgumentOutOfRangeException(null, "invalid wstring position");
    }

    /// <summary>The iterator's raw pointer, after its proxy and next link.</summary>
    internal static sbyte* UnwrapIterator(std._String_const_iterator* iterator)
    {
        return (sbyte*)*(int*)((byte*)iterator + 8);
    }

    /// <summary>push_back for the vector of strings.</summary>
    internal static void VectorPushBack(std.vector* vector, std.@string* _Val)
    {
        std.@string* first = (std.@string*)*(int*)((byte*)vector + 4);
        std.@string* last = (std.@string*)*(int*)((byte*)vector + 8);
        if (HasUnusedCapacity(vector))
        {
            InitString(last, _Val);
            *(int*)((byte*)vector + 8) = (int)(last + 1);
            return;
        }
        uint size = VectorSize(vector);
        uint oldCapacity = VectorCapacity(vector);
        uint capacity = CalculateGrowth(vector, size + 1u);
        std.@string* storage = Allocate((std.allocator*)vector, capacity);
        InitString(storage + size, _Val);
        MoveRange(vector, first, last, storage);
        if (AllocationSize(oldCapacity) >= 4096u)
            free(((void**)first)[-1]);
        else
            delete(first, null);
        *(int*)((byte*)vector + 4) = (int)storage;
        *(int*)((byte*)vector + 8) = (int)(storage + size + 1);
        *(int*)((byte*)vector + 12) = (int)(storage + capacity);
    }

    /// <summary>Moves strings into raw storage, leaving each source empty.</summary>
    internal static void UninitializedMove(std.@string* _First, std.@string* _Last, std.@string* _Dest, std.allocator* allocator)
    {
        for (; _First != _Last; _First++, _Dest++)
        {
            *_Dest = *_First;
            *(int*)_Dest = 0;
            InitString(_First);
        }
    }

    /// <summary>Destroys strings, freeing the text of those on the heap.</summary>
    internal static void DestroyRange(std.@string* _First, std.@string* _Last, std.allocator* allocator)
    {
        for (; _First != _Last; _First++)
        {
            if (16u <= (uint)*(int*)((byte*)_First + 24))
                delete((void*)*(int*)((byte*)_First + 4), null);
        }
    }

    /// <summary>
    /// A large block, aligned to 32 bytes, with its own address kept just below. A size that leaves
    /// no room for that cannot be allocated.
    /// </summary>
    internal static void* AllocateAligned(uint _Bytes)
    {
        uint block = _Bytes + 31u + (uint)sizeof(void*);
        if (block <= _Bytes)
            throw new OutOfMemoryException();
        byte* raw = (byte*)@new(block);
        void** aligned = (void**)((ulong)(raw + 31 + sizeof(void*)) & ~31ul);
        aligned[-1] = raw;
        return aligned;
    }

    internal static sbyte* GetAreaStart(std.streambuf* buffer)
    {
        return (sbyte*)*(int*)((byte*)buffer + 4);
    }

    internal static sbyte* GetAreaNext(std.streambuf* buffer)
    {
        return (sbyte*)*(int*)((byte*)buffer + 8);
    }

    internal static sbyte* GetAreaEnd(std.streambuf* buffer)
    {
        return (sbyte*)*(int*)((byte*)buffer + 12);
    }

    internal static void SetGetArea(std.streambuf* buffer, sbyte* _First, sbyte* _Next, sbyte* _Last)
    {
        *(int*)((byte*)buffer + 4) = (int)_First;
        *(int*)((byte*)buffer + 8) = (int)_Next;
        *(int*)((byte*)buffer + 12) = (int)_Last;
    }

    internal static void StepGetAreaBack(std.streambuf* buffer)
    {
        *(int*)((byte*)buffer + 8) -= 1;
    }

    /// <summary>Empties the get and put areas.</summary>
    internal static void ClearAreas(std.streambuf* buffer)
    {
        for (int offset = 4; offset < 28; offset += 4)
            *(int*)((byte*)buffer + offset) = 0;
    }

    /// <summary>The char-to-char codecvt facet, the same in every locale: it never converts.</summary>
    internal static std.codecvt* GetCodecvt(std.locale* _Loc)
    {
        if (charCodecvt == null)
        {
            charCodecvt = (std.codecvt*)@new((uint)sizeof(std.codecvt));
            *(int*)charCodecvt = 0;
            *(int*)((byte*)charCodecvt + 4) = 1;
        }
        return charCodecvt;
    }

    /// <summary>always_noconv, kept at 4.</summary>
    internal static bool AlwaysNoconv(std.codecvt_base* codecvt)
    {
        return *(int*)((byte*)codecvt + 4) != 0;
    }

    /// <summary>Attaches the FILE with empty areas and no converter.</summary>
    internal static void AttachFile(std.filebuf* buffer, _iobuf* _File, std.filebuf._Initfl _Which)
    {
        ClearAreas((std.streambuf*)buffer);
        *(int*)((byte*)buffer + 56) = 0;
        *(int*)((byte*)buffer + 76) = (int)_File;
    }

    /// <summary>getline: reads the stream buffer's FILE up to the delimiter or its end.</summary>
    internal static std.istream* GetLine(std.istream* _Istr, std.@string* _Str, sbyte _Delim)
    {
        std.filebuf* buffer = (std.filebuf*)*(int*)((byte*)_Istr + 4);
        _iobuf* file = buffer == null ? null : (_iobuf*)*(int*)((byte*)buffer + 76);
        sbyte ch;

        ClearString(_Str);
        while (file != null && ReadFileByte(&ch, file) && ch != _Delim)
            AppendChar(_Str, ch);
        return _Istr;
    }

    /// <summary>The sentry's teardown unlocks its stream's buffer.</summary>
    internal static void DestroySentryBase(std.istream._Sentry_base* sentry)
    {
        std.filebuf* buffer = (std.filebuf*)*(int*)((byte*)*(int*)sentry + 4);
        if (buffer != null)
            UnlockFile(buffer);
    }

    /// <summary>The file stream's destructor closes its buffer's FILE.</summary>
    internal static void DestroyFileStream(std.ifstream* stream)
    {
        std.filebuf* buffer = (std.filebuf*)*(int*)((byte*)stream + 4);
        if (buffer == null || *(int*)((byte*)buffer + 76) == 0)
            return;
        fclose((_iobuf*)*(int*)((byte*)buffer + 76));
        *(int*)((byte*)buffer + 76) = 0;
    }

    /// <summary>The stream base's destructor lets go of its buffer.</summary>
    internal static void DestroyIos(std.ios* stream)
    {
        *(int*)((byte*)stream + 4) = 0;
    }
}
