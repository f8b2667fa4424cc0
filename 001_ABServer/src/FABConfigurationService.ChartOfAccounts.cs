/*
 * Builds the database writes for setting up a company: the default chart of accounts, the basic
 * profile, integration settings, the general setup and tax code mappings. Each method appends
 * SetDataInfo entries to the lstSetData list the caller supplies, and the caller runs them later.
 * Order in that list matters. Parent groups must be queued before the rows that point at them, and
 * deletes before the inserts that replace them. The save methods first normalise and validate
 * their input and return a failed ABServiceRetObject before queueing anything. CreateCOA shares
 * ledger guids with its caller through dicLedgerCode, so later rows can refer to ledgers by code.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web;
using ABGeneral;
using Integration;
using static ABServer.DataAccess;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        /// <summary>
        /// Queues, without executing, the inserts for every group and ledger of the default chart
        /// of accounts. Each row gets a fresh guid, and ledger codes are written into dicLedgerCode
        /// so callers can link later rows to them.
        /// </summary>
        private static void CreateCOA(APIExtendedData apiData, string enterprise_id, string company_id, AbCOATemplate coa_template,string country_code,Dictionary<string, string> dicLedgerCode, List<SetDataInfo> lstSetData)
        {
            // A Middle East country overrides whatever template the caller passed.
            if (ABConvertBusiness.IsMiddleEastCase(country_code))
            {
                // The enum parameter is passed by value, so this reassignment stays local to the
                // call. Its only effect is to change which list GetDefaultCOA returns on the next
                // line.
                coa_template = AbCOATemplate.CarnivalMiddleEast;
            }
            // The rows are walked in the order GetDefaultCOA returns them. That order decides
            // which parent codes are already known when a child row is reached, so the template
            // must list each group before anything beneath it.
            var ltemp = GetDefaultCOA(coa_template);
            
            // temp2 maps every code seen so far, groups and ledgers alike, to the guid generated
            // for it. It is local to this call, so parent links resolve only within this template.
            // dicLedgerCode, by contrast, belongs to the caller and receives only ledger codes.
            var temp2 = new Dictionary<string, string>();
            // Order matters: parents must be processed before children, because the code-to-guid
            // map only holds entries already visited.
            foreach (ABChartOfAccount coa in ltemp)
            {
                // A new guid is drawn for every row, even one whose code repeats an earlier one. A
                // repeated group code is still inserted under this new guid. Any child naming that
                // code, however, is linked to the first row's guid.
                string tmp_guid = Guid.NewGuid().ToString();
                // A top-level group can have a null or blank parent_code. The group insert accepts
                // that, but the ledger insert reads the parent through the indexer and needs a
                // known parent code.
                string parent_cc = coa.parent_code;
                // The first code seen wins; a repeated code keeps the guid from its first
                // occurrence, so later parent lookups resolve to that first row.
                if (!temp2.ContainsKey(coa.code))
                    temp2.Add(coa.code, tmp_guid);

                // Every row whose master_type is not LedgerGroupParameters goes to the ledger
                // branch, whatever other master_type value it carries.
                if (coa.master_type == AbMenuMaster.LedgerGroupParameters)
                {

                    // The parameter order must match the placeholders of the SaveMstLedgerGroup
                    // query. The parent guid is an empty string when the parent code is blank or
                    // has not been seen yet. Examples are a root group with parent_code "" or a
                    // child listed ahead of its parent; both are queued with no parent link
                    // instead of failing. The second-to-last value is the code's first character
                    // followed by seven zeros, so code "31000" gives "30000000".
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMstLedgerGroup,
                       new QueryParamML(ParamTypeML.Guid, tmp_guid),
                       new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                       new QueryParamML(ParamTypeML.Guid, enterprise_id),
                       new QueryParamML(ParamTypeML.Guid, company_id),

                       new QueryParamML(ParamTypeML.String, coa.name, 50),
                       new QueryParamML(ParamTypeML.String, coa.code, 20),
                       new QueryParamML(ParamTypeML.String, coa.code_prefix, 10),
                       new QueryParamML(ParamTypeML.Int, coa.code_no),

                        new QueryParamML(ParamTypeML.Guid, string.IsNullOrWhiteSpace(parent_cc) || !temp2.ContainsKey(parent_cc) ? "" : temp2[parent_cc]),
                       new QueryParamML(ParamTypeML.Int, coa.nature_type.GetHashCode()),
                       new QueryParamML(ParamTypeML.Int, coa.predefined ? 1 : 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, AbMenuMaster.LedgerGroupParameters.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, ABConvert.LeftString(coa.code,1) + "0000000", 20),
                       new QueryParamML(ParamTypeML.String, "")
                       ));
                }

                else
                {
                    // Add throws on a duplicate ledger code, so the template must not repeat a
                    // ledger code, and a caller's dictionary must not already hold it.
                    dicLedgerCode.Add(coa.code, tmp_guid);

                    // The parent guid is read with the indexer rather than checked first. A ledger
                    // with a null parent_code therefore throws ArgumentNullException, and one
                    // whose parent has not been visited throws KeyNotFoundException. Either
                    // exception leaves lstSetData holding the rows already queued for earlier
                    // entries, with dicLedgerCode already holding this code. The zero and empty
                    // placeholders and the final 1 must keep the positions the SaveMstLedger query
                    // expects.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMstLedger,
                       new QueryParamML(ParamTypeML.Guid, tmp_guid),
                       new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                       new QueryParamML(ParamTypeML.Guid, enterprise_id),
                       new QueryParamML(ParamTypeML.Guid, company_id),

                       new QueryParamML(ParamTypeML.String, coa.name, 100),
                       new QueryParamML(ParamTypeML.String, coa.code, 50),
                       new QueryParamML(ParamTypeML.String, coa.code_prefix, 10),
                       new QueryParamML(ParamTypeML.Int, coa.code_no),

                        new QueryParamML(ParamTypeML.Int, AbMenuMaster.LedgerParameters.GetHashCode()),
                       new QueryParamML(ParamTypeML.Guid, temp2[parent_cc]),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Guid, ""),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                        new QueryParamML(ParamTypeML.Int, coa.predefined ? 1 : 0),
                           new QueryParamML(ParamTypeML.Int, coa.cash_bank_type.GetHashCode()),
                        new QueryParamML(ParamTypeML.String, ABConvert.LeftString(coa.code,1) + "0000000", 0),
                       new QueryParamML(ParamTypeML.String, "",0),
                       new QueryParamML(ParamTypeML.String, "", 0),
                       new QueryParamML(ParamTypeML.String, "", 0),
                       new QueryParamML(ParamTypeML.String, "", 0),
                       new QueryParamML(ParamTypeML.String, "", 0),
                       new QueryParamML(ParamTypeML.String, "", 0),
                       new QueryParamML(ParamTypeML.Guid, "", 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Guid, "", 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 0),
                       new QueryParamML(ParamTypeML.Int, 1)
                       ));

                    // default_ledger_types is optional. A ledger without it gets only its insert,
                    // and no company-level default is pointed at it.
                    if (coa.default_ledger_types != null)
                    {
                        // Each listed type is handled on its own. A ledger listing two types
                        // queues work for both, and a type listed twice on one ledger queues its
                        // rows twice.
                        foreach (ABDefaultLedger def_ledger_type in coa.default_ledger_types)
                        {
                            // Values below 200 are treated as finance-setup defaults and get a
                            // default-ledger row. Values of 200 and up only set the salary or
                            // wages posting ledger.
                            if (def_ledger_type.GetHashCode()<200)
                            {
                                // A mapping row is written for every default type below 200,
                                // including types that have no specific update branch below.
                                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveConCompanyFinanceSetupDefaultLedger,
                                        new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                        new QueryParamML(ParamTypeML.Int, def_ledger_type.GetHashCode())));
                                // Each branch below re-points one company-level default at this
                                // new ledger. A later ledger with the same default type overwrites
                                // an earlier one once the queue runs in order.
                                if (def_ledger_type == ABDefaultLedger.CashInHand)
                                {
                                    // The update carries the guid of the ledger whose insert was
                                    // queued earlier in this same pass. Run in order, the insert
                                    // is therefore already queued before this update.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultCashTenderGL,
                                                    new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, company_id)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.DefaultCustomer)
                                {
                                    // This follows the same three-parameter shape as the cash
                                    // branch: the new ledger guid, then enterprise and company to
                                    // find the row to update.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultPartyGL,
                                                    new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                    new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                    new QueryParamML(ParamTypeML.Guid, company_id)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.TaxLedger)
                                {
                                    // One query serves every tax default; the ReplaceInQuery
                                    // parameter names the column to set, so each column name must
                                    // match the target table exactly.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "input_central_gst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.IGSTInputTaxLedger)
                                {
                                    // The column name is taken as written and is not derived from
                                    // the enum name, so check the pairing when adding or changing
                                    // a branch.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "input_igst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.SGSTInputTaxLedger)
                                {
                                    // This is the input-side state column. The column string uses
                                    // state_gst where the enum name says SGST, so the naming must
                                    // be matched by hand.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "input_state_gst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.CGSTOutputTaxLedger)
                                {
                                    // Only the TaxLedger branch above sets
                                    // input_central_gst_ledger_id in this chain. This branch sets
                                    // the output central column instead.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "output_central_gst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.SGSTOutputTaxLedger)
                                {
                                    // This is the output-side state column. Its input counterpart
                                    // is set by the SGSTInputTaxLedger branch above.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "output_state_gst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.IGSTOutputTaxLedger)
                                {
                                    // This sets the output integrated-tax column. The input one is
                                    // set by the IGSTInputTaxLedger branch, so a ledger meant for
                                    // both sides must list both types.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "output_igst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.CGSTReverseChargeLedger)
                                {
                                    // The reverse-charge columns use the rev_charge_ prefix and
                                    // follow the same central, state and igst pattern as the input
                                    // and output columns.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "rev_charge_central_gst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.SGSTReverseChargeLedger)
                                {
                                    // This is the state reverse-charge column, set through the
                                    // same UpdateDefaultTaxGL query with a different column name.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "rev_charge_state_gst_ledger_id", 0)));
                                }
                                else if (def_ledger_type == ABDefaultLedger.IGSTReverseChargeLedger)
                                {
                                    // This is the last branch in the chain. Any other type below
                                    // 200 reaches the end of the loop body having queued only its
                                    // mapping row.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultTaxGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "rev_charge_igst_ledger_id", 0)));
                                }
                            }
                            else
                            {
                                // Types of 200 and above other than SalaryAccount and WagesAccount
                                // queue nothing at all, not even a finance-setup mapping row.
                                if (def_ledger_type == ABDefaultLedger.SalaryAccount)
                                {
                                    // Salary and wages share UpdateDefaultSalaryGL and differ only
                                    // in the column passed through ReplaceInQuery. Unlike the
                                    // types below 200, no finance-setup mapping row is written for
                                    // them.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultSalaryGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "salary_posting_gl_id", 0)));

                                }
                                else if (def_ledger_type == ABDefaultLedger.WagesAccount)
                                {
                                    // This uses the same query as the salary branch but with the
                                    // wages column. If a ledger lists both types, both columns end
                                    // up pointing at that one ledger.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateDefaultSalaryGL,
                                                        new QueryParamML(ParamTypeML.Guid, tmp_guid),
                                                        new QueryParamML(ParamTypeML.Guid, enterprise_id),
                                                        new QueryParamML(ParamTypeML.Guid, company_id),
                                                        new QueryParamML(ParamTypeML.ReplaceInQuery, "wages_posting_gl_id", 0)));

                                }
                            }
                        }
                    }
                    
                    
                }
            }
        }

        /// <summary>
        /// Validates the profile and queues updates to the enterprise database, the control
        /// database and, in hosted mode, the account database. It returns early, with nothing
        /// queued, on a validation failure.
        /// </summary>
        internal static ABServiceRetObject SaveUpdateCompanyBasicInformation(APIExtendedData apiData,string enterprise_id, string company_id, AbICompanyBasicInformation CompanyBasicInfo, List<SetDataInfo> lstSetData)
        {
            // Defaults and cleanup must run before IsValid so that validation sees the normalised
            // values.
            CompanyBasicInfo.SetDefaultValuesAndCleanData();
            // IsValid returns an ABServiceRetObject rather than a bool, so its own return code and
            // message go straight back to the caller.
            ABServiceRetObject tmpInValid = CompanyBasicInfo.IsValid();
            if (tmpInValid.ReturnCode != APIReturnCode.SUCCESS)
            {
                // Nothing has been queued yet, so this early return leaves lstSetData as it was
                // passed in.
                return tmpInValid;
            }

            // The tax setting comes from the company's general setup read through apiData, not
            // from the profile being saved. When that setup is null, the GST length check is
            // skipped entirely.
            var GeneralSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            // The 15-character GST number check applies only when tax is allowed in sales and
            // purchase. An empty number passes.
            if (GeneralSetup != null && GeneralSetup.tax_applicable_in_sales_purchase == ABTaxInSalesPurchase.Allow)
            {
                // The length is checked before the upper-casing applied when queueing. Case does
                // not change length, so a 14-character number fails and a 15-character one passes
                // whatever its letters. This return also comes before any row is queued.
                if (!string.IsNullOrWhiteSpace(CompanyBasicInfo.vat_gst_no) && CompanyBasicInfo.vat_gst_no.Length != 15)
                    return new ABServiceRetObject( APIReturnCode.GenericValidation, "GSTN No. should be 15 digit only");
            }

            //Update basic Info
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveCompanyBasicInformation,
                new QueryParamML(ParamTypeML.Guid, company_id, 0),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.company_name, 100),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.address, 200),
                new QueryParamML(ParamTypeML.Guid, CompanyBasicInfo.address.city),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.city_name, 50),
                new QueryParamML(ParamTypeML.Guid, CompanyBasicInfo.address.state),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.state_name, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.country, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.pin, 10),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.longitude, 20),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.latitude, 20),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(CompanyBasicInfo.vat_gst_no).ToUpper(), 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.cin, 50),
                new QueryParamML(ParamTypeML.Int, CompanyBasicInfo.business_type.GetHashCode()),

                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.print_name, 250),
                new QueryParamML(ParamTypeML.Binary, CompanyBasicInfo.company_logo),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.email, 100),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.phone, 50),

                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.website, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.facebook, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.skype, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.twitter, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.linkedin, 50),

                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.pan, 45),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.tan, 45),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.establishment_code, 45),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.esi_no, 45),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.pf_no, 45),

                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.tds_person, 45),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.custom_license_no, 45),
                new QueryParamML(ParamTypeML.Int, CompanyBasicInfo.partner_type, 0),
                 new QueryParamML(ParamTypeML.String, CompanyBasicInfo.code, 10),
                 new QueryParamML(ParamTypeML.String, CompanyBasicInfo.short_name, 50),
                 new QueryParamML(ParamTypeML.String, CompanyBasicInfo.print_address, 400),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.eway_user_name, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.eway_password, 50),
                 new QueryParamML(ParamTypeML.String, CompanyBasicInfo.gstn_user_name, 50),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.gstn_password, 50),
                new QueryParamML(ParamTypeML.Int, CompanyBasicInfo.vat_gst_status.GetHashCode()),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.market_place_url, 200),
                new QueryParamML(ParamTypeML.Decimal, CompanyBasicInfo.rate_of_tax),
                 new QueryParamML(ParamTypeML.String, ABConvert.ToString(CompanyBasicInfo.drug_license_no),50),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(CompanyBasicInfo.other_license_caption1),50),
                 new QueryParamML(ParamTypeML.String, ABConvert.ToString(CompanyBasicInfo.other_license_caption2),50),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(CompanyBasicInfo.other_license_value1),50),
                 new QueryParamML(ParamTypeML.String, ABConvert.ToString(CompanyBasicInfo.other_license_value2),50),
                 new QueryParamML(ParamTypeML.Int, CompanyBasicInfo.turnover_lessthan_5cr?1:0),
                new QueryParamML(ParamTypeML.Int,CompanyBasicInfo.service_goods_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int,CompanyBasicInfo.generate_einv_for_approved_voucher_only?1:0)
            ));

            //Update in control DB
            lstSetData.Add(new SetDataInfo(DatabaseType.Static, SetQuerySubType.UpdateCompanyBasicInformationInEnterprise,
                new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                new QueryParamML(ParamTypeML.Guid, company_id, 0),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.company_name),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.country),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.state_name),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.city_name),
                new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.pin)
            ));

            // The logo is saved straight away rather than queued, so it persists even if the
            // queued writes later fail.
            FABDataService.SaveBinaryToPath(apiData, AbMenuMaster.ConCompany, company_id, CompanyBasicInfo.company_logo, "", false, true, "");

            // The account database copy is kept only in hosted mode and holds a smaller set of
            // fields, the street address among them.
            if (FABDataService.IsCalveriaHostedMode())
            {
                //Update in account DB
                lstSetData.Add(new SetDataInfo(DatabaseType.Support, SetQuerySubType.UpdateCompanyBasicInformationInABAccount,
                    new QueryParamML(ParamTypeML.Guid, enterprise_id, 0),
                    new QueryParamML(ParamTypeML.String, CompanyBasicInfo.company_name),
                    new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.country),
                    new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.state_name),
                    new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.city_name),
                    new QueryParamML(ParamTypeML.String, CompanyBasicInfo.address.address)
                ));
            }

            // The company id is passed both as the company and as the record id because the record
            // being named here is the company itself.
            FABDataService.SaveFLNames(CompanyBasicInfo.company_fl_names, enterprise_id, company_id, company_id, AbMenuMaster.ConCompany, lstSetData);




            // Success means validation passed and the rows are queued, not that they have been
            // executed. The logo, unlike the queued rows, has already been saved by this point.
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }

        /// <summary>
        /// Queues one integration configuration row. A valid bank id selects the bank-account save;
        /// otherwise the general config save is used.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_Integration_Config(APIExtendedData apiData, string bank_id, string user_id, AbIntegrationType IntType, string JSONData, List<SetDataInfo> lstSetData)
        {
            // tmpsrc becomes the last string parameter of the queued row, recording which source
            // label the configuration is stored under.
            string tmpsrc = AbICICI_Text.MyFinToken.ToString();
            // The source label defaults to MyFinToken and changes only for RazorPay.
            if (IntType == AbIntegrationType.RazorPayIntegration)
            {
                // Only RazorPay switches the label. Every other integration type is stored with
                // the MyFinToken label.
                tmpsrc = AbICICI_Text.Web_Interface.ToString();
            }
            // For RazorPay, a bank_id inside the JSON replaces the bank_id argument. If the JSON
            // cannot be read as a setup, the argument is kept.
            if (IntType == AbIntegrationType.RazorPayIntegration && !string.IsNullOrWhiteSpace(JSONData))
            {
                // The result is converted with an as cast, so a result of any other type becomes
                // null instead of raising InvalidCastException.
                var RazorIntegrationSetup = ABConvert.JsonToClass(typeof(RazorPayIntegration.IntegrationSetup), JSONData) as RazorPayIntegration.IntegrationSetup;
                // When the setup is read, its bank_id replaces the argument even if it is blank. A
                // blank value then steers the query below to the general config save.
                if (RazorIntegrationSetup != null)
                    bank_id = RazorIntegrationSetup.bank_id;
            }


            // The query choice is made after the RazorPay override, so the bank id from the JSON
            // decides which query runs.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                           AbValidateData.IsValidGUID(bank_id) ? SetQuerySubType.SaveUpdateConIntegrationBankAccount : SetQuerySubType.SaveUpdateConIntegrationGeneralConfig,

                                       new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                                       new QueryParamML(ParamTypeML.DateTime, System.DateTime.Now),
                                       new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                       new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                       new QueryParamML(ParamTypeML.Guid, bank_id),
                                       new QueryParamML(ParamTypeML.String, user_id),
                                       new QueryParamML(ParamTypeML.Int, (int)IntType),
                                       new QueryParamML(ParamTypeML.String, JSONData),
                                       new QueryParamML(ParamTypeML.String, tmpsrc)));


            // This method has no failing path of its own and returns success for every input. The
            // single row is only queued, with its guid and timestamp fixed now at queue time.
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }

        /// <summary>
        /// Validates and queues the general setup row, plus an enterprise-wide sample-company flag.
        /// It returns before queueing anything if a check fails.
        /// </summary>
        internal static ABServiceRetObject SaveCompanyGeneralSetup(APIExtendedData apiData,
            string enterprise_id, string company_id, AbICompanyGeneralSetup GeneralSetup, List<SetDataInfo> lstSetData)
        {
            // Cleanup runs before validation, so IsValid and every queued value below see the
            // normalised setup.
            GeneralSetup.SetDefaultValuesAndCleanData();
            var tmpInvalid = GeneralSetup.IsValid();
            if (tmpInvalid.ReturnCode != APIReturnCode.SUCCESS)
            {
                // None of the checks in this method queue anything before they return, so any
                // early return leaves lstSetData unchanged.
                return tmpInvalid;
            }
            // This stops a company from becoming its own ancestor through parent_company_id.
            if (FABDataService.IsParentExistInChild(apiData, AbMenuMaster.ConCompany, GeneralSetup.parent_company_id, company_id))
            {
                // This failure uses APIReturnCode.Error, whereas the GST length check in the
                // basic-information save returns GenericValidation.
                return new ABServiceRetObject( APIReturnCode.Error, "Parent company makes circular reference");
            }

            // Copying the chart of accounts from a parent requires a parent; an unset or
            // unparsable parent id counts as the empty guid.
            if (GeneralSetup.coa_from_parent_company && ABConvert.ToGuid(GeneralSetup.parent_company_id) == Guid.Empty)
            {
                // This check runs after the circular-parent check. A setup that fails both is
                // therefore reported as circular.
                return new ABServiceRetObject(APIReturnCode.Error, "COA From Parent Company cannot set as Parent company not defined");
            }


            // A fresh guid is drawn for the setup row on every save, so whether this adds a row or
            // replaces one depends on the SaveConCompanyGeneralSetup query. The ageing lists go in
            // as strings from GetAgeingString. default_approval has every trailing comma removed,
            // so "1,2," is stored as "1,2". The parameter order must match the query's
            // placeholders.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveConCompanyGeneralSetup,
                new QueryParamML(ParamTypeML.Guid, ABConvert.NewGuid(), 0),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                new QueryParamML(ParamTypeML.Guid, company_id),

                new QueryParamML(ParamTypeML.Bool, GeneralSetup.is_multi_currency),
                new QueryParamML(ParamTypeML.String, GeneralSetup.base_currency_code, 10),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.is_multi_location),
                new QueryParamML(ParamTypeML.String, GeneralSetup.location_label, 45),
                new QueryParamML(ParamTypeML.Date, GeneralSetup.book_start_date ),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.tax_applicable_in_sales_purchase.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.accounting_method.GetHashCode()),
                new QueryParamML(ParamTypeML.String, GeneralSetup.sms_url, 300),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.manage_document_history),
                new QueryParamML(ParamTypeML.Guid, GeneralSetup.parent_company_id),
                new QueryParamML(ParamTypeML.String, GeneralSetup.GetAgeingString(GeneralSetup.customer_ageing), 50),
                new QueryParamML(ParamTypeML.String, GeneralSetup.GetAgeingString(GeneralSetup.vendor_ageing), 50),
                new QueryParamML(ParamTypeML.String, GeneralSetup.GetAgeingString(GeneralSetup.stock_ageing), 50),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.remove_currency_symbol_in_report),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.show_sample_company, 0),
                new QueryParamML(ParamTypeML.String, GeneralSetup.whatsapp_url, 250),
                new QueryParamML(ParamTypeML.String, GeneralSetup.email_config.email_from, 100),
                new QueryParamML(ParamTypeML.String, GeneralSetup.email_config.display_name, 100),
                new QueryParamML(ParamTypeML.String, GeneralSetup.email_config.password, 100),
                new QueryParamML(ParamTypeML.String, GeneralSetup.email_config.smtp, 100),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.email_config.port),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.email_config.ssl_required),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.email_config.timeout),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.business_type.GetHashCode()),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.cess_applicable.GetHashCode()),
                new QueryParamML(ParamTypeML.String, GeneralSetup.whatsapp_user_name, 50),
                new QueryParamML(ParamTypeML.String, GeneralSetup.whatsapp_password, 50),
                new QueryParamML(ParamTypeML.Guid, GeneralSetup.vendor_for_parent_company.id, 0),
                new QueryParamML(ParamTypeML.String, GeneralSetup.google_api_key, 50),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.print_location_address, 0),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.mobile_item_selection_mode.GetHashCode(), 0),
                new QueryParamML(ParamTypeML.Guid, GeneralSetup.mobile_default_cvess_user_id),
                new QueryParamML(ParamTypeML.Guid, GeneralSetup.mobile_default_ess_user_id),
                new QueryParamML(ParamTypeML.String, GeneralSetup.attachment_path, 200),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.excel_import_stop_at_error, 0),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.print_location_name, 0),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.dashboard_figures_in.GetHashCode(), 0),
                new QueryParamML(ParamTypeML.Int, GeneralSetup.digital_signature_required.GetHashCode(), 0),
                new QueryParamML(ParamTypeML.String, ABConvert.ToString(GeneralSetup.default_approval).TrimEnd(','),10),
                new QueryParamML(ParamTypeML.String, GeneralSetup.waba_info.url, 200),
                new QueryParamML(ParamTypeML.String, GeneralSetup.waba_info.api_key, 500),
                new QueryParamML(ParamTypeML.String, GeneralSetup.waba_info.user_name, 50),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.coa_from_parent_company)
                ));

            // This flag is keyed only by enterprise, so saving one company's setup changes it for
            // every company in the enterprise.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.UpdateShowSampleCompany,
                new QueryParamML(ParamTypeML.Guid, enterprise_id),
                new QueryParamML(ParamTypeML.Bool, GeneralSetup.show_sample_company)));



            // Both rows are queued in order, so when the queue runs the sample-company flag is
            // written after the setup row.
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }

        /// <summary>
        /// Replaces the company's mappings: a delete is queued first and then one insert per item.
        /// An empty list therefore clears every mapping.
        /// </summary>
        internal static ABServiceRetObject Save_GhanaTaxcodeMapping(APIExtendedData apiData, List<AbIGhanaTaxcodeMapping> lstMapping, List<SetDataInfo> lstSetData)
        {
            // The delete must come before the inserts in the queue, or the new rows would be
            // removed too.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                                   SetQuerySubType.Delete_GhanaTaxcodeMapping,
                                   new QueryParamML(ParamTypeML.Guid, apiData.company_id)));


            // A null lstMapping throws here, after the delete has already been added. The caller's
            // list is left holding that delete with no inserts after it.
            foreach (var item in lstMapping)
            {
            // Each mapping gets a new guid. item.taxcode must be set, since its id and name are
            // read directly. The same taxcode listed twice produces two rows, one per item.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online,
                SetQuerySubType.SaveMapCommon,
                new QueryParamML(ParamTypeML.Guid, Guid.NewGuid(), 0),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),

                new QueryParamML(ParamTypeML.Guid, item.taxcode.id),
                new QueryParamML(ParamTypeML.String, item.taxcode.name, 50),
                new QueryParamML(ParamTypeML.Int, item.mapping_type.GetHashCode()),
                new QueryParamML(ParamTypeML.String, item.mapping_type_name, 50)));
            }

            // Success is returned for any list. An empty list leaves only the delete in the queue,
            // which removes the company's existing mappings once executed.
            return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
        }
    }
}
