/*
 * Declares the CRM wire types: plain public-field classes whose [DataMember] fields form the data
 * contract for accounts, leads, prospects, tasks, communications, contacts, customer-care tickets,
 * complaints, notification templates, filters and enquiries. No member sets Name or Order, so each
 * field's C# name is its wire name, and DataContractSerializer writes the members in ordinal name
 * order. The types nest: ABCRMLead carries a whole ABCRM_ProspectCustomer and a list of
 * ABCRMLeadDetail, and the lead, task and ticket types share the attachments, common_property,
 * vdate and voucher_number fields. The only logic is in the SetDefaultValuesAndCleanData methods,
 * each of which hands its own instance to AbDataClassHelper.Clean.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Runtime.Serialization;

namespace ABGeneral
{
    [DataContract]
    public partial class ABAccountsCommunication
    {
        /// <summary>
        /// accounts_id is an int while this type's own id and user_id are strings; when the member
        /// is absent from incoming data it stays 0, which can't be told apart from a zero that was
        /// actually sent.
        /// </summary>
        [DataMember]
        public int accounts_id;
        [DataMember]
        public ABAccountsClosureReason closure_reason;
        [DataMember]
        public ABAccountsCommunicationMode comm_mode;
        [DataMember]
        public ABAccountsCommunicationOutcome comm_outcome;
        /// <summary>
        /// dated and schedule_date are strings, not DateTime, so the serializer passes them through
        /// unparsed, and any date format is agreed only between the code that fills them and the
        /// code that reads them.
        /// </summary>
        [DataMember]
        public string dated;
        [DataMember]
        public string id;
        [DataMember]
        public ABAccountsCommunicationNotContactableReason not_contactable_reason;
        [DataMember]
        public ABAccountsProbablity probablity;
        [DataMember]
        public string remark;
        [DataMember]
        public string schedule_date;
        [DataMember]
        public string user_id;
    }

    [DataContract]
    public partial class ABAccountsInfo
    {
        /// <summary>
        /// A flat record with no nested objects, only strings and enum-typed members, so a fresh or
        /// partly received instance has every missing string null and every enum at its zero value.
        /// </summary>
        [DataMember]
        public string accounts_manager_id;
        [DataMember]
        public string address;
        [DataMember]
        public ABBusinessType business_type;
        [DataMember]
        public string city;
        [DataMember]
        public string closure_date;
        [DataMember]
        public ABAccountsClosureReason closure_reason;
        [DataMember]
        public string closure_remark;
        [DataMember]
        public string company_name;
        [DataMember]
        public string country;
        [DataMember]
        public ABAccountsCurrentSolution current_solution;
        [DataMember]
        public string current_solution_name;
        [DataMember]
        public string dated;
        [DataMember]
        public string email_id;
        [DataMember]
        public string enterprise_id;
        [DataMember]
        public string first_name;
        [DataMember]
        public ABAccountsIndustry industry;
        [DataMember]
        public string industry_name;
        [DataMember]
        public string last_name;
        [DataMember]
        public string partner_code;
        [DataMember]
        public string phone_no;
        [DataMember]
        public string reg_date;
        [DataMember]
        public string remark;
        [DataMember]
        public ABAccountsSource source;
        [DataMember]
        public string source_emp_id;
        [DataMember]
        public string source_name;
        [DataMember]
        public string state;
        [DataMember]
        public ABAccountsStatus status;
        [DataMember]
        public string subsc_date;
        [DataMember]
        public string title;
        /// <summary>
        /// The four utm_ members appear with exactly these names on ABCRMLead and AbIEnquiry as
        /// well, so name-based mapping carries them between these types without renames.
        /// </summary>
        [DataMember]
        public string utm_campaign;
        [DataMember]
        public string utm_creative;
        [DataMember]
        public string utm_medium;
        [DataMember]
        public string utm_source;
    }

    [DataContract]
    public partial class ABChatbotInputNew
    {
        /// <summary>
        /// These field names keep their mixed capitals, and data contract member names are matched
        /// case-sensitively, so an incoming payload must spell each key exactly as declared, Email
        /// rather than email, or the field stays null.
        /// </summary>
        [DataMember]
        public string Business_type;
        [DataMember]
        public string Email;
        [DataMember]
        public string Existing_Email;
        [DataMember]
        public string Existing_Mobile;
        [DataMember]
        public string Existing_Name;
        [DataMember]
        public string Issue_Description;
        [DataMember]
        public string Mobile;
        [DataMember]
        public string Name;
        [DataMember]
        public string Other_interests;
        [DataMember]
        public string Software_needs;
        /// <summary>
        /// Team_Size is a string like every member here, so a non-numeric value passes
        /// deserialization without any check.
        /// </summary>
        [DataMember]
        public string Team_Size;
        [DataMember]
        public string Ticket_ID_Mobile_number;
    }

    [DataContract]
    public partial class AbCRM_Communication
    {
        /// <summary>
        /// The initializer gives a newly constructed object a non-null closure_reason, but
        /// DataContractSerializer creates instances without running constructors or field
        /// initializers, so after deserialization this field is null whenever the incoming data
        /// omits it. The same holds for stage here and for every initialized reference field in
        /// this file.
        /// </summary>
        [DataMember]
        public AbIIDValue closure_reason = new AbIIDValue();
        [DataMember]
        public string contact_lead_id;
        [DataMember]
        public string id;
        [DataMember]
        public ABCommunicationMode mode;
        /// <summary>
        /// Unlike mode, source_type and status, this member is a bare int, so any number is
        /// accepted on deserialization and an omitted value reads as 0.
        /// </summary>
        [DataMember]
        public int not_connected_raeson;
        [DataMember]
        public string old_stage_id;
        [DataMember]
        public string remark;
        [DataMember]
        public ABCRMCommunicationSourceType source_type;
        [DataMember]
        public AbIIDValue stage = new AbIIDValue();
        [DataMember]
        public ABCRMCommunicationStatus status;
    }

    [DataContract]
    public partial class AbCRM_Contact
    {
        [DataMember]
        public string anniversary;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public ABCRM_ContactType contact_type;
        [DataMember]
        public string dob;
        [DataMember]
        public string id;
        [DataMember]
        public string image_link;
        /// <summary>
        /// inactive defaults to false both for new objects and for payloads that omit it, so
        /// leaving it out has the same effect as sending false.
        /// </summary>
        [DataMember]
        public bool inactive;
        /// <summary>
        /// The off_ and res_ members form two parallel sets of address, email and phone;
        /// mailing_address_preference is a separate enum-typed member, and nothing in this type
        /// ties its value to which set is filled.
        /// </summary>
        [DataMember]
        public ABCRM_MailingPreference mailing_address_preference;
        [DataMember]
        public AbMenuMaster master_type;
        [DataMember]
        public string name;
        [DataMember]
        public string off_address;
        [DataMember]
        public string off_email;
        [DataMember]
        public string off_phone;
        [DataMember]
        public string res_address;
        [DataMember]
        public string res_email;
        [DataMember]
        public string res_phone;
        [DataMember]
        public string spouse_dob;
        [DataMember]
        public string spouse_name;
        [DataMember]
        public string title;
        [DataMember]
        public string whatsapp_no;
    }

    [DataContract]
    public partial class AbCRM_CustomerCareTicketAction
    {
        /// <summary>
        /// The action refers to its ticket only through the ticket_id string instead of embedding
        /// an ABCRMCustomerCareTicket, so only that id travels with the action.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue status = new AbIIDValue();
        [DataMember]
        public string ticket_id;
    }

    [DataContract]
    public partial class ABCRM_ProspectCustomer
    {
        /// <summary>
        /// Hands this instance to AbDataClassHelper.Clean and returns nothing; whatever defaults
        /// and cleanup apply are decided there, not here. The method carries no DataMember, so it
        /// is not part of the contract.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        [DataMember]
        public ABAddressInfo address = new ABAddressInfo();
        [DataMember]
        public string bank_account_no;
        [DataMember]
        public string bank_branch;
        [DataMember]
        public string bank_name;
        [DataMember]
        public string bank_rtgs_no;
        [DataMember]
        public AbIIDValue category_master = new AbIIDValue();
        [DataMember]
        public string cin;
        [DataMember]
        public ABMasterCodeConfig code_config = new ABMasterCodeConfig();
        [DataMember]
        public string contact_person;
        [DataMember]
        public string facebook;
        [DataMember]
        public string gst;
        [DataMember]
        public string id;
        /// <summary>
        /// image is a byte array held inline, so the full picture bytes are written with every
        /// serialized prospect, and with every ABCRMLead through its prospect member.
        /// </summary>
        [DataMember]
        public byte[] image;
        [DataMember]
        public bool inactive;
        [DataMember]
        public string linkedin;
        [DataMember]
        public string name;
        /// <summary>
        /// no_of_employee is an int and turn_over a double, both 0 when omitted, so a zero can't be
        /// told apart from a value that was never supplied.
        /// </summary>
        [DataMember]
        public int no_of_employee;
        [DataMember]
        public string pan;
        [DataMember]
        public string skype;
        [DataMember]
        public double turn_over;
        [DataMember]
        public string twitter;
        /// <summary>
        /// udf_list holds bare strings with no keys, so which custom field an entry belongs to
        /// depends only on its position in the list.
        /// </summary>
        [DataMember]
        public List<string> udf_list = new List<string>();
        [DataMember]
        public string website;
    }

    [DataContract]
    public partial class AbCRM_TaskAction
    {
        /// <summary>
        /// Shares closure_reason, remark, source_type and stage with AbCRM_Communication, but
        /// points at its task through task_appointment_id and uses ABTaskStatus instead of
        /// ABCRMCommunicationStatus.
        /// </summary>
        [DataMember]
        public AbIIDValue closure_reason = new AbIIDValue();
        [DataMember]
        public string id;
        [DataMember]
        public string remark;
        [DataMember]
        public ABCRMCommunicationSourceType source_type;
        [DataMember]
        public AbIIDValue stage = new AbIIDValue();
        [DataMember]
        public ABTaskStatus status;
        [DataMember]
        public string task_appointment_id;
        /// <summary>
        /// update_lead_status defaults to false, so a payload that omits it behaves exactly like
        /// one that sends false.
        /// </summary>
        [DataMember]
        public bool update_lead_status;
    }

    [DataContract]
    public partial class ABCRMCollaborator
    {
        /// <summary>
        /// Pairs an id with an ABCRM_Collaborator type value; the ticket, lead and task types in
        /// this file hold their collaborators as a single string rather than as a list of these
        /// objects.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public ABCRM_Collaborator type;
    }

    [DataContract]
    public partial class ABCRMCustomerCareTicket
    {
        /// <summary>
        /// Follows the same transaction shape as ABCRMLead and ABCRMTask (attachments,
        /// common_property, vdate, voucher_number), with most references held as AbIIDValue objects
        /// that a new instance creates up front.
        /// </summary>
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public string collaborators;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public string description;
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue owner = new AbIIDValue();
        [DataMember]
        public AbIIDValue product_group = new AbIIDValue();
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public AbIIDValue status = new AbIIDValue();
        [DataMember]
        public AbIIDValue sub_category = new AbIIDValue();
        [DataMember]
        public string subject;
        [DataMember]
        public ABCustomerCareUrgency urgency;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
        [DataMember]
        public AbIIDValue work_order = new AbIIDValue();
    }

    [DataContract]
    public partial class ABCRMFilter
    {
        /// <summary>
        /// The period can be given both as the from_date and to_date strings and as the month and
        /// year ints; the type itself doesn't say which takes precedence when both are set.
        /// </summary>
        [DataMember]
        public string enterprise_id;
        [DataMember]
        public string from_date;
        /// <summary>
        /// misc_num_1, misc_num_2 and misc_str_1 are generic slots; this type gives them no fixed
        /// meaning, so their use is set by the code that builds and reads the filter.
        /// </summary>
        [DataMember]
        public int misc_num_1;
        [DataMember]
        public int misc_num_2;
        [DataMember]
        public string misc_str_1;
        [DataMember]
        public int month;
        [DataMember]
        public string partner_id;
        /// <summary>
        /// pending_only defaults to false, so omitting it is the same as sending false.
        /// </summary>
        [DataMember]
        public bool pending_only;
        [DataMember]
        public AbMenuMaster report_type;
        [DataMember]
        public string status;
        [DataMember]
        public string to_date;
        [DataMember]
        public string user_id;
        [DataMember]
        public ABCRMUserType user_type;
        [DataMember]
        public int year;
    }

    [DataContract]
    public partial class ABCRMLead
    {
        /// <summary>
        /// The largest CRM aggregate: besides its AbIIDValue references it nests a full
        /// ABCRM_ProspectCustomer in prospect and the line items in item_detail, so serializing one
        /// lead also writes the prospect's image bytes and every ABCRMLeadDetail.
        /// </summary>
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public AbIIDValue closure_reason = new AbIIDValue();
        [DataMember]
        public string closure_reason_remark;
        [DataMember]
        public string collaborators;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string description;
        [DataMember]
        public string expected_closure_date;
        [DataMember]
        public double expected_deal_value;
        [DataMember]
        public string from_source_id;
        [DataMember]
        public string from_source_name;
        [DataMember]
        public string id;
        [DataMember]
        public List<ABCRMLeadDetail> item_detail = new List<ABCRMLeadDetail>();
        [DataMember]
        public AbIIDValue lead_stage = new AbIIDValue();
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue owner = new AbIIDValue();
        [DataMember]
        public AbIIDValue partner = new AbIIDValue();
        /// <summary>
        /// prospect and prospectID sit side by side, one a full ABCRM_ProspectCustomer and the
        /// other an AbIIDValue; both are created on construction, so a new lead always carries an
        /// empty prospect object even when only prospectID is meant to be used.
        /// </summary>
        [DataMember]
        public ABCRM_ProspectCustomer prospect = new ABCRM_ProspectCustomer();
        [DataMember]
        public AbIIDValue prospectID = new AbIIDValue();
        [DataMember]
        public string ref_no;
        [DataMember]
        public AbIIDValue source = new AbIIDValue();
        [DataMember]
        public string utm_campaign;
        [DataMember]
        public string utm_creative;
        [DataMember]
        public string utm_medium;
        [DataMember]
        public string utm_source;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class ABCRMLeadDetail
    {
        /// <summary>
        /// Passes only this line item to AbDataClassHelper.Clean, which decides the defaults and
        /// the cleanup; the method is not a DataMember and doesn't travel with the item.
        /// </summary>
        public void SetDefaultValuesAndCleanData() { AbDataClassHelper.Clean(this); }

        /// <summary>
        /// amount, qty and rate are three independent doubles; nothing in this type derives one
        /// from the others, so an incoming amount is kept as sent even if it differs from qty times
        /// rate.
        /// </summary>
        [DataMember]
        public double amount;
        [DataMember]
        public AttributeInfo attribute = new AttributeInfo();
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue item = new AbIIDValue();
        [DataMember]
        public AbIItemInfoInDisplay item_info = new AbIItemInfoInDisplay();
        [DataMember]
        public double qty;
        [DataMember]
        public double rate;
        [DataMember]
        public string remark;
        [DataMember]
        public AbIIDValue unit = new AbIIDValue();
    }

    [DataContract]
    public partial class ABCRMManageFilter
    {
        /// <summary>
        /// Unlike ABCRMFilter, this range is typed DateTime, so values are parsed during
        /// deserialization and an omitted member leaves default(DateTime), which is
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime from_date;
        [DataMember]
        public DateTime to_date;
    }

    [DataContract]
    public partial class ABCRMTask
    {
        [DataMember]
        public AbIIDValue activity = new AbIIDValue();
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string collaborators;
        [DataMember]
        public AbITransactionCommonPorperies common_property = new AbITransactionCommonPorperies();
        [DataMember]
        public string description;
        [DataMember]
        public string due_datetime;
        /// <summary>
        /// duration_hour and duration_minute are two independent doubles and nothing here
        /// normalises them, so 1 hour plus 90 minutes and 2 hours plus 30 minutes are different
        /// member values for the same length.
        /// </summary>
        [DataMember]
        public double duration_hour;
        [DataMember]
        public double duration_minute;
        [DataMember]
        public string id;
        [DataMember]
        public AbIIDValue location = new AbIIDValue();
        [DataMember]
        public AbIIDValue owner = new AbIIDValue();
        [DataMember]
        public ABTaskPriority priority;
        [DataMember]
        public AbIIDValue project = new AbIIDValue();
        [DataMember]
        public string recurring_days;
        [DataMember]
        public string related_to_id;
        [DataMember]
        public ABCRMRelatedToType related_to_type;
        [DataMember]
        public AbIIDValue site = new AbIIDValue();
        [DataMember]
        public AbIIDValue stage = new AbIIDValue();
        [DataMember]
        public string start_datetime;
        [DataMember]
        public ABTaskStatus status;
        [DataMember]
        public AbIIDValue task_type = new AbIIDValue();
        [DataMember]
        public string title;
        [DataMember]
        public string vdate;
        [DataMember]
        public AbIVoucherNumbering voucher_number = new AbIVoucherNumbering();
    }

    [DataContract]
    public partial class ABCustomerComplaint
    {
        /// <summary>
        /// Identifies itself through num, vid and vno rather than the id and voucher_number pair of
        /// the ticket types, and points at its order through both order_id and order_no.
        /// </summary>
        [DataMember]
        public AbIIDValue category = new AbIIDValue();
        [DataMember]
        public AbIIDValue customer = new AbIIDValue();
        [DataMember]
        public int num;
        [DataMember]
        public string order_id;
        [DataMember]
        public string order_no;
        [DataMember]
        public string remark;
        [DataMember]
        public ABCustomerComplaintStatus status;
        [DataMember]
        public AbIIDValue sub_category = new AbIIDValue();
        [DataMember]
        public string vdate;
        [DataMember]
        public string vid;
        [DataMember]
        public string vno;
    }

    [DataContract]
    public partial class AbEmail_SMSConfiguration
    {
        /// <summary>
        /// Holds per-channel settings side by side: email, SMS and WhatsApp each have their own
        /// send_on event and send_to string, so the three channels can be set to fire on different
        /// ABDocumentEvent values.
        /// </summary>
        [DataMember]
        public AbEmail_AttachmentOption email_attachment_option;
        [DataMember]
        public string email_bcc;
        [DataMember]
        public string email_cc;
        [DataMember]
        public string email_message;
        [DataMember]
        public ABDocumentEvent email_send_on;
        [DataMember]
        public string email_send_to;
        [DataMember]
        public bool email_send_voucher_attachment;
        [DataMember]
        public string email_subject;
        [DataMember]
        public ABNotificationSystem notification_system;
        [DataMember]
        public bool send_digitally_signed_document;
        [DataMember]
        public string sms_fix_number;
        [DataMember]
        public ABDocumentEvent sms_send_on;
        [DataMember]
        public string sms_send_to;
        [DataMember]
        public string sms_template_id;
        /// <summary>
        /// vtype is an int here while AbIEmailSMSTemplate declares a member of the same name as
        /// AbMenuMaster, so a value can't be copied between the two without converting it.
        /// </summary>
        [DataMember]
        public int vtype;
        /// <summary>
        /// waba_campaign is an AbIIDValue here, whereas AbIEmailSMSTemplate holds waba_campaign_id
        /// as a plain string.
        /// </summary>
        [DataMember]
        public AbIIDValue waba_campaign = new AbIIDValue();
        [DataMember]
        public string whatsapp_message;
        [DataMember]
        public ABDocumentEvent whatsapp_send_on;
        [DataMember]
        public bool whatsapp_send_print_doc_attachment;
        [DataMember]
        public string whatsapp_send_to;
        [DataMember]
        public ABWhatsAppSendType whatsapp_send_type;
    }

    [DataContract]
    public partial class ABEmailInfo
    {
        /// <summary>
        /// attachment_list uses AttachmentInfo, a different element type from the AbAttachment
        /// lists used by the lead, task and ticket types.
        /// </summary>
        [DataMember]
        public List<AttachmentInfo> attachment_list = new List<AttachmentInfo>();
        [DataMember]
        public string email_address_to;
        [DataMember]
        public string from_display_name;
        [DataMember]
        public string message;
        [DataMember]
        public string subject;
    }

    [DataContract]
    public partial class ABForgotPasswordInfo
    {
        /// <summary>
        /// old_password and otp are plain string members, so they are written into any serialized
        /// form of this object as given.
        /// </summary>
        [DataMember]
        public string enterprise_id;
        [DataMember]
        public string old_password;
        [DataMember]
        public string otp;
        [DataMember]
        public string user_id;
    }

    [DataContract]
    public partial class AbIAnswer
    {
        /// <summary>
        /// Links to its question only through the question_id string; answer_date is a string,
        /// while AbIBlogInformation.post_date is a DateTime.
        /// </summary>
        [DataMember]
        public string answer_date;
        [DataMember]
        public string description;
        [DataMember]
        public string question_id;
        [DataMember]
        public string submitted_by;
    }

    [DataContract]
    public partial class AbIBlogInformation
    {
        /// <summary>
        /// approval_status and type are plain ints rather than enums, so any number passes
        /// deserialization and an omitted value reads as 0.
        /// </summary>
        [DataMember]
        public int approval_status;
        [DataMember]
        public string description;
        [DataMember]
        public byte[] image;
        [DataMember]
        public string partner_code;
        [DataMember]
        public DateTime post_date;
        [DataMember]
        public int read_count;
        [DataMember]
        public string submitted_by;
        [DataMember]
        public string title;
        [DataMember]
        public int type;
    }

    [DataContract]
    public partial class ABIComplaintCategory
    {
        /// <summary>
        /// Holds just an id and a name; ABIComplaintMaster has the same two members plus a parent
        /// reference.
        /// </summary>
        [DataMember]
        public string id;
        [DataMember]
        public string name;
    }

    [DataContract]
    public partial class ABIComplaintMaster
    {
        [DataMember]
        public string id;
        [DataMember]
        public string name;
        /// <summary>
        /// parent is created on construction, so a new master has a non-null but empty parent,
        /// while a deserialized one without the member has null.
        /// </summary>
        [DataMember]
        public AbIIDValue parent = new AbIIDValue();
    }

    [DataContract]
    public partial class AbIEmailSMSTemplate
    {
        /// <summary>
        /// Holds one mode and one send_on per template, whereas AbEmail_SMSConfiguration keeps
        /// separate send_on and send_to members for each channel.
        /// </summary>
        [DataMember]
        public AbEmail_AttachmentOption attachment_required;
        [DataMember]
        public List<AbAttachment> attachments = new List<AbAttachment>();
        [DataMember]
        public string bcc;
        [DataMember]
        public string cc;
        [DataMember]
        public string dlt_approval_id;
        [DataMember]
        public string id;
        [DataMember]
        public bool is_default;
        [DataMember]
        public string message;
        [DataMember]
        public ABNotificationMode mode;
        [DataMember]
        public string name;
        [DataMember]
        public string print_format_id;
        [DataMember]
        public bool send_digitally_signed_document;
        [DataMember]
        public ABDocumentEvent send_on;
        [DataMember]
        public string send_to;
        [DataMember]
        public bool send_voucher_attachment;
        [DataMember]
        public string sms_template_id;
        [DataMember]
        public string subject;
        [DataMember]
        public AbMenuMaster vtype;
        [DataMember]
        public string waba_campaign_id;
        [DataMember]
        public ABWhatsAppSendType whatsapp_send_type;
    }

    [DataContract]
    public partial class AbIEnquiry
    {
        /// <summary>
        /// no_of_employee matches the int member of the same name on ABCRM_ProspectCustomer, but
        /// turnover is named differently from turn_over there, so name-based mapping between the
        /// two types doesn't carry it.
        /// </summary>
        [DataMember]
        public string company;
        [DataMember]
        public string description;
        [DataMember]
        public string email;
        [DataMember]
        public string name;
        [DataMember]
        public int no_of_employee;
        [DataMember]
        public string phone_no;
        [DataMember]
        public bool required_news_letter;
        [DataMember]
        public double turnover;
        [DataMember]
        public string utm_campaign;
        [DataMember]
        public string utm_creative;
        [DataMember]
        public string utm_medium;
        [DataMember]
        public string utm_source;
    }
}
