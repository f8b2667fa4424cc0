/*
 * Splits extra costs on purchase, purchase return and debit documents across the purchase order
 * lines they relate to. SaveExtraCost does not run any SQL itself. It adds a delete for the
 * voucher's old extra-cost rows and then one save row per share to lstSetData, and the caller runs
 * them. A posting is split only when its ledger enables the attribute that the finance setup marks
 * as the PO invoice. That attribute's value gives the purchase order id. A row lookup helper and a
 * few small holder types used during posting come after it.
 */
using ABGeneral;
using System;
using MySql.Data;
using System.Data;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel.Web;
using System.ServiceModel.Channels;
using Integration;
using System.Net.Http;
using RestSharp;
using System.Net.Mail;
using System.Net.Http.Headers;
using Newtonsoft.Json;

namespace ABServer
{
	internal static partial class FABFinancePosting
	{
		private static void SaveExtraCost(APIExtendedData apiData, AbMenuMaster VType, string vid, string vdate, List<AbIFinancialPosting> lstPosting
			, DataSet dsLedger, List<SetDataInfo> lstSetData)
		{
			//Validate Document Type
			if (VType != AbMenuMaster.Purchase && VType != AbMenuMaster.PurchaseReturn && VType != AbMenuMaster.Debit)
				return;

			//Delete old records
			lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.DeleteExtraCost, new QueryParamML[]{
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Guid, vid),
                    }));

			// The delete is already queued at this point, so a return below clears the voucher's
			// old extra costs and adds no new ones.
			AbIFinanceSetup setup = ServerStatic.GetCompanyFinanceSetup(apiData);
			if (setup.ledger_document_attribute == null || setup.ledger_document_attribute.Count <= 0)
				return;

			//Get attribute no
			int attributeNo = 0;
			// Takes the first of slots 1 to 5 that is applicable and of PO_INVOICE type. For
			// example, if slots 1 and 3 are applicable and only slot 3 is PO_INVOICE, attributeNo
			// is 3. It then reads column attribute3_applicable and posting attribute index 2.
			for (int i = 1; i <= 5; i++)
			{
				if (setup.ledger_document_attribute.Count >= i && setup.ledger_document_attribute[i - 1].is_applicable && setup.ledger_document_attribute[i - 1].field_master_type == ABAttributeMasterType.PO_INVOICE)
				{
					attributeNo = i;
					break;
				}
			}

			if (attributeNo == 0)
				return;
			ABPurchaseStockPostingOn postingOn = ServerStatic.GetCompanyPurchaseSetup(apiData).stock_posting;

			string errFieldName2 = "";
			foreach (AbIFinancialPosting post in lstPosting)
			{
				// Postings whose ledger is missing from dsLedger are skipped.
				DataRow[] dr = dsLedger.Tables[0].Select("id = '" + post.gl.id + "'");
				if (dr == null || dr.Length == 0)
					continue;
				if (!ABConvert.ToBool(dr[0]["attribute" + attributeNo + "_applicable"]))
					continue;

				//Get PO ID
				Guid poGuid = ABConvert.ToGuid(post.attributes[attributeNo - 1].id);
				if (poGuid == Guid.Empty)
					continue;
				string PO = poGuid.ToString();

				//Get Detail ID wise CIF Amount
				DataSet dsDet = null;
				// With line-level stock posting, the rows come through the linkage from purchase
				// order lines to goods receipt lines. detail_id is then the receipt line id.
				// Otherwise it is the purchase order line id itself.
				if (postingOn == ABPurchaseStockPostingOn.Line)
				{
					dsDet = FABDataService.GetMisc(apiData, new Query("select l.parent_detail_id as detail_id, inv_det.item_id, inv_det.amount as detail_amount, inv.bill_value " +
																" from tr_linkage l " +
																" left outer join tr_invoice_detail inv_det on inv_det.id = l.detail_id " +
																" left outer join tr_invoice inv on inv.id = inv_det.vid " +
																" where l.enterprise_id = '" + apiData.enterprise_id + "' and l.company_id = '" + apiData.company_id + "' " +
																" and inv.id = '" + PO + "' and l.vtype = " + AbMenuMaster.PurchaseOrder.GetHashCode() + " and l.parent_vtype = " + AbMenuMaster.GoodsReceipt.GetHashCode(), " select l.parent_detail_id as detail_id, inv_det.item_id, inv_det.amount as detail_amount, inv.bill_value " +
																" from ((tr_linkage l " +
																" left outer join tr_invoice_detail inv_det on inv_det.id = l.detail_id) " +
																" left outer join tr_invoice inv on inv.id = inv_det.vid) " +
																" where l.enterprise_id = '" + apiData.enterprise_id + "' and l.company_id = '" + apiData.company_id + "' " +
																" and inv.id = '" + PO + "' and l.vtype = " + AbMenuMaster.PurchaseOrder.GetHashCode() + " and l.parent_vtype = " + AbMenuMaster.GoodsReceipt.GetHashCode()), DatabaseType.Online, out errFieldName2, true);
				}
				else
				{
					dsDet = FABDataService.GetMisc(apiData, "select inv_det.id as detail_id, inv_det.item_id, inv_det.amount as detail_amount, inv.bill_value " +
																" from tr_invoice_detail inv_det " +
																" left outer join tr_invoice inv on inv.id = inv_det.vid " +
																" where inv_det.enterprise_id = '" + apiData.enterprise_id + "' and inv_det.company_id = '" + apiData.company_id + "' " +
																" and inv.id = '" + PO + "' and inv_det.vtype = " + AbMenuMaster.PurchaseOrder.GetHashCode(), DatabaseType.Online, out errFieldName2, true);
				}

				if (AbValidateData.IsNotValidDataSet(dsDet))
					continue;
				foreach (DataRow r in dsDet.Tables[0].Rows)
				{
					string detID = ABConvert.ToString(r["detail_id"]);
					// Each line takes its share of the bill value. For example, a line amount of
					// 300 on a bill of 1000 gives a ratio of 0.3, so a posting of 50 yields 15. A
					// zero bill value divides by 1 instead, which makes the ratio the raw line
					// amount.
					double ratio = ABConvert.ToDouble(r["detail_amount"]) / (ABConvert.ToDouble(r["bill_value"]) == 0 ? 1 : ABConvert.ToDouble(r["bill_value"]));
					string item_id = ABConvert.ToString(r["item_id"]);
					double amt = post.amount * ratio;
					// Shares that come to zero get no row.
					if (amt != 0)
						lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveExtraCost, new QueryParamML[]{
						new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
						new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
						new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
						new QueryParamML(ParamTypeML.Guid, apiData.company_id),
						new QueryParamML(ParamTypeML.Int, VType.GetHashCode()),
						new QueryParamML(ParamTypeML.Guid, vid),
						new QueryParamML(ParamTypeML.DateTime, vdate),
						new QueryParamML(ParamTypeML.Guid, post.detail_id),
						new QueryParamML(ParamTypeML.Guid, item_id),
						new QueryParamML(ParamTypeML.Guid, post.gl.id),
						new QueryParamML(ParamTypeML.Guid, detID),
						new QueryParamML(ParamTypeML.Decimal, amt),
						new QueryParamML(ParamTypeML.Int, post.debit_credit.GetHashCode())
					}));
				}
			}
		}

		/// <summary>
		/// Returns the first row whose field equals the value, or null when the table is null or
		/// nothing matches. Single quotes are doubled so the value stays one literal in the Select
		/// filter. The field defaults to name.
		/// </summary>
		private static DataRow GetDataRow(DataTable dt, string search_value, string search_field_name = "name")
		{
			if (dt == null)
				return null;
			DataRow[] dr = dt.Select(search_field_name + " = '" + search_value.Replace("'", "''") + "'");
			if (dr != null && dr.Length > 0)
				return dr[0];
			return null;
		}
		
		private class FinancialPostingHeaderInfo
		{
			/// <summary>
			/// Header values start as empty strings and the attribute list as an empty list, so
			/// readers never meet null for them.
			/// </summary>
			internal string location_id = string.Empty, salesman_id = string.Empty, agent_id = string.Empty, vdate = string.Empty, voucher_number = string.Empty;
			internal List<AbIIDValue> ledger_attribute_list = new List<AbIIDValue>();
		}
		
		private class contra_info
		{
			internal string contra_gl_id;
			internal string contra_party_id;
		}
		/// <summary>
		/// Pairs an amount with the default ledgers for the expense side and the payable side.
		/// </summary>
		private class ProvisionalExpPostingInfo
		{
			internal double Amount;
			internal ABDefaultLedger ExpenseAccount;
			internal ABDefaultLedger ExpensePayableAccount;
			internal ProvisionalExpPostingInfo(double amount, ABDefaultLedger expenseAccount, ABDefaultLedger expensePayableAccount)
			{
				this.Amount = amount;
				this.ExpenseAccount = expenseAccount;
				this.ExpensePayableAccount = expensePayableAccount;
			}
		}

		private class LedgerParty
		{
			internal AbIIDValue ledger, party;
			/// <summary>
			/// Both values are created up front, so GetSalesPurchaseGL can call SetValue on them
			/// directly, and a party that is never set stays an empty value rather than null.
			/// </summary>
			internal LedgerParty()
			{
				this.ledger = new AbIIDValue();
				this.party = new AbIIDValue();
			}
		}
	}
}
