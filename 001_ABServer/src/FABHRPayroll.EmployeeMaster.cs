/*
 * Saves an employee master record with its experience and qualification rows, saves skill-set
 * masters, and builds balanced payroll ledger entries. The employee save validates first, then
 * queues every write (master row, child rows, leave, salary, posting and self-service user) into
 * one shared list of SetDataInfo entries, which is submitted in a single DataAccess.SetData call.
 * The child helpers only append to that list, so nothing they add is written until the caller
 * submits it. After a successful submit, the employee is mirrored into a CRM contact. The posting
 * helpers add a debit/credit pair of ledger details per amount and fill each detail's attributes
 * from an employee data row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlTypes;
using ABGeneral;

namespace ABServer
{
    internal static partial class FABHRPayroll
    {
        /// <summary>
        /// The caller's employee object is read and also changed here: joining_date may be
        /// defaulted, and code_config is passed by ref to validation. Any early failure returns
        /// before SetData, so none of the queued entries are written in that case.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeMaster(APIExtendedData apiData, bool is_new_mode, AbIEmployeeMaster employee)
        {
            // Shared list of pending writes. Validation and every helper below append to it, and
            // it is submitted in one DataAccess.SetData call near the end.
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();

            AbApprovalStatus approval_status = AbApprovalStatus.PENDING_FOR_APPROVAL;
            // Validation receives the list and code_config by ref, so it can add entries and
            // change the code before the save row below reads code_config.
            ABServiceRetObject retObj = FABDataService.DataValidationMaster(apiData, AbMenuMaster.MASTER_EMPLOYEE, is_new_mode, employee,
                ref employee.code_config, ref approval_status, employee.id, employee.name, employee.attachments, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.SUCCESS)
            {
                return retObj;
            }
            try
            {
                // In a multi-location company, the posting branch must be a valid GUID.
                // Single-location companies skip this check.
                CompanyGeneralSetup companySetup = ServerStatic.GetCompanyGeneralSetup(apiData);
                if (companySetup.is_multi_location && !AbValidateData.IsValidGUID(employee.posting.branch.id))
                {
                    return new ABServiceRetObject(APIReturnCode.VALIDATION_ERROR, "Location cannot be left blank");
                }
                string ex = "";

                // The phone uniqueness check runs only when the current (temp) phone is not blank.
                // It looks for another employee in the same company with the same current_phone,
                // and the id <> clause excludes this employee so that re-saving an unchanged
                // record does not clash with itself. The lookup text is built from literals passed
                // through EscapeSqlLiteral, and a usable result set is treated as a duplicate.
                if (!string.IsNullOrWhiteSpace(employee.temp_address.phone) && 
                    !AbValidateData.IsNotValidDataSet(
                    FABDataService.GetMisc(apiData, "select id from mst_employee " +
                                       " where company_id = '" + EscapeSqlLiteral(apiData.company_id) + "' and current_phone = '" + EscapeSqlLiteral(employee.temp_address.phone) + "' and id <> '" + EscapeSqlLiteral(employee.id) + "'"
                                       , DatabaseType.Online, out ex, true)))
                {
                    return new ABServiceRetObject(APIReturnCode.INPUT_OUTPUT_ERROR, "Phone no. should be unique");
                }
                // Deletes the employee's existing extension rows. It is queued before the save and
                // child-row entries, so it comes ahead of them in the list given to SetData.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteMstEmployeeExtentions, new QueryParamML[]{
                                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                                            new QueryParamML(ParamTypeML.Guid, employee.id),
                                            }));
                // Read after validation, because validation may have updated code_config through
                // the ref argument.
                int code_no = employee.code_config.code_no;
                // A blank joining date falls back to the posting's effective_from date. This also
                // changes the caller's employee object, not just the stored value.
                if (string.IsNullOrWhiteSpace(employee.joining_date))
                {
                    employee.joining_date = employee.posting.effective_from;
                }

                // The parameters are positional and must stay in the order the SaveEmployeeMaster
                // query expects. The stored code is prefix plus code: prefix "EMP" and code "0012"
                // store "EMP0012", with "EMP" and code_no in their own columns. Image bytes go
                // into the row only when attachments are kept in the database; otherwise null is
                // passed. udf_list must have at least five entries, or the index throws and the
                // catch returns INPUT_OUTPUT_ERROR.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeMaster,
                    new QueryParamML(ParamTypeML.Guid, employee.id) ,
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now) ,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id) ,
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id) ,
                    new QueryParamML(ParamTypeML.String, employee.name, 100) ,
                    new QueryParamML(ParamTypeML.String, employee.code_config.code_prefix + employee.code_config.code, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.code_config.code_prefix, 10) ,
                    new QueryParamML(ParamTypeML.Int, code_no) ,
                    new QueryParamML(ParamTypeML.String, employee.father_name, 100) ,
                    new QueryParamML(ParamTypeML.String, employee.mother_name, 100) ,
                    new QueryParamML(ParamTypeML.Int, employee.marital_status) ,
                    new QueryParamML(ParamTypeML.Date, employee.dob) ,
                    new QueryParamML(ParamTypeML.String, employee.spouse_name, 100) ,
                    new QueryParamML(ParamTypeML.Int, employee.sex) ,
                    new QueryParamML(ParamTypeML.Date, employee.anniversary) ,
                    new QueryParamML(ParamTypeML.Int, employee.blood_group) ,
                    new QueryParamML(ParamTypeML.String, employee.religion, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.nationality, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.address, 200) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.country, 10) ,
                    new QueryParamML(ParamTypeML.Guid, employee.temp_address.state) ,
                    new QueryParamML(ParamTypeML.Guid, employee.temp_address.city) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.pin, 10) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.phone, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.email, 100) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.longitude, 20) ,
                    new QueryParamML(ParamTypeML.String, employee.temp_address.latitude, 20) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.address, 200) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.country, 10) ,
                    new QueryParamML(ParamTypeML.Guid, employee.permanent_address.state) ,
                    new QueryParamML(ParamTypeML.Guid, employee.permanent_address.city) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.pin, 10) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.phone, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.email, 100) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.longitude, 20) ,
                    new QueryParamML(ParamTypeML.String, employee.permanent_address.latitude, 20) ,
                    new QueryParamML(ParamTypeML.String, employee.emergency_contact_name, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.relation, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.cell_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.phone_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.emailid, 50) ,
                    new QueryParamML(ParamTypeML.Int, employee.city_type) ,

                    new QueryParamML(ParamTypeML.Date, employee.joining_date) ,
                    new QueryParamML(ParamTypeML.Date, employee.confirmation_date) ,
                    new QueryParamML(ParamTypeML.Int, employee.probation_months) ,
                    new QueryParamML(ParamTypeML.Int, employee.notice_days) ,

                    new QueryParamML(ParamTypeML.Int, employee.salary_wages) ,
                    new QueryParamML(ParamTypeML.String, employee.sourcing, 50) ,
                    new QueryParamML(ParamTypeML.Guid, employee.skill_set.id) ,
                    
                    new QueryParamML(ParamTypeML.String, employee.pan_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.uan_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.voter_card_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.civil_id_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.aadhar_card_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.passport_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.dl_no, 50) ,
                    new QueryParamML(ParamTypeML.Date, employee.visa_valid_upto) ,
                    new QueryParamML(ParamTypeML.Date, employee.passport_valid_upto) ,
                    new QueryParamML(ParamTypeML.Date, employee.dl_valid_upto) ,

                    new QueryParamML(ParamTypeML.Bool, employee.esi_applicable) ,
                    new QueryParamML(ParamTypeML.String, employee.esi_no, 50) ,
                    new QueryParamML(ParamTypeML.Date, employee.esi_start_date) ,
                    new QueryParamML(ParamTypeML.Bool, employee.pf_applicable) ,
                    new QueryParamML(ParamTypeML.String, employee.pf_no, 50) ,
                    new QueryParamML(ParamTypeML.Date, employee.pf_start_date) ,

                    new QueryParamML(ParamTypeML.Guid, employee.bank.id) ,
                    new QueryParamML(ParamTypeML.String, employee.bank_banrch, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.bank_ac_no, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.swift_code, 50) ,
                    new QueryParamML(ParamTypeML.String, employee.ac_holder_name, 50) ,
                    new QueryParamML(ParamTypeML.Binary, FABDataService.IsAttachmentSaveInDatabase() ? employee.image : null) ,

                    new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.MASTER_EMPLOYEE) ,
                    new QueryParamML(ParamTypeML.Bool, employee.allow_mobile_access) ,
                    new QueryParamML(ParamTypeML.String, employee.mobile_access_password, 45) ,
                    new QueryParamML(ParamTypeML.Bool, employee.prof_tax_applicable),
                    new QueryParamML(ParamTypeML.Bool, employee.lwf_applicable),
                    new QueryParamML(ParamTypeML.String, employee.udf_list[0], 50),
                    new QueryParamML(ParamTypeML.String, employee.udf_list[1], 50),
                    new QueryParamML(ParamTypeML.String, employee.udf_list[2], 50),
                    new QueryParamML(ParamTypeML.String, employee.udf_list[3], 50),
                    new QueryParamML(ParamTypeML.String, employee.udf_list[4], 50),
                    new QueryParamML(ParamTypeML.String, employee.card_no, 50),
                    new QueryParamML(ParamTypeML.Guid, employee.billing_item.id),
                    new QueryParamML(ParamTypeML.Bool, employee.overtime_applicable)
                    ));

                // Runs immediately rather than through lstSetData, so it happens before the batch
                // is submitted and even if a later step returns early. It is called whether or not
                // the image was also placed in the row above.
                FABDataService.SaveBinaryToPath(apiData, AbMenuMaster.MASTER_EMPLOYEE, employee.id, employee.image, employee.image_url, false, is_new_mode);

                // Experience and qualification rows are appended to the same list. A failure, such
                // as a null list or an expired subscription, returns here before SetData, so the
                // partly filled list is never submitted.
                retObj = SaveUpdate_EmployeeExperience(apiData, employee.id, employee.experience, lstSetData);
                if (retObj.ReturnCode != APIReturnCode.SUCCESS)
                {
                    return retObj;
                }
                retObj = SaveUpdate_EmployeeQualification(apiData, employee.id, employee.qualification, lstSetData);
                if (retObj.ReturnCode != APIReturnCode.SUCCESS)
                {
                    return retObj;
                }
                // Leave, salary and posting entries are appended to the same list. Their return
                // values are not checked here.
                SaveUpdate_EmployeeLeave(apiData, employee.id, employee.leaves, lstSetData);
                SaveUpdate_EmployeeSalary(apiData, employee.id, employee.salary, lstSetData);
                SaveUpdate_EmployeePosting(apiData, employee.id, employee.posting, lstSetData);

                // Self-service user maintenance applies only to these three product types; for the
                // others, no ESS entry is queued.
                if (apiData.product_type == ABSubscriptionProductType.BASIC_HR_PAYROLL
                    || apiData.product_type == ABSubscriptionProductType.HR_PAYROLL_ADDON_MODULE
                    || apiData.product_type == ABSubscriptionProductType.HR_PAYROLL_MINIERP)
                {
                    // The ESS user is saved only when mobile access is allowed and left_date
                    // converts to DBMinimumDate, meaning no leaving date is set. In every other
                    // case of these products, the ESS user is deleted instead. The entry targets
                    // the Static database, keyed by employee id, and stores the current phone,
                    // name, password and db_name, with name and password capped at 50 characters.
                    if (employee.allow_mobile_access && ABConvert.ToDateTimeFromString(employee.left_date) == ABConvert.DBMinimumDate)
                    {
                        lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.SaveESSUser,
                            new QueryParamML(ParamTypeML.Guid, employee.id) ,
                            new QueryParamML(ParamTypeML.DateTime, DateTime.Now) ,
                            new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id) ,
                            new QueryParamML(ParamTypeML.Guid, apiData.company_id) ,
                            new QueryParamML(ParamTypeML.String, employee.temp_address.phone, 50) , 
                            new QueryParamML(ParamTypeML.String, employee.name, 50) ,
                            new QueryParamML(ParamTypeML.String, employee.mobile_access_password, 50) ,
                            new QueryParamML(ParamTypeML.String, apiData.db_name, 20)
                            ));
                    }
                    else
                    {
                        lstSetData.Add(new SetDataInfo(DatabaseType.Static, DataAccess.SetQuerySubType.DeleteESSUser,
                               new QueryParamML(ParamTypeML.Guid, employee.id)
                               ));
                    }
                }
                // All queued entries from validation, the delete, the master row, the child rows
                // and ESS are submitted here in one call. On failure, the CRM contact below is not
                // touched.
                retObj = DataAccess.SetData(apiData, lstSetData);
                if (retObj.ReturnCode != APIReturnCode.SUCCESS)
                {
                    return retObj;
                }
                // Mirrors the employee as an internal CRM contact that shares the employee's id
                // and a copy of the code config. Residence fields come from the permanent address
                // and office fields from the current (temp) address.
                AbCRM_Contact contact = new AbCRM_Contact();
                contact.id = employee.id;
                contact.title = "";
                contact.name = employee.name;
                contact.code_config = new ABMasterCodeConfig();
                contact.code_config.CopyFrom(employee.code_config);
                contact.contact_type = ABCRM_ContactType.CRM_LEAD_CONTACT_TYPE_INTERNAL;
                contact.res_address = employee.permanent_address.address;
                contact.res_phone = employee.permanent_address.phone;
                contact.res_email = employee.permanent_address.email;
                contact.off_address = employee.temp_address.address;
                contact.off_phone = employee.temp_address.phone;
                contact.off_email = employee.temp_address.email;

                contact.mailing_address_preference = ABCRM_MailingPreference.CRM_MAILING_PREFERENCE_RESIDENCE;
                contact.dob = employee.dob;
                contact.anniversary = employee.anniversary;
                contact.whatsapp_no = "";
                contact.spouse_name = employee.spouse_name;
                contact.spouse_dob = "";
                contact.image_link = "";
                contact.master_type = AbMenuMaster.MASTER_EMPLOYEE;
                // The contact becomes inactive as soon as left_date converts to anything other
                // than DBMinimumDate.
                contact.inactive = ABConvert.ToDateTimeFromString(employee.left_date) != ABConvert.DBMinimumDate;
 
                // The method returns the SetData result, so the outcome of this contact save does
                // not change what the caller receives.
                FABCRMService.ABCRM_SaveUpdate_Contact(apiData, is_new_mode, contact);
                return retObj;
            }
            catch (Exception ex)
            {
                // Any exception, including an out-of-range udf_list index, becomes
                // INPUT_OUTPUT_ERROR with the function name prefixed to the message.
                return new ABServiceRetObject(APIReturnCode.INPUT_OUTPUT_ERROR, "SaveUpdate_EmployeeMaster(Function)" + ex.Message);
            }
        }
        /// <summary>
        /// Saves a skill-set single-line master with the same validate-then-queue pattern as the
        /// employee save, but with only one save entry and no try/catch.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_SkillSet(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            List<SetDataInfo> lstSetData = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.PENDING_FOR_APPROVAL;
            // Passes null for attachments. Validation may still add entries to lstSetData and
            // change code_config, which is read below.
            ABServiceRetObject retObj = FABDataService.DataValidationMaster(apiData, AbMenuMaster.MASTER_SKILLSET, is_new_mode, master,
                ref master.code_config, ref approval_status, master.id, master.name, null, lstSetData);
            if (retObj.ReturnCode != APIReturnCode.SUCCESS)
            {
                return retObj;
            }
            // The code is stored both as text and as a number through ABConvert.ToInt32: code "15"
            // stores "15" and 15. The parameter order must match the SaveSkillSet query.
            lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveSkillSet,
                    new QueryParamML(ParamTypeML.Guid, master.id),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.String, master.name, 50),

                    new QueryParamML(ParamTypeML.String, master.code_config.code, 50),
                    new QueryParamML(ParamTypeML.Int, ABConvert.ToInt32(master.code_config.code)),
                    new QueryParamML(ParamTypeML.Int, (int)AbMenuMaster.MASTER_SKILLSET),
                    new QueryParamML(ParamTypeML.Bool, master.inactive),
                    new QueryParamML(ParamTypeML.Bool, false),
                    new QueryParamML(ParamTypeML.String, master.description),
                    new QueryParamML(ParamTypeML.String, "")
                    ));
            // Submits the validation entries and the skill-set row together, and returns the
            // SetData result unchanged.
            retObj = DataAccess.SetData(apiData, lstSetData);
            return retObj;
        }

        /// <summary>
        /// Only appends one SaveEmployeeMasterExperience entry per item to lstSetData; nothing is
        /// written until the caller calls SetData. A null list is a validation error. An empty list
        /// succeeds and adds nothing.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeExperience(APIExtendedData apiData, string emp_id, List<AbIEmployeeExperience> lstExperience, 
            List<SetDataInfo> lstSetData)
        {
            try
            {
                if (lstExperience == null)
                {
                    return new ABServiceRetObject(APIReturnCode.VALIDATION_ERROR, "Invalid Input : lstExperience");
                }
                // The subscription check comes after the null check, so a null list reports
                // VALIDATION_ERROR even when the subscription has expired.
                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");
                }
                foreach(var experience in lstExperience)
                {
                    // Each row is linked to its employee by emp_id, passed as a string of up to 36
                    // characters. Each item's own id identifies the row.
                    lstSetData.Add(
                        new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeMasterExperience,
                        new QueryParamML(ParamTypeML.Guid, experience.id) ,
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now) ,
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id) ,
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id) ,
                        new QueryParamML(ParamTypeML.String, emp_id, 36) ,
                        new QueryParamML(ParamTypeML.String, experience.company_name, 100) ,
                        new QueryParamML(ParamTypeML.String, experience.designation, 100) ,
                        new QueryParamML(ParamTypeML.String, experience.place, 100) ,
                        new QueryParamML(ParamTypeML.String, experience.reason_of_leaving, 100) ,
                        new QueryParamML(ParamTypeML.Int, experience.period_year) ,
                        new QueryParamML(ParamTypeML.Int, experience.period_month) ,
                        new QueryParamML(ParamTypeML.Date, experience.from_date) ,
                        new QueryParamML(ParamTypeML.Date, experience.to_date)
                        ));
                }
                return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
            }
            catch (Exception ex)
            {
                // If an exception occurs mid-loop, the entries added so far stay in lstSetData.
                // The caller's early return keeps them from being submitted.
                return new ABServiceRetObject(APIReturnCode.INPUT_OUTPUT_ERROR, "SaveUpdate_EmployeeExperience " + ex.Message);
            }
        }

        /// <summary>
        /// Mirrors the experience helper: it appends one SaveEmployeeMasterQualification entry per
        /// item to the caller's list. A null list returns VALIDATION_ERROR, an expired subscription
        /// returns SUBSCRIPTION_EXPIRED, and an empty list succeeds with nothing queued.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_EmployeeQualification(APIExtendedData apiData, string emp_id, List<AbIEmployeeQualification> lstQualification, 
            List<SetDataInfo> lstSetData)
        {
            try
            {
                if (lstQualification == null)
                {
                    return new ABServiceRetObject(APIReturnCode.VALIDATION_ERROR, "Invalid Input : lstQualification");
                }
                if (FABDataService.IsSubscriptionExpired(apiData))
                {
                    return new ABServiceRetObject(APIReturnCode.SUBSCRIPTION_EXPIRED, "SubscriptionExpired");
                }

                foreach (AbIEmployeeQualification qualification in lstQualification)
                {
                    // Score is passed as a decimal, and passing_year as an int. Each entry carries
                    // emp_id so the row is tied to its employee.
                    lstSetData.Add(
                        new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEmployeeMasterQualification,
                        new QueryParamML(ParamTypeML.Guid, qualification.id),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.String, emp_id, 36),
                        new QueryParamML(ParamTypeML.String, qualification.degree, 100),
                        new QueryParamML(ParamTypeML.Int, qualification.passing_year),
                        new QueryParamML(ParamTypeML.String, qualification.institute, 100),
                        new QueryParamML(ParamTypeML.Decimal, qualification.score)
                        ));
                }
                return new ABServiceRetObject(APIReturnCode.SUCCESS, "");
            }
            catch (Exception ex)
            {
                return new ABServiceRetObject(APIReturnCode.INPUT_OUTPUT_ERROR, "SaveUpdate_EmployeeQualification " + ex.Message);
            }
        }

        /// <summary>
        /// Prepares a value for embedding inside single quotes in query text; null becomes an empty
        /// string. Backslashes are doubled and single quotes are doubled, so O'Neil becomes O''Neil
        /// and a\b becomes a\\b.
        /// </summary>
        private static string EscapeSqlLiteral(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("\\", "\\\\").Replace("'", "''");
        }

        #region Payroll Posting

        /// <summary>
        /// Appends a balanced pair of ledger details for one amount: one line on DebitGL and one on
        /// CreditGL, both at conversion rate 1, with foreign and local amounts equal. A zero
        /// amount, or either GL id that is not a valid GUID, adds nothing.
        /// </summary>
        internal static void AddInSalaryPost(ABGeneral.AbIIDValue DebitGL, ABGeneral.AbIIDValue CreditGL, double Amount,
                                        DataRow dr, List<ABGeneral.ABCustomFields> ledger_document_attribute, 
                                        DataSet dsLedger, List<ABGeneral.AbLedgerDetail> ledger_detail, string currency_code)
        {
            if (Amount == 0 || !AbValidateData.IsValidGUID(DebitGL.id)
                            || !AbValidateData.IsValidGUID(CreditGL.id))
            {
                return;
            }
            AbLedgerDetail debitDetail = new AbLedgerDetail();
            debitDetail.id = Guid.NewGuid().ToString();
            debitDetail.conversion_rate = 1;
            debitDetail.currency_code = currency_code;
            // A positive amount debits DebitGL. A negative amount is stored as its absolute value
            // with the side reversed: an Amount of -500 puts CREDIT 500 on DebitGL.
            if (Amount > 0)
            {
                debitDetail.amount_fc = Amount;
                debitDetail.amount_lc = Amount;
                debitDetail.debit_credit = AbDebitCredit.DEBIT;
            }
            else
            {
                debitDetail.amount_fc = -1 * Amount;
                debitDetail.amount_lc = -1 * Amount;
                debitDetail.debit_credit = AbDebitCredit.CREDIT;
            }
            
            // Attributes are filled after the ledger is set, using DebitGL's id to find its
            // attribute flags.
            debitDetail.ledger.SetValue(DebitGL);
            SetLedgerAttributeFromEmpRow(debitDetail, dr, ledger_document_attribute, DebitGL.id, dsLedger);
            ledger_detail.Add(debitDetail);

            // The variable is reused for the second line, which is a fresh detail with its own
            // GUID and the opposite side to the first. For Amount 500 it is CREDIT 500 on
            // CreditGL; for -500 it is DEBIT 500 on CreditGL.
            debitDetail = new AbLedgerDetail();
            debitDetail.id = Guid.NewGuid().ToString();
            debitDetail.conversion_rate = 1;
            debitDetail.currency_code = currency_code;
            if (Amount > 0)
            {
                debitDetail.amount_fc = Amount;
                debitDetail.amount_lc = Amount;
                debitDetail.debit_credit = AbDebitCredit.CREDIT;
            }
            else
            {
                debitDetail.amount_fc = -1 * Amount;
                debitDetail.amount_lc = -1 * Amount;
                debitDetail.debit_credit = AbDebitCredit.DEBIT;
            }

            debitDetail.ledger.SetValue(CreditGL);
            SetLedgerAttributeFromEmpRow(debitDetail, dr, ledger_document_attribute, CreditGL.id, dsLedger);
            ledger_detail.Add(debitDetail);
        }
        /// <summary>
        /// Finds the ledger's row in the first table of dsLedger by id. If no row matches, the
        /// detail's attribute flags and values are left as they were.
        /// </summary>
        private static void SetLedgerAttributeFromEmpRow(AbLedgerDetail Detail, DataRow dr, List<ABCustomFields> ledger_document_attribute, 
            string ledger_id, DataSet dsLedger)
        {
            DataRow[] drOf = dsLedger.Tables[0].Select("id = '" + ledger_id + "'");
            if (drOf == null || drOf.Length == 0)
            {
                return;
            }
            DataRow drGL = drOf[0];

            // Builds five flags from the ledger's attribute1 to attribute5 _applicable columns;
            // only a value that converts to 1 counts as applicable.
            Detail.ledger_info.attribute_applicable = new List<bool>() { false, false, false, false, false };
            Detail.ledger_info.attribute_applicable[0] = ABConvert.ToInt32(drGL["attribute1_applicable"]) == 1;
            Detail.ledger_info.attribute_applicable[1] = ABConvert.ToInt32(drGL["attribute2_applicable"]) == 1;
            Detail.ledger_info.attribute_applicable[2] = ABConvert.ToInt32(drGL["attribute3_applicable"]) == 1;
            Detail.ledger_info.attribute_applicable[3] = ABConvert.ToInt32(drGL["attribute4_applicable"]) == 1;
            Detail.ledger_info.attribute_applicable[4] = ABConvert.ToInt32(drGL["attribute5_applicable"]) == 1;

            // Attribute positions line up: document attribute i fills detail attribute i, and only
            // when flag i is set. Only branch and employee master types are filled; other types
            // are left unchanged.
            for (int i = 0; i < ledger_document_attribute.Count; i++)
            {
                if (Detail.ledger_info.attribute_applicable[i])
                {
                    switch (ledger_document_attribute[i].field_master_type)
                    {
                        case ABAttributeMasterType.MASTER_BRANCH:
                            // The employee row must provide branch_id and branch_name columns for
                            // branch attributes, and employee_id and employee_name for employee
                            // attributes.
                            Detail.attribute_list[i].SetValue(ABConvert.ToString(dr["branch_id"]), ABConvert.ToString(dr["branch_name"]));
                            break;

                        case ABAttributeMasterType.MASTER_EMPLOYEE:
                            Detail.attribute_list[i].SetValue(ABConvert.ToString(dr["employee_id"]), ABConvert.ToString(dr["employee_name"]));
                            break;
                    }
                }
            }
        }
        #endregion Payroll Posting


    }
}
