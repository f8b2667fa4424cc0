/*
 * Enums for marital status, POS receipt or payment, the GSTR-1 and GSTR-2 invoice sections and
 * Power BI report kinds. Each member holds an explicit int counted from 0 in declaration order, so
 * a stored or sent number maps back to its member by a plain cast.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Runtime.Serialization;

namespace ABGeneral
{
    public enum ABMaritalStatus
    {
        Single = 0,
        Married = 1,
        Divorced = 2,
        Widowed = 3,
    }

    public enum AbMiscLogType_Support
    {
    }

    public enum AbPOSInvPendingOption
    {
    }

    public enum AbPOSInvSearchOption
    {
    }

    public enum AbPOSReceiptPayment
    {
        Receipt = 0,
        Payment = 1,
    }

    public enum GSPAction
    {
    }

    // The sections of the GST portal's returns whose invoices GetGSTInteration*InvoiceList lists
    // (GSTR-1: the sections the GSTR-1 JSON carries; GSTR-2: the inward ones).
    public enum GSPGSTR1InvoiceType
    {
        B2B = 0,
        B2CL = 1,
        B2CS = 2,
        CDNR = 3,
        CDNUR = 4,
        EXP = 5,
    }

    /// <summary>
    /// From CDNR on, the section numbers differ between the two returns: CDNR is 3 in GSTR-1 but 2
    /// here. A number names a section only together with its return type.
    /// </summary>
    public enum GSPGSTR2InvoiceType
    {
        B2B = 0,
        B2BUR = 1,
        CDNR = 2,
        CDNUR = 3,
        IMPG = 4,
        IMPS = 5,
    }

    public enum PowerBIReportType
    {
        SalesRegister = 0,
        PurchaseRegister = 1,
        StockBalance = 2,
        LedgerTransactions = 3,
    }
}
