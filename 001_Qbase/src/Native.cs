// Declarations of the native Qbase engine, GDI+, Win32 and C runtime types and functions that
// Module1 and Qbase/a.cs call. The engine is native code that is not shipped with this part:
// nothing here has a managed body.
using System.Runtime.InteropServices;

/// <summary>
/// Each of these empty structs is only a typed target for pointers to native objects, so a pointer
/// to one kind cannot be passed where another kind is expected. An empty C# struct has sizeof 1, so
/// their memory has to come from native code, and pointer arithmetic or stackalloc on them does not
/// match the native layout.
/// </summary>
internal struct CBinArray { }
internal struct CByteBuffer { }
internal struct CDoubleArray { }
internal struct CFileUpdateInfo { }
internal struct CFileUpdateInfoArray { }
internal struct CFloatArray { }
internal struct CGmColor { }
internal struct CGmCoordSystem { }
internal struct CGmDoubleArray { }
internal struct CGmEdgeFragmentArray { }
internal struct CGmEye { }
internal struct CGmModel { }
internal struct CGmModelArray { }
internal struct CGmNode { }
internal struct CGmPoint { }
internal struct CGmPointArray { }
internal struct CGmPointArrayArray { }
internal struct CGmPolyArea { }
internal struct CGmPolyAreaArray { }
internal struct CGmPrimitive { }
internal struct CGmVector { }
internal struct CGmVertexRing { }
internal struct CGmVertexRingArea { }
internal struct CGmVertexRingAreaArray { }
internal struct CGmVertexRingArray { }
internal struct CGwArray { }
internal struct CInt16Array { }
internal struct CInt32Array { }
internal struct CObjArray { }
internal struct CPropertyValue { }
internal struct CPropertyValueArray { }
internal struct CQ3dGeometry { }
internal struct CQbVariableSet { }
internal struct CQiBuf { }
internal struct CQinetHandle { }
internal struct CQmdTagArray { }
internal struct CQmodel { }
internal struct CQmrConnectionPoint { }
internal struct CQmrCoordSystem { }
internal struct CQmrDsgPlane { }
internal struct CQmrProfileCurve { }
internal struct CQmrSolid { }
internal struct CQmrVariable { }
internal struct CQpdAHUCalculator { }
internal struct CQpdAirDeviceDimData { }
internal struct CQpdConnectionPort { }
internal struct CQpdConnectionPortArray { }
internal struct CQpdConnectionTypeArray { }
internal struct CQpdCurve { }
internal struct CQpdDuctManifold { }
internal struct CQpdDuctSeries { }
internal struct CQpdDuctSeriesArray { }
internal struct CQpdDuctSize { }
internal struct CQpdDuctSizeArray { }
internal struct CQpdExcludeItem { }
internal struct CQpdExcludeItemArray { }
internal struct CQpdFitting { }
internal struct CQpdFittingArray { }
internal struct CQpdFittingSize { }
internal struct CQpdFittingSizeArray { }
internal struct CQpdGroup { }
internal struct CQpdGroupArray { }
internal struct CQpdInsuMaxSize { }
internal struct CQpdInsuMaxSizeArray { }
internal struct CQpdInsuSeries { }
internal struct CQpdInsuSeriesArray { }
internal struct CQpdLwProfile { }
internal struct CQpdObjIdArray { }
internal struct CQpdPipeSeries { }
internal struct CQpdPipeSeriesArray { }
internal struct CQpdPipeSeriesSize { }
internal struct CQpdPipeSeriesSizeArray { }
internal struct CQpdPipeSize { }
internal struct CQpdPipeSizeArray { }
internal struct CQpdProductCalculator { }
internal struct CQpdProductFamilyRef { }
internal struct CQpdProductFamilyRefArray { }
internal struct CQpdProductSearch { }
internal struct CQpdProductSearchFilterArray { }
internal struct CQpdProductSearchFilterItem { }
internal struct CQpdProductSearchItem { }
internal struct CQpdProductSearchResults { }
internal struct CQpdProductSizeRef { }
internal struct CQpdProductSizeRefArray { }
internal struct CQpdRectangleRange { }
internal struct CQpdVariableSet { }
internal struct CQpdVariableSetItem { }
internal struct CThisModule { }
internal struct CWsz { }
internal struct CWszArray { }
internal struct Cgm_allocator { }
internal struct HWND__ { }
internal struct IStream { }
internal struct gd { }
internal struct gdiPlusMemoryBitmap { }
internal struct gm_eyeinfo { }
internal struct gm_model { }
internal struct gm_node { }
internal struct gv { }
internal struct qd_handle_type { }
internal struct qm_curve_picpoint { }
internal struct qm_plane_adjustment { }
internal struct qmodel_datatype { }
/// <summary>
/// Unlike the other opaque types this one is public, so it may appear in the signatures of public
/// members.
/// </summary>
public struct CQbAttributeInfo { }
/// <summary>
/// These nested enums declare no members, so every value is cast from a number and ToString prints
/// that number.
/// </summary>
internal struct CQpd { internal enum connectionTypeId { } internal enum partClassId { } }
internal struct CModifyStatus { internal enum valueType { } }

