/*
 * Serves three read-and-update requests around parties and sales or purchase targets, and each
 * starts from an Error result and gets its extended data from it. ConnectCustomerToCVSS keeps the
 * valid party ids, reads those customers, runs one update over the same id list, and then queues
 * one email for each customer row that has a billing email. DisplayTargetEvaluation loads the
 * target template and picks master tables and join conditions from its settings. It builds one
 * query that returns the stored targets along with a correlated sum of actual invoice figures,
 * then works out the incentive for each row in memory. DisplayTargetAllocation builds an entry
 * grid from the target-for rows crossed with the target-on rows and the slabs, fills in stored
 * targets for 12 periods, and returns period labels alongside. Any exception is logged and turned
 * into an Error result that carries the method name and message.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net.Security;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Web;
using System.Xml.Linq;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region CVSS
        /// <summary>
        /// Takes party ids as strings; a null list is rejected at once, and ids that are not valid
        /// GUIDs are skipped rather than rejected.
        /// </summary>
        public ABServiceRetObject ConnectCustomerToCVSS(List<string> party_list)
        {
            if (party_list == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: party_list");
            }

            // This Error result is passed to GetExtendedData, so when no extended data comes back
            // it is what the caller receives.
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret);
                if (ext == null)
                {
                    return ret;
                }

                // GetData writes any error text into queryCount, and a non-empty value is treated
                // as a failed read.
                string queryCount = string.Empty;
                string _tmpStrINQry = string.Empty;

                // Each valid id is wrapped in single quotes and followed by a comma. For example,
                // a valid id a, then "bad", then a valid id b give 'a','b', with a trailing comma.
                foreach (string party_id in party_list)
                {
                    if (AbValidateData.IsValidGUID(party_id))
                    {
                        _tmpStrINQry = _tmpStrINQry + "'" + party_id + "',";
                    }
                }

                // If no id was valid the list is empty, so the call returns before any query runs.
                if (string.IsNullOrWhiteSpace(_tmpStrINQry))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: party_list");
                }
                    
                // Drops the trailing comma. This is safe because the string is known to be
                // non-empty here and always ends with a comma.
                _tmpStrINQry = _tmpStrINQry.Remove(_tmpStrINQry.Length - 1);

                // The quoted list is spliced into the query text through ReplaceInQuery. The rows
                // returned here supply every mail field used below.
                DataSet _ds = DataAccess.GetData(ext, DatabaseType.Online, DataAccess.GetQuerySubType.GetCustomerInfoForCVSS_Connect, out queryCount,
                    new QueryParamML(ParamTypeML.Guid, ext.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, _tmpStrINQry));

                // The error text itself becomes the message of the returned Error result.
                if (!string.IsNullOrWhiteSpace(queryCount))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, queryCount);
                }

                // When none of the ids match a customer, no update runs and no mail is sent.
                if (ABConvert.IsEmptyDataSet(_ds))
                {
                    return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: party_list");
                }

                // The update reuses the same quoted id list, and it runs before any mail, so mails
                // only go out after it succeeds.
                List<SetDataInfo> setInfo = new List<SetDataInfo>();
                setInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdatePartyForConnectToCVSS, new QueryParamML(ParamTypeML.Guid, ext.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, ext.company_id),
                    new QueryParamML(ParamTypeML.ReplaceInQuery, _tmpStrINQry)));

                ret = DataAccess.SetData(ext, setInfo);

                // A failed update is returned unchanged and no email is sent.
                if (ret.ReturnCode != APIReturnCode.Success)
                {
                    return ret;
                }

                // Walks the rows that were read before the update ran.
                foreach (DataRow dr in _ds.Tables[0].Rows)
                {
                    string toEmail = ABConvert.ToString(dr["billing_email"]);

                    // Rows with a blank billing email are skipped for mail, but the update above
                    // has already covered them.
                    if (!string.IsNullOrWhiteSpace(toEmail))
                    {
                        MailDetail mail = new MailDetail();
                        mail.emailAddressTo = toEmail;
                        mail.mailtype = mailtypes.Company_connect_to_CVSS;
                        mail.name = ABConvert.ToString(dr["name"]);
                        // The subject is the company name followed by a fixed suffix.
                        mail.strSubject = ABConvert.ToString(dr["company_name"]) + " - Access Your Account";

                        // The body is HTML with <Br> line breaks, and it fills in the row's
                        // company code and uses the billing email as the user name.
                        mail.strMessage = "Dear Sir/Madam, <Br> <Br> " +
                            " We are pleased to update that now you can Login directly to our ERP System CalveRia and get access to your account statement, place order directly with us from the portal, check outstanding and many other facilities <Br> <Br> " +
                            "To Access our portal use url https://Solution.CalveRia.com/#/loginCVSS <Br>  Company Code : " + ABConvert.ToString(dr["company_code"]) + "<Br> UserName : " + ABConvert.ToString(dr["billing_email"]) + "<Br> Password : 123456 <Br> <Br>  " +
                            "Hope the new system will facilitate in expediting services required from our end. <Br> Please contact us in case you face any issue <Br> Thanking you <Br> for " + ABConvert.ToString(dr["company_name"]);
                        
                        // The sender display name is the company name from the same row.
                        mail.emailfromDisplayName = ABConvert.ToString(dr["company_name"]);

                        // adding some info
                        mail.other_info = ABConvert.ToString(dr["mobile_access_password"]) + "|" +
                            ABConvert.ToString(dr["contact_person"]) + "|" + ABConvert.ToString(dr["company_code"]);

                        // The result of SendEmail is not checked, so the method reports Success
                        // whatever happens to each mail.
                        AbAsysncService.SendEmail(ext, mail);
                    }
                }

                // Success carries an empty message and no data.
                return new ABServiceRetObject(APIReturnCode.Success, "");
            }
            catch (Exception Ex)
            {
                // The exception is logged before it is turned into a return value, so the caller
                // only sees the message text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: ConnectCustomerToCVSS " + Environment.NewLine + Ex.Message.ToString());
            }
        }
        #endregion

        #region Target Allocatin
        /// <summary>
        /// Compares stored targets for a template and an exact period with actual invoice totals,
        /// and adds an incentive_amount column to the result.
        /// </summary>
        public ABServiceRetObject DisplayTargetEvaluation(ABTargetAllocationInput info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: info"); 
            }

            // template_id is spliced into SQL text as a quoted literal, so it must be a valid GUID
            // before any query is built.
            if (!AbValidateData.IsValidGUID(info.template_id))
            {
                return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: template_id");
            }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret);
                if (ext == null)
                {   return ret; }

                // Get Template Info
                ret = FABDataService.Display_TargetTemplate(ext, info.template_id);
                if (ret.ReturnCode != APIReturnCode.Success)
                { return ret; }

                // Every later choice of table, measure, filter and incentive rule comes from these
                // template settings.
                AbITargetTemplateInfo tempInfo = ABConvert.JsonToClass(typeof(AbITargetTemplateInfo), ret.JsonDataTable) as AbITargetTemplateInfo;

                // The same two dates bound the invoice date range and also have to match an
                // allocation's from_date and to_date exactly, by year, month and day.
                DateTime fromDate = ABConvert.ToDateTimeFromString(info.from_date);
                DateTime toDate = ABConvert.ToDateTimeFromString(info.to_date);

                string queryCount = "";
                string queryStr = "";
                string queryStrActual = "";
                string queryTarget = "";
                string queryActual = "";
                string tableTargetFor = "";
                string tableTargetOn = "";
                string tableTargetActual = "";
                // vtype is only used in the common-for-all query, as the master_type filter on the
                // target-for table.
                AbMenuMaster vtype = AbMenuMaster.None;

                // Only Target_Evaluation_Sales uses the sales mapping, and any other master_type
                // falls through to the purchase mapping. target_for is compared with GetHashCode
                // of the enum members.
                if (info.master_type == AbMenuMaster.Target_Evaluation_Sales)
                {
                    if (tempInfo.target_for == AbTargetForSales.Customer.GetHashCode())
                    {
                        // Each branch picks the master table that is aliased as mst_target_for,
                        // and a condition that ties invoice rows to that master row inside the
                        // actual-sum subquery.
                        tableTargetFor = "mst_party";
                        tableTargetActual = " and inv.party_id = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Customer_Master;
                    }
                    else if (tempInfo.target_for == AbTargetForSales.Customer_Category.GetHashCode())
                    {
                        tableTargetFor = "mst_party_category";
                        tableTargetActual = " and mst_party.party_category_id = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Customer_Category_Master;
                    }
                    else if (tempInfo.target_for == AbTargetForSales.Salesman.GetHashCode())
                    {
                        tableTargetFor = "mst_sales_executive";
                        tableTargetActual = " and ifnull(det.salesman_id, '') = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Salesman_Master;
                    }
                    else if (tempInfo.target_for == AbTargetForSales.Agent.GetHashCode())
                    {
                        tableTargetFor = "mst_agent_broker";
                        tableTargetActual = " and ifnull(inv.agent_id, '') = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Agent_Master;
                    }
                }
                else
                {
                    if (tempInfo.target_for == AbTargetForPurchase.Vendor.GetHashCode())
                    {
                        tableTargetFor = "mst_party";
                        tableTargetActual = " and inv.party_id = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Vendor_Master;
                    }
                    else if (tempInfo.target_for == AbTargetForPurchase.Vendor_Category.GetHashCode())
                    {
                        tableTargetFor = "mst_party_category";
                        tableTargetActual = " and mst_party.party_category_id = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Vendor_Master;
                    }
                    else if (tempInfo.target_for == AbTargetForPurchase.Agent.GetHashCode())
                    {
                        tableTargetFor = "mst_agent_broker";
                        tableTargetActual = " and ifnull(inv.agent_id, '') = ifnull(mst_target_for.id, '') ";
                        vtype = AbMenuMaster.Agent_Master;
                    }
                }

                // Restricts the result to the listed target-for ids. For example, "x,y" with only
                // y valid gives in ('y'), and a list with no valid id gives in (''), which matches
                // no master id.
                if (!string.IsNullOrWhiteSpace(info.target_for_id))
                {
                    queryStr = queryStr + " and mst_target_for.id in (" + BuildGuidInList(info.target_for_id) +
                        ") ";
                }

                // Each target-on choice adds a second invoice condition. Overall adds none, so its
                // actual sums every item that passes the target-for condition.
                if (tempInfo.target_on == AbTargetOn.Item)
                {
                    tableTargetOn = "mst_item";
                    tableTargetActual += " and det.item_id = ifnull(mst_target_on.id, '') ";
                }
                else if (tempInfo.target_on == AbTargetOn.Item_Group)
                {
                    tableTargetOn = "mst_item_group";
                    tableTargetActual += " and mst_item.group_id = ifnull(mst_target_on.id, '') ";
                }
                else if (tempInfo.target_on == AbTargetOn.Brand)
                {
                    tableTargetOn = "mst_brand";
                    tableTargetActual += " and mst_item.brand_id = ifnull(mst_target_on.id, '') ";
                }
                else if (tempInfo.target_on == AbTargetOn.Overall)
                {
                    tableTargetOn = "mst_common";
                }

                // A target_on_id filter has no meaning for Overall, so it is applied only to the
                // other target-on kinds.
                if (tempInfo.target_on != AbTargetOn.Overall && !string.IsNullOrWhiteSpace(info.target_on_id))
                {
                    queryStr = queryStr + " and mst_target_on.id in (" + BuildGuidInList(info.target_on_id) +
                        ") ";
                }

                string mSelectMeasureString = "";

                // Picks the expression that is summed as the actual. For example, Amount sums qty
                // times effective_rate, and a null rate counts as 0.
                if (tempInfo.target_of == AbTargetOf.Amount)
                {
                    mSelectMeasureString = " det.qty * ifnull(det.effective_rate, 0) ";
                }
                else if (tempInfo.target_of == AbTargetOf.Taxable_Amount)
                {
                    mSelectMeasureString = " det.taxable ";
                }
                else if (tempInfo.target_of == AbTargetOf.Qty)
                {
                    mSelectMeasureString = " det.qty ";
                }
                else if (tempInfo.target_of == AbTargetOf.PackQty)
                {
                    mSelectMeasureString = " ifnull(det.pack_qty, 0) ";
                }
                else if (tempInfo.target_of == AbTargetOf.GPackQty)
                {
                    mSelectMeasureString = " ifnull(det.gpack_qty, 0) ";
                }

                // Actuals are limited to the template's branch only when the company is
                // multi-location, the template is branch specific and its branch_id is a valid
                // GUID.
                if (ServerStatic.GetCompanyGeneralSetup(ext).is_multi_location && tempInfo.is_branch_specific &&
                    AbValidateData.IsValidGUID(tempInfo.branch_id))
                {
                    tableTargetActual = tableTargetActual + " and inv.branch_id = '" + tempInfo.branch_id + "'";
                }

                // Query String Actual for Tr
                queryActual = "Select sum(" + mSelectMeasureString + ") " +
                                    " from tr_invoice inv " +
                                    " left outer join mst_party on mst_party.id = inv.party_id " +
                                    " left outer join tr_invoice_detail det on det.vid = inv.id " +
                                    " left outer join mst_item on mst_item.id = det.item_id " +
                                    " where inv.enterprise_id = '" + ext.enterprise_id + "' and inv.company_id = '" +
                                    ext.company_id + "' and inv.vtype in (" +
                                    AbMenuMaster.Sales.GetHashCode() + ", " + AbMenuMaster.SalesInvoice.GetHashCode() + ", " +
                                        AbMenuMaster.Purchase.GetHashCode() + ", " + AbMenuMaster.PurchaseInvoice.GetHashCode() + ") " +
                                    " and inv.vdate >= '" + fromDate.ToString("yyyy-MM-dd") + "' and inv.vdate <= '" + toDate.ToString("yyyy-MM-dd") + "'" + 
                                    tableTargetActual;

                // queryActual goes into the select list as a correlated subquery. Its conditions
                // refer to mst_target_for and mst_target_on of the outer row, so each result row
                // gets its own actual.
                if (tempInfo.common_target_for_all == false)
                {
                    // This query starts from the stored allocation rows for the template and the
                    // exact period and joins both master tables to them. Rows whose ids have no
                    // master row get the names 'Common for all' and 'Overall'.
                    queryTarget = "select ifnull(mst_target_for.id, '') as target_for_id, ifnull(mst_target_for.name, 'Common for all') as target_for_name, ifnull(mst_target_for.code, '') as target_for_code, " +
                        " ifnull(t.target_on_id, '') as target_on_id, ifnull(mst_target_on.name, 'Overall') as target_on_name, ifnull(mst_target_on.code, '') as target_on_code, " +
                        " t.target, t.incentive as incentive_rate, (" + queryActual + ") as actual " +
                        "  from tr_target_allocation t " +
                        " left outer join " + tableTargetFor + " mst_target_for on mst_target_for.id = ifnull(t.target_for_id, '') " +
                        " left outer join " + tableTargetOn + " mst_target_on on mst_target_on.id = ifnull(t.target_on_id, '') " +
                        " where t.enterprise_id = '" + ext.enterprise_id + "' and t.company_id = '" +
                        ext.company_id + "' " +
                        " and t.template_id = '" + info.template_id + "' and year(from_date) = " + fromDate.Year + " and month(from_date) = "
                        + fromDate.Month + " and day(from_date) = " + fromDate.Day + " and year(to_date) = " + toDate.Year + " and month(to_date) = "
                        + toDate.Month + " and day(to_date) = " + toDate.Day + queryStr +
                        " order by target_for_name, t.target_for_id, target_on_name, t.target_on_id, t.slab_index ";
                }
                else
                {
                    // For a common target the query starts from every target-for master row
                    // instead, so each customer, agent or similar row is listed even though the
                    // allocation carries no target_for_id.
                    queryTarget = " select ifnull(mst_target_for.id, '') as target_for_id, ifnull(mst_target_for.name, 'Common for all') as target_for_name, " +
                                                        "ifnull(mst_target_for.code, '') as target_for_code, " +
                                                        " ifnull(mst_target_on.id, '') as target_on_id, ifnull(mst_target_on.name, 'Overall') as target_on_name, " +
                                                        "ifnull(mst_target_on.code, '') as target_on_code, " +
                                                        " t.target, t.incentive as incentive_rate, (" + queryActual + ") as actual " +
                                                        " from " + tableTargetFor + " mst_target_for ";

                    // if target is not overall then check on data is available
                    if (tempInfo.target_on != AbTargetOn.Overall)
                    {
                        // Pairs each target-for row with each target-on master row of the same
                        // enterprise and company.
                        queryTarget += " CROSS JOIN (select id, name, code from " + tableTargetOn +
                                                        " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" + ext.company_id + "') mst_target_on ";

                    }
                    else
                    {
                        // A single blank target-on row lets ifnull(t.target_on_id, '') match an
                        // Overall allocation, which has no target_on_id.
                        queryTarget += " CROSS JOIN (select '' as id, '' as name, '' as code) mst_target_on ";
                    }

                    // The allocation is joined by target_on and exact period only, so every
                    // target-for row shares the same common target. A pair with no allocation gets
                    // a null target.
                    queryTarget += " LEFT OUTER JOIN tr_target_allocation t on (" +
                                                      "ifnull(t.target_on_id, '') = mst_target_on.id " +
                                                      " and t.enterprise_id = '" + ext.enterprise_id + "'" +
                                                      " and t.company_id = '" + ext.company_id + "' " +
                                                      " and t.template_id = '" + info.template_id + "' and year(from_date) = " + fromDate.Year + " and month(from_date) = "
                                                      + fromDate.Month + " and day(from_date) = " + fromDate.Day + " and year(to_date) = " + toDate.Year + " and month(to_date) = "
                                                      + toDate.Month + " and day(to_date) = " + toDate.Day +") " +
                                                      " where mst_target_for.enterprise_id = '" + ext.enterprise_id + "'" +
                                                      " and mst_target_for.company_id = '" + ext.company_id + "' " +
                                                      " and mst_target_for.master_type = " + vtype.GetHashCode() + queryStr +
                                                      " order by target_for_name, t.target_for_id, t.slab_index ";
                }
                
                // The whole query runs as text, and the actual figures are computed inside it, one
                // subquery per row.
                DataSet ds = FABDataService.GetMisc(ext, queryTarget, DatabaseType.Online, out queryCount, true);

                // An invalid data set, including one with no rows, is reported as having no target
                // defined for the period.
                if (AbValidateData.IsNotValidDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No Target define for the period");
                }

                // This column starts empty and stays empty for rows whose actual falls short of
                // their target.
                ds.Tables[0].Columns.Add("incentive_amount", typeof(decimal));

                // With several slabs the query returns one row per slab. Here they are collapsed
                // into one row per target-for and target-on pair, which carries the highest slab
                // that was reached.
                if (tempInfo.no_of_slab > 1)
                {
                    // Do group by on target_for and target_on
                                        
                    DataTable dtTmp = ds.Tables[0].Copy();
                    // The original rows stay in the copy dtTmp, while the real table is emptied so
                    // it can be refilled with one row per pair.
                    ds.Tables[0].Rows.Clear();
                    List<string> collTargetForTargetOn = new List<string>();


                    // Get the slab according the achievement level
                    foreach (DataRow row in dtTmp.Rows)
                    {
                        // The key joins both ids with "|". Only the first row of each pair starts
                        // a group, and later rows of the same pair are skipped.
                        string prm = ABConvert.ToString(row["target_for_id"]) + "|" + ABConvert.ToString(row["target_on_id"]);

                        if (!collTargetForTargetOn.Contains(prm))
                        {
                            collTargetForTargetOn.Add(prm);
                            // Sorting by target DESC makes the first reached slab the highest one.
                            // For example, slabs of 100, 200 and 300 with an actual of 250 fail at
                            // 300 and stop at 200.
                            DataRow[] _tmpRows = dtTmp.Select("target_for_id = '" + ABConvert.ToString(row["target_for_id"]) + 
                                "' and target_on_id = '" + ABConvert.ToString(row["target_on_id"]) + "'", "target DESC");
                            DataRow _nRow = ds.Tables[0].NewRow();
                            // The new row copies the group's first row. If no slab is reached it
                            // keeps that row's target and rate, and incentive_amount stays null.
                            _nRow.ItemArray = row.ItemArray;
                            foreach (DataRow _tRow in _tmpRows)
                            {
                                if (ABConvert.ToDouble(_tRow["actual"]) >= ABConvert.ToDouble(_tRow["target"]))
                                {
                                    _nRow["target"] = _tRow["target"];
                                    _nRow["incentive_rate"] = _tRow["incentive_rate"];
                                    // Under Slab_Amount the rate is itself the incentive, whatever
                                    // the size of the actual.
                                    if (tempInfo.incentive_calculation == AbIncentiveCalculation.Slab_Amount)
                                    {
                                        _nRow["incentive_amount"] = _tRow["incentive_rate"];
                                        break;
                                    }
                                    // For quantity measures the rate is applied per unit. For
                                    // example, an actual of 50 at a rate of 2 gives 100.
                                    if (tempInfo.target_of == AbTargetOf.PackQty || tempInfo.target_of == AbTargetOf.GPackQty || tempInfo.target_of == AbTargetOf.Qty)
                                    {
                                        _nRow["incentive_amount"] = ABConvert.ToDouble(_tRow["actual"]) * ABConvert.ToDouble(_tRow["incentive_rate"]);
                                        break;
                                    }
                                    // For amount measures the rate is a percentage. For example,
                                    // an actual of 20000 at a rate of 5 gives 1000.
                                    _nRow["incentive_amount"] = ABConvert.ToDouble(_tRow["actual"]) * ABConvert.ToDouble(_tRow["incentive_rate"]) / 100;
                                    break;
                                }
                            }

                            ds.Tables[0].Rows.Add(_nRow);
                        }
                    }
                }
                else
                {
                    // With a single slab each row is updated in place by the same three rules, and
                    // only when its actual reaches its target.
                    foreach (DataRow row in ds.Tables[0].Rows)
                    {
                        if (ABConvert.ToDouble(row["actual"]) >= ABConvert.ToDouble(row["target"])) 
                        {
                            if (tempInfo.incentive_calculation == AbIncentiveCalculation.Slab_Amount)
                            {
                                row["incentive_amount"] = row["incentive_rate"] ;
                            }
                            else if (tempInfo.target_of == AbTargetOf.PackQty || tempInfo.target_of == AbTargetOf.GPackQty || tempInfo.target_of == AbTargetOf.Qty)
                            {
                                row["incentive_amount"] = ABConvert.ToDouble(row["actual"]) * ABConvert.ToDouble(row["incentive_rate"]);
                            }
                            else
                            {
                                row["incentive_amount"] = ABConvert.ToDouble(row["actual"]) * ABConvert.ToDouble(row["incentive_rate"]) / 100;
                            }
                        }
                    }
                }
                              

                // The table is returned as JSON, so the caller gets the rows in the order set by
                // the query's order by clause.
                ret.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DisplayTargetEvaluation " + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds the grid used to enter targets. It has one row per target-for, target-on and slab
        /// combination, and 12 columns each for slab index, target and incentive.
        /// </summary>
        public ABServiceRetObject DisplayTargetAllocation(ABTargetAllocationInput info)
        {
            if (info == null)
            { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: info"); }

            if (!AbValidateData.IsValidGUID(info.template_id))
            { return new ABServiceRetObject(APIReturnCode.InvalidData, "InvalidData: template_id"); }

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData ext = APIExtendedData.GetExtendedData(ret);
                if (ext == null)
                { return ret; }

                // Get Template Info
                ret = FABDataService.Display_TargetTemplate(ext, info.template_id);
                if (ret.ReturnCode != APIReturnCode.Success)
                { return ret; }

                string queryCount = "";
                string queryStr = "";
                string queryFilter = "";
                string tableName = "";
                AbITargetTemplateInfo tempInfo = ABConvert.JsonToClass(typeof(AbITargetTemplateInfo), ret.JsonDataTable) as AbITargetTemplateInfo;

                DataSet _dsFor = null;
                // Unlike the evaluation query, this filter uses the bare id column, because each
                // target-for query below reads a single table.
                if (!string.IsNullOrWhiteSpace(info.target_for_id))
                {
                    queryFilter = queryFilter + " and id in (" + BuildGuidInList(info.target_for_id) +
                        ") ";
                }

                // Target_Sales uses the sales lists and any other master_type uses the purchase
                // lists. Customers and vendors come from mst_party and are told apart by
                // master_type.
                if (info.master_type == AbMenuMaster.Target_Sales)
                {
                    if (tempInfo.target_for == AbTargetForSales.Customer.GetHashCode())
                    {
                        tableName = "Customer";
                        queryStr = " select id, name, code " +
                            " from mst_party " +
                            " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                            ext.company_id + "' and master_type = " + AbMenuMaster.Customer_Master.GetHashCode()
                             + queryFilter +
                             " order by name ";
                    }
                    else if (tempInfo.target_for == AbTargetForSales.Agent.GetHashCode())
                    {
                        tableName = "Agent";
                        queryStr = " select id, name, code " +
                           " from mst_agent_broker " +
                           " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                           ext.company_id + "'" + queryFilter +
                           " order by name ";
                    }
                    else if (tempInfo.target_for == AbTargetForSales.Salesman.GetHashCode())
                    {
                        tableName = "Salesman";
                        queryStr = " select id, name, code " +
                           " from mst_sales_executive " +
                           " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                           ext.company_id + "'" + queryFilter +
                           " order by name ";
                    }
                }
                else
                {
                    if (tempInfo.target_for == AbTargetForPurchase.Agent.GetHashCode())
                    {
                        tableName = "Agent";
                        queryStr = " select id, name, code " +
                           " from mst_agent_broker " +
                           " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                           ext.company_id + "'" + queryFilter +
                           " order by name ";
                    }
                    else if (tempInfo.target_for == AbTargetForPurchase.Vendor.GetHashCode())
                    {
                        tableName = "Vendor";
                        queryStr = " select id, name, code " +
                            " from mst_party " +
                            " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                            ext.company_id + "' and master_type = " + AbMenuMaster.Vendor_Master.GetHashCode()
                             + queryFilter +
                             " order by name ";
                    }
                }

                // A common target replaces whatever list was built with one synthetic row that has
                // an empty id and a name that includes tableName.
                if (tempInfo.common_target_for_all == true)
                {
                    queryStr = " select '' as id, 'Common for All " + tableName + "' as name, '' as code ";
                }


                _dsFor = FABDataService.GetMisc(ext, queryStr, DatabaseType.Online, out queryCount, true);

                // With no target-for rows there is nothing to build the grid from, so an Error
                // result is returned.
                if (AbValidateData.IsNotValidDataSet(_dsFor))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No Data in Target For");
                }

              
                // Get Target For
                if (tempInfo.target_on != AbTargetOn.Overall)
                {
                    // The target-for filter is cleared so that only target_on_id can restrict this
                    // second list.
                    queryFilter = "";
                    if (!string.IsNullOrWhiteSpace(info.target_on_id))
                    {
                        queryFilter = queryFilter + " and id in (" + BuildGuidInList(info.target_on_id) +
                            ") ";
                    }

                    if (tempInfo.target_on == AbTargetOn.Item)
                    {
                        queryStr = " select id, name, code " +
                            " from mst_item " +
                            " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                            ext.company_id + "' and master_type = " + AbMenuMaster.Item_Master.GetHashCode()
                             + queryFilter +
                             " order by name ";
                    }
                    else if (tempInfo.target_on == AbTargetOn.Item_Group)
                    {
                        queryStr = " select id, name, code " +
                       " from mst_item_group " +
                       " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                       ext.company_id + "'" + queryFilter +
                       " order by name ";
                    }
                    else if (tempInfo.target_on == AbTargetOn.Brand)
                    {
                        queryStr = " select id, name, code " +
                       " from mst_brand " +
                       " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                       ext.company_id + "'" + queryFilter +
                       " order by name ";
                    }
                }
                else
                {
                    // Overall uses one synthetic row with an empty id, matching the common-for-all
                    // row built above.
                    queryStr = " select '' as id, 'Overall' as name, '' as code ";
                }
                
                DataSet _dsOn = FABDataService.GetMisc(ext, queryStr, DatabaseType.Online, out queryCount, true);

                // An empty target-on list would leave the grid empty, so this is reported as an
                // error.
                if (AbValidateData.IsNotValidDataSet(_dsOn))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, "No Data in Target On");
                }
                
                // Target Data
                queryFilter = "";
                DateTime dFromDate = ABConvert.ToDateTimeFromString(info.from_date);
                DateTime dToDate = ABConvert.ToDateTimeFromString(info.to_date);
                // Monthly templates match stored rows by their exact from and to dates, and all
                // other periodicities match by for_year.
                if (tempInfo.periodicity == AbTargetPeriodicity.Monthly)
                {
                    queryFilter = queryFilter + " and year(from_date) = " + dFromDate.Year + " and month(from_date) = " + dFromDate.Month +
                        " and day(from_date) = " + dFromDate.Day;

                    queryFilter = queryFilter + " and year(to_date) = " + dToDate.Year + " and month(to_date) = " + dToDate.Month +
                        " and day(to_date) = " + dToDate.Day;


                }
                else
                {
                    queryFilter = queryFilter + " and for_year = " + info.for_year;
                }

                // Missing ids are returned as the Guid.Empty string, so that rows for a common
                // target or for Overall still have a value to compare in the grid lookup below.
                DataSet _ds = FABDataService.GetMisc(ext, "Select ifnull(target_for_id, '" + Guid.Empty + "') as target_for_id, ifnull(target_on_id, '" + Guid.Empty + "') as target_on_id, " +
                    " period_index, target, incentive, slab_index " +
                    " From tr_target_allocation " +
                    " where enterprise_id = '" + ext.enterprise_id + "' and company_id = '" +
                    ext.company_id + "' " +
                    " and vtype = " + info.master_type.GetHashCode() + " and template_id = '" + info.template_id + "'" + queryFilter, DatabaseType.Online, out queryCount, true);

                // The five fixed columns hold the identity of a grid row, and the 12 triples hold
                // one period each.
                DataTable _dsResult = new DataTable();
                _dsResult.Columns.Add("target_for_id");
                _dsResult.Columns.Add("target_for_name");
                _dsResult.Columns.Add("target_on_id");
                _dsResult.Columns.Add("target_on_name");
                _dsResult.Columns.Add("target_on_code");

                for (int i = 1; i <= 12; ++i)
                {
                    _dsResult.Columns.Add("slab_index_" + i);
                    _dsResult.Columns.Add("target_" + i);
                    _dsResult.Columns.Add("incentive_" + i);
                }

                // A template with zero or negative slabs still produces one row for each pair.
                int noOfSlab = tempInfo.no_of_slab;
                if (noOfSlab < 1)
                { noOfSlab = 1; }

                // The grid holds every combination. For example, 3 customers, 2 items and 2 slabs
                // give 12 rows.
                foreach (DataRow row1 in _dsFor.Tables[0].Rows)
                {
                    foreach (DataRow row2 in _dsOn.Tables[0].Rows)
                    {
                        for (int i = 1; i <= noOfSlab; ++i)
                        {
                            DataRow nRow = _dsResult.NewRow();
                            nRow["target_for_id"] = row1["id"];
                            nRow["target_for_name"] = ABConvert.ToString(row1["code"]) + " - " + ABConvert.ToString(row1["name"]);
                            nRow["target_on_id"] = row2["id"];
                            nRow["target_on_name"] = row2["name"];
                            nRow["target_on_code"] = row2["code"];

                            // All 12 slab_index columns carry the same slab number i for this grid
                            // row.
                            for (int j = 1; j <= 12; ++j)
                            {
                                nRow["slab_index_" + j] = i;
                            }

                            // When no allocation is stored yet, the grid rows are added with their
                            // target and incentive columns left empty.
                            if (AbValidateData.IsNotValidDataSet(_ds) == false)
                            {
                                // Grid ids are passed through ABConvert.ToGuid before they are
                                // compared with the stored ids, and the slab number picks one
                                // slab's rows.
                                DataRow[] _rows = _ds.Tables[0].Select("target_for_id = '" + ABConvert.ToGuid(nRow["target_for_id"]) +
                                    "' and target_on_id = '" + ABConvert.ToGuid(nRow["target_on_id"]) + "' and slab_index = " + i);

                                if (_rows != null && _rows.Length > 0)
                                {
                                    foreach (DataRow row in _rows)
                                    {
                                        int index = ABConvert.ToInt32(row["period_index"]);
                                        // period_index picks the column, and values outside 1 to
                                        // 12 are dropped instead of causing an error.
                                        if (index >= 1 && index <= 12)
                                        {
                                            nRow["target_" + index] = row["target"];
                                            nRow["incentive_" + index] = row["incentive"];
                                        }
                                    }
                                }
                            }
                            _dsResult.Rows.Add(nRow);
                        }
                    }
                }

                // Always 12 labels are returned, and periods that a periodicity does not use stay
                // blank.
                List<string> collPeriodicity = new List<string>();
                
                for (int i = 1; i <= 12; ++i)
                {
                    collPeriodicity.Add("");
                }

                // A monthly template gets a single label holding the date range, and a yearly one
                // gets only the year.
                if (tempInfo.periodicity == AbTargetPeriodicity.Monthly)
                {
                    collPeriodicity[0] = dFromDate.ToString("dd/MM/yy") + " - " + dToDate.ToString("dd/MM/yy");
                }
                else if (tempInfo.periodicity == AbTargetPeriodicity.Yearly)
                {
                    collPeriodicity[0] = info.for_year.ToString();
                }
                else if (tempInfo.periodicity == AbTargetPeriodicity.Quaterly)
                {
                    for (int i = 1; i<=4 ; ++i)
                    {
                        collPeriodicity[i - 1] = "Quarter " + i;
                    }
                }
                else
                {
                    // Monthly labels follow an April-to-March year. For example, with for_year
                    // 2023, period 1 is April 23 and period 10 is month 1 of 2024, shown as 24.
                    for (int i = 1; i <= 12; ++i)
                    {
                        int monthIndex = 0;
                        int yearIndex = 0;

                        if (i >= 1 && i <= 9)
                        {
                            monthIndex = i + 3;
                            yearIndex = info.for_year;
                        }
                        else
                        {
                            monthIndex = i - 9;
                            yearIndex = info.for_year + 1;
                        }

                        collPeriodicity[i - 1] = ABConvert.GetMonthName(monthIndex) + " - " + (yearIndex - 2000);
                    }
                }




                ret.JsonDataTable = ABConvert.DataTableToJSon(_dsResult);
                // The labels travel in JsonDataTableExtn, separate from the grid JSON.
                ret.JsonDataTableExtn = ABConvert.ClassToJson(collPeriodicity);
                // "1" tells the caller that the template has more than one slab.
                ret.JsonDataTableExtn2 = tempInfo.no_of_slab > 1 ? "1" : "0";

                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception Ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), Ex, Ex.Message);
                return new ABServiceRetObject(APIReturnCode.Error, "API: DisplayTargetAllocation " + Environment.NewLine + Ex.Message.ToString());
            }
        }

        /// <summary>
        /// Builds a SQL IN-list body from a comma-separated id string. Entries that fail the GUID
        /// check are dropped, so "a,b" with only b valid gives 'b', and a list with no valid entry
        /// gives '' so the IN clause stays well-formed.
        /// </summary>
        private static string BuildGuidInList(string ids)
        {
            List<string> list = new List<string>();
            foreach (string id in ids.Split(','))
            {
                if (AbValidateData.IsValidGUID(id))
                {
                    list.Add("'" + id + "'");
                }
            }
            return list.Count > 0 ? string.Join(",", list) : "''";
        }

        #endregion

    }
}
