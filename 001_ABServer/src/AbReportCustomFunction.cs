/*
 * Defines functions that report expressions can call by name, each built on the DevExpress
 * criteria custom-function interfaces. RegisterReportFunction passes one static instance of each
 * class to CriteriaOperator.RegisterCustomFunction, so it has to run before a report that uses
 * those names is evaluated. In each function, the operand count and type checks gate what
 * expressions are accepted, and Evaluate computes the printed value from the runtime operands.
 * Format renders the call as its first operand. Some functions work only in memory, such as
 * spelling out an amount or formatting currency. Others query a company database through
 * FABDataService and return one column of the first row.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using ABGeneral;
using DevExpress.Data.Filtering;
using System.Data;

namespace ABServer
{
    public static class AbReportCustomFunction
    {


        //(Function will be added by [Name + / (comma) + Amount] while comma is optional ex. 'ABAmountToWords(invoice_amount)' formatted as 'ABAmountToWords' without quotes)
        //In Reports the parameter name will be like [ParameterName], other string parametres will be like string [ABAmountToWords(invoice_amount), ','], while ParameterName=invoice amount
        public static void RegisterReportFunction()
        {
            // Each call registers one shared instance. That instance is built at the latest when
            // Register reads m_Instance, so ABAmountToWords fills its scale table by this point.
            AbAmountToWordsFunction.Register();
            AbCurrencyFormaterFunction.Register();
            AbVoucherTenderDetailFunction.Register();
            AbVoucherSingleTenderDetailFunction.Register();


            AbItemMappingCodeFunction.Register();

            AbGetEInvoiceQRCode.Register();
            AbGetPaymentLink.Register();


            AbLoyalityPointsBalanceFunction.Register();
            AbPartyDebitBalanceFunction.Register();
            AbPOSCustomerDebitBalanceFunction.Register();
            AbWarehousewiseItemBalanceFunction.Register();

            AbLocationwiseItemBalanceFunction.Register();

            AbGetLastNPartyTransactionFunction.Register();
            AbGetJwelleryDetailFunction.Register();
            AbGetSerialDetailFunction.Register();
            AbGetOpticalDetailFunction.Register();

            AbGetBundleStockPostingFunction.Register();

            AbGetKSAQRCodeStringFunction.Register();


            AbGetNepaliDateFunction.Register();

            AbGetLocationImageURL.Register();

            AbGetCaption.Register();
        }
    }


    /// <summary>
    /// Spells an amount in words. The currency symbol comes before the whole part, the minor-unit
    /// symbol comes before the fractional part, and the phrase ends with Only.
    /// </summary>
    public class AbAmountToWordsFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "ABAmountToWords";
        /// <summary>
        /// Words for 0 to 19, indexed by value; numbers from 20 to 99 combine m_tensString with
        /// these.
        /// </summary>
        private static string[] m_unitsString = new string[] { "Zero", "One", "Two", "Three", "Four", "Five", "Six", "Seven", "Eight", "Nine", "Ten", "Eleven", "Twelve", "Thirteen", "Fourteen", "Fifteen", "Sixteen", "Seventeen", "Eighteen", "Nineteen" };
        /// <summary>
        /// Indexed by the tens digit. Only digits 2 to 9 ever reach it, since remainders below 20
        /// use m_unitsString.
        /// </summary>
        private static string[] m_tensString = new string[] { "Zero", "Ten", "Twenty", "Thirty", "Forty", "Fifty", "Sixty", "Seventy", "Eighty", "Ninety" };
        /// <summary>
        /// This map is static, while FillFactorWordMapping runs on each Evaluate. Every instance
        /// and every concurrent report evaluation therefore shares the same scale table, which is
        /// filled and read under a lock on it.
        /// </summary>
        private static Dictionary<long, String> m_FactorWordMapping = new Dictionary<long, String>();
        /// <summary>
        /// Created during static initialization. It is declared after m_FactorWordMapping because
        /// static field initializers run in textual order, and this instance's constructor locks
        /// and fills that map, which must already exist.
        /// </summary>
        private static readonly AbAmountToWordsFunction m_Instance = new AbAmountToWordsFunction();

        public AbAmountToWordsFunction()
        {
            // Fills the Lakh/Crore table so that AmountToWords(long) has scales even when called
            // outside Evaluate. Every new instance resets the shared table to this default.
            lock (m_FactorWordMapping)
            {
                FillFactorWordMapping(AbCurrencyWordMapping.LakhCrore); //Default language
            }
        }

        #region Helper methods        

        /// <summary>
        /// Replaces the shared table with one scale set. Keys are added smallest first because
        /// AmountToWords(long) walks them by index from the last entry down. Any other enum value
        /// leaves the table empty. Both callers in this class hold the lock on m_FactorWordMapping
        /// around it.
        /// </summary>
        public void FillFactorWordMapping(AbCurrencyWordMapping wordMapping)
        {
            m_FactorWordMapping.Clear();
            switch (wordMapping)
            {
                case AbCurrencyWordMapping.LakhCrore:

                    m_FactorWordMapping.Add(100, "Hundred");
                    m_FactorWordMapping.Add(1000, "Thousand");

                    // In this set 100000 is named Lac and 10000000 Crore, so 2500000 becomes
                    // Twenty Five Lac.
                    m_FactorWordMapping.Add(100000,"Lac");
                    m_FactorWordMapping.Add(10000000, "Crore");

                    m_FactorWordMapping.Add(1000000000, "Billion"); //One Billion Actual => One Thousand Crore
                    m_FactorWordMapping.Add(1000000000000, "Trillion");//One Trillion Actual => One Lakh Crore

                    break;

                case AbCurrencyWordMapping.MillionBillion:
                    m_FactorWordMapping.Add(100, "Hundred");
                    m_FactorWordMapping.Add(1000, "Thousand");

                    // Here 2500000 reads as Two Million Five Hundred Thousand.
                    m_FactorWordMapping.Add(1000000, "Million");
                    m_FactorWordMapping.Add(1000000000, "Billion");

                    m_FactorWordMapping.Add(1000000000000, "Trillion");

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Splits an amount into a whole part and a minor-unit part of numDigits digits, spells
        /// both with the long overload, and joins them with the currency and minor-unit symbols.
        /// When the minor part is zero, only the whole part is spelled.
        /// </summary>
        public string AmountToWords(double valueToConvert, string currencySymbol, string hundredSymbol, int numDigits)
        {
            // The cast truncates toward zero, so for negatives the whole part keeps its sign, and
            // Math.Abs below makes the minor part positive; with a zero whole part the minor part
            // takes the sign.
            long mainValue = (long)valueToConvert;
            long coefficient = 1;

            // Builds 10 to the power numDigits, e.g. 100 for two decimal digits; zero digits keeps
            // it at 1.
            for (int i = 1; i <= numDigits; i++)
                coefficient *= 10;

            // Example: 1234.56 with two digits gives a scaled value of 123456; subtracting 123400
            // for the whole part leaves 56 minor units. The cast on the next step truncates any
            // remaining fraction, so with zero digits a fractional amount yields no minor part.
            double numDigitsBeforeRound = ABConvertBusiness.ToAbRound((valueToConvert * coefficient), 3);
            double mainValueWithCoefficient = (mainValue * coefficient);
            long hundredValue = (long)(Math.Abs(numDigitsBeforeRound - mainValueWithCoefficient));
            // Example: -0.50 has a whole part of 0, so its 50 minor units are negated here and
            // print as (-) Fifty. For -1.50 the whole part carries the sign instead.
            if (mainValue == 0 && valueToConvert < 0)
                hundredValue = -hundredValue;

            if (hundredValue == 0) //No Hundred Same as OnlyMain
                return currencySymbol.Trim() + " " + AmountToWords(mainValue);
            else
                return currencySymbol.Trim() + " " + AmountToWords(mainValue) + " And "
                    + hundredSymbol.Trim() + " " + AmountToWords(hundredValue);
        }

        /// <summary>
        /// Spells a whole number by working from the largest scale down. For each scale it takes
        /// the count the remainder holds, spells that count recursively and adds the scale word,
        /// then adds words for what is left below the smallest scale. Example with Lakh/Crore:
        /// 123456 gives One Lac, Twenty Three Thousand, Four Hundred, Fifty Six. Each word is
        /// appended with a leading space, so the result starts with one.
        /// </summary>
        public string AmountToWords(long valueToConvert)
        {
            string result = string.Empty;
            long rem = valueToConvert;
            if (valueToConvert == 0)
            {
                // Zero is spelled only at the top level; zero remainders inside larger numbers are
                // skipped by the rem > 0 test.
                return m_unitsString[0];
            }
            if (valueToConvert < 0)
            {
                // Negative values are spelled as their magnitude behind a (-) marker.
                return "(-) " + AmountToWords(Math.Abs(valueToConvert));
            }
            for (int i = m_FactorWordMapping.Count - 1; i >= 0; i--)
            {
                // Scale i and its word are read from the same position in Keys and Values, so each
                // factor is paired with its own name.
                long factor = m_FactorWordMapping.Keys.ElementAt(i);
                if (rem >= factor)
                {
                    // A count above a lower scale is spelled recursively, so 5000000000000000 in
                    // either set reads Five Thousand Trillion.
                    result += AmountToWords(rem / factor) + " " + m_FactorWordMapping.Values.ElementAt(i);
                    rem = rem % factor;
                }
            }
            if (rem > 0)
            {
                // Below 20 the units table gives the word directly. From 20 to 99 the tens word is
                // followed by a units word unless the last digit is 0, e.g. 40 is Forty and 47 is
                // Forty Seven.
                if (rem < 20)
                {
                    result += " " + m_unitsString[rem];
                }
                else
                {
                    result += " " + m_tensString[rem / 10];
                    if ((rem % 10) > 0)
                    {
                        result += " " + m_unitsString[rem % 10];
                    }
                }
            }
            return result;
        }
        #endregion Helper methods

        #region ICustomFunctionOperator Members

        public static void Register()
        {
            // Adds the singleton under FunctionName so report expressions can call it.
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }
        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        #endregion
        #region ICustomFunctionOperatorBrowsable Members
        public FunctionCategory Category
        {
            get { return FunctionCategory.Math; }
        }
        public string Description
        {
            get { return "This function convert the amount to words. Field sequence is Amount, CurrencyID"; }
        }
        #endregion
        #region ICustomFunctionOperatorFormattable Members
        /// <summary>
        /// One operand, the amount, or two, the amount and the currency.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if (count < 1 || count > 2) return false;
            return true;
        }
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {

            // The second operand is accepted only when typed as Guid. The first accepts any type
            // other than String, Guid, Boolean, Byte or DateTime.
            if (operandIndex == 1)
            {
                if (type == typeof(Guid)) return true;
                return false;
            }

            if (type == typeof(String) || type == typeof(Guid) || type == typeof(Boolean) || type == typeof(Byte) || type == typeof(DateTime)) return false;
            return true;
        }
        public int MaxOperandCount
        {
            get { return 2; }
        }
        public int MinOperandCount
        {
            get { return 1; }
        }
        public string Name
        {
            get { return FunctionName; }
        }

        public object Evaluate(params object[] operands)
        {
            // Without operands the function prints an empty string instead of throwing.
            if (operands == null || operands.Length < 1) return string.Empty;

            string textResult = string.Empty;
            string balanceTypeStr = "INR", currencySymbol;
            // The currency code defaults to INR when the second operand is absent, null or
            // converts to an empty string. The code selects the symbols and the minor digit count
            // through GetCurrencyInfo.
            if (operands.Length > 1 && operands[1] != null)
                balanceTypeStr = ABConvert.ToString(operands[1]);
            if (balanceTypeStr == "")
                balanceTypeStr = "INR";

            AbCurrencyFormatInfo currencyFormatInfo = ABConvert.GetCurrencyInfo(balanceTypeStr);
            currencySymbol = currencyFormatInfo.CurrencyFormatInfo.CurrencySymbol;
            string hundredSymbol = currencyFormatInfo.HundredSymbol;
            int numDigits = currencyFormatInfo.CurrencyFormatInfo.CurrencyDecimalDigits;

            // The lock spans both filling the table and spelling the amount, so a concurrent
            // evaluation for another currency cannot swap the scales partway through a conversion.
            lock (m_FactorWordMapping)
            {
                //Currency with Lakh Crore 
                if (balanceTypeStr == "INR" || balanceTypeStr == "BDT")
                {
                    FillFactorWordMapping(AbCurrencyWordMapping.LakhCrore);
                }
                else
                {
                    FillFactorWordMapping(AbCurrencyWordMapping.MillionBillion);
                }


                textResult = AmountToWords(ABConvert.ToDouble(operands[0]), currencySymbol, hundredSymbol, numDigits) + " Only";
            }

            return textResult;
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        /// <summary>
        /// Null operands give an empty string; otherwise the whole call is rendered as its first
        /// operand's text.
        /// </summary>
        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null) return string.Empty;

            return operands[0];
        }
        #endregion
    }


    /// <summary>
    /// Report function that passes one date operand through the ABConvert Nepali date helper and
    /// prints the resulting text.
    /// </summary>
    public class AbGetNepaliDateFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        private static readonly AbGetNepaliDateFunction m_Instance = new AbGetNepaliDateFunction();
        private const string FunctionName = "AbGetNepaliDate";

        public AbGetNepaliDateFunction()
        {
        }

        #region Helper methods                
        #endregion Helper methods

        #region ICustomFunctionOperator Members

        public static void Register()
        {
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }
        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        #endregion
        #region ICustomFunctionOperatorBrowsable Members
        public FunctionCategory Category
        {
            get { return FunctionCategory.Math; }
        }
        public string Description
        {
            get { return "This function convert the date to Nepali date"; }
        }
        #endregion
        #region ICustomFunctionOperatorFormattable Members
        /// <summary>
        /// Exactly one operand, the date, is accepted.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if (count != 1) return false;
            return true;
        }
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            if (operandIndex == 1)
            {
                if (type == typeof(String) || type == typeof(DateTime)) return true;
                return false;
            }
            return true;
        }
        public int MaxOperandCount
        {
            get { return 1; }
        }
        public int MinOperandCount
        {
            get { return 1; }
        }
        public string Name
        {
            get { return FunctionName; }
        }

        public object Evaluate(params object[] operands)
        {
            if (operands == null || operands.Length < 1) return string.Empty;

            string textResult = string.Empty;

            // The operand is turned into text first and parsed back with an empty format argument,
            // so a DateTime and a date string both go through the same parse before
            // EnglishToNepaliDateString builds the result.
            textResult = ABConvert.EnglishToNepaliDateString(ABConvert.ToDateTimeFromString(ABConvert.ToString(operands[0]), ""));
            return textResult;
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null) return string.Empty;

            return operands[0];
        }
        #endregion
    }



    /// <summary>
    /// Prints an amount formatted for a currency, optionally divided by a conversion factor first.
    /// </summary>
    public class AbCurrencyFormaterFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        private static readonly AbCurrencyFormaterFunction m_Instance = new AbCurrencyFormaterFunction();
        private const string FunctionName = "ABCurrencyFormater";

        public AbCurrencyFormaterFunction()
        {
        }

        #region Helper methods                
        #endregion Helper methods

        #region ICustomFunctionOperator Members

        public static void Register()
        {
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }
        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        #endregion
        #region ICustomFunctionOperatorBrowsable Members
        public FunctionCategory Category
        {
            get { return FunctionCategory.Math; }
        }
        public string Description
        {
            get { return "This function formats the amount to relevant currency. Field sequence is amount, currencyID, conversion factor"; }
        }
        #endregion
        #region ICustomFunctionOperatorFormattable Members
        public bool IsValidOperandCount(int count)
        {
            if (count < 1 || count > 3) return false;
            return true;
        }
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {

            // The amount and the conversion factor accept Double, Int32, Single, Int64 or UInt32.
            // The currency operand accepts only Guid, and positions past 2 are not checked.
            if (operandIndex == 0)
            {
                if (type == typeof(Double) || type == typeof(Int32) || type == typeof(Single)
                    || type == typeof(Int64) || type == typeof(UInt32))
                    return true;
                return false;
            }

            if (operandIndex == 1)
            {
                if (type == typeof(Guid)) return true;
                return false;
            }

            if (operandIndex == 2)
            {
                if (type == typeof(Double) || type == typeof(Int32) || type == typeof(Single)
                    || type == typeof(Int64) || type == typeof(UInt32))
                    return true;
                return false;
            }

            return true;
        }
        public int MaxOperandCount
        {
            get { return 3; }
        }
        public int MinOperandCount
        {
            get { return 1; }
        }
        public string Name
        {
            get { return FunctionName; }
        }

        public object Evaluate(params object[] operands)
        {
            if (operands == null || operands.Length < 1) return string.Empty;

            string textResult = string.Empty;

            Double coeff = ABConvert.ToDouble(operands[0]);
            string balanceTypeStr = "INR";
            double conversionFactor = 1;
            if (operands.Length > 1 && operands[1] != null)
                balanceTypeStr = ABConvert.ToString(operands[1]);

            // The third operand divides the amount: it is inverted here and multiplied in below.
            // Example: amount 500 with factor 4 prints as 125 in the chosen currency format, and a
            // factor of 0 leaves the amount unchanged.
            if (operands.Length > 2 && operands[2] != null)
            {
                conversionFactor = ABConvert.ToDouble(operands[2]);
                if (conversionFactor != 0)
                    conversionFactor = 1 / conversionFactor;
                else
                    conversionFactor = 1;
            }
            if (balanceTypeStr == "")
                balanceTypeStr = "INR";

            if (conversionFactor == 0)
                conversionFactor = 1;

            // The product is turned into text before ToCurrencyFormat, which also receives the
            // currency code and a comma argument.
            textResult = ABConvert.ToCurrencyFormat((coeff * conversionFactor).ToString(), balanceTypeStr, ",");

            return textResult;
        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null) return string.Empty;

            return operands[0];
        }
        #endregion
    }


    
    /// <summary>
    /// Report function that looks up the stored payment-link response for a voucher in its
    /// company's online database.
    /// </summary>
    public class AbGetPaymentLink : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        private static readonly AbGetPaymentLink m_Instance = new AbGetPaymentLink();
        private const string FunctionName = "AbGetPaymentLink";

        public AbGetPaymentLink()
        {

        }

        #region Helper methods        
        #endregion Helper methods

        #region ICustomFunctionOperator Members

        public static void Register()
        {
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }
        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        #endregion
        #region ICustomFunctionOperatorBrowsable Members
        public FunctionCategory Category
        {
            get { return FunctionCategory.Math; }
        }
        public string Description
        {
            get { return "This function Retrive Payment Link of a Voucher: Input (vid, company_id)"; }
        }
        #endregion
        #region ICustomFunctionOperatorFormattable Members
        public bool IsValidOperandCount(int count)
        {
            if (count < 1 || count > 2) return false;
            return true;
        }
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {

            // Index 1, the second operand, must be Guid; index 2 is also checked for Guid, and
            // index 0 accepts any type.
            if (operandIndex == 1)
            {
                if (type == typeof(Guid)) return true;
                return false;
            }
            else if (operandIndex == 2)
            {
                if (type == typeof(Guid)) return true;
                return false;
            }
            else
            {
                return true;
            }
            
        }
        public int MaxOperandCount
        {
            get { return 2; }
        }
        public int MinOperandCount
        {
            get { return 2; }
        }
        public string Name
        {
            get { return FunctionName; }
        }

        public object Evaluate(params object[] operands)
        {
            // The voucher id and the database identifier are both required; fewer operands print
            // an empty string.
            if (operands == null || operands.Length < 2) return string.Empty;

            string responseData = "";
            string textResult = string.Empty;
            Guid entity_guid = ABConvert.ToGuid(operands[0]);
            string tran_db = ABConvert.ToString(operands[1]);

            // The second operand is used as text to pick the database, yet it must also parse as a
            // non-empty Guid, so a missing or malformed company id stops the lookup.
            if (entity_guid == Guid.Empty || ABConvert.ToGuid(tran_db) == Guid.Empty)
                return string.Empty;

            // Reads the stored response data for this voucher id from that company's online
            // database.
            DataSet dsOutGSPResponse = FABDataService.GetMiscInPrintCustomFunction(tran_db, "Select resp_data " +
                " from log_payment_link " +
                " where vid = '" + entity_guid + "'", ABGeneral.DatabaseType.Online, out responseData);
            // When the helper reports the result set as not valid, the function prints an empty
            // string; otherwise only the first row's value is returned.
            if (AbValidateData.IsNotValidDataSet(dsOutGSPResponse))
                return string.Empty;

            textResult = ABConvert.ToString(dsOutGSPResponse.Tables[0].Rows[0]["resp_data"]);

            return textResult;

        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null) return string.Empty;

            return operands[0];
        }
        #endregion
    }

    /// <summary>
    /// Report function that returns the signed e-invoice QR code stored for a voucher.
    /// </summary>
    public class AbGetEInvoiceQRCode : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        private static readonly AbGetEInvoiceQRCode m_Instance = new AbGetEInvoiceQRCode();
        private const string FunctionName = "AbGetEInvoiceQRCode";

        public AbGetEInvoiceQRCode()
        {
            
        }

        #region Helper methods        
        #endregion Helper methods

        #region ICustomFunctionOperator Members

        public static void Register()
        {
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }
        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        #endregion
        #region ICustomFunctionOperatorBrowsable Members
        public FunctionCategory Category
        {
            get { return FunctionCategory.Math; }
        }
        public string Description
        {
            get { return "This function Retrive EInvoice QR Code of a Voucher: Input (vid, company_id)"; }
        }
        #endregion
        #region ICustomFunctionOperatorFormattable Members
        public bool IsValidOperandCount(int count)
        {
            if (count < 1 || count > 2) return false;
            return true;
        }
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {

            if (operandIndex == 1)
            {
                if (type == typeof(Guid)) return true;
                return false;
            }
            else if (operandIndex == 2)
            {
                if (type == typeof(Guid)) return true;
                return false;
            }
            else
            {
                return true;
            }

        }
        public int MaxOperandCount
        {
            get { return 2; }
        }
        public int MinOperandCount
        {
            get { return 2; }
        }
        public string Name
        {
            get { return FunctionName; }
        }

        public object Evaluate(params object[] operands)
        {
            if (operands == null || operands.Length < 2) return string.Empty;
            
            string responseData = "";
            string textResult = string.Empty;
            Guid entity_guid = ABConvert.ToGuid(operands[0]);
            string tran_db = ABConvert.ToString(operands[1]);

            if (entity_guid == Guid.Empty || ABConvert.ToGuid(tran_db) == Guid.Empty)
                return string.Empty;

            // Follows the same lookup pattern as AbGetPaymentLink but reads the signed QR code
            // stored against the bill id, so a voucher with no stored response prints nothing.
            DataSet dsOutGSPResponse = FABDataService.GetMiscInPrintCustomFunction(tran_db, "Select SignedQRCode " +
                " from tr_invoice_gsp_response " +
                " where bill_id = '" + entity_guid + "'", ABGeneral.DatabaseType.Online, out responseData);
            if (AbValidateData.IsNotValidDataSet(dsOutGSPResponse))
                return string.Empty;

            textResult = ABConvert.ToString(dsOutGSPResponse.Tables[0].Rows[0]["SignedQRCode"]);
            
            return textResult;

        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null) return string.Empty;

            return operands[0];
        }
        #endregion
    }

    /// <summary>
    /// Report function that builds the image URL attached to a location master record.
    /// </summary>
    public class AbGetLocationImageURL : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
    {
        private static readonly AbGetLocationImageURL m_Instance = new AbGetLocationImageURL();
        private const string FunctionName = "AbGetLocationImageURL";

        public AbGetLocationImageURL()
        {
            
        }

        #region Helper methods        
        #endregion Helper methods

        #region ICustomFunctionOperator Members

        public static void Register()
        {
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }
        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        #endregion
        #region ICustomFunctionOperatorBrowsable Members
        public FunctionCategory Category
        {
            get { return FunctionCategory.Math; }
        }
        public string Description
        {
            get { return "This function Retrive Location Image: Input (location_id, company_id)"; }
        }
        #endregion
        #region ICustomFunctionOperatorFormattable Members
        public bool IsValidOperandCount(int count)
        {
            if (count < 1 || count > 2) return false;
            return true;
        }
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            // Index 1 and index 2 must be Guid; index 0, the location id, accepts any type, since
            // Evaluate converts it with ToGuid.
            if ((operandIndex == 1) || (operandIndex == 2))
            {
                if (type == typeof(Guid)) return true;
                return false;
            }
            else
            {
                return true;
            }
        }
        public int MaxOperandCount
        {
            get { return 2; }
        }
        public int MinOperandCount
        {
            get { return 2; }
        }
        public string Name
        {
            get { return FunctionName; }
        }

        public object Evaluate(params object[] operands)
        {
            if (operands == null || operands.Length < 2) return string.Empty;

            string textResult = string.Empty;

            Guid location_id = ABConvert.ToGuid(operands[0]);
            string company_id = ABConvert.ToString(operands[1]);

            // Location and company ids must both be non-empty Guids. The company id is kept as
            // text because it is concatenated into the query and passed to GetAPIData.
            if (location_id == Guid.Empty || ABConvert.ToGuid(company_id) == Guid.Empty)
                return string.Empty;

            var code = "";
            // Looks up the company in the static database; when no valid row comes back, the
            // function prints an empty string, so a company missing there yields no image link.
            DataSet dsCompany = FABDataService.GetMisc(null, "select code " +
                " from ent_company " +
                " where id = '" + company_id + "'", ABGeneral.DatabaseType.Static, out code, true);
            if (AbValidateData.IsNotValidDataSet(dsCompany))
                return string.Empty;

             code = ABConvert.ToString(dsCompany.Tables[0].Rows[0]["code"]);

            // The URL is built from the company's API data, the location master menu, the location
            // id as text and the master-image URL type, with the last two arguments passed empty.
            return FABDataService.GetAttachmentURL(FABDataService.GetAPIData(company_id), AbMenuMaster.frmLocationMaster, location_id.ToString(), FABDataService.URLType.MasterImageCase, "", "");

        }

        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null) return string.Empty;

            return operands[0];
        }
        #endregion
    }
}
