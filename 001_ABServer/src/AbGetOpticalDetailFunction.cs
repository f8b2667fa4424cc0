/*
 * Returns a tab-separated text table of the left and right optical values stored for one detail
 * record in tr_optical_detail. Evaluate checks the operands, queries by company and detail id,
 * then writes a header line, a Left line and a Right line from the first matching row. Register
 * must add the static instance to CriteriaOperator before a criteria expression can call the
 * function by name, and UnRegister removes that same instance. Any failed check returns an empty
 * string.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using System.Data;
using ABGeneral;

namespace ABServer
{
    public class AbGetOpticalDetailFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbGetOpticalDetailFunction";

        private static readonly AbGetOpticalDetailFunction m_Instance = new AbGetOpticalDetailFunction(); //static instance for unregistration

        public AbGetOpticalDetailFunction()
        {

        }

        public static void Register()
        {
            // Registers a custom function
            CriteriaOperator.RegisterCustomFunction(m_Instance);
        }

        public static void UnRegister()
        {
            // Unregisters a custom function
            CriteriaOperator.UnregisterCustomFunction(m_Instance);
        }

        #region ICustomFunctionOperator Members

        public DevExpress.Data.Filtering.FunctionCategory Category
        {
            get
            {
                return FunctionCategory.Text;
            }
        }

        public string Description
        {
            get
            {
                return "This function Retrive Optical Detail. Field Sequence is DetailID, CompanyID";
            }
        }

        public bool IsValidOperandCount(int count)
        {
            // Passes one or two operands while parsing; Evaluate returns empty unless it gets
            // exactly two.
            if (count >= 1 && count <= this.MaxOperandCount)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Operand 0 must be a Guid; operand 1 may be a Guid or a string.
        /// </summary>
        public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
        {
            if (operandIndex == 0 || operandIndex == 1)
            {
                if (type == typeof(Guid) || (operandIndex == 1 && type == typeof(string)))
                    return true;
                else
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

        public object Evaluate(params object[] operands)
        {
            // A null array or a count other than two gives an empty string.
            if (operands == null || operands.Length < this.MinOperandCount || operands.Length > this.MaxOperandCount) return string.Empty;

            Guid p_detail_id = ABConvert.ToGuid(operands[0]);
            string p_company_id = ABConvert.ToString(operands[1]);

            // The company id must also convert to a non-empty Guid before the query runs.
            if (p_detail_id == Guid.Empty || ABConvert.ToGuid(p_company_id) == Guid.Empty) return string.Empty;

            string p_error_code = "";

            // select * returns every column of the table. The left_ and right_ names read below
            // must be among them, because the DataRow indexer throws for an unknown column name.
            DataSet p_output = FABDataService.GetMiscInPrintCustomFunction(p_company_id,
                "select * " +
                " from tr_optical_detail" +
                " where company_id = '" + p_company_id + "' and detail_id = '" + p_detail_id + "'", DatabaseType.Online, out p_error_code);

            if (AbValidateData.IsNotValidDataSet(p_output)) return string.Empty;


            // Each cell is preceded by a tab and a pipe, so the columns line up on tab stops
            // rather than at fixed widths.
            string p_temp_value = "Side\t|UCVA\t|SPH\t|CYL\t|AXIS\t|PRISM\t|ADD\t|CVA" + Environment.NewLine;

            // Only the first matching row is shown; further rows for the same detail are ignored.
            DataRow dr = p_output.Tables[0].Rows[0];
            // Left values go in the same order as the header: UCVA, SPH, CYL, AXIS, PRISM, ADD,
            // CVA. Each is converted with ABConvert.ToString, and the line ends with a newline.
            p_temp_value = p_temp_value + "Left\t|" + ABConvert.ToString(dr["left_ucva"]) + "\t|" + ABConvert.ToString(dr["left_sph"]) + "\t|" +
                ABConvert.ToString(dr["left_cyl"]) + "\t|" + ABConvert.ToString(dr["left_axis"]) + "\t|" + ABConvert.ToString(dr["left_prism"])
                + "\t|" + ABConvert.ToString(dr["left_add"]) + "\t|" + ABConvert.ToString(dr["left_cva"]) + Environment.NewLine;

            // The Right line has no trailing newline, so the result ends right after the right CVA
            // value.
            p_temp_value = p_temp_value + "Right\t|" + ABConvert.ToString(dr["right_ucva"]) + "\t|" + ABConvert.ToString(dr["right_sph"]) + "\t|" +
                ABConvert.ToString(dr["right_cyl"]) + "\t|" + ABConvert.ToString(dr["right_axis"]) + "\t|" + ABConvert.ToString(dr["right_prism"])
                + "\t|" + ABConvert.ToString(dr["right_add"]) + "\t|" + ABConvert.ToString(dr["right_cva"]);

            return p_temp_value;
        }

        #endregion

        #region ICustomFunctionOperator Members


        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        #endregion

        #region ICustomFunctionOperatorFormattable Members

        /// <summary>
        /// Formatting shows only the first operand's text; null operands give an empty string.
        /// </summary>
        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null)
                return string.Empty;

            return operands[0];
        }

        #endregion
    }
}
