/*
 * Works directly on the raw memory of native-style objects through pointers and fixed byte
 * offsets. It covers reference-counted string handles, variants, COM interface holders, character
 * traits, error codes and categories, a character string with a 16-byte inline buffer, and a
 * string stream buffer. Failed HRESULTs and empty interface holders are reported through
 * _com_issue_error. A second group is a display-function table: CreateDisplayFunctions allocates
 * one 40-byte TDLFunc into art, and the Display methods forward to a
 * Solvimex.Display.DisplayManager at offset 12 that EnsureDisplayManager creates on demand. The
 * Null methods form a table whose every entry returns 0 and does nothing.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

internal partial class Module1
{
    internal static void CheckError(int hr)
    {
        // Only negative values count as failures, so 0 and positive success codes such as 1 both
        // return without raising.
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    [SpecialName]
    internal static unsafe _bstr_t* BstrCopyConstruct(_bstr_t* self, _bstr_t* s)
    {
        // The first 4 bytes of a _bstr_t hold a pointer to shared data. The copy shares that
        // pointer rather than duplicating the string.
        int data = *(int*)s;
        *(int*)self = data;
        // A zero pointer has no counter, so it is copied as is. Otherwise the counter at offset 8
        // of the shared data is incremented, so the data outlives either holder.
        if (data != 0)
        {
            InterlockedIncrement(data + 8);
        }

        return self;
    }

    internal static unsafe void BstrAddRef(_bstr_t* self)
    {
        // Same rule as BstrCopyConstruct: the counter at offset 8 is incremented only when the
        // data pointer is non-zero.
        uint data = (uint)(*(int*)self);
        if (data != 0)
        {
            InterlockedIncrement(data + 8);
        }
    }

    internal static unsafe uint BstrDataAddRef(_bstr_t.Data_t* self)
    {
        // The reference counter sits 8 bytes into the shared data block.
        _bstr_t.Data_t* refCount = (_bstr_t.Data_t*)((IntPtr)self + 8);
        InterlockedIncrement((int*)refCount);
        // The returned count is read back after the increment, so the first extra reference on a
        // count of 1 yields 2.
        return (uint)(*(int*)refCount);
    }

    [SpecialName]
    internal static unsafe _variant_t* VariantCopyConstruct(_variant_t* self, _variant_t* varSrc)
    {
        // VariantCopy releases whatever the destination already holds. Initialising it first means
        // it starts as an empty variant rather than leftover memory.
        VariantInit((tagVARIANT*)self);
        int hr = VariantCopy((tagVARIANT*)self, (tagVARIANT*)varSrc);
        if (hr < 0)
        {
            _com_issue_error(hr);
        }

        return self;
    }

    internal static unsafe int ComErrorGetHResult(_com_error* self)
    {
        // The HRESULT is stored at byte offset 4 of the _com_error object.
        return *(int*)((IntPtr)self + 4);
    }

    [SpecialName]
    internal static unsafe std.exception_ptr* ExceptionPtrCopyConstruct(std.exception_ptr* self, std.exception_ptr* _Rhs)
    {
        // All copying work is left to __ExceptionPtrCopy. Self is returned so the call can be
        // chained like a constructor.
        __ExceptionPtrCopy((void*)self, (void*)_Rhs);
        return self;
    }

    [SpecialName]
    internal static unsafe std._Iterator_base12* IteratorBaseCopyConstruct(std._Iterator_base12* self, std._Iterator_base12* _Right)
    {
        *(int*)self = 0;
        *(int*)((IntPtr)self + 4) = 0;
        // Both words are zeroed before bek runs, so bek starts from cleared fields rather than
        // whatever the memory held.
        bek(self, _Right);
        return self;
    }

    internal static unsafe void IteratorBaseDestroy(std._Iterator_base12* self)
    {
    }

    [SpecialName]
    internal static unsafe std.bz* CopyConstructBz(std.bz* self, std.bz* other)
    {
        return self;
    }

    internal static unsafe msclr.interop.details.ce* CharBufferConstruct(msclr.interop.details.ce* self, uint _size)
    {
        *(int*)self = ckn(_size);
        return self;
    }

    internal static unsafe void CharBufferDestroy(msclr.interop.details.ce* self)
    {
        // Passes whatever is in the slot to cko. After CharBufferRelease that value is 0, not the
        // released buffer.
        cko(*(int*)self);
    }

    internal static unsafe sbyte* CharBufferGet(msclr.interop.details.ce* self)
    {
        // Reads the buffer pointer without giving up ownership. Compare CharBufferRelease.
        return (sbyte*)*(int*)self;
    }

    internal static unsafe sbyte* CharBufferRelease(msclr.interop.details.ce* self)
    {
        // Ownership moves to the caller: the slot is zeroed, so a later CharBufferDestroy no
        // longer passes this buffer to cko.
        int buffer = *(int*)self;
        *(int*)self = 0;
        return (sbyte*)buffer;
    }

    internal static unsafe cf* ShellLinkPtrConstruct(cf* self)
    {
        *(int*)self = 0;
        return self;
    }

    internal static unsafe IShellLinkW* ShellLinkPtrDereference(cf* self)
    {
        uint pointer = (uint)(*(int*)self);
        // An empty holder is passed to _com_issue_error with -2147467261 instead of being handed
        // out as a null interface pointer.
        if (pointer == 0)
        {
            _com_issue_error(-2147467261);
        }

        return (IShellLinkW*)pointer;
    }

    internal static unsafe cg* PersistFilePtrConstruct(cg* self)
    {
        *(int*)self = 0;
        return self;
    }

    internal static unsafe IPersistFile* PersistFilePtrDereference(cg* self)
    {
        uint pointer = (uint)(*(int*)self);
        // Same empty-holder rule and error code as ShellLinkPtrDereference.
        if (pointer == 0)
        {
            _com_issue_error(-2147467261);
        }

        return (IPersistFile*)pointer;
    }

    internal static unsafe ch* PropertyStorePtrConstruct(ch* self)
    {
        *(int*)self = 0;
        return self;
    }

    internal static unsafe IPropertyStore* PropertyStorePtrDereference(ch* self)
    {
        // Same empty-holder rule and error code as the other holder dereferences.
        uint pointer = (uint)(*(int*)self);
        if (pointer == 0)
        {
            _com_issue_error(-2147467261);
        }

        return (IPropertyStore*)pointer;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool PropertyStorePtrIsSet(ch* self)
    {
        int result;
        // True exactly when the holder's first word is non-zero.
        if (*(int*)self == 0)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }

        return (byte)result != 0;
    }

    internal static unsafe int CopyToPathBuffer(e.cj* _Dest, char* _Source)
    {
        // The destination is treated as a buffer of 256 wide characters. A source of 256 or more
        // characters does not fit with its terminator, and wcscpy_s then returns a non-zero error.
        return wcscpy_s((char*)_Dest, 256u, _Source);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ShellLinkPtrNotEqualsNull(cf* self, int @null)
    {
        // The second argument stands for a null literal. Only 0 is accepted, and any other value
        // raises -2147467261 before the comparison. With 0, the result is true when the holder
        // contains a pointer.
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }

        return *(int*)self != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool PersistFilePtrNotEqualsNull(cg* self, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }

        return *(int*)self != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ShellLinkPtrEqualsNull(cf* self, int @null)
    {
        // Same null-literal check as the not-equal variants. The result is the opposite: true when
        // the holder is empty.
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }

        return *(int*)self == 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool PersistFilePtrEqualsNull(cg* self, int @null)
    {
        if (@null != 0)
        {
            _com_issue_error(-2147467261);
        }

        return *(int*)self == 0;
    }

    internal static unsafe void* @new(uint size, void* _Where)
    {
        // Placement form: the size is ignored and the given address is returned unchanged, so no
        // memory is allocated.
        return _Where;
    }

    internal static unsafe void delete(void* pointer, void* place)
    {
    }

    internal static unsafe uint CharLength(sbyte* _First)
    {
        sbyte* cursor;
        uint length;
        // An empty string returns 0 without entering the loop. For "abc" the cursor stops on the
        // terminator at offset 3, giving 3.
        if (*_First == 0)
        {
            length = 0;
        }
        else
        {
            cursor = _First;
            do
            {
                cursor = (sbyte*)((IntPtr)cursor + 1);
            } while (*cursor != 0);
            length = (uint)(int)(cursor - _First);
        }

        return length;
    }

    internal static unsafe sbyte* CharMove(sbyte* _First1, sbyte* _First2, uint _Count)
    {
        sbyte* result;
        // A zero count returns the destination without calling memmove. Otherwise memmove copies
        // _Count bytes and tolerates overlapping ranges.
        if (_Count == 0)
        {
            result = _First1;
        }
        else
        {
            result = (sbyte*)memmove((void*)_First1, (void*)_First2, _Count);
        }

        return result;
    }

    internal static unsafe void CharAssign(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool CharEquals(sbyte* _Left, sbyte* _Right)
    {
        // Compares the two single characters by value.
        return (((byte)((*_Left == *_Right ? 1 : 0) != 0 ? 1 : 0)) != 0);
    }

    internal static unsafe sbyte CharToCharType(int* _Meta)
    {
        return (sbyte)(*_Meta);
    }

    internal static unsafe int CharToIntType(sbyte* _Ch)
    {
        // Goes through byte, so negative characters map to 128..255. For example, (sbyte)-1
        // becomes 255 and cannot be confused with the end-of-file value -1 from Eof.
        return (byte)(*_Ch);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool IntTypeEquals(int* _Left, int* _Right)
    {
        return (((byte)((*_Left == *_Right ? 1 : 0) != 0 ? 1 : 0)) != 0);
    }

    internal static unsafe int NotEof(int* _Meta)
    {
        int value = *_Meta;
        int result;
        // End-of-file (-1) maps to 0 so the result is never mistaken for end-of-file. Every other
        // value is returned as is.
        if (value == -1)
        {
            result = 0;
        }
        else
        {
            result = value;
        }
        return result;
    }

    internal static int Eof()
    {
        return -1;
    }

    internal static unsafe void RuntimeErrorDestroy(std.runtime_error* self)
    {
        cmb((std.exception*)self);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ErrorCategoryEquals(std.error_category* self, std.error_category* _Right)
    {
        // Categories are equal only when they are the same object, because addresses are compared,
        // not contents.
        return (((byte)((self == _Right ? 1 : 0) != 0 ? 1 : 0)) != 0);
    }

    internal static unsafe int ErrorCodeValue(std.error_code* self)
    {
        // An error_code stores its value at offset 0 and its category pointer at offset 4.
        // error_condition uses the same layout.
        return *(int*)self;
    }

    internal static unsafe std.error_category* ErrorCodeCategory(std.error_code* self)
    {
        return (std.error_category*)*(int*)((IntPtr)self + 4);
    }

    internal static unsafe std.error_condition* ErrorConditionConstruct(std.error_condition* self, int _Val, std.error_category* _Cat)
    {
        *(int*)self = _Val;
        *(int*)((IntPtr)self + 4) = (int)_Cat;
        return self;
    }

    internal static unsafe int ErrorConditionValue(std.error_condition* self)
    {
        return *(int*)self;
    }

    internal static unsafe std.error_category* ErrorConditionCategory(std.error_condition* self)
    {
        return (std.error_category*)*(int*)((IntPtr)self + 4);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ErrorConditionEquals(std.error_condition* self, std.error_condition* _Right)
    {
        int result;
        // Both the category pointer and the value must match. For example, value 5 in two
        // different categories is not equal.
        if (*(int*)((IntPtr)self + 4) == *(int*)((IntPtr)_Right + 4) && *(int*)self == *(int*)_Right)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return (byte)result != 0;
    }

    /// <summary>
    /// The default condition pairs the given value with this same category, using the
    /// error_condition layout.
    /// </summary>
    internal static unsafe std.error_condition* ErrorCategoryDefaultCondition(std.error_category* category, std.error_condition* condition, int _Errval)
    {
        *(int*)condition = _Errval;
        *(int*)((IntPtr)condition + 4) = (int)category;
        return condition;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool ErrorCategoryEquivalent(std.error_category* category, std.error_code* _Code, int _Errval)
    {
        int result;
        // True only when the code belongs to this exact category object and its value equals
        // _Errval.
        if ((int)category == *(int*)((IntPtr)_Code + 4) && *(int*)_Code == _Errval)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return (byte)result != 0;
    }

    internal static unsafe void SystemErrorDestroy(std.system_error* self)
    {
        cmb((std.exception*)self);
    }

    internal static unsafe void IosFailureDestroy(std.ios_base.failure* self)
    {
        cmb((std.exception*)self);
    }

    internal static unsafe void StringStreamDestroyBase(std.fg* self)
    {
        // The part destroyed here starts 80 bytes into the object. bih runs on it before ckw.
        std.fg* streamBase = (std.fg*)((IntPtr)self + 80);
        bih(streamBase);
        ckw((std.ft*)streamBase);
    }

    /// <summary>
    /// Size at offset 16 and capacity at offset 20 are cleared before biu runs, so biu starts from
    /// defined fields.
    /// </summary>
    internal static unsafe std.eu* StringConstruct(std.eu* self)
    {
        *(int*)((IntPtr)self + 16) = 0;
        *(int*)((IntPtr)self + 20) = 0;
        biu(self, false, 0);
        return self;
    }

    internal static unsafe std.eu* StringConstruct(std.eu* self, sbyte* _Ptr)
    {
        *(int*)((IntPtr)self + 16) = 0;
        *(int*)((IntPtr)self + 20) = 0;
        biu(self, false, 0);
        sbyte* cursor;
        uint length;
        // Measures the terminated input the same way CharLength does, then hands the pointer and
        // length to bis. An empty input gives length 0.
        if (*_Ptr == 0)
        {
            length = 0;
        }
        else
        {
            cursor = _Ptr;
            do
            {
                cursor = (sbyte*)((IntPtr)cursor + 1);
            } while (*cursor != 0);
            length = (uint)(int)(cursor - _Ptr);
        }

        // bis receives the exact length, so the terminator is not part of the count.
        bis(self, _Ptr, length);

        return self;
    }

    internal static unsafe std.eu* StringConstruct(std.eu* self, std.eu* _Right)
    {
        *(int*)((IntPtr)self + 16) = 0;
        *(int*)((IntPtr)self + 20) = 0;
        biu(self, false, 0);
        // Self is put into the same starting state as an empty string before the contents of
        // _Right are moved in.
        StringMoveFrom(self, _Right);
        return self;
    }

    internal static unsafe void StringDestroy(std.eu* self)
    {
        // Destruction calls biu with true, unlike the false passed during construction.
        biu(self, true, 0);
    }

    internal static unsafe int StringBufferPutBack(std.ge* self, int _Meta)
    {
        // Put-back needs a current position (clf) that is non-null and above cle. Otherwise -1 is
        // returned.
        if (clf((std.fl*)self) != null && clf((std.fl*)self) > cle((std.fl*)self))
        {
            if (_Meta != -1)
            {
                sbyte* previous = clf((std.fl*)self) - 1;
                // When bit 2 of the flags at offset 60 is set, only the character already before
                // the position may be put back. For example, after reading 'a', putting back 'a'
                // succeeds but 'b' returns -1.
                if ((sbyte)_Meta != *previous && (*(int*)((IntPtr)self + 60) & 2) != 0)
                {
                    return -1;
                }
            }
            // The position moves back one place before the character is stored there. End-of-file
            // (-1) moves back without writing.
            clj((std.fl*)self, -1);
            if (_Meta != -1)
            {
                *clf((std.fl*)self) = (sbyte)_Meta;
            }
            // Success returns the character, or 0 when end-of-file was put back, matching NotEof.
            int result;
            if (_Meta == -1)
            {
                result = 0;
            }
            else
            {
                result = _Meta;
            }
            return result;
        }
        return -1;
    }

    internal static unsafe int StringBufferUnderflow(std.ge* self)
    {
        if (clf((std.fl*)self) == null)
        {
            return -1;
        }
        // While characters remain before cli, the next one is returned as 0..255 without moving
        // the position.
        if (clf((std.fl*)self) < cli((std.fl*)self))
        {
            return (byte)(*clf((std.fl*)self));
        }
        // Bit 4 of the flags at offset 60 blocks this extension. A null clh also skips it.
        if ((*(int*)((IntPtr)self + 60) & 4) == 0 && clh((std.fl*)self) != null)
        {
            sbyte* seekHigh = (sbyte*)*(int*)((IntPtr)self + 56);
            if (clh((std.fl*)self) > clf((std.fl*)self) || seekHigh > clf((std.fl*)self))
            {
                // The word at offset 56 is raised to clh when below it. It then becomes the new
                // end passed to clk, so the readable range grows to the larger of the two.
                if (seekHigh < clh((std.fl*)self))
                {
                    *(int*)((IntPtr)self + 56) = (int)clh((std.fl*)self);
                }
                clk((std.fl*)self, cle((std.fl*)self), clf((std.fl*)self), (sbyte*)*(int*)((IntPtr)self + 56));
                return (byte)(*clf((std.fl*)self));
            }
        }
        return -1;
    }

    internal static unsafe void StringMoveFrom(std.eu* self, std.eu* _Right)
    {
        // A capacity below 16 means the characters live inside the object itself. Size plus one
        // bytes are copied so the terminator comes along: size 5 copies 6 bytes.
        if ((uint)(*(int*)((IntPtr)_Right + 20)) < 16)
        {
            uint size = (uint)(*(int*)((IntPtr)_Right + 16) + 1);
            if (size != 0)
            {
                memmove((void*)self, (void*)_Right, size);
            }
        }
        else
        {
            // For capacity 16 or more, only the heap pointer in the first word is taken over. The
            // source's first word is then zeroed so the buffer has one owner.
            sbyte** pointerSlot = (sbyte**)self;

            bool constructed = false;

            // The guard follows placement-construction form: the placement delete runs only if the
            // store did not complete, and it does nothing.
            try
            {
                if (self != null)
                {
                    *(int*)self = *(int*)_Right;
                }
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    delete((void*)pointerSlot, (void*)self);
                }
            }

            *(int*)_Right = 0;
        }
        *(int*)((IntPtr)self + 16) = *(int*)((IntPtr)_Right + 16);
        *(int*)((IntPtr)self + 20) = *(int*)((IntPtr)_Right + 20);
        // After size and capacity are copied across, biu resets the source with false.
        biu(_Right, false, 0);
    }

    internal static unsafe std.eu* StringAssign(std.eu* self, sbyte* _Ptr)
    {
        sbyte* cursor;
        uint length;
        // Same length scan as CharLength. The counted characters then replace the contents through
        // bis.
        if (*_Ptr == 0)
        {
            length = 0;
        }
        else
        {
            cursor = _Ptr;
            do
            {
                cursor = (sbyte*)((IntPtr)cursor + 1);
            } while (*cursor != 0);
            length = (uint)(int)(cursor - _Ptr);
        }

        return bis(self, _Ptr, length);
    }

    internal static unsafe uint StringSize(std.eu* self)
    {
        // Returns the stored character count at offset 16, which excludes the terminator.
        return (uint)(*(int*)((IntPtr)self + 16));
    }

    internal static unsafe std.gf* AllocatorConstruct(std.gf* self)
    {
        return self;
    }

    internal static unsafe void AllocatorDeallocate(std.gf* self, sbyte* _Ptr, uint count)
    {
        delete((void*)_Ptr);
    }

    internal static unsafe sbyte* AllocatorAllocate(std.gf* self, uint _Count)
    {
        void* memory = null;
        // A zero count returns null without allocating. A failed allocation calls clu and returns
        // null.
        if (_Count != 0)
        {
            if (_Count <= uint.MaxValue)
            {
                memory = @new(_Count);
            }
            if (memory == null)
            {
                clu();
                return null;
            }
        }
        return (sbyte*)memory;
    }

    internal static unsafe std.gg* StringValConstruct(std.gg* self, std.gf* allocator)
    {
        *(int*)((IntPtr)self + 16) = 0;
        *(int*)((IntPtr)self + 20) = 0;
        return self;
    }

    internal static unsafe std.gh* StringValGetAllocator(std.gg* self, std.gh* allocator)
    {
        return allocator;
    }

    internal static unsafe void StringBufferTidy(std.ge* self)
    {
        // Bit 1 of the flags at offset 60 marks a buffer that must be freed through delete on
        // cle's pointer. Without it, nothing is freed.
        if ((*(int*)((IntPtr)self + 60) & 1) != 0)
        {
            if (clh((std.fl*)self) != null)
            {
                cll((std.fl*)self);
            }
            else
            {
                cli((std.fl*)self);
            }
            cle((std.fl*)self);
            delete((void*)cle((std.fl*)self));
        }
        // All get and put pointers are cleared even when nothing was freed, so the buffer is left
        // empty either way.
        clk((std.fl*)self, null, null, null);
        cln((std.fl*)self, null, null);
        *(int*)((IntPtr)self + 56) = 0;
        *(int*)((IntPtr)self + 60) = *(int*)((IntPtr)self + 60) & -2;
    }

    internal static unsafe std.gb* StreamPositionConstruct(std.gb* self, long _Off)
    {
        *(long*)self = _Off;
        *(long*)((IntPtr)self + 8) = 0L;
        *(int*)((IntPtr)self + 16) = 0;
        return self;
    }

    /// <summary>
    /// The offset is the sum of both 64-bit fields. A newly constructed position has its second
    /// field at 0, so it returns the offset it was given.
    /// </summary>
    internal static unsafe long StreamPositionToOffset(std.gb* self)
    {
        return *(long*)((IntPtr)self + 8) + *(long*)self;
    }

    internal static unsafe std.eu* StringConstruct(std.eu* self, sbyte* _Ptr, uint _Count)
    {
        *(int*)((IntPtr)self + 16) = 0;
        *(int*)((IntPtr)self + 20) = 0;
        // Copies exactly _Count characters through bis. Unlike the terminated-string overload, no
        // length scan is done.
        biu(self, false, 0);
        bis(self, _Ptr, _Count);
        return self;
    }

    internal static unsafe std.gh* AllocatorConstructGh(std.gh* self)
    {
        return self;
    }

    internal static unsafe void AllocatorDeallocateGh(std.gh* self, sbyte* _Ptr, uint _Count)
    {
        delete((void*)_Ptr);
    }

    internal static unsafe std.gk* StringValConstructGk(std.gk* self)
    {
        *(int*)((IntPtr)self + 16) = 0;
        *(int*)((IntPtr)self + 20) = 0;
        return self;
    }

    internal static unsafe int StringBufferGetState(std.ge* self, int _Mode)
    {
        int state = 0;
        int initial;
        // Maps mode bits to state bits. Mode bit 1 clear sets 4, mode bit 2 clear sets 2, bit 8
        // carries over as 8, and bit 4 becomes 16. Traced: mode 3 gives 0, mode 1 gives 2, mode 2
        // gives 4, and mode 11 gives 8.
        if ((_Mode & 1) != 0)
        {
            initial = state;
        }
        else
        {
            initial = 4;
        }

        state = initial;
        if ((_Mode & 2) == 0)
        {
            state = state | 2;
        }
        if ((_Mode & 8) != 0)
        {
            state = state | 8;
        }
        if ((_Mode & 4) != 0)
        {
            state = state | 16;
        }

        return state;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool StringIsInside(std.eu* self, sbyte* _Ptr)
    {
        // A null pointer is never inside. Otherwise the pointer must fall in data up to, but not
        // including, data plus size, so the terminator position returns false.
        if (_Ptr != null)
        {
            sbyte* data, begin;
            uint capacity = (uint)(*(int*)((IntPtr)self + 20));
            // Capacity 16 or more means the first word points to heap data. Below that, the data
            // starts at self.
            if (16U <= capacity)
            {
                begin = (sbyte*)*(int*)self;
            }
            else
            {
                begin = (sbyte*)self;
            }
            if (_Ptr >= begin)
            {
                if (16U <= capacity)
                {
                    data = (sbyte*)*(int*)self;
                }
                else
                {
                    data = (sbyte*)self;
                }
                if (data + *(int*)((IntPtr)self + 16) > _Ptr)
                {
                    return true;
                }
            }
        }
        return false;
    }

    [SpecialName]
    internal static unsafe std.gf* AllocatorCopyConstruct(std.gf* self, std.gf* other)
    {
        return self;
    }

    [SpecialName]
    internal static unsafe std.gn* CopyConstructGn(std.gn* self, std.gn* other)
    {
        return self;
    }

    internal static unsafe uint StringMaxSize(std.eu* self)
    {
        // Reports 4294967294 as the largest allowed size.
        return 4294967294U;
    }

    internal static unsafe sbyte* AllocatorAllocateGh(std.gh* self, uint _Count)
    {
        void* memory = null;
        if (_Count != 0)
        {
            if (_Count <= uint.MaxValue)
            {
                memory = @new(_Count);
            }
            if (memory == null)
            {
                clu();
                return null;
            }
        }
        return (sbyte*)memory;
    }

    internal static unsafe uint AllocatorMaxSizeGh(std.gh* self)
    {
        return uint.MaxValue;
    }

    internal static unsafe uint AllocatorTraitsMaxSize(std.gf* _Al)
    {
        return uint.MaxValue;
    }

    internal static unsafe uint AllocatorMaxSize(std.gf* self)
    {
        return uint.MaxValue;
    }

    internal static unsafe std.eu* ForwardString(std.eu* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AllocatorConstructElementGh(std.gh* self, sbyte** _Ptr, sbyte** _V0)
    {
        sbyte** slot = _Ptr;
        bool constructed = false;
        // If the slot is non-null, the pointer value from _V0 is stored into it. The placement
        // delete in the guard does nothing if that store is interrupted.
        try
        {
            if (_Ptr != null)
            {
                *(int*)_Ptr = *(int*)_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)slot, (void*)_Ptr);
            }
        }
    }

    internal static unsafe void AllocatorDestroyElementGh(std.gh* self, sbyte** _Ptr)
    {
    }

    internal static unsafe sbyte* ForwardPointer(sbyte* _Val)
    {
        return _Val;
    }

    internal static unsafe sbyte* AllocateChars(uint _Count, sbyte* hint)
    {
        void* memory = null;
        if (_Count != 0)
        {
            if (_Count <= uint.MaxValue)
            {
                memory = @new(_Count);
            }
            if (memory == null)
            {
                clu();
                return null;
            }
        }
        return (sbyte*)memory;
    }

    internal static unsafe void DestroyTrivial(std.jj* value)
    {
    }

    internal static unsafe sbyte** ForwardPointerPointer(sbyte** _Arg)
    {
        return _Arg;
    }

    internal static unsafe void AllocatorTraitsConstruct(std.gf* _Al, sbyte** _Ptr, sbyte** _V0)
    {
        sbyte** slot = _Ptr;
        bool constructed = false;

        try
        {
            if (_Ptr != null)
            {
                *(int*)_Ptr = *(int*)_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)slot, (void*)_Ptr);
            }
        }
    }

    internal static unsafe void AllocatorTraitsDestroy(std.gf* _Al, sbyte** _Ptr)
    {
    }

    internal static unsafe void AllocatorConstructElement(std.gf* self, sbyte** _Ptr, sbyte** _V0)
    {
        sbyte** slot = _Ptr;
        bool constructed = false;
        try
        {
            if (_Ptr != null)
            {
                *(int*)_Ptr = *(int*)_V0;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)slot, (void*)_Ptr);
            }
        }
    }

    internal static unsafe void AllocatorDestroyElement(std.gf* self, sbyte** _Ptr)
    {
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool AddRegionIfFits(global::Solvimex.Display.DataType.Region2D region, global::Solvimex.Display.DataType.Region2D activesize,
    ref List<global::Solvimex.Display.DataType.Region2D> lists)
    {
        // Adds region only when both its X and Y are no larger than activesize's and the list does
        // not already contain it. Contains relies on Region2D equality. For example, with
        // activesize 1920x1080, region 1280x720 is added once, and a second call returns false.
        if (activesize.X >= region.X && activesize.Y >= region.Y)
        {
            if (!lists.Contains(region))
            {
                lists.Add(region);
                return true;
            }
        }
        return false;
    }

    internal static void WriteAttribute(global::System.Xml.XmlTextWriter writer, string name, string value)
    {
        // The attribute is written with an empty namespace, and the value is escaped by
        // WriteString.
        writer.WriteStartAttribute(name, "");
        writer.WriteString(value);
        writer.WriteEndAttribute();
    }

    internal static unsafe int CreateDisplayFunctions()
    {
        // Creation happens once: when art is already set, 0 is returned and no second object is
        // allocated.
        if (art != null)
        {
            return 0;
        }
        TDLFunc* created;
        // 40 bytes are allocated and built by bld. If bld throws, the finally block frees the
        // memory before the exception leaves.
        TDLFunc* memory = (TDLFunc*)@new(40u);
        bool constructed = false;

        try
        {
            if (memory != null)
            {
                created = bld(memory);
            }
            else
            {
                created = null;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
            {
                delete((void*)memory);
            }
        }
        art = created;
        int result = 0;
        // A failed allocation leaves art null, and ~0 makes the result -1. Success returns 0.
        if (created == null)
        {
            result = ~result;
        }

        return result;
    }

    internal static unsafe int NullRelease(j.__l2.NullFunc* self)
    {
        return 0;
    }

    internal static unsafe int NullSelectItem(j.__l2.NullFunc* self, int nItem, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullGetCurrentItem(j.__l2.NullFunc* self, int* pItem, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullGetNextItem(j.__l2.NullFunc* self, int* pItem, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullSwitchItem(j.__l2.NullFunc* self, int nItem, int* pMsgId)
    {
        return 0;
    }

    /// <summary>
    /// The out parameters are not written, so callers receive 0 with their item data unchanged.
    /// </summary>
    internal static unsafe int NullGetItemInfo(j.__l2.NullFunc* self, int nItem, int* pIconType, char** ppItemText, int* pNumConnectors, _FNF5_ConnectorInfo** ppConnectorInfo, uint* pFlag, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullGetConnectorInfo(j.__l2.NullFunc* self, int iIconType, int* pNumConnectors, _FNF5_ConnectorInfo** ppConnectorInfo, int* pMaxSelectableNum, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullApplyItem(j.__l2.NullFunc* self, int iNumConnectors, char* pItemText, _FNF5_ConnectorInfo* pConnectorInfo, uint uFlag, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullSaveCurrentItem(j.__l2.NullFunc* self, char* pItemText, uint uiOption, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullGetItemCount(j.__l2.NullFunc* self, int* pnItemCount, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullGetItemDetail(j.__l2.NullFunc* self, int nItem, char** ppszKey, int* pIconType, char** ppItemText, int* pNumConnectors, _FNF5_ConnectorInfo** ppConnectorInfo, uint* pFlag, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullUpdateItem(j.__l2.NullFunc* self, char* pszKey, int nIndex, char* pItemText, uint uFlag, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullDeleteItem(j.__l2.NullFunc* self, char* pszKey, int* pMsgId)
    {
        return 0;
    }

    internal static unsafe int NullRestoreDefault(j.__l2.NullFunc* self)
    {
        return 0;
    }

    internal static unsafe int NullRefresh(j.__l2.NullFunc* self)
    {
        return 0;
    }

    internal static unsafe int NullGetFlags(j.__l2.NullFunc* self, uint* pFlag)
    {
        return 0;
    }

    internal static unsafe int NullSetTransaction(j.__l2.NullFunc* self, uint uFlag)
    {
        return 0;
    }

    internal static unsafe int NullSetFavorite(j.__l2.NullFunc* self, uint uFlag)
    {
        return 0;
    }

    internal static unsafe int NullReset(j.__l2.NullFunc* self)
    {
        return 0;
    }

    internal static unsafe int NullGetFavorite(j.__l2.NullFunc* self, uint* pFlag)
    {
        return 0;
    }

    internal static unsafe int DisplayRelease(TDLFunc* self)
    {
        // bnm is called only when the byte at offset 4 is non-zero. The result is 0 either way.
        if (*(byte*)((IntPtr)self + 4) != 0)
        {
            bnm(self);
        }

        return 0;
    }

    internal static unsafe int DisplaySetTransaction(TDLFunc* self, uint uFlag)
    {
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }
        bool succeeded;
        // Only a flag of exactly 1 starts a transaction. Any other value, such as 0 or 2, stops
        // one. A false result from SetTransaction becomes -1.
        if (uFlag == 1)
        {
            succeeded = bnr((ky*)((IntPtr)self + 12)).SetTransaction(Solvimex.Display.TransactionMode.Start);
        }
        else
        {
            succeeded = bnr((ky*)((IntPtr)self + 12)).SetTransaction(Solvimex.Display.TransactionMode.Stop);
        }

        int result = 0;
        if (!succeeded)
        {
            result = ~result;
        }

        return result;
    }

    internal static unsafe int DisplayGetCurrentItem(TDLFunc* self, int* pItem, int* pMsgId)
    {
        // When the int at offset 32 is below 4 and a DisplayLink adapter is connected, item 0 is
        // reported without touching the display manager.
        if (*(int*)((IntPtr)self + 32) < 4 && IsConnectedDisplayLinkAdapter())
        {
            pItem[0] = 0;
            return 0;
        }
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }
        if (!EnsureDisplayKeys(self))
        {
            return -1;
        }
        int index;
        TDLFunc* keys;
        TDLFunc* currentKey = (TDLFunc*)((IntPtr)self + 24);
        // The current key stored at offset 24 by EnsureDisplayKeys must be set. Otherwise there is
        // nothing to look up.
        if (boa((la*)currentKey) == null)
        {
            return -1;
        }
        index = 0;
        keys = (TDLFunc*)((IntPtr)self + 16);
        // Linear search through the cached key array at offset 16. With keys A, B, C and current
        // key B, item 1 is reported. If no key matches, -1 is returned.
        while (index < bnw((kz*)keys).Length)
        {
            if (bnv((kz*)keys)[index] == boa((la*)currentKey))
            {
                pItem[0] = index;
                return 0;
            }
            index++;
        }
        return -1;
    }

    internal static unsafe int DisplaySwitchItem(TDLFunc* self, int nItem, int* pMsgId)
    {
        // Reports success without switching anything.
        return 0;
    }

    internal static unsafe int DisplayUsableConnectorsInClone(TDLFunc* self, int numconnector)
    {
        // Unlike most Display methods, this one does not call EnsureDisplayManager first, and
        // numconnector is not used.
        return bnr((ky*)((IntPtr)self + 12)).GetUsableNumOfConnectorsInClone();
    }

    internal static unsafe int DisplayUsableConnectorsInExtend(TDLFunc* self, int numconnector)
    {
        int usable = bnr((ky*)((IntPtr)self + 12)).GetUsableNumOfConnectorsInExtend();
        // Only when the manager reports fewer connectors than requested are connected DisplayLink
        // adapters added, capped at the request. For example, usable 2 with request 4 and 1
        // adapter gives 3, while 3 adapters give 5, capped to 4.
        if (usable < numconnector)
        {
            int adapters = NumConnectedDisplayLinkAdapter();
            if (adapters > 0)
            {
                usable = adapters + usable;
                int limited;
                if (usable <= numconnector)
                {
                    limited = usable;
                }
                else
                {
                    limited = numconnector;
                }
                usable = limited;
            }
        }

        return usable;
    }

    internal static unsafe int DisplaySaveCurrentItem(TDLFunc* self, char* pItemText, uint uiOption, int* pMsgId)
    {
        // Same DisplayLink condition as DisplayGetCurrentItem. Here it returns 0 without saving
        // anything.
        if (*(int*)((IntPtr)self + 32) < 4 && IsConnectedDisplayLinkAdapter())
        {
            return 0;
        }
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }

        string text = string.Empty;
        // A null item text is saved as the empty string.
        if (pItemText != null)
        {
            text = new string(pItemText);
        }

        int result = 0;
        // Saves with both the resolution flag and the add-to-favorite flag. A false result becomes
        // -1.
        if (!bnr((ky*)((IntPtr)self + 12)).SaveCurrentDisplayState(text, Solvimex.Display.DisplaySaveFlag.SaveResolution | Solvimex.Display.DisplaySaveFlag.AddToFavorite))
        {
            result = ~result;
        }

        return result;
    }

    internal static unsafe int DisplayUpdateItem(TDLFunc* self, char* pszKey, int nIndex, char* pItemText, uint uFlag, int* pMsgId)
    {
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }
        // A key is required because every change below is addressed by it. Item text may be null
        // and then becomes empty.
        if (pszKey == null)
        {
            return -1;
        }
        TDLFunc* manager;
        string key = new string(pszKey);
        string text = string.Empty;
        if (pItemText != null)
        {
            text = new string(pItemText);
        }

        manager = (TDLFunc*)((IntPtr)self + 12);
        // Rename, reorder to nIndex and visibility are applied in that order to the same key.
        // Their results are not checked, so the method reports 0 once the key is present.
        bnr((ky*)manager).RenameDisplayItem(key, text);
        bnr((ky*)manager).MoveOrder(key, nIndex);
        // Bit 1 of uFlag decides visibility: 1 or 3 shows the item, 0 or 2 hides it.
        bool show = ((uFlag & 1) != 0);
        bnr((ky*)manager).SetDisplayItemShow(key, show);
        return 0;
    }

    internal static unsafe int DisplayDeleteItem(TDLFunc* self, char* pszKey, int* pMsgId)
    {
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }
        if (pszKey == null)
        {
            return -1;
        }

        // The key string is passed to DeleteDisplayItem. Its result is not checked.
        bnr((ky*)((IntPtr)self + 12)).DeleteDisplayItem(new string(pszKey));
        return 0;
    }

    internal static unsafe int DisplayRestoreDefault(TDLFunc* self)
    {
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }

        bnr((ky*)((IntPtr)self + 12)).RestoreDefault();
        return 0;
    }

    internal static unsafe int DisplaySetFavorite(TDLFunc* self, uint uFlag)
    {
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }
        // Only bit 1 of uFlag is read. 1 or 3 marks the favorite, 0 or 2 clears it.
        if ((uFlag & 1) != 0)
        {
            bnr((ky*)((IntPtr)self + 12)).SetFavoriteItem(true);
        }
        else
        {
            bnr((ky*)((IntPtr)self + 12)).SetFavoriteItem(false);
        }

        return 0;
    }

    internal static unsafe int DisplayGetFavorite(TDLFunc* self, uint* pFlag)
    {
        if (!EnsureDisplayManager(self))
        {
            return -1;
        }
        // The flag is cleared first, so a non-favorite result leaves exactly 0 rather than earlier
        // bits.
        pFlag[0] = 0;
        if (bnr((ky*)((IntPtr)self + 12)).GetFavoriteItem())
        {
            pFlag[0] = pFlag[0] | 1;
        }

        return 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EnsureDisplayManager(TDLFunc* self)
    {
        // When the int at offset 8 is zero, false is returned and no manager is created.
        if (*(int*)((IntPtr)self + 8) == 0)
        {
            return false;
        }
        TDLFunc* manager = (TDLFunc*)((IntPtr)self + 12);
        // The manager at offset 12 is created only when bnq reports none, so later calls reuse the
        // same instance.
        if (bnq((ky*)manager) == null)
        {
            bnp((ky*)manager, new Solvimex.Display.DisplayManager());
        }
        int result;
        if (bnq((ky*)manager) == null)
        {
            result = 0;
        }
        else
        {
            result = 1;
        }

        // True only if a manager exists after the creation attempt.
        return result != 0;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal static unsafe bool EnsureDisplayKeys(TDLFunc* self)
    {
        TDLFunc* keys;
        string currentKey = null;
        keys = (TDLFunc*)((IntPtr)self + 16);
        // Keys are fetched only while the slot at offset 16 is empty. Once loaded, the same array
        // is reused on every later call.
        if (bnv((kz*)keys) == null)
        {
            if (!EnsureDisplayManager(self))
            {
                return false;
            }
            // GetAvailableDisplayKeys fills currentKey through ref. That value is then stored at
            // offset 24 for DisplayGetCurrentItem to look up.
            bnu((kz*)keys, bnr((ky*)((IntPtr)self + 12)).GetAvailableDisplayKeys(ref currentKey, false));
            bnz((la*)((IntPtr)self + 24), currentKey);
        }

        int result;
        if (bnv((kz*)keys) != null)
        {
            result = 1;
        }
        else
        {
            result = 0;
        }

        return result != 0;
    }
}
