/*
 * Thin service entry points that each ask FABDataService.GetShortList for one kind of short list
 * and return its result unchanged. The methods that take new_id reject a null id with
 * InvalidInput, but an empty string is passed on as it is. The GSTIN list takes no id and sends an
 * empty string. The SMS template list also forwards the voucher type. All calls pass a null first
 * argument.
 */
using ABGeneral;
using System.Collections.Generic;
using System.Resources;
using System.Runtime.Serialization.Json;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        // 186 SMS Template
        public ABGeneral.ABServiceRetObject ShortList_SMSTemplate(string new_id, AbMenuMaster vtype)
        {
            // Only null is rejected here; an empty or whitespace id still reaches GetShortList.
            if (new_id == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");

            // The vtype is forwarded as an extra argument, which the other short lists do not
            // pass.
            return FABDataService.GetShortList(null, AbMasterListType.SmsTemplate, new_id, vtype);
        }

        // 121 GSTN
        public ABGeneral.ABServiceRetObject ShortList_GSTIN()
        {
            // No caller input is involved, so an empty string is sent in place of an id.
            return FABDataService.GetShortList(null, AbMasterListType.GSTIN, "");
        }

        // 43 User under User
        public ABGeneral.ABServiceRetObject ShortList_User(string new_id)
        {
            if (new_id == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");

            return FABDataService.GetShortList(null, AbMasterListType.User, new_id);
        }

        // 169 List of Users of Enterprise (Broadcast)
        public ABGeneral.ABServiceRetObject ShortList_UserEnterpriseLevel(string new_id)
        {
            if (new_id == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");

            // Uses the SampleUsers list type for the enterprise-level user list.
            return FABDataService.GetShortList(null, AbMasterListType.SampleUsers, new_id);
        }

        // 14 - All Customers
        public ABGeneral.ABServiceRetObject ShortList_Customer(string new_id)
        {
            if (new_id == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");

            return FABDataService.GetShortList(null, AbMasterListType.Customer, new_id);
        }

        // 41 - All Customers without subparties
        public ABGeneral.ABServiceRetObject ShortList_CustomerWithoutSubParty(string new_id)
        {
            if (new_id == null)
                return new ABGeneral.ABServiceRetObject(APIReturnCode.InvalidInput, "Invalid Input : new_id");

            // The list type chosen here is what keeps this list apart from ShortList_Customer; the
            // id handling is the same.
            return FABDataService.GetShortList(null, AbMasterListType.CustomerWithoutSubParty, new_id);
        }
    }
}
