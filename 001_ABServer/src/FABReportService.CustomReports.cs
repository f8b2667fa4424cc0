/*
 * Builds three kinds of report output for the report service: a Middle East VAT return as XML
 * text, the user's favourite report menu as JSON, and custom report definitions with their filters
 * and views. GetVATReturn_MiddleEastJson fetches VAT report rows through GetReportData and maps
 * each row_index to an XML section through GetVatReturnNode. ModifyCustomQuery turns a stored
 * custom SQL text into a runnable one by filling {...} blocks and @control markers from a report
 * filter, then the caller's ids. DisplayCustomReport reads con_custom_report rows and, for a given
 * report type, attaches filter items and view columns. Successful results go back through
 * AbGeneralFunction.ReturnOK.
 */
#pragma warning disable CS1591
using ABGeneral;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using System.Web;

namespace ABServer
{
	internal static partial class FABReportService
	{
		/// <summary>
		/// Returns the XML in JsonDataTable and a file name in IDValue. The result starts as ERROR
		/// and is returned as is when no extended data is available. Company text fields go through
		/// SecurityElement.Escape so that characters such as &amp; or &lt; cannot break the markup.
		/// </summary>
		internal static ABServiceRetObject GetVATReturn_MiddleEastJson(AbIReportFilter filter_data)
		{
			ABServiceRetObject result = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
			string empty = string.Empty;
			DataTable dataTable = null;
			APIExtendedData extendedData = APIExtendedData.GetExtendedData(result, false, "");
			if (extendedData == null)
			{
				return result;
			}
			AbICompanyBasicInformation companyBasicSetup = ServerStatic.GetCompanyBasicSetup(extendedData);
			AbICompanyGeneralSetup companyGeneralSetup = ServerStatic.GetCompanyGeneralSetup(extendedData);
			string xml = string.Empty;
			xml = xml + "<formData>" + Environment.NewLine;
			xml = xml + "     <VATRETURN>" + Environment.NewLine;
			xml = xml + "     <bo>CM-VATRETURN</bo>" + Environment.NewLine;
			// receiveDate, and the signatory date further down, use the server's current local
			// date, not a date from the filter.
			xml = xml + "     <receiveDate>" + DateTime.Now.ToString("yyyy-MM-dd") + "</receiveDate>" + Environment.NewLine;
			xml = xml + "     <formType>C1OR</formType>" + Environment.NewLine;
			xml = xml + "     <taxablePersonDetails>" + Environment.NewLine;
			xml = xml + "         <trn>" + System.Security.SecurityElement.Escape(companyBasicSetup.vat_gst_no) + "</trn>" + Environment.NewLine;
			xml = xml + "         <tan>" + System.Security.SecurityElement.Escape(companyBasicSetup.tan) + "</tan>" + Environment.NewLine;
			xml = xml + "         <taan>" + System.Security.SecurityElement.Escape(companyBasicSetup.pf_no) + "</taan>" + Environment.NewLine;
			xml = xml + "         </taxablePersonDetails>" + Environment.NewLine;
			xml = xml + "     <vatReturnPeriod>" + Environment.NewLine;
			object xmlSoFar = xml;
			// The period is written with the current culture's abbreviated month name and a
			// four-digit year ("MMM yyyy").
			xml = string.Concat(xmlSoFar, "         <vatReturnPeriod>", ABConvert.ToDateTimeFromString(filter_data.period_from.value, "").ToString("MMM yyyy"), "</vatReturnPeriod>", Environment.NewLine);
			xmlSoFar = xml;
			// The year comes from the start of the company's financial period, not from the filter
			// period, so the two can differ.
			xml = string.Concat(xmlSoFar, "         <year>", ABConvert.ToDateTimeFromString(companyGeneralSetup.financial_period.from_date, "").ToString("yyyy"), "</year>", Environment.NewLine);
			xml = xml + "     </vatReturnPeriod>" + Environment.NewLine;
			AbMenuMaster mENU_VATRETURN = AbMenuMaster.MENU_VATRETURN;
			// The ERROR result built above is replaced by the report call's own result object.
			// That object is reused for the response, so its Message is cleared before returning.
			result = GetReportData(extendedData, mENU_VATRETURN.GetHashCode(), filter_data);
			// In offline mode the rows arrive as a DataTable; otherwise the JSON payload is
			// converted to one.
			dataTable = (offlineparameters.offlinemode ? result.objDataTable : ABConvert.JsonToDataTable(result));
			DataRow[] sectionRows = null;
			xml += "     <outputSales>" + Environment.NewLine;
			// row_index picks a return box. Sections with one node per row use a column value
			// (state_name or country_name) with spaces removed as the node name. Single-line boxes
			// use only the first matching row.
			sectionRows = dataTable.Select("row_index = 1");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				DataRow[] stateSalesRows = sectionRows;
				foreach (DataRow row in stateSalesRows)
				{
					// Each row passes the tag name and the column names Amount, VATA and Adjust to
					// GetVatReturnNode, together with the row itself.
					xml += GetVatReturnNode("         ", ABConvert.ToString(row["state_name"]).Replace(" ", ""), "Amount", "VATA", "Adjust", row);
				}
			}
			sectionRows = dataTable.Select("row_index = 2");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				xml += GetVatReturnNode("         ", "supRev", "Amount", "VATA", "Adjust", sectionRows[0]);
			}
			sectionRows = dataTable.Select("row_index = 3");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				xml += GetVatReturnNode("         ", "zeroSupplies", "Amount", "VATA", "Adjust", sectionRows[0]);
			}
			sectionRows = dataTable.Select("row_index = 4");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				xml += GetVatReturnNode("         ", "zeroRateGCC", "Amount", "VATA", "Adjust", sectionRows[0]);
			}
			sectionRows = dataTable.Select("row_index = 5");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				xml += GetVatReturnNode("         ", "exemptGoods", "Amount", "VATA", "Adjust", sectionRows[0]);
			}
			sectionRows = dataTable.Select("row_index = 7");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				// row_index 7 is written as "amend" inside outputSales. row_index 11 also writes
				// "amend", but inside inputPurchases and with RecoverVATA as the tax column.
				xml += GetVatReturnNode("         ", "amend", "Amount", "VATA", "Adjust", sectionRows[0]);
			}
			xml = xml + "     </outputSales>" + Environment.NewLine;
			xml = xml + "     <inputPurchases>" + Environment.NewLine;
			sectionRows = dataTable.Select("row_index = 9");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				// Input boxes pass different column names, so the report table must carry
				// ReceiveAmount/RecoverableVAT/Adjustments and the reverse-charge columns for
				// these rows.
				xml += GetVatReturnNode("         ", "standardRate", "ReceiveAmount", "RecoverableVAT", "Adjustments", sectionRows[0]);
			}
			sectionRows = dataTable.Select("row_index = 10");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				xml += GetVatReturnNode("         ", "supplies", "SubjectReverseAmount", "ReverseRecoverable", "ReverseAdjust", sectionRows[0]);
			}
			sectionRows = dataTable.Select("row_index = 11");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				xml += GetVatReturnNode("         ", "amend", "Amount", "RecoverVATA", "Adjust", sectionRows[0]);
			}
			xml = xml + "     </inputPurchases>" + Environment.NewLine;
			xml = xml + "     <netVATDue>" + Environment.NewLine;
			// The netVATDue and profitMarginScheme flags are fixed at Y and are not read from the
			// data.
			xml = xml + "         <vatRefundCheck>Y</vatRefundCheck>" + Environment.NewLine;
			xml = xml + "     </netVATDue>" + Environment.NewLine;
			xml = xml + "     <profitMarginScheme>" + Environment.NewLine;
			xml = xml + "         <profitMarginFlag>Y</profitMarginFlag>" + Environment.NewLine;
			xml = xml + "     </profitMarginScheme>" + Environment.NewLine;
			xml = xml + "     <goodsTransferedGCC>" + Environment.NewLine;
			sectionRows = dataTable.Select("row_index = 16");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				DataRow[] gccTransferRows = sectionRows;
				foreach (DataRow row2 in gccTransferRows)
				{
					xml += GetVatReturnNode("         ", ABConvert.ToString(row2["country_name"]).Replace(" ", ""), "Amount", "VATA", "Adjust", row2);
				}
			}
			xml = xml + "     </goodsTransferedGCC>" + Environment.NewLine;
			xml = xml + "     <vataPaidViaAgent>" + Environment.NewLine;
			sectionRows = dataTable.Select("row_index = 17");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				// agentPaidOnBehalf is emitted only when row_index 17 has rows. Otherwise the
				// section stays empty.
				xml = xml + "         <agentPaidOnBehalf>Y</agentPaidOnBehalf>" + Environment.NewLine;
				DataRow[] agentPaidRows = sectionRows;
				foreach (DataRow row3 in agentPaidRows)
				{
					xml += GetVatReturnNode("         ", ABConvert.ToString(row3["country_name"]).Replace(" ", ""), "Amount", "VATA", "Adjust", row3);
				}
			}
			xml = xml + "     </vataPaidViaAgent>" + Environment.NewLine;
			xml = xml + "     <transportOwnGoodsGCC>" + Environment.NewLine;
			sectionRows = dataTable.Select("row_index = 18");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				DataRow[] ownGoodsTransportRows = sectionRows;
				foreach (DataRow row4 in ownGoodsTransportRows)
				{
					xml += GetVatReturnNode("         ", ABConvert.ToString(row4["country_name"]).Replace(" ", ""), "Amount", "VATA", "Adjust", row4);
				}
			}
			xml = xml + "     </transportOwnGoodsGCC>" + Environment.NewLine;
			xml = xml + "     <recoverableVATPaidGCC>" + Environment.NewLine;
			sectionRows = dataTable.Select("row_index = 19");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				DataRow[] recoverableVatRows = sectionRows;
				foreach (DataRow row5 in recoverableVatRows)
				{
					xml += GetVatReturnNode("         ", ABConvert.ToString(row5["country_name"]).Replace(" ", ""), "Amount", "VATA", "Adjust", row5);
				}
			}
			xml = xml + "     </recoverableVATPaidGCC>" + Environment.NewLine;
			xml = xml + "     <relevantDocuments>" + Environment.NewLine;
			xml = xml + "         <relevantDocumentGroup>" + Environment.NewLine;
			xml = xml + "             <relevantDocumentGroupList>" + Environment.NewLine;
			// The document group is written with empty description and upload elements.
			xml = xml + "                 <description></description>" + Environment.NewLine;
			xml = xml + "                 <documentUpload></documentUpload>" + Environment.NewLine;
			xml = xml + "             </relevantDocumentGroupList>" + Environment.NewLine;
			xml = xml + "         </relevantDocumentGroup>" + Environment.NewLine;
			xml = xml + "     </relevantDocuments>" + Environment.NewLine;
			xml = xml + "     <touristRefund>" + Environment.NewLine;
			sectionRows = dataTable.Select("row_index = 20");
			if (sectionRows != null && sectionRows.Length != 0)
			{
				DataRow[] touristRefundRows = sectionRows;
				foreach (DataRow row6 in touristRefundRows)
				{
					xml += GetVatReturnNode("         ", ABConvert.ToString(row6["state_name"]).Replace(" ", ""), "Amount", "VATA", "Adjust", row6);
				}
			}
			xml = xml + "     </touristRefund>" + Environment.NewLine;
			xml = xml + "     <declaration>" + Environment.NewLine;
			xml = xml + "         <confirmDeclaration>Y</confirmDeclaration>" + Environment.NewLine;
			xml = xml + "     </declaration>" + Environment.NewLine;
			xml = xml + "     <signatory>" + Environment.NewLine;
			xml = xml + "         <onlineUserDeclaration>Y</onlineUserDeclaration>" + Environment.NewLine;
			xml = xml + "         <nameEnglish>" + System.Security.SecurityElement.Escape(companyBasicSetup.company_name) + "</nameEnglish>" + Environment.NewLine;
			// nameArabic is filled from print_name, and the mobile and email fields come from the
			// company address.
			xml = xml + "         <nameArabic>" + System.Security.SecurityElement.Escape(companyBasicSetup.print_name) + "</nameArabic>" + Environment.NewLine;
			xml = xml + "         <emiratesIdNumber></emiratesIdNumber>" + Environment.NewLine;
			xml = xml + "         <passportNumber></passportNumber>" + Environment.NewLine;
			xml = xml + "         <mobileCountry></mobileCountry>" + Environment.NewLine;
			xml = xml + "         <mobileNumber>" + System.Security.SecurityElement.Escape(companyBasicSetup.address.phone) + "</mobileNumber>" + Environment.NewLine;
			xml = xml + "         <emailAddress>" + System.Security.SecurityElement.Escape(companyBasicSetup.address.email) + "</emailAddress>" + Environment.NewLine;
			xml = xml + "         <date>" + DateTime.Now.ToString("yyyy-MM-dd") + "</date>" + Environment.NewLine;
			xml = xml + "     </signatory>" + Environment.NewLine;
			xml = xml + "     <maintenance>" + Environment.NewLine;
			xml = xml + "         <onlineUserId>Y</onlineUserId>" + Environment.NewLine;
			xml = xml + "     </maintenance>" + Environment.NewLine;
			xml = xml + "     </VATRETURN>" + Environment.NewLine;
			xml = xml + "</formData>" + Environment.NewLine;
			result.Message = empty;
			string fileName = string.Empty;
			DateTime dateTime = ABConvert.ToDateTimeFromString(filter_data.period_from.value, "");
			// Each period date becomes year, two-digit month and two-digit day plus "_". The name
			// is therefore fromDate_toDate_VATReturn_.xml, with month and day zero-padded by "D2".
			fileName = fileName + dateTime.Year + dateTime.Month.ToString("D2") + dateTime.Day.ToString("D2") + "_";
			dateTime = ABConvert.ToDateTimeFromString(filter_data.period_to.value, "");
			fileName = fileName + dateTime.Year + dateTime.Month.ToString("D2") + dateTime.Day.ToString("D2") + "_";
			fileName += "VATReturn_.xml";
			result.IDValue = fileName;
			result.JsonDataTable = xml;
			return AbGeneralFunction.ReturnOK(result);
		}

		/// <summary>
		/// Reads the favourite report menu for the caller's enterprise, company and user. A query
		/// error message gives ERROR. An empty set gives NORMAL with the message
		/// "FavouriteReportMenuNotExist" and no data. Otherwise the first table goes back as JSON.
		/// Exceptions are logged and returned as ERROR, prefixed with the API name.
		/// </summary>
		internal static ABServiceRetObject GetFavouriteReportMenu(APIExtendedData apiData)
		{
			ABServiceRetObject aBServiceRetObject = new ABServiceRetObject(APIReturnCode.ERROR, "Error");
			try
			{
				string errorMsg = string.Empty;
				DataSet dataSet = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetFavouriteReportMenu, out errorMsg, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Guid, apiData.company_id), new QueryParamML(ParamTypeML.Guid, apiData.user_id));
				if (!string.IsNullOrWhiteSpace(errorMsg))
				{
					return new ABServiceRetObject(APIReturnCode.ERROR, errorMsg);
				}
				if (ABConvert.IsEmptyDataSet(dataSet))
				{
					return new ABServiceRetObject(APIReturnCode.NORMAL, "FavouriteReportMenuNotExist");
				}
				aBServiceRetObject.JsonDataTable = ABConvert.DataTableToJSon(dataSet.Tables[0]);
				return AbGeneralFunction.ReturnOK(aBServiceRetObject);
			}
			catch (Exception ex)
			{
				ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message);
				return new ABServiceRetObject(APIReturnCode.ERROR, "API: GetFavouriteReportMenu" + Environment.NewLine + ex.Message.ToString());
			}
		}

		internal static string ModifyCustomQuery(APIExtendedData apiData, string query, AbIReportFilter filter_data, List<QueryParamML> param_values = null)
		{
			if (string.IsNullOrWhiteSpace(query))
			{
				return string.Empty;
			}
			// Every segment after the first starts just after a '{', and its text up to the next
			// '}' is the block. For "where 1=1 {and item_id in @ITEM}", segment 1 yields the block
			// "and item_id in @ITEM".
			string[] segments = query.Split(new char[1] { '{' });
			// Longer names first, so that @ITEM_GROUP is not taken for @ITEM.
			Array values = Enum.GetValues(typeof(AbReportControlType)).Cast<AbReportControlType>().OrderByDescending(v => v.ToString().Length).ToArray();
			for (int i = 1; i < segments.Length; i++)
			{
				string placeholder = segments[i].Split(new char[1] { '}' })[0];
				// Without a filter every braced block is removed, so optional conditions vanish
				// from the statement.
				if (filter_data == null)
				{
					query = query.Replace("{" + placeholder + "}", "");
					continue;
				}
				// Blocks without an @ are kept, braces included.
				if (!placeholder.Contains("@"))
				{
					continue;
				}
				// After one control replaces a block, later matches for the same block no longer
				// find its "{...}" text in the query and change nothing. Only the first, longest
				// match takes effect.
				foreach (AbReportControlType item in values)
				{
					if (!placeholder.Contains("@" + item))
					{
						continue;
					}
					// For date controls, a filter value equal to the text "null" is replaced by
					// today's date.
					if (item == AbReportControlType.PeriodFrom || item == AbReportControlType.PeriodFromTo || item == AbReportControlType.PeriodTo)
					{
						string filterValue = ((filter_data != null) ? filter_data.GetFilterItem(item).value : "null");
						if (offlineparameters.isMDBDataModeforService())
						{
							if (filterValue == "null")
							{
								DateTime dateTime = DateTime.Now;
								filterValue = dateTime.ToString("MM/dd/yyyy");
							}
							// When isMDBDataModeforService holds, the date is written as an
							// invariant-culture #MM/dd/yyyy# literal. Otherwise it is written as a
							// quoted 'yyyy-MM-dd' string.
							string dateClause = placeholder.Replace("@" + item, "#" + ABConvert.ToDateTimeFromString(filterValue, "").ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#");
							query = query.Replace("{" + placeholder + "}", dateClause);
						}
						else
						{
							if (filterValue == "null")
							{
								DateTime dateTime = DateTime.Now;
								filterValue = dateTime.ToString("yyyy-MM-dd");
							}
							string dateClause = placeholder.Replace("@" + item, "'" + ABConvert.ToDateTimeFromString(filterValue, "").ToString("yyyy-MM-dd") + "'");
							query = query.Replace("{" + placeholder + "}", dateClause);
						}
					}
					else
					{
						// For other controls the @control text becomes "{0}". That template and
						// the filter item go to AddFilter, and its returned text replaces the
						// whole block.
						string filterClause = placeholder.Replace("@" + item, "{0}");
						filterClause = AddFilter(apiData, AbMenuMaster.MENU_UNDEFINED, filter_data.GetFilterItem(item), filterClause);
						query = query.Replace("{" + placeholder + "}", filterClause);
					}
				}
			}
			// The second pass handles markers left outside braces, or in blocks the first pass did
			// not replace.
			if (query.Contains("@"))
			{
				foreach (AbReportControlType value in values)
				{
					// A control the filter has no item for (@user_id) is left to the caller's ids below.
					if (!query.Contains("@" + value) || (filter_data != null && filter_data.GetFilterItem(value) == null))
					{
						continue;
					}
					// With no filter the value is the literal text "null". Non-date controls then
					// put that text directly into the query.
					string filterValue = ((filter_data != null) ? filter_data.GetFilterItem(value).value : "null");
					if (value == AbReportControlType.PeriodFrom || value == AbReportControlType.PeriodFromTo || value == AbReportControlType.PeriodTo)
					{
						if (offlineparameters.isMDBDataModeforService())
						{
							if (filterValue == "null")
							{
								DateTime dateTime = DateTime.Now;
								filterValue = dateTime.ToString("MM/dd/yyyy");
							}
							query = query.Replace("@" + value, "#" + ABConvert.ToDateTimeFromString(filterValue, "").ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "#");
							continue;
						}
						if (filterValue == "null")
						{
							DateTime dateTime = DateTime.Now;
							filterValue = dateTime.ToString("yyyy-MM-dd");
						}
						query = query.Replace("@" + value, "'" + ABConvert.ToDateTimeFromString(filterValue, "").ToString("yyyy-MM-dd") + "'");
					}
					else if (filter_data == null)
					{
						query = query.Replace("@" + value, filterValue);
					}
					else
					{
						// The chosen value goes in as parameters of the statement (param_values, @1..@n), one for each item of
						// a list (comma separated, or quoted items as SQL writes them: '<id>','O''Brien'); where the report's
						// text has the control inside its own quotes ('%@TXT_MISC_1%'), the value is escaped within them instead.
						string list = filterValue.Trim();
						// Quoted lists are stripped of their outer quotes, split on
						// quote-comma-quote, and have doubled quotes undone. "'a','O''Brien'"
						// gives "a" and "O'Brien", and "1, 2" gives "1" and "2".
						IEnumerable<string> items = list.Length > 1 && list[0] == '\'' && list[list.Length - 1] == '\''
							? System.Text.RegularExpressions.Regex.Split(list.Substring(1, list.Length - 2), @"'\s*,\s*'").Select(x => x.Replace("''", "'"))
							: list.Split(',').Select(x => x.Trim());
						// The query is split at each occurrence of the marker and rebuilt piece by
						// piece, so that each occurrence decides for itself whether it sits inside
						// quotes.
						string[] pieces = query.Split(new string[1] { "@" + value }, StringSplitOptions.None);
						query = pieces[0];
						for (int p = 1; p < pieces.Length; p++)
						{
							// An odd count of single quotes in the text built so far means the
							// marker is inside a quoted literal. There the whole value is inserted
							// with quotes doubled, and backslashes doubled too outside the
							// isMDBDataModeforService mode.
							if (query.Count(c => c == '\'') % 2 == 1)
							{
								query += (offlineparameters.isMDBDataModeforService() ? filterValue : filterValue.Replace("\\", "\\\\")).Replace("'", "''");
							}
							else
							{
								// Empty items are dropped. If nothing is left, DefaultIfEmpty
								// still yields one "" parameter. Numbers continue from
								// param_values.Count, so with two existing entries the items "a"
								// and "b" become "@3, @4". items is re-enumerated for each
								// occurrence, so two occurrences add four parameters.
								query += string.Join(", ", items.Where(x => x != "").DefaultIfEmpty("")
									.Select(x => { param_values.Add(new QueryParamML(ParamTypeML.String, x)); return "@" + param_values.Count; }));
							}
							query += pieces[p];
						}
					}
				}
			}
			// The ids are substituted last, as quoted literals, after both control passes and
			// whether or not a filter was given.
			query = query.Replace("@enterprise_id", "'" + apiData.enterprise_id + "'");
			query = query.Replace("@company_id", "'" + apiData.company_id + "'");
			query = query.Replace("@user_id", "'" + apiData.user_id + "'");
			return query;
		}

		/// <summary>
		/// With report_type 0, lists every custom report of the company with only its stored
		/// clauses. A non-zero type limits the list to that type and also loads the filter list and
		/// view for each report.
		/// </summary>
		internal static List<ABCustomReportInfo> DisplayCustomReport(APIExtendedData apiData, int report_type)
		{
			List<ABCustomReportInfo> reports = new List<ABCustomReportInfo>();
			string error = "";
			string reportTypeCondition = "";
			if (report_type != 0)
			{
				reportTypeCondition = reportTypeCondition + " and report_type = " + report_type;
			}
			DataSet misc = FABDataService.GetMisc(apiData, "select *  from con_custom_report   where enterprise_id = '" + apiData.enterprise_id + "' and company_id = '" + apiData.company_id + "'" + reportTypeCondition, DatabaseType.Online, out error);
			// A missing or invalid result set gives an empty list rather than null.
			if (AbValidateData.IsNotValidDataSet(misc))
			{
				return reports;
			}
			foreach (DataRow row in misc.Tables[0].Rows)
			{
				ABCustomReportInfo aBCustomReportInfo = new ABCustomReportInfo();
				// Stored integers are cast straight to the enums without checking them against
				// defined values.
				aBCustomReportInfo.module = (AbModules)ABConvert.ToInt32(row["report_module"]);
				aBCustomReportInfo.view_type = (ReportViewType)ABConvert.ToInt32(row["view_type"]);
				aBCustomReportInfo.report_type = (AbMenuMaster)ABConvert.ToInt32(row["report_type"]);
				aBCustomReportInfo.name = ABConvert.ToString(row["report_name"]);
				aBCustomReportInfo.select_clause = ABConvert.ToString(row["report_query"]);
				aBCustomReportInfo.where_clause = ABConvert.ToString(row["where_clause"]);
				aBCustomReportInfo.group_by_clause = ABConvert.ToString(row["group_by_clause"]);
				aBCustomReportInfo.having_clause = ABConvert.ToString(row["having_clause"]);
				aBCustomReportInfo.order_by_clause = ABConvert.ToString(row["order_by_clause"]);
				aBCustomReportInfo.primary_table_alias = ABConvert.ToString(row["primary_table_alias"]);
				if (report_type != 0)
				{
					aBCustomReportInfo.filter_list = new List<AbIReportFilterItem>();
					// Filter definitions are read per enterprise and report type, so every report
					// of the same type gets the same starting list.
					DataSet data = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.GetReportFilter, out error, new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id), new QueryParamML(ParamTypeML.Int, aBCustomReportInfo.report_type.GetHashCode()));
					if (!AbValidateData.IsNotValidDataSet(data))
					{
						foreach (DataRow row2 in data.Tables[0].Rows)
						{
							aBCustomReportInfo.filter_list.Add(new AbIReportFilterItem
							{
								applicable = true,
								name = ABConvert.ToString(row2["name"]),
								caption = ABConvert.ToString(row2["caption"]),
								multi_select = (ABConvert.ToInt32(row2["multi_select"]) == 1),
								sequence = ABConvert.ToInt32(row2["sequence"]),
								master_list_type = (AbMasterListType)ABConvert.ToInt32(row2["master_list_type"])
							});
						}
					}
					// "where 1=2" matches no rows, so the composed statement gives only its shape.
					// The stored where_clause is appended directly after it. The list from the
					// call replaces the stored one only when the call returns NORMAL.
					string query = aBCustomReportInfo.select_clause + " where 1=2 " + aBCustomReportInfo.where_clause + " " + aBCustomReportInfo.group_by_clause + " " + aBCustomReportInfo.having_clause;
					ABServiceRetObject filterForQuery = FABUtilityService.GetFilterForQuery(apiData, query, aBCustomReportInfo.filter_list);
					if (filterForQuery != null && filterForQuery.ReturnCode == APIReturnCode.NORMAL)
					{
						aBCustomReportInfo.filter_list = (ABConvert.JsonToClass(typeof(List<AbIReportFilterItem>), filterForQuery.JsonDataTable) as List<AbIReportFilterItem>);
					}
				}
				if (report_type != 0)
				{
					// The left join returns one row per view column. A view with no columns yields
					// a row whose view_id is empty, and that row is skipped below.
					DataSet misc2 = FABDataService.GetMisc(apiData, "select v.name as header_view_name, v.title as view_title, v.print_company_name, v.print_date_time, v.print_user_name, v.print_page_no,  c.*  from con_report_view v  left outer join con_report_view_column c on c.view_id = v.id  where v.enterprise_id = '" + apiData.enterprise_id + "' and v.report_type = " + report_type.GetHashCode() + " order by c.view_id, c.sequence ", DatabaseType.Online, out error);
					if (!AbValidateData.IsNotValidDataSet(misc2))
					{
						// seenViewIds makes sure each view is built only once, even though the
						// join repeats it for every column. Each new view replaces
						// aBCustomReportInfo.view, so with several views the last one processed is
						// kept.
						List<string> seenViewIds = new List<string>();
						foreach (DataRow row3 in misc2.Tables[0].Rows)
						{
							string viewId = ABConvert.ToString(row3["view_id"]);
							if (string.IsNullOrWhiteSpace(viewId) || seenViewIds.Contains(viewId))
							{
								continue;
							}
							seenViewIds.Add(viewId);
							aBCustomReportInfo.view = new AbIReportView((AbMenuMaster)report_type, viewId, ABConvert.ToString(row3["header_view_name"]), ABConvert.ToString(row3["view_title"]), ABConvert.ToInt32(row3["print_company_name"]) == 1, ABConvert.ToInt32(row3["print_date_time"]) == 1, ABConvert.ToInt32(row3["print_user_name"]) == 1, ABConvert.ToInt32(row3["print_page_no"]) == 1);
							foreach (DataRow item in misc2.Tables[0].Select("view_id = '" + viewId + "'", "sequence"))
							{
								ABPivotColumnPosition position = ABPivotColumnPosition.Unknown;
								// Only pivot views read the visible column as a pivot position.
								// Every other view type uses Unknown.
								if (aBCustomReportInfo.view_type == ReportViewType.reportpivot)
								{
									position = (ABPivotColumnPosition)ABConvert.ToInt32(item["visible"]);
								}
								aBCustomReportInfo.view.AddColumn(ABConvert.ToString(item["name"]), ABConvert.ToString(item["band_caption"]), ABConvert.ToString(item["caption"]), (ABReportGridColumnType)ABConvert.ToInt32(item["column_type"]), ABConvert.ToInt32(item["width"]), (AbReportSpecificColumn)ABConvert.ToInt32(item["specific_column"]), ABConvert.ToInt32(item["decimal_digit"]), ABConvert.ToInt32(item["total_type"]) == 1, ABConvert.ToInt32(item["group_index"]), ABConvert.ToInt32(item["sort_index"]), ABConvert.ToString(item["merge_on"]), ABConvert.ToInt32(item["wrap"]) == 1, position);
							}
						}
					}
					string query2 = aBCustomReportInfo.select_clause + " where 1=2 " + aBCustomReportInfo.where_clause + " " + aBCustomReportInfo.group_by_clause + " " + aBCustomReportInfo.having_clause;
					// The column list is refined against the same no-row statement and is replaced
					// only on a NORMAL return.
					ABServiceRetObject dataForQuery = FABUtilityService.GetDataForQuery(apiData, query2, aBCustomReportInfo.view.column_detail);
					if (dataForQuery != null && dataForQuery.ReturnCode == APIReturnCode.NORMAL)
					{
						aBCustomReportInfo.view.column_detail = (ABConvert.JsonToClass(typeof(List<AbIReportColumn>), dataForQuery.JsonDataTable) as List<AbIReportColumn>);
					}
				}
				reports.Add(aBCustomReportInfo);
			}
			return reports;
		}

		/// <summary>
		/// Pairs a query subtype with a table name; the constructor sets both fields.
		/// </summary>
		private class AdditionalData
		{
			internal DataAccess.GetQuerySubType query;

			internal string TableName;

			internal AdditionalData(DataAccess.GetQuerySubType _query, string _TableName)
			{
				query = _query;
				TableName = _TableName;
			}
		}
	}
}
