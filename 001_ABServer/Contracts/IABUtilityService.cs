// Contract of ABUtilityService: every public method of the class, generated from its source files.
// Bindings, as they work on Mono 6.8's WebServiceHost: JSON in and out. Simple parameters (string, numbers, bool,
// Guid, DateTime, enums) go in the UriTemplate query string; an operation with no other is a WebGet. One complex
// parameter (class, List<>, DataTable, byte[], ...) is the Bare body of a WebInvoke POST: Mono fails on a wrapped
// body of two or more parameters. Where an operation has two or more complex parameters, the bulkiest one (DataTable
// or byte[], then a list of objects, then an object, then a list of simple values) is the body, and each other one
// goes in the query string as JSON text, read by JsonQueryStringConverter, which the host adds to every endpoint
// through JsonWebHttpBehavior (JsonWebHttpBehavior.cs). A query variable left out arrives as its type's
// default (null, 0, false, the enum's 0), not as the C# default value. An out parameter makes the response wrapped
// ({"<Op>Result": ...}); Mono's WebServiceHost leaves the out value itself out of the reply.
// A string parameter that carries data of any length (json_data, jsondata, JSONData, json, input_json, result_json,
// json_table, dt_json, input, query, text, file_data, description) is the body, as a JSON string ("..."), before
// any complex parameter: Mono drops a request line over about 16 KB.
// Operations with two or more complex parameters:
//   GetDataForQuery (body: query; JSON in the query: column_detail)
//   GetFilterForQuery (body: query; JSON in the query: filter_detail)
//   SendReport (body: filter_data; JSON in the query: template)
//   ContactManagementSendEmailSMS (body: template; JSON in the query: lstContacts)
//   PickPackSendEmailSMS (body: template; JSON in the query: lstIDs)
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Web;
using ABGeneral;
using Integration;

namespace ABServer
{
    /// <summary>
    /// Declares the REST operations for utility work: print formats and document printing, backups
    /// and restore scripts, email, SMS and WhatsApp messages, passwords and OTPs, voucher and
    /// master numbering, favourites and shortcut keys, licensing, and sync between offline client
    /// databases and the server. ProcessURL returns a string and RegisterReportFunction returns
    /// nothing; every other operation returns an ABServiceRetObject as JSON.
    /// GetUnSyncDataFromServer takes a from_index to to_index range. Sync tables and results go in
    /// as JSON string bodies such as input_json, json_data, json_table or result_json.
    /// FentemexDataRestore takes as its body the same ABServiceRetObject type that
    /// FentemexDataBackup returns.
    /// </summary>
    [ServiceContract]
    public interface IABUtilityService
    {
        // src/ABUtilityService.PrintFormatsAndBackup.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAllPrintFormat", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAllPrintFormat();

