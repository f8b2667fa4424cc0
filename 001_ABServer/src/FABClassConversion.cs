/*
 * Builds a new, unsaved document of one voucher type from an existing one, for example a proforma
 * invoice from a sales order or a receipt from an interbranch issue. Most conversion methods give
 * the new document a fresh GUID id and the current time as its date, copy header fields from the
 * source, and take separate copies of nested objects by serializing them to JSON and back. They
 * then pass the source's item lines to GetDetail. GetDetail clones those lines, links each one
 * back to its source line, and refreshes item data through FABDataService.GetItemInfo using the
 * new document's GST type, location, party and warehouse. Those header fields must therefore be
 * set before GetDetail is called. The finished document is serialized into JsonDataTable and the
 * result object is passed to AbGeneralFunction.ReturnOK.
 */
using ABGeneral;
using System;
using System.Collections.Generic;

namespace ABServer
{
    /// <summary>
    /// Static holder with no fields, so nothing is shared between calls. Every input comes through
    /// parameters, and every method creates its own output document and result object.
    /// </summary>
    internal static class FABClassConversion
    {
        #region Order            

        /// <summary>
        /// Turns a POS order into a POS invoice. Counter, POS party and party are copied alongside
        /// the usual header fields. No invoice type is set, and no due date or payment term is
        /// handled. The invoice's gst_type is never assigned from the order, so GetDetail receives
        /// whatever value a newly constructed AbIPOSInvoice starts with.
        /// </summary>
        internal static ABServiceRetObject GetPOSInvoiceFromPOSOrder(APIExtendedData apiData, AbIPOSOrder order, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            // The result starts as a failure carrying "Error". The method has no early return, so
            // unless something throws, this object always reaches ReturnOK with the serialized
            // invoice attached.
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIPOSInvoice inv = new AbIPOSInvoice();

            // A new GUID ensures the generated invoice never shares an id with the order it came
            // from. The order's id survives only in each line's parent link.
            inv.id = Guid.NewGuid().ToString();
            // The voucher date is the server's local current time (DateTime.Now) formatted by
            // ToDateTimeString, not the order's date. The same value is later passed to GetDetail
            // as the date for item lookups.
            inv.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            inv.counter.SetValue(order.counter);
            inv.location.SetValue(order.location);
            inv.category.SetValue(order.category);
            inv.pos_party.SetValue(order.pos_party);
            inv.party.SetValue(order.party);            
            inv.currency_code = order.currency_code;
            inv.coupon = order.coupon;
            inv.conversion_rate = order.conversion_rate;
            inv.billing_address = order.billing_address;
            // Serializing and then deserializing produces a separate object graph, so later edits
            // to the invoice's billing charges leave the order's object untouched. The `as` cast
            // yields null if the deserialized object is not an AbIDocumentBillingCharges.
            inv.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(order.document_billing_charges)) as AbIDocumentBillingCharges;
            inv.ref_date = order.ref_date;
            inv.ref_no = order.ref_no;
            inv.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(order.logistic)) as AbILogistic;
            inv.salesman.SetValue(order.salesman);            
            inv.shipping_address = order.shipping_address;            
            inv.tax_style = order.tax_style;
            // The user-defined field list is copied the same way, so adding to or removing from
            // the invoice's list does not change the order's list.
            inv.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(order.udf_list)) as List<string>;            
            // The order's id, voucher number, date and reference fields become the parent link on
            // every new line. GetHashCode turns the invoice's gst_type into the int that GetDetail
            // expects. An empty warehouse id means item information is looked up without a
            // warehouse.
            inv.item_detail = GetDetail(apiData, order.item_detail, current_vtype, parent_vtype, order.id, order.voucher_number.vno, order.vdate, order.ref_no, order.ref_date, inv.gst_type.GetHashCode(), inv.location.id, inv.party.id, "", inv.vdate);

            // Serialization happens last so that JsonDataTable includes the lines GetDetail
            // produced.
            returnObject.JsonDataTable = ABConvert.ClassToJson(inv);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        /// <summary>
        /// Turns a sales order into a proforma invoice. Party details, addresses, charges,
        /// logistics, GST type and payment term are copied. A due date is computed only when the
        /// order carries a usable payment term.
        /// </summary>
        internal static ABServiceRetObject GetInvoiceFromOrder(APIExtendedData apiData, AbOrder order, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIInvoice inv = new AbIInvoice();

            inv.id = Guid.NewGuid().ToString();            
            // Every invoice built here is marked as proforma, whatever the order's own settings
            // are.
            inv.type = AbInvoiceType.Proforma;
            inv.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            inv.location.SetValue(order.location);
            inv.category.SetValue(order.category);
            inv.party.SetValue(order.party);
            inv.party_contact_person = order.party_contact_person;
            inv.party_email = order.party_email;
            inv.party_gst_no = order.party_gst_no;
            inv.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(order.party_rate_info)) as AbIPartyRateInfo;
            inv.party_state_id = order.party_state_id;
            inv.currency_code = order.currency_code;
            inv.conversion_rate = order.conversion_rate;
            inv.agent.SetValue(order.agent);
            inv.billing_address = order.billing_address;
            inv.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(order.document_billing_charges)) as AbIDocumentBillingCharges;
            inv.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(order.document_extin)) as AbIDocumentExtin;
            inv.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(order.logistic)) as AbILogistic;
            inv.gst_type = order.gst_type;
            inv.location_state_id = order.location_state_id;
            inv.payment_term.SetValue(order.payment_term);

            // The due date is looked up only when the payment term id converts to a GUID other
            // than Guid.Empty. For an order with no payment term, the lookup is skipped and
            // due_date keeps whatever a new AbIInvoice holds.
            if (ABConvert.ToGuid(inv.payment_term.id) != Guid.Empty)
            {
                // The due date is calculated from the invoice's vdate, which is the current time,
                // not the order date. The result object is replaced here by the data service's
                // result. Its code and messages therefore come from that call, while its
                // JsonDataTable is overwritten further down.
                returnObject = FABDataService.GetDueDate(apiData, inv.payment_term.id, inv.vdate);
                if (returnObject.ReturnCode == APIReturnCode.OK)
                {
                    // IDValue carries the calculated date. When the return code is not OK,
                    // due_date is left as it was.
                    inv.due_date = returnObject.IDValue;
                }
            }

            inv.ref_date = order.ref_date;
            inv.ref_no = order.ref_no;
            inv.salesman.SetValue(order.salesman);
            inv.shipping_address = order.shipping_address;
            inv.shipping_address_master.SetValue(order.shipping_address_master);
            inv.tax_style = order.tax_style;
            inv.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(order.udf_list)) as List<string>;
            // Here gst_type is passed directly rather than through GetHashCode. The warehouse
            // argument is empty, so item lookups ignore warehouse.
            inv.item_detail = GetDetail(apiData, order.item_detail, current_vtype, parent_vtype, order.id, order.voucher_number.vno, order.vdate, order.ref_no, order.ref_date, inv.gst_type, inv.location.id, inv.party.id, "", inv.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(inv);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        /// <summary>
        /// Clones the source lines for a new document and returns a new list. It resets each line's
        /// id, links each line to the source document and source line, and refreshes item
        /// information for the target voucher type. The source list itself is never modified. The
        /// caller's GST type, location, party, warehouse and date are used only as context for the
        /// item lookup.
        /// </summary>
        internal static List<AbItemDetail> GetDetail(APIExtendedData apiData, List<AbItemDetail> parent_item_detail, AbMenuMaster current_vtype, AbMenuMaster parent_vtype, string parent_vid, string parent_vno, string parent_vdate, string parent_ref_no, string parent_ref_date, int gst_type, string location_id, string party_id, string warehouse_id, string voucher_date)
        {
            // The document setup for the target voucher type is fetched once, before the loop. Its
            // rate_preference decides below whether each line's rates are refreshed.
            AbIDocumentGeneralConfiguration document_setup = ServerStatic.GetDocumentSetup(apiData, current_vtype);            
            // The lines are deep-copied through JSON so that rewriting ids and links cannot touch
            // the source document's lines. An empty source list yields an empty result, and no
            // item lookups are made.
            List<AbItemDetail> retval = ABConvert.JsonToClass(typeof(List<AbItemDetail>), ABConvert.ClassToJson(parent_item_detail)) as List<AbItemDetail>;

            foreach (AbItemDetail row in retval)
            {
                // The source line's id is captured before it is overwritten, because it becomes
                // parent.detail_id and is the only link back to the exact line this row came from.
                string detail_id = row.id;
                row.id = Guid.NewGuid().ToString();
                // A fresh AbLinkageRow replaces any link the copied line already had, so the new
                // line points only to its immediate source document, not to earlier ones.
                row.parent = new AbLinkageRow();
                row.parent.vid = parent_vid;
                row.parent.vno = parent_vno;
                row.parent.date = parent_vdate;
                row.parent.ref_date = parent_ref_date;
                row.parent.ref_no = parent_ref_no;
                // The parent voucher type is stored as the int obtained from GetHashCode, matching
                // how other voucher types are passed as ints in this class.
                row.parent.vtype = parent_vtype.GetHashCode();
                row.parent.detail_id = detail_id;
                
                ABServiceRetObject serviceReturn;

                // The item is looked up with the target document's GST type, location, party,
                // warehouse, date and voucher type. The remaining arguments are blank or zero, and
                // the ClassConversion flag tells the data service who is calling.
                serviceReturn = FABDataService.GetItemInfo(apiData, row.item.id, gst_type, location_id, party_id, warehouse_id, "", voucher_date, current_vtype, "", "", 0, "", "", AbGetItemInfoCallingFrom.ClassConversion);
                // When the lookup does not return OK, the row keeps everything copied from the
                // source line, including posting GL, item_info and all rates. Only its id and
                // parent link have changed.
                if (serviceReturn.ReturnCode == APIReturnCode.OK)
                {
                    AbIItemInfo item_info = ABConvert.JsonToClass(typeof(AbIItemInfo), serviceReturn.JsonDataTable) as AbIItemInfo;
                    // The posting GL account is always replaced with the one from the lookup. This
                    // happens regardless of the rate preference.
                    row.posting_gl.SetValue(item_info.posting_gl_id, item_info.posting_gl_name);
                    row.item_info.CopyFrom(item_info);

                    // Rates are refreshed only when the target document type prefers party rates.
                    // For example, if the order line has rate 100 and the lookup returns 110, the
                    // new line gets 110 under Party_Rate and keeps 100 under any other preference.
                    // The same applies to MRP, the three misc rates, dealer rate and wholesale
                    // rate.
                    if (document_setup.rate_preference == AbRatePreference.Party_Rate)
                    {
                        row.rate = item_info.rate;
                        row.mrp = item_info.mrp;
                        row.misc1_rate = item_info.misc1;
                        row.misc2_rate = item_info.misc2;
                        row.misc3_rate = item_info.misc3;
                        row.dealer_rate = item_info.dealer_rate;
                        row.wholesale_rate = item_info.wholesale_rate;
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Builds a requisition from an order. Only location, category, user-defined fields and
        /// lines are carried over. There is no party, GST type, price, address or reference on the
        /// requisition header.
        /// </summary>
        internal static ABServiceRetObject GetRequisitionFromOrder(APIExtendedData apiData, AbOrder order, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        { 
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");            
            AbIRequisition req = new AbIRequisition();

            req.id = Guid.NewGuid().ToString();            
            req.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            req.location.SetValue(order.location);
            req.category.SetValue(order.category);
            req.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(order.udf_list)) as List<string>;
            // GST type 0, an empty party and an empty warehouse are passed, so item information is
            // looked up by location and date alone.
            req.item_detail = GetDetail(apiData, order.item_detail, current_vtype, parent_vtype, order.id, order.voucher_number.vno, order.vdate, order.ref_no, order.ref_date, 0, req.location.id, "", "", req.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(req);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        /// <summary>
        /// Builds a delivery (dispatch) document from an order. Party, address, charges, logistics,
        /// GST and reference fields are copied. No payment term or due date is involved.
        /// </summary>
        internal static ABServiceRetObject GetDispatchFromOrder(APIExtendedData apiData, AbOrder order, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIDelivery disp = new AbIDelivery();

            disp.id = Guid.NewGuid().ToString();
            disp.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            disp.location.SetValue(order.location);
            disp.category.SetValue(order.category);
            disp.party.SetValue(order.party);
            disp.party_contact_person = order.party_contact_person;
            disp.party_email = order.party_email;
            disp.party_gst_no = order.party_gst_no;
            disp.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(order.party_rate_info)) as AbIPartyRateInfo;            
            disp.currency_code = order.currency_code;
            disp.conversion_rate = order.conversion_rate;
            disp.agent.SetValue(order.agent);
            disp.billing_address = order.billing_address;
            disp.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(order.document_billing_charges)) as AbIDocumentBillingCharges;
            disp.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(order.document_extin)) as AbIDocumentExtin;
            disp.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(order.logistic)) as AbILogistic;
            disp.gst_type = order.gst_type;            
            disp.ref_date = order.ref_date;
            disp.ref_no = order.ref_no;
            disp.salesman.SetValue(order.salesman);            
            disp.shipping_address = order.shipping_address;
            disp.shipping_address_master.SetValue(order.shipping_address_master);
            disp.tax_style = order.tax_style;
            disp.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(order.udf_list)) as List<string>;
            // The delivery's warehouse is never assigned in this method, so the warehouse id given
            // to GetDetail is whatever a new AbIDelivery holds.
            disp.item_detail = GetDetail(apiData, order.item_detail, current_vtype, parent_vtype, order.id, order.voucher_number.vno, order.vdate, order.ref_no, order.ref_date, disp.gst_type, disp.location.id, disp.party.id, disp.warehouse.id, disp.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(disp);
            return AbGeneralFunction.ReturnOK(returnObject);
        }
        #endregion

        #region Dispatch        

        /// <summary>
        /// Builds a proforma invoice from a delivery. The delivery becomes the parent of each
        /// invoice line. No payment term is copied, so no due date is calculated.
        /// </summary>
        internal static ABServiceRetObject GetInvoiceFromDispatch(APIExtendedData apiData, AbIDelivery disp, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIInvoice inv = new AbIInvoice();

            inv.id = Guid.NewGuid().ToString();
            inv.vdate = ABConvert.ToDateTimeString(DateTime.Now);
            inv.type = AbInvoiceType.Proforma;

            inv.location.SetValue(disp.location);
            inv.category.SetValue(disp.category);
            inv.party.SetValue(disp.party);
            inv.party_contact_person = disp.party_contact_person;
            inv.party_email = disp.party_email;
            inv.party_gst_no = disp.party_gst_no;
            inv.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(disp.party_rate_info)) as AbIPartyRateInfo;
            inv.currency_code = disp.currency_code;
            inv.conversion_rate = disp.conversion_rate;
            // The due date is set to an empty string rather than calculated.
            inv.due_date = "";
            inv.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(disp.logistic)) as AbILogistic;
            inv.agent.SetValue(disp.agent);
            inv.billing_address = disp.billing_address;
            inv.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(disp.document_billing_charges)) as AbIDocumentBillingCharges;
            inv.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(disp.document_extin)) as AbIDocumentExtin;
            inv.gst_type = disp.gst_type;
            inv.ref_date = disp.ref_date;
            inv.ref_no = disp.ref_no;
            inv.salesman.SetValue(disp.salesman);
            inv.shipping_address = disp.shipping_address;
            inv.shipping_address_master.SetValue(disp.shipping_address_master);
            inv.tax_style = disp.tax_style;
            inv.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(disp.udf_list)) as List<string>;
            // The invoice's warehouse is not assigned from the delivery, so the warehouse id used
            // for lookups comes from the new AbIInvoice's initial state.
            inv.item_detail = GetDetail(apiData, disp.item_detail, current_vtype, parent_vtype, disp.id, disp.voucher_number.vno, disp.vdate, disp.ref_no, disp.ref_date, inv.gst_type, inv.location.id, inv.party.id, inv.warehouse.id, inv.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(inv);
            return AbGeneralFunction.ReturnOK(returnObject);
        }
        
        /// <summary>
        /// Builds a new delivery from an existing delivery. The local variable named inv holds an
        /// AbIDelivery, not an invoice.
        /// </summary>
        internal static ABServiceRetObject GetDispatchFromDispatch(APIExtendedData apiData, AbIDelivery disp, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIDelivery inv = new AbIDelivery();

            inv.id = Guid.NewGuid().ToString();
            inv.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            inv.location.SetValue(disp.location);
            inv.category.SetValue(disp.category);
            inv.party.SetValue(disp.party);
            inv.party_contact_person = disp.party_contact_person;
            inv.party_email = disp.party_email;
            inv.party_gst_no = disp.party_gst_no;
            inv.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(disp.party_rate_info)) as AbIPartyRateInfo;            
            inv.currency_code = disp.currency_code;
            inv.conversion_rate = disp.conversion_rate;            
            inv.agent.SetValue(disp.agent);
            inv.billing_address = disp.billing_address;
            inv.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(disp.document_billing_charges)) as AbIDocumentBillingCharges;
            inv.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(disp.document_extin)) as AbIDocumentExtin;
            inv.gst_type = disp.gst_type;
            inv.ref_date = disp.ref_date;
            inv.ref_no = disp.ref_no;
            inv.salesman.SetValue(disp.salesman);
            inv.shipping_address = disp.shipping_address;
            inv.shipping_address_master.SetValue(disp.shipping_address_master);
            inv.tax_style = disp.tax_style;
            inv.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(disp.udf_list)) as List<string>;
            // The lines link back to the source delivery's id, number and date. The warehouse id
            // again comes from the new object, since no warehouse is copied.
            inv.item_detail = GetDetail(apiData, disp.item_detail, current_vtype, parent_vtype, disp.id, disp.voucher_number.vno, disp.vdate, disp.ref_no, disp.ref_date, inv.gst_type, inv.location.id, inv.party.id, inv.warehouse.id, inv.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(inv);
            return AbGeneralFunction.ReturnOK(returnObject);
        }        
        #endregion

        #region Order
        /// <summary>
        /// Builds a new order from an existing order with the same header fields. The payment term
        /// is copied, but no due date is calculated for orders.
        /// </summary>
        internal static ABServiceRetObject GetOrderFromOrder(APIExtendedData apiData, AbOrder order, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbOrder ord = new AbOrder();

            ord.id = Guid.NewGuid().ToString();
            ord.vdate = ABConvert.ToDateTimeString(DateTime.Now);
            
            ord.location.SetValue(order.location);
            ord.category.SetValue(order.category);
            ord.party.SetValue(order.party);
            ord.party_contact_person = order.party_contact_person;
            ord.party_email = order.party_email;
            ord.party_gst_no = order.party_gst_no;
            ord.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(order.party_rate_info)) as AbIPartyRateInfo;
            ord.party_state_id = order.party_state_id;
            ord.currency_code = order.currency_code;
            ord.conversion_rate = order.conversion_rate;
            ord.agent.SetValue(order.agent);
            ord.billing_address = order.billing_address;
            ord.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(order.document_billing_charges)) as AbIDocumentBillingCharges;
            ord.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(order.document_extin)) as AbIDocumentExtin;
            ord.gst_type = order.gst_type;
            ord.location_state_id = order.location_state_id;
            ord.payment_term.SetValue(order.payment_term);
            ord.ref_date = order.ref_date;
            ord.ref_no = order.ref_no;
            ord.salesman.SetValue(order.salesman);
            ord.shipping_address = order.shipping_address;
            ord.shipping_address_master.SetValue(order.shipping_address_master);
            ord.tax_style = order.tax_style;
            ord.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(order.udf_list)) as List<string>;
            // The warehouse argument is empty, matching the other conversions that produce orders.
            ord.item_detail = GetDetail(apiData, order.item_detail, current_vtype, parent_vtype, order.id, order.voucher_number.vno, order.vdate, order.ref_no, order.ref_date, ord.gst_type, ord.location.id, ord.party.id, "", ord.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(ord);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        #endregion

        #region Interbranch Issue        

        /// <summary>
        /// Builds an interbranch receipt from an interbranch issue. The two branch sides are
        /// swapped, so the receipt is recorded at the receiving location and warehouse.
        /// </summary>
        internal static ABServiceRetObject GetInterbranchRecFromInterbranchIss(APIExtendedData apiData, AbIInterBranch int_branch_iss, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIInterBranch interbranch = new AbIInterBranch();

            interbranch.id = Guid.NewGuid().ToString();
            interbranch.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            // Example of the swap: an issue from location A, warehouse W1 to location B, warehouse
            // W2 produces a receipt at B/W2 whose to_location and to_warehouse are A/W1.
            interbranch.location.SetValue(int_branch_iss.to_location);
            interbranch.warehouse.SetValue(int_branch_iss.to_warehouse);
            interbranch.to_location.SetValue(int_branch_iss.location);
            interbranch.to_warehouse.SetValue(int_branch_iss.warehouse);
            interbranch.category.SetValue(int_branch_iss.category);
            // The issue's party becomes the receipt's to_party. The receipt's own party is not
            // set, so interbranch.party.id passed to GetDetail is whatever a new AbIInterBranch
            // holds.
            interbranch.to_party.SetValue(int_branch_iss.party);            
            interbranch.party_email = int_branch_iss.party_email;
            interbranch.party_state_id = int_branch_iss.party_state_id;
            // The due date and payment term are copied as they are, with no recalculation from the
            // receipt's date.
            interbranch.due_date = int_branch_iss.due_date;
            interbranch.payment_term.SetValue(int_branch_iss.payment_term);
            interbranch.ref_date = int_branch_iss.ref_date;
            interbranch.ref_no = int_branch_iss.ref_no;
            interbranch.tax_style = int_branch_iss.tax_style;
            interbranch.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(int_branch_iss.udf_list)) as List<string>;
            // GST type 0 is passed. The location and warehouse are the receipt's own, meaning the
            // receiving side after the swap.
            interbranch.item_detail = GetDetail(apiData, int_branch_iss.item_detail, current_vtype, parent_vtype, int_branch_iss.id, int_branch_iss.voucher_number.vno, int_branch_iss.vdate, int_branch_iss.ref_no, int_branch_iss.ref_date, 0, interbranch.location.id, interbranch.party.id, interbranch.warehouse.id, interbranch.vdate);
            // The goods are received into this document's warehouse, not the sender's that the issue's lines name.
            foreach (AbItemDetail row in interbranch.item_detail) if (AbValidateData.IsValidGUID(interbranch.warehouse.id)) row.warehouse = new AbIIDValue(interbranch.warehouse.id, interbranch.warehouse.name);

            returnObject.JsonDataTable = ABConvert.ClassToJson(interbranch);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        #endregion

        #region Invoice

        /// <summary>
        /// Builds an invoice from another invoice. The due date is copied rather than recalculated,
        /// and the GST type is translated when a purchase invoice is made from a purchase order.
        /// </summary>
        internal static ABServiceRetObject GetInvoiceFromInvoice(APIExtendedData apiData, AbIInvoice inv, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIInvoice newInv = new AbIInvoice();

            newInv.id = Guid.NewGuid().ToString();
            newInv.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            newInv.location.SetValue(inv.location);
            newInv.category.SetValue(inv.category);
            newInv.party.SetValue(inv.party);
            newInv.party_contact_person = inv.party_contact_person;
            newInv.party_email = inv.party_email;
            newInv.party_gst_no = inv.party_gst_no;
            newInv.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(inv.party_rate_info)) as AbIPartyRateInfo;
            newInv.party_state_id = inv.party_state_id;
            newInv.currency_code = inv.currency_code;
            newInv.conversion_rate = inv.conversion_rate;

            // Unlike the order and estimate conversions, the source's due date is reused as it is.
            newInv.due_date = inv.due_date;
            newInv.agent.SetValue(inv.agent);
            newInv.billing_address = inv.billing_address;
            newInv.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(inv.document_billing_charges)) as AbIDocumentBillingCharges;
            newInv.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(inv.document_extin)) as AbIDocumentExtin;

            // The GST code is translated only for the PurchaseInvoice-from-PurchaseOrder pair. The
            // source code is compared with AbSalesGSTType values and mapped to the matching
            // AbPurchaseGSTType value. This must happen before GetDetail, because the translated
            // code drives the item lookups.
            if (current_vtype == AbMenuMaster.PurchaseInvoice && parent_vtype == AbMenuMaster.PurchaseOrder)
            {
                if (inv.gst_type == AbSalesGSTType.InterState.GetHashCode())
                {                    
                    // Example: a source gst_type equal to the int of AbSalesGSTType.InterState
                    // becomes the int of AbPurchaseGSTType.InterStatePurchase.
                    newInv.gst_type = AbPurchaseGSTType.InterStatePurchase.GetHashCode();
                }
                else if (inv.gst_type == AbSalesGSTType.IntraState.GetHashCode() || inv.gst_type == AbSalesGSTType.IntraState_Agri.GetHashCode())
                {                    
                    // Both plain intra-state and agricultural intra-state sales codes collapse
                    // into the single intra-state purchase code.
                    newInv.gst_type = AbPurchaseGSTType.IntraStatePurchase.GetHashCode();
                }
                else
                {                    
                    // Any code other than the three listed sales codes is copied unchanged, even
                    // for the purchase pair.
                    newInv.gst_type = inv.gst_type;
                }
            }
            else
            {
                // For every other combination of voucher types, the GST code is copied unchanged.
                newInv.gst_type = inv.gst_type;
            }

            newInv.location_state_id = inv.location_state_id;
            newInv.payment_term.SetValue(inv.payment_term);
            newInv.ref_date = inv.ref_date;
            newInv.ref_no = inv.ref_no;
            newInv.salesman.SetValue(inv.salesman);
            newInv.shipping_address = inv.shipping_address;
            newInv.shipping_address_master.SetValue(inv.shipping_address_master);
            newInv.tax_style = inv.tax_style;
            newInv.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(inv.udf_list)) as List<string>;
            // newInv.gst_type here is the possibly translated value, so item information for a
            // purchase invoice is looked up with the purchase GST code.
            newInv.item_detail = GetDetail(apiData, inv.item_detail, current_vtype, parent_vtype, inv.id, inv.voucher_number.vno, inv.vdate, inv.ref_no, inv.ref_date, newInv.gst_type, newInv.location.id, newInv.party.id, newInv.warehouse.id, newInv.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(newInv);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        /// <summary>
        /// Builds a delivery from an invoice. The invoice becomes the parent of each delivery line.
        /// Payment term and due date are not carried over.
        /// </summary>
        internal static ABServiceRetObject GetDispatchFromInvoice(APIExtendedData apiData, AbIInvoice inv, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIDelivery disp = new AbIDelivery();

            disp.id = Guid.NewGuid().ToString();
            disp.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            disp.location.SetValue(inv.location);
            disp.category.SetValue(inv.category);
            disp.party.SetValue(inv.party);
            disp.party_contact_person = inv.party_contact_person;
            disp.party_email = inv.party_email;
            disp.party_gst_no = inv.party_gst_no;
            disp.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(inv.party_rate_info)) as AbIPartyRateInfo;
            disp.currency_code = inv.currency_code;
            disp.conversion_rate = inv.conversion_rate;
            disp.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(inv.logistic)) as AbILogistic;            
            disp.agent.SetValue(inv.agent);
            disp.billing_address = inv.billing_address;
            disp.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(inv.document_billing_charges)) as AbIDocumentBillingCharges;
            disp.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(inv.document_extin)) as AbIDocumentExtin;
            disp.gst_type = inv.gst_type;
            disp.ref_date = inv.ref_date;
            disp.ref_no = inv.ref_no;
            disp.salesman.SetValue(inv.salesman);
            disp.shipping_address = inv.shipping_address;
            disp.shipping_address_master.SetValue(inv.shipping_address_master);
            disp.tax_style = inv.tax_style;
            disp.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(inv.udf_list)) as List<string>;
            // The delivery's warehouse is not assigned here, so its initial id is what goes to the
            // item lookup.
            disp.item_detail = GetDetail(apiData, inv.item_detail, current_vtype, parent_vtype, inv.id, inv.voucher_number.vno, inv.vdate, inv.ref_no, inv.ref_date, disp.gst_type, disp.location.id, disp.party.id, disp.warehouse.id, disp.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(disp);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        #endregion

        #region Order - Estimate

        /// <summary>
        /// Builds an order from an estimate. Of all the conversions shown, this is the only one
        /// that copies the project.
        /// </summary>
        internal static ABServiceRetObject GetOrderFromEstimate(APIExtendedData apiData, AbEstimate estimate, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbOrder order = new AbOrder();

            order.id = Guid.NewGuid().ToString();
            order.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            order.location.SetValue(estimate.location);
            order.category.SetValue(estimate.category);
            order.party.SetValue(estimate.party);
            order.project.SetValue(estimate.project);
            order.party_contact_person = estimate.party_contact_person;
            order.party_email = estimate.party_email;
            order.party_gst_no = estimate.party_gst_no;
            order.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(estimate.party_rate_info)) as AbIPartyRateInfo;
            order.party_state_id = estimate.party_state_id;
            order.currency_code = estimate.currency_code;
            order.conversion_rate = estimate.conversion_rate;
            order.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(estimate.document_extin)) as AbIDocumentExtin;
            order.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(estimate.logistic)) as AbILogistic;            
            order.agent.SetValue(estimate.agent);
            order.billing_address = estimate.billing_address;
            order.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(estimate.document_billing_charges)) as AbIDocumentBillingCharges;            
            order.gst_type = estimate.gst_type;
            order.location_state_id = estimate.location_state_id;
            order.payment_term.SetValue(estimate.payment_term);
            order.ref_date = estimate.ref_date;
            order.ref_no = estimate.ref_no;
            order.salesman.SetValue(estimate.salesman);
            order.shipping_address = estimate.shipping_address;
            order.shipping_address_master.SetValue(estimate.shipping_address_master);
            order.tax_style = estimate.tax_style;
            order.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(estimate.udf_list)) as List<string>;
            // The warehouse argument is empty, as in the other conversions that produce orders.
            order.item_detail = GetDetail(apiData, estimate.item_detail, current_vtype, parent_vtype, estimate.id, estimate.voucher_number.vno, estimate.vdate, estimate.ref_no, estimate.ref_date, order.gst_type, order.location.id, order.party.id, "", order.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(order);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        /// <summary>
        /// Builds a delivery from an estimate, copying the same header fields as a delivery made
        /// from an order.
        /// </summary>
        internal static ABServiceRetObject GetDispatchFromEstimate(APIExtendedData apiData, AbEstimate estimate, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIDelivery disp = new AbIDelivery();

            disp.id = Guid.NewGuid().ToString();
            disp.vdate = ABConvert.ToDateTimeString(DateTime.Now);

            disp.location.SetValue(estimate.location);
            disp.category.SetValue(estimate.category);
            disp.party.SetValue(estimate.party);
            disp.party_contact_person = estimate.party_contact_person;
            disp.party_email = estimate.party_email;
            disp.party_gst_no = estimate.party_gst_no;
            disp.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(estimate.party_rate_info)) as AbIPartyRateInfo;
            disp.currency_code = estimate.currency_code;
            disp.conversion_rate = estimate.conversion_rate;
            disp.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(estimate.document_extin)) as AbIDocumentExtin;
            disp.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(estimate.logistic)) as AbILogistic;
            disp.agent.SetValue(estimate.agent);
            disp.billing_address = estimate.billing_address;
            disp.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(estimate.document_billing_charges)) as AbIDocumentBillingCharges;
            disp.gst_type = estimate.gst_type;
            disp.ref_date = estimate.ref_date;
            disp.ref_no = estimate.ref_no;
            disp.salesman.SetValue(estimate.salesman);
            disp.shipping_address = estimate.shipping_address;
            disp.shipping_address_master.SetValue(estimate.shipping_address_master);
            disp.tax_style = estimate.tax_style;
            disp.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(estimate.udf_list)) as List<string>;
            disp.item_detail = GetDetail(apiData, estimate.item_detail, current_vtype, parent_vtype, estimate.id, estimate.voucher_number.vno, estimate.vdate, estimate.ref_no, estimate.ref_date, disp.gst_type, disp.location.id, disp.party.id, disp.warehouse.id, disp.vdate);
            
            returnObject.JsonDataTable = ABConvert.ClassToJson(disp);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        /// <summary>
        /// Builds a proforma invoice from an estimate. The payment term is copied, but the due date
        /// is cleared rather than calculated.
        /// </summary>
        internal static ABServiceRetObject GetInvoiceFromEstimate(APIExtendedData apiData, AbEstimate estimate, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject returnObject = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIInvoice inv = new AbIInvoice();

            inv.id = Guid.NewGuid().ToString();
            // As with orders and deliveries, an invoice created from an estimate is always marked
            // proforma.
            inv.type = AbInvoiceType.Proforma;
            inv.vdate = ABConvert.ToDateTimeString(DateTime.Now);
            
            inv.location.SetValue(estimate.location);
            inv.category.SetValue(estimate.category);
            inv.party.SetValue(estimate.party);
            inv.party_contact_person = estimate.party_contact_person;
            inv.party_email = estimate.party_email;
            inv.party_gst_no = estimate.party_gst_no;
            inv.party_rate_info = ABConvert.JsonToClass(typeof(AbIPartyRateInfo), ABConvert.ClassToJson(estimate.party_rate_info)) as AbIPartyRateInfo;
            inv.party_state_id = estimate.party_state_id;
            inv.currency_code = estimate.currency_code;
            inv.conversion_rate = estimate.conversion_rate;
            // Unlike GetInvoiceFromOrder, no due date lookup is made here, even when a payment
            // term is present.
            inv.due_date = "";
            inv.document_extin = ABConvert.JsonToClass(typeof(AbIDocumentExtin), ABConvert.ClassToJson(estimate.document_extin)) as AbIDocumentExtin;
            inv.logistic = ABConvert.JsonToClass(typeof(AbILogistic), ABConvert.ClassToJson(estimate.logistic)) as AbILogistic;
            inv.agent.SetValue(estimate.agent);
            inv.billing_address = estimate.billing_address;
            inv.document_billing_charges = ABConvert.JsonToClass(typeof(AbIDocumentBillingCharges), ABConvert.ClassToJson(estimate.document_billing_charges)) as AbIDocumentBillingCharges;
            inv.gst_type = estimate.gst_type;
            inv.location_state_id = estimate.location_state_id;
            inv.payment_term.SetValue(estimate.payment_term);
            inv.ref_date = estimate.ref_date;
            inv.ref_no = estimate.ref_no;
            inv.salesman.SetValue(estimate.salesman);
            inv.shipping_address = estimate.shipping_address;
            inv.shipping_address_master.SetValue(estimate.shipping_address_master);
            inv.tax_style = estimate.tax_style;
            inv.udf_list = ABConvert.JsonToClass(typeof(List<string>), ABConvert.ClassToJson(estimate.udf_list)) as List<string>;
            inv.item_detail = GetDetail(apiData, estimate.item_detail, current_vtype, parent_vtype, estimate.id, estimate.voucher_number.vno, estimate.vdate, estimate.ref_no, estimate.ref_date, inv.gst_type, inv.location.id, inv.party.id, inv.warehouse.id, inv.vdate);

            returnObject.JsonDataTable = ABConvert.ClassToJson(inv);
            return AbGeneralFunction.ReturnOK(returnObject);
        }

        #endregion

        #region Invoice - Jobwork

        /// <summary>
        /// Returns a newly constructed AbIJobwork, serialized with whatever values its constructor
        /// gives, through the same ReturnOK path as the other conversions.
        /// </summary>
        internal static ABServiceRetObject GetJobworkFromJobwork(APIExtendedData apiData, AbIJobwork jobwork, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject serviceReturn = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIJobwork newJobwork = new AbIJobwork();

            serviceReturn.JsonDataTable = ABConvert.ClassToJson(newJobwork);
            return AbGeneralFunction.ReturnOK(serviceReturn);
        }

        /// <summary>
        /// Returns a new AbIInvoice whose only assigned field is an empty due date, serialized and
        /// passed through ReturnOK.
        /// </summary>
        internal static ABServiceRetObject GetInvoiceFromJobwork(APIExtendedData apiData, AbIJobwork jobwork, AbMenuMaster current_vtype, AbMenuMaster parent_vtype)
        {
            ABServiceRetObject serviceReturn = new ABServiceRetObject(APIReturnCode.OperationFailed, "Error");
            AbIInvoice inv = new AbIInvoice();

            inv.due_date = "";
            
            serviceReturn.JsonDataTable = ABConvert.ClassToJson(inv);
            return AbGeneralFunction.ReturnOK(serviceReturn);
        }

        #endregion
    }
}
