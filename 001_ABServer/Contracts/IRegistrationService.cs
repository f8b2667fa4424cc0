// Contract of RegistrationService: every public method of the class, generated from its source files.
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
    public interface IRegistrationService
    {
        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RegisterUser", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RegisterUser(AbICreateEnterprise subscribing_user);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCashewProductionInfo?vtype={vtype}&location_id={location_id}&vid={vid}&boiler_id={boiler_id}&vdate={vdate}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetCashewProductionInfo(AbMenuMaster vtype, string location_id, string vid, string boiler_id, string vdate, string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGRNPendingForCashewProduction?vtype={vtype}&location_id={location_id}&vid={vid}&boiler_id={boiler_id}&vdate={vdate}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetGRNPendingForCashewProduction(AbMenuMaster vtype, string location_id, string vid, string boiler_id, string vdate);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CashewProductionPlanning?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_CashewProductionPlanning(string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CashewProductionPlanning?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionPlanning(bool is_new_mode, ABGeneral.ABICashewProductionPlanning info);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CashewProductionBoiling?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_CashewProductionBoiling(string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CashewProductionBoiling?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionBoiling(bool is_new_mode, ABGeneral.ABICashewProductionBoiling info);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CashewProductionCutting?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_CashewProductionCutting(string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CashewProductionHumidityBorma?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_CashewProductionHumidityBorma(string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CashewProductionPeeling?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_CashewProductionPeeling(string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CashewProductionNanoGrading?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_CashewProductionNanoGrading(string id);

        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CashewProductionCutting?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionCutting(bool is_new_mode, ABGeneral.ABICashewProductionCutting info);

        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CashewProductionHumidityBorma?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionHumidityBorma(bool is_new_mode, ABGeneral.ABICashewProductionHumidityBorma info);

        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CashewProductionPeeling?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionPeeling(bool is_new_mode, ABGeneral.ABICashewProductionPeeling info);

        // src/RegistrationService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CashewProductionNanoGrading?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_CashewProductionNanoGrading(bool is_new_mode, ABGeneral.ABICashewProductionNanoGrading info);
    }
}
