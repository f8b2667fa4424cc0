// The class is also written AbConvertBusiness.
global using AbConvertBusiness = ABGeneral.ABConvertBusiness;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;

namespace ABGeneral
{
    /// <summary>
    /// Business facts of menus and documents (AbMenuMaster): their kind, module, side (sales or
    /// purchase), stock direction, group, report kind, and the menus a company gets.
    ///
    /// The kind follows the numbering of AbMenuMaster (see the enum and ToWorkFlowType): 1..1000
    /// documents and transactions, 2001..3000 masters, 3001..4000 reports with the 20 custom
    /// report slots from CustomReport, 4001..5300 dashboards, widgets and pages.
    /// Finer facts come from the words of a menu's names (all its aliases): "PurchaseOrder" and
    /// "PURCHASE_ORDER" both read as the words purchase, order.
    /// </summary>
    public static partial class ABConvertBusiness
    {
        public const int CustomReportSlots = 20;

        #region Words of enum names

        private static readonly Dictionary<Type, Dictionary<long, HashSet<string>>> wordCache = new Dictionary<Type, Dictionary<long, HashSet<string>>>();
        private static readonly Dictionary<Type, Dictionary<long, string>> primaryName = new Dictionary<Type, Dictionary<long, string>>();

        // Words of one name: split at underscores, at lower-to-upper changes and before the last
        // capital of a run of capitals ("POSInvoice" gives pos, invoice), and between letters and digits.
        internal static IEnumerable<string> Words(string name)
        {
            foreach (string part in name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (Match m in Regex.Matches(part, "[A-Z]+(?![a-z])|[A-Z]?[a-z]+|[0-9]+"))
                {
                    yield return m.Value.ToLowerInvariant();
                }
            }
        }

        private static void Index(Type enumType)
        {
            lock (wordCache)
            {
                if (wordCache.ContainsKey(enumType)) return;
                Dictionary<long, HashSet<string>> words = new Dictionary<long, HashSet<string>>();
                Dictionary<long, string> primary = new Dictionary<long, string>();
                // Fields come in declaration order, so the first name of a value is its main name.
                foreach (FieldInfo f in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    long v = Convert.ToInt64(f.GetRawConstantValue());
                    if (!words.ContainsKey(v)) { words[v] = new HashSet<string>(); primary[v] = f.Name; }
                    foreach (string w in Words(f.Name)) words[v].Add(w);
                    words[v].Add("#" + Normalize(f.Name));
                }
                wordCache[enumType] = words;
                primaryName[enumType] = primary;
            }
        }

        private static string Normalize(string name)
        {
            return name.Replace("_", "").ToLowerInvariant();
        }

        /// <summary>The words of all names of an enum value.</summary>
        internal static HashSet<string> WordsOf(Enum value)
        {
            Type t = value.GetType();
            Index(t);
            HashSet<string> w;
            return wordCache[t].TryGetValue(Convert.ToInt64(value), out w) ? w : new HashSet<string>();
        }

        /// <summary>The first declared name of an enum value (its number when it has none).</summary>
        internal static string PrimaryName(Enum value)
        {
            Type t = value.GetType();
            Index(t);
            string n;
            return primaryName[t].TryGetValue(Convert.ToInt64(value), out n) ? n : Convert.ToInt64(value).ToString();
        }

        private static bool Has(HashSet<string> words, params string[] any)
        {
            foreach (string a in any) if (words.Contains(a)) return true;
            return false;
        }

        // True when one of the value's names, without underscores and in lower case, is one of these.
        private static bool Named(HashSet<string> words, params string[] any)
        {
            foreach (string a in any) if (words.Contains("#" + a)) return true;
            return false;
        }

        #endregion

        #region Kind of menu

        public static bool IsCustomReport(AbMenuMaster report_type)
        {
            int v = (int)report_type;
            return v >= (int)AbMenuMaster.CustomReport && v < (int)AbMenuMaster.CustomReport + CustomReportSlots;
        }

