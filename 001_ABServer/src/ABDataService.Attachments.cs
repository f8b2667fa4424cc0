/*
 * Service operations of ABDataService for the mobile sales app, pending production orders,
 * document lists, voucher and mobile attachments, document templates and drafts, inter-company
 * transfer and a bank payment request. Most public operations follow one path: preset a
 * ParameterError "Error" result, resolve the caller's enterprise, company, user and database with
 * APIExtendedData.GetExtendedData, then read through FABDataService.GetMisc or DataAccess.GetData,
 * or queue writes as SetDataInfo entries that DataAccess.SetData runs. Read results leave the
 * first table as JSON in JsonDataTable and go back through AbGeneralFunction.ReturnOK. Exceptions
 * are logged with ABLogger and come back as ParameterError, with an operation name and the
 * exception message.
 */
using System;
using System.Data;
using System.Collections.Generic;

using ABGeneral;
using System.Web;
using SendGrid.Helpers.Mail;
using SendGrid;
using System.Linq;
using MySql.Data.MySqlClient;
using Newtonsoft.Json.Linq;


using System.Reflection;
using Newtonsoft.Json;

using System.IO;
using Integration;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Mobile App Implementation 

        ///<summary>
        ///This is for Sales App
        ///The objective to show only those route-maps for which person has assingment in Customer Master
        ///We are sending id, code, name.
        ///</summary>
        public ABServiceRetObject ShortList_RootMapForUser()
        {
            // The error text GetMisc writes here is not read afterwards; a failed query only shows
            // up as a dataset that fails IsNotValidDataSet.
            String sError = "";
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                // A null result means the caller's context could not be resolved, and info goes
                // back to the caller as it stands, starting from ParameterError "Error".
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;

                // Lists each route map once. It takes the parties whose sales executive, within
                // the caller's enterprise and company, has a phone equal to the user's phone
                // number, keeps only parties with a root_map_id, and sorts by route-map name.
                DataSet ds = FABDataService.GetMisc(oAPIExtendedData, "select distinct p.root_map_id as id, mst_root_map.name, mst_root_map.code " +
                                                                        " from mst_sales_executive s " +
                                                                        " left outer join mst_party p on p.sales_executive_id = s.id " +
                                                                        " left outer join mst_common mst_root_map on mst_root_map.id = p.root_map_id " +
                                                                        " where s.enterprise_id = '" + oAPIExtendedData.enterprise_id + "' " +
                                                                        " and s.company_id = '" + oAPIExtendedData.company_id + "' " +
                                                                        " and s.phone = '" + oAPIExtendedData.user_phone_no + "'" +
                                                                        " and p.root_map_id is not null " +
                                                                        " order by mst_root_map.name", DatabaseType.Online, out sError);

                // No rows, or an unusable dataset, gives OK with an empty message and no
                // JsonDataTable, so the app gets an empty list rather than an error code.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                info.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: ShortList_RootMapForUser" + Environment.NewLine + ex.Message.ToString());
            }
        }




        ///<summary>
        ///This is for Sales App
        ///The objective to show customers that have a route-map, with outstanding amount and last bill, order and collection.
        ///</summary>
        public ABServiceRetObject ShortList_CustomerWithRootMap()
        {
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                // Same context lookup as above; on null the preset ParameterError object is
                // returned.
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                // os_amount is the party's net outstanding: rows with debit_credit 0 add their
                // amount and all others subtract it. For example, a debit of 500 and a credit of
                // 200 give 300. With no outstanding rows the Sum is NULL.
                string sqlCommand = @"select p.id, p.name, p.code, p.root_map_id, mst_root_map.name as root_map_name, " +
                          "(select Sum(Case OS.debit_credit When 0 then OS.amount Else - OS.amount End) " +
                          "       From et_bill_outstanding OS " +
                          "       where OS.enterprise_id = p.enterprise_id and OS.company_id = p.company_id " +
                          "       and OS.party_id = p.id) as os_amount, " +
                          "i.vdate as last_bill_date, i.bill_amount as last_bill_amount, " +
                          "o.vdate as last_order_date, o.bill_amount as last_order_amount, " +
                          "c.vdate as last_collection_date, c.amount as last_collection_amount " +
                          " from mst_party p " +
                          " left outer join mst_common mst_root_map on mst_root_map.id = p.root_map_id";
                // Each of these joins picks one row through a correlated subquery ordered by vdate
                // descending with limit 1, so it gets the latest invoice, order or collection of
                // that party. Rows with the same vdate leave the choice to the database.
                // GetHashCode on these enum values yields their underlying integers, which is the
                // form the vtype column is compared with.
                sqlCommand += " left outer join tr_invoice i on i.id = (select id from tr_invoice where vtype = " + AbMenuMaster.Sales.GetHashCode() + " and party_id = p.id order by vdate desc limit 1)";
                sqlCommand += " left outer join tr_order o on o.id = (select id from tr_order where vtype = " + AbMenuMaster.Order.GetHashCode() + " and party_id = p.id order by vdate desc limit 1)";
                sqlCommand += " left outer join tr_payment c on c.id = (select id from tr_payment where vtype = " + AbMenuMaster.Collection.GetHashCode() + " and party_id = p.id order by vdate desc limit 1) ";
                // Only customer-type parties that have a route map are listed, ordered by name.
                sqlCommand += " where p.enterprise_id = '" + oAPIExtendedData.enterprise_id + "' " +
                                " and p.company_id = '" + oAPIExtendedData.company_id + "' " +
                                " and p.master_type = " + AbMenuMaster.Customer.GetHashCode() +
                                " and p.root_map_id is not null " +
                                " order by p.name ";



                String sError = "";
                DataSet ds = FABDataService.GetMisc(oAPIExtendedData, sqlCommand, DatabaseType.Online, out sError);

                // An empty or unusable result is OK with no table, as in the route-map list.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "");

                info.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: ShortList_RootMapForUser" + Environment.NewLine + ex.Message.ToString());
            }
        }


        #endregion

        /// <summary>
        /// Get Pending Order For Production.
        /// </summary>
        /// <returns>ABServiceRetObject.</returns>
        public ABServiceRetObject GetPendingOrderForProduction(String branch_id, String from_date
                                                                , String voucher_id)
        {

            // All three inputs must be present. A null value is rejected with JSONfieldNotFound
            // naming the field, before any context lookup.
            if (branch_id == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : branch_id");

            if (from_date == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : from_date");

            if (voucher_id == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : voucher_id");

            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===
                // The Production document setup decides how finished quantities are matched to
                // orders. NotLinked stops here with a ParameterError.
                AbProductionLinkedTo production_linked_to = ServerStatic.GetDocumentSetup(oAPIExtendedData, AbMenuMaster.Production).production_linked_to;
                if (production_linked_to == AbProductionLinkedTo.NotLinked)
                    return new ABServiceRetObject(APIReturnCode.ParameterError, "Production is not linked to order");


                string sError = "";

                #region Get Pending Order Qty
                string sCommand = "";
                string sWhere = "";
                // The branch filter applies only when the company works with several locations and
                // branch_id parses to a non-empty Guid. Otherwise orders of all branches are
                // included.
                if (ServerStatic.GetCompanyGeneralSetup(oAPIExtendedData).is_multi_location && ABConvert.ToGuid(branch_id) != Guid.Empty)
                    sWhere += " and o.branch_id = '" + ABConvert.ToGuid(branch_id) + "'";
                // from_date serves as an upper bound: only orders dated on or before it are
                // selected. The value is formatted as yyyy-MM-dd for the comparison.
                sWhere += " and o.vdate <= '" + ABConvert.ToDateTimeFromString(from_date, "").ToString("yyyy-MM-dd") + "'";

                // Only the LinkedToOrderDetail mode builds a query. Any other linked mode leaves
                // sCommand empty, and that empty text is what reaches GetMisc.
                if (production_linked_to == AbProductionLinkedTo.LinkedToOrderDetail)
                    sCommand = " select o.vno, o.vdate, mst_party.name as party_name, det.id, mst_item.name as item_name, det.item_id, " +
                                " mst_item.id as item_id,mst_item.code as item_code, det.qty as order_qty, " +
                                " det.qty - ifnull((select sum(finish_qty) " +
                                "                   from tr_bom_production " +
                                "                   where enterprise_id = '" + oAPIExtendedData.enterprise_id + "' and company_id = '" + oAPIExtendedData.company_id + "'" +
                                "                  and vtype = " + AbMenuMaster.Production.GetHashCode() +
                                "                  and order_detail_id is not null and order_detail_id = det.id " +
                                "                   and id <> '" + ABConvert.ToGuid(voucher_id) + "'" +
                                "                   ), 0) as pending_qty " +
                                " from tr_order o " +
                                " left outer join mst_party on mst_party.id = o.party_id " +
                                " left outer join tr_order_detail det on det.vid = o.id " +
                                " left outer join mst_item on mst_item.id = det.item_id" +
                                " where o.enterprise_id = '" + oAPIExtendedData.enterprise_id + "' and o.company_id = '" + oAPIExtendedData.company_id + "'" +
                                " and o.vtype = " + AbMenuMaster.Order.GetHashCode() + sWhere +
                                " order by vdate, vno ";
                #endregion Get Pending Order Qty

                DataSet ds = FABDataService.GetMisc(oAPIExtendedData, sCommand, DatabaseType.Online, out sError);

                // Unlike the route-map lists, an empty result here carries the message "No Data
                // Found" while still returning OK.
                if (AbValidateData.IsNotValidDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "No Data Found");

                info.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);

                return AbGeneralFunction.ReturnOK(info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: GetPendingOrderForProduction" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject List_Document(ListDocumentInput info)
        {
            // The whole request body is required. Its fields are passed to GetEditList unchanged,
            // and no context lookup happens in this method.
            if (info == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : info");

            return FABDataService.GetEditList(info.master_type, info.branch_id, info.from_date,
                                    info.to_date,
                                    info.master_id, info.document_status);
        }

        public ABServiceRetObject List_Item_Normal(string master_id)
        {
            if (master_id == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : master_id");

            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");

            // This lookup runs outside the try block, so an exception thrown inside it is not
            // turned into a ParameterError here.
            APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
            if (oAPIExtendedData == null)
                return info;

            // A master_id that does not parse to a Guid, or parses to the empty Guid, becomes an
            // empty string. It is then passed as a String parameter, not as a Guid.
            if (ABConvert.ToGuid(master_id) == Guid.Empty)
                master_id = String.Empty;

            string sErrorStr = string.Empty;

            try
            {
                DataSet dsData = DataAccess.GetData(oAPIExtendedData, DatabaseType.Online, DataAccess.GetQuerySubType.EditList_Item_Normal, out sErrorStr
                                                    , new QueryParamML(ParamTypeML.Guid, oAPIExtendedData.enterprise_id)
                                                    , new QueryParamML(ParamTypeML.Guid, oAPIExtendedData.company_id)
                                                    , new QueryParamML(ParamTypeML.String, master_id));
                // A non-empty error text from GetData is returned as the message of a
                // ParameterError.
                if (!String.IsNullOrWhiteSpace(sErrorStr))
                    return new ABServiceRetObject(APIReturnCode.ParameterError, sErrorStr);

                // An empty result gets its own return code, EditListDataNotExist, instead of OK
                // with no table.
                if (ABConvert.IsEmptyDataSet(dsData))
                {
                    info.ReturnCode = APIReturnCode.EditListDataNotExist;
                    info.Message = "EditListDataNotExist";
                    return info;
                }
                info.JsonDataTable = ABConvert.DataTableToJSon(dsData.Tables[0]);
                return AbGeneralFunction.ReturnOK(info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: List_Item_Normal" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject Delete_Document(AbMenuMaster master_type, string id, string remark)
        {
            // Passes false as the last argument, the same value Delete_Attachment passes.
            return FABDataService.Delete_Document(master_type, id, remark, false);
        }

        public ABServiceRetObject SaveVoucherAttachmentToURL(string DocumentURL, Byte[] DocumentFile)
        {
            // Both inputs are checked before the context lookup. A blank URL or a null byte array
            // returns JSONfieldNotFound.
            if (string.IsNullOrWhiteSpace(DocumentURL))
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : DocumentURL");

            if (DocumentFile == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : DocumentFile");

            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                // The public link prefix is stripped, and what remains is appended directly to the
                // attachment folder path, with no separator added between them.
                DocumentURL = DocumentURL.Replace("https://solution.example/ABDocLink", "");
                string sAttachmentFolder = FABUtilityService.GetServiceSubDirectoryPath(AbFilePath.Attachment);
                DocumentURL = sAttachmentFolder + DocumentURL;
                // The combined path must resolve to somewhere inside the attachment folder. A
                // remainder such as "../../other/file" resolves outside it and is rejected before
                // any file is written.
                if (!IsPathInsideFolder(sAttachmentFolder, DocumentURL))
                    return new ABServiceRetObject(APIReturnCode.ParameterError, "Invalid Input : DocumentURL");
                // The file is written only after the context lookup and the path check have both
                // passed.
                FABUtilityService.SaveFile(DocumentURL, DocumentFile);

                return new ABServiceRetObject(APIReturnCode.OK, "");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: SaveVoucherAttachmentToURL" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Resolves both paths with Path.GetFullPath, which collapses "." and ".." segments, and
        /// then tests whether the resolved path starts with the resolved folder.
        /// </summary>
        private static bool IsPathInsideFolder(string sFolder, string sPath)
        {
            // An empty or null folder means the current directory.
            string sBase = Path.GetFullPath(string.IsNullOrEmpty(sFolder) ? "." : sFolder);
            // A trailing separator is added so that a folder such as /data/attach does not count
            // as containing /data/attachments2/file.
            if (!sBase.EndsWith(Path.DirectorySeparatorChar.ToString()) && !sBase.EndsWith(Path.AltDirectorySeparatorChar.ToString()))
                sBase += Path.DirectorySeparatorChar;
            string sFull = Path.GetFullPath(sPath);
            // The comparison ignores case, so paths that differ only in letter case count as
            // inside the folder.
            return sFull.StartsWith(sBase, StringComparison.OrdinalIgnoreCase);
        }

        #region Attachment Service Mobile

        public ABServiceRetObject Save_AttachmentMobile(string vid, int vtype, string vno,
                                                                    string file_name, string attachment)
        {
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            List<SetDataInfo> oSetDataInfo = new List<SetDataInfo>();

            // The attachment arrives as base64 text. Both it and file_name must be non-null; an
            // empty string passes this check.
            if (attachment == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid data: Attachment");

            if (file_name == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid data: file_name");

            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                AbAttachment oAttachment = new AbAttachment();
                // The attachment id is set to the text of the empty Guid.
                oAttachment.id = Guid.Empty.ToString();
                // The category is derived from vtype: the menu type maps to a module type, and
                // that module type's integer value becomes the attachment category.
                oAttachment.category = (ABAttachmentCategory)ABConvertBusiness.ToModuleType((AbMenuMaster)vtype).GetHashCode(); //Invoice, Situation Report, Order, Timesheet, Master, .....
                oAttachment.description = "";
                oAttachment.file_name = file_name;
                oAttachment.vdate = ABConvert.ToDateTimeString(DateTime.Now);
                // Text that is not valid base64 throws FormatException here, and the catch block
                // returns it as a ParameterError.
                oAttachment.attachment = Convert.FromBase64String(attachment);

                List<AbAttachment> lstAttachments = new List<AbAttachment>();
                lstAttachments.Add(oAttachment);

                // SaveDocumentAttachment only adds write steps to oSetDataInfo. The next line runs
                // them, and its result is what the caller receives. This call passes true where
                // Save_Attachment passes false.
                FABDataService.SaveDocumentAttachment(oAPIExtendedData, vid, vtype, vno, lstAttachments, oSetDataInfo, true);
                return DataAccess.SetData(oAPIExtendedData, oSetDataInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: Save_AttachmentMobile" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region Attachement

        //For Mobile
        public ABServiceRetObject Save_Attachment(string vid, int vtype, string vno, AbAttachment attachment)
        {
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            List<SetDataInfo> oSetDataInfo = new List<SetDataInfo>();

            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                // The single attachment is wrapped in a list and goes through the same two steps:
                // queue the writes, then run SetData.
                FABDataService.SaveDocumentAttachment(oAPIExtendedData, vid, vtype, vno, new List<AbAttachment> { attachment }, oSetDataInfo, false);
                return DataAccess.SetData(oAPIExtendedData, oSetDataInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: SaveDocumentAttachment" + Environment.NewLine + ex.Message.ToString());
            }
        }

        //For Mobile
        public ABServiceRetObject List_Attachment(int vtype)
        {
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");

            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                string sErrorStr = string.Empty;
                DataSet ds = DataAccess.GetData(oAPIExtendedData, DatabaseType.Online, DataAccess.GetQuerySubType.List_Attachment, out sErrorStr
                                 , new QueryParamML(ParamTypeML.Guid, oAPIExtendedData.enterprise_id)
                                 , new QueryParamML(ParamTypeML.Guid, oAPIExtendedData.company_id)
                                 , new QueryParamML(ParamTypeML.Int, vtype));

                if (!String.IsNullOrWhiteSpace(sErrorStr))
                    return new ABServiceRetObject(APIReturnCode.ParameterError, sErrorStr);

                // No attachments of that vtype gives OK with "No Record Found" and no table.
                if (ABConvert.IsEmptyDataSet(ds))
                    return new ABServiceRetObject(APIReturnCode.OK, "No Record Found");

                // Each row's url column is overwritten with a link built from the row's id and
                // file_name. The result table must therefore include url, id and file_name
                // columns.
                foreach (DataRow dr in ds.Tables[0].Rows)
                    dr["url"] = FABDataService.GetAttachmentURL(oAPIExtendedData, (AbMenuMaster)vtype,
                                                                ABConvert.ToString(dr["id"]), FABDataService.URLType.MasterImageCase, ABConvert.ToString(dr["file_name"]), "");

                info.JsonDataTable = ABConvert.DataTableToJSon(ds.Tables[0]);
                return AbGeneralFunction.ReturnOK(info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: List_Attachment" + Environment.NewLine + ex.Message.ToString());
            }
        }


        public ABServiceRetObject Display_Attachment(string id)
        {
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            if (id == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : id");

            AbAttachment detailAttach = new AbAttachment();

            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                // The View right on Attachment is checked first. info is replaced by the
                // permission result, and anything other than OK is returned as it is.
                info = FABConfigurationService.CheckForUserPermission(oAPIExtendedData, AbMenuMaster.Attachment, AbDocumentRightBasedAction.View);
                if (info.ReturnCode != APIReturnCode.OK)
                    return info;



                string sErrorStr = string.Empty;
                DataSet dsAttach = DataAccess.GetData(oAPIExtendedData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_Attachment, out sErrorStr
                                                         , new QueryParamML(ParamTypeML.Guid, oAPIExtendedData.enterprise_id)
                                                         , new QueryParamML(ParamTypeML.Guid, oAPIExtendedData.company_id)
                                                         , new QueryParamML(ParamTypeML.Guid, id)
                                                     );

                if (!String.IsNullOrWhiteSpace(sErrorStr))
                    return new ABServiceRetObject(APIReturnCode.ParameterError, sErrorStr);

                // An unknown id returns AttachmentDataNotExist, not OK.
                if (ABConvert.IsEmptyDataSet(dsAttach))
                    return new ABServiceRetObject(APIReturnCode.AttachmentDataNotExist, "No Record Found");

                // Only the first row is used. The metadata is copied into detailAttach without the
                // binary content.
                DataRow dr = dsAttach.Tables[0].Rows[0];
                #region Detail Attach
                detailAttach.id = ABConvert.ToString(dr["id"]);
                detailAttach.category = (ABAttachmentCategory)ABConvert.ToInt32(dr["category"]); //Invoice, Situation Report, Order, Timesheet, Master, .....
                detailAttach.vdate = ABConvert.ToDateTimeString(dr["vdate"]);
                detailAttach.description = ABConvert.ToString(dr["description"]);
                detailAttach.file_name = ABConvert.ToString(dr["file_name"]);
                #endregion Detail Attach

                // The content goes in DocumentFile, separately from the JSON metadata. The stored
                // attachment column is passed as Byte[]; a database NULL becomes null through the
                // "as" cast. GetAttachmentBinary receives it together with the vtype, id and file
                // name.
                info.DocumentFile = FABDataService.GetAttachmentBinary(oAPIExtendedData
                                                                        , (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]), id
                                                                        , dr["attachment"] as Byte[]
                                                                        , ABConvert.ToString(dr["file_name"]));

                info.JsonDataTable = ABConvert.ClassToJson(detailAttach);

                return AbGeneralFunction.ReturnOK(info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: Display_Attachment" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject Delete_AttachmentMobile(string vid)
        {
            ABServiceRetObject info = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");

            List<SetDataInfo> oSetDataInfo = new List<SetDataInfo>();
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(info, false, "");
                if (oAPIExtendedData == null)
                    return info;//<===

                // One delete step is queued with vid as a Guid parameter, and SetData runs it.
                oSetDataInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.Delete_AttachmentMobile
                                        , new QueryParamML(ParamTypeML.Guid, vid)));


                return DataAccess.SetData(oAPIExtendedData, oSetDataInfo);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: Delete_AttachmentMobile" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Goes through every database name from GetDataDBList. For each, it reads the company rows
        /// that have a logo and writes each non-empty logo as &lt;company id&gt;.jpg under the
        /// configured company_logo_path, resolved against the application base directory.
        /// </summary>
        private void SaveCompanyLogoToFTP()
        {
            try
            {
                List<string> oDbList = AbDataSetUtility.GetDataDBList();

                // Path.Combine throws when the company_logo_path setting is missing. That
                // exception reaches the catch block below, where it is logged and rethrown.
                string sPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, System.Configuration.ConfigurationManager.AppSettings["company_logo_path"]);

                foreach (string sDBname in oDbList)
                {
                    // The context for each database carries only db_name. The logo query itself is
                    // not filtered by enterprise or company.
                    APIExtendedData oAPIData = new APIExtendedData();
                    oAPIData.db_name = sDBname;

                    ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), sDBname, "");


                    string sErrorMsg = "";
                    DataSet ds = FABDataService.GetMisc(oAPIData, "select enterprise_id, id, company_logo " +
                                                              " from ent_company " +
                                                              " where company_logo is not null ", DatabaseType.Online, out sErrorMsg);
                    if (AbValidateData.IsNotValidDataSet(ds))
                        continue;

                    foreach (DataRow dr in ds.Tables[0].Rows)
                    {
                        string sFileName;
                        sFileName = ABConvert.ToString(dr["id"]) + ".jpg";
                        ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), sFileName, "");
                        Byte[] attachment;
                        attachment = dr["company_logo"] as Byte[];
                        if (attachment != null && attachment.Length > 0)
                        {
                            // The file name is appended directly to sPath, so company_logo_path
                            // needs a trailing separator for the logo to land inside that folder.
                            FABUtilityService.SaveFile(sPath + sFileName, attachment);
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, "", "");
                // The exception is rethrown after logging so that SaveAttachmentToPath can report
                // it.
                throw;
            }
        }

        /// <summary>
        /// db_name does not narrow the run: every database from GetDataDBList is processed. No
        /// context lookup or permission check happens in this method.
        /// </summary>
        public ABServiceRetObject SaveAttachmentToPath(string db_name)
        {
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Service Hit SaveAttachmentToPath", "");

            try
            {
                SaveCompanyLogoToFTP();
            }
            catch (Exception ex)
            {
                // The inner method has already logged the exception; only its message is returned
                // here.
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: SaveAttachmentToPath" + Environment.NewLine + ex.Message.ToString());
            }
            return new ABServiceRetObject(APIReturnCode.OK, "Work is done");
        }

        /// <summary>
        /// Delete_Attachment use to delete attachment for all sorts of master
        /// </summary>
        public ABServiceRetObject Delete_Attachment(string id, string remark)
        {
            // Uses the generic document delete with the Attachment menu type, so the id is treated
            // as an attachment record.
            return FABDataService.Delete_Document(AbMenuMaster.Attachment, id, remark, false);
        }
        #endregion Attachment

        #region ABDocumentTemplate

        public ABServiceRetObject SaveDocumentTemplate(AbDocumentTemplate info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                // After the context lookup, saving, validating and building the response are left
                // to FABDataService.
                return FABDataService.SaveDocumentTemplate(oAPIExtendedData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: SaveDocumentTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }


        public ABServiceRetObject DeleteDocumentTemplate(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                return FABDataService.DeleteDocumentTemplate(oAPIExtendedData, id);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: DeleteDocumentTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject GetDocumentTemplateList(AbMenuMaster vtype)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                DataTable dt = FABDataService.GetDocumentTemplateList(oAPIExtendedData, vtype);
                // A null table still returns OK, with no JsonDataTable set.
                if (dt != null)
                    ret.JsonDataTable = ABConvert.DataTableToJSon(dt);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: GetDocumentTemplateList" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject DisplayDocumentTemplate(string id)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                // A null template returns OK with no JsonDataTable, so a missing id is not
                // reported as an error.
                var info = FABDataService.DisplayDocumentTemplate(oAPIExtendedData, id);
                if (info != null)
                    ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: DisplayDocumentTemplate" + Environment.NewLine + ex.Message.ToString());
            }
        }

        #endregion

        #region ABDocumentDraft

        /// <summary>
        /// Drafts use the AbDocumentTemplate type as their input, like templates, but are saved
        /// through SaveDocumentDraft.
        /// </summary>
        public ABServiceRetObject SaveDocumentDraft(AbDocumentTemplate info)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                return FABDataService.SaveDocumentDraft(oAPIExtendedData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: SaveDocumentDraft" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject DisplayDocumentDraft(AbMenuMaster vtype)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                // Drafts are looked up by document type, not by id. A null result is OK with no
                // data, as for templates.
                var info = FABDataService.DisplayDocumentDraft(oAPIExtendedData, vtype);
                if (info != null)
                    ret.JsonDataTable = ABConvert.ClassToJson(info);
                return AbGeneralFunction.ReturnOK(ret);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: DisplayDocumentDraft" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion ABDocumentDraft

        public ABServiceRetObject InterCompanyDocumentTransfer(AbInterCompanyDocumentTransferInfo info)
        {
            if (info == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input: info");

            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");
            try
            {
                APIExtendedData oAPIExtendedData = APIExtendedData.GetExtendedData(ret, false, "");
                if (oAPIExtendedData == null)
                    return ret;//<===

                // A second context is built for the source company. It keeps the caller's
                // database, enterprise, master_type and user and swaps in from_company's id. A
                // null from_company throws here and is returned as a ParameterError by the catch
                // block.
                APIExtendedData companyAPIData = new APIExtendedData();
                companyAPIData.company_id = info.from_company.id;
                companyAPIData.db_name = oAPIExtendedData.db_name;
                companyAPIData.enterprise_id = oAPIExtendedData.enterprise_id;
                companyAPIData.master_type = oAPIExtendedData.master_type;
                companyAPIData.user_id = oAPIExtendedData.user_id;

                // Sales to Sales is the only supported combination. It receives both the
                // source-company context and the caller's own context.
                if (info.from_vtype == AbMenuMaster.Sales && info.to_vtype == AbMenuMaster.Sales)
                    return FABDataService.InterCompanyDocumentTransfer_SaleToSale(companyAPIData, oAPIExtendedData, info);

                return new ABServiceRetObject(APIReturnCode.ParameterError, "Invalid from_vtype and to_vtype combination");
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.ParameterError, "API: InterCompanyDocumentTransfer " + Environment.NewLine + ex.Message.ToString());
            }
        }

        #region Integration :: HSBC

        /// <summary>
        /// Call HSBC Transaction Service
        /// </summary>
        /// <permission cref="HSBC_TransactionRequest"> Post : HSBC_TransactionRequest</permission>
        /// <body>
        /// <p class="nested-block-level">
        /// { <br/>
        /// "setup" : <br/>
        ///   { <br/>
        ///     "setup" : { <br/>
        ///         "login_id": "str", <br/>
        ///         "password": "str", <br/>
        ///         "cert_file_name": "str",<br/>
        ///         "key_string": "str",<br/>
        ///         "key_string_password": "str",<br/>
        ///         "is_test_system": true/false<br/>
        ///     },<br/>
        /// "info" :<br/>
        ///   {<br/>
        ///     "te_name": "str",<br/>
        ///     "transaction_date": "DateTime string",<br/>
        ///     "debit_account_id": "Guid",<br/>
        ///     "amount": 5874.139,<br/>
        ///     "beneficiary_code": "str",<br/>
        ///     "beneficiary_name": "str",<br/>
        ///     "beneficiary_account_number": "str",<br/>
        ///     "beneficiary_ifsc_code": "str",<br/>
        ///     "beneficiary_bank_name": "str",<br/>
        ///     "beneficiary_bank_address": "str",<br/>
        ///     "beneficiary_email": "str", <br/>
        ///     "beneficiary_mobile_number": "str"<br/>
        ///   }<br/>
        /// }
        /// </p>
        /// </body>
        /// <urlparameter cref="ABConstant.uri_method"></urlparameter>
        /// <response cref="ABServiceRetObject"/>
        /// <remarks>
        /// </remarks>
        public ABServiceRetObject HSBC_TransactionRequest(Integration.HSBC.RTGSPaymentInput info, Integration.HSBC.Setup setup)
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.ParameterError, "Error");

            // Both request parts must be present. No caller context is resolved for this
            // operation.
            if (info == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : info");

            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.JSONfieldNotFound, "Invalid Input : setup");

            // Only the payment input is serialized into the log entry; the setup with its
            // credentials is not.
            ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Calveria -> HSBC_TransactionRequest -> info: " + ABConvert.ClassToJson(info), "HSBC_");

            // The integration call runs synchronously, and ReturnFromIntegration turns its result
            // into the service's return object.
            return FABDataService.ReturnFromIntegration(Integration.HSBC.Transaction(info, setup));
        }

        private void log(string message)
        {
            // Writes nothing unless the file already exists. When it does, each message is
            // appended on its own line, prefixed with the local time.
            string path = "D:\\HSBC.txt";

            if (!File.Exists(path))
                return;

            System.IO.File.AppendAllText(path, DateTime.Now + " " + message + Environment.NewLine);
        }
        #endregion Integration :: HSBC
    }
}
