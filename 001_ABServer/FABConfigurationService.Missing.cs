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
        /// digits: the four heads 10000000 assets, 20000000 liabilities, 30000000 expenses and
        /// 40000000 income (the reports and the group lists test these), groups under them by the
        /// digits of their prefix (11 fixed assets, 12 investments, 13 current assets, 31 direct
        /// expenses, 41 direct income, ...) and ledgers numbered within their group. A ledger carries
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

            group("1", "Assets", null, AbLedgerNature.CurrentAsset);
            group("11", "Fixed Assets", "1", AbLedgerNature.FIXED_ASSET);
            group("12", "Investments", "1", AbLedgerNature.INVESTMENT);
            group("13", "Current Assets", "1", AbLedgerNature.CurrentAsset);
            group("1301", "Sundry Debtors", "13", AbLedgerNature.SundryDebtors);
            group("1302", "Cash-in-Hand", "13", AbLedgerNature.CASH);
            group("1303", "Bank Accounts", "13", AbLedgerNature.BANK_ASSET);
            group("1304", "Stock-in-Hand", "13", AbLedgerNature.Stock);
            group("1305", "Loans and Advances (Asset)", "13", AbLedgerNature.CurrentAsset);
            group("1306", vat ? "VAT Receivable" : "Duties and Taxes (Input)", "13", AbLedgerNature.Duties);
            group("2", "Liabilities", null, AbLedgerNature.CurrentLiability);
            group("21", "Capital Account", "2", AbLedgerNature.LONGTERM_LIABILITY);
            group("22", "Loans (Liability)", "2", AbLedgerNature.LONGTERM_LIABILITY);
            group("23", "Current Liabilities", "2", AbLedgerNature.CurrentLiability);
            group("2301", "Sundry Creditors", "23", AbLedgerNature.SundryCreditors);
            group("2302", vat ? "VAT Payable" : "Duties and Taxes (Output)", "23", AbLedgerNature.Duties);
            group("2303", "Provisions", "23", AbLedgerNature.CurrentLiability);
            group("24", "Reserves and Surplus", "2", AbLedgerNature.LONGTERM_LIABILITY);
            group("3", "Expenses", null, AbLedgerNature.Expense);
            group("31", "Direct Expenses", "3", AbLedgerNature.DirectExpenses);
            group("32", "Indirect Expenses", "3", AbLedgerNature.IndirectExpenses);
            group("4", "Income", null, AbLedgerNature.NORMAL_INCOME);
            group("41", "Direct Income", "4", AbLedgerNature.DIRECT_INCOME);
            group("42", "Indirect Income", "4", AbLedgerNature.NORMAL_INCOME);

            ledger("11", "Furniture and Fixtures", AbCashBankType.None, none);
            ledger("11", "Computers", AbCashBankType.None, none);
            ledger("1301", "Cash Customer", AbCashBankType.None, new[] { ABDefaultLedger.DefaultCustomer, ABDefaultLedger.CustomerReceivableAmount, ABDefaultLedger.DEFAULT_SALES_DEBTORS });
            ledger("1302", "Cash", AbCashBankType.Cash, new[] { ABDefaultLedger.CashInHand, ABDefaultLedger.Cash });
            ledger("1304", "Opening Stock", AbCashBankType.None, new[] { ABDefaultLedger.OpeningStockAccount, ABDefaultLedger.Inventory });
            ledger("1305", "Advance to Suppliers", AbCashBankType.None, new[] { ABDefaultLedger.AdvanceAmount });
            if (vat)
            {
                ledger("1306", "Input VAT", AbCashBankType.None, new[] { ABDefaultLedger.TaxLedger });
                ledger("2302", "Output VAT", AbCashBankType.None, new[] { ABDefaultLedger.CGSTOutputTaxLedger });
                ledger("2302", "VAT Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.CGSTReverseChargeLedger });
            }
            else
            {
                // The finance setup column each default fills is the one FABConfigurationService.CreateCOA
                // gives it: TaxLedger the central GST input, IGSTInputTaxLedger the state GST input,
                // SGSTInputTaxLedger the IGST input.
                ledger("1306", "CGST Input", AbCashBankType.None, new[] { ABDefaultLedger.TaxLedger, ABDefaultLedger.CGST_PURCHASE });
                ledger("1306", "SGST Input", AbCashBankType.None, new[] { ABDefaultLedger.IGSTInputTaxLedger, ABDefaultLedger.SGST_PURCHASE });
                ledger("1306", "IGST Input", AbCashBankType.None, new[] { ABDefaultLedger.SGSTInputTaxLedger, ABDefaultLedger.IGST_PURCHASE });
                ledger("2302", "CGST Output", AbCashBankType.None, new[] { ABDefaultLedger.CGSTOutputTaxLedger, ABDefaultLedger.CGST_SALES });
                ledger("2302", "SGST Output", AbCashBankType.None, new[] { ABDefaultLedger.SGSTOutputTaxLedger, ABDefaultLedger.SGST_SALES });
                ledger("2302", "IGST Output", AbCashBankType.None, new[] { ABDefaultLedger.IGSTOutputTaxLedger, ABDefaultLedger.IGST_SALES });
                ledger("2302", "CGST Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.CGSTReverseChargeLedger });
                ledger("2302", "SGST Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.SGSTReverseChargeLedger });
                ledger("2302", "IGST Reverse Charge", AbCashBankType.None, new[] { ABDefaultLedger.IGSTReverseChargeLedger });
                ledger("2302", "TDS Payable", AbCashBankType.None, none);
            }
            ledger("21", coa_template == AbCOATemplate.PARTNERSHIP ? "Partners' Capital" : (coa_template == AbCOATemplate.PROPRIETARY ? "Proprietor's Capital" : "Share Capital"),
                AbCashBankType.None, new[] { ABDefaultLedger.Capital });
            ledger("2301", "Sundry Creditors", AbCashBankType.None, new[] { ABDefaultLedger.SupplierPayableAmount, ABDefaultLedger.DEFAULT_PURCHASE_CREDITORS });
            // The employee's side of the salary posting (FABHRPayroll.SalaryPost) for salaried and wage employees.
            ledger("2303", "Salary Payable", AbCashBankType.None, new[] { ABDefaultLedger.mst_gl_payroll_liability, ABDefaultLedger.Salary, ABDefaultLedger.Wages });
            ledger("24", "Profit and Loss Account", AbCashBankType.None, new[] { ABDefaultLedger.NetProfitLoss });
            ledger("24", "Difference in Opening Balance", AbCashBankType.None, new[] { ABDefaultLedger.DIFFERENCE_IN_OPENING_BALANCE_ACCOUNT });
            ledger("31", "Purchase", AbCashBankType.None, new[] { ABDefaultLedger.PurchaseAccount, ABDefaultLedger.PurchaseExpense, ABDefaultLedger.DEFAULT_PURCHASE_DEFAULT });
            ledger("31", "Freight Inward", AbCashBankType.None, new[] { ABDefaultLedger.FREIGHT });
            ledger("31", "Wages", AbCashBankType.None, new[] { ABDefaultLedger.WagesAccount });
            ledger("32", "Salary", AbCashBankType.None, new[] { ABDefaultLedger.SalaryAccount });
            ledger("32", "Rent", AbCashBankType.None, none);
            ledger("32", "Bank Charges", AbCashBankType.None, new[] { ABDefaultLedger.BankCharges });
            ledger("32", "Discount Allowed", AbCashBankType.None, new[] { ABDefaultLedger.SaleScheme });
            ledger("32", "Round Off", AbCashBankType.None, new[] { ABDefaultLedger.RoundOff });
            ledger("32", "Exchange Difference", AbCashBankType.None, new[] { ABDefaultLedger.EXCHANGE_DIFFERENCE });
            // Closing a period moves the period's result here (summary) and the income and expense ledgers out against it (detail).
            ledger("32", "Closing Summary", AbCashBankType.None, new[] { ABDefaultLedger.Ledger_Closing_Summary });
            ledger("41", "Sales", AbCashBankType.None, new[] { ABDefaultLedger.SalesAccount, ABDefaultLedger.SalesOrRevenue, ABDefaultLedger.DEFAULT_SALES_DEFAULT });
            ledger("42", "Discount Received", AbCashBankType.None, new[] { ABDefaultLedger.PurchaseScheme });
            ledger("42", "Interest Received", AbCashBankType.None, new[] { ABDefaultLedger.Interest });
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
