// Stand-in for the host tax program's SDK (DtMaxSdkLib), which is not on these machines.
// DtMaxCom is declared as an interop assembly declares it, so `new DtMaxCom()` creates the
// coclass; here the coclass is the managed DtMaxComClass, which works on a data folder of plain
// family files. Only the members that 009 SynoTec and 020 FennoLix call are declared.
namespace DtMaxSdkLib
{
    using System.Runtime.InteropServices;

    [ComImport, Guid("6D9D7D49-1B83-4978-AD1D-068478679CD4"), CoClass(typeof(DtMaxComClass))]
    public interface DtMaxCom
    {
        void DtSdk_Initialize(string datapath, string sdkpassword);
        void DtSdk_SecureLogin(string user, string password, int module, int taxyear, sbyte language);
        void DtSdk_Exit();
        void DtSdk_SINLookup(string sin, string reserved, ref string clientids);
        void DtSdk_GetFamilyFilenameForClientID(string clientid, ref string filename);
        void DtSdk_GetFamilyInformation(string filename, ref string information);
        void DtSdk_XMLImportClientBuffer(string filename, string clientid, string request, ref string response);
    }
}
