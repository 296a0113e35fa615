// Stand-in for the MEP add-in's COM automation interface MagiComSrv.MagiCAD: the twenty methods
// that Welvidor.ACADUtils.MagiCOM calls, with the signatures its calls imply. Interface only: the
// add-in's server is reached through the running object table, which this machine does not have.
namespace MagiComSrv
{
    public interface MagiCAD
    {
        string getLastError();
        int getVersion();
        int getPartAtt(string partHandle, string attName, out string attrValue);
        int setPartAtt(string partHandle, string attName, string attrValue);
        int getPartAttPoint(string partHandle, string attName, out double x, out double y, out double z);
        int setPartAttPoint(string partHandle, string attName, double x, double y, double z);
        int getPartAttDouble(string partHandle, string attName, out double attrValue);
        int setPartAttDouble(string partHandle, string attName, double attrValue);
        int createPart(string xmlParams, out string partHandle);
        int selectPart(string xmlParams, out string handleList);
        int createConnectionStub(string xmlParams, out string partHandle);
        int setBinVariableSize(int iVar, int sizeInBytes);
        int setBinVariableData(int iVar, int offsetInBytes, string hexData);
        int freeBinVariable(int iVar);
        int manageProductData(string xmlParams);
        int erasePart(string xmlParams);
        int movePart(string xmlParams);
        int manageCalculationDatabase(string xmlParams, out string xmlResults);
        int selectProduct(string xmlParams);
        int calculate(string xmlParams);
    }
}
