/*
 * Builds, checks and reads per-voucher-type notification, approval and miscellaneous settings,
 * plus a few fixed permission and default-user helpers, for a static service class. The Save
 * methods check the input, the apiData and the subscription state, then add a positional parameter
 * list to the caller's lstSetData instead of writing directly, so the caller decides when the
 * queued writes run. The Display methods query the online database, map the first matching row
 * into a configuration object and return it serialized as JSON in JsonDataTable. Approval saving
 * calls Display_ApprovalAdvancement through AdvanceUserDefined, so a blank approver is accepted
 * when an advancement rule already supplies approvers for that level.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using ABGeneral;
using System.Reflection;

namespace ABServer
{
  internal static partial class FABConfigurationService
  {
    /// <summary>
    /// Queues one SaveEmailSMSConfig write holding the email, SMS and WhatsApp settings of one
    /// voucher type, and returns OK once it is queued; nothing reaches the database here. A null
    /// configuration gives InvalidInput, a null apiData gives the generic Error object, and an
    /// expired subscription gives SubscriptionExpired, each without adding to lstSetData.
    /// </summary>
    internal static ABServiceRetObject SaveEmail_SMSConfiguration(APIExtendedData apiData, AbEmail_SMSConfiguration configuration, List<SetDataInfo> lstSetData)
    {
      // Checked before apiData, so a missing payload reports InvalidInput even when apiData is
      // also null.
      if (configuration == null)
        return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : configuration");

      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      if (apiData == null)
        return returnObj;

      if (FABDataService.IsSubscriptionExpired(apiData))
      {
        return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
      }

      // Parameters are positional, so their order must match the SaveEmailSMSConfig statement: a
      // new Guid and the local time come first, then the enterprise and company ids. Int-backed
      // enums go in through GetHashCode, which returns their integer value. Booleans become 1 or
      // 0, which Display_EmailSMSSetup reads back with == 1. The trailing 200 and 50 are string
      // lengths given to QueryParamML.
      lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmailSMSConfig, new QueryParamML[]
           {
           new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
           new QueryParamML(ParamTypeML.DateTime, DateTime.Now),    
           new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
           new QueryParamML(ParamTypeML.Guid, apiData.company_id),
           new QueryParamML(ParamTypeML.Int, configuration.vtype),
           new QueryParamML(ParamTypeML.Int, configuration.email_send_on.GetHashCode()),
           new QueryParamML(ParamTypeML.String, configuration.email_subject,200),
           new QueryParamML(ParamTypeML.String, configuration.email_message),
           new QueryParamML(ParamTypeML.String, configuration.email_cc,200),
           new QueryParamML(ParamTypeML.String, configuration.email_bcc,200),
           new QueryParamML(ParamTypeML.Int, configuration.email_attachment_option.GetHashCode()),
           new QueryParamML(ParamTypeML.Int, configuration.sms_send_on.GetHashCode()),
           new QueryParamML(ParamTypeML.Guid, ABConvert.ToString(configuration.sms_template_id)),
           new QueryParamML(ParamTypeML.String, configuration.sms_fix_number,50),
           new QueryParamML(ParamTypeML.Int, configuration.whatsapp_send_on.GetHashCode()),
           new QueryParamML(ParamTypeML.Int, configuration.email_send_voucher_attachment ? 1 : 0),
           new QueryParamML(ParamTypeML.String, configuration.whatsapp_message),
           new QueryParamML(ParamTypeML.Int, configuration.whatsapp_send_print_doc_attachment ? 1 : 0),
           new QueryParamML(ParamTypeML.Int, configuration.send_digitally_signed_document ? 1 : 0),
           new QueryParamML(ParamTypeML.Int, configuration.whatsapp_send_type.GetHashCode()),
           new QueryParamML(ParamTypeML.Guid,configuration.waba_campaign.id),
           new QueryParamML(ParamTypeML.Int, configuration.notification_system.GetHashCode()),
           new QueryParamML(ParamTypeML.String, configuration.email_send_to, 50),
           new QueryParamML(ParamTypeML.String, configuration.sms_send_to, 50),
           new QueryParamML(ParamTypeML.String, configuration.whatsapp_send_to, 50)
           }));
      // OK here means only that the write was queued in lstSetData.
      return new ABServiceRetObject(APIReturnCode.OK);
    }
    /// <summary>
    /// Fallback returned whenever no stored email/SMS setup can be read. Every channel sends
    /// On_Save, there is no notification system and attachments are off. Text fields are empty
    /// strings rather than null, so the JSON carries blanks. Only vtype comes from the input.
    /// </summary>
    private static AbEmail_SMSConfiguration GetDefaultEmailConfig(int voucher_type)
    {
      return new AbEmail_SMSConfiguration()
      {

        vtype = voucher_type,
        send_digitally_signed_document = false,
        notification_system = ABNotificationSystem.None,
        email_send_on = ABDocumentEvent.On_Save,
        email_subject = "",
        email_message = "",
        email_cc = "",
        email_bcc = "",
        email_attachment_option = AbEmail_AttachmentOption.False,
        email_send_voucher_attachment = false,
        email_send_to = "",
        sms_send_on = ABDocumentEvent.On_Save,
        sms_template_id = "",
        sms_fix_number = "",
        sms_send_to = "",
        whatsapp_send_on = ABDocumentEvent.On_Save,
        whatsapp_send_type = ABWhatsAppSendType.Normal,
        whatsapp_message = "",
        whatsapp_send_print_doc_attachment = false,
        whatsapp_send_to = ""
      };
    }
    /// <summary>
    /// Returns the email, SMS and WhatsApp settings of one voucher type as JSON. A caller may pass
    /// a DataSet that already holds rows for several voucher types; with null the method runs its
    /// own query, filtered by enterprise, company and vtype. A query error, an empty set, no
    /// matching row or any exception all return OK with the defaults, so callers never get an error
    /// code from this method.
    /// </summary>
    internal static ABServiceRetObject Display_EmailSMSSetup(APIExtendedData apiData, int voucher_type, DataSet ds)
    {
      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      try
      {
        string errorMsg = string.Empty;
        if (ds == null)
        {
          // Filter text given to the query as a ReplaceInQuery parameter; for voucher_type 5 it
          // reads " And vtype = 5".
          string strwhere = " And vtype = " + voucher_type + "";
          ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_EmailSMSSetup, out errorMsg, new QueryParamML[]
          {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.ReplaceInQuery, strwhere)
          });
          if (!string.IsNullOrWhiteSpace(errorMsg))
          {
            returnObj.JsonDataTable = ABConvert.ClassToJson(GetDefaultEmailConfig(voucher_type));
            return AbGeneralFunction.ReturnOK(returnObj);
          }

          if (ABConvert.IsEmptyDataSet(ds))
          {
            returnObj.JsonDataTable = ABConvert.ClassToJson(GetDefaultEmailConfig(voucher_type));
            return AbGeneralFunction.ReturnOK(returnObj);
          }
        }

        // Filtering by vtype again matters when the caller supplied ds, since it may hold rows for
        // other voucher types; only the first match is used.
        var rows = ds.Tables[0].Select("vtype = " + voucher_type + "");
        if (rows == null || rows.Length == 0)
        {
          returnObj.JsonDataTable = ABConvert.ClassToJson(GetDefaultEmailConfig(voucher_type));
          return AbGeneralFunction.ReturnOK(returnObj);
        }
        var row = rows[0];

        // Column names differ from property names (send_email_on to email_send_on, subject to
        // email_subject, fix_number to sms_fix_number), so this mapping has to stay in step with
        // the query and with the save parameters.
        AbEmail_SMSConfiguration abObj = new AbEmail_SMSConfiguration();
        abObj.vtype = voucher_type;
        // Flags are stored as integers; only exactly 1 maps to true, so 0, 2 or a value ABConvert
        // turns into 0 all give false.
        abObj.send_digitally_signed_document = ABConvert.ToInt32(row["send_digitally_signed_document"]) == 1;
        abObj.notification_system = (ABNotificationSystem)ABConvert.ToInt32(row["notification_system"]);

        abObj.email_send_on = (ABDocumentEvent)ABConvert.ToInt32(row["send_email_on"]);
        abObj.email_subject = ABConvert.ToString(row["subject"]);
        abObj.email_message = ABConvert.ToString(row["message"]);
        abObj.email_cc = ABConvert.ToString(row["cc"]);
        abObj.email_bcc = ABConvert.ToString(row["bcc"]);
        abObj.email_attachment_option = (AbEmail_AttachmentOption)ABConvert.ToInt32(row["attachment_required"]);
        abObj.email_send_voucher_attachment = ABConvert.ToInt32(row["send_voucher_attachment"]) == 1;
        abObj.email_send_to = ABConvert.ToString(row["email_send_to"]);

        abObj.sms_send_on = (ABDocumentEvent)ABConvert.ToInt32(row["send_sms_on"]);
        abObj.sms_template_id = ABConvert.ToString(row["sms_template_id"]);
        abObj.sms_fix_number = ABConvert.ToString(row["fix_number"]);
        abObj.sms_send_to = ABConvert.ToString(row["sms_send_to"]);

        abObj.whatsapp_send_on = (ABDocumentEvent)ABConvert.ToInt32(row["send_on_whatsapp"]);
        abObj.whatsapp_send_type = (ABWhatsAppSendType)ABConvert.ToInt32(row["whatsapp_send_type"]);
        abObj.whatsapp_message = ABConvert.ToString(row["whatsapp_message"]);
        // Only the id of waba_campaign is set from the row; any other campaign fields keep what
        // the new object holds.
        abObj.waba_campaign.id = ABConvert.ToString(row["waba_campaign_id"]);
        abObj.whatsapp_send_print_doc_attachment = ABConvert.ToInt32(row["send_print_document_as_attachment"]) == 1;
        abObj.whatsapp_send_to = ABConvert.ToString(row["whatsapp_send_to"]);

        returnObj.JsonDataTable = ABConvert.ClassToJson(abObj);
        return AbGeneralFunction.ReturnOK(returnObj);
      }
      catch (Exception e)
      {
        // The exception is logged with a null first argument, then the defaults are returned as a
        // success.
        ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
        returnObj.JsonDataTable = ABConvert.ClassToJson(GetDefaultEmailConfig(voucher_type));
        return AbGeneralFunction.ReturnOK(returnObj);
      }
    }
    /// <summary>
    /// Checks, then queues one approval-setup write for a voucher type. Each level list holds the
    /// main approver at index 0 and an optional alternate at index 1. A main approver that converts
    /// to Guid.Empty is accepted only when AdvanceUserDefined finds an advancement rule that
    /// supplies approvers for that level.
    /// </summary>
    internal static ABServiceRetObject SaveDocumentApprovalConfiguration(APIExtendedData apiData, ABDocumentApprovalConfiguration configuration, List<SetDataInfo> lstSetData)
    {
      if (configuration == null)
        return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : configuration");

      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      if (apiData == null)
        return returnObj;

      if (FABDataService.IsSubscriptionExpired(apiData))
      {
        return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
      }
      // Alternates stay empty strings when a level list has fewer than two entries;
      // users_at_level_1 = [u1] leaves user_2_id_2 as "".
      string user_2_id_2 = "";
      string user_3_id_2 = "";
      if (configuration.users_at_level_1.Count >= 2)
        user_2_id_2 = configuration.users_at_level_1[1];

      if (configuration.users_at_level_2.Count >= 2)
        user_3_id_2 = configuration.users_at_level_2[1];
      // SingleLevel checks level 1 only and DoubleLevel checks both levels; any other
      // approval_required_at value, such as NoApproval, skips approver checks.
      if (configuration.approval_required_at == ABApprovalRequiredAt.SingleLevel)
      {
        // vtype is cast to AbMenuMaster to find the advancement rule. Because of &&,
        // AdvanceUserDefined runs only when the main approver is blank.
        if (ABConvert.ToGuid(configuration.users_at_level_1[0]) == Guid.Empty && !AdvanceUserDefined(apiData, (AbMenuMaster)configuration.vtype, 1))
        {
          return new ABServiceRetObject(APIReturnCode.Error, "User 1 cannot be left blank");
        }
      }
      else if (configuration.approval_required_at == ABApprovalRequiredAt.DoubleLevel)
      {
        if (ABConvert.ToGuid(configuration.users_at_level_1[0]) == Guid.Empty && !AdvanceUserDefined(apiData, (AbMenuMaster)configuration.vtype, 1))
        {
          return new ABServiceRetObject(APIReturnCode.Error, "User 1 cannot be left blank");
        }
        if (ABConvert.ToGuid(configuration.users_at_level_2[0]) == Guid.Empty && !AdvanceUserDefined(apiData, (AbMenuMaster)configuration.vtype, 2))
        {
          return new ABServiceRetObject(APIReturnCode.Error, "User 2 cannot be left blank");
        }
      }

      // Positional order: id, time, enterprise, company, vtype, approval level as integer,
      // auto-approval limit, level 1 and level 2 main approvers, skip_vouchers (100 long), then
      // the two alternates and the workflow id. Display_DocumentApprovalSetup puts the alternates
      // back at index 1 of each list.
      lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveDocumentApprovalConfiguration, new QueryParamML[]
              {
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, configuration.vtype),
                new QueryParamML(ParamTypeML.Int, configuration.approval_required_at.GetHashCode()),
                new QueryParamML(ParamTypeML.Decimal,configuration.auto_approval_amount_limit),
                new QueryParamML(ParamTypeML.Guid, configuration.users_at_level_1[0]),
                new QueryParamML(ParamTypeML.Guid, configuration.users_at_level_2[0]),
                new QueryParamML(ParamTypeML.String, configuration.skip_vouchers, 100),
                new QueryParamML(ParamTypeML.Guid, user_2_id_2),
                new QueryParamML(ParamTypeML.Guid, user_3_id_2),
                new QueryParamML(ParamTypeML.Guid, configuration.work_flow_id)
              }));
      return new ABServiceRetObject(APIReturnCode.OK);
    }
    /// <summary>
    /// Tells whether the approval advancement rule for this voucher type and level names approvers.
    /// It reads the rule through Display_ApprovalAdvancement and deserializes the JSON. AllUsers
    /// and SelectedUsers return true without looking at any list; LocationWiseUsers returns true
    /// only when a location entry has a non-empty user id. A failed lookup, JSON that does not give
    /// an ABApprovalAdvancement, or any other approval type returns false.
    /// </summary>
    private static bool AdvanceUserDefined(APIExtendedData apiData, AbMenuMaster voucher_type, int level)
    {
      ABServiceRetObject retObj;
      retObj = Display_ApprovalAdvancement(apiData, voucher_type, level);
      if (retObj == null || retObj.ReturnCode != APIReturnCode.OK)
        return false;

      // The as cast yields null instead of throwing when the result is not an
      // ABApprovalAdvancement; the next check turns that into false.
      ABApprovalAdvancement aAbj = ABConvert.JsonToClass(typeof(ABApprovalAdvancement), retObj.JsonDataTable) as ABApprovalAdvancement;

      if (aAbj == null)
        return false;

      if (aAbj.approval_type == AbApprovalType.AllUsers)
        return true;

      if (aAbj.approval_type == AbApprovalType.SelectedUsers)
        return true;

      if (aAbj.approval_type == AbApprovalType.LocationWiseUsers)
      {
        if (aAbj.locationwise_users == null || aAbj.locationwise_users.Count <= 0)
          return false;

        // Stops at the first location with a user: for entries [empty, u7] it returns true on the
        // second entry.
        foreach (ABApprovalAdvancementLocationInfo locationInfo in aAbj.locationwise_users)
        {
          if (ABConvert.ToGuid(locationInfo.user.id) != Guid.Empty)
            return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Same checks as the other Save methods, but the whole configuration is stored as one JSON
    /// string keyed by enterprise and vtype only; no company id is passed.
    /// Display_DocumentMiscSetup returns that string as it was stored.
    /// </summary>
    internal static ABServiceRetObject SaveDocumentMiscConfiguration(APIExtendedData apiData, ABDocumentMiscConfiguration configuration, List<SetDataInfo> lstSetData)
    {
      if (configuration == null)
        return new ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : configuration");

      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      if (apiData == null)
        return returnObj;

      if (FABDataService.IsSubscriptionExpired(apiData))
      {
        return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
      }

      lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveDocumentMiscConfiguration, new QueryParamML[]
        {
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Int, configuration.vtype),
                new QueryParamML(ParamTypeML.String, ABConvert.ClassToJson(configuration))
        }));

      return new ABServiceRetObject(APIReturnCode.OK);
    }
    /// <summary>
    /// Reads the approver and alternate approver for one master type. Unlike Display_EmailSMSSetup,
    /// a query error or an exception comes back as an Error code with its message. An empty result
    /// returns OK with a newly constructed ABMasterApprovalConfiguration whose master_type is not
    /// set.
    /// </summary>
    internal static ABServiceRetObject Display_MasterApprovalConfiguration(APIExtendedData apiData, AbMenuMaster master_type)
    {
      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      try
      {
        string errorMsg = string.Empty;
        var ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Display_MasterApprovalConfiguration, out errorMsg, new QueryParamML[]
        {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, master_type.GetHashCode())
        });
        if (!string.IsNullOrWhiteSpace(errorMsg))
        {
          return new ABServiceRetObject(APIReturnCode.Error, errorMsg);
        }
        ABMasterApprovalConfiguration abObj = new ABMasterApprovalConfiguration();
        if (ABConvert.IsEmptyDataSet(ds))
        {

          returnObj.JsonDataTable = ABConvert.ClassToJson(abObj);
          return AbGeneralFunction.ReturnOK(returnObj);
        }

        // Only the first row is read; each user id is passed to SetValue together with its name.
        var row = ds.Tables[0].Rows[0];

        abObj.master_type = master_type;
        abObj.user.SetValue(ABConvert.ToString(row["user_id"]), ABConvert.ToString(row["user_name"]));
        abObj.alternate_user.SetValue(ABConvert.ToString(row["alternate_user_id"]), ABConvert.ToString(row["alternate_user_name"]));

        returnObj.JsonDataTable = ABConvert.ClassToJson(abObj);
        return AbGeneralFunction.ReturnOK(returnObj);
      }
      catch (Exception e)
      {
        ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
        return new ABServiceRetObject(APIReturnCode.Error, "API: Display_MasterApprovalConfiguration" + Environment.NewLine + e.Message.ToString());
      }
    }
    /// <summary>
    /// Builds the approval setup for a voucher type in the shape SaveDocumentApprovalConfiguration
    /// accepts, then attaches the level 1 and level 2 advancement rules. With no stored row it
    /// returns NoApproval, with the other fields at their constructor values and no advancement
    /// lookups.
    /// </summary>
    internal static ABServiceRetObject Display_DocumentApprovalSetup(APIExtendedData apiData, int voucher_type)
    {
      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      try
      {
        string errorMsg = string.Empty;
        var ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetDocumentApprovalConfiguration, out errorMsg, new QueryParamML[]
        {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Int, voucher_type)
        });
        if (!string.IsNullOrWhiteSpace(errorMsg))
        {
          return new ABServiceRetObject(APIReturnCode.Error, errorMsg);
        }
        ABDocumentApprovalConfiguration result = new ABDocumentApprovalConfiguration();
        if (ABConvert.IsEmptyDataSet(ds))
        {
          result.approval_required_at = ABApprovalRequiredAt.NoApproval;
          returnObj.JsonDataTable = ABConvert.ClassToJson(result);
          return AbGeneralFunction.ReturnOK(returnObj);
        }
        var row1 = ds.Tables[0].Rows[0];

        result.approval_required_at = (ABApprovalRequiredAt)ABConvert.ToInt32(row1["approval_level"]);
        result.auto_approval_amount_limit = ABConvert.ToDouble(row1["auto_approve_amount_limit"]);

        // Each level list here always holds two entries, main then alternate, even when the
        // alternate column is empty, so indexes 0 and 1 both exist when this object is saved back.
        result.users_at_level_1 = new List<string>();
        result.users_at_level_1.Add(ABConvert.ToString(row1["user_id_level_1"]));
        result.users_at_level_1.Add(ABConvert.ToString(row1["alternate_user_id_level_1"]));

        result.users_at_level_2 = new List<string>();
        result.users_at_level_2.Add(ABConvert.ToString(row1["user_id_level_2"]));
        result.users_at_level_2.Add(ABConvert.ToString(row1["alternate_user_id_level_2"]));

        result.skip_vouchers = ABConvert.ToString(row1["skip_vouchers"]);
        result.work_flow_id = ABConvert.ToString(row1["work_flow_id"]);
        result.vtype = ABConvert.ToInt32(row1["vtype"]);

        // Each advancement lookup stands alone; a non-OK result leaves that property unset instead
        // of failing the whole call.
        ABServiceRetObject retObj;
        retObj = Display_ApprovalAdvancement(apiData, (AbMenuMaster)voucher_type, 1);
        if (retObj != null && retObj.ReturnCode == APIReturnCode.OK)
        {
          result.approval_advanacement_1 = ABConvert.JsonToClass(typeof(ABApprovalAdvancement), retObj.JsonDataTable) as ABApprovalAdvancement;
        }

        retObj = Display_ApprovalAdvancement(apiData, (AbMenuMaster)voucher_type, 2);
        if (retObj != null && retObj.ReturnCode == APIReturnCode.OK)
        {
          result.approval_advanacement_2 = ABConvert.JsonToClass(typeof(ABApprovalAdvancement), retObj.JsonDataTable) as ABApprovalAdvancement;
        }

        returnObj.JsonDataTable = ABConvert.ClassToJson(result);
        return AbGeneralFunction.ReturnOK(returnObj);
      }
      catch (Exception e)
      {
        ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
        return new ABServiceRetObject(APIReturnCode.Error, "API: Display_DocumentApprovalSetup" + Environment.NewLine + e.Message.ToString());
      }
    }
    /// <summary>
    /// Returns the JSON string stored in config_value as it is, in JsonDataTable. With no row it
    /// returns an OK object whose JsonDataTable this method never sets, which callers must read as
    /// no stored configuration.
    /// </summary>
    internal static ABServiceRetObject Display_DocumentMiscSetup(APIExtendedData apiData, int voucher_type)
    {
      var returnObj = new ABServiceRetObject(APIReturnCode.Error, "Error");
      try
      {
        string errorMsg = string.Empty;
        var ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetDocumentMiscConfiguration, out errorMsg, new QueryParamML[]
        {
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Int, voucher_type)
        });
        if (!string.IsNullOrWhiteSpace(errorMsg))
        {
          return new ABServiceRetObject(APIReturnCode.Error, errorMsg);
        }
        if (ABConvert.IsEmptyDataSet(ds))
        {
          return new ABServiceRetObject(APIReturnCode.OK);
        }
        var row1 = ds.Tables[0].Rows[0];
        returnObj.JsonDataTable = ABConvert.ToString(row1["config_value"]);
        return AbGeneralFunction.ReturnOK(returnObj);
      }
      catch (Exception e)
      {
        ABLogger.LogException(null, MethodInfo.GetCurrentMethod(), e, e.Message);
        return new ABServiceRetObject(APIReturnCode.Error, "API: Display_DocumentMiscSetup" + Environment.NewLine + e.Message.ToString());
      }
    }
    /// <summary>
    /// Builds a fixed, limited permission set without any database access: zero back and post days,
    /// no admin or master-modification rights, Save_Draft, Save and Update document actions, and
    /// Display and Export report actions. The single module granted depends on master_type:
    /// AssetManagement for CVSS and POS for any other type. multiple_financial_period is true here,
    /// unlike in GetESSPermission.
    /// </summary>
    private static AbIUserPermission GetCVSSPermission(APIExtendedData apiData)
    {

      var aAbIUserPermission = new AbIUserPermission();

      aAbIUserPermission.allow_backdays = 0;
      aAbIUserPermission.allow_postdays = 0;
      aAbIUserPermission.allow_backdays_view = 0;
      aAbIUserPermission.auto_logout_timer = 0;
      aAbIUserPermission.multiple_financial_period = true;
      aAbIUserPermission.access_main_dashboard = false;
      aAbIUserPermission.access_opening_transaction = false;
      aAbIUserPermission.master_modification = false;
      aAbIUserPermission.allow_change_in_sales_rate = false;
      aAbIUserPermission.allow_change_in_sales_discount = false;
      aAbIUserPermission.allow_voucher_configuration = false;
      aAbIUserPermission.disallow_desktop_access = false;
      aAbIUserPermission.disallow_web_access = false;
      aAbIUserPermission.disallow_mobile_access = false;
      aAbIUserPermission.disallow_ui_config = false;
      aAbIUserPermission.disallow_widget = false;
      aAbIUserPermission.allow_digital_signature = false;
      aAbIUserPermission.is_admin = false;
      aAbIUserPermission.user_creation_type = AbUserCreationType.V;
      aAbIUserPermission.access_type = AbUserAccessType.Enterprise;

      aAbIUserPermission.allowed_transaction_modules = new List<AbModules>();
      aAbIUserPermission.allowed_report_modules = new List<AbModules>();
      aAbIUserPermission.allowed_dashboard_modules = new List<AbMenuMaster>();
      aAbIUserPermission.allowed_document_action = new List<AbDocumentRightBasedAction>();
      aAbIUserPermission.allowed_report_action = new List<AbReportRightBasedAction>();
      // company_name is filled with the company id, not a name.
      aAbIUserPermission.company_name = apiData.company_id;

      // The same module is added to both the transaction and report lists, so the two lists always
      // match.
      if (apiData.master_type == AbMenuMaster.CVSS)
      {
        aAbIUserPermission.allowed_transaction_modules.Add(AbModules.AssetManagement);
        aAbIUserPermission.allowed_report_modules.Add(AbModules.AssetManagement);
      }
      else
      {
        aAbIUserPermission.allowed_transaction_modules.Add(AbModules.POS);
        aAbIUserPermission.allowed_report_modules.Add(AbModules.POS);
      }

      aAbIUserPermission.allowed_document_action.Add(AbDocumentRightBasedAction.Save_Draft);
      aAbIUserPermission.allowed_document_action.Add(AbDocumentRightBasedAction.Save);
      aAbIUserPermission.allowed_document_action.Add(AbDocumentRightBasedAction.Update);

      aAbIUserPermission.allowed_report_action.Add(AbReportRightBasedAction.Display);
      aAbIUserPermission.allowed_report_action.Add(AbReportRightBasedAction.Export);

      aAbIUserPermission.data_access = new ABUserPermissionDataSkip();

      return aAbIUserPermission;
    }
    /// <summary>
    /// Same fixed set as GetCVSSPermission except that the only module is MobileESS and
    /// multiple_financial_period is false.
    /// </summary>
    private static AbIUserPermission GetESSPermission(APIExtendedData apiData)
    {
      var aAbIUserPermission = new AbIUserPermission();

      aAbIUserPermission.allow_backdays = 0;
      aAbIUserPermission.allow_postdays = 0;
      aAbIUserPermission.allow_backdays_view = 0;
      aAbIUserPermission.auto_logout_timer = 0;
      aAbIUserPermission.multiple_financial_period = false;
      aAbIUserPermission.access_main_dashboard = false;
      aAbIUserPermission.access_opening_transaction = false;
      aAbIUserPermission.master_modification = false;
      aAbIUserPermission.allow_change_in_sales_rate = false;
      aAbIUserPermission.allow_change_in_sales_discount = false;
      aAbIUserPermission.allow_voucher_configuration = false;
      aAbIUserPermission.disallow_desktop_access = false;
      aAbIUserPermission.disallow_web_access = false;
      aAbIUserPermission.disallow_mobile_access = false;
      aAbIUserPermission.disallow_ui_config = false;
      aAbIUserPermission.disallow_widget = false;
      aAbIUserPermission.allow_digital_signature = false;
      aAbIUserPermission.is_admin = false;
      aAbIUserPermission.user_creation_type = AbUserCreationType.V;
      aAbIUserPermission.access_type = AbUserAccessType.Enterprise;

      aAbIUserPermission.allowed_transaction_modules = new List<AbModules>();
      aAbIUserPermission.allowed_report_modules = new List<AbModules>();
      aAbIUserPermission.allowed_dashboard_modules = new List<AbMenuMaster>();
      aAbIUserPermission.allowed_document_action = new List<AbDocumentRightBasedAction>();
      aAbIUserPermission.allowed_report_action = new List<AbReportRightBasedAction>();
      aAbIUserPermission.company_name = apiData.company_id;

      aAbIUserPermission.allowed_transaction_modules.Add(AbModules.MobileESS);
      aAbIUserPermission.allowed_report_modules.Add(AbModules.MobileESS);

      aAbIUserPermission.allowed_document_action.Add(AbDocumentRightBasedAction.Save_Draft);
      aAbIUserPermission.allowed_document_action.Add(AbDocumentRightBasedAction.Save);
      aAbIUserPermission.allowed_document_action.Add(AbDocumentRightBasedAction.Update);

      aAbIUserPermission.allowed_report_action.Add(AbReportRightBasedAction.Display);
      aAbIUserPermission.allowed_report_action.Add(AbReportRightBasedAction.Export);

      aAbIUserPermission.data_access = new ABUserPermissionDataSkip();

      return aAbIUserPermission;
    }
    /// <summary>
    /// Finds which user id to act as. APITransaction keeps the passed user_id. CVSS, Sales and POS
    /// replace it with mobile_default_cvess_user_id from con_setup_general for the enterprise and
    /// company, and ESS uses mobile_default_ess_user_id. A missing row, or a stored value that
    /// converts to Guid.Empty, returns Error. Any other master type returns the passed user_id
    /// unchanged. The id is the second argument of the OK result.
    /// </summary>
    internal static ABServiceRetObject GetDefaultCVESSUserID(APIExtendedData apiData, string user_id)
    {
      if (apiData.master_type == AbMenuMaster.APITransaction)
        return new ABServiceRetObject(APIReturnCode.OK, user_id);

      string error_msg = "";
      if (apiData.master_type == AbMenuMaster.CVSS || apiData.master_type == AbMenuMaster.Sales || apiData.master_type == AbMenuMaster.POS)
      {
        // Both ids go through ABConvert.ToGuid before they are put into the SQL text, so they
        // appear in Guid form.
        DataSet result_ = FABDataService.GetMisc(apiData, "select mobile_default_cvess_user_id " +
                                                            " from con_setup_general " +
                                                            " where enterprise_id = '" + ABConvert.ToGuid(apiData.enterprise_id) + "' and company_id = '" + ABConvert.ToGuid(apiData.company_id) + "'",
                                                  DatabaseType.Online,
                                                  out error_msg,
                                                  true);

        // Only the first row of the first table is read; any further rows are ignored.
        if (!AbValidateData.IsNotValidDataSet(result_))
        {
          user_id = ABConvert.ToString(result_.Tables[0].Rows[0]["mobile_default_cvess_user_id"]);
          if (ABConvert.ToGuid(user_id) == Guid.Empty)
          {
            return new ABServiceRetObject(APIReturnCode.Error, "Default CVSS User not mapped");
          }
        }
        else
        {
          return new ABServiceRetObject(APIReturnCode.Error, "Default CVSS User not mapped");
        }
      }
      else if (apiData.master_type == AbMenuMaster.ESS)
      {
        DataSet result_ = FABDataService.GetMisc(apiData, "select mobile_default_ess_user_id " +
                                                            " from con_setup_general " +
                                                            " where enterprise_id = '" + ABConvert.ToGuid(apiData.enterprise_id) + "' and company_id = '" + ABConvert.ToGuid(apiData.company_id) + "'",
                                                  DatabaseType.Online,
                                                  out error_msg,
                                                  true);

        // Same lookup as the CVSS branch, reading the ESS column instead.
        if (!AbValidateData.IsNotValidDataSet(result_))
        {
          user_id = ABConvert.ToString(result_.Tables[0].Rows[0]["mobile_default_ess_user_id"]);
          if (ABConvert.ToGuid(user_id) == Guid.Empty)
          {
            return new ABServiceRetObject(APIReturnCode.Error, "Default ESS User not mapped");
          }
        }
        else
        {
          return new ABServiceRetObject(APIReturnCode.Error, "Default ESS User not mapped");
        }
      }
      // Reached both after a successful lookup, with the replaced id, and for master types no
      // branch handles, with the caller's own id.
      return new ABServiceRetObject(APIReturnCode.OK, user_id);
    }
  }
}
