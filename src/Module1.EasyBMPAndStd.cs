internal partial class Module1
{
	/// <summary>
	/// Turns on the shared EasyBMPwarnings flag, which GetEasyBMPwarningState reports back; nothing
	/// here turns it off again.
	/// </summary>
	internal static void SetEasyBMPwarningsOn()
	{
		EasyBMPwarnings = true;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool GetEasyBMPwarningState()
	{
		return EasyBMPwarnings;
	}

	/// <summary>
	/// Multiplies base by itself exponent times, starting from 1, so any exponent of zero or below
	/// returns 1. For example, IntPow(2, 8) runs the loop eight times and gives 256.
	/// </summary>
	internal static int IntPow(int @base, int exponent)
	{
		int
			output = 1;

		for (; 0 < exponent; exponent--)
			output *= @base;
		return output;
	}

	/// <summary>
	/// Writes the 16-bit value at offset 0 and zeroes the 16-bit fields at offsets 8 and 10. Every
	/// other field is left as it was and must be filled by the caller. The same pointer is returned
	/// so the call can be chained.
	/// </summary>
	internal static unsafe BMFH* InitFileHeader(BMFH* header)
	{
		*(short*)header = 0x4D42;
		*(short*)((byte*)header + 8) = 0;
		*(short*)((byte*)header + 10) = 0;
		return header;
	}

	/// <summary>
	/// Reverses the byte order of the 16-bit fields at offsets 0, 8 and 10 and the 32-bit fields at
	/// offsets 4 and 12, leaving other bytes untouched. For example, 0x11223344 becomes 0x44332211.
	/// Applying it twice restores the header, so callers must swap exactly once per conversion.
	/// </summary>
	internal static unsafe void SwapFileHeaderBytes(BMFH* header)
	{
		uint x;
		ushort x2;

		x2 = *(ushort*)header;
		*(ushort*)header = (ushort)((x2 << 8) | (x2 >> 8));
		x = *(uint*)((byte*)header + 4);
		*(uint*)((byte*)header + 4) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x2 = *(ushort*)((byte*)header + 8);
		*(ushort*)((byte*)header + 8) = (ushort)((x2 << 8) | (x2 >> 8));
		x2 = *(ushort*)((byte*)header + 10);
		*(ushort*)((byte*)header + 10) = (ushort)((x2 << 8) | (x2 >> 8));
		x = *(uint*)((byte*)header + 12);
		*(uint*)((byte*)header + 12) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
	}

	/// <summary>
	/// Sets the 16-bit field at offset 12 to 1, stores 3780 at offsets 24 and 28, and zeroes
	/// offsets 16, 32 and 36. Fields at offsets 0 to 11 and 14 are not touched here.
	/// </summary>
	internal static unsafe BMIH* InitInfoHeader(BMIH* header)
	{
		*(short*)((byte*)header + 12) = 1;
		*(int*)((byte*)header + 16) = 0;
		*(int*)((byte*)header + 24) = 3780;
		*(int*)((byte*)header + 28) = 3780;
		*(int*)((byte*)header + 32) = 0;
		*(int*)((byte*)header + 36) = 0;
		return header;
	}

	/// <summary>
	/// Reverses the byte order of every field in the header: 32-bit values at offsets 0, 4, 8 and
	/// 16 through 36, and 16-bit values at 12 and 14. As with the file header, a second call undoes
	/// the first.
	/// </summary>
	internal static unsafe void SwapInfoHeaderBytes(BMIH* header)
	{
		uint x;
		ushort y;

		x = *(uint*)header;
		*(uint*)header = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 4);
		*(uint*)((byte*)header + 4) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 8);
		*(uint*)((byte*)header + 8) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		y = *(ushort*)((byte*)header + 12);
		*(ushort*)((byte*)header + 12) = (ushort)((y << 8) | (y >> 8));
		y = *(ushort*)((byte*)header + 14);
		*(ushort*)((byte*)header + 14) = (ushort)((y << 8) | (y >> 8));
		x = *(uint*)((byte*)header + 16);
		*(uint*)((byte*)header + 16) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 20);
		*(uint*)((byte*)header + 20) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 24);
		*(uint*)((byte*)header + 24) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 28);
		*(uint*)((byte*)header + 28) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 32);
		*(uint*)((byte*)header + 32) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
		x = *(uint*)((byte*)header + 36);
		*(uint*)((byte*)header + 36) = (x >> 24) | ((x >> 8) & 0xFF00u) | ((x << 8) & 0xFF0000u) | (x << 24);
	}

	/// <summary>
	/// The BMP accessors read fixed offsets: bit depth at 0, width at 4, height at 8.
	/// </summary>
	internal static unsafe int TellBitDepth(BMP* bitmap)
	{
		return *(int*)bitmap;
	}

	internal static unsafe int TellHeight(BMP* bitmap)
	{
		return *(int*)((byte*)bitmap + 8);
	}

	internal static unsafe int TellWidth(BMP* bitmap)
	{
		return *(int*)((byte*)bitmap + 4);
	}

	/// <summary>
	/// A depth of 32 is capped at 2^24 = 16777216 colors, the same count as depth 24. Other depths
	/// give 2^depth, so depth 8 gives 256 and depth 1 gives 2.
	/// </summary>
	internal static unsafe int TellNumberOfColors(BMP* bitmap)
	{
		int n;

		n = *(int*)bitmap;
		if (n == 32)
			n = IntPow(2, 24);
		else
			n = IntPow(2, n);
		return n;
	}

	/// <summary>
	/// Fails in two cases: when the stream is already at end of file before reading, or when fread
	/// returns fewer than number items. A short read at the very end therefore reports false even
	/// though some bytes were stored in buffer.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool SafeFread(sbyte* buffer, int size, int number, _iobuf* fp)
	{
		if (feof(fp) != 0)
		{
			// already at EOF before we began -- a true EOF error
			return false;
		}
		if ((int)fread(buffer, (uint)size, (uint)number, fp) < number)
		{
			return false;
		}
		// all other conditions nominal
		return true;
	}

	/// <summary>
	/// Each DPI is scaled by 39.37007874015748 and truncated, so 96 DPI is stored as 3779.
	/// </summary>
	internal static unsafe void SetDPI(BMP* bitmap, int HorizontalDPI, int VerticalDPI)
	{
		*(int*)((byte*)bitmap + 20) = (int)(HorizontalDPI * 39.37007874015748);
		*(int*)((byte*)bitmap + 24) = (int)(VerticalDPI * 39.37007874015748);
	}

	/// <summary>
	/// A stored value of zero is first replaced by 3780, so this getter can write to the bitmap.
	/// Dividing back gives 3780 / 39.37... = 96.01, which truncates to 96.
	/// </summary>
	internal static unsafe int TellVerticalDPI(BMP* bitmap)
	{
		if (*(int*)((byte*)bitmap + 24) == 0)
			*(int*)((byte*)bitmap + 24) = 3780;
		return (int)(*(int*)((byte*)bitmap + 24) / 39.37007874015748);
	}

	internal static unsafe int TellHorizontalDPI(BMP* bitmap)
	{
		if (*(int*)((byte*)bitmap + 20) == 0)
			*(int*)((byte*)bitmap + 20) = 3780;
		return (int)(*(int*)((byte*)bitmap + 20) / 39.37007874015748);
	}

	/// <summary>
	/// Copies the inclusive source rectangle FromL..FromR by FromT..FromB into To, with its
	/// top-left corner at (ToX, ToY). Transparent is passed to PixelToPixelCopyTransparent for each
	/// pixel.
	/// </summary>
	internal static unsafe void RangedPixelToPixelCopyTransparent(BMP* From, int FromL, int FromR,
			int FromB, int FromT, BMP* To,
			int ToX, int ToY,
			RGBApixel* Transparent)
	{
		int
			i, j;
		int
			k;
		int
			fromWidth, fromHeight, toWidth, toHeight;

		// FromB and FromT are swapped when FromB is smaller, so the loop below can count rows
		// upward from FromT to FromB.
		if (FromB < FromT)
		{
			k = FromT;
			FromT = FromB;
			FromB = k;
		}

		// The rectangle is clamped to the source size first and then to the room left in the
		// destination.
		fromWidth = *(int*)((byte*)From + 4);
		if (FromR >= fromWidth)
			FromR = fromWidth - 1;
		if (FromL < 0)
			FromL = 0;

		fromHeight = *(int*)((byte*)From + 8);
		if (FromB >= fromHeight)
			FromB = fromHeight - 1;
		if (FromT < 0)
			FromT = 0;

		toWidth = *(int*)((byte*)To + 4);
		// For example, with FromL=2, FromR=10, ToX=5 and a destination width of 10, the test gives
		// 13 >= 10. FromR becomes 2 + 5 - 1 = 6, so columns 2..6 land on destination columns 5..9.
		if (FromR - FromL + ToX >= toWidth)
			FromR = FromL + (toWidth - ToX) - 1;
		toHeight = *(int*)((byte*)To + 8);
		if (FromB - FromT + ToY >= toHeight)
			FromB = FromT + (toHeight - ToY) - 1;

		// Each source pixel (j, i) goes to (ToX + j - FromL, ToY + i - FromT). If clamping makes
		// FromR less than FromL or FromB less than FromT, no pixels are copied.
		for (i = FromT; i <= FromB; i++)
		{
			for (j = FromL; j <= FromR; j++)
			{
				PixelToPixelCopyTransparent(From, j, i, To, ToX - FromL + j, i + ToY - FromT, Transparent);
			}
		}
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static bool EasyBMPcheckDataSize()
	{
		return true;
	}

	/// <summary>
	/// The sentry counts as ready when the byte at offset 4 is nonzero.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool IsSentryOk(std.ostream.sentry* sentry)
	{
		return *((byte*)sentry + 4) != 0;
	}

	internal static void Nop()
	{
	}

	internal static unsafe int SendMessage(HWND__* hWnd, uint Msg, uint wParam, int lParam)
	{
		return SendMessageW(hWnd, Msg, wParam, lParam);
	}

	/// <summary>
	/// _N counts 2-byte chars, so it is doubled into a byte count for memmove. The call then
	/// handles overlapping ranges correctly.
	/// </summary>
	internal static unsafe char* wmemmove(char* _S1, char* _S2, uint _N)
	{
		return (char*)memmove(_S1, _S2, _N << 1);
	}

	internal static unsafe void delete(void* pointer, void* size)
	{
		free(pointer);
	}

	/// <summary>
	/// Compares the bytes as unsigned values, and the first position that differs decides the
	/// result. For example, 0x80 is greater than 0x7F, which would not hold for signed bytes. Zero
	/// _Count returns 0.
	/// </summary>
	internal static unsafe int CompareBytes(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		byte left;
		byte right;

		for (uint index = 0u; index < _Count; index++)
		{
			left = ((byte*)_First1)[index];
			right = ((byte*)_First2)[index];
			if (left < right)
				return -1;
			if (left > right)
				return 1;
		}
		return 0;
	}

	internal static unsafe sbyte* MoveChars(sbyte* _First1, sbyte* _First2, uint _Count)
	{
		return (sbyte*)memmove(_First1, _First2, _Count);
	}

	internal static unsafe sbyte ToChar(int* _Meta)
	{
		return (sbyte)*_Meta;
	}

	/// <summary>
	/// Masking with 0xFF maps a char of -1 to 255, so no real character can be mistaken for the -1
	/// end-of-file value.
	/// </summary>
	internal static unsafe int ToInt(sbyte* _Ch)
	{
		return *_Ch & 0xFF;
	}

	/// <summary>
	/// Maps -1 to 0 and passes every other value through unchanged, so the result is never -1.
	/// </summary>
	internal static unsafe int NotEof(int* _Meta)
	{
		int
			n;

		n = *_Meta;
		if (n == -1)
			n = 0;
		return n;
	}

	/// <summary>
	/// Reads the proxy pointer at offset 0. A null proxy gives a null result; otherwise the result
	/// is the address of the slot 4 bytes into the proxy. This assumes 32-bit pointers.
	/// </summary>
	internal static unsafe std._Iterator_base12** GetFirstIterator(std._Container_base12* container)
	{
		uint i;
		int n;

		i = *(uint*)container;
		n = 0;
		if (i != 0)
			n = (int)i + 4;
		return (std._Iterator_base12**)n;
	}

	internal static unsafe std._Iterator_base12* InitIterator(std._Iterator_base12* iterator)
	{
		*(int*)iterator = 0;
		*(int*)((byte*)iterator + 4) = 0;
		return iterator;
	}

	internal static unsafe void ClearIteratorProxy(std._Iterator_base12* iterator)
	{
		*(int*)iterator = 0;
	}

	internal static unsafe std._Iterator_base12** GetNextIteratorSlot(std._Iterator_base12* iterator)
	{
		return (std._Iterator_base12**)((byte*)iterator + 4);
	}

	internal static uint PassLength(uint _Len)
	{
		return _Len;
	}

	/// <summary>
	/// fgetc returns -1 at end of file or on error. Any other value is a byte from 0 to 255 and is
	/// stored as a signed char.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool ReadFileByte(sbyte* _Byte, _iobuf* _File)
	{
		int
			value;

		value = fgetc(_File);
		if (value == -1)
			return false;
		*_Byte = (sbyte)value;
		return true;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool WriteFileByte(sbyte _Byte, _iobuf* _File)
	{
		if (fputc(_Byte, _File) == -1)
			return false;
		return true;
	}

	/// <summary>
	/// The char is cast to byte first, so a char of -1 is pushed back as 255 instead of being
	/// passed as -1.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool UngetFileByte(sbyte* _Byte, _iobuf* _File)
	{
		if (ungetc((byte)*_Byte, _File) == -1)
			return false;
		return true;
	}

	/// <summary>
	/// The member lies at offset 112 inside owner. It is torn down as a file stream first and then
	/// as its ios base.
	/// </summary>
	internal static unsafe void DestroyMember(std.ifstream* owner)
	{
		std.ifstream* member;

		member = (std.ifstream*)((byte*)owner + 112);

		DestroyFileStream(member);
		DestroyIos((std.ios*)member);
	}

	[System.STAThread]
	internal static int Main()
	{
		bool runReturned;
		Forms.Form1 form;

		// Both calls come before the form is built because WinForms requires
		// SetCompatibleTextRenderingDefault to run before the first window is created.
		System.Windows.Forms.Application.EnableVisualStyles();
		System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
		form = new Forms.Form1();
		// runReturned records whether Run returned normally. If Run throws, the finally block disposes
		// the form; otherwise it is disposed after the block. Either way the form is disposed once.
		runReturned = false;
		try
		{
			System.Windows.Forms.Application.Run(form);
			runReturned = true;
		}
		finally
		{
			if (!runReturned)
				form.Dispose();
		}
		form.Dispose();
		return 0;
	}

	internal static unsafe void InsertValue(std.vector* list, std.@string* _Val)
	{
		VectorPushBack(list, _Val);
	}

	/// <summary>
	/// Short strings keep their characters inline at offset 4. Once the capacity at offset 24
	/// reaches 8, offset 4 instead holds a pointer to heap storage.
	/// </summary>
	internal static unsafe char* WideStringData(std.wstring* str)
	{
		char* data;

		data = (char*)((byte*)str + 4);
		if (8u <= (uint)(*(int*)((byte*)str + 24)))
			data = (char*)*(int*)data;
		return data;
	}

	/// <summary>
	/// Same layout as the wide version, but the inline buffer holds up to 15 bytes, so capacity 16
	/// and above means offset 4 holds a heap pointer.
	/// </summary>
	internal static unsafe sbyte* StringData(std.@string* str)
	{
		sbyte* data;

		data = (sbyte*)((byte*)str + 4);
		if (16u <= (uint)(*(int*)((byte*)str + 24)))
			data = (sbyte*)*(int*)data;
		return data;
	}

	internal static unsafe void ClearString(std.@string* str)
	{
		SetStringSize(str, 0u);
	}

	/// <summary>
	/// When AlwaysNoconv reports true, no converter is kept: offset 56 stays zero. PutBack reads a zero
	/// there as leave to hand the byte straight back to the file.
	/// </summary>
	internal static unsafe void InitCodecvt(std.filebuf* buffer, std.locale* _Loc)
	{
		std.codecvt* codecvt;

		codecvt = GetCodecvt(_Loc);
		if (AlwaysNoconv((std.codecvt_base*)codecvt))
		{
			*(int*)((byte*)buffer + 56) = 0;
			return;
		}
		*(int*)((byte*)buffer + 56) = (int)codecvt;
		ClearAreas((std.streambuf*)buffer);
	}

	/// <summary>
	/// The file pointer sits at offset 76. A null file, or a nonzero setvbuf result, returns null
	/// and leaves the buffer unchanged.
	/// </summary>
	internal static unsafe std.streambuf* SetBuffer(std.filebuf* buffer, sbyte* _Buffer, long _Count)
	{
		int mode;
		_iobuf* file = (_iobuf*)*(int*)((byte*)buffer + 76);

		if (file != null)
		{
			// A null buffer with a zero count selects mode 4; any other combination selects mode
			// 0.
			if (_Buffer == null && _Count == 0L)
				mode = 4;
			else
				mode = 0;
			if (setvbuf(file, _Buffer, mode, (uint)_Count) == 0)
			{
				AttachFile(buffer, file, std.filebuf._Initfl._Openfl);
				return (std.streambuf*)buffer;
			}
		}
		return null;
	}

	/// <summary>
	/// Returns _Meta on success, with -1 reported as 0, and returns -1 on failure.
	/// </summary>
	internal static unsafe int PutBack(std.filebuf* buffer, int _Meta)
	{
		std.streambuf* stream = (std.streambuf*)buffer;
		int n;
		_iobuf* file;
		sbyte* putback;

		// First try stepping back inside the current get area. This works when a character
		// precedes the read position and it equals _Meta, or _Meta is -1.
		if (GetAreaNext(stream) != null && GetAreaStart(stream) < GetAreaNext(stream)
			&& (-1 == _Meta || (byte)GetAreaNext(stream)[-1] == _Meta))
		{
			StepGetAreaBack(stream);
			n = _Meta;
			if (_Meta == -1)
				n = 0;
			return n;
		}

		file = (_iobuf*)*(int*)((byte*)buffer + 76);
		if (file != null && -1 != _Meta)
		{
			// With no converter stored at offset 56, the byte goes straight back to the file
			// through ungetc. If that fails, the one-byte putback slot below is tried instead.
			if (*(int*)((byte*)buffer + 56) == 0)
			{
				if (ungetc((byte)_Meta, file) != -1)
					return _Meta;
			}
			// The single putback byte lives at offset 60. When the get area already points there,
			// the slot is in use, so the call fails with -1.
			putback = (sbyte*)((byte*)buffer + 60);
			if (GetAreaNext(stream) != putback)
			{
				*putback = (sbyte)_Meta;
				SetPutbackBuffer(buffer);
				return _Meta;
			}
		}
		return -1;
	}

	/// <summary>
	/// LockFile and UnlockFile do nothing when no file is attached at offset 76, so they are meant
	/// to be called in pairs only while the file is open.
	/// </summary>
	internal static unsafe void UnlockFile(std.filebuf* buffer)
	{
		_iobuf* file;

		file = (_iobuf*)*(int*)((byte*)buffer + 76);
		if (file != null)
			_unlock_file(file);
	}

	internal static unsafe void LockFile(std.filebuf* buffer)
	{
		_iobuf* file;

		file = (_iobuf*)*(int*)((byte*)buffer + 76);
		if (file != null)
			_lock_file(file);
	}

	internal static unsafe std.@string** GetLast(std._Vector_alloc* vector)
	{
		return (std.@string**)((byte*)vector + 8);
	}

	internal static unsafe std.@string** GetFirst(std._Vector_alloc* vector)
	{
		return (std.@string**)((byte*)vector + 4);
	}

	internal static unsafe std.allocator* GetAllocator(std._Vector_alloc* vector)
	{
		return (std.allocator*)vector;
	}

	/// <summary>
	/// Returns the capacity the vector would grow to: 1.5 times the current capacity, or _Newsize
	/// if that is larger. For example, capacity 10 grows to 15, but _Newsize 20 gives 20.
	/// </summary>
	internal static unsafe uint CalculateGrowth(std.vector* vector, uint _Newsize)
	{
		uint capacity, growth;

		// Elements are 28 bytes each, so the byte span from first (offset 4) to end (offset 12) is
		// divided by 28.
		capacity = (uint)((*(int*)((byte*)vector + 12) - *(int*)((byte*)vector + 4)) / 28);
		growth = capacity >> 1;
		// When adding half the capacity would pass 153391689, the growth falls back to exactly
		// _Newsize. The largest byte size, 153391689 * 28 = 4294967292, still fits in a uint.
		if (153391689u - growth < capacity)
			return _Newsize;
		growth = capacity + growth;
		if (growth < _Newsize)
			growth = _Newsize;
		return growth;
	}

	internal static unsafe void MoveRange(std.vector* vector, std.@string* _First, std.@string* _Last, std.@string* _Dest)
	{
		UninitializedMove(_First, _Last, _Dest, (std.allocator*)vector);
	}

	/// <summary>
	/// Spare room exists when last (offset 8) and end (offset 12) differ.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool HasUnusedCapacity(std.vector* vector)
	{
		return *(int*)((byte*)vector + 12) != *(int*)((byte*)vector + 8);
	}

	internal static unsafe uint MaxSize(std.vector* vector)
	{
		return 153391689u;
	}

	/// <summary>
	/// Size counts the 28-byte elements from first (offset 4) to last (offset 8). Capacity below
	/// uses end (offset 12) instead of last.
	/// </summary>
	internal static unsafe uint VectorSize(std.vector* vector)
	{
		return (uint)((*(int*)((byte*)vector + 8) - *(int*)((byte*)vector + 4)) / 28);
	}

	/// <summary>
	/// A count above the maximum gives a size of uint.MaxValue instead of a wrapped product. Sizes
	/// of 4096 bytes and up go through AllocateAligned, smaller ones through new. Zero gives null.
	/// </summary>
	internal static unsafe std.@string* Allocate(std.allocator* allocator, uint _Count)
	{
		uint bytes;
		void* p;

		// For counts above the limit this product wraps around, but the next test replaces it
		// before it is used.
		bytes = _Count * 28u;
		if (153391689u < _Count)
			bytes = uint.MaxValue;
		if (bytes >= 4096u)
			p = AllocateAligned(bytes);
		else if (bytes != 0)
			p = @new(bytes);
		else
			p = null;
		return (std.@string*)p;
	}

	internal static unsafe char* WideStringData(std._Wstring_val* str)
	{
		char* data;

		data = (char*)((byte*)str + 4);
		if (8u <= (uint)(*(int*)((byte*)str + 24)))
			data = (char*)*(int*)data;
		return data;
	}

	internal static unsafe sbyte* UnwrapIterator(std._String_iterator* iterator)
	{
		return UnwrapIterator((std._String_const_iterator*)iterator);
	}

	/// <summary>
	/// An empty wide string has size 0, capacity 7 and a zero terminator in the inline buffer. The
	/// 8-character threshold in WideStringData then keeps it inline.
	/// </summary>
	internal static unsafe void InitWideString(std.wstring* str)
	{
		*(int*)((byte*)str + 20) = 0;
		*(int*)((byte*)str + 24) = 7;
		*(short*)((byte*)str + 4) = 0;
	}

	/// <summary>
	/// An empty string has size 0, capacity 15 and an inline zero terminator, matching the 16-byte
	/// threshold in StringData.
	/// </summary>
	internal static unsafe void InitString(std.@string* str)
	{
		*(int*)((byte*)str + 20) = 0;
		*(int*)((byte*)str + 24) = 15;
		*(sbyte*)((byte*)str + 4) = 0;
	}

	/// <summary>
	/// Writes the new size and then a zero at data[_Newsize]. The caller must keep _Newsize within
	/// the capacity, since nothing here checks it.
	/// </summary>
	internal static unsafe void SetStringSize(std.@string* str, uint _Newsize)
	{
		sbyte* data;

		*(int*)((byte*)str + 20) = (int)_Newsize;
		data = (sbyte*)((byte*)str + 4);
		if (16u <= (uint)(*(int*)((byte*)str + 24)))
			data = (sbyte*)*(int*)data;
		data[(int)_Newsize] = 0;
	}

	internal static unsafe uint StringSize(std.@string* str)
	{
		return (uint)(*(int*)((byte*)str + 20));
	}

	/// <summary>
	/// Counts the bytes up to the first zero, then assigns that many bytes. For example, "ab" gives
	/// n = 2, and an empty string gives n = 0.
	/// </summary>
	internal static unsafe std.@string* AssignString(std.@string* str, sbyte* _Ptr)
	{
		sbyte* end;
		int n;

		end = _Ptr;
		if (*_Ptr != 0)
		{
			do
				end = end + 1;
			while (*end != 0);
		}
		n = (int)(end - _Ptr);
		return AssignString(str, _Ptr, (uint)n);
	}

	internal static unsafe std.@string* AppendChar(std.@string* str, sbyte _Ch)
	{
		StringPushBack(str, _Ch);
		return str;
	}

	/// <summary>
	/// Points the get area at the single byte at offset 60, with the end at 61. The normal area is
	/// saved at offsets 80 and 84 only when it is not already the putback byte; a repeated putback
	/// therefore keeps the original area instead of overwriting it with the putback pointers.
	/// </summary>
	internal static unsafe void SetPutbackBuffer(std.filebuf* buffer)
	{
		std.streambuf* stream = (std.streambuf*)buffer;
		sbyte* putback;

		putback = (sbyte*)((byte*)buffer + 60);
		if (GetAreaStart(stream) != putback)
		{
			*(int*)((byte*)buffer + 80) = (int)GetAreaStart(stream);
			*(int*)((byte*)buffer + 84) = (int)GetAreaEnd(stream);
		}
		SetGetArea(stream, putback, putback, (sbyte*)((byte*)buffer + 61));
	}

	/// <summary>
	/// Undoes SetPutbackBuffer. The read position goes back to the start of the saved area, not to
	/// where reading stopped within it.
	/// </summary>
	internal static unsafe void RestoreBuffer(std.filebuf* buffer)
	{
		std.streambuf* stream = (std.streambuf*)buffer;
		sbyte* saved;

		if ((byte*)GetAreaStart(stream) == (byte*)buffer + 60)
		{
			saved = (sbyte*)*(int*)((byte*)buffer + 80);
			SetGetArea(stream, saved, saved, (sbyte*)*(int*)((byte*)buffer + 84));
		}
	}

	/// <summary>
	/// Same rule as InitCodecvt, but the converter is passed in instead of taken from a locale.
	/// </summary>
	internal static unsafe void SetCodecvt(std.filebuf* buffer, std.codecvt* _Newpcvt)
	{
		if (AlwaysNoconv((std.codecvt_base*)_Newpcvt))
		{
			*(int*)((byte*)buffer + 56) = 0;
			return;
		}
		*(int*)((byte*)buffer + 56) = (int)_Newpcvt;
		ClearAreas((std.streambuf*)buffer);
	}

	/// <summary>
	/// Adds the 64-bit value at offset 8 to the one at offset 0. FilePosition below returns only
	/// the value at offset 8.
	/// </summary>
	internal static unsafe long PositionToOffset(std.streampos* position)
	{
		return *(long*)((byte*)position + 8) + *(long*)position;
	}

	internal static unsafe long FilePosition(std.streampos* position)
	{
		return *(long*)((byte*)position + 8);
	}

	internal static unsafe void OrphanAll(std._Compressed_pair* container)
	{
		OrphanAll((std._Container_base12*)container);
	}

	internal static unsafe void OrphanAll(std._Vector_val* container)
	{
		OrphanAll((std._Container_base12*)container);
	}

	internal static unsafe std.allocator* GetAllocator(std._Compressed_pair* container)
	{
		return (std.allocator*)container;
	}

	internal static unsafe uint MaxSize(std.allocator* allocator)
	{
		return 153391689u;
	}

	internal static unsafe std.@string** GetEnd(std._Vector_alloc* vector)
	{
		return (std.@string**)((byte*)vector + 12);
	}

	internal static unsafe std.@string** GetEndRef(std._Vector_alloc* vector)
	{
		return (std.@string**)((byte*)vector + 12);
	}

	internal static unsafe std.@string** GetLastRef(std._Vector_alloc* vector)
	{
		return (std.@string**)((byte*)vector + 8);
	}

	internal static unsafe std.@string** GetFirstRef(std._Vector_alloc* vector)
	{
		return (std.@string**)((byte*)vector + 4);
	}

	internal static unsafe std._Vector_val* GetValues(std._Vector_alloc* vector)
	{
		return (std._Vector_val*)vector;
	}

	internal static unsafe std.allocator* GetAllocatorRef(std._Vector_alloc* vector)
	{
		return (std.allocator*)vector;
	}

	internal static unsafe void OrphanAll(std._Vector_alloc* vector)
	{
		OrphanAll((std._Container_base12*)vector);
	}

	/// <summary>
	/// Detaches iterators before the proxy is freed. Zeroing the pointer afterwards keeps a second
	/// call from freeing the same block again.
	/// </summary>
	internal static unsafe void FreeProxy(std._Vector_alloc* vector)
	{
		OrphanAll((std._Container_base12*)vector);
		delete((void*)*(int*)vector, (void*)8u);
		*(int*)vector = 0;
	}

	internal static unsafe void DestroyRange(std.vector* vector, std.@string* _First, std.@string* _Last)
	{
		DestroyRange(_First, _Last, (std.allocator*)vector);
	}

	internal static unsafe void MoveRange(std.vector* vector, std.@string* _First, std.@string* _Last, std.@string* _Dest, std.et tag)
	{
		UninitializedMove(_First, _Last, _Dest, (std.allocator*)vector);
	}

	internal static unsafe uint VectorCapacity(std.vector* vector)
	{
		return (uint)((*(int*)((byte*)vector + 12) - *(int*)((byte*)vector + 4)) / 28);
	}

	/// <summary>
	/// An offset equal to the size is allowed; only a larger offset calls StringOutOfRange.
	/// </summary>
	internal static unsafe void CheckOffset(std._String_val* str, uint _Off)
	{
		if ((uint)(*(int*)((byte*)str + 20)) < _Off)
			StringOutOfRange();
	}

	internal static unsafe void SwapProxy(std.lz* container, std.lz* _Right)
	{
		SwapProxy((std._Container_base12*)container, (std._Container_base12*)_Right);
	}

	/// <summary>
	/// Truncates to _Off. An _Off beyond the size calls StringOutOfRange before any change.
	/// </summary>
	internal static unsafe std.@string* EraseFrom(std.@string* str, uint _Off)
	{
		if ((uint)(*(int*)((byte*)str + 20)) < _Off)
			StringOutOfRange();
		SetStringSize(str, _Off);
		return str;
	}

	internal static unsafe char* MoveWideChars(char* _First1, char* _First2, uint _Count)
	{
		return (char*)memmove(_First1, _First2, _Count << 1);
	}

	internal static unsafe std._Vector_val* GetValues(std._Compressed_pair* container)
	{
		return (std._Vector_val*)container;
	}

	internal static unsafe std.allocator* GetAllocatorRef(std._Compressed_pair* container)
	{
		return (std.allocator*)container;
	}

	internal static unsafe std._Vector_val* GetValuesRef(std._Vector_alloc* vector)
	{
		return (std._Vector_val*)vector;
	}

	internal static unsafe std._Container_proxy** GetProxy(std._Vector_alloc* vector)
	{
		return (std._Container_proxy**)vector;
	}

	internal static unsafe void CheckOffset(std._Wstring_val* str, uint _Off)
	{
		if ((uint)(*(int*)((byte*)str + 20)) < _Off)
			WideStringOutOfRange();
	}

	internal static unsafe std._Vector_val* GetValuesRef(std._Compressed_pair* container)
	{
		return (std._Vector_val*)container;
	}

	internal static unsafe std.istream* ReadLine(std.istream* _Istr, std.@string* _Str, sbyte _Delim)
	{
		return GetLine(_Istr, _Str, _Delim);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool AreNotEqual(std.@string* _Left, std.@string* _Right)
	{
		return !StringEquals(_Left, _Right);
	}

	internal static unsafe std.@string* ForwardString(std.@string* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.@string* UnfancyString(std.@string* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe sbyte* UnfancyChars(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe std.ly* ForwardIterator(std.ly* _Arg)
	{
		return _Arg;
	}

	internal static unsafe std.@string* MoveString(std.@string* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Same size rule as Allocate: counts above 153391689 give uint.MaxValue instead of a wrapped
	/// byte count.
	/// </summary>
	internal static uint AllocationSize(uint _Count)
	{
		uint bytes;

		bytes = _Count * 28u;
		if (153391689u >= _Count)
			return bytes;
		return uint.MaxValue;
	}

	internal static unsafe char* UnfancyWideChars(char* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe std.mp* ProxyFor(std.mp* proxy, std.allocator* allocator)
	{
		return proxy;
	}

	internal static unsafe std._Vector_val* ForwardValues(std._Vector_val* _Val)
	{
		return _Val;
	}

	internal static unsafe sbyte* ForwardChars(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe std.allocator* ForwardAllocator(std.allocator* allocator)
	{
		return allocator;
	}

	internal static unsafe std.mm* ForwardCategory(std.mm* category)
	{
		return category;
	}

	internal static unsafe std.ly* UncheckedIterator(std.ly* iterator)
	{
		return iterator;
	}

	/// <summary>
	/// Same lookup as the container overload: a null proxy at offset 0 gives null, otherwise the
	/// slot 4 bytes past it.
	/// </summary>
	internal static unsafe std._Iterator_base12** GetFirstIterator(std._Vector_alloc* vector)
	{
		uint i;
		int n;

		i = *(uint*)vector;
		n = 0;
		if (i != 0)
			n = (int)i + 4;
		return (std._Iterator_base12**)n;
	}

	internal static unsafe std.istream* ForwardStream(std.istream* _Arg)
	{
		return _Arg;
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool AreEqual(std.@string* _Left, std.@string* _Right)
	{
		return StringEquals(_Left, _Right);
	}

	internal static unsafe std.@string* CopySource(std.@string* _Src)
	{
		return _Src;
	}

	internal static unsafe std._Unused_parameter* IgnoreArgument(std._Unused_parameter* unused, std.et* data)
	{
		return unused;
	}

	internal static unsafe std.@string** StorePointer(std.@string** _Dest, std.@string* _Src)
	{
		*(int*)_Dest = (int)_Src;
		return _Dest;
	}

	internal static unsafe void DestroySentry(std.istream.sentry* sentry)
	{
		DestroySentryBase((std.istream._Sentry_base*)sentry);
	}

	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool IsSentryOk(std.istream.sentry* sentry)
	{
		return *((byte*)sentry + 4) != 0;
	}

	/// <summary>
	/// Strings with different sizes at offset 20 are unequal without reading any bytes. Equal sizes
	/// fall through to a byte-by-byte comparison.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool StringEquals(std.@string* str, std.@string* _Right)
	{
		sbyte* rightData;
		sbyte* leftData;
		uint size;

		rightData = StringData(_Right);
		leftData = StringData(str);
		size = (uint)(*(int*)((byte*)str + 20));
		if ((int)size != *(int*)((byte*)_Right + 20))
			return false;
		return EqualBytes(leftData, size, rightData, size);
	}

	internal static unsafe sbyte* SourceChars(sbyte* _Src)
	{
		return _Src;
	}

	internal static unsafe sbyte* IteratorPointer(std._String_iterator* _Iter)
	{
		return (sbyte*)*(int*)((byte*)_Iter + 8);
	}

	internal static unsafe sbyte* CheckedChars(sbyte* _Ptr)
	{
		return _Ptr;
	}

	internal static unsafe void ConstructString(std.allocator* allocator, std.@string* _Ptr, std.@string* source)
	{
		InitString(_Ptr, source);
	}

	/// <summary>
	/// Sizes are compared first; zero-length inputs compare equal without touching either pointer.
	/// </summary>
	[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
	internal static unsafe bool EqualBytes(sbyte* _Left, uint _Left_size, sbyte* _Right, uint _Right_size)
	{
		if (_Left_size != _Right_size)
			return false;
		for (uint i = 0u; i < _Left_size; i++)
		{
			if (_Left[i] != _Right[i])
				return false;
		}
		return true;
	}

	internal static unsafe std.mm* PassIterator(std.wstring* str, std.mm* iterator)
	{
		return iterator;
	}

	/// <summary>
	/// Both iterators are checked for compatibility first. The byte distance between the pointers
	/// at offset 8 is then halved into characters, so positions 10 bytes apart give 5.
	/// </summary>
	internal static unsafe int IteratorDistance(std._Wstring_const_iterator* iterator, std._Wstring_const_iterator* _Right)
	{
		CheckIteratorsCompatible(iterator, _Right);
		return (*(int*)((byte*)iterator + 8) - *(int*)((byte*)_Right + 8)) >> 1;
	}
}
