/*
 * Serves the CRM operations of the data service: turning a lead into a draft estimate, reopening
 * leads, reassigning lead owners, storing and listing collaborators, listing leads that can be
 * recalled, and saving or showing complaint categories, complaint masters and customer complaints.
 * Most methods first fetch the request's extended data (enterprise, company, user) and return the
 * prepared error object when that comes back null. Every method with a try block logs the
 * exception and returns an error result that names the method. The lead write methods queue their
 * statements as SetDataInfo entries and send them in one DataAccess.SetData call. Reads go through
 * FABDataService.GetMisc and come back as JSON in the result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web;
using ABGeneral;
using System.ServiceModel;
using Newtonsoft.Json;
using SendGrid;
using Integration;
using System.Windows.Forms;
using System.Reflection;

namespace ABServer
{
    public partial class ABDataService
    {
        #region CRM
        /// <summary>
        /// Builds a new estimate from a lead and hands it back as JSON. The lead is loaded through
        /// the CRM display call. Party details come from the party master or from the prospect. The
        /// lead's item rows are copied, with tax looked up for each item, and a placeholder row is
        /// added when none was copied. No estimate row is written here, but the call can still save
        /// a new party and mark the prospect and its contact inactive.
        /// </summary>
        public ABServiceRetObject LeadToEstimate(String lead_id)
        {
            // Only null is rejected here; an empty string goes on to the lead display call.
            if (lead_id == null) { return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : lead_id"); }

            ABServiceRetObject _retObjectErr = new ABServiceRetObject(APIReturnCode._1000Error, "Error");
            String errorMessage = "";

            try
            {
                // When no extended data is available, the method returns the same object it passed
                // to GetExtendedData.
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(_retObjectErr, false, "");

                if (extendedData == null) { return _retObjectErr; }
                
                // _retObjectErr is reused. It now holds the lead display result, and any non-OK
                // code is returned unchanged. On success, its JsonDataTable is later overwritten
                // with the estimate and the object is returned as OK.
                _retObjectErr = FABCRMService.ABCRM_Display_Lead(lead_id, AbMenuMaster._150_CRM_LEAD);
                
                if (_retObjectErr.ReturnCode != APIReturnCode._0OK) { return _retObjectErr; }

                ABCRMLead selLead = ABConvert.JsonToClass(typeof(ABCRMLead), _retObjectErr.JsonDataTable) as ABCRMLead;
                // The voucher numbering setup for the estimate menu supplies the default prefix
                // placed on the new estimate's voucher number.
                AbIVoucherConfiguration voucher_settings = ServerStatic.GetVoucherNumberingSetup(extendedData, AbMenuMaster._1_Estimate);

                /// initialize Object
                AbEstimate newData = new AbEstimate();
                // The estimate gets a fresh id, the lead's location, the current time as its date
                // and the default prefix. Its party starts as the lead's prospect id, which is
                // replaced further down when that id turns out to be a prospect.
                newData.id = System.Guid.NewGuid().ToString();
                newData.location.SetValue(selLead.location);
                newData.vdate = ABConvert.ToDateTimeString(DateTime.Now);
                newData.voucher_number.prefix = voucher_settings.default_prefix;
                newData.party.id = selLead.prospectID.id;

                //// Party_or_Prospect

                DataSet partyDs = FABDataService.GetMisc(extendedData,
                    @"select billing_email, sales_executive_id, agent_id, billing_address, gst, contact_person, shipping_address, tax_style
                    from mst_party p
                    where p.id = '" + ABConvert.ToGuid(selLead.prospectID.id) + @"' and p.company_id = '" + extendedData.company_id + "'",
                        DatabaseType.Online, out errorMessage, true);

                // The prospect id is first looked up as a party of the company. When a row comes
                // back, the lead points at an existing party, and that party's email, salesman,
                // agent, addresses, GST number and contact person are copied.
                if (!AbValidateData.IsNotValidDataSet(partyDs))
                {
                    DataRow r = partyDs.Tables[0].Rows[0];

                    newData.party_email = ABConvert.ToString(r["billing_email"]);
                    newData.salesman.SetValue(ABConvert.ToString(r["sales_executive_id"]));
                    newData.agent.SetValue(ABConvert.ToString(r["agent_id"]));

                    newData.billing_address = ABConvert.ToString(r["billing_address"]);
                    newData.party_gst_no = ABConvert.ToString(r["gst"]);
                    newData.party_contact_person = ABConvert.ToString(r["contact_person"]);
                    newData.shipping_address = ABConvert.ToString(r["shipping_address"]);

                    // Tax style follows the company sales setup. No tax configuration gives style
                    // None, intra/inter gives style IntraInter, and any other configuration takes
                    // the party's own tax_style column. The enum is stored through GetHashCode,
                    // which for an enum returns its underlying integer value.
                    if (ServerStatic.GetCompanySalesSetup(extendedData).tax_configuration == ABTaxConfiguration._0None)
                    {
                        newData.tax_style = ABTaxStyle._0None.GetHashCode();
                    }
                    else if (ServerStatic.GetCompanySalesSetup(extendedData).tax_configuration == ABTaxConfiguration._1IntraInter)
                    {
                        newData.tax_style = ABTaxStyle._1_IntraInter.GetHashCode();
                    }
                    else
                    {
                        newData.tax_style = ABConvert.ToInt32(r["tax_style"]);
                    }
                }
                else
                {
                    // No party has that id, so the id is read as a prospect of the company. The
                    // prospect's category is matched by name to a party category of the same
                    // company, which gives the category_id used if a party is created below. The
                    // single address column fills both the billing and the shipping address.
                    partyDs = FABDataService.GetMisc(extendedData, 
                        @"select p.id, p.name, p.email, p.address, p.gst, p.contact_person, p.phone, mst_party_category.id as category_id
                        from abcrm_mst_prospect p
                        left outer join mst_common mst_category on mst_category.id = p.category_id
                        left outer join mst_party_category on (mst_party_category.name = mst_category.name and mst_party_category.company_id = '" + extendedData.company_id + @"')
                        where p.id = '" + ABConvert.ToGuid(selLead.prospectID.id) + @"' and p.company_id = '" + extendedData.company_id + "'",
                            DatabaseType.Online, out errorMessage, true);
              
                    if (!AbValidateData.IsNotValidDataSet(partyDs))
                    {
                        DataRow r = partyDs.Tables[0].Rows[0];

                        newData.party_email = ABConvert.ToString(r["email"]);

                        newData.billing_address = ABConvert.ToString(r["address"]);
                        newData.party_gst_no = ABConvert.ToString(r["gst"]);
                        newData.party_contact_person = ABConvert.ToString(r["contact_person"]);
                        newData.shipping_address = ABConvert.ToString(r["address"]);

                        // For a prospect, the style is IntraInter only under the intra/inter
                        // configuration and None in every other case, because a prospect row
                        // carries no tax style of its own.
                        if (ServerStatic.GetCompanySalesSetup(extendedData).tax_configuration == ABTaxConfiguration._0None)
                        {
                            newData.tax_style = ABTaxStyle._0None.GetHashCode();
                        }
                        else if (ServerStatic.GetCompanySalesSetup(extendedData).tax_configuration == ABTaxConfiguration._1IntraInter)
                        {
                            newData.tax_style = ABTaxStyle._1_IntraInter.GetHashCode();
                        }
                        else
                        { newData.tax_style = ABTaxStyle._0None.GetHashCode(); }

                        // A party that already has the prospect's name, or the prospect's phone (when
                        // it has one) as its billing phone, is reused before a new one is created.
                        // Quotes and backslashes are doubled because the values are placed inside SQL
                        // string literals.
                        DataSet partyDs2 = FABDataService.GetMisc(extendedData,
                            @"select p.id, p.name, p.billing_phone
                            from mst_party p
                            where (p.name = '" + ABConvert.ToString(r["name"]).Replace("\\", "\\\\").Replace("'", "''") + "' or (p.billing_phone = '" + ABConvert.ToString(r["phone"]).Replace("\\", "\\\\").Replace("'", "''") + @"' and p.billing_phone <> ''))
                                and p.company_id = '" + extendedData.company_id + "'",
                                DatabaseType.Online, out errorMessage, true);

                        // The first row of the name-or-phone match is used as the estimate's
                        // party, and the prospect is left active in this branch.
                        if (!AbValidateData.IsNotValidDataSet(partyDs2))
                        {
                            newData.party.id = ABConvert.ToString(partyDs2.Tables[0].Rows[0]["id"]);
                        }
                        else
                        {
                            /// Create Party from Prospect

                            AbIPartyMaster newParty = new AbIPartyMaster();
                            
                            // The new party takes the prospect's name as both name and print name,
                            // registered GST category, the prospect's GST number and the tax style
                            // just chosen for the estimate.
                            newParty.id = System.Guid.NewGuid().ToString();
                            newParty.name = ABConvert.ToString(r["name"]);
                            newParty.print_name = ABConvert.ToString(r["name"]);
                            newParty.gst_category = AbPartyGSTCategory._1_Registered;
                            newParty.gst = ABConvert.ToString(r["gst"]);
                            newParty.tax_style = (ABTaxStyle)newData.tax_style;

                            // Billing and shipping addresses both get the company's own country
                            // and state, plus the prospect's email, address and phone.
                            newParty.billing_address.country = ServerStatic.GetCompanyBasicSetup(extendedData).address.country;
                            newParty.billing_address.state = ServerStatic.GetCompanyBasicSetup(extendedData).address.state;
                            newParty.billing_address.email = ABConvert.ToString(r["email"]);
                            newParty.billing_address.address = ABConvert.ToString(r["address"]);
                            newParty.billing_address.phone = ABConvert.ToString(r["phone"]);

                            newParty.shipping_address.country = ServerStatic.GetCompanyBasicSetup(extendedData).address.country;
                            newParty.shipping_address.state = ServerStatic.GetCompanyBasicSetup(extendedData).address.state;
                            newParty.shipping_address.email = ABConvert.ToString(r["email"]);
                            newParty.shipping_address.address = ABConvert.ToString(r["address"]);
                            newParty.shipping_address.phone = ABConvert.ToString(r["phone"]);

                            newParty.party_category_id = ABConvert.ToString(r["category_id"]);

                            newParty.contact_person = ABConvert.ToString(r["contact_person"]);

                            // The party is placed under the company's default Sundry Debtors
                            // ledger, taken from the finance setup.
                            newParty.under_ledger_id = ServerStatic.GetCompanyFinanceSetup(extendedData).GetDefaultLedger(ABDefaultLedger._2_SundryDebtors).id;

                            // The party id was generated above, so it can be put on the estimate
                            // once the save succeeds. _retObjectErr now holds the party save
                            // result rather than the lead data.
                            _retObjectErr = FABDataService.SaveUpdate_Party(extendedData, AbMenuMaster._2101_PARTY, true, newParty);

                            // When saving the new party fails, the error is returned and the
                            // prospect stays as it was. Once the party is saved, the prospect and
                            // its contact row are marked inactive, the party taking their place.
                            if (_retObjectErr.ReturnCode != APIReturnCode._0OK) {

                                return _retObjectErr;
                            
                            }

                            // Both updates go in one ExecuteMisc call keyed by the prospect id.
                            // The contact table is matched on that same id. The result of this
                            // call is not checked.
                            FABDataService.ExecuteMisc(extendedData,
                                @"update abcrm_mst_contact set inactive = 1 where id = '" + ABConvert.ToGuid(selLead.prospectID.id) + "';" +
                                @"update abcrm_mst_prospect set inactive = 1 where id = '" + ABConvert.ToGuid(selLead.prospectID.id) + "';",
                                DatabaseType.Online);
                            
                            // The estimate now points at the new party instead of the prospect id
                            // it started with.
                            newData.party.id = newParty.id;
                        }
                    }
                }

                // The estimate category id is looked up by the name "Default" in the estimate
                // category master list.
                newData.category.id = FABImportService.GetID(extendedData, AbMasterListType._20_Estimate_Category,
                    "Default", "", true, "",
                    null, AbMenuMaster._0_UNDEFINED, "", "");

                // The estimate uses the company's base currency at conversion rate 1, with no
                // payment link. It starts with empty billing charges, which the item loop then
                // adds to.
                newData.currency_code = ServerStatic.GetCompanyGeneralSetup(extendedData).base_currency_code;
                
                newData.conversion_rate = 1;
                
                newData.payment_link = AbPaymentLink._0_None;
                
                newData.document_billing_charges = new AbIDocumentBillingCharges();

                newData.remark = "Lead To Estimate";

                newData.attachments = selLead.attachments;

                /// add lead items in estimate
                bool item_not_added = false;
                // Only lead rows whose item id converts to a non-empty Guid are copied.
                // item_not_added turns true as soon as one row is copied. It stays false when the
                // lead has no rows or none with an item.
                newData.item_detail = new List<AbItemDetail>();

                if (selLead != null && selLead.item_detail != null && selLead.item_detail.Count > 0)
                {
                    foreach (var row in selLead.item_detail)
                    {
                        if (ABConvert.ToGuid(row.item.id) != Guid.Empty)
                        {
                            item_not_added = true;

                            AbItemDetail detail_row = new AbItemDetail();

                            detail_row.id = System.Guid.NewGuid().ToString();

                            detail_row.item.SetValue(row.item);
                            detail_row.unit.SetValue(row.unit);
                            detail_row.qty = row.qty;
                            detail_row.rate = row.rate;
                            detail_row.amount = row.amount;
                            detail_row.remark = row.remark;
                            detail_row.item_info = row.item_info;

                            // Item info is fetched as a sales lookup for the estimate's party,
                            // location, date and estimate menu. On success, the row takes the tax
                            // code id, name and rate. Otherwise it keeps the tax values the new
                            // row started with.
                            ABServiceRetObject _retObject = FABDataService.GetItemInfo(extendedData, detail_row.item.id,
                                newData.gst_type, newData.location.id, newData.party.id, "", newData.id
                                , newData.vdate,
                                AbMenuMaster._1_Estimate, "", "", 0, "", "", AbGetItemInfoCallingFrom._1_Sales);

                            if (_retObject.ReturnCode == APIReturnCode._0OK)
                            {
                                AbIItemInfo temp = ABConvert.JsonToClass(typeof(AbIItemInfo), _retObject.JsonDataTable) as AbIItemInfo;
                                
                                detail_row.tax.id = temp.tax_code_id;
                                detail_row.tax.name = temp.tax_code_name;
                                detail_row.tax_rate = temp.tax_rate;
                            }

                            // The taxable value equals the lead row's amount, and tax is a
                            // percentage of it. For example, amount 1000 at rate 18 gives tax 180.
                            // Each copied row adds its amount, taxable value and tax to the
                            // document totals.
                            detail_row.taxable = row.amount;
                            detail_row.tax_amount = (detail_row.taxable * detail_row.tax_rate / 100);

                            newData.document_billing_charges.bill_value += detail_row.amount;
                            newData.document_billing_charges.taxable_total += detail_row.taxable;
                            newData.document_billing_charges.tax_amount_total += detail_row.tax_amount;
                            
                            // The parent fields tie the estimate row back to the lead. They hold
                            // the lead id, its voucher number as both number and reference, its
                            // date, the lead menu code as voucher type and the lead row's id.
                            detail_row.parent.vid = selLead.id;
                            detail_row.parent.vno = selLead.voucher_number.vno;
                            detail_row.parent.date = selLead.vdate;
                            detail_row.parent.ref_no = selLead.voucher_number.vno;
                            detail_row.parent.ref_date = selLead.vdate;
                            detail_row.parent.vtype = AbMenuMaster._150_CRM_LEAD.GetHashCode();
                            detail_row.parent.detail_id = row.id;

                            newData.item_detail.Add(detail_row);
                        }
                    }

                    // The bill amount is set once, after the loop, and only when the lead had
                    // rows. For example, rows of 1000 at 18% and 500 at 5% give a taxable total of
                    // 1500 plus tax of 205, so 1705. The bill value holds the plain sum of the
                    // amounts.
                    newData.document_billing_charges.bill_amount = newData.document_billing_charges.taxable_total +newData.document_billing_charges.tax_amount_total;
                }

                // When no lead row was copied, one row is built from the first item that the limit
                // 1 query returns for the company, with quantity 1 and zero rate and amount. The
                // totals are left as they were. If the company has no items, reading the first row
                // throws and the catch block returns an error.
                if (item_not_added == false)
                {
                    AbItemDetail detail_row = new AbItemDetail();
                    DataRow item = FABDataService.GetMisc(extendedData,
                        @"select *
                    from mst_item i
                    where i.company_id = '" + extendedData.company_id + @"'
                    limit 1 ",
                   DatabaseType.Online, out errorMessage, true).Tables[0].Rows[0];

                    detail_row.id = System.Guid.NewGuid().ToString();

                    detail_row.item.SetValue(ABConvert.ToString(item["id"]));
                    detail_row.print_description = ABConvert.ToString(item["sales_description"]);
                    detail_row.unit.SetValue(ABConvert.ToString(item["stock_unit_id"]));
                    detail_row.qty = 1;
                    detail_row.rate = 0;
                    detail_row.amount = 0;
                    detail_row.remark = "";
                    detail_row.item_info = new AbIItemInfoInDisplay();
                    // The item info flags and factors come straight from the item's columns, and
                    // unit_option comes from the Separate_pack_unit column. SetPackUnitApplicable
                    // runs only after these fields are filled.
                    detail_row.item_info.pack_vs_gpack = ABConvert.ToDouble(item["pack_vs_gpack"]);
                    detail_row.item_info.rate_per = ABConvert.ToDouble(item["rate_per"]);
                    detail_row.item_info.serial_tracking = ABConvert.ToInt32(item["serial_tracking"]);
                    detail_row.item_info.stock_vs_pack = ABConvert.ToDouble(item["stock_vs_pack"]);
                    detail_row.item_info.sub_item_applicable = ABConvert.ToInt32(item["sub_item_applicable"]) == 1;
                    detail_row.item_info.unit_option = (ABUnitOption)ABConvert.ToInt32(item["Separate_pack_unit"]);
                    detail_row.item_info.SetPackUnitApplicable();
                    detail_row.item_info.batch_wise_inventory = ABConvert.ToInt32(item["batch_wise_inventory"]) == 1;

                    detail_row.parent.vid = selLead.id;
                    detail_row.parent.vno = selLead.voucher_number.vno;
                    detail_row.parent.date = selLead.vdate;
                    detail_row.parent.ref_no = selLead.voucher_number.vno;
                    detail_row.parent.ref_date = selLead.vdate;
                    detail_row.parent.vtype = AbMenuMaster._150_CRM_LEAD.GetHashCode();
                    // This row has no lead row to point to, so detail_id gets a fresh Guid rather
                    // than a lead detail id.
                    detail_row.parent.detail_id = System.Guid.NewGuid().ToString();

                    newData.item_detail.Add(detail_row);

                }

                // The GST type on the returned estimate is fixed at 0.
                newData.gst_type = 0;

                // The estimate replaces the lead JSON in the reused result object, and ReturnOK
                // marks that object as successful.
                _retObjectErr.JsonDataTable = ABConvert.ClassToJson(newData);

                return AbGeneralFunction.ReturnOK(_retObjectErr);
            }
            catch (Exception ex)
            {
                // The exception is logged, and the message goes back after the "API:
                // LeadToEstimate" prefix and a line break.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode._1000Error, "API: LeadToEstimate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Reopens a lead by setting its stage to the status id that the lead stage master gives
        /// for the Open stage. The update is limited to the caller's enterprise and company, so an
        /// id belonging to another company updates no row.
        /// </summary>
        public ABServiceRetObject RecallLead(String id)
        {
            ABServiceRetObject retObject;
            retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            // Only null is rejected. Any other id is converted with ABConvert.ToGuid before it
            // goes into the update.
            if (id == null) { return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : id"); }

            List<SetDataInfo> dataList = new List<SetDataInfo>();

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");

                if (extendedData == null) { return retObject; }

                // The Open stage is looked up by its enum value in the lead stage master to get
                // the company's status row id.
                string statusid = FABCRMService.GetStatusID(extendedData, AbMenuMaster._2088_LEAD_STAGE, AbLeadStage._1_OPEN.GetHashCode());

                dataList.Add(new SetDataInfo(DatabaseType.Online,
                       DataAccess.SetQuerySubType.ExecuteMisc,
                       new QueryParamML[] {
                        new QueryParamML(ParamTypeML.ReplaceInQuery,
                        @"Update abcrm_tr_lead set lead_stage_id = '" + statusid + @"' 
                            where enterprise_id = '" + extendedData.enterprise_id + @"'
                            and company_id = '" + extendedData.company_id + @"' 
                            and id = '" + ABConvert.ToGuid(id) + @"'",
                        0) }));

              // The single update is sent through SetData, and that call's result is returned as
              // it is.
              return DataAccess.SetData(extendedData, dataList);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode._1000Error, "API: RecallLead " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Gives one owner to one or more leads of the caller's enterprise and company. vid may
        /// hold several lead ids separated by commas.
        /// </summary>
        public ABServiceRetObject UpdateLeadOwner(String vid, String owner_id)
        {
            if (vid == null) { return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : vid"); }

            if (owner_id == null) { return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : owner_id"); }

            List<SetDataInfo> dataList = new List<SetDataInfo>();
            ABServiceRetObject retObject;
            retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");

                if (extendedData == null) { return retObject; }

                // Spaces and single quotes are removed before splitting, so " a , b" yields "a"
                // and "b". Parts that do not convert to a non-empty Guid are skipped. Each
                // remaining lead gets its own update, and all of them are sent together.
                vid = vid.Replace(" ", "").Replace("'", "");
                foreach (string v_id in vid.Split(','))
                {
                    if (ABConvert.ToGuid(v_id) != Guid.Empty)
                    {
                        dataList.Add(new SetDataInfo(DatabaseType.Online,
                            DataAccess.SetQuerySubType.ExecuteMisc,
                            new QueryParamML[] {
                                new QueryParamML(ParamTypeML.ReplaceInQuery,
                                    @"Update abcrm_tr_lead set owner_id = '" + ABConvert.ToGuid(owner_id) + @"' 
                                    where enterprise_id = '" + extendedData.enterprise_id + @"'
                                    and company_id = '" + extendedData.company_id + @"' 
                                    and id = '" + v_id + @"'",
                                    0) }));
                    }
                }

                // When no part of vid is a valid Guid, the list stays empty and is passed to
                // SetData as it is.
                return DataAccess.SetData(extendedData, dataList);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: UpdateLeadOwner " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Replaces the collaborators of one or more records. For each valid id in vid, the
        /// existing collaborator rows of type None are deleted, then one row is inserted for each
        /// valid Guid in detail. An empty detail list therefore only clears them, and a Guid
        /// repeated in detail is inserted once per occurrence.
        /// </summary>
        public ABServiceRetObject SaveCollaborators(AbMenuMaster vtype, String vid, List<string> detail)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            if (detail == null)
            {
                return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : detail");
            }

            List<SetDataInfo> dataList = new List<SetDataInfo>();

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");

                if (extendedData == null) { return retObject; }

                // vid is cleaned and split exactly as in UpdateLeadOwner, so several records can
                // be given the same collaborator list in one call.
                vid = vid.Replace(" ", "").Replace("'", "");
                foreach (string v_id in vid.Split(','))
                {
                    if (ABConvert.ToGuid(v_id) != Guid.Empty)
                    {
                        // Each record's delete is queued ahead of its inserts in the same list, so
                        // the new set replaces the old one in a single SetData call. The delete
                        // matches on vid and type only, not on vtype.
                        dataList.Add(new SetDataInfo(DatabaseType.Online,
                               DataAccess.SetQuerySubType.ExecuteMisc,
                               new QueryParamML[] {
                                new QueryParamML(ParamTypeML.ReplaceInQuery,
                                    @"Delete From abcrm_collaborators 
                                    where enterprise_id = '" + extendedData.enterprise_id + @"'
                                    and company_id = '" + extendedData.company_id + @"' 
                                    and vid = '" + v_id +@"' 
                                    and type = "+ ABCRM_Collaborator._1_None.GetHashCode() , 0) }));

                        foreach (string dtl in detail)
                        {
                            // Entries of detail that are not valid GUIDs are skipped without any
                            // error.
                            if (AbValidateData.IsValidGUID(dtl))
                            {
                                // Each inserted row gets a fresh id and the current time, then
                                // enterprise, company, the vtype code, the record id, the contact
                                // id from detail and the None collaborator type, listed in this
                                // order.
                                dataList.Add(new SetDataInfo(DatabaseType.Online,
                                  DataAccess.SetQuerySubType.SaveCollaborators,
                                  new QueryParamML[]{
                                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid().ToString(),0),
                                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now,0),
                                    new QueryParamML(ParamTypeML.Guid,extendedData.enterprise_id,0),
                                    new QueryParamML(ParamTypeML.Guid,extendedData.company_id,0),
                                    
                                    new QueryParamML(ParamTypeML.Int,vtype.GetHashCode(),0),
                                    new QueryParamML(ParamTypeML.Guid,v_id,0),
                                    new QueryParamML(ParamTypeML.Guid,dtl,0),
                                    new QueryParamML(ParamTypeML.Int,ABCRM_Collaborator._1_None.GetHashCode(),0)
                                  }));
                            }
                        }
                    }
                }

                return DataAccess.SetData(extendedData, dataList);

            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: SaveCollaborators " + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Lists the company's leads whose stage is one of the lead stage master entries with
        /// code_no 2 or 3, newest lead date first. These are the leads shown for recall.
        /// </summary>
        public ABServiceRetObject GetLeadToRecall()
        {
            ABServiceRetObject retObject;
            retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            try
            {
                
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");
              
                if (extendedData == null) { return retObject; }

                string errorMessage = string.Empty;
                string add_wher_cond = "";
                if (!FABConfigurationService.IsAdmin(extendedData))
                {

                    // A non-admin sees a lead only when at least one of its collaborators is a
                    // contact whose office phone equals the user's phone number. A missing phone
                    // is compared as an empty string. Quotes and backslashes are doubled because
                    // the value sits inside an SQL string literal.
                    add_wher_cond = " and (select count(*) from abcrm_collaborators left outer join abcrm_mst_contact on abcrm_mst_contact.id = abcrm_collaborators.contact_id where abcrm_collaborators.vid = l.id and abcrm_mst_contact.off_phone = '" + (extendedData.user_phone_no ?? "").Replace("\\", "\\\\").Replace("'", "''") + "') > 0 ";
                    
                }
                // A lead's contact_id may point at a prospect or at a contact. When a prospect
                // matches, its contact person (or its name when that is empty) and its phone are
                // shown. Otherwise the contact's name and office phone are shown. The newest
                // communication by updated_at supplies the last remark and its date.
                DataSet myds = FABDataService.GetMisc(extendedData, new Query(
                    @"Select l.id, mst_location.name as location_name, l.vno,
                    l.vdate, (case when abcrm_mst_prospect.id is not null then (Case when ifnull(abcrm_mst_prospect.contact_person, '') <> '' then abcrm_mst_prospect.contact_person else abcrm_mst_prospect.name end) else abcrm_mst_contact.name end) as contact_name, 
                    (case when abcrm_mst_prospect.id is not null then abcrm_mst_prospect.phone else abcrm_mst_contact.off_phone end) as contact_phone, l.description, l.expected_deal_value, 
                    mst_closure_reason.name as closure_reason_name, l.closure_reason_remark, mst_source.name as source_name, partner.name as partner_name, 
                    mst_owner.name as owner_name, 
                    (select remark from abcrm_tr_communication where contact_lead_id = l.id order by updated_at desc limit 1) as last_communication_remark, 
                    (select updated_at from abcrm_tr_communication where contact_lead_id = l.id order by updated_at desc limit 1) as last_communication_date 
                    from abcrm_tr_lead l 
                    left outer join mst_location on mst_location.id = l.branch_id 
                    left outer join abcrm_mst_contact on abcrm_mst_contact.id = l.contact_id 
                    left outer join abcrm_mst_prospect on abcrm_mst_prospect.id = l.contact_id 
                    left outer join mst_common mst_closure_reason on mst_closure_reason.id = l.closure_reason_id 
                    left outer join mst_common mst_source on mst_source.id = l.source_id 
                    left outer join abcrm_mst_contact partner on partner.id = l.partner_id 
                    left outer join abcrm_mst_contact mst_owner on mst_owner.id = l.owner_id 
                    where l.enterprise_id = '" + extendedData.enterprise_id + @"' and l.company_id = '" + extendedData.company_id + "' " + add_wher_cond + @" and ifnull(l.lead_stage_id,'') in 
                        (select ID from mst_common where company_id = '"+extendedData.company_id+@"' and master_type = "+AbMenuMaster._2088_LEAD_STAGE.GetHashCode() +@" and code_no in (2,3))
                    order by l.vdate desc "), DatabaseType.Online, out errorMessage, true);

                // A query error comes back as an error result. An empty result is still OK but
                // carries no JsonDataTable, so callers must accept OK without data.
                if (!String.IsNullOrWhiteSpace(errorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode._1000Error, errorMessage);
                }

                if (AbValidateData.IsNotValidDataSet(myds))
                {
                    return new ABServiceRetObject(APIReturnCode._0OK, "");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(myds.Tables[0]);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: GetLeadToRecall" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Returns the collaborators of one record in one of two shapes, depending on the client.
        /// </summary>
        public ABServiceRetObject GetCollaborators(String vid)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            if (vid == null)
            {
                return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : vid");
            }

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");

                if (extendedData == null) { return retObject; }

                string errorMessage = string.Empty;

                DataSet dt = null;

                // Desktop clients, or any client while offline mode is set, get every contact of
                // type Other. Each row carries a checked count of that contact's None-type
                // collaborator rows for this record, so 0 means not selected.
                if (extendedData.GetClientType() == ABClientType.Desktop || offlineparameters.offlinemode)
                {
                    dt = FABDataService.GetMisc(extendedData, new Query(
                    @"Select abcrm_mst_contact.master_type as vtype, abcrm_mst_contact.id, abcrm_mst_contact.name, abcrm_mst_contact.code, 
                    '' as master_type, (select count(*) from abcrm_collaborators where contact_id = abcrm_mst_contact.id and vid = '" + ABConvert.ToGuid(vid) + @"' and type = " + ABCRM_Collaborator._1_None.GetHashCode() + @") as checked 
                    from abcrm_mst_contact 
                    Where abcrm_mst_contact.enterprise_id = '" + extendedData.enterprise_id + @"' and abcrm_mst_contact.company_id = '" + extendedData.company_id + @"' 
                    and contact_type = " + ABCRM_ContactType._5_Other.GetHashCode() + @" order by abcrm_mst_contact.name ",
                    @" Select abcrm_mst_contact.master_type as vtype, abcrm_mst_contact.id, abcrm_mst_contact.name, abcrm_mst_contact.code, 
                    '' as master_type, (select count(*) from abcrm_collaborators where contact_id = abcrm_mst_contact.id and vid = '" + ABConvert.ToGuid(vid) + @"' and type = " + ABCRM_Collaborator._1_None.GetHashCode() + @") as checked 
                    from abcrm_mst_contact 
                    Where abcrm_mst_contact.enterprise_id = '" + extendedData.enterprise_id + @"' and abcrm_mst_contact.company_id = '" + extendedData.company_id + @"' 
                    and contact_type = " + ABCRM_ContactType._5_Other.GetHashCode() + @" order by abcrm_mst_contact.name "), DatabaseType.Online, out errorMessage, true);

                    // The blank master_type column is filled from vtype by UpdateMenuString. This
                    // runs before the dataset checks further down.
                    FABUtilityService.UpdateMenuString(extendedData, dt.Tables[0], "master_type", "vtype");

                    
                }
                else
                {
                    // Other clients get only the contact ids of the record's None-type
                    // collaborators.
                    dt = FABDataService.GetMisc(extendedData, new Query(
                  @" select contact_id 
                    from abcrm_collaborators
                    where vid = '" + ABConvert.ToGuid(vid) + @"' and type = " + ABCRM_Collaborator._1_None.GetHashCode() + @" "), DatabaseType.Online, out errorMessage, true);


                }


                // Errors and empty results are handled as in GetLeadToRecall: an error message
                // becomes an error result, and no rows gives OK with no data.
                if (!String.IsNullOrWhiteSpace(errorMessage))
                {
                    return new ABServiceRetObject(APIReturnCode._1000Error, errorMessage);
                }

                if (AbValidateData.IsNotValidDataSet(dt))
                {
                    return new ABServiceRetObject(APIReturnCode._0OK, "");
                }

                retObject.JsonDataTable = ABConvert.DataTableToJSon(dt.Tables[0]);

                return AbGeneralFunction.ReturnOK(retObject);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: GetCollaborators" + Environment.NewLine + ex.Message.ToString());
            }

        }

        /// <summary>
        /// Checks that extended data is available, then hands the work to the shared complaint
        /// category save, passing is_new_mode through.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ComplaintCategory(Boolean is_new_mode, ABIComplaintCategory master)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");
             
                if (extendedData == null) { return retObject; }

                return FABDataService.SaveUpdate_ComplaintCategory(extendedData, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: SaveUpdate_ComplaintCategory" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes straight through with the complaint category menu code. It fetches no extended
        /// data and catches no exception here.
        /// </summary>
        public ABServiceRetObject Display_ComplaintCategory(String id)
        {
            return FABDataService.Display_ComplaintCategory(AbMenuMaster._2073_COMPLAINT_CATEGORY, id);
        }

        /// <summary>
        /// Follows the same pattern as the complaint category save, but for complaint masters.
        /// </summary>
        public ABServiceRetObject SaveUpdate_ComplaintMaster(Boolean is_new_mode, ABIComplaintMaster master)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(retObject, false, "");
                if (extendedData == null) { return retObject; }

                return FABDataService.SaveUpdate_ComplaintMaster(extendedData, is_new_mode, master);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: SaveUpdate_ComplaintMaster" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Passes straight through with the complaint master menu code, like the category display.
        /// </summary>
        public ABServiceRetObject Display_ComplaintMaster(String id)
        {
            return FABDataService.Display_ComplaintMaster(AbMenuMaster._2074_COMPLAINT_MASTER, id);
        }

        /// <summary>
        /// The complaint must be present and must name a customer whose id is a valid GUID. Both
        /// checks run before extended data is fetched, so bad input gets code 99 instead of the
        /// generic error.
        /// </summary>
        public ABServiceRetObject SaveUpdate_CustomerComplaint(Boolean is_new_mode, ABCustomerComplaint data)
        {
            if (data == null) { return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : data"); }

            if (!AbValidateData.IsValidGUID(data.customer.id)) { return new ABServiceRetObject(APIReturnCode._99, "Invalid Input : customer.id"); }

            ABServiceRetObject _retObjectErr = new ABServiceRetObject(APIReturnCode._1000Error, "Error");

            try
            {
                APIExtendedData extendedData = APIExtendedData.GetExtendedData(_retObjectErr, false, "");

                if (extendedData == null) { return _retObjectErr; }

                return FABDataService.SaveUpdate_CustomerComplaint(extendedData, is_new_mode, data);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");

                return new ABServiceRetObject(APIReturnCode._1000Error, "API: SaveUpdate_CustomerComplaint" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion CRM
    }
}
