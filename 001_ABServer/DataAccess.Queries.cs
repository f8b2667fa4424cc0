namespace ABServer
{
    /// <summary>
    /// The SQL behind GetQuerySubType and SetQuerySubType. Each area of the server keeps its
    /// queries in its own file (DataAccess.Queries.Area.cs) with one method for the reading and
    /// one for the writing queries; the two methods here call them all once, from the static
    /// constructor. Parameters are @0..@n in the order of the caller's QueryParamML list. Tables of
    /// the enterprise, support and absupport databases are named with their database
    /// (enterprise.ent_user), so a query answers on whichever connection its caller's
    /// DatabaseType opens; company tables are named bare and live in the company's own database.
    /// </summary>
    partial class DataAccess
    {
        static void PopulateAllGetSubQueries()
        {
            // The caller's whole statement, pasted in as its single ReplaceInQuery parameter.
            m_ListGetSubQuery.Add(GetQuerySubType.GetMisc, new Query("@0"));

            PopulateGetEnterprise();
            PopulateGetCVSS();
            PopulateGetCompanySetup();
            PopulateGetDocumentSetup();
            PopulateGetLedger();
            PopulateGetMasters();
            PopulateGetCommunication();
            PopulateGetSetup();
            PopulateGetReports();
            PopulateGetBusinessReports();
            PopulateGetPrint();
            PopulateGetWebsite();
            PopulateGetDocuments();
            PopulateGetHR();
            PopulateGetCRM();
            PopulateGetCRMSupport();
            PopulateGetApproval();
            PopulateGetSync();
            PopulateGetMisc();
            PopulateGetLicence();
            PopulateGetIntegration();
            PopulateGetImport();
            PopulateGetGST();
            PopulateGetPOS();
            PopulateGetGSTJob();
            PopulateGetInventory();
            PopulateGetLinkage();
            PopulateGetOutstanding();
        }

        static void PopulateAllSetSubQueries()
        {
            m_ListSetSubQuery.Add(SetQuerySubType.ExecuteMisc, new Query("@0"));

            PopulateSetEnterprise();
            PopulateSetCVSS();
            PopulateSetCompanySetup();
            PopulateSetDocumentSetup();
            PopulateSetDefaultMasters();
            PopulateSetLedger();
            PopulateSetMasters();
            PopulateSetCommunication();
            PopulateSetSetup();
            PopulateSetReports();
            PopulateSetWebsite();
            PopulateSetDocuments();
            PopulateSetHR();
            PopulateSetCRM();
            PopulateSetCRMSupport();
            PopulateSetApproval();
            PopulateSetSync();
            PopulateSetMisc();
            PopulateSetLicence();
            PopulateSetIntegration();
            PopulateSetImport();
            PopulateSetGST();
            PopulateSetPOS();
            PopulateSetGSTJob();
            PopulateSetInventory();
        }
    }
}
