/*
 * Thin helpers over raw pointers to native ATL, GDI+, CRT and standard library structures, reading
 * and writing their fields at fixed byte offsets. Checked copies and multiplications report
 * failure as a CRT error code or an HRESULT, and several helpers turn error codes into AtlThrow
 * calls. BSTR, VARIANT, handle and registry-key helpers copy values or move ownership from one
 * holder to another. A GDI+ startup object keeps a token at offset 0, a critical section at +4, a
 * use count at +28 and an HRESULT at +32. Its init must run before the count helpers, and its
 * destroy releases GDI+ before deleting the critical section.
 */
using System;

internal unsafe partial class Module1
{
    private const int HResultOutOfMemory = -2147024882;
    private const int HResultInvalidArg = -2147024809;
    private const int HResultFail = -2147467259;
    private const int ErrnoNoMemory = 12;
    private const int ErrnoInvalid = 22;
    private const int ErrnoRange = 34;
    private const int ErrnoTruncate = 80;
    private const short VariantTypeError = 10;
    private const uint WinModuleSize = 44u;

    internal static int MemmoveSafe(void* _Destination, uint _DestinationSize, void* _Source, uint _SourceSize)
    {
        // A zero-byte copy succeeds before any pointer is checked, so null pointers with a size of
        // 0 still return 0. Each failure below sets errno, calls the invalid-parameter handler and
        // returns the same code, and copies nothing.
        if (_SourceSize == 0u)
            return 0;
        if (_Destination == null)
        {
            *_errno() = ErrnoInvalid;
            _invalid_parameter_noinfo();
            return ErrnoInvalid;
        }
        if (_Source == null)
        {
            *_errno() = ErrnoInvalid;
            _invalid_parameter_noinfo();
            return ErrnoInvalid;
        }
        // Source and destination sizes are both in bytes. For example, a 10-byte destination with
        // a 12-byte source fails with ErrnoRange.
        if (_DestinationSize < _SourceSize)
        {
            *_errno() = ErrnoRange;
            _invalid_parameter_noinfo();
            return ErrnoRange;
        }
        memmove(_Destination, _Source, _SourceSize);
        return 0;
    }

    internal static int abs(int _X)
    {
        return Math.Abs(_X);
    }

