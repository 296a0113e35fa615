/*
 * Provides static helpers that move data between native structures and managed code, and forward
 * calls to Win32, CRT and GDI+ flat functions. The array converters read a count stored at offset
 * 0 of a native array. They resize a managed array to that count and copy elements by index, or
 * they clear the native array and append every managed element. Most other accessors reinterpret a
 * struct pointer and read or write a leading int count, short type code, byte, float or pointer,
 * so they depend on that first field of each layout. Typed Qpd and picpoint arrays are cast to
 * generic CObjArray, CBinArray, CInt16Array or CGwArray pointers and handed to the matching
 * generic function. The Append methods allocate and construct a node, copy an item into it, and
 * link it at the tail of a singly linked list whose next pointer is the node's first field.
 */
using System;

#pragma warning disable RCS1029, RCS1163, IDE0060
internal partial class Module1
{
    /// <summary>
    /// Reads the element count from offset 0 of the native array and sizes strArr to exactly that
    /// count, then fills every slot by index. A null strArr gets a fresh array. An existing one
    /// goes through Array.Resize, which gives the caller's variable a new array when the length
    /// differs, so other references to the old array see no change. For a count of 3, indices 0, 1
    /// and 2 are read. For 0, strArr becomes empty and nothing is read. A negative count throws
    /// from the allocation or from Array.Resize.
    /// </summary>
    internal static unsafe void WszArrayToStrings(CWszArray* wszArr, ref string[] strArr)
    {
        int i;
        int length = WszArrayCount(wszArr);
        if (strArr == null)
        {
            strArr = new string[length];
        }
        else
        {
            Array.Resize<string>(ref strArr, length);
        }
        if (strArr is not null)
        {
            i = 0;
            if (0 < length)
            {
                do
                {
                    // new string(char*) copies characters up to the first null character, so the
                    // managed string does not depend on the native buffer afterwards.
                    strArr[i] = new string(WszArrayGetAt(wszArr, i));
                    i++;
                }
                while (i < length);
            }
        }
    }

    /// <summary>
    /// Uses the same steps as WszArrayToStrings for 16-bit values. The native count decides the
    /// final length of ma, so a longer managed array is truncated and a shorter one is grown before
    /// Int16ArrayGetAt fills each index from 0 upward.
    /// </summary>
    internal static unsafe void Int16ArrayToManaged(CInt16Array* a, ref short[] ma)
    {
        int i;

        int count = Int16ArrayCount(a);
        if (ma == null)
        {
            ma = new short[count];
        }
        else
        {
            Array.Resize<short>(ref ma, count);
        }
        if (ma is not null)
        {
            i = 0;
            if (0 < count)
            {
                do
                {
                    ma[i] = Int16ArrayGetAt(a, i);
                    i++;
                }
                while (i < count);
            }
        }
    }

    /// <summary>
    /// Int16ArrayClear runs on the native array before anything is appended, then each value goes
    /// to Int16ArrayAdd in index order. A null ma throws at ma.Length only after Int16ArrayClear has
    /// already run.
    /// </summary>
    internal static unsafe void ManagedToInt16Array(CInt16Array* a, short[] ma)
    {
        int i;
        Int16ArrayClear(a);
        i = 0;
        if (0 < ma.Length)
        {
            do
            {
                Int16ArrayAdd(a, ma[i]);
                i++;
            }
            while (i < ma.Length);
        }
    }

    /// <summary>
    /// Uses the same sizing and fill order as Int16ArrayToManaged, reading the count through
    /// Int32ArrayCount and each value through Int32ArrayGetAt. After the call, ma.Length equals the
    /// native count.
    /// </summary>
    internal static unsafe void Int32ArrayToManaged(CInt32Array* a, ref int[] ma)
    {
        int i;

        int count = Int32ArrayCount(a);
        if (ma == null)
        {
            ma = new int[count];
        }
        else
        {
            Array.Resize<int>(ref ma, count);
        }
        if (ma is not null)
        {
            i = 0;
            if (0 < count)
            {
                do
                {
                    ma[i] = Int32ArrayGetAt(a, i);
                    i++;
                }
                while (i < count);
            }
        }
    }

    /// <summary>
    /// Uses the same clear-then-append order as ManagedToInt16Array, so the native array ends with
    /// exactly ma.Length values in managed order. An empty ma leaves it cleared and empty.
    /// </summary>
    internal static unsafe void ManagedToInt32Array(CInt32Array* a, int[] ma)
    {
        int i;
        Int32ArrayClear(a);
        i = 0;
        if (0 < ma.Length)
        {
            do
            {
                Int32ArrayAdd(a, ma[i]);
                i++;
            }
            while (i < ma.Length);
        }
    }

    /// <summary>
    /// Uses the same sizing and fill steps as Int16ArrayToManaged for float values. Each element is
    /// copied as is, so NaN and infinities pass through unchanged.
    /// </summary>
    internal static unsafe void FloatArrayToManaged(CFloatArray* a, ref float[] ma)
    {
        int i;

        int count = FloatArrayCount(a);
        if (ma == null)
        {
            ma = new float[count];
        }
        else
        {
            Array.Resize<float>(ref ma, count);
        }
        if (ma is not null)
        {
            i = 0;
            if (0 < count)
            {
                do
                {
                    ma[i] = FloatArrayGetAt(a, i);
                    i++;
                }
                while (i < count);
            }
        }
    }

    /// <summary>
    /// Clears the native float array first and then appends each element in index order, so earlier
    /// native contents never remain mixed with the new ones. A null ma throws only after the clear
    /// has happened.
    /// </summary>
    internal static unsafe void ManagedToFloatArray(CFloatArray* a, float[] ma)
    {
        int i;
        FloatArrayClear(a);
        i = 0;
        if (0 < ma.Length)
        {
            do
            {
                FloatArrayAdd(a, ma[i]);
                i++;
            }
            while (i < ma.Length);
        }
    }

