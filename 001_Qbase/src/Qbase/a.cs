/*
 * Thin unsafe helpers let managed code treat native records as typed objects. Each getter or
 * setter reinterprets a record pointer and reads or writes its leading int, short, float or byte.
 * The Get, Add, Find and Assign families cast each typed array pointer to CObjArray and hand it to
 * the shared ObjArray routines, so every typed array here goes through that one layout. Float math
 * and string wrappers adapt C runtime calls, and two converters copy native arrays into managed
 * arrays. CQbAttributeIterator owns one native attribute-info block from construction until
 * Dispose frees it and clears its pointer.
 */
using System;
using System.Runtime.InteropServices;
using TorviLix;

internal partial class Module1
{
/// <summary>
/// Writes the part class id into the first four bytes of the fitting size record, storing the enum
/// as its int value.
/// </summary>
internal static unsafe void SetFittingSizePartClass(CQpdFittingSize* a, CQpd.partClassId pcId)
{
*(int*)a = (int)pcId;
}
internal static unsafe CQpdFittingSize* GetFittingSize(CQpdFittingSizeArray* a, int i)
{
// The index goes straight to ObjArrayGetAt with no range check in this wrapper, and the returned
// pointer is reinterpreted as the element type.
return (CQpdFittingSize*)ObjArrayGetAt((CObjArray*)a, i);
}
/// <summary>
/// Forwards the element to the shared add routine and returns its success flag; U1 marshals the
/// bool as a single byte.
/// </summary>
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddFittingSize(CQpdFittingSizeArray* a, CQpdFittingSize* fs)
{
return ObjArrayAdd((CObjArray*)a, fs);
}
internal static unsafe void AddFittingSize(CQpdFittingSizeArray* a, CQpdFittingSizeArray* fsa)
{
// The whole second array is passed to the overload of ObjArrayAdd that takes a CObjArray pointer,
// and this wrapper returns nothing.
ObjArrayAdd((CObjArray*)a, (CObjArray*)fsa);
}
internal static unsafe CQpdFittingSizeArray* AssignFittingSizeArray(CQpdFittingSizeArray* a, CQpdFittingSizeArray* b)
{
// Returns a so that calls can be chained. The contents of b are only passed to ObjArrayAssign,
// never freed here.
ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
return a;
}
internal static unsafe int DuctSeriesId(CQpdDuctSeries* a)
{
// The series id is the record's leading int, the same slot SetDuctSeriesId writes, so setting 7
// and reading back yields 7.
return *(int*)a;
}
internal static unsafe void SetDuctSeriesId(CQpdDuctSeries* a, int id)
{
*(int*)a = id;
}
internal static unsafe CQpdDuctSeries* GetDuctSeries(CQpdDuctSeriesArray* a, int i)
{
return (CQpdDuctSeries*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddDuctSeries(CQpdDuctSeriesArray* a, CQpdDuctSeries* ds)
{
return ObjArrayAdd((CObjArray*)a, ds);
}
internal static unsafe void AddDuctSeries(CQpdDuctSeriesArray* a, CQpdDuctSeriesArray* sa)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)sa);
}
internal static unsafe CQpdDuctSeries* FindDuctSeries(CQpdDuctSeriesArray* a, char* seriesId)
{
// The search key is passed as the raw wide-character pointer; how a match is decided is up to
// ObjArrayFind.
return (CQpdDuctSeries*)ObjArrayFind((CObjArray*)a, seriesId);
}
internal static unsafe CQpdDuctSeriesArray* AssignDuctSeriesArray(CQpdDuctSeriesArray* a, CQpdDuctSeriesArray* b)
{
ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
return a;
}
internal static unsafe short InsuWmax(CQpdInsuMaxSize* a)
{
// The width limit is the record's leading 16-bit value, the slot SetInsuWmax writes.
return *(short*)a;
}
internal static unsafe void SetInsuWmax(CQpdInsuMaxSize* a, short wmax)
{
*(short*)a = wmax;
}
internal static unsafe CQpdInsuMaxSize* GetInsuMaxSize(CQpdInsuMaxSizeArray* a, int i)
{
return (CQpdInsuMaxSize*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddInsuMaxSize(CQpdInsuMaxSizeArray* a, CQpdInsuMaxSize* ms)
{
return ObjArrayAdd((CObjArray*)a, ms);
}
internal static unsafe void AddInsuMaxSize(CQpdInsuMaxSizeArray* a, CQpdInsuMaxSizeArray* ma)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)ma);
}
internal static unsafe void ClearInsuMaxSizes(CQpdInsuMaxSizeArray* a)
{
// Clearing casts the typed array to CBinArray and uses the binary-array routine rather than an
// ObjArray one.
BinArrayClear((CBinArray*)a);
}
internal static unsafe int InsuSeriesId(CQpdInsuSeries* a)
{
return *(int*)a;
}
internal static unsafe void SetInsuSeriesId(CQpdInsuSeries* a, int id)
{
*(int*)a = id;
}
internal static unsafe CQpdInsuSeries* GetInsuSeries(CQpdInsuSeriesArray* a, int i)
{
return (CQpdInsuSeries*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddInsuSeries(CQpdInsuSeriesArray* a, CQpdInsuSeries* @is)
{
return ObjArrayAdd((CObjArray*)a, @is);
}
internal static unsafe void AddInsuSeries(CQpdInsuSeriesArray* a, CQpdInsuSeriesArray* ia)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)ia);
}
internal static unsafe CQpdInsuSeries* FindInsuSeries(CQpdInsuSeriesArray* a, char* userCode)
{
// Lookup passes the user code pointer unchanged to ObjArrayFind.
return (CQpdInsuSeries*)ObjArrayFind((CObjArray*)a, userCode);
}
internal static unsafe CQpdInsuSeriesArray* AssignInsuSeriesArray(CQpdInsuSeriesArray* a, CQpdInsuSeriesArray* b)
{
ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
return a;
}
internal static unsafe float PipeSeriesSizeValue(CQpdPipeSeriesSize* a)
{
// The size value is the record's leading float; no setter for it appears alongside.
return *(float*)a;
}
internal static unsafe CQpdPipeSeriesSize* GetPipeSeriesSize(CQpdPipeSeriesSizeArray* a, int i)
{
return (CQpdPipeSeriesSize*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddPipeSeriesSize(CQpdPipeSeriesSizeArray* a, CQpdPipeSeriesSize* ps)
{
return ObjArrayAdd((CObjArray*)a, ps);
}
internal static unsafe void AddPipeSeriesSize(CQpdPipeSeriesSizeArray* a, CQpdPipeSeriesSizeArray* psa)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)psa);
}
internal static unsafe void ClearPipeSeriesSizes(CQpdPipeSeriesSizeArray* a)
{
BinArrayClear((CBinArray*)a);
}
internal static unsafe int PipeSeriesId(CQpdPipeSeries* a)
{
return *(int*)a;
}
internal static unsafe void SetPipeSeriesId(CQpdPipeSeries* a, int id)
{
*(int*)a = id;
}
internal static unsafe CQpdPipeSeries* GetPipeSeries(CQpdPipeSeriesArray* a, int i)
{
return (CQpdPipeSeries*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddPipeSeries(CQpdPipeSeriesArray* a, CQpdPipeSeries* ps)
{
return ObjArrayAdd((CObjArray*)a, ps);
}
internal static unsafe void AddPipeSeries(CQpdPipeSeriesArray* a, CQpdPipeSeriesArray* sa)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)sa);
}
internal static unsafe CQpdPipeSeries* FindPipeSeries(CQpdPipeSeriesArray* a, char* seriesId)
{
return (CQpdPipeSeries*)ObjArrayFind((CObjArray*)a, seriesId);
}
internal static unsafe CQpdPipeSeries* FindPipeSeries(CQpdPipeSeriesArray* a, int hardId)
{
// Same array as the string overload, but the int argument selects the integer overload of
// ObjArrayFind.
return (CQpdPipeSeries*)ObjArrayFind((CObjArray*)a, hardId);
}
internal static unsafe CQpdPipeSeriesArray* AssignPipeSeriesArray(CQpdPipeSeriesArray* a, CQpdPipeSeriesArray* b)
{
ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
return a;
}
internal static unsafe short fgu(CQpdDuctManifold* a)
{
return 1;
}
internal static unsafe int VariableSetItemId(CQpdVariableSetItem* a)
{
// The item id is the record's leading int, shared with SetVariableSetItemId.
return *(int*)a;
}
internal static unsafe void SetVariableSetItemId(CQpdVariableSetItem* a, int id)
{
*(int*)a = id;
}
internal static unsafe CQpdVariableSetItem* GetVariableSetItem(CQpdVariableSet* a, int i)
{
return (CQpdVariableSetItem*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddVariableSetItem(CQpdVariableSet* a, CQpdVariableSetItem* vsi)
{
return ObjArrayAdd((CObjArray*)a, vsi);
}
internal static unsafe void AddVariableSetItem(CQpdVariableSet* a, CQpdVariableSet* vs)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)vs);
}
internal static unsafe CQpdVariableSet* AssignVariableSet(CQpdVariableSet* a, CQpdVariableSet* b)
{
ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
return a;
}
internal static unsafe CFileUpdateInfo* GetFileUpdateInfo(CFileUpdateInfoArray* a, int i)
{
return (CFileUpdateInfo*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddFileUpdateInfo(CFileUpdateInfoArray* a, CFileUpdateInfo* ui)
{
return ObjArrayAdd((CObjArray*)a, ui);
}
internal static unsafe void AddFileUpdateInfo(CFileUpdateInfoArray* a, CFileUpdateInfoArray* ua)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)ua);
}
internal static unsafe void ClearFileUpdateInfos(CFileUpdateInfoArray* a)
{
// Clears through the binary-array routine, like the other Clear wrappers.
BinArrayClear((CBinArray*)a);
}
internal static unsafe int fio(CQpdCurve* a)
{
// fio returns the curve record's leading int.
return *(int*)a;
}
internal static unsafe short fip(CQpdAirDeviceDimData* a)
{
return *(short*)a;
}
internal static unsafe short fix(CQpdRectangleRange* a)
{
return *(short*)a;
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool fji(CQpdProductCalculator* a)
{
// Any nonzero value in the record's first byte gives true; only 0 gives false.
return 0 != *(byte*)a;
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool fjt(CQpdAHUCalculator* a)
{
return 0 != *(byte*)a;
}
internal static unsafe void fjv(CQpdAHUCalculator* a)
{
// The AHU calculator pointer is reinterpreted as a product calculator pointer before being passed
// to gdj.
gdj((CQpdProductCalculator*)a);
}
internal static unsafe short ProductSearchItemTypeId(CQpdProductSearchItem* a)
{
return *(short*)a;
}
internal static unsafe void SetProductSearchItemTypeId(CQpdProductSearchItem* a, short typeId)
{
*(short*)a = typeId;
}
internal static unsafe CQpdProductSearchItem* GetProductSearchItem(CQpdProductSearchResults* a, int i)
{
return (CQpdProductSearchItem*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddProductSearchItem(CQpdProductSearchResults* a, CQpdProductSearchItem* si)
{
return ObjArrayAdd((CObjArray*)a, si);
}
internal static unsafe void AddProductSearchItem(CQpdProductSearchResults* a, CQpdProductSearchResults* ra)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)ra);
}
internal static unsafe CQpdProductSearchResults* AssignProductSearchResults(CQpdProductSearchResults* a, CQpdProductSearchResults* b)
{
ObjArrayAssign((CObjArray*)a, (CObjArray*)b);
return a;
}
internal static unsafe int* fkr(CQpdProductSearchFilterItem* a)
{
// Returns the address of the leading int, so a caller can write the same field that goy reads.
return (int*)a;
}
internal static unsafe int goy(CQpdProductSearchFilterItem* a)
{
return *(int*)a;
}
internal static unsafe CQpdProductSearchFilterItem* GetProductSearchFilterItem(CQpdProductSearchFilterArray* a, int i)
{
return (CQpdProductSearchFilterItem*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddProductSearchFilterItem(CQpdProductSearchFilterArray* a, CQpdProductSearchFilterItem* fi)
{
return ObjArrayAdd((CObjArray*)a, fi);
}
internal static unsafe void AddProductSearchFilterItem(CQpdProductSearchFilterArray* a, CQpdProductSearchFilterArray* fa)
{
ObjArrayAdd((CObjArray*)a, (CObjArray*)fa);
}
internal static unsafe sbyte* flk(CQpdProductSearch* a)
{
// Returns the record's own address viewed as signed bytes, with no offset.
return (sbyte*)a;
}
internal static float ceil(float _X)
{
return ceilf(_X);
}
internal static float floor(float _X)
{
return floorf(_X);
}
internal static unsafe sbyte* strchr(sbyte* _Str, int _Ch)
{
return CrtStrchr(_Str, _Ch);
}
internal static float abs(float _X)
{
// Widening float to double and narrowing back loses nothing for an absolute value, so the result
// is exactly the float's magnitude.
return (float)Math.Abs((double)_X);
}
internal static unsafe int fmm(CQpdLwProfile* a)
{
return *(int*)a;
}
internal static unsafe CQpdExcludeItem* GetExcludeItem(CQpdExcludeItemArray* a, int i)
{
return (CQpdExcludeItem*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddExcludeItem(CQpdExcludeItemArray* a, CQpdExcludeItem* ex)
{
return ObjArrayAdd((CObjArray*)a, ex);
}
internal static unsafe int* fmt(CQpdGroup* a)
{
return (int*)a;
}
internal static unsafe CQpdGroup* GetGroup(CQpdGroupArray* a, int i)
{
return (CQpdGroup*)ObjArrayGetAt((CObjArray*)a, i);
}
[return: MarshalAs(UnmanagedType.U1)]
internal static unsafe bool AddGroup(CQpdGroupArray* a, CQpdGroup* g)
{
return ObjArrayAdd((CObjArray*)a, g);
}
internal static float sqrt(float _X)
{
return sqrtf(_X);
}
internal static float log(float _X)
{
return logf(_X);
}
internal static unsafe char* fob(CThisModule* a)
{
return (char*)a;
}
internal static unsafe int strcat_s(void* _Dest, sbyte* _Source)
{
// The destination size is fixed at 200, so the buffer behind _Dest must hold at least 200 bytes.
return strcat_s((sbyte*)_Dest, 200, _Source);
}
internal static unsafe int strcpy_s(void* _Dest, sbyte* _Source)
{
// Same fixed 200-byte destination limit as strcat_s.
return strcpy_s((sbyte*)_Dest, 200, _Source);
}
internal static float log10(float _X)
{
return log10f(_X);
}
internal static float pow(float _X, float _Y)
{
return powf(_X, _Y);
}
internal static unsafe void ProductSearchResultsToManaged(CQpdProductSearchResults* fromNodes, ref CProductSearchItem[] toNodes)
{
// toNodes always ends up with exactly length elements. With 5 existing elements and length 3,
// Array.Resize keeps the first 3, and ProductSearchItemToManaged then fills each one in place
// through ref.
int i, length = ObjArrayCount((CObjArray*)fromNodes);
// A null target gets a new array sized to the native count.
if (null == toNodes)
{
toNodes = new CProductSearchItem[length];
}
else
{
Array.Resize<CProductSearchItem>(ref toNodes, length);
}
i = 0;
// With a native count of 0 the loop is skipped and toNodes is left as an empty array.
if (0 < length)
{
do
{
ProductSearchItemToManaged(GetProductSearchItem(fromNodes, i), ref toNodes[i]);
++i;
}
while (i < length);
}
}
internal static unsafe void Int16ArrayToUnitIds(CInt16Array* natIds, ref unitId[] mngIds)
{
// The count is read once, so the loop below uses that snapshot.
int i, len = Int16ArrayCount(natIds);
if (len > 0)
{
// Array.Resize also allocates when mngIds is null; with native values 1, 4, 9 the array becomes
// length 3 holding those values cast to unitId.
Array.Resize<unitId>(ref mngIds, len);
i = 0;
if (0 < len)
{
do
{
mngIds[i] = (unitId)Int16ArrayGetAt(natIds, i);
++i;
}
while (i < len);
}
}
else
{
// An empty native array still resizes the managed array to length 0, so no earlier ids remain in
// it.
Array.Resize<unitId>(ref mngIds, 0);
}
}
}
namespace Qbase
{
/// <summary>
/// Holds one native attribute-info block; m_ai is null after disposal or when allocation returned
/// null, and every public member checks for that.
/// </summary>
public class CQbAttributeIterator : IDisposable
{
protected unsafe CQbAttributeInfo* m_ai;
public unsafe CQbAttributeIterator()
{
// Allocates 12 bytes for the native block, which InitAttributeInfo then initializes in place.
CQbAttributeInfo* mem = (CQbAttributeInfo*)Module1.@new(12UL);
bool constructed = false;
CQbAttributeInfo* info;
try
{
info = (null != mem) ? Module1.InitAttributeInfo(mem) : (CQbAttributeInfo*)null;
constructed = true;
}
finally
{
// Reached only when InitAttributeInfo threw, so the raw memory is released before the exception
// propagates.
if (!constructed)
{
Module1.delete(mem);
}
}
m_ai = info;
}
private unsafe void ReleaseNative()
{
CQbAttributeInfo* info = m_ai;
if (null != info)
{
Module1.FreeAttributeInfo(info);
Module1.delete(info);
m_ai = null;
}
}
public unsafe void reset()
{
CQbAttributeInfo* info = m_ai;
if (null != info)
{
Module1.ResetAttributeInfo(info);
}
}
public unsafe int nmbOfAttributes()
{
CQbAttributeInfo* info = m_ai;
// A null block reports 0 attributes instead of calling into native code.
return (null != info) ? Module1.AttributeInfoCount(info) : 0;
}
protected internal unsafe CQbAttributeInfo* nativeInfo()
{
// Hands out the raw pointer without transferring ownership; the block it points to is freed once
// Dispose runs.
return m_ai;
}
private unsafe void FinalizeNative()
{
CQbAttributeInfo* info = m_ai;
if (null != info)
{
Module1.FreeAttributeInfo(info);
Module1.delete(info);
m_ai = null;
}
}
[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
protected virtual unsafe void Dispose([MarshalAs(UnmanagedType.U1)]bool disposing)
{
// Both branches free the block and set m_ai to null, so a second call finds null and does nothing.
if (disposing)
{
CQbAttributeInfo* info = m_ai;
if (null != info)
{
Module1.FreeAttributeInfo(info);
Module1.delete(info);
m_ai = null;
}
}
else
{
FinalizeNative();
}
}
public void Dispose()
{
Dispose(true);
// Tells the runtime not to finalize this object, since the native block has already been freed.
GC.SuppressFinalize(this);
}
}
}
