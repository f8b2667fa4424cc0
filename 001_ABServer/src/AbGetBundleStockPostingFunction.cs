/*
 * Exposes a DevExpress criteria custom function that takes a detail id and a company id, reads the
 * et_stock rows for that detail with their item and unit names, and returns them as a text table.
 * Register and UnRegister add or remove one static instance from CriteriaOperator's global
 * function list, so Register has to run before any criteria expression calls the function by name.
 * The parser uses the operand checks and ResultType, while Evaluate does the lookup and the
 * formatting at run time. Each failed check in Evaluate returns an empty string instead of
 * throwing.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using System.Data;
using ABGeneral;

namespace ABServer
{
    public class AbGetBundleStockPostingFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbGetBundleStockPostingFunction";

        /// <summary>
        /// The same object goes to both RegisterCustomFunction and UnregisterCustomFunction, so
        /// UnRegister removes exactly the instance that Register added.
        /// </summary>
        private static readonly AbGetBundleStockPostingFunction m_Instance = new AbGetBundleStockPostingFunction(); //static instance for unregistration

        public AbGetBundleStockPostingFunction()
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
                return "This function Retrive Stock Posting of Bundle Detail. Field Sequence is DetailID, CompanyID";
            }
        }

        /// <summary>
        /// At parse time this accepts one or two operands, but Evaluate returns an empty string
        /// unless exactly MinOperandCount (2) values arrive.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if (count >= 1 && count <= this.MaxOperandCount)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Operand 0 must be typed Guid. Operand 1 may be a Guid or a string, because the company
        /// id is later used as text. Indexes past 1 pass here, but MaxOperandCount still caps calls
        /// at two operands.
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
            // A null array, or any count other than two, ends evaluation with an empty string.
            if (operands == null || operands.Length < this.MinOperandCount || operands.Length > this.MaxOperandCount) return string.Empty;

            Guid p_detail_id = ABConvert.ToGuid(operands[0]);
            string p_company_id = ABConvert.ToString(operands[1]);

            // The company id is kept as a string for the query, but it must also convert to a
            // non-empty Guid; a blank company gives Guid.Empty and so an empty result.
            if (p_detail_id == Guid.Empty || ABConvert.ToGuid(p_company_id) == Guid.Empty) return string.Empty;

            string p_error_code = "";

            // Both ids are spliced into the SQL text. The left outer joins keep stock rows whose
            // item or unit is missing, which gives empty names for them. The error code that comes
            // back is never inspected; only the returned data set is checked.
            DataSet p_output = FABDataService.GetMiscInPrintCustomFunction(p_company_id,
                "select mst_item.name as item_name, mst_item.code as item_code, mst_item_unit.name as unit_name, st.qty " +
                " from et_stock st " +
                " left outer join mst_item on mst_item.id = st.item_id " +
                " left outer join mst_item_unit on mst_item_unit.id = st.unit_id " +
                " where st.company_id = '" + p_company_id + "' and st.detail_id = '" + p_detail_id + "'", DatabaseType.Online, out p_error_code);

            if (AbValidateData.IsNotValidDataSet(p_output)) return string.Empty;

            // The header passes widths 60, 7 and 5 to ABConvert.PadLeft, and each data line reuses
            // them so its cells match the header.
            string p_temp_value = ABConvert.PadLeft("Item", 60, " ") + " | " + ABConvert.PadLeft("Qty", 7, " ") + " | " + ABConvert.PadLeft("Unit", 5, " ") + Environment.NewLine;
            // The header already ends with a newline and each row starts with another one, so a
            // blank line separates the header from the first item. A table with no rows leaves
            // only the header.
            foreach (DataRow dr in p_output.Tables[0].Rows)
            {
                p_temp_value = p_temp_value + Environment.NewLine + ABConvert.PadLeft(ABConvert.ToString(dr["item_name"]), 60, " ") + " | " 
                    + ABConvert.PadLeft(ABConvert.ToString(dr["qty"]), 7, " ") + " | " 
                    + ABConvert.PadLeft(ABConvert.ToString(dr["unit_name"]), 5, " ");
            }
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
        /// Renders the call as the text of its first operand, dropping the function name and the
        /// company operand; null operands give an empty string.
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
