/*
 * Gives a set of serializable data classes their behaviour: constructors that fill fields,
 * validators that return an ABServiceRetObject, cleaning before save and a text diff for the
 * change log. Cleaning and diffing are done once, by reflection, in AbDataClassHelper. Each
 * SetDefaultValuesAndCleanData calls Clean first and then adjusts what Clean left. Several
 * validators read fields as Clean leaves them, so callers are expected to clean before validating:
 * AbDailyAttendence rejects a null time, and AbCurrencyConversionRate's cleaning upper-cases
 * currency codes without a null check. The CompareWith wrappers all hand both copies to the same
 * reflective diff.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;

namespace ABGeneral
{
    /// <summary>
    /// What the data classes share: cleaning their values before they are validated or saved, and
    /// listing what changed between two copies of a setup (for the change log).
    /// </summary>
    internal static class AbDataClassHelper
    {
        // Attribute and UDF lists are read by position ([0] .. [4]) once cleaned.
        internal const int PositionalListSize = 5;

        /// <summary>
        /// Text is trimmed and never null; missing lists and child objects of this library are
        /// made; attribute and UDF lists get their five positions; children are cleaned too.
        /// </summary>
        internal static void Clean(object obj)
        {
            // Recursion starts at depth 0; the bound checked in the private overload counts from
            // here.
            Clean(obj, 0);
        }

        private static void Clean(object obj, int depth)
        {
            // Depth 0 to 4 are cleaned; anything deeper is left as it is. The bound also ends the
            // walk for a class that holds a field of its own type, which would otherwise create
            // and clean a new child at every level without end. Null items reach here and are
            // skipped, not replaced.
            if (obj == null || depth > 4) return;
            // Only public instance fields are walked; properties and non-public fields are not
            // touched.
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                object value = f.GetValue(obj);
                if (t == typeof(string))
                {
                    // After this no string field down to the depth bound is null, so later code
                    // can compare it with "" or call methods on it.
                    f.SetValue(obj, value == null ? "" : ((string)value).Trim());
                }
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
                {
                    // List<T> implements the non-generic IList, so one code path serves every item
                    // type.
                    IList list = value as IList;
                    if (list == null)
                    {
                        // A missing list is created empty, of the field's exact list type.
                        list = (IList)Activator.CreateInstance(t);
                        f.SetValue(obj, list);
                    }
                    Type item_type = t.GetGenericArguments()[0];
                    // The match is by the end of the field name, so for example both "udf_list"
                    // and "item_attribute_list" are padded. Lists shorter than five get string
                    // items of "" or new objects of this namespace's classes. Longer lists keep
                    // all their items.
                    if (f.Name.EndsWith("udf_list") || f.Name.EndsWith("attribute_list"))
                    {
                        while (list.Count < PositionalListSize)
                            list.Add(item_type == typeof(string) ? "" : IsOwnClass(item_type) ? Activator.CreateInstance(item_type) : null);
                    }
                    if (item_type == typeof(string))
                    {
                        // Null entries in string lists become "", and the others are trimmed in
                        // place.
                        for (int i = 0; i < list.Count; i++) list[i] = list[i] == null ? "" : ((string)list[i]).Trim();
                    }
                    else if (IsOwnClass(item_type))
                    {
                        // Items of this namespace's classes are cleaned one level deeper.
                        foreach (object item in list) Clean(item, depth + 1);
                    }
                }
                else if (IsOwnClass(t))
                {
                    if (value == null)
                    {
                        // IsOwnClass has already checked that a public parameterless constructor
                        // exists, so CreateInstance can build the missing child here.
                        value = Activator.CreateInstance(t);
                        f.SetValue(obj, value);
                    }
                    Clean(value, depth + 1);
                }
            }
        }

        private static bool IsOwnClass(Type t)
        {
            // A class counts as the library's own when it is concrete, sits in the ABGeneral
            // namespace and has a public parameterless constructor. Nested types report their
            // enclosing namespace, so AbIInventorySetup.WeighScale qualifies: a null weigh_scale
            // is created during cleaning.
            return t.IsClass && t != typeof(string) && t.Namespace == typeof(AbDataClassHelper).Namespace
                && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null;
        }

        /// <summary>
        /// "field: old -> new" for each value that differs between the two copies (child objects
        /// and lists compared through their JSON), one per line; "" when nothing changed.
        /// </summary>
        internal static string CompareWith(object current, object previous)
        {
            // With no current copy the result is "", even when the previous copy had values.
            if (current == null) return "";
            StringBuilder sb = new StringBuilder();
            // The fields come from the current object's type. The typed wrappers below pass a
            // previous copy of the same class, so the same FieldInfo can read it.
            foreach (FieldInfo f in current.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string now = Text(f.GetValue(current));
                // With no previous copy every field with a non-empty text is listed, as "name:  ->
                // value".
                string before = previous == null ? "" : Text(f.GetValue(previous));
                // The texts are compared ordinally. A null string and "" both render as "", so
                // they are not counted as a change. Example: rate_of_tax 5 before and 12 now gives
                // the line "rate_of_tax: 5 -> 12".
                if (now != before)
                    sb.Append(f.Name).Append(": ").Append(before).Append(" -> ").Append(now).Append(Environment.NewLine);
            }
            // TrimEnd drops the newline after the last entry, so a single change gives a single
            // line with no line break.
            return sb.ToString().TrimEnd();
        }

        private static string Text(object value)
        {
            if (value == null) return "";
            // Simple values are written with the invariant culture, so 1.5 is "1.5" whatever the
            // server's locale. Enums are written by their name.
            if (value is string || value is Enum || value.GetType().IsPrimitive || value is DateTime || value is decimal)
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            // Byte arrays are rendered as Base64 so that differences in their content show, not
            // just the array type.
            if (value is byte[]) return Convert.ToBase64String((byte[])value);
            // Lists and child objects are compared as whole JSON texts, so one changed inner value
            // lists the whole JSON before and after.
            return ABConvert.ClassToJson(value);
        }

        /// <summary>True when the comma-separated list holds the value (by its number or its name).</summary>
        internal static bool ListHolds(string list, Enum value)
        {
            // A blank list holds nothing.
            if (string.IsNullOrWhiteSpace(list)) return false;
            // The enum's underlying number as invariant text. It is matched exactly, so "01" does
            // not match 1.
            string number = Convert.ToInt32(value).ToString(CultureInfo.InvariantCulture);
            string name = value.ToString();
            // Commas, semicolons and pipes all separate entries, and empty entries are dropped.
            // Example: "1; Party |" holds the value numbered 1 and the value named party, in any
            // case.
            foreach (string part in list.Split(new[] { ',', ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string p = part.Trim();
                if (p == number || string.Equals(p, name, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        internal static bool IsDate(string value)
        {
            // Blank text is not a date. Otherwise the text counts as a date only when ABConvert
            // parses it to a moment later than DBMinimumDate; a result equal to that minimum
            // counts as no date.
            return !string.IsNullOrWhiteSpace(value) && ABConvert.ToDateTimeFromString(value, "") > ABConvert.DBMinimumDate;
        }

        internal static ABServiceRetObject Invalid(string message)
        {
            // Every validation failure uses E_InvalidInput with a fixed prefix, e.g.
            // Invalid("company_name") gives the message "Invalid Input : company_name".
            return new ABServiceRetObject(APIReturnCode.E_InvalidInput, "Invalid Input : " + message);
        }

        internal static ABServiceRetObject Valid()
        {
            // Success carries OK and an empty message.
            return new ABServiceRetObject(APIReturnCode.OK, "");
        }
    }

    public partial class AbIIDValue
    {
        public AbIIDValue()
        {
            // A fresh value has "" rather than null in both parts, so it serializes and compares
            // like a cleared one.
            id = "";
            name = "";
        }

        /// <summary>An id and its name as read from a row (DBNull gives "").</summary>
        public AbIIDValue(object id, object name)
        {
            SetValue(id, name);
        }

        public void SetValue(object id, object name)
        {
            this.id = ABConvert.ToString(id);
            this.name = ABConvert.ToString(name);
        }

        /// <summary>Takes only the id (a string, or a row's value: DBNull gives ""); the name of the previous id no longer applies.</summary>
        public void SetValue(object id)
        {
            this.id = ABConvert.ToString(id);
            this.name = "";
        }

        /// <summary>Copies id and name of another value (none: both emptied).</summary>
        public void SetValue(AbIIDValue value)
        {
            id = value == null ? "" : value.id;
            name = value == null ? "" : value.name;
        }
    }

    public partial class AbIFLName
    {
        public AbIFLName() { }

        public AbIFLName(AbLanguage language, string name)
        {
            this.language = language;
            this.name = name;
        }
    }

    public partial class AbIDefaultLedger
    {
        public AbIDefaultLedger() { }

        public AbIDefaultLedger(ABDefaultLedger type, AbIIDValue gl)
        {
            this.type = type;
            // A null ledger is replaced by an empty value, so gl is not null after this
            // constructor.
            this.gl = gl ?? new AbIIDValue();
        }
    }

    public partial class ABCRMCollaborator
    {
        public ABCRMCollaborator() { }

        public ABCRMCollaborator(string id, ABCRM_Collaborator type)
        {
            this.id = id;
            this.type = type;
        }
    }

    public partial class ABCustomFields
    {
        public ABCustomFields() { }

        /// <summary>A text field shown under the caption at the given position.</summary>
        public ABCustomFields(string caption, int sequence)
        {
            this.caption = caption;
            this.sequence = sequence;
            // A blank caption makes the field not applicable; the caption's whitespace is not
            // trimmed here.
            is_applicable = !string.IsNullOrWhiteSpace(caption);
        }
    }

    public partial class AbDashboardKeyFigureItem
    {
        public AbDashboardKeyFigureItem() { }

        public AbDashboardKeyFigureItem(string caption, string value, AbDashboardKeyFigures key_figure_type)
        {
            Caption = caption;
            Value = value;
            KeyFigureType = key_figure_type;
        }
    }

    public partial class ABIDashboardConfigWidgetDetail
    {
        public ABIDashboardConfigWidgetDetail() { }

        public ABIDashboardConfigWidgetDetail(int seq, AbDashboardWidgetType widget_type, AbDashboardWidgetDataType view_type, ABChartPallet color_pallet)
        {
            this.seq = seq;
            this.widget_type = widget_type;
            this.view_type = view_type;
            this.color_pallet = color_pallet;
        }
    }

    public partial class ABIDashboardConfigKeyFigureGroupDetail
    {
        public ABIDashboardConfigKeyFigureGroupDetail() { }

        public ABIDashboardConfigKeyFigureGroupDetail(int seq, AbDashboardKeyFigureGroup group_type, ABIDashboardConfigWidgetDetail zoom_info)
        {
            this.seq = seq;
            this.group_type = group_type;
            // As with the ledger above, a missing zoom setting becomes an empty detail object.
            this.zoom_info = zoom_info ?? new ABIDashboardConfigWidgetDetail();
        }
    }

    public partial class AbIEmailSMSTemplate
    {
        public AbIEmailSMSTemplate() { }

        /// <summary>A predefined SMS template of a voucher type with its DLT approval id.</summary>
        public AbIEmailSMSTemplate(AbMenuMaster vtype, string id, string name, string message, string dlt_approval_id)
            : this(vtype, id, name, message, dlt_approval_id, true)
        {
        }

        /// <summary>
        /// The five-argument constructor lands here with is_default true; this one lets the caller
        /// mark a template as not default.
        /// </summary>
        public AbIEmailSMSTemplate(AbMenuMaster vtype, string id, string name, string message, string dlt_approval_id, bool is_default)
        {
            this.vtype = vtype;
            this.id = id;
            this.name = name;
            this.message = message;
            this.dlt_approval_id = dlt_approval_id;
            this.is_default = is_default;
        }
    }

    public partial class ABAddressInfo
    {
        public void Copy(ABAddressInfo from)
        {
            // With no source nothing is copied, and the current values stay.
            if (from == null) return;
            address = from.address;
            city = from.city;
            city_name = from.city_name;
            state = from.state;
            state_name = from.state_name;
            country = from.country;
            pin = from.pin;
            phone = from.phone;
            email = from.email;
            latitude = from.latitude;
            longitude = from.longitude;
        }

        /// <summary>Address, city, state, pin and country joined by ", " (empty parts left out).</summary>
        public string GetCombinedAddress()
        {
            string[] parts = { address, city_name, state_name, pin, country };
            // The names of city and state are joined, not their ids. Each part is trimmed and
            // blank or null parts are skipped, so "A ", "", "B", null, "C" gives "A, B, C".
            return string.Join(", ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        }
    }

    public partial class AbILogistic
    {
        /// <summary>Overhead of a purchase spread over its lines: handling, documentation, bank charges, custom expense, loading and other expense.</summary>
        public double GetTotalOverhead()
        {
            // A plain sum with no rounding; any negative part lowers the total.
            return pur_handling + pur_documentation + pur_bank_charges + custom_expense + loading + other_expense;
        }
    }

    public partial class ABDocumentApprovalConfiguration
    {
        /// <summary>A voucher needs no approver where no approval is set up, or up to the auto approval limit (no limit: every voucher does).</summary>
        public bool IsAutoApproved(double amount)
        {
            // The limit is inclusive: with a limit of 1000, an amount of 1000 is auto approved and
            // 1000.01 is not. A limit of 0 or below gives true only for NONE and NoApproval.
            return approval_required_at == ABApprovalRequiredAt.NONE || approval_required_at == ABApprovalRequiredAt.NoApproval || (auto_approval_amount_limit > 0 && amount <= auto_approval_amount_limit);
        }
    }

    public partial class AbIDocumentGeneralConfiguration
    {
        public bool IsApplicable(ABAdditionalFinancialPosting posting)
        {
            // The stored setting is a separated list of posting types, matched by number or by
            // name through ListHolds.
            return AbDataClassHelper.ListHolds(additional_financial_posting, posting);
        }

        /// <summary>
        /// Every pull option the setup names pulls the parent document whole: its header
        /// (HEADER_WITH_REFERENCE) or its lines, a parent taken once (PartialSingle) or until its
        /// lines are used up (PartialMulti), as GetPendingListForPullData filters after this check.
        /// </summary>
        public bool PullFullDocument()
        {
            // The result depends only on whether the stored option is declared by
            // AbPullDocumentOption, not on which option it is; a number outside the declared
            // values gives false.
            return Enum.IsDefined(typeof(AbPullDocumentOption), pull_document_option);
        }
    }

    public partial class AbIHRPayrollOthers
    {
        public bool IsApplicableProjectAttributeInSalaryAllocation(ABProjectAttribute attribute)
        {
            // Same list form as the postings above: the project attributes stored as text, matched
            // by number or name.
            return AbDataClassHelper.ListHolds(salary_allocation_project_attributes, attribute);
        }

        /// <summary>
        /// Like each typed CompareWith below, this only fixes the parameter type and lets the
        /// reflective diff do the work.
        /// </summary>
        public string CompareWith(AbIHRPayrollOthers previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbIHRPayrollOvertime
    {
        public string CompareWith(AbIHRPayrollOvertime previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbIHRPayrollSalary
    {
        public string CompareWith(AbIHRPayrollSalary previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbIHRPayrollStatutory
    {
        public string CompareWith(AbIHRPayrollStatutory previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbIFinanceSetup
    {
        /// <summary>The ledger set up for a default posting (an empty value when none is).</summary>
        public AbIIDValue GetDefaultLedger(ABDefaultLedger type)
        {
            if (default_ledger != null)
            {
                foreach (AbIDefaultLedger item in default_ledger)
                {
                    // The first entry of the requested type that has a ledger wins. Entries
                    // without one are skipped, so a later entry of the same type can still match.
                    // The returned value is a new copy, so a caller that edits it leaves the
                    // setup's list unchanged.
                    if (item != null && item.type == type && item.gl != null)
                        return new AbIIDValue(item.gl.id, item.gl.name);
                }
            }
            // No match gives an empty value rather than null, so callers can read .id directly.
            return new AbIIDValue();
        }

        public bool IsAccountsPayable(string ledger_id)
        {
            return IsLedger(ledger_id, ABDefaultLedger.DEFAULT_PURCHASE_CREDITORS);
        }

        public bool IsAccountsReceivable(string ledger_id)
        {
            return IsLedger(ledger_id, ABDefaultLedger.DEFAULT_SALES_DEBTORS);
        }

        private bool IsLedger(string ledger_id, ABDefaultLedger type)
        {
            // Both ids are trimmed and compared ignoring case, so " ab12 " matches a default of
            // "AB12". If either id is blank the result is false, so an unset default matches no
            // ledger.
            string id = GetDefaultLedger(type).id;
            return !string.IsNullOrWhiteSpace(ledger_id) && !string.IsNullOrWhiteSpace(id)
                && string.Equals(ledger_id.Trim(), id.Trim(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>Budgets are checked at any control level but none (DontCheckForBudget is the site level: the budget display filters by site under it).</summary>
        public bool IsBudgetRequired()
        {
            // Every control level except No_Control needs a budget check.
            return budget_exceed_control != ABBudgetExceedControl.No_Control;
        }

        // The level outstanding bills are kept at. ABManageOutstandingAt names only Voucher so far;
        // the levels are compared by name so that Party, SubParty and Branch apply once declared.
        public bool IsOutStanding_PartyLevel()
        {
            return OutstandingAt("Party");
        }

        public bool IsOutStanding_SubPartyLevel()
        {
            return OutstandingAt("SubParty");
        }

        public bool IsOutStanding_BranchLevel()
        {
            return OutstandingAt("Branch");
        }

        private bool OutstandingAt(string level)
        {
            // The enum's name is compared ignoring case. An undeclared numeric value prints as its
            // number and so matches no level.
            return string.Equals(manage_outstanding_at.ToString(), level, StringComparison.OrdinalIgnoreCase);
        }

        public string CompareWith(AbIFinanceSetup previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbIInventorySetup
    {
        /// <summary>
        /// Six integer settings that IsValid checks only for being non-negative. Cleaning creates
        /// this object when it is missing.
        /// </summary>
        [DataContract]
        public class WeighScale
        {
            [DataMember]
            public int code_start_from;
            [DataMember]
            public int code_start_length;
            [DataMember]
            public int integer_start_from;
            [DataMember]
            public int integer_start_length;
            [DataMember]
            public int decimal_start_from;
            [DataMember]
            public int decimal_start_length;
        }

        public bool IsApplicable(AbProjectMaterialCostTracking tracking)
        {
            // Cost tracking options stored as a separated list, read through ListHolds.
            return AbDataClassHelper.ListHolds(project_material_cost_tracking, tracking);
        }

        public ABServiceRetObject IsValid()
        {
            // The checks run in order and the first failure is returned, naming the field and its
            // inclusive range; for example item_rate_decimal 7 fails, 6 passes.
            if (item_rate_decimal < 0 || item_rate_decimal > 6) return AbDataClassHelper.Invalid("item_rate_decimal (0 to 6)");
            if (serial_generation_digit < 0 || serial_generation_digit > 20) return AbDataClassHelper.Invalid("serial_generation_digit (0 to 20)");
            if (no_of_serial_fields < 0 || no_of_serial_fields > 3) return AbDataClassHelper.Invalid("no_of_serial_fields (0 to 3)");
            if (sales_days < 0 || stock_days < 0) return AbDataClassHelper.Invalid("sales_days / stock_days");
            // A missing weigh scale is skipped; after cleaning it exists, and new objects start
            // with all six values at 0, which pass.
            if (weigh_scale != null)
            {
                int[] values = { weigh_scale.code_start_from, weigh_scale.code_start_length, weigh_scale.integer_start_from,
                    weigh_scale.integer_start_length, weigh_scale.decimal_start_from, weigh_scale.decimal_start_length };
                // Only negative values fail; zeros and any size of value pass.
                if (values.Any(v => v < 0)) return AbDataClassHelper.Invalid("weigh_scale");
            }
            return AbDataClassHelper.Valid();
        }

        /// <summary>
        /// Inventory setup needs no adjustment beyond the generic cleaning.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public string CompareWith(AbIInventorySetup previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbICompanyGeneralSetup
    {
        [DataContract]
        public class WabaInfo
        {
            [DataMember]
            public string url;
            [DataMember]
            public string api_key;
            [DataMember]
            public string user_name;
        }

        [DataContract]
        public class EmailConfig
        {
            [DataMember]
            public string email_from;
            [DataMember]
            public string display_name;
            [DataMember]
            public string password;
            [DataMember]
            public string smtp;
            [DataMember]
            public int port;
            [DataMember]
            public bool ssl_required;
            [DataMember]
            public int timeout;
        }

        // Six brackets of days (reports show "0 to 30", "31 to 60", ..., "181 and above").
        private static readonly int[] DefaultAgeing = { 30, 60, 90, 120, 150, 180 };
        /// <summary>
        /// The number of ageing brackets: SetAgeing pads or cuts to it, and IsValid rejects longer
        /// lists.
        /// </summary>
        private const int AgeingBrackets = 6;

        /// <summary>Reads the stored "30,60,90,0,0,0" form: six limits, missing ones 0.</summary>
        public List<int> SetAgeing(string ageing)
        {
            // Returns a new list and assigns no field. Entries that do not parse, and zero or
            // negative entries, become 0. Example: "30,60,x,-5" gives 30,60,0,0,0,0, and seven
            // numbers keep only the first six. Blank text gives six zeros.
            List<int> ret = new List<int>();
            if (!string.IsNullOrWhiteSpace(ageing))
            {
                foreach (string part in ageing.Split(','))
                {
                    if (ret.Count == AgeingBrackets) break;
                    int days;
                    ret.Add(int.TryParse(part.Trim(), out days) && days > 0 ? days : 0);
                }
            }
            while (ret.Count < AgeingBrackets) ret.Add(0);
            return ret;
        }

        public string GetAgeingString(List<int> ageing)
        {
            // The stored text form, e.g. 30,60,0,0,0,0 gives "30,60,0,0,0,0"; a null list gives
            // "".
            return ageing == null ? "" : string.Join(",", ageing);
        }

        /// <summary>Puts the default brackets in the given list.</summary>
        public void SetDefaultAgeing(List<int> ageing)
        {
            // The caller's own list object is cleared and refilled in place, so the setup field
            // keeps pointing to the same list.
            if (ageing == null) return;
            ageing.Clear();
            ageing.AddRange(DefaultAgeing);
        }

        public void SetDefaultValuesAndCleanData()
        {
            AbDataClassHelper.Clean(this);
            // Clean has created any missing ageing list, so Count can be read here. Only an empty
            // list gets the defaults; a list of zeros is kept.
            if (customer_ageing.Count == 0) SetDefaultAgeing(customer_ageing);
            if (vendor_ageing.Count == 0) SetDefaultAgeing(vendor_ageing);
            if (stock_ageing.Count == 0) SetDefaultAgeing(stock_ageing);
        }

        public ABServiceRetObject IsValid()
        {
            // Base currency is required; the book start date is optional but must parse when
            // given.
            if (string.IsNullOrWhiteSpace(base_currency_code)) return AbDataClassHelper.Invalid("base_currency_code");
            if (!string.IsNullOrWhiteSpace(book_start_date) && !AbDataClassHelper.IsDate(book_start_date)) return AbDataClassHelper.Invalid("book_start_date");
            // The dictionary pairs each list with its field name, for the error message.
            foreach (KeyValuePair<string, List<int>> ageing in new Dictionary<string, List<int>> { { "customer_ageing", customer_ageing }, { "vendor_ageing", vendor_ageing }, { "stock_ageing", stock_ageing } })
            {
                if (ageing.Value == null) continue;
                // More than six brackets is rejected; fewer, even none, is accepted.
                if (ageing.Value.Count > AgeingBrackets) return AbDataClassHelper.Invalid(ageing.Key + " (at most " + AgeingBrackets + " brackets)");
                // Limits rise; a 0 closes the list and only 0 may follow it.
                int last = 0;
                bool closed = false;
                foreach (int days in ageing.Value)
                {
                    // Examples: 30,60,0,0 passes; 30,30 fails because it does not rise; 30,0,60
                    // fails because a value follows the closing 0; 0,30 fails for the same reason;
                    // a negative value always fails.
                    if (days < 0 || (closed && days != 0) || (!closed && days != 0 && days <= last)) return AbDataClassHelper.Invalid(ageing.Key);
                    if (days == 0) closed = true; else last = days;
                }
            }
            return AbDataClassHelper.Valid();
        }

        public string CompareWith(AbICompanyGeneralSetup previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbICompanyBasicInformation
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public ABServiceRetObject IsValid()
        {
            if (string.IsNullOrWhiteSpace(company_name)) return AbDataClassHelper.Invalid("company_name");
            // The address is checked for null first, so the email check below can read it
            // directly.
            if (address == null || string.IsNullOrWhiteSpace(address.country)) return AbDataClassHelper.Invalid("address.country");
            // The tax rate is a percentage from 0 to 100, both ends included.
            if (rate_of_tax < 0 || rate_of_tax > 100) return AbDataClassHelper.Invalid("rate_of_tax");
            // An email address is optional, but one that is given must pass the sign-up email
            // pattern.
            if (!string.IsNullOrWhiteSpace(address.email) && !AbICreateEnterprise.IsEmail(address.email)) return AbDataClassHelper.Invalid("address.email");
            return AbDataClassHelper.Valid();
        }

        public string CompareWith(AbICompanyBasicInformation previous) { return AbDataClassHelper.CompareWith(this, previous); }
    }

    public partial class AbICreateEnterprise
    {
        /// <summary>
        /// Text matches only when it has exactly one @, no whitespace, at least one character
        /// before the @, and at least one dot after it with characters on both sides of that dot.
        /// </summary>
        private static readonly Regex EmailPattern = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s]+$", RegexOptions.Compiled);

        internal static bool IsEmail(string value)
        {
            // The value is trimmed before matching, so surrounding spaces are accepted.
            return !string.IsNullOrWhiteSpace(value) && EmailPattern.IsMatch(value.Trim());
        }

        public void SetDefaultValuesAndCleanData()
        {
            AbDataClassHelper.Clean(this);
            // Clean has made the user id non-null, so lower-casing can run; the id is stored in
            // lower case.
            email_user_id = email_user_id.ToLowerInvariant();
            // Each name falls back to the other. When both are empty both stay empty, and IsValid
            // then rejects the sign-up.
            if (enterprise_name == "") enterprise_name = business_name;
            if (business_name == "") business_name = enterprise_name;
        }

        /// <summary>
        /// A sign-up needs a valid e-mail (the user name), a password of at least six characters,
        /// a first name, the name of the business and a phone number of digits (7 to 15, an
        /// optional leading +) when one is given.
        /// </summary>
        public bool IsValid()
        {
            if (!IsEmail(email_user_id)) return false;
            // The password is not trimmed, so spaces count toward the six characters.
            if (string.IsNullOrEmpty(password) || password.Length < 6) return false;
            if (string.IsNullOrWhiteSpace(first_name)) return false;
            if (string.IsNullOrWhiteSpace(enterprise_name) && string.IsNullOrWhiteSpace(business_name)) return false;
            // Spaces inside the number, dashes and brackets fail the pattern: "+1234567" passes
            // and "123-4567" does not.
            if (!string.IsNullOrWhiteSpace(contact_number) && !Regex.IsMatch(contact_number.Trim(), @"^\+?[0-9]{7,15}$")) return false;
            return true;
        }
    }

    public partial class ABCopyCompanyInfo
    {
        public ABServiceRetObject Validate()
        {
            if (string.IsNullOrWhiteSpace(company_code)) return AbDataClassHelper.Invalid("company_code");
            if (string.IsNullOrWhiteSpace(user_name)) return AbDataClassHelper.Invalid("user_name");
            if (string.IsNullOrEmpty(password)) return AbDataClassHelper.Invalid("password");
            // Both dates must parse; equal dates are accepted, and only a start later than the end
            // is rejected.
            if (!AbDataClassHelper.IsDate(from_date)) return AbDataClassHelper.Invalid("from_date");
            if (!AbDataClassHelper.IsDate(to_date)) return AbDataClassHelper.Invalid("to_date");
            if (ABConvert.ToDateTimeFromString(from_date, "") > ABConvert.ToDateTimeFromString(to_date, "")) return AbDataClassHelper.Invalid("from_date is after to_date");
            return AbDataClassHelper.Valid();
        }
    }

    public partial class AbCurrencyConversionRate
    {
        public void SetDefaultValuesAndCleanData()
        {
            AbDataClassHelper.Clean(this);
            // Relies on cleaning having created rate_detail and trimmed each code; codes are then
            // stored in upper case.
            foreach (AbCurrencyConversionRateDetail d in rate_detail) d.currency_code = d.currency_code.ToUpperInvariant();
        }

        /// <summary>Rates need a date they start from and a positive rate for each currency named once; a delete needs only the master.</summary>
        public ABServiceRetObject IsValid(AbMenuMaster menu, bool is_delete)
        {
            // A delete checks only that master_id is a GUID; the dates and rates are not looked
            // at.
            if (is_delete) return AbValidateData.IsValidGUID(master_id) ? AbDataClassHelper.Valid() : AbDataClassHelper.Invalid("master_id");
            if (!AbDataClassHelper.IsDate(effective_from)) return AbDataClassHelper.Invalid("effective_from");
            if (rate_detail == null || rate_detail.Count == 0) return AbDataClassHelper.Invalid("rate_detail");
            // The set ignores case, so "usd" and "USD" count as a repeat even before upper-casing.
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (AbCurrencyConversionRateDetail d in rate_detail)
            {
                if (d == null || string.IsNullOrWhiteSpace(d.currency_code)) return AbDataClassHelper.Invalid("rate_detail.currency_code");
                if (!seen.Add(d.currency_code.Trim())) return AbDataClassHelper.Invalid("rate_detail.currency_code " + d.currency_code + " repeated");
                // A rate of zero is rejected along with negatives.
                if (d.rate <= 0) return AbDataClassHelper.Invalid("rate_detail.rate of " + d.currency_code);
            }
            return AbDataClassHelper.Valid();
        }
    }

    public partial class AbDailyAttendence
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public ABServiceRetObject IsValid(AbMenuMaster menu, bool is_delete)
        {
            // The employee and date are required even for a delete, since they identify the
            // record.
            if (!AbValidateData.IsValidGUID(employee_id)) return AbDataClassHelper.Invalid("employee_id");
            if (!AbDataClassHelper.IsDate(for_date)) return AbDataClassHelper.Invalid("for_date");
            if (is_delete) return AbDataClassHelper.Valid();
            // An empty time is allowed; a null one is not "", so uncleaned data with null times
            // fails here.
            if (in_time != "" && !IsTime(in_time)) return AbDataClassHelper.Invalid("in_time");
            if (out_time != "" && !IsTime(out_time)) return AbDataClassHelper.Invalid("out_time");
            return AbDataClassHelper.Valid();
        }

        // A time of day is written "HH:mm[:ss]" or as a whole date and time.
        private static bool IsTime(string value)
        {
            TimeSpan ts;
            // TimeSpan.TryParse also accepts forms with a day part, so any value it parses passes,
            // as does any full date that IsDate accepts.
            return TimeSpan.TryParse(value, CultureInfo.InvariantCulture, out ts) || AbDataClassHelper.IsDate(value);
        }
    }

    public partial class AbIEmployeeSalary
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public ABServiceRetObject IsValid(AbMenuMaster menu, bool is_delete)
        {
            if (!AbValidateData.IsValidGUID(employee_id)) return AbDataClassHelper.Invalid("employee_id");
            if (!AbDataClassHelper.IsDate(effective_from)) return AbDataClassHelper.Invalid("effective_from");
            if (is_delete) return AbDataClassHelper.Valid();
            double[] amounts = { misc1, misc2, misc3, misc4, misc5, misc6, misc7, misc8, misc9, misc10, esi_employee, esi_employer,
                pf_employee, vpf, pf_employer, lwf_employee, lwf_employer, professional_tax, tds, ctc };
            // NaN is named explicitly because NaN < 0 is false; zero amounts are accepted.
            if (amounts.Any(a => a < 0 || double.IsNaN(a))) return AbDataClassHelper.Invalid("salary amounts cannot be negative");
            return AbDataClassHelper.Valid();
        }
    }

    public partial class AbIExpenseClaimProcess
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        public ABServiceRetObject IsValid(AbMenuMaster menu, bool is_delete)
        {
            // A claim is identified by the GUID in claim_no.id; a delete needs nothing more.
            if (claim_no == null || !AbValidateData.IsValidGUID(claim_no.id)) return AbDataClassHelper.Invalid("claim_no");
            if (is_delete) return AbDataClassHelper.Valid();
            if (cash_bank_gl == null || !AbValidateData.IsValidGUID(cash_bank_gl.id)) return AbDataClassHelper.Invalid("cash_bank_gl");
            if (detail == null || detail.Count == 0) return AbDataClassHelper.Invalid("detail");
            foreach (AbIExpenseClaimProcessDetail d in detail)
            {
                if (d == null || !AbValidateData.IsValidGUID(d.id)) return AbDataClassHelper.Invalid("detail.id");
                // An approved amount of zero is accepted; only negatives fail.
                if (d.approved_amount < 0) return AbDataClassHelper.Invalid("detail.approved_amount");
            }
            return AbDataClassHelper.Valid();
        }
    }

    public partial class AbIDashboardFilter
    {
        /// <summary>Dates not given by the caller are those of the financial period: year to date up to today (or the period's end, when earlier).</summary>
        public void SetDefault(ABPeriod period)
        {
            // Without a period nothing is filled in.
            if (period == null) return;
            DateTime from = ABConvert.ToDateTime(period.FromDate);
            DateTime to = ABConvert.ToDateTime(period.ToDate);
            // Only blank fields are filled, so dates sent by the caller are kept.
            if (string.IsNullOrWhiteSpace(FinPeriod_EndDate)) FinPeriod_EndDate = ABConvert.ToDateTimeString(to);
            if (string.IsNullOrWhiteSpace(YTDStartDate)) YTDStartDate = ABConvert.ToDateTimeString(from);
            if (string.IsNullOrWhiteSpace(YTDEndDate))
            {
                // DateTime.Today is the server's local date; SpecifyKind only relabels it as UTC
                // and does not shift it.
                DateTime today = DateTime.SpecifyKind(DateTime.Today, DateTimeKind.Utc);
                // A period that ends before today gives its end date; an unset end, at or before
                // DBMinimumDate, gives today. Example: a period ending last month sets YTDEndDate
                // to that month's end.
                YTDEndDate = ABConvert.ToDateTimeString(to > ABConvert.DBMinimumDate && to < today ? to : today);
            }
        }

        /// <summary>" and field in ('id1','id2') " for a comma-separated id list; "" when there is none.</summary>
        public string GetCrit(string ids, string field)
        {
            // No ids, or only empty entries, give "", so the caller adds no filter.
            if (string.IsNullOrWhiteSpace(ids)) return "";
            List<string> quoted = new List<string>();
            foreach (string part in ids.Split(','))
            {
                // Surrounding quotes are stripped so ids already quoted are not quoted twice.
                // Example: "a, 'b',,c" with field "x" gives " and x in ('a','b','c') ".
                string item = part.Trim().Trim('\'');
                // Backslashes are doubled and single quotes doubled, so x'y becomes 'x''y'.
                if (item != "") quoted.Add("'" + item.Replace("\\", "\\\\").Replace("'", "''") + "'");
            }
            return quoted.Count == 0 ? "" : " and " + field + " in (" + string.Join(",", quoted) + ") ";
        }
    }

    public partial class ABICompanySetup
    {
        /// <summary>
        /// A custom report takes the place of its menu entry, under its own name. The menu list is
        /// in the order of AbMenuMaster's values, so an entry is found by that position.
        /// </summary>
        public void ReplaceCaption(List<ABCustomReportInfo> custom_reports)
        {
            if (custom_reports == null || lstMenuObjectInfo == null) return;
            // GetValues lists the values in order of their numbers; Distinct keeps one entry for
            // values declared under more than one name. A report whose type is the third distinct
            // value renames lstMenuObjectInfo[2].
            List<AbMenuMaster> order = Enum.GetValues(typeof(AbMenuMaster)).Cast<AbMenuMaster>().Distinct().ToList();
            foreach (ABCustomReportInfo report in custom_reports)
            {
                // A report without a name is skipped, so its menu entry keeps its caption. A later
                // report of the same type overwrites an earlier one.
                if (report == null || string.IsNullOrWhiteSpace(report.name)) continue;
                int index = order.IndexOf(report.report_type);
                if (index >= 0 && index < lstMenuObjectInfo.Count && lstMenuObjectInfo[index] != null)
                    lstMenuObjectInfo[index].full_name = report.name;
            }
        }
    }

    public partial class ABCRMLeadDetail
    {
        /// <summary>
        /// Built with new, the sub item and five attributes start as empty AbIIDValue objects,
        /// while udf1 to udf5 start null until cleaning turns them into "".
        /// </summary>
        [DataContract]
        public class AttributeInfo
        {
            [DataMember]
            public AbIIDValue sub_item = new AbIIDValue();
            [DataMember]
            public AbIIDValue attribute1 = new AbIIDValue();
            [DataMember]
            public AbIIDValue attribute2 = new AbIIDValue();
            [DataMember]
            public AbIIDValue attribute3 = new AbIIDValue();
            [DataMember]
            public AbIIDValue attribute4 = new AbIIDValue();
            [DataMember]
            public AbIIDValue attribute5 = new AbIIDValue();
            [DataMember]
            public string udf1;
            [DataMember]
            public string udf2;
            [DataMember]
            public string udf3;
            [DataMember]
            public string udf4;
            [DataMember]
            public string udf5;
        }
    }

    public partial class AbILedgerInformation
    {
        /// <summary>
        /// Loan details of a ledger; when cleaning reaches this object, its address and pan are
        /// trimmed like any other text.
        /// </summary>
        [DataContract]
        public class LoanInfo
        {
            [DataMember]
            public bool is_loan_account;
            [DataMember]
            public string address;
            [DataMember]
            public string pan;
            [DataMember]
            public double roi;
            [DataMember]
            public AbLoanCalculation calculation;
            [DataMember]
            public AbLoanCompoundingOn compounding_on;
        }
    }

    public partial class AbIItemInfoInDisplay
    {
        /// <summary>What a document line shows of its item master.</summary>
        public void CopyFrom(AbIItemMaster item)
        {
            // With no item master the display keeps its current values.
            if (item == null) return;
            item_name = item.name;
            // Without a code configuration the current item code is kept.
            if (item.code_config != null) item_code = item.code_config.code;
            item_barcode = item.barcode;
            brand = item.brand_id;
            // The master holds only the group's id, so SetValue(id) also clears the group name
            // from any earlier item.
            if (item_group == null) item_group = new AbIIDValue();
            item_group.SetValue(item.item_group_id);
            minLevel = item.minimum_level;
            pack_vs_gpack = item.pack_vs_gpack;
            stock_vs_pack = item.stock_vs_pack;
            rate_per = item.rate_per;
            unit_option = item.unit_option;
            // The master's flag becomes 1 or 0 here.
            serial_tracking = item.serial_tracking ? 1 : 0;
            sub_item_applicable = item.sub_item_applicable;
            garment_item_type = item.garment_item_type;
            batch_wise_inventory = item.batch_wise_inventory;
            batch_wise_rate = item.batch_wise_rate;
            ask_udf_in_document = item.ask_udf_in_document;
            input_dimension = item.input_dimension;
            skip_multi_mrp = item.skip_multi_mrp;
            master_taxcode_id = item.vat_tax_id;
            // Runs last so the copied unit option and factors are normalised together.
            SetPackUnitApplicable();
        }

        /// <summary>The tax and unit figures of an item's information for a document.</summary>
        public void CopyFrom(AbIItemInfo info)
        {
            if (info == null) return;
            cess_calculation = info.cess_calculation;
            state_cess_calculation = info.state_cess_calculation;
            state_cess_on = info.state_cess_on;
            state_cess_rate = info.state_cess_rate;
            rate_per = info.rate_per;
            stock_vs_pack = info.stock_vs_pack;
            master_taxcode_id = info.tax_code_id;
            // Unit option is not copied from the item information, so the normalising step uses
            // the display's current option.
            SetPackUnitApplicable();
        }

        /// <summary>
        /// Conversion factors of units the item does not use are 1 (a missing factor too), so
        /// quantities convert unchanged: no pack unit means stock = pack, no grand pack unit
        /// means pack = grand pack.
        /// </summary>
        public void SetPackUnitApplicable()
        {
            // Any option but NONE and No_Pack_Unit uses a pack unit.
            bool pack = unit_option != ABUnitOption.NONE && unit_option != ABUnitOption.No_Pack_Unit;
            // Only these four options use a grand pack unit.
            bool grand_pack = unit_option == ABUnitOption.GPack || unit_option == ABUnitOption.AllThreeUnits
                || unit_option == ABUnitOption.GrandPackUnit || unit_option == ABUnitOption.Different_Grand_Pack_Unit;
            // Examples: No_Pack_Unit with stock_vs_pack 12 gives 1; GPack with pack_vs_gpack 0
            // gives 1; a rate_per of -2 gives 1.
            if (!pack || stock_vs_pack <= 0) stock_vs_pack = 1;
            if (!grand_pack || pack_vs_gpack <= 0) pack_vs_gpack = 1;
            if (rate_per <= 0) rate_per = 1;
        }
    }
}