        /// <summary>
        /// The kind of a menu by its number, in AbMenuMaster's ranges (the ranges of the menu rights
        /// in FABConfigurationService.PrintAndNumbering.cs): 1..1000 and 5401..5410 documents
        /// (transactions), 1001..2000 processes, 2001..3000 masters, 3001..4000 reports (the custom
        /// report slots among them), 4001..4600 dashboards and widgets, 4601..5300 pages. A number
        /// outside them (a print-only menu of ABPrintMenuMaster) is known by its names.
        /// </summary>
        public static AbMenuWorkFlowType ToWorkFlowType(this int menu_id)
        {
            if ((menu_id >= 1 && menu_id <= 1000) || (menu_id >= 5401 && menu_id <= 5410)) return AbMenuWorkFlowType.Transaction;
            if (menu_id >= 1001 && menu_id <= 2000) return AbMenuWorkFlowType.Prosess;
            if (menu_id >= 2001 && menu_id <= 3000) return AbMenuWorkFlowType.Master;
            if (menu_id >= 3001 && menu_id <= 4000) return AbMenuWorkFlowType.Report;
            if (menu_id >= 4001 && menu_id <= 4600) return AbMenuWorkFlowType.Widget;
            if (menu_id >= 4601 && menu_id <= 5300) return AbMenuWorkFlowType.Page;
            HashSet<string> w = WordsOf((ABPrintMenuMaster)menu_id);
            if (Has(w, "master")) return AbMenuWorkFlowType.Master;
            if (Has(w, "report", "register", "statement", "list", "analysis")) return AbMenuWorkFlowType.Report;
            return menu_id > 0 ? AbMenuWorkFlowType.Transaction : AbMenuWorkFlowType.Report;
        }

        /// <summary>The module a menu belongs to (its group in menus and rights).</summary>
        public static AbModules ToModuleType(this AbMenuMaster menu)
        {
            if (IsCustomReport(menu)) return AbModules.Core;
            HashSet<string> w = WordsOf(menu);
            if (Has(w, "ess")) return AbModules.MobileESS;
            if (Has(w, "crm", "abcrm", "lead", "prospect", "appointment", "ticket", "complaint", "campaign", "webinar", "waba")) return AbModules.CRM;
            if (Has(w, "employee", "employees", "payroll", "salary", "attendance", "attendence", "leave", "shift", "hr", "hremployeecategory", "hremployeedepartment", "hremployeedesignation",
                    "timesheet", "slip", "epf", "ecr", "holidays", "department", "departments", "designation", "designations", "skillset", "tour", "late", "early", "overtime")) return AbModules.PAYROLL;
            if (Has(w, "asset", "assets", "depreciation", "fa", "revaluation")) return AbModules.AssetManagement;
            if (Has(w, "production", "bom", "jobwork", "job", "jobcard", "jobber", "floor", "cashew", "abpop", "pop", "boiling", "peeling", "cutting",
                    "grading", "assembly", "dismantling", "conversion", "work", "workorder", "produce")) return AbModules.Production;
            // The eMenu documents (the shop's POS order and invoice) read as the words e, menu, so they are known by their names.
            if (Has(w, "pos", "tender", "counter", "kitchen", "cashier", "cvss", "retail", "emenu", "loyalty", "coupon", "promotion") || Named(w, "emenumoborder", "emenumobinvoice")) return AbModules.POS;
            // The sales and purchase invoices are also named tax invoices (Invoice_Tax): they are of their side's module.
            if (Named(w, "salesinvoice")) return AbModules.Sales;
            if (Named(w, "purchaseinvoice")) return AbModules.PURCHASE;
            if (Has(w, "gst", "gstr", "gstr1", "gstr2", "gstr3b", "gstr4", "gstr9", "tds", "tcs", "vat", "tax", "hsn", "itc", "einvoice", "eway", "taxpro", "abgst", "cdn", "dbn", "b2b", "b2c")) return AbModules.Taxation;
            if (Has(w, "purchase", "pur", "vendor", "supplier", "grn", "procurement", "requisition", "creditors", "payable", "import")) return AbModules.PURCHASE;
            if (Has(w, "sales", "sale", "customer", "invoice", "estimate", "quotation", "order", "dispatch", "delivery", "challan", "proforma",
                    "debtors", "receivable", "booking", "marketplace", "agent", "salesman", "territory", "export")) return AbModules.Sales;
            if (Has(w, "stock", "item", "inventory", "material", "materials", "barcode", "warehouse", "warehouses", "godown", "transfer", "physical", "unit",
                    "brand", "batch", "serial", "pick", "pack", "packing", "specification", "uom", "bulk")) return AbModules.Inventory;
            if (Has(w, "ledger", "journal", "voucher", "payment", "receipt", "cash", "bank", "cheque", "pdc", "balance", "profit", "loss", "trial",
                    "outstanding", "ageing", "budget", "cost", "account", "accounts", "acc", "expense", "expenses", "income", "bill", "bills", "day", "fund",
                    "interest", "loan", "reconciliation", "debit", "credit", "coa", "chart", "investment", "currency", "accounting", "finance", "closing")) return AbModules.Finance;
            if (Has(w, "city", "state", "country", "company", "user", "users", "branch", "location", "region", "port", "transporter", "timezone",
                    "category", "group", "groups", "master", "mst", "code", "template", "printer", "tag", "document", "doc")) return AbModules.CommonMaster;
            return AbModules.Core;
        }