        // src/ABUtilityService.PrintFormatsAndBackup.cs
        [OperationContract]
        [WebGet(UriTemplate = "BackupRequestForFentemexHosted", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject BackupRequestForFentemexHosted();

        // src/ABUtilityService.PrintFormatsAndBackup.cs
        [OperationContract]
        [WebGet(UriTemplate = "ProcessBackupRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ProcessBackupRequest();

        // src/ABUtilityService.PrintFormatsAndBackup.cs
        [OperationContract]
        [WebGet(UriTemplate = "BackupRequestForClientHosted", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject BackupRequestForClientHosted();

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RunScriptOnServer?for_enterprise={for_enterprise}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RunScriptOnServer(string file_data, bool for_enterprise);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "CreditSMS?company_id={company_id}&count={count}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CreditSMS(string company_id, int count);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentURLInfo?url_id={url_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentURLInfo(string url_id);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "ValidateURL?url_id={url_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ValidateURL(string url_id);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "TestURL", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject TestURL();

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVideoLink", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVideoLink();

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDataForAutoMailer?mailer_type={mailer_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDataForAutoMailer(AutoMailerType mailer_type);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "TextToSpeech", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject TextToSpeech(string text);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDataForQuery?column_detail={column_detail}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDataForQuery(string query, List<AbIReportColumn> column_detail);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetFilterForQuery?filter_detail={filter_detail}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetFilterForQuery(string query, List<AbIReportFilterItem> filter_detail);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDataForAutoSMS?status={status}&days={days}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDataForAutoSMS(ABAccountsStatus status, int days);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "ResendCommunication?enterprise_id={enterprise_id}&company_id={company_id}&user_id={user_id}&mail_type={mail_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ResendCommunication(string enterprise_id, string company_id, string user_id, mailtypes mail_type);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateCustomerRemark?file_name={file_name}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateCustomerRemark(string file_name, string remark);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "SendVoucherEmail?vtype={vtype}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SendVoucherEmail(AbMenuMaster vtype, string vid);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "SendVoucherMailLink?vtype={vtype}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SendVoucherMailLink(AbMenuMaster vtype, string vid);

        // src/ABUtilityService.Communication.cs
        [OperationContract]
        [WebGet(UriTemplate = "SendVoucherSMS?vtype={vtype}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SendVoucherSMS(AbMenuMaster vtype, string vid);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SendGenericEmail", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SendGenericEmail(List<ABGeneral.ABEmailInfo> email_list);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteCompany?company_id={company_id}&user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject DeleteCompany(string company_id, string user_id);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RestoreCompanyScript?company_id={company_id}&db_type={db_type}&binary_data={binary_data}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject RestoreCompanyScript(string company_id, string[] script_lines, DatabaseType db_type, bool binary_data);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompanyBackupScript?company_id={company_id}&for_sql={for_sql}&key={key}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetCompanyBackupScript(string company_id, bool for_sql, string key);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetEnterpriseBackupScript?enterprise_id={enterprise_id}&for_sql={for_sql}&key={key}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetEnterpriseBackupScript(string enterprise_id, bool for_sql, string key);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "SendForgotPasswordOTP?login_id={login_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SendForgotPasswordOTP(string login_id);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "ValidatePasswordPolicy?password={password}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ValidatePasswordPolicy(string password);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "ChangePassword?enterprise_id={enterprise_id}&user_id={user_id}&new_password={new_password}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ChangePassword(string enterprise_id, string user_id, string new_password);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVoucherSuffix?vdate={vdate}&re_initialize_series={re_initialize_series}&book_start_month={book_start_month}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetVoucherSuffix(string vdate, AbVoucherReIntializeSeries re_initialize_series, int book_start_month);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetVoucherNumber?voucher_type={voucher_type}&location_id={location_id}&counter_id={counter_id}&document_category_id={document_category_id}&vid={vid}&vdate={vdate}&prefix={prefix}&book_start_month={book_start_month}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetVoucherNumber(AbMenuMaster voucher_type, string location_id, string counter_id, string document_category_id, string vid, string vdate, string prefix, int book_start_month, AbIVoucherConfiguration voucher_number_config);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMasterCode?master_type={master_type}&parent_id={parent_id}&is_subledger={is_subledger}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetMasterCode(int master_type, string parent_id, bool is_subledger);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLinkageParent?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetLinkageParent(int vtype);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "CompactAndRepairDatabase?db_name={db_name}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CompactAndRepairDatabase(string db_name);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetFavouriteMenu?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetFavouriteMenu(string user_id);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetHolidaysForPeriod?from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetHolidaysForPeriod(string from_date, string to_date);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebGet(UriTemplate = "SaveFavouriteMenu?user_id={user_id}&object_id={object_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveFavouriteMenu(string user_id, int object_id);

        // src/ABUtilityService.CompanyMaintenance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ReportUICrash", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ReportUICrash(ABUICrashInfo info);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "QueryExecute?EnterpriseDB={EnterpriseDB}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject QueryExecute(string query, bool EnterpriseDB);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveShortcutKeys", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveShortcutKeys(List<ABShortcutKeyInfo> lstShortcutKey);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteFavouriteMenu?user_id={user_id}&object_id={object_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteFavouriteMenu(string user_id, int object_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateDefaultPrintFormat?entry_type={entry_type}&format_id={format_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateDefaultPrintFormat(AbMenuMaster entry_type, string format_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateDefaultCompany?enterprise_id={enterprise_id}&user_id={user_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateDefaultCompany(string enterprise_id, string user_id, string company_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetShortcutKeys", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetShortcutKeys();

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetFinancialPeriodList?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetFinancialPeriodList(string enterprise_id, string company_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompleteCountryList", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompleteCountryList();

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompleteCurrencyList", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompleteCurrencyList();

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompanySelectionList?enterprise_id={enterprise_id}&user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompanySelectionList(string enterprise_id, string user_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetHelpContent?ui_name={ui_name}&language_key={language_key}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetHelpContent(string ui_name, string language_key);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentPrintData?vtype={vtype}&voucher_id={voucher_id}&print_type={print_type}&with_schema={with_schema}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentPrintData(ABPrintMenuMaster vtype, string voucher_id, int print_type, bool with_schema);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteDocumentPrintFormat?vtype={vtype}&format_id={format_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteDocumentPrintFormat(int vtype, string format_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SavePrintFormat", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SavePrintFormat(AbPrintFormat print_format);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPrintFormatDetail?vtype={vtype}&vid={vid}&format_id={format_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPrintFormatDetail(int vtype, string vid, string format_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPrintFormatDetailNew?vtype={vtype}&vid={vid}&format_id={format_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPrintFormatDetailNew(int vtype, string vid, string format_id);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSampleDocumentPrint", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSampleDocumentPrint();

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSampleDocumentPreview?format_id={format_id}&voucher_id={voucher_id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSampleDocumentPreview(string format_id, string voucher_id, ABPrintMenuMaster vtype);

        // src/ABUtilityService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentPrint?voucher_id={voucher_id}&format_id={format_id}&vtype={vtype}&copies={copies}&fileType={fileType}&digital_signature_selected={digital_signature_selected}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentPrint(string voucher_id, string format_id, ABPrintMenuMaster vtype, int copies, AbFileTypes fileType, bool digital_signature_selected);

        // src/ABUtilityService.License.cs
        [OperationContract]
        [WebGet(UriTemplate = "GenerateLicense?enterprise_id={enterprise_id}&machine_info={machine_info}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateLicense(string enterprise_id, string machine_info);

        // src/ABUtilityService.OfflineSplit.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "OfflineMDBSplitFinancialPeriodWise?old_company_id={old_company_id}&OldDBName={OldDBName}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject OfflineMDBSplitFinancialPeriodWise(string old_company_id, string OldDBName, DataTable dt);

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "OfflineMDBSplitCompanyWise", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject OfflineMDBSplitCompanyWise(DataTable dt);

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebGet(UriTemplate = "MDBSync?CompanyID1={CompanyID1}&CompanyID2={CompanyID2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject MDBSync(string CompanyID1, string CompanyID2);

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebGet(UriTemplate = "FentemexDataBackup", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject FentemexDataBackup();

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "FentemexDataRestore", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject FentemexDataRestore(ABServiceRetObject file_data);

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUnSyncDataFromServerForSQLClient?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUnSyncDataFromServerForSQLClient(string enterprise_id);

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetConstantDataFromServer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetConstantDataFromServer();

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetConstantDataFromServerPrintFormatOnly?id_exist={id_exist}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetConstantDataFromServerPrintFormatOnly(string id_exist);

        // src/ABUtilityService.OfflineData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBlankDataScript?enterprise_id={enterprise_id}&for_enterprise_db={for_enterprise_db}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBlankDataScript(string enterprise_id, bool for_enterprise_db);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBlankDataScriptFromServer?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBlankDataScriptFromServer(string company_id);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "CreateSQLSchemaWithConstant", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CreateSQLSchemaWithConstant();

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetImportExcelFormats", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetImportExcelFormats();

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetIndexingFromServer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetIndexingFromServer();

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUpdateStructureFromServer?db_mode={db_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUpdateStructureFromServer(ABDBMode db_mode);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUpdateStructureFromServerForFile?db_mode={db_mode}&file_name={file_name}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUpdateStructureFromServerForFile(ABDBMode db_mode, string file_name);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTableNameForSync", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTableNameForSync();

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "RefreshSyncStateToOffline?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RefreshSyncStateToOffline(string enterprise_id, string company_id);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateServerFromClient?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateServerFromClient(string enterprise_id, string company_id, string input_json);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateOpeningDataToServer?company_id={company_id}&table_name={table_name}&opening_type={opening_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateOpeningDataToServer(string company_id, string json_data, string table_name, int opening_type);

        // src/ABUtilityService.ClientSync.cs
        [OperationContract]
        [WebGet(UriTemplate = "RefreshSyncStateToServer?option={option}&enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RefreshSyncStateToServer(AbMenuMaster option, string enterprise_id, string company_id);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUnSyncDataFromServer?enterprise_id={enterprise_id}&company_id={company_id}&from_index={from_index}&to_index={to_index}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUnSyncDataFromServer(string enterprise_id, string company_id, int from_index, int to_index);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUnSyncOpeningDataFromServer?enterprise_id={enterprise_id}&company_id={company_id}&opening_type={opening_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUnSyncOpeningDataFromServer(string enterprise_id, string company_id, int opening_type);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateUnSyncIDToServer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateUnSyncIDToServer(string result_json);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateOpeningUnSyncIDToServer?company_id={company_id}&opening_type={opening_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateOpeningUnSyncIDToServer(string company_id, int opening_type);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "ResetCompanyStatic?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ResetCompanyStatic(string company_id);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "ResetEnterpriseStatic?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ResetEnterpriseStatic(string enterprise_id);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "ClearCompanyTransactionOnly?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ClearCompanyTransactionOnly(string company_id);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "ClearCompanyMasterTransactionBoth?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ClearCompanyMasterTransactionBoth(string company_id);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "ICICICallback?info={info}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICICallback(string info);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "SampleCompanySaveData", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SampleCompanySaveData();

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "ICICINewAccountRequest?cellNo={cellNo}&zipcode={zipcode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICINewAccountRequest(string cellNo, string zipcode);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SendWhatsAppMessage?phone_nos={phone_nos}&message={message}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SendWhatsAppMessage(string phone_nos, string message, List<AbAttachment> attachments);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SendReport?report_type={report_type}&view_id={view_id}&report_send_to={report_send_to}&template={template}&fix_email_phone={fix_email_phone}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SendReport(AbMenuMaster report_type, string view_id, AbIReportFilter filter_data, ABNotificationSendTo report_send_to, AbIEmailSMSTemplate template, string fix_email_phone);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ContactManagementSendEmailSMS?lstContacts={lstContacts}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ContactManagementSendEmailSMS(AbIEmailSMSTemplate template, List<string> lstContacts);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "PickPackSendEmailSMS?lstIDs={lstIDs}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PickPackSendEmailSMS(AbIEmailSMSTemplate template, List<string> lstIDs);

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPrintFormatInOfflineUtility", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPrintFormatInOfflineUtility();

        // src/ABUtilityService.SyncAndMessaging.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SavePrintFormatFromOfflineUtility?id={id}&is_format_good={is_format_good}&new_name={new_name}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SavePrintFormatFromOfflineUtility(string id, string description, bool is_format_good, string new_name);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebGet(UriTemplate = "ProcessURL?urlParameter={urlParameter}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string ProcessURL(string urlParameter);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebGet(UriTemplate = "RegisterReportFunction", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void RegisterReportFunction();

        // src/ABUtilityService.cs
        [OperationContract]
        [WebGet(UriTemplate = "SplitMySQLFinancialPeriodWise?company_id={company_id}&split_upto={split_upto}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SplitMySQLFinancialPeriodWise(string company_id, string split_upto);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetScriptForInitializeDB", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetScriptForInitializeDB(ABGenerateScriptInput input);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDeleteVouchersFromServer?sync_for={sync_for}&enterprise_id={enterprise_id}&company_id={company_id}&branch_id={branch_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDeleteVouchersFromServer(SyncFor sync_for, string enterprise_id, string company_id, string branch_id);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCreateOrEditVoucherFromServer?sync_for={sync_for}&enterprise_id={enterprise_id}&company_id={company_id}&branch_id={branch_id}&for_mysql={for_mysql}&for_transaction_only={for_transaction_only}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCreateOrEditVoucherFromServer(SyncFor sync_for, string enterprise_id, string company_id, string branch_id, bool for_mysql, bool for_transaction_only);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteVoucherOnServer?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteVoucherOnServer(string enterprise_id, string json_table);

        // src/ABUtilityService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateSyncStateToServer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateSyncStateToServer(List<string> lstUpdateQuery);
    }
}
