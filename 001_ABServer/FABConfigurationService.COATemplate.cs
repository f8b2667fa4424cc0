using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABConfigurationService
    {
        /// <summary>
        /// The chart of accounts a new company starts with, parents before children. Codes have 8
        /// digits: the four heads 10000000 liabilities, 20000000 assets, 30000000 income and
        /// 40000000 expenses, and the groups under them, numbered as the key figures, the trading
        /// statement and the two-sided statements read them (11 capital, 12 loans, 13 current
        /// liabilities with 13100000 sundry creditors, 23 current assets with 23100000 cash and bank
        /// and 23200000 sundry debtors, 31 sales, 32 other income, 41 direct expenses with 41140000
        /// purchases, 42 operating costs), and ledgers numbered within their group. A ledger carries
        /// the defaults of the finance setup it stands for. The capital account follows the
        /// template (proprietor, partners); the Gulf template keeps VAT in place of GST.
        /// </summary>
        private static List<ABChartOfAccount> GetDefaultCOA(AbCOATemplate coa_template)
        {
            bool vat = coa_template == AbCOATemplate.CarnivalMiddleEast;
            List<ABChartOfAccount> lst = new List<ABChartOfAccount>();
            Dictionary<string, int> ledger_count = new Dictionary<string, int>();

            Action<string, string, string, AbLedgerNature> group = (prefix, name, parent_prefix, nature) =>
            {
                ABChartOfAccount g = new ABChartOfAccount();
                g.master_type = AbMenuMaster.LedgerGroupParameters;
                g.code_prefix = prefix;
                g.code = prefix.PadRight(8, '0');
                g.code_no = ABConvert.ToInt32(prefix.Substring(prefix.Length - Math.Min(2, prefix.Length)));
                g.name = name;
                g.parent_code = parent_prefix == null ? "" : parent_prefix.PadRight(8, '0');
                g.nature_type = nature;
                g.predefined = true;
                lst.Add(g);
            };
            Action<string, string, AbCashBankType, ABDefaultLedger[]> ledger = (group_prefix, name, cash_bank, defaults) =>
            {
                int n = ledger_count.ContainsKey(group_prefix) ? ledger_count[group_prefix] + 1 : 1;
                ledger_count[group_prefix] = n;
                ABChartOfAccount l = new ABChartOfAccount();
                l.master_type = AbMenuMaster.LedgerParameters;
                l.code_prefix = group_prefix;
                l.code = group_prefix + n.ToString().PadLeft(8 - group_prefix.Length, '0');
                l.code_no = n;
                l.name = name;
                l.parent_code = group_prefix.PadRight(8, '0');
                l.cash_bank_type = cash_bank;
                l.predefined = true;
                l.default_ledger_types = new List<ABDefaultLedger>(defaults ?? new ABDefaultLedger[0]);
                lst.Add(l);
            };
            ABDefaultLedger[] none = new ABDefaultLedger[0];

            group("1", "Liabilities", null, AbLedgerNature.CurrentLiability);
            group("11", "Capital Account", "1", AbLedgerNature.LONGTERM_LIABILITY);
            group("12", "Loans (Liability)", "1", AbLedgerNature.LONGTERM_LIABILITY);
            group("13", "Current Liabilities", "1", AbLedgerNature.CurrentLiability);
            group("1310", "Sundry Creditors", "13", AbLedgerNature.SundryCreditors);
            group("1320", vat ? "VAT Payable" : "Duties and Taxes (Output)", "13", AbLedgerNature.Duties);
            group("1330", "Provisions", "13", AbLedgerNature.CurrentLiability);
            group("14", "Reserves and Surplus", "1", AbLedgerNature.LONGTERM_LIABILITY);
            group("2", "Assets", null, AbLedgerNature.CurrentAsset);
            group("21", "Fixed Assets", "2", AbLedgerNature.FIXED_ASSET);
            group("22", "Investments", "2", AbLedgerNature.INVESTMENT);
            group("23", "Current Assets", "2", AbLedgerNature.CurrentAsset);
            // Cash and bank ledgers stand under groups of nature CashOrBank, as the dashboard's cash and bank figures read them
            // (the ledger's cash_bank_type tells cash from bank); Zoho's cash and bank ledgers go straight under 23100000.
            group("2310", "Cash & Cash Equivalent", "23", AbLedgerNature.CashOrBank);
            group("231001", "Cash-in-Hand", "2310", AbLedgerNature.CashOrBank);
            group("231002", "Bank Accounts", "2310", AbLedgerNature.CashOrBank);
            group("2320", "Sundry Debtors", "23", AbLedgerNature.SundryDebtors);
            group("2330", "Stock-in-Hand", "23", AbLedgerNature.Stock);
            group("2340", "Loans and Advances (Asset)", "23", AbLedgerNature.CurrentAsset);
            group("2350", vat ? "VAT Receivable" : "Duties and Taxes (Input)", "23", AbLedgerNature.Duties);
            group("3", "Income", null, AbLedgerNature.NORMAL_INCOME);
            group("31", "Direct Income", "3", AbLedgerNature.DIRECT_INCOME);
            group("32", "Indirect Income", "3", AbLedgerNature.NORMAL_INCOME);
            group("4", "Expenses", null, AbLedgerNature.Expense);
            group("41", "Direct Expenses", "4", AbLedgerNature.DirectExpenses);
            group("4114", "Purchase Accounts", "41", AbLedgerNature.DirectExpenses);
            group("42", "Indirect Expenses", "4", AbLedgerNature.IndirectExpenses);
            // The ledger import files its ledgers under "Default" (FABImportService.Import_LedgerMaster_FromLANRERIA).
            group("4210", "Default", "42", AbLedgerNature.IndirectExpenses);

            ledger("21", "Furniture and Fixtures", AbCashBankType.None, none);
            ledger("21", "Computers", AbCashBankType.None, none);
            ledger("2320", "Cash Customer", AbCashBankType.None, new[] { ABDefaultLedger.DefaultCustomer, ABDefaultLedger.CustomerReceivableAmount, ABDefaultLedger.DEFAULT_SALES_DEBTORS });
            ledger("231001", "Cash", AbCashBankType.Cash, new[] { ABDefaultLedger.CashInHand, ABDefaultLedger.Cash });
            ledger("2330", "Opening Stock", AbCashBankType.None, new[] { ABDefaultLedger.OpeningStockAccount, ABDefaultLedger.Inventory });
            ledger("2340", "Advance to Suppliers", AbCashBankType.None, new[] { ABDefaultLedger.AdvanceAmount });
            if (vat)
            {
                ledger("2350", "Input VAT", AbCashBankType.None, new[] { ABDefaultLedger.TaxLedger });
                ledger("1320", "Output VAT", AbCashBankType.None, new[] { ABDefaultLedger.CGSTOutputTaxLedger });
                ledger("1320", "VAT Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.CGSTReverseChargeLedger });
            }
            else
            {
                // The finance setup column each default fills is the one FABConfigurationService.CreateCOA
                // gives it: TaxLedger the central GST input, SGSTInputTaxLedger the state GST input,
                // IGSTInputTaxLedger the IGST input.
                ledger("2350", "CGST Input", AbCashBankType.None, new[] { ABDefaultLedger.TaxLedger, ABDefaultLedger.CGST_PURCHASE });
                ledger("2350", "SGST Input", AbCashBankType.None, new[] { ABDefaultLedger.SGSTInputTaxLedger, ABDefaultLedger.SGST_PURCHASE });
                ledger("2350", "IGST Input", AbCashBankType.None, new[] { ABDefaultLedger.IGSTInputTaxLedger, ABDefaultLedger.IGST_PURCHASE });
                ledger("1320", "CGST Output", AbCashBankType.None, new[] { ABDefaultLedger.CGSTOutputTaxLedger, ABDefaultLedger.CGST_SALES });
                ledger("1320", "SGST Output", AbCashBankType.None, new[] { ABDefaultLedger.SGSTOutputTaxLedger, ABDefaultLedger.SGST_SALES });
                ledger("1320", "IGST Output", AbCashBankType.None, new[] { ABDefaultLedger.IGSTOutputTaxLedger, ABDefaultLedger.IGST_SALES });
                ledger("1320", "CGST Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.CGSTReverseChargeLedger });
                ledger("1320", "SGST Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.SGSTReverseChargeLedger });
                ledger("1320", "IGST Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.IGSTReverseChargeLedger });
                ledger("1320", "TDS Payable", AbCashBankType.None, none);
            }
            ledger("11", coa_template == AbCOATemplate.PARTNERSHIP ? "Partners' Capital" : (coa_template == AbCOATemplate.PROPRIETARY ? "Proprietor's Capital" : "Share Capital"),
                AbCashBankType.None, new[] { ABDefaultLedger.Capital });
            ledger("1310", "Sundry Creditors", AbCashBankType.None, new[] { ABDefaultLedger.SupplierPayableAmount, ABDefaultLedger.DEFAULT_PURCHASE_CREDITORS });
            // The employee's side of the salary posting (FABHRPayroll.SalaryPost) for salaried and wage employees.
            ledger("1330", "Salary Payable", AbCashBankType.None, new[] { ABDefaultLedger.mst_gl_payroll_liability, ABDefaultLedger.Salary, ABDefaultLedger.Wages });
            ledger("14", "Profit and Loss Account", AbCashBankType.None, new[] { ABDefaultLedger.NetProfitLoss });
            ledger("14", "Difference in Opening Balance", AbCashBankType.None, new[] { ABDefaultLedger.DIFFERENCE_IN_OPENING_BALANCE_ACCOUNT });
            ledger("4114", "Purchase", AbCashBankType.None, new[] { ABDefaultLedger.PurchaseAccount, ABDefaultLedger.PurchaseExpense, ABDefaultLedger.DEFAULT_PURCHASE_DEFAULT });
            ledger("41", "Freight Inward", AbCashBankType.None, new[] { ABDefaultLedger.FREIGHT });
            ledger("41", "Wages", AbCashBankType.None, new[] { ABDefaultLedger.WagesAccount });
            ledger("42", "Salary", AbCashBankType.None, new[] { ABDefaultLedger.SalaryAccount });
            ledger("42", "Rent", AbCashBankType.None, none);
            ledger("42", "Bank Charges", AbCashBankType.None, new[] { ABDefaultLedger.BankCharges });
            ledger("42", "Discount Allowed", AbCashBankType.None, new[] { ABDefaultLedger.SaleScheme });
            ledger("42", "Round Off", AbCashBankType.None, new[] { ABDefaultLedger.RoundOff });
            ledger("42", "Exchange Difference", AbCashBankType.None, new[] { ABDefaultLedger.EXCHANGE_DIFFERENCE });
            // Closing a period moves the period's result here (summary) and the income and expense ledgers out against it (detail).
            ledger("42", "Closing Summary", AbCashBankType.None, new[] { ABDefaultLedger.Ledger_Closing_Summary });
            ledger("31", "Sales", AbCashBankType.None, new[] { ABDefaultLedger.SalesAccount, ABDefaultLedger.SalesOrRevenue, ABDefaultLedger.DEFAULT_SALES_DEFAULT });
            ledger("32", "Discount Received", AbCashBankType.None, new[] { ABDefaultLedger.PurchaseScheme });
            ledger("32", "Interest Received", AbCashBankType.None, new[] { ABDefaultLedger.Interest });
            return lst;
        }
    }

    internal static partial class FABDataService
    {
        private static bool IsCountry(string country, params string[] names)
        {
            if (string.IsNullOrWhiteSpace(country)) return false;
            string c = new string(country.Where(char.IsLetter).ToArray()).ToUpperInvariant();
            return names.Contains(c);
        }

        /// <summary>Nepal (by ISO code or name): Bikram Sambat dates, the Nepal fiscal year and VAT.</summary>
        internal static bool IsNepalCase(string country)
        {
            return IsCountry(country, "NP", "NPL", "NEPAL");
        }

        /// <summary>Ghana (by ISO code or name): its levies and Social Security rates.</summary>
        internal static bool IsGhanaCase(string country)
        {
            return IsCountry(country, "GH", "GHA", "GHANA");
        }

        /// <summary>Nigeria (by ISO code or name): flat-rate tax codes.</summary>
        internal static bool IsNigeriaCase(string country)
        {
            return IsCountry(country, "NG", "NGA", "NIGERIA");
        }
    }
}
