/*
 * Rewrites the first table of inventory, payroll and VAT report datasets in place before they are
 * returned. Most routines copy or read the fetched rows, clear the table and rebuild it. Some
 * expand rows, such as serial ranges into single serials and employees into days without
 * attendance. Others collapse them into runs, months or fixed return lines, or add comparison
 * columns. Supplementary rows come from DataAccess.GetData with the enterprise and company ids.
 * The routines share no state, but each needs the caller's table to already hold every column it
 * writes.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ABServer
{
	internal static partial class FABReportModifyDataset
	{

		/// <summary>
		/// Expands each from_range..to_range row into single serials keyed by
		/// location|warehouse|item and nets a balance per serial. It then rewrites the table as
		/// runs of consecutive serials with a positive balance. Example: a receipt of 1–5 with
		/// ri_tag 0 and an issue of 3–3 with ri_tag 1 leave serials 1, 2, 4 and 5 at 1. That gives
		/// output rows 1–2 (qty 2) and 4–5 (qty 2).
		/// </summary>
		private static void ModifyDataset_SerialNoRangeBasedStockBalance(APIExtendedData apiData , System.Data.DataSet ds , AbIReportFilter filter_data)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}

			string SubQueryString = "";

			string ErrorString = string.Empty;
			// If the wastage query fails or returns nothing, the validity check below skips it and
			// no serial is excluded.
			System.Data.DataSet dsWastageDetails = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetWastageSerialNoRangeBased, out ErrorString,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				new QueryParamML(ParamTypeML.ReplaceInQuery, SubQueryString));

			System.Data.DataTable dsTemp = ds.Tables[0].Copy();

			// Maps each key to the set of its wastage serials; the int value is only a presence
			// marker. dicRanges maps each key to serial text and the row accumulating that
			// serial's balance.
			Dictionary<string, Dictionary<string, int>> dicWastageDetails = new Dictionary<string, Dictionary<string, int>>();
			Dictionary<string, Dictionary<string, SerialRangeBasedStockBalanceRow>> dicRanges = new Dictionary<string, Dictionary<string, SerialRangeBasedStockBalanceRow>>();

			if (AbValidateData.IsNotValidDataSet(dsWastageDetails) == false)
			{
				foreach (System.Data.DataRow row in dsWastageDetails.Tables[0].Rows)
				{
					// The composite key keeps equal serial numbers under different items,
					// locations or warehouses apart.
					string key = ABConvert.ToString(row["location_id"]) + "|" + ABConvert.ToString(row["warehouse_id"]) + "|" + ABConvert.ToString(row["item_id"]);
					string serial_no = ABConvert.ToString(row["serial_no"]);

					if (dicWastageDetails.ContainsKey(key) == false)
					{
						dicWastageDetails.Add(key, new Dictionary<string, int>());
					}

					// Duplicate wastage serials for a key are ignored, so the inner dictionary
					// behaves as a set.
					if (dicWastageDetails[key].ContainsKey(serial_no) == false)
					{
						dicWastageDetails[key].Add(serial_no, 1);
					}
				}
			}

			foreach (System.Data.DataRow row in ds.Tables[0].Rows)
			{
				string key = ABConvert.ToString(row["location_id"]) + "|" + ABConvert.ToString(row["warehouse_id"]) + "|" + ABConvert.ToString(row["item_id"]);

				if (dicRanges.ContainsKey(key) == false)
				{
					dicRanges.Add(key, new Dictionary<string, SerialRangeBasedStockBalanceRow>());
				}

				// The range is inclusive; a to_range below from_range adds nothing. Serials are
				// keyed by i.ToString(), so a wastage serial_no only matches when its text is the
				// plain decimal form of the number.
				for (int i = ABConvert.ToInt32(row["from_range"]); i <= ABConvert.ToInt32(row["to_range"]); i++)
				{
					// The first row seen for a serial supplies its names, rate and amount; later
					// rows for the same serial only change qty.
					if (dicRanges[key].ContainsKey(i.ToString()) == false)
					{
						SerialRangeBasedStockBalanceRow rangeRow = new SerialRangeBasedStockBalanceRow();
						rangeRow.location_name = ABConvert.ToString(row["location_name"]);
						rangeRow.warehouse_name = ABConvert.ToString(row["warehouse_name"]);
						rangeRow.item_name = ABConvert.ToString(row["item_name"]);
						rangeRow.item_code = ABConvert.ToString(row["item_code"]);
						rangeRow.rate = ABConvert.ToDouble(row["rate"]);
						rangeRow.amount = ABConvert.ToDouble(row["amount"]);
						dicRanges[key].Add(i.ToString(), rangeRow);
					}

					// A wastage serial keeps its entry at qty 0 and is dropped at output by the
					// qty <= 0 check.
					if (dicWastageDetails.ContainsKey(key) && dicWastageDetails[key].ContainsKey(i.ToString()))
					{
						continue;
					}

					// ri_tag 0 counts as inward (+1); any other value counts as outward (−1).
					if (ABConvert.ToInt32(row["ri_tag"]) == 0)
					{
						dicRanges[key][i.ToString()].qty = dicRanges[key][i.ToString()].qty + 1;
						
					}
					else
					{
						dicRanges[key][i.ToString()].qty = dicRanges[key][i.ToString()].qty - 1;
					}

				}

			}

			// Only the rows are cleared; the columns stay, so the rebuilt rows keep the fetched
			// schema.
			ds.Tables[0].Rows.Clear();

			foreach (string key in dicRanges.Keys)
			{
				// lastSerialNo is reset for each key so that a run never continues across items,
				// locations or warehouses.
				int lastSerialNo = 0;
				foreach (string serial_no in dicRanges[key].Keys)
				{
					SerialRangeBasedStockBalanceRow serialRow = dicRanges[key][serial_no.ToString()];
					// A serial with zero or negative balance is skipped without updating
					// lastSerialNo, so the next positive serial starts a new run.
					if (serialRow.qty <= 0)
					{
						continue;
					}

					int i = ABConvert.ToInt32(serial_no);
					if (lastSerialNo == 0)
					{
						System.Data.DataRow row = ds.Tables[0].NewRow();
						row["location_name"] = serialRow.location_name;
						row["warehouse_name"] = serialRow.warehouse_name;
						row["item_name"] = serialRow.item_name;
						row["item_code"] = serialRow.item_code;
						row["from_range"] = serial_no;
						row["to_range"] = serial_no;
						// Each serial counts as 1 in the output however high its net balance is,
						// and amount is recomputed as qty times rate.
						row["qty"] = 1;
						row["rate"] = serialRow.rate;
						row["amount"] = ABConvert.ToDouble(row["qty"]) * ABConvert.ToDouble(row["rate"]);
						ds.Tables[0].Rows.Add(row);
					}
					else if (i == lastSerialNo + 1)
					{
						// The last row added always belongs to the current key, because
						// lastSerialNo is non-zero only after a row was added under this key.
						int last_index = ds.Tables[0].Rows.Count - 1;
						ds.Tables[0].Rows[last_index]["to_range"] = serial_no;
						ds.Tables[0].Rows[last_index]["qty"] = ABConvert.ToInt32(ds.Tables[0].Rows[last_index]["qty"]) + 1;
						ds.Tables[0].Rows[last_index]["amount"] = ABConvert.ToDouble(ds.Tables[0].Rows[last_index]["qty"]) * ABConvert.ToDouble(ds.Tables[0].Rows[last_index]["rate"]);
					}
					else
					{
						System.Data.DataRow row = ds.Tables[0].NewRow();
						row["location_name"] = serialRow.location_name;
						row["warehouse_name"] = serialRow.warehouse_name;
						row["item_name"] = serialRow.item_name;
						row["item_code"] = serialRow.item_code;
						row["from_range"] = serial_no;
						row["to_range"] = serial_no;
						row["qty"] = 1;
						row["rate"] = serialRow.rate;
						row["amount"] = ABConvert.ToDouble(row["qty"]) * ABConvert.ToDouble(row["rate"]);
						ds.Tables[0].Rows.Add(row);
					}
					lastSerialNo = i;
				}
			}
		}


		/// <summary>
		/// For each employee, adds one row per day in the period on which the employee was employed
		/// and had no company holiday, roster holiday, attendance record or configured weekly off.
		/// Example: for a 7-day period with one holiday, two attended days and one weekly off, the
		/// employee gets 3 rows, each stamped with its for_date.
		/// </summary>
		private static void ModifyDataset_AbsenteeismRegister(APIExtendedData apiData , System.Data.DataSet ds , AbIReportFilter filter_data)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}

			// The period bounds are parsed from the filter's text values; the loop below steps
			// through them a day at a time.
			DateTime fromDate = ABConvert.ToDateTimeFromString(filter_data.period_from.value, "");
			DateTime toDate = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");

			AbIHRPayrollOthers otherSetup = ServerStatic.GetHRPayrollOthersSetup(apiData);

			string ErrorString = string.Empty;
			System.Data.DataSet dsHolidays = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetHolidaysForPeriod, out ErrorString,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				new QueryParamML(ParamTypeML.Date, fromDate),
				new QueryParamML(ParamTypeML.Date, toDate));

			System.Data.DataSet dsRosterHolidays = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetRosterHolidaysForPeriod, out ErrorString,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				new QueryParamML(ParamTypeML.Date, fromDate),
				new QueryParamML(ParamTypeML.Date, toDate));

			// Company holidays are shared by all employees. List.Contains uses exact DateTime
			// equality, so for_date values match only when they carry the same time part as the
			// loop dates.
			List<DateTime> lstHolidays = new List<DateTime>();
			if (ABConvert.IsEmptyDataSet(dsHolidays) == false)
			{
				foreach (System.Data.DataRow row in dsHolidays.Tables[0].Rows)
				{
					lstHolidays.Add(ABConvert.ToDateTime(row["for_date"]));
				}
			}

			System.Data.DataSet dsAttendence = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetAttendenceForPeriod, out ErrorString,
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				new QueryParamML(ParamTypeML.Date, fromDate),
				new QueryParamML(ParamTypeML.Date, toDate));

			// The for_date column is added before the copy, so the employee rows and the rebuilt
			// rows share one schema and ItemArray can be copied across.
			ds.Tables[0].Columns.Add("for_date", typeof(DateTime));
			System.Data.DataTable dtEmployees = ds.Tables[0].Copy();

			ds.Tables[0].Rows.Clear();

			foreach (System.Data.DataRow dr in dtEmployees.Rows)
			{
				// An employee who joins after the period or leaves before it gets no rows; a
				// left_date equal to DBMinimumDate means the employee has not left.
				if(ABConvert.ToDateTime(dr["joining_date"]) > toDate)
				{
					continue;
				}
				if(ABConvert.ToDateTime(dr["left_date"]) != ABConvert.DBMinimumDate && ABConvert.ToDateTime(dr["left_date"]) < fromDate)
				{
					continue;
				}

				List<DateTime> lstRosterHolidays = new List<DateTime>();

				if (AbValidateData.IsNotValidDataSet(dsRosterHolidays) == false)
				{
					// Each employee's roster holidays are selected by matching emp_id against the
					// employee's id as text.
					System.Data.DataRow[] drs = dsRosterHolidays.Tables[0].Select("emp_id = '" + ABConvert.ToString(dr["id"]) + "'");
					if(drs != null && drs.Length > 0)
					{
						foreach (System.Data.DataRow drRosterHoliday in drs)
						{
							lstRosterHolidays.Add(ABConvert.ToDateTime(drRosterHoliday["for_date"]));
						}
					}
				}
				
				List<DateTime> lstAttendance = new List<DateTime>();

				if (AbValidateData.IsNotValidDataSet(dsAttendence) == false)
				{
					System.Data.DataRow[] drs = dsAttendence.Tables[0].Select("emp_id = '" + ABConvert.ToString(dr["id"]) + "'");
					if (drs != null && drs.Length > 0)
					{
						foreach (System.Data.DataRow drRosterHoliday in drs)
						{
							lstAttendance.Add(ABConvert.ToDateTime(drRosterHoliday["for_date"]));
						}
					}
				}

				// Both period ends are included.
				for (DateTime dt = fromDate; dt <= toDate; dt = dt.AddDays(1))
				{
					if (lstHolidays.Contains(dt))
					{
						continue;
					}
					if (lstRosterHolidays.Contains(dt))
					{
						continue;
					}
					if (lstAttendance.Contains(dt))
					{
						continue;
					}
					if (dt < ABConvert.ToDateTime(dr["joining_date"]))
					{
						continue;
					}
					if (ABConvert.ToDateTime(dr["left_date"]) != ABConvert.DBMinimumDate && dt > ABConvert.ToDateTime(dr["left_date"]))
					{
						continue;
					}
					// SELECT means no weekly off is set. Otherwise the setup value's hash code is
					// compared with the .NET DayOfWeek value plus one, so Sunday (0) matches 1 and
					// Saturday (6) matches 7.
					if (otherSetup.first_weekly_off != ABDayOfWeek.SELECT)
					{
						if (otherSetup.first_weekly_off.GetHashCode() == dt.DayOfWeek.GetHashCode() + 1)
						{
							continue;
						}
					}
					if (otherSetup.second_weekly_off != ABDayOfWeek.SELECT)
					{
						if (otherSetup.second_weekly_off.GetHashCode() == dt.DayOfWeek.GetHashCode() + 1)
						{
							continue;
						}
					}

					System.Data.DataRow row = ds.Tables[0].NewRow();
					// Every employee column is copied before for_date is set for the day.
					row.ItemArray = dr.ItemArray;
					row["for_date"] = dt;
					ds.Tables[0].Rows.Add(row);
				}
			}
		}

		/// <summary>
		/// Compares physical stock rows with book stock as on the physical date and fills actual
		/// quantities and Diff. It then appends book rows absent from the physical count. The first
		/// physical row supplies location, warehouse and as_on, so the table must hold at least one
		/// row. The comparison mode decides which book query runs and how rows are matched.
		/// </summary>
		private static void ModifyDataset_PhysicalStockTakingVsActual(APIExtendedData apiData, System.Data.DataSet dsPhysical, AbIReportFilter filter_data)
		{
			string warehouse_id = ABConvert.ToString(filter_data.txt_list_1.value);
			// Quotes are removed from the warehouse filter text before it is passed as a Guid
			// parameter.
			warehouse_id = warehouse_id.Replace("'", "");

			// Subquery
			string ErrorString = "";
			string SubQueryString = "";
			// The branch condition applies only when the company is multi-location and the first
			// row has a location.
			if (ServerStatic.GetCompanyGeneralSetup(apiData).is_multi_location == true && ABConvert.ToGuid(dsPhysical.Tables[0].Rows[0]["location_id"]) != Guid.Empty)
			{
				SubQueryString = SubQueryString + " and ifnull(branch_id, '') = '" + ABConvert.ToGuid(dsPhysical.Tables[0].Rows[0]["location_id"]).ToString() + "' ";
			}
			if (ServerStatic.GetCompanyInventorySetup(apiData).manage_warehouse_option != ABWarehouseOption.UNMANAGED && ABConvert.ToGuid(dsPhysical.Tables[0].Rows[0]["warehouse_id"]) != Guid.Empty)
			{
				SubQueryString = SubQueryString + " and ifnull(warehouse_id, '') = '" + ABConvert.ToGuid(dsPhysical.Tables[0].Rows[0]["warehouse_id"]).ToString() + "' ";
			}
			// Item and item group filter values are appended as IN clauses through AddFilter under
			// the stock balance menu.
			SubQueryString += FABReportService.AddFilter(apiData, AbMenuMaster.InvReport_StockBalanceReport, filter_data.item, " And mst_item.id IN ({0}) ");
			SubQueryString += FABReportService.AddFilter(apiData, AbMenuMaster.InvReport_StockBalanceReport, filter_data.item_group, " And mst_item.group_id IN ({0}) ");

			System.Data.DataSet dsActual = null; 
			// The mode comes from cmb_misc_1. A value other than the four handled leaves dsActual
			// null, and the loops below read its table.
			AbStockComparissionMode mode = (AbStockComparissionMode)ABConvert.ToInt32(filter_data.cmb_misc_1.value);
			if (mode == AbStockComparissionMode.SERIALNO_BASED)
			{
				dsActual = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_ActualStock_SerialBased, out ErrorString,
				   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				   new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(dsPhysical.Tables[0].Rows[0]["as_on"])),
				   new QueryParamML(ParamTypeML.Guid, warehouse_id),
				   new QueryParamML(ParamTypeML.ReplaceInQuery, SubQueryString));
			}
			else if (mode == AbStockComparissionMode.LINELEVEL_BARCODE_BASED)
			{
				dsActual = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_ActualStock_LineLevelBarcodeBased, out ErrorString,
				   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				   new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(dsPhysical.Tables[0].Rows[0]["as_on"])),
				   new QueryParamML(ParamTypeML.Guid, warehouse_id),
				   new QueryParamML(ParamTypeML.ReplaceInQuery, SubQueryString));
			}
			else if (mode == AbStockComparissionMode.LINELEVEL_BARCODE_AND_ATTR_BASED)
			{
				dsActual = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_ActualStock_AttributeBarcodeBased, out ErrorString,
				   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				   new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(dsPhysical.Tables[0].Rows[0]["as_on"])),
				   new QueryParamML(ParamTypeML.Guid, warehouse_id),
				   new QueryParamML(ParamTypeML.ReplaceInQuery, SubQueryString));
			}
			else if (mode == AbStockComparissionMode.ITEM_BASED)
			{
				dsActual = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_ActualStock_ItemBased, out ErrorString,
				   new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
				   new QueryParamML(ParamTypeML.Guid, apiData.company_id),
				   new QueryParamML(ParamTypeML.DateTime, ABConvert.ToDateTime(dsPhysical.Tables[0].Rows[0]["as_on"])),
				   new QueryParamML(ParamTypeML.Guid, warehouse_id),
				   new QueryParamML(ParamTypeML.ReplaceInQuery, SubQueryString));
			}

			foreach (System.Data.DataRow dr in dsPhysical.Tables[0].Rows)
			{
				// Book rows with no sub-item compare as an empty string through isnull, so they
				// match physical rows whose sub_item_id text is empty.
				string filter_expression = " item_id = '" + ABConvert.ToString(dr["item_id"]) + "' " + 
					" and isnull(sub_item_id, '') = '" + ABConvert.ToString(dr["sub_item_id"]) + "'" ;
				if (mode == AbStockComparissionMode.SERIALNO_BASED)
				{
					// In serial mode the physical serial may equal any of the three book value
					// columns.
					filter_expression = filter_expression + " and (value_1 = '" + ABConvert.ToString(dr["serial_no"]) + "' or value_2 = '" + ABConvert.ToString(dr["serial_no"]) + "' or value_3 = '" + ABConvert.ToString(dr["serial_no"]) + "') ";
				}
				else if (mode == AbStockComparissionMode.LINELEVEL_BARCODE_BASED)
				{
					filter_expression = filter_expression + " and line_level_barcode = '" + ABConvert.ToString(dr["serial_no"]) + "' ";
				}
				else if (mode == AbStockComparissionMode.LINELEVEL_BARCODE_AND_ATTR_BASED)
				{
					filter_expression = filter_expression + " and line_level_barcode = '" + ABConvert.ToString(dr["serial_no"]) + "' ";
				}

				// A physical row with no book match keeps its existing actual quantities and Diff.
				System.Data.DataRow[] drResult = dsActual.Tables[0].Select(filter_expression);
				if (drResult == null || drResult.Length == 0)
				{
					continue;
				}

				// Diff is the physical qty less every matched book qty, and the actual columns are
				// added onto their current values. Example: physical 5 with book rows of 3 and 1
				// gives 4 added to actual_qty and Diff 1.
				double diff = ABConvert.ToDouble(dr["qty"]);
				foreach (System.Data.DataRow row in drResult)
				{
					diff = diff - ABConvert.ToDouble(row["qty"]);
					dr["actual_qty"] = ABConvert.ToDouble(dr["actual_qty"]) + ABConvert.ToDouble(row["qty"]);
					dr["actual_pack_qty"] = ABConvert.ToDouble(dr["actual_pack_qty"]) + ABConvert.ToDouble(row["pack_qty"]);
					dr["actual_gpack_qty"] = ABConvert.ToDouble(dr["actual_gpack_qty"]) + ABConvert.ToDouble(row["gpack_qty"]);
				}

				dr["Diff"] = diff;
			}

			// Each book row with no physical row is added with physical quantities 0 and Diff
			// equal to minus its book qty. Example: book qty 2 gives Diff −2.
			foreach (System.Data.DataRow drActual in dsActual.Tables[0].Rows)
			{
				string filter_expression = " item_id = '" + ABConvert.ToString(drActual["item_id"]) + "' " +
					" and isnull(sub_item_id, '') = '" + ABConvert.ToString(drActual["sub_item_id"]) + "'";
				// ITEM_BASED has no branch here, so a book row matches on item and sub-item alone
				// and is treated as present whenever any physical row exists for that item.
				if (mode == AbStockComparissionMode.SERIALNO_BASED)
				{
					filter_expression = filter_expression + " and (serial_no = '" + ABConvert.ToString(drActual["value_1"]) + 
							"' or serial_no = '" + ABConvert.ToString(drActual["value_2"]) + "' or serial_no = '" + ABConvert.ToString(drActual["value_3"]) + "') ";
				}
				else if (mode == AbStockComparissionMode.LINELEVEL_BARCODE_BASED || mode == AbStockComparissionMode.LINELEVEL_BARCODE_AND_ATTR_BASED)
				{
					filter_expression = filter_expression + " and serial_no = '" + ABConvert.ToString(drActual["line_level_barcode"]) +"' ";
				}

				// Rows appended in this loop are searched too, so a later book row with the same
				// match finds the added row and is not added again.
				if(dsPhysical.Tables[0].Select(filter_expression).Length == 0)
				{
					System.Data.DataRow dr = dsPhysical.Tables[0].NewRow();
					dr["location_id"] = ABConvert.ToGuid(drActual["branch_id"]);
					dr["Warehouse_Id"] = ABConvert.ToGuid(drActual["Warehouse_Id"]);
					dr["item_id"] = ABConvert.ToGuid(drActual["item_id"]);
					dr["sub_item_id"] = ABConvert.ToGuid(drActual["sub_item_id"]);
					dr["description"] = "Not in physical taking";
					dr["location_name"] = ABConvert.ToString(drActual["branch_name"]);
					dr["warehouse_name"] = ABConvert.ToString(drActual["warehouse_name"]);
					// Added rows take as_on from the first physical row so the report shows a
					// single date.
					dr["as_on"] = ABConvert.ToDateTime(dsPhysical.Tables[0].Rows[0]["as_on"]);
					dr["item_name"] = ABConvert.ToString(drActual["item_name"]);
					dr["item_code"] = ABConvert.ToString(drActual["item_code"]);
					dr["sub_item_name"] = ABConvert.ToString(drActual["sub_item_name"]);

					if (mode == AbStockComparissionMode.SERIALNO_BASED)
					{
						// In serial mode the three book values are joined with ", " into one
						// serial_no cell.
						dr["serial_no"] = ABConvert.ToString(drActual["value_1"]) + ", " + ABConvert.ToString(drActual["value_2"]) + ", "  + ABConvert.ToString(drActual["value_3"]);
					}
					else if (mode == AbStockComparissionMode.LINELEVEL_BARCODE_BASED || mode == AbStockComparissionMode.LINELEVEL_BARCODE_AND_ATTR_BASED)
					{
						dr["serial_no"] = ABConvert.ToString(drActual["line_level_barcode"]);
					}

					dr["qty"] = 0;
					dr["pack_qty"] = 0;
					dr["gpack_qty"] = 0;
					dr["actual_qty"] = ABConvert.ToDouble(drActual["qty"]);
					dr["actual_pack_qty"] = ABConvert.ToDouble(drActual["pack_qty"]);
					dr["actual_gpack_qty"] = ABConvert.ToDouble(drActual["gpack_qty"]);
					dr["Diff"] = 0 - ABConvert.ToDouble(drActual["qty"]);
					dsPhysical.Tables[0].Rows.Add(dr);
				}
			}
		}

		/// <summary>
		/// Groups purchase rows by the Nepali month name of vdate and sums the eight listed fields
		/// into one row per month. Output rows appear in the order each month is first seen. The
		/// key is the month name alone, so rows from the same month name in different Nepali years
		/// fall into one row. Columns other than month_name and the summed fields stay empty.
		/// </summary>
		private static void ModifyDataset_NepaliPurchaseVATMonthlyRegister(System.Data.DataSet ds)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}

			System.Data.DataTable dtTemp = ds.Tables[0].Copy();

			ds.Tables[0].Rows.Clear();

			Dictionary<string, System.Data.DataRow> dic = new Dictionary<string, System.Data.DataRow>();
			List<string> calc_fields = new List<string>() { "inv_count" , "taxable" , "taxable_purchase" , "local_tax" , "taxable_import" , "import_tax" , "capital_purchase" , "capital_tax"};

			foreach (System.Data.DataRow dr in dtTemp.Rows)
			{
				string month = new NepaliDate(ABConvert.ToDateTime(dr["vdate"])).GetMonthName();
				if (dic.ContainsKey(month) == false)
				{
					System.Data.DataRow nr = ds.Tables[0].NewRow();
					nr["month_name"] = month;
					ds.Tables[0].Rows.Add(nr);
					dic.Add(month, nr);
				}
				foreach (string calc_field in calc_fields)
				{
					dic[month][calc_field] = ABConvert.ToDouble(dic[month][calc_field]) + ABConvert.ToDouble(dr[calc_field]);
				}
			}
		}

		private static void ModifyDataset_NepaliVATReturn(System.Data.DataSet ds)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}

			System.Data.DataTable dtTemp = ds.Tables[0].Copy();

			ds.Tables[0].Rows.Clear();

			// drRow is reused for the heading rows, which get no amounts.
			System.Data.DataRow drRow;

			drRow = ds.Tables[0].NewRow();
			drRow["particular"] = "1.Sales";
			ds.Tables[0].Rows.Add(drRow);
			System.Data.DataRow drTaxableSale = ds.Tables[0].NewRow();
			drTaxableSale["particular"] = "1.1 Taxable Sales";
			ds.Tables[0].Rows.Add(drTaxableSale);
			System.Data.DataRow drExportSale = ds.Tables[0].NewRow();
			drExportSale["particular"] = "1.2 Export";
			ds.Tables[0].Rows.Add(drExportSale);
			System.Data.DataRow drExemptSale = ds.Tables[0].NewRow();
			drExemptSale["particular"] = "1.3 Exempted Sales";
			ds.Tables[0].Rows.Add(drExemptSale);
			
			drRow = ds.Tables[0].NewRow();
			drRow["particular"] = "2. Purchase/Import";
			ds.Tables[0].Rows.Add(drRow);
			System.Data.DataRow drTaxablePurchase = ds.Tables[0].NewRow();
			drTaxablePurchase["particular"] = "2.1 Taxable Purchase";
			ds.Tables[0].Rows.Add(drTaxablePurchase);
			System.Data.DataRow drTaxableImport = ds.Tables[0].NewRow();
			drTaxableImport["particular"] = "2.2 Taxable Import";
			ds.Tables[0].Rows.Add(drTaxableImport);
			System.Data.DataRow drExemptPurchase = ds.Tables[0].NewRow();
			drExemptPurchase["particular"] = "2.3 Exempted Purchase";
			ds.Tables[0].Rows.Add(drExemptPurchase);
			System.Data.DataRow drExemptImport = ds.Tables[0].NewRow();
			drExemptImport["particular"] = "2.4 Exempted Import";
			ds.Tables[0].Rows.Add(drExemptImport);

			drRow = ds.Tables[0].NewRow();
			drRow["particular"] = "3. Other";
			ds.Tables[0].Rows.Add(drRow);
			System.Data.DataRow drOtherAdjSales = ds.Tables[0].NewRow();
			drOtherAdjSales["particular"] = "3.1 Other Adjustments/Sales Returned/Cr. Note";
			ds.Tables[0].Rows.Add(drOtherAdjSales);
			System.Data.DataRow drOtherAdjPurchase = ds.Tables[0].NewRow();
			drOtherAdjPurchase["particular"] = "3.2 Other Adjustment/Purchase Returned/Dr. Note";
			ds.Tables[0].Rows.Add(drOtherAdjPurchase);
			
			System.Data.DataRow drTotal = ds.Tables[0].NewRow();
			drTotal["particular"] = "4. Total";
			ds.Tables[0].Rows.Add(drTotal);

			foreach (System.Data.DataRow dr in dtTemp.Rows)
			{
				// gst_type is read as both a sales and a purchase enum; only the one matching the
				// voucher type is used. Voucher types other than the six handled add nothing.
				AbMenuMaster vType = (AbMenuMaster)ABConvert.ToInt32(dr["vtype"]);
				AbSalesGSTType salesGSTType = (AbSalesGSTType)ABConvert.ToInt32(dr["gst_type"]);
				AbPurchaseGSTType purchaseGSTType = (AbPurchaseGSTType)ABConvert.ToInt32(dr["gst_type"]);
				double tax_sales = ABConvert.ToDouble(dr["tax_sales"]);
				double taxable = ABConvert.ToDouble(dr["taxable"]);

				if (vType == AbMenuMaster.InvSale)
				{
					// Sales that are neither SEZ nor export and that carry tax go to Taxable
					// Sales.
					if (salesGSTType != AbSalesGSTType.GST_SEZ_WithIGST && salesGSTType != AbSalesGSTType.GST_EXPORT_WithIGST && tax_sales != 0)
					{
						drTaxableSale["taxable"] = ABConvert.ToDouble(drTaxableSale["taxable"]) + taxable;
						drTaxableSale["tax_sales"] = ABConvert.ToDouble(drTaxableSale["tax_sales"]) + tax_sales;
						drTotal["tax_sales"] = ABConvert.ToDouble(drTotal["tax_sales"]) + tax_sales;
					}
					else if (salesGSTType == AbSalesGSTType.GST_SEZ_WithIGST || salesGSTType == AbSalesGSTType.GST_EXPORT_WithIGST)
					{
						drExportSale["taxable"] = ABConvert.ToDouble(drExportSale["taxable"]) + taxable;
						drExportSale["tax_sales"] = ABConvert.ToDouble(drExportSale["tax_sales"]) + tax_sales;
						drTotal["tax_sales"] = ABConvert.ToDouble(drTotal["tax_sales"]) + tax_sales;
					}
					else if (salesGSTType != AbSalesGSTType.GST_SEZ_WithIGST && salesGSTType != AbSalesGSTType.GST_EXPORT_WithIGST && tax_sales == 0)
					{
						drExemptSale["taxable"] = ABConvert.ToDouble(drExemptSale["taxable"]) + taxable;
						drExemptSale["tax_sales"] = ABConvert.ToDouble(drExemptSale["tax_sales"]) + tax_sales;
						drTotal["tax_sales"] = ABConvert.ToDouble(drTotal["tax_sales"]) + tax_sales;
					}
				}
				else if (vType == AbMenuMaster.InvPurchase)
				{
					if (purchaseGSTType != AbPurchaseGSTType.IMPORT && tax_sales != 0)
					{
						drTaxablePurchase["taxable"] = ABConvert.ToDouble(drTaxablePurchase["taxable"]) + taxable;
						drTaxablePurchase["tax_purchase"] = ABConvert.ToDouble(drTaxablePurchase["tax_purchase"]) + tax_sales;
						drTotal["tax_purchase"] = ABConvert.ToDouble(drTotal["tax_purchase"]) + tax_sales;
					}
					else if (purchaseGSTType == AbPurchaseGSTType.IMPORT && tax_sales != 0)
					{
						drTaxableImport["taxable"] = ABConvert.ToDouble(drTaxableImport["taxable"]) + taxable;
						drTaxableImport["tax_purchase"] = ABConvert.ToDouble(drTaxableImport["tax_purchase"]) + tax_sales;
						drTotal["tax_purchase"] = ABConvert.ToDouble(drTotal["tax_purchase"]) + tax_sales;
					}
					else if (purchaseGSTType != AbPurchaseGSTType.IMPORT && tax_sales == 0)
					{
						drExemptPurchase["taxable"] = ABConvert.ToDouble(drExemptPurchase["taxable"]) + taxable;
						drExemptPurchase["tax_purchase"] = ABConvert.ToDouble(drExemptPurchase["tax_purchase"]) + tax_sales;
						drTotal["tax_purchase"] = ABConvert.ToDouble(drTotal["tax_purchase"]) + tax_sales;
					}
					else if (purchaseGSTType == AbPurchaseGSTType.IMPORT && tax_sales == 0)
					{
						drExemptImport["taxable"] = ABConvert.ToDouble(drExemptImport["taxable"]) + taxable;
						drExemptImport["tax_purchase"] = ABConvert.ToDouble(drExemptImport["tax_purchase"]) + tax_sales;
						drTotal["tax_purchase"] = ABConvert.ToDouble(drTotal["tax_purchase"]) + tax_sales;
					}
				}
				else if (vType == AbMenuMaster.InvSaleReturn || vType == AbMenuMaster.FATOSaleReturn)
				{
					drOtherAdjSales["taxable"] = ABConvert.ToDouble(drOtherAdjSales["taxable"]) + taxable;
					drOtherAdjSales["tax_sales"] = ABConvert.ToDouble(drOtherAdjSales["tax_sales"]) + tax_sales;
					drTotal["tax_sales"] = ABConvert.ToDouble(drTotal["tax_sales"]) + tax_sales;
				}
				else if (vType == AbMenuMaster.InvPurchaseReturn || vType == AbMenuMaster.FAPurchaseReturn)
				{
					drOtherAdjPurchase["taxable"] = ABConvert.ToDouble(drOtherAdjPurchase["taxable"]) + taxable;
					drOtherAdjPurchase["tax_purchase"] = ABConvert.ToDouble(drOtherAdjPurchase["tax_purchase"]) + tax_sales;
					drTotal["tax_purchase"] = ABConvert.ToDouble(drTotal["tax_purchase"]) + tax_sales;
				}
			}
		}

	}
}