    internal static void* @new(uint _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Compares the 16 bytes of the two GUIDs in order and stops at the first difference. It
    /// returns 1 only when all 16 bytes match.
    /// </summary>
    internal static int IsEqualGUID(_GUID* rguid1, _GUID* rguid2)
    {
        byte* left = (byte*)rguid1;
        byte* right = (byte*)rguid2;
        for (int i = 0; i < 16; i++)
        {
            if (left[i] != right[i])
                return 0;
        }
        return 1;
    }

    internal static bool GuidsEqual(_GUID* guidOne, _GUID* guidOther)
    {
        return IsEqualGUID(guidOne, guidOther) != 0;
    }

    internal static int HRESULT_FROM_WIN32(uint x)
    {
        // Values that are zero or negative when read as int pass through unchanged. Any other
        // value keeps its low 16 bits inside the 0x8007xxxx form, so x = 5 gives 0x80070005.
        return (int)x <= 0 ? (int)x : unchecked((int)(x & 0xFFFF | 0x80070000));
    }

    internal static int GetObject(void* h, int cbBuffer, void* pv)
    {
        return GetObjectW(h, cbBuffer, pv);
    }

    internal static int AtlMultiplyUInt(uint* piResult, uint iLeft, uint iRight)
    {
        // The product is formed in 64 bits so that overflow can be detected. For example, 65536 *
        // 65536 = 4294967296 exceeds uint.MaxValue and returns the error, leaving *piResult
        // unwritten.
        ulong product = (ulong)iLeft * iRight;
        if (product > uint.MaxValue)
            return HRESULT_FROM_WIN32(534);
        *piResult = (uint)product;
        return 0;
    }

    internal static int AtlMultiplyULong(uint* piResult, uint iLeft, uint iRight)
    {
        // Same 64-bit check as AtlMultiplyUInt; the result is written only when the product fits
        // in 32 bits.
        ulong product = (ulong)iLeft * iRight;
        if (product > uint.MaxValue)
            return HRESULT_FROM_WIN32(534);
        *piResult = (uint)product;
        return 0;
    }

    internal static void* AllocateBytes(uint nBytes)
    {
        return malloc(nBytes);
    }

    internal static void FreeBytes(void* p)
    {
        free(p);
    }

    internal static uint GetConversionCodePage()
    {
        return 3u;
    }

    internal static char* T2CW_EX(char* lp, uint bufferLength)
    {
        return lp;
    }

    /// <summary>
    /// Frees the pointer held in the holder's first field, then nulls it so the holder no longer
    /// refers to freed memory.
    /// </summary>
    internal static void FreeHeldPointer(ATL.CHeapPtr* holder)
    {
        free(*(void**)holder);
        *(void**)holder = null;
    }

    /// <summary>
    /// Saves the thread's last error in the object's first field. PreserveLastErrorRestore writes
    /// it back, so calls made in between can change the last error without the caller seeing it.
    /// </summary>
    internal static ATL.CPreserveLastError* PreserveLastErrorInit(ATL.CPreserveLastError* preserve)
    {
        *(uint*)preserve = GetLastError();
        return preserve;
    }

    internal static void PreserveLastErrorRestore(ATL.CPreserveLastError* preserve)
    {
        SetLastError(*(uint*)preserve);
    }

    /// <summary>
    /// The file-name pointer goes at offset 0 and the line number at offset 4.
    /// </summary>
    internal static ATL.CTraceFileAndLineInfo* TraceFileAndLineInfoInit(ATL.CTraceFileAndLineInfo* info, sbyte* pszFileName, int nLineNo)
    {
        *(sbyte**)info = pszFileName;
        *(int*)((byte*)info + 4) = nLineNo;
        return info;
    }

    internal static void RaiseExceptionNoArgs(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    internal static ATL.CAtlException* AtlExceptionInit(ATL.CAtlException* exception, int hr)
    {
        *(int*)exception = hr;
        return exception;
    }

    /// <summary>
    /// Results 0 and 80 are returned unchanged. Every other code passes an HRESULT to AtlThrow; the
    /// default case then returns 0 instead of the code.
    /// </summary>
    internal static int CrtErrorCheck(int nError)
    {
        switch (nError)
        {
            case 0:
            case ErrnoTruncate:
                return nError;
            case ErrnoNoMemory:
                AtlThrow(HResultOutOfMemory);
                AtlThrow(HResultInvalidArg);
                return nError;
            case ErrnoInvalid:
            case ErrnoRange:
                AtlThrow(HResultInvalidArg);
                return nError;
            default:
                AtlThrow(HResultFail);
                return 0;
        }
    }

    internal static void CopyCharsChecked(char* _S1, uint _N1, char* _S2, uint _N)
    {
        // wmemcpy_s results 0 and ErrnoTruncate return quietly; each other result is handed to
        // AtlThrow as an HRESULT.
        switch (wmemcpy_s(_S1, _N1, _S2, _N))
        {
            case 0:
            case ErrnoTruncate:
                return;
            case ErrnoNoMemory:
                AtlThrow(HResultOutOfMemory);
                AtlThrow(HResultInvalidArg);
                AtlThrow(HResultFail);
                return;
            case ErrnoInvalid:
            case ErrnoRange:
                AtlThrow(HResultInvalidArg);
                AtlThrow(HResultFail);
                return;
            default:
                AtlThrow(HResultFail);
                return;
        }
    }

    /// <summary>
    /// Counts characters up to the first null character; a null pointer counts as length 0.
    /// </summary>
    internal static int AtlStringLength(char* str)
    {
        if (str == null)
            return 0;
        char* end = str;
        while (*end != '\0')
            end++;
        return (int)(end - str);
    }

    internal static int HasString(char* psz, uint nMaxLength)
    {
        return psz == null ? 0 : 1;
    }

    internal static void CriticalSectionNoOp(ATL.CComCriticalSection* section)
    {
    }

    internal static int CriticalSectionInit(ATL.CComCriticalSection* section)
    {
        int result = 0;
        // A zero result from InitializeCriticalSectionEx is turned into an HRESULT from the thread's
        // last error, so that error must be read before any other API call.
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)section, 0u, 0u) == 0)
            result = HRESULT_FROM_WIN32(GetLastError());
        return result;
    }

    internal static int CriticalSectionTerm(ATL.CComCriticalSection* section)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)section);
        return 0;
    }

    internal static HINSTANCE__* GetResourceInstance(ATL.CAtlBaseModule* module)
    {
        // The resource instance handle is read from offset 4 of the base module.
        return *(HINSTANCE__**)((byte*)module + 4);
    }

    internal static ATL.ATLSTRINGRESOURCEIMAGE* FindStringResourceImage(HINSTANCE__* hInstance, uint id)
    {
        // Each resource block holds 16 string ids, so block = id / 16 + 1. For example, id 37 is
        // looked up in block 3, and AtlGetStringResourceImage then picks the id within that block.
        HRSRC__* resource = FindResourceW(hInstance, (ushort)((id >> 4) + 1u), 6);
        if (resource == null)
            return null;
        return AtlGetStringResourceImage(hInstance, resource, id);
    }

    internal static ATL.ATLSTRINGRESOURCEIMAGE* FindStringResourceImage(HINSTANCE__* hInstance, uint id, ushort wLanguage)
    {
        // Same block arithmetic as the overload above, with the lookup restricted to the given
        // language.
        HRSRC__* resource = FindResourceExW(hInstance, 6, (ushort)((id >> 4) + 1u), wLanguage);
        if (resource == null)
            return null;
        return AtlGetStringResourceImage(hInstance, resource, id);
    }

    internal static ATL.CComBSTR* ComBstrCopy(ATL.CComBSTR* bstr, ATL.CComBSTR* src)
    {
        // The destination takes the duplicate even when it is null. Throwing only when the source
        // was non-null means a null source gives a null copy without an error.
        char* copy = ComBstrDuplicate(src);
        *(char**)bstr = copy;
        if (*(char**)src != null && copy == null)
            AtlThrow(HResultOutOfMemory);
        return bstr;
    }

    internal static char* ComBstrDuplicate(ATL.CComBSTR* bstr)
    {
        char* value = *(char**)bstr;
        if (value == null)
            return null;
        // Copies by byte length rather than up to the first null character, so any embedded null
        // characters in the BSTR are kept.
        return SysAllocStringByteLen((sbyte*)value, SysStringByteLen(value));
    }

    internal static bool ComBstrIsEmpty(ATL.CComBSTR* bstr)
    {
        return *(char**)bstr == null;
    }

    internal static ATL.CComVariant* ComVariantCopy(ATL.CComVariant* variant, ATL.CComVariant* varSrc)
    {
        *(short*)variant = 0;
        int hr = VariantCopy((tagVARIANT*)variant, (tagVARIANT*)varSrc);
        if (hr < 0)
        {
            *(short*)variant = VariantTypeError;
            *(int*)((byte*)variant + 8) = hr;
            AtlThrow(hr);
        }
        return variant;
    }

    internal static int ComVariantInternalCopy(ATL.CComVariant* variant, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)variant, pSrc);
    }

    internal static void ComVariantCopyChecked(ATL.CComVariant* variant, tagVARIANT* pSrc)
    {
        // Unlike ComVariantCopy, the destination's type is not reset first. On failure it records
        // the error type and HRESULT the same way and then throws.
        int hr = VariantCopy((tagVARIANT*)variant, pSrc);
        if (hr < 0)
        {
            *(short*)variant = VariantTypeError;
            *(int*)((byte*)variant + 8) = hr;
            AtlThrow(hr);
        }
    }

    internal static ATL.CHandle* HandleMove(ATL.CHandle* handle, ATL.CHandle* h)
    {
        // The value is read before the source is cleared, so moving a handle onto itself keeps the
        // original value instead of losing it.
        void* value = *(void**)h;
        *(void**)h = null;
        *(void**)handle = value;
        return handle;
    }

    /// <summary>
    /// Returns the handle and nulls the field, so the caller now owns the returned handle.
    /// </summary>
    internal static void* HandleDetach(ATL.CHandle* handle)
    {
        void* value = *(void**)handle;
        *(void**)handle = null;
        return value;
    }

    internal static ATL.CAtlReleaseManagedClassFactories* ReleaseManagedClassFactoriesInit(ATL.CAtlReleaseManagedClassFactories* factories)
    {
        return factories;
    }

    internal static void RegisterExitCleanup()
    {
        // Registers ExitCleanup with _atexit_m.
        _atexit_m((delegate*<void>)&ExitCleanup);
    }

    internal static ATL.CRegKey* RegKeyMove(ATL.CRegKey* regKey, ATL.CRegKey* key)
    {
        *(HKEY__**)regKey = null;
        uint samWOW64 = *(uint*)((byte*)key + 4);
        ATL.CAtlTransactionManager* transactionManager = *(ATL.CAtlTransactionManager**)((byte*)key + 8);
        HKEY__* hKey = *(HKEY__**)key;
        *(HKEY__**)key = null;
        *(uint*)((byte*)key + 4) = 0u;
        *(ATL.CAtlTransactionManager**)((byte*)key + 8) = null;
        RegKeyAttach(regKey, hKey);
        *(uint*)((byte*)regKey + 4) = samWOW64;
        *(ATL.CAtlTransactionManager**)((byte*)regKey + 8) = transactionManager;
        return regKey;
    }

    internal static HKEY__* RegKeyDetach(ATL.CRegKey* regKey)
    {
        // Clears the handle, the flags and the transaction manager, and returns only the handle to
        // the caller.
        HKEY__* hKey = *(HKEY__**)regKey;
        *(HKEY__**)regKey = null;
        *(uint*)((byte*)regKey + 4) = 0u;
        *(ATL.CAtlTransactionManager**)((byte*)regKey + 8) = null;
        return hKey;
    }

    internal static int WinModuleTerm(ATL._ATL_WIN_MODULE70* pWinModule, HINSTANCE__* hInst)
    {
        if (pWinModule == null)
            return HResultInvalidArg;
        // A size field of 0 means the module is already terminated, and any size other than
        // WinModuleSize is rejected as an invalid argument.
        uint size = *(uint*)pWinModule;
        if (size == 0u)
            return 0;
        if (size != WinModuleSize)
            return HResultInvalidArg;
        // The window-class array sits at offset 32, and its element count is read on each pass
        // from offset 36.
        ATL.CSimpleArray* classInfo = (ATL.CSimpleArray*)((byte*)pWinModule + 32);
        for (int i = 0; i < *(int*)((byte*)pWinModule + 36); i++)
            UnregisterClassW(*SimpleArrayAt(classInfo, i), hInst);
        SimpleArrayRemoveAll(classInfo);
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)pWinModule + 4));
        *(uint*)pWinModule = 0u;
        return 0;
    }

    internal static void* HeapAllocate(ATL.CWin32Heap* heap, uint nBytes)
    {
        // The heap handle is read from offset 4 of the heap object, and the allocation is made
        // with flags 0.
        return HeapAlloc(*(void**)((byte*)heap + 4), 0u, nBytes);
    }

    internal static uint HeapGetSize(ATL.CWin32Heap* heap, void* p)
    {
        return HeapSize(*(void**)((byte*)heap + 4), 0u, p);
    }

    internal static void* StringDataGetData(ATL.CStringData* data)
    {
        // Character data starts right after a 16-byte header.
        return (byte*)data + 16;
    }

    internal static bool StringDataIsLocked(ATL.CStringData* data)
    {
        // The field at offset 12 is tested: negative means locked, and greater than 1 means
        // shared.
        return *(int*)((byte*)data + 12) < 0;
    }

    internal static bool StringDataIsShared(ATL.CStringData* data)
    {
        return *(int*)((byte*)data + 12) > 1;
    }

    internal static ATL.CNilStringData* NilStringDataInit(ATL.CNilStringData* data)
    {
        *(void**)data = null;
        *(int*)((byte*)data + 12) = 2;
        *(int*)((byte*)data + 4) = 0;
        *(int*)((byte*)data + 8) = 0;
        *(short*)((byte*)data + 16) = 0;
        *(short*)((byte*)data + 18) = 0;
        return data;
    }

    internal static int CompareNoCase(char* pszA, char* pszB)
    {
        return _wcsicmp(pszA, pszB);
    }

    internal static int StringSpanIncluding(char* pszBlock, char* pszSet)
    {
        return (int)wcsspn(pszBlock, pszSet);
    }

    internal static int StringSpanExcluding(char* pszBlock, char* pszSet)
    {
        return (int)wcscspn(pszBlock, pszSet);
    }

    internal static int SafeStringLength(char* pszSrc)
    {
        if (pszSrc == null)
            return 0;
        char* end = pszSrc;
        while (*end != '\0')
            end++;
        return (int)(end - pszSrc);
    }

    internal static int SafeStringLength(char* pszSrc, int nLength)
    {
        return nLength;
    }

    internal static void CopyStringChars(char* pszDest, int nDestLength, char* pszSrc, int nSrcLength)
    {
        // -1 asks for the length to be measured here; one is added so the terminating null
        // character is copied too. For example, "abc" gives nSrcLength 4, and a null source gives
        // 1.
        if (nSrcLength == -1)
        {
            int length = 0;
            if (pszSrc != null)
            {
                char* end = pszSrc;
                while (*end != '\0')
                    end++;
                length = (int)(end - pszSrc);
            }
            nSrcLength = length + 1;
        }
        switch (wmemcpy_s(pszDest, (uint)nDestLength, pszSrc, (uint)nSrcLength))
        {
            case 0:
            case ErrnoTruncate:
                return;
            case ErrnoNoMemory:
                AtlThrow(HResultOutOfMemory);
                AtlThrow(HResultInvalidArg);
                AtlThrow(HResultFail);
                return;
            case ErrnoInvalid:
            case ErrnoRange:
                AtlThrow(HResultInvalidArg);
                AtlThrow(HResultFail);
                return;
            default:
                AtlThrow(HResultFail);
                return;
        }
    }

    internal static ATL.CStringData* StringMgrGetNilString(ATL.CAtlStringMgr* manager)
    {
        // The nil string data is embedded at offset 8 of the manager. It is AddRef'd before it is
        // returned, so the caller holds a reference.
        ATL.CStringData* nilData = (ATL.CStringData*)((byte*)manager + 8);
        StringDataAddRef(nilData);
        return nilData;
    }

    internal static ATL.IAtlStringMgr* StringMgrGetInterface(ATL.CAtlStringMgr* manager)
    {
        return (ATL.IAtlStringMgr*)manager;
    }

    internal static void StringMgrNoOp()
    {
    }

    internal static void StringMgrDestroy(ATL.CAtlStringMgr* manager)
    {
    }

    internal static ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* StringMgrStaticInitializerInit(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* initializer)
    {
        // Called only for its side effect of creating the manager instance; the returned value is
        // discarded.
        StringMgrGetInstance();
        return initializer;
    }

    internal static void StringMgrStaticInitialize()
    {
        StringMgrGetInstance();
    }

    internal static void GdiplusDelete(void* in_pVoid)
    {
        // Memory from GdiplusNew comes from GdipAlloc and must go back through GdipFree as done
        // here.
        GdipFree(in_pVoid);
    }

    internal static void* GdiplusNew(uint in_size)
    {
        return GdipAlloc(in_size);
    }

    internal static void GdiplusDeleteArray(void* in_pVoid)
    {
        GdipFree(in_pVoid);
    }

    internal static Gdiplus.SizeF* SizeFCopy(Gdiplus.SizeF* target, Gdiplus.SizeF* size)
    {
        *(float*)target = *(float*)size;
        *(float*)((byte*)target + 4) = *(float*)((byte*)size + 4);
        return target;
    }

    internal static Gdiplus.Size* SizeCopy(Gdiplus.Size* target, Gdiplus.Size* size)
    {
        *(int*)target = *(int*)size;
        *(int*)((byte*)target + 4) = *(int*)((byte*)size + 4);
        return target;
    }

    internal static Gdiplus.PointF* PointFCopy(Gdiplus.PointF* target, Gdiplus.PointF* point)
    {
        *(float*)target = *(float*)point;
        *(float*)((byte*)target + 4) = *(float*)((byte*)point + 4);
        return target;
    }

    internal static Gdiplus.Point* PointCopy(Gdiplus.Point* target, Gdiplus.Point* point)
    {
        *(int*)target = *(int*)point;
        *(int*)((byte*)target + 4) = *(int*)((byte*)point + 4);
        return target;
    }

    internal static Gdiplus.Status ImageSetStatus(Gdiplus.Image* image, Gdiplus.Status status)
    {
        // Only a failing status is recorded at offset 8, so a later Ok result never erases an
        // earlier error.
        if (status != Gdiplus.Status.Ok)
        {
            *(Gdiplus.Status*)((byte*)image + 8) = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.StringFormat* StringFormatCopy(Gdiplus.StringFormat* format, Gdiplus.StringFormat* source)
    {
        *(Gdiplus.GpStringFormat**)format = null;
        *(Gdiplus.Status*)((byte*)format + 4) = GdipCloneStringFormat(*(Gdiplus.GpStringFormat**)source, (Gdiplus.GpStringFormat**)format);
        return format;
    }

    internal static void GraphicsPathInit(Gdiplus.GraphicsPath* path, Gdiplus.GpPath* nativePath)
    {
        *(Gdiplus.GpPath**)path = nativePath;
    }

    internal static Gdiplus.Status GraphicsPathSetStatus(Gdiplus.GraphicsPath* path, Gdiplus.Status status)
    {
        if (status != Gdiplus.Status.Ok)
        {
            *(Gdiplus.Status*)((byte*)path + 4) = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static Gdiplus.Status ImageSave(Gdiplus.Image* image, char* filename, _GUID* clsidEncoder, Gdiplus.EncoderParameters* encoderParams)
    {
        // The native image is read from offset 4, and a failed save is recorded at offset 8 just
        // as ImageSetStatus does.
        Gdiplus.Status status = GdipSaveImageToFile(*(Gdiplus.GpImage**)((byte*)image + 4), filename, clsidEncoder, encoderParams);
        if (status != Gdiplus.Status.Ok)
        {
            *(Gdiplus.Status*)((byte*)image + 8) = status;
            return status;
        }
        return Gdiplus.Status.Ok;
    }

    internal static void ImageSetNativeImage(Gdiplus.Image* image, Gdiplus.GpImage* nativeImage)
    {
        *(Gdiplus.GpImage**)((byte*)image + 4) = nativeImage;
    }

    internal static Gdiplus.Status GetImageEncodersSize(uint* numEncoders, uint* size)
    {
        return GdipGetImageEncodersSize(numEncoders, size);
    }

    internal static Gdiplus.Status GetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders)
    {
        return GdipGetImageEncoders(numEncoders, size, encoders);
    }

    internal static int ComputePitch(int nWidth, int nBPP)
    {
        // Rounds each row up to a whole number of 32-bit units and returns the size in bytes. For
        // example, width 10 at 24 bits gives (240 + 31) / 32 = 8 units, which is 32 bytes.
        return (nWidth * nBPP + 31) / 32 << 2;
    }

    internal static ATL.ATLImplementationDetails.CImageStaticInitializer* ImageStaticInitializerInit(ATL.ATLImplementationDetails.CImageStaticInitializer* initializer)
    {
        // Both calls run only to create the two shared instances; their results are discarded.
        ImageGetInitGdiPlusInstance();
        ImageGetDCCacheInstance();
        return initializer;
    }

    internal static ATL.CImage.CInitGDIPlus* InitGdiPlusInit(ATL.CImage.CInitGDIPlus* init)
    {
        *(uint*)init = 0u;
        *(int*)((byte*)init + 28) = 0;
        *(int*)((byte*)init + 32) = 0;
        if (InitializeCriticalSectionEx((_RTL_CRITICAL_SECTION*)((byte*)init + 4), 0u, 0u) == 0)
            *(int*)((byte*)init + 32) = HRESULT_FROM_WIN32(GetLastError());
        return init;
    }

    internal static void InitGdiPlusDestroy(ATL.CImage.CInitGDIPlus* init)
    {
        // Release runs before the critical section is deleted, because Release itself enters that
        // section.
        InitGdiPlusRelease(init);
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)init + 4));
    }

    internal static void InitGdiPlusRelease(ATL.CImage.CInitGDIPlus* init)
    {
        _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)((byte*)init + 4);
        EnterCriticalSection(section);
        uint token = *(uint*)init;
        // The token is checked so GdiplusShutdown runs only for a started session. Resetting the
        // token to 0 makes a repeated release do nothing.
        if (token != 0u)
            GdiplusShutdown(token);
        *(uint*)init = 0u;
        LeaveCriticalSection(section);
    }

    internal static void InitGdiPlusIncrementCount(ATL.CImage.CInitGDIPlus* init)
    {
        _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)((byte*)init + 4);
        EnterCriticalSection(section);
        *(int*)((byte*)init + 28) += 1;
        LeaveCriticalSection(section);
    }

    internal static void InitGdiPlusDecrementCount(ATL.CImage.CInitGDIPlus* init)
    {
        _RTL_CRITICAL_SECTION* section = (_RTL_CRITICAL_SECTION*)((byte*)init + 4);
        EnterCriticalSection(section);
        *(int*)((byte*)init + 28) -= 1;
        // Releases GDI+ when the count drops from 1 to 0; a drop from 2 to 1 leaves it running.
        // Release enters the same critical section again, which the owning thread is allowed to
        // do.
        if (*(int*)((byte*)init + 28) == 0)
            InitGdiPlusRelease(init);
        LeaveCriticalSection(section);
    }

    internal static ATL.CImage.CDCCache* DCCacheInit(ATL.CImage.CDCCache* cache)
    {
        // The cache holds four DC slots, and all four start empty.
        HDC__** pooled = (HDC__**)cache;
        pooled[0] = null;
        pooled[1] = null;
        pooled[2] = null;
        pooled[3] = null;
        return cache;
    }

    internal static void DCCacheDestroy(ATL.CImage.CDCCache* cache)
    {
        int i = 0;
        do
        {
            // Deletes each non-null DC among the four slots; the slots themselves are not cleared
            // afterwards.
            HDC__* dc = ((HDC__**)cache)[i];
            if (dc != null)
                DeleteDC(dc);
            ++i;
        } while (i < 4);
    }

    internal static void ImageDeleteBitmap(ATL.CImage* image)
    {
        // The bitmap handle at offset 4 is checked first, and DeleteObject is applied only to the
        // handle that ImageDetach returns.
        if (*(void**)((byte*)image + 4) != null)
            DeleteObject(ImageDetach(image));
    }

    internal static bool ImageInitGdiPlus()
    {
        // Passes the shared GDI+ startup instance to InitGdiPlusStartup and returns its result.
        return InitGdiPlusStartup(ImageGetInitGdiPlusInstance());
    }

    internal static void ExceptionPtrDestroy(std.exception_ptr* exception)
    {
        __ExceptionPtrDestroy(exception);
    }

    internal static std.exception_ptr* ExceptionPtrCopy(std.exception_ptr* exception, std.exception_ptr* _Rhs)
    {
        __ExceptionPtrCopy(exception, _Rhs);
        return exception;
    }

    internal static int MaxSize()
    {
        return int.MaxValue;
    }

    internal static void CharAssign(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    internal static std._Container_proxy* ContainerProxyInit(std._Container_proxy* proxy)
    {
        *(void**)proxy = null;
        *(void**)((byte*)proxy + 4) = null;
        return proxy;
    }

    internal static std._Container_base12* ContainerBaseInit(std._Container_base12* container)
    {
        *(void**)container = null;
        return container;
    }

    internal static std._Container_base12* ContainerBaseInit(std._Container_base12* container, std._Container_base12* other)
    {
        *(void**)container = null;
        return container;
    }

    internal static void ContainerBaseDestroy(std._Container_base12* container)
    {
        OrphanAll(container);
    }

    internal static std._Iterator_base12* IteratorBaseCopy(std._Iterator_base12* iterator, std._Iterator_base12* _Right)
    {
        *(void**)iterator = null;
        *(void**)((byte*)iterator + 4) = null;
        IteratorBaseAssign(iterator, _Right);
        return iterator;
    }

    internal static uint GetByteCount(uint _Count)
    {
        return _Count;
    }

    internal static void* AllocateRaw(uint _Bytes)
    {
        return @new(_Bytes);
    }
}
