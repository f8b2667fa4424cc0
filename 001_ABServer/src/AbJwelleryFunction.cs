/*
 * Provides two criteria-language functions that take a detail id and a company id and return
 * printable text built from rows stored against that detail. AbGetJwelleryDetailFunction reads
 * weight, diamond count, carat and metal weight from tr_jwellery_detail and writes one
 * tab-separated line per row. AbGetSerialDetailFunction reads three value columns from
 * tr_multi_detail and gathers each column across the rows into a comma list. Each class keeps one
 * static instance that Register adds to, and UnRegister removes from, the DevExpress
 * custom-function table.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using ABGeneral;
using System.Data;

namespace ABServer
{
  public class AbGetJwelleryDetailFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbGetJwelleryDetailFunction m_Instance = new AbGetJwelleryDetailFunction();
    private const string FunctionName = "AbGetJwelleryDetailFunction";

    public static void Register()
    {
      CriteriaOperator.RegisterCustomFunction(m_Instance);
    }

    public static void UnRegister()
    {
      CriteriaOperator.UnregisterCustomFunction(m_Instance);
    }

    public FunctionCategory Category
    {
      get { return FunctionCategory.Misc; }
    }

    public string Description
    {
      get { return "This function Retrive Jwellery Detail. Field Sequence is DetailID, CompanyID"; }
    }

    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    /// <summary>
    /// Both operands may be Guid, and the company operand at index 1 may also be a string, which
    /// Evaluate converts. Indices beyond these pass.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1)
      {
        if (type == typeof(Guid) || (operandIndex == 1 && type == typeof(string)))
          return true;

        return false;
      }

      return true;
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
      // Exactly two operands are needed here, even though IsValidOperandCount allows one.
      if (operands == null || operands.Length < MinOperandCount || operands.Length > MaxOperandCount)
        return string.Empty;

      string description = string.Empty;
      Guid DetailID = ABConvert.ToGuid(operands[0]);
      string CompanyID = ABConvert.ToString(operands[1]);

      // CompanyID stays a string for the data-service call but is checked, and written into the
      // SQL, in its Guid form.
      if (DetailID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;

      string result = string.Empty;
      // No approval or date filter applies, so every row with this company and detail id comes
      // back.
      DataSet list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select weight, diamond_nos, diamond_carat, metal_weight " +
                                                                            " from tr_jwellery_detail " +
                                                                            " where company_id = '" + ABConvert.ToGuid(CompanyID) + "' and detail_id = '" + DetailID + "'"
                                                                            , DatabaseType.Online, out result);

      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;

      string itemwisedetail = string.Empty;

      foreach (DataRow dr in list.Tables[0].Rows)
      {
        itemwisedetail += "G.Wt: " + ABConvert.ToDouble(dr["weight"]) +
                          "\tD.Nos: " + ABConvert.ToDouble(dr["diamond_nos"]) +
                          "\tD.Carat: " + ABConvert.ToDouble(dr["diamond_carat"]) +
                          "\tMet.Wt: " + ABConvert.ToDouble(dr["metal_weight"]) +
                          Environment.NewLine;
      }

      return itemwisedetail;
    }
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// Renders as its first operand's text when the criteria is formatted for a provider, and as
    /// empty for a null operand array.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }

  /// <summary>
  /// Uses the same operand contract and guards as the jewellery function, but the result groups
  /// values by column instead of by row.
  /// </summary>
  public class AbGetSerialDetailFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbGetSerialDetailFunction m_Instance = new AbGetSerialDetailFunction();
    private const string FunctionName = "AbGetSerialDetailFunction";

    public static void Register()
    {
      CriteriaOperator.RegisterCustomFunction(m_Instance);
    }

    public static void UnRegister()
    {
      CriteriaOperator.UnregisterCustomFunction(m_Instance);
    }

    public FunctionCategory Category
    {
      get { return FunctionCategory.Misc; }
    }

    public string Description
    {
      get { return "This function Retrive Serial Detail. Field Sequence is DetailID, CompanyID"; }
    }

    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1)
      {
        if (type == typeof(Guid) || (operandIndex == 1 && type == typeof(string)))
          return true;

        return false;
      }

      return true;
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
      if (operands == null || operands.Length < MinOperandCount || operands.Length > MaxOperandCount)
        return string.Empty;

      string description = string.Empty;
      Guid DetailID = ABConvert.ToGuid(operands[0]);
      string CompanyID = ABConvert.ToString(operands[1]);

      if (DetailID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;

      string result = string.Empty;
      DataSet list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select value_1, value_2, value_3 " +
                                                                            " from tr_multi_detail " +
                                                                            " where company_id = '" + ABConvert.ToGuid(CompanyID) + "' and detail_id = '" + DetailID + "'"
                                                                            , DatabaseType.Online, out result);

      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;


      string itemwisedetail = string.Empty;

      string value_1 = string.Empty;
      string value_2 = string.Empty;
      string value_3 = string.Empty;

      // Blank or whitespace values are skipped, and each kept value gets a trailing comma, so each
      // column's list ends in a comma.
      foreach (DataRow dr in list.Tables[0].Rows)
      {
        if(!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["value_1"])))
          value_1 += ABConvert.ToString(dr["value_1"]) + ",";
        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["value_2"])))
          value_2 += ABConvert.ToString(dr["value_2"]) + ",";
        if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["value_3"])))
          value_3 += ABConvert.ToString(dr["value_3"]) + ",";
      }

      // Columns are stacked one per line, with a newline only after a non-empty list and none
      // after the third. Rows (A, empty, X) and (B, empty, Y) give A,B, then a newline, then X,Y,
      // with nothing written for the empty second column.
      return value_1 + (string.IsNullOrWhiteSpace(value_1) ? "" : Environment.NewLine) +
             value_2 + (string.IsNullOrWhiteSpace(value_2) ? "" : Environment.NewLine) +
             value_3;
    }
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// Renders as its first operand for a provider, as the jewellery function does.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }
}
