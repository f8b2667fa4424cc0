/*
 * Fetches a bank account statement and turns the bank's JSON reply into a list of BankStatement
 * rows. GetBankStatement does the request; this code only reshapes its JsonDataTable. A reply
 * whose RESPONSE is not "SUCCESS" becomes an Error result carrying the bank's MESSAGE. Any
 * exception during mapping also becomes an Error result. On success, the same result object is
 * returned with its JSON replaced by the serialized rows.
 */
using Integration;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Integration
{
    #region PaymentGetStatement
    public static partial class BankIntegration
    {
        public static partial class ICICI
        {
            public static IntegrationRetObject Payment_GetStatement(BankIntegration.ICICI.PaymentGetStatement info)
            {
                IntegrationRetObject result = GetBankStatement(info);

                // A null result or a non-success code from the fetch is passed back unchanged, so
                // callers see the fetch's own error.
                if (result == null || result.ReturnCode != IntegrationReturnCode.Success)
                {
                    return result;
                }

                List<BankStatement> lstBankStatement = new List<BankStatement>();

                try
                {
                    dynamic xl_bank_statement = IntegrationConvert.JsonToDynamicObject(result.JsonDataTable);
                    
                    if (xl_bank_statement == null)
                    {
                        // An unparsable or empty body returns the result untouched, so
                        // JsonDataTable still holds the bank's raw JSON rather than a
                        // BankStatement list.
                        return result;
                    }

                    // Any RESPONSE other than "SUCCESS" yields an Error with the bank's MESSAGE
                    // text, dropping the fetched data.
                    if (xl_bank_statement.RESPONSE != "SUCCESS")
                    {
                        return new IntegrationRetObject(IntegrationReturnCode.Error, IntegrationConvert.ToString(xl_bank_statement.MESSAGE));
                    }

                    dynamic record = xl_bank_statement.Record;

                    // With no records, the raw reply is returned as is, not an empty list.
                    if (record == null || record.Count == 0)
                    {
                        return result;
                    }

                    #region deseriwe
                    // Record may be a single object or an array, and the code tells them apart by
                    // whether its text form contains "[". No "[" means one transaction mapped
                    // directly.
                    if (IntegrationConvert.ToString(xl_bank_statement.Record).Contains("[") == false)
                    {
                        BankStatement model = new BankStatement();

                        model.amount = IntegrationConvert.ToDouble(record.AMOUNT);
                        model.cheque_no = IntegrationConvert.ToString(record.CHEQUENO);

                        // A TYPE of "CR" gives debit_credit 1. "DR" or any other value gives 0.
                        model.debit_credit = IntegrationConvert.ToString(record.TYPE) == "CR" ? 1 : 0;
                        model.remark = IntegrationConvert.ToString(record.REMARKS);
                        // The id is a new GUID on every call, so the same transaction fetched
                        // twice gets different ids; trans_id is the bank's own key.
                        model.id = Guid.NewGuid().ToString();
                        model.trans_id = IntegrationConvert.ToString(record.TRANSACTIONID);
                        model.txn_date = IntegrationConvert.ToString(record.TXNDATE);
                        model.type = IntegrationConvert.ToString(record.TYPE);
                        model.value_date = IntegrationConvert.ToString(record.VALUEDATE);

                        lstBankStatement.Add(model);
                    }
                    else
                    {
                        foreach (var dr in record)
                        {
                            BankStatement model = new BankStatement();

                            model.amount = IntegrationConvert.ToDouble(dr.AMOUNT);
                            model.cheque_no = IntegrationConvert.ToString(dr.CHEQUENO);
                            model.debit_credit = IntegrationConvert.ToString(dr.TYPE) == "CR" ? 1 : 0;
                            model.remark = IntegrationConvert.ToString(dr.REMARKS);
                            model.id = Guid.NewGuid().ToString();
                            model.trans_id = IntegrationConvert.ToString(dr.TRANSACTIONID);
                            model.txn_date = IntegrationConvert.ToString(dr.TXNDATE);
                            model.type = IntegrationConvert.ToString(dr.TYPE);
                            model.value_date = IntegrationConvert.ToString(dr.VALUEDATE);

                            lstBankStatement.Add(model);
                        }
                    }
                    #endregion
                }
                catch (Exception ex)
                {
                    // The rows mapped so far are discarded and only the exception message is
                    // returned.
                    return new IntegrationRetObject(IntegrationReturnCode.Error, ex.Message);
                }

                // ReturnCode stays Success. Only the payload changes from the bank's JSON to the
                // mapped list.
                result.JsonDataTable = IntegrationConvert.ClassToJson(lstBankStatement);
                return result;

            }

        }
    }
    #endregion
}
