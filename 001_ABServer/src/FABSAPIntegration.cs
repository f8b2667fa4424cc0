/*
 * Routes a data exchange with SAP by menu type. Product, party, sales order and purchase order
 * types are fetched from SAP as JSON and passed to a matching import method. GRN, inter-branch
 * issue, sales invoice, POS invoice and POS return types are exported for the given date range.
 * Every failure comes back as an Error-coded ABServiceRetObject with a message, not as an
 * exception.
 */
using ABGeneral;
using System;
namespace ABServer
{
    static partial class FABSAPIntegration
    {
        internal static ABGeneral.ABServiceRetObject ImportFromSAP(APIExtendedData apiData, ABGeneral.AbMenuMaster master_type, string from_date, string to_date)
        {
            DateTime fromdate = ABGeneral.ABConvert.ToDateTimeFromString(from_date, "");
            DateTime todate = ABGeneral.ABConvert.ToDateTimeFromString(to_date, "");
            // Both dates are parsed and adjusted by the day-start and day-end helpers before any
            // branch is chosen, although only the export branches use them.
            fromdate = ABGeneral.ABConvert.ToDateTime_DayStart(fromdate);
            todate = ABGeneral.ABConvert.ToDateTime_DayEnd(todate);
            // The four inner checks cover exactly these four types, so once inside this block the
            // method always returns from it.
            if (master_type == AbMenuMaster.AbProductEntry || master_type == AbMenuMaster.AbPartyEntry || master_type == AbMenuMaster.AbSalesOrderNew || master_type == AbMenuMaster.AbPurchaseOrderNew)
            {
                String response = GetDataSAP( master_type);
                // Checks run in order: blank, then the SAP exception text anywhere in the
                // response, then a leading "Error"; the raw response becomes the error message for
                // the last two.
                if (String.IsNullOrWhiteSpace(response))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "Blank Response");
                }
                else if (response.Contains("SAP Integration : Exception"))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, response);
                }
                else if (response.StartsWith("Error"))
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, response);
                }
                dynamic o1 = ABGeneral.ABConvert.JsonToDynamicObject(response);

                // A null result means the response text could not be turned into an object.
                if (o1 == null)
                {
                    return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "Unable to cast in Object");
                }

                if (master_type == AbMenuMaster.AbProductEntry)
                {
                   return ImportFromSAP_Item(apiData, o1);
                }

                if (master_type == AbMenuMaster.AbPartyEntry)
                {
                   return ImportFromSAP_Party(apiData, o1);
                }

                if (master_type == AbMenuMaster.AbSalesOrderNew)
                {
                    return ImportFromSAP_SalesOrder(apiData, o1);
                }

                if (master_type == AbMenuMaster.AbPurchaseOrderNew)
                {
                    return ImportFromSAP_PurOrder(apiData, o1);
                }
            }
            if (master_type == AbMenuMaster.AbGrn)
            {
                return ExportToSAP_GRN(apiData, fromdate, todate);
            }
            if (master_type == AbMenuMaster.AbInterbranchIssue)
            {
                return ExportToSAP_InterBranchIssue(apiData, fromdate, todate);
            }
            if (master_type == AbMenuMaster.AbSalesInvoice)
            {
                return ExportToSAP_SalesInvoice(apiData, fromdate, todate);
            }
            if (master_type == AbMenuMaster.AbPOSInvoice)
            {
                return ExportToSAP_POSInvoice(apiData, fromdate, todate);
            }
            if (master_type == AbMenuMaster.AbPOSReturnInvoice)
            {
                return ExportToSAP_POSInvoiceReturn(apiData, fromdate, todate);
            }

            // Reached by any type that is neither imported nor exported above.
            return new ABGeneral.ABServiceRetObject(APIReturnCode.Error, "Invalid master_type");
        }
    }
}
