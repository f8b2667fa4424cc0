// Contract of ABDataService: every public method of the class, generated from its source files.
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
//   SaveTimesheetBasedBilling (body: lstDetail; JSON in the query: ledger_attribute_list)
//   GetDashboardWidgetDataList (body: filter; JSON in the query: widget_type_list)
//   GetDashboardKeyFiguresDataList (body: filter; JSON in the query: type_list)
//   SaveDashboardConfiguration (body: info; JSON in the query: replicate_for_users)
//   HSBC_TransactionRequest (body: info; JSON in the query: setup)
//   HSBC_TransactionStatus (body: info; JSON in the query: setup)
//   HSBC_GetStatement (body: info; JSON in the query: setup)
//   Merge_Batch (body: from_batch; JSON in the query: to_batch)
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
    public interface IABDataService
    {
        // src/ABDataService.GroceryStore.cs
        [OperationContract]
        [WebGet(UriTemplate = "CreateGroceryStore", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CreateGroceryStore();

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdatePOSCourierDispatchStatus?batch_no={batch_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdatePOSCourierDispatchStatus(string batch_no);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POS_Customer?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POS_Customer(string id);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POS_Customer?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POS_Customer(bool is_new_mode, ABGeneral.AbIPOSCustomerMaster pos_customer);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POS_Counter?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POS_Counter(string id);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POS_Counter?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POS_Counter(bool is_new_mode, ABGeneral.AbIPOSCounterMaster pos_counter);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_TenderType?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_TenderType(string id);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_TenderType?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_TenderType(bool is_new_mode, ABGeneral.AbITenderTypeMaster tender_type);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Promotion?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Promotion(string id);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Promotion?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Promotion(bool is_new_mode, ABGeneral.AbIPromotionMaster promotion);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_LoyaltyCard?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_LoyaltyCard(string id);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_LoyaltyCard?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_LoyaltyCard(bool is_new_mode, ABGeneral.ABILoyaltyCardMaster loyalty_card);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ManagePOSOrderStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ManagePOSOrderStatus(List<AbManagePOSOrderStatus> lstOrderStatus);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdatePOSOrderStatus?order_id={order_id}&status={status}&remark={remark}&received_by={received_by}&receiver_mobile={receiver_mobile}&receiver_id={receiver_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdatePOSOrderStatus(string order_id, int status, string remark, string received_by, string receiver_mobile, string receiver_id, Byte[] receiver_signature);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdatePOSOrderStatusMobile?order_id={order_id}&status={status}&remark={remark}&received_by={received_by}&receiver_mobile={receiver_mobile}&receiver_id={receiver_id}&receiver_signature={receiver_signature}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdatePOSOrderStatusMobile(string order_id, int status, string remark, string received_by, string receiver_mobile, string receiver_id, string receiver_signature);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "IsPOSCustomerExist?mobile_no={mobile_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject IsPOSCustomerExist(string mobile_no);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSManageOrder?from_date={from_date}&to_date={to_date}&status={status}&apply_company_filter={apply_company_filter}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPOSManageOrder(string from_date, string to_date, POSOrderStatus status, bool apply_company_filter);

        // src/ABDataService.PosMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Coupon?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Coupon(string id);

        // src/ABDataService.PosLookups.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Coupon?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_Coupon(bool is_new_mode, AbICouponMaster master);

        // src/ABDataService.PosLookups.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Apply_Coupon?coupon_code={coupon_code}&amount={amount}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Apply_Coupon(string coupon_code, double amount, string vid, List<AbICouponItemDetail> item_detail);

        // src/ABDataService.PosLookups.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSOrderPendingForInvoice?fromDate={fromDate}&toDate={toDate}&counter_id={counter_id}&filter_delivery={filter_delivery}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetPOSOrderPendingForInvoice(string fromDate, string toDate, string counter_id, bool filter_delivery);

        // src/ABDataService.PosLookups.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPromotionDetail?counter_id={counter_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPromotionDetail(string counter_id);

        // src/ABDataService.PosLookups.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSCustomerLookupInfo?lookup_value={lookup_value}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetPOSCustomerLookupInfo(string lookup_value, string vid);

        // src/ABDataService.PosLookups.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAllTenderInfo", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetAllTenderInfo();

        // src/ABDataService.MasterMerge.cs
        [OperationContract]
        [WebGet(UriTemplate = "Merge_Master?master_type={master_type}&from_master_id={from_master_id}&to_master_id={to_master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Merge_Master(ABGeneral.AbMenuMaster master_type, string from_master_id, string to_master_id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMultiDetailInfo?multi_detail={multi_detail}&location_id={location_id}&warehouse_id={warehouse_id}&item_id={item_id}&sub_item_id={sub_item_id}&vdate={vdate}&vid={vid}&is_return={is_return}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetMultiDetailInfo(string multi_detail, string location_id, string warehouse_id, string item_id, string sub_item_id, string vdate, string vid, bool is_return);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPullDocumentData?current_vtype={current_vtype}&parent_id={parent_id}&payment_stage={payment_stage}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetPullDocumentData(ABGeneral.AbMenuMaster current_vtype, string parent_id, ABGeneral.ABPaymentStageOption payment_stage);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayMetalRate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject DisplayMetalRate(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLatestMetalRate?effective_from={effective_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetLatestMetalRate(string effective_from);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_MetalRate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_MetalRate(bool is_new_mode, ABGeneral.AbMetalRate rate_master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemSpecificationType?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationType(bool is_new_mode, ABIItemSpecificationType master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemSpecificationType?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_ItemSpecificationType(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemSpecificationGroup?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationGroup(bool is_new_mode, ABIItemSpecificationGroup master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemSpecificationGroup?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_ItemSpecificationGroup(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemSpecificationTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationTemplate(bool is_new_mode, ABIItemSpecificationTemplate master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemSpecificationTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_ItemSpecificationTemplate(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemSpecificationValue?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_ItemSpecificationValue(bool is_new_mode, ABIItemSpecificationValue master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemSpecificationValue?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_ItemSpecificationValue(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemSpecification?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_ItemSpecification(string item_id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_ItemSpecification", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Save_ItemSpecification(ABIItemSpecification data);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_FreeItemTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_FreeItemTemplate(bool is_new_mode, ABIFreeItemTemplate master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_FreeItemTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_FreeItemTemplate(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SuggestedItemTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_SuggestedItemTemplate(bool is_new_mode, ABISuggestedItemTemplate master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SuggestedItemTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_SuggestedItemTemplate(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SimilarItemTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_SimilarItemTemplate(bool is_new_mode, ABISimilarItemTemplate master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SimilarItemTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_SimilarItemTemplate(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemSetTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_ItemSetTemplate(bool is_new_mode, ABISimilarItemTemplate master);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemSetTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_ItemSetTemplate(string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Challan?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_Challan(ABGeneral.AbMenuMaster vtype, string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Challan?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_Challan(ABGeneral.AbMenuMaster vtype, bool is_new_mode, ABGeneral.AbIDelivery info);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_InterBranch?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject Display_InterBranch(ABGeneral.AbMenuMaster vtype, string id);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_InterBranch?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_InterBranch(ABGeneral.AbMenuMaster vtype, bool is_new_mode, ABGeneral.AbIInterBranch info);

        // src/ABDataService.ItemSpecifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateItemPrice", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject UpdateItemPrice(ABGeneral.AbUpdateItemPrice info);

        // src/ABDataService.ItemAnalysis.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemAnalysis?item_id={item_id}&vdate={vdate}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetItemAnalysis(string item_id, string vdate);

        // src/ABDataService.ItemAnalysis.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLookupInfo?lookup_value={lookup_value}&vtype={vtype}&location_id={location_id}&warehouse_id={warehouse_id}&vdate={vdate}&vid={vid}&party_id={party_id}&is_return={is_return}&parent_document_id={parent_document_id}&payment_stage={payment_stage}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetLookupInfo(string lookup_value, int vtype, string location_id, string warehouse_id, string vdate, string vid, string party_id, bool is_return, string parent_document_id, ABGeneral.ABPaymentStageOption payment_stage);

        // src/ABDataService.ItemAnalysis.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemUnit?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject SaveUpdate_ItemUnit(bool is_new_mode, ABGeneral.AbISingleLineMaster master);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_TaxCode?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_TaxCode(Boolean is_new_mode, AbITaxCode tax_code);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_InterBranchFundTransfer?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_InterBranchFundTransfer(string id);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_InterBranchFundTransfer?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_InterBranchFundTransfer(Boolean is_new_mode, AbInterBranchFundTransfer info);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Warehouse?warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Warehouse(string warehouse_id);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Warehouse?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Warehouse(bool is_new_mode, AbIWarehouseInformation warehouse_information);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DispatchShippingAddress?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DispatchShippingAddress(AbMenuMaster vtype, string id);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DispatchShippingAddress?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DispatchShippingAddress(Boolean is_new_mode, AbIDispatchFromInformation info);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDownloadItemList?business={business}&brand={brand}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDownloadItemList(string business, string brand);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDownloadItemForSelectedIDs", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDownloadItemForSelectedIDs(List<int> item_ids);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetJobworkRate?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetJobworkRate(AbMenuMaster vtype);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBarcodeOpeningStock?location_id={location_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBarcodeOpeningStock(string location_id, string warehouse_id);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWantingPendingForProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWantingPendingForProcess();

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMovedOnlyStock?from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetMovedOnlyStock(string from_date, string to_date);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBillForUpdateDiscount?location_id={location_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBillForUpdateDiscount(string location_id, string from_date, string to_date);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "IsWastageSerialNoValid?item_id={item_id}&serial_no={serial_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject IsWastageSerialNoValid(string item_id, int serial_no);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "IsSerialRangeValid?vtype={vtype}&receipt_issue={receipt_issue}&vid={vid}&item_id={item_id}&location_id={location_id}&warehouse_id={warehouse_id}&from_range={from_range}&to_range={to_range}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject IsSerialRangeValid(AbMenuMaster vtype, AbReceiptIssue receipt_issue, string vid, string item_id, string location_id, string warehouse_id, int from_range, int to_range);

        // src/ABDataService.WarehouseAndStock.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemWeighmentCode?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemWeighmentCode(string item_id);

        // src/ABDataService.BulkUpdateFields.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBulkUpdateFieldList?master_type={master_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBulkUpdateFieldList(AbMenuMaster master_type);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_BillOfMaterial?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_BillOfMaterial(string id);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "Get_BillOfMaterial?master_id={master_id}&finish_qty={finish_qty}&location_id={location_id}&warehouse_id={warehouse_id}&vid={vid}&as_on={as_on}&party_id={party_id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Get_BillOfMaterial(string master_id, double finish_qty, string location_id, string warehouse_id, string vid, string as_on, string party_id, AbMenuMaster vtype);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_BillOfMaterial?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_BillOfMaterial(bool is_new_mode, AbIBillOfMaterial bill_of_material);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemBalanceForList?branch_id={branch_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemBalanceForList(string branch_id, string warehouse_id);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAllHSNInfo", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAllHSNInfo();

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSuggestedItemList?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSuggestedItemList(string item_id);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "FillPendingJobcard?vtype={vtype}&location_id={location_id}&voucher_id={voucher_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject FillPendingJobcard(AbMenuMaster vtype, string location_id, string voucher_id);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemStatus?group_ids={group_ids}&brand_ids={brand_ids}&status={status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemStatus(string group_ids, string brand_ids, int status);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemGroupStatus?status={status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemGroupStatus(int status);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemBrandStatus?status={status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemBrandStatus(int status);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateItemGroupStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateItemGroupStatus(List<AbGroupStatus> lstStatus);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateItemStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateItemStatus(List<AbItemStatus> lstStatus);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateItemBrandStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateItemBrandStatus(List<AbBrandStatus> lstStatus);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingJobcardForClosed?from_date={from_date}&to_date={to_date}&location_ids={location_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingJobcardForClosed(string from_date, string to_date, string location_ids);

        // src/ABDataService.ItemStatus.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLogisticBulkUpdateData?VType={VType}&from_date={from_date}&to_date={to_date}&location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLogisticBulkUpdateData(AbMenuMaster VType, string from_date, string to_date, string location_id);

        // src/ABDataService.BulkUpdates.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateWithholdTaxCertificate?party_id={party_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateWithholdTaxCertificate(string party_id, string from_date, string to_date, List<AbWithholdTaxCertificateUpdate> lstDetail);

        // src/ABDataService.BulkUpdates.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateBarcodeRate", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateBarcodeRate(List<AbUpdateBarcodeRate> lstDetail);

        // src/ABDataService.BulkUpdates.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveProcessIssueRequest?for_date={for_date}&category_id={category_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveProcessIssueRequest(string for_date, string category_id, List<AbProcessIssueRequestChildItemInfo> lstDetail);

        // src/ABDataService.BulkUpdates.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateLogistic?VType={VType}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateLogistic(AbMenuMaster VType, List<AbIUpdateLogistic> lstDetail);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTargetTemplateFilter?id={id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTargetTemplateFilter(string id, AbMenuMaster vtype);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_TargetTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_TargetTemplate(string id);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_TargetTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_TargetTemplate(bool is_new_mode, AbITargetTemplateInfo info);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SchemeTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_SchemeTemplate(string id);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SchemeTemplate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SchemeTemplate(bool is_new_mode, AbITargetTemplateInfo info);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebGet(UriTemplate = "ActiveInactiveGSTN?party_id={party_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ActiveInactiveGSTN(string party_id);

        // src/ABDataService.TargetTemplates.cs
        [OperationContract]
        [WebGet(UriTemplate = "IsGSTNumberExist?gst_no={gst_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject IsGSTNumberExist(string gst_no);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "IsReferenceNoDuplicate?VType={VType}&ref_no={ref_no}&vdate={vdate}&branch_id={branch_id}&party_id={party_id}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject IsReferenceNoDuplicate(AbMenuMaster VType, string ref_no, string vdate, string branch_id, string party_id, string vid);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POSInvoice?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POSInvoice(string id);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POSInvoice?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POSInvoice(bool is_new_mode, AbIPOSInvoice invoice);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POSOrder?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POSOrder(string id);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POSOrder?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POSOrder(bool is_new_mode, AbIPOSOrder order);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POSTenderSettlement?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POSTenderSettlement(string id);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POSTenderSettlement?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POSTenderSettlement(bool is_new_mode, AbIPOSTenderSettlement pos_tender_settlement);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POSPaymentReceipt?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POSPaymentReceipt(string id);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POSPaymentReceipt?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POSPaymentReceipt(bool is_new_mode, AbIPOSPayment pos_payment);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POSAlterationOrder?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POSAlterationOrder(string id);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POSAlterationOrder?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POSAlterationOrder(bool is_new_mode, AbIPOSAlterationOrder order);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SavePOSDayStartClose", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SavePOSDayStartClose(AbDayStartCloseInfo info);

        // src/ABDataService.PosDocuments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_POSAlterationDelivery?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_POSAlterationDelivery(string id);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBudgetAllocation?location_id={location_id}&for_year={for_year}&project_id={project_id}&site_id={site_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetBudgetAllocation(string location_id, int for_year, string project_id, string site_id);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBankClearedBalance?bank_gl_id={bank_gl_id}&to_date={to_date}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBankClearedBalance(string bank_gl_id, string to_date, string vid);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBankReconciliation?bank_gl_id={bank_gl_id}&from_date={from_date}&to_date={to_date}&pending_type={pending_type}&date_filter_on={date_filter_on}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetBankReconciliation(string bank_gl_id, string from_date, string to_date, int pending_type, int date_filter_on);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPowerBIReportData?comapny_code={comapny_code}&report_type={report_type}&max_rec={max_rec}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetPowerBIReportData(string comapny_code, PowerBIReportType report_type, int max_rec);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWorkOrderList?project_id={project_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWorkOrderList(string project_id);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWorkOrderDetail?work_order_id={work_order_id}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWorkOrderDetail(string work_order_id, string vid);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWorkActivityList?work_order_id={work_order_id}&site_id={site_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWorkActivityList(string work_order_id, string site_id);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWorkSiteList?project_id={project_id}&work_order_id={work_order_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetWorkSiteList(string project_id, string work_order_id);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBankReconciliationWithStatement?bank_gl_id={bank_gl_id}&branch_id={branch_id}&from_date={from_date}&to_date={to_date}&pending_type={pending_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetBankReconciliationWithStatement(string bank_gl_id, string branch_id, string from_date, string to_date, int pending_type);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteBankStatementDetail?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject DeleteBankStatementDetail(string id);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingBankStatement?bank_gl_id={bank_gl_id}&branch_id={branch_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetPendingBankStatement(string bank_gl_id, string branch_id, string from_date, string to_date);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebGet(UriTemplate = "UnadjustAllOutstanding?party_id={party_id}&unadjust_for_specific_period={unadjust_for_specific_period}&from_date={from_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UnadjustAllOutstanding(string party_id, bool unadjust_for_specific_period, string from_date);

        // src/ABDataService.BankReco.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveAdhocAdjustmentSelectedBill", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAdhocAdjustmentSelectedBill(ABGeneral.ABAdhocAdjustmentSelectedBill info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_GSTClassification?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_GSTClassification(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_WabaCampaign?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_WabaCampaign(Boolean is_new_mode, AbIWABA_CampaignInfo info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_WabaCampaign?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_WabaCampaign(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_RangeLevelMatrix?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_RangeLevelMatrix(Boolean is_new_mode, AbAuthRangeLevelMatrixInfo info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_RangeLevelMatrix?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_RangeLevelMatrix(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AuthLevelUserGroupMatrix?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AuthLevelUserGroupMatrix(Boolean is_new_mode, AbAuthLevelUserGroupMatrixInfo info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AuthLevelUserGroupMatrix?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AuthLevelUserGroupMatrix(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AuthUserScopeMatrix?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AuthUserScopeMatrix(Boolean is_new_mode, AbAuthUserScopeMatrixInfo info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AuthUserScopeMatrix?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AuthUserScopeMatrix(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AuthScope?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AuthScope(Boolean is_new_mode, AbAuthorizationScopeInfo info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AuthScope?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AuthScope(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AuthOverride?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AuthOverride(Boolean is_new_mode, AbAuthorizationOverrideInfo info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AuthOverride?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AuthOverride(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemTaxInfo?item_id={item_id}&location_id={location_id}&party_id={party_id}&voucher_date={voucher_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemTaxInfo(string item_id, string location_id, string party_id, string voucher_date);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTaxInfo?tax_id={tax_id}&party_id={party_id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTaxInfo(string tax_id, string party_id, AbMenuMaster vtype);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_JournalVoucher?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_JournalVoucher(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_JournalVoucher?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_JournalVoucher(Boolean is_new_mode, AbIJournalVoucher journal_voucher);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SPJournal?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_SPJournal(AbMenuMaster vtype, string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SPJournal?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SPJournal(AbMenuMaster vtype, Boolean is_new_mode, AbISalesPurchaseJournal info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_MYMAdjustmentEntry?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_MYMAdjustmentEntry(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_MYMAdjustmentEntry?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_MYMAdjustmentEntry(Boolean is_new_mode, AbIMYMAdjustmentEntry info);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_GSTITCReverse?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_GSTITCReverse(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_GSTITCReverse?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_GSTITCReverse(Boolean is_new_mode, AbIGSTITCReverseVoucher voucher);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_LedgerGroup?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_LedgerGroup(string id);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_LedgerGroup?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_LedgerGroup(Boolean is_new_mode, AbILedgerGroup ledger_group);

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetReservedLedgerGroup", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReservedLedgerGroup();

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAllLedgerGroup", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAllLedgerGroup();

        // src/ABDataService.Authorization.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteAll_LedgerGroup", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteAll_LedgerGroup();

        // src/ABDataService.JobCardInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetJwelleryTagInfo?tag_no={tag_no}&item_id={item_id}&vdate={vdate}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetJwelleryTagInfo(string tag_no, string item_id, string vdate, string vid);

        // src/ABDataService.JobCardInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetJobCardInfo?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetJobCardInfo(string id);

        // src/ABDataService.JobCardInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetJobCardBillingInfo?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetJobCardBillingInfo(string id);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBatchDetailBalance?item_id={item_id}&sub_item_id={sub_item_id}&vid={vid}&location_id={location_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBatchDetailBalance(string item_id, string sub_item_id, string vid, string location_id, string warehouse_id);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMultiDetailBalance?item_id={item_id}&sub_item_id={sub_item_id}&vid={vid}&location_id={location_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetMultiDetailBalance(string item_id, string sub_item_id, string vid, string location_id, string warehouse_id);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWithholdTaxCertificate?party_id={party_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWithholdTaxCertificate(string party_id, string from_date, string to_date);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBarcodeRate?item_ids={item_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBarcodeRate(string item_ids);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBarcodeBalance?item_ids={item_ids}&vid={vid}&location_id={location_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBarcodeBalance(string item_ids, string vid, string location_id, string warehouse_id);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveMPOfferForTheDay", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveMPOfferForTheDay(List<string> item_list);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMPOfferForTheDay", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetMPOfferForTheDay();

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_JobcardServiceItem?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_JobcardServiceItem(string id);

        // src/ABDataService.StockBalances.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_JobcardServiceItem?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_JobcardServiceItem(bool is_new_mode, AbIJobcardServiceItem info);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBatchPurchaseRate?batch_no={batch_no}&party_id={party_id}&item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBatchPurchaseRate(string batch_no, string party_id, string item_id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveWanting", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveWanting(List<AbIIDValue> info_list);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ProcessWanting", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ProcessWanting(List<string> info_list);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ProductionFloor?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ProductionFloor(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ProductionFloor?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ProductionFloor(string id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ProductionFloorMaterial?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ProductionFloorMaterial(AbMenuMaster vtype, string id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ProductionFloorMaterial?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ProductionFloorMaterial(AbMenuMaster vtype, bool is_new_mode, AbIProductionFloorMaterial info);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_BOMBasedProduction?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_BOMBasedProduction(AbMenuMaster vtype, string id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_BOMBasedProduction?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_BOMBasedProduction(AbMenuMaster vtype, bool is_new_mode, ABIBomProduction info);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetEmployeeForDate?for_date={for_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetEmployeeForDate(string for_date);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_EmployeeShift?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_EmployeeShift(string id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_EmployeeShift?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_EmployeeShift(bool is_new_mode, AbIEmployeeShift shift_info);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_EmployeeLateInRule?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_EmployeeLateInRule(string id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_EmployeeLateInRule?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_EmployeeLateInRule(bool is_new_mode, AbIEmployeeLateEarlyRule rule);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_EmployeeEarlyOutRule?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_EmployeeEarlyOutRule(string id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_EmployeeEarlyOutRule?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_EmployeeEarlyOutRule(bool is_new_mode, AbIEmployeeLateEarlyRule rule);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Holiday?for_year={for_year}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Holiday(int for_year, List<AbIHolidays> holidays);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_RosterHoliday?for_year={for_year}&for_month={for_month}&weekday={weekday}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_RosterHoliday(int for_year, int for_month, int weekday, List<ABRosterHoliday> lst_info);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PhysicalStockTacking?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PhysicalStockTacking(bool is_new_mode, AbPhysicalStockTaking info);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PhysicalStockTacking?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PhysicalStockTacking(string master_id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ItemWithBalance?vdate={vdate}&location_id={location_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ItemWithBalance(string vdate, string location_id, string warehouse_id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ShippingAddress?new_id={new_id}&under_party_id={under_party_id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ShippingAddress(string new_id, string under_party_id, AbMenuMaster vtype);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ShippingAddressPOS?new_id={new_id}&under_party_id={under_party_id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ShippingAddressPOS(string new_id, string under_party_id, AbMenuMaster vtype);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_BillOfMaterial?finish_item_id={finish_item_id}&new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_BillOfMaterial(string finish_item_id, string new_id);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingIssueToProdFloorVoucher?Branch_id={Branch_id}&VDate={VDate}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingIssueToProdFloorVoucher(string Branch_id, string VDate, string vid);

        // src/ABDataService.ProductionFloor.cs
        [OperationContract]
        [WebGet(UriTemplate = "InsertIssueInBarcode", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject InsertIssueInBarcode();

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Delete_SalaryReview", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_SalaryReview(ABHRPayFilter filter);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Display_OpeningLeave", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_OpeningLeave(ABHRPayFilter filter);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Display_TDSProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_TDSProcess(ABHRPayFilter filter);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Display_PayrollProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PayrollProcess(ABHRPayFilter filter);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_OpeningLeave", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_OpeningLeave(List<ABOpeningLeave> lstOpeningLeave);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PayrollProcess?for_month={for_month}&for_year={for_year}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PayrollProcess(int for_month, int for_year, List<ABHRPayInfo> lst_salary);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SalaryPost", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SalaryPost(AbISalaryPost info);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Delete_PayrollProcess?for_month={for_month}&for_year={for_year}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_PayrollProcess(int for_month, int for_year, List<ABHRPayInfo> lst_salary);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SalaryReview", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SalaryReview(List<AbIEmployeeSalary> lstSalaryReview);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveTimesheetBasedBilling?month={month}&year={year}&location_id={location_id}&ledger_attribute_list={ledger_attribute_list}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveTimesheetBasedBilling(int month, int year, string location_id, List<AbTimesheetBasedBillingInfo> lstDetail, List<AbIIDValue> ledger_attribute_list);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Timesheet?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Timesheet(string id);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Timesheet?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Timesheet(bool is_new_mode, AbITimesheet timesheet);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_LeaveApplication?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_LeaveApplication(bool is_new_mode, AbLeaveApplication application);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_LeaveEncashment?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_LeaveEncashment(bool is_new_mode, AbLeaveEncashment encashment);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_LeaveAdjustment?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_LeaveAdjustment(bool is_new_mode, AbLeaveAdjustment info);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_EmployeeRemark?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_EmployeeRemark(bool is_new_mode, AbEmployeeRemark info);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_EndOfService?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_EndOfService(bool is_new_mode, AbEndOfService end_of_service);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_EmployeeTour?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_EmployeeTour(string id);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_EmployeeTour?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_EmployeeTour(bool is_new_mode, AbIEmployeeTour info);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateExpenseClaimProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateExpenseClaimProcess(AbIExpenseClaimProcess info);

        // src/ABDataService.Payroll.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ExpenseClaim?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ExpenseClaim(string id);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ExpenseClaim?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ExpenseClaim(bool is_new_mode, AbIExpenseClaim expense_claim);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_MonthlyAttendence?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_MonthlyAttendence(bool is_new_mode, List<AbMonthlyAttendence> lst_attendence);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Delete_MonthlyAttendence", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_MonthlyAttendence(List<AbMonthlyAttendence> lst_attendence);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetEmployeeMonthlyAttendenceSheet?emp_id={emp_id}&month={month}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetEmployeeMonthlyAttendenceSheet(string emp_id, int month);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingAttendenceForApproval?for_date={for_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingAttendenceForApproval(string for_date);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetAbsentRegisterForPeriod", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAbsentRegisterForPeriod(ABHRPayFilter filter);

        // src/ABDataService.Attendance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveAttendenceProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAttendenceProcess(List<AbAttendenceProcess> lst_attendence);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_FixedAssetAttribute?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_FixedAssetAttribute(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_FixedAssetAttribute?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_FixedAssetAttribute(string id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetFixedAssetOpeningStock?location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetFixedAssetOpeningStock(string location_id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveFixedAssetOpeningStock", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveFixedAssetOpeningStock(AbIFixedAssetOpeningStock info);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteOpeningStockFixedAsset?location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteOpeningStockFixedAsset(string location_id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AssetItemGroup?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AssetItemGroup(string id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AssetItemGroup?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AssetItemGroup(bool is_new_mode, ABItemGroup item_group);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AssetItem?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AssetItem(string item_id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AssetItem?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AssetItem(bool is_new_mode, AbIItemMaster item_information);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_InventoryToAsset?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_InventoryToAsset(string id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_InventoryToAsset?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_InventoryToAsset(bool is_new_mode, AbIInventoryToAsset asset);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AssetToInventory?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AssetToInventory(string id);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AssetToInventory?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AssetToInventory(bool is_new_mode, AbIAssetToInventory info);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "GenerateAssetNo?asset_item_id={asset_item_id}&qty={qty}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateAssetNo(string asset_item_id, double qty);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAssetInfo?asset_no={asset_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAssetInfo(string asset_no);

        // src/ABDataService.FixedAssets.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_AssetNo?asset_item_id={asset_item_id}&new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_AssetNo(string asset_item_id, string new_id);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_AddTask_Action", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_AddTask_Action(AbCRM_TaskAction info);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_GetLeadCount", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_GetLeadCount();

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "LoginUserNew?info={info}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject LoginUserNew(string info);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "LoginUser?login_id={login_id}&password={password}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject LoginUser(string login_id, string password);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "CheckCVSSMobile?mobile_no={mobile_no}&company_code={company_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CheckCVSSMobile(string mobile_no, string company_code);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "LoginCVSS_B2C?mobile_no={mobile_no}&company_code={company_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject LoginCVSS_B2C(string mobile_no, string company_code);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "LoginCVSS?email={email}&password={password}&copmany_code={copmany_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject LoginCVSS(string email, string password, string copmany_code);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_User?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_User(bool is_new_mode, AbIUserInformation user_info);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetProjectInfo?project_id={project_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetProjectInfo(string project_id);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_User?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_User(string user_id);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetBankStatementThroughGemini", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBankStatementThroughGemini(AbAttachment info);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_UserImage?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_UserImage(string user_id);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_UserSignature?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_UserSignature(string user_id);

        // src/ABDataService.LoginAndUsers.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetMasterName?master_type={master_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetMasterName(AbMenuMaster master_type, string id);

        // src/ABDataService.VoucherDetailList.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVoucherDetailList?voucher_type={voucher_type}&voucher_ids={voucher_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVoucherDetailList(AbBarcodeVoucherType voucher_type, string voucher_ids);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompaniesWhoAuthorizeMeToPullData", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompaniesWhoAuthorizeMeToPullData();

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCommonMapping?mapping_type={mapping_type}&id1={id1}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCommonMapping(ABMappingType mapping_type, string id1);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentJSONCompare?log_id1={log_id1}&log_id2={log_id2}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentJSONCompare(string log_id1, string log_id2);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentHistory?voucher_id={voucher_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentHistory(string voucher_id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "CreateOfflineLoginLog?enterprise_id={enterprise_id}&company_name={company_name}&version={version}&inv_count={inv_count}&tra_count={tra_count}&email={email}&phone={phone}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CreateOfflineLoginLog(string enterprise_id, string company_name, string version, int inv_count, int tra_count, string email, string phone);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVersionInDB?client_type={client_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVersionInDB(ABClientType client_type);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Country?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Country(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Country?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Country(bool is_new_mode, AbICountry country);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayDashboardConfiguration?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayDashboardConfiguration(string user_id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DeleteDashboardConfiguration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteDashboardConfiguration(List<string> user_ids);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_City?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_City(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_City?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_City(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_UserRole?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_UserRole(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_UserRole?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_UserRole(bool is_new_mode, AbIUserRoleMaster master);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_WorkProject?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_WorkProject(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_WorkProject?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_WorkProject(bool is_new_mode, AbProject info);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_WorkProjectStage?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_WorkProjectStage(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateProjectActivityCompletion", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateProjectActivityCompletion(AbIProjectActivityCompletion info);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_WorkProjectStage?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_WorkProjectStage(bool is_new_mode, AbProjectStage info);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_WorkActivity?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_WorkActivity(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_WorkActivity?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_WorkActivity(bool is_new_mode, AbIWorkActivityMaster master);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ProjectRevenueCategory?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ProjectRevenueCategory(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ProjectRevenueCategory?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ProjectRevenueCategory(bool is_new_mode, AbIProjectRevenueCategoryMaster info);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_WorkSite?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_WorkSite(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_WorkSite?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_WorkSite(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_UserPermissionDataSkip", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_UserPermissionDataSkip(ABUserPermissionDataSkip dataSkip);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DataMaintenance", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DataMaintenance(ABDataMaintenanceInfo info);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_UserPermissionDataSkip?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_UserPermissionDataSkip(string user_id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Port?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Port(string id);

        // src/ABDataService.GeneralMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Port?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Port(bool is_new_mode, AbPort info);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLocationInfo?location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLocationInfo(string location_id);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Location?location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Location(string location_id);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Location?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Location(bool is_new_mode, AbILocationInformation location_information);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CommonMaster?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_CommonMaster(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CommonMaster?master_type={master_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CommonMaster(AbMenuMaster master_type, string id);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "TransactionBulkEmail?vtype={vtype}&voucher_ids={voucher_ids}&called_from={called_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject TransactionBulkEmail(AbMenuMaster vtype, string voucher_ids, ABCalledFrom called_from);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "TransactionBulkDelete?vtype={vtype}&voucher_ids={voucher_ids}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject TransactionBulkDelete(AbMenuMaster vtype, string voucher_ids, string remark);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "MasterBulkDelete?mastertype={mastertype}&master_ids={master_ids}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject MasterBulkDelete(AbMenuMaster mastertype, string master_ids, string remark);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_State?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_State(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_State?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_State(string id);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Territory?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Territory(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Territory?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Territory(string id);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "IsDatabaseInitialised", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        bool IsDatabaseInitialised();

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetMiscData?db_type={db_type}", BodyStyle = WebMessageBodyStyle.WrappedResponse, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        DataSet GetMiscData(DatabaseType db_type, string query, out string error);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingVoucherForApproval?user_id={user_id}&pending_type={pending_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingVoucherForApproval(string user_id, AbPendingApprovalType pending_type);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetRejectedVoucher?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetRejectedVoucher(string user_id);

        // src/ABDataService.LocationMasters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingVoucherForPost", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingVoucherForPost();

        // src/ABDataService.TargetEvaluation.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ConnectCustomerToCVSS", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ConnectCustomerToCVSS(List<string> party_list);

        // src/ABDataService.TargetEvaluation.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DisplayTargetEvaluation", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayTargetEvaluation(ABTargetAllocationInput info);

        // src/ABDataService.TargetEvaluation.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "DisplayTargetAllocation", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayTargetAllocation(ABTargetAllocationInput info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Agent?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Agent(string id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Agent?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Agent(bool is_new_mode, AbIAgent_Broker agent_broker);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Party?master_type={master_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Party(AbMenuMaster master_type, String id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Party?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Party(AbMenuMaster master_type, Boolean is_new_mode, AbIPartyMaster info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DocumentCategory?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DocumentCategory(AbMenuMaster master_type, bool is_new_mode, ABDocumentCategory master);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_DocumentCategory?master_type={master_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DocumentCategory(AbMenuMaster master_type, string id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PriceCategory?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PriceCategory(AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PriceCategory?master_type={master_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PriceCategory(AbMenuMaster master_type, string id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PartyCategory?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PartyCategory(AbMenuMaster master_type, bool is_new_mode, AbISingleLineMaster info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PartyCategory?master_type={master_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PartyCategory(AbMenuMaster master_type, string id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Price?master_type={master_type}&master_id={master_id}&brand_id={brand_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Price(AbMenuMaster master_type, String master_id, String brand_id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLatestRate?master_type={master_type}&effective_from={effective_from}&price_category_id={price_category_id}&brand_id={brand_id}&location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLatestRate(AbMenuMaster master_type, String effective_from, String price_category_id, String brand_id, String location_id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Price?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Price(AbMenuMaster master_type, bool is_new_mode, AbRateMaster rate_master_list);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PartywiseCharges?master_type={master_type}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PartywiseCharges(AbMenuMaster master_type, String master_id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PartywiseCharges?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PartywiseCharges(AbMenuMaster master_type, bool is_new_mode, AbPartywiseChargesMaster info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_BrandwiseCharges?master_type={master_type}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_BrandwiseCharges(AbMenuMaster master_type, String master_id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_BrandwiseCharges?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_BrandwiseCharges(AbMenuMaster master_type, bool is_new_mode, AbBrandwiseChargesMaster info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PartyBrandwiseCharges?master_type={master_type}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PartyBrandwiseCharges(AbMenuMaster master_type, String master_id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PartyBrandwiseCharges?master_type={master_type}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PartyBrandwiseCharges(AbMenuMaster master_type, bool is_new_mode, AbPartyBrandwiseChargesMaster info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLatestCharges?master_type={master_type}&effective_from={effective_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLatestCharges(AbMenuMaster master_type, String effective_from);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateStockTakingFromScanner?location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateStockTakingFromScanner(string location_id, List<string> barcode_list);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLastBillInfo?party_id={party_id}&vdate={vdate}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLastBillInfo(String party_id, string vdate, AbMenuMaster vtype);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Invoice?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Invoice(AbMenuMaster vtype, String id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PurchaseBillFromLANRERIA?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PurchaseBillFromLANRERIA(Boolean is_new_mode, AbIInvoice invoice);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Order?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Order(AbMenuMaster vtype, bool is_new_mode, AbOrder info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PurchaseRequisition?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PurchaseRequisition(String id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PurchaseRequisition?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PurchaseRequisition(Boolean is_new_mode, AbIRequisition info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PartyBillPaymentReceipt?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PartyBillPaymentReceipt(AbMenuMaster vtype, string id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PartyBillPaymentReceipt?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PartyBillPaymentReceipt(AbMenuMaster vtype, bool is_new_mode, AbIPartyPayment info);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SalesExecutive?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_SalesExecutive(string id);

        // src/ABDataService.PartyMasters.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SalesExecutive?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SalesExecutive(bool is_new_mode, AbISalesExecutive executive);

        // src/ABDataService.RecurringVouchers.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveVoucherPostRecurring", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveVoucherPostRecurring(List<AbIVoucherPostInfo> lstVoucherPostInfo);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveVoucherApproval", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveVoucherApproval(List<AbIVoucherApprovalInfo> approval_info_list);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPrintFormatList?vtype={vtype}&sub_type={sub_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPrintFormatList(int vtype, int sub_type);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDefaultPrintFormatList?vtype={vtype}&sub_type={sub_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDefaultPrintFormatList(int vtype, int sub_type);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullDataFromOtherCompany?pull_type={pull_type}&from_company_id={from_company_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullDataFromOtherCompany(AbMenuMaster pull_type, string from_company_id, string from_date, string to_date);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateOfflineMDB?CurrentStage={CurrentStage}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        int UpdateOfflineMDB(int CurrentStage);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "CancelDocument?voucher_type={voucher_type}&voucher_id={voucher_id}&voucher_no={voucher_no}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CancelDocument(AbMenuMaster voucher_type, string voucher_id, string voucher_no, string remark);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "RestoreDocument?voucher_type={voucher_type}&voucher_id={voucher_id}&voucher_no={voucher_no}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RestoreDocument(AbMenuMaster voucher_type, string voucher_id, string voucher_no, string remark);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAllRecordsForTable?table_name={table_name}&db_type={db_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAllRecordsForTable(string table_name, DatabaseType db_type);

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBackupConstantsFromAlignBook", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBackupConstantsFromAlignBook();

        // src/ABDataService.VoucherActions.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_NotificationUserToUser", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_NotificationUserToUser(AbINotification notification);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Save_NotificationFromGuestUser?notification={notification}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_NotificationFromGuestUser(string notification);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Save_NotificationFromFentemex?enterprise_type={enterprise_type}&product_type={product_type}&is_trial={is_trial}&message={message}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_NotificationFromFentemex(int enterprise_type, int product_type, Int32 is_trial, string message);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetNotificationTemplate?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetNotificationTemplate(AbMenuMaster vtype, string id);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Get_PendingNotification?user_id={user_id}&enterprise_type={enterprise_type}&product_type={product_type}&is_trial={is_trial}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Get_PendingNotification(string user_id, int enterprise_type, int product_type, int is_trial);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingAssetNo?asset_item_id={asset_item_id}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingAssetNo(string asset_item_id, string vid);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "Get_PendingNotificationCount?user_id={user_id}&enterprise_type={enterprise_type}&product_type={product_type}&is_trial={is_trial}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Get_PendingNotificationCount(string user_id, int enterprise_type, int product_type, int is_trial);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "MarkRead_Notification?notification_id={notification_id}&user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject MarkRead_Notification(string notification_id, string user_id);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_AuditRemark", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_AuditRemark(AbIAuditRemark audit_remark);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_AuditRemarkAction", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_AuditRemarkAction(AbIAuditRemarkAction audit_remark_action);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingAuditRemark?user_id={user_id}&type={type}&pending_only={pending_only}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingAuditRemark(string user_id, ABAuditRemarkType type, bool pending_only);

        // src/ABDataService.Notifications.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAuditRemarkReport", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAuditRemarkReport();

        // src/ABDataService.PullData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingListForPullData?current_vtype={current_vtype}&location_id={location_id}&voucher_id={voucher_id}&warehouse_id={warehouse_id}&payment_stage={payment_stage}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingListForPullData(AbMenuMaster current_vtype, string location_id, string voucher_id, string warehouse_id, ABPaymentStageOption payment_stage);

        // src/ABDataService.PullData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetHeaderInfo?top1_parent_id={top1_parent_id}&parent_vtype={parent_vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetHeaderInfo(string top1_parent_id, AbMenuMaster parent_vtype);

        // src/ABDataService.PullData.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GenerateBulkVoucher_PullFromOtherCompany", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateBulkVoucher_PullFromOtherCompany(AbIGenerateBulkVoucher_PullFromOtherCompany info);

        // src/ABDataService.PullData.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetAllUserForEnterprise", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetAllUserForEnterprise();

        // src/ABDataService.PullData.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDashboardWidgetDataNew?widget_type={widget_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDashboardWidgetDataNew(AbDashboardWidgetType widget_type, AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDashboardWidgetDataList?widget_type_list={widget_type_list}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDashboardWidgetDataList(List<AbDashboardWidgetType> widget_type_list, AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDashboardDataNew", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDashboardDataNew(AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDashboardDataAdditional", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDashboardDataAdditional(AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDashboardKeyFiguresDataList?type_list={type_list}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDashboardKeyFiguresDataList(List<AbDashboardKeyFigures> type_list, AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDynamicDashboardKeyFigures", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDynamicDashboardKeyFigures(AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDynamicDashboardWidgets", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDynamicDashboardWidgets(AbIDashboardFilter filter);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTRDashboardMonthly?gstin={gstin}&fy={fy}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTRDashboardMonthly(string gstin, int fy);

        // src/ABDataService.Dashboards.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTRDashboardQuaterly?gstin={gstin}&fy={fy}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTRDashboardQuaterly(string gstin, int fy);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDashboardDataCashBankDetail", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDashboardDataCashBankDetail();

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDataCustomerOnWatch", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDataCustomerOnWatch();

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "CVSS_Dashboard", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CVSS_Dashboard();

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTDSDashboard?type={type}&fin_year={fin_year}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTDSDashboard(AbTDSDashboardType type, int fin_year, string from_date, string to_date);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Prefix?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Prefix(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTopOneVIDForPrintPreview?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTopOneVIDForPrintPreview(AbMenuMaster vtype);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SearchVoucher", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SearchVoucher(AbISearchVoucher search_voucher);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompanyForEnterprise?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompanyForEnterprise(string enterprise_id);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVendorForEnterprise?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVendorForEnterprise(string enterprise_id);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullRetailerFromFentemex?enterprise_id={enterprise_id}&from_date={from_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullRetailerFromFentemex(string enterprise_id, string from_date);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullSalesFromFentemex?enterprise_id={enterprise_id}&parent_company_id={parent_company_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullSalesFromFentemex(string enterprise_id, string parent_company_id, string from_date, string to_date);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "CVSS_Report?report_type={report_type}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CVSS_Report(AbCVSS_ReportType report_type, string from_date, string to_date);

        // src/ABDataService.DashboardsAndSearch.cs
        [OperationContract]
        [WebGet(UriTemplate = "GenerateOTPForMobile?mobile_no={mobile_no}&otp_for={otp_for}&message={message}&website={website}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateOTPForMobile(string mobile_no, int otp_for, string message, string website);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_Prefix?vtype={vtype}&prefix={prefix}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_Prefix(AbMenuMaster vtype, string prefix);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCompanyListForEnterprise?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCompanyListForEnterprise(string enterprise_id);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentRemark?vid={vid}&remark_type={remark_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentRemark(string vid, ABTransactionActionType remark_type);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebGet(UriTemplate = "CloseAccountingPeriod?to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CloseAccountingPeriod(string to_date);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUserTracking?user_ids={user_ids}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUserTracking(string user_ids, string from_date, string to_date);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_UserTrackingMobile", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_UserTrackingMobile(AbIUserTrackingMobile info);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_UserTracking", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_UserTracking(AbIUserTracking info);

        // src/ABDataService.UserTracking.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_EmailSMSTemplate", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_EmailSMSTemplate(AbIEmailSMSTemplate info);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_MobileAppBanner", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_MobileAppBanner(List<AbAttachment> lstBanner);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "Save_GridConfig?vtype={vtype}&config_value={config_value}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_GridConfig(AbMenuMaster vtype, string config_value);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_GridConfig?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_GridConfig(AbMenuMaster vtype);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_GridConfig?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_GridConfig(AbMenuMaster vtype);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_EmailSMSTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_EmailSMSTemplate(string id);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "InsertPrintFormatInEnterprise", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject InsertPrintFormatInEnterprise();

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "InsertFeedback_ForNotUsing30_90", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject InsertFeedback_ForNotUsing30_90();

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateSampleCompanyDate", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateSampleCompanyDate();

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetUserEmployeeSalesmanMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetUserEmployeeSalesmanMapping();

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUserEmployeeSalesmanMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUserEmployeeSalesmanMapping(List<AbIUserEmpSalesmanInfo> lstInfo);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTransactionStats", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTransactionStats();

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDataForDocumentPrintInDesktopOnline?company_id={company_id}&dbType={dbType}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDataForDocumentPrintInDesktopOnline(string company_id, string query, DatabaseType dbType);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveDashboardConfiguration?user_id={user_id}&replicate_for_users={replicate_for_users}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveDashboardConfiguration(string user_id, List<string> replicate_for_users, ABIDashboardConfig info);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList?master_list_type={master_list_type}&new_id={new_id}&master_type={master_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList(AbMasterListType master_list_type, string new_id, AbMenuMaster master_type);

        // src/ABDataService.UserSettings.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ForReportFilter?list_type={list_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ForReportFilter(AbMasterListType list_type);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_RootMapForUser", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_RootMapForUser();

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_CustomerWithRootMap", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_CustomerWithRootMap();

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingOrderForProduction?branch_id={branch_id}&from_date={from_date}&voucher_id={voucher_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingOrderForProduction(String branch_id, String from_date, String voucher_id);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "List_Document", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_Document(ListDocumentInput info);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_Item_Normal?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_Item_Normal(string master_id);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_Document?master_type={master_type}&id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_Document(AbMenuMaster master_type, string id, string remark);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveVoucherAttachmentToURL?DocumentURL={DocumentURL}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveVoucherAttachmentToURL(string DocumentURL, Byte[] DocumentFile);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Save_AttachmentMobile?vid={vid}&vtype={vtype}&vno={vno}&file_name={file_name}&attachment={attachment}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_AttachmentMobile(string vid, int vtype, string vno, string file_name, string attachment);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Save_Attachment?vid={vid}&vtype={vtype}&vno={vno}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Save_Attachment(string vid, int vtype, string vno, AbAttachment attachment);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_Attachment?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_Attachment(int vtype);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Attachment?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Attachment(string id);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_AttachmentMobile?vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_AttachmentMobile(string vid);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "SaveAttachmentToPath?db_name={db_name}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAttachmentToPath(string db_name);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_Attachment?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_Attachment(string id, string remark);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveDocumentTemplate", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveDocumentTemplate(AbDocumentTemplate info);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteDocumentTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteDocumentTemplate(string id);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentTemplateList?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentTemplateList(AbMenuMaster vtype);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayDocumentTemplate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayDocumentTemplate(string id);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveDocumentDraft", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveDocumentDraft(AbDocumentTemplate info);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayDocumentDraft?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayDocumentDraft(AbMenuMaster vtype);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "InterCompanyDocumentTransfer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject InterCompanyDocumentTransfer(AbInterCompanyDocumentTransferInfo info);

        // src/ABDataService.Attachments.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "HSBC_TransactionRequest?setup={setup}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject HSBC_TransactionRequest(Integration.HSBC.RTGSPaymentInput info, Integration.HSBC.Setup setup);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "HSBC_TransactionStatus?setup={setup}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject HSBC_TransactionStatus(Integration.HSBC.RTGSStatusInput info, Integration.HSBC.Setup setup);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "HSBC_GetStatement?setup={setup}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject HSBC_GetStatement(Integration.HSBC.GetBankStatementInput info, Integration.HSBC.Setup setup);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "HSBC_PaymentReceipt?srcSysId={srcSysId}&subscriptionId={subscriptionId}&custRelId={custRelId}&eventCat={eventCat}&eventId={eventId}&eventParam={eventParam}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject HSBC_PaymentReceipt(string srcSysId, string subscriptionId, string custRelId, string eventCat, string eventId, string eventParam);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "HDFC_Payment_TransactionRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject HDFC_Payment_TransactionRequest(List<Integration.HDFC.PaymentTransactionRequest> lstInfo);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetHDFCPaymentGatewayEncryption?key={key}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetHDFCPaymentGatewayEncryption(string input, string key);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "HDFCPaymentResponse?orderID={orderID}&refno={refno}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject HDFCPaymentResponse(string orderID, string refno);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Axis_Deposite_Callback", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Integration.BankIntegration.ICICI.Deposite_Callback_output_main Axis_Deposite_Callback(Integration.BankIntegration.Deposite_Callback_input_main info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_RegistrationRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_RegistrationRequest(Integration.BankIntegration.ICICI.PaymentRegistrationRequest info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_DeRegistration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_DeRegistration(Integration.BankIntegration.ICICI.PaymentRegistrationRequest info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_RegistrationStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_RegistrationStatus(Integration.BankIntegration.ICICI.PaymentRegistrationRequest info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_CreateOTPTransactionRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_CreateOTPTransactionRequest(Integration.BankIntegration.ICICI.PaymentTransactionRequest info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_TransactionRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_TransactionRequest(List<Integration.BankIntegration.ICICI.PaymentTransactionRequest> lstInfo);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_TransactionStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_TransactionStatus(List<Integration.BankIntegration.ICICI.PaymentTransactionRequest> lstInfo);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_GetAccountBalance", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_GetAccountBalance(Integration.BankIntegration.ICICI.PaymentGetStatement info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Payment_GetStatement", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_Payment_GetStatement(Integration.BankIntegration.ICICI.PaymentGetStatement info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_InstaOD_FetchOffer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_InstaOD_FetchOffer(Integration.BankIntegration.ICICI.InstaOD.FetchOfferInput info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "ICICI_InstaOD_FetchOfferLink?account_no={account_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_InstaOD_FetchOfferLink(string account_no);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_InstaOD_RedirectToPlatform", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ICICI_InstaOD_RedirectToPlatform(Integration.BankIntegration.ICICI.InstaOD.RedirectToPlatform info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Deposite_Callback", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Integration.BankIntegration.ICICI.Deposite_Callback_output_main ICICI_Deposite_Callback(Integration.BankIntegration.Deposite_Callback_input_main info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ICICI_Deposite_Callback2", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        Integration.BankIntegration.ICICI.Deposite_Callback_output_main ICICI_Deposite_Callback2(Integration.BankIntegration.Deposite_Callback_input_main info);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveBankStatement?bank_id={bank_id}&branch_id={branch_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveBankStatement(string bank_id, List<Integration.BankIntegration.ICICI.BankStatement> lstStatement, string branch_id);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "FileGSTR3B?gst_no={gst_no}&from_date={from_date}&to_date={to_date}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject FileGSTR3B(string gst_no, string from_date, string to_date, string otp);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTInterationSaleInvoiceList?invoice_type={invoice_type}&from_date={from_date}&to_date={to_date}&gst_no={gst_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTInterationSaleInvoiceList(GSPGSTR1InvoiceType invoice_type, string from_date, string to_date, string gst_no);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTInterationPurchaseInvoiceList?invoice_type={invoice_type}&from_date={from_date}&to_date={to_date}&gst_no={gst_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTInterationPurchaseInvoiceList(GSPGSTR2InvoiceType invoice_type, string from_date, string to_date, string gst_no);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "UploadGSTR3B?gst_no={gst_no}&from_date={from_date}&to_date={to_date}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UploadGSTR3B(string gst_no, string from_date, string to_date, string otp);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "SubmitAndFileGSTR4?gstin={gstin}&from_date={from_date}&to_date={to_date}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SubmitAndFileGSTR4(string gstin, string from_date, string to_date, string otp);

        // src/ABDataService.BankIntegration.cs
        [OperationContract]
        [WebGet(UriTemplate = "SubmitAndFileGSTR1?gstin={gstin}&from_date={from_date}&to_date={to_date}&gt={gt}&cur_gt={cur_gt}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SubmitAndFileGSTR1(string gstin, string from_date, string to_date, double gt, double cur_gt, string otp);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Invoice?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Invoice(AbMenuMaster vtype, bool is_new_mode, AbIInvoice invoice);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateCommonTagForParty?vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateCommonTagForParty(AbMenuMaster vtype);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SalesInvoice?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SalesInvoice(bool is_new_mode, AbIInvoice invoice);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SalesOrder?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SalesOrder(bool is_new_mode, AbOrder order);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTargetAllocationFixPeriod?target_template_id={target_template_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTargetAllocationFixPeriod(string target_template_id);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPartyInfo?party_id={party_id}&location_id={location_id}&voucher_id={voucher_id}&voucher_date={voucher_date}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPartyInfo(string party_id, string location_id, string voucher_id, string voucher_date, AbMenuMaster vtype);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetLinkageNew", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLinkageNew(ABLinkageInput input);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLinkage?current_vtype={current_vtype}&parent_document={parent_document}&location_id={location_id}&party_id={party_id}&voucher_date={voucher_date}&voucher_id={voucher_id}&warehouse_id={warehouse_id}&to_location_id={to_location_id}&to_warehouse_id={to_warehouse_id}&process_id={process_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLinkage(AbMenuMaster current_vtype, AbMenuMaster parent_document, string location_id, string party_id, string voucher_date, string voucher_id, string warehouse_id, string to_location_id, string to_warehouse_id, string process_id);

        // src/ABDataService.PartyInfo.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentPending?PendingType={PendingType}&location_ids={location_ids}&party_ids={party_ids}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentPending(AbMenuMaster PendingType, string location_ids, string party_ids, string from_date, string to_date);

        // src/ABDataService.Lookups.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetShippingAddressList?voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetShippingAddressList(AbMenuMaster voucher_type);

        // src/ABDataService.Lookups.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemPropertyList", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemPropertyList();

        // src/ABDataService.Lookups.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingJobworkIssueVNo?party_id={party_id}&process_id={process_id}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingJobworkIssueVNo(string party_id, string process_id, string vid);

        // src/ABDataService.Lookups.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingJobworkReceivedVNo?party_id={party_id}&process_id={process_id}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingJobworkReceivedVNo(string party_id, string process_id, string vid);

        // src/ABDataService.Lookups.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Merge_Batch?item_id={item_id}&to_batch={to_batch}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Merge_Batch(string item_id, AbBatchInfo from_batch, AbBatchInfo to_batch);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTRReturnFileFigure?gstn={gstn}&year={year}&month={month}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTRReturnFileFigure(string gstn, int year, int month);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveGSTRReturnFileFigure", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveGSTRReturnFileFigure(Integration.GSPIntegrationService.GSTRReturnFileFigure info);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSPGenerateEWayBill?bill_ids={bill_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPGenerateEWayBill(string bill_ids);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSPCancelEWayBill?bill_ids={bill_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPCancelEWayBill(string bill_ids);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "NepalCBMS?vtype={vtype}&bill_ids={bill_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject NepalCBMS(AbMenuMaster vtype, string bill_ids);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSPGenerateEInvoice?bill_ids={bill_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPGenerateEInvoice(string bill_ids);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GSPGenerateEInvoiceForLANRERIA?user_gstin={user_gstin}&company_name={company_name}&mail_to={mail_to}&lanreria_einv_user_name={lanreria_einv_user_name}&lanreria_einv_password={lanreria_einv_password}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPGenerateEInvoiceForLANRERIA(string user_gstin, string company_name, string json, string mail_to, string lanreria_einv_user_name, string lanreria_einv_password);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSPUpdateEInvoiceInfo?bill_ids={bill_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPUpdateEInvoiceInfo(string bill_ids);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSPCancelEInvoice?bill_ids={bill_ids}&CancelReason={CancelReason}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPCancelEInvoice(string bill_ids, string CancelReason);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCoodinates?pin_code={pin_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCoodinates(string pin_code);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "SearchTaxPayer?gst_no={gst_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SearchTaxPayer(string gst_no);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "ValidateGSTR1Data?gstin={gstin}&from_date={from_date}&to_date={to_date}&gt={gt}&cur_gt={cur_gt}&use_iff={use_iff}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ValidateGSTR1Data(string gstin, string from_date, string to_date, double gt, double cur_gt, bool use_iff);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "ValidateGSTR4Data?gstin={gstin}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ValidateGSTR4Data(string gstin, string from_date, string to_date);

        // src/ABDataService.EInvoicing.cs
        [OperationContract]
        [WebGet(UriTemplate = "PostZohoBills?from_date={from_date}&to_date={to_date}&organization_id={organization_id}&auth_token={auth_token}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PostZohoBills(string from_date, string to_date, string organization_id, string auth_token);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "PostZohoReceipt?from_date={from_date}&to_date={to_date}&organization_id={organization_id}&auth_token={auth_token}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PostZohoReceipt(string from_date, string to_date, string organization_id, string auth_token);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTR2A?gst_no={gst_no}&month={month}&year={year}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTR2A(string gst_no, Int32 month, Int32 year, string otp);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTR2B?gst_no={gst_no}&month={month}&year={year}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTR2B(string gst_no, Int32 month, Int32 year, string otp);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorPayInvoicePaidCallBack?razorpay_payment_id={razorpay_payment_id}&razorpay_invoice_id={razorpay_invoice_id}&razorpay_invoice_status={razorpay_invoice_status}&razorpay_invoice_receipt={razorpay_invoice_receipt}&razorpay_signature={razorpay_signature}&abid={abid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayInvoicePaidCallBack(string razorpay_payment_id, string razorpay_invoice_id, string razorpay_invoice_status, string razorpay_invoice_receipt, string razorpay_signature, string abid);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorPayPaymentLinkPaidCallBack?abid={abid}&razorpay_payment_id={razorpay_payment_id}&razorpay_payment_link_id={razorpay_payment_link_id}&razorpay_payment_link_reference_id={razorpay_payment_link_reference_id}&razorpay_payment_link_status={razorpay_payment_link_status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayPaymentLinkPaidCallBack(string abid, string razorpay_payment_id, string razorpay_payment_link_id, string razorpay_payment_link_reference_id, string razorpay_payment_link_status);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorPayoutRejectedCallBack", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayoutRejectedCallBack(string input);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorPayoutProcessedCallBack", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayoutProcessedCallBack(string input);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorPayProductPayLinkRejectedCallBack", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayProductPayLinkRejectedCallBack(string input);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorPayProductPayLinkActivatedCallBack", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayProductPayLinkActivatedCallBack(string input);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorPayProductPayLinkNeedClarificationCallBack", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string RazorPayProductPayLinkNeedClarificationCallBack(string input);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetRazorPayStastics", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetRazorPayStastics();

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GenerateRazorPayPaymentLink", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateRazorPayPaymentLink(Integration.PayTMIntegration.LinkGenerationInput info);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "TestRazorPayPaymentLink?payment_link={payment_link}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject TestRazorPayPaymentLink(AbPaymentLink payment_link, Integration.PayTMIntegration.LinkGenerationInput info);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorpayCreateAccount", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayCreateAccount(RazorPayIntegration.AccountsDetail info);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorpayCreateStakeholder", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayCreateStakeholder(List<RazorPayIntegration.StakeholderDetail> lst_info);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorpayAddProduct", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayAddProduct(RazorPayIntegration.ProductDetail info);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorpayShowTermCondition", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayShowTermCondition();

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorpayTermConditionAction?accepted={accepted}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayTermConditionAction(bool accepted);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorpayUploadDocument", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayUploadDocument(List<AbAttachment> attachments);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Razorpay", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Razorpay();

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorpayVendorPayout?vendor_id={vendor_id}&bill_id={bill_id}&amount={amount}&pay_mode={pay_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayVendorPayout(string vendor_id, string bill_id, double amount, RazorPayIntegration.PayoutMode pay_mode);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorpayTaxPayout?igst_amount={igst_amount}&cgst_amount={cgst_amount}&sgst_amount={sgst_amount}&pay_mode={pay_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayTaxPayout(Double igst_amount, Double cgst_amount, Double sgst_amount, RazorPayIntegration.PayoutMode pay_mode);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorpayCreditcardPayout?credit_card_gl_id={credit_card_gl_id}&card_no={card_no}&name_on_card={name_on_card}&amount={amount}&pay_mode={pay_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayCreditcardPayout(string credit_card_gl_id, string card_no, string name_on_card, Double amount, RazorPayIntegration.PayoutMode pay_mode);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorpayPaymentLink?debit_gl_id={debit_gl_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayPaymentLink(string debit_gl_id, List<RazorPayIntegration.PayoutLinkDetail> details);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "RazorpayTDSPayout", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayTDSPayout(RazorPayIntegration.PayoutTDSDetail info);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "RazorpayGetAccountStatement?account_no={account_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RazorpayGetAccountStatement(string account_no);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShopifyAlignbookIntergrationCallback?code={code}&hmac={hmac}&shop={shop}&state={state}&timestamp={timestamp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShopifyAlignbookIntergrationCallback(string code, string hmac, string shop, string state, string timestamp);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShopifyAlignbookIntUICallback?code={code}&hmac={hmac}&shop={shop}&state={state}&timestamp={timestamp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShopifyAlignbookIntUICallback(string code, string hmac, string shop, string state, string timestamp);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullOrderFromShopify?shop_name={shop_name}&created_at_min={created_at_min}&created_at_max={created_at_max}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullOrderFromShopify(string shop_name, string created_at_min, string created_at_max);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullFromVinculum?vtype={vtype}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullFromVinculum(AbMenuMaster vtype, string from_date, string to_date);

        // src/ABDataService.Razorpay.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetShopifyPendingOrderForProcess?pending_for={pending_for}&hosting_type={hosting_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetShopifyPendingOrderForProcess(AbMenuMaster pending_for, EnumeShopHosting hosting_type);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetProjectTracking?project_id={project_id}&site_id={site_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetProjectTracking(string project_id, string site_id);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVinculumPendingInvoiceForProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVinculumPendingInvoiceForProcess();

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ClearVinculumInvoice", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ClearVinculumInvoice(List<string> lstInvoice);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ClearShopifyOrder", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ClearShopifyOrder(List<string> lstOrder);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveShopifyOrder?counter_id={counter_id}&shop_name={shop_name}&save_for={save_for}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveShopifyOrder(string counter_id, string shop_name, List<string> lstOrder, AbMenuMaster save_for);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveVinculumInvoice?branch_id={branch_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveVinculumInvoice(string branch_id, List<string> lstInvoice);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveShopifyOrderOld", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveShopifyOrderOld(List<AbIPOSOrder> lstDetail);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABWooComNewOrderWebhook", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string ABWooComNewOrderWebhook(string input);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullOrderFromWooCommerce?shop_name={shop_name}&created_at_min={created_at_min}&created_at_max={created_at_max}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullOrderFromWooCommerce(string shop_name, string created_at_min, string created_at_max);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "PulleShopOrderFromEasycom?created_at_min={created_at_min}&created_at_max={created_at_max}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PulleShopOrderFromEasycom(string created_at_min, string created_at_max);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "WooCommerceFentemexIntUICallback?code={code}&hmac={hmac}&shop={shop}&state={state}&timestamp={timestamp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject WooCommerceFentemexIntUICallback(string code, string hmac, string shop, string state, string timestamp);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveWooCommerceOrder?counter_id={counter_id}&shop_name={shop_name}&save_for={save_for}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveWooCommerceOrder(string counter_id, string shop_name, List<string> lstOrder, AbMenuMaster save_for);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ClearWooCommerceOrder", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ClearWooCommerceOrder(List<string> lstOrder);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "WooCommerceFentemexIntergrationCallback?code={code}&hmac={hmac}&shop={shop}&state={state}&timestamp={timestamp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject WooCommerceFentemexIntergrationCallback(string code, string hmac, string shop, string state, string timestamp);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWooCommercePendingOrderForProcess?pending_for={pending_for}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWooCommercePendingOrderForProcess(AbMenuMaster pending_for);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonScheduleReportRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonScheduleReportRequest();

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonReportRequestManual?report_type={report_type}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonReportRequestManual(Integration.AmazonIntegration.AmazonReportRequestMode report_type, string from_date, string to_date);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonGetPendingReportRequest", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonGetPendingReportRequest();

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonGetReportManual?request_id={request_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonGetReportManual(string request_id);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonGetPendingSettlement?vendor_type={vendor_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonGetPendingSettlement(AbECommerceVendorType vendor_type);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AmazonGenerateMarketPlacePaymentVoucher?location_id={location_id}&cash_bank_gl_id={cash_bank_gl_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonGenerateMarketPlacePaymentVoucher(string location_id, string cash_bank_gl_id, List<string> lstDetail);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AmazonDeleteMarketPlacePaymentVoucher", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonDeleteMarketPlacePaymentVoucher(List<string> lstDetail);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonScheduleGetReport", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonScheduleGetReport();

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonProcessInvoiceData?from_date={from_date}&to_date={to_date}&Transaction_Type={Transaction_Type}&pending_clear={pending_clear}&vendor_type={vendor_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonProcessInvoiceData(string from_date, string to_date, AbMenuMaster Transaction_Type, AbPendingStatus pending_clear, AbECommerceVendorType vendor_type);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AmazonGenerateInvoice?location_id={location_id}&warehouse_id={warehouse_id}&category_id={category_id}&party_id={party_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonGenerateInvoice(string location_id, string warehouse_id, string category_id, string party_id, List<ABMarketPlaceGenerateInvoiceDetail> lstDetail);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AmazonDeleteInvoice", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonDeleteInvoice(List<string> lstDetail);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveAmazonOrder?vtype={vtype}&location_id={location_id}&warehouse_id={warehouse_id}&customer_id={customer_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAmazonOrder(AbMenuMaster vtype, string location_id, string warehouse_id, string customer_id, List<Integration.AmazonIntegration.AmazonOrder> lstDetail);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "PullOrderFromAmazon?CreatedAfter={CreatedAfter}&CreatedBefore={CreatedBefore}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PullOrderFromAmazon(string CreatedAfter, string CreatedBefore);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonGetStastics?vendor_type={vendor_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonGetStastics(AbECommerceVendorType vendor_type);

        // src/ABDataService.Marketplaces.cs
        [OperationContract]
        [WebGet(UriTemplate = "AmazonInvoiceDetail?VType={VType}&vendor_type={vendor_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AmazonInvoiceDetail(AbMenuMaster VType, AbECommerceVendorType vendor_type);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveExpressGSTCompanyMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveExpressGSTCompanyMapping(List<ABExpressGSTCompanyMapping> lstInfo);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveVinculumWarehouseMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveVinculumWarehouseMapping(List<ABVinculumWarehouseMapping> lstInfo);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "Indiamart_SaveLead?location_id={location_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Indiamart_SaveLead(string location_id, string from_date, string to_date);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "VerifyPayTMPayment?payment_link={payment_link}&bill_id={bill_id}&verify_for_link_payment={verify_for_link_payment}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject VerifyPayTMPayment(AbPaymentLink payment_link, string bill_id, bool verify_for_link_payment);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GeneratePayTMQRCode", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePayTMQRCode(PayTMIntegration.QRCodeGenerationInput info);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GeneratePhonePeQRCode?vtype={vtype}&customer_id={customer_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePhonePeQRCode(PhonePeIntegration.LinkGenerationInput info, AbMenuMaster vtype, string customer_id);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GeneratePayTMLink", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePayTMLink(PayTMIntegration.LinkGenerationInput info);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GeneratePhonePeLink?vtype={vtype}&customer_id={customer_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GeneratePhonePeLink(PhonePeIntegration.LinkGenerationInput info, AbMenuMaster vtype, string customer_id);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "PayTMLinkGenerationCallback", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject PayTMLinkGenerationCallback(PayTMIntegration.create_link_callback_response response);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPayTMStastics", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPayTMStastics();

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDORequest?deal_id={deal_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDORequest(Integration.BajajFinanceIntegration.IntegrationSetup setup, string deal_id);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDMIFinanceDORequest?do_no={do_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDMIFinanceDORequest(Integration.DMIFinanceIntegration.IntegrationSetup setup, string do_no);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSPRegistration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPRegistration();

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GSPIntegration?action={action}&invoice_type={invoice_type}&otp={otp}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSPIntegration(GSPAction action, int invoice_type, string json, string otp);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDayBookForTally?from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDayBookForTally(string from_date, string to_date);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTallyVoucherType?tally_default_vtype={tally_default_vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTallyVoucherType(string tally_default_vtype);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveTallyVoucherType", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveTallyVoucherType(string jsondata);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTallyImportLog?vtypes={vtypes}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTallyImportLog(string vtypes);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateOrderStatusFromLANRERIA", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateOrderStatusFromLANRERIA(List<AbOrderStatus> status_list);

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemFromEasyCom", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemFromEasyCom();

        // src/ABDataService.PaytmAndTally.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UploadAmazonExcel", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UploadAmazonExcel(ABUploadAmazonExcelInfo info);

        // src/ABDataService.ChartOfAccounts.cs
        [OperationContract]
        [WebGet(UriTemplate = "ConfigureCommonCOA", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ConfigureCommonCOA();

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Country?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_Country(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ItemSpecificationTemplate?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ItemSpecificationTemplate(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_FreeItemTemplate?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_FreeItemTemplate(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_SuggestedItemTemplate?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_SuggestedItemTemplate(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_UserRole?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_UserRole(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ItemGroupWithImage?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ItemGroupWithImage(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ItemWithImage?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ItemWithImage(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_NonFinishItem?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_NonFinishItem(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Location?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_Location(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_LedgerFixAsset?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_LedgerFixAsset(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_State?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_State(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_TaxCode?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_TaxCode(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Vendor?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_Vendor(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_VendorWithoutSubParty?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_VendorWithoutSubParty(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_WarehouseAll?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_WarehouseAll(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_MappingCode?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_MappingCode(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_POS_Customer?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_POS_Customer(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_POS_Counter?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_POS_Counter(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_TenderType?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_TenderType(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_TenderCreditType?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_TenderCreditType(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_TDSSection?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_TDSSection(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Company?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_Company(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_ChildCompany?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_ChildCompany(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_RootMap?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_RootMap(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Manufacturer?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_Manufacturer(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Investment?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_Investment(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_EmailTemplate?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_EmailTemplate(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_WhatsAppTemplate?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_WhatsAppTemplate(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_TargetTemplate?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_TargetTemplate(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_CustomReport?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_CustomReport(string new_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_User?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_User(string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_Customer?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_Customer(string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_ItemSpecificationTemplate?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_ItemSpecificationTemplate(string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_Vendor?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_Vendor(string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_LeaveApplication?branch_id={branch_id}&from_date={from_date}&to_date={to_date}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_LeaveApplication(string branch_id, string from_date, string to_date, string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_Timesheet?branch_id={branch_id}&from_date={from_date}&to_date={to_date}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_Timesheet(string branch_id, string from_date, string to_date, string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_ExpenseClaim?branch_id={branch_id}&from_date={from_date}&to_date={to_date}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_ExpenseClaim(string branch_id, string from_date, string to_date, string master_id);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_EmployeeLateInRule?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_EmployeeLateInRule(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_EmployeeEarlyOutRule?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_EmployeeEarlyOutRule(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_Port?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_Port(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_PickPack?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_PickPack(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_Location?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_Location(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_OpeningBillsOutstandingCustomer?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_OpeningBillsOutstandingCustomer(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_OpeningBillsOutstandingSupplier?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_OpeningBillsOutstandingSupplier(string id, string remark);

        // src/ABDataService.MasterShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_JobcardServiceItem?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_JobcardServiceItem(string id, string remark);

        // src/ABDataService.TargetAllocation.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveTargetAllocation", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveTargetAllocation(AbITargetAllocation info);

        // src/ABDataService.BulkDocument.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GenerateBulkDocument?PendingType={PendingType}&for_date={for_date}&posting_warehouse_id={posting_warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GenerateBulkDocument(AbMenuMaster PendingType, string for_date, string posting_warehouse_id, List<string> lstVID);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDocumentPendingForClose?linkage_option={linkage_option}&from_date={from_date}&to_date={to_date}&location_ids={location_ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDocumentPendingForClose(LinkageOption linkage_option, string from_date, string to_date, string location_ids);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateForceCloseQty?linkage_option={linkage_option}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateForceCloseQty(LinkageOption linkage_option, List<ABLinkageForceCloseInfo> lstDetail);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateDiscountOnBills", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateDiscountOnBills(List<AbUpdateDiscountOnBill> lstInfo);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Estimate?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Estimate(string id);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Estimate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Estimate(bool is_new_mode, AbEstimate estimate);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Order?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Order(AbMenuMaster vtype, string id);

        // src/ABDataService.DocumentClosing.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSalesmanIDForUser", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSalesmanIDForUser();

        // src/ABDataService.MasterBulkUpdate.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBulkUpdateData?master_type={master_type}&ids={ids}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBulkUpdateData(AbMenuMaster master_type, string ids);

        // src/ABDataService.MasterBulkUpdate.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "MasterBulkUpdate?master_type={master_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject MasterBulkUpdate(AbMenuMaster master_type, List<AbBulkUpdate> lstDetail);

        // src/ABDataService.MasterBulkUpdate.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetDueDate?payment_term_id={payment_term_id}&vdate={vdate}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetDueDate(string payment_term_id, string vdate);

        // src/ABDataService.MasterBulkUpdate.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetGSTAdjustmentBalance?month={month}&year={year}&vid={vid}&vdate={vdate}&gstn_no={gstn_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetGSTAdjustmentBalance(int month, int year, string vid, string vdate, string gstn_no);

        // src/ABDataService.MIFormat.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSalesMIFormat?FromDate={FromDate}&ToDate={ToDate}&EnterpriseID={EnterpriseID}&APIKey={APIKey}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSalesMIFormat(string FromDate, string ToDate, string EnterpriseID, string APIKey);

        // src/ABDataService.MIFormat.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetStockMIFormat?FromDate={FromDate}&AsOn={AsOn}&EnterpriseID={EnterpriseID}&APIKey={APIKey}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetStockMIFormat(string FromDate, string AsOn, string EnterpriseID, string APIKey);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_ManageLead", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ManageLead(ABCRMManageFilter filter);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_ShortList_Lead?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ShortList_Lead(string new_id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_SaveUpdate_Task?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_SaveUpdate_Task(bool is_new_mode, ABCRMTask info);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Display_Task?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Display_Task(string id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Delete_Task?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Delete_Task(string id, string remark);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_ManageTask", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ManageTask(ABCRMManageFilter filter);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_GetTaskActionForID?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_GetTaskActionForID(string id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_SaveUpdate_Appointment?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_SaveUpdate_Appointment(bool is_new_mode, ABCRMTask info);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Display_Appointment?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Display_Appointment(string id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Delete_Appointment?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Delete_Appointment(string id, string remark);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_ManageAppointment", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ManageAppointment(ABCRMManageFilter filter);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_SaveUpdate_CustomerCareTicket?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_SaveUpdate_CustomerCareTicket(bool is_new_mode, ABCRMCustomerCareTicket info);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Display_CustomerCareTicket?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Display_CustomerCareTicket(string id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Delete_CustomerCareTicket?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Delete_CustomerCareTicket(string id, string remark);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_AddCustomerCareTicket_Action", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_AddCustomerCareTicket_Action(AbCRM_CustomerCareTicketAction info);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_ManageCustomerCareTicket", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ManageCustomerCareTicket(ABCRMManageFilter filter);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_ManageCustomerCareTicketForCustomer?customer_id={customer_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ManageCustomerCareTicketForCustomer(string customer_id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_GetCustomerCareTicketActionForID?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_GetCustomerCareTicketActionForID(string id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_GetCustomerCareTicketForCustomer?customer_id={customer_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_GetCustomerCareTicketForCustomer(string customer_id);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_Add_Communication", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Add_Communication(AbCRM_Communication info);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_IVR_ClickToCall?from_phone_no={from_phone_no}&to_phone_no={to_phone_no}&callback_url={callback_url}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_IVR_ClickToCall(string from_phone_no, string to_phone_no, string callback_url);

        // src/ABDataService.ABCRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_GetCommunicationForID?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_GetCommunicationForID(string id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Display_Contact?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Display_Contact(string id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Delete_Contact?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Delete_Contact(string id, string remark);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Refresh_Contact", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Refresh_Contact();

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_SaveUpdate_Contact?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_SaveUpdate_Contact(bool is_new_mode, AbCRM_Contact master);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_List_Contact?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_List_Contact(string master_id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_ShortList_Contact_NotInInternalTeam?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ShortList_Contact_NotInInternalTeam(string new_id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_ManageContact", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_ManageContact(ABCRMManageFilter filter);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Display_ProspectCustomer?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Display_ProspectCustomer(string id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_SaveUpdate_ProspectCustomer?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_SaveUpdate_ProspectCustomer(bool is_new_mode, ABCRM_ProspectCustomer info);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Delete_ProspectCustomer?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Delete_ProspectCustomer(string id, string remark);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_List_ProspectCustomer?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_List_ProspectCustomer(string master_id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ABCRM_SaveUpdate_Lead?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_SaveUpdate_Lead(bool is_new_mode, ABCRMLead info);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Display_Lead?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Display_Lead(string id);

        // src/ABDataService.CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "ABCRM_Delete_Lead?id={id}&remark={remark}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ABCRM_Delete_Lead(string id, string remark);

        // src/ABDataService.Cashfree.cs
        [OperationContract]
        [WebGet(UriTemplate = "CashFree_GetBalance", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CashFree_GetBalance();

        // src/ABDataService.Cashfree.cs
        [OperationContract]
        [WebGet(UriTemplate = "CashFree_SelfWithdrawl?withdrawalId={withdrawalId}&amount={amount}&remarks={remarks}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CashFree_SelfWithdrawl(string withdrawalId, double amount, string remarks);

        // src/ABDataService.Cashfree.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CashFree_AddBeneficiery", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CashFree_AddBeneficiery(Integration.CashFree.AddBeneficieryInfo info);

        // src/ABDataService.Cashfree.cs
        [OperationContract]
        [WebGet(UriTemplate = "CashFree_GetBeneficieryID?bankAccount={bankAccount}&ifsc={ifsc}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CashFree_GetBeneficieryID(string bankAccount, string ifsc);

        // src/ABDataService.Cashfree.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CashFree_Transfer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CashFree_Transfer(Integration.CashFree.TransferInfo info);

        // src/ABDataService.Customer_Complaint.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_CustomerComplaint?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_CustomerComplaint(string id);

        // src/ABDataService.Customer_Complaint.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCustomerComplaintNumber", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCustomerComplaintNumber();

        // src/ABDataService.Customer_Complaint.cs
        [OperationContract]
        [WebGet(UriTemplate = "CustomerComplaint_Register?customer_id={customer_id}&order_id={order_id}&status={status}&from_date={from_date}&to_date={to_date}&category_id={category_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CustomerComplaint_Register(string customer_id, string order_id, string status, string from_date, string to_date, string category_id);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExpressGST_FromFentemexServer?api_type={api_type}&info={info}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        IntegrationRetObject ExpressGST_FromFentemexServer(string api_type, Integration.ExpressGSTIntegration.IntegrationSetup setup, string info);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_GetOTPForSignup?mobile_no={mobile_no}&email={email}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_GetOTPForSignup(string mobile_no, string email);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_Login", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_Login();

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExpressGST_Signup?otp={otp}&otp_verification_id={otp_verification_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_Signup(Integration.ExpressGSTIntegration.IntegrationSetup info, string otp, string otp_verification_id);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_GetCaptcha", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_GetCaptcha();

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_GetCompanyID?gstn_user_name={gstn_user_name}&gstn_password={gstn_password}&gpc_id={gpc_id}&captcha_text={captcha_text}&login_token={login_token}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_GetCompanyID(string gstn_user_name, string gstn_password, string gpc_id, string captcha_text, string login_token);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_GetGSTInfo?pan={pan}&company_gst_number={company_gst_number}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_GetGSTInfo(string pan, string company_gst_number);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_UploadGSTR1?GSTN={GSTN}&year={year}&month={month}&use_iff={use_iff}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_UploadGSTR1(string GSTN, int year, int month, bool use_iff);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressGST_UploadGSTR2?GSTN={GSTN}&year={year}&month={month}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressGST_UploadGSTR2(string GSTN, int year, int month);

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetExpressGSTCompanyMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetExpressGSTCompanyMapping();

        // src/ABDataService.ExpressGST.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayVinculumWarehouseMapping", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayVinculumWarehouseMapping();

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressTDS_GetOTPForSignup?mobile_no={mobile_no}&email={email}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressTDS_GetOTPForSignup(string mobile_no, string email);

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveExpressTDSConfig", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveExpressTDSConfig(Integration.ExpressTDSIntegration.IntegrationSetup info);

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ExpressTDS_Signup?otp={otp}&otp_verification_id={otp_verification_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressTDS_Signup(Integration.ExpressTDSIntegration.IntegrationSetup info, string otp, string otp_verification_id);

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressTDS_GetTDSReturnDetail", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressTDS_GetTDSReturnDetail();

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressTDS_GetTDSPaymentDetail", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressTDS_GetTDSPaymentDetail();

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressTDS_AddTransaction?from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressTDS_AddTransaction(string from_date, string to_date);

        // src/ABDataService.ExpressTDS.cs
        [OperationContract]
        [WebGet(UriTemplate = "ExpressTDS_Login", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ExpressTDS_Login();

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemUnit?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ItemUnit(string id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemAttribute?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ItemAttribute(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemAttribute?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ItemAttribute(string id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemMasterAttribute?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ItemMasterAttribute(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemMasterAttribute?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ItemMasterAttribute(string id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SubItemMasterAttribute?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SubItemMasterAttribute(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SubItemMasterAttribute?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_SubItemMasterAttribute(string id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemCategory?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ItemCategory(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemCategory?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ItemCategory(string id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSerialNoItemBased?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSerialNoItemBased(string item_id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateStockBalanceFromLANRERIA", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateStockBalanceFromLANRERIA(string dt_json);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Transporter?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Transporter(string id);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Transporter?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Transporter(bool is_new_mode, AbITransporter transporter);

        // src/ABDataService.Masters.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_TaxCode?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_TaxCode(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Ledger?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Ledger(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLedgerGroupInfo?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLedgerGroupInfo(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLedgerInfo?ledger_id={ledger_id}&location_id={location_id}&voucher_id={voucher_id}&voucher_date={voucher_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLedgerInfo(string ledger_id, string location_id, string voucher_id, string voucher_date);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Ledger?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Ledger(bool is_new_mode, AbILedgerInformation ledger_information);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_LedgerAttribute?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_LedgerAttribute(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_LedgerAttribute?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_LedgerAttribute(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PaymentTerms?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PaymentTerms(bool is_new_mode, AbIPaymentTerms payment_terms);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PaymentTerms?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PaymentTerms(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PaymentStage?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PaymentStage(bool is_new_mode, AbIPaymentStage info);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PaymentStage?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PaymentStage(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ProgressMilestonePayment?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ProgressMilestonePayment(bool is_new_mode, AbIProgressMilestonePayment info);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ProgressMilestonePayment?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ProgressMilestonePayment(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PaymentReceiptVoucher?vtype={vtype}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PaymentReceiptVoucher(AbMenuMaster vtype, string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PaymentReceiptVoucher?vtype={vtype}&is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PaymentReceiptVoucher(AbMenuMaster vtype, bool is_new_mode, AbIPaymentVoucher info);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveRecoAdditionalVoucher", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveRecoAdditionalVoucher(ABBankStatementVoucherInfo info);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveRecoAdditionalVoucherMulti", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveRecoAdditionalVoucherMulti(List<ABBankStatementVoucherInfo> lstInfo);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_MarketPlacePayment?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_MarketPlacePayment(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_MarketPlacePayment?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_MarketPlacePayment(bool is_new_mode, AbIMarketPlacePayment info);

        // src/ABDataService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_TransferJournalVoucher?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_TransferJournalVoucher(string id);

        // src/ABDataService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_TransferJournalVoucher?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_TransferJournalVoucher(bool is_new_mode, AbITransferJournalVoucher transfer_journal_voucher);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayAdhoc?party_id={party_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayAdhoc(string party_id);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingPDC?location_id={location_id}&vid={vid}&vdate={vdate}&payment_type={payment_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingPDC(string location_id, string vid, string vdate, AbPaymentVoucherType payment_type);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GSTNAllowedForEInvoice?user_gstin={user_gstin}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GSTNAllowedForEInvoice(string user_gstin);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ShowFinancialPosting?VType={VType}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShowFinancialPosting(AbMenuMaster VType, string jsondata);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteBankStatement?bank_id={bank_id}&branch_id={branch_id}&from_date={from_date}&to_date={to_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteBankStatement(string bank_id, string branch_id, string from_date, string to_date);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Currency?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Currency(string id);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "SaveUpdate_Currency?is_new_mode={is_new_mode}&code={code}&decimal_digit={decimal_digit}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Currency(bool is_new_mode, string code, int decimal_digit);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayCurrencyConversionRate?master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayCurrencyConversionRate(string master_id);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLatestCurrencyConversionRate?effective_from={effective_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLatestCurrencyConversionRate(string effective_from);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCurrencyConversionRate?currency_code={currency_code}&effective_from={effective_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCurrencyConversionRate(string currency_code, string effective_from);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CurrencyConversionRate?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_CurrencyConversionRate(bool is_new_mode, AbCurrencyConversionRate rate_master);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ExpenseHeadMaster?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ExpenseHeadMaster(string id);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ExpenseHeadMaster?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ExpenseHeadMaster(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_BankRef?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_BankRef(string id);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_BankRef?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_BankRef(bool is_new_mode, AbISingleLineMaster master);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ExpenseJournalVoucher?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ExpenseJournalVoucher(string id);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ExpenseJournalVoucher?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ExpenseJournalVoucher(bool is_new_mode, AbIExpenseJournalVoucher expense_journal_voucher);

        // src/ABDataService.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_GSTClassification?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_GSTClassification(bool is_new_mode, AbIGSTClassification info);

        // src/ABDataService_AdhocAdjustment.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "AdhocConvertToShortExcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject AdhocConvertToShortExcess(ABAdhocAdjustment info);

        // src/ABDataService_AdhocAdjustment.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveAdhocAdjustment", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAdhocAdjustment(ABAdhocAdjustment info);

        // src/ABDataService_AssetTransfer.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_AssetTransfer?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_AssetTransfer(string id);

        // src/ABDataService_AssetTransfer.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_AssetTransfer?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_AssetTransfer(bool is_new_mode, AbIAssetTransfer asset_transfer);

        // src/ABDataService_BankReconciliation.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveBankReconciliation", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveBankReconciliation(List<ABBankReconciliation> bank_reconciliation_list);

        // src/ABDataService_BankReconciliation.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveBankReconciliationByStatement", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveBankReconciliationByStatement(List<ABBankReconciliationByStatement> bank_reconciliation_list);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "LeadToEstimate?lead_id={lead_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject LeadToEstimate(String lead_id);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "RecallLead?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject RecallLead(String id);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateLeadOwner?vid={vid}&owner_id={owner_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateLeadOwner(String vid, String owner_id);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveCollaborators?vtype={vtype}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveCollaborators(AbMenuMaster vtype, String vid, List<string> detail);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLeadToRecall", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLeadToRecall();

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetCollaborators?vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCollaborators(String vid);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ComplaintCategory?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ComplaintCategory(Boolean is_new_mode, ABIComplaintCategory master);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ComplaintCategory?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ComplaintCategory(String id);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ComplaintMaster?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ComplaintMaster(Boolean is_new_mode, ABIComplaintMaster master);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ComplaintMaster?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ComplaintMaster(String id);

        // src/ABDataService_CRM.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_CustomerComplaint?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_CustomerComplaint(Boolean is_new_mode, ABCustomerComplaint data);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveOpeningBillsOutstanding?is_new_mode={is_new_mode}&master_id={master_id}&voucher_type={voucher_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveOpeningBillsOutstanding(bool is_new_mode, string master_id, AbMenuMaster voucher_type, List<AbIOpeningBillsOutstanding> lstBills);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "List_OpeningBillsOutstanding?voucher_type={voucher_type}&master_id={master_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject List_OpeningBillsOutstanding(AbMenuMaster voucher_type, string master_id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveOpeningFinancial", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveOpeningFinancial(List<AbIOpeningFinancial> lstInfo);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteOpeningFinancial?location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteOpeningFinancial(string location_id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeleteBudgetAllocation?location_id={location_id}&for_year={for_year}&project_id={project_id}&site_id={site_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeleteBudgetAllocation(string location_id, int for_year, string project_id, string site_id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveBudgetAllocation", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveBudgetAllocation(AbIBudgetAllocation info);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetListForUnadjust?party_id={party_id}&bill_payment={bill_payment}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetListForUnadjust(string party_id, AbUnadjustBillPayment bill_payment);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SavePaymentDunes?location_id={location_id}&bank_id={bank_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SavePaymentDunes(string location_id, string bank_id, List<AbPaymentDunes> lstPaymentDunes);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPaymentsPendingForInitiation?bank_id={bank_id}&payment_status={payment_status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPaymentsPendingForInitiation(string bank_id, AbPaymentStatus payment_status);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_GSTAdjustmentVoucher?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_GSTAdjustmentVoucher(bool is_new_mode, AbIGSTAdjustmentVoucher adjustment_voucher);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_GSTAdjustmentVoucher?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_GSTAdjustmentVoucher(string id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PDC?id={id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PDC(string id, AbMenuMaster vtype);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PDC?is_new_mode={is_new_mode}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PDC(bool is_new_mode, AbMenuMaster vtype, AbIPDC pdc);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetIFSCDetail?ifsc_code={ifsc_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetIFSCDetail(string ifsc_code);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBillOutstanding?voucher_type={voucher_type}&party_id={party_id}&cur_code={cur_code}&vdate={vdate}&vid={vid}&location_id={location_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBillOutstanding(AbMenuMaster voucher_type, string party_id, string cur_code, string vdate, string vid, string location_id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Update_PaymentStatus", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Update_PaymentStatus(List<AbPaymentStatusUpdateInfo> lstInfo);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPaymentDunes?as_on={as_on}&party_ids={party_ids}&branch_id={branch_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPaymentDunes(string as_on, string party_ids, string branch_id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Investment?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Investment(string id);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Investment?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Investment(bool is_new_mode, AbIInvestmentMaster master);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "UndoAdhoc?party_id={party_id}&for_date={for_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UndoAdhoc(string party_id, string for_date);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ChequeReturn?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ChequeReturn(bool is_new_mode, AbChequeReturnInfo info);

        // src/ABDataService_Finance.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ChequeReturn?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ChequeReturn(string id);

        // src/ABDataService_GetBarcodeVoucherDetailListNew.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetVoucherDetailListNew?barcode_type={barcode_type}&voucher_type={voucher_type}&voucher_ids={voucher_ids}&location_id={location_id}&warehouse_id={warehouse_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetVoucherDetailListNew(AbBarcodeTypeNew barcode_type, AbBarcodeVoucherType voucher_type, string voucher_ids, string location_id, string warehouse_id);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Delete_DailyAttedence", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_DailyAttedence(List<AbDailyAttendence> lst_attendence);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Display_DailyAttedence", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_DailyAttedence(ABHRPayFilter filter);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "Display_MonthlyAttendanceProcess", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_MonthlyAttendanceProcess(ABHRPayFilter filter);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DailyAttendence?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DailyAttendence(bool is_new_mode, List<AbDailyAttendence> lst_attendence);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_DailyAttendenceIntegration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_DailyAttendenceIntegration(List<AbDailyAttendenceIntegration> lst_attendence);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateAttendenceTime?emp_id={emp_id}&for_date={for_date}&time={time}&longitude={longitude}&latitude={latitude}&location={location}&in_out={in_out}&system_id={system_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateAttendenceTime(string emp_id, string for_date, string time, string longitude, string latitude, string location, int in_out, string system_id);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetExpenseClaim?pending_clear={pending_clear}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetExpenseClaim(int pending_clear);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdateAttendanceInfo", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateAttendanceInfo(AbUpdateAttendanceInfo info);

        // src/ABDataService_HRPayrollDaily.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_LeaveMaster?new_id={new_id}&emp_id={emp_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_LeaveMaster(string new_id, string emp_id);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_POSAlterationDelivery?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_POSAlterationDelivery(bool is_new_mode, AbIPOSAlterationDelivery delivery);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "POSCheckDayStartCloseStatus?counter_id={counter_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject POSCheckDayStartCloseStatus(string counter_id);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSInvPendingForDispatch?fromDate={fromDate}&toDate={toDate}&counter_id={counter_id}&is_summary={is_summary}&pending_option={pending_option}&search_option={search_option}&search_value={search_value}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPOSInvPendingForDispatch(string fromDate, string toDate, string counter_id, bool is_summary, AbPOSInvPendingOption pending_option, AbPOSInvSearchOption search_option, string search_value);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSInvPendingForCourier", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPOSInvPendingForCourier();

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdatePOSDispatch", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdatePOSDispatch(List<AbDispatchQty> lstVID);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "UpdatePOSInvoicePackingDetail", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdatePOSInvoicePackingDetail(List<AbPOSInvForDispatchBatchDetail> lstInfo);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "ResendWhatsAppForBatch?for_date={for_date}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ResendWhatsAppForBatch(string for_date);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ConvertBulkPOSOrderToInvoice", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ConvertBulkPOSOrderToInvoice(List<string> lstOrder);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSCustomerOpening?counter_id={counter_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPOSCustomerOpening(string counter_id);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSCreditNote?pos_party_id={pos_party_id}&tender_id={tender_id}&as_on={as_on}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPOSCreditNote(string pos_party_id, string tender_id, string as_on, string vid);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPOSOrderAdvance?pos_party_id={pos_party_id}&tender_id={tender_id}&as_on={as_on}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPOSOrderAdvance(string pos_party_id, string tender_id, string as_on, string vid);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SavePOSCustomerOpening", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SavePOSCustomerOpening(AbIOpeningPOSCustomer info);

        // src/ABDataService_MakeOrderService.cs
        [OperationContract]
        [WebGet(UriTemplate = "DeletePOSCustomerOpening?counter_id={counter_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DeletePOSCustomerOpening(string counter_id);

        // src/ABDataService_OpeningBillsOutstanding.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_OpeningBillsOutstanding?voucher_type={voucher_type}&id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_OpeningBillsOutstanding(AbMenuMaster voucher_type, string id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ApplyPromotion", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ApplyPromotion(ABPromotionInput input);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetPendingTenderSettlement?tender_id={tender_id}&vdate={vdate}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetPendingTenderSettlement(string tender_id, string vdate);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "LoyalityPoints_GetOTPForReedem?mobile_no={mobile_no}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject LoyalityPoints_GetOTPForReedem(string mobile_no);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_POSOrder?new_id={new_id}&party_id={party_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_POSOrder(string new_id, string party_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_WorkProject?new_id={new_id}&party_id={party_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_WorkProject(string new_id, string party_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_POSAlterationOrder?new_id={new_id}&party_id={party_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_POSAlterationOrder(string new_id, string party_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_POSAlterationDelivery?new_id={new_id}&party_id={party_id}&vid={vid}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_POSAlterationDelivery(string new_id, string party_id, string vid);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_POSCustomerPendingForPayment?voucher_id={voucher_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShortList_POSCustomerPendingForPayment(string voucher_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemInfoByCode?code={code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemInfoByCode(string code);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "DisplayItemPrice?item_id={item_id}&sub_item_id={sub_item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject DisplayItemPrice(string item_id, string sub_item_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLatestPriceList", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLatestPriceList();

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLineLevelBarcode?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLineLevelBarcode(string item_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBatchBarcode?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBatchBarcode(string item_id);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemGroupInfo?search_value={search_value}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemGroupInfo(string search_value);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetReturnBarcodeInfo", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetReturnBarcodeInfo(AbReturnBarcodeInput info);

        // src/ABDataService_PosExtn.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetBarcodePrintData", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBarcodePrintData(AbGetBarcodePrintDataInput info);

        // src/ABDataService_Reports.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetDataForMagenta", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject GetDataForMagenta(AbMagentaDataInfo info);

        // src/ABDataService_ShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_SMSTemplate?new_id={new_id}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ShortList_SMSTemplate(string new_id, AbMenuMaster vtype);

        // src/ABDataService_ShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_GSTIN", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ShortList_GSTIN();

        // src/ABDataService_ShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_User?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ShortList_User(string new_id);

        // src/ABDataService_ShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_UserEnterpriseLevel?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ShortList_UserEnterpriseLevel(string new_id);

        // src/ABDataService_ShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_Customer?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ShortList_Customer(string new_id);

        // src/ABDataService_ShortLists.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShortList_CustomerWithoutSubParty?new_id={new_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABGeneral.ABServiceRetObject ShortList_CustomerWithoutSubParty(string new_id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_ItemGroup?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_ItemGroup(string id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemGroup?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ItemGroup(bool is_new_mode, ABItemGroup item_group);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_SubItem?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_SubItem(string id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SubItem?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SubItem(bool is_new_mode, ABSubItem sub_item);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_SubItemFromLANRERIA", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_SubItemFromLANRERIA(List<string> sub_item_list);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Brand?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Brand(string id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Brand?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Brand(bool is_new_mode, ABBrand info);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_PickPack?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_PickPack(string id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_PickPack?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_PickPack(bool is_new_mode, ABPickPack info);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_Item?item_id={item_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_Item(string item_id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_Item?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_Item(bool is_new_mode, AbIItemMaster item_information);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveUpdate_ItemFromLANRERIA?is_new_mode={is_new_mode}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveUpdate_ItemFromLANRERIA(bool is_new_mode, AbIItemMaster item_information);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemForSalt?search_value={search_value}&search_option={search_option}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemForSalt(string search_value, AbItemSaltSearchOption search_option);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemInfo?item_id={item_id}&gst_type={gst_type}&location_id={location_id}&party_id={party_id}&warehouse_id={warehouse_id}&voucher_id={voucher_id}&voucher_date={voucher_date}&vtype={vtype}&process_id={process_id}&pos_party_id={pos_party_id}&is_return={is_return}&to_location_id={to_location_id}&rate_category_id={rate_category_id}&calling_from={calling_from}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemInfo(string item_id, int gst_type, string location_id, string party_id, string warehouse_id, string voucher_id, string voucher_date, AbMenuMaster vtype, string process_id, string pos_party_id, int is_return, string to_location_id, string rate_category_id, AbGetItemInfoCallingFrom calling_from);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSubItemInfo?item_id={item_id}&subitem_id={subitem_id}&gst_type={gst_type}&party_id={party_id}&voucher_id={voucher_id}&voucher_date={voucher_date}&vtype={vtype}&pos_party_id={pos_party_id}&is_return={is_return}&rate_category_id={rate_category_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSubItemInfo(string item_id, string subitem_id, int gst_type, string party_id, string voucher_id, string voucher_date, AbMenuMaster vtype, string pos_party_id, int is_return, string rate_category_id);

        // src/ABDataService.API.svc.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetItemInfoJobber?item_id={item_id}&location_id={location_id}&party_id={party_id}&warehouse_id={warehouse_id}&voucher_id={voucher_id}&voucher_date={voucher_date}&vtype={vtype}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetItemInfoJobber(string item_id, string location_id, string party_id, string warehouse_id, string voucher_id, string voucher_date, AbMenuMaster vtype);
    }
}
