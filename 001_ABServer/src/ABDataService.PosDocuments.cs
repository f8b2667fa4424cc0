/*
 * Exposes service entry points for reference-number checks and POS documents (invoices, orders,
 * tender settlements, payment receipts, alteration orders and deliveries, day start and close),
 * each forwarding to the matching FABDataService method. The check and save methods first take the
 * caller's context from APIExtendedData; when it is missing they return the initial InvalidData
 * "Error" result without forwarding. Those methods log any exception and return InvalidData with
 * the method name and message, so the caller receives a result object instead of the exception.
 * The Display methods pass only the id and a fixed menu type, with no context lookup and no catch,
 * so their exceptions reach the caller.
 */
using ABGeneral;
using System;
using System.Drawing.Imaging;
using System.Reflection;
using System.Windows.Forms;

namespace ABServer
{
    public partial class ABDataService : IABDataService
    {
        #region Item Import Methods

        /// <summary>
        /// Forwards the document type, reference number, date, branch, party and document id
        /// unchanged; the duplicate test itself is done by FABDataService with the caller's
        /// context.
        /// </summary>
        public ABServiceRetObject IsReferenceNoDuplicate(AbMenuMaster VType, string ref_no, string vdate, string branch_id, string party_id, string vid)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }

                return FABDataService.IsReferenceNoDuplicate(ExtraData, VType, ref_no, vdate, branch_id, party_id, vid);
            }
            catch (Exception ex)
            {
                // Logged with no context argument, then returned as InvalidData so the caller gets
                // a result and not the exception.
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: IsReferenceNoDuplicate" + Environment.NewLine + ex.Message.ToString());
            }
        }
        #endregion

        #region POS 162

        /// <summary>
        /// No context and no try block here: the id goes straight through with the POSInvoice menu
        /// type.
        /// </summary>
        public ABServiceRetObject Display_POSInvoice(string id)
        {
            return FABDataService.Display_POSInvoice(id, AbMenuMaster.POSInvoice);
        }
        /// <summary>
        /// is_new_mode and the invoice are passed through unchanged, with the POSInvoice menu type
        /// fixed here to match Display_POSInvoice.
        /// </summary>
        public ABServiceRetObject SaveUpdate_POSInvoice(bool is_new_mode, AbIPOSInvoice invoice)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }
                return FABDataService.SaveUpdate_POSInvoice(ExtraData, AbMenuMaster.POSInvoice, is_new_mode, invoice);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: SaveUpdate_POSInvoice" + Environment.NewLine + ex.Message.ToString());
            }
        }

        public ABServiceRetObject Display_POSOrder(string id)
        {
            return FABDataService.Display_POSOrder(id, AbMenuMaster.POSOrder);
        }
        /// <summary>
        /// Same wrapper shape as SaveUpdate_POSInvoice, with the POSOrder menu type.
        /// </summary>
        public ABServiceRetObject SaveUpdate_POSOrder(bool is_new_mode, AbIPOSOrder order)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }
                return FABDataService.SaveUpdate_POSOrder(ExtraData, AbMenuMaster.POSOrder, is_new_mode, order);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: SaveUpdate_POSOrder" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Display uses the POSSettlement menu type, while the save below forwards no menu type at
        /// all.
        /// </summary>
        public ABServiceRetObject Display_POSTenderSettlement(string id)
        {
            return FABDataService.Display_POSTenderSettlement(id, AbMenuMaster.POSSettlement);
        }
        public ABServiceRetObject SaveUpdate_POSTenderSettlement(bool is_new_mode, AbIPOSTenderSettlement pos_tender_settlement)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }
                return FABDataService.SaveUpdate_POSTenderSettlement(ExtraData, is_new_mode, pos_tender_settlement);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: SaveUpdate_POSTenderSettlement" + Environment.NewLine + ex.Message.ToString());
            }
        }



        public ABServiceRetObject Display_POSPaymentReceipt(string id)
        {
            return FABDataService.Display_POSPaymentReceipt(id, AbMenuMaster.POSPayment);
        }
        /// <summary>
        /// Saves under POSPayment, the same menu type that Display_POSPaymentReceipt passes.
        /// </summary>
        public ABServiceRetObject SaveUpdate_POSPaymentReceipt(bool is_new_mode, AbIPOSPayment pos_payment)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }
                return FABDataService.SaveUpdate_POSPaymentReceipt(ExtraData, AbMenuMaster.POSPayment, is_new_mode, pos_payment);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: SaveUpdate_POSPaymentReceipt" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Alteration orders are displayed here and saved below under the same POSAdjustmentOrder
        /// menu type.
        /// </summary>
        public ABServiceRetObject Display_POSAlterationOrder(string id)
        {
            return FABDataService.Display_POSAlterationOrder(id, AbMenuMaster.POSAdjustmentOrder);
        }
        public ABServiceRetObject SaveUpdate_POSAlterationOrder(bool is_new_mode, AbIPOSAlterationOrder order)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }
                return FABDataService.SaveUpdate_POSAlterationOrder(ExtraData, AbMenuMaster.POSAdjustmentOrder, is_new_mode, order);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: SaveUpdate_POSAlterationOrder" + Environment.NewLine + ex.Message.ToString());
            }
        }
        /// <summary>
        /// Day start and close info is forwarded with the context only; no menu type is passed.
        /// </summary>
        public ABServiceRetObject SavePOSDayStartClose(AbDayStartCloseInfo info)
        {
            ABServiceRetObject RetObject = new ABServiceRetObject(APIReturnCode.InvalidData, "Error");
            try
            {
                APIExtendedData ExtraData = APIExtendedData.GetExtendedData(RetObject, false, "");
                if (ExtraData == null)
                {
                    return RetObject;
                }
                return FABDataService.SavePOSDayStartClose(ExtraData, info);
            }
            catch (Exception ex)
            {
                ABLogger.LogException(null, MethodBase.GetCurrentMethod(), ex, ex.Message, "");
                return new ABServiceRetObject(APIReturnCode.InvalidData, "API: SavePOSDayStartClose" + Environment.NewLine + ex.Message.ToString());
            }
        }

        /// <summary>
        /// Uses the POSAdjustmentDelivery menu type and, like the other Display methods, no context
        /// and no catch.
        /// </summary>
        public ABServiceRetObject Display_POSAlterationDelivery(string id)
        {
            return FABDataService.Display_POSAlterationDelivery(id, AbMenuMaster.POSAdjustmentDelivery);
        }
        #endregion
    }

}
