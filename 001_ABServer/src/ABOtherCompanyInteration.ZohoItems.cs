/*
 * Imports the remote item list into local item masters in one pass and returns the local id of the
 * requested remote item. CreateItem fetches the full list once, then takes each entry in turn. An
 * entry that already has a mapping is only checked against zoho_id. An entry with no mapping has
 * its detail fetched, its unit, tax, classification and ledgers resolved, and is saved and mapped.
 * The shared ItemListCompleted flag turns every later call into a no-op that returns an empty
 * string, so only the first call does the import.
 */
using ABGeneral;
using Integration;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RestSharp;
using SendGrid;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq.Expressions;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.ServiceModel;
using System.ServiceModel.Web;


namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        //Zoho Strart

        internal partial class Zoho
        {
            /// <summary>
            /// Returns the local id whose mapping points to zoho_id, or an empty string when that
            /// item is not in the list, could not be fetched or saved, or the import already ran.
            /// </summary>
            private string CreateItem(APIExtendedData apiData, AbMenuMaster vtype, string zoho_id)
            {
                // After one full pass this returns at once without contacting the remote list,
                // even if zoho_id was never found.
                if (ItemListCompleted)
                {
                    return "";
                }
                string url = getUrl(urlType.GetItemList);
                dynamic items = postData(url, "", requestType.Get).JsonToDynamicObject();
                // An empty or failed list fetch returns before the flag is set, so the next call
                // tries the import again.
                if (items == null || items.items == null)
                {
                    return string.Empty;
                }
                string guId = string.Empty;
                foreach (dynamic obj in items.items)
                {
                    // A non-empty result means the remote item is already mapped locally, so it is
                    // not created again.
                    string itemId = this.GetID(apiData, vtype, ABConvert.ToString(obj.item_id), "", false);

                    if (!string.IsNullOrWhiteSpace(itemId))
                    {
                        if (ABConvert.ToString(obj.item_id) == zoho_id)
                        {
                            guId = itemId;
                        }
                    }
                    else
                    {
                        url = getUrl(urlType.GetItemData);
                        // The item id from the list is substituted into the detail URL, and any
                        // reply other than Success with an item body skips this entry without
                        // mapping it.
                        dynamic itemD = ((string)postData(url.Replace("[item_id]", ABConvert.ToString(obj.item_id)), "", requestType.Get)).JsonToDynamicObject();
                        if (itemD == null || ABConvert.ToInt32(itemD.code) != (int)APIReturnCode.Success || itemD.item == null)
                        {
                            continue;
                        }

                        AbIItemMaster item = new AbIItemMaster();
                        // The id is generated before saving so the same value can be stored in the
                        // mapping after a successful save.
                        string GUID = Guid.NewGuid().ToString();
                        item.id = GUID;
                        item.name = ABConvert.ToString(itemD.item.name);
                        item.code_config = new ABMasterCodeConfig();
                        item.sales_description = ABConvert.ToString(itemD.item.description);
                        item.purchase_description = ABConvert.ToString(itemD.item.purchase_description);
                        // Any status text other than "active", including an empty one, marks the
                        // item inactive.
                        item.inactive = (ABConvert.ToString(itemD.item.status) == "active" ? false : true);
                        item.sales_rate = ABConvert.ToDouble(itemD.item.rate);
                        item.mrp = 0;
                        item.purchase_rate = ABConvert.ToDouble(itemD.item.purchase_rate);
                        if (ABConvert.ToString(itemD.item.unit) != "")
                        {
                            item.stock_unit_id = FABImportService.GetID(apiData, AbMenuMaster.AbUnit, ABConvert.ToString(itemD.item.unit));
                        }
                        // An item with no unit, or whose unit name gives no valid id, falls back
                        // to the "Default" unit.
                        if (!AbValidateData.IsValidGUID(item.stock_unit_id))
                        {
                            item.stock_unit_id = FABImportService.GetID(apiData, AbMenuMaster.AbUnit, "Default");
                        }
                        item.item_group_id = FABImportService.GetID(apiData, AbMenuMaster.AbItemCategory, "Default");
                        item.item_category_id = "";

                        double tax_percentage = ABConvert.ToDouble(itemD.item.tax_percentage);
                        // A zero top-level rate is read as "not set". The first item tax
                        // preference is then used when at least one preference exists.
                        if (tax_percentage == 0 && itemD.item.item_tax_preferences != null && itemD.item.item_tax_preferences.Count > 0)
                        {
                            tax_percentage = ABConvert.ToDouble(itemD.item.item_tax_preferences[0].tax_percentage);
                        }
                        // Taxes are matched by the rate's text, so a rate of 18 looks up the tax
                        // named "18".
                        item.vat_tax_id = FABImportService.GetID(apiData, AbMenuMaster.AbTax, tax_percentage.ToString());

                        if (string.IsNullOrWhiteSpace(ABConvert.ToString(itemD.item.hsn_or_sac)))
                        {
                            // Items without an HSN/SAC code get a placeholder name built from
                            // "Default" plus the raw top-level tax_percentage field.
                            itemD.item.hsn_or_sac = "Default" + itemD.item.tax_percentage.ToString();
                        }
                        item.gst_classification_id = FABImportService.GetID(apiData, AbMenuMaster.AbGSTClassification, ABConvert.ToString(itemD.item.hsn_or_sac));

                        // A classification is created only when none matches the code and a tax id
                        // was found, because its single detail row must point to that tax.
                        if (!AbValidateData.IsValidGUID(item.gst_classification_id) && AbValidateData.IsValidGUID(item.vat_tax_id))
                        {
                            AbIGSTClassification gstClass = new AbIGSTClassification();
                            gstClass.id = Guid.NewGuid().ToString();
                            gstClass.name = ABConvert.ToString(itemD.item.hsn_or_sac);
                            gstClass.code_config = new ABMasterCodeConfig();
                            gstClass.fl_names = new List<AbIFLName>() { new AbIFLName(AbLanguage.English, gstClass.name) };
                            gstClass.id_name = gstClass.name;
                            gstClass.type = AbGSTMasterType.abGoods;

                            gstClass.tax_detail = new List<AbIGSTClassificationDetail>();
                            AbIGSTClassificationDetail gstClassDetail = new AbIGSTClassificationDetail();
                            // The detail row takes a fixed effective-from date and links the
                            // classification to the item's tax.
                            gstClassDetail.effective_from = ABConvert.ToDateTimeString(new DateTime(2018, 04, 01));
                            gstClassDetail.tax_code.id = item.vat_tax_id;
                            gstClass.tax_detail.Add(gstClassDetail);


                            // Only an OK reply stores the new classification on the item;
                            // otherwise the item keeps the invalid id from the failed lookup.
                            if (FABDataService.SaveUpdate_GSTClassification(apiData, true, gstClass).ReturnCode == APIReturnCode.OK)
                            {
                                item.gst_classification_id = gstClass.id;
                            }
                        }

                        // The purchase, sales and inventory ledgers follow the same pattern: the
                        // remote account id and name go to CreateLedger, and a blank result or
                        // missing name falls back to the company's default ledger of that kind.
                        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(itemD.item.purchase_account_name)))
                        {
                            item.purchase_gl_id = CreateLedger(apiData, AbMenuMaster.AbLedger, ABConvert.ToString(itemD.item.purchase_account_id), ABConvert.ToString(itemD.item.purchase_account_name), "SP");
                        }
                        if (string.IsNullOrWhiteSpace(item.purchase_gl_id))
                        {
                            item.purchase_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.PurchaseAccounts).id;
                        }

                        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(itemD.item.account_name)))
                        {
                            item.sales_gl_id = CreateLedger(apiData, AbMenuMaster.AbLedger, ABConvert.ToString(itemD.item.account_id), ABConvert.ToString(itemD.item.account_name), "SP");
                        }
                        if (string.IsNullOrWhiteSpace(item.sales_gl_id))
                        {
                            item.sales_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.SalesAccounts).id;
                        }

                        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(itemD.item.inventory_account_name)))
                        {
                            item.inventory_gl_id = CreateLedger(apiData, AbMenuMaster.AbLedger, ABConvert.ToString(itemD.item.inventory_account_id), ABConvert.ToString(itemD.item.inventory_account_name), "SP");
                        }
                        if (string.IsNullOrWhiteSpace(item.inventory_gl_id))
                        {
                            item.inventory_gl_id = ServerStatic.GetCompanyFinanceSetup(apiData).GetDefaultLedger(ABDefaultLedger.InventoryAssets).id;
                        }

                        // Only a Success reply adds the mapping. A failed save leaves the remote
                        // item unmapped and returns nothing for it.
                        ABServiceRetObject item_sr = FABDataService.SaveUpdate_Item(apiData, vtype, true, item);
                        if (item_sr != null && item_sr.ReturnCode == APIReturnCode.Success)
                        {
                            // Recording the mapping lets GetID find this item on later lookups, so
                            // it is not imported twice.
                            this.AddMapping(apiData, GUID, ABConvert.ToString(obj.item_id), vtype);
                            if (ABConvert.ToString(obj.item_id) == zoho_id)
                            {
                                guId = GUID;
                            }
                        }
                    }
                }
                // The flag is set even when some entries were skipped, so skipped items are not
                // retried by later calls.
                ItemListCompleted = true;
                return guId;
            }
        }

        //Zoho End
    }
}
