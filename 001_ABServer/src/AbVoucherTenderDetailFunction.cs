/*
 * Provides a custom criteria function that lists every tender used on a voucher as one line of
 * text. Evaluate takes a voucher id and a company id, and queries et_tender joined to
 * mst_tender_type through FABDataService.GetMiscInPrintCustomFunction without a tender name
 * filter. For each row it writes the tender name and its formatted amount. When the amount given
 * differs from the amount, it also writes the given value and the difference in brackets. Register
 * must be called before use. Ids that convert to Guid.Empty, or a rejected result, give an empty
 * string.
 */
namespace ABServer
{
    using ABGeneral;
    using DevExpress.Data.Filtering;
    using System;
    using System.Data;

    public class AbVoucherTenderDetailFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbVoucherTenderDetail";
        /// <summary>
        /// Register and UnRegister both pass this one shared object.
        /// </summary>
        private static readonly AbVoucherTenderDetailFunction m_Instance = new AbVoucherTenderDetailFunction();

        public AbVoucherTenderDetailFunction()
        {

        }

        public static void Register()
        {
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }

        public DevExpress.Data.Filtering.FunctionCategory Category
        {
            get
            {
                return FunctionCategory.General;
            }
        }

        public string Description
        {
            get
            {
                return "This function Retrive Tender Detail of a Voucher (voucher_id, company_id) ";
            }
        }

        /// <summary>
        /// Returns one text entry per tender row on the voucher, in query order, each followed by a
        /// space.
        /// </summary>
        public object Evaluate(params object[] operands)
        {
            // Both the voucher id and the company id must be supplied.
            if (operands == null || operands.Length < 2)
            {
                return string.Empty;
            }

            string functionResultMessage = string.Empty;

            Guid vID = ABGeneral.ABConvert.ToGuid(operands[0]);
            string company_id = ABGeneral.ABConvert.ToString(operands[1]);

            if ((vID == Guid.Empty) || (ABGeneral.ABConvert.ToGuid(company_id) == Guid.Empty))
            {
                return string.Empty;
            }
            string sql_command = "";
            // No tender name filter is applied, so every et_tender row of the voucher is returned.
            // A tender_id with no master row still appears, with an empty name.
            DataSet ds = FABDataService.GetMiscInPrintCustomFunction(company_id,"Select mst_tender_type.name, t.amount, t.given " +
                                " from et_tender t " +
                                " left outer join mst_tender_type on mst_tender_type.id = t.tender_id " +
                                " where t.vid = '" + vID + "'", DatabaseType.Online, out sql_command);
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return String.Empty;
            }

            string tenderDetail = string.Empty;

            double givenAll = 0;
            double amountAll = 0;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                givenAll = givenAll + ABGeneral.ABConvert.ToDouble(dr["given"]);
                amountAll = amountAll + ABGeneral.ABConvert.ToDouble(dr["amount"]);
                // Each entry has the form "name: formatted amount " and uses
                // ABConvert.ToCurrencyFormat with "INR" and ",".
                tenderDetail = tenderDetail + ABGeneral.ABConvert.ToString(dr["name"]) + ": " + ABGeneral.ABConvert.ToCurrencyFormat(ABGeneral.ABConvert.ToString(dr["amount"]), "INR", ",") + " ";
                // The bracket is added only when the given value is non-zero and differs from the
                // amount. A given value of 0 means no separate given value is shown.
                if ((ABGeneral.ABConvert.ToDouble(dr["given"]) != 0) && (ABGeneral.ABConvert.ToDouble(dr["given"]) != ABGeneral.ABConvert.ToDouble(dr["amount"])))
                {
                    // The difference is given minus amount. For example, given 500 on an amount of
                    // 420 appends " [500 - 80] ", with both values passed through
                    // ToCurrencyFormat.
                    double temp = ABGeneral.ABConvert.ToDouble(dr["given"]) - ABGeneral.ABConvert.ToDouble(dr["amount"]);
                    tenderDetail = tenderDetail + " [" + ABGeneral.ABConvert.ToCurrencyFormat(ABGeneral.ABConvert.ToString(dr["given"]), "INR", ",") + " - " + ABGeneral.ABConvert.ToCurrencyFormat(ABGeneral.ABConvert.ToString(temp), "INR", ",") + "] ";
                }
            }

            return tenderDetail;
        }

        /// <summary>
        /// Returns the first operand's text unchanged. A null array yields an empty string.
        /// </summary>
        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null)
            {
                return string.Empty;
            }
            return operands[0];
        }

        /// <summary>
        /// Accepts one or two operands, matching MinOperandCount and MaxOperandCount. Evaluate
        /// returns empty when it receives only one.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if ((count >= 1) && (count <= 2))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Operand positions count from 0. Both positions 0 and 1 must be Guid, and any other
        /// position passes because the count check allows at most two operands.
        /// </summary>
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            if (operandIndex == 0)
            {
                if (type == typeof(Guid))
                {
                    return true;
                }
                return false;
            }
            if (operandIndex == 1)
            {
                if (type == typeof(Guid))
                {
                    return true;
                }
                return false;
            }
            return true;
        }

        public int MaxOperandCount
        {
            get
            {
                return 2;
            }
        }

        public int MinOperandCount
        {
            get
            {
                return 1;
            }
        }

        public string Name
        {
            get
            {
                return FunctionName;
            }
        }

        public static void UnRegister()
        {
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }
        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }
    }
}
