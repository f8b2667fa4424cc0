/*
 * Rebuilds report datasets in place after they load: each method snapshots table 0, clears its
 * rows, and refills it with grouped, summarised or expanded rows read back from the snapshot. The
 * snapshot must be taken before the rows are cleared, and any new column must be added first
 * wherever the rebuilt rows copy ItemArray from it. FIFO ageing settles each party's documents
 * against opposite-side entries, and the party ledger puts an opening row ahead of each party's
 * entries. The cash/bank book adds running balances and two total rows per group, order lines
 * expand into raw-material rows from a bill-of-materials query, and the serial register pivots
 * md_value1 into up to ten columns.
 */
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;

namespace ABServer
{
	internal static partial class FABReportModifyDataset
	{
		/// <summary>
		/// Collapses the rows to one summary row per party, or per party and sub-party. Documents
		/// on the aged side are settled oldest-first against opposite-side amounts. What stays
		/// unsettled goes to outstanding, to total_due when due, and to an ageing bucket. Opposite
		/// amounts left unused after all documents become advance.
		/// </summary>
		internal static void ModifyDataset_AgeingFifoBased(APIExtendedData apiData, AbMenuMaster ReportType, DataSet ds, AbIReportFilter filter_data)
		{
			if (ABConvert.IsEmptyDataSet(ds))
			{
				return;
			}
			// The column is added before the copy, so the snapshot has the same schema and its
			// ItemArray fits the rebuilt rows.
			ds.Tables[0].Columns.Add("total_due", typeof(double));
			DataTable table = ds.Tables[0];
			// The ageing bucket limits come from the company setup: the customer list for customer
			// ageing, otherwise the vendor list.
			List<int> ageing = ReportType == AbMenuMaster.FormRptCustomerAgeing ? ServerStatic.GetCompanyGeneralSetup(apiData).customer_ageing : ServerStatic.GetCompanyGeneralSetup(apiData).vendor_ageing;
			DataTable sourceTable = table.Copy();
			table.Rows.Clear();

			// Keys are kept in first-seen order, so summary rows follow the order in which parties
			// first appear in the source.
			List<string> seenPartyKeys = new List<string>();
			// When this filter value is "1", the key gains the sub-party, giving one summary per
			// party and sub-party pair.
			bool grp_subparty = filter_data.chk_misc_1.value == "1";
			foreach (DataRow sourceRow in sourceTable.Rows)
			{
				string partyKey = ABConvert.ToString(sourceRow["party_id"]);
				if (grp_subparty)
				{
					partyKey = partyKey + "|" + ABConvert.ToString(sourceRow["sub_party_id"]);
				}
				if (!seenPartyKeys.Contains(partyKey))
				{
					seenPartyKeys.Add(partyKey);
					DataRow[] agedRows = null;
					DataRow[] oppositeRows = null;
					if (grp_subparty)
					{
						// The composite key built above is split back on "|" to filter on both
						// ids.
						string[] keyParts = partyKey.Split(new char[]
						{
							'|'
						});
						// Customer ageing ages debit_credit 0 rows and settles them with 1 rows;
						// vendor ageing swaps the two. Sorting by vdate makes both lists
						// oldest-first, which is what gives FIFO matching.
						agedRows = sourceTable.Select("party_id = '" + keyParts[0] + "' and sub_party_id = '" + keyParts[1] + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 0 : 1), "vdate");
						oppositeRows = sourceTable.Select("party_id = '" + keyParts[0] + "' and sub_party_id = '" + keyParts[1] + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 1 : 0), "vdate");
					}
					else
					{
						agedRows = sourceTable.Select("party_id = '" + partyKey + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 0 : 1), "vdate");
						oppositeRows = sourceTable.Select("party_id = '" + partyKey + "' and debit_credit = " + ((ReportType == AbMenuMaster.FormRptCustomerAgeing) ? 1 : 0), "vdate");
					}

