/*
 * Provides a custom criteria function that returns the amounts paid on a voucher with one named
 * tender type. Evaluate needs a voucher id, a company id and a tender name. It queries et_tender
 * joined to mst_tender_type through FABDataService.GetMiscInPrintCustomFunction, filtering on both
 * the voucher and the tender name. Each matching row's amount goes to ABConvert.ToCurrencyFormat
 * with "INR" and ",", and the results are joined with spaces. Register must be called before use.
 * Missing input or a rejected result gives an empty string.
 */
namespace ABServer
{
    using ABGeneral;
    using DevExpress.Data.Filtering;
    using System;
    using System.Data;

    public class AbVoucherSingleTenderDetailFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbVoucherSingleTenderDetail";
        /// <summary>
        /// Register and UnRegister both pass this one shared object.
        /// </summary>
        private static readonly AbVoucherSingleTenderDetailFunction m_Instance = new AbVoucherSingleTenderDetailFunction();

        public AbVoucherSingleTenderDetailFunction()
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
                return "This function Retrive Tender Detail of a Voucher (voucher_id, company_id, tender_name) ";
            }
        }

        /// <summary>
        /// Returns the formatted amounts of all rows matching this voucher and tender name. It
        /// returns an empty string on any guard or data failure.
        /// </summary>
        public object Evaluate(params object[] operands)
        {
            // All three operands are required, so fewer than three returns empty even though the
            // count checks allow one.
            if (operands == null || operands.Length < 3)
            {
                return string.Empty;
            }

            string functionResultMessage = string.Empty;

            Guid vID = ABGeneral.ABConvert.ToGuid(operands[0]);
            string company_id = ABGeneral.ABConvert.ToString(operands[1]);
            string tenderName = ABGeneral.ABConvert.ToString(operands[2]);
            // A blank tender name returns empty before querying, just like ids that convert to
            // Guid.Empty.
            if ((vID == Guid.Empty) || (ABGeneral.ABConvert.ToGuid(company_id) == Guid.Empty) || string.IsNullOrWhiteSpace(tenderName))
            {
                return string.Empty;
            }
            string sql_command = "";
            // The voucher Guid is written into the SQL as text. The tender name's single quotes
            // are doubled so the name stays inside its quoted literal, for example Visa's becomes
            // Visa''s.
            DataSet ds = FABDataService.GetMiscInPrintCustomFunction(company_id, "Select mst_tender_type.name, t.amount, t.given,t.approval_code " +
                                " from et_tender t " +
                                " left outer join mst_tender_type on mst_tender_type.id = t.tender_id " +
                                " where t.vid = '" + vID + "' and mst_tender_type.name = '" + tenderName.Replace("'", "''") + "' ", DatabaseType.Online, out sql_command);
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return String.Empty;
            }

            string tenderDetail = string.Empty;

            double givenAll = 0;
            double amountAll = 0;
            // Rows are read in the order the query returns them.
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                givenAll = givenAll + ABGeneral.ABConvert.ToDouble(dr["given"]);
                amountAll = amountAll + ABGeneral.ABConvert.ToDouble(dr["amount"]);
                // Each row appends its formatted amount followed by a space. Two rows of 100 and
                // 250 give the two formatted amounts separated by a space, with the trailing space
                // kept.
                tenderDetail = tenderDetail + ABGeneral.ABConvert.ToCurrencyFormat(ABGeneral.ABConvert.ToString(dr["amount"]), "INR", ",") + " ";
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
        /// Accepts one to three operands, matching MinOperandCount and MaxOperandCount.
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
        /// Operand positions are counted from 0: ids as Guid, tender name as string.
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
