/*
 * Provides two criteria-language functions that return a balance as text. The balance is the
 * signed sum of approved et_transaction_master amounts up to a voucher date, leaving out one
 * voucher. AbPartyDebitBalanceFunction matches on party_id and AbPOSCustomerDebitBalanceFunction
 * on pos_party_id; otherwise their operands, guards and queries are the same. Each keeps one
 * static instance that Register and UnRegister add to and remove from the DevExpress
 * custom-function table. Evaluate converts four operands, chooses an SQL dialect by data mode and
 * returns the single balance cell.
 */
using System;
using System.Linq;
using DevExpress.Data.Filtering;
using ABGeneral;
using System.Data;

namespace ABServer
{
  public class AbPartyDebitBalanceFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbPartyDebitBalanceFunction m_Instance = new AbPartyDebitBalanceFunction();
    private const string FunctionName = "AbPartyDebitBalanceFunction";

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
      get { return "This function Retrive Debit Balance of a Party. Field Sequence is PartyID, CompanyID, Voucher Date, VoucherID"; }
    }

    /// <summary>
    /// Allows one to four operands, but Evaluate returns empty unless exactly four are passed.
    /// </summary>
    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    /// <summary>
    /// Party, company and voucher (indices 0, 1 and 3) must be Guid, and the voucher date (index 2)
    /// must be DateTime. Any other index is accepted.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1 || operandIndex == 3)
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
    /// <summary>
    /// The fields are read in the order party, company, date, voucher, matching the Description
    /// text.
    /// </summary>
    public object Evaluate(params object[] operands)
    {
      if (operands == null || operands.Length < MinOperandCount || operands.Length > MaxOperandCount)
        return string.Empty;

      string description = string.Empty;
      Guid PartyID = ABConvert.ToGuid(operands[0]);
      string CompanyID = ABConvert.ToString(operands[1]);
      // The date travels through ABConvert as text and back, and neither query format below writes
      // its time part.
      DateTime VoucherDate = ABConvert.ToDateTimeFromString(ABConvert.ToString(operands[2]), "");
      string VoucherID = ABConvert.ToString(operands[3]);

      // Only the party and company are required, so an empty or unconvertible voucher id still
      // runs the query.
      if (PartyID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;

      string result;
      DataSet list = null;
      // MDB mode writes the sign flip with iif and a #MM/dd/yyyy# literal in the invariant
      // culture, while the other mode uses CASE WHEN and a quoted yyyy-MM-dd date. Rows with
      // debit_credit 0 add their amount and all others subtract it, so amounts 100 (flag 0) and 40
      // (flag 1) give 60. The row whose vid equals the given voucher is left out of the sum.
      if (offlineparameters.isMDBDataModeforService())
         list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select Sum(iif(tm.debit_credit = 0, tm.amount, -tm.amount)) as balance " +
                                                                       " from et_transaction_master tm " +
                                                                       " where tm.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                       " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                       " and tm.party_id is not NULL" +
                                                                       " and tm.party_id = '" + PartyID + "' " +
                                                                       " and tm.vdate <= #" + VoucherDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                                                                       " and tm.vid <> '" + ABConvert.ToGuid(VoucherID) + "'"
                                                                       , DatabaseType.Online, out result);
      else
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select Sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) as balance " +
                                                                      " from et_transaction_master tm " +
                                                                      " where tm.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and tm.party_id is not NULL" +
                                                                      " and tm.party_id = '" + PartyID + "' " +
                                                                      " and tm.vdate <= '" + VoucherDate.ToString("yyyy-MM-dd") + "'" +
                                                                      " and tm.vid <> '" + ABConvert.ToGuid(VoucherID) + "'"
                                                                      , DatabaseType.Online, out result);

      // With no GROUP BY, the query yields one row, so Rows[0] holds the whole balance. When
      // nothing matches, SQL SUM gives NULL, and the returned text is whatever ABConvert.ToString
      // makes of that value.
      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;

      return ABConvert.ToString(list.Tables[0].Rows[0]["balance"]);
    }
    /// <summary>
    /// Declares string whatever the operand types are, which matches Evaluate returning the balance
    /// as text.
    /// </summary>
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// When the criteria is formatted for a provider, the call becomes its first operand's text; a
    /// null operand array becomes empty.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }

  /// <summary>
  /// Mirrors AbPartyDebitBalanceFunction but filters on pos_party_id instead of party_id.
  /// </summary>
  public class AbPOSCustomerDebitBalanceFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
  {
    // Singleton
    private static readonly AbPOSCustomerDebitBalanceFunction m_Instance = new AbPOSCustomerDebitBalanceFunction();
    private const string FunctionName = "AbPOSCustomerDebitBalanceFunction";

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
      get { return "This function Retrive Debit Balance of a POS Customer. Field Sequence is POS PartyID, CompanyID, Voucher Date, VoucherID"; }
    }

    public bool IsValidOperandCount(int count)
    {
      if (count >= 1 && count <= MaxOperandCount)
        return true;

      return false;
    }

    /// <summary>
    /// Uses the same type contract as the party version: Guid at indices 0, 1 and 3, and DateTime
    /// at index 2.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type)
    {
      if (operandIndex == 0 || operandIndex == 1 || operandIndex == 3)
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
      // Requires exactly four operands, otherwise it returns empty.
      if (operands == null || operands.Length < MinOperandCount || operands.Length > MaxOperandCount)
        return string.Empty;

      string description = string.Empty;
      Guid PartyID = ABConvert.ToGuid(operands[0]);
      string CompanyID = ABConvert.ToString(operands[1]);
      DateTime VoucherDate = ABConvert.ToDateTimeFromString(ABConvert.ToString(operands[2]), "");
      string VoucherID = ABConvert.ToString(operands[3]);

      // An empty POS party or company returns empty before any query runs.
      if (PartyID == Guid.Empty || ABConvert.ToGuid(CompanyID) == Guid.Empty)
        return string.Empty;

      string result;
      DataSet list = null;
      // Uses the same dialect split and sign rule as the party version, with pos_party_id
      // replacing party_id in both the not-null test and the match.
      if (offlineparameters.isMDBDataModeforService())
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select Sum(iif(tm.debit_credit = 0, tm.amount, -tm.amount)) as balance " +
                                                                      " from et_transaction_master tm " +
                                                                      " where tm.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and tm.pos_party_id is not NULL" +
                                                                      " and tm.pos_party_id = '" + PartyID + "' " +
                                                                      " and tm.vdate <= #" + VoucherDate.ToString("MM/dd/yyyy", System.Globalization.CultureInfo.InvariantCulture) + "# " +
                                                                      " and tm.vid <> '" + ABConvert.ToGuid(VoucherID) + "'"
                                                                      , DatabaseType.Online, out result);
      else
        list = FABDataService.GetMiscInPrintCustomFunction(CompanyID, "select Sum(case when tm.debit_credit = 0 then tm.amount else -tm.amount end) as balance " +
                                                                      " from et_transaction_master tm " +
                                                                      " where tm.company_id = '" + ABConvert.ToGuid(CompanyID) + "' " +
                                                                      " and tm.approval_status = " + AbApprovalStatus.Approved.GetHashCode() +
                                                                      " and tm.pos_party_id is not NULL" +
                                                                      " and tm.pos_party_id = '" + PartyID + "' " +
                                                                      " and tm.vdate <= '" + VoucherDate.ToString("yyyy-MM-dd") + "'" +
                                                                      " and tm.vid <> '" + ABConvert.ToGuid(VoucherID) + "'"
                                                                      , DatabaseType.Online, out result);

      // The aggregate returns one row, so its balance cell is the result.
      if (AbValidateData.IsNotValidDataSet(list))
        return string.Empty;

      return ABConvert.ToString(list.Tables[0].Rows[0]["balance"]);
    }
    public Type ResultType(params Type[] operands)
    {
      return typeof(string);
    }
    /// <summary>
    /// Renders as its first operand when the criteria is formatted for a provider.
    /// </summary>
    public string Format(Type providerType, params string[] operands)
    {
      if (operands == null)
        return string.Empty;
      return operands[0];
    }
  }
}
