/*
 * Provides two criteria-language functions that report an item's approved stock balance up to a
 * voucher date as one line of text, broken down by warehouse or by location. Both read et_stock,
 * add qty where ri_tag is 0, subtract it otherwise, and can restrict to one branch.
 * AbWarehousewiseItemBalanceFunction groups by warehouse_id joined to mst_warehouse;
 * AbLocationwiseItemBalanceFunction groups by branch_id joined to mst_location. Each keeps a
 * static instance for Register and UnRegister, and Evaluate picks the SQL dialect from the data
 * mode before joining name and balance pairs.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using ABGeneral;
using System.Data;

namespace ABServer
{
  public class AbWarehousewiseItemBalanceFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbWarehousewiseItemBalanceFunction m_Instance = new AbWarehousewiseItemBalanceFunction();
    private const string FunctionName = "AbWarehousewiseItemBalanceFunction";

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
      get { return "This function Retrive Warehouse wise Balance of a Item. Field Sequence is CompanyID, ItemID, LocationID, Voucher Date"; }
    }

    /// <summary>
    /// Accepts one to four operands, though Evaluate still needs all four.
    /// </summary>
    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    /// <summary>
    /// Company, item and location (indices 0 to 2) must be Guid, and the date (index 3) must be
    /// DateTime. Company comes first here, unlike the transaction-based functions.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1 || operandIndex == 2)
      {
        if (type == typeof(Guid))
          return true;

        return false;
      }

      if (operandIndex == 3)
      {
        if (type == typeof(DateTime))
          return true;

        return false;
      }

      return true;
    }

    public int MaxOperandCount
    {
      get { return 4; }
    }

    public int MinOperandCount
    {
      get { return 4; }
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
      string CompanyID = ABConvert.ToString(operands[0]);
      Guid ItemID = ABConvert.ToGuid(operands[1]);
      // The third operand, described as LocationID, is read into BranchID and compared with
      // st.branch_id.
      Guid BranchID = ABConvert.ToGuid(operands[2]);      
      DateTime VoucherDate = ABConvert.ToDateTimeFromString(ABConvert.ToString(operands[3]), "");

      // Item and company must be non-empty, while an empty location is allowed.
      if (ItemID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;

      string result = string.Empty;
      string sql_branch = "";
      DataSet list = null;

      // A non-empty location adds a branch_id filter. Without it, every branch's stock for the
      // item is summed per warehouse.
      if (BranchID != Guid.Empty)
        sql_branch += " And st.branch_id = '" + BranchID + "'";

      // MDB mode uses iif and a #MM/dd/yyyy# invariant-culture literal, and the other mode uses
      // CASE WHEN and a quoted yyyy-MM-dd date. Each group counts ri_tag 0 as plus and any other
      // tag as minus, so 50 in and 15 out at one warehouse give 35. The LEFT OUTER JOIN keeps
      // stock rows even when no mst_warehouse row matches their warehouse_id.
      if (offlineparameters.isMDBDataModeforService())
         list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select st.warehouse_id, mst_warehouse.name as warehouse_name, " +
                                                                       " Sum(iif(st.ri_tag = 0, st.qty, -st.qty)) as balance " +
                                                                       " from et_stock st " +
                                                                       " LEFT OUTER JOIN mst_warehouse on mst_warehouse.id = st.warehouse_id " +
                                                                       " where st.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                       " and st.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                       " and st.item_id = '" + ItemID + "' " +
                                                                       sql_branch +
                                                                       " and st.vdate <= #" + VoucherDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                                                                       " group by st.warehouse_id,mst_warehouse.name "
                                                                       , DatabaseType.Online, out result);
      else
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select st.warehouse_id, mst_warehouse.name as warehouse_name, " +
                                                                      " Sum(case when st.ri_tag = 0 then st.qty else -st.qty end) as balance " +
                                                                      " from et_stock st " +
                                                                      " LEFT OUTER JOIN mst_warehouse on mst_warehouse.id = st.warehouse_id " +
                                                                      " where st.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and st.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and st.item_id = '" + ItemID + "' " +
                                                                      sql_branch +
                                                                      " and st.vdate <= '" + VoucherDate.ToString("yyyy-MM-dd") + "'" +
                                                                      " group by st.warehouse_id,mst_warehouse.name "
                                                                      , DatabaseType.Online, out result);

      // A data set that AbValidateData rejects yields empty text.
      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;

      string warehouse_details = string.Empty;
      // Groups come in whatever order the database returns, since the query has no ORDER BY. Each
      // group adds its name, a space, its balance and a comma-space, so two warehouses read like
      // Main 35, Store 8, with the separator left at the end.
      foreach (DataRow dr in list.Tables[0].Rows)
      {
        warehouse_details += ABConvert.ToString(dr["warehouse_name"]) + " " +
                             ABConvert.ToString(dr["balance"]) + ", ";
      }

      return warehouse_details;
    }
    /// <summary>
    /// Declares string whatever the operands are, since Evaluate returns the joined text.
    /// </summary>
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// Renders as its first operand's text when formatted for a provider.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }

  /// <summary>
  /// Uses the same operands, guards and sign rule as the warehouse function, but totals per
  /// location instead of per warehouse.
  /// </summary>
  public class AbLocationwiseItemBalanceFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbLocationwiseItemBalanceFunction m_Instance = new AbLocationwiseItemBalanceFunction();
    private const string FunctionName = "AbLocationwiseItemBalanceFunction";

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
      get { return "This function Retrive Location wise Balance of a Item. Field Sequence is CompanyID, ItemID, LocationID, Voucher Date"; }
    }

    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    /// <summary>
    /// Requires Guid at indices 0 to 2 and DateTime at index 3, and accepts any type beyond.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1 || operandIndex == 2)
      {
        if (type == typeof(Guid))
          return true;

        return false;
      }

      if (operandIndex == 3)
      {
        if (type == typeof(DateTime))
          return true;

        return false;
      }

      return true;
    }

    public int MaxOperandCount
    {
      get { return 4; }
    }

    public int MinOperandCount
    {
      get { return 4; }
    }

    public string Name
    {
      get { return FunctionName; }
    }
    public object Evaluate(params object[] operands)
    {
      // Exactly four operands are needed, in the order company, item, location, date.
      if (operands == null || operands.Length < MinOperandCount || operands.Length > MaxOperandCount)
        return string.Empty;

      string description = string.Empty;
      string CompanyID = ABConvert.ToString(operands[0]);
      Guid ItemID = ABConvert.ToGuid(operands[1]);
      Guid BranchID = ABConvert.ToGuid(operands[2]);
      DateTime VoucherDate = ABConvert.ToDateTimeFromString(ABConvert.ToString(operands[3]), "");

      // A missing item or company returns empty, while an empty location keeps all branches in
      // play.
      if (ItemID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;

      string result = string.Empty;
      string sql_branch = "";
      DataSet list = null;

      // With a location given, the branch_id filter together with grouping on branch_id leaves
      // only groups for that branch_id. Without it, there is a group for each branch holding stock
      // for the item.
      if (BranchID != Guid.Empty)
        sql_branch += " And st.branch_id = '" + BranchID + "'";

      // Splits dialects as the warehouse function does. The LEFT OUTER JOIN to mst_location
      // supplies branch_name, and stock rows whose branch has no matching location row are still
      // summed.
      if (offlineparameters.isMDBDataModeforService())
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select st.branch_id, mst_location.name as branch_name, " +
                                                                      " Sum(iif(st.ri_tag = 0, st.qty, -st.qty)) as balance " +
                                                                      " from et_stock st " +
                                                                      " LEFT OUTER JOIN mst_location on mst_location.id = st.branch_id " +
                                                                      " where st.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and st.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and st.item_id = '" + ItemID + "' " +
                                                                      sql_branch + 
                                                                      " and st.vdate <= #" + VoucherDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                                                                      " group by st.branch_id,mst_location.name "
                                                                      , DatabaseType.Online, out result);
      else
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select st.branch_id, mst_location.name as branch_name, " +
                                                                      " Sum(case when st.ri_tag = 0 then st.qty else -st.qty end) as balance " +
                                                                      " from et_stock st " +
                                                                      " LEFT OUTER JOIN mst_location on mst_location.id = st.branch_id " +
                                                                      " where st.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and st.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and st.item_id = '" + ItemID + "' " +
                                                                      sql_branch +
                                                                      " and st.vdate <= '" + VoucherDate.ToString("yyyy-MM-dd") + "'" +
                                                                      " group by st.branch_id,mst_location.name "
                                                                      , DatabaseType.Online, out result);

      // An invalid data set returns empty text.
      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;

      string location_details = string.Empty;
      foreach (DataRow dr in list.Tables[0].Rows)
      {
        // Each group adds branch_name, a space, its balance and a comma-space, so the text ends
        // with a trailing separator.
        location_details += ABConvert.ToString(dr["branch_name"]) + " " +
                            ABConvert.ToString(dr["balance"]) + ", ";
      }

      return location_details;
    }
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// Formats to the first operand alone, like the other functions here.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }
}
