/*
 * Data contracts that carry print settings, report layouts, report filters, print results and
 * attachments, plus a few small helpers. AbIPrintConfiguration.IsValid checks a configuration
 * before it is saved or deleted. AbIReportFilter keeps one AbIReportFilterItem per filter field,
 * and GetFilterItem finds one of them for a report control. It first looks in a rename table, then
 * matches field names by reflection with underscores and case ignored. AbIReportView builds its
 * column list through AddColumn, which numbers the columns in the order they are added.
 * AttachmentInfo can load its bytes from a file path, and NepaliDate works out the Bikram Sambat
 * month of a date from the sun's sidereal longitude.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace ABGeneral
{
    /// <summary>
    /// Places a digital signature for one print format, with its size and position given as whole
    /// numbers; AbIPrintConfiguration.IsValid requires format to be present and to carry a valid
    /// GUID id.
    /// </summary>
    [DataContract]
    public class AbIPrintConfigDigiSignMapping
    {
        /// <summary>
        /// IsValid rejects the mapping when this is null or when its id fails
        /// AbValidateData.IsValidGUID, so a mapping left with this empty default fails validation
        /// unless the id is filled in.
        /// </summary>
        [DataMember]
        public AbIIDValue format = new AbIIDValue();
        [DataMember]
        public int height;
        [DataMember]
        public int width;
        [DataMember]
        public int xlocation;
        [DataMember]
        public int ylocation;
    }

    /// <summary>
    /// Print settings for a voucher type: numbered text slots for bank details, remarks, terms and
    /// payment links, flags for what to print, a default format and copy count, and signature
    /// placements; in a new object every string starts empty rather than null.
    /// </summary>
    [DataContract]
    public class AbIPrintConfiguration
    {
        [DataMember]
        public string bank_detail1 = "";
        [DataMember]
        public string bank_detail2 = "";
        [DataMember]
        public string bank_detail3 = "";
        [DataMember]
        public string bank_detail4 = "";
        [DataMember]
        public string bank_detail5 = "";
        [DataMember]
        public AbIIDValue default_format = new AbIIDValue();
        /// <summary>
        /// IsValid accepts only 0 to 10 inclusive.
        /// </summary>
        [DataMember]
        public int default_no_of_copies;
        /// <summary>
        /// IsValid checks every entry; a null list is accepted, and an empty list passes too.
        /// </summary>
        [DataMember]
        public List<AbIPrintConfigDigiSignMapping> digi_sign_mapping = new List<AbIPrintConfigDigiSignMapping>();
        [DataMember]
        public string footer_remark1 = "";
        [DataMember]
        public string footer_remark2 = "";
        [DataMember]
        public string footer_remark3 = "";
        [DataMember]
        public string header_remark1 = "";
        [DataMember]
        public string header_remark2 = "";
        [DataMember]
        public string header_remark3 = "";
        [DataMember]
        public string payment_link1 = "";
        [DataMember]
        public string payment_link2 = "";
        [DataMember]
        public bool print_branch_address;
        [DataMember]
        public bool print_branch_logo;
        [DataMember]
        public bool print_branch_name;
        [DataMember]
        public bool print_document_attachment;
        [DataMember]
        public bool print_on_letter_head;
        [DataMember]
        public bool skip_format_selection;
        [DataMember]
        public bool skip_signature_section;
        [DataMember]
        public string term_condition1 = "";
        [DataMember]
        public string term_condition2 = "";
        [DataMember]
        public string term_condition3 = "";
        [DataMember]
        public string term_condition4 = "";
        [DataMember]
        public string term_condition5 = "";
        [DataMember]
        public string term_condition6 = "";

        /// <summary>
        /// Checks run in a fixed order: voucher type, then the delete shortcut, then the copy
        /// count, then each signature mapping; the first failure is returned with the name of the
        /// offending field.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete)
        {
            // Checked before the delete shortcut, so even a delete needs a real voucher type.
            if (vtype == AbMenuMaster.None) return AbDataClassHelper.Invalid("voucher type");
            // A delete needs nothing but the type, so bad settings stored earlier never block
            // their own removal.
            if (is_delete) return AbDataClassHelper.Valid();
            // For example, 11 copies or -1 copies returns Invalid("default_no_of_copies (0 to
            // 10)"), while 0 and 10 both pass.
            if (default_no_of_copies < 0 || default_no_of_copies > 10) return AbDataClassHelper.Invalid("default_no_of_copies (0 to 10)");
            // A null entry, a null format or a non-GUID id stops the loop at the first such entry
            // with one message for all three cases.
            if (digi_sign_mapping != null)
                foreach (AbIPrintConfigDigiSignMapping m in digi_sign_mapping)
                    if (m == null || m.format == null || !AbValidateData.IsValidGUID(m.format.id)) return AbDataClassHelper.Invalid("digi_sign_mapping.format");
            return AbDataClassHelper.Valid();
        }
    }

    /// <summary>
    /// A report column defined by expression text, ordered by seq; col_type is a plain integer
    /// code.
    /// </summary>
    [DataContract]
    public class AbIReportCalculativeColumn
    {
        [DataMember]
        public int col_type;
        [DataMember]
        public string expression = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public int seq;
    }

    /// <summary>
    /// One grid column of a report view, usually built by AbIReportView.AddColumn, which fills most
    /// of these fields from its arguments.
    /// </summary>
    [DataContract]
    public class AbIReportColumn
    {
        [DataMember]
        public string band_caption = "";
        [DataMember]
        public string caption = "";
        [DataMember]
        public ABReportGridColumnType column_type;
        [DataMember]
        public int decimal_digit;
        [DataMember]
        public int group_index;
        [DataMember]
        public bool merge;
        /// <summary>
        /// AddColumn sets merge to true exactly when this holds non-whitespace text.
        /// </summary>
        [DataMember]
        public string merge_on = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public int sequence;
        [DataMember]
        public bool sort_descending;
        [DataMember]
        public int sort_index;
        [DataMember]
        public AbReportSpecificColumn specific_column;
        /// <summary>
        /// AddColumn writes 1 when the column is to be totalled and 0 otherwise.
        /// </summary>
        [DataMember]
        public int total_type;
        /// <summary>
        /// AddColumn stores the ABPivotColumnPosition here, cast to int, rather than a plain shown
        /// or hidden flag.
        /// </summary>
        [DataMember]
        public int visible;
        [DataMember]
        public int width;
        [DataMember]
        public bool wrap;

        public AbIReportColumn() { }

        /// <summary>
        /// Copy constructor: every public field of the class is copied by reflection, so a new
        /// public field is copied without editing this code, while a property or private field
        /// would not be; a reference-type value is shared with the source, not cloned.
        /// </summary>
        public AbIReportColumn(AbIReportColumn from)
        {
            // A null source leaves the new column at its defaults: empty strings and zero numbers.
            if (from == null) return;
            foreach (System.Reflection.FieldInfo f in typeof(AbIReportColumn).GetFields())
                f.SetValue(this, f.GetValue(from));
        }
    }

    /// <summary>
    /// The full set of filters a report may offer, one AbIReportFilterItem per field plus the
    /// client date-time text; GetFilterItem reaches the items through their field names, so
    /// renaming a field changes which control finds it.
    /// </summary>
    [DataContract]
    public class AbIReportFilter
    {
        [DataMember]
        public AbIReportFilterItem Pending = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem abcrm_contact = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem agent = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem approval_status = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem asset_no = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem cb_ledger = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem chk_misc_1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem chk_misc_2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem chkcmbMisc1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem cmb_misc_1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem cmb_misc_2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem company = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem contra_cb_gl = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem contra_gl = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem contra_party = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem counter = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem currency = new AbIReportFilterItem();
        /// <summary>
        /// This is the only field that is not a filter item; GetFilterItem's type check skips it.
        /// </summary>
        [DataMember]
        public string date_time_at_client = "";
        [DataMember]
        public AbIReportFilterItem department = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem depreciation_rule = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem designation = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem document_categories = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem document_status = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem due_date = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem employee = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem fixed_asset_attribute1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem fixed_asset_attribute2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem fixed_asset_attribute3 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem fixed_asset_attribute4 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem fixed_asset_attribute5 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem gst_type = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem gstin = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem hsn_code = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_attribute1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_attribute2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_attribute3 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_attribute4 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_attribute5 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_category = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_group = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_master_attribute1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_master_attribute2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_master_attribute3 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_master_attribute4 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_master_attribute5 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem item_type = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger_attribute1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger_attribute2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger_attribute3 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger_attribute4 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger_attribute5 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem ledger_group = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem location = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem month = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem party = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem party_category = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem party_ledger = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem period_from = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem period_to = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem print_on_different_page = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem project = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem salary_wages = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem salesman = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem site = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem skip_zero = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem stock_location = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_item = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_item_master_attribute1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_item_master_attribute2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_item_master_attribute3 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_item_master_attribute4 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_item_master_attribute5 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_ledger = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem sub_party = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem taxcode = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem tds_section = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem territory = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem timesheet_attribute1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem timesheet_attribute2 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem timesheet_attribute3 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem timesheet_attribute4 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem timesheet_attribute5 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem to_location = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem to_warehouse = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem trans_agent = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem trans_salesman = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem txt_list_1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem txt_misc_1 = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem user = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem valuation_method = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem voucher_no = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem vtype = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem warehouse = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem work_order = new AbIReportFilterItem();
        [DataMember]
        public AbIReportFilterItem year = new AbIReportFilterItem();

        public void SetDefaultAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// Renames for controls whose enum name does not match a field once underscores and case
        /// are dropped. For example, PeriodFromTo and PeriodFrom both lead to period_from, and
        /// GST_NO leads to gstin. A control not listed here falls back to its own enum name.
        /// </summary>
        private static readonly Dictionary<AbReportControlType, string> FilterFieldOf = new Dictionary<AbReportControlType, string>
        {
            { AbReportControlType.PeriodFrom, "period_from" }, { AbReportControlType.PeriodFromTo, "period_from" }, { AbReportControlType.PeriodTo, "period_to" },
            { AbReportControlType.CASH_BANK_LEDGER, "cb_ledger" }, { AbReportControlType.DOCUMENT_APPROVED_STATUS, "approval_status" },
            { AbReportControlType.DOCUMENT_CATEGORY, "document_categories" }, { AbReportControlType.GENERAL_LEDGER_GROUP, "ledger_group" },
            { AbReportControlType.GST_NO, "gstin" }, { AbReportControlType.LOCATION_TO, "to_location" }, { AbReportControlType.WAREHOUSE_TO, "to_warehouse" },
            { AbReportControlType.TAX_CODE_IN_SALES_AND_PURCHASE_INVOICE, "taxcode" }, { AbReportControlType.ModuleItemAttribute01Lookup, "item_attribute1" },
            { AbReportControlType.ModuleItemCategoryLookup, "item_category" }, { AbReportControlType.ModuleItemGroupLookup, "item_group" },
            { AbReportControlType.ModuleItemLookup, "item" }, { AbReportControlType.ModuleItemTypeLookup, "item_type" },
            { AbReportControlType.ModuleProjectLookup, "project" }, { AbReportControlType.ModuleSiteLookup, "site" }, { AbReportControlType.ModuleWorkOrderLookup, "work_order" },
        };

        /// <summary>The filter item a report control stands for (its field of the same name, underscores aside); null when there is none.</summary>
        public AbIReportFilterItem GetFilterItem(AbReportControlType control)
        {
            // Lookup runs in two steps: take the table entry or the control's enum name, then
            // normalise it and compare it with each normalised field name.
            string wanted;
            if (!FilterFieldOf.TryGetValue(control, out wanted)) wanted = control.ToString();
            // For example, ModuleItemAttribute01Lookup maps to "item_attribute1", which becomes
            // "itemattribute1" and so matches the field item_attribute1. An unlisted control named
            // LEDGER_GROUP would become "ledgergroup" and match ledger_group.
            wanted = wanted.Replace("_", "").ToLowerInvariant();
            // The fields are walked by reflection on every call; only fields of type
            // AbIReportFilterItem are compared.
            foreach (System.Reflection.FieldInfo f in typeof(AbIReportFilter).GetFields())
                if (f.FieldType == typeof(AbIReportFilterItem) && f.Name.Replace("_", "").ToLowerInvariant() == wanted)
                    return f.GetValue(this) as AbIReportFilterItem;
            // Reached when no field matches, for example for a control absent from the table whose
            // enum name matches no field; callers must handle null.
            return null;
        }
    }

    /// <summary>
    /// Settings of one report filter: whether it applies, how it is shown and chosen, and the
    /// chosen value kept as a string.
    /// </summary>
    [DataContract]
    public class AbIReportFilterItem
    {
        [DataMember]
        public bool applicable;
        [DataMember]
        public string caption = "";
        [DataMember]
        public string combo_option = "";
        [DataMember]
        public AbMasterListType master_list_type;
        [DataMember]
        public bool multi_select;
        [DataMember]
        public string name = "";
        [DataMember]
        public int sequence;
        [DataMember]
        public string value = "";

        public AbIReportFilterItem() { }

        /// <summary>
        /// The name is the control's enum name text, for example "ModuleItemLookup"; value stays
        /// empty, multi_select false and sequence 0 until set.
        /// </summary>
        public AbIReportFilterItem(AbReportControlType control, string caption, bool applicable)
        {
            name = control.ToString();
            this.caption = caption;
            this.applicable = applicable;
        }
    }

    /// <summary>
    /// A named report layout: its ordered columns and flags for what to print around the grid.
    /// </summary>
    [DataContract]
    public class AbIReportView
    {
        /// <summary>
        /// AddColumn numbers each new column as Count + 1, so the sequences run 1 to n only while
        /// columns are appended and none are removed.
        /// </summary>
        [DataMember]
        public List<AbIReportColumn> column_detail = new List<AbIReportColumn>();
        [DataMember]
        public string id = "";
        [DataMember]
        public bool is_alignbook_view;
        [DataMember]
        public bool is_fentemex_view;
        [DataMember]
        public string name = "";
        [DataMember]
        public bool print_company_name;
        [DataMember]
        public bool print_date_time;
        [DataMember]
        public bool print_page_no;
        [DataMember]
        public bool print_user_name;
        [DataMember]
        public AbMenuMaster report_type;
        [DataMember]
        public string title = "";

        public AbIReportView() { }

        /// <summary>
        /// Sets the identity and print flags only; column_detail starts empty and is filled through
        /// AddColumn.
        /// </summary>
        public AbIReportView(AbMenuMaster report_type, string id, string name, string title, bool print_company_name, bool print_date_time, bool print_user_name, bool print_page_no)
        {
            this.report_type = report_type;
            this.id = id;
            this.name = name;
            this.title = title;
            this.print_company_name = print_company_name;
            this.print_date_time = print_date_time;
            this.print_user_name = print_user_name;
            this.print_page_no = print_page_no;
        }

        /// <summary>A column of the view in the next sequence; a pivot view keeps the column's area in visible.</summary>
        public AbIReportColumn AddColumn(string name, string band_caption, string caption, ABReportGridColumnType column_type, int width, AbReportSpecificColumn specific_column,
            int decimal_digit, bool total, int group_index, int sort_index, string merge_on, bool wrap, ABPivotColumnPosition position)
        {
            // For example, a view that already holds two columns gives the new one sequence 3. A
            // non-blank merge_on turns merge on, total true becomes total_type 1, and the pivot
            // position goes into visible as an int.
            AbIReportColumn col = new AbIReportColumn
            {
                name = name,
                band_caption = band_caption,
                caption = caption,
                column_type = column_type,
                width = width,
                specific_column = specific_column,
                decimal_digit = decimal_digit,
                total_type = total ? 1 : 0,
                group_index = group_index,
                sort_index = sort_index,
                merge_on = merge_on,
                merge = !string.IsNullOrWhiteSpace(merge_on),
                wrap = wrap,
                visible = (int)position,
                sequence = column_detail.Count + 1,
            };
            // The column is put in the list before it is returned, so later changes the caller
            // makes to it show in the view.
            column_detail.Add(col);
            return col;
        }

        /// <summary>A column added to a view after its layout (for sorting): width 0 and, with position NONE, not shown.</summary>
        public AbIReportColumn AddColumnInView(string name, string band_caption, string caption, int width, int decimal_digit, bool total,
            int group_index, int sort_index, bool wrap, ABPivotColumnPosition position, bool sort_descending)
        {
            // Fixes the column type to text and uses the default specific_column; it passes an
            // empty merge_on, so merge stays false.
            AbIReportColumn col = AddColumn(name, band_caption, caption, ABReportGridColumnType.text, width, default(AbReportSpecificColumn), decimal_digit, total,
                group_index, sort_index, "", wrap, position);
            // Set after AddColumn because AddColumn takes no such argument; the column is already
            // in column_detail, so the change reaches the view.
            col.sort_descending = sort_descending;
            return col;
        }
    }

    /// <summary>
    /// Where and how large to draw a digital signature on a printed document, and whether to draw
    /// it at all; sizes and positions are whole numbers.
    /// </summary>
    [DataContract]
    public class ABPrintDocumentDigitalSignatureResponse
    {
        [DataMember]
        public int height;
        [DataMember]
        public string location_city_name = "";
        [DataMember]
        public string pfx_password = "";
        [DataMember]
        public bool print_digital_signature;
        [DataMember]
        public int width;
        [DataMember]
        public int x_location;
        [DataMember]
        public int y_location;
    }

    /// <summary>
    /// The result of printing a document: file names and paths as strings, a data table carried as
    /// text, and signature details in a nested object that starts as a new instance.
    /// </summary>
    [DataContract]
    public class ABPrintDocumentResponse
    {
        [DataMember]
        public string data_table = "";
        [DataMember]
        public string destination_pdf_file_full_path = "";
        [DataMember]
        public ABPrintDocumentDigitalSignatureResponse digit_signature_info = new ABPrintDocumentDigitalSignatureResponse();
        [DataMember]
        public string fileName = "";
        [DataMember]
        public string fileName2 = "";
        [DataMember]
        public string user_Freidly_fileName = "";
    }

    /// <summary>
    /// A print format record; print_type and vtype are plain integer codes, and next_format_id
    /// holds another id as text.
    /// </summary>
    [DataContract]
    public class AbPrintFormat
    {
        [DataMember]
        public string format_data = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string next_format_id = "";
        [DataMember]
        public bool predefined;
        [DataMember]
        public int print_type;
        [DataMember]
        public int vtype;
    }

    /// <summary>
    /// Two strings returned for a printout, one an attachment path and one a document URL.
    /// </summary>
    [DataContract]
    public class AbPrintoutResponse
    {
        [DataMember]
        public string AttachmentPath = "";
        [DataMember]
        public string DocumentURL = "";
    }

    /// <summary>
    /// Bundles company, location and view objects with client time, user name and subtitle text;
    /// each object field starts as a new instance and each string as empty.
    /// </summary>
    [DataContract]
    public class ABReportHeader
    {
        [DataMember]
        public AbICompanyBasicInformation BasicSetup = new AbICompanyBasicInformation();
        [DataMember]
        public AbILocationInformation location = new AbILocationInformation();
        [DataMember]
        public bool print_location_address;
        [DataMember]
        public bool print_location_name;
        [DataMember]
        public AbIReportView view = new AbIReportView();
        [DataMember]
        public string DateTimeAtClient = "";
        [DataMember]
        public string user_name = "";
        [DataMember]
        public string sub_title = "";
    }

    /// <summary>
    /// Company, enterprise and user ids as strings with three integer codes for partner type,
    /// status and URL type.
    /// </summary>
    [DataContract]
    public class ABUrlInfo
    {
        [DataMember]
        public string company_id = "";
        [DataMember]
        public string enterprise_id = "";
        [DataMember]
        public int partner_type;
        [DataMember]
        public int status;
        [DataMember]
        public int url_type;
        [DataMember]
        public string user_id = "";
    }

    /// <summary>
    /// A named block of bytes for one attachment; the constructor below can fill the bytes from a
    /// file path.
    /// </summary>
    [DataContract]
    public class AttachmentInfo
    {
        [DataMember]
        public byte[] data;
        [DataMember]
        public string name = "";

        public AttachmentInfo() { }

        /// <summary>A file to attach: its name (a path gives its file name) and its bytes (read from the path when none are given and the file is there).</summary>
        public AttachmentInfo(string name, byte[] data)
        {
            // Bytes passed in win: with data given, name is kept exactly as passed, even a full
            // path, and no file is read.
            this.data = data;
            // A null name becomes empty, so name is never null after this constructor.
            this.name = name ?? "";
            // The file is read only when no bytes were given and name is an existing file;
            // otherwise data stays null.
            if (data == null && !string.IsNullOrWhiteSpace(name) && System.IO.File.Exists(name))
            {
                // Any read error from File.ReadAllBytes is not caught here and reaches the caller.
                this.data = System.IO.File.ReadAllBytes(name);
                // After a read, the path is cut to its file name, so "C:\docs\report.pdf" gives
                // name "report.pdf".
                this.name = System.IO.Path.GetFileName(name);
            }
        }
    }

    /// <summary>
    /// Extra dashboard figures; only a count of items at minimum level so far.
    /// </summary>
    [DataContract]
    public class DashboardDataAdditionalInfo
    {
        [DataMember]
        public int item_with_min_level_count;
    }

    /// <summary>
    /// Help text tied to a control key, both plain strings.
    /// </summary>
    [DataContract]
    public class HelpSystemConfiguration
    {
        [DataMember]
        public string ControlKey = "";
        [DataMember]
        public string HelpText = "";
    }

    /// <summary>
    /// Criteria for listing documents; the dates are strings whose format is not checked here.
    /// </summary>
    [DataContract]
    public class ListDocumentInput
    {
        [DataMember]
        public string branch_id = "";
        [DataMember]
        public AbDocumentStatus document_status;
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string master_id = "";
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public string to_date = "";
    }

    /// <summary>
    /// A table name and a field name, both as plain strings.
    /// </summary>
    [DataContract]
    public class MergeTableInfo
    {
        [DataMember]
        public string field_name = "";
        [DataMember]
        public string table_name = "";
    }

    public class NepaliDate
    {

        // Bikram Sambat months are solar: each starts on the day the sun enters the next sidereal sign
        // (Sankranti), Baisakh with Mesha; the day on which the sun enters the sign is the first of the
        // month. So the month of a day is the sign the sun stands in at the midnight that ends the day
        // in Nepal (UTC+5:45), its sidereal longitude taken from the low-precision solar formula
        // (about 0.01 degree) less the Lahiri ayanamsa. No table of the official calendar is at hand,
        // so a day on which the sun changes sign may fall in a month the published calendar puts a day
        // apart.
        private static readonly string[] MonthNames = { "Baisakh", "Jestha", "Asar", "Shrawan", "Bhadra", "Asoj", "Kartik", "Mangsir", "Poush", "Magh", "Falgun", "Chaitra" };

        /// <summary>
        /// Index 0 to 11 into MonthNames, with 0 for Baisakh; it is fixed when the object is built,
        /// so GetMonthName does no calculation.
        /// </summary>
        private readonly int month_index;

        public NepaliDate(DateTime date)
        {
            // The time of day is dropped and the calendar date is read as a Nepal date; midnight
            // ending it at UTC+5:45 is the next midnight less 345 minutes in UTC, so 13 April
            // gives 13 April 18:15 UTC. The DateTime Kind is ignored.
            DateTime day_end_utc = date.Date.AddDays(1).AddMinutes(-345);
            // n counts days from the J2000.0 epoch, 1 January 2000 at 12:00 UTC; for 2 January
            // 2000 the day end is 18:15 UTC, giving n = 1.26.
            double n = (day_end_utc - new DateTime(2000, 1, 1, 12, 0, 0)).TotalDays;
            // Mean longitude in degrees, growing about 0.9856 degrees a day; it is not reduced to
            // 0 to 360 here, because the reduction comes after the ayanamsa is taken off.
            double mean_longitude = 280.460 + 0.9856474 * n;
            // Converted to radians here because Math.Sin expects radians.
            double mean_anomaly = (357.528 + 0.9856003 * n) * Math.PI / 180;
            // The two sine terms are the equation of centre, in degrees, and bring the mean
            // longitude to the sun's true tropical longitude.
            double longitude = mean_longitude + 1.915 * Math.Sin(mean_anomaly) + 0.020 * Math.Sin(2 * mean_anomaly);
            // 23.853 degrees at J2000 plus 0.0139689 degrees a year, which is about 50.3 arc
            // seconds a year.
            double ayanamsa = 23.853 + 0.0139689 * (n / 365.25);
            // The C# % operator keeps the sign of the left operand, so a value is added and
            // reduced twice; for example -10 % 360 gives -10, plus 360 gives 350, and % 360 leaves
            // 350, within 0 to 360.
            double sidereal = ((longitude - ayanamsa) % 360 + 360) % 360;
            // Each sign spans 30 degrees, so 45.2 degrees gives 1, Jestha; the % 12 keeps the
            // index within 0 to 11.
            month_index = (int)(sidereal / 30) % 12;
        }

        /// <summary>Name of the Nepali (Bikram Sambat) month of the date.</summary>
        public string GetMonthName()
        {
            // Looks up the month stored at construction; the name is always one of the twelve in
            // MonthNames.
            return MonthNames[month_index];
        }
    }

    /// <summary>
    /// The same query held as text twice, one field per database kind the fields are named for.
    /// </summary>
    [DataContract]
    public class XMLQuery
    {
        [DataMember]
        public string MDB = "";
        [DataMember]
        public string MySQL = "";
    }
}
