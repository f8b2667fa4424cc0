/*
 * Exposes service operations that check their string arguments and then forward to FABDataService.
 * The ShortList_ methods request a short list for one AbMasterListType, the List_ methods request
 * an edit list for one AbMenuMaster entry, and the Delete_ methods pass one AbMenuMaster entry
 * with an id and remark to Delete_Document. Where checks exist, they reject only null: a null
 * argument yields a ClientError ABServiceRetObject naming that parameter, and non-null strings,
 * empty ones included, are passed on unchanged. The port and pick-pack deletes also call
 * APIExtendedData.GetExtendedData first and turn any exception into a logged ServerError result.
 * The methods share no state and need no particular call order.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using System.ServiceModel;
using ABGeneral;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Drawing;
using System.ServiceModel.Web;
using System.Net.Mail;
using System.Timers;
using System.Dynamic;

namespace ABServer
{
	public partial class ABDataService : IABDataService
	{
		/// <summary>
		///   Master List of  Country  </summary>
		public ABServiceRetObject ShortList_Country(string new_id)
		{
			// Only null is rejected here; an empty or non-numeric string passes the check and is
			// forwarded to GetShortList as given, so any further validation of the id happens
			// there.
			if (new_id == null)
			{
				// The message names the parameter that was missing, and FABDataService is not
				// called at all on this path.
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// The first argument to GetShortList is null in every short-list method of this
				// class; only the list type and new_id change between them.
				return FABDataService.GetShortList(null, AbMasterListType.Country, new_id);
			}
		}

		/// <summary>
		///   Master List of  Item Specification Template  </summary>
		public ABServiceRetObject ShortList_ItemSpecificationTemplate(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Same pattern as the country list, differing only in the list type requested.
				return FABDataService.GetShortList(null, AbMasterListType.Itemspecificationtemplate, new_id);
			}
		}

		/// <summary>
		///   Master List of  Item of Free Template  </summary>
		public ABServiceRetObject ShortList_FreeItemTemplate(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the Freeitemtemplate list type with the caller's new_id.
				return FABDataService.GetShortList(null, AbMasterListType.Freeitemtemplate, new_id);
			}
		}

		/// <summary>
		///   Master List of  Suggested Item Template  </summary>
		public ABServiceRetObject ShortList_SuggestedItemTemplate(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the Suggesteditemtemplate list type with the caller's new_id.
				return FABDataService.GetShortList(null, AbMasterListType.Suggesteditemtemplate, new_id);
			}
		}

		/// <summary>
		///   Master List of User Role  </summary>
		public ABServiceRetObject ShortList_UserRole(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// This role list is served by requesting AbMasterListType.UserGroup; changing the
				// list type here changes what callers of ShortList_UserRole receive.
				return FABDataService.GetShortList(null, AbMasterListType.UserGroup, new_id);
			}
		}

		/// <summary>
		///   Master List of  Item Group with  Image  </summary>
		public ABServiceRetObject ShortList_ItemGroupWithImage(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the image-bearing item group list, ItemgroupWithImage.
				return FABDataService.GetShortList(null, AbMasterListType.ItemgroupWithImage, new_id);
			}
		}

		/// <summary>
		///   Master List of  Item with  Image  </summary>
		public ABServiceRetObject ShortList_ItemWithImage(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests ItemWithImage, the item list counterpart of the item group list above.
				return FABDataService.GetShortList(null, AbMasterListType.ItemWithImage, new_id);
			}
		}

		/// <summary>
		///   Master List of  Non-Finish Item  </summary>
		public ABServiceRetObject ShortList_NonFinishItem(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the Nonfinishitem list type with the caller's new_id.
				return FABDataService.GetShortList(null, AbMasterListType.Nonfinishitem, new_id);
			}
		}

		/// <summary>
		///   Master List of  Location  </summary>
		public ABServiceRetObject ShortList_Location(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.Location, new_id);
			}
		}

		/// <summary>
		///   Master List of  Ledger Fix Asset  </summary>
		public ABServiceRetObject ShortList_LedgerFixAsset(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the LedgerFixAsset list type with the caller's new_id.
				return FABDataService.GetShortList(null, AbMasterListType.LedgerFixAsset, new_id);
			}
		}

		/// <summary>
		///   Master List of  State  </summary>
		public ABServiceRetObject ShortList_State(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.State, new_id);
			}
		}

		/// <summary>
		///   Master List of Tax </summary>
		/// <param name="new_id">The Selected ID</param>
		public ABServiceRetObject ShortList_TaxCode(string new_id)
		{
			// Unlike the other short-list methods in this class, there is no null check here, so a
			// null new_id reaches GetShortList as is instead of producing a ClientError.
			return FABDataService.GetShortList(null, AbMasterListType.TaxCode, new_id);
		}

		/// <summary>
		///   Master List of  Vendor  </summary>
		public ABServiceRetObject ShortList_Vendor(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.Vendor, new_id);
			}
		}

		/// <summary>
		///   Master List of  Vendor Without Sub Party Only  </summary>
		public ABServiceRetObject ShortList_VendorWithoutSubParty(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests VendorWithoutSubParty, a separate list type from the plain Vendor list
				// above.
				return FABDataService.GetShortList(null, AbMasterListType.VendorWithoutSubParty, new_id);
			}
		}

		/// <summary>
		///   Master List of  All Warehouses  </summary>
		public ABServiceRetObject ShortList_WarehouseAll(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.WarehouseAll, new_id);
			}
		}

		/// <summary>
		///   Master List of  Master Code  </summary>
		public ABServiceRetObject ShortList_MappingCode(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// The summary speaks of a master code, but the list type requested is MappingCode.
				return FABDataService.GetShortList(null, AbMasterListType.MappingCode, new_id);
			}
		}

		/// <summary>
		///   Master List of  POS Customer  </summary>
		public ABServiceRetObject ShortList_POS_Customer(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the Poscustomer list type with the caller's new_id.
				return FABDataService.GetShortList(null, AbMasterListType.Poscustomer, new_id);
			}
		}

		/// <summary>
		///   Master List of  POS Counter  </summary>
		public ABServiceRetObject ShortList_POS_Counter(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.PosCounter, new_id);
			}
		}

		/// <summary>
		///   Master List of  Tender Type  </summary>
		public ABServiceRetObject ShortList_TenderType(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Tender types and tender credit types below are requested as two separate list
				// types.
				return FABDataService.GetShortList(null, AbMasterListType.TenderType, new_id);
			}
		}

		/// <summary>
		///   Master List of  Tender Credit Card Type  </summary>
		public ABServiceRetObject ShortList_TenderCreditType(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.TenderCreditType, new_id);
			}
		}

		/// <summary>
		///   Master List of  TDS Section  </summary>
		public ABServiceRetObject ShortList_TDSSection(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests the Tds list type for the TDS section list.
				return FABDataService.GetShortList(null, AbMasterListType.Tds, new_id);
			}
		}

		/// <summary>
		///   Master List of  Company(Exclude Current Company) </summary>
		public ABServiceRetObject ShortList_Company(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// The summary states the current company is excluded; that exclusion is not
				// applied in this method, so it depends on how GetShortList handles
				// AbMasterListType.Company.
				return FABDataService.GetShortList(null, AbMasterListType.Company, new_id);
			}
		}

		/// <summary>
		///   Master List of  Child Company  </summary>
		public ABServiceRetObject ShortList_ChildCompany(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests Company_ChildCompany, distinct from the Company list type above.
				return FABDataService.GetShortList(null, AbMasterListType.Company_ChildCompany, new_id);
			}
		}

		/// <summary>
		///   Master List of  Root Map  </summary>
		public ABServiceRetObject ShortList_RootMap(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.RootMap, new_id);
			}
		}

		/// <summary>
		///   Master List of  Manufacturer  </summary>
		public ABServiceRetObject ShortList_Manufacturer(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.Manufacturer, new_id);
			}
		}

		/// <summary>
		///   Master List of  Investment  </summary>
		public ABServiceRetObject ShortList_Investment(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.Investment, new_id);
			}
		}

		/// <summary>
		///   Master List of  Email Template  </summary>
		public ABServiceRetObject ShortList_EmailTemplate(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.EmailTemplate, new_id);
			}
		}

		/// <summary>
		///   Master List of  WhatsApp Template  </summary>
		public ABServiceRetObject ShortList_WhatsAppTemplate(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// The WhatsApp template list is obtained through the MessageTemplate list type.
				return FABDataService.GetShortList(null, AbMasterListType.MessageTemplate, new_id);
			}
		}

		/// <summary>
		///   Master List of  Target Template  </summary>
		public ABServiceRetObject ShortList_TargetTemplate(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				// Requests TargetTemplateShortlist rather than a list type named after the target
				// template alone.
				return FABDataService.GetShortList(null, AbMasterListType.TargetTemplateShortlist, new_id);
			}
		}

		/// <summary>
		///   Master List of  Custom Report  </summary>
		public ABServiceRetObject ShortList_CustomReport(string new_id)
		{
			if (new_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : new_id");
			}
			else
			{
				return FABDataService.GetShortList(null, AbMasterListType.CustomReport, new_id);
			}
		}

		/// <summary>
		/// Edit-list variant: only master_id comes from the caller, while the branch, from-date and
		/// to-date arguments are fixed to empty strings and the status to AbDocumentStatus.unknown.
		/// </summary>
		public ABServiceRetObject List_User(string master_id)
		{
			if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				// The empty strings are passed literally, so GetEditList receives "" for branch
				// and both dates on every call from this method.
				return FABDataService.GetEditList(AbMenuMaster.MenuUser, "", "", "", master_id, AbDocumentStatus.unknown);
			}
		}
		public ABServiceRetObject List_Customer(string master_id)
		{
			if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				// Same fixed arguments as List_User, with the customer menu entry.
				return FABDataService.GetEditList(AbMenuMaster.MenuCustomer, "", "", "", master_id, AbDocumentStatus.unknown);
			}
		}
		public ABServiceRetObject List_ItemSpecificationTemplate(string master_id)
		{
			if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				// Same fixed arguments as List_User, with the item specification template menu
				// entry.
				return FABDataService.GetEditList(AbMenuMaster.MenuItemSpecificationTemplate, "", "", "", master_id, AbDocumentStatus.unknown);
			}
		}
		public ABServiceRetObject List_Vendor(string master_id)
		{
			if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				// Same fixed arguments as List_User, with the vendor menu entry.
				return FABDataService.GetEditList(AbMenuMaster.MenuVendor, "", "", "", master_id, AbDocumentStatus.unknown);
			}
		}
		/// <summary>
		/// Checks run in parameter order and stop at the first null, so with branch_id and to_date
		/// both null the error names branch_id only.
		/// </summary>
		public ABServiceRetObject List_LeaveApplication(string branch_id, string from_date, string to_date, string master_id)
		{
			if (branch_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : branch_id");
			}
			else if (from_date == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : from_date");
			}
			else if (to_date == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : to_date");
			}
			else if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				// The dates are forwarded as raw strings; no parsing, format or range check
				// happens here, so a from_date later than to_date is left to GetEditList.
				return FABDataService.GetEditList(AbMenuMaster.LeaveApplication, branch_id, from_date, to_date, master_id, AbDocumentStatus.unknown);
			}
		}
		/// <summary>
		/// Same four null checks and order as List_LeaveApplication, with the Time_Sheet menu
		/// entry.
		/// </summary>
		public ABServiceRetObject List_Timesheet(string branch_id, string from_date, string to_date, string master_id)
		{
			if (branch_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : branch_id");
			}
			else if (from_date == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : from_date");
			}
			else if (to_date == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : to_date");
			}
			else if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				return FABDataService.GetEditList(AbMenuMaster.Time_Sheet, branch_id, from_date, to_date, master_id, AbDocumentStatus.unknown);
			}
		}
		/// <summary>
		/// Same four null checks and order as List_LeaveApplication, with the ExpenseClaims menu
		/// entry.
		/// </summary>
		public ABServiceRetObject List_ExpenseClaim(string branch_id, string from_date, string to_date, string master_id)
		{
			if (branch_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : branch_id");
			}
			else if (from_date == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : from_date");
			}
			else if (to_date == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : to_date");
			}
			else if (master_id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : master_id");
			}
			else
			{
				return FABDataService.GetEditList(AbMenuMaster.ExpenseClaims, branch_id, from_date, to_date, master_id, AbDocumentStatus.unknown);
			}
		}


		/// <summary>
		/// A nested helper holding two lists of DataRow, lstDr and lstCr; nothing else in this
		/// class refers to it.
		/// </summary>
		class tempAdhoc
		{
			public List<DataRow> lstDr;
			public List<DataRow> lstCr;
			/// <summary>
			/// Both lists are created here, so a freshly constructed instance never has a null list
			/// and rows can be added immediately.
			/// </summary>
			public tempAdhoc()
			{
				lstDr = new List<DataRow>();
				lstCr = new List<DataRow>();
			}

		}

		/// <summary>
		/// Forwards straight to Delete_Document with no null check and no try block, so a null id
		/// or remark and any exception from the call reach the caller unchanged.
		/// </summary>
		public ABServiceRetObject Delete_EmployeeLateInRule(string id, string remark)
		{
			return FABDataService.Delete_Document(AbMenuMaster.EmployeeLateInRule, id, remark, false);
		}

		/// <summary>
		/// Same direct forwarding as the late-in rule delete, with the early-out rule menu entry.
		/// </summary>
		public ABServiceRetObject Delete_EmployeeEarlyOutRule(string id, string remark)
		{
			return FABDataService.Delete_Document(AbMenuMaster.EmployeeEarlyOutRule, id, remark, false);
		}

		public ABServiceRetObject Delete_Port(string id, string remark)
		{
			// Created before any check so it can be handed to GetExtendedData and returned if that
			// call yields null; it starts as ServerError with the message "Error".
			ABServiceRetObject srvRetObj = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

			// This check sits outside the try block, so a null id returns ClientError without
			// being logged; remark is not checked and may be null.
			if (id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : id");
			}

			try
			{
				// The delete only proceeds when GetExtendedData returns a non-null value;
				// otherwise srvRetObj is returned instead of calling Delete_Document.
				if (APIExtendedData.GetExtendedData(srvRetObj, false, "") == null)
				{
					return srvRetObj;
				}
				// The final argument false is the same one passed by every delete in this class.
				return FABDataService.Delete_Document(AbMenuMaster.MenuPort, id, remark, false);
			}
			catch (Exception e1)
			{
				// The exception is logged with the current method before being turned into a
				// result, so a failure in either GetExtendedData or Delete_Document is recorded.
				ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e1, e1.Message, "");
				// The message puts the operation name on one line and the exception message on the
				// next, giving the client a ServerError instead of a thrown exception.
				return new ABServiceRetObject(APIReturnCode.ServerError, "API: Delete_Port" + Environment.NewLine + e1.Message.ToString());
			}


		}

		/// <summary>
		/// Follows the same sequence as Delete_Port: null check on id, GetExtendedData gate,
		/// delete, and a logged ServerError on exception; only the menu entry and error text
		/// differ.
		/// </summary>
		public ABServiceRetObject Delete_PickPack(string id, string remark)
		{
			ABServiceRetObject srvRetObj = new ABServiceRetObject(APIReturnCode.ServerError, "Error");

			if (id == null)
			{
				return new ABServiceRetObject(APIReturnCode.ClientError, "Invalid Input : id");
			}

			try
			{
				// As in Delete_Port, a null from GetExtendedData returns srvRetObj and skips the
				// delete.
				if (APIExtendedData.GetExtendedData(srvRetObj, false, "") == null)
				{
					return srvRetObj;
				}
				return FABDataService.Delete_Document(AbMenuMaster.MenuPickPack, id, remark, false);
			}
			catch (Exception e1)
			{
				ABLogger.LogException(null, MethodBase.GetCurrentMethod(), e1, e1.Message, "");
				// The operation name in this message is Delete_PickPack, so logs and client errors
				// from the two gated deletes can be told apart.
				return new ABServiceRetObject(APIReturnCode.ServerError, "API: Delete_PickPack" + Environment.NewLine + e1.Message.ToString());
			}


		}

		/// <summary>
		/// Direct forwarding like the rule deletes: no null check, no GetExtendedData gate and no
		/// exception handling.
		/// </summary>
		public ABServiceRetObject Delete_Location(string id, string remark)
		{
			return FABDataService.Delete_Document(AbMenuMaster.MenuLocation, id, remark, false);
		}

		/// <summary>
		/// The customer and supplier opening-bill deletes below use two separate menu entries and
		/// otherwise behave the same.
		/// </summary>
		public ABServiceRetObject Delete_OpeningBillsOutstandingCustomer(string id, string remark)
		{
			return FABDataService.Delete_Document(AbMenuMaster.MenuOpeningBillsOutstandingCustomer, id, remark, false);
		}

		public ABServiceRetObject Delete_OpeningBillsOutstandingSupplier(string id, string remark)
		{
			return FABDataService.Delete_Document(AbMenuMaster.MenuOpeningBillsOutstandingSupplier, id, remark, false);
		}

		/// <summary>
		/// Direct forwarding with the job card service item menu entry; exceptions and null inputs
		/// pass through to the caller.
		/// </summary>
		public ABServiceRetObject Delete_JobcardServiceItem(string id, string remark)
		{
			return FABDataService.Delete_Document(AbMenuMaster.MenuJobCardServiceItem, id, remark, false);
		}

	}
}
