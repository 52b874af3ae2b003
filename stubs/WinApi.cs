// Stand-in for the Windows API functions the helpers call. Mono has no Windows windows, GDI objects
// or native resources: those functions answer as Windows does for a handle or resource that does
// not exist, and set the last error to match. The rest does the real work in managed code.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
    private const uint ErrorInvalidHandle = 6u;
    private const uint ErrorResourceTypeNotFound = 1813u;
    private const uint ErrorClassDoesNotExist = 1411u;
    private const uint ErrorInvalidWindowHandle = 1400u;
    private const int DispBadVarType = -2147352568;

    [ThreadStatic] private static uint lastError;
    private static readonly Dictionary<IntPtr, object> criticalSections = new Dictionary<IntPtr, object>();

    internal static uint GetLastError()
    {
        return lastError;
    }

    internal static void SetLastError(uint dwErrCode)
    {
        lastError = dwErrCode;
    }

    internal static void RaiseException(uint dwExceptionCode, uint dwExceptionFlags, uint nNumberOfArguments, uint* lpArguments)
    {
        throw new ExternalException("Exception 0x" + dwExceptionCode.ToString("X8"), (int)dwExceptionCode);
    }

    /// <summary>A re-entrant lock for the section's address.</summary>
    internal static int InitializeCriticalSectionEx(_RTL_CRITICAL_SECTION* lpCriticalSection, uint dwSpinCount, uint Flags)
    {
        lock (criticalSections)
            criticalSections[(IntPtr)lpCriticalSection] = new object();
        return 1;
    }

    private static object CriticalSectionLock(_RTL_CRITICAL_SECTION* lpCriticalSection)
    {
        lock (criticalSections)
            return criticalSections[(IntPtr)lpCriticalSection];
    }

    internal static void EnterCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection)
    {
        Monitor.Enter(CriticalSectionLock(lpCriticalSection));
    }

    internal static void LeaveCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection)
    {
        Monitor.Exit(CriticalSectionLock(lpCriticalSection));
    }

    internal static void DeleteCriticalSection(_RTL_CRITICAL_SECTION* lpCriticalSection)
    {
        lock (criticalSections)
            criticalSections.Remove((IntPtr)lpCriticalSection);
    }

    /// <summary>Each block keeps its size just before the caller's bytes, for HeapSize.</summary>
    internal static void* HeapAlloc(void* hHeap, uint dwFlags, uint dwBytes)
    {
        ulong* block = (ulong*)malloc(dwBytes + 8u);
        if (block == null)
            return null;
        *block = dwBytes;
        return block + 1;
    }

    internal static uint HeapSize(void* hHeap, uint dwFlags, void* lpMem)
    {
        return (uint)((ulong*)lpMem)[-1];
    }

    internal static HRSRC__* FindResourceW(HINSTANCE__* hModule, ushort lpName, ushort lpType)
    {
        SetLastError(ErrorResourceTypeNotFound);
        return null;
    }

    internal static HRSRC__* FindResourceExW(HINSTANCE__* hModule, ushort lpType, ushort lpName, ushort wLanguage)
    {
        SetLastError(ErrorResourceTypeNotFound);
        return null;
    }

    internal static int UnregisterClassW(ushort lpClassName, HINSTANCE__* hInstance)
    {
        SetLastError(ErrorClassDoesNotExist);
        return 0;
    }

    internal static int SendMessageW(HWND__* hWnd, uint Msg, uint wParam, int lParam)
    {
        SetLastError(ErrorInvalidWindowHandle);
        return 0;
    }

    internal static int DeleteDC(HDC__* hdc)
    {
        SetLastError(ErrorInvalidHandle);
        return 0;
    }

    internal static int DeleteObject(void* ho)
    {
        SetLastError(ErrorInvalidHandle);
        return 0;
    }

    internal static int GetObjectW(void* h, int c, void* pv)
    {
        SetLastError(ErrorInvalidHandle);
        return 0;
    }

    /// <summary>A BSTR: a 4-byte byte length, the bytes, then a 2-byte terminator; the pointer is past the length.</summary>
    internal static char* SysAllocStringByteLen(sbyte* psz, uint len)
    {
        byte* block = (byte*)malloc(len + 7u);
        if (block == null)
            return null;
        *(uint*)block = len;
        if (psz != null)
            memmove(block + 4, psz, len);
        block[len + 4] = block[len + 5] = block[len + 6] = 0;
        return (char*)(block + 4);
    }

    internal static uint SysStringByteLen(char* bstr)
    {
        return bstr == null ? 0u : ((uint*)bstr)[-1];
    }

    /// <summary>A deep copy through the runtime's own variant marshalling.</summary>
    internal static int VariantCopy(tagVARIANT* pvargDest, tagVARIANT* pvargSrc)
    {
        byte* copy = stackalloc byte[32];
        try
        {
            object value = Marshal.GetObjectForNativeVariant((IntPtr)pvargSrc);
            // Mono reads a type it does not know as null, which only an empty variant may give.
            if (value == null && *(short*)pvargSrc != 0)
                return DispBadVarType;
            Marshal.GetNativeVariantForObject(value, (IntPtr)copy);
        }
        catch (Exception)
        {
            return DispBadVarType;
        }
        memmove(pvargDest, copy, (uint)sizeof(tagVARIANT));
        return 0;
    }
}
