// Stand-in for the Microsoft C runtime the helpers call. glibc does the work where it has the
// function (Mono maps msvcrt.dll to it); the rest is small managed code over 2-byte chars.
using System;
using System.Runtime.InteropServices;

internal unsafe partial class Module1
{
    private const string Crt = "msvcrt.dll";

    [DllImport(Crt)] internal static extern void* memmove(void* _Dst, void* _Src, uint _Size);
    [DllImport(Crt)] internal static extern void* malloc(uint _Size);
    [DllImport(Crt)] internal static extern void free(void* _Memory);
    [DllImport(Crt)] internal static extern int feof(_iobuf* _File);
    [DllImport(Crt)] internal static extern uint fread(void* _DstBuf, uint _ElementSize, uint _Count, _iobuf* _File);
    [DllImport(Crt)] internal static extern int fgetc(_iobuf* _File);
    [DllImport(Crt)] internal static extern int fputc(int _Ch, _iobuf* _File);
    [DllImport(Crt)] internal static extern int ungetc(int _Ch, _iobuf* _File);
    [DllImport(Crt)] private static extern int fclose(_iobuf* _File);
    [DllImport(Crt, EntryPoint = "setvbuf")] private static extern int glibc_setvbuf(_iobuf* _File, sbyte* _Buf, int _Mode, uint _Size);
    [DllImport(Crt, EntryPoint = "__errno_location")] internal static extern int* _errno();
    [DllImport(Crt, EntryPoint = "flockfile")] internal static extern void _lock_file(_iobuf* _File);
    [DllImport(Crt, EntryPoint = "funlockfile")] internal static extern void _unlock_file(_iobuf* _File);

    /// <summary>
    /// The Windows runtime's modes are full 0, line 0x40 and none 4; glibc's are full 0, line 1
    /// and none 2.
    /// </summary>
    internal static int setvbuf(_iobuf* _File, sbyte* _Buf, int _Mode, uint _Size)
    {
        return glibc_setvbuf(_File, _Buf, _Mode == 4 ? 2 : _Mode == 0x40 ? 1 : _Mode, _Size);
    }

    /// <summary>C++ operator new: fails with OutOfMemoryException instead of returning null.</summary>
    internal static void* @new(uint _Size)
    {
        void* p = malloc(_Size);
        if (p == null)
            throw new OutOfMemoryException();
        return p;
    }

    /// <summary>
    /// Calls the invalid-parameter handler. None is installed in this program, so it returns and
    /// the caller returns its error code.
    /// </summary>
    internal static void _invalid_parameter_noinfo()
    {
    }

    /// <summary>
    /// Copies _N chars into a buffer of _N1. A null destination gives 22; a null source zeroes the
    /// destination and gives 22; a count larger than the buffer zeroes it and gives 34.
    /// </summary>
    internal static int wmemcpy_s(char* _S1, uint _N1, char* _S2, uint _N)
    {
        if (_N == 0u)
            return 0;
        if (_S1 == null)
            return ErrnoInvalid;
        if (_S2 == null || _N1 < _N)
        {
            for (uint i = 0u; i < _N1; i++)
                _S1[i] = '\0';
            return _S2 == null ? ErrnoInvalid : ErrnoRange;
        }
        memmove(_S1, _S2, _N << 1);
        return 0;
    }

    internal static int _wcsicmp(char* _Str1, char* _Str2)
    {
        int left, right;
        do
        {
            left = char.ToLowerInvariant(*_Str1++);
            right = char.ToLowerInvariant(*_Str2++);
        } while (left == right && left != 0);
        return left - right;
    }

    /// <summary>The length of the leading run of _Str made only of chars in _Control.</summary>
    internal static uint wcsspn(char* _Str, char* _Control)
    {
        uint n = 0u;
        while (_Str[n] != '\0' && WideCharIn(_Str[n], _Control))
            n++;
        return n;
    }

    /// <summary>The length of the leading run of _Str made only of chars not in _Control.</summary>
    internal static uint wcscspn(char* _Str, char* _Control)
    {
        uint n = 0u;
        while (_Str[n] != '\0' && !WideCharIn(_Str[n], _Control))
            n++;
        return n;
    }

    private static bool WideCharIn(char c, char* set)
    {
        for (; *set != '\0'; set++)
        {
            if (*set == c)
                return true;
        }
        return false;
    }

    /// <summary>Runs the function when the process exits.</summary>
    internal static int _atexit_m(delegate*<void> _Function)
    {
        IntPtr function = (IntPtr)_Function;
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => ((delegate*<void>)function)();
        return 0;
    }

    /// <summary>An exception_ptr here holds a GCHandle to the exception, or zero when empty.</summary>
    internal static void __ExceptionPtrCopy(void* _Dest, void* _Src)
    {
        IntPtr source = *(IntPtr*)_Src;
        *(IntPtr*)_Dest = source == IntPtr.Zero ? IntPtr.Zero : GCHandle.ToIntPtr(GCHandle.Alloc(GCHandle.FromIntPtr(source).Target));
    }

    internal static void __ExceptionPtrDestroy(void* _Ptr)
    {
        if (*(IntPtr*)_Ptr != IntPtr.Zero)
            GCHandle.FromIntPtr(*(IntPtr*)_Ptr).Free();
        *(IntPtr*)_Ptr = IntPtr.Zero;
    }
}