    /// <summary>
    /// Uses the same sizing and fill steps as Int16ArrayToManaged for double values, with
    /// DoubleArrayCount giving the final length of ma.
    /// </summary>
    internal static unsafe void DoubleArrayToManaged(CDoubleArray* a, ref double[] ma)
    {
        int i;

        int count = DoubleArrayCount(a);
        if (ma == null)
        {
            ma = new double[count];
        }
        else
        {
            Array.Resize<double>(ref ma, count);
        }
        if (ma is not null)
        {
            i = 0;
            if (0 < count)
            {
                do
                {
                    ma[i] = DoubleArrayGetAt(a, i);
                    i++;
                }
                while (i < count);
            }
        }
    }

    /// <summary>
    /// Uses the same clear-then-append order as the other ManagedTo methods. For ma = {1.5, 2.5},
    /// the native array holds exactly 1.5 then 2.5 afterwards.
    /// </summary>
    internal static unsafe void ManagedToDoubleArray(CDoubleArray* a, double[] ma)
    {
        int i;
        DoubleArrayClear(a);
        i = 0;
        if (0 < ma.Length)
        {
            do
            {
                DoubleArrayAdd(a, ma[i]);
                i++;
            }
            while (i < ma.Length);
        }
    }

    /// <summary>
    /// The count of a wide-string array is the 32-bit value at offset 0. WszArrayToStrings relies
    /// on this value as the exact number of elements.
    /// </summary>
    internal static unsafe int WszArrayCount(CWszArray* a) => *(int*)a;

    /// <summary>
    /// The three ByteBuffer accessors all return the same pointer stored at offset 0 of the buffer.
    /// None of them copies data, so the result is valid only while the buffer owns that memory.
    /// </summary>
    internal static unsafe byte* ByteBufferData(CByteBuffer* a) => *(byte**)a;

    internal static unsafe byte* ByteBufferConstData(CByteBuffer* a) => *(byte**)a;

    internal static unsafe byte* ByteBufferBytes(CByteBuffer* a) => *(byte**)a;

    /// <summary>
    /// Like the other integer and float array counters below, this reads the 32-bit value at offset
    /// 0 of the native array.
    /// </summary>
    internal static unsafe int Int16ArrayCount(CInt16Array* a) => *(int*)a;

    internal static unsafe int Int32ArrayCount(CInt32Array* a) => *(int*)a;

    internal static unsafe int FloatArrayCount(CFloatArray* a) => *(int*)a;

    internal static unsafe int DoubleArrayCount(CDoubleArray* a) => *(int*)a;

    /// <summary>
    /// Unlike the other count readers, this one reads only a 16-bit value at offset 0, so the
    /// result always lies between -32768 and 32767.
    /// </summary>
    internal static unsafe int VariableSetCount(CQbVariableSet* a) => *(short*)a;

    /// <summary>
    /// Forwards to CrtStrstr with both pointers unchanged; both strings must be null-terminated
    /// byte strings.
    /// </summary>
    internal static unsafe sbyte* strstr(sbyte* _Str, sbyte* _SubStr) => CrtStrstr(_Str, _SubStr);

    /// <summary>
    /// Forwards to CrtWcsstr for null-terminated UTF-16 strings.
    /// </summary>
    internal static unsafe char* wcsstr(char* _Str, char* _SubStr) => CrtWcsstr(_Str, _SubStr);

    /// <summary>
    /// Calls the wide-character SendMessageW, so any string passed through lParam must be UTF-16.
    /// The result is returned as a 64-bit value.
    /// </summary>
    internal static unsafe long SendMessage(HWND__* hWnd, uint Msg, ulong wParam, long lParam) => SendMessageW(hWnd, Msg, wParam, lParam);

    /// <summary>
    /// Widens to double, takes the absolute value and narrows back. The result is exact because
    /// only the sign bit changes.
    /// </summary>
    internal static float fabs(float _X) => (float)Math.Abs((double)_X);

    /// <summary>
    /// Acts only on message 105: it calls qd_rotate_ex and returns 1. Every other message returns 0
    /// without side effects, and lpar1 and lpar2 are ignored.
    /// </summary>
    internal static unsafe int C3d_ctrl_cb(qd_handle_type* hqd, int msg, int lpar1, int lpar2)
    {
        if (msg != 105)
        {
            return 0;
        }
        qd_rotate_ex(hqd, 0L, 7);
        return 1;
    }

    /// <summary>
    /// Calls the wide-character Win32 function. All three string pointers must be UTF-16, and
    /// lpTempFileName must have room for the generated path.
    /// </summary>
    internal static unsafe uint GetTempFileName(char* lpPathName, char* lpPrefixString, uint uUnique, char* lpTempFileName) => GetTempFileNameW(lpPathName, lpPrefixString, uUnique, lpTempFileName);

    /// <summary>
    /// Calls DeleteFileW; a zero result means the Win32 call failed.
    /// </summary>
    internal static unsafe int DeleteFile(char* lpFileName) => DeleteFileW(lpFileName);

    /// <summary>
    /// Frees memory obtained from GdipAlloc. CreateBitmapFromStream uses it to release its block
    /// when construction throws.
    /// </summary>
    internal static unsafe void FreeGdiplusMemory(void* in_pVoid)
    {
        GdipFree(in_pVoid);
    }

    /// <summary>
    /// Packs the channels as alpha, red, green, blue from the high byte to the low byte. For
    /// example, a=255, r=0x10, g=0x20, b=0x30 gives 0xFF102030. ColorGreen and ColorBlue read the
    /// same layout back.
    /// </summary>
    internal static unsafe Gdiplus.Color* InitColor(Gdiplus.Color* c, byte a, byte r, byte g, byte b)
    {
        *(int*)c = ((a << 8 | r) << 8 | g) << 8 | b;
        return c;
    }

    /// <summary>
    /// Only the 64-bit GDI+ handle stored at offset 0 is passed to GdipDeleteGraphics; the memory
    /// at a itself is left to its owner.
    /// </summary>
    internal static unsafe void DeleteGraphics(Gdiplus.Graphics* a)
    {
        GdipDeleteGraphics(*(long*)a);
    }

    /// <summary>
    /// The factor is 180/π, so π radians gives 180 degrees. DegreesToRadians uses the inverse
    /// factor π/180, so 90 degrees gives about 1.5708.
    /// </summary>
    internal static double RadiansToDegrees(double a) => a * 57.29577951308232;

