/*
 * Exposes Cashfree payout operations (balance, self withdrawal, adding a beneficiary, looking up a
 * beneficiary ID, transfer) as service calls that all follow one path. Each rejects null or zero
 * inputs, resolves the caller's APIExtendedData and refuses the call when FABDataService reports
 * the subscription expired. It then hands off to the matching ABCashFree method and returns its
 * result unchanged. An exception inside the try is logged through ABLogger and turned into an
 * Error result whose message starts with the API name, so callers get an ABServiceRetObject back
 * instead of an exception.
 */
using System;

using System.Reflection;

using ABGeneral;
using static Integration.CashFree;

namespace ABServer
{
    partial class ABDataService 
    {
        /// <summary>
        /// Has no inputs to check, so it goes straight to the context and subscription gates before
        /// asking ABCashFree for the balance.
        /// </summary>
        public ABServiceRetObject CashFree_GetBalance()
        {
            // This Error result is passed into GetExtendedData and returned as it is when no
            // context is resolved. Its initial code and message are what the caller sees unless
            // GetExtendedData writes to it.
            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }
                // The expiry check runs only after the context is known, because it is given
                // exData; an expired subscription returns before any Cashfree call is made.
                if (FABDataService.IsSubscriptionExpired(exData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                return ABCashFree.GetBalance(exData);
            }
            catch (Exception exp)
            {
                // The log entry names this method via reflection, and the returned message is the
                // API name, a newline, then the exception text.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: CashFree_GetBalance" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Inputs are checked before any context lookup, so an invalid request returns Error
        /// without touching the session or subscription.
        /// </summary>
        public ABServiceRetObject CashFree_SelfWithdrawl(string withdrawalId, double amount, string remarks)
        {
            // Only null is rejected; an empty or whitespace withdrawalId or remarks string passes.
            if (withdrawalId == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: withdrawalId");
            }

            // Only an exact zero amount is rejected here; negative or fractional values pass
            // through to ABCashFree.SelfWithdrawl.
            if (amount == 0)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: amount");
            }

            if (remarks == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: remarks");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }
                if (FABDataService.IsSubscriptionExpired(exData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                return ABCashFree.SelfWithdrawl(exData, withdrawalId, amount, remarks);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: CashFree_SelfWithdrawl" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// The AddBeneficieryInfo object is checked only for null; its fields go to
        /// ABCashFree.AddBeneficiery as they are.
        /// </summary>
        public ABServiceRetObject CashFree_AddBeneficiery(AddBeneficieryInfo info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }
                if (FABDataService.IsSubscriptionExpired(exData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                return ABCashFree.AddBeneficiery(exData, info);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: CashFree_AddBeneficiery" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Both values must be non-null and are checked in this order, so a request missing both
        /// reports bankAccount.
        /// </summary>
        public ABServiceRetObject CashFree_GetBeneficieryID(string bankAccount, string ifsc)
        {
            if (bankAccount == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: bankAccount");
            }

            if (ifsc == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: ifsc");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }
                if (FABDataService.IsSubscriptionExpired(exData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                return ABCashFree.GetBeneficieryID(exData, bankAccount, ifsc);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: CashFree_GetBeneficieryID" + Environment.NewLine + exp.Message.ToString());
            }
        }

        /// <summary>
        /// Same gates as the other Cashfree calls; TransferInfo is checked for null only and then
        /// forwarded with exData.
        /// </summary>
        public ABServiceRetObject CashFree_Transfer(TransferInfo info)
        {
            if (info == null)
            {
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info");
            }

            ABServiceRetObject retObject = new ABServiceRetObject(APIReturnCode.Error, "Error");

            try
            {
                APIExtendedData exData = APIExtendedData.GetExtendedData(retObject, false);
                if (exData == null)
                {
                    return retObject;
                }
                if (FABDataService.IsSubscriptionExpired(exData))
                {
                    return new ABServiceRetObject(APIReturnCode.SubscriptionExpired, "SubscriptionExpired");
                }

                return ABCashFree.Transfer(exData, info);
            }
            catch (Exception exp)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), exp, exp.Message);

                return new ABServiceRetObject(APIReturnCode.Error, "API: CashFree_Transfer" + Environment.NewLine + exp.Message.ToString());
            }
        }
    }
}