					DataRow summaryRow = ds.Tables[0].NewRow();
					// The summary row starts as a copy of the party's first source row, then every
					// amount column is zeroed before accumulation.
					summaryRow.ItemArray = sourceRow.ItemArray;
					summaryRow["not_due"] = 0;
					summaryRow["Ageing1"] = 0;
					summaryRow["Ageing2"] = 0;
					summaryRow["Ageing3"] = 0;
					summaryRow["Ageing4"] = 0;
					summaryRow["Ageing5"] = 0;
					summaryRow["Ageing6"] = 0;
					summaryRow["Ageing7"] = 0;
					summaryRow["advance"] = 0;
					summaryRow["outstanding"] = 0;
					summaryRow["total_due"] = 0;
					// The row is added to the table before the totals are added up; the later
					// assignments still land on it because it is the same row object.
					ds.Tables[0].Rows.Add(summaryRow);

					if (agedRows != null && agedRows.Length > 0)
					{
						for (int i = 0; i < agedRows.Length; i++)
						{
							DataRow documentRow = agedRows[i];
							double remaining = ABConvert.ToDouble(documentRow["amount"]);
							if (oppositeRows != null && oppositeRows.Length > 0)
							{
								// The opposite amounts are overwritten in the snapshot rows, so
								// each later document sees only what earlier documents left.
								// Example: a document of 500 against opposite rows of 200 and 400
								// zeroes the first, leaves 100 in the second, and ends at 0. The
								// next document then starts from that 100.
								for (int j = 0; j < oppositeRows.Length; j++)
								{
									DataRow oppositeRow = oppositeRows[j];
									double oppositeAmount = ABConvert.ToDouble(oppositeRow["amount"]);
									// Opposite rows already used up are skipped.
									if (oppositeAmount != 0.0)
									{
										if (remaining >= oppositeAmount)
										{
											remaining -= oppositeAmount;
											oppositeRow["amount"] = 0;
										}
										else
										{
											oppositeRow["amount"] = oppositeAmount - remaining;
											remaining = 0.0;
										}
										// The loop stops once the document is fully settled, so
										// the remaining opposite rows are kept for later
										// documents.
										if (remaining == 0.0)
										{
											break;
										}
									}
								}
							}
							summaryRow["outstanding"] = ABConvert.ToDouble(summaryRow["outstanding"]) + remaining;

							// A date_diff of zero or more counts the remainder as due; negative
							// values stay out of total_due but are still passed to PlaceAgeing.
							if (ABConvert.ToInt32(documentRow["date_diff"]) >= 0)
							{
								summaryRow["total_due"] = ABConvert.ToDouble(summaryRow["total_due"]) + remaining;
							}
							FABReportModifyDataset.PlaceAgeing(summaryRow, ABConvert.ToInt32(documentRow["date_diff"]), remaining, ageing, true, "Ageing");
						}
					}
					if (oppositeRows != null && oppositeRows.Length > 0)
					{
						// Whatever was not used to settle documents is summed. Only a positive
						// total is recorded as advance.
						double unusedTotal = 0.0;
						for (int j = 0; j < oppositeRows.Length; j++)
						{
							DataRow oppositeRow = oppositeRows[j];
							unusedTotal += ABConvert.ToDouble(oppositeRow["amount"]);
						}
						if (unusedTotal > 0.0)
						{
							summaryRow["advance"] = ABConvert.ToDouble(summaryRow["advance"]) + unusedTotal;
						}
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds a party ledger so that each party in OpeningClosing gets a synthetic opening
		/// row, followed by its own ledger rows in date order. Parties are taken in OpeningClosing
		/// order. Ledger rows of parties missing from that table are dropped.
		/// </summary>
		internal static void ModifyDataset_PartyLedgerInsertOpening(DataSet ds, AbIReportFilter filter_data)
		{
			DataTable dataTable = null;
			// With rows present, a snapshot of them is taken before clearing; with none, Copy
			// still gives an empty table with the schema for the Select below.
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
			bool skipZero = ABConvert.ToBool(filter_data.skip_zero.value);
			foreach (DataRow partyRow in ds.Tables["OpeningClosing"].Rows)
			{
				// With skip_zero set, parties whose ClosingNet is exactly zero get no rows at all,
				// neither the opening row nor their entries.
				if (!skipZero || ABConvert.ToDouble(partyRow["ClosingNet"]) != 0.0)
				{
					// Within a party, rows run by date; on the same date, Debit_Credit descending
					// puts 1 rows before 0 rows, then voucher number ascending.
					DataRow[] partyLedgerRows = dataTable.Select("PartyID = '" + partyRow["PartyID"] + "'", "VDate asc, Debit_Credit desc, VNo asc");

					DataRow outputRow = ds.Tables[0].NewRow();
					outputRow["PartyID"] = partyRow["PartyID"];
					outputRow["party_id"] = partyRow["PartyID"];
					outputRow["Party"] = partyRow["Party"];
					outputRow["party_print_name"] = partyRow["party_print_name"];
					outputRow["PartyCode"] = partyRow["PartyCode"];
					outputRow["CellNo"] = partyRow["CellNo"];
					outputRow["Email"] = partyRow["Email"];
					outputRow["address"] = partyRow["address"];
					outputRow["country_name"] = partyRow["country_name"];
					outputRow["state_name"] = partyRow["state_name"];
					outputRow["city_name"] = partyRow["city_name"];
					outputRow["pin"] = partyRow["pin"];
					outputRow["full_address"] = partyRow["full_address"];
					outputRow["contact_person"] = partyRow["contact_person"];
					outputRow["pan"] = partyRow["pan"];
					outputRow["party_udf1"] = partyRow["party_udf1"];
					outputRow["party_udf2"] = partyRow["party_udf2"];
					outputRow["party_udf3"] = partyRow["party_udf3"];
					outputRow["party_udf4"] = partyRow["party_udf4"];
					outputRow["party_udf5"] = partyRow["party_udf5"];
					outputRow["gst"] = partyRow["gst"];
					// The opening row is dated at the period start. Its voucher fields hold "
					// Opening" with a leading space, which a trimmed comparison still matches as
					// "Opening".
					outputRow["vdate"] = dateTime;
					outputRow["VNo"] = " Opening";
					outputRow["Voucher_no"] = " Opening";
					outputRow["remark"] = " Opening";
					outputRow["item_description"] = "";
					outputRow["ref_doc_no"] = "";
					outputRow["currency_code"] = "";
					outputRow["voucher_id"] = Guid.Empty;
					outputRow["detail_id"] = Guid.Empty;
					outputRow["ZoomType"] = 0;
					outputRow["ContraLedger"] = "";
					outputRow["ContraLedgerWithoutNarration"] = "";
					outputRow["ContraParty"] = "";
					outputRow["voucher_name"] = "";
					outputRow["location_name"] = "";
					outputRow["attribute1_name"] = "";
					outputRow["attribute2_name"] = "";
					outputRow["attribute3_name"] = "";
					outputRow["attribute4_name"] = "";
					outputRow["attribute5_name"] = "";

					outputRow["Net"] = partyRow["OpeningNet"];
					outputRow["Balance"] = 0;

					// A positive or zero OpeningNet is shown as debit and a negative one as credit
					// with its sign flipped. For example, -250 gives Debit 0 and Credit 250.
					if (ABConvert.ToDouble(partyRow["OpeningNet"]) >= 0.0)
					{
						outputRow["Debit"] = partyRow["OpeningNet"];
						outputRow["Credit"] = 0;
						outputRow["Debit_Credit"] = 0;
					}
					else
					{
						outputRow["Debit"] = 0;
						outputRow["Credit"] = -1.0 * ABConvert.ToDouble(partyRow["OpeningNet"]);
						outputRow["Debit_Credit"] = 1;
					}
					outputRow["Debit_Credit"] = -1;

					outputRow["CurNet"] = partyRow["OpeningCurNet"];
					outputRow["CurBalance"] = 0;

					// The currency amounts are split by sign the same way, from OpeningCurNet.
					if (ABConvert.ToDouble(partyRow["OpeningCurNet"]) >= 0.0)
					{
						outputRow["CurDebit"] = partyRow["OpeningCurNet"];
						outputRow["CurCredit"] = 0;
					}
					else
					{
						outputRow["CurDebit"] = 0;
						outputRow["CurCredit"] = -1.0 * ABConvert.ToDouble(partyRow["OpeningCurNet"]);
					}

					ds.Tables[0].Rows.Add(outputRow);

					if (partyLedgerRows != null && partyLedgerRows.Length > 0)
					{
						// Each ledger row is copied after its party's opening row, so every party
						// block starts with the opening line.
						for (int i = 0; i < partyLedgerRows.Length; i++)
						{
							DataRow ledgerRow = partyLedgerRows[i];
							outputRow = ds.Tables[0].NewRow();
							outputRow.ItemArray = ledgerRow.ItemArray;
							ds.Tables[0].Rows.Add(outputRow);
						}
					}
				}
			}
		}

		/// <summary>
		/// Groups the rows by GroupingIDField in first-seen order and copies each group's rows with
		/// running balances filled in. Each group then gets two total rows: one for the period,
		/// which leaves out opening rows, and a grand total that adds the opening back.
		/// </summary>
		internal static void ModifyDataset_CashBankBook(DataSet ds, DataAccess.GetQuerySubType QueryType, string GroupingIDField, List<string> GroupingNameFields, string VNoColumn, string DescriptionColumn, string VoucherIDColumn, string VDateColumn, List<string> TotalForFields, List<FABReportModifyDataset.BalanceColumn> BalanceForFields, AbIReportFilter filter_data)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}
			// The description column is widened to 1000 before the copy, so the snapshot's column
			// is widened as well.
			ds.Tables[0].Columns[DescriptionColumn].MaxLength = 1000;
			DataTable dataTable = ds.Tables[0].Copy();
			ds.Tables[0].Rows.Clear();
			List<string> seenGroupIds = new List<string>();
			DataRow outputRow = null;
			foreach (DataRow sourceRow in dataTable.Rows)
			{
				string groupId = ABConvert.ToString(sourceRow[GroupingIDField]);
				if (!seenGroupIds.Contains(groupId))
				{
					seenGroupIds.Add(groupId);
					DataRow[] groupSourceRows = dataTable.Select(GroupingIDField + " = '" + groupId + "'");
					Dictionary<string, double> groupTotals = new Dictionary<string, double>();
					foreach (string totalField in TotalForFields)
					{
						groupTotals.Add(totalField, 0.0);
					}
					// Each BalanceColumn sums ValueColumn and writes the running figure into
					// ResultColumn. The dictionary is keyed by ValueColumn, so two entries with
					// the same ValueColumn would fail on Add.
					Dictionary<string, double> runningBalances = new Dictionary<string, double>();
					foreach (FABReportModifyDataset.BalanceColumn balanceColumn in BalanceForFields)
					{
						runningBalances.Add(balanceColumn.ValueColumn, 0.0);
					}
					DataRow openingRow = null;
					for (int i = 0; i < groupSourceRows.Length; i++)
					{
						DataRow groupRow = groupSourceRows[i];
						outputRow = ds.Tables[0].NewRow();
						outputRow.ItemArray = groupRow.ItemArray;
						// Opening rows are recognised by a trimmed voucher number of "Opening" or
						// "[Opening]". They are kept out of the period totals but still feed the
						// running balances.
						if (ABConvert.ToString(groupRow[VNoColumn]).Trim() != "Opening" && ABConvert.ToString(groupRow[VNoColumn]).Trim() != "[Opening]")
						{
							foreach (string totalField in TotalForFields)
							{
								groupTotals[totalField] += ABConvert.ToDouble(groupRow[totalField]);
							}
						}
						else
						{
							// If a group has several opening rows, only the last one is kept for
							// the grand total.
							openingRow = groupRow;
						}
						foreach (FABReportModifyDataset.BalanceColumn balanceColumn in BalanceForFields)
						{
							// The running balance includes the opening row. For example, values of
							// 100 (opening), 50 and -30 give balances of 100, 150 and 120.
							runningBalances[balanceColumn.ValueColumn] += ABConvert.ToDouble(groupRow[balanceColumn.ValueColumn]);
							outputRow[balanceColumn.ResultColumn] = runningBalances[balanceColumn.ValueColumn];
						}
						ds.Tables[0].Rows.Add(outputRow);
					}
					if (groupSourceRows != null && groupSourceRows.Length > 0)
					{
						outputRow = ds.Tables[0].NewRow();
						// Total rows copy only the group id and name fields from the group's first
						// row; other columns stay unset.
						outputRow[GroupingIDField] = groupSourceRows[0][GroupingIDField];
						foreach (string nameField in GroupingNameFields)
						{
							outputRow[nameField] = groupSourceRows[0][nameField];
						}
						outputRow[VNoColumn] = "";
						outputRow[DescriptionColumn] = "Total : For the period";
						// Each total row gets a fresh voucher id of its own.
						outputRow[VoucherIDColumn] = Guid.NewGuid();
						if (!string.IsNullOrWhiteSpace(VDateColumn))
						{
							// When a date column is named, total rows are dated at the period end.
							outputRow[VDateColumn] = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
						}
						foreach (string totalField in TotalForFields)
						{
							outputRow[totalField] = groupTotals[totalField];
						}
						foreach (FABReportModifyDataset.BalanceColumn balanceColumn in BalanceForFields)
						{
							// The period-total row shows zero in every balance column.
							outputRow[balanceColumn.ResultColumn] = 0;
						}
						// RowType holds the integer value of the Total enum member, which marks
						// the row as a total.
						outputRow["RowType"] = AbReportRowType.Total.GetHashCode();
						ds.Tables[0].Rows.Add(outputRow);
						outputRow = ds.Tables[0].NewRow();
						outputRow[GroupingIDField] = groupSourceRows[0][GroupingIDField];
						foreach (string nameField in GroupingNameFields)
						{
							outputRow[nameField] = groupSourceRows[0][nameField];
						}
						outputRow[VNoColumn] = "";
						outputRow[DescriptionColumn] = "Grand Total";
						outputRow[VoucherIDColumn] = Guid.NewGuid();
						if (!string.IsNullOrWhiteSpace(VDateColumn))
						{
							outputRow[VDateColumn] = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
						}
						foreach (string totalField in TotalForFields)
						{
							if (openingRow != null)
							{
								// Example: a period Debit total of 150 plus an opening Debit of
								// 100 gives a grand total of 250. Without an opening row, the
								// period total is used as it is.
								outputRow[totalField] = groupTotals[totalField] + ABConvert.ToDouble(openingRow[totalField]);
							}
							else
							{
								outputRow[totalField] = groupTotals[totalField];
							}
						}
						foreach (FABReportModifyDataset.BalanceColumn balanceColumn in BalanceForFields)
						{
							// The grand total carries each final running balance, except result
							// columns named cur_Balance or CurBalance, which are left unset.
							if (!(balanceColumn.ResultColumn == "cur_Balance") && !(balanceColumn.ResultColumn == "CurBalance"))
							{
								outputRow[balanceColumn.ResultColumn] = runningBalances[balanceColumn.ValueColumn];
							}
						}
						outputRow["RowType"] = AbReportRowType.Total.GetHashCode();
						ds.Tables[0].Rows.Add(outputRow);
					}
				}
			}
		}

