/*
 * Defines the data contracts that carry HR questions, salary posting, support tickets, timesheets,
 * leave transactions, monthly attendance, training and professional-tax data. Members are marked
 * [DataMember], so the field names form the serialized shape. Four voucher-style types,
 * AbITimesheet, AbLeaveAdjustment, AbLeaveApplication and AbLeaveEncashment, implement
 * IABAPIClasses by handing themselves to AbDataClassHelper.Clean and AbVoucherHelper.
 * AbISupportTicket and AbMonthlyAttendence check their own fields instead. Their checks run in a
 * fixed order and return AbDataClassHelper.Invalid for the first failing field, or
 * AbDataClassHelper.Valid once every check passes.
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
    /// A question as submitted. The submitter appears twice, as the free-text submitted_by and as
    /// the id/value pair user, and question_date is a plain string whose format is left to the
    /// sender.
    /// </summary>
    [DataContract]
    public class AbIQuestion
    {
        [DataMember]
        public string description = "";
        [DataMember]
        public string question_date = "";
        [DataMember]
        public string subject = "";
        [DataMember]
        public string submitted_by = "";
        [DataMember]
        public AbIIDValue user = new AbIIDValue();
    }

    /// <summary>
    /// Pairs one question with its answers under question_id. A new instance starts with an empty
    /// answer list, not null, so callers can add answers straight away.
    /// </summary>
    [DataContract]
    public class AbIQuestionWithAnswer
    {
        [DataMember]
        public List<AbIAnswer> answer = new List<AbIAnswer>();
        [DataMember]
        public AbIQuestion question = new AbIQuestion();
        [DataMember]
        public string question_id = "";
    }

    /// <summary>
    /// Ten independent percentage slots, misc1_per to misc10_per, each defaulting to 0. Nothing
    /// here limits their range or requires them to add up to any total.
    /// </summary>
    [DataContract]
    public class AbISalaryComponentsPercentage
    {
        [DataMember]
        public double misc10_per;
        [DataMember]
        public double misc1_per;
        [DataMember]
        public double misc2_per;
        [DataMember]
        public double misc3_per;
        [DataMember]
        public double misc4_per;
        [DataMember]
        public double misc5_per;
        [DataMember]
        public double misc6_per;
        [DataMember]
        public double misc7_per;
        [DataMember]
        public double misc8_per;
        [DataMember]
        public double misc9_per;
    }

    /// <summary>
    /// The period and voucher settings for a salary posting. month and year are plain ints with no
    /// range check in this class, unlike AbMonthlyAttendence, which rejects values outside 1 to 12
    /// and 1900 to 9999.
    /// </summary>
    [DataContract]
    public class AbISalaryPost
    {
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public int month;
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public int year;
    }

    /// <summary>
    /// A support request together with its scheduling and closure fields. Only the content checked
    /// in IsValid is enforced; status, type, category and the other enum members are accepted as
    /// sent.
    /// </summary>
    [DataContract]
    public class AbISupportTicket
    {
        [DataMember]
        public ABApplicationType application;
        /// <summary>
        /// Unlike the string members, attachment has no initializer, so it is null until a file is
        /// attached; file_name is stored separately and is not checked against it.
        /// </summary>
        [DataMember]
        public byte[] attachment;
        [DataMember]
        public ABSupportCategory category;
        [DataMember]
        public string closure_remark = "";
        [DataMember]
        public string company_id = "";
        [DataMember]
        public string description = "";
        [DataMember]
        public int duration;
        [DataMember]
        public string enterprise_id = "";
        [DataMember]
        public string file_name = "";
        [DataMember]
        public string manager_id = "";
        [DataMember]
        public AbCommunicationModule modules;
        [DataMember]
        public string phone_no = "";
        [DataMember]
        public string prefered_datetime = "";
        [DataMember]
        public string prefered_datetime_upto = "";
        [DataMember]
        public AbSupportTicketLanguage prefered_language;
        [DataMember]
        public ABSupportStatus status;
        [DataMember]
        public string subject = "";
        [DataMember]
        public string target_datetime = "";
        [DataMember]
        public ABSupportType type;

        /// <summary>
        /// Validates in a fixed order and stops at the first failure, so the error names only one
        /// field even when several are bad. The vtype argument is not consulted by these checks.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete)
        {
            // The enterprise GUID is checked before the delete shortcut, so a delete request still
            // has to carry a valid enterprise_id while skipping every content check below.
            if (!AbValidateData.IsValidGUID(enterprise_id)) return AbDataClassHelper.Invalid("enterprise_id");
            if (is_delete) return AbDataClassHelper.Valid();
            if (string.IsNullOrWhiteSpace(subject)) return AbDataClassHelper.Invalid("subject");
            if (string.IsNullOrWhiteSpace(description)) return AbDataClassHelper.Invalid("description");
            // The number is optional; when given, its trimmed value must be an optional leading
            // plus followed by 7 to 20 digits, spaces or hyphens. For example, "+1 555-0100" has
            // ten characters after the plus and passes, while "12345" has only five and fails.
            if (!string.IsNullOrWhiteSpace(phone_no) && !System.Text.RegularExpressions.Regex.IsMatch(phone_no.Trim(), @"^\+?[0-9 \-]{7,20}$")) return AbDataClassHelper.Invalid("phone_no");
            // Both preferred times are optional and are validated separately with
            // AbDataClassHelper.IsDate; their order relative to each other is not compared here.
            if (!string.IsNullOrWhiteSpace(prefered_datetime) && !AbDataClassHelper.IsDate(prefered_datetime)) return AbDataClassHelper.Invalid("prefered_datetime");
            if (!string.IsNullOrWhiteSpace(prefered_datetime_upto) && !AbDataClassHelper.IsDate(prefered_datetime_upto)) return AbDataClassHelper.Invalid("prefered_datetime_upto");
            // Only negative durations are rejected; zero is accepted.
            if (duration < 0) return AbDataClassHelper.Invalid("duration");
            return AbDataClassHelper.Valid();
        }
    }

    /// <summary>
    /// One chosen option, stored as an int, for the question named by question_id.
    /// </summary>
    [DataContract]
    public class AbITestAnswer
    {
        [DataMember]
        public int answer_option;
        [DataMember]
        public string question_id = "";
    }

    /// <summary>
    /// A timesheet voucher: a header holding employee, location, dates and voucher numbering, plus
    /// a list of detail rows, each of which can name its own employee and timesheet_date.
    /// </summary>
    [DataContract]
    public class AbITimesheet : IABAPIClasses
    {
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public List<AbITimesheetDetail> detail = new List<AbITimesheetDetail>();
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public string timesheet_date = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        /// <summary>
        /// Cleaning is handed to AbDataClassHelper.Clean with this object; the detail rows have
        /// their own clean method.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// One row of work hours, booked against optional dimensions (customer, project, activity,
    /// site, work order and five attributes). hours is a double, so fractional hours can be
    /// entered.
    /// </summary>
    [DataContract]
    public class AbITimesheetDetail
    {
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
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public double hours;
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue project_activity = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public string timesheet_date = "";
        [DataMember]
        public AbIIDValue work_order = new AbIIDValue();

        /// <summary>
        /// Row-level cleaning, separate from the header's call in AbITimesheet.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }

    /// <summary>
    /// A training request form made up entirely of strings. Nothing here validates the email, phone
    /// or requested date.
    /// </summary>
    [DataContract]
    public class AbITrainingInfo
    {
        [DataMember]
        public string business_name = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string phone = "";
        [DataMember]
        public string requested_date = "";
        [DataMember]
        public string requested_time_slot = "";
        [DataMember]
        public string requester_name = "";
        [DataMember]
        public string topic = "";
    }

    /// <summary>
    /// A registration tied to a schedule by schedule_id. Like the training form, it holds only
    /// strings and has no validation.
    /// </summary>
    [DataContract]
    public class AbIWebnairsRegistration
    {
        [DataMember]
        public string business_name = "";
        [DataMember]
        public string email = "";
        [DataMember]
        public string id = "";
        [DataMember]
        public string name = "";
        [DataMember]
        public string phone = "";
        [DataMember]
        public string schedule_id = "";
    }

    /// <summary>
    /// Changes an employee's balance for one leave_code by days. accrued_deduct gives the direction
    /// of the change. Cleaning, validation and approval data come from the shared helpers.
    /// </summary>
    [DataContract]
    public class AbLeaveAdjustment : IABAPIClasses
    {
        [DataMember]
        public ABLeaveAccruedDeduct accrued_deduct;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double days;
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue leave_code = new AbIIDValue();
        [DataMember]
        public string remark = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// A leave application voucher; the requested leave itself lives in detail, while narration,
    /// remark_to_finance and resume_date stay on the header.
    /// </summary>
    [DataContract]
    public class AbLeaveApplication : IABAPIClasses
    {
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        /// <summary>
        /// detail is the one reference member here without an initializer, so it is null until a
        /// caller assigns an AbLeaveApplicationDetail.
        /// </summary>
        [DataMember]
        public AbLeaveApplicationDetail detail;
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id = "";
        [DataMember]
        public string narration = "";
        [DataMember]
        public string remark_to_finance = "";
        [DataMember]
        public string resume_date = "";
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Converts leave days into money for one leave_code. amount, days and rate are stored as
    /// separate values, and this class does not compute one from the others.
    /// </summary>
    [DataContract]
    public class AbLeaveEncashment : IABAPIClasses
    {
        [DataMember]
        public double amount;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public double days;
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue leave_code = new AbIIDValue();
        [DataMember]
        public double rate;
        [DataMember]
        public string vdate = "";
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete) { return AbVoucherHelper.IsValid(this, vtype, is_delete); }

        public AbIVoucherApprovalInfo GetVoucherDetail(AbMenuMaster vtype) { return AbVoucherHelper.GetVoucherDetail(this, vtype); }
    }

    /// <summary>
    /// Holds only column-name constants for the leave ledger result; it declares no data members.
    /// </summary>
    [DataContract]
    public class AbLeaveLedger
    {

        /// <summary>Column names of the leave ledger result.</summary>
        public static class Column
        {
            /// <summary>
            /// Read the balance column through this constant rather than a literal, so the name is
            /// defined in one place.
            /// </summary>
            public const string balance = "balance";
        }
    }

    /// <summary>
    /// One employee's attendance totals for one month, in days, with overtime in hours. IsValid
    /// checks each day count against the real length of that month.
    /// </summary>
    [DataContract]
    public class AbMonthlyAttendence
    {
        [DataMember]
        public string employee_id = "";
        [DataMember]
        public double holidays;
        [DataMember]
        public double leave_with_pay;
        [DataMember]
        public double leave_without_pay;
        [DataMember]
        public int month;
        [DataMember]
        public double ot_hours;
        [DataMember]
        public double system_leave_without_pay;
        [DataMember]
        public int year;

        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// The key checks (employee, month, year) run before the delete shortcut, so a delete still
        /// needs a valid period. Content checks run only for saves.
        /// </summary>
        public ABServiceRetObject IsValid(AbMenuMaster vtype, bool is_delete)
        {
            if (!AbValidateData.IsValidGUID(employee_id)) return AbDataClassHelper.Invalid("employee_id");
            if (month < 1 || month > 12) return AbDataClassHelper.Invalid("month (1 to 12)");
            // These bounds must pass before DateTime.DaysInMonth is called, because that call
            // throws ArgumentOutOfRangeException when the month is outside 1 to 12 or the year is
            // outside 1 to 9999.
            if (year < 1900 || year > 9999) return AbDataClassHelper.Invalid("year");
            if (is_delete) return AbDataClassHelper.Valid();
            // Gives the upper bound for every day count, for example 29 for February 2024 and 30
            // for April.
            double days = DateTime.DaysInMonth(year, month);
            double[] values = { holidays, leave_with_pay, leave_without_pay, system_leave_without_pay };
            // The explicit IsNaN test is needed because NaN compares false with both 0 and days,
            // so it would otherwise slip past the range checks.
            if (values.Any(v => v < 0 || v > days || double.IsNaN(v))) return AbDataClassHelper.Invalid("days must lie between 0 and " + days);
            // system_leave_without_pay is left out of this sum and is only range-checked above.
            // With 29 days, holidays 4 plus leave_with_pay 10 plus leave_without_pay 16 gives 30
            // and is rejected, while 4 + 10 + 15 = 29 passes.
            if (holidays + leave_with_pay + leave_without_pay > days) return AbDataClassHelper.Invalid("holidays and leaves exceed the days of the month");
            if (ot_hours < 0) return AbDataClassHelper.Invalid("ot_hours");
            return AbDataClassHelper.Valid();
        }
    }

    /// <summary>
    /// An opening leave balance that names the employee and leave code by raw id strings rather
    /// than id/value pairs. nos is a double, so fractional opening days are possible.
    /// </summary>
    [DataContract]
    public class ABOpeningLeave
    {
        [DataMember]
        public string emp_id = "";
        [DataMember]
        public string leave_code_id = "";
        [DataMember]
        public double nos;
    }

    /// <summary>
    /// Lists the roster holiday dates of one employee as strings, with no format check in this
    /// class.
    /// </summary>
    [DataContract]
    public class ABRosterHoliday
    {
        [DataMember]
        public List<string> date_list = new List<string>();
        [DataMember]
        public AbIIDValue employee = new AbIIDValue();
    }

    /// <summary>
    /// The hours, rate and tax details for billing one employee's activity to a customer. The
    /// PascalCase member names are the serialized names, so renaming them changes the contract.
    /// </summary>
    [DataContract]
    public class AbTimesheetBasedBillingInfo
    {
        [DataMember]
        public AbIIDValue Activity = new AbIIDValue();
        [DataMember]
        public AbIIDValue Customer = new AbIIDValue();
        [DataMember]
        public AbIIDValue Employee = new AbIIDValue();
        [DataMember]
        public double Hours;
        [DataMember]
        public AbIIDValue Item = new AbIIDValue();
        [DataMember]
        public double Rate;
        [DataMember]
        public double TaxRate;
        [DataMember]
        public AbIIDValue Taxcode = new AbIIDValue();
    }

    /// <summary>
    /// A single attendance update for emp_id on for_date. update_type is an enum, and the time and
    /// system id are free strings.
    /// </summary>
    [DataContract]
    public class AbUpdateAttendanceInfo
    {
        [DataMember]
        public string emp_id = "";
        [DataMember]
        public string for_date = "";
        [DataMember]
        public string system_id = "";
        [DataMember]
        public string update_time = "";
        [DataMember]
        public AbUpdateAttendanceType update_type;
    }

    /// <summary>
    /// Training feedback from an enterprise contact. It has three ABRating scores and a per-topic
    /// coverage list.
    /// </summary>
    [DataContract]
    public class CRMTrn_TrainingFeedbackInfo
    {
        [DataMember]
        public string contact_person = "";
        [DataMember]
        public AbIIDValue enterprise = new AbIIDValue();
        [DataMember]
        public ABRating overall_satisfaction_level;
        [DataMember]
        public string phone_no = "";
        [DataMember]
        public string remark_suggestion = "";
        [DataMember]
        public List<CRMTrn_TrainingFeedbackTopic> topic_list = new List<CRMTrn_TrainingFeedbackTopic>();
        [DataMember]
        public AbIIDValue trainer = new AbIIDValue();
        [DataMember]
        public ABRating trainer_behaviour;
        [DataMember]
        public ABRating trainer_knowledge;
    }

    [DataContract]
    public class CRMTrn_TrainingFeedbackTopic
    {
        [DataMember]
        public AbYesNo covered;
        [DataMember]
        public AbIIDValue topic = new AbIIDValue();
    }

    /// <summary>
    /// One slab of professional tax. It can be filled member by member or through the
    /// seven-argument constructor.
    /// </summary>
    [DataContract]
    public class ProfessionalTaxInfo
    {
        [DataMember]
        public double from_amount;
        [DataMember]
        public double special_amount;
        [DataMember]
        public int special_month;
        [DataMember]
        public double tax_amount;
        [DataMember]
        public double to_amount;
        [DataMember]
        public int state_code;
        [DataMember]
        public string state_id = "";

        /// <summary>
        /// The parameterless constructor lets callers and serializers create an empty slab, since
        /// declaring the other constructor removes the implicit default one.
        /// </summary>
        public ProfessionalTaxInfo() { }

        /// <summary>A slab of a state's professional tax: monthly salary from..to pays tax_amount, or special_amount in special_month.</summary>
        public ProfessionalTaxInfo(int state_code, string state_id, double from_amount, double to_amount, double tax_amount, int special_month, double special_amount)
        {
            // The parameters share the field names, so the this. qualifier is what makes each
            // assignment reach the field. Because several neighbouring parameters have the same
            // type, swapping from_amount and to_amount at a call site would still compile.
            this.state_code = state_code;
            this.state_id = state_id;
            this.from_amount = from_amount;
            this.to_amount = to_amount;
            this.tax_amount = tax_amount;
            this.special_month = special_month;
            this.special_amount = special_amount;
        }
    }

    /// <summary>The leave asked for in a leave application.</summary>
    [DataContract]
    public class AbLeaveApplicationDetail
    {
        [DataMember]
        public string id = "";
        [DataMember]
        public AbIIDValue leave_code = new AbIIDValue();
        [DataMember]
        public string from_date = "";
        [DataMember]
        public string to_date = "";
        /// <summary>
        /// days, rate and amount are independent inputs; nothing in this class derives one from the
        /// others or checks days against from_date and to_date.
        /// </summary>
        [DataMember]
        public double days;
        [DataMember]
        public int leave_in;
        [DataMember]
        public string reason = "";
        [DataMember]
        public double rate;
        [DataMember]
        public double amount;

        /// <summary>
        /// Cleaning is handed to AbDataClassHelper.Clean, as in the voucher classes.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }
    }
}