        /// <summary>Whether a document is of the sales (customer) or the purchase (vendor) side.</summary>
        public static AbSalesPurchase GetSalesOrPurchase(this AbMenuMaster vtype)
        {
            HashSet<string> w = WordsOf(vtype);
            // The job worker's bill (95) is a vendor's bill for job charges, though its bare 'invoice' would read the sales side.
            if (Has(w, "purchase", "pur", "vendor", "supplier", "grn", "goods", "good", "creditors", "payable", "procurement") || vtype == AbMenuMaster.JobWorkInwardInvoice) return AbSalesPurchase.Purchase;
            // The debit note (17) is the sales menu's, to a customer (its mail templates, e-invoice), though its bare 'debit' would read the purchase side.
            if (Has(w, "sales", "sale", "customer", "debtors", "receivable", "pos", "retail", "cvss") || vtype == AbMenuMaster.DebitNote) return AbSalesPurchase.Sales;
            if (Has(w, "debit")) return AbSalesPurchase.Purchase;
            if (Has(w, "credit", "invoice", "order", "estimate", "quotation", "dispatch", "delivery", "challan", "booking", "proforma")) return AbSalesPurchase.Sales;
            return AbSalesPurchase.DonotKnow;
        }

        public static bool IsSupplierCase(AbMenuMaster vtype)
        {
            return GetSalesOrPurchase(vtype) == AbSalesPurchase.Purchase;
        }

        public static bool IsCustomerCase(this AbMenuMaster vtype)
        {
            return GetSalesOrPurchase(vtype) == AbSalesPurchase.Sales;
        }

        /// <summary>The kind of parent document of a linkage (what the pending lines are read from).</summary>
        public static AbMenuGroup GetMenuGroup(AbMenuMaster parent_vtype)
        {
            HashSet<string> w = WordsOf(parent_vtype);
            if (Has(w, "job", "jobwork", "jobber", "jobcard")) return AbMenuGroup.JobWork;
            if (Has(w, "production", "produce", "bom")) return AbMenuGroup.Produce;
            if (Has(w, "estimate", "quotation", "proforma")) return AbMenuGroup.Estimate;
            if (Has(w, "order", "requisition", "do", "booking")) return AbMenuGroup.Order;
            if (Has(w, "delivery", "dispatch", "challan", "grn", "goods", "receipt", "issue", "gate", "pass")) return AbMenuGroup.Delivery;
            return AbMenuGroup.Invoice;
        }

