// Contract of ABConfigurationService: every public method of the class, generated from its source files.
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
//   SaveUpdate_UserPermission (body: user_permission; JSON in the query: company_id_list)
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
    /// Defines the HTTP JSON operations a client calls to read and change company, document,
    /// payroll, approval, integration and user-rights settings, each of them answering with an
    /// ABServiceRetObject. Reads go as GET requests whose identifiers (company, enterprise, user,
    /// voucher type) travel in the query string. Most writes go as POST requests whose single
    /// object, list or JSON string is the body. Lock date, integration status and menu-right
    /// deletion are bound to GET as well, with only query parameters. SaveUpdate_UserPermission
    /// also takes company_id_list as JSON text in the query.
    /// </summary>
    [ServiceContract]
    public interface IABConfigurationService
    {
        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_UserPermission?is_new_mode={is_new_mode}&user_id={user_id}&company_id_list={company_id_list}&edit_company_id={edit_company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_UserPermission(bool is_new_mode, string user_id, List<string> company_id_list, string edit_company_id, AbIUserPermission user_permission);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_UserPermission?user_id={user_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_UserPermission(string user_id, string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompaniesListofEnterprise?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompaniesListofEnterprise(string enterprise_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSalaryComponentsPercentage", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSalaryComponentsPercentage();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUserListofEnterprise?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUserListofEnterprise(string enterprise_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPasswordPolicy", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPasswordPolicy();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompanyAccountingPeriod?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompanyAccountingPeriod(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PrintConfiguration?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PrintConfiguration(int voucher_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ScheduleConfiguration?voucher_type={voucher_type}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ScheduleConfiguration(AbMenuMaster voucher_type, string vid);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanyGeneralSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanyGeneralSetup(string enterprise_id, string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanySalesSetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanySalesSetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_GhanaTaxcodeMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_GhanaTaxcodeMapping();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanyPurchaseSetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanyPurchaseSetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanyInventorySetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanyInventorySetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanySetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanySetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanyBasicSetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanyBasicSetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanyImage?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanyImage(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CompanyFinanceSetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CompanyFinanceSetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetHRITRules?effective_from={effective_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetHRITRules(string effective_from);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Update_CompanyGeneralSetup_LockUpto?enterprise_id={enterprise_id}&company_id={company_id}&lock_upto={lock_upto}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanyGeneralSetup_LockUpto(string enterprise_id, string company_id, string lock_upto);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_CompanyGeneralSetup?enterprise_id={enterprise_id}&company_id={company_id}&country={country}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanyGeneralSetup(string enterprise_id, string company_id, string country, AbICompanyGeneralSetup GeneralSetup);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_GhanaTaxcodeMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_GhanaTaxcodeMapping(List<AbIGhanaTaxcodeMapping> lstMapping);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_DefaultGL", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_DefaultGL(List<AbIDefaultLedger> lst_default_gl);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_CompanyFinanceSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanyFinanceSetup(string enterprise_id, string company_id, AbIFinanceSetup FinanceSetup);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_CompanyInventorySetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanyInventorySetup(string enterprise_id, string company_id, AbIInventorySetup InventorySetup);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_CompanyPurchaseSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanyPurchaseSetup(string enterprise_id, string company_id, AbIPurchaseSetup PurchaseSetup);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_CompanySalesSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanySalesSetup(string enterprise_id, string company_id, AbISalesSetup SalesSetup);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_CompanyBasicSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_CompanyBasicSetup(string enterprise_id, string company_id, AbICompanyBasicInformation CompanyBasicInformation);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUnmappedItemAccrossCompany?from_company_id={from_company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUnmappedItemAccrossCompany(string from_company_id, List<AbIUnmappedtemAccrossCompany> lstInfo);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveAuthoriseCompanyToPullData", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAuthoriseCompanyToPullData(List<AbIIntegrationWithOtherCompany> lstInfo);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayAuthoriseCompanyToPullData", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayAuthoriseCompanyToPullData();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveChildCompanyVsCustomerMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveChildCompanyVsCustomerMapping(List<AbIGeneralChildCompany> lstChildCompany);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AmazonSPAPI_Integration_Config?IntType={IntType}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AmazonSPAPI_Integration_Config(AbIntegrationType IntType, string JSONData);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Integration_Config?bank_id={bank_id}&user_id={user_id}&IntType={IntType}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Integration_Config(string bank_id, string user_id, AbIntegrationType IntType, string JSONData);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Update_Integration_ConfigStatus?bank_id={bank_id}&user_id={user_id}&IntType={IntType}&status={status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_Integration_ConfigStatus(string bank_id, string user_id, AbIntegrationType IntType, AbICICI_Text status);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Integration_Config?bank_id={bank_id}&user_id={user_id}&IntType={IntType}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Integration_Config(string bank_id, string user_id, AbIntegrationType IntType);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_HRSalarySetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_HRSalarySetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_HRStatutorySetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_HRStatutorySetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_HROvertimeSetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_HROvertimeSetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_HROtherSetup?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_HROtherSetup(string company_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_HRSalarySetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_HRSalarySetup(string enterprise_id, string company_id, List<AbIHRPayrollSalary> salary);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_HRStatutorySetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_HRStatutorySetup(string enterprise_id, string company_id, AbIHRPayrollStatutory statutory);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_HROvertimeSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_HROvertimeSetup(string enterprise_id, string company_id, AbIHRPayrollOvertime overtime);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_HROtherSetup?enterprise_id={enterprise_id}&company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_HROtherSetup(string enterprise_id, string company_id, AbIHRPayrollOthers others);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DocumentNumberingSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DocumentNumberingSetup(int voucher_type, AbIVoucherConfiguration voucher_configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DocumentGeneralSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DocumentGeneralSetup(int voucher_type, AbIDocumentGeneralConfiguration general_configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveEmail_SMSConfiguration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveEmail_SMSConfiguration(AbEmail_SMSConfiguration configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveDocumentMiscConfiguration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveDocumentMiscConfiguration(ABDocumentMiscConfiguration configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveDocumentApprovalConfiguration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveDocumentApprovalConfiguration(ABDocumentApprovalConfiguration configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DocumentNumberingSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DocumentNumberingSetup(int voucher_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DocumentGeneralSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DocumentGeneralSetup(int voucher_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_EmailSMSSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_EmailSMSSetup(int voucher_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_MasterApprovalConfiguration?master_type={master_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_MasterApprovalConfiguration(AbMenuMaster master_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DocumentApprovalSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DocumentApprovalSetup(int voucher_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DocumentMiscSetup?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DocumentMiscSetup(int voucher_type);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PrintConfiguration?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PrintConfiguration(int voucher_type, AbIPrintConfiguration configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ScheduleConfiguration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ScheduleConfiguration(AbIScheduleConfiguration configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetObjectRights", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetObjectRights();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_MasterApprovalConfiguration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_MasterApprovalConfiguration(ABMasterApprovalConfiguration info);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_ApprovalAdvancement", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_ApprovalAdvancement(ABApprovalAdvancement info);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveSalaryComponentsPercentage", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveSalaryComponentsPercentage(AbISalaryComponentsPercentage configuration);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayUserMenuRights?right_based_on={right_based_on}&user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayUserMenuRights(AbUserDataRightBasedOn right_based_on, string user_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUserMenuRights?right_based_on={right_based_on}&user_id={user_id}&saving_mode={saving_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUserMenuRights(AbUserDataRightBasedOn right_based_on, string user_id, List<AbUserMenuRightDetail> lstDetail, AbMenuWorkFlowType saving_mode);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteUserMenuRights?right_based_on={right_based_on}&user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteUserMenuRights(AbUserDataRightBasedOn right_based_on, string user_id);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AttendanceIntegrationConnection", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AttendanceIntegrationConnection();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AttendanceIntegrationConnection", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AttendanceIntegrationConnection(ABAttendanceDBConnectionInfo info);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CopyCompanyData", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CopyCompanyData(ABCopyCompanyInfo info);

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DigitalSignatureSetup", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DigitalSignatureSetup();

        // src/ABConfigurationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DigitalSignatureSetup", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DigitalSignatureSetup(ABDigitalSignatureSetup info);
    }
}
