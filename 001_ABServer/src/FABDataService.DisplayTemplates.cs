/*
 * Builds read-only display views of single master records and templates: complaint masters and
 * categories; item specification groups, values and templates; free, suggested, similar and item
 * set templates; and email/SMS templates. Most methods follow one path: reject a null id, obtain
 * the caller's extended data, check View permission for the given menu type, run a named Online
 * query, map the first row or every row into a typed object, and put its JSON into callret.
 * Failures at each step come back as an ABServiceRetObject with a distinct return code rather than
 * as exceptions. Display_ItemSpecification returns the raw query table as JSON.
 * Display_EmailSMSTemplate instead returns the object itself, searches built-in default templates
 * before the database, and reports failure through an out error string.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Reflection;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Returns one complaint master as JSON with its id, name and parent pair. The caller
        /// learns which exit was taken from the ReturnCode: InvalidInput, whatever GetExtendedData
        /// or the permission check left, UnexpectedException, RecordNotFound, or the result of
        /// ReturnOK.
        /// </summary>
        internal static ABServiceRetObject Display_ComplaintMaster(
    AbMenuMaster master_type,
    string id)
        {
            // Only null is rejected here; an empty or whitespace id is not caught and goes on to
            // the Guid query parameter and the query.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            // callret starts as UnexpectedException with "Error" so that an early exit returning
            // it unchanged never reads as success. It is handed to GetExtendedData and later
            // replaced by the permission result.
            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            // Filled only on the success path; on every other exit it is discarded.
            ABIComplaintMaster aBIComplaintMaster = new ABIComplaintMaster();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                // With no extended data the method stops and returns callret. That object was
                // passed into GetExtendedData, so it carries any status that call set, or else its
                // starting UnexpectedException status.
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // View permission is checked against the master_type the caller passes, not a
                    // fixed menu. callret is replaced by the check's result, and that same object
                    // is later filled with JSON and passed to ReturnOK.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    // Any code other than OK is returned as it stands, so the caller sees the
                    // permission check's own code and message, and no query runs.
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    // The three Guid parameters are enterprise_id and company_id from the caller's
                    // extended data, then the requested id, in that order. Only id comes from the
                    // request.
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayComplaintMaster,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // The error text is checked before the data set. A failed query is therefore
                    // reported as UnexpectedException carrying the query's own error text. Only an
                    // error-free empty result becomes RecordNotFound.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // Only the first row of the first table is read; any further rows are
                        // ignored.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        // The id column is passed through ABConvert.ToGuid and back to a string,
                        // so the JSON carries the converted Guid text rather than the raw column
                        // value.
                        aBIComplaintMaster.id = ABConvert.ToGuid(dr["id"]).ToString();
                        aBIComplaintMaster.name = ABConvert.ToString(dr["name"]);
                        // parent is set as an id and name pair taken from two columns of the same
                        // row, parent_id and parent_name.
                        aBIComplaintMaster.parent.SetValue(ABConvert.ToString(dr["parent_id"]), ABConvert.ToString(dr["parent_name"]));

                        // The filled object is serialized with ClassToJson onto callret, which
                        // still holds the permission check's result. ReturnOK then produces the
                        // reply from it.
                        callret.JsonDataTable = ABConvert.ClassToJson(aBIComplaintMaster);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // Each exception inside try is logged with the current method. It is then turned
                // into UnexpectedException whose message starts with the method's name and a new
                // line, so callers can tell which display failed. callret and any partly filled
                // object are dropped.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ComplaintMaster" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Follows the same steps as Display_ComplaintMaster, using the
        /// DisplayItemSpecificationGroup query. The result carries only id and name, with no parent
        /// pair.
        /// </summary>
        internal static ABServiceRetObject Display_ItemSpecificationGroup(
    AbMenuMaster master_type,
    string id)
        {
            // A null id is the only input rejected before the extended data and permission steps.
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABIItemSpecificationGroup aBIItemSpecificationGroup = new ABIItemSpecificationGroup();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // The permission check uses the caller's master_type. A non-OK result ends the
                    // call before any query.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    // Takes the same enterprise, company and id parameters, in the same order, as
                    // the other single-record displays.
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayItemSpecificationGroup,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // A non-blank error wins over the data set, so a failed query never surfaces
                    // as RecordNotFound.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // Only the first returned row is mapped; additional rows have no effect on
                        // the reply.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        // id is normalized through ToGuid and name through ABConvert.ToString
                        // before serialization.
                        aBIItemSpecificationGroup.id = ABConvert.ToGuid(dr["id"]).ToString();
                        aBIItemSpecificationGroup.name = ABConvert.ToString(dr["name"]);

                        callret.JsonDataTable = ABConvert.ClassToJson(aBIItemSpecificationGroup);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // Logs the exception and replies with UnexpectedException prefixed by "API:
                // Display_ItemSpecificationGroup".
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ItemSpecificationGroup" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one complaint category as JSON with id and name only, through the same null
        /// check, permission check, query and first-row mapping as the other single-record
        /// displays.
        /// </summary>
        internal static ABServiceRetObject Display_ComplaintCategory(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABIComplaintCategory aBIComplaintCategory = new ABIComplaintCategory();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // View permission on the caller's master_type decides whether the
                    // DisplayComplaintCategory query runs at all.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayComplaintCategory,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // Query error text is returned verbatim as UnexpectedException; an empty data
                    // set without error becomes RecordNotFound.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // Rows after the first are ignored.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        aBIComplaintCategory.id = ABConvert.ToGuid(dr["id"]).ToString();
                        aBIComplaintCategory.name = ABConvert.ToString(dr["name"]);

                        callret.JsonDataTable = ABConvert.ClassToJson(aBIComplaintCategory);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // The message prefix names Display_ComplaintCategory so a failure can be traced to
                // this display.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ComplaintCategory" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one item specification template as a header with a list of detail lines. Each
        /// row of the query result is one detail line that also repeats the template's master_id
        /// and name. For example, three rows yield a header taken from row 0 and a detail list of
        /// three entries, in row order.
        /// </summary>
        internal static ABServiceRetObject Display_ItemSpecificationTemplate(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABIItemSpecificationTemplate aBIItemSpecificationTemplate = new ABIItemSpecificationTemplate();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // Permission is checked once for the whole template, before any rows are read.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayItemSpecificationTemplate,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // Query errors stop the call before any header or detail is built, so a
                    // partial template is never returned.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // The header is read from the first row only, relying on every row
                        // carrying the same master_id and name.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        // The header id comes from master_id, not from id, because in this result
                        // id belongs to the detail line, as the loop below reads it.
                        aBIItemSpecificationTemplate.id = ABConvert.ToGuid(dr["master_id"]).ToString();
                        aBIItemSpecificationTemplate.name = ABConvert.ToString(dr["name"]);

                        // The loop starts again at row 0, so the first row feeds both the header
                        // and the first detail line. Starting at row 1 would drop one detail.
                        foreach (DataRow dr1 in dataset.Tables[0].Rows)
                        {
                            ABIItemSpecificationTemplateDetail aBIItemSpecificationTemplateDetail = new ABIItemSpecificationTemplateDetail();

                            aBIItemSpecificationTemplateDetail.id = ABConvert.ToGuid(dr1["id"]).ToString();
                            // specification is an id and name pair from specification_id and
                            // specification_name, while specification_group is kept as a plain
                            // string.
                            aBIItemSpecificationTemplateDetail.specification.SetValue(ABConvert.ToString(dr1["specification_id"]), ABConvert.ToString(dr1["specification_name"]));
                            aBIItemSpecificationTemplateDetail.specification_group = ABConvert.ToString(dr1["specification_group"]);

                            aBIItemSpecificationTemplate.detail.Add(aBIItemSpecificationTemplateDetail);
                        }

                        // The header and its full detail list are serialized together as one JSON
                        // object.
                        callret.JsonDataTable = ABConvert.ClassToJson(aBIItemSpecificationTemplate);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // Logs the exception; any rows already mapped are discarded along with the object.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ItemSpecificationTemplate" + Environment.NewLine + err.Message.ToString());
            }
        }

        /// <summary>
        /// Returns an email/SMS template object directly, not an ABServiceRetObject, and reports
        /// failure through error and a null return. The caller supplies apiData, and no permission
        /// check is made here. Outcomes are a default or stored template with attachments; a fresh
        /// empty AbIEmailSMSTemplate when the query finds nothing; or null with error set when the
        /// query reports an error or an exception is thrown.
        /// </summary>
        internal static AbIEmailSMSTemplate Display_EmailSMSTemplate(
            APIExtendedData apiData,
            string id,
            out string error)
        {
            ABServiceRetObject retobj = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            try
            {
                AbIEmailSMSTemplate templateDetail = new AbIEmailSMSTemplate();
                // Attachments are fetched with the id exactly as passed in, before
                // GetReplacedSMSTemplate may rewrite id below. A default template that matches
                // later still gets the attachments listed under the caller's original id.
                List<AbAttachment> filelist = Display_DocumentAttachmentList(apiData, id, true);

                // error is cleared only after the attachment call. If that call throws, the catch
                // assigns error instead, so the out parameter is set on every path.
                error = "";
                //check if the default smstemplate is passed then return the replace response of that 

                Array enumList = Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Distinct().ToArray();
                // The possibly replaced id is the one used both by the default-template search and
                // by the database query below.
                id = FABUtilityService.GetReplacedSMSTemplate(id);
                //check for default sms templates
                foreach (int item in enumList)
                {
                    if (item >= 1 &&
                        item <= 1000)
                    {
                        foreach (var defaultTemplate in FABUtilityService.GetDefaultSMSTemplate((AbMenuMaster)item))
                        {
                            // Both sides go through ABConvert.ToGuid, so the ids are compared as
                            // Guids rather than as raw strings.
                            if (ABConvert.ToGuid(defaultTemplate.id) == ABConvert.ToGuid(id))
                            {
                                // The first matching default wins. The method returns at once, so
                                // later menu types and the database are not consulted. The
                                // attachment list is assigned onto the object returned by
                                // GetDefaultSMSTemplate.
                                templateDetail = defaultTemplate;
                                templateDetail.attachments = filelist;

                                return templateDetail;
                            }
                        }
                    }
                }


                // Reached only when no default matched. The query takes the id alone, with no
                // enterprise or company parameter, and writes its error text into the out
                // parameter the caller receives.
                DataSet dataset = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_EmailSMSTemplate, out error, new QueryParamML(ParamTypeML.Guid, id));
                if (!string.IsNullOrWhiteSpace(error))
                {
                    // A query error returns null, leaving error non-blank for the caller to read.
                    return null;
                }
                else
                {
                    if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        // An empty result gives a fresh template rather than null, and without the
                        // attachment list. Callers therefore tell "not found" apart from failure
                        // by a null versus non-null return.
                        return new AbIEmailSMSTemplate();
                    }
                    else
                    {
                        // Only the first row is mapped into the template.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        templateDetail = new AbIEmailSMSTemplate();
                        templateDetail.id = ABConvert.ToString(dr["id"]);
                        templateDetail.name = ABConvert.ToString(dr["name"]);
                        templateDetail.subject = ABConvert.ToString(dr["subject"]);
                        templateDetail.message = ABConvert.ToString(dr["message"]);
                        templateDetail.dlt_approval_id = ABConvert.ToString(dr["dlt_approval_id"]);
                        templateDetail.print_format_id = ABConvert.ToString(dr["print_format_id"]);
                        // vtype, mode, send_on, attachment_required and whatsapp_send_type are
                        // read as integers and cast straight to their enums. A number that no
                        // member defines still casts and passes through unchanged.
                        templateDetail.vtype = (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
                        templateDetail.mode = (ABCommunicationMode)ABConvert.ToInt32(dr["mode"]);
                        // is_default, send_voucher_attachment and send_digitally_signed_document
                        // are true only when the column equals 1; 0, 2 or any other value gives
                        // false.
                        templateDetail.is_default = ABConvert.ToInt32(dr["is_default"]) == 1;
                        templateDetail.send_on = (ABDocumentEvent)ABConvert.ToInt32(dr["send_on"]);
                        templateDetail.cc = ABConvert.ToString(dr["cc"]);
                        templateDetail.bcc = ABConvert.ToString(dr["bcc"]);
                        templateDetail.attachment_required = (AbEmail_AttachmentOption)ABConvert.ToInt32(dr["attachment_required"]);
                        templateDetail.sms_template_id = ABConvert.ToString(dr["sms_template_id"]);
                        templateDetail.send_voucher_attachment = ABConvert.ToInt32(dr["send_voucher_attachment"]) == 1;
                        templateDetail.waba_campaign_id = ABConvert.ToString(dr["waba_campaign_id"]);
                        templateDetail.whatsapp_send_type = (ABWhatsAppSendType)ABConvert.ToInt32(dr["whatsapp_send_type"]);
                        templateDetail.send_digitally_signed_document = ABConvert.ToInt32(dr["send_digitally_signed_document"]) == 1;
                        templateDetail.send_to = ABConvert.ToString(dr["send_to"]);
                        // Stored templates get the same attachment list fetched at the start,
                        // looked up under the original id.
                        templateDetail.attachments = filelist;

                        return templateDetail;
                    }
                }
            }
            catch (Exception err)
            {
                // An exception is logged and reported the same way as a query error: its message
                // goes into error and the method returns null.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                error = err.Message;
                return null;
            }
        }
        /// <summary>
        /// Returns the specification rows of one item as a JSON table. It takes no master_type, so
        /// the View check is always made against AbMenuMaster.ItemProfile. The query receives
        /// item_id alone, with no enterprise or company parameter.
        /// </summary>
        internal static ABServiceRetObject Display_ItemSpecification(string item_id)
        {
            // Only null is rejected; other values, including empty strings, reach the Guid query
            // parameter.
            if (item_id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : item_id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABIItemSpecificationTemplate aBIItemSpecificationTemplate = new ABIItemSpecificationTemplate();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // Because the menu type is fixed, callers cannot choose which permission
                    // guards this lookup.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, AbMenuMaster.ItemProfile, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    // The query's only parameter is item_id, passed as a Guid.
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.Display_ItemSpecification,
                        out error, new QueryParamML(ParamTypeML.Guid, item_id));

                    // As elsewhere, query error text takes priority over an empty result.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // The whole first table goes to DataTableToJSon without mapping. Every row
                        // and column the query returns reaches the caller, so changing the query's
                        // columns changes the JSON.
                        callret.JsonDataTable = ABConvert.DataTableToJSon(dataset.Tables[0]);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // Logs the exception and replies with UnexpectedException prefixed by "API:
                // Display_ItemSpecification".
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ItemSpecification" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one item specification value as JSON: its id and name, plus the specification it
        /// belongs to as an id and name pair.
        /// </summary>
        internal static ABServiceRetObject Display_ItemSpecificationValue(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABIItemSpecificationValue aBIItemSpecificationValue = new ABIItemSpecificationValue();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // View permission is checked against the caller's master_type before the
                    // DisplayItemSpecificationValue query runs.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayItemSpecificationValue,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // A non-blank error returns UnexpectedException with that text; only an
                    // error-free empty set becomes RecordNotFound.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // Only the first row is mapped.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        aBIItemSpecificationValue.id = ABConvert.ToGuid(dr["id"]).ToString();
                        aBIItemSpecificationValue.name = ABConvert.ToString(dr["name"]);

                        // specification is filled from specification_id and specification_name on
                        // the same row as the value.
                        aBIItemSpecificationValue.specification.SetValue(ABConvert.ToString(dr["specification_id"]), ABConvert.ToString(dr["specification_name"]));

                        callret.JsonDataTable = ABConvert.ClassToJson(aBIItemSpecificationValue);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // The message prefix names Display_ItemSpecificationValue.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ItemSpecificationValue" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one free item template as a header with detail lines, each holding an item id
        /// and name pair and a quantity. For example, two rows with qty 2 and 5 yield one header
        /// from row 0 and two detail lines with those quantities.
        /// </summary>
        internal static ABServiceRetObject Display_FreeItemTemplate(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABIFreeItemTemplate aBIFreeItemTemplate = new ABIFreeItemTemplate();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // One permission check covers the header and all detail lines.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayFreeItemTemplate,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // Query errors return before any part of the template is built.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // The header comes from the first row's master_id and name, which every
                        // row is expected to repeat.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        aBIFreeItemTemplate.id = ABConvert.ToGuid(dr["master_id"]).ToString();
                        aBIFreeItemTemplate.name = ABConvert.ToString(dr["name"]);

                        // Every row, the first included, becomes one detail line in row order.
                        foreach (DataRow dr1 in dataset.Tables[0].Rows)
                        {
                            ABIFreeItemTemplateDetail aBIFreeItemTemplateDetail = new ABIFreeItemTemplateDetail();

                            aBIFreeItemTemplateDetail.id = ABConvert.ToGuid(dr1["id"]).ToString();
                            aBIFreeItemTemplateDetail.item.SetValue(ABConvert.ToString(dr1["item_id"]), ABConvert.ToString(dr1["item_name"]));
                            aBIFreeItemTemplateDetail.qty = ABConvert.ToDouble(dr1["qty"]);

                            aBIFreeItemTemplate.detail.Add(aBIFreeItemTemplateDetail);
                        }

                        callret.JsonDataTable = ABConvert.ClassToJson(aBIFreeItemTemplate);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // Logs the exception; any detail lines already added are discarded with the
                // object.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_FreeItemTemplate" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one suggested item template as a header with detail lines. Each line holds an
        /// item id and name pair, a quantity and a rate.
        /// </summary>
        internal static ABServiceRetObject Display_SuggestedItemTemplate(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABISuggestedItemTemplate aBISuggestedItemTemplate = new ABISuggestedItemTemplate();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // View permission on the caller's master_type gates the whole lookup.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplaySuggestedItemTemplate,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // A non-blank query error returns UnexpectedException before any mapping.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // Header id and name are taken from the first row; master_id identifies
                        // the template, while id on each row identifies a detail line.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        aBISuggestedItemTemplate.id = ABConvert.ToGuid(dr["master_id"]).ToString();
                        aBISuggestedItemTemplate.name = ABConvert.ToString(dr["name"]);

                        // The loop covers every row, including the one already used for the
                        // header, so N rows produce N detail lines.
                        foreach (DataRow dr1 in dataset.Tables[0].Rows)
                        {
                            ABISuggestedItemTemplateDetail aBISuggestedItemTemplateDetail = new ABISuggestedItemTemplateDetail();

                            aBISuggestedItemTemplateDetail.id = ABConvert.ToGuid(dr1["id"]).ToString();
                            aBISuggestedItemTemplateDetail.item.SetValue(ABConvert.ToString(dr1["item_id"]), ABConvert.ToString(dr1["item_name"]));
                            aBISuggestedItemTemplateDetail.qty = ABConvert.ToDouble(dr1["qty"]);
                            // qty and rate are both read as doubles from the same row.
                            aBISuggestedItemTemplateDetail.rate = ABConvert.ToDouble(dr1["rate"]);

                            aBISuggestedItemTemplate.detail.Add(aBISuggestedItemTemplateDetail);
                        }

                        callret.JsonDataTable = ABConvert.ClassToJson(aBISuggestedItemTemplate);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // The message prefix names Display_SuggestedItemTemplate.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_SuggestedItemTemplate" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Returns one similar item template as a header with detail lines that hold only a line id
        /// and an item id and name pair, with no quantity or rate.
        /// </summary>
        internal static ABServiceRetObject Display_SimilarItemTemplate(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABISimilarItemTemplate aBISimilarItemTemplate = new ABISimilarItemTemplate();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // Permission is checked against the caller's master_type before the query.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplaySimilarItemTemplate,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // Query error text comes back as UnexpectedException; an empty set becomes
                    // RecordNotFound.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // The header is read from the first row only.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        aBISimilarItemTemplate.id = ABConvert.ToGuid(dr["master_id"]).ToString();
                        aBISimilarItemTemplate.name = ABConvert.ToString(dr["name"]);

                        // Each row, the first included, adds one detail line.
                        foreach (DataRow dr1 in dataset.Tables[0].Rows)
                        {
                            ABISimilarItemTemplateDetail aBISimilarItemTemplateDetail = new ABISimilarItemTemplateDetail();

                            aBISimilarItemTemplateDetail.id = ABConvert.ToGuid(dr1["id"]).ToString();
                            aBISimilarItemTemplateDetail.item.SetValue(ABConvert.ToString(dr1["item_id"]), ABConvert.ToString(dr1["item_name"]));

                            aBISimilarItemTemplate.detail.Add(aBISimilarItemTemplateDetail);
                        }

                        callret.JsonDataTable = ABConvert.ClassToJson(aBISimilarItemTemplate);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // Logs the exception and replies with UnexpectedException prefixed by "API:
                // Display_SimilarItemTemplate".
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_SimilarItemTemplate" + Environment.NewLine + err.Message.ToString());
            }
        }
        /// <summary>
        /// Runs the DisplayItemSetTemplate query but builds the result with the similar-item
        /// template classes. Its JSON therefore has the same shape as Display_SimilarItemTemplate:
        /// a header plus detail lines of item id and name only.
        /// </summary>
        internal static ABServiceRetObject Display_ItemSetTemplate(
    AbMenuMaster master_type,
    string id)
        {
            if (id == null)
            {
                return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : id");
            }

            ABServiceRetObject
        callret = new ABServiceRetObject(APIReturnCode.UnexpectedException, "Error");

            ABISimilarItemTemplate aBISimilarItemTemplate = new ABISimilarItemTemplate();
            try
            {
                //call getExtendedData
                APIExtendedData extdata = APIExtendedData.GetExtendedData(callret);
                if (extdata == null)
                {
                    return callret;
                }
                else
                {
                    // View permission is checked against the master_type the caller passes, as in
                    // the other template displays.
                    callret = FABConfigurationService.CheckForUserPermission(extdata, master_type, AbDocumentRightBasedAction.View);
                    if (callret.ReturnCode != APIReturnCode.OK)
                    {
                        return callret;
                    }

                    string error;
                    DataSet dataset = DataAccess.GetData(extdata,
                        DatabaseType.Online,
                        DataAccess.GetQuerySubType.DisplayItemSetTemplate,
                        out error, new QueryParamML(ParamTypeML.Guid, extdata.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, extdata.company_id), new
                        QueryParamML(ParamTypeML.Guid, id));

                    // Query errors are reported before the data set is examined.
                    if (!string.IsNullOrWhiteSpace(error))
                    {
                        return new ABServiceRetObject(APIReturnCode.UnexpectedException, error);
                    }
                    else if (ABConvert.IsEmptyDataSet(dataset))
                    {
                        return new ABServiceRetObject(APIReturnCode.RecordNotFound, "No Record Found");
                    }
                    else
                    {
                        // Header id and name come from the first row's master_id and name.
                        DataRow dr = dataset.Tables[0].Rows[0];

                        aBISimilarItemTemplate.id = ABConvert.ToGuid(dr["master_id"]).ToString();
                        aBISimilarItemTemplate.name = ABConvert.ToString(dr["name"]);

                        // Every row becomes one detail line; columns beyond id, item_id and
                        // item_name are not read.
                        foreach (DataRow dr1 in dataset.Tables[0].Rows)
                        {
                            ABISimilarItemTemplateDetail aBISimilarItemTemplateDetail = new ABISimilarItemTemplateDetail();

                            aBISimilarItemTemplateDetail.id = ABConvert.ToGuid(dr1["id"]).ToString();
                            aBISimilarItemTemplateDetail.item.SetValue(ABConvert.ToString(dr1["item_id"]), ABConvert.ToString(dr1["item_name"]));

                            aBISimilarItemTemplate.detail.Add(aBISimilarItemTemplateDetail);
                        }

                        callret.JsonDataTable = ABConvert.ClassToJson(aBISimilarItemTemplate);

                        return AbGeneralFunction.ReturnOK(callret);
                    }
                }
            }
            catch (Exception err)
            {
                // The message prefix names Display_ItemSetTemplate, even though the result object
                // is a similar-item template.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), err, err.Message, "");
                return new ABServiceRetObject(APIReturnCode.UnexpectedException, "API: Display_ItemSetTemplate" + Environment.NewLine + err.Message.ToString());
            }
        }
    }
}
