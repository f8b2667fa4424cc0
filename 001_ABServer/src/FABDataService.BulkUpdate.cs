/*
 * Applies bulk field edits to stored party and employee master records, one record at a time. For
 * each AbBulkUpdate row, the method loads the record by id through a Display call and reads its
 * JSON back into a typed record. It then overwrites only the fields named in that row's
 * updated_values and saves the record through the matching SaveUpdate call before moving to the
 * next row. A failed load or save ends the batch and returns that failure with a prefixed message,
 * and any exception becomes an InternalServerError result; the two methods share no state.
 */
using System;
using System.Collections.Generic;
using ABGeneral;

namespace ABServer
{
	internal static partial class FABDataService
	{
		#region bulkupdate
		/// <summary>
		/// Runs the load, edit and save steps for the rows of lstDetail in list order, so rows
		/// before a failing one have already gone through SaveUpdate_Party and this method does
		/// nothing to undo them. master_type is passed unchanged to both Display_Party and
		/// SaveUpdate_Party. For example, with three rows where the second id cannot be loaded, the
		/// first row is saved, the load result for the second is returned, and the third row is
		/// never read.
		/// </summary>
		internal static ABServiceRetObject MasterBulkUpdate_Party(APIExtendedData apiData, AbMenuMaster master_type, List<AbBulkUpdate> lstDetail)
		{
			// Starts as an InternalServerError result, but the first row replaces it with its load
			// result, and an empty list returns a new OK object, so this starting value is not
			// what the caller receives on any path shown here.
			var retval = new ABServiceRetObject(APIReturnCode.InternalServerError, "Error");

			// Any exception from loading, converting, editing or saving lands in the catch below,
			// including the NullReferenceException that foreach throws when lstDetail is null.
			try
			{
				// Rows are handled strictly one after another: a row's save finishes before the
				// next row's record is loaded.
				foreach (AbBulkUpdate itemRow in lstDetail)
				{
					// On success the result's JsonDataTable holds the stored record as JSON, which
					// is read back into AbIPartyMaster below.
					retval = Display_Party(apiData, master_type, itemRow.id);

					// When the record cannot be loaded, the batch stops and the load result is
					// returned with the id put in front of its message.
					if (retval.ReturnCode != APIReturnCode.OK)
					{
						// The ReturnCode from Display_Party is kept and only the message changes;
						// for id P1 and a load message M, the caller receives "P1 has error: M".
						retval.Message = itemRow.id + " has error: " + retval.Message;
						return retval;
					}
					if (retval.ReturnCode == APIReturnCode.OK)
					{
						// When the JSON does not deserialise into AbIPartyMaster, the as cast
						// gives null and the batch stops with an error for that id.
						AbIPartyMaster updateRec = ABConvert.JsonToClass(typeof(AbIPartyMaster), retval.JsonDataTable) as AbIPartyMaster;
						// This is a new result object, so the OK code and message from
						// Display_Party are not carried into it.
						if (updateRec == null) return new ABServiceRetObject(APIReturnCode.InternalServerError, itemRow.id + " has error: record data could not be read");

						if (updateRec != null)
						{
							// Each entry names one field in id and carries its new value as text
							// in name. Entries are applied in list order, so when an id appears
							// twice the later value wins, and an empty updated_values leaves the
							// record as loaded and still saves it. Address entries write into
							// billing_address or shipping_address of the loaded record, and
							// udf_list_1 to udf_list_5 write slots 0 to 4 of udf_list. Those
							// objects must therefore exist and udf_list must hold at least five
							// items, or the exception goes to the catch.
							foreach (AbIIDValue objIdValue in itemRow.updated_values)
							{
								if (objIdValue.id == ABBulkUpdateCVMaster.is_subparty.ToString()) updateRec.is_subparty = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.under_party_id.ToString()) updateRec.under_party_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.firm_type.ToString()) updateRec.firm_type = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.territory_id.ToString()) updateRec.territory_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.contact_person.ToString()) updateRec.contact_person = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address.ToString()) updateRec.billing_address.address = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_country.ToString()) updateRec.billing_address.country = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_state.ToString()) updateRec.billing_address.state = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_city.ToString()) updateRec.billing_address.city = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_pin.ToString()) updateRec.billing_address.pin = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_phone.ToString()) updateRec.billing_address.phone = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_email.ToString()) updateRec.billing_address.email = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_longitude.ToString()) updateRec.billing_address.longitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.billing_address_latitude.ToString()) updateRec.billing_address.latitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_same.ToString()) updateRec.shipping_address_same = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address.ToString()) updateRec.shipping_address.address = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_country.ToString()) updateRec.shipping_address.country = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_state.ToString()) updateRec.shipping_address.state = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_city.ToString()) updateRec.shipping_address.city = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_pin.ToString()) updateRec.shipping_address.pin = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_phone.ToString()) updateRec.shipping_address.phone = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_email.ToString()) updateRec.shipping_address.email = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_longitude.ToString()) updateRec.shipping_address.longitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.shipping_address_latitude.ToString()) updateRec.shipping_address.latitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.gst.ToString()) updateRec.gst = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.cin.ToString()) updateRec.cin = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.pan.ToString()) updateRec.pan = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.tds_applicable.ToString()) updateRec.tds_applicable = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.tds_section_id.ToString()) updateRec.tds_section_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.root_map_id.ToString()) updateRec.root_map_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.payment_term_id.ToString()) updateRec.payment_term_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.price_category_id.ToString()) updateRec.price_category_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.sales_executive_id.ToString()) updateRec.sales_executive_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.agent_id.ToString()) updateRec.agent_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.transporter_id.ToString()) updateRec.transporter_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.credit_limit.ToString()) updateRec.credit_limit = ABConvert.ToDouble(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.bank_name.ToString()) updateRec.bank_name = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.bank_branch.ToString()) updateRec.bank_branch = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.bank_account_no.ToString()) updateRec.bank_account_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.bank_rtgs_no.ToString()) updateRec.bank_rtgs_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.party_category_id.ToString()) updateRec.party_category_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.website.ToString()) updateRec.website = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.facebook.ToString()) updateRec.facebook = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.skype.ToString()) updateRec.skype = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.twitter.ToString()) updateRec.twitter = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.linkedin.ToString()) updateRec.linkedin = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.under_ledger_id.ToString()) updateRec.under_ledger_id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.udf_list_1.ToString()) updateRec.udf_list[0] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.udf_list_2.ToString()) updateRec.udf_list[1] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.udf_list_3.ToString()) updateRec.udf_list[2] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.udf_list_4.ToString()) updateRec.udf_list[3] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.udf_list_5.ToString()) updateRec.udf_list[4] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.allow_mobile_access.ToString()) updateRec.allow_mobile_access = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.mobile_access_password.ToString()) updateRec.mobile_access_password = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.customer_on_watch.ToString()) updateRec.customer_on_watch = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.inactive.ToString()) updateRec.inactive = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.gst_effective_from.ToString()) updateRec.gst_effective_from = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.is_common.ToString()) updateRec.is_common = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.gst_category.ToString()) updateRec.gst_category = (AbPartyGSTCategory)ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.interest_rate.ToString()) updateRec.interest_rate = ABConvert.ToDouble(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.distance.ToString()) updateRec.distance = ABConvert.ToDouble(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.gst_based_tds.ToString()) updateRec.gst_based_tds = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.tax_style.ToString()) updateRec.tax_style = (ABTaxStyle)ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.max_credit_days.ToString()) updateRec.max_credit_days = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateCVMaster.barcode_rate.ToString()) updateRec.barcode_rate = (AbBatchRateCategory)ABConvert.ToInt32(objIdValue.name);
							}

							// Only here does this row's edited record reach storage, saved with
							// the same master_type used for the load and false as the third
							// argument for every row.
							retval = SaveUpdate_Party(apiData, master_type, false, updateRec);

							// Any code other than OK counts as a failure, and that code from
							// SaveUpdate_Party is passed back unchanged.
							if (retval.ReturnCode != APIReturnCode.OK)
							{
								// Unlike a load failure, a save failure is prefixed with the
								// record's name rather than the row id; for a record named X and a
								// save message M, the caller receives "X has error: M".
								retval.Message = updateRec.name + " has error: " + retval.Message;
								// Returning here leaves later rows unread, while rows saved
								// earlier in the loop stay saved.
								return retval;
							}
						}
					}
				}

				// A fresh OK is returned here instead of retval. An empty lstDetail also reaches
				// this line and returns OK.
				return new ABServiceRetObject(APIReturnCode.OK, "");
			}
			catch (Exception ex)
			{
				// The message carries no id or name prefix, unlike the failure results returned
				// inside the loop.
				return new ABServiceRetObject(APIReturnCode.InternalServerError, ex.Message);
			}
		}

		/// <summary>
		/// Follows the same per-row load, edit and save sequence as MasterBulkUpdate_Party, with
		/// the load and save going through FABHRPayroll. One difference is the handling of JSON
		/// that does not read back as AbIEmployeeMaster: here that row is passed over instead of
		/// ending the batch. Rows saved before a failing row are not undone by this method.
		/// </summary>
		internal static ABServiceRetObject MasterBulkUpdate_Employee(APIExtendedData apiData, AbMenuMaster master_type, List<AbBulkUpdate> lstDetail)
		{
			// Same starting value as in the party method; the first row's load result replaces it.
			var retval = new ABServiceRetObject(APIReturnCode.InternalServerError, "Error");

			try
			{
				// As in the party path, each row is saved before the next one is loaded, and a
				// null lstDetail ends in the catch.
				foreach (AbBulkUpdate itemRow in lstDetail)
				{
					// Loads by row id alone; on success the returned JsonDataTable is read into
					// AbIEmployeeMaster below.
					retval = FABHRPayroll.Display_EmployeeMaster(apiData, itemRow.id);

					// When the employee cannot be loaded, the batch stops and the load result is
					// returned with the id put in front of its message.
					if (retval.ReturnCode != APIReturnCode.OK)
					{
						// The failing ReturnCode is kept and only the message changes; for id E7
						// and a load message M, the caller receives "E7 has error: M".
						retval.Message = itemRow.id + " has error: " + retval.Message;
						return retval;
					}
					if (retval.ReturnCode == APIReturnCode.OK)
					{
						// The as cast yields null when the JSON does not produce an
						// AbIEmployeeMaster.
						AbIEmployeeMaster updateRec = ABConvert.JsonToClass(typeof(AbIEmployeeMaster), retval.JsonDataTable) as AbIEmployeeMaster;

						// A null record skips both the edits and the save for this row without any
						// error result, and the loop goes on, so the batch can still finish with
						// OK while this row stays unchanged.
						if (updateRec != null)
						{
							// Entries are applied in list order, so a repeated id keeps its last
							// value. Nested fields write into temp_address, permanent_address,
							// skill_set and bank of the loaded record, and udf_list_1 to
							// udf_list_5 write slots 0 to 4 of udf_list. Those objects must be
							// present with at least five udf_list items, or the exception goes to
							// the catch.
							foreach (AbIIDValue objIdValue in itemRow.updated_values)
							{
								// Matching works as in the party chain: the id is compared
								// case-sensitively with the ToString text of an
								// ABBulkUpdateEmpMaster member, and an unmatched id is ignored.
								// For skill_set and bank the value is stored as the nested
								// object's id, not as a whole object. marital_status, sex,
								// blood_group, city_type, probation_months, notice_days and
								// salary_wages are read through ToInt32, the applicable and access
								// flags through ToBool, and dates such as dob, joining_date and
								// left_date are kept as text.
								if (objIdValue.id == ABBulkUpdateEmpMaster.father_name.ToString()) updateRec.father_name = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.mother_name.ToString()) updateRec.mother_name = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.marital_status.ToString()) updateRec.marital_status = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.dob.ToString()) updateRec.dob = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.spouse_name.ToString()) updateRec.spouse_name = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.sex.ToString()) updateRec.sex = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.anniversary.ToString()) updateRec.anniversary = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.blood_group.ToString()) updateRec.blood_group = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.relation.ToString()) updateRec.relation = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.religion.ToString()) updateRec.religion = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.nationality.ToString()) updateRec.nationality = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address.ToString()) updateRec.temp_address.address = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_country.ToString()) updateRec.temp_address.country = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_state.ToString()) updateRec.temp_address.state = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_city.ToString()) updateRec.temp_address.city = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_pin.ToString()) updateRec.temp_address.pin = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_phone.ToString()) updateRec.temp_address.phone = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_email.ToString()) updateRec.temp_address.email = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_longitude.ToString()) updateRec.temp_address.longitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.temp_address_latitude.ToString()) updateRec.temp_address.latitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address.ToString()) updateRec.permanent_address.address = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_country.ToString()) updateRec.permanent_address.country = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_state.ToString()) updateRec.permanent_address.state = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_city.ToString()) updateRec.permanent_address.city = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_pin.ToString()) updateRec.permanent_address.pin = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_phone.ToString()) updateRec.permanent_address.phone = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_email.ToString()) updateRec.permanent_address.email = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_longitude.ToString()) updateRec.permanent_address.longitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.permanent_address_latitude.ToString()) updateRec.permanent_address.latitude = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.emergency_contact_name.ToString()) updateRec.emergency_contact_name = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.relation.ToString()) updateRec.relation = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.cell_no.ToString()) updateRec.cell_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.phone_no.ToString()) updateRec.phone_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.emailid.ToString()) updateRec.emailid = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.city_type.ToString()) updateRec.city_type = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.joining_date.ToString()) updateRec.joining_date = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.confirmation_date.ToString()) updateRec.confirmation_date = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.probation_months.ToString()) updateRec.probation_months = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.notice_days.ToString()) updateRec.notice_days = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.salary_wages.ToString()) updateRec.salary_wages = ABConvert.ToInt32(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.sourcing.ToString()) updateRec.sourcing = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.skill_set.ToString()) updateRec.skill_set.id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.pan_no.ToString()) updateRec.pan_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.uan_no.ToString()) updateRec.uan_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.voter_card_no.ToString()) updateRec.voter_card_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.civil_id_no.ToString()) updateRec.civil_id_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.aadhar_card_no.ToString()) updateRec.aadhar_card_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.passport_no.ToString()) updateRec.passport_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.dl_no.ToString()) updateRec.dl_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.visa_valid_upto.ToString()) updateRec.visa_valid_upto = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.passport_valid_upto.ToString()) updateRec.passport_valid_upto = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.dl_valid_upto.ToString()) updateRec.dl_valid_upto = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.esi_applicable.ToString()) updateRec.esi_applicable = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.esi_no.ToString()) updateRec.esi_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.esi_start_date.ToString()) updateRec.esi_start_date = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.pf_applicable.ToString()) updateRec.pf_applicable = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.pf_no.ToString()) updateRec.pf_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.pf_start_date.ToString()) updateRec.pf_start_date = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.bank.ToString()) updateRec.bank.id = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.bank_banrch.ToString()) updateRec.bank_banrch = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.bank_ac_no.ToString()) updateRec.bank_ac_no = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.swift_code.ToString()) updateRec.swift_code = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.ac_holder_name.ToString()) updateRec.ac_holder_name = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.allow_mobile_access.ToString()) updateRec.allow_mobile_access = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.mobile_access_password.ToString()) updateRec.mobile_access_password = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.prof_tax_applicable.ToString()) updateRec.prof_tax_applicable = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.lwf_applicable.ToString()) updateRec.lwf_applicable = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.overtime_applicable.ToString()) updateRec.overtime_applicable = ABConvert.ToBool(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.left_date.ToString()) updateRec.left_date = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.udf_list_1.ToString()) updateRec.udf_list[0] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.udf_list_2.ToString()) updateRec.udf_list[1] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.udf_list_3.ToString()) updateRec.udf_list[2] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.udf_list_4.ToString()) updateRec.udf_list[3] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.udf_list_5.ToString()) updateRec.udf_list[4] = ABConvert.ToString(objIdValue.name);
								else if (objIdValue.id == ABBulkUpdateEmpMaster.card_no.ToString()) updateRec.card_no = ABConvert.ToString(objIdValue.name);
							}

							// Saves once per row, after all of that row's entries have been
							// applied, with false as the second argument.
							retval = FABHRPayroll.SaveUpdate_EmployeeMaster(apiData, false, updateRec);

							// Any code other than OK stops the batch, and the code from
							// SaveUpdate_EmployeeMaster is passed back unchanged.
							if (retval.ReturnCode != APIReturnCode.OK)
							{
								// As with parties, a save failure is prefixed with the record's
								// name rather than the row id, giving "name has error: " followed
								// by the save message.
								retval.Message = updateRec.name + " has error: " + retval.Message;
								return retval;
							}
						}
					}
				}

				// A fresh OK is returned here instead of retval, because retval may still hold the
				// load result of a row skipped below. An empty lstDetail also returns OK.
				return new ABServiceRetObject(APIReturnCode.OK, "");
			}
			catch (Exception ex)
			{
				// Same handling as the party method: any exception becomes InternalServerError
				// carrying only the exception message, with no row id or name.
				return new ABServiceRetObject(APIReturnCode.InternalServerError, ex.Message);
			}
		}

		#endregion
	}           
}