        /// <summary>
        /// Whether a document only moves goods: received or sent (a challan, a GRN), sent back to the supplier (a goods
        /// return note), to or from a job worker (a jobber challan, its return, a job order's or job work's issue or receipt, a
        /// customer's material received for job work and issued back after it, material received back after job work) or
        /// adjusted (a stock adjustment). It posts no ledger and opens no bill: the bill or return made from it does.
        /// </summary>
        public static bool MovesGoodsOnly(AbMenuMaster vtype)
        {
            return GetMenuGroup(vtype) == AbMenuGroup.Delivery || vtype == AbMenuMaster.GOOD_RETURN_NOTES || vtype == AbMenuMaster.JOBBER_CHALLAN ||
                vtype == AbMenuMaster.JOBBER_CHALLAN_RETURN || vtype == AbMenuMaster.STOCK_ADJUSTMENT || vtype == AbMenuMaster.JOB_ORDER_ISSUE ||
                vtype == AbMenuMaster.JOB_ORDER_RECEIPT || vtype == AbMenuMaster.JobWorkChallanIssue || vtype == AbMenuMaster.JobWorkChallanReceipt ||
                vtype == AbMenuMaster.AbJobWorkIssue || vtype == AbMenuMaster.JOBWORK_RECEIVE || vtype == AbMenuMaster.JobworkReceipt ||
                vtype == AbMenuMaster.ReceivedForJobWork || vtype == AbMenuMaster.MaterialIssueAfterJobWork || vtype == AbMenuMaster.MaterialReceivedAfterJobWork;
        }

        /// <summary>Pivot reports are shown in a pivot grid, the others in a detail grid.</summary>
        public static ReportViewType GetReportControlType(AbMenuMaster report_type)
        {
            return Has(WordsOf(report_type), "pivot") ? ReportViewType.Pivot : ReportViewType.Detail;
        }

        /// <summary>
        /// Whether a report is the consolidated (group of companies) form of a report: its name is
        /// "Group" and the report's own name ("Rpt_GroupTrialBalance" for TRIAL_BALANCE).
        /// </summary>
        public static bool IsGroupReport(AbMenuMaster report_type)
        {
            if ((int)report_type < 3000) return false;
            foreach (string w in WordsOf(report_type))
            {
                if (w.StartsWith("#") && (w.StartsWith("#rptgroup") || w.StartsWith("#group"))) return true;
            }
            return false;
        }

        /// <summary>Whether report_type is the report base_report or its consolidated (group) form.</summary>
        public static bool IsGroupReport(AbMenuMaster report_type, AbMenuMaster base_report)
        {
            if (report_type == base_report) return true;
            HashSet<string> bases = new HashSet<string>(WordsOf(base_report).Where(w => w.StartsWith("#")).Select(w => StripReportPrefix(w.Substring(1))));
            foreach (string w in WordsOf(report_type).Where(x => x.StartsWith("#")))
            {
                string name = StripReportPrefix(w.Substring(1));
                if (name.StartsWith("group") && bases.Contains(name.Substring(5))) return true;
            }
            return false;
        }

        private static string StripReportPrefix(string name)
        {
            foreach (string p in new[] { "rpt", "report", "menu" })
            {
                if (name.StartsWith(p) && name.Length > p.Length) return name.Substring(p.Length);
            }
            return name;
        }

        public static bool IsBalanceSheetReport(AbMenuMaster report_type)
        {
            HashSet<string> w = WordsOf(report_type);
            return (Has(w, "balance") && Has(w, "sheet")) || w.Any(x => x.StartsWith("#") && x.Contains("balancesheet"));
        }

        #endregion

        #region Documents

        public static bool IsCashewCase(AbMenuMaster vtype)
        {
            HashSet<string> w = WordsOf(vtype);
            return Has(w, "cashew") || (Has(w, "abpop") && Has(w, "production"));
        }

        /// <summary>Documents that carry bundles of items (their print reads the bundle detail).</summary>
        public static bool IsBundleCase(AbMenuMaster vtype)
        {
            return Has(WordsOf(vtype), "bundle", "bundles");
        }

        /// <summary>Simple masters kept in mst_common (stages, sources, statuses, reasons, industries, route maps, miscellaneous lists).</summary>
        public static bool IsCommonMasterCase(AbMenuMaster master_type)
        {
            HashSet<string> w = WordsOf(master_type);
            if (Has(w, "status", "reason", "industry", "misc", "miscellaneous")) return true;
            if (Has(w, "lead") && Has(w, "stage", "source")) return true;
            if (Has(w, "ticket") && Has(w, "category")) return true;
            if ((Has(w, "root") || Has(w, "route")) && Has(w, "map")) return true;
            return Has(w, "other") && Has(w, "master");
        }

