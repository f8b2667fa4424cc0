// Contract of ABReportService: every public method of the class, generated from its source files.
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
    /// Declares the REST operations for reporting: GST and VAT returns and their uploads, e-invoice
    /// and e-way bill JSON, custom and favourite reports, saved report views and columns, and
    /// printed or exported reports, payslips, account confirmations and payment reminders. Every
    /// operation returns an ABServiceRetObject as JSON. The report is named by report_type, which
    /// is an int in some operations and an AbMenuMaster in others, and view_id picks a saved view.
    /// Each filter, view, report info or column list travels as the body of a POST. UploadGSTR1 and
    /// UploadGSTR4 take the parameters of GetGSTR1Json and GetGSTR4Json, plus an otp.
    /// </summary>
    [ServiceContract]
    public interface IABReportService
    {
        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DownloadFTAVATAuditFile?from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DownloadFTAVATAuditFile(string from_date, string to_date);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetVATReturn_MiddleEastJson", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVATReturn_MiddleEastJson(AbIReportFilter filter_data);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTR1Json?gstin={gstin}&from_date={from_date}&to_date={to_date}&gt={gt}&cur_gt={cur_gt}&use_iff={use_iff}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTR1Json(string gstin, string from_date, string to_date, double gt, double cur_gt, bool use_iff);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTR4Json?gstin={gstin}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTR4Json(string gstin, string from_date, string to_date);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTR3BJson?gstin={gstin}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTR3BJson(string gstin, string from_date, string to_date);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayCustomReport?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayCustomReport(int report_type);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveCustomReport", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveCustomReport(ABCustomReportInfo info);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GenerateOTPGSTR1?gstin={gstin}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateOTPGSTR1(string gstin);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GenerateOTPGSTR2B?gstin={gstin}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateOTPGSTR2B(string gstin);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "UploadGSTR1?gstin={gstin}&from_date={from_date}&to_date={to_date}&gt={gt}&cur_gt={cur_gt}&otp={otp}&use_iff={use_iff}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UploadGSTR1(string gstin, string from_date, string to_date, double gt, double cur_gt, string otp, bool use_iff);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "UploadGSTR4?gstin={gstin}&from_date={from_date}&to_date={to_date}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UploadGSTR4(string gstin, string from_date, string to_date, string otp);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DownloadEInvoiceJson?voucher_ids={voucher_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DownloadEInvoiceJson(string voucher_ids);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DownloadEWayBillJson?voucher_ids={voucher_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DownloadEWayBillJson(string voucher_ids);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetVoucerListForFilter?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVoucerListForFilter(AbMenuMaster report_type, AbIReportFilter filter_data);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetReportData?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportData(int report_type, AbIReportFilter filter_data);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMobileReportData?report_type={report_type}&from_date={from_date}&to_date={to_date}&location_id={location_id}&party_id={party_id}&item_id={item_id}&ledger_id={ledger_id}&month={month}&year={year}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetMobileReportData(AbMenuMaster report_type, string from_date, string to_date, string location_id, string party_id, string item_id, string ledger_id, int month, int year);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetReportFilter?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportFilter(int report_type);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetStockStatementForBank?from_date={from_date}&to_date={to_date}&view_id={view_id}&action={action}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetStockStatementForBank(string from_date, string to_date, string view_id, PrintOption action);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTR3B?from_date={from_date}&to_date={to_date}&gst_no={gst_no}&view_id={view_id}&action={action}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTR3B(string from_date, string to_date, string gst_no, string view_id, PrintOption action);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "SaveReportInFavourite?caption={caption}&report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveReportInFavourite(string caption, int report_type);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteReportFromFavourite?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteReportFromFavourite(int report_type);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetFavouriteReportMenu", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetFavouriteReportMenu();

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "ListReportView?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ListReportView(AbMenuMaster report_type);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUserReportCalculativeColumn?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUserReportCalculativeColumn(AbMenuMaster report_type, List<ABGeneral.AbIReportCalculativeColumn> lst_columns);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUserReportColumn?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUserReportColumn(int report_type, AbIReportView view);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "SetAsDefaultView?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SetAsDefaultView(int report_type, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteView?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteView(int report_type, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCalculativeColumns?report_type={report_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCalculativeColumns(AbMenuMaster report_type);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUserReportColumn?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUserReportColumn(int report_type, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetReportView?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportView(AbMenuMaster report_type, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetReportPrintPDF?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportPrintPDF(AbMenuMaster report_type, AbIReportFilter filter_data, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetReportPrintExportDetailToNotepad?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportPrintExportDetailToNotepad(AbMenuMaster report_type, AbIReportFilter filter_data, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetReportPrintExportDetailToExcel?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportPrintExportDetailToExcel(AbMenuMaster report_type, AbIReportFilter filter_data, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetReportPrintExportDetailToExcelNew?report_type={report_type}&view_id={view_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReportPrintExportDetailToExcelNew(AbMenuMaster report_type, AbIReportFilter filter_data, string view_id);

        // src/ABReportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GeneratePaySlip?view_id={view_id}&action={action}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePaySlip(ABHRPayFilter filter_data, string view_id, PrintOption action);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GeneratePartyAccountConfirmation?period_from={period_from}&period_to={period_to}&party_ids={party_ids}&customer_vendor={customer_vendor}&view_id={view_id}&print_type={print_type}&action={action}&branch_ids={branch_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePartyAccountConfirmation(string period_from, string period_to, string party_ids, int customer_vendor, string view_id, int print_type, PrintOption action, string branch_ids);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GenerateLoanAccountConfirmation?period_from={period_from}&period_to={period_to}&ledger_ids={ledger_ids}&view_id={view_id}&print_type={print_type}&action={action}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateLoanAccountConfirmation(string period_from, string period_to, string ledger_ids, string view_id, int print_type, PrintOption action);

        // src/ABReportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GeneratePaymentReminder?period_from={period_from}&period_to={period_to}&party_ids={party_ids}&view_id={view_id}&print_type={print_type}&action={action}&payment_link={payment_link}&cc_email={cc_email}&salesman_ids={salesman_ids}&territory_ids={territory_ids}&party_category_ids={party_category_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePaymentReminder(string period_from, string period_to, string party_ids, string view_id, int print_type, PrintOption action, AbPaymentLink payment_link, string cc_email, string salesman_ids, string territory_ids, string party_category_ids);
    }
}
