/*
 * Exposes point-of-sale lookups on the data service: saving and applying discount coupons, listing
 * POS orders still waiting to be invoiced, joining active promotion names, finding a POS customer
 * with a last-bill summary, and listing active tenders. Every public method follows the same
 * shape: build a preset error result, obtain the request's extended data (enterprise and company
 * ids), run a named query through DataAccess.GetData or a raw query through
 * FABDataService.GetMisc, then shape the rows into an object or JSON text on the result. A query
 * error string is passed straight back with CUTOM_CODE, bad input gets CUTOM_CODE_2, and any
 * exception is logged and turned into a CUTOM_CODE result that starts with "API: " and the method
 * name. Results carry their payload in JsonDataTable or IDValue and are finished through
 * AbGeneralFunction.ReturnOK.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    public partial class ABDataService
    {
        /// <summary>
        /// Saves a new or edited coupon master by handing it, with the request's extended data, to
        /// FABDataService.SaveUpdate_Coupon and returning that call's result unchanged; is_new_mode
        /// is passed through and not read here.
        /// </summary>
        public ABGeneral.ABServiceRetObject SaveUpdate_Coupon(bool is_new_mode, AbICouponMaster master)
        {
            var retObject = new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "Error");
            try
            {
                // When no extended data can be had, the same object that was handed to
                // GetExtendedData is returned, so the caller sees whatever state that call left on
                // it, starting from the preset error.
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(retObject);
                if (ext_data == null)
                {
                    return retObject;
                }

                return FABDataService.SaveUpdate_Coupon(ext_data, is_new_mode, master);
            }
            catch (Exception ex)
            {
                // Exceptions, including any thrown inside the delegated save, are logged with the
                // current method and reported as CUTOM_CODE with the message appended after the
                // method name.
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "API: " + "SaveUpdate_Coupon" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Works out the discount a coupon gives on a bill and returns it as text in IDValue. The
        /// coupon row is fetched by enterprise, company, code and vid, then checked for expiry and
        /// single use before either a fixed or a percentage discount is computed.
        /// </summary>
        public ABGeneral.ABServiceRetObject Apply_Coupon(string coupon_code, double amount, string vid, List<AbICouponItemDetail> item_detail)
        {
            // Input checks run before the extended data is read, so invalid input always returns
            // CUTOM_CODE_2 with the name of the offending argument.
            if (coupon_code == null || string.IsNullOrWhiteSpace(coupon_code))
            {
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Invalid Input : coupon_code");
            }
            if (item_detail == null)
            {
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Invalid Input : item_detail");
            }
            // Only an exact zero amount is refused; a negative amount passes on into the
            // calculation.
            if (amount == 0)
            {
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Invalid Input : amount");
            }
            var retObject = new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(retObject);
                if (ext_data == null)
                {
                    return retObject;
                }
                string queryError = string.Empty;

                // The four parameters fill the GetCouponInfo query in this order: enterprise,
                // company, coupon code and vid.
                var ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetCouponInfo,
                                            out queryError,
                                            new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id, 0),
                                            new QueryParamML(ParamTypeML.Guid, ext_data.company_id, 0),
                                            new QueryParamML(ParamTypeML.String, coupon_code, 0),
                                            new QueryParamML(ParamTypeML.Guid, vid, 0)
                                        );
                if (!string.IsNullOrWhiteSpace(queryError))
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, queryError);
                }
                // An empty result means no coupon matched the code for this enterprise and
                // company.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Coupon Code not exists");
                }
                // Only the first returned row is used when more than one coupon row comes back.
                var dr = ds.Tables[0].Rows[0];
                // valid_upto is compared with the current local date and time, not just the date,
                // so a coupon stops working at the exact stored moment.
                if (ABConvert.ToDateTime(dr["valid_upto"]) < DateTime.Now)
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Coupon Code validity expire");
                }
                // The enum member's GetHashCode serves as its integer value for comparing with the
                // stored cusage column; only single-use coupons look at the usage count.
                if (ABConvert.ToInt32(dr["cusage"]) == ABCouponUsage.SingleUse.GetHashCode())
                {
                    if (ABConvert.ToInt32(dr["coupon_used_count"]) > 0)
                    {
                        return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Coupon Code Already Used");
                    }
                }
                double coupon_discount_amount = 0;

                // Fixed-amount coupons use cvalue as money and are capped at the bill, e.g. cvalue
                // 150 on amount 100 gives a discount of 100.
                if (ABConvert.ToInt32(dr["calculate_on"]) == ABCouponCalculateOn.FixedAmount.GetHashCode())
                {
                    coupon_discount_amount = ABConvert.ToDouble(dr["cvalue"]);
                    if (coupon_discount_amount > amount)
                    {
                        coupon_discount_amount = amount;
                    }
                }

                else
                {
                    // The template narrows the base only when the coupon names one and the caller
                    // sent at least one item line; otherwise the full amount passed in is the
                    // base.
                    if (ABConvert.ToGuid(dr["item_set_template_id"]) != Guid.Empty && item_detail.Count > 0)
                    {
                        ABServiceRetObject ret_template = FABDataService.Display_ItemSetTemplate(AbMenuMaster.ItemSetTemplate, ABConvert.ToString(dr["item_set_template_id"]));
                        // If the template cannot be loaded or parsed, amount keeps the value the
                        // caller sent.
                        if (ret_template != null && ret_template.ReturnCode == APIReturnCode.OK)
                        {
                            ABISimilarItemTemplate template = ABConvert.JsonToClass(typeof(ABISimilarItemTemplate), ret_template.JsonDataTable) as ABISimilarItemTemplate;
                            if (template != null)
                            {
                                // Once a template is loaded the base is rebuilt from scratch, so
                                // if no line matches any template item the base and the discount
                                // both become 0.
                                amount = 0;
                                foreach (var item in item_detail)
                                {
                                    foreach (var templateItem in template.detail)
                                    {
                                        // Each bill line adds its amount at most once, because the
                                        // inner loop stops at the first matching template item;
                                        // e.g. lines of 200 and 300 where only the first item is
                                        // in the template give a base of 200.
                                        if (templateItem.item.id == item.item_id)
                                        {
                                            amount += item.amount;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // cvalue is a percentage: a base of 500 with cvalue 10 gives 50.
                    coupon_discount_amount = amount * (ABConvert.ToDouble(dr["cvalue"]) / 100);
                    var max_amount = ABConvert.ToDouble(dr["max_amount"]);
                    // A max_amount of 0 means there is no cap; otherwise the discount is lowered
                    // to it, e.g. 50 capped by max_amount 30 becomes 30.
                    if (max_amount != 0)
                    {
                        if (coupon_discount_amount > max_amount)
                        {
                            coupon_discount_amount = max_amount;
                        }
                    }
                }
                // The discount goes back as the double's default string form in IDValue rather
                // than as JSON.
                retObject.IDValue = coupon_discount_amount.ToString();
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "API: " + "Apply_Coupon" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists POS orders awaiting invoice between two dates for one counter, with their item
        /// lines, as a JSON array of AbIPOSOrder. The query returns one row per order line with the
        /// header columns repeated, so headers are deduplicated by id and each order's lines are
        /// gathered from the same table.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetPOSOrderPendingForInvoice(string fromDate, string toDate, string counter_id, bool filter_delivery)
        {
            var retObject = new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(retObject);
                if (ext_data == null)
                {
                    return retObject;
                }

                string queryError = "";
                // Both bounds are widened to whole days, so the same fromDate and toDate cover
                // that full day.
                fromDate = ABConvert.ToDateTime_DayStart(fromDate);
                toDate = ABConvert.ToDateTime_DayEnd(toDate);

                // This column name is written into the query text by the ReplaceInQuery parameter,
                // choosing whether the date range filters on the order date or on the line
                // delivery date.
                string filter_dp_or = "tr_order.vdate";
                if (filter_delivery)
                    filter_dp_or = "det.delivery_date";

                var ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPOSOrderPendingForInvoice, out queryError,
                                                new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id, 0),
                                                new QueryParamML(ParamTypeML.Guid, ext_data.company_id, 0),
                                                new QueryParamML(ParamTypeML.Date, fromDate, 0),
                                                new QueryParamML(ParamTypeML.Date, toDate, 0),
                                                new QueryParamML(ParamTypeML.Guid, counter_id, 0),
                                                new QueryParamML(ParamTypeML.ReplaceInQuery, filter_dp_or, 0)
                                            );
                if (!string.IsNullOrWhiteSpace(queryError))
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, queryError);
                }

                // No matching orders is not an error: the result is OK with an empty message and
                // no JsonDataTable.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }

                // ido_list records header ids already built so that the repeated header columns on
                // later line rows do not create duplicate orders; its Contains is a linear search.
                var ido_list = new List<string>();
                List<AbIPOSOrder> AbIPOSOrder_list = new List<AbIPOSOrder>();
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    string ido = ABConvert.ToString(dr["id"]);
                    if (!ido_list.Contains(ido))
                    {
                        ido_list.Add(ido);
                        AbIPOSOrder obj = new AbIPOSOrder();
                        // Header fields are taken from the first row seen for the order id, since
                        // the query repeats them on every line row.
                        obj.id = ABConvert.ToString(dr["id"]);
                        obj.counter.SetValue(dr["counter_id"], dr["counter_no"]);
                        obj.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                        FABDataService.DisplayVoucherNumber(obj.voucher_number, dr);
                        obj.pos_party.SetValue(dr["pos_party_id"], dr["pos_party_name"]);
                        obj.advance = ABConvert.ToDouble(dr["advance"]);
                        obj.ref_no = ABConvert.ToString(dr["ref_no"]);
                        obj.currency_code = ABConvert.ToString(dr["currency_code"]);
                        obj.ref_date = ABConvert.ToDateTimeString(dr["ref_date"]);
                        obj.delivery_date = ABConvert.ToDateTimeString(dr["delivery_date"]);
                        obj.cash_bank.SetValue(dr["cash_bank_gl_id"], dr["cash_bank_gl_name"]);
                        obj.advance_tender.SetValue(dr["advance_tender_id"], dr["advance_tender_name"]);
                        obj.salesman.SetValue(dr["salesman_id"], dr["salesman_name"]);
                        obj.cheque_no = ABConvert.ToString(dr["cheque_no"]);
                        obj.billing_address = ABConvert.ToString(dr["billing_address"]);
                        obj.shipping_address = ABConvert.ToString(dr["shipping_address"]);
                        obj.payment_mode = (AbPOSOrderPaymentMode)ABConvert.ToInt32(dr["payment_mode"]);
                        obj.delivery_option = (AbPOSOrderDeliveryOption)ABConvert.ToInt32(dr["delivery_option"]);
                        obj.tax_style = (ABTaxStyle)ABConvert.ToInt32(dr["tax_style"]);
                        obj.remark = ABConvert.ToString(dr["remark"]);
                        obj.longitude = ABConvert.ToString(dr["longitude"]);
                        obj.latitude = ABConvert.ToString(dr["latitude"]);
                        // udf_list always holds exactly five entries, in udf1 to udf5 order, even
                        // when the values are empty.
                        obj.udf_list = new List<string>();
                        obj.udf_list.Add(ABConvert.ToString(dr["udf1"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf2"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf3"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf4"]));
                        obj.udf_list.Add(ABConvert.ToString(dr["udf5"]));

                        // Billing charges must be filled before the balance line, because balance
                        // reads bill_amount from them: bill_amount 1000 with advance 250 gives a
                        // balance of 750.
                        FABDataService.DisplayDocumentBillingCharges(obj.document_billing_charges, dr);
                        obj.misc_info.pos_party_phone = ABConvert.ToString(dr["pos_party_phone"]);
                        obj.misc_info.pos_party_city = ABConvert.ToString(dr["pos_party_city"]);
                        obj.misc_info.pos_party_state = ABConvert.ToString(dr["pos_party_state"]);
                        obj.misc_info.balance = obj.document_billing_charges.bill_amount - obj.advance;

                        // DataTable.Select with a string filter pulls every line row for this
                        // order from the same result, so each order scans the whole table once.
                        foreach (DataRow dr_detail in ds.Tables[0].Select("id = '" + ido + "'"))
                        {
                            AbItemDetail det = new AbItemDetail();
                            det.id = ABConvert.ToString(dr_detail["det_id"]);
                            det.item.SetValue(dr_detail["item_id"], dr_detail["item_name"]);
                            det.sub_item.SetValue(dr_detail["sub_item_id"], dr_detail["sub_item_name"]);
                            det.print_description = ABConvert.ToString(dr_detail["print_description"]);
                            det.item_info = FABDataService.SetItemInfoForDisplay(ext_data, dr_detail, AbMenuMaster.POSOrder);
                            det.unit.SetValue(dr_detail["unit_id"], dr_detail["unit_name"]);
                            det.qty = ABConvert.ToDouble(dr_detail["qty"]);
                            // bill_qty accumulates the qty of every line, e.g. lines of 2 and 3
                            // give 5; pack and grand pack quantities are not added.
                            obj.misc_info.bill_qty += det.qty;
                            det.pack_unit.SetValue(dr_detail["pack_unit_id"], dr_detail["pack_unit_name"]);
                            det.pack_qty = ABConvert.ToDouble(dr_detail["pack_qty"]);
                            det.grand_pack_unit.SetValue(dr_detail["gpack_unit_id"], dr_detail["gpack_unit_name"]);
                            det.grand_pack_qty = ABConvert.ToDouble(dr_detail["gpack_qty"]);
                            det.rate = ABConvert.ToDouble(dr_detail["rate"]);
                            det.mrp = ABConvert.ToDouble(dr_detail["mrp"]);
                            det.amount = ABConvert.ToDouble(dr_detail["amount"]);
                            det.tax.SetValue(dr_detail["tax_id"], dr_detail["tax_name"]);
                            det.taxable = ABConvert.ToDouble(dr_detail["taxable"]);
                            det.tax_amount = ABConvert.ToDouble(dr_detail["tax_amount"]);
                            det.tax_rate = ABConvert.ToDouble(dr_detail["tax_rate"]);
                            det.igst_tax_rate = ABConvert.ToDouble(dr_detail["igst_tax_rate"]);
                            det.igst_tax_amount = ABConvert.ToDouble(dr_detail["igst_tax_amount"]);
                            det.cgst_tax_rate = ABConvert.ToDouble(dr_detail["cgst_tax_rate"]);
                            det.cgst_tax_amount = ABConvert.ToDouble(dr_detail["cgst_tax_amount"]);
                            det.sgst_tax_rate = ABConvert.ToDouble(dr_detail["sgst_tax_rate"]);
                            det.sgst_tax_amount = ABConvert.ToDouble(dr_detail["sgst_tax_amount"]);
                            det.cess_amount = ABConvert.ToDouble(dr_detail["det_cess_amount"]);
                            det.cess_rate = ABConvert.ToDouble(dr_detail["cess_rate"]);
                            det.state_cess_amount = ABConvert.ToDouble(dr_detail["det_state_cess_amount"]);
                            det.state_cess_rate = ABConvert.ToDouble(dr_detail["state_cess_rate"]);
                            det.other_cess_amount = ABConvert.ToDouble(dr_detail["det_other_cess_amount"]);
                            det.other_cess_rate = ABConvert.ToDouble(dr_detail["other_cess_rate"]);
                            det.misc1_rate = ABConvert.ToDouble(dr_detail["det_misc1_rate"]);
                            det.misc1_value = ABConvert.ToDouble(dr_detail["det_misc1_value"]);
                            det.misc2_rate = ABConvert.ToDouble(dr_detail["det_misc2_rate"]);
                            det.misc2_value = ABConvert.ToDouble(dr_detail["det_misc2_value"]);
                            det.misc3_rate = ABConvert.ToDouble(dr_detail["det_misc3_rate"]);
                            det.misc3_value = ABConvert.ToDouble(dr_detail["det_misc3_value"]);
                            det.effective_rate = ABConvert.ToDouble(dr_detail["effective_rate"]);
                            // attribute_list always gets five id and name pairs, in attribute1 to
                            // attribute5 order.
                            det.attribute_list = new List<AbIIDValue>();
                            det.attribute_list.Add(new AbIIDValue(dr_detail["attribute1_id"], dr_detail["attribute1_name"]));
                            det.attribute_list.Add(new AbIIDValue(dr_detail["attribute2_id"], dr_detail["attribute2_name"]));
                            det.attribute_list.Add(new AbIIDValue(dr_detail["attribute3_id"], dr_detail["attribute3_name"]));
                            det.attribute_list.Add(new AbIIDValue(dr_detail["attribute4_id"], dr_detail["attribute4_name"]));
                            det.attribute_list.Add(new AbIIDValue(dr_detail["attribute5_id"], dr_detail["attribute5_name"]));
                            det.service_date = ABConvert.ToDateTimeString(dr_detail["service_date"]);
                            det.service_location = ABConvert.ToString(dr_detail["service_location"]);

                            det.posting_gl.id = ABConvert.ToString(dr_detail["posting_gl_id"]);
                            det.posting_gl.name = ABConvert.ToString(dr_detail["posting_gl_name"]);

                            // parent describes the source document the line was linked from, as
                            // returned in the parent_ columns.
                            det.parent = new AbLinkageRow();
                            det.parent.vno = ABConvert.ToString(dr_detail["parent_vno"]);
                            det.parent.date = ABConvert.ToDateTimeString(dr_detail["parent_vdate"]);
                            det.parent.ref_no = ABConvert.ToString(dr_detail["parent_refno"]);
                            det.parent.ref_date = ABConvert.ToDateTimeString(dr_detail["parent_refdate"]);
                            det.parent.vid = ABConvert.ToString(dr_detail["parent_vid"]);
                            det.parent.detail_id = ABConvert.ToString(dr_detail["parent_detail_id"]);
                            det.parent.vtype = ABConvert.ToInt32(dr_detail["parent_vtype"]);
                            det.remark = ABConvert.ToString(dr_detail["det_remark"]);

                            det.item_master_udf1 = ABConvert.ToString(dr_detail["item_master_udf1"]);
                            det.item_master_udf2 = ABConvert.ToString(dr_detail["item_master_udf2"]);
                            det.item_master_udf3 = ABConvert.ToString(dr_detail["item_master_udf3"]);
                            det.item_master_udf4 = ABConvert.ToString(dr_detail["item_master_udf4"]);
                            det.item_master_udf5 = ABConvert.ToString(dr_detail["item_master_udf5"]);

                            obj.item_detail.Add(det);
                        }
                        // After single lines get their item info, this overload runs once over the
                        // whole line list, with the order date and POS party id as context.
                        FABDataService.SetItemInfoForDisplay(ext_data, obj.item_detail, null, AbMenuMaster.POSOrder, Guid.Empty, obj.vdate, obj.pos_party.id);
                        AbIPOSOrder_list.Add(obj);
                    }
                }
                // Orders appear in the order their first row appeared in the query result.
                retObject.JsonDataTable = ABConvert.ClassToJson(AbIPOSOrder_list);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "API: " + "GetPOSOrderPendingForInvoice" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Collects the names of promotions visible to a counter into one display string, searching
        /// the current company and the chain of parent companies returned by
        /// GetRecursiveParentCompany.
        /// </summary>
        public ABServiceRetObject GetPromotionDetail(string counter_id)
        {
            var retObject = new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(retObject);
                if (ext_data == null)
                {
                    return retObject;
                }

                var comp_gen_setup = ServerStatic.GetCompanyGeneralSetup(ext_data);
                // The parent company chain is built from the company general setup and written
                // into the query text through the ReplaceInQuery parameter.
                string all_parent_company = FABDataService.GetRecursiveParentCompany(ext_data, comp_gen_setup.parent_company_id);

                string queryError = string.Empty;
                var ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPromotionDetail,
                                                                                                out queryError,
                                                                                                new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id, 0),
                                                                                                new QueryParamML(ParamTypeML.Guid, ext_data.company_id, 0),
                                                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, all_parent_company),
                                                                                                new QueryParamML(ParamTypeML.Guid, counter_id, 0)
                                                                                            );
                if (!string.IsNullOrWhiteSpace(queryError))
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, queryError);
                }

                // No promotions gives OK with an empty message and no text in JsonDataTable.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "");
                }
                string result = string.Empty;
                // Each name is preceded by a star separator and a final one closes the string, so
                // names A and B give " ******** A ******** B ******** ".
                foreach (DataRow item_row in ds.Tables[0].Rows)
                {
                    result += " ******** " + ABConvert.ToString(item_row["name"]);
                }
                result += " ******** ";

                // The joined text is stored in JsonDataTable as it is, not encoded as JSON.
                retObject.JsonDataTable = result;
                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "API: " + "GetPromotionDetail" + System.Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Finds one POS customer by id, email, name, card number or phone, and returns an
        /// AbIPOSCustomerInfo as JSON, including a display text with contact details, the last POS
        /// bill other than vid, outstanding and loyalty points, and optionally the customer's pick
        /// and pack list.
        /// </summary>
        public ABGeneral.ABServiceRetObject GetPOSCustomerLookupInfo(string lookup_value, string vid)
        {
            var retObject = new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "Error");
            // Only null is refused here; an empty string goes on and is matched against name, card
            // number and phone as ''.
            if (lookup_value == null)
            {
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE_2, "Invalid Input : lookup_value");
            }
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(retObject);
                if (ext_data == null)
                {
                    return retObject;
                }
                // Single quotes and backslashes are removed because the value is written straight
                // into filter text.
                lookup_value = lookup_value.Replace("'", "").Replace("\\", "");

                string filter = "";
                // A value that converts to a non-empty Guid is taken as the party id and no other
                // field is tried.
                if (ABConvert.ToGuid(lookup_value) != Guid.Empty)
                {
                    filter = filter + " and party.id = '" + lookup_value + "'";
                }
                else
                {
                    // A value containing '@' is matched against email only.
                    if (lookup_value.Contains("@"))
                    {
                        filter = filter + " and party.email = '" + lookup_value + "'";
                    }
                    else
                    {
                        // Anything else matches by exact name or card number, or by the last 10
                        // characters of the phone compared with the last 10 characters of the
                        // input, e.g. input 12345678901 compares as 2345678901.
                        filter = filter + " and (party.name = '" + lookup_value + "' OR party.card_no = '" + lookup_value + "'";
                        filter = filter + " OR Right(party.phone, 10) = '" + ABConvert.RightString(lookup_value, 10) + "') ";
                    }
                }

                var comp_gen_setup = ServerStatic.GetCompanyGeneralSetup(ext_data);
                string all_parent_company = FABDataService.GetRecursiveParentCompany(ext_data, comp_gen_setup.parent_company_id);

                string queryError = string.Empty;
                var ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetPOSCustomerLookupInfo,
                                                                                                out queryError,
                                                                                                new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id, 0),
                                                                                                new QueryParamML(ParamTypeML.Guid, ext_data.company_id, 0),
                                                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, filter),
                                                                                                new QueryParamML(ParamTypeML.String, ABConvert.ToGuid(vid).ToString(), 0),
                                                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, all_parent_company)
                                                                                            );
                if (!string.IsNullOrWhiteSpace(queryError))
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, queryError);
                }

                // A missing customer returns the preset CUTOM_CODE result with this message rather
                // than an OK result.
                if (ABConvert.IsEmptyDataSet(ds))
                {
                    retObject.Message = "Customer not found for lookup";
                    return retObject;
                }
                // If several parties match, only the first row returned is used.
                var dr = ds.Tables[0].Rows[0];
                AbIPOSCustomerInfo customer_info = new AbIPOSCustomerInfo();
                customer_info.id = ABConvert.ToString(dr["id"]);
                customer_info.address.address = ABConvert.ToString(dr["address"]);
                customer_info.address.city = ABConvert.ToString(dr["city_id"]);
                customer_info.address.city_name = ABConvert.ToString(dr["city_name1"]);
                customer_info.address.country = ABConvert.ToString(dr["country"]);
                customer_info.address.email = ABConvert.ToString(dr["email"]);
                customer_info.address.latitude = ABConvert.ToString(dr["latitude"]);
                customer_info.address.longitude = ABConvert.ToString(dr["longitude"]);
                customer_info.address.phone = ABConvert.ToString(dr["phone"]);
                customer_info.address.pin = ABConvert.ToString(dr["pin"]);
                customer_info.address.state = ABConvert.ToString(dr["state_id"]);
                customer_info.address.state_name = ABConvert.ToString(dr["state_name"]);
                customer_info.anniversary = ABConvert.ToDateTimeString(dr["anniversary"]);
                customer_info.state_id = ABConvert.ToString(dr["state_id"]);
                customer_info.card_no = ABConvert.ToString(dr["card_no"]);
                customer_info.gst_no = ABConvert.ToString(dr["gst_no"]);
                customer_info.dob = ABConvert.ToDateTimeString(dr["dob"]);
                customer_info.gender = ABConvert.ToInt32(dr["gender"]);
                customer_info.loyalty_card_type.SetValue(dr["loyalty_card_type_id"], dr["loyalty_card_type_name"]);
                customer_info.balance_points = ABConvert.ToDouble(dr["balance_points"]);
                customer_info.redeem_amount_per_point = ABConvert.ToDouble(dr["redeem_amount_per_point"]);
                customer_info.minimum_redeem_points = ABConvert.ToDouble(dr["minimum_redeem_points"]);
                customer_info.name = ABConvert.ToString(dr["name"]);
                customer_info.spouse_name = ABConvert.ToString(dr["spouse_name"]);
                customer_info.outstanding = ABConvert.ToDouble(dr["outstanding"]);

                // Every piece of the display text begins with a newline, so a non-empty string
                // starts with a line break, e.g. a phone alone gives NewLine + "Phone: " + phone.
                string formatted_info_string = string.Empty;
                if (!string.IsNullOrWhiteSpace(customer_info.address.phone))
                {
                    formatted_info_string = formatted_info_string + System.Environment.NewLine + "Phone: " + customer_info.address.phone;
                }
                if (!string.IsNullOrWhiteSpace(customer_info.address.email))
                {
                    formatted_info_string = formatted_info_string + System.Environment.NewLine + "Email: " + customer_info.address.email;
                }
                if (!string.IsNullOrWhiteSpace(customer_info.address.address))
                {
                    formatted_info_string = formatted_info_string + System.Environment.NewLine + "Address: " + customer_info.address.address;
                    // City and state names are added to the address line only when an address is
                    // present.
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["city_name1"])))
                    {
                        formatted_info_string = formatted_info_string + " " + ABConvert.ToString(dr["city_name1"]);
                    }
                    if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["state_name"])))
                    {
                        formatted_info_string = formatted_info_string + " " + ABConvert.ToString(dr["state_name"]);
                    }
                }

                string last_bill_detail = string.Empty;
                // Query carries two versions of the same statement, one ending in LIMIT 1 and one
                // using TOP 1 with parenthesized joins. Both select the most recently updated POS
                // invoice of this customer, leaving out the invoice whose id equals vid.
                var ds_temp = FABDataService.GetMisc(ext_data, new Query(
                              @"select inv.updated_at, inv.vdate, inv.bill_amount, mst_item.name as item_name " +
                              @" from tr_invoice inv " +
                              @" left outer join tr_invoice_detail on tr_invoice_detail.vid = inv.id " +
                              @" left outer join mst_item on mst_item.id = tr_invoice_detail.item_id " +
                              @" where inv.enterprise_id = '" + ext_data.enterprise_id + "' and inv.company_id = '" + ext_data.company_id + "' " +
                              @" and inv.vtype = " + (int)AbMenuMaster.InvoicePOS + " and inv.pos_customer_id is not null and inv.pos_customer_id = '" + customer_info.id + @"' " +
                              " and inv.id <> '" + ABConvert.ToGuid(vid) + @"' " +
                              " order by inv.updated_at desc " +
                              @" limit 1 ",
                              
                              " select top 1 inv.updated_at, inv.vdate, inv.bill_amount, mst_item.name as item_name " +
                              @" from ((tr_invoice inv " +
                              @" left outer join tr_invoice_detail on tr_invoice_detail.vid = inv.id) " +
                              @" left outer join mst_item on mst_item.id = tr_invoice_detail.item_id) " +
                              @" where inv.enterprise_id = '" + ext_data.enterprise_id + "' and inv.company_id = '" + ext_data.company_id + "' " +
                              @" and inv.vtype = " + (int)AbMenuMaster.InvoicePOS + " and inv.pos_customer_id is not null and inv.pos_customer_id = '" + customer_info.id + @"' " +
                              " and inv.id <> '" + ABConvert.ToGuid(vid) + @"' " +
                              " order by inv.updated_at desc "
                              ), DatabaseType.Online, out queryError, true);
                // The left join on invoice lines can return one row per line, so only the item on
                // the first row reaches the summary.
                if (!AbValidateData.IsNotValidDataSet(ds_temp))
                {
                    var dr_temp = ds_temp.Tables[0].Rows[0];
                    // The column is read as "VDate" while the query names it vdate; DataRow name
                    // lookup falls back to a case-insensitive match, so this still finds the
                    // column.
                    last_bill_detail = last_bill_detail + System.Environment.NewLine + "Dated - " + ABConvert.ToDateTime(dr_temp["VDate"]).ToString("dd-MM-yyyy") + ", Bill Amount - " + ABConvert.ToDouble(dr_temp["bill_amount"]);
                    last_bill_detail = last_bill_detail + System.Environment.NewLine + "Item: " + ABConvert.ToString(dr_temp["item_name"]);
                }
                formatted_info_string = formatted_info_string + last_bill_detail;

                if (customer_info.outstanding != 0)
                {
                    formatted_info_string = formatted_info_string + System.Environment.NewLine + "Outstanding: " + customer_info.outstanding;
                }
                if (customer_info.balance_points != 0)
                {
                    formatted_info_string = formatted_info_string + System.Environment.NewLine + "Balance Points: " + customer_info.balance_points;
                }
                customer_info.formatted_info_string = formatted_info_string;
                // The last-bill text is kept in its own field as well, so callers can show it
                // apart from the full display text.
                customer_info.last_bill_detail = last_bill_detail;

                var comp_inv = ServerStatic.GetCompanyInventorySetup(ext_data);
                // The pick and pack list is loaded only when the company inventory setup takes
                // pick and pack from the party.
                if (comp_inv.pick_and_pack_option == ABPickAndPackOption.FromParty)
                {
                    var ds_pick_pack = FABDataService.GetMisc(ext_data,
                        "Select distinct master_id as id, name " +
                        @" from mst_pick_pack " +
                        @" where enterprise_id = '" + ext_data.enterprise_id + "' and company_id = '" + ext_data.company_id + @"' " +
                        @" and party_id is not null and party_id = '" + customer_info.id + "'" +
                        @" order by name", DatabaseType.Online, out queryError, true);
                    if (!AbValidateData.IsNotValidDataSet(ds_pick_pack))
                    {
                        // When pick and pack rows exist, pick_pack_list holds the table as JSON
                        // text inside the customer JSON; otherwise the field is left as the object
                        // sets it.
                        customer_info.pick_pack_list = ABConvert.DataTableToJSon(ds_pick_pack.Tables[0]);
                    }
                }

                retObject.JsonDataTable = ABConvert.ClassToJson(customer_info);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "API: " + "GetPOSCustomerLookupInfo" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
    }

    public partial class ABDataService
    {
        /// <summary>
        /// Returns active tender types for the company as JSON table text; the fixed ReplaceInQuery
        /// fragment keeps out inactive tender types, and an empty result is OK with the message "No
        /// Record Found".
        /// </summary>
        public ABGeneral.ABServiceRetObject GetAllTenderInfo()
        {
            var retObject = new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "Error");
            try
            {
                APIExtendedData ext_data = APIExtendedData.GetExtendedData(retObject);
                if (ext_data == null)
                {
                    return retObject;
                }

                string queryError = string.Empty;
                var ds = DataAccess.GetData(ext_data, DatabaseType.Online, DataAccess.GetQuerySubType.GetAllTenderInfo,
                                                                                                out queryError,
                                                                                                new QueryParamML(ParamTypeML.Guid, ext_data.enterprise_id, 0),
                                                                                                new QueryParamML(ParamTypeML.Guid, ext_data.company_id, 0),
                                                                                                new QueryParamML(ParamTypeML.ReplaceInQuery, " And mst_tender_type.inactive = 0 ")
                                                                                            );
                if (!string.IsNullOrWhiteSpace(queryError))
                {
                    return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, queryError);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return ABGeneral.AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.CUTOM_CODE, "API: " + "GetAllTenderInfo" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
    }
}