    internal static double DegreesToRadians(double a) => a * 0.017453292519943295;

    /// <summary>
    /// Reads the 32-bit count at offset 0 of the double array.
    /// </summary>
    internal static unsafe int GmDoubleArrayCount(CGmDoubleArray* a) => *(int*)a;

    /// <summary>
    /// The point and vector accessors return the object's own address under another type without
    /// reading anything, so the coordinate data starts at offset 0.
    /// </summary>
    internal static unsafe e.dw* GetPointData(CGmPoint* a) => (e.dw*)a;

    internal static unsafe e.dx* GetPointDataConst(CGmPoint* a) => (e.dx*)a;

    internal static unsafe e.dw* GetVectorData(CGmVector* a) => (e.dw*)a;

    internal static unsafe e.dx* GetVectorDataConst(CGmVector* a) => (e.dx*)a;

    internal static unsafe int PointArrayCount(CGmPointArray* a) => *(int*)a;

    internal static unsafe int PointArrayArrayCount(CGmPointArrayArray* a) => *(int*)a;

    /// <summary>
    /// A poly area begins with its point array, so the area's address is reused directly as that
    /// array.
    /// </summary>
    internal static unsafe CGmPointArray* PolyAreaPoints(CGmPolyArea* a) => (CGmPointArray*)a;

    internal static unsafe int PolyAreaArrayCount(CGmPolyAreaArray* a) => *(int*)a;

    /// <summary>
    /// Both NodeData accessors return the node's own address retyped, so gm_node data starts at
    /// offset 0 of CGmNode.
    /// </summary>
    internal static unsafe global::gm_node* NodeData(CGmNode* a) => (gm_node*)a;

    internal static unsafe global::gm_node* NodeDataConst(CGmNode* a) => (gm_node*)a;

    /// <summary>
    /// The node type is the short at offset 0. These are the same bytes that NodeData exposes as
    /// the start of gm_node, so SetNodeType changes both views.
    /// </summary>
    internal static unsafe short NodeType(CGmNode* a) => *(short*)a;

    internal static unsafe void SetNodeType(CGmNode* a, short nt)
    {
        *(short*)a = nt;
    }

    /// <summary>
    /// Returns the model's own address as gm_model, with no copy.
    /// </summary>
    internal static unsafe global::gm_model* ModelData(CGmModel* a) => (gm_model*)a;

    internal static unsafe global::gm_model* ModelDataConst(CGmModel* a) => (gm_model*)a;

    internal static unsafe int ModelArrayCount(CGmModelArray* a) => *(int*)a;

    /// <summary>
    /// Returns the eye's own address as gm_eyeinfo. EyeInfoConst returns the same pointer.
    /// </summary>
    internal static unsafe global::gm_eyeinfo* EyeInfo(CGmEye* a) => (gm_eyeinfo*)a;

    internal static unsafe global::gm_eyeinfo* EyeInfoConst(CGmEye* a) => (gm_eyeinfo*)a;

    /// <summary>
    /// The color index is the single byte at offset 0, with a range of 0 to 255.
    /// </summary>
    internal static unsafe byte ColorIndex(CGmColor* a) => *(byte*)a;

    /// <summary>
    /// The coordinate system's address is returned under the two retyped views without any copy.
    /// </summary>
    internal static unsafe e.ea* CoordSystemData(CGmCoordSystem* a) => (e.ea*)a;

    internal static unsafe e.eb* CoordSystemDataConst(CGmCoordSystem* a) => (e.eb*)a;

    /// <summary>
    /// Writes line type 1 at offset 0 and returns a so the call can be chained. ResetPrimitive
    /// writes the same value, so PrimitiveLineType reads 1 after either call.
    /// </summary>
    internal static unsafe CGmPrimitive* InitPrimitive(CGmPrimitive* a)
    {
        *(short*)a = 1;
        return a;
    }

    internal static unsafe void ResetPrimitive(CGmPrimitive* a)
    {
        *(short*)a = 1;
    }

    /// <summary>
    /// The line type occupies the same short that InitPrimitive and ResetPrimitive set to 1.
    /// </summary>
    internal static unsafe short PrimitiveLineType(CGmPrimitive* a) => *(short*)a;

    internal static unsafe void SetPrimitiveLineType(CGmPrimitive* a, short ltNmb)
    {
        *(short*)a = ltNmb;
    }

    /// <summary>
    /// Reads the 32-bit tag count at offset 0.
    /// </summary>
    internal static unsafe int TagArrayCount(CQmdTagArray* a) => *(int*)a;

    /// <summary>
    /// Unlike GeometryModel, this dereferences: CQmodel holds a pointer to its data at offset 0,
    /// and that pointer is returned.
    /// </summary>
    internal static unsafe global::qmodel_datatype* QmodelData(CQmodel* a) => *(qmodel_datatype**)a;

    /// <summary>
    /// A geometry begins with its CQmodel, so both GeometryModel accessors return the geometry's
    /// own address.
    /// </summary>
    internal static unsafe CQmodel* GeometryModel(CQ3dGeometry* a) => (CQmodel*)a;

    internal static unsafe CQmodel* GeometryModelConst(CQ3dGeometry* a) => (CQmodel*)a;

    /// <summary>
    /// Math.Abs throws OverflowException for int.MinValue, because its absolute value does not fit
    /// in an int.
    /// </summary>
    internal static int abs(int _X) => Math.Abs(_X);

    /// <summary>
    /// Like DeleteGraphics, this passes only the handle at offset 0 to GDI+ and leaves the wrapper
    /// memory alone.
    /// </summary>
    internal static unsafe void DeletePen(Gdiplus.Pen* a)
    {
        GdipDeletePen(*(long*)a);
    }

    internal static unsafe void DeleteFontFamily(Gdiplus.FontFamily* a)
    {
        GdipDeleteFontFamily(*(long*)a);
    }

    internal static unsafe void DeleteFont(Gdiplus.Font* a)
    {
        GdipDeleteFont(*(long*)a);
    }

