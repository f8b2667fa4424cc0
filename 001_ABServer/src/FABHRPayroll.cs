using ABGeneral;
#if AB_SERVER
using ABServer;
#endif
using System;
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
    static partial class FABHRPayroll
    {
        internal static ABServiceRetObject Display_EmployeeMaster(APIExtendedData apiData, string id)
        {
            ABServiceRetObject output = new ABServiceRetObject(APIReturnCode.EXCEPTION, "Error");
            try
            {
                if (id == null)
                {
                    return new ABServiceRetObject(APIReturnCode.INVALIDDATA, "Invalid Input : id");
                }


                output = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.EmployeeMaster, AbDocumentRightBasedAction.None);
                if (output.ReturnCode != APIReturnCode.SUCCESS)
                {
                    return output;
                }
                AbIEmployeeMaster obj = new AbIEmployeeMaster();


                string message = string.Empty;
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayEmployeeMaster, out message,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, id)
                );
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION, message);
                }

                if (ABConvert.IsEmptyDataSet(ds))
                {
                    return new ABServiceRetObject(APIReturnCode.NORECORDFOUND, "No Record Found");
                }

                DataRow dr = ds.Tables[0].Rows[0];
                obj.id = ABConvert.ToGuid(dr[AbIEmployeeMaster.Column.id]).ToString();
                obj.name = ABConvert.ToString(dr[AbIEmployeeMaster.Column.name]);
                obj.card_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.card_no]);
                FABDataService.DisplayCode(ref obj.code_config, dr);
                if (!string.IsNullOrWhiteSpace(obj.code_config.code_prefix))
                    obj.code_config.code = ABConvert.RightString(obj.code_config.code, obj.code_config.code.Length - obj.code_config.code_prefix.Length);
                obj.fl_names = FABDataService.GetFLNames(apiData, output, apiData.enterprise_id, apiData.company_id, id);
                obj.father_name = ABConvert.ToString(dr[AbIEmployeeMaster.Column.father_name]);
                obj.mother_name = ABConvert.ToString(dr[AbIEmployeeMaster.Column.mother_name]);
                obj.marital_status = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.marital_status]);
                obj.dob = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.dob]);
                obj.spouse_name = ABConvert.ToString(dr[AbIEmployeeMaster.Column.spouse_name]);
                obj.sex = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.sex]);
                obj.anniversary = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.anniversary]);
                obj.blood_group = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.blood_group]);
                obj.religion = ABConvert.ToString(dr[AbIEmployeeMaster.Column.religion]);
                obj.nationality = ABConvert.ToString(dr[AbIEmployeeMaster.Column.nationality]);
                if (FABUtilityService.GetAttachmentMode(apiData) != AbAttachmentMode.Off)
                {
                    obj.image = FABDataService.GetAttachmentBinary(apiData, AbMenuMaster.EmployeeMaster, id, dr[AbIEmployeeMaster.Column.image] as byte[]);
                }
                obj.image_url = FABDataService.GetAttachmentURL(apiData, AbMenuMaster.EmployeeMaster, id, FABDataService.URLType.MasterImageCase);
                obj.attachments = FABDataService.Display_DocumentAttachmentList(apiData, id, true);
                obj.temp_address.address = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_address]);
                obj.temp_address.city = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_city_id]);
                obj.temp_address.country = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_country]);
                obj.temp_address.email = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_email]);
                obj.temp_address.latitude = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_latitude]);
                obj.temp_address.longitude = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_longitude]);
                obj.temp_address.phone = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_phone]);
                obj.temp_address.pin = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_pin]);
                obj.temp_address.state = ABConvert.ToString(dr[AbIEmployeeMaster.Column.current_state_id]);
                obj.permanent_address.address = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_address]);
                obj.permanent_address.city = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_city_id]);
                obj.permanent_address.country = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_country]);
                obj.permanent_address.email = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_email]);
                obj.permanent_address.latitude = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_latitude]);
                obj.permanent_address.longitude = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_longitude]);
                obj.permanent_address.phone = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_phone]);
                obj.permanent_address.pin = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_pin]);
                obj.permanent_address.state = ABConvert.ToString(dr[AbIEmployeeMaster.Column.permanent_state_id]);
                obj.udf_list = new List<string>();
                obj.udf_list.Add(ABConvert.ToString(dr[AbIEmployeeMaster.Column.udf1]));
                obj.udf_list.Add(ABConvert.ToString(dr[AbIEmployeeMaster.Column.udf2]));
                obj.udf_list.Add(ABConvert.ToString(dr[AbIEmployeeMaster.Column.udf3]));
                obj.udf_list.Add(ABConvert.ToString(dr[AbIEmployeeMaster.Column.udf4]));
                obj.udf_list.Add(ABConvert.ToString(dr[AbIEmployeeMaster.Column.udf5]));
                obj.emergency_contact_name = ABConvert.ToString(dr[AbIEmployeeMaster.Column.emergency_contact_name]);
                obj.relation = ABConvert.ToString(dr[AbIEmployeeMaster.Column.relation]);
                obj.cell_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.cell_no]);
                obj.phone_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.phone_no]);
                obj.emailid = ABConvert.ToString(dr[AbIEmployeeMaster.Column.emailid]);
                obj.city_type = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.city_type]);
                obj.joining_date = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.joining_date]);
                obj.confirmation_date = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.confirmation_date]);
                obj.left_date = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.left_date]);
                obj.probation_months = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.probation_months]);
                obj.notice_days = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.notice_days]);
                obj.salary_wages = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.salary_wages]);
                obj.sourcing = ABConvert.ToString(dr[AbIEmployeeMaster.Column.sourcing]);
                obj.skill_set.SetValue(dr[AbIEmployeeMaster.Column.skill_set_id], dr[AbIEmployeeMaster.Column.skill_set_name]);
                obj.billing_item.SetValue(dr[AbIEmployeeMaster.Column.billing_item_id], dr[AbIEmployeeMaster.Column.billing_item_name]);
                obj.pan_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.pan_no]);
                obj.uan_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.uan_no]);
                obj.voter_card_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.voter_card_no]);
                obj.civil_id_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.civil_id_no]);
                obj.aadhar_card_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.aadhar_card_no]);
                obj.passport_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.passport_no]);
                obj.dl_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.dl_no]);
                obj.visa_valid_upto = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.visa_valid_upto]);
                obj.passport_valid_upto = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.passport_valid_upto]);
                obj.dl_valid_upto = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.dl_valid_upto]);
                obj.esi_applicable = ABConvert.ToBoolean(dr[AbIEmployeeMaster.Column.esi_applicable]);
                obj.esi_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.esi_no]);
                obj.esi_start_date = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.esi_start_date]);
                obj.pf_applicable = ABConvert.ToBoolean(dr[AbIEmployeeMaster.Column.pf_applicable]);
                obj.pf_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.pf_no]);
                obj.pf_start_date = ABConvert.ToDateTimeString(dr[AbIEmployeeMaster.Column.pf_start_date]);
                obj.prof_tax_applicable = ABConvert.ToBoolean(dr[AbIEmployeeMaster.Column.prof_tax_applicable]);
                obj.lwf_applicable = ABConvert.ToBoolean(dr[AbIEmployeeMaster.Column.lwf_applicable]);
                obj.overtime_applicable = ABConvert.ToBoolean(dr[AbIEmployeeMaster.Column.overtime_applicable]);
                obj.bank.SetValue(dr[AbIEmployeeMaster.Column.bank_id], dr[AbIEmployeeMaster.Column.bank_name]);
                obj.bank_banrch = ABConvert.ToString(dr[AbIEmployeeMaster.Column.bank_banrch]);
                obj.bank_ac_no = ABConvert.ToString(dr[AbIEmployeeMaster.Column.bank_ac_no]);
                obj.swift_code = ABConvert.ToString(dr[AbIEmployeeMaster.Column.swift_code]);
                obj.ac_holder_name = ABConvert.ToString(dr[AbIEmployeeMaster.Column.ac_holder_name]);
                obj.allow_mobile_access = ABConvert.ToInt32(dr[AbIEmployeeMaster.Column.allow_mobile_access]) == 1;
                obj.mobile_access_password = ABConvert.ToString(dr[AbIEmployeeMaster.Column.mobile_access_password]);

                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayEmployeeExperience, out message,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, obj.id)
                );
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION, message);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    foreach (DataRow rw in ds.Tables[0].Rows)
                    {
                        AbIEmployeeExperience exp = new AbIEmployeeExperience();
                        exp.id = ABConvert.ToString(rw[AbIEmployeeExperience.Column.id]);
                        exp.company_name = ABConvert.ToString(rw[AbIEmployeeExperience.Column.company_name]);
                        exp.designation = ABConvert.ToString(rw[AbIEmployeeExperience.Column.designation]);
                        exp.place = ABConvert.ToString(rw[AbIEmployeeExperience.Column.place]);
                        exp.reason_of_leaving = ABConvert.ToString(rw[AbIEmployeeExperience.Column.reason_of_leaving]);
                        exp.period_year = ABConvert.ToInt32(rw[AbIEmployeeExperience.Column.period_year]);
                        exp.period_month = ABConvert.ToInt32(rw[AbIEmployeeExperience.Column.period_month]);
                        exp.from_date = ABConvert.ToDateTimeString(rw[AbIEmployeeExperience.Column.from_date]);
                        exp.to_date = ABConvert.ToDateTimeString(rw[AbIEmployeeExperience.Column.to_date]);
                        obj.experience.Add(exp);
                    }
                }

                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayEmployeeQualification, out message,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, obj.id)
                );
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION, message);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    foreach (DataRow rw in ds.Tables[0].Rows)
                    {
                        AbIEmployeeQualification qual = new AbIEmployeeQualification();
                        qual.id = ABConvert.ToString(rw[AbIEmployeeQualification.Column.id]);
                        qual.degree = ABConvert.ToString(rw[AbIEmployeeQualification.Column.degree]);
                        qual.passing_year = ABConvert.ToInt32(rw[AbIEmployeeQualification.Column.passing_year]);
                        qual.institute = ABConvert.ToString(rw[AbIEmployeeQualification.Column.institute]);
                        qual.score = ABConvert.ToDouble(rw[AbIEmployeeQualification.Column.score]);
                        obj.qualification.Add(qual);
                    }
                }

                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayEmployeeLeave, out message,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, obj.id)
                );
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION, message);
                }

                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    foreach (DataRow rw in ds.Tables[0].Rows)
                    {
                        AbIEmployeeLeave line = new AbIEmployeeLeave();
                        line.id = ABConvert.ToString(rw[AbIEmployeeLeave.Column.id]);
                        line.leave_id = ABConvert.ToString(rw[AbIEmployeeLeave.Column.leave_id]);
                        line.applicable = ABConvert.ToBoolean(rw[AbIEmployeeLeave.Column.applicable]);
                        obj.leaves.Add(line);
                    }
                }

                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayEmployeeSalary, out message,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, obj.id),
                    new QueryParamML(ParamTypeML.Date, DateTime.Now)
                );
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION, message);
                }
                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    DataRow rw = ds.Tables[0].Rows[0];
                    obj.salary = new AbIEmployeeSalary();
                    obj.salary.effective_from = ABConvert.ToDateTimeString(rw[AbIEmployeeSalary.Column.effective_from]);
                    obj.salary.misc1 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc1]);
                    obj.salary.misc2 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc2]);
                    obj.salary.misc3 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc3]);
                    obj.salary.misc4 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc4]);
                    obj.salary.misc5 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc5]);
                    obj.salary.misc6 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc6]);
                    obj.salary.misc7 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc7]);
                    obj.salary.misc8 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc8]);
                    obj.salary.misc9 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc9]);
                    obj.salary.misc10 = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.misc10]);
                    obj.salary.esi_employee = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.esi_employee]);
                    obj.salary.esi_employer = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.esi_employer]);
                    obj.salary.pf_employee = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.pf_employee]);
                    obj.salary.vpf = ABConvert.ToDouble(rw["vpf_amount"]);
                    obj.salary.pf_employer = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.pf_employer]);
                    obj.salary.lwf_employee = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.lwf_employee]);
                    obj.salary.lwf_employer = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.lwf_employer]);
                    obj.salary.professional_tax = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.professional_tax]);
                    obj.salary.tds = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.tds]);
                    obj.salary.ctc = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.ctc]);
                    obj.salary.in_hand = ABConvert.ToDouble(rw[AbIEmployeeSalary.Column.in_hand]);
                }

                ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayEmployeePosting, out message,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, obj.id),
                    new QueryParamML(ParamTypeML.Date, DateTime.Now)
                );
                if (!string.IsNullOrWhiteSpace(message))
                {
                    return new ABServiceRetObject(APIReturnCode.EXCEPTION, message);
                }
                if (!AbValidateData.IsNotValidDataSet(ds))
                {
                    DataRow rw = ds.Tables[0].Rows[0];
                    obj.posting = new AbIEmployeePosting();
                    obj.posting.branch = new AbIIDValue(rw[AbIEmployeePosting.Column.branch_id], rw[AbIEmployeePosting.Column.branch_name]);
                    obj.posting.designation = new AbIIDValue(rw[AbIEmployeePosting.Column.designation_id], rw[AbIEmployeePosting.Column.designation_name]);
                    obj.posting.department = new AbIIDValue(rw[AbIEmployeePosting.Column.department_id], rw[AbIEmployeePosting.Column.department_name]);
                    obj.posting.category = new AbIIDValue(rw[AbIEmployeePosting.Column.category_id], rw[AbIEmployeePosting.Column.category_name]);
                    obj.posting.shift = new AbIIDValue(rw[AbIEmployeePosting.Column.shift_id], rw[AbIEmployeePosting.Column.shift_name]);
                    obj.posting.late_in_rule = new AbIIDValue(rw[AbIEmployeePosting.Column.late_in_rule_id], rw[AbIEmployeePosting.Column.late_in_rule_name]);
                    obj.posting.early_out_rule = new AbIIDValue(rw[AbIEmployeePosting.Column.early_out_rule_id], rw[AbIEmployeePosting.Column.early_out_rule_name]);
                    obj.posting.effective_from = ABConvert.ToDateTimeString(rw[AbIEmployeePosting.Column.effective_from]);
                    obj.posting.reporting_to = new AbIIDValue(rw[AbIEmployeePosting.Column.reporting_to_id], rw[AbIEmployeePosting.Column.reporting_to_name]);
                }

                output.JsonDataTable = ABConvert.ClassToJson(obj);
                return AbGeneralFunction.ReturnOK(output);
            }
            catch (Exception e)
            {
                ABLogger.LogException(null, System.Reflection.MethodInfo.GetCurrentMethod(), e, e.Message);
                return new ABServiceRetObject(APIReturnCode.EXCEPTION, "API: Display_EmployeeMaster" + Environment.NewLine + e.Message.ToString());
            }
        }

        internal static double GetLeaveBalance(APIExtendedData apiData, string emp_id, string leave_code_id,
            string for_date, string vid)
        {
            try
            {
                string errors = string.Empty;
                if (AbValidateData.IsValidGUID(vid) == false)
                {
                    vid = Guid.Empty.ToString();
                }
                DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetLeaveBalance, out errors,
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, emp_id),
                    new QueryParamML(ParamTypeML.Guid, leave_code_id),
                    new QueryParamML(ParamTypeML.Date, for_date),
                    new QueryParamML(ParamTypeML.Guid, vid)
                );

                if (!string.IsNullOrWhiteSpace(errors))
                {
                    return 0;
                }

                double balance = 0;
                if (false == ABConvert.IsEmptyDataSet(ds))
                {
                    balance = ABConvert.ToDouble(ds.Tables[0].Rows[0][AbLeaveLedger.Column.balance]);
                }

                return balance;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        internal static string GetDateTime(string for_date, string for_time)
        {
            DateTime result = ABConvert.ToDateTimeFromString(for_date, "");
            if (result == ABConvert.DBMinimumDate)
            {
                return "";
            }
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(for_time)))
            {
                return "";
            }
            if (for_time.Length > 12)
            {
                for_time = ABConvert.RightString(for_time, for_time.Length - 11);
            }

            for_time = for_time.ToUpper();
            bool pm = for_time.Contains("PM");
            bool am = for_time.Contains("AM");
            for_time = for_time.Replace(" AM", "").Replace(" PM", "");
            string[] splitter = for_time.Split(':');
            int hour = 0;
            int mins = 0;
            if (splitter.Length > 0)
            {
                hour = ABConvert.ToInt32(splitter[0]);
            }
            if (pm && hour != 12)
            {
                hour = hour + 12;
            }
            if (am && hour == 12)
            {
                hour = 0;
            }
            if (splitter.Length > 1)
            {
                mins = ABConvert.ToInt32(splitter[1]);
            }
            result = new DateTime(result.Year, result.Month, result.Day, hour, mins, 0);


            return ABConvert.ToDateTimeString(result);
        }
    }
}
