/*
 * Validates and saves several kinds of master record (project revenue category, work activity,
 * work site, POS customer, POS counter, tender type) and reads one POS customer back. Each save
 * method first calls DataValidationMaster and passes it the same list of queued writes, so
 * anything queued during validation is written in the same batch as the record itself. The method
 * then appends its own positional write and sends the whole list through a single
 * DataAccess.SetData call. The POS customer save also matches existing customers by phone or
 * email, fills in a missing state, and queues loyalty point and name rows. After a successful
 * write it saves a matching CRM contact. Display_POS_Customer checks permission, reads one row and
 * maps its columns into a customer object that is returned as JSON.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;

namespace ABServer
{
    internal static partial class FABDataService
    {
        /// <summary>
        /// Validation runs before anything is queued here. code_config is passed by reference, so
        /// the code written below is whatever the object holds after validation.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_ProjectRevenueCategory(APIExtendedData apiData, bool is_new_mode, AbIProjectRevenueCategoryMaster info)
        {
            List<SetDataInfo> ai_SetQueryInfo = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.New;
            // approval_status is a local value passed by reference, and the method does not read
            // it afterwards.
            ABServiceRetObject abRetObject = DataValidationMaster(apiData, AbMenuMaster.null_project_revenue_category_master, is_new_mode, info, ref info.code_config, ref approval_status, info.id, info.name, null, ai_SetQueryInfo);
            // When validation fails, its result is returned and SetData is never called, so
            // nothing in the list is written.
            if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            // The parameters are positional and must keep the order the
            // SaveUpdate_ProjectRevenueCategory query expects. The menu enum's GetHashCode gives
            // its underlying integer. The code is sent twice: once as text limited to 4 characters
            // and once as the number ToInt32 makes from it. Each GL link is sent as the id of its
            // reference object.
            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_ProjectRevenueCategory, new[]
            {
                new QueryParamML(ParamTypeML.Guid,info.id),
                new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                new QueryParamML(ParamTypeML.String,info.name,50),
                new QueryParamML(ParamTypeML.Int,AbMenuMaster.null_project_revenue_category_master.GetHashCode()),
                new QueryParamML(ParamTypeML.String,info.code_config.code,4),
                new QueryParamML(ParamTypeML.Int,info.code_config.code.ToInt32()),
                new QueryParamML(ParamTypeML.Bool,info.inactive),
                new QueryParamML(ParamTypeML.Guid,info.sales_gl.id),
                new QueryParamML(ParamTypeML.Guid,info.unbilled_sales_gl.id),
                new QueryParamML(ParamTypeML.Guid,info.sales_return_gl.id),
                new QueryParamML(ParamTypeML.Guid,info.sales_inter_company_gl.id),
            }));

            // Writes the queued validation items and this row in one call, and returns that call's
            // result unchanged.
            return DataAccess.SetData(apiData, ai_SetQueryInfo);
        }
        /// <summary>
        /// Uses the same validate, queue and SetData sequence as the project revenue category save.
        /// The extra values here are the linked item, project and stage ids.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_WorkActivity(APIExtendedData apiData, bool is_new_mode, AbIWorkActivityMaster master)
        {
            List<SetDataInfo> ai_SetQueryInfo = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.New;
            // The work activity menu value is used both for validation and as the stored type
            // integer below, so the two must stay the same.
            ABServiceRetObject abRetObject = DataValidationMaster(apiData, AbMenuMaster.null_work_activity_master, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, ai_SetQueryInfo);
            if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveWorkActivity, new[]
            {
                new QueryParamML(ParamTypeML.Guid,master.id),
                new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                new QueryParamML(ParamTypeML.String,master.name,50),
                new QueryParamML(ParamTypeML.Int,AbMenuMaster.null_work_activity_master.GetHashCode()),
                new QueryParamML(ParamTypeML.String,master.code_config.code,4),
                new QueryParamML(ParamTypeML.Int,master.code_config.code.ToInt32()),
                new QueryParamML(ParamTypeML.Bool,master.inactive),
                new QueryParamML(ParamTypeML.Guid,master.item.id),
                new QueryParamML(ParamTypeML.Guid,master.project.id),
                new QueryParamML(ParamTypeML.Guid,master.stage.id),
            }));

            return DataAccess.SetData(apiData, ai_SetQueryInfo);
        }
        /// <summary>
        /// Saves a work site through the general single-line master type. parent and misc1 are sent
        /// as Guid parameters.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_WorkSite(APIExtendedData apiData, bool is_new_mode, AbISingleLineMaster master)
        {
            List<SetDataInfo> ai_SetQueryInfo = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.New;
            ABServiceRetObject abRetObject = DataValidationMaster(apiData, AbMenuMaster.null_work_site_master, is_new_mode, master, ref master.code_config, ref approval_status, master.id, master.name, null, ai_SetQueryInfo);
            if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            // A work site must have a parent project. An empty GUID stops the save after
            // validation and before the site row is queued.
            if(master.parent.ToGuid() == Guid.Empty) { return new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, "Project is compulsory"); }

            // parent is written as the project link and misc1 as a further Guid column, in this
            // fixed position order.
            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveWorkSite, new[]
            {
                new QueryParamML(ParamTypeML.Guid,master.id),
                new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid,apiData.company_id),
                new QueryParamML(ParamTypeML.String,master.name,50),
                new QueryParamML(ParamTypeML.Int,AbMenuMaster.null_work_site_master.GetHashCode()),
                new QueryParamML(ParamTypeML.String,master.code_config.code,4),
                new QueryParamML(ParamTypeML.Int,master.code_config.code.ToInt32()),
                new QueryParamML(ParamTypeML.Bool,master.inactive),
                new QueryParamML(ParamTypeML.Guid,master.parent),
                new QueryParamML(ParamTypeML.Guid,master.misc1),
            }));

            return DataAccess.SetData(apiData, ai_SetQueryInfo);
        }

        /// <summary>
        /// Reads one POS customer and returns it serialized to JSON in JsonDataTable.
        /// </summary>
        internal static ABServiceRetObject Display_POS_Customer(APIExtendedData apiData, string id)
        {
            // This default error object is replaced by the permission result. That same object
            // then carries the JSON on success.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, "Error");
            // Only null is rejected here. An empty or malformed id goes on to the permission check
            // and the query.
            if (id == null) { return new ABServiceRetObject(APIReturnCode.InputValidationError, "Invalid Input : id"); }

            AbIPOSCustomerMaster ret_pos_customer = new AbIPOSCustomerMaster();

            try
            {
                //Permission CHECK
                retObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.null_pos_customer_master, AbDocumentRightBasedAction.none);
                // Without view permission on the POS customer menu, the permission result is
                // returned and no data is read.
                if (retObject.ReturnCode != APIReturnCode.OK) { return retObject; }

                string ldatabase_error;
                // The row is looked up by enterprise, company and customer id taken from the
                // request context.
                DataSet data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.DisplayMstPOSCustomerMaster, out ldatabase_error, new[]{
                                                     new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                                                    ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)
                                                    ,new QueryParamML(ParamTypeML.Guid,id)
                });
                // A non-blank database error string takes priority over any data the call
                // returned.
                if (!String.IsNullOrWhiteSpace(ldatabase_error)) { return new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, ldatabase_error); }

                // If the data set holds no rows, the result is DataBaseExecuteNoData. Otherwise
                // only the first row of the first table is mapped.
                if (data.IsEmptyDataSet()) { return new ABServiceRetObject(APIReturnCode.DataBaseExecuteNoData, "No Record Found"); }
                DataRow dr = data.Tables[0].Rows[0];
                ret_pos_customer.id = dr["id"].ToString();
                ret_pos_customer.name = dr["name"].ToString();
                ret_pos_customer.code = dr["code"].ToString();
                // Name translations are loaded by a separate lookup keyed by the same id, and it
                // is given the permission result object.
                ret_pos_customer.fl_names = GetFLNames(apiData, retObject, apiData.enterprise_id, apiData.company_id, id);
                ret_pos_customer.gender = dr["gender"].ToInt32();
                // Dates are sent back in the string form that ToDateTimeString produces.
                ret_pos_customer.dob = dr["dob"].ToDateTimeString();
                // The loyalty card type is filled as an id and name pair from two joined columns.
                ret_pos_customer.loyalty_card_type.SetValue(dr["loyalty_card_type_id"].ToString(), dr["loyalty_card_type_name"].ToString());
                ret_pos_customer.card_no = dr["card_no"].ToString();
                ret_pos_customer.gst_no = dr["gst_no"].ToString();
                ret_pos_customer.opening_loyality_points = dr["opening_loyality_points"].ToDouble();
                // marital_status is read from the column named status.
                ret_pos_customer.marital_status = dr["status"].ToInt32();
                ret_pos_customer.anniversary = dr["anniversary"].ToDateTimeString();
                ret_pos_customer.spouse_name = dr["spouse_name"].ToString();
                ret_pos_customer.territory_id = dr["territory_id"].ToString();

                ret_pos_customer.address = new ABAddressInfo();
                ret_pos_customer.address.address = dr["address"].ToString();
                ret_pos_customer.address.country = dr["country"].ToString();
                // State and city ids pass through ToGuid before becoming strings, so the id format
                // stays consistent. city_name is copied as text.
                ret_pos_customer.address.state = dr["state_id"].ToGuid().ToString();
                ret_pos_customer.address.city = dr["city_id"].ToGuid().ToString();
                ret_pos_customer.address.city_name = dr["city_name"].ToString();
                ret_pos_customer.address.pin = dr["pin"].ToString();
                ret_pos_customer.address.phone = dr["phone"].ToString();
                ret_pos_customer.address.email = dr["email"].ToString();
                ret_pos_customer.address.longitude = dr["longitude"].ToString();
                ret_pos_customer.address.latitude = dr["latitude"].ToString();
                // The password comes from the c_password column.
                ret_pos_customer.password = dr["c_password"].ToString();
                ret_pos_customer.referal_code = dr["referal_code"].ToString();
                ret_pos_customer.other_area = dr["other_area"].ToString();
                ret_pos_customer.shipping_address = dr["shipping_address"].ToString();

                // The five user-defined fields are always returned in udf1 to udf5 order.
                // SaveUpdate_POS_Customer reads them back by index 0 to 4.
                ret_pos_customer.udf_list = new List<string>();
                ret_pos_customer.udf_list.Add(dr["udf1"].ToString());
                ret_pos_customer.udf_list.Add(dr["udf2"].ToString());
                ret_pos_customer.udf_list.Add(dr["udf3"].ToString());
                ret_pos_customer.udf_list.Add(dr["udf4"].ToString());
                ret_pos_customer.udf_list.Add(dr["udf5"].ToString());

                // The customer object is serialized into the permission result object, which
                // ReturnOK then marks as successful.
                retObject.JsonDataTable = ret_pos_customer.ClassToJson();

                return retObject.ReturnOK();
            }
            catch (Exception ex)
            {
                // The exception is logged, and the caller gets an error result that holds the
                // method name and message.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
                return new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, "API: Display_POS_Customer" + System.Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Unlike most of the other saves here, this one has no try block, so an exception such as
        /// a null address or a short udf_list reaches the caller.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_POS_Customer(APIExtendedData apiData, bool is_new_mode, AbIPOSCustomerMaster pos_customer)
        {
            List<SetDataInfo> ai_SetQueryInfo = new List<SetDataInfo>();
            // No code configuration is passed in. The customer code written below comes from
            // pos_customer.code instead.
            ABMasterCodeConfig master_code_config = null;
            AbApprovalStatus approval_status = AbApprovalStatus.New;
            // The customer name is the name that validation checks.
            ABServiceRetObject abRetObject = DataValidationMaster(apiData, AbMenuMaster.null_pos_customer_master, is_new_mode, pos_customer, ref master_code_config, ref approval_status, pos_customer.id, pos_customer.name, null, ai_SetQueryInfo);
            if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            // The user's data access settings supply the default counter used for the opening
            // loyalty row.
            ABUserPermissionDataSkip user_data = ServerStatic.GetUserDataAccess(apiData, apiData.user_id);

            string l_database_error = string.Empty;
            // Looks for another customer with the same phone or email in this company. The current
            // id is also sent to the query.
            DataSet phone_email_data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.IsPhoneEmailExistInPOSCustomer, out l_database_error, new[]
            {
                 new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.phone)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.email)
                ,new QueryParamML(ParamTypeML.Guid,pos_customer.id)
            });
            if (!String.IsNullOrWhiteSpace(l_database_error)) { return new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, l_database_error); }
            // If a row matches, pos_customer.id is replaced with that row's id, so the save writes
            // over the existing customer instead of adding a new one. Because of that, update
            // permission is checked even when the caller is in new mode.
            if(!phone_email_data.IsEmptyDataSet())
            {
                DataRow dr = phone_email_data.Tables[0].Rows[0];
                pos_customer.id = dr["id"].ToString();
                abRetObject = FABConfigurationService.CheckForUserPermission(apiData, AbMenuMaster.null_pos_customer_master, AbDocumentRightBasedAction.update);
                if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }
            }

            // A blank state is filled from the company's own address. If that is blank as well,
            // the state master record with the name Delhi is looked up.
            if (String.IsNullOrWhiteSpace(pos_customer.address.state))
            { pos_customer.address.state = ServerStatic.GetCompanyBasicSetup(apiData).address.state; }
            
            if (String.IsNullOrWhiteSpace(pos_customer.address.state))
            { pos_customer.address.state = FABImportService.GetID(apiData, AbMenuMaster.null_pos_ui_state_master, "Delhi"); }


            // Existing loyalty point rows for this customer id are queued for deletion before the
            // customer row and any new opening row. The batch keeps this order, so the opening row
            // is added again after the old rows are removed.
            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteEtLoyaltyPoints, new[]
            {
                 new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)
                ,new QueryParamML(ParamTypeML.Guid,pos_customer.id)
            }));
            // udf_list must hold at least five entries, and address must not be null; otherwise an
            // exception is thrown before SetData runs. The sizes here limit each string parameter,
            // for example 150 for the name and 200 for the address and shipping address.
            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePOSCustomer, new[]
            {
                //PosCustomer
                new QueryParamML(ParamTypeML.Guid,pos_customer.id)
                ,new QueryParamML(ParamTypeML.DateTime,DateTime.Now)
                ,new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)

                ,new QueryParamML(ParamTypeML.String,pos_customer.name,150)
                ,new QueryParamML(ParamTypeML.Int,pos_customer.gender)
                ,new QueryParamML(ParamTypeML.Date,pos_customer.dob)

                ,new QueryParamML(ParamTypeML.Guid,pos_customer.loyalty_card_type.id)
                ,new QueryParamML(ParamTypeML.String,pos_customer.card_no,50)

                ,new QueryParamML(ParamTypeML.Int,pos_customer.marital_status)
                ,new QueryParamML(ParamTypeML.Date,pos_customer.anniversary)
                ,new QueryParamML(ParamTypeML.String,pos_customer.spouse_name,50)

                ,new QueryParamML(ParamTypeML.String,pos_customer.address.address,200)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.country,10)
                ,new QueryParamML(ParamTypeML.Guid,pos_customer.address.state)
                ,new QueryParamML(ParamTypeML.Guid,pos_customer.address.city)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.pin,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.phone,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.email,100)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.longitude,20)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.latitude,20)
                ,new QueryParamML(ParamTypeML.Int,AbMenuMaster.null_pos_customer_master.GetHashCode())
                
                ,new QueryParamML(ParamTypeML.String,pos_customer.password,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.referal_code,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.address.city_name,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.other_area,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.shipping_address,200)
                ,new QueryParamML(ParamTypeML.String,pos_customer.code,45)
                ,new QueryParamML(ParamTypeML.String,pos_customer.bank_name,100)
                ,new QueryParamML(ParamTypeML.String,pos_customer.ifsc_code,45)
                ,new QueryParamML(ParamTypeML.String,pos_customer.account_no,45)
                ,new QueryParamML(ParamTypeML.Decimal,pos_customer.opening_loyality_points)
                ,new QueryParamML(ParamTypeML.Guid,pos_customer.territory_id)
                ,new QueryParamML(ParamTypeML.String,pos_customer.gst_no,50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.udf_list[0],50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.udf_list[1],50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.udf_list[2],50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.udf_list[3],50)
                ,new QueryParamML(ParamTypeML.String,pos_customer.udf_list[4],50)

            }));

            // The opening loyalty row is queued only when all three hold: the card type is a valid
            // GUID, the opening points are not zero, and the user has a valid default counter.
            // Otherwise the customer is saved without any loyalty row, after the old rows were
            // deleted above.
            if(pos_customer.loyalty_card_type.id.IsValidGUID() && pos_customer.opening_loyality_points != 0 && user_data.default_counter_id.IsValidGUID())
            {
                // The row gets a new id. The customer id is sent in two positions, and the name is
                // cut to its first 45 characters. The date is the day before the company's book
                // start date, so the opening balance falls before the first book period.
                ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveEtLoyaltyPoints, new[]
                {
                    //EtLoyaltyPoints
                     new QueryParamML(ParamTypeML.Guid,Guid.NewGuid().ToString())
                    ,new QueryParamML(ParamTypeML.DateTime,DateTime.Now)
                    ,new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                    ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)
                    ,new QueryParamML(ParamTypeML.Int,AbMenuMaster.null_pos_customer_master.GetHashCode())

                    ,new QueryParamML(ParamTypeML.Guid,pos_customer.id)
                    ,new QueryParamML(ParamTypeML.String,pos_customer.name.LeftString(45))
                    ,new QueryParamML(ParamTypeML.Guid,user_data.default_counter_id)
                    ,new QueryParamML(ParamTypeML.Guid,pos_customer.id)
                    ,new QueryParamML(ParamTypeML.Guid,pos_customer.loyalty_card_type.id)
                    ,new QueryParamML(ParamTypeML.Int,0)
                    ,new QueryParamML(ParamTypeML.Date,ServerStatic.GetCompanyGeneralSetup(apiData).book_start_date.ToDateTimeFromString().AddDays(-1).ToDateTimeString())
                    ,new QueryParamML(ParamTypeML.Decimal,pos_customer.opening_loyality_points)

                }));
            }

            // Name translations are queued into the same list under the final customer id, which
            // may be the one found by the phone or email match.
            SaveFLNames(pos_customer.fl_names, apiData.enterprise_id, apiData.company_id, pos_customer.id.ToString(), AbMenuMaster.null_pos_customer_master, ai_SetQueryInfo);

            // The deletion, customer row, loyalty row, name rows and any validation items are all
            // sent in one SetData call.
            abRetObject = DataAccess.SetData(apiData, ai_SetQueryInfo);
            // On a null or failed result the CRM contact is not touched and that result is
            // returned.
            if (abRetObject == null || abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            // Builds a CRM contact that shares the customer's id, code and name. Both the
            // residence and office phone and email hold the customer's single phone and email. The
            // office address is the shipping address.
            AbCRM_Contact contact = new AbCRM_Contact();
            contact.id = pos_customer.id;
            contact.title = "";
            contact.name = pos_customer.name;
            contact.code_config = new ABMasterCodeConfig();
            contact.code_config.code = pos_customer.code;
            contact.contact_type = ABCRM_ContactType.CrmContact;
            contact.res_address = pos_customer.address.address;
            contact.res_phone = pos_customer.address.phone;
            contact.res_email = pos_customer.address.email;
            contact.off_address = pos_customer.shipping_address;
            contact.off_phone = pos_customer.address.phone;
            contact.off_email = pos_customer.address.email;
            contact.mailing_address_preference = ABCRM_MailingPreference.residence_address;
            contact.dob = pos_customer.dob;
            contact.anniversary = pos_customer.anniversary;
            contact.whatsapp_no = "";
            contact.spouse_name = pos_customer.spouse_name;
            contact.spouse_dob = "";
            contact.image_link = "";
            contact.master_type = AbMenuMaster.null_pos_customer_master;
            contact.inactive = false;

            // The result of the contact save is not checked. The method returns the master write
            // result whatever the contact save reports.
            FABCRMService.ABCRM_SaveUpdate_Contact(apiData, is_new_mode, contact);

            return abRetObject;
        }
        /// <summary>
        /// Saves a POS counter. The counter number stands in as the name that validation checks.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_POSCounter(APIExtendedData apiData, bool is_new_mode, AbIPOSCounterMaster pos_counter)
        {
            List<SetDataInfo> ai_SetQueryInfo = new List<SetDataInfo>();
            // As with the customer, a null code configuration is passed, and no code column is
            // written for the counter.
            ABMasterCodeConfig master_code_config = null;
            AbApprovalStatus approval_status = AbApprovalStatus.New;
            ABServiceRetObject abRetObject = DataValidationMaster(apiData, AbMenuMaster.null_pos_counter_master, is_new_mode, pos_counter, ref master_code_config, ref approval_status, pos_counter.id, pos_counter.counter_no, null, ai_SetQueryInfo);
            if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            // The location is required only when the company runs multiple locations. The
            // warehouse is required only when a warehouse option other than none is set in the
            // inventory setup.
            if(ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location && !pos_counter.location.id.IsValidGUID()) { return new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, "Location cannot be left blank"); }
            if(ServerStatic.GetCompanyInventorySetup(apiData).manage_warehouse_option != ABWarehouseOption.none && !pos_counter.warehouse.id.IsValidGUID()) { return new ABServiceRetObject(APIReturnCode.DataBaseExecuteError, "Warehouse cannot be left blank in counter"); }

            // ledger_attribute_list must hold at least five entries, which are read by index 0 to
            // 4. The tax style and exchange enums are stored as the integers GetHashCode returns.
            // The max discount percentage is sent as a decimal.
            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SavePOSCounter, new[]
            {
                 new QueryParamML(ParamTypeML.Guid,pos_counter.id)
                ,new QueryParamML(ParamTypeML.DateTime,DateTime.Now)
                ,new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)

                ,new QueryParamML(ParamTypeML.String,pos_counter.counter_no,50)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.location.id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.warehouse.id)

                ,new QueryParamML(ParamTypeML.Guid,pos_counter.ledger_attribute_list[0].id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.ledger_attribute_list[1].id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.ledger_attribute_list[2].id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.ledger_attribute_list[3].id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.ledger_attribute_list[4].id)

                ,new QueryParamML(ParamTypeML.Int,pos_counter.tax_style.GetHashCode())

                ,new QueryParamML(ParamTypeML.Guid,pos_counter.party.id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.pos_party.id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.tender.id)
                ,new QueryParamML(ParamTypeML.Bool,pos_counter.HideAttrPanel)
                ,new QueryParamML(ParamTypeML.Bool,pos_counter.HideTaxDiscPanel)

                ,new QueryParamML(ParamTypeML.Int,pos_counter.exchange.GetHashCode())
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.default_print_format.id)
                ,new QueryParamML(ParamTypeML.Bool,pos_counter.day_start_close_required)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.document_category.id)
                ,new QueryParamML(ParamTypeML.Guid,pos_counter.salesman.id)
                ,new QueryParamML(ParamTypeML.Decimal,pos_counter.max_allowed_discount_per)

            }));

            // The counter row and any validation items are written together, and the result is
            // returned unchanged.
            return DataAccess.SetData(apiData, ai_SetQueryInfo);
        }
        /// <summary>
        /// Saves a tender type with its posting GL and a flag for the pine_lab_verification
        /// setting.
        /// </summary>
        internal static ABServiceRetObject SaveUpdate_TenderType(APIExtendedData apiData, bool is_new_mode, AbITenderTypeMaster tender_type)
        {
            List<SetDataInfo> ai_SetQueryInfo = new List<SetDataInfo>();
            AbApprovalStatus approval_status = AbApprovalStatus.New;
            // code_config is passed by reference, so the code written below reflects anything
            // validation sets.
            ABServiceRetObject abRetObject = DataValidationMaster(apiData, AbMenuMaster.null_tender_type_master, is_new_mode, tender_type, ref tender_type.code_config, ref approval_status, tender_type.id, tender_type.name, null, ai_SetQueryInfo);
            if (abRetObject.ReturnCode != APIReturnCode.OK) { return abRetObject; }

            // The code parameter here allows 50 characters, while the other masters in this file
            // allow 4. The tender type enum is stored as its integer value, and the menu value
            // marks the record's master type.
            ai_SetQueryInfo.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTenderTypeMaster, new[]
            {
                 new QueryParamML(ParamTypeML.Guid,tender_type.id)
                ,new QueryParamML(ParamTypeML.DateTime,DateTime.Now)
                ,new QueryParamML(ParamTypeML.Guid,apiData.enterprise_id)
                ,new QueryParamML(ParamTypeML.Guid,apiData.company_id)

                ,new QueryParamML(ParamTypeML.String,tender_type.name,50)
                ,new QueryParamML(ParamTypeML.String,tender_type.code_config.code,50)
                ,new QueryParamML(ParamTypeML.Int,tender_type.code_config.code.ToInt32())

                ,new QueryParamML(ParamTypeML.Int,tender_type.type.GetHashCode())
                ,new QueryParamML(ParamTypeML.Guid,tender_type.posting_gl.id)
                ,new QueryParamML(ParamTypeML.Int,AbMenuMaster.null_tender_type_master.GetHashCode())
                ,new QueryParamML(ParamTypeML.Bool,tender_type.inactive)
                ,new QueryParamML(ParamTypeML.Bool,tender_type.pine_lab_verification)
            }));

            // Returns the batch result directly, so a validation or database error reaches the
            // caller unchanged.
            return DataAccess.SetData(apiData, ai_SetQueryInfo);
        }

    }
}