        /// <summary>Documents that record GST TDS (tax deducted at source under GST) on their taxable value.</summary>
        public static bool IsGSTTDSVoucher(AbMenuMaster master_type)
        {
            HashSet<string> w = WordsOf(master_type);
            return Has(w, "tds", "tcs") && (ToWorkFlowType((int)master_type) == AbMenuWorkFlowType.Transaction || Has(w, "gst"));
        }

        /// <summary>Masters whose approval status is kept on the master's own row (not a document's).</summary>
        public static bool MasterApprovalConfigApplicable(AbMenuMaster vtype)
        {
            return ToWorkFlowType((int)vtype) == AbMenuWorkFlowType.Master;
        }

        /// <summary>The file name of the Excel import/export format of a menu ("SalesInvoice.xlsx", "SalesInvoice_Tally.xlsx").</summary>
        public static string GetExcelFileName(AbMenuMaster master_type, string format)
        {
            if (master_type == AbMenuMaster.None) return string.Empty;
            string name = PrimaryName(master_type);
            string f = Regex.Replace(format ?? string.Empty, @"[^A-Za-z0-9_\-]", "");
            return name + (f.Length > 0 ? "_" + f : "") + ".xlsx";
        }

        /// <summary>The file name of the Excel export format of a kind of voucher ("Invoice_Export.xlsx").</summary>
        public static string GetExcelFileName(AbExportVoucherType vtype, string format)
        {
            string f = Regex.Replace(format ?? string.Empty, @"[^A-Za-z0-9_\-]", "");
            return PrimaryName(vtype) + "_Export" + (f.Length > 0 ? "_" + f : "") + ".xlsx";
        }

        /// <summary>The display name of a menu, made from its name: "SalesInvoice" gives "Sales Invoice".</summary>
        public static ABMenuOjectInfo ToMenuString(this AbMenuMaster menu)
        {
            ABMenuOjectInfo info = new ABMenuOjectInfo();
            if (IsCustomReport(menu))
            {
                info.full_name = "Custom Report " + ((int)menu - (int)AbMenuMaster.CustomReport + 1);
                return info;
            }
            string name = PrimaryName(menu);
            foreach (string prefix in new[] { "MENU_MST_", "Form", "Menu", "Rpt_", "RPT_", "mst_", "Ab", "AB", "zz" })
            {
                if (name.StartsWith(prefix) && name.Length > prefix.Length && (char.IsUpper(name[prefix.Length]) || prefix.EndsWith("_")))
                {
                    name = name.Substring(prefix.Length);
                    break;
                }
            }
            List<string> words = new List<string>();
            foreach (string part in name.Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries))
            {
                foreach (Match m in Regex.Matches(part, "[A-Z]+(?![a-z])|[A-Z]?[a-z]+|[0-9]+"))
                {
                    string word = m.Value;
                    // Words in capitals are written as words, short ones (GST, POS) as they are.
                    if (word.Length > 3 && word.ToUpperInvariant() == word) word = word.Substring(0, 1) + word.Substring(1).ToLowerInvariant();
                    else if (word.ToLowerInvariant() == word) word = char.ToUpperInvariant(word[0]) + word.Substring(1);
                    words.Add(word);
                }
            }
            info.full_name = string.Join(" ", words);
            return info;
        }

