/*
 * Declares the HR and payroll wire types: attendance records and the connection settings for an
 * attendance database, the employee master with its nested posting, salary, experience,
 * qualification and leave rows, tours, expense claims and their processing, and the payroll rule
 * and setup records. Each class is a [DataContract] whose [DataMember] fields, declared without
 * Name or Order, form its contract. Several also nest a static Column class of string constants.
 * AbIEmployeeMaster is the hub that embeds the other employee types, and the remark and expense
 * claim types route through AbDataClassHelper.Clean via SetDefaultValuesAndCleanData.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace ABGeneral
{
    [DataContract]
    public partial class ABAttendanceDBConnectionInfo
    {
        /// <summary>
        /// The connection travels as separate strings, with port a string as well, so no numeric
        /// check is applied to it on deserialization; password and query are ordinary string
        /// members and are serialized like the rest.
        /// </summary>
        [DataMember]
        public string db_name;
        [DataMember]
        public ABAttendanceIntegrationDBType db_type;
        [DataMember]
        public string file_path;
        [DataMember]
        public string password;
        [DataMember]
        public string port;
        [DataMember]
        public string query;
        [DataMember]
        public string server_name;
        [DataMember]
        public string user_name;
    }

    [DataContract]
    public partial class AbAttendenceProcess
    {
        /// <summary>
        /// Has the same time members as AbDailyAttendence but is keyed by emp_id and its own id
        /// instead of employee_id, and has no present flag; copying between the two needs emp_id
        /// and employee_id mapped by hand.
        /// </summary>
        [DataMember]
        public string emp_id;
        [DataMember]
        public string for_date;
        [DataMember]
        public string id;
        [DataMember]
        public string in_system_id;
        /// <summary>
        /// in_time, out_time and the shift times are strings, so any comparison or time arithmetic
        /// on them needs parsing first.
        /// </summary>
        [DataMember]
        public string in_time;
        [DataMember]
        public string out_system_id;
        [DataMember]
        public string out_time;
        [DataMember]
        public string shift_in_time;
        [DataMember]
        public string shift_out_time;
    }

    [DataContract]
    public partial class AbDailyAttendence
    {
        [DataMember]
        public string employee_id;
        [DataMember]
        public string for_date;
        [DataMember]
        public string in_system_id;
        [DataMember]
        public string in_time;
        [DataMember]
        public string out_system_id;
        [DataMember]
        public string out_time;
        /// <summary>
        /// present is false both when sent as false and when omitted.
        /// </summary>
        [DataMember]
        public bool present;
        [DataMember]
        public string shift_in_time;
        [DataMember]
        public string shift_out_time;
    }

    [DataContract]
    public partial class AbDailyAttendenceIntegration
    {
        /// <summary>
        /// The narrowest attendance shape: an employee_code string instead of an employee_id, plus
        /// date, in and out strings, so in this shape the code alone identifies the employee.
        /// </summary>
        [DataMember]
        public string employee_code;
        [DataMember]
        public string for_date;
        [DataMember]
        public string in_time;
        [DataMember]
        public string out_time;
    }

    [DataContract]
    public partial class AbEmployeeRemark
    {
        /// <summary>
        /// Passes this remark to AbDataClassHelper.Clean; defaults and cleanup come from there, not
        /// from this type, and the method is not part of the contract.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string Desription;
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id;
        /// <summary>
        /// Positive_Negative and Seriousness are ints with no enum behind them, so their allowed
        /// codes aren't declared here and an omitted value reads as 0.
        /// </summary>
        [DataMember]
        public int Positive_Negative;
        [DataMember]
        public int Seriousness;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbEndOfService
    {
        /// <summary>
        /// resignation_date and releaving_date are DateTime while vdate stays a string; a DateTime
        /// member that isn't sent deserializes as DateTime.MinValue.
        /// </summary>
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public string reason;
        [DataMember]
        public DateTime releaving_date;
        [DataMember]
        public DateTime resignation_date;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class ABHR_ITRule
    {
        /// <summary>
        /// No member sets Order, so DataContractSerializer writes them in ordinal name order;
        /// capitals sort before the underscore, so ConveyanceExemption through UptoSlab3TaxPer are
        /// written before _80CCD_DeductionAllow, the reverse of where they stand in the
        /// declaration.
        /// </summary>
        [DataMember]
        public double _80CCD_DeductionAllow;
        [DataMember]
        public double _80CDeductionAllow;
        [DataMember]
        public double _87A_DeductionAllow;
        [DataMember]
        public double _87A_DeductionAmount;
        [DataMember]
        public double ConveyanceExemption;
        [DataMember]
        public double ExemptedFemale;
        [DataMember]
        public double ExemptedMale;
        [DataMember]
        public int ExemptedMedicalAllowed;
        [DataMember]
        public double ExemptedTaxPer;
        [DataMember]
        public int Section24Deduction;
        /// <summary>
        /// The slab limits are split by Male and Female; slabs 1 and 2 use int while slab 3 uses
        /// double, so only the third limit can hold a fractional value.
        /// </summary>
        [DataMember]
        public int UptoSlab1Female;
        [DataMember]
        public int UptoSlab1Male;
        [DataMember]
        public double UptoSlab1TaxPer;
        [DataMember]
        public int UptoSlab2Female;
        [DataMember]
        public int UptoSlab2Male;
        [DataMember]
        public double UptoSlab2TaxPer;
        [DataMember]
        public double UptoSlab3Female;
        [DataMember]
        public double UptoSlab3Male;
        [DataMember]
        public double UptoSlab3TaxPer;
    }

    [DataContract]
    public partial class ABHR_LWFRule
    {
        /// <summary>
        /// All three members are doubles that read 0 when absent, so a rule received without them
        /// has 0 for both maximum amounts.
        /// </summary>
        [DataMember]
        public double employee_maximum_amount;
        [DataMember]
        public double employee_per;
        [DataMember]
        public double employer_maximum_amount;
    }

    [DataContract]
    public partial class ABHR_PFRule
    {
        /// <summary>
        /// Every member declared here has a same-named, same-typed counterpart in
        /// AbIHRPayrollStatutory, so name-based mapping copies this rule onto that setup without
        /// any renames.
        /// </summary>
        [DataMember]
        public double esi_max_amount;
        [DataMember]
        public double esi_rate_employee_per;
        [DataMember]
        public double esi_rate_employer_per;
        [DataMember]
        public double esi_rate_minimum;
        [DataMember]
        public AbRoundOffTypes esi_roundoff;
        [DataMember]
        public double lwf_max_amount;
        [DataMember]
        public double pf_max_amount;
        /// <summary>
        /// Each pf_rate_accnoN group has an _employer_per and a _minimum for N = 1, 2, 10, 21 and
        /// 22; only accno1 adds an _employee_per.
        /// </summary>
        [DataMember]
        public double pf_rate_accno10_employer_per;
        [DataMember]
        public double pf_rate_accno10_minimum;
        [DataMember]
        public double pf_rate_accno1_employee_per;
        [DataMember]
        public double pf_rate_accno1_employer_per;
        [DataMember]
        public double pf_rate_accno1_minimum;
        [DataMember]
        public double pf_rate_accno21_employer_per;
        [DataMember]
        public double pf_rate_accno21_minimum;
        [DataMember]
        public double pf_rate_accno22_employer_per;
        [DataMember]
        public double pf_rate_accno22_minimum;
        [DataMember]
        public double pf_rate_accno2_employer_per;
        [DataMember]
        public double pf_rate_accno2_minimum;
        [DataMember]
        public AbRoundOffTypes pf_roundoff;
    }

    [DataContract]
    public partial class ABHRPayFilter
    {
        /// <summary>
        /// department_ids, designation_ids, employees_ids and location_ids are single strings, not
        /// lists, so however several ids are packed into one is set by the code that builds and
        /// reads the filter.
        /// </summary>
        [DataMember]
        public string department_ids;
        [DataMember]
        public string designation_ids;
        [DataMember]
        public string employees_ids;
        /// <summary>
        /// for_date sits beside the from_date/to_date pair and the month/year pair; the type lets
        /// any mix of them be set at once.
        /// </summary>
        [DataMember]
        public string for_date;
        [DataMember]
        public string from_date;
        [DataMember]
        public bool is_process;
        [DataMember]
        public string location_ids;
        [DataMember]
        public int month;
        /// <summary>
        /// salary_wages is typed ABSalaryWages here but is a plain int on AbIEmployeeMaster, so
        /// comparing the two needs a conversion.
        /// </summary>
        [DataMember]
        public ABSalaryWages salary_wages;
        [DataMember]
        public string to_date;
        [DataMember]
        public int year;
    }

    [DataContract]
    public partial class ABHRPayInfo
    {
        /// <summary>
        /// Some member names match AbIEmployeeSalary exactly (ctc, in_hand, esi_employer,
        /// lwf_employer, pf_employer, tds, vpf, misc1 to misc10) while others differ, such as esi
        /// against esi_employee, pf against pf_employee, lwf against lwf_employee and prof_tax
        /// against professional_tax, so name-based copying between them leaves those at 0.
        /// </summary>
        [DataMember]
        public double advance;
        [DataMember]
        public double bonus;
        [DataMember]
        public double ctc;
        [DataMember]
        public string emp_id;
        [DataMember]
        public double esi;
        [DataMember]
        public double esi_employer;
        [DataMember]
        public double esi_on;
        [DataMember]
        public double in_hand;
        [DataMember]
        public double indemnity;
        [DataMember]
        public double leave_benefit;
        [DataMember]
        public double loan;
        [DataMember]
        public double lwf;
        [DataMember]
        public double lwf_employer;
        [DataMember]
        public double misc1;
        [DataMember]
        public double misc10;
        [DataMember]
        public double misc2;
        [DataMember]
        public double misc3;
        [DataMember]
        public double misc4;
        [DataMember]
        public double misc5;
        [DataMember]
        public double misc6;
        [DataMember]
        public double misc7;
        [DataMember]
        public double misc8;
        [DataMember]
        public double misc9;
        /// <summary>
        /// net_payable and in_hand are separate doubles; nothing in this type computes either from
        /// the other members, so they hold whatever the sender set.
        /// </summary>
        [DataMember]
        public double net_payable;
        [DataMember]
        public double ot_amount;
        /// <summary>
        /// paid_days is a double, so a fractional count such as 29.5 days is kept without rounding.
        /// </summary>
        [DataMember]
        public double paid_days;
        [DataMember]
        public double pf;
        /// <summary>
        /// The pf_acN members use the same account numbers as the pf_rate_accno members of the PF
        /// rule types (1, 2, 10, 21, 22), and pf_ac1 alone also has an _employer counterpart.
        /// </summary>
        [DataMember]
        public double pf_ac1;
        [DataMember]
        public double pf_ac10;
        [DataMember]
        public double pf_ac1_employer;
        [DataMember]
        public double pf_ac2;
        [DataMember]
        public double pf_ac21;
        [DataMember]
        public double pf_ac22;
        [DataMember]
        public double pf_employer;
        [DataMember]
        public double pf_on;
        [DataMember]
        public double prof_tax;
        [DataMember]
        public double tds;
        [DataMember]
        public double vpf;
    }

    [DataContract]
    public partial class ABHRPayrollITRules
    {
        /// <summary>
        /// Parallels ABHR_ITRule with underscore-style names and adds year. Under ordinal ordering
        /// the underscore-led members are written first, and upto_Slab1_female, the one name with a
        /// capital after its prefix, is written before upto_slab1_male because S sorts before s.
        /// </summary>
        [DataMember]
        public double _80CCD_deduction_allow;
        [DataMember]
        public double _80CD_deduction_allow;
        [DataMember]
        public double _87A_deduction_allow;
        [DataMember]
        public double _87A_deduction_amount;
        [DataMember]
        public double conveyance_exemption;
        [DataMember]
        public double exempted_female;
        [DataMember]
        public double exempted_male;
        [DataMember]
        public int exempted_medical_allowed;
        [DataMember]
        public double exempted_tax_per;
        [DataMember]
        public int section24_deduction;
        [DataMember]
        public int upto_Slab1_female;
        [DataMember]
        public int upto_slab1_male;
        [DataMember]
        public double upto_slab1_tax_per;
        [DataMember]
        public int upto_slab2_female;
        [DataMember]
        public int upto_slab2_male;
        [DataMember]
        public double upto_slab2_tax_per;
        [DataMember]
        public double upto_slab3_female;
        [DataMember]
        public double upto_slab3_male;
        [DataMember]
        public double upto_slab3_tax_per;
        [DataMember]
        public int year;
    }

    [DataContract]
    public partial class AbIEmployeeExperience
    {
        /// <summary>Column names of the rows this class is read from.</summary>
        public static class Column
        {
            /// <summary>
            /// Each constant's value equals its name, and the nine constants match the class's nine
            /// fields one for one. Being const, these strings are copied into calling code at
            /// compile time, so changing one requires rebuilding every caller.
            /// </summary>
            public const string company_name = "company_name";
            public const string designation = "designation";
            public const string from_date = "from_date";
            public const string id = "id";
            public const string period_month = "period_month";
            public const string period_year = "period_year";
            public const string place = "place";
            public const string reason_of_leaving = "reason_of_leaving";
            public const string to_date = "to_date";
        }

        [DataMember]
        public string company_name;
        [DataMember]
        public string designation;
        [DataMember]
        public string from_date;
        [DataMember]
        public string id;
        [DataMember]
        public int period_month;
        [DataMember]
        public int period_year;
        [DataMember]
        public string place;
        [DataMember]
        public string reason_of_leaving;
        [DataMember]
        public string to_date;
    }

    [DataContract]
    public partial class AbIEmployeeLateEarlyRule
    {
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        /// <summary>
        /// Each AbIFLName pairs an AbLanguage with a name, so names can be held per language
        /// alongside the plain name member.
        /// </summary>
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public bool inactive;
        [DataMember]
        public int monthly_allowed_points;
        [DataMember]
        public string name;
        /// <summary>
        /// The four upto_N ints each stand next to a points_N int, and points_for_one_day_deduction
        /// and monthly_allowed_points are ints too, so none of these values can be fractional.
        /// </summary>
        [DataMember]
        public int points_1;
        [DataMember]
        public int points_2;
        [DataMember]
        public int points_3;
        [DataMember]
        public int points_4;
        [DataMember]
        public int points_for_one_day_deduction;
        [DataMember]
        public bool predefined;
        [DataMember]
        public int upto_1;
        [DataMember]
        public int upto_2;
        [DataMember]
        public int upto_3;
        [DataMember]
        public int upto_4;
    }

    [DataContract]
    public partial class AbIEmployeeLeave
    {
        /// <summary>Column names of the rows this class is read from.</summary>
        public static class Column
        {
            /// <summary>
            /// Three constants, one per field, each equal to that field's name.
            /// </summary>
            public const string applicable = "applicable";
            public const string id = "id";
            public const string leave_id = "leave_id";
        }

        /// <summary>
        /// applicable defaults to false, so a leave row created or received without it reads as not
        /// applicable.
        /// </summary>
        [DataMember]
        public bool applicable;
        [DataMember]
        public string id;
        [DataMember]
        public string leave_id;
    }

    [DataContract]
    public partial class AbIEmployeeMaster
    {
        /// <summary>Column names of the rows this class is read from.</summary>
        public static class Column
        {
            /// <summary>
            /// Most constants equal the name of a field, but some have no same-named field: bank_id
            /// and bank_name, billing_item_id and billing_item_name, skill_set_id and
            /// skill_set_name, every current_ constant, every permanent_ constant except
            /// permanent_address, and udf1 to udf5.
            /// </summary>
            public const string aadhar_card_no = "aadhar_card_no";
            public const string ac_holder_name = "ac_holder_name";
            public const string allow_mobile_access = "allow_mobile_access";
            public const string anniversary = "anniversary";
            public const string bank_ac_no = "bank_ac_no";
            public const string bank_banrch = "bank_banrch";
            public const string bank_id = "bank_id";
            public const string bank_name = "bank_name";
            public const string billing_item_id = "billing_item_id";
            public const string billing_item_name = "billing_item_name";
            public const string blood_group = "blood_group";
            public const string card_no = "card_no";
            public const string cell_no = "cell_no";
            public const string city_type = "city_type";
            public const string civil_id_no = "civil_id_no";
            public const string confirmation_date = "confirmation_date";
            public const string current_address = "current_address";
            public const string current_city_id = "current_city_id";
            public const string current_country = "current_country";
            public const string current_email = "current_email";
            public const string current_latitude = "current_latitude";
            public const string current_longitude = "current_longitude";
            public const string current_phone = "current_phone";
            public const string current_pin = "current_pin";
            public const string current_state_id = "current_state_id";
            public const string dl_no = "dl_no";
            public const string dl_valid_upto = "dl_valid_upto";
            public const string dob = "dob";
            public const string emailid = "emailid";
            public const string emergency_contact_name = "emergency_contact_name";
            public const string esi_applicable = "esi_applicable";
            public const string esi_no = "esi_no";
            public const string esi_start_date = "esi_start_date";
            public const string father_name = "father_name";
            public const string id = "id";
            public const string image = "image";
            public const string joining_date = "joining_date";
            public const string left_date = "left_date";
            public const string lwf_applicable = "lwf_applicable";
            public const string marital_status = "marital_status";
            public const string mobile_access_password = "mobile_access_password";
            public const string mother_name = "mother_name";
            public const string name = "name";
            public const string nationality = "nationality";
            public const string notice_days = "notice_days";
            public const string overtime_applicable = "overtime_applicable";
            public const string pan_no = "pan_no";
            public const string passport_no = "passport_no";
            public const string passport_valid_upto = "passport_valid_upto";
            /// <summary>
            /// permanent_address is the only one of the address-group constants whose name matches
            /// a field, and that field is an ABAddressInfo rather than a string.
            /// </summary>
            public const string permanent_address = "permanent_address";
            public const string permanent_city_id = "permanent_city_id";
            public const string permanent_country = "permanent_country";
            public const string permanent_email = "permanent_email";
            public const string permanent_latitude = "permanent_latitude";
            public const string permanent_longitude = "permanent_longitude";
            public const string permanent_phone = "permanent_phone";
            public const string permanent_pin = "permanent_pin";
            public const string permanent_state_id = "permanent_state_id";
            public const string pf_applicable = "pf_applicable";
            public const string pf_no = "pf_no";
            public const string pf_start_date = "pf_start_date";
            public const string phone_no = "phone_no";
            public const string probation_months = "probation_months";
            public const string prof_tax_applicable = "prof_tax_applicable";
            public const string relation = "relation";
            public const string religion = "religion";
            public const string salary_wages = "salary_wages";
            public const string sex = "sex";
            public const string skill_set_id = "skill_set_id";
            public const string skill_set_name = "skill_set_name";
            public const string sourcing = "sourcing";
            public const string spouse_name = "spouse_name";
            public const string swift_code = "swift_code";
            public const string uan_no = "uan_no";
            /// <summary>
            /// udf1 to udf5 have no fields of their own names; this class keeps its custom values
            /// in udf_list, a List&lt;string&gt; with no fixed length.
            /// </summary>
            public const string udf1 = "udf1";
            public const string udf2 = "udf2";
            public const string udf3 = "udf3";
            public const string udf4 = "udf4";
            public const string udf5 = "udf5";
            public const string visa_valid_upto = "visa_valid_upto";
            public const string voter_card_no = "voter_card_no";
        }

        /// <summary>
        /// Fields with no same-named constant in Column are attachments, bank, billing_item,
        /// code_config, experience, fl_names, image_url, leaves, posting, qualification, salary,
        /// skill_set, temp_address and udf_list; experience, leaves, posting, qualification and
        /// salary have Column classes in their own types.
        /// </summary>
        [DataMember]
        public string aadhar_card_no;
        [DataMember]
        public string ac_holder_name;
        [DataMember]
        public bool allow_mobile_access;
        [DataMember]
        public string anniversary;
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue bank = new AbIIDValue();
        [DataMember]
        public string bank_ac_no;
        [DataMember]
        public string bank_banrch;
        [DataMember]
        public AbIIDValue billing_item = new AbIIDValue();
        /// <summary>
        /// blood_group, city_type, marital_status, salary_wages and sex are ints, not enums, so
        /// their codes aren't listed in this type and 0 is what an omitted value reads as.
        /// </summary>
        [DataMember]
        public int blood_group;
        [DataMember]
        public string card_no;
        [DataMember]
        public string cell_no;
        [DataMember]
        public int city_type;
        [DataMember]
        public string civil_id_no;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string confirmation_date;
        [DataMember]
        public string dl_no;
        [DataMember]
        public string dl_valid_upto;
        [DataMember]
        public string dob;
        [DataMember]
        public string emailid;
        [DataMember]
        public string emergency_contact_name;
        [DataMember]
        public bool esi_applicable;
        [DataMember]
        public string esi_no;
        [DataMember]
        public string esi_start_date;
        [DataMember]
        public List<AbIEmployeeExperience> experience = new List<AbIEmployeeExperience>();
        [DataMember]
        public string father_name;
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        /// <summary>
        /// image carries raw bytes and image_url a string; both can be filled, and the bytes are
        /// written into every serialized copy of the master.
        /// </summary>
        [DataMember]
        public byte[] image;
        [DataMember]
        public string image_url;
        [DataMember]
        public string joining_date;
        [DataMember]
        public List<AbIEmployeeLeave> leaves = new List<AbIEmployeeLeave>();
        [DataMember]
        public string left_date;
        [DataMember]
        public bool lwf_applicable;
        [DataMember]
        public int marital_status;
        [DataMember]
        public string mobile_access_password;
        [DataMember]
        public string mother_name;
        [DataMember]
        public string name;
        [DataMember]
        public string nationality;
        [DataMember]
        public int notice_days;
        [DataMember]
        public bool overtime_applicable;
        [DataMember]
        public string pan_no;
        [DataMember]
        public string passport_no;
        [DataMember]
        public string passport_valid_upto;
        [DataMember]
        public ABAddressInfo permanent_address = new ABAddressInfo();
        [DataMember]
        public bool pf_applicable;
        [DataMember]
        public string pf_no;
        [DataMember]
        public string pf_start_date;
        [DataMember]
        public string phone_no;
        /// <summary>
        /// posting and salary are single nested objects, not lists, so a master carries one
        /// AbIEmployeePosting and one AbIEmployeeSalary at a time even though each of those has an
        /// effective_from member.
        /// </summary>
        [DataMember]
        public AbIEmployeePosting posting = new AbIEmployeePosting();
        [DataMember]
        public int probation_months;
        [DataMember]
        public bool prof_tax_applicable;
        /// <summary>
        /// qualification, experience and leaves are lists created on construction; a deserialized
        /// master that omits one has null there rather than an empty list.
        /// </summary>
        [DataMember]
        public List<AbIEmployeeQualification> qualification = new List<AbIEmployeeQualification>();
        [DataMember]
        public string relation;
        [DataMember]
        public string religion;
        [DataMember]
        public AbIEmployeeSalary salary = new AbIEmployeeSalary();
        [DataMember]
        public int salary_wages;
        [DataMember]
        public int sex;
        [DataMember]
        public AbIIDValue skill_set = new AbIIDValue();
        [DataMember]
        public string sourcing;
        [DataMember]
        public string spouse_name;
        [DataMember]
        public string swift_code;
        [DataMember]
        public ABAddressInfo temp_address = new ABAddressInfo();
        [DataMember]
        public string uan_no;
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string visa_valid_upto;
        [DataMember]
        public string voter_card_no;
    }

    [DataContract]
    public partial class AbIEmployeePosting
    {
        /// <summary>Column names of the rows this class is read from.</summary>
        public static class Column
        {
            /// <summary>
            /// The 17 constants are an _id and a _name for each of the eight AbIIDValue field names
            /// (8 × 2 = 16) plus effective_from; none of them equals an AbIIDValue field name
            /// itself.
            /// </summary>
            public const string branch_id = "branch_id";
            public const string branch_name = "branch_name";
            public const string category_id = "category_id";
            public const string category_name = "category_name";
            public const string department_id = "department_id";
            public const string department_name = "department_name";
            public const string designation_id = "designation_id";
            public const string designation_name = "designation_name";
            public const string early_out_rule_id = "early_out_rule_id";
            public const string early_out_rule_name = "early_out_rule_name";
            public const string effective_from = "effective_from";
            public const string late_in_rule_id = "late_in_rule_id";
            public const string late_in_rule_name = "late_in_rule_name";
            public const string reporting_to_id = "reporting_to_id";
            public const string reporting_to_name = "reporting_to_name";
            public const string shift_id = "shift_id";
            public const string shift_name = "shift_name";
        }

        /// <summary>
        /// Every member except effective_from is an AbIIDValue created on construction, so a new
        /// posting has no null references until deserialization leaves one out.
        /// </summary>
        [DataMember]
        public AbIIDValue branch = new AbIIDValue();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbIIDValue department = new AbIIDValue();
        [DataMember]
        public AbIIDValue designation = new AbIIDValue();
        [DataMember]
        public AbIIDValue early_out_rule = new AbIIDValue();
        [DataMember]
        public string effective_from;
        [DataMember]
        public AbIIDValue late_in_rule = new AbIIDValue();
        [DataMember]
        public AbIIDValue reporting_to = new AbIIDValue();
        [DataMember]
        public AbIIDValue shift = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIEmployeeQualification
    {
        /// <summary>Column names of the rows this class is read from.</summary>
        public static class Column
        {
            /// <summary>
            /// Five constants, one per field, each equal to that field's name.
            /// </summary>
            public const string degree = "degree";
            public const string id = "id";
            public const string institute = "institute";
            public const string passing_year = "passing_year";
            public const string score = "score";
        }

        [DataMember]
        public string degree;
        [DataMember]
        public string id;
        [DataMember]
        public string institute;
        /// <summary>
        /// passing_year is an int while score is a double, so a score such as 72.5 keeps its
        /// fraction.
        /// </summary>
        [DataMember]
        public int passing_year;
        [DataMember]
        public double score;
    }

    [DataContract]
    public partial class AbIEmployeeSalary
    {
        /// <summary>Column names of the rows this class is read from.</summary>
        public static class Column
        {
            /// <summary>
            /// The constants cover every field of the class except employee_id and vpf, and each
            /// constant's value equals its name.
            /// </summary>
            public const string ctc = "ctc";
            public const string effective_from = "effective_from";
            public const string esi_employee = "esi_employee";
            public const string esi_employer = "esi_employer";
            public const string in_hand = "in_hand";
            public const string lwf_employee = "lwf_employee";
            public const string lwf_employer = "lwf_employer";
            public const string misc1 = "misc1";
            public const string misc10 = "misc10";
            public const string misc2 = "misc2";
            public const string misc3 = "misc3";
            public const string misc4 = "misc4";
            public const string misc5 = "misc5";
            public const string misc6 = "misc6";
            public const string misc7 = "misc7";
            public const string misc8 = "misc8";
            public const string misc9 = "misc9";
            public const string pf_employee = "pf_employee";
            public const string pf_employer = "pf_employer";
            public const string professional_tax = "professional_tax";
            public const string tds = "tds";
        }

        /// <summary>
        /// ctc, in_hand and the statutory amounts are independent doubles; nothing in this type
        /// derives in_hand from ctc and the deductions, so each holds whatever the sender set.
        /// </summary>
        [DataMember]
        public double ctc;
        [DataMember]
        public string effective_from;
        [DataMember]
        public string employee_id;
        [DataMember]
        public double esi_employee;
        [DataMember]
        public double esi_employer;
        [DataMember]
        public double in_hand;
        [DataMember]
        public double lwf_employee;
        [DataMember]
        public double lwf_employer;
        [DataMember]
        public double misc1;
        [DataMember]
        public double misc10;
        [DataMember]
        public double misc2;
        [DataMember]
        public double misc3;
        [DataMember]
        public double misc4;
        [DataMember]
        public double misc5;
        [DataMember]
        public double misc6;
        [DataMember]
        public double misc7;
        [DataMember]
        public double misc8;
        [DataMember]
        public double misc9;
        [DataMember]
        public double pf_employee;
        [DataMember]
        public double pf_employer;
        [DataMember]
        public double professional_tax;
        [DataMember]
        public double tds;
        [DataMember]
        public double vpf;
    }

    [DataContract]
    public partial class AbIEmployeeShift
    {
        /// <summary>
        /// in_time and out_time are strings, like the shift_in_time and shift_out_time members of
        /// the attendance types, so any time arithmetic on them needs parsing first.
        /// </summary>
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public List<AbIFLName> fl_names = new List<AbIFLName>();
        [DataMember]
        public string id;
        [DataMember]
        public string in_time;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string name;
        [DataMember]
        public string out_time;
        [DataMember]
        public bool predefined;
    }

    [DataContract]
    public partial class AbIEmployeeTour
    {
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// The tour keeps its lines in detail, each AbIEmployeeTourDetail with its own VDate, so
        /// lines can carry dates different from the tour's vdate.
        /// </summary>
        [DataMember]
        public List<AbIEmployeeTourDetail> detail = new List<AbIEmployeeTourDetail>();
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbIEmployeeTourDetail
    {
        /// <summary>
        /// These members start with capitals except remark, and lower-case letters sort after all
        /// capitals in ordinal order, so DataContractSerializer writes Category, Charges, ID, VDate
        /// and VistingPlace before remark.
        /// </summary>
        [DataMember]
        public AbTourExpenseCategory Category;
        /// <summary>
        /// Charges is a double that reads 0 when omitted, so a line with no charge sent looks the
        /// same as one charged zero.
        /// </summary>
        [DataMember]
        public double Charges;
        [DataMember]
        public string ID;
        [DataMember]
        public string remark;
        [DataMember]
        public string VDate;
        [DataMember]
        public string VistingPlace;
    }

    [DataContract]
    public partial class AbIExpenseClaim
    {
        /// <summary>
        /// Passes the whole claim to AbDataClassHelper.Clean; AbIExpenseClaimDetail declares its
        /// own SetDefaultValuesAndCleanData, which the entries of detail can be given individually.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        /// <summary>
        /// attribute1 to attribute5 exist with the same names and types on the claim and on each
        /// AbIExpenseClaimDetail, so header values can be copied down to lines by name.
        /// </summary>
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
        /// <summary>
        /// cash_bank_gl and cheque_no also appear under the same names and types on
        /// AbIExpenseClaimProcess.
        /// </summary>
        [DataMember]
        public AbIIDValue cash_bank_gl = new AbIIDValue();
        [DataMember]
        public string cheque_no;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public List<AbIExpenseClaimDetail> detail = new List<AbIExpenseClaimDetail>();
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        /// <summary>
        /// processed defaults to false, so an omitted flag reads as not processed.
        /// </summary>
        [DataMember]
        public bool processed;
        [DataMember]
        public string remark;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class AbIExpenseClaimDetail
    {
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// amount and approved_amount are separate doubles; a line can hold an approved_amount of
        /// 80 against an amount of 100, and nothing in this type bounds one by the other.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public string approval_remark;
        [DataMember]
        public double approved_amount;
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
        public AbIIDValue expese_head = new AbIIDValue();
        [DataMember]
        public AbIIDValue expese_head_master = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public AbILedgerInfo ledger_info = new AbILedgerInfo();
        [DataMember]
        public string remark;
    }

    [DataContract]
    public partial class AbIExpenseClaimProcess
    {
        /// <summary>
        /// Refers to its claim through claim_no and lists per-line values in detail; each
        /// AbIExpenseClaimProcessDetail carries approval_remark, approved_amount and id, names that
        /// match members of AbIExpenseClaimDetail.
        /// </summary>
        [DataMember]
        public AbIIDValue cash_bank_gl = new AbIIDValue();
        [DataMember]
        public string cheque_no;
        [DataMember]
        public AbIIDValue claim_no = new AbIIDValue();
        [DataMember]
        public List<AbIExpenseClaimProcessDetail> detail = new List<AbIExpenseClaimProcessDetail>();
        /// <summary>
        /// ledger_attribute_list is a list of AbIIDValue created on construction; like the other
        /// initialized lists, it is null after deserialization when omitted.
        /// </summary>
        [DataMember]
        public List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
        /// <summary>
        /// vdate is a DateTime here but a string on AbIExpenseClaim, so moving a value between the
        /// two needs parsing or formatting.
        /// </summary>
        [DataMember]
        public DateTime vdate;
    }

    [DataContract]
    public partial class AbIExpenseClaimProcessDetail
    {
        [DataMember]
        public string approval_remark;
        [DataMember]
        public double approved_amount;
        [DataMember]
        public string id;
    }

    [DataContract]
    public partial class AbIFLName
    {
        /// <summary>
        /// The fl_names lists of AbIEmployeeMaster, AbIEmployeeShift and AbIEmployeeLateEarlyRule
        /// hold these pairs; the type allows two entries with the same language.
        /// </summary>
        [DataMember]
        public AbLanguage language;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class AbIHolidays
    {
        /// <summary>
        /// from_date and to_date are strings, so a holiday range is compared or expanded into days
        /// only by code that parses them.
        /// </summary>
        [DataMember]
        public string description;
        [DataMember]
        public string from_date;
        [DataMember]
        public string to_date;
    }

    [DataContract]
    public partial class AbIHRPayrollOthers
    {
        /// <summary>
        /// applicable_project_attributes_in_timesheet and salary_allocation_project_attributes are
        /// single strings, while employee_master_udf and timesheet_attribute are lists of
        /// ABCustomFields created on construction.
        /// </summary>
        [DataMember]
        public string applicable_project_attributes_in_timesheet;
        [DataMember]
        public ABAttendance attendance;
        [DataMember]
        public ABAttendanceIntegrationDBType attendance_integration_db_type;
        [DataMember]
        public List<ABCustomFields> employee_master_udf = new List<ABCustomFields>();
        [DataMember]
        public ABDayOfWeek first_weekly_off;
        [DataMember]
        public ABLeaveDeductionBasedOn leave_deduction_based_on;
        /// <summary>
        /// no_of_days is a double, so a fractional value such as 26.5 is kept as sent.
        /// </summary>
        [DataMember]
        public double no_of_days;
        [DataMember]
        public ABOffCompensateMode off_compensate_mode;
        /// <summary>
        /// payroll_cutoff_date is an int, unlike the string dates used elsewhere in this file, and
        /// reads 0 when omitted.
        /// </summary>
        [DataMember]
        public int payroll_cutoff_date;
        [DataMember]
        public string salary_allocation_project_attributes;
        [DataMember]
        public ABSalaryPostingBranch salary_posting_branch;
        [DataMember]
        public ABDayOfWeek second_weekly_off;
        [DataMember]
        public ABPaySuppressHolidayWOffFor suppress_wo_holiday_for;
        [DataMember]
        public List<ABCustomFields> timesheet_attribute = new List<ABCustomFields>();
        [DataMember]
        public ABTimesheetBillingOption timesheet_billing_option;
        [DataMember]
        public ABTimesheetInputMode timesheet_input_mode;
    }

    [DataContract]
    public partial class AbIHRPayrollOvertime
    {
        /// <summary>
        /// hours_per_month and minimum_ot_hours are doubles, so half hours such as 0.5 fit;
        /// ot_applicable defaults to false when omitted.
        /// </summary>
        [DataMember]
        public double hours_per_month;
        [DataMember]
        public double minimum_ot_hours;
        [DataMember]
        public ABNegativeOverTimeEnum negative_ot;
        [DataMember]
        public bool ot_applicable;
        [DataMember]
        public ABOverTimeEnum overtime_for;
        [DataMember]
        public AbRoundOffTypes roundoff;
    }

    [DataContract]
    public partial class AbIHRPayrollSalary
    {
        [DataMember]
        public ABBillSetupAddDeduct add_deduct;
        [DataMember]
        public string alias;
        [DataMember]
        public string description;
        [DataMember]
        public bool editable;
        [DataMember]
        public bool presence_dependent;
        [DataMember]
        public AbRoundOffTypes roundoff;
        [DataMember]
        public ABSalaryComoponentType salary_component;
        [DataMember]
        public AbIIDValue salary_posting_gl = new AbIIDValue();
        /// <summary>
        /// seq is the only ordering member in this type, so where several components are listed,
        /// their order comes from comparing seq values.
        /// </summary>
        [DataMember]
        public int seq;
        [DataMember]
        public bool taxable;
        [DataMember]
        public AbIIDValue wages_posting_gl = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIHRPayrollStatutory
    {
        /// <summary>
        /// Each statutory block has its own _applicable flag (esi, lwf, pf, pt, tds, vpf); the rate
        /// and roundoff members keep their values even when their flag is false, since nothing in
        /// this type ties them together.
        /// </summary>
        [DataMember]
        public bool esi_applicable;
        /// <summary>
        /// esi_calculation, pf_calculation and pt_calculation are strings, so their content is
        /// interpreted only by whatever code evaluates them.
        /// </summary>
        [DataMember]
        public string esi_calculation;
        [DataMember]
        public double esi_max_amount;
        [DataMember]
        public double esi_rate_employee_per;
        [DataMember]
        public double esi_rate_employer_per;
        [DataMember]
        public double esi_rate_minimum;
        [DataMember]
        public AbRoundOffTypes esi_roundoff;
        [DataMember]
        public bool lwf_applicable;
        [DataMember]
        public double lwf_max_amount;
        [DataMember]
        public bool pf_admin_charges_part_of_ctc;
        [DataMember]
        public bool pf_applicable;
        [DataMember]
        public string pf_calculation;
        /// <summary>
        /// pf_employee_per and pf_employer_per sit beside the account-level pf_rate_accno
        /// percentages shared with ABHR_PFRule, and are independent doubles that read 0 when
        /// omitted.
        /// </summary>
        [DataMember]
        public double pf_employee_per;
        [DataMember]
        public double pf_employer_per;
        [DataMember]
        public double pf_max_amount;
        [DataMember]
        public double pf_rate_accno10_employer_per;
        [DataMember]
        public double pf_rate_accno10_minimum;
        [DataMember]
        public double pf_rate_accno1_employee_per;
        [DataMember]
        public double pf_rate_accno1_employer_per;
        [DataMember]
        public double pf_rate_accno1_minimum;
        [DataMember]
        public double pf_rate_accno21_employer_per;
        [DataMember]
        public double pf_rate_accno21_minimum;
        [DataMember]
        public double pf_rate_accno22_employer_per;
        [DataMember]
        public double pf_rate_accno22_minimum;
        [DataMember]
        public double pf_rate_accno2_employer_per;
        [DataMember]
        public double pf_rate_accno2_minimum;
        [DataMember]
        public AbRoundOffTypes pf_roundoff;
        [DataMember]
        public bool pt_applicable;
        [DataMember]
        public string pt_calculation;
        [DataMember]
        public AbRoundOffTypes pt_roundoff;
        [DataMember]
        public bool tds_applicable;
        [DataMember]
        public AbRoundOffTypes tds_roundoff;
        [DataMember]
        public bool vpf_applicable;
    }
}
