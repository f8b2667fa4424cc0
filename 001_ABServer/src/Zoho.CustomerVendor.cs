/*
 * Imports Zoho contacts as local parties and returns the local id of one requested contact. The
 * method pulls the full contact list. For each contact with no local id yet, it fetches the
 * contact's detail record and maps it onto a new party with billing and shipping addresses, tax
 * settings and an under-ledger chosen by contact type. It then saves the party and records a
 * mapping between the new local id and the Zoho contact id. Contacts that are already mapped are
 * skipped without a detail call, and failures are logged through AddInError per contact while the
 * loop carries on.
 */
using System;

namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        internal partial class Zoho
        {
            /// <summary>
            /// Returns the local party id matching zoho_id, whether it was mapped earlier or
            /// created in this call. It stays empty when the list is missing, the contact is
            /// absent, or its detail fetch or save fails.
            /// </summary>
            private string CreateCustomerVendor(APIExtendedData apiData, ABGeneral.AbMenuMaster vtype, string zoho_id)
            {
                // When PartyListCompleted is true, the whole import is skipped and an empty string
                // is returned before any Zoho call is made.
                bool isFirstTime = PartyListCompleted;
                if (isFirstTime)
                    return "";

                var url = getUrl(urlType.GetCustomerVendorList);
                var dynZohoCompany = postData(url, "", requestType.Get);
                var dynZoho = ABGeneral.ABConvert.JsonToDynamicObject(dynZohoCompany);
                // Starts as an error result so that the failure branch further down has a result
                // object to read even before any save has run.
                var aPIRet = new ABGeneral.ABServiceRetObject(ABGeneral.APIReturnCode.Error, "Error");
                if (dynZoho == null || dynZoho.contacts == null)
                {
                    AddInError("Party", "Getting Customer/Vendor List", "Zoho API did not returned any Party");
                    return string.Empty;
                }
                string partyId = string.Empty;
                foreach (var dyn in dynZoho.contacts)
                {
                    // The contact type decides vtype per contact. That value later picks the
                    // under-ledger and is passed to the save and mapping calls. Any type other
                    // than exactly "Customer" is treated as Party__2102.
                    if (dyn.contact_type_formatted == "Customer")
                        vtype = ABGeneral.AbMenuMaster.Party__2101;
                    else
                        vtype = ABGeneral.AbMenuMaster.Party__2102;
                    // A non-empty id here means the contact is already linked to a local party, so
                    // no detail request or save is made for it.
                    string zohoContactId = this.GetID(apiData, vtype, ABGeneral.ABConvert.ToString(dyn.contact_id), "", false);
                    if (!string.IsNullOrWhiteSpace(zohoContactId))
                    {
                        if (dyn.contact_id == zoho_id)
                            partyId = zohoContactId;
                        continue;// skip if already saved
                    }
                    url = getUrl(urlType.GetCustomerVendorData);
                    // The detail URL is a template: the "[contact_id]" placeholder is replaced
                    // with this contact's id, which gives one GET per unmapped contact.
                    var dynZohoCompanyInner = postData(ABGeneral.ABConvert.ToString(url).Replace("[contact_id]", ABGeneral.ABConvert.ToString(dyn.contact_id)), "", requestType.Get);
                    var dynZohoInner = ABGeneral.ABConvert.JsonToDynamicObject(dynZohoCompanyInner);
                    if (dynZohoInner == null || dynZohoInner.contact == null || dynZohoInner.contact.Count <= 0)
                    {
                        AddInError("Party", dyn.contact_id, "Party Detail not found");
                        continue;
                    }
                    // The foreach already holds its enumerator over the contact list, so reusing
                    // dynZoho for the detail record does not change which contacts the loop
                    // visits.
                    dynZoho = dynZohoInner.contact;
                    var party = new ABGeneral.AbIPartyMaster();
                    // The local id is generated here rather than taken from the save result, so
                    // the same value serves both as party.id and as the mapped id after a
                    // successful save.
                    zohoContactId = Guid.NewGuid().ToString();
                    party.id = zohoContactId;
                    if (dynZoho.contact_persons != null && dynZoho.contact_persons.Count > 0)
                    {
                        // Only the first contact person is used, with its salutation, first name
                        // and last name joined by single spaces.
                        party.contact_person = ABGeneral.ABConvert.ToString(dynZoho.contact_persons[0].salutation) + " " + ABGeneral.ABConvert.ToString(dynZoho.contact_persons[0].first_name) + " " + ABGeneral.ABConvert.ToString(dynZoho.contact_persons[0].last_name);
                    }
                    party.code_config = new ABGeneral.ABMasterCodeConfig();
                    party.name = ABGeneral.ABConvert.ToString(dynZoho.contact_name);
                    party.print_name = ABGeneral.ABConvert.ToString(dynZoho.company_name);
                    party.website = ABGeneral.ABConvert.ToString(dynZoho.website);
                    string isActive = ABGeneral.ABConvert.ToString(dynZoho.status);
                    // Any status other than exactly "active", including a missing one, marks the
                    // party inactive.
                    party.inactive = isActive != "active";

                    party.twitter = ABGeneral.ABConvert.ToString(dynZoho.twitter);
                    party.facebook = ABGeneral.ABConvert.ToString(dynZoho.facebook);
                    party.gst = ABGeneral.ABConvert.ToString(dynZoho.gst_no);
                    party.pan = ABGeneral.ABConvert.ToString(dynZoho.pan_no);

                    #region Billing
                    party.billing_address = new ABGeneral.ABAddressInfo();
                    party.billing_address.address = ABGeneral.ABConvert.ToString(dynZoho.billing_address.address);
                    party.billing_address.city_name = ABGeneral.ABConvert.ToString(dynZoho.billing_address.city);
                    string stateName = ABGeneral.ABConvert.ToString(dynZoho.billing_address.country);
                    // A blank country falls back to the company's own country. The billing side
                    // then turns "India" into "IN", and the shipping side does the same.
                    if (stateName == "") stateName = ServerStatic.GetCompanyBasicSetup(apiData).address.country;
                    if (stateName == "India") stateName = "IN";
                    party.billing_address.country = stateName;

                    // Both addresses take the email from the list entry, not from the detail
                    // record.
                    party.billing_address.email = ABGeneral.ABConvert.ToString(dyn.email);
                    party.billing_address.phone = ABGeneral.ABConvert.ToString(dynZoho.billing_address.phone);

                    stateName = ABGeneral.ABConvert.ToString(dynZoho.billing_address.state_code);
                    // The state is chosen in this order: state_code, then the first two characters
                    // of gst_no, then the state name. For example, a blank state_code with gst_no
                    // "27XYZ" yields "27".
                    if (stateName == "")
                    {
                        if (!string.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(dynZoho.gst_no)))
                        {
                            stateName = ABGeneral.ABConvert.ToString(dynZoho.gst_no);
                            stateName = stateName.Substring(0, 2);
                        }
                        if (string.IsNullOrWhiteSpace(stateName))
                            stateName = ABGeneral.ABConvert.ToString(dynZoho.billing_address.state);
                    }
                    // The chosen text is resolved to an id under City__2031 before being stored as
                    // the billing state.
                    party.billing_address.state = FABImportService.GetID(apiData, ABGeneral.AbMenuMaster.City__2031, stateName);


                    party.billing_address.pin = ABGeneral.ABConvert.ToString(dynZoho.billing_address.zip);

                    #endregion

                    #region Shipping
                    party.shipping_address = new ABGeneral.ABAddressInfo();
                    party.shipping_address.address = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.address);
                    party.shipping_address.city_name = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.city);
                    stateName = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.country);
                    if (stateName == "") stateName = ServerStatic.GetCompanyBasicSetup(apiData).address.country;
                    if (stateName == "India") stateName = "IN";
                    party.shipping_address.country = stateName;

                    party.shipping_address.email = ABGeneral.ABConvert.ToString(dyn.email);
                    party.shipping_address.phone = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.phone);
                    // Uses the same three-step state fallback as the billing side, but with the
                    // shipping address fields.
                    stateName = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.state_code);
                    if (stateName == "")
                    {
                        if (!string.IsNullOrWhiteSpace(ABGeneral.ABConvert.ToString(dynZoho.gst_no)))
                        {
                            stateName = ABGeneral.ABConvert.ToString(dynZoho.gst_no);
                            stateName = stateName.Substring(0, 2);
                        }
                        if (string.IsNullOrWhiteSpace(stateName))
                            stateName = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.state);
                    }
                    party.shipping_address.state = FABImportService.GetID(apiData, ABGeneral.AbMenuMaster.City__2031, stateName);
                    party.shipping_address.pin = ABGeneral.ABConvert.ToString(dynZoho.shipping_address.zip);

                    #endregion


                    party.gst_category = ABGeneral.AbPartyGSTCategory.B2B_1;

                    party.tax_style = ABGeneral.ABTaxStyle.GST_TDS_1;

                    // Customers go under the default Sundry_Debtors ledger, and all other contacts
                    // go under Sundry_Creaditors.
                    party.under_ledger_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(vtype == ABGeneral.AbMenuMaster.Party__2101 ? ABGeneral.ABDefaultLedger.Sundry_Debtors : ABGeneral.ABDefaultLedger.Sundry_Creaditors).id;
                    aPIRet = FABDataService.SaveUpdate_Party(apiData, vtype, true, party);
                    // The mapping is written only after a Done result. On any other result,
                    // including null, the error is logged and the zoho_id match below is skipped,
                    // so partyId stays unset for a failed save.
                    if (aPIRet != null && aPIRet.ReturnCode == ABGeneral.APIReturnCode.Done)
                        AddMapping(apiData, zohoContactId, ABGeneral.ABConvert.ToString(dyn.contact_id), vtype);
                    else
                    {
                        AddInError("Party", party.name, aPIRet?.Message);
                        continue;
                    }
                    if (ABGeneral.ABConvert.ToString(dyn.contact_id) == zoho_id)
                        partyId = zohoContactId;
                }
                return partyId;
            }

        }
    }
}
