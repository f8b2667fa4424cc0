/*
 * Turns voucher data into general-ledger posting lines. One path converts a list of external
 * ledger lines into postings, matching names against the ledger and party master lists and then
 * filling each posting's contra GL and contra party. Another path expands each item's tax amounts
 * into separate tax postings: IGST, CGST, SGST, the three cess kinds, reverse charge, non-LUT
 * bonded export and import. These are appended to a list the caller owns, with default ledgers
 * from the company finance setup filling any gaps. Smaller helpers look up ids and names in master
 * DataTables, escape values spliced into SQL text, pick a contra GL, set a posting's GL and party
 * from a location, and fill empty contra GLs from other postings in the same list.
 */
using ABGeneral;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace ABServer
{
    internal static partial class FABFinancePosting
    {
        #region GL PDC
        /// <summary>
        /// Returns the ledger and party of the detail with the largest amount_lc, skipping the
        /// detail whose id equals detailID. The comparison is strict, so on a tie the earlier
        /// detail wins. With amount_lc values 100, 250 and 250, the first 250 line is chosen. If
        /// the list is empty, or no other detail has a positive amount, the returned contra_info is
        /// a new object with nothing assigned.
        /// </summary>
        private static contra_info GetContraGL(string detailID, List<AbLedgerDetail> lstDetail)
        {
            contra_info ret_val = new contra_info();

            // Starting at 0 means only positive amounts can be chosen. Negative or zero lines
            // never become the contra.
            double dbValue = 0;
            foreach (AbLedgerDetail ledgerDetail in lstDetail)
            {
                // Skipping the caller's own detail keeps a line from being chosen as its own
                // contra.
                if (ledgerDetail.id == detailID)
                {
                    continue;
                }
                if (ledgerDetail.amount_lc > dbValue)
                {
                    dbValue = ledgerDetail.amount_lc;
                    ret_val.contra_gl_id = ledgerDetail.ledger.id;
                    ret_val.contra_party_id = ledgerDetail.party.id;
                }
            }

            return ret_val;
        }

        /// <summary>
        /// Returns the ledger mapped to GLType. If the dictionary is null, empty or has no entry
        /// for that type, it returns a new empty AbIIDValue instead, so callers get an object
        /// rather than a KeyNotFoundException or NullReferenceException.
        /// </summary>
        private static AbIIDValue GetLedger(ABDefaultLedger GLType, Dictionary<ABDefaultLedger, AbIIDValue> dicDefaultLedger)
        {
            if (dicDefaultLedger == null || dicDefaultLedger.Count <= 0 || !dicDefaultLedger.ContainsKey(GLType))
            {
                return new AbIIDValue();
            }
            return dicDefaultLedger[GLType];
        }

        #endregion

        /// <summary>
        /// Finds the row whose id column equals id and returns its name column as a string. Returns
        /// an empty string when the table is null or no row matches. Only the first matching row is
        /// read.
        /// </summary>
        private static string GetName(DataTable dt, string id)
        {
            if (dt == null)
            {
                return string.Empty;
            }
            // A null id is treated as an empty string. Single quotes are doubled so the value
            // stays one literal inside the DataTable.Select filter expression. For example, O'Neil
            // becomes id = 'O''Neil'.
            DataRow[] drs = dt.Select("id = '" + (id ?? string.Empty).Replace("'", "''") + "'");

            if (drs == null || drs.Length == 0)
            {
                return string.Empty;
            }
            return ABConvert.ToString(drs[0]["name"]);
        }

        /// <summary>
        /// Builds one posting per input line, in input order, in two passes. The first pass
        /// resolves each line's party or GL by name and records the contra candidates. The second
        /// pass writes contra GLs and parties onto every posting, using those candidates. Every
        /// line goes to SetAmount as DEBIT with the caller's rate and currency; how the sign of
        /// AMOUNT maps to a side is left to SetAmount. An empty input list returns an empty list.
        /// </summary>
        private static List<AbIFinancialPosting> TallyToAlignbookPosting(APIExtendedData apiData, List<AbTallyLedgerDetail> tally_ledger_detail, string currency_code, double conversion_rate)
        {
            int icount = tally_ledger_detail.Count;

            List<AbIFinancialPosting> lstPosting = new List<AbIFinancialPosting>();

            // Any exception ends the conversion and goes to the caller, so a partial list is never
            // returned as if every line had been converted.
            try
            {
                // Both master lists are read once, before the loop, and every line's name lookup
                // then searches these tables.
                DataTable dtLedger = FABDataService.GetMasterList(apiData, AbMasterListType.MST_LEDGER);
                DataTable dtParty = FABDataService.GetMasterList(apiData, AbMasterListType.MST_PARTY);

                // These values carry from the first pass into the second: the first party found
                // and its GL, plus the id and absolute amount of the largest non-party line.
                string strPartyID = string.Empty;
                string strConPartyID = string.Empty;
                string strLedgerID = string.Empty;
                // Because this starts at 0, a non-party line with a zero amount can never be
                // chosen as the largest ledger.
                double dbLedgerAmount = 0;


                foreach (AbTallyLedgerDetail tallyLedgerDetail in tally_ledger_detail)
                {
                    AbIFinancialPosting ledgerDetail = new AbIFinancialPosting();

                    // A line is a party line when its LEDGERNAME matches a party name. GetID
                    // returns an empty string when no row is found, which sends the line to the
                    // ledger branch.
                    string partyid = GetID(dtParty, tallyLedgerDetail.LEDGERNAME, "name", "id");
                    if (!string.IsNullOrWhiteSpace(partyid))
                    {
                        ledgerDetail.party_id = partyid;
                        // The GL of a party line comes from the ledger whose name equals PARENT.
                        // If PARENT matches no ledger, the id is empty but the name is still kept.
                        ledgerDetail.gl = new AbIIDValue(GetID(dtLedger, tallyLedgerDetail.PARENT, "name", "id"), tallyLedgerDetail.PARENT);
                        // Only the first party line found supplies the contra party and contra GL
                        // for the ledger lines.
                        if (string.IsNullOrWhiteSpace(strPartyID))
                        {
                            strPartyID = partyid;
                            strConPartyID = ledgerDetail.gl.id;
                        }
                    }
                    else
                    {
                        // For a non-party line, LEDGERNAME itself is looked up as a ledger name.
                        // The name is stored even when no id is found.
                        ledgerDetail.gl = new AbIIDValue(GetID(dtLedger, tallyLedgerDetail.LEDGERNAME, "name", "id"), tallyLedgerDetail.LEDGERNAME);
                        // Among non-party lines, the one with the largest absolute amount becomes
                        // the contra of the party lines. For example, with amounts -500 and 300,
                        // the -500 line wins.
                        if (Math.Abs(tallyLedgerDetail.AMOUNT) > dbLedgerAmount)
                        {
                            strLedgerID = ledgerDetail.gl.id;
                            dbLedgerAmount = Math.Abs(tallyLedgerDetail.AMOUNT);
                        }
                    }

                    ledgerDetail.SetAmount(tallyLedgerDetail.AMOUNT, conversion_rate, AbDebitCredit.DEBIT, currency_code);

                    // Converted lines carry an empty remark; no narration is copied from the
                    // input.
                    ledgerDetail.remark = "";
                    lstPosting.Add(ledgerDetail);
                }

                // Second pass. Each side takes the other as contra: party lines the largest ledger,
                // and ledger lines the first party and its GL. A voucher of party lines only keeps
                // the first party as contra, and one of ledger lines only the largest ledger.
                foreach (AbIFinancialPosting posting in lstPosting)
                {
                    // Worked example: lines Party A -1000, Sales 800 and Tax 200. Party A gets
                    // contra_glid = Sales, the largest non-party line. Sales and Tax each get
                    // contra_party_id = A, and contra_glid = the GL resolved from A's PARENT.
                    // Party lines take only a contra GL in this branch; their contra_party_id is
                    // not set.
                    if (!string.IsNullOrWhiteSpace(posting.party_id) && !string.IsNullOrWhiteSpace(strLedgerID))
                    {
                        posting.contra_glid = strLedgerID;
                    }
                    else if (!string.IsNullOrWhiteSpace(strPartyID))
                    {
                        posting.contra_party_id = strPartyID;
                        posting.contra_glid = strConPartyID;
                    }
                    else
                    {
                        posting.contra_glid = strLedgerID;
                    }
                }

            }
            catch (Exception)
            {
                // A bare throw rethrows the same exception with its original stack trace.
                throw;
            }
            return lstPosting;
        }

        /// <summary>
        /// Prepares a value to sit between single quotes in SQL text. Null becomes an empty string,
        /// and single quotes are doubled. For MySQL, backslashes are doubled as well, because MySQL
        /// treats a backslash in a string literal as an escape character by default. Example with
        /// mySql true: a\'b becomes a\\''b.
        /// </summary>
        private static string EscapeSqlValue(string value, bool mySql)
        {
            if (value == null)
            {
                return string.Empty;
            }
            if (mySql)
            {
                value = value.Replace("\\", "\\\\");
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Sets the posting's GL to the under_ledger of the party linked to the location, and sets
        /// its party_id to that party, filtered by enterprise and company. The posting's gl must
        /// already be an object, because it is updated in place through SetValue. When the query
        /// reports an error message, the posting is left unchanged and nothing tells the caller.
        /// </summary>
        private static void SetBranchPartyGL(APIExtendedData apiData, string location_id, AbIFinancialPosting posting)
        {
            string strErrorMsg = "";

            // Query receives two texts of the same statement. The first is escaped for MySQL with
            // plain joins; the second uses non-MySQL escaping and parenthesised joins. Which text
            // runs is decided by Query and GetMisc. The left outer joins still return the location
            // row when it has no party or ledger; those columns then come back null.
            DataSet dsDataFetch = FABDataService.GetMisc(apiData, new Query(
                  "select p.under_ledger_id, mst_ledger.name as under_ledger_name, l.party_id "
                + " from mst_location l "
                + " left outer join mst_party p on p.id = l.party_id "
                + " left outer join mst_ledger on mst_ledger.id = p.under_ledger_id "
                + " where l.enterprise_id = '" + EscapeSqlValue(apiData.enterprise_id, true) + "' and l.company_id = '" + EscapeSqlValue(apiData.company_id, true) + "' "
                + " and l.id = '" + EscapeSqlValue(location_id, true) + "'",

                  " select p.under_ledger_id, mst_ledger.name as under_ledger_name, l.party_id "
                + " from ((mst_location l "
                + " left outer join mst_party p on p.id = l.party_id) "
                + " left outer join mst_ledger on mst_ledger.id = p.under_ledger_id) "
                + " where l.enterprise_id = '" + EscapeSqlValue(apiData.enterprise_id, false) + "' and l.company_id = '" + EscapeSqlValue(apiData.company_id, false) + "' "
                + " and l.id = '" + EscapeSqlValue(location_id, false) + "'"

                  ), DatabaseType.Online, out strErrorMsg);

            if (!string.IsNullOrWhiteSpace(strErrorMsg))
            {
                return;
            }

            // Only the first row of the first table is read. The id, enterprise and company
            // filters narrow the result to one location.
            DataRow locationRow = dsDataFetch.Tables[0].Rows[0];

            posting.gl.SetValue(ABConvert.ToString(locationRow["under_ledger_id"]), ABConvert.ToString(locationRow["under_ledger_name"]));
            posting.party_id = ABConvert.ToString(locationRow["party_id"]);
        }

        /// <summary>
        /// Fills in a contra GL for every posting that has none, meaning contra_glid converts to
        /// Guid.Empty. It uses the GL id of the first posting, in list order, whose GL differs from
        /// the posting's own. Postings that already hold a contra are untouched. For example, with
        /// [Sales S with no contra, Tax T with no contra, Party P with contra X], Sales gets T and
        /// Tax gets S. If every posting shares one GL, no contra is found and nothing changes.
        /// </summary>
        private static void UpdateContraLedger(List<AbIFinancialPosting> lstPosting)
        {
            foreach (AbIFinancialPosting sourcePosting in lstPosting)
            {
                if (ABConvert.ToGuid(sourcePosting.contra_glid) != Guid.Empty)
                {
                    continue;
                }

                foreach (AbIFinancialPosting debitPosting in lstPosting)
                {
                    // Comparing GL ids stops a posting from being given its own ledger as contra.
                    if (debitPosting.gl.id == sourcePosting.gl.id)
                    {
                        continue;
                    }
                    sourcePosting.contra_glid = debitPosting.gl.id;
                    break;
                }
            }
        }

        /// <summary>
        /// Appends tax postings for every taxed item to lstPosting and returns SUCCESS. At the
        /// first tax amount whose ledger cannot be resolved, it returns LEDGER_NOT_SETUP, and any
        /// postings already appended stay in the caller's list. Every posting uses the base
        /// currency with a rate of 1, the given tax_debit_credit side or its reverse, the caller's
        /// contra GL and contra party, the reference number and date, and the narration as its
        /// remark.
        /// </summary>
        private static ABServiceRetObject SaveTaxFinancialPosting(APIExtendedData apiData, ABServiceRetObject retObject,
            AbMenuMaster vtype, string ref_no, string ref_date, string currency_code,
            AbDebitCredit tax_debit_credit,
            string contra_glid, string contra_party_id, string location_id,
            int gst_type, List<AbItemDetail> item_detail, string narration, List<AbIFinancialPosting> lstPosting)
        {
            // All three setups are read on each call. The general setup selects the tax regime,
            // the finance setup supplies default ledgers, and the basic setup supplies the
            // country.
            AbICompanyGeneralSetup generalSetup = ServerStatic.GetCompanyGeneralSetup(apiData);
            AbIFinanceSetup financeSetup = ServerStatic.GetCompanyFinanceSetup(apiData);
            AbICompanyBasicInformation basicSetup = ServerStatic.GetCompanyBasicSetup(apiData);

            ABTaxInSalesPurchase taxType = generalSetup.tax_applicable_in_sales_purchase;
            // Companies with no sales/purchase tax get no postings and a success result.
            if (taxType == ABTaxInSalesPurchase.NONE)
            {
                return new ABServiceRetObject((APIReturnCode)RetCode.SUCCESS, "");
            }

            // The currency_code argument is replaced here, so every tax posting uses the company
            // base currency whatever the caller passed.
            currency_code = generalSetup.base_currency_code;

            AbIFinancialPosting financePosting = null;
            // The three cess ledgers are resolved once before the loop: from the purchase defaults
            // for supplier vouchers, otherwise from the sales defaults. They are only checked when
            // an item has a nonzero amount of that kind, so a company without a cess ledger can
            // still post vouchers that carry no cess.
            AbIIDValue cess_GL = new AbIIDValue();
            AbIIDValue state_cess_GL = new AbIIDValue();
            AbIIDValue other_cess_GL = new AbIIDValue();

            cess_GL.SetValue(financeSetup.GetDefaultLedger(ABConvertBusiness.IsSupplierCase(vtype) ? ABDefaultLedger.CESS_PURCHASE : ABDefaultLedger.CESS_SALES));
            state_cess_GL.SetValue(financeSetup.GetDefaultLedger(ABConvertBusiness.IsSupplierCase(vtype) ? ABDefaultLedger.STATE_CESS_PURCHASE : ABDefaultLedger.STATE_CESS_SALES));
            other_cess_GL.SetValue(financeSetup.GetDefaultLedger(ABConvertBusiness.IsSupplierCase(vtype) ? ABDefaultLedger.OTHER_CESS_PURCHASE : ABDefaultLedger.OTHER_CESS_SALES));

            foreach (AbItemDetail itemDetail in item_detail)
            {
                // An item whose tax id is empty is skipped entirely, including the reverse charge,
                // export and import blocks below.
                if (ABConvert.ToGuid(itemDetail.tax.id) == Guid.Empty)
                {
                    continue;
                }

                bool bApplyGST = true;

                // GST is held back only for GST companies on supplier vouchers where the item is
                // flagged gst_input_not_applicable. The reverse charge, export and import blocks
                // below sit outside this check, so they still run for such items.
                if (taxType == ABTaxInSalesPurchase.GST && ABConvertBusiness.IsSupplierCase(vtype) && itemDetail.misc_item_properties != null && itemDetail.misc_item_properties.gst_input_not_applicable)
                {
                    bApplyGST = false;
                }

                if (bApplyGST)
                {
                    ///IGST
                    if (itemDetail.igst_tax_amount != 0)
                    {
                        // The item's own IGST ledger is tried first. If it is empty, the side's
                        // default ledger is written back into the item's igst_ledger, which
                        // changes the caller's item object. The check that follows fails only when
                        // neither source has a ledger.
                        if (ABConvert.ToGuid(itemDetail.igst_ledger.id) == Guid.Empty)
                        {
                            itemDetail.igst_ledger.SetValue(financeSetup.GetDefaultLedger(ABConvertBusiness.IsSupplierCase(vtype) ? ABDefaultLedger.IGST_PURCHASE : ABDefaultLedger.IGST_SALES));
                        }
                        if (ABConvert.ToGuid(itemDetail.igst_ledger.id) == Guid.Empty)
                        {
                            return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "ledger Missing for tax " + itemDetail.tax.name);
                        }
                        financePosting = new AbIFinancialPosting();
                        // IGST and CGST amounts are rounded to 3 decimals before posting, so
                        // 12.34567 becomes 12.346. The SGST and cess amounts below are passed
                        // unrounded.
                        financePosting.SetAmount(Math.Round(itemDetail.igst_tax_amount, 3), 1, tax_debit_credit, currency_code);
                        financePosting.gl.SetValue(itemDetail.igst_ledger);
                        financePosting.ref_doc_date = ref_date;
                        financePosting.ref_doc_no = ref_no;
                        // Each tax line takes the contra GL and party given by the caller, not one
                        // worked out from the other postings.
                        financePosting.contra_glid = contra_glid;
                        financePosting.contra_party_id = contra_party_id;
                        financePosting.SetProjectAttribute(itemDetail);
                        financePosting.remark = narration;
                        lstPosting.Add(financePosting);
                    }

                    // IGST above is posted under any tax type except NONE. CGST, SGST and the
                    // three cess amounts are posted here only for GST companies. Other regimes
                    // fall to the country check below.
                    if (taxType == ABTaxInSalesPurchase.GST)
                    {
                        ///SGST + CGST
                        if (itemDetail.cgst_tax_amount != 0)
                        {
                            // Same resolution order as IGST: the item's ledger first, then the
                            // side's default, which is written back into the item.
                            if (ABConvert.ToGuid(itemDetail.cgst_ledger.id) == Guid.Empty)
                            {
                                itemDetail.cgst_ledger.SetValue(financeSetup.GetDefaultLedger(ABConvertBusiness.IsSupplierCase(vtype) ? ABDefaultLedger.CGST_PURCHASE : ABDefaultLedger.CGST_SALES));
                            }
                            if (ABConvert.ToGuid(itemDetail.cgst_ledger.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "central gst ledger Missing for tax " + itemDetail.tax.name);
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(Math.Round(itemDetail.cgst_tax_amount, 3), 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(itemDetail.cgst_ledger);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }

                        if (itemDetail.sgst_tax_amount != 0)
                        {
                            if (ABConvert.ToGuid(itemDetail.sgst_ledger.id) == Guid.Empty)
                            {
                                itemDetail.sgst_ledger.SetValue(financeSetup.GetDefaultLedger(ABConvertBusiness.IsSupplierCase(vtype) ? ABDefaultLedger.SGST_PURCHASE : ABDefaultLedger.SGST_SALES));
                            }
                            if (ABConvert.ToGuid(itemDetail.sgst_ledger.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "State gst ledger Missing for tax " + itemDetail.tax.name);
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.sgst_tax_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(itemDetail.sgst_ledger);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        // Cess uses the ledger resolved before the loop. There is no per-item
                        // ledger and no later fallback.
                        if (itemDetail.cess_amount != 0)
                        {
                            if (ABConvert.ToGuid(cess_GL.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Cess GL Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.cess_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(cess_GL);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.state_cess_amount != 0)
                        {
                            if (ABConvert.ToGuid(state_cess_GL.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "State Cess GL Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.state_cess_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(state_cess_GL);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.other_cess_amount != 0)
                        {
                            if (ABConvert.ToGuid(other_cess_GL.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Other Cess GL Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.other_cess_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(other_cess_GL);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                    }
                    else if (FABDataService.IsGhanaCase(basicSetup.address.country) || FABDataService.IsNigeriaCase(basicSetup.address.country))
                    {
                        // Under a non-GST regime, companies whose country passes IsGhanaCase or
                        // IsNigeriaCase post cess, state cess and other cess to the same three
                        // pre-resolved ledgers; only the error texts differ. For other countries
                        // under a non-GST regime, only the IGST block above posts anything.
                        if (itemDetail.cess_amount != 0)
                        {
                            if (ABConvert.ToGuid(cess_GL.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "GETFund GL Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.cess_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(cess_GL);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.state_cess_amount != 0)
                        {
                            if (ABConvert.ToGuid(state_cess_GL.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "NHIL GL Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.state_cess_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(state_cess_GL);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.other_cess_amount != 0)
                        {
                            if (ABConvert.ToGuid(other_cess_GL.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Covid GL Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.other_cess_amount, 1, tax_debit_credit, currency_code);
                            financePosting.gl.SetValue(other_cess_GL);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                    }
                }
                // Reverse charge lines are posted only for GST companies on supplier vouchers
                // whose gst_type equals REVERSE_CHARGE_VIA_ISD.GetHashCode(), which for an
                // int-based enum is its numeric value. These lines have no default ledger
                // fallback: the item's rev_ ledgers must already be set.
                if (taxType == ABTaxInSalesPurchase.GST && ABConvertBusiness.IsSupplierCase(vtype))
                {
                    if (gst_type == AbPurchaseGSTType.REVERSE_CHARGE_VIA_ISD.GetHashCode())
                    {
                        if (itemDetail.rev_igst_tax_amount != 0)
                        {
                            if (ABConvert.ToGuid(itemDetail.rev_igst_ledger.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Reverse Inter State gst ledger Missing for tax " + itemDetail.tax.name);
                            }
                            financePosting = new AbIFinancialPosting();
                            // Reverse charge amounts go on the side opposite tax_debit_credit and
                            // are not rounded.
                            financePosting.SetAmount(itemDetail.rev_igst_tax_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                            financePosting.gl.SetValue(itemDetail.rev_igst_ledger);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.rev_cgst_tax_amount != 0)
                        {
                            if (ABConvert.ToGuid(itemDetail.rev_cgst_ledger.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Reverse central gst ledger Missing for tax " + itemDetail.tax.name);
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.rev_cgst_tax_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                            financePosting.gl.SetValue(itemDetail.rev_cgst_ledger);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.rev_sgst_tax_amount != 0)
                        {
                            if (ABConvert.ToGuid(itemDetail.rev_sgst_ledger.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Reverse State gst ledger Missing for tax " + itemDetail.tax.name);
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.rev_sgst_tax_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                            financePosting.gl.SetValue(itemDetail.rev_sgst_ledger);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                    }
                }
                // For customer vouchers with gst_type EXPORT_BONDED, the contra party's
                // tax_from_party decides whether the export is under LUT. This lookup query runs
                // once for every taxed item, not once per voucher.
                if (ABConvertBusiness.IsCustomerCase(vtype))
                {
                    if (gst_type == AbSalesGSTType.EXPORT_BONDED.GetHashCode())
                    {
                        bool lut_exp = false;
                        string cnt = "";

                        DataSet ds = FABDataService.GetMisc(apiData, 
                            "select tax_from_party " +
                            " from mst_party " +
                            " where company_id = '" + EscapeSqlValue(apiData.company_id, true) + "' and id = '" + EscapeSqlValue(contra_party_id, true) + "'",
                            DatabaseType.Online, out cnt);

                        // When the lookup returns no valid data set, lut_exp stays false and the
                        // non-bonded export lines are posted. The cnt error text is not checked.
                        if(!AbValidateData.IsNotValidDataSet(ds))
                        {
                            lut_exp = (ABConvert.ToInt32(ds.Tables[0].Rows[0]["tax_from_party"]) == (int)AbGSTCategory.EXPORT_SERVICES_WITH_LUT);
                        }

                        if (lut_exp == false)
                        {
                            // The whole tax_amount is posted to the GST_ON_NON_BOND_EXPORT default
                            // ledger on the reverse side, together with cess and state cess on the
                            // reverse side. Other cess is not posted here. The ledger is looked up
                            // again for each item.
                            if (itemDetail.tax_amount != 0)
                            {
                                AbIIDValue gl = new AbIIDValue();
                                gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.GST_ON_NON_BOND_EXPORT));
                                if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                {
                                    return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "GST Recoverable Non Bonded Export ledger Missing for tax " + itemDetail.tax.name);
                                }
                                financePosting = new AbIFinancialPosting();
                                financePosting.SetAmount(itemDetail.tax_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                                financePosting.gl.SetValue(gl);
                                financePosting.ref_doc_date = ref_date;
                                financePosting.ref_doc_no = ref_no;
                                financePosting.contra_glid = contra_glid;
                                financePosting.contra_party_id = contra_party_id;
                                financePosting.remark = narration;
                                financePosting.SetProjectAttribute(itemDetail);
                                lstPosting.Add(financePosting);
                            }
                            if (itemDetail.cess_amount != 0)
                            {
                                AbIIDValue gl = new AbIIDValue();
                                gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.CESS_SALES));
                                if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                {
                                    return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Cess On GST Output ledger Missing ");
                                }
                                financePosting = new AbIFinancialPosting();
                                financePosting.SetAmount(itemDetail.cess_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                                financePosting.gl.SetValue(gl);
                                financePosting.ref_doc_date = ref_date;
                                financePosting.ref_doc_no = ref_no;
                                financePosting.contra_glid = contra_glid;
                                financePosting.contra_party_id = contra_party_id;
                                financePosting.remark = narration;
                                financePosting.SetProjectAttribute(itemDetail);
                                lstPosting.Add(financePosting);
                            }
                            if (itemDetail.state_cess_amount != 0)
                            {
                                AbIIDValue gl = new AbIIDValue();
                                gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.STATE_CESS_SALES));
                                if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                                {
                                    return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "State Cess On GST Output ledger Missing ");
                                }
                                financePosting = new AbIFinancialPosting();
                                financePosting.SetAmount(itemDetail.state_cess_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                                financePosting.gl.SetValue(gl);
                                financePosting.ref_doc_date = ref_date;
                                financePosting.ref_doc_no = ref_no;
                                financePosting.contra_glid = contra_glid;
                                financePosting.contra_party_id = contra_party_id;
                                financePosting.remark = narration;
                                financePosting.SetProjectAttribute(itemDetail);
                                lstPosting.Add(financePosting);
                            }
                        }
                    }
                }
                if (ABConvertBusiness.IsSupplierCase(vtype))
                {
                    // Import postings are not limited to GST companies. They stand on the side
                    // opposite to tax_debit_credit, so they offset the input tax lines, as the
                    // bonded export's do on the sales side. Other cess is not posted here.
                    if (gst_type == AbPurchaseGSTType.IMPORT.GetHashCode())
                    {
                        // An import posts the item's total tax_amount, not its IGST/CGST/SGST
                        // split, to the GST_PAID_ON_IMPORT default ledger. The GL is resolved for
                        // each item, and a missing ledger stops the method.
                        if (itemDetail.tax_amount != 0)
                        {
                            AbIIDValue gl = new AbIIDValue();
                            gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.GST_PAID_ON_IMPORT));
                            if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Provisional GST Paid On Import ledger Missing for tax " + itemDetail.tax.name);
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.tax_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                            financePosting.gl.SetValue(gl);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.cess_amount != 0)
                        {
                            AbIIDValue gl = new AbIIDValue();
                            gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.CESS_PURCHASE));
                            if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "Cess On GST Intput ledger Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.cess_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                            financePosting.gl.SetValue(gl);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        if (itemDetail.state_cess_amount != 0)
                        {
                            AbIIDValue gl = new AbIIDValue();
                            gl.SetValue(financeSetup.GetDefaultLedger(ABDefaultLedger.STATE_CESS_PURCHASE));
                            if (ABConvert.ToGuid(gl.id) == Guid.Empty)
                            {
                                return new ABServiceRetObject((APIReturnCode)RetCode.LEDGER_NOT_SETUP, "State Cess On GST Intput ledger Missing");
                            }
                            financePosting = new AbIFinancialPosting();
                            financePosting.SetAmount(itemDetail.state_cess_amount, 1, ABConvertBusiness.ReverseDebitCredit(tax_debit_credit), currency_code);
                            financePosting.gl.SetValue(gl);
                            financePosting.ref_doc_date = ref_date;
                            financePosting.ref_doc_no = ref_no;
                            financePosting.contra_glid = contra_glid;
                            financePosting.contra_party_id = contra_party_id;
                            financePosting.remark = narration;
                            financePosting.SetProjectAttribute(itemDetail);
                            lstPosting.Add(financePosting);
                        }
                        
                    }
                }
            }
            // Success is returned only when every item has been processed without a missing
            // ledger.
            return new ABServiceRetObject((APIReturnCode)RetCode.SUCCESS, "");
        }

        /// <summary>
        /// Finds a row through GetDataRow by matching search_field_name against search_value and
        /// returns that row's return_field_name as a string. With the defaults, a name is turned
        /// into an id. Returns an empty string when no row is found. return_field_name must be a
        /// column of dt, or the DataRow indexer throws ArgumentException.
        /// </summary>
        private static string GetID(DataTable dt, string search_value, string search_field_name = "name", string return_field_name = "id")
        {
            DataRow dr = GetDataRow(dt, search_value, search_field_name);
            if (dr == null)
            {
                return string.Empty;
            }
            return ABConvert.ToString(dr[return_field_name]);
        }
    }
}
