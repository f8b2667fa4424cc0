/*
 * Builds lead-analysis report data for the internal CRM as DataSets, from SQL text assembled from
 * filter fields and enum numeric values. The first method asks the Support database for one
 * summary row per manager, source, state or business type, counting lead outcomes and order
 * amounts. The second builds a day-by-source pivot table in memory. It fills that table in order
 * from three queries: lead counts from the Support database, then new and renewal sales, then
 * order source remarks, both from the Static database. The later steps attach to the per-day
 * "Total" rows made by the earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Data;
using ABGeneral;
using MySql.Data.MySqlClient;
using Newtonsoft.Json;

namespace ABServer
{
	internal static partial class FABInternalCRMService
	{
		/// <summary>
		/// Returns one row per group of accounts updated between the filter dates. The counts split
		/// into open, subscribed, dead, demo done and one column per closure reason of dead
		/// accounts. It also returns the summed first-order value, business for the period and the
		/// open-lead count before the period.
		/// </summary>
		private static DataSet GetCRMRpt_LeadAnalysisDataset(ABGeneral.ABCRMFilter filter)
		{
			string strGroupBy = "";
			string strOrderBy = "";
			string strMatchCondtion = "";
			string errorInfo = "";
			// Both dates are escaped and placed inside single-quoted SQL literals further down; a
			// null date becomes an empty literal.
			string fromDate = MySqlHelper.EscapeString(filter.from_date ?? "");
			string toDate = MySqlHelper.EscapeString(filter.to_date ?? "");
			// misc_num_1 picks the grouping column, the ORDER/GROUP BY text and a match fragment.
			// The match fragment ties the correlated subqueries back to the outer group row A. One
			// of these four values is expected; otherwise all three fragments stay empty.
			if (filter.misc_num_1 == AbLeadAnalysisGroupOn.Manager.GetHashCode())
			{
				strGroupBy = "A.manager_name";
				strOrderBy = "A.manager_name, A.accounts_manager_id";
				strMatchCondtion = "and ab_accounts.accounts_manager_id = A.accounts_manager_id";
			}
			else if (filter.misc_num_1 == AbLeadAnalysisGroupOn.Source.GetHashCode())
			{
				strGroupBy = "A.source";
				strOrderBy = "A.source";
				strMatchCondtion = "and concat(ab_accounts.utm_source, ' - ', ab_accounts.utm_medium) = A.source";
			}
			else if (filter.misc_num_1 == AbLeadAnalysisGroupOn.State.GetHashCode())
			{
				strGroupBy = "A.state";
				strOrderBy = "A.state";
				strMatchCondtion = "and ab_accounts.state = A.state";
			}
			else if (filter.misc_num_1 == AbLeadAnalysisGroupOn.BusinessType.GetHashCode())
			{
				strGroupBy = "A.business_type";
				strOrderBy = "A.business_type";
				// Business type is turned into a label by the same enum CASE expression used on
				// the inner query, so both sides compare label to label.
				strMatchCondtion = "and " + DataAccess.GetEnumCaseQuery(typeof(ABBusinessType), "ifnull(ab_accounts.business_type, 0)") + " = A.business_type";
			}

			string strPiSuffix = "";
			// misc_num_2 narrows accounts by whether their enterprise has a sales partner: Direct
			// keeps accounts without one, Pi keeps accounts with one, and any other value adds no
			// filter.
			if (filter.misc_num_2 == ABInternalCRMSalesAnaysisSource.Direct.GetHashCode())
			{
				strPiSuffix += " And ifnull(e.sales_partner_id, '') = ''";
			}
			else if (filter.misc_num_2 == ABInternalCRMSalesAnaysisSource.Pi.GetHashCode())
			{
				strPiSuffix += " And ifnull(e.sales_partner_id, '') <> ''";
			}

			// The inner query A gives one row per account updated in the period, with nulls on
			// status, demo and closure reason folded to 0. subcription_value there is the net
			// amount of the enterprise's earliest status-1 order by updated_at. The outer query
			// counts rows per group. The two correlated subqueries repeat the date window (or the
			// before-period window) and use strMatchCondtion, so they count only accounts in the
			// same group. Status values Dead and Subscribed are counted apart from the in-progress
			// bucket.
			string sql = @" select " + strGroupBy + @" as name, 
 count(*) as total, 
 sum(case when A.status not in (" + ABAccountsStatus.Dead.GetHashCode() + ", " + ABAccountsStatus.Subscribed.GetHashCode() + @") then 1 else 0 end) as in_progress, 
 sum(case when A.status in (" + ABAccountsStatus.Subscribed.GetHashCode() + @") then 1 else 0 end) as subscribed, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") then 1 else 0 end) as dead, 
 sum(case when A.demo_done = 1 then 1 else 0 end) as demo_done, 

 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.NotContactable.GetHashCode() + @" then 1 else 0 end) as NCL, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.NotInterested.GetHashCode() + @" then 1 else 0 end) as NR, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Junk.GetHashCode() + @" then 1 else 0 end) as Junk, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Mismatch.GetHashCode() + @" then 1 else 0 end) as Mismatch, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Complicated.GetHashCode() + @" then 1 else 0 end) as Complicated, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Price.GetHashCode() + @" then 1 else 0 end) as Price, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Accountant.GetHashCode() + @" then 1 else 0 end) as Accountant, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Others.GetHashCode() + @" then 1 else 0 end) as Another, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Duplicate.GetHashCode() + @" then 1 else 0 end) as Duplicate, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Test.GetHashCode() + @" then 1 else 0 end) as Test, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Language.GetHashCode() + @" then 1 else 0 end) as Language, 

 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.NotContactableDemo.GetHashCode() + @" then 1 else 0 end) as NCL_Demo, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.WrongNo.GetHashCode() + @" then 1 else 0 end) as Wrong_No, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Later.GetHashCode() + @" then 1 else 0 end) as Later, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.NotInterestedDemo.GetHashCode() + @" then 1 else 0 end) as NR_Demo, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.NoVisit.GetHashCode() + @" then 1 else 0 end) as Visit, 
 sum(case when A.status in (" + ABAccountsStatus.Dead.GetHashCode() + @") and closure_reason = " + ABAccountsClosureReason.Closed.GetHashCode() + @" then 1 else 0 end) as Closed, 
  
  (select sum(o.net_amount) 
  from enterprise.lic_order o 
  left outer join ab_accounts on ab_accounts.enterprise_id = o.enterprise_id 
  where ifnull(o.status, 0) = 1 
  and ab_accounts.updated_at >= '" + fromDate + @"' 
  and ab_accounts.updated_at <= '" + toDate + @"' 
  " + strMatchCondtion + @") as business_for_the_period, 
  
 sum(subcription_value) as subcription_value,  
  
  (select count(*) from ab_accounts 
  where ab_accounts.updated_at < '" + fromDate + @"' 
  " + strMatchCondtion + @"
  and ifnull(ab_accounts.status, 0) not in (" + ABAccountsStatus.Dead.GetHashCode() + ", " + ABAccountsStatus.Subscribed.GetHashCode() + @") 
) as in_progress_opening  
  
  from(
select partner_onboarding.company_name as manager_name, acc.accounts_manager_id, concat(acc.utm_source, ' - ', acc.utm_medium) as source, acc.state, " + DataAccess.GetEnumCaseQuery(typeof(ABBusinessType), "ifnull(acc.business_type, 0)") + @" as business_type, ifnull(acc.status, 0) as status,
 ifnull(demo_done, 0) as demo_done, ifnull(closure_reason, 0) as closure_reason,  
  
  (select o.net_amount
  from enterprise.lic_order o
  where o.enterprise_id = acc.enterprise_id and ifnull(o.status, 0) = 1
  order by o.updated_at 
  limit 1) as subcription_value  
  
  from ab_accounts acc
  left outer join partner_onboarding on partner_onboarding.id = acc.accounts_manager_id 
  left outer join enterprise.ent_enterprise e on e.id = acc.enterprise_id
  where acc.updated_at >= '" + fromDate + @"' and acc.updated_at <= '" + toDate + @"' 
  " + strPiSuffix + @"
 ) as A 
 group by " + strOrderBy;

			// The query runs against the Support database; any error text goes to errorInfo and is
			// not looked at here.
			return FABDataService.GetMisc(null, sql, DatabaseType.Support, out errorInfo, true);
		}

		/// <summary>
		/// Builds a pivot table with rows per day and type ("Total", "Junk", "Partner Pool") and up
		/// to twenty Source1..Source20 columns plus Blank_Source. Columns returns the
		/// comma-separated real source names in slot order, so a caller can map SourceN back to its
		/// name.
		/// </summary>
		private static DataSet GetCRMRpt_LeadAnalysisDatasetOld(ABGeneral.ABCRMFilter filter, out string Columns)
		{
			Columns = "";
			DataSet ds = null;
			string errorInfo = "";
			string fromDate = MySqlHelper.EscapeString(filter.from_date ?? "");
			string toDate = MySqlHelper.EscapeString(filter.to_date ?? "");
			// Queries start from the first day of the from_date month. For example, with from_date
			// on the 10th, rows from the 1st to the 9th are pulled in and folded into a single day
			// before from_date.
			DateTime startDate = new DateTime(ABConvert.ToDateTimeFromString(filter.from_date, "").Year, ABConvert.ToDateTimeFromString(filter.from_date, "").Month, 1, 0, 0, 0);

			#region - pivot

			// The table's column layout is fixed before any data is read, so slots unused by
			// sources stay null.
			ds = new DataSet();
			ds.Tables.Add(new DataTable());
			ds.Tables[0].Columns.Add("Date", typeof(DateTime));
			ds.Tables[0].Columns.Add("Type", typeof(string));
			ds.Tables[0].Columns.Add("Blank_Source", typeof(int));
			ds.Tables[0].Columns.Add("Source1", typeof(int));
			ds.Tables[0].Columns.Add("Source2", typeof(int));
			ds.Tables[0].Columns.Add("Source3", typeof(int));
			ds.Tables[0].Columns.Add("Source4", typeof(int));
			ds.Tables[0].Columns.Add("Source5", typeof(int));
			ds.Tables[0].Columns.Add("Source6", typeof(int));
			ds.Tables[0].Columns.Add("Source7", typeof(int));
			ds.Tables[0].Columns.Add("Source8", typeof(int));
			ds.Tables[0].Columns.Add("Source9", typeof(int));
			ds.Tables[0].Columns.Add("Source10", typeof(int));
			ds.Tables[0].Columns.Add("Source11", typeof(int));
			ds.Tables[0].Columns.Add("Source12", typeof(int));
			ds.Tables[0].Columns.Add("Source13", typeof(int));
			ds.Tables[0].Columns.Add("Source14", typeof(int));
			ds.Tables[0].Columns.Add("Source15", typeof(int));
			ds.Tables[0].Columns.Add("Source16", typeof(int));
			ds.Tables[0].Columns.Add("Source17", typeof(int));
			ds.Tables[0].Columns.Add("Source18", typeof(int));
			ds.Tables[0].Columns.Add("Source19", typeof(int));
			ds.Tables[0].Columns.Add("Source20", typeof(int));

			// Groups leads by day and by "source-medium", using the landing-page visit's UTM
			// values when the account has none. Leads before fromDate collapse into one opening
			// row dated the day before, with an empty source. Junk counts dead leads with the
			// listed closure reasons, and transfer_to_partner counts leads in the partner pool.
			// year/month/day columns are added so rows can be matched by day below.
			DataSet lead = FABDataService.GetMisc(null, @" select A.*, year(A.dated) as y, month(A.dated) as m, day(A.dated) as d from 
(select 
 (case when l.dated < '" + fromDate + @"' then date_add('" + fromDate + @"', interval - 1 day) else Date(l.dated) end) as dated, 
 (case when l.dated < '" + fromDate + @"' then '' else (case when ifnull(l.utm_source, '') <> '' or ifnull(l.utm_medium, '') <> '' then concat(ifnull(l.utm_source, ''), '-', ifnull(l.utm_medium, '')) else concat(ifnull(v.utm_source, ''), '-', ifnull(v.utm_medium, '')) end) end) as utm_source,  
 count(*) as total_count,
 sum(case when l.status = " + ABAccountsStatus.Dead.GetHashCode() + @" and l.closure_reason in (" + ABAccountsClosureReason.NotInterested.GetHashCode() + @", " + ABAccountsClosureReason.WrongNo.GetHashCode() + @", " + ABAccountsClosureReason.Duplicate.GetHashCode() + @", " + ABAccountsClosureReason.Junk.GetHashCode() + @", " + ABAccountsClosureReason.Test.GetHashCode() + @") then 1 else 0 end) as junk,
 sum(case when ifnull(is_partner_pool, 0) = 1 then 1 else 0 end) as transfer_to_partner
 from ab_accounts l 
 left outer join ab_lending_page_visit v on v.id = l.visit_id 
 where l.dated >= '" + ABConvert.ToDateTimeString(startDate) + @"' and l.dated <= '" + toDate + @"' 
 group by (case when l.dated < '" + fromDate + @"' then date_add('" + fromDate + @"', interval - 1 day) else Date(l.dated) end), 
 (case when l.dated < '" + fromDate + @"' then '' else (case when ifnull(l.utm_source, '') <> '' or ifnull(l.utm_medium, '') <> '' then concat(ifnull(l.utm_source, ''), '-', ifnull(l.utm_medium, '')) else concat(ifnull(v.utm_source, ''), '-', ifnull(v.utm_medium, '')) end) end) 
 ) as A ", DatabaseType.Support, out errorInfo, true);

			// Source slots and day rows are built only when the lead query returned usable data.
			// The sales and remark steps further down still run either way.
			if (!AbValidateData.IsNotValidDataSet(lead))
			{
				// First pass: assign each distinct source a slot in order of appearance. "-" (both
				// UTM parts empty) is skipped here because it goes to Blank_Source. For example,
				// "google-cpc" becomes key "google_cpc" mapped to Source1.
				List<string> lstSource = new List<string>();
				int intCount = 1;
				Dictionary<string, string> dicColumns = new Dictionary<string, string>();
				dicColumns.Add("Blank_Source", "Blank_Source");
				foreach (DataRow row in lead.Tables[0].Rows)
				{
					string source = ABConvert.ToString(row["utm_source"]);
					// Once twenty sources have slots, later sources get none, and their counts are
					// dropped in the pivot pass.
					if (!(source == "-") && !lstSource.Contains(source) && !dicColumns.ContainsKey(source.Replace("-", "_")) && intCount <= 20)
					{
						lstSource.Add(source);
						string newSource = source.Replace("-", "_");
						dicColumns.Add(newSource, "Source" + intCount);
						Columns += newSource + ",";
						intCount += 1;
					}
				}
				// Removes the trailing comma left by the loop; an empty list stays empty.
				if (!string.IsNullOrWhiteSpace(Columns))
				{
					Columns = Columns.Remove(Columns.Length - 1);
				}
				// Second pass: each distinct day gets exactly three rows, Total, Junk and Partner
				// Pool, added in that order. The day's lead rows are then spread across the source
				// slots.
				List<DateTime> lstDate = new List<DateTime>();
				foreach (DataRow row in lead.Tables[0].Rows)
				{
					DateTime date = ABConvert.ToDateTimeFromString(ABConvert.ToString(row["dated"]), "");
					if (!lstDate.Contains(date))
					{
						lstDate.Add(date);
						DataRow drNew = ds.Tables[0].NewRow();
						drNew["Date"] = date;
						drNew["Type"] = "Total";
						ds.Tables[0].Rows.Add(drNew);

						DataRow drNewJunk = ds.Tables[0].NewRow();
						drNewJunk["Date"] = date;
						drNewJunk["Type"] = "Junk";
						ds.Tables[0].Rows.Add(drNewJunk);

						DataRow drNewTransfer = ds.Tables[0].NewRow();
						drNewTransfer["Date"] = date;
						drNewTransfer["Type"] = "Partner Pool";
						ds.Tables[0].Rows.Add(drNewTransfer);

						// Matches on the y/m/d columns instead of the date text, so every source
						// row of that day is found.
						foreach (DataRow drLead in lead.Tables[0].Select("y = " + date.Year + " And m = " + date.Month + " and d = " + date.Day))
						{
							string source = ABConvert.ToString(drLead["utm_source"]).Replace("-", "_");
							// A source of "-" becomes "_" after the replace and is filed under the
							// Blank_Source column.
							if (source == "_")
							{
								source = "Blank_Source";
							}
							// Sources without a slot (past the twentieth) are silently left out of
							// the pivot.
							if (dicColumns.ContainsKey(source))
							{
								drNew[dicColumns[source]] = ABConvert.ToDouble(drLead["total_count"]);
								drNewJunk[dicColumns[source]] = ABConvert.ToDouble(drLead["junk"]);
								drNewTransfer[dicColumns[source]] = ABConvert.ToDouble(drLead["transfer_to_partner"]);
							}
						}
					}
				}
			}

			// Sales and remark columns are added after the lead pivot is built. They are filled
			// only on "Total" rows.
			ds.Tables[0].Columns.Add("New_Sales_Count", typeof(int));
			ds.Tables[0].Columns.Add("New_Sales_Amount", typeof(double));
			ds.Tables[0].Columns.Add("Renew_Sales_Count", typeof(int));
			ds.Tables[0].Columns.Add("Renew_Sales_Amount", typeof(double));
			ds.Tables[0].Columns.Add("Source_Remark", typeof(string));
			DataSet order = FABDataService.GetMisc(null, @" select (case when o.vdate < '" + fromDate + @"' then date_add('" + fromDate + @"', interval - 1 day) else Date(o.vdate) end) as vdate, 
 sum(case when ifnull(det.is_renewal, 0) = 1 then 1 else 0 end) as renew_sales_count, 
 sum(case when ifnull(det.is_renewal, 0) = 0 then 1 else 0 end) as new_sales_count, 
 sum(case when ifnull(det.is_renewal, 0) = 1 then det.amount * (o.total / o.net_amount) else 0 end) as renew_sales_amount, 
 sum(case when ifnull(det.is_renewal, 0) = 0 then det.amount * (o.total / o.net_amount) else 0 end) as new_sales_amount 
 from lic_order o 
 left outer join lic_order_detail det on det.order_id = o.id 
 where o.vdate >= '" + ABConvert.ToDateTimeString(startDate) + @"' and o.vdate <= '" + toDate + @"' 
 group by (case when o.vdate < '" + fromDate + @"' then date_add('" + fromDate + @"', interval - 1 day) else Date(o.vdate) end) ", DatabaseType.Static, out errorInfo, true);

			// Each sales day is attached to that day's existing "Total" row when there is one.
			if (!AbValidateData.IsNotValidDataSet(order))
			{
				foreach (DataRow dr in order.Tables[0].Rows)
				{
					DateTime date = ABConvert.ToDateTimeFromString(ABConvert.ToString(dr["vdate"]), "");
					DataRow drNew = null;
					// The lookup compares the Date column with the date formatted as text by
					// ABConvert. At most the first match is used.
					DataRow[] drFind = ds.Tables[0].Select("Date = '" + ABConvert.ToDateTimeString(date) + "' and Type = 'Total'");
					if (drFind != null && drFind.Length > 0)
					{
						drNew = drFind[0];
					}
					else
					{
						// A sales day with no leads gets a lone "Total" row, without Junk or
						// Partner Pool rows, added after the rows built from leads.
						drNew = ds.Tables[0].NewRow();
						drNew["Date"] = date;
						drNew["Type"] = "Total";
						ds.Tables[0].Rows.Add(drNew);
					}
					drNew["New_Sales_Count"] = dr["new_sales_count"];
					drNew["Renew_Sales_Count"] = dr["renew_sales_count"];
					drNew["New_Sales_Amount"] = dr["new_sales_amount"];
					drNew["Renew_Sales_Amount"] = dr["renew_sales_amount"];
				}
			}

			// Joins the same day's orders to their accounts' source text, leaving out orders whose
			// source is "-". It concatenates the sources into one comma-separated remark per day.
			DataSet sr = FABDataService.GetMisc(null, @" select (case when o.vdate < '" + fromDate + @"' then date_add('" + fromDate + @"', interval - 1 day) else Date(o.vdate) end) as vdate, 
 group_concat((case when ifnull(acc.utm_source, '') <> '' or ifnull(acc.utm_medium, '') <> '' then concat(ifnull(acc.utm_source, ''), '-', ifnull(acc.utm_medium, '')) else concat(ifnull(v.utm_source, ''), '-', ifnull(v.utm_medium, '')) end)) as source_remark 
 from lic_order o 
 left outer join support.ab_accounts acc on acc.enterprise_id = o.enterprise_id 
 left outer join support.ab_lending_page_visit v on v.id = acc.visit_id 
 where o.vdate >= '" + ABConvert.ToDateTimeString(startDate) + @"' and o.vdate <= '" + toDate + @"' 
 and (case when ifnull(acc.utm_source, '') <> '' or ifnull(acc.utm_medium, '') <> '' then concat(ifnull(acc.utm_source, ''), '-', ifnull(acc.utm_medium, '')) else concat(ifnull(v.utm_source, ''), '-', ifnull(v.utm_medium, '')) end) <> '-' 
 group by (case when o.vdate < '" + fromDate + @"' then date_add('" + fromDate + @"', interval - 1 day) else Date(o.vdate) end) ", DatabaseType.Static, out errorInfo, true);

			if (!AbValidateData.IsNotValidDataSet(sr))
			{
				foreach (DataRow dr in sr.Tables[0].Rows)
				{
					DateTime date = ABConvert.ToDateTimeFromString(ABConvert.ToString(dr["vdate"]), "");
					DataRow drNew = null;
					DataRow[] drFind = ds.Tables[0].Select("Date = '" + ABConvert.ToDateTimeString(date) + "' and Type = 'Total'");
					if (drFind != null && drFind.Length > 0)
					{
						drNew = drFind[0];
					}
					else
					{
						drNew = ds.Tables[0].NewRow();
						drNew["Date"] = date;
						drNew["Type"] = "Total";
						ds.Tables[0].Rows.Add(drNew);
					}
					// Overwrites only Source_Remark, so counts already set on the same Total row
					// are kept.
					drNew["Source_Remark"] = dr["source_remark"];
				}
			}

			#endregion

			// Rows stay in insertion order: lead days first, then any days added only by sales or
			// remarks. No sorting is applied.
			return ds;
		}
	}
}