        /// <summary>The menu (party, document or master type) a list of masters reads: the menu of the same name.</summary>
        public static AbMenuMaster ToMenuMaster(AbMasterListType master_list_type)
        {
            HashSet<string> w = WordsOf(master_list_type);
            if (w.Any(x => x.StartsWith("#actype")))
            {
                if (Has(w, "purchase", "vendor")) return AbMenuMaster.Vendor;
                return AbMenuMaster.Customer;
            }
            if (Named(w, "customer", "salesparty", "salespartyall", "mstcustomer", "customerwithoutsubparty")) return AbMenuMaster.Customer;
            if (Named(w, "vendor", "purchaseparty", "purchasepartyall", "mstsupplier", "vendorwithoutsubparty")) return AbMenuMaster.Vendor;
            if (Named(w, "purchaseorderinvoice")) return AbMenuMaster.PurchaseInvoice;
            if (Named(w, "purchaseorderreturn")) return AbMenuMaster.PurchaseReturn;
            if (Named(w, "salesdispatch")) return AbMenuMaster.DISPATCH;
            // Lists whose rows are saved under a menu of another name: prospects move through the
            // lead stages (one stage list, FABDataService.ShortList.cs); target templates are saved under
            // the sales target and scheme template menus (ABDataService.TargetTemplates.cs); the dispatch-from
            // addresses under the menu GetTableName gives mst_dispatch_from; import lookups name
            // the sales person, storage location, tax code and either party; the item groups with
            // their images and the parent groups are the item group menu's.
            if (Named(w, "prospectstage")) return AbMenuMaster.LEAD_STAGE;
            if (Named(w, "targettemplatesales")) return AbMenuMaster.USalesTargetTemplateEntry;
            if (Named(w, "targettemplatepurchase")) return AbMenuMaster.USchemeTemplateEntry;
            if (Named(w, "dispatchrunas", "dispatchrunasparty", "dispatchrunasoijobcard")) return AbMenuMaster.mst_license_master;
            if (Named(w, "inventorycategory")) return AbMenuMaster.ITEM_CATEGORY;
            if (Named(w, "mstsalesperson")) return AbMenuMaster.SALESMAN;
            if (Named(w, "mststoragelocation")) return AbMenuMaster.WAREHOUSE;
            if (Named(w, "gsttaxcode")) return AbMenuMaster.mst_tax_code;
            if (Named(w, "vendorcustomer")) return AbMenuMaster.Customer;
            if (Named(w, "itemgroupwithimage", "itemgroupparent")) return AbMenuMaster.ItemGroup;
            // Registration seeds document categories under one menu per kind (FABConfigurationService.DefaultRecords.cs):
            // the sales list reads the sales kind; the list of all document categories reads every kind.
            if (Named(w, "salescategory")) return AbMenuMaster.SaleCategory;
            if (Named(w, "documentcategory")) return AbMenuMaster.None;

            // A menu with one of the list's names, as it is or without a leading "mst".
            Index(typeof(AbMenuMaster));
            HashSet<string> listNames = new HashSet<string>(w.Where(x => x.StartsWith("#")).Select(x => x.Substring(1)));
            foreach (string n in listNames.ToList())
            {
                if (n.StartsWith("mst")) listNames.Add(n.Substring(3));
                if (n.StartsWith("inventory")) listNames.Add(n.Substring(9));
            }
            foreach (KeyValuePair<long, HashSet<string>> kv in wordCache[typeof(AbMenuMaster)])
            {
                if (kv.Key == 0) continue;
                foreach (string x in kv.Value)
                {
                    if (x.StartsWith("#") && listNames.Contains(x.Substring(1))) return (AbMenuMaster)kv.Key;
                }
            }
            return AbMenuMaster.None;
        }

