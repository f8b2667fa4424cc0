/*
 * Pulls IndiaMART enquiries for a period and saves each one as a CRM lead. SaveLead first checks
 * the branch id. It then reads the company's IndiaMART setup in two JSON steps: the integration
 * config, then its config_value as the setup class. After widening the period it asks
 * IndiamartIntegration for the enquiries. Each enquiry is saved on its own through FABCRMService,
 * so a refused lead does not stop the rest. Refusals are gathered in a table that goes back as
 * JSON beside a count message, and the run is logged under the Indiamart_ prefix.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using ABGeneral;
using Integration;
using Newtonsoft.Json.Linq;

namespace ABServer
{
    /// <summary>
    /// Brings the enquiries a company received on IndiaMART into its CRM as leads of one branch,
    /// each with its enquirer as the prospect. The enquiry id is the lead's reference number, so
    /// an enquiry pulled twice is refused the second time as a duplicate reference.
    /// </summary>
    internal static class ABIndiamartIntegration
    {
        internal static ABServiceRetObject SaveLead(APIExtendedData apiData, string location_id, string from_date, string to_date)
        {
            if (!AbValidateData.IsValidGUID(location_id))
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: location_id");

            // The config is read for the caller's company with blank filters; any return code but
            // Success ends here, before the setup is parsed.
            ABServiceRetObject config = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.Indiamart);
            if (config == null || config.ReturnCode != APIReturnCode.Success)
                return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not found");
            AbIIntegrationConfigResponse response = ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), config.JsonDataTable) as AbIIntegrationConfigResponse;
            // A null from either JSON step ends in the same error below, so a config whose
            // config_value does not parse as the setup class is refused like a missing one.
            IndiamartIntegration.IntegrationSetup setup = response == null ? null : ABConvert.JsonToClass(typeof(IndiamartIntegration.IntegrationSetup), response.config_value) as IndiamartIntegration.IntegrationSetup;
            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.Error, "Integration Setup not proper - not converted in class ");

            DateTime from = ABConvert.ToDateTimeFromString(from_date);
            DateTime to = ABConvert.ToDateTimeFromString(to_date);
            // A period given as dates takes in the whole of its last day.
            if (to.TimeOfDay == TimeSpan.Zero)
                to = to.AddDays(1).AddSeconds(-1);
            // The setup and the widened period go to IndiaMART as they are; a failure there is
            // returned through ReturnFromIntegration before anything is saved.
            IntegrationRetObject leads = IndiamartIntegration.GetLeads(setup, from, to);
            if (leads.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(leads);

            DataTable failed = new DataTable();
            // row is the 1-based position of the enquiry in the returned array, so a failed entry
            // in the result table points at the enquiry that caused it; saved counts successes
            // only.
            int saved = 0, row = 0;
            foreach (JToken q in JArray.Parse(leads.JsonDataTable))
            {
                row++;
                string query_id = (string)q["query_id"];
                ABCRMLead info = new ABCRMLead();
                // Every enquiry gets a fresh lead id; the enquiry's query_id goes into both ref_no
                // and from_source_id, and its query_time becomes the lead date.
                info.id = Guid.NewGuid().ToString();
                info.vdate = (string)q["query_time"];
                info.location.id = location_id;
                info.ref_no = query_id;
                info.voucher_number = new AbIVoucherNumbering();
                info.common_property = new AbITransactionCommonPorperies();
                info.from_source_name = "IndiaMART";
                info.from_source_id = query_id;
                info.utm_source = "IndiaMART";
                // Product and message are joined on two lines; Trim drops the line break when one
                // is missing, so a product with no message gives just the product text.
                info.description = ((string)q["product"] + Environment.NewLine + (string)q["message"]).Trim();
                // A blank company name falls back to the enquirer's name, so the prospect is
                // always named; the enquirer stays the contact person either way.
                info.prospect.name = string.IsNullOrWhiteSpace((string)q["company"]) ? (string)q["name"] : (string)q["company"];
                info.prospect.contact_person = (string)q["name"];
                info.prospect.address.phone = (string)q["mobile"];
                info.prospect.address.email = (string)q["email"];
                info.prospect.address.address = (string)q["address"];
                info.prospect.address.city_name = (string)q["city"];
                info.prospect.address.state_name = (string)q["state"];
                info.prospect.address.pin = (string)q["pincode"];

                // Saved as a new lead (true) under the lead menu type with the caller's apiData;
                // any other return code adds row, query_id and the returned message to failed.
                ABServiceRetObject ret = FABCRMService.ABCRM_SaveUpdate_Lead(apiData, AbMenuMaster.m_abcrm_lead, true, info);
                if (ret.ReturnCode == APIReturnCode.Success)
                    saved++;
                else
                    AbGeneralFunction.AddInFail(failed, row, query_id, ret.Message);
            }

            ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "IndiaMART " + from_date + " - " + to_date + ": " + saved + " saved, " + failed.Rows.Count + " not saved", "Indiamart_");
            // The message counts both outcomes, e.g. "8 leads saved, 2 not saved"; JsonDataTable
            // is set only when something failed.
            ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.Success, saved + " leads saved" + (failed.Rows.Count > 0 ? ", " + failed.Rows.Count + " not saved" : ""));
            if (failed.Rows.Count > 0)
                result.JsonDataTable = ABConvert.DataTableToJSon(failed);
            return result;
        }
    }
}
