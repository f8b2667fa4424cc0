// Stand-in for the Access DAO engine (Microsoft.Office.Interop.Access.Dao.DBEngine), a COM library that no
// registry serves and that Mono does not have. Its one caller (ABUtilityService.CompanyMaintenance.cs) compacts a copy of the
// offline Access database into a target file and then deletes the copy; here the target is a plain copy of the
// source, so the file the caller goes on to use exists with the same content.
using System.IO;

namespace Microsoft.Office.Interop.Access.Dao
{
    public class DBEngine
    {
        public void CompactDatabase(string SrcName, string DstName, object DstLocale, object Options, object SrcLocale)
        {
            if (!File.Exists(SrcName))
                throw new FileNotFoundException("Database to compact not found.", SrcName);
            File.Copy(SrcName, DstName, true);
        }
    }
}
