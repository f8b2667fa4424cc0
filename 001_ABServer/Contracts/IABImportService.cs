// Contract of ABImportService: every public method of the class, generated from its source files.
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
    [ServiceContract]
    public interface IABImportService
    {
        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Import_Master?master_type={master_type}&format={format}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Import_Master(AbMenuMaster master_type, string format, string json_data);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "ImportFromSAP?master_type={master_type}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ImportFromSAP(AbMenuMaster master_type, string from_date, string to_date);

        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Import_Transaction?vtype={vtype}&format={format}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Import_Transaction(AbMenuMaster vtype, string format, string json_data, string from_date, string to_date);

        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ImportFromLANRERIA?master_type={master_type}&import_type={import_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ImportFromLANRERIA(AbMenuMaster master_type, AbMenuMaster import_type, string json_data);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetExcelFileName?master_type={master_type}&format={format}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string GetExcelFileName(AbMenuMaster master_type, string format);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DownloadExcelImportFormat?master_type={master_type}&format={format}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DownloadExcelImportFormat(AbMenuMaster master_type, string format);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExportVoucherToExcel?master_type={master_type}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExportVoucherToExcel(AbExportVoucherType master_type, string from_date, string to_date);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ExcelColumnMapping?vtype={vtype}&format_id={format_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ExcelColumnMapping(AbMenuMaster vtype, string format_id);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_ExcelColumnMapping?vtype={vtype}&format_id={format_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_ExcelColumnMapping(AbMenuMaster vtype, string format_id);

        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_ExcelColumnMapping?vtype={vtype}&format_id={format_id}&format_name={format_name}&enterprise_specific={enterprise_specific}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_ExcelColumnMapping(AbMenuMaster vtype, string format_id, string format_name, bool enterprise_specific, List<ABExcelColumnMapping> mapping_list);

        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveExternal_POSOrder", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveExternal_POSOrder(List<ABExternalPOSOrder> info_list);

        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveExternal_POSInvoice", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveExternal_POSInvoice(List<ABExternalPOSOrder> info_list);

        // src/ABImportService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveExternal_Invoice", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveExternal_Invoice(List<ABExternalInvoice> info_list);

        // src/ABImportService.cs
        [OperationContract]
        [WebGet(UriTemplate = "CancelExternal_POSInvoice?voucher_no={voucher_no}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CancelExternal_POSInvoice(string voucher_no, string remark);
    }
}