internal partial class Module1
{
    /// <summary>
    /// The loader resolves this library name at the first call into it, adding the platform's
    /// extension. A missing library therefore raises DllNotFoundException at that call, not when
    /// the assembly loads.
    /// </summary>
    private const string Engine = "qbase_native";
    private const string Crt = "msvcrt";

    // The native Qbase engine
    [DllImport(Engine)] internal static extern unsafe void* ObjArrayGetAt(CObjArray* a, int i);
    /// <summary>
    /// UnmanagedType.U1 reads the result as a one-byte bool. Without it the marshaller expects a
    /// four-byte Win32 BOOL and also reads three bytes the native function never set.
    /// </summary>
    [DllImport(Engine)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool ObjArrayAdd(CObjArray* a, void* item);
    /// <summary>
    /// No EntryPoint is given, so both ObjArrayAdd overloads look up the same exported name. The
    /// same holds for the two ObjArrayFind overloads and the two Int16ArrayInit overloads.
    /// </summary>
    [DllImport(Engine)] internal static extern unsafe void ObjArrayAdd(CObjArray* a, CObjArray* b);
    [DllImport(Engine)] internal static extern unsafe void* ObjArrayFind(CObjArray* a, int hardId);
    [DllImport(Engine)] internal static extern unsafe char* gdh();
    [DllImport(Engine)] internal static extern unsafe void* ObjArrayFind(CObjArray* a, char* id);
    [DllImport(Engine)] internal static extern unsafe void gdj(CQpdProductCalculator* a);
    [DllImport(Engine)] internal static extern unsafe void Int16ArrayAssign(CInt16Array* a, CInt16Array* b);
    [DllImport(Engine)] internal static extern unsafe void ObjArrayAssign(CObjArray* a, CObjArray* b);
    [DllImport(Engine)] internal static extern unsafe void BinArrayClear(CBinArray* a);
    [DllImport(Engine)] internal static extern unsafe void EdgeFragmentArrayRemoveAt(CGmEdgeFragmentArray* a, int i);
    [DllImport(Engine)] [return: MarshalAs(UnmanagedType.U1)] internal static extern unsafe bool VertexRingCopy(CGmVertexRing* a, CGmVertexRing* borderVr);
    [DllImport(Engine)] internal static extern unsafe void GwArrayInit(CGwArray* a, int itemSize);
    [DllImport(Engine)] internal static extern unsafe int GwArraySetAt(CGwArray* a, int i, void* item);
    [DllImport(Engine)] internal static extern unsafe CQmrProfileCurve* InitProfileCurve(CQmrProfileCurve* a);
    [DllImport(Engine)] internal static extern unsafe void CopyProfileCurve(CQmrProfileCurve* a, CQmrProfileCurve* b);
    [DllImport(Engine)] internal static extern unsafe int GwArrayAdd(CGwArray* a, void* item);
    [DllImport(Engine)] internal static extern unsafe int GwArrayInsertAt(CGwArray* a, int i, void* item);
    [DllImport(Engine)] internal static extern unsafe void* GwArrayGetAt(CGwArray* a, int i);
    [DllImport(Engine)] internal static extern unsafe int ObjArrayCount(CObjArray* a);
    [DllImport(Engine)] internal static extern unsafe Gdiplus.Bitmap* InitBitmap(Gdiplus.Bitmap* a, IStream* stream, int useEmbeddedColorManagement);
    [DllImport(Engine)] internal static extern unsafe CQmrCoordSystem* InitCoordSystem(CQmrCoordSystem* a);
    [DllImport(Engine)] internal static extern unsafe void CopyCoordSystem(CQmrCoordSystem* a, CQmrCoordSystem* b);
    [DllImport(Engine)] internal static extern unsafe CQmrDsgPlane* InitDsgPlane(CQmrDsgPlane* a);
    [DllImport(Engine)] internal static extern unsafe void CopyDsgPlane(CQmrDsgPlane* a, CQmrDsgPlane* b);
    [DllImport(Engine)] internal static extern unsafe CQmrSolid* InitSolid(CQmrSolid* a);
    [DllImport(Engine)] internal static extern unsafe void CopySolid(CQmrSolid* a, CQmrSolid* b);
    [DllImport(Engine)] internal static extern unsafe CQmrConnectionPoint* InitConnectionPoint(CQmrConnectionPoint* a);
    [DllImport(Engine)] internal static extern unsafe void CopyConnectionPoint(CQmrConnectionPoint* a, CQmrConnectionPoint* b);
    /// <summary>
    /// The class is passed by ref, so the marshaller handles it as a reference argument rather than
    /// copying a blittable value.
    /// </summary>
    [DllImport(Engine)] internal static extern unsafe void ProductSearchItemToManaged(CQpdProductSearchItem* a, ref TorviLix.CProductSearchItem b);
    [DllImport(Engine)] internal static extern unsafe void DoubleArrayClear(CDoubleArray* a);
    [DllImport(Engine)] internal static extern unsafe double DoubleArrayGetAt(CDoubleArray* a, int i);
    [DllImport(Engine)] internal static extern unsafe void DoubleArrayAdd(CDoubleArray* a, double v);
    [DllImport(Engine)] internal static extern unsafe void FloatArrayClear(CFloatArray* a);
    [DllImport(Engine)] internal static extern unsafe float FloatArrayGetAt(CFloatArray* a, int i);
    [DllImport(Engine)] internal static extern unsafe void FloatArrayAdd(CFloatArray* a, float v);
    [DllImport(Engine)] internal static extern unsafe void Int32ArrayClear(CInt32Array* a);
    [DllImport(Engine)] internal static extern unsafe int Int32ArrayGetAt(CInt32Array* a, int i);
    [DllImport(Engine)] internal static extern unsafe void Int32ArrayAdd(CInt32Array* a, int v);
    [DllImport(Engine)] internal static extern unsafe void Int16ArrayClear(CInt16Array* a);
    [DllImport(Engine)] internal static extern unsafe short Int16ArrayGetAt(CInt16Array* a, int i);
    [DllImport(Engine)] internal static extern unsafe void Int16ArrayAdd(CInt16Array* a, short v);
    /// <summary>
    /// The char pointer is returned as is, with no copy and no free by the marshaller. C# char is a
    /// two-byte UTF-16 unit, the width of Windows wchar_t, and new string(char*) reads up to the
    /// first zero char.
    /// </summary>
    [DllImport(Engine)] internal static extern unsafe char* WszArrayGetAt(CWszArray* a, int i);
    [DllImport(Engine)] internal static extern unsafe char* WszData(CWsz* a);
    [DllImport(Engine)] internal static extern unsafe void Int16ArrayInit(CInt16Array* a);
    [DllImport(Engine)] internal static extern unsafe void Int16ArrayInit(CInt16Array* a, CInt16Array* b);
    [DllImport(Engine)] internal static extern unsafe void Int16ArrayFree(CInt16Array* a);
    [DllImport(Engine)] internal static extern unsafe CQbAttributeInfo* InitAttributeInfo(CQbAttributeInfo* a);
    [DllImport(Engine)] internal static extern unsafe void FreeAttributeInfo(CQbAttributeInfo* a);
    [DllImport(Engine)] internal static extern unsafe void ResetAttributeInfo(CQbAttributeInfo* a);
    [DllImport(Engine)] internal static extern unsafe int AttributeInfoCount(CQbAttributeInfo* a);
    [DllImport(Engine)] internal static extern unsafe void qd_rotate_ex(qd_handle_type* hqd, long a, int axis);

    // GDI+
    [DllImport("gdiplus")] internal static extern unsafe void* GdipAlloc(ulong size);
    [DllImport("gdiplus")] internal static extern unsafe void GdipFree(void* ptr);
    /// <summary>
    /// GDI+ object handles are passed as 64-bit longs, which hold a native pointer only in a 64-bit
    /// process.
    /// </summary>
    [DllImport("gdiplus")] internal static extern Gdiplus.Status GdipDeleteGraphics(long graphics);
    [DllImport("gdiplus")] internal static extern Gdiplus.Status GdipDeletePen(long pen);
    [DllImport("gdiplus")] internal static extern Gdiplus.Status GdipDeleteFontFamily(long fontFamily);
    [DllImport("gdiplus")] internal static extern Gdiplus.Status GdipDeleteFont(long font);
    [DllImport("gdiplus")] internal static extern Gdiplus.Status GdipDeleteMatrix(long matrix);
    [DllImport("gdiplus")] internal static extern Gdiplus.Status GdipDeleteStringFormat(long format);
    /// <summary>
    /// The encoder list takes two calls. The first gets the count and the byte size; a buffer of
    /// that many bytes is then passed to GdipGetImageEncoders. The size covers the codec strings as
    /// well, and ImageCodecInfo here is empty, so the buffer cannot be sized from the count.
    /// </summary>
    [DllImport("gdiplus")] internal static extern unsafe Gdiplus.Status GdipGetImageEncodersSize(uint* numEncoders, uint* size);
    [DllImport("gdiplus")] internal static extern unsafe Gdiplus.Status GdipGetImageEncoders(uint numEncoders, uint size, Gdiplus.ImageCodecInfo* encoders);

    // Win32
    [DllImport("user32")] internal static extern unsafe long SendMessageW(HWND__* hWnd, uint Msg, ulong wParam, long lParam);
    /// <summary>
    /// The output buffer must hold MAX_PATH (260) chars, and the call returns 0 on failure. With
    /// uUnique 0 the system also creates the empty file, which the caller later deletes.
    /// </summary>
    [DllImport("kernel32")] internal static extern unsafe uint GetTempFileNameW(char* lpPathName, char* lpPrefixString, uint uUnique, char* lpTempFileName);
    /// <summary>
    /// Both calls return a Win32 BOOL as int: nonzero on success and zero on failure, with the
    /// reason in the last error. MoveFileW fails when the target already exists.
    /// </summary>
    [DllImport("kernel32")] internal static extern unsafe int DeleteFileW(char* lpFileName);
    [DllImport("kernel32")] internal static extern unsafe int MoveFileW(char* lpExistingFileName, char* lpNewFileName);

    // C runtime
    [DllImport(Crt, EntryPoint = "??2@YAPEAX_K@Z")] internal static extern unsafe void* @new(ulong size);
    [DllImport(Crt, EntryPoint = "??3@YAXPEAX@Z")] internal static extern unsafe void delete(void* p);
    [DllImport(Crt)] internal static extern unsafe void ___CxxCallUnwindDelDtor(delegate*<void*, void> dtor, void* obj);
    [DllImport(Crt)] internal static extern unsafe void* malloc(ulong size);
    [DllImport(Crt)] internal static extern unsafe void free(void* p);
    /// <summary>
    /// size is the whole destination buffer in bytes, terminator included. Both functions return 0
    /// on success and a nonzero error code when the result would not fit or a pointer is null.
    /// sbyte* carries the 8-bit C strings.
    /// </summary>
    [DllImport(Crt)] internal static extern unsafe int strcat_s(sbyte* dest, ulong size, sbyte* source);
    [DllImport(Crt)] internal static extern unsafe int strcpy_s(sbyte* dest, ulong size, sbyte* source);
    /// <summary>
    /// EntryPoint keeps the export names strstr, wcsstr and strchr behind the Crt-prefixed C#
    /// names. Each returns a pointer into str, or a null pointer when nothing matches, so the
    /// result is never a new allocation to free.
    /// </summary>
    [DllImport(Crt, EntryPoint = "strstr")] internal static extern unsafe sbyte* CrtStrstr(sbyte* str, sbyte* subStr);
    [DllImport(Crt, EntryPoint = "wcsstr")] internal static extern unsafe char* CrtWcsstr(char* str, char* subStr);
    /// <summary>
    /// ch is converted to char. A ch of 0 finds the terminator itself rather than returning null.
    /// </summary>
    [DllImport(Crt, EntryPoint = "strchr")] internal static extern unsafe sbyte* CrtStrchr(sbyte* str, int ch);
    /// <summary>
    /// These single-precision functions pass and return plain floats by value, so they need no
    /// unsafe context. logf(0) gives negative infinity, while logf, log10f and sqrtf of a negative
    /// number give NaN.
    /// </summary>
    [DllImport(Crt)] internal static extern float ceilf(float x);
    [DllImport(Crt)] internal static extern float floorf(float x);
    [DllImport(Crt)] internal static extern float sqrtf(float x);
    [DllImport(Crt)] internal static extern float logf(float x);
    [DllImport(Crt)] internal static extern float log10f(float x);
    [DllImport(Crt)] internal static extern float powf(float x, float y);
}

namespace Gdiplus
{
    /// <summary>
    /// Like the opaque structs above, these GDI+ types only type the pointers used by InitBitmap
    /// and GdipGetImageEncoders. Status declares no members, and in GDI+ a zero status means
    /// success.
    /// </summary>
    internal struct Bitmap { }
    internal struct Color { }
    internal struct Font { }
    internal struct FontFamily { }
    internal struct Graphics { }
    internal struct ImageCodecInfo { }
    internal struct Matrix { }
    internal struct Pen { }
    internal struct StringFormat { }
    internal enum Status { }
}

namespace e
{
    internal struct dw { }
    internal struct dx { }
    internal struct ea { }
    internal struct eb { }
}

namespace TorviLix
{
    /// <summary>
    /// The short underlying type gives this enum a two-byte size when marshalled.
    /// </summary>
    internal enum unitId : short { }
    internal class CProductSearchItem { }
}
