// Stand-in for the ATL library internals the helpers call, over the 32-bit layout the helpers read
// (pointers kept in 4-byte fields).
using System;
using System.Runtime.InteropServices;
using System.Threading;

internal unsafe partial class Module1
{
    private static ATL.IAtlStringMgr* stringManager;
    private static ATL.CImage.CInitGDIPlus* initGdiPlus;
    private static ATL.CImage.CDCCache* dcCache;

    /// <summary>Throws the exception for hr and never returns.</summary>
    internal static void AtlThrow(int hr)
    {
        Marshal.ThrowExceptionForHR(hr);
        throw new COMException(null, hr);
    }

    /// <summary>
    /// The string id &amp; 15 in a loaded block of 16 strings, each a 2-byte length and then its
    /// chars; null when it is empty. A module run by Mono has no native resources to load, so
    /// the block is read where hResource points.
    /// </summary>
    internal static ATL.ATLSTRINGRESOURCEIMAGE* AtlGetStringResourceImage(HINSTANCE__* hInstance, HRSRC__* hResource, uint id)
    {
        ushort* image = (ushort*)hResource;
        for (uint i = 0u; i < (id & 15u); i++)
            image += 1 + *image;
        return *image == 0 ? null : (ATL.ATLSTRINGRESOURCEIMAGE*)image;
    }

    /// <summary>CRegKey::Attach.</summary>
    internal static void RegKeyAttach(ATL.CRegKey* regKey, HKEY__* hKey)
    {
        *(HKEY__**)regKey = hKey;
    }

    /// <summary>The module's exit teardown: no class factories are registered, so it shuts GDI+ down if it was started.</summary>
    internal static void ExitCleanup()
    {
        if (initGdiPlus != null)
            InitGdiPlusRelease(initGdiPlus);
    }

    /// <summary>CStringData::AddRef.</summary>
    internal static void StringDataAddRef(ATL.CStringData* data)
    {
        Interlocked.Increment(ref *(int*)((byte*)data + 12));
    }

    /// <summary>The process's one string manager, its nil string data at 8.</summary>
    internal static ATL.IAtlStringMgr* StringMgrGetInstance()
    {
        if (stringManager == null)
        {
            ATL.CAtlStringMgr* manager = (ATL.CAtlStringMgr*)@new((uint)sizeof(ATL.CAtlStringMgr));
            *(int*)manager = 0;
            *(int*)((byte*)manager + 4) = 0;
            NilStringDataInit((ATL.CNilStringData*)((byte*)manager + 8));
            stringManager = StringMgrGetInterface(manager);
        }
        return stringManager;
    }

    internal static ATL.CImage.CInitGDIPlus* ImageGetInitGdiPlusInstance()
    {
        if (initGdiPlus == null)
            initGdiPlus = InitGdiPlusInit((ATL.CImage.CInitGDIPlus*)@new((uint)sizeof(ATL.CImage.CInitGDIPlus)));
        return initGdiPlus;
    }

    internal static ATL.CImage.CDCCache* ImageGetDCCacheInstance()
    {
        if (dcCache == null)
            dcCache = DCCacheInit((ATL.CImage.CDCCache*)@new((uint)sizeof(ATL.CImage.CDCCache)));
        return dcCache;
    }

    /// <summary>Starts GDI+ once, under the section at 4, keeping the token at 0.</summary>
    internal static bool InitGdiPlusStartup(ATL.CImage.CInitGDIPlus* init)
    {
        _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)((byte*)init + 4);
        EnterCriticalSection(section);
        if (*(uint*)init == 0u)
        {
            // GdiplusStartupInput, version 1 and nothing else set.
            long* input = stackalloc long[3];
            input[0] = 1L;
            input[1] = input[2] = 0L;
            UIntPtr token;
            if (GdiplusStartup(&token, input, null) == Gdiplus.Status.Ok)
                *(uint*)init = (uint)token;
        }
        bool started = *(uint*)init != 0u;
        LeaveCriticalSection(section);
        return started;
    }

    /// <summary>CImage::Detach: the bitmap handle at 4, now cleared.</summary>
    internal static void* ImageDetach(ATL.CImage* image)
    {
        void* bitmap = *(void**)((byte*)image + 4);
        *(void**)((byte*)image + 4) = null;
        return bitmap;
    }

    internal static ushort* SimpleArrayAt(ATL.CSimpleArray* atoms, int i)
    {
        return (ushort*)*(int*)atoms + i;
    }

    /// <summary>RemoveAll: frees the array and zeroes its pointer, count and capacity.</summary>
    internal static void SimpleArrayRemoveAll(ATL.CSimpleArray* atoms)
    {
        free((void*)*(int*)atoms);
        *(int*)atoms = 0;
        *(int*)((byte*)atoms + 4) = 0;
        *(int*)((byte*)atoms + 8) = 0;
    }
}