    /// <summary>
    /// Returns the Bitmap pointer stored at offset 0 of the memory bitmap, not the address of the
    /// memory bitmap itself.
    /// </summary>
    internal static unsafe Gdiplus.Bitmap* GetMemoryBitmap(global::gdiPlusMemoryBitmap* a) => *(Gdiplus.Bitmap**)a;

    /// <summary>
    /// -16777216 is 0xFF000000. Under the packing used by the other InitColor overload, that is
    /// alpha 255 with red, green and blue all 0.
    /// </summary>
    internal static unsafe Gdiplus.Color* InitColor(Gdiplus.Color* a)
    {
        *(int*)a = -16777216;
        return a;
    }

    /// <summary>
    /// The unsigned shift moves bits 8 to 15 to the bottom, and the byte cast keeps them. For
    /// 0xFF102030 this returns 0x20.
    /// </summary>
    internal static unsafe byte ColorGreen(Gdiplus.Color* a) => (byte)(*(int*)a >>> 8);

    /// <summary>
    /// The byte cast keeps only the low 8 bits, so 0xFF102030 gives 0x30.
    /// </summary>
    internal static unsafe byte ColorBlue(Gdiplus.Color* a) => (byte)(*(int*)a);

    /// <summary>
    /// Passes the matrix handle stored at offset 0 to GdipDeleteMatrix.
    /// </summary>
    internal static unsafe void DeleteMatrix(Gdiplus.Matrix* a)
    {
        GdipDeleteMatrix(*(long*)a);
    }

    /// <summary>
    /// Passes the string format handle stored at offset 0 to GdipDeleteStringFormat.
    /// </summary>
    internal static unsafe void DeleteStringFormat(Gdiplus.StringFormat* a)
    {
        GdipDeleteStringFormat(*(long*)a);
    }

