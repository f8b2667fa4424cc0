using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
	internal static partial class FABReportModifyDataset
	{
		internal static void ModifyDataset_AgeingFifoBased(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, AbIReportFilter filter_data)
		{
			if (ABConvert.IsEmptyDataSet(ds))
			{
				return;
			}
			ds.Tables[0].Columns.Add("total_due", typeof(double));
			DataTable table = ds.Tables[0];
			List<int> ageing = ReportType == AbMenuMaster.FormRptCustomerAgeing ? ServerStatic.GetCompanyGeneralSetup(apiData).customer_ageing : ServerStatic.GetCompanyGeneralSetup(apiData).vendor_ageing;
			// The knock-off loop writes reduced amounts back into the selected rows, so it works
			// on this copy; the rows emitted to the report carry only the totals.
			DataTable sourceTable = table.Copy();
			table.Rows.Clear();

			List<string> list = new List<string>();
			// With the misc check set, parties are split per sub-party, so the grouping key
			// becomes "party|sub_party".
			bool grp_subparty = filter_data.chk_misc_1.value == "1";
			foreach (DataRow dataRow in sourceTable.Rows)
			{
				string text = ABConvert.ToString(dataRow["party_id"]);
				if (grp_subparty)
				{
					text = text + "|" + ABConvert.ToString(dataRow["sub_party_id"]);
				}
				// Each party key produces one summary row only, from its first row in the source;
				// later rows with the same key are skipped.
				if (!list.Contains(text))
				{
					list.Add(text);
					DataRow[] array = null;
					DataRow[] array2 = null;
					if (grp_subparty)
					{
						string[] array3 = text.Split(new char[]
						{
							'|'
						});
						// Customer ageing ages debit_credit 0 rows against debit_credit 1 rows,
						// and vendor ageing the reverse. Both sets are sorted by vdate so the
						// oldest documents are settled first.
						array = sourceTable.Select("party_id = '" + array3[0] + "' and sub_party_id = '" + array3[1] + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 0 : 1), "vdate");
						array2 = sourceTable.Select("party_id = '" + array3[0] + "' and sub_party_id = '" + array3[1] + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 1 : 0), "vdate");
					}
					else
					{
						array = sourceTable.Select("party_id = '" + text + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 0 : 1), "vdate");
						array2 = sourceTable.Select("party_id = '" + text + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 1 : 0), "vdate");
					}

					// The summary row starts as a copy of the first source row, and every amount
					// column is zeroed before accumulation.
					DataRow dataRow2 = ds.Tables[0].NewRow();
					dataRow2.ItemArray = dataRow.ItemArray;
					dataRow2["not_due"] = 0;
					dataRow2["Ageing1"] = 0;
					dataRow2["Ageing2"] = 0;
					dataRow2["Ageing3"] = 0;
					dataRow2["Ageing4"] = 0;
					dataRow2["Ageing5"] = 0;
					dataRow2["Ageing6"] = 0;
					dataRow2["Ageing7"] = 0;
					dataRow2["advance"] = 0;
					dataRow2["outstanding"] = 0;
					dataRow2["total_due"] = 0;
					ds.Tables[0].Rows.Add(dataRow2);

					if (array != null && array.Length > 0)
					{
						DataRow[] array4 = array;
						for (int i = 0; i < array4.Length; i++)
						{
							DataRow dataRow3 = array4[i];
							double num = ABConvert.ToDouble(dataRow3["amount"]);
							if (array2 != null && array2.Length > 0)
							{
								DataRow[] array5 = array2;
								for (int j = 0; j < array5.Length; j++)
								{
									DataRow dataRow4 = array5[j];
									double num2 = ABConvert.ToDouble(dataRow4["amount"]);
									if (num2 != 0.0)
									{
										// Oldest-first matching of one document against the
										// opposite-side rows. A document larger than a credit
										// clears it to zero; a smaller one leaves the credit
										// partly used, and that remainder is what later documents
										// see. Example: documents 100 then 50 against one credit
										// of 120 leave the credit at 20 after the first, so the
										// second shows 30 outstanding.
										if (num >= num2)
										{
											num -= num2;
											dataRow4["amount"] = 0;
										}
										else
										{
											dataRow4["amount"] = num2 - num;
											num = 0.0;
										}
										// Stop once this document is fully settled; later credits
										// keep their amounts for the next documents.
										if (num == 0.0)
										{
											break;
										}
									}
								}
							}
							// Whatever part of the document is still unmatched counts as
							// outstanding, whether or not it is due yet.
							dataRow2["outstanding"] = ABConvert.ToDouble(dataRow2["outstanding"]) + num;

							// A negative date_diff is not counted in total_due, though PlaceAgeing
							// still buckets it.
							if (ABConvert.ToInt32(dataRow3["date_diff"]) >= 0)
							{
								dataRow2["total_due"] = ABConvert.ToDouble(dataRow2["total_due"]) + num;
							}
							FABReportModifyDataset.PlaceAgeing(dataRow2, ABConvert.ToInt32(dataRow3["date_diff"]), num, ageing, true, "Ageing");
						}
					}
					// Credits still unused after every document has been matched are reported as
					// an advance for the party.
					if (array2 != null && array2.Length > 0)
					{
						double num3 = 0.0;
						DataRow[] array5 = array2;
						for (int j = 0; j < array5.Length; j++)
						{
							DataRow dataRow4 = array5[j];
							num3 += ABConvert.ToDouble(dataRow4["amount"]);
						}
						if (num3 > 0.0)
						{
							dataRow2["advance"] = ABConvert.ToDouble(dataRow2["advance"]) + num3;
						}
					}
				}
			}
		}

		internal static void ModifyDataset_PartyLedgerInsertOpening(DataSet ds, AbIReportFilter filter_data)
		{
			DataTable dataTable = null;
			if (ds.Tables[0].Rows.Count > 0)
			{
				dataTable = ABConvert.ToDataTable(ds.Tables[0].Select());
				ds.Tables[0].Rows.Clear();
			}
			else
			{
				dataTable = ds.Tables[0].Copy();
			}
			DateTime dateTime = ABConvert.ToDateTimeFromString(filter_data.period_from.value, "");
			bool flag = ABConvert.ToBool(filter_data.skip_zero.value);
			foreach (DataRow dataRow in ds.Tables["OpeningClosing"].Rows)
			{
				// With skip_zero set, parties whose closing net is zero get neither an opening row
				// nor any ledger rows.
				if (!flag || ABConvert.ToDouble(dataRow["ClosingNet"]) != 0.0)
				{
					// Ledger rows for this party in voucher order: date, then Debit_Credit
					// descending, then voucher number.
					DataRow[] array = dataTable.Select("PartyID = '" + dataRow["PartyID"] + "'", "VDate asc, Debit_Credit desc, VNo asc");

					DataRow dataRow2 = ds.Tables[0].NewRow();
					dataRow2["PartyID"] = dataRow["PartyID"];
					dataRow2["party_id"] = dataRow["PartyID"];
					dataRow2["Party"] = dataRow["Party"];
					dataRow2["party_print_name"] = dataRow["party_print_name"];
					dataRow2["PartyCode"] = dataRow["PartyCode"];
					dataRow2["CellNo"] = dataRow["CellNo"];
					dataRow2["Email"] = dataRow["Email"];
					dataRow2["address"] = dataRow["address"];
					dataRow2["country_name"] = dataRow["country_name"];
					dataRow2["state_name"] = dataRow["state_name"];
					dataRow2["city_name"] = dataRow["city_name"];
					dataRow2["pin"] = dataRow["pin"];
					dataRow2["full_address"] = dataRow["full_address"];
					dataRow2["contact_person"] = dataRow["contact_person"];
					dataRow2["pan"] = dataRow["pan"];
					dataRow2["party_udf1"] = dataRow["party_udf1"];
					dataRow2["party_udf2"] = dataRow["party_udf2"];
					dataRow2["party_udf3"] = dataRow["party_udf3"];
					dataRow2["party_udf4"] = dataRow["party_udf4"];
					dataRow2["party_udf5"] = dataRow["party_udf5"];
					dataRow2["gst"] = dataRow["gst"];
					dataRow2["vdate"] = dateTime;
					// The leading space in " Opening" marks this as the synthetic opening row,
					// dated at period start.
					dataRow2["VNo"] = " Opening";
					dataRow2["Voucher_no"] = " Opening";
					dataRow2["remark"] = " Opening";
					dataRow2["item_description"] = "";
					dataRow2["ref_doc_no"] = "";
					dataRow2["currency_code"] = "";
					dataRow2["voucher_id"] = Guid.Empty;
					dataRow2["detail_id"] = Guid.Empty;
					dataRow2["ZoomType"] = 0;
					dataRow2["ContraLedger"] = "";
					dataRow2["ContraLedgerWithoutNarration"] = "";
					dataRow2["ContraParty"] = "";
					dataRow2["voucher_name"] = "";
					dataRow2["location_name"] = "";
					dataRow2["attribute1_name"] = "";
					dataRow2["attribute2_name"] = "";
					dataRow2["attribute3_name"] = "";
					dataRow2["attribute4_name"] = "";
					dataRow2["attribute5_name"] = "";

					dataRow2["Net"] = dataRow["OpeningNet"];
					dataRow2["Balance"] = 0;

					// A non-negative opening net goes on the debit side. A negative one goes on
					// the credit side as a positive amount.
					if (ABConvert.ToDouble(dataRow["OpeningNet"]) >= 0.0)
					{
						dataRow2["Debit"] = dataRow["OpeningNet"];
						dataRow2["Credit"] = 0;
						dataRow2["Debit_Credit"] = 0;
					}
					else
					{
						dataRow2["Debit"] = 0;
						dataRow2["Credit"] = -1.0 * ABConvert.ToDouble(dataRow["OpeningNet"]);
						dataRow2["Debit_Credit"] = 1;
					}
					dataRow2["Debit_Credit"] = -1;

					dataRow2["CurNet"] = dataRow["OpeningCurNet"];
					dataRow2["CurBalance"] = 0;

					if (ABConvert.ToDouble(dataRow["OpeningCurNet"]) >= 0.0)
					{
						dataRow2["CurDebit"] = dataRow["OpeningCurNet"];
						dataRow2["CurCredit"] = 0;
					}
					else
					{
						dataRow2["CurDebit"] = 0;
						dataRow2["CurCredit"] = -1.0 * ABConvert.ToDouble(dataRow["OpeningCurNet"]);
					}

					ds.Tables[0].Rows.Add(dataRow2);

					if (array != null && array.Length > 0)
					{
						DataRow[] array2 = array;
						for (int i = 0; i < array2.Length; i++)
						{
							DataRow dataRow3 = array2[i];
							dataRow2 = ds.Tables[0].NewRow();
							dataRow2.ItemArray = dataRow3.ItemArray;
							ds.Tables[0].Rows.Add(dataRow2);
						}
					}
				}
			}
		}

		internal static void ModifyDataset_CashBankBook(DataSet ds, DataAccess.GetQuerySubType QueryType, string GroupingIDField, List<string> GroupingNameFields, string VNoColumn, string DescriptionColumn, string VoucherIDColumn, string VDateColumn, List<string> TotalForFields, List<FABReportModifyDataset.BalanceColumn> BalanceForFields, AbIReportFilter filter_data)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}
			// Widened so the long total captions and narrations fit in the description column.
			ds.Tables[0].Columns[DescriptionColumn].MaxLength = 1000;
			DataTable dataTable = ds.Tables[0].Copy();
			ds.Tables[0].Rows.Clear();
			List<string> list = new List<string>();
			DataRow dataRow = null;
			foreach (DataRow dataRow2 in dataTable.Rows)
			{
				string text = ABConvert.ToString(dataRow2[GroupingIDField]);
				if (!list.Contains(text))
				{
					list.Add(text);
					DataRow[] array = dataTable.Select(GroupingIDField + " = '" + text + "'");
					Dictionary<string, double> dictionary = new Dictionary<string, double>();
					foreach (string text2 in TotalForFields)
					{
						dictionary.Add(text2, 0.0);
					}
					Dictionary<string, double> dictionary2 = new Dictionary<string, double>();
					foreach (FABReportModifyDataset.BalanceColumn balanceColumn in BalanceForFields)
					{
						dictionary2.Add(balanceColumn.ValueColumn, 0.0);
					}
					DataRow dataRow3 = null;
					DataRow[] array2 = array;
					for (int i = 0; i < array2.Length; i++)
					{
						DataRow dataRow4 = array2[i];
						dataRow = ds.Tables[0].NewRow();
						dataRow.ItemArray = dataRow4.ItemArray;
						// Opening rows are kept out of the period totals. The last one seen is
						// remembered so it can be added back into the grand total.
						if (ABConvert.ToString(dataRow4[VNoColumn]).Trim() != "Opening" && ABConvert.ToString(dataRow4[VNoColumn]).Trim() != "[Opening]")
						{
							foreach (string text3 in TotalForFields)
							{
								Dictionary<string, double> dictionary3 = dictionary;
								string key = text3;
								dictionary3[key] += ABConvert.ToDouble(dataRow4[text3]);
							}
						}
						else
						{
							dataRow3 = dataRow4;
						}
						foreach (FABReportModifyDataset.BalanceColumn balanceColumn2 in BalanceForFields)
						{
							Dictionary<string, double> dictionary4 = dictionary2;
							string text4 = balanceColumn2.ValueColumn;
							// Running balance per group. Opening rows are included, so every row
							// shows its cumulative balance from the opening.
							dictionary4[text4] += ABConvert.ToDouble(dataRow4[balanceColumn2.ValueColumn]);
							dataRow[balanceColumn2.ResultColumn] = dictionary2[balanceColumn2.ValueColumn];
						}
						ds.Tables[0].Rows.Add(dataRow);
					}
					if (array != null && array.Length > 0)
					{
						dataRow = ds.Tables[0].NewRow();
						dataRow[GroupingIDField] = array[0][GroupingIDField];
						foreach (string text5 in GroupingNameFields)
						{
							dataRow[text5] = array[0][text5];
						}
						dataRow[VNoColumn] = "";
						dataRow[DescriptionColumn] = "Total : For the period";
						dataRow[VoucherIDColumn] = Guid.NewGuid();
						if (!string.IsNullOrWhiteSpace(VDateColumn))
						{
							dataRow[VDateColumn] = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
						}
						foreach (string text6 in TotalForFields)
						{
							dataRow[text6] = dictionary[text6];
						}
						foreach (FABReportModifyDataset.BalanceColumn balanceColumn3 in BalanceForFields)
						{
							// The period-total row carries zero in the balance columns.
							dataRow[balanceColumn3.ResultColumn] = 0;
						}
						// RowType marks the two appended rows as totals so the report can style
						// them apart from voucher rows.
						dataRow["RowType"] = AbReportRowType.Total.GetHashCode();
						ds.Tables[0].Rows.Add(dataRow);
						dataRow = ds.Tables[0].NewRow();
						dataRow[GroupingIDField] = array[0][GroupingIDField];
						foreach (string text7 in GroupingNameFields)
						{
							dataRow[text7] = array[0][text7];
						}
						dataRow[VNoColumn] = "";
						dataRow[DescriptionColumn] = "Grand Total";
						dataRow[VoucherIDColumn] = Guid.NewGuid();
						if (!string.IsNullOrWhiteSpace(VDateColumn))
						{
							dataRow[VDateColumn] = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
						}
						foreach (string text8 in TotalForFields)
						{
							if (dataRow3 != null)
							{
								// Grand total = period total + opening amounts. Example: opening
								// 500 and period receipts 200 give 700.
								dataRow[text8] = dictionary[text8] + ABConvert.ToDouble(dataRow3[text8]);
							}
							else
							{
								dataRow[text8] = dictionary[text8];
							}
						}
						foreach (FABReportModifyDataset.BalanceColumn balanceColumn4 in BalanceForFields)
						{
							// The grand-total row holds the final running balance, except for the
							// currency balance columns, which are left empty.
							if (!(balanceColumn4.ResultColumn == "cur_Balance") && !(balanceColumn4.ResultColumn == "CurBalance"))
							{
								dataRow[balanceColumn4.ResultColumn] = dictionary2[balanceColumn4.ValueColumn];
							}
						}
						dataRow["RowType"] = AbReportRowType.Total.GetHashCode();
						ds.Tables[0].Rows.Add(dataRow);
					}
				}
			}
		}

		private static void ModifyDataset_PendingSalesOrderRMRequisition(APIExtendedData apiData, DataSet ds)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}
			string text = "";
			DataSet misc = FABDataService.GetMisc(apiData, new Query("\r\nselect tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty \r\nfrom tr_bom \r\nleft outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id \r\nleft outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id \r\nwhere tr_bom.enterprise_id = '" + apiData.enterprise_id + "' and tr_bom.company_id = '" + apiData.company_id + "' ", "\r\nselect tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty \r\nfrom ((tr_bom \r\nleft outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id) \r\nleft outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id) \r\nwhere tr_bom.enterprise_id = '" + apiData.enterprise_id + "' and tr_bom.company_id = '" + apiData.company_id + "' "), DatabaseType.Online, out text, true);
			if (AbValidateData.IsNotValidDataSet(misc))
			{
				return;
			}
			Dictionary<string, AbBOMInfo> dictionary = new Dictionary<string, AbBOMInfo>();
			foreach (DataRow dataRow in ds.Tables[0].Rows)
			{
				string key = ABConvert.ToString(dataRow["detail_id"]);
				// One BOM explosion per order detail, computed from its pending quantity before
				// the table is cleared.
				if (!dictionary.ContainsKey(key))
				{
					AbBOMInfo bom = FABReportModifyDataset.GetBOM(ABConvert.ToString(dataRow["item_id"]), ABConvert.ToDouble(dataRow["pending_qty"]), misc.Tables[0], 0, dataRow, "item_name", "item_code");
					dictionary.Add(key, bom);
				}
			}
			// The copy keeps the original rows. The new columns are added only to the cleared
			// output table.
			DataTable dataTable = ds.Tables[0].Copy();
			ds.Tables[0].Clear();
			ds.Tables[0].Columns.Add("rm_item_id");
			ds.Tables[0].Columns.Add("rm_item_name");
			ds.Tables[0].Columns.Add("rm_sub_item_id");
			ds.Tables[0].Columns.Add("rm_sub_item_name");
			ds.Tables[0].Columns.Add("req_qty", typeof(double));
			foreach (DataRow dataRow2 in dataTable.Rows)
			{
				// Each order row is repeated once for each raw material in its BOM. A detail with
				// no materials produces no rows.
				using (List<AbItemDetail>.Enumerator enumerator2 = dictionary[ABConvert.ToString(dataRow2["detail_id"])].rm_detail.GetEnumerator())
				{
					while (enumerator2.MoveNext())
					{
						AbItemDetail rm_item = enumerator2.Current;
						DataRow dataRow3 = ds.Tables[0].NewRow();
						dataRow3.ItemArray = dataRow2.ItemArray;
						dataRow3["rm_item_id"] = rm_item.item.id;
						dataRow3["rm_item_name"] = rm_item.item.name;
						dataRow3["rm_sub_item_id"] = rm_item.sub_item.id;
						dataRow3["rm_sub_item_name"] = rm_item.sub_item.name;
						dataRow3["req_qty"] = rm_item.qty;
						ds.Tables[0].Rows.Add(dataRow3);
					}
				}
			}
		}

		private static void ModifyDataset_SalesRegisterSerialMatrixWise(DataSet ds)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}
			ds.Tables[0].Columns.Add("md_value2_col");
			// At most ten md_value1 values are given columns. They are assigned in order of first
			// appearance, after sorting by md_value2.
			for (int i = 1; i <= 10; i++)
			{
				ds.Tables[0].Columns.Add("md_value1_col" + i);
			}
			DataTable dataTable = ds.Tables[0].Copy();
			ds.Tables[0].Rows.Clear();
			List<string> list = new List<string>();
			foreach (DataRow dataRow in dataTable.Rows)
			{
				string text = ABConvert.ToString(dataRow["detail_id"]);
				if (!list.Contains(text))
				{
					list.Add(text);
					// Rows of one detail sorted by md_value2, which gives one matrix row per
					// distinct md_value2.
					DataRow[] array = dataTable.Select("detail_id = '" + text + "'", "md_value2");
					// The first output row for a detail is a header whose md_value1_colN cells
					// hold the column captions.
					DataRow dataRow2 = ds.Tables[0].NewRow();
					dataRow2.ItemArray = dataRow.ItemArray;
					ds.Tables[0].Rows.Add(dataRow2);
					Dictionary<string, string> dictionary = new Dictionary<string, string>();
					int num = 1;
					foreach (DataRow dataRow3 in array)
					{
						string key = ABConvert.ToString(dataRow3["md_value1"]);
						if (!dictionary.ContainsKey(key) && num <= 10)
						{
							dataRow2["md_value1_col" + num] = key;
							dictionary.Add(key, "md_value1_col" + num);
							num++;
						}
					}
					List<string> list2 = new List<string>();
					foreach (DataRow dataRow4 in array)
					{
						string text2 = ABConvert.ToString(dataRow4["md_value2"]);
						string key2 = ABConvert.ToString(dataRow4["md_value1"]);
						// A new matrix row is started only when md_value2 changes. Later rows with
						// the same md_value2 fill cells of that same row.
						if (!list2.Contains(text2))
						{
							list2.Add(text2);
							dataRow2 = ds.Tables[0].NewRow();
							dataRow2.ItemArray = dataRow.ItemArray;
							dataRow2["md_value2_col"] = text2;
							ds.Tables[0].Rows.Add(dataRow2);
						}
						// The quantity is placed in the column mapped to this md_value1. A
						// repeated pair overwrites the earlier value rather than adding to it.
						if (dictionary.ContainsKey(key2))
						{
							dataRow2[dictionary[key2]] = ABConvert.ToDouble(dataRow4["md_qty"]);
						}
					}
				}
			}
		}
	}
}
