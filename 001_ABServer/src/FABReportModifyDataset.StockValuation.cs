/*
 * Adjusts report datasets in place after they are loaded, working mainly on Tables[0]. Invoice
 * registers have return vouchers negated and purchase-side quantities zeroed, and some report
 * types also get their bundle main-item columns filled in. Stock valuation detail turns each
 * balance row into one row per voucher, valued either by average rate or by consuming the closing
 * balance FIFO/LIFO. It then merges the values across locations for each item. Stock valuation
 * summaries merge branches when isMDBDataModeforService is true and add GST columns from the
 * latest effective tax, while interest statements compute delay days and simple interest on a
 * 365-day year.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;

namespace ABServer {
 #region Dataset Related
	static partial class FABReportModifyDataset {
		
		
		#region Dataset Modification
		/// <summary>
		/// Negates amount and quantity columns on return vouchers and zeroes sales quantities on
		/// purchase-side vouchers. For PURCHASE_PRODUCTION_REGISTER and SALES_BY_CUSTOM_BUNDLE it
		/// also joins main-item data onto each row by bundle_parent_id. Does nothing when ds is
		/// empty.
		/// </summary>
		static void ModifyDatasetInvoiceRegister(APIExtendedData apiData, DataSet ds, AbMenuMaster ReportType, DateTime FromDate, DateTime ToDate) {
			if (ABConvert.IsEmptyDataSet(ds))
				return;

			String sqlQuery = "";
			// Numeric columns whose sign is flipped for return vouchers; not every register query
			// returns all of them.
			List<string> MaxMinColumnList = new List<string>() { "bill_value", "item_misc1_total", "item_misc2_total", "item_misc3_total", "taxable_total", 
				"tax_amount_total", "voucher_misc1_value", "voucher_misc2_value", "voucher_misc3_value", "round_off", "bill_amount", 
				"shipping_charges", "no_of_packet", "weight", "qty", "pack_qty", "amount", "taxable", "tax_amount", "misc1_value", "misc2_value", 
				"misc3_value", "igst_tax_amount", "cess_amount", "cgst_tax_amount", "sgst_tax_amount", "dimension_qty", "md_qty", "md_pack_qty", "tds_amount" };

			// Absent columns are collected first and removed in a second loop, because removing
			// from a List while enumerating it throws; reading a missing column through the
			// DataRow indexer would also throw.
			List<string> columnsNotFound = new List<string>();
			foreach(string cn in MaxMinColumnList) {
				if (!ds.Tables[0].Columns.Contains(cn))
					columnsNotFound.Add(cn);
			}

			foreach(string cn in columnsNotFound) {
				MaxMinColumnList.Remove(cn);
			}

			foreach(DataRow dr in ds.Tables[0].Rows) {
				// ZoomType holds each row's own voucher type, so one register can mix invoices and
				// returns with different handling per row.
				AbMenuMaster ReportTypeForRow = (AbMenuMaster)ABConvert.ToInt32(dr["ZoomType"]);
				if (ReportTypeForRow == AbMenuMaster.PURCHASE_RETURN || ReportTypeForRow == AbMenuMaster.SALES_RETURN || 
                    ReportTypeForRow == AbMenuMaster.MATERIAL_RETURN || ReportTypeForRow == AbMenuMaster.SALES_RETURN_NEW) {
					// Example: a SALES_RETURN row with bill_amount 500 and qty 4 becomes -500 and
					// -4, so register totals net returns against sales.
					foreach(string cn in MaxMinColumnList)
						dr[cn] = -1 * ABConvert.ToDouble(dr[cn]);
				}

				// PURCHASE_RETURN and MATERIAL_RETURN rows are negated above and then have qty and
				// pack_qty overwritten with 0 here; only the other listed columns keep the
				// negative sign.
				if (ReportTypeForRow == AbMenuMaster.PURCHASE_INVOICE || ReportTypeForRow == AbMenuMaster.PURCHASE_RETURN || ReportTypeForRow == AbMenuMaster.MATERIAL_RETURN || ReportTypeForRow == AbMenuMaster.INWARD_GATE_PASS) {
					dr["qty"] = 0;
					dr["pack_qty"] = 0;
				}
			}

			if (ReportType == AbMenuMaster.PURCHASE_PRODUCTION_REGISTER || ReportType == AbMenuMaster.SALES_BY_CUSTOM_BUNDLE) {
				// Any exception during the enrichment is caught and ignored, so the negated and
				// zeroed rows are still returned without the main-item columns.
				try {
					DataSet dsExtraData = null;

					// Widens the range to whole days so vouchers timed on the last day still match
					// the <= bound.
					FromDate = FromDate.ToDateTime_DayStart();
					ToDate = ToDate.ToDateTime_DayEnd();

					// Both branches fetch the same fields; the MDB branch uses parenthesised joins
					// and #MM/dd/yyyy# date literals, the other uses quoted yyyy-MM-dd strings.
					if (offlineparameters.isMDBDataModeforService()) {

						// Identifier values have single quotes doubled before being placed inside
						// the quoted SQL literals.
						sqlQuery = "Select det.id, mst_item.name as main_item_name, mst_item_unit.name as main_unit_name, det.qty as main_qty, det.rate as main_rate, det.amount as main_amount " +
						" from (((tr_invoice_main_item det " +
						" left outer join mst_item on mst_item.id = det.item_id) " +
						" left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id) " +
						" left outer join tr_invoice i on i.id = det.vid) " +
						" where det.enterprise_id = '" + ABConvert.ToString(apiData.enterprise_id).Replace("'", "''") + "' And det.company_id = '" + ABConvert.ToString(apiData.company_id).Replace("'", "''") + "' " +
						" and i.vdate >= #" + FromDate.ToString("MM/dd/yyyy HH:mm:ss") + "# and i.vdate <= #" + ToDate.ToString("MM/dd/yyyy HH:mm:ss") + "#";

						dsExtraData = FABDataService.GetMisc(apiData, sqlQuery, DatabaseType.Online, out sqlQuery);

					} else {

						sqlQuery = "Select det.id, mst_item.name as main_item_name, mst_item_unit.name as main_unit_name, det.qty as main_qty, det.rate as main_rate, det.amount as main_amount " +
							" from tr_invoice_main_item det " +
							" left outer join mst_item on mst_item.id = det.item_id " +
							" left outer join mst_item_unit on mst_item_unit.id = mst_item.stock_unit_id " +
							" left outer join tr_invoice i on i.id = det.vid " +
							" where det.enterprise_id = '" + ABConvert.ToString(apiData.enterprise_id).Replace("'", "''") + "' And det.company_id = '" + ABConvert.ToString(apiData.company_id).Replace("'", "''") + "' " +
							" and i.vdate >= '" + FromDate.ToString("yyyy-MM-dd HH:mm:ss") + "' and i.vdate <= '" + ToDate.ToString("yyyy-MM-dd HH:mm:ss") + "'";

						dsExtraData = FABDataService.GetMisc(apiData, sqlQuery, DatabaseType.Online, out sqlQuery);
					}
					
					// Missing columns are created with the source DataType so the copied values
					// below keep their types.
					if (!AbValidateData.IsNotValidDataSet(dsExtraData)) {
						foreach (DataColumn dtc in dsExtraData.Tables[0].Columns) {
							if (!ds.Tables[0].Columns.Contains(dtc.ColumnName))
								ds.Tables[0].Columns.Add(dtc.ColumnName, dtc.DataType);
						}

						foreach (DataRow dr in ds.Tables[0].Rows) {
							// The row's bundle_parent_id is matched against the main-item detail
							// id, and only the first match is copied across.
							DataRow[] matchingRows = dsExtraData.Tables[0].Select("id = '" + ABConvert.ToString(dr["bundle_parent_id"]) + "'");
							if (matchingRows != null && matchingRows.Length > 0) {
								foreach (DataColumn dtc in dsExtraData.Tables[0].Columns) {
									dr[dtc.ColumnName] = matchingRows[0][dtc.ColumnName];
								}
							}
						}
					}

					// Attribute columns are added only when isMDBDataModeforService is true, using
					// the same day-bounded dates.
					if (offlineparameters.isMDBDataModeforService())
						ModifyDatasetAddAttribute(apiData, ds, "tr_invoice", "tr_invoice_detail", FromDate, ToDate);

				} catch (Exception) {
				}
			}
		}

		/// <summary>
		/// Rebuilds the stock balance rows into per-voucher valuation rows for each item, branch
		/// and warehouse, using the company's configured valuation method. It then spreads
		/// item-level totals across all of an item's rows. The data is left unchanged if the
		/// balance set is empty or no transactions come back.
		/// </summary>
		static void ModifyDatasetStockValuationDetail(APIExtendedData apiData, DataSet dsBalance, AbIReportFilter filter_data) {
			if (ABConvert.IsEmptyDataSet(dsBalance))
				return;

			// The valuation method is read once from the company inventory setup and drives the
			// filter, the sort order and the valuation branch below.
			ABStockValuationMethod sysStockValuationMethod = ServerStatic.GetCompanyInventorySetup(apiData).stock_valuation_method;
			string query = "";
			string filterString = "";
			AbMenuMaster reportType = AbMenuMaster.STOCK_VALUATION_DETAIL;

			// Each AddFilter call receives a template whose {0} is filled from the matching
			// filter_data values; the pieces are concatenated into one clause.
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.location, " And ST.branch_ID IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.warehouse, " And ST.warehouse_id IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.sub_item, " And ST.sub_item_id IN ({0})");
			filterString += FABReportService.AddFilterItemMaster(apiData, reportType, filter_data, "mst_item");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.item_attribute1, " And ST.attribute1_id IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.item_attribute2, " And ST.attribute2_id IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.item_attribute3, " And ST.attribute3_id IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.item_attribute4, " And ST.attribute4_id IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.item_attribute5, " And ST.attribute5_id IN ({0}) ");
			filterString += FABReportService.AddFilter(apiData, reportType, filter_data.stock_location, "ST.with_jobber");
			
			// Every method except AVERAGE_R3 limits the transactions to ri_tag = 0.
			if(sysStockValuationMethod != ABStockValuationMethod.AVERAGE_R3)
			    filterString += " and ST.ri_tag = 0 ";

			// Loads the transactions up to period_to; filterString is substituted into the query
			// text rather than bound as a parameter.
			DataSet dsTransaction = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.Rpt_StockValuationDetail_Transaction, out query, 
				new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id) ,
				new QueryParamML(ParamTypeML.Guid, apiData.company_id) ,
				new QueryParamML(ParamTypeML.DateTime, filter_data.period_to.value),
                new QueryParamML(ParamTypeML.ReplaceInQuery, filterString));

			// This returns before the rows are cleared, so dsBalance keeps its original balance
			// rows when no transactions exist.
			if (AbValidateData.IsNotValidDataSet(dsTransaction))
				return;

			// The copy keeps the original balance rows as input; the live table is emptied and
			// refilled with the same schema plus the columns added next.
			var dtBalance = dsBalance.Tables[0].Copy();
			dsBalance.Tables[0].Rows.Clear();

			// vno and vdate are added without a type, so they take the DataColumn default of
			// string.
			dsBalance.Tables[0].Columns.Add("vno");
			dsBalance.Tables[0].Columns.Add("vdate");
			dsBalance.Tables[0].Columns.Add("qty", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("effective_rate", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("amount", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("debit_amount", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("credit_amount", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("total_amount", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("item_value", typeof(decimal));
			dsBalance.Tables[0].Columns.Add("rate", typeof(decimal));

			foreach (DataRow drBalance in dtBalance.Rows) {
				double balanceQty = ABConvert.ToDouble(drBalance["balance"]);
				string itemIdToProcess = ABConvert.ToString(drBalance["item_id"]);

				// Every balance row produces at least this row, which later becomes the first
				// valuation row or stays as a bare balance line.
				DataRow drNew = dsBalance.Tables[0].NewRow();
				drNew["item_id"] = itemIdToProcess;
				drNew["branch_id"] = drBalance["branch_id"];
				drNew["warehouse_id"] = drBalance["warehouse_id"];
				drNew["group_name"] = drBalance["group_name"];
				drNew["category_name"] = drBalance["category_name"];
				drNew["item_name"] = drBalance["item_name"];
				drNew["item_code"] = drBalance["item_code"];
				drNew["balance"] = ABConvert.ToDouble(drBalance["balance"]);
				dsBalance.Tables[0].Rows.Add(drNew);

				//Select transactions against qty with sorting
				string sortOrder = (sysStockValuationMethod == ABStockValuationMethod.LIFO ? "vdate, vno" : "vdate desc, vno desc");
				// LIFO walks transactions oldest first and FIFO walks them newest first, because
				// closing stock is what remains after the other end has been issued. The average
				// method sums every row, so the order does not change its result.
				DataRow[] drsTransactions = dsTransaction.Tables[0].Select("item_id = '" + itemIdToProcess + "' and branch_id = '" + ABConvert.ToString(drBalance["branch_id"]) + "' and warehouse_id = '" + ABConvert.ToString(drBalance["warehouse_id"]) + "'", sortOrder);
				// A balance with no matching transactions keeps only its copied master fields and
				// balance.
				if (drsTransactions == null || drsTransactions.Length == 0)
					continue;

				// Average valuation: rate = sum(qty*effective_rate)/sum(qty). Example: 10 @ 5 and
				// 30 @ 7 give 260/40 = 6.5, and a balance of 20 gives item_value 130.
				if (sysStockValuationMethod == ABStockValuationMethod.AVERAGE || sysStockValuationMethod == ABStockValuationMethod.AVERAGE_R3) {
					double total_amount = 0; double total_qty = 0;

					for (int index = 0; index < drsTransactions.Length; index++) {
						// The first transaction reuses drNew, which is already in the table; only
						// later transactions are added as new rows.
						DataRow drValuation = (index == 0 ? drNew : dsBalance.Tables[0].NewRow());
						drValuation["item_id"] = drBalance["item_id"];
						drValuation["branch_id"] = drBalance["branch_id"];
						drValuation["warehouse_id"] = drBalance["warehouse_id"];
						drValuation["group_name"] = drBalance["group_name"];
						drValuation["category_name"] = drBalance["category_name"];
						drValuation["item_name"] = drBalance["item_name"];
						drValuation["item_code"] = drBalance["item_code"];
						drValuation["balance"] = ABConvert.ToDouble(drBalance["balance"]);
						drValuation["ZoomType"] = drsTransactions[index]["vtype"];
						drValuation["voucher_id"] = drsTransactions[index]["vid"];
						drValuation["vno"] = drsTransactions[index]["vno"];
						drValuation["vdate"] = drsTransactions[index]["vdate"];
						drValuation["effective_rate"] = drsTransactions[index]["effective_rate"];

						drValuation["qty"] = drsTransactions[index]["qty"];

						drValuation["amount"] = ABConvert.ToDouble(drValuation["qty"]) * ABConvert.ToDouble(drValuation["effective_rate"]);
						total_amount += ABConvert.ToDouble(drValuation["amount"]);
						total_qty += ABConvert.ToDouble(drValuation["qty"]);

						if (index > 0)
							dsBalance.Tables[0].Rows.Add(drValuation);
					}

					// Every row for this item, branch and warehouse receives the same rate and
					// item_value; total_qty is not checked for zero before dividing.
					foreach (DataRow drValuation in dsBalance.Tables[0].Select("item_id = '" + drBalance["item_id"] + "' and branch_id = '" + ABConvert.ToString(drBalance["branch_id"]) + "' and warehouse_id = '" + ABConvert.ToString(drBalance["warehouse_id"]) + "' ")) {
						drValuation["item_value"] = (total_amount / total_qty) * ABConvert.ToDouble(drBalance["balance"]);
						drValuation["rate"] = total_amount / total_qty;
					}

				} else {
					//For FIFO and LIFO Ignore Opening and Closing Stock Valution Amount 
					//(As ideally the stock balance should be equal to Sum of Issue or Received Qty in Valution Report)
					double valuation_qty = ABConvert.ToDouble(drBalance["balance"]);
					// FIFO/LIFO valuation consumes the balance across the sorted transactions
					// until it is covered.
					double total_amount = 0;

					for (int index = 0; index < drsTransactions.Length; index++) {
						DataRow drValuation = (index == 0 ? drNew : dsBalance.Tables[0].NewRow());

						drValuation["item_id"] = itemIdToProcess;
						drValuation["branch_id"] = drBalance["branch_id"];
						drValuation["warehouse_id"] = drBalance["warehouse_id"];
						drValuation["group_name"] = drBalance["group_name"];
						drValuation["category_name"] = drBalance["category_name"];
						drValuation["item_name"] = drBalance["item_name"];
						drValuation["item_code"] = drBalance["item_code"];
						drValuation["balance"] = ABConvert.ToDouble(drBalance["balance"]);
						drValuation["ZoomType"] = drsTransactions[index]["vtype"];
						drValuation["voucher_id"] = drsTransactions[index]["vid"];
						drValuation["vno"] = drsTransactions[index]["vno"];
						drValuation["vdate"] = drsTransactions[index]["vdate"];
						drValuation["effective_rate"] = drsTransactions[index]["effective_rate"];

						// Each voucher contributes at most the remaining balance. Example: balance
						// 25 with transactions of 10 and 20 takes 10 and then 15.
						double voucher_qty = ABConvert.ToDouble(drsTransactions[index]["qty"]) <= valuation_qty ? ABConvert.ToDouble(drsTransactions[index]["qty"]) : valuation_qty;
						// Ratio scales the voucher's debit and credit amounts to the consumed
						// part; with 15 of 20 taken, the ratio is 0.75.
						double ratio = voucher_qty / ABConvert.ToDouble(drsTransactions[index]["qty"]);
						valuation_qty -= voucher_qty;

						drValuation["qty"] = voucher_qty;
						drValuation["debit_amount"] = ABConvert.ToDouble(drsTransactions[index]["debit_amount"]) * ratio;
						drValuation["credit_amount"] = ABConvert.ToDouble(drsTransactions[index]["credit_amount"]) * ratio;

						drValuation["amount"] = voucher_qty * ABConvert.ToDouble(drsTransactions[index]["effective_rate"]);
						// A row's total is its quantity value plus the scaled debit amount minus
						// the scaled credit amount.
						drValuation["total_amount"] = ABConvert.ToDouble(drValuation["amount"]) + ABConvert.ToDouble(drValuation["debit_amount"]) - ABConvert.ToDouble(drValuation["credit_amount"]);
						total_amount += ABConvert.ToDouble(drValuation["total_amount"]);

						if (index > 0)
							dsBalance.Tables[0].Rows.Add(drValuation);

						// Stops once the balance is covered, so older or newer transactions beyond
						// it never appear in the report.
						if (valuation_qty <= 0)
							break;
					}

					foreach (DataRow drValuation in dsBalance.Tables[0].Select("item_id = '" + drBalance["item_id"] + "' and branch_id = '" + ABConvert.ToString(drBalance["branch_id"]) + "' and warehouse_id = '" + ABConvert.ToString(drBalance["warehouse_id"]) + "' ")) {
						// The item value is the sum of the consumed totals, and the rate is that
						// sum divided by the balance quantity.
						drValuation["item_value"] = total_amount;
						drValuation["rate"] = total_amount / ABConvert.ToDouble(drBalance["balance"]);
					}
				}
			}

			// Second pass, once per distinct item_id, merges value and balance across branches and
			// warehouses.
			var dsItems = new List<String>();
			foreach (object dr in dtBalance.Rows) {
				var itemId = ABConvert.ToString(((DataRow)dr)["item_id"]);
				if (!dsItems.Contains(itemId)) {
					dsItems.Add(itemId);
					//As multiple entries will be present for same item_id if branch/warehouse id is different
					//Below code will sum the item_value and balance and pass it to different rows with same item_id,branch_id,warehouse_id
					//The resulting rate will be same as on totaling the data the rate wont be same

					var newDs = dsBalance.Tables[0].Select("item_id = '" + itemId + "'");
					// Keeps only the first row per branch|warehouse, because every row of one
					// location already carries that location's item_value and balance. Adding all
					// rows would count those values once per voucher.
					var clubbedDictionary = new Dictionary<string, DataRow>();
					double sumItemValue = 0;
					double sumBalance = 0;
					foreach (var rowdata in newDs) {
						var key = (ABConvert.ToString(rowdata["branch_id"])) + "|" + (ABConvert.ToString(rowdata["warehouse_id"]));
						if (!clubbedDictionary.ContainsKey(key)) {
							clubbedDictionary.Add(key, rowdata);
							sumItemValue += ABConvert.ToDouble(rowdata["item_value"]);
							sumBalance += ABConvert.ToDouble(rowdata["balance"]);
						}
					}
					foreach (var rowdata in newDs) {
						rowdata["item_value"] = sumItemValue;
						rowdata["balance"] = sumBalance;
						// Example: warehouses valued 130 (balance 20) and 70 (balance 10) give
						// every row of the item 200, 30 and a rate of about 6.67.
						rowdata["rate"] = sumItemValue / sumBalance;
					}
				}
			}
		}

		/// <summary>
		/// Adds GST columns to the stock valuation summary. When isMDBDataModeforService is true,
		/// it first merges all branch and warehouse rows into one row per item.
		/// </summary>
		static void ModifyDatasetStockValuation(APIExtendedData apiData, DataSet ds) {
			if (ABConvert.IsEmptyDataSet(ds))
				return;

			String sqlQuery = "";

			// In this mode the table is rebuilt from a copy, with one merged row per item_id.
			if (offlineparameters.isMDBDataModeforService()) {
				var dtBalance = ds.Tables[0].Copy();
				ds.Tables[0].Rows.Clear();

				var dictClubbedBalance = new Dictionary<string, DataRow>();

				//Club all the branches 
				foreach (DataRow drBalance in dtBalance.Rows) {
					string key = ABConvert.ToString(drBalance["item_id"]);
					if (!dictClubbedBalance.ContainsKey(key)) {
						var drClubbedBalance = ds.Tables[0].NewRow();
						// The merged row starts as a copy of the item's first row; the location
						// fields are blanked and the sums are reset before accumulating.
						drClubbedBalance.ItemArray = drBalance.ItemArray;
						drClubbedBalance["branch_id"] = "";
						drClubbedBalance["warehouse_id"] = "";
						drClubbedBalance["location_name"] = "";
						drClubbedBalance["warehouse_name"] = "";
						drClubbedBalance["closing_qty"] = 0;
						drClubbedBalance["closing_pack_qty"] = 0;
						drClubbedBalance["amount"] = 0;

						dictClubbedBalance.Add(key, drClubbedBalance);
					}

					dictClubbedBalance[key]["closing_qty"] = ABConvert.ToDouble(dictClubbedBalance[key]["closing_qty"]) + ABConvert.ToDouble(drBalance["closing_qty"]);
					dictClubbedBalance[key]["closing_pack_qty"] = ABConvert.ToDouble(dictClubbedBalance[key]["closing_pack_qty"]) + ABConvert.ToDouble(drBalance["closing_pack_qty"]);
					// The amount accumulates closing_qty * rate_valuation per source row. Example:
					// 10 @ 5 and 6 @ 8 give an amount of 98 for a quantity of 16.
					dictClubbedBalance[key]["amount"] = ABConvert.ToDouble(dictClubbedBalance[key]["amount"]) + (ABConvert.ToDouble(drBalance["closing_qty"]) * ABConvert.ToDouble(drBalance["rate_valuation"]));

					// Calculate rate from amount
					if (ABConvert.ToDouble(dictClubbedBalance[key]["closing_qty"]) != 0) //This condition will arise when there is -ve balance in system
						dictClubbedBalance[key]["rate"] = ABConvert.ToDouble(ABConvert.ToDouble(dictClubbedBalance[key]["amount"]) / ABConvert.ToDouble(dictClubbedBalance[key]["closing_qty"]) * ABConvert.ToDouble(drBalance["rate_per"]));
				}

				// Merged rows are added only after all sums are complete.
				foreach (string key in dictClubbedBalance.Keys)
					ds.Tables[0].Rows.Add(dictClubbedBalance[key]);
			}

			// These columns are added in every mode and stay null for rows with no tax match.
			ds.Tables[0].Columns.Add("tax_name", typeof(String));
			ds.Tables[0].Columns.Add("tax_rate", typeof(Double));
			ds.Tables[0].Columns.Add("tax_amount", typeof(Double));
			ds.Tables[0].Columns.Add("value_with_tax", typeof(Double));
			ds.Tables[0].Columns.Add("rate_with_tax", typeof(Double));

			// Loads every GST rate entry for the company; the latest one is chosen per row below.
			DataSet dsTax = FABDataService.GetMisc(apiData, "Select gst.master_id, gst.effective_from, mst_tax_code.name as tax_name, mst_tax_code.rate as tax_rate " +
				" from mst_gst_tax gst " +
				" left outer join mst_tax_code on mst_tax_code.id = gst.tax_id " +
				" where gst.enterprise_id = '" + ABConvert.ToString(apiData.enterprise_id).Replace("'", "''") + "' And gst.company_id = '" + ABConvert.ToString(apiData.company_id).Replace("'", "''") + "'", DatabaseType.Online, out sqlQuery);

			if (!AbValidateData.IsNotValidDataSet(dsTax)) {
				foreach (DataRow drRow in ds.Tables[0].Rows) {
					// Picks the entry with the latest effective_from for the row's classification,
					// whatever the report date.
					DataRow[] foundRows = dsTax.Tables[0].Select("master_id = '" + ABConvert.ToGuid(drRow["gst_classification_id"]) + "'", "effective_from desc");
					if (foundRows != null && foundRows.Length > 0) {
						drRow["tax_name"] = foundRows[0]["tax_name"];
						drRow["tax_rate"] = foundRows[0]["tax_rate"];
						// Example: amount 1000 at tax_rate 18 gives tax 180 and value 1180; with
						// closing_qty 10, rate_with_tax is 118.
						drRow["tax_amount"] = ABConvert.ToDouble(drRow["amount"]) * ABConvert.ToDouble(foundRows[0]["tax_rate"]) / 100;
						drRow["value_with_tax"] = ABConvert.ToDouble(drRow["amount"]) + ABConvert.ToDouble(drRow["tax_amount"]);
						// rate_with_tax stays null for zero quantities to avoid dividing by zero.
						if (ABConvert.ToDouble(drRow["closing_qty"]) != 0)
							drRow["rate_with_tax"] = ABConvert.ToDouble(drRow["value_with_tax"]) / ABConvert.ToDouble(drRow["closing_qty"]);
					}
				}
			}
		}

		/// <summary>
		/// Same as ModifyDatasetStockValuation, but rows are merged per item and sub-item pair, so
		/// each sub-item keeps its own totals.
		/// </summary>
		static void ModifyDatasetStockValuationSubItem(APIExtendedData apiData, DataSet ds) {
			if (ABConvert.IsEmptyDataSet(ds))
				return;

			String sqlQuery = "";

			if (offlineparameters.isMDBDataModeforService()) {
				var dtBalance = ds.Tables[0].Copy();
				ds.Tables[0].Rows.Clear();

				var dictClubbedBalance = new Dictionary<string, DataRow>();

				//Club all the branches 
				foreach (DataRow drBalance in dtBalance.Rows) {
					// The composite key keeps sub-items of one item apart while their branches and
					// warehouses are merged.
					string key = ABConvert.ToString(drBalance["item_id"]) + "|" + ABConvert.ToString(drBalance["sub_item_id"]);
					if (!dictClubbedBalance.ContainsKey(key)) {
						var drClubbedBalance = ds.Tables[0].NewRow();
						drClubbedBalance.ItemArray = drBalance.ItemArray;
						drClubbedBalance["branch_id"] = "";
						drClubbedBalance["warehouse_id"] = "";
						drClubbedBalance["location_name"] = "";
						drClubbedBalance["warehouse_name"] = "";
						drClubbedBalance["closing_qty"] = 0;
						drClubbedBalance["closing_pack_qty"] = 0;
						drClubbedBalance["amount"] = 0;

						dictClubbedBalance.Add(key, drClubbedBalance);
					}

					dictClubbedBalance[key]["closing_qty"] = ABConvert.ToDouble(dictClubbedBalance[key]["closing_qty"]) + ABConvert.ToDouble(drBalance["closing_qty"]);
					dictClubbedBalance[key]["closing_pack_qty"] = ABConvert.ToDouble(dictClubbedBalance[key]["closing_pack_qty"]) + ABConvert.ToDouble(drBalance["closing_pack_qty"]);
					dictClubbedBalance[key]["amount"] = ABConvert.ToDouble(dictClubbedBalance[key]["amount"]) + (ABConvert.ToDouble(drBalance["closing_qty"]) * ABConvert.ToDouble(drBalance["rate_valuation"]));

					// Calculate rate from amount
					if (ABConvert.ToDouble(dictClubbedBalance[key]["closing_qty"]) != 0) //This condition will arise when there is -ve balance in system
						dictClubbedBalance[key]["rate"] = ABConvert.ToDouble(ABConvert.ToDouble(dictClubbedBalance[key]["amount"]) / ABConvert.ToDouble(dictClubbedBalance[key]["closing_qty"]) * ABConvert.ToDouble(drBalance["rate_per"]));
				}

				foreach (string key in dictClubbedBalance.Keys)
					ds.Tables[0].Rows.Add(dictClubbedBalance[key]);
			}

			ds.Tables[0].Columns.Add("tax_name", typeof(String));
			ds.Tables[0].Columns.Add("tax_rate", typeof(Double));
			ds.Tables[0].Columns.Add("tax_amount", typeof(Double));
			ds.Tables[0].Columns.Add("value_with_tax", typeof(Double));
			ds.Tables[0].Columns.Add("rate_with_tax", typeof(Double));

			DataSet dsTax = FABDataService.GetMisc(apiData, "Select gst.master_id, gst.effective_from, mst_tax_code.name as tax_name, mst_tax_code.rate as tax_rate " +
				" from mst_gst_tax gst " +
				" left outer join mst_tax_code on mst_tax_code.id = gst.tax_id " +
				" where gst.enterprise_id = '" + ABConvert.ToString(apiData.enterprise_id).Replace("'", "''") + "' And gst.company_id = '" + ABConvert.ToString(apiData.company_id).Replace("'", "''") + "'", DatabaseType.Online, out sqlQuery);

			if (!AbValidateData.IsNotValidDataSet(dsTax)) {
				foreach (DataRow drRow in ds.Tables[0].Rows) {
					DataRow[] foundRows = dsTax.Tables[0].Select("master_id = '" + ABConvert.ToGuid(drRow["gst_classification_id"]) + "'", "effective_from desc");
					if (foundRows != null && foundRows.Length > 0) {
						drRow["tax_name"] = foundRows[0]["tax_name"];
						drRow["tax_rate"] = foundRows[0]["tax_rate"];
						drRow["tax_amount"] = ABConvert.ToDouble(drRow["amount"]) * ABConvert.ToDouble(foundRows[0]["tax_rate"]) / 100;
						drRow["value_with_tax"] = ABConvert.ToDouble(drRow["amount"]) + ABConvert.ToDouble(drRow["tax_amount"]);
						if (ABConvert.ToDouble(drRow["closing_qty"]) != 0)
							drRow["rate_with_tax"] = ABConvert.ToDouble(drRow["value_with_tax"]) / ABConvert.ToDouble(drRow["closing_qty"]);
					}
				}
			}
		}

		/// <summary>
		/// Ledger-basis interest: each row accrues simple interest from its voucher date to dtTo on
		/// its net balance.
		/// </summary>
		static void ModifyDatasetInterestStatementLedgerBasis(DataSet ds, DateTime dtTo) {
			int interestDay = 0;
			double amount = 0;

			foreach (DataRow dr in ds.Tables[0].Rows) {
				// Counting is inclusive: vdate on the 1st and dtTo on the 10th gives 10 days.
				interestDay = dtTo.Subtract(ABConvert.ToDateTime(dr["vdate"])).Days + 1;
				dr["delay"] = interestDay;

				amount = ABConvert.ToDouble(dr["debit_amount"]) - ABConvert.ToDouble(dr["credit_amount"]);

				// For sundry creditors the sign is flipped, so a net credit balance yields
				// positive interest.
				if (ABConvert.ToInt32(dr["master_type"]) == AbMenuMaster.SUNDRY_CREDITOR.GetHashCode())
					amount = -1 * amount;

				// Example: a net amount of 10000 for 10 days at 12% gives 10000 * 10/365 * 0.12,
				// about 32.88.
				dr["interest"] = (amount * (interestDay / (365.0)) * (ABConvert.ToDouble(dr["interest_rate"]) / 100));
			}
		}

		/// <summary>
		/// Bill-to-bill interest: splits each bill into one row per payment plus a pending row for
		/// any unpaid balance. Each row is charged interest from the due date, and the method needs
		/// a table named "payment".
		/// </summary>
		static void ModifyDatasetInterestStatementBillToBill(DataSet ds, DateTime dtTo) {
			// The catch only rethrows, so any failure still propagates to the caller.
			try {
				// Bills are read from the copy while the live table is emptied and refilled with
				// the split rows.
				var dt = ds.Tables[0].Copy();
				var dtPayment = ds.Tables["payment"];
				var day = 0;
				ds.Tables[0].Rows.Clear();
				DataRow dr = null;

				// payment_date is cleared so the rows built from the copy start without a payment
				// date.
				foreach (DataRow dr1 in dt.Rows) {
					dr1["payment_date"] = System.DBNull.Value;
				}

				foreach (DataRow dr1 in dt.Rows) {
					var blanceAmount = ABConvert.ToDouble(dr1["bill_amount"]);
					//Check Payment Data
					foreach (DataRow drPayment in dtPayment.Select("bill_id = '" + ABConvert.ToString(dr1["id"]) + "'")) {
						// Each payment becomes a row carrying all of the bill's fields plus that
						// payment's number, date and amount.
						dr = ds.Tables[0].NewRow();
						dr.ItemArray = dr1.ItemArray;
						dr["payment_no"] = drPayment["vno"];
						dr["payment_date"] = drPayment["vdate"];
						dr["payment"] = drPayment["amount"];
						// Days run from the due date to the payment date inclusive; payments made
						// before the due date keep delay_days and interest as copied from the bill
						// row.
						day = ABConvert.ToDateTime(drPayment["vdate"]).Subtract(ABConvert.ToDateTime(dr1["due_date"])).Days + 1;
						if (day > 0) {
							dr["delay_days"] = day;
							dr["interest"] = (ABConvert.ToDouble(drPayment["amount"]) * (day / (365.0)) * (ABConvert.ToDouble(dr1["interest_rate"]) / 100));
						}
						ds.Tables[0].Rows.Add(dr);

						// Each payment reduces the bill balance that decides the pending row.
						blanceAmount -= ABConvert.ToDouble(drPayment["amount"]);
					}

					//Check Pending
					if (blanceAmount > 0) {
						// Any positive remainder becomes a "Pending" row charged interest from the
						// due date to dtTo on the unpaid amount.
						dr = ds.Tables[0].NewRow();
						dr.ItemArray = dr1.ItemArray;
						dr["payment_no"] = "Pending";
						dr["payment_date"] = System.DBNull.Value;
						dr["payment"] = 0;
						day = dtTo.Subtract(ABConvert.ToDateTime(dr1["due_date"])).Days + 1;
						dr["delay_days"] = day;
						dr["interest"] = blanceAmount * (day / (365.0)) * (ABConvert.ToDouble(dr1["interest_rate"]) / 100);
						ds.Tables[0].Rows.Add(dr);
					}
				}
			} catch (Exception) {
				// Rethrowing with a bare throw keeps the original stack trace.
				throw;
			}
		}
		#endregion Dataset Modification
	}
 #endregion Dataset Related
}
