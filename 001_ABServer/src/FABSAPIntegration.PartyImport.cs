/*
 * Imports business partners from a dynamic SAP list into the party master, splitting them into
 * customers and vendors. It first reads the company's existing party codes, so that codes already
 * stored and codes repeated within the batch are skipped. Each new partner is mapped to an import
 * record under the default Debtors or Creditors ledger. The two groups go to the master import
 * service separately, and any result tables they return are merged into one JSON table for the
 * caller.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Net;

namespace ABServer
{
    internal static partial class FABSAPIntegration
    {
        #region Import
        /// <summary>
        /// Returns Success whenever the imports run without a WebException, carrying the merged
        /// result table if either import produced one. Other exception types are not caught here
        /// and pass to the caller.
        /// </summary>
        private static ABServiceRetObject ImportFromSAP_Party(APIExtendedData apiData, dynamic obj)
        {
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                List<AbIPartyMasterImport> pListToInsert = new List<AbIPartyMasterImport>();
                List<AbIPartyMasterImport> pListToUpdate = new List<AbIPartyMasterImport>();
                string error = "";
                // Backslashes and single quotes are doubled before the id is placed inside the
                // quoted SQL literal, so an id such as A'B is sent as A''B.
                string companyId = ABConvert.ToString(apiData.company_id).Replace("\\", "\\\\").Replace("'", "''");
                // A non-empty error aborts the import before any partner is read. An empty result
                // set leaves both code lists empty, so every incoming partner is treated as new.
                var dbParties = FABDataService.GetMisc(apiData, "select distinct master_type, code from mst_party where company_id = '" + companyId + "'", DatabaseType.Online, out error, true);
                if (!string.IsNullOrEmpty(error))
                {
                    return new ABServiceRetObject(APIReturnCode.Error, error);
                }
                List<string> lstCustomers = new List<string>();
                List<string> lstVendors = new List<string>();

                // Both ledger ids are looked up once, before the loop, and then shared by every
                // record of the matching type.
                string debitorsLedgerID = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.Debtors).id;
                string creditorLedgerId = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.Creditors).id;
                if (!ABConvert.IsEmptyDataSet(dbParties))
                {
                    foreach (DataRow row in dbParties.Tables[0].Rows)
                    {
                        int masterType = ABConvert.ToInt32(row["master_type"]);

                        // Any master type other than Customer is added to the vendor list.
                        if (masterType == (int)AbMenuMaster.Customer)
                        {
                            lstCustomers.Add(ABConvert.ToString(row["code"]));
                        }
                        else
                        {
                            lstVendors.Add(ABConvert.ToString(row["code"]));
                        }

                    }
                }


                foreach (var item in obj)
                {
                    // The stored code is cut to its first six characters, and the duplicate check
                    // compares that stored code.
                    string code = ABConvert.LeftString(ABConvert.ToString(item.BPCode), 6);
                    // Only an exact "C" marks a customer. Any other value, including a lowercase
                    // "c" or an empty value, takes the vendor path.
                    if (ABConvert.ToString(item.BPType) == "C")
                    {
                        if (lstCustomers.Contains(code))
                        {
                            continue;
                        }
                        // Adding the code here makes a later partner with the same six-character
                        // code and type in this batch get skipped.
                        lstCustomers.Add(code);
                    }
                    else
                    {
                        if (lstVendors.Contains(code))
                        {
                            continue;
                        }
                        lstVendors.Add(code);
                    }

                    AbIPartyMasterImport party = new AbIPartyMasterImport();
                    party.code = code;
                    party.name = ABConvert.ToString(item.BPName);
                    party.billing_phone = ABConvert.ToString(item.MobileNo);
                    party.billing_email = ABConvert.ToString(item.EmailId);
                    party.billing_address = ABConvert.ToString(item.AddressID);
                    party.billing_pin = ABConvert.ToString(item.ZipCode);
                    // Left-pads the state code with zeros and keeps four characters, so "7"
                    // becomes "00007" and then "0007", and "27" becomes "0027".
                    party.billing_state = ABConvert.RightString(("0000" + ABConvert.ToString(item.StateGSTCode)), 4);
                    party.billing_country = ABConvert.ToString(item.Country);
                    // The shipping fields are copied from the billing values, so each party gets
                    // identical billing and shipping details.
                    party.shipping_phone = party.billing_phone;
                    party.shipping_email = party.billing_email;
                    party.shipping_address = party.billing_address;
                    party.shipping_pin = party.billing_pin;
                    party.shipping_state = party.billing_state;
                    party.shipping_country = party.billing_country;
                    party.gst = ABConvert.ToString(item.GSTIN);
                    party.credit_limit = ABConvert.ToString(item.CreditLimit);
                    party.price_category = ABConvert.ToString(item.PriceList);
                    party.firm_type = Integration.AbFirmType.Company.ToString();
                    // Customers go to the list sent as Customer masters, and all other partners go
                    // to pListToUpdate, which is sent as Vendor masters.
                    if (ABConvert.ToString(item.BPType) == "C")
                    {
                        party.under_ledger = debitorsLedgerID;
                        pListToInsert.Add(party);

                    }
                    else
                    {
                        party.under_ledger = creditorLedgerId;
                        pListToUpdate.Add(party);
                    }


                }
                // These placeholders stand in for any group that had no records, so the result
                // checks below still have an object to read.
                ABServiceRetObject customerResult = new ABServiceRetObject(APIReturnCode.Error, "Error");
                ABServiceRetObject vendorResult = new ABServiceRetObject(APIReturnCode.Error, "Error");
                if (pListToInsert.Count > 0)
                {
                    string json = ABConvert.ClassToJson(pListToInsert);
                    customerResult = FABImportService.Import_MasterTransaction(apiData, AbMenuMaster.Customer, "", json, "", "", CustomerSpecific.Import_SAP);
                }
                if (pListToUpdate.Count > 0)
                {
                    string json = ABConvert.ClassToJson(pListToUpdate);
                    vendorResult = FABImportService.Import_MasterTransaction(apiData, AbMenuMaster.Vendor, "", json, "", "", CustomerSpecific.Import_SAP);
                }

                ServerStatic.is_import = false;

                if (string.IsNullOrWhiteSpace(customerResult.JsonDataTable) && string.IsNullOrWhiteSpace(vendorResult.JsonDataTable))
                {
                    return new ABServiceRetObject(APIReturnCode.Success, "");
                }

                // The return codes of the two import results are not read here; only their
                // JsonDataTable text is used.
                retObject = new ABServiceRetObject(APIReturnCode.Success, "");
                DataTable dt = null;

                if (!string.IsNullOrWhiteSpace(customerResult.JsonDataTable))
                {
                    dt = ABConvert.JsonToDataTable(customerResult.JsonDataTable);
                }

                if (!string.IsNullOrWhiteSpace(vendorResult.JsonDataTable))
                {
                    if (dt == null)
                    {
                        dt = ABConvert.JsonToDataTable(vendorResult.JsonDataTable);
                    }
                    else
                    {
                        DataTable vendorTable = ABConvert.JsonToDataTable(vendorResult.JsonDataTable);
                        // DataTable.Merge appends the vendor rows to the customer table, and with
                        // the default schema action it adds any columns found only in the vendor
                        // table.
                        dt.Merge(vendorTable);
                    }
                }

                if (dt != null)
                {
                    retObject.JsonDataTable = ABConvert.DataTableToJSon(dt);
                }


                return retObject;
            }
            catch (WebException wex)
            {
                // A message that mentions "302" or "Protocol" is reported as the
                // WebExceptionStatus name, and any other message is returned as it is.
                if (wex.Message.Contains("302") || wex.Message.Contains("Protocol"))
                    return new ABServiceRetObject(APIReturnCode.Error, "Error: " + wex.Status);
                else
                    return new ABServiceRetObject(APIReturnCode.Error, wex.Message);
            }
        }
        #endregion
    }
}
