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

    public enum GSPGSTR1InvoiceType
    {
    }

    public enum GSPGSTR2InvoiceType
    {
    }

    public enum PowerBIReportType
    {
        SalesRegister = 0,
        PurchaseRegister = 1,
        StockBalance = 2,
        LedgerTransactions = 3,
    }
}
