/*
 * Provides a custom criteria function that reports a POS customer's loyalty points for one
 * invoice. It covers the balance before the invoice, the points earned and redeemed on it, and the
 * resulting balance. Evaluate runs one query over tr_invoice with three subqueries on
 * et_loyalty_point. It picks an iif-based or CASE-based form depending on
 * offlineparameters.isMDBDataModeforService. It then returns either one figure or a combined text
 * line, depending on the optional third operand. Register must be called before use. Invalid ids
 * or a rejected result return an empty string.
 */
namespace ABServer
{
    using ABGeneral;
    using DevExpress.Data.Filtering;
    using System;
    using System.Data;
    using System.Drawing.Printing;

    public class AbLoyalityPointsBalanceFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbLoyalityPointsBalance";
        /// <summary>
        /// Register and UnRegister both pass this one shared object.
        /// </summary>
        private static readonly AbLoyalityPointsBalanceFunction m_Instance = new AbLoyalityPointsBalanceFunction();

        public AbLoyalityPointsBalanceFunction()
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
                // The Description text gives the operand order: voucher id first, company id
                // second. This differs from the other functions, which take the company id first.
                return "Loyality Points Balance. Field Sequence is VoucherID, CompanyID, Result Type = (prev_balance, earn_points, redeem_points, balance) ";
            }
        }

        public object Evaluate(params object[] operands)
        {
            // The voucher id and company id are required. The third operand is optional.
            if (operands == null || operands.Length < 2)
            {
                return string.Empty;
            }

            string functionResultMessage = string.Empty;

            Guid vID = ABGeneral.ABConvert.ToGuid(operands[0]);
            string company_id = ABGeneral.ABConvert.ToString(operands[1]);
            string result_type = "";
            // Without a third operand, result_type stays empty. An empty or unrecognised value
            // falls through to the combined summary text below.
            if (operands.Length >= 3)
            {
                result_type = ABGeneral.ABConvert.ToString(operands[2]);
            }

            if ((vID == Guid.Empty) || (ABGeneral.ABConvert.ToGuid(company_id) == Guid.Empty))
            {
                return string.Empty;
            }

            string sql_command = "";

            DataSet ds = null;
            // Both branches compute the same three columns. MDB mode uses iif, and the other mode
            // uses CASE WHEN, so any change to one query must be repeated in the other.
            if (ABGeneral.offlineparameters.isMDBDataModeforService() == true)
            {
                // prev_balance adds earned points (earn_redeem = 0) and subtracts all other
                // points. It covers the customer's loyalty rows dated on or before the invoice
                // date, and vid <> tr_invoice.id excludes this invoice's own rows. earn_points and
                // redeem_points add up only this invoice's rows.
                ds = FABDataService.GetMiscInPrintCustomFunction(company_id, "select " +
               " (select sum(iif(earn_redeem = 0, points, -points))" +
               " from et_loyalty_point" +
               " where party_id = tr_invoice.pos_customer_id" +
               " and vdate <= tr_invoice.vdate" +
               " and vid <> tr_invoice.id) as prev_balance," +
               " (select sum(points) from et_loyalty_point where vid = tr_invoice.id and earn_redeem = 0) as earn_points," +
               " (select sum(points) from et_loyalty_point where vid = tr_invoice.id and earn_redeem = 1) as redeem_points" +
               " from tr_invoice" +
               " where id = '" + vID + "'", DatabaseType.Online, out sql_command);
            }
            else
            {
                // Same query as the MDB branch, written with CASE WHEN instead of iif.
                ds = FABDataService.GetMiscInPrintCustomFunction(company_id, "select " +
                       " (select sum(case when earn_redeem = 0 then points else -points end) " +
                       " from et_loyalty_point" +
                       " where party_id = tr_invoice.pos_customer_id" +
                       " and vdate <= tr_invoice.vdate" +
                       " and vid <> tr_invoice.id) as prev_balance," +
                       " (select sum(points) from et_loyalty_point where vid = tr_invoice.id and earn_redeem = 0) as earn_points," +
                       " (select sum(points) from et_loyalty_point where vid = tr_invoice.id and earn_redeem = 1) as redeem_points" +
                       " from tr_invoice" +
                       " where id = '" + vID + "'", DatabaseType.Online, out sql_command);
            }
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return String.Empty;
            }

            string tenderDetail = string.Empty;

            // The query filters on one invoice id, and only its first row is read.
            DataRow dr = ds.Tables[0].Rows[0];
            // Each named result_type returns just that column's text. For example, "earn_points"
            // returns the earned points for this invoice.
            if (result_type == "prev_balance")
            {
                tenderDetail = ABGeneral.ABConvert.ToString(dr["prev_balance"]);
            }
            else if (result_type == "earn_points")
            {
                tenderDetail = ABGeneral.ABConvert.ToString(dr["earn_points"]);
            }
            else if (result_type == "redeem_points")
            {
                tenderDetail = ABGeneral.ABConvert.ToString(dr["redeem_points"]);
            }
            else if (result_type == "balance")
            {
                // The balance is prev_balance + earn_points - redeem_points, computed as doubles.
                // For example, 120 + 15 - 40 gives 95.
                tenderDetail = ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToDouble(dr["prev_balance"]) + ABGeneral.ABConvert.ToDouble(dr["earn_points"]) - ABGeneral.ABConvert.ToDouble(dr["redeem_points"]));
            }
            else
            {
                // The summary always starts with the previous balance and ends with the balance.
                // For example: "Previous Balance: 120 Earned: 15 Redeem: 40 Balance: 95".
                tenderDetail = tenderDetail + "Previous Balance: " + ABGeneral.ABConvert.ToString(dr["prev_balance"]);
                // The Earned and Redeem parts are left out when their value converts to zero.
                if (ABGeneral.ABConvert.ToDouble(dr["earn_points"]) != 0)
                {
                    tenderDetail = tenderDetail + " Earned: " + ABGeneral.ABConvert.ToString(dr["earn_points"]);
                }
                if (ABGeneral.ABConvert.ToDouble(dr["redeem_points"]) != 0)
                {
                    tenderDetail = tenderDetail + " Redeem: " + ABGeneral.ABConvert.ToString(dr["redeem_points"]);
                }
                tenderDetail = tenderDetail + " Balance: " + ABGeneral.ABConvert.ToString(ABGeneral.ABConvert.ToDouble(dr["prev_balance"]) + ABGeneral.ABConvert.ToDouble(dr["earn_points"]) - ABGeneral.ABConvert.ToDouble(dr["redeem_points"]));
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
        /// Accepts one to three operands, while MinOperandCount reports 2. Evaluate returns empty
        /// when it receives fewer than two.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if ((count >= 1) && (count <= 3))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Operand positions here are counted from 0: positions 0 and 1 must be Guid, position 2 a
        /// string, and any other position is accepted.
        /// </summary>
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            if ((operandIndex == 0) || (operandIndex == 1))
            {
                if (type == typeof(Guid))
                {
                    return true;
                }
                return false;
            }
            if (operandIndex == 2)
            {
                if (type == typeof(string))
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
                return 3;
            }
        }

        /// <summary>
        /// Two operands is the minimum: the voucher id and the company id.
        /// </summary>
        public int MinOperandCount
        {
            get
            {
                return 2;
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