    /// <summary>
    /// This mirrors a C++ new-expression: 24 bytes come from GdipAlloc and InitBitmap constructs the
    /// Bitmap in them. If GdipAlloc returns null, InitBitmap is skipped and null is returned. If InitBitmap
    /// throws, the block goes to FreeGdiplusMemory so it does not leak.
    /// </summary>
    internal static unsafe Gdiplus.Bitmap* CreateBitmapFromStream(IStream* stream, int useEmbeddedColorManagement)
    {
        Gdiplus.Bitmap* bitmap = (Gdiplus.Bitmap*)GdipAlloc(24uL);
        bool flag = false;
        Gdiplus.Bitmap* result;
        try
        {
            result = bitmap != null ? InitBitmap(bitmap, stream, useEmbeddedColorManagement) : null;
            // flag is set only after InitBitmap returns, so the finally block frees memory only on the
            // exception path.
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                ___CxxCallUnwindDelDtor((delegate*<void*, void>)(&FreeGdiplusMemory), bitmap);
            }
        }
        return result;
    }

    /// <summary>
    /// The counts reported here are what GdipGetImageEncoders expects. Its encoders buffer must be
    /// at least size bytes, which can be more than numEncoders times the struct size.
    /// </summary>
    internal static unsafe Gdiplus.Status GetImageEncodersSize(uint* numEncoders, uint* size) => GdipGetImageEncodersSize(numEncoders, size);

    internal static unsafe Gdiplus.Status GetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders) => GdipGetImageEncoders(numEncoders, size, encoders);

    /// <summary>
    /// Reads the 32-bit vertex count at offset 0. NextRingIndex reads the same field to find where
    /// the ring wraps.
    /// </summary>
    internal static unsafe int VertexRingCount(CGmVertexRing* a) => *(int*)a;

    internal static unsafe int VertexRingArrayCount(CGmVertexRingArray* a) => *(int*)a;

    /// <summary>
    /// Stores the result of malloc at offset 0. A negative nBytes becomes a very large unsigned
    /// size through the cast, for example -1 becomes 18446744073709551615. The allocation result is
    /// stored as returned, even when it is null.
    /// </summary>
    internal static unsafe Cgm_allocator* InitAllocator(Cgm_allocator* a, int nBytes)
    {
        *(void**)a = malloc((ulong)nBytes);
        return a;
    }

    /// <summary>
    /// The slot is set to null after free, so a second call, or a call after a failed
    /// InitAllocator, does nothing.
    /// </summary>
    internal static unsafe void FreeAllocator(Cgm_allocator* a)
    {
        void* num = *(void**)a;
        if (num != null)
        {
            free(num);
            *(void**)a = null;
        }
    }

    /// <summary>
    /// Returns the stored buffer pointer, which is null after FreeAllocator.
    /// </summary>
    internal static unsafe void* AllocatorBuffer(Cgm_allocator* a) => *(void**)a;

    /// <summary>
    /// The area's border ring sits at offset 0, so the area pointer is copied into as a vertex
    /// ring. The result of VertexRingCopy is returned unchanged.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool SetAreaBorder(CGmVertexRingArea* a, CGmVertexRing* borderVr) => VertexRingCopy((CGmVertexRing*)a, borderVr);

    /// <summary>
    /// The last index is the count at offset 0 minus one, so on an empty array
    /// EdgeFragmentArrayRemoveAt receives -1.
    /// </summary>
    internal static unsafe void RemoveLastEdgeFragment(CGmEdgeFragmentArray* a)
    {
        EdgeFragmentArrayRemoveAt(a, *(int*)a - 1);
    }

    /// <summary>
    /// Returns the area's own address as its border ring, matching the layout SetAreaBorder writes.
    /// </summary>
    internal static unsafe CGmVertexRing* AreaBorder(CGmVertexRingArea* a) => (CGmVertexRing*)a;

    internal static unsafe int VertexRingAreaArrayCount(CGmVertexRingAreaArray* a) => *(int*)a;

    /// <summary>
    /// Steps to the next vertex and wraps after the last one. With 4 vertices, 2 gives 3 and 3
    /// gives 0. With 0 vertices, any index of -1 or more gives 0.
    /// </summary>
    internal static unsafe int NextRingIndex(CGmVertexRing* a, int i)
    {
        int result;
        if (i < *(int*)a - 1)
        {
            result = i + 1;
        }
        else
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Calls MoveFileW with UTF-16 paths and returns nonzero on success.
    /// </summary>
    internal static unsafe int MoveFile(char* lpExistingFileName, char* lpNewFileName) => MoveFileW(lpExistingFileName, lpNewFileName);

    /// <summary>
    /// Both QiBuf accessors return the byte pointer stored at offset 0 without copying.
    /// </summary>
    internal static unsafe byte* QiBufData(CQiBuf* a) => *(byte**)a;

    internal static unsafe byte* QiBufDataConst(CQiBuf* a) => *(byte**)a;

    /// <summary>
    /// Returns the raw handle value stored at offset 0.
    /// </summary>
    internal static unsafe void* InetHandleValue(CQinetHandle* a) => *(void**)a;

    /// <summary>
    /// Returns the address of the handle slot rather than its value, so a callee can write a new
    /// handle directly into the CQinetHandle.
    /// </summary>
    internal static unsafe void** InetHandleAddress(CQinetHandle* a) => (void**)a;

    internal static unsafe void* InetHandleValueConst(CQinetHandle* a) => *(void**)a;

    /// <summary>
    /// The handle counts as open when the 64-bit value at offset 0 is nonzero. A slot written
    /// through InetHandleAddress is seen immediately.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool InetHandleIsOpen(CQinetHandle* a)
    {
        bool result;
        if (*(long*)a == 0)
        {
            result = false;
        }
        else
        {
            result = true;
        }
        return result;
    }

    /// <summary>
    /// The next pointer of each Qmr list node is its first field. The Next and SetNext pairs below
    /// all use this layout, and the Append methods walk the lists with it.
    /// </summary>
    internal static unsafe CQmrVariable* VariableNext(CQmrVariable* a) => *(CQmrVariable**)a;

    /// <summary>
    /// Overwrites only the link. Any node that was after a is no longer reachable from a unless the
    /// caller keeps it.
    /// </summary>
    internal static unsafe void SetVariableNext(CQmrVariable* a, CQmrVariable* next)
    {
        *(CQmrVariable**)a = next;
    }

    internal static unsafe CQmrCoordSystem* CoordSystemNext(CQmrCoordSystem* a) => *(CQmrCoordSystem**)a;

    internal static unsafe void SetCoordSystemNext(CQmrCoordSystem* a, CQmrCoordSystem* next)
    {
        *(CQmrCoordSystem**)a = next;
    }

    internal static unsafe CQmrDsgPlane* DsgPlaneNext(CQmrDsgPlane* a) => *(CQmrDsgPlane**)a;

    internal static unsafe void SetDsgPlaneNext(CQmrDsgPlane* a, CQmrDsgPlane* next)
    {
        *(CQmrDsgPlane**)a = next;
    }

    internal static unsafe CQmrProfileCurve* ProfileCurveNext(CQmrProfileCurve* a) => *(CQmrProfileCurve**)a;

    internal static unsafe void SetProfileCurveNext(CQmrProfileCurve* a, CQmrProfileCurve* next)
    {
        *(CQmrProfileCurve**)a = next;
    }

    internal static unsafe CQmrSolid* SolidNext(CQmrSolid* a) => *(CQmrSolid**)a;

    internal static unsafe void SetSolidNext(CQmrSolid* a, CQmrSolid* next)
    {
        *(CQmrSolid**)a = next;
    }

    internal static unsafe CQmrConnectionPoint* ConnectionPointNext(CQmrConnectionPoint* a) => *(CQmrConnectionPoint**)a;

    internal static unsafe void SetConnectionPointNext(CQmrConnectionPoint* a, CQmrConnectionPoint* next)
    {
        *(CQmrConnectionPoint**)a = next;
    }

    /// <summary>
    /// Initializes the GwArray with the argument 110. The picpoint Set, Add, Insert and Get
    /// wrappers reinterpret the same gd* as CGwArray*, so they operate on the array set up here.
    /// </summary>
    internal static unsafe gd* InitCurvePicpointArray(gd* a)
    {
        GwArrayInit((CGwArray*)a, 110);
        return a;
    }

    /// <summary>
    /// Passes the index and item pointer unchanged to GwArraySetAt and returns its result.
    /// </summary>
    internal static unsafe int SetCurvePicpointAt(gd* a, int i, qm_curve_picpoint* pItem) => GwArraySetAt((CGwArray*)a, i, pItem);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AppendCoordSystem(CQmrCoordSystem** firstItem, CQmrCoordSystem* addItem)
    {
        // Allocation follows C++ new semantics. InitCoordSystem runs only on non-null memory, and if it
        // throws, the finally block deletes the raw memory before the exception propagates.
        CQmrCoordSystem* memory = (CQmrCoordSystem*)@new(139uL);
        bool flag = false;
        CQmrCoordSystem* ptr;
        try
        {
            ptr = memory != null ? InitCoordSystem(memory) : null;
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(memory);
            }
        }
        if (ptr != null)
        {
            // The link field is cleared after CopyCoordSystem, so the new node always ends the list whatever
            // CopyCoordSystem leaves at offset 0.
            CopyCoordSystem(ptr, addItem);
            *(CQmrCoordSystem**)ptr = null;
            // The tail is found by walking from the head, so each append costs one step per node
            // already in the list.
            if (*firstItem != null)
            {
                CQmrCoordSystem* last = *firstItem;
                while (*(CQmrCoordSystem**)last != null)
                {
                    last = *(CQmrCoordSystem**)last;
                }
                *(CQmrCoordSystem**)last = ptr;
            }
            else
            {
                *firstItem = ptr;
            }
            return true;
        }
        // Reached only when @new returned null. The list and *firstItem are unchanged, and addItem
        // is not read.
        return false;
    }

    /// <summary>
    /// This follows the same pattern as AppendCoordSystem, with a 92-byte node built by InitDsgPlane and
    /// filled by CopyDsgPlane.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AppendDsgPlane(CQmrDsgPlane** firstItem, CQmrDsgPlane* addItem)
    {
        CQmrDsgPlane* memory = (CQmrDsgPlane*)@new(92uL);
        bool flag = false;
        CQmrDsgPlane* ptr;
        try
        {
            ptr = memory != null ? InitDsgPlane(memory) : null;
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(memory);
            }
        }
        if (ptr != null)
        {
            CopyDsgPlane(ptr, addItem);
            *(CQmrDsgPlane**)ptr = null;
            // An empty list is recognised by a null head, and the head is then set to the new
            // node, so firstItem must be the address of the caller's head pointer.
            if (*firstItem != null)
            {
                CQmrDsgPlane* last = *firstItem;
                while (*(CQmrDsgPlane**)last != null)
                {
                    last = *(CQmrDsgPlane**)last;
                }
                *(CQmrDsgPlane**)last = ptr;
            }
            else
            {
                *firstItem = ptr;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// This follows the same pattern as AppendCoordSystem, with a 90-byte node built by InitProfileCurve and
    /// filled by CopyProfileCurve.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AppendProfileCurve(CQmrProfileCurve** firstItem, CQmrProfileCurve* addItem)
    {
        CQmrProfileCurve* memory = (CQmrProfileCurve*)@new(90uL);
        bool flag = false;
        CQmrProfileCurve* ptr;
        try
        {
            ptr = memory != null ? InitProfileCurve(memory) : null;
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(memory);
            }
        }
        if (ptr != null)
        {
            CopyProfileCurve(ptr, addItem);
            *(CQmrProfileCurve**)ptr = null;
            // The same tail walk as AppendCoordSystem. The new node's link is already null, so it
            // becomes the end of the list.
            if (*firstItem != null)
            {
                CQmrProfileCurve* last = *firstItem;
                while (*(CQmrProfileCurve**)last != null)
                {
                    last = *(CQmrProfileCurve**)last;
                }
                *(CQmrProfileCurve**)last = ptr;
            }
            else
            {
                *firstItem = ptr;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// This follows the same pattern as AppendCoordSystem, with a 157-byte node built by InitSolid and
    /// filled by CopySolid.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AppendSolid(CQmrSolid** firstItem, CQmrSolid* addItem)
    {
        CQmrSolid* memory = (CQmrSolid*)@new(157uL);
        bool flag = false;
        CQmrSolid* ptr;
        try
        {
            ptr = memory != null ? InitSolid(memory) : null;
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(memory);
            }
        }
        if (ptr != null)
        {
            CopySolid(ptr, addItem);
            *(CQmrSolid**)ptr = null;
            // A solid list that already has nodes keeps its head, and only the last node's link
            // changes.
            if (*firstItem != null)
            {
                CQmrSolid* last = *firstItem;
                while (*(CQmrSolid**)last != null)
                {
                    last = *(CQmrSolid**)last;
                }
                *(CQmrSolid**)last = ptr;
            }
            else
            {
                *firstItem = ptr;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// This follows the same pattern as AppendCoordSystem, with a 144-byte node built by
    /// InitConnectionPoint and filled by CopyConnectionPoint.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AppendConnectionPoint(CQmrConnectionPoint** firstItem, CQmrConnectionPoint* addItem)
    {
        CQmrConnectionPoint* memory = (CQmrConnectionPoint*)@new(144uL);
        bool flag = false;
        CQmrConnectionPoint* ptr;
        try
        {
            ptr = memory != null ? InitConnectionPoint(memory) : null;
            flag = true;
        }
        finally
        {
            if (!flag)
            {
                delete(memory);
            }
        }
        if (ptr != null)
        {
            CopyConnectionPoint(ptr, addItem);
            *(CQmrConnectionPoint**)ptr = null;
            // With a one-node list the loop body never runs, and the new node links directly after
            // the head.
            if (*firstItem != null)
            {
                CQmrConnectionPoint* last = *firstItem;
                while (*(CQmrConnectionPoint**)last != null)
                {
                    last = *(CQmrConnectionPoint**)last;
                }
                *(CQmrConnectionPoint**)last = ptr;
            }
            else
            {
                *firstItem = ptr;
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Appends through GwArrayAdd and returns its result unchanged.
    /// </summary>
    internal static unsafe int AddCurvePicpoint(gd* a, qm_curve_picpoint* pItem) => GwArrayAdd((CGwArray*)a, pItem);

    /// <summary>
    /// Inserts at index i through GwArrayInsertAt; the index is not checked here.
    /// </summary>
    internal static unsafe int InsertCurvePicpointAt(gd* a, int i, qm_curve_picpoint* pItem) => GwArrayInsertAt((CGwArray*)a, i, pItem);

    /// <summary>
    /// The stored item pointer is cast back to qm_curve_picpoint*, so only items added through
    /// these wrappers should be read here.
    /// </summary>
    internal static unsafe qm_curve_picpoint* GetCurvePicpoint(gd* a, int i) => (qm_curve_picpoint*)GwArrayGetAt((CGwArray*)a, i);

    /// <summary>
    /// Initializes the GwArray with the argument 18. AddPlaneAdjustment and GetPlaneAdjustment
    /// reinterpret the same gv* as CGwArray*.
    /// </summary>
    internal static unsafe gv* InitPlaneAdjustmentArray(gv* a)
    {
        GwArrayInit((CGwArray*)a, 18);
        return a;
    }

    internal static unsafe int AddPlaneAdjustment(gv* a, qm_plane_adjustment* pItem) => GwArrayAdd((CGwArray*)a, pItem);

    internal static unsafe qm_plane_adjustment* GetPlaneAdjustment(gv* a, int i) => (qm_plane_adjustment*)GwArrayGetAt((CGwArray*)a, i);

    /// <summary>
    /// Reads the Qpd type code from the short at offset 0.
    /// </summary>
    internal static unsafe short QpdType(CQpd* a) => *(short*)a;

    /// <summary>
    /// A connection type array is stored as a CInt16Array, so each type is read as a 16-bit value
    /// and cast back to the enum.
    /// </summary>
    internal static unsafe CQpd.connectionTypeId GetConnectionType(CQpdConnectionTypeArray* a, int i) => (CQpd.connectionTypeId)Int16ArrayGetAt((CInt16Array*)a, i);

    /// <summary>
    /// The enum value is narrowed to short before it is stored, so only values within the 16-bit
    /// range read back unchanged.
    /// </summary>
    internal static unsafe void AddConnectionType(CQpdConnectionTypeArray* a, CQpd.connectionTypeId ctId)
    {
        Int16ArrayAdd((CInt16Array*)a, (short)ctId);
    }

    /// <summary>
    /// Initializes the array as an empty CInt16Array and returns a so the call can be chained.
    /// </summary>
    internal static unsafe CQpdConnectionTypeArray* InitConnectionTypeArray(CQpdConnectionTypeArray* a)
    {
        Int16ArrayInit((CInt16Array*)a);
        return a;
    }

    /// <summary>
    /// Frees the storage through Int16ArrayFree; a is not usable again until it is initialized
    /// again.
    /// </summary>
    internal static unsafe void FreeConnectionTypeArray(CQpdConnectionTypeArray* a)
    {
        Int16ArrayFree((CInt16Array*)a);
    }

    /// <summary>
    /// Initializes a from b through the two-argument Int16ArrayInit, treating both as 16-bit
    /// arrays.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal static unsafe CQpdConnectionTypeArray* InitConnectionTypeArray(CQpdConnectionTypeArray* a, CQpdConnectionTypeArray* b)
    {
        Int16ArrayInit((CInt16Array*)a, (CInt16Array*)b);
        return a;
    }

    /// <summary>
    /// Assigns b's contents to the already initialized a and returns a so the call can be chained.
    /// </summary>
    internal static unsafe CQpdConnectionTypeArray* AssignConnectionTypeArray(CQpdConnectionTypeArray* a, CQpdConnectionTypeArray* b)
    {
        Int16ArrayAssign((CInt16Array*)a, (CInt16Array*)b);
        return a;
    }

    internal static unsafe int ObjItemId(CObjArray* a, int i) => 0;

    internal static unsafe char* ObjItemName(CObjArray* a, int i) => gdh();

    internal static unsafe char* ObjItemText(CObjArray* a, int i) => gdh();

    /// <summary>
    /// The property id is the 32-bit value at offset 0. SetPropertyId writes the same field.
    /// </summary>
    internal static unsafe int PropertyId(CPropertyValue* a) => *(int*)a;

    internal static unsafe void SetPropertyId(CPropertyValue* a, int id)
    {
        *(int*)a = id;
    }

    /// <summary>
    /// Property value arrays are handled as CObjArray, and the item is cast back to
    /// CPropertyValue*.
    /// </summary>
    internal static unsafe CPropertyValue* GetPropertyValue(CPropertyValueArray* a, int i) => (CPropertyValue*)ObjArrayGetAt((CObjArray*)a, i);

    /// <summary>
    /// Adds a single value through ObjArrayAdd and returns its bool result.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddPropertyValue(CPropertyValueArray* a, CPropertyValue* pv) => ObjArrayAdd((CObjArray*)a, pv);

    /// <summary>
    /// This overload passes a whole array to the ObjArrayAdd overload that takes a CObjArray, and
    /// discards any result.
    /// </summary>
    internal static unsafe void AddPropertyValue(CPropertyValueArray* a, CPropertyValueArray* pva)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)pva);
    }

    /// <summary>
    /// Assigns through ObjArrayAssign and returns a so the call can be chained.
    /// </summary>
    internal static unsafe CPropertyValueArray* AssignPropertyValueArray(CPropertyValueArray* a, CPropertyValueArray* b)
    {
        ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
        return a;
    }

    /// <summary>
    /// The modify status is one signed byte at offset 0. Init and Reset both set it to 0.
    /// </summary>
    internal static unsafe CModifyStatus* InitModifyStatus(CModifyStatus* a)
    {
        *(sbyte*)a = 0;
        return a;
    }

    internal static unsafe void ResetModifyStatus(CModifyStatus* a)
    {
        *(sbyte*)a = 0;
    }

    /// <summary>
    /// Reads the byte and casts it to the enum, so GetModifyStatus and IsModifyStatus see the same
    /// stored value.
    /// </summary>
    internal static unsafe CModifyStatus.valueType GetModifyStatus(CModifyStatus* a) => (CModifyStatus.valueType)(*(sbyte*)a);

    /// <summary>
    /// The enum is truncated to a signed byte, so a value such as 200 is stored as -56.
    /// </summary>
    internal static unsafe void SetModifyStatus(CModifyStatus* a, CModifyStatus.valueType sts)
    {
        *(sbyte*)a = (sbyte)sts;
    }

    /// <summary>
    /// Compares the stored byte with the enum value after widening both to int, so a value
    /// truncated by SetModifyStatus will not compare equal to its original enum value.
    /// </summary>
    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsModifyStatus(CModifyStatus* a, CModifyStatus.valueType sts) => *(sbyte*)a == (int)sts;

    /// <summary>
    /// The duct shape is the short at offset 0. IsDuctShapeZero and IsDuctShapeOne test the same
    /// field.
    /// </summary>
    internal static unsafe short DuctShape(CQpdDuctSize* a) => *(short*)a;

    internal static unsafe void SetDuctShape(CQpdDuctSize* a, short newShape)
    {
        *(short*)a = newShape;
    }

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsDuctShapeZero(CQpdDuctSize* a) => *(short*)a == 0;

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsDuctShapeOne(CQpdDuctSize* a) => *(short*)a == 1;

    /// <summary>
    /// Duct size arrays are read as CObjArray and items are cast back to CQpdDuctSize*.
    /// </summary>
    internal static unsafe CQpdDuctSize* GetDuctSize(CQpdDuctSizeArray* a, int i) => (CQpdDuctSize*)ObjArrayGetAt((CObjArray*)a, i);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddDuctSize(CQpdDuctSizeArray* a, CQpdDuctSize* ds) => ObjArrayAdd((CObjArray*)a, ds);

    internal static unsafe void AddDuctSize(CQpdDuctSizeArray* a, CQpdDuctSizeArray* dsa)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)dsa);
    }

    /// <summary>
    /// The same array pointer is treated as a CObjArray for adding and reading, and as a CBinArray
    /// for clearing, so both views share its start.
    /// </summary>
    internal static unsafe void ClearDuctSizes(CQpdDuctSizeArray* a)
    {
        BinArrayClear((CBinArray*)a);
    }

    internal static unsafe CQpdConnectionPort* GetConnectionPort(CQpdConnectionPortArray* a, int i) => (CQpdConnectionPort*)ObjArrayGetAt((CObjArray*)a, i);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddConnectionPort(CQpdConnectionPortArray* a, CQpdConnectionPort* cp) => ObjArrayAdd((CObjArray*)a, cp);

    internal static unsafe void AddConnectionPort(CQpdConnectionPortArray* a, CQpdConnectionPortArray* cpa)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)cpa);
    }

    internal static unsafe void ClearConnectionPorts(CQpdConnectionPortArray* a)
    {
        BinArrayClear((CBinArray*)a);
    }

    /// <summary>
    /// The pipe diameter is the float at offset 0; SetPipeDiameter writes it directly.
    /// </summary>
    internal static unsafe float PipeDiameter(CQpdPipeSize* a) => *(float*)a;

    internal static unsafe void SetPipeDiameter(CQpdPipeSize* a, float d)
    {
        *(float*)a = d;
    }

    internal static unsafe CQpdPipeSize* GetPipeSize(CQpdPipeSizeArray* a, int i) => (CQpdPipeSize*)ObjArrayGetAt((CObjArray*)a, i);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddPipeSize(CQpdPipeSizeArray* a, CQpdPipeSize* ds) => ObjArrayAdd((CObjArray*)a, ds);

    internal static unsafe void AddPipeSize(CQpdPipeSizeArray* a, CQpdPipeSizeArray* dsa)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)dsa);
    }

    internal static unsafe void ClearPipeSizes(CQpdPipeSizeArray* a)
    {
        BinArrayClear((CBinArray*)a);
    }

    /// <summary>
    /// Object id items are returned as byte-string pointers taken straight from the object array.
    /// </summary>
    internal static unsafe sbyte* GetObjId(CQpdObjIdArray* a, int i) => (sbyte*)ObjArrayGetAt((CObjArray*)a, i);

    internal static unsafe void AddObjIds(CQpdObjIdArray* a, CQpdObjIdArray* ida)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)ida);
    }

    internal static unsafe void ClearObjIds(CQpdObjIdArray* a)
    {
        BinArrayClear((CBinArray*)a);
    }

    /// <summary>
    /// A product family ref begins with a CWsz, whose character data is returned without a copy.
    /// </summary>
    internal static unsafe char* ProductFamilyRefName(CQpdProductFamilyRef* a) => WszData((CWsz*)a);

    internal static unsafe CQpdProductFamilyRef* GetProductFamilyRef(CQpdProductFamilyRefArray* a, int i) => (CQpdProductFamilyRef*)ObjArrayGetAt((CObjArray*)a, i);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddProductFamilyRef(CQpdProductFamilyRefArray* a, CQpdProductFamilyRef* fr) => ObjArrayAdd((CObjArray*)a, fr);

    internal static unsafe void AddProductFamilyRef(CQpdProductFamilyRefArray* a, CQpdProductFamilyRefArray* ra)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)ra);
    }

    /// <summary>
    /// Assigns through ObjArrayAssign and returns a; AssignProductSizeRefArray and
    /// AssignFittingArray use the same steps.
    /// </summary>
    internal static unsafe CQpdProductFamilyRefArray* AssignProductFamilyRefArray(CQpdProductFamilyRefArray* a, CQpdProductFamilyRefArray* b)
    {
        ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
        return a;
    }

    /// <summary>
    /// A product size ref also begins with a CWsz, and its character data is returned without a
    /// copy.
    /// </summary>
    internal static unsafe char* ProductSizeRefName(CQpdProductSizeRef* a) => WszData((CWsz*)a);

    internal static unsafe CQpdProductSizeRef* GetProductSizeRef(CQpdProductSizeRefArray* a, int i) => (CQpdProductSizeRef*)ObjArrayGetAt((CObjArray*)a, i);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddProductSizeRef(CQpdProductSizeRefArray* a, CQpdProductSizeRef* sr) => ObjArrayAdd((CObjArray*)a, sr);

    internal static unsafe void AddProductSizeRef(CQpdProductSizeRefArray* a, CQpdProductSizeRefArray* sa)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)sa);
    }

    internal static unsafe CQpdProductSizeRefArray* AssignProductSizeRefArray(CQpdProductSizeRefArray* a, CQpdProductSizeRefArray* b)
    {
        ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
        return a;
    }

    /// <summary>
    /// The part class is the 32-bit int at offset 0, cast to the enum. SetFittingPartClass writes
    /// the same field.
    /// </summary>
    internal static unsafe CQpd.partClassId FittingPartClass(CQpdFitting* a) => (CQpd.partClassId)(*(int*)a);

    internal static unsafe void SetFittingPartClass(CQpdFitting* a, CQpd.partClassId pcId)
    {
        *(int*)a = (int)pcId;
    }

    internal static unsafe CQpdFitting* GetFitting(CQpdFittingArray* a, int i) => (CQpdFitting*)ObjArrayGetAt((CObjArray*)a, i);

    [return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool AddFitting(CQpdFittingArray* a, CQpdFitting* ft) => ObjArrayAdd((CObjArray*)a, ft);

    internal static unsafe void AddFitting(CQpdFittingArray* a, CQpdFittingArray* fa)
    {
        ObjArrayAdd((CObjArray*)a, (CObjArray*)fa);
    }

    internal static unsafe CQpdFittingArray* AssignFittingArray(CQpdFittingArray* a, CQpdFittingArray* b)
    {
        ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
        return a;
    }

    /// <summary>
    /// A fitting size keeps its part class as the int at offset 0, the same layout as CQpdFitting.
    /// </summary>
    internal static unsafe CQpd.partClassId FittingSizePartClass(CQpdFittingSize* a) => (CQpd.partClassId)(*(int*)a);
}