        /// <summary>The right a document action needs on a menu of its kind (a master's, a document's or a report's).</summary>
        public static ABRightTypeMaster ToRightType(AbMenuMaster master_type, ABMainRightTypeMaster main_right_type)
        {
            AbMenuWorkFlowType kind = ToWorkFlowType((int)master_type);
            if (main_right_type == ABMainRightTypeMaster.Documents_Display) return ABRightTypeMaster.MenuVisible;
            if (kind == AbMenuWorkFlowType.Master)
            {
                switch (main_right_type)
                {
                    case ABMainRightTypeMaster.Documents_New: return ABRightTypeMaster.MasterNew;
                    case ABMainRightTypeMaster.Documents_Edit:
                    case ABMainRightTypeMaster.Documents_Cancel: return ABRightTypeMaster.MasterModify;
                    case ABMainRightTypeMaster.Documents_Delete:
                    case ABMainRightTypeMaster.Documents_BulkDelete: return ABRightTypeMaster.MasterDelete;
                    case ABMainRightTypeMaster.Documents_Print: return ABRightTypeMaster.MasterPrint;
                    case ABMainRightTypeMaster.Documents_Export: return ABRightTypeMaster.MasterExport;
                    default: return ABRightTypeMaster.MenuVisible;
                }
            }
            if (kind == AbMenuWorkFlowType.Report || kind == AbMenuWorkFlowType.Widget || kind == AbMenuWorkFlowType.Page)
            {
                switch (main_right_type)
                {
                    case ABMainRightTypeMaster.Documents_Print: return ABRightTypeMaster.ReportPrint;
                    case ABMainRightTypeMaster.Documents_Export: return ABRightTypeMaster.ReportExport;
                    case ABMainRightTypeMaster.Documents_Schedule: return ABRightTypeMaster.ReportSchedule;
                    default: return ABRightTypeMaster.MenuVisible;
                }
            }
            switch (main_right_type)
            {
                case ABMainRightTypeMaster.Documents_New: return ABRightTypeMaster.TransactionNew;
                case ABMainRightTypeMaster.Documents_Edit:
                case ABMainRightTypeMaster.Documents_Cancel: return ABRightTypeMaster.TransactionModify;
                case ABMainRightTypeMaster.Documents_Delete: return ABRightTypeMaster.TransactionDelete;
                case ABMainRightTypeMaster.Documents_BulkDelete: return ABRightTypeMaster.TransactionBulkDelete;
                case ABMainRightTypeMaster.Documents_Print: return ABRightTypeMaster.TransactionPrint;
                case ABMainRightTypeMaster.Documents_Export: return ABRightTypeMaster.TransactionExport;
                case ABMainRightTypeMaster.Documents_Schedule: return ABRightTypeMaster.TransactionSchedule;
                default: return ABRightTypeMaster.MenuVisible;
            }
        }

        /// <summary>
        /// The document a linkage option closes and the parent it closes against; an option is
        /// named "&lt;Parent&gt;_&lt;Current&gt;" (or with "To" between) after the two menus.
        /// </summary>
        public static AbMenuMaster GetCurrentDocumentForLinkage(LinkageOption linkage_option)
        {
            AbMenuMaster parent, current;
            SplitLinkage(linkage_option, out parent, out current);
            return current;
        }

        public static AbMenuMaster GetParentDocumentForLinkage(LinkageOption linkage_option)
        {
            AbMenuMaster parent, current;
            SplitLinkage(linkage_option, out parent, out current);
            return parent;
        }

        private static void SplitLinkage(LinkageOption option, out AbMenuMaster parent, out AbMenuMaster current)
        {
            parent = AbMenuMaster.None;
            current = AbMenuMaster.None;
            string name = PrimaryName(option);
            string[] parts = Regex.Split(name, "_To_|_to_|To(?=[A-Z])|_");
            for (int cut = 1; cut < parts.Length; cut++)
            {
                AbMenuMaster p, c;
                if (Enum.TryParse(string.Join("_", parts.Take(cut)), true, out p) && Enum.TryParse(string.Join("_", parts.Skip(cut)), true, out c))
                {
                    parent = p;
                    current = c;
                    return;
                }
            }
        }

        #endregion

        #region Amounts and postings

        public static AbDebitCredit ReverseDebitCredit(AbDebitCredit debit_credit)
        {
            // C/Cr and D/Dr are other names of Credit and Debit.
            return debit_credit == AbDebitCredit.Credit ? AbDebitCredit.Debit : AbDebitCredit.Credit;
        }

        public static AbReceiptIssue ReverseReceiptIssue(AbReceiptIssue ri_tag)
        {
            return ri_tag == AbReceiptIssue.Receipt ? AbReceiptIssue.Issue : AbReceiptIssue.Receipt;
        }

        /// <summary>Items made from a raw material (any procurement but bought in) post the raw material instead.</summary>
        public static bool ProcurementForRM(ABItemProcurementType procurement)
        {
            return procurement != ABItemProcurementType.PROCURED;
        }

