/*
 * GetObjectList builds the menu list a company sees. It starts from the modules of the product
 * (ProductModules); offline, that set is narrowed to the modules of the product the licence maps
 * to (LicenseProduct). It then walks every AbMenuMaster value and keeps a menu only if its module
 * is in the set and the words of its names pass the country, setup, staff and widget filters.
 * Last, it appends the saved custom reports and writes their names into menu_caption.
 */
using System.Collections.Generic;
using System.Linq;

namespace ABGeneral
{
    public static partial class ABConvertBusiness
    {
        /// <summary>
        /// The menus a company gets: every menu of the modules its product has, less those that do
        /// not apply to its country (India's GST and TDS menus, Nepal's), to its setups (branches,
        /// currencies), to the user (widgets) or only to the system's own staff, plus the company's
        /// saved custom reports, whose names are put in menu_caption.
        /// </summary>
        public static List<AbMenuMaster> GetObjectList(ABSubscriptionProductType product_type, AbICompanyGeneralSetup general_setup, AbIInventorySetup inventory_setup,
            AbIFinanceSetup finance_setup, AbIHRPayrollOthers hr_setup, bool is_middle_east, bool is_nepal, bool is_ghana, bool is_nigeria,
            ABLicenseMode license_mode, AbIUserPermission user_permission, AbUserDataRightBasedOn right_based_on, List<ABCustomReportInfo> custom_reports,
            Dictionary<AbMenuMaster, string> menu_caption, string enterprise_id, string country, bool is_super_admin)
        {
            HashSet<AbModules> modules = ProductModules(product_type);
            // An offline installation is limited further by its licence.
            if (offlineparameters.offlinemode)
            {
                // Unknown licence modes map to OffLine, whose words (off, line) match no narrower
                // product, so every module is kept. A POS licence cuts a full product down to the
                // POS set.
                modules.IntersectWith(ProductModules(LicenseProduct(license_mode)));
            }
            // An empty or blank country counts as India unless another country flag is set.
            bool india = !is_middle_east && !is_nepal && !is_ghana && !is_nigeria && (string.IsNullOrWhiteSpace(country) || country.Trim().ToUpperInvariant() == "IN" || country.Trim().ToUpperInvariant() == "INDIA");

            List<AbMenuMaster> list = new List<AbMenuMaster>();
            // GetValues yields each alias of a value, so seen keeps one menu per number. The
            // custom report loop shares it, so a slot is listed only once.
            HashSet<int> seen = new HashSet<int>();
            foreach (AbMenuMaster menu in System.Enum.GetValues(typeof(AbMenuMaster)))
            {
                int v = (int)menu;
                // Custom report slots are skipped here; they are listed only when a saved report
                // uses them.
                if (v == 0 || IsCustomReport(menu) || !seen.Add(v)) continue;
                if (!modules.Contains(ToModuleType(menu))) continue;

                HashSet<string> w = WordsOf(menu);
                bool indian = Has(w, "gst", "gstr", "gstr1", "gstr2", "gstr3b", "gstr4", "gstr9", "tds", "tcs", "einvoice", "eway", "hsn", "itc", "taxpro", "abgst", "cdn", "dbn", "epf", "ecr");
                if (indian && !india) continue;
                if (Has(w, "nepal", "nepali", "cbms") && !is_nepal) continue;
                // VAT menus are the reverse case: they are hidden only in India.
                if (Has(w, "vat") && india) continue;
                // A null setup hides nothing; the menu is removed only when the setup says the
                // feature is off.
                if (Has(w, "interbranch", "inter") && general_setup != null && !general_setup.is_multi_location) continue;
                // Both word groups must match, so "ExchangeRate" is hidden without multi-currency
                // but a lone "Conversion" menu is not.
                if (Has(w, "exchange", "conversion") && Has(w, "rate", "currency") && general_setup != null && !general_setup.is_multi_currency) continue;
                if (w.Any(x => x.StartsWith("#crmrpt")) && !is_super_admin) continue;

                AbMenuWorkFlowType kind = ToWorkFlowType(v);
                // Widgets are menus numbered 4001..4600. Super admins keep them even when widgets
                // are disallowed.
                if (kind == AbMenuWorkFlowType.Widget && user_permission != null && user_permission.disallow_widget && !is_super_admin) continue;
                list.Add(menu);
            }

            if (custom_reports != null)
            {
                foreach (ABCustomReportInfo report in custom_reports)
                {
                    if (report == null || !IsCustomReport(report.report_type)) continue;
                    if (seen.Add((int)report.report_type)) list.Add(report.report_type);
                    // The caption is written even when the slot was already listed, so a later
                    // report of the same slot replaces its name.
                    if (menu_caption != null && !string.IsNullOrWhiteSpace(report.name)) menu_caption[report.report_type] = report.name;
                }
            }
            return list;
        }

        // The modules of a product: HR products have payroll only, CA products accounts and tax,
        // POS products the shop's modules; the others all of them.
        private static HashSet<AbModules> ProductModules(ABSubscriptionProductType product_type)
        {
            HashSet<AbModules> basic = new HashSet<AbModules> { AbModules.CommonMaster, AbModules.Core };
            HashSet<string> w = WordsOf(product_type);
            // An "addon" HR product falls through to the later checks.
            if (Has(w, "hr") && !Has(w, "addon"))
            {
                basic.UnionWith(new[] { AbModules.PAYROLL, AbModules.MobileESS });
                return basic;
            }
            if (Has(w, "ca"))
            {
                basic.UnionWith(new[] { AbModules.Finance, AbModules.Taxation, AbModules.Sales, AbModules.PURCHASE });
                return basic;
            }
            if (product_type == ABSubscriptionProductType.ABPOS || product_type == ABSubscriptionProductType.ABCVSSPOS)
            {
                basic.UnionWith(new[] { AbModules.POS, AbModules.Sales, AbModules.PURCHASE, AbModules.Inventory, AbModules.Finance, AbModules.Taxation, AbModules.CRM });
                return basic;
            }
            // Each call returns a new set, so the caller's IntersectWith changes no shared state.
            return new HashSet<AbModules>(System.Enum.GetValues(typeof(AbModules)).Cast<AbModules>());
        }

        private static ABSubscriptionProductType LicenseProduct(ABLicenseMode license_mode)
        {
            switch (license_mode)
            {
                case ABLicenseMode.POS: return ABSubscriptionProductType.ABPOS;
                case ABLicenseMode.CVSSPOS: return ABSubscriptionProductType.ABCVSSPOS;
                case ABLicenseMode.CVSS: return ABSubscriptionProductType.ABCVSS;
                case ABLicenseMode.Executive: return ABSubscriptionProductType.ABExecutive;
                case ABLicenseMode.Boss: return ABSubscriptionProductType.ABBoss;
                default: return ABSubscriptionProductType.OffLine;
            }
        }
    }
}
