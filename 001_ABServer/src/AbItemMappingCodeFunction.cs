/*
 * Provides a custom criteria function that returns an item's mapping codes joined into one
 * comma-separated string. Evaluate takes a company id, an item id and an optional mapping type
 * name. It queries mst_item_mapping_code joined to mst_mapping_code_master through
 * FABDataService.GetMiscInPrintCustomFunction and concatenates every mapping_code returned.
 * Register must be called before expressions use AbItemMappingCode. Ids that convert to
 * Guid.Empty, or a rejected result, give an empty string.
 */
namespace ABServer
{
    using ABGeneral;
    using DevExpress.Data.Filtering;
    using System;
    using System.Data;

    public class AbItemMappingCodeFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbItemMappingCode";
        /// <summary>
        /// Register and UnRegister both pass this one shared object.
        /// </summary>
        private static readonly AbItemMappingCodeFunction m_Instance = new AbItemMappingCodeFunction();

        public AbItemMappingCodeFunction()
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
                return "This function Retrive Item Mapping Code of a Item: Parameter(company_id, item_id, mapping_type)";
            }
        }

        /// <summary>
        /// Returns the mapping codes of every matching row, in the order the query returns them,
        /// separated by ", ".
        /// </summary>
        public object Evaluate(params object[] operands)
        {
            // Evaluate needs at least the company id and the item id. The mapping type is read
            // only when a third operand exists.
            if (operands == null || operands.Length < 2)
            {
                return string.Empty;
            }

            string functionResultMessage = string.Empty;

            string company_id = ABGeneral.ABConvert.ToString(operands[0]);
            string item_id = ABGeneral.ABConvert.ToString(operands[1]);
            // A missing or blank mapping type adds no name filter, so the codes of every mapping
            // type are returned.
            string mapping_type = operands.Length > 2 ? ABGeneral.ABConvert.ToString(operands[2]) : string.Empty;

            // Both ids must convert to a non-empty Guid before any query runs.
            if ((ABGeneral.ABConvert.ToGuid(item_id) == Guid.Empty) || (ABGeneral.ABConvert.ToGuid(company_id) == Guid.Empty))
            {
                return string.Empty;
            }

            string mappingFilter = "";
            if (!(string.IsNullOrWhiteSpace(mapping_type)))
            {
                // Doubling single quotes keeps the name inside the quoted SQL literal. For
                // example, O'Neil becomes O''Neil. The filter uses the joined master table's name
                // column.
                mappingFilter = mappingFilter + " and code.name = '" + mapping_type.Replace("'", "''") + "'";
            }

            string sql_command = "";
            DataSet ds = FABDataService.GetMiscInPrintCustomFunction(company_id, "Select m.mapping_code " +
                                " from mst_item_mapping_code m " +
                                " left outer join mst_mapping_code_master code on code.id = m.map_master_id " +
                                " where m.item_id = '" + item_id + "' "+ mappingFilter, DatabaseType.Online, out sql_command);
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return String.Empty;
            }

            string codeString = string.Empty;

            // Each code is appended with a trailing ", ". For example, rows A1 and B2 build "A1,
            // B2, ".
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                codeString = codeString + ABGeneral.ABConvert.ToString(dr["mapping_code"]) + ", ";
            }
            if (codeString != "")
            {
                // Removes the final two characters, ", ", so "A1, B2, " becomes "A1, B2".
                codeString = codeString.Remove(codeString.Length - 2);
            }

            return codeString;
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
        /// Accepts one to three operands, matching MinOperandCount and MaxOperandCount. Evaluate
        /// itself returns empty when it receives fewer than two.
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
        /// Operand positions are counted from 0: the two ids as Guid, the mapping type as string.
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