        /// <summary>Rounding of payroll amounts: to a whole number, up, down, or kept (to the paisa) as it is.</summary>
        public static double ToRoundOff(double value, AbRoundOffTypes roundoff)
        {
            HashSet<string> w = WordsOf(roundoff);
            if (Has(w, "up", "higher", "ceiling", "ceil")) return Math.Ceiling(value);
            if (Has(w, "down", "lower", "floor")) return Math.Floor(value);
            if (Has(w, "integer", "nearest", "round")) return Math.Round(value, 0, MidpointRounding.AwayFromZero);
            return Math.Round(value, 2, MidpointRounding.AwayFromZero);
        }

        /// <summary>Rounds half away from zero (2.5 gives 3), as amounts are rounded.</summary>
        public static double ToAbRound(double value, int digits)
        {
            return Math.Round(value, Math.Max(0, Math.Min(15, digits)), MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// An investment ledger: its code lies under the Investments head of the chart of accounts
        /// (codes 22xxxxxx, between fixed assets 21xxxxxx and current assets 23xxxxxx under assets 20000000).
        /// </summary>
        public static bool IsInvestment(string ledger_code)
        {
            string code = (ledger_code ?? string.Empty).Trim();
            return code.Length == 8 && code.All(char.IsDigit) && code.StartsWith("22");
        }

        /// <summary>
        /// The most days a user may enter documents before or after today (allow_backdate and
        /// allow_postdate are capped to it): one hundred years, which keeps the dates worked out
        /// from them valid.
        /// </summary>
        public static int BackPostDaysRights()
        {
            return 36500;
        }

        #endregion

        #region Country and product

        private static readonly string[] MiddleEast = { "AE", "ARE", "UAE", "SA", "SAU", "QA", "QAT", "KW", "KWT", "BH", "BHR", "OM", "OMN",
            "UNITEDARABEMIRATES", "SAUDIARABIA", "QATAR", "KUWAIT", "BAHRAIN", "OMAN" };

        /// <summary>Gulf (GCC) countries, by ISO code or name: VAT and their chart of accounts apply.</summary>
        public static bool IsMiddleEastCase(this string country)
        {
            if (string.IsNullOrWhiteSpace(country)) return false;
            string c = new string(country.Where(char.IsLetter).ToArray()).ToUpperInvariant();
            return MiddleEast.Contains(c);
        }

        public static bool IsOfflineProductType(ABSubscriptionProductType product_type)
        {
            return Has(WordsOf(product_type), "offline");
        }

        /// <summary>The numbers of the offline (desktop licence) product types, comma separated, for an SQL IN list.</summary>
        public static string GetOfflineProductType()
        {
            return string.Join(", ", Enum.GetValues(typeof(ABSubscriptionProductType)).Cast<ABSubscriptionProductType>()
                .Where(IsOfflineProductType).Select(p => ((int)p).ToString()).Distinct());
        }

        /// <summary>Digital signing of printed documents: set up for the company and done online (not by an offline licence).</summary>
        public static bool IsDigitalSignatureApplicable(ABSubscriptionProductType product_type, ABDigitalSignature digital_signature)
        {
            if (digital_signature == ABDigitalSignature.None || digital_signature == ABDigitalSignature.ABNone || digital_signature == ABDigitalSignature.No) return false;
            return !IsOfflineProductType(product_type);
        }

        // The enterprise whose companies hold the sample data new companies are filled from.
        private const string SampleEnterpriseId = "18901e78-f539-4a80-8b2c-36690c99246a";

        /// <summary>
        /// The sample company of a business type: the company of the sample enterprise whose code
        /// is the type's name; empty when there is none (then the default data is used).
        /// </summary>
        public static string GetSampleCompany(ABBusinessType business_type)
        {
            string error;
            DataSet ds = ABServer.FABDataService.GetMisc(null, "select id from ent_company where enterprise_id = '" + SampleEnterpriseId +
                "' and code = '" + business_type.ToString().Replace("'", "''") + "'", DatabaseType.Static, out error);
            if (!string.IsNullOrWhiteSpace(error) || ABConvert.IsEmptyDataSet(ds)) return string.Empty;
            return ABConvert.ToString(ds.Tables[0].Rows[0]["id"]);
        }

        #endregion
    }
}
