/*
 * Adds a criteria-language function that lists a party's most recent approved transactions of one
 * voucher type, up to a voucher date, as printable text. Register puts the shared instance into
 * the DevExpress custom-function table so expressions can call it by Name. Evaluate converts the
 * six operands and returns empty when an identifier is missing. It then picks an SQL dialect by
 * data mode, queries through FABDataService and turns each returned row into one line.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using ABGeneral;
using System.Data;

namespace ABServer
{
  public class AbGetLastNPartyTransactionFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbGetLastNPartyTransactionFunction m_Instance = new AbGetLastNPartyTransactionFunction();
    private const string FunctionName = "AbGetLastNPartyTransactionFunction";

    /// <summary>
    /// Must run before any expression that names this function is evaluated, since the lookup goes
    /// through CriteriaOperator's registry.
    /// </summary>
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
      get { return "This function Retrive Last N Transaction of a Party. Field Sequence is PartyID, CompanyID, Voucher Date, VType, VoucherID, Count"; }
    }

    /// <summary>
    /// Accepts one to six operands, which is looser than Evaluate: Evaluate returns an empty string
    /// unless exactly six arrive.
    /// </summary>
    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    /// <summary>
    /// Party, company and voucher (indices 0, 1 and 4) must be Guid, the date (index 2) must be
    /// DateTime, and the type and count (indices 3 and 5) must be Int32. Any index beyond these
    /// passes.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1 || operandIndex == 4)
      {
        if (type == typeof(Guid))
          return true;

        return false;
      }

      if (operandIndex == 2)
      {
        if (type == typeof(DateTime))
          return true;

        return false;
      }

      if (operandIndex == 3 || operandIndex == 5)
      {
        if (type == typeof(Int32))
          return true;

        return false;
      }

      return true;
    }

    public int MaxOperandCount
    {
      get { return 6; }
    }

    public int MinOperandCount
    {
      get { return 6; }
    }

    public string Name
    {
      get { return FunctionName; }
    }
    public object Evaluate(params object[] operands)
    {
      if (operands == null || operands.Length < MinOperandCount || operands.Length > MaxOperandCount)
        return string.Empty;

      string transaction_detail = string.Empty;
      Guid PartyID = ABConvert.ToGuid(operands[0]);
      string CompanyID = ABConvert.ToString(operands[1]);
      // The date is turned into text and parsed back through ABConvert with an empty format string
      // before it is reformatted for the query.
      DateTime VoucherDate = ABConvert.ToDateTimeFromString(ABConvert.ToString(operands[2]), "");
      int VType = ABConvert.ToInt32(operands[3]);
      string VoucherID = ABConvert.ToString(operands[4]);
      int Count = ABConvert.ToInt32(operands[5]);
      // An empty party, or a company that does not convert to a non-empty Guid, yields an empty
      // string without touching the database.
      if (PartyID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;
      // A voucher type of zero is treated as missing and also returns empty.
      if (VType == 0)
        return string.Empty;
      // Count is clamped, so 0, a negative value or anything above 25 becomes 25. For example, 40
      // gives 25 rows and 10 stays 10.
      if (Count > 25 || Count <= 0)
        Count = 25;

      string result;
      DataSet list = null;
      // MDB mode uses TOP N and a #MM/dd/yyyy# literal in the invariant culture, while the other
      // mode uses a quoted yyyy-MM-dd date and LIMIT N. Both filter on company, Approved (an
      // enum's GetHashCode is its underlying value), party and type, and both exclude the current
      // voucher's vid. Sorting newest first by date, then by voucher number, makes the cap keep
      // the latest rows.
      if (offlineparameters.isMDBDataModeforService())
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select top " + Count + " tm.vno, tm.vdate, tm.amount, tm.remark " +
                                                                      " from et_transaction_master tm " +
                                                                      " where tm.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and tm.party_id is not NULL" +
                                                                      " and tm.party_id = '" + PartyID + "' " +
                                                                      " and tm.vdate <= #" + VoucherDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                                                                      " and tm.vid <> '" + ABConvert.ToGuid(VoucherID) + "'" +
                                                                      " and tm.vtype = " + VType + 
                                                                      " order by tm.vdate desc, tm.vno desc"
                                                                      , DatabaseType.Online, out result);
      else
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select tm.vno, tm.vdate, tm.amount, tm.remark " +
                                                                      " from et_transaction_master tm " +
                                                                      " where tm.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and tm.party_id is not NULL" +
                                                                      " and tm.party_id = '" + PartyID + "' " +
                                                                      " and tm.vdate <= '" + VoucherDate.ToString("yyyy-MM-dd") + "'" +
                                                                      " and tm.vid <> '" + ABConvert.ToGuid(VoucherID) + "'" +
                                                                      " and tm.vtype = " + VType +
                                                                      " order by tm.vdate desc, tm.vno desc " +
                                                                      " limit " + Count
                                                                      , DatabaseType.Online, out result);

      // A data set that AbValidateData rejects returns empty rather than a partial list.
      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;
      string Description = string.Empty;
      foreach (DataRow dr in list.Tables[0].Rows)
      {
        // Each row becomes vno, three spaces, vdate as dd/MM/yyyy, three spaces and amount,
        // followed by a newline. Rows keep the query's newest-first order.
        Description += ABConvert.ToString(dr["vno"]) + "   " +
                       ABConvert.ToDateTime(dr["vdate"]).ToString("dd/MM/yyyy") + "   " +
                       ABConvert.ToString(dr["amount"]) +
                       Environment.NewLine;
      }
      return Description;
    }
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// When the criteria is rendered for a provider, the call is written as its first operand's
    /// text alone. A null operand array renders as empty.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }
}
