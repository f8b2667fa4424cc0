/*
 * Fetches one remote invoice by id with a GET request, maps its header, customer and line items
 * onto local master records, and saves it as a local invoice or bill. An earlier saved mapping for
 * the remote id decides whether the save updates that record or inserts a new one. Failing to map
 * the customer or any item logs an error and stops before anything is saved. After the save, a
 * success records the id mapping and any other outcome logs an error.
 */
using System;
using ABGeneral;
using System.Web;
using Newtonsoft.Json;
using System.Data.SqlClient;
using System.Net.Http;

namespace ABServer
{
	internal static partial class ABOtherCompanyInteration
	{
		internal partial class Zoho
		{
			#region Rest API

			/// <summary>
			/// Fetches one invoice by its remote id and saves it as a local invoice or bill. It
			/// returns DataNotFound when the response has no invoice (an error text, which is not
			/// JSON, included), or when the customer or an item cannot be mapped.
			/// </summary>
			private ABGeneral.ABServiceRetObject PostBill(APIExtendedData apiData, string zoho_invoice_id)
			{
				string url = getUrl(urlType.GetInvoiceDetail);
				// The detail URL template carries an [invoice_id] placeholder that is filled with
				// the remote id.
				url = url.Replace("[invoice_id]", zoho_invoice_id);

				string postdata = "";

				// The raw response text is kept in ret, so every failure result below carries it
				// as its message data.
				var ret = postData(url, postdata, requestType.Get);
				dynamic ds = ABConvert.JsonToDynamicObject(ret);

				if (ds == null || ds.invoice == null)
				{
					return new ABGeneral.ABServiceRetObject(APIReturnCode.DataNotFound, ret);
				}
				var type = ABGeneral.ABConvert.ToString(ds.invoice.type);
				// Only the exact type "invoice" maps to Invoice; any other value, a missing one
				// included, makes the document a Bill.
				AbMenuMaster menu = type == "invoice" ? AbMenuMaster.Invoice : AbMenuMaster.Bill;

				// A valid GUID here means this remote invoice was imported before, so the save
				// updates that local record. Otherwise a fresh GUID is created, and the mapping
				// added after a successful save ties it to the remote id.
				string id = GetID(apiData, menu, zoho_invoice_id);
				bool doInsert = true;
				if (AbValidateData.IsValidGUID(id))
				{
					doInsert = false;
				}
				else id = Guid.NewGuid().ToString();

				AbIInvoice document = new AbIInvoice();
				document.id = id;
				document.location.id = "";
				document.warehouse.id = "";
				document.voucher_number.vno = ABConvert.ToString(ds.invoice.invoice_number);
				document.vdate = ToDate(ds.invoice.date);
				document.due_date = ToDate(ds.invoice.due_date);
				document.ref_no = ABConvert.ToString(ds.invoice.reference_number);
				document.party.id = GetID(apiData, AbMenuMaster.Customer, ABConvert.ToString(ds.invoice.customer_id), "", true);
				if (string.IsNullOrWhiteSpace(document.party.id))
				{
					AddInError(menu.ToString(), zoho_invoice_id, "Party Could not be created");
					return new ABGeneral.ABServiceRetObject(APIReturnCode.DataNotFound, ret);
				}
				document.currency_code = ABConvert.ToString(ds.invoice.currency_code);
				document.conversion_rate = ABConvert.ToDouble(ds.invoice.exchange_rate);
				document.category.id = FABImportService.GetID(apiData, AbMenuMaster.Category, "Default");
				// GetHashCode on an enum returns its underlying integer, so tax_style holds the
				// numeric value of the style.
				document.tax_style = (ABConvert.ToBool(ds.invoice.is_inclusive_tax) ? ABTaxStyle.TaxInclusive.GetHashCode() : ABTaxStyle.TaxExclusive.GetHashCode());
				// From here ds points at the invoice node itself, so the reads below drop the
				// invoice prefix.
				ds = ds.invoice;
				// Only the first contact person supplies the contact name and email.
				if (ds.contact_persons_details != null && ds.contact_persons_details.Count != 0)
				{
					document.party_contact_person = ABConvert.ToString(ds.contact_persons_details[0].first_name) + " " + ABConvert.ToString(ds.contact_persons_details[0].last_name);
					document.party_email = ABConvert.ToString(ds.contact_persons_details[0].email);
				}
				document.logistic.shipping_charges = ABConvert.ToDouble(ds.shipping_charge);
				document.document_billing_charges.round_off = ABConvert.ToDouble(ds.roundoff_value);
				document.document_billing_charges.tax_amount_total = ABConvert.ToDouble(ds.tax_total);
				document.document_billing_charges.bill_amount = ABConvert.ToDouble(ds.total);
				document.document_billing_charges.bill_value = ABConvert.ToDouble(ds.sub_total); ;
				document.billing_address = ABConvert.ToString(ds.billing_address.address);
				document.shipping_address = ABConvert.ToString(ds.shipping_address.address);
				document.remark = ABConvert.ToString(ds.notes);
				document.type = AbInvoiceType.Cash;
				document.gst_type = AbSalesGSTType.B2C.GetHashCode();
				foreach (var item in ds.line_items)
				{
					AbItemDetail itemDetail = new AbItemDetail();
					itemDetail.id = Guid.NewGuid().ToString();
					itemDetail.item.id = GetID(apiData, AbMenuMaster.Item, ABConvert.ToString(item.item_id), "", true);
					if (string.IsNullOrWhiteSpace(itemDetail.item.id))
					{
						AddInError(menu.ToString(), zoho_invoice_id, "Item Could not be created");
						return new ABGeneral.ABServiceRetObject(APIReturnCode.DataNotFound, ret);
					}
					itemDetail.unit.id = FABImportService.GetID(apiData, AbMenuMaster.Unit, ABConvert.ToString(item.unit));
					// A unit name that finds no valid local unit falls back to the "Default" unit.
					if (!AbValidateData.IsValidGUID(itemDetail.unit.id))
					{
						itemDetail.unit.id = FABImportService.GetID(apiData, AbMenuMaster.Unit, "Default");
					}
					itemDetail.posting_gl.id = GetID(apiData, AbMenuMaster.Account, ABConvert.ToString(item.account_id), ABConvert.ToString(item.account_name), true, "SP");
					// Tax is looked up by the percentage rendered as text, for example 18 becomes
					// "18" and 12.5 becomes "12.5".
					itemDetail.tax.id = FABImportService.GetID(apiData, AbMenuMaster.Tax, ABConvert.ToDouble(item.tax_percentage).ToString());
					itemDetail.tax_rate = ABConvert.ToDouble(item.tax_percentage);
					itemDetail.rate = ABConvert.ToDouble(item.rate);
					itemDetail.qty = ABConvert.ToDouble(item.quantity);
					itemDetail.print_description = ABConvert.ToString(item.description);
					itemDetail.amount = ABConvert.ToDouble(item.item_total);
					itemDetail.misc1_rate = ABConvert.ToDouble(item.discount);
					itemDetail.misc1_value = ABConvert.ToDouble(item.discount_amount);
					itemDetail.taxable = ABConvert.ToDouble(item.item_total);
					// Tax is computed locally from the line total, for example a taxable 200 at 18
					// percent gives 36.
					itemDetail.tax_amount = (itemDetail.taxable * itemDetail.tax_rate) / 100;
					// Discount and taxable totals accumulate line by line on the document's
					// billing charges.
					document.document_billing_charges.item_misc1_total = document.document_billing_charges.item_misc1_total + itemDetail.misc1_value;
					document.document_billing_charges.taxable_total = document.document_billing_charges.taxable_total + itemDetail.taxable;
					document.item_detail.Add(itemDetail);
				}
				var retorg = FABDataService.SaveUpdate_Invoice(apiData, menu, doInsert, document, "", 0);
				// A null result from the save also logs an error, with an empty message, and that
				// null is returned to the caller.
				if (retorg != null && retorg.ReturnCode == APIReturnCode.Success)
					AddMapping(apiData, id, ABConvert.ToString(zoho_invoice_id), menu);
				else
					AddInError(menu.ToString(), zoho_invoice_id, retorg != null ? retorg.Message : string.Empty);
				return retorg;
			}

			#endregion
		}
	}
}