		/// <summary>
		/// Loads the company's bill-of-materials rows and works out a raw-material breakdown for
		/// each order line's pending quantity. It then replaces each order line with one row per
		/// raw material. An order line whose breakdown has no rm_detail entries produces no rows.
		/// </summary>
		private static void ModifyDataset_PendingSalesOrderRMRequisition(APIExtendedData apiData, DataSet ds)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}
			string error = "";
			// Two query texts are given; they differ only in wrapping the joins in parentheses. If
			// the query returns no valid data, the dataset is left untouched.
			DataSet misc = FABDataService.GetMisc(apiData, new Query("\r\nselect tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty \r\nfrom tr_bom \r\nleft outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id \r\nleft outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id \r\nwhere tr_bom.enterprise_id = '" + apiData.enterprise_id + "' and tr_bom.company_id = '" + apiData.company_id + "' ", "\r\nselect tr_bom.finish_item_id, tr_bom.finish_qty, tr_bom.rm_item_id, rm_item.name as rm_item_name, rm_item.code as rm_item_code, rm_item.udf1 as rm_item_master_udf1, rm_item.udf2 as rm_item_master_udf2, rm_item.udf3 as rm_item_master_udf3, rm_item.udf4 as rm_item_master_udf4, rm_item.udf5 as rm_item_master_udf5, rm_item.minimum_level as rm_item_min_level, tr_bom.rm_sub_item_id, rm_sub_item.name as rm_sub_item_name, tr_bom.rm_qty, 0.1 as req_qty \r\nfrom ((tr_bom \r\nleft outer join mst_item rm_item on rm_item.id = tr_bom.rm_item_id) \r\nleft outer join mst_sub_item rm_sub_item on rm_sub_item.id = tr_bom.rm_sub_item_id) \r\nwhere tr_bom.enterprise_id = '" + apiData.enterprise_id + "' and tr_bom.company_id = '" + apiData.company_id + "' "), DatabaseType.Online, out error, true);
			if (AbValidateData.IsNotValidDataSet(misc))
			{
				return;
			}
			Dictionary<string, AbBOMInfo> bomByDetail = new Dictionary<string, AbBOMInfo>();
			foreach (DataRow orderRow in ds.Tables[0].Rows)
			{
				string key = ABConvert.ToString(orderRow["detail_id"]);
				// The breakdown is computed once per detail_id; repeated source rows with the same
				// detail_id reuse it and still expand on their own.
				if (!bomByDetail.ContainsKey(key))
				{
					AbBOMInfo bom = FABReportModifyDataset.GetBOM(ABConvert.ToString(orderRow["item_id"]), ABConvert.ToDouble(orderRow["pending_qty"]), misc.Tables[0], 0, orderRow, "item_name", "item_code");
					bomByDetail.Add(key, bom);
				}
			}
			DataTable dataTable = ds.Tables[0].Copy();
			// The new columns are added after the snapshot, so they are filled only through the
			// explicit assignments on each raw-material row.
			ds.Tables[0].Clear();
			ds.Tables[0].Columns.Add("rm_item_id");
			ds.Tables[0].Columns.Add("rm_item_name");
			ds.Tables[0].Columns.Add("rm_sub_item_id");
			ds.Tables[0].Columns.Add("rm_sub_item_name");
			ds.Tables[0].Columns.Add("req_qty", typeof(double));
			foreach (DataRow orderRow in dataTable.Rows)
			{
				using (List<AbItemDetail>.Enumerator materialEnumerator = bomByDetail[ABConvert.ToString(orderRow["detail_id"])].rm_detail.GetEnumerator())
				{
					while (materialEnumerator.MoveNext())
					{
						AbItemDetail rm_item = materialEnumerator.Current;
						DataRow materialRow = ds.Tables[0].NewRow();
						materialRow.ItemArray = orderRow.ItemArray;
						materialRow["rm_item_id"] = rm_item.item.id;
						materialRow["rm_item_name"] = rm_item.item.name;
						materialRow["rm_sub_item_id"] = rm_item.sub_item.id;
						materialRow["rm_sub_item_name"] = rm_item.sub_item.name;
						// req_qty takes the quantity from the breakdown computed by GetBOM for the
						// line's pending_qty.
						materialRow["req_qty"] = rm_item.qty;
						ds.Tables[0].Rows.Add(materialRow);
					}
				}
			}
		}

		/// <summary>
		/// Pivots each detail_id into a block of rows. A header row carries up to ten distinct
		/// md_value1 labels in md_value1_col1..10. One row follows per distinct md_value2, with
		/// md_qty placed in the column of its md_value1.
		/// </summary>
		private static void ModifyDataset_SalesRegisterSerialMatrixWise(DataSet ds)
		{
			if (AbValidateData.IsNotValidDataSet(ds))
			{
				return;
			}
			// The columns are added before the copy so that snapshot rows carry them, empty,
			// through ItemArray.
			ds.Tables[0].Columns.Add("md_value2_col");
			for (int i = 1; i <= 10; i++)
			{
				ds.Tables[0].Columns.Add("md_value1_col" + i);
			}
			DataTable dataTable = ds.Tables[0].Copy();
			ds.Tables[0].Rows.Clear();
			List<string> seenDetailIds = new List<string>();
			foreach (DataRow sourceRow in dataTable.Rows)
			{
				string detailId = ABConvert.ToString(sourceRow["detail_id"]);
				if (!seenDetailIds.Contains(detailId))
				{
					seenDetailIds.Add(detailId);
					// Sorting by md_value2 keeps equal md_value2 rows next to each other, which
					// the second loop relies on.
					DataRow[] detailRows = dataTable.Select("detail_id = '" + detailId + "'", "md_value2");
					DataRow matrixRow = ds.Tables[0].NewRow();
					matrixRow.ItemArray = sourceRow.ItemArray;
					// The header row has no md_value2_col value, which sets it apart from the
					// value rows below.
					ds.Tables[0].Rows.Add(matrixRow);
					Dictionary<string, string> columnByMdValue1 = new Dictionary<string, string>();
					int nextColumn = 1;
					foreach (DataRow detailRow in detailRows)
					{
						string key = ABConvert.ToString(detailRow["md_value1"]);
						// Only the first ten distinct md_value1 values, in md_value2 order, get a
						// column; quantities for any later value are not placed.
						if (!columnByMdValue1.ContainsKey(key) && nextColumn <= 10)
						{
							matrixRow["md_value1_col" + nextColumn] = key;
							columnByMdValue1.Add(key, "md_value1_col" + nextColumn);
							nextColumn++;
						}
					}
					List<string> matrixRowKeys = new List<string>();
					foreach (DataRow detailRow in detailRows)
					{
						string mdValue2 = ABConvert.ToString(detailRow["md_value2"]);
						string mdValue1 = ABConvert.ToString(detailRow["md_value1"]);
						// Because of the sort, a new md_value2 always starts a new row, and
						// matrixRow stays on that row while the same md_value2 repeats.
						if (!matrixRowKeys.Contains(mdValue2))
						{
							matrixRowKeys.Add(mdValue2);
							matrixRow = ds.Tables[0].NewRow();
							matrixRow.ItemArray = sourceRow.ItemArray;
							matrixRow["md_value2_col"] = mdValue2;
							ds.Tables[0].Rows.Add(matrixRow);
						}
						if (columnByMdValue1.ContainsKey(mdValue1))
						{
							// Example: rows (S, red, 2), (S, blue, 3), (M, red, 1) give columns M
							// and S in that sort order. They also give a row M with red=1 and a
							// row S with red=2 and blue=3.
							matrixRow[columnByMdValue1[mdValue1]] = ABConvert.ToDouble(detailRow["md_qty"]);
						}
					}
				}
			}
		}
	}
}
