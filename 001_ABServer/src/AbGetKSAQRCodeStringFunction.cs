/*
 * Builds a Base64 string of tagged fields for an invoice: seller name, VAT number, timestamp, bill
 * amount and tax total. Evaluate reads these from tr_invoice joined to ent_company and encodes
 * each one as UTF-8. getBytes wraps each value in a tag-length-value record, the records are
 * joined in tag order 1 to 5, and the whole stream is Base64-encoded. Registration and the operand
 * checks work the same way as the other criteria functions: the static instance must be registered
 * before an expression can call it by name, and any failed check yields an empty string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data.Filtering;
using System.Data;
using ABGeneral;

namespace ABServer
{
    public class AbGetKSAQRCodeStringFunction : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        private const string FunctionName = "AbGetKSAQRCodeStringFunction";

        private static readonly AbGetKSAQRCodeStringFunction m_Instance = new AbGetKSAQRCodeStringFunction(); //static instance for unregistration

        public AbGetKSAQRCodeStringFunction()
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
                return "This function Retrive KSA QR Code. Field Sequence is InvoiceID, CompanyID";
            }
        }

        /// <summary>
        /// Accepts one or two operands while parsing; Evaluate itself needs exactly two.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if (count >= 1 && count <= this.MaxOperandCount)
                return true;
            else
                return false;
        }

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
            // Anything but exactly two operands, including null, returns an empty string.
            if (operands == null || operands.Length < this.MinOperandCount || operands.Length > this.MaxOperandCount) return string.Empty;

            Guid p_invoice_id= ABConvert.ToGuid(operands[0]);
            string p_company_id = ABConvert.ToString(operands[1]);

            // Both ids must convert to non-empty Guids, even though the company id is passed on as
            // text.
            if (p_invoice_id == Guid.Empty || ABConvert.ToGuid(p_company_id) == Guid.Empty) return string.Empty;

            string p_error_code = "";

            // The where clause filters on the invoice id alone. The company id is passed to
            // GetMiscInPrintCustomFunction, and the company row comes through the join on
            // inv.company_id.
            DataSet p_output = FABDataService.GetMiscInPrintCustomFunction(p_company_id,
                "select inv.bill_amount, inv.tax_amount_total, inv.vdate, ent_company.vat_gst_no, ent_company.company_name " +
                " from tr_invoice inv " +
                " left outer join ent_company on ent_company.id = inv.company_id " +
                " where inv.id = '" + p_invoice_id + "'", DatabaseType.Online, out p_error_code);

            if (AbValidateData.IsNotValidDataSet(p_output)) return string.Empty;


            // Only the first returned row is read; any further rows are ignored.
            DataRow dr = p_output.Tables[0].Rows[0];
            DateTime p_date_time = ABConvert.ToDateTime(dr["vdate"]);

            byte[] p_bytes_sell = System.Text.Encoding.UTF8.GetBytes(ABConvert.ToString(dr["company_name"]));
            byte[] p_bytes_tax_id = System.Text.Encoding.UTF8.GetBytes(ABConvert.ToString(dr["vat_gst_no"]));
            // The format string adds literal T and Z around the stored time and does no UTC
            // conversion, so a vdate with time 14:05:09 is written as T14:05:09Z.
            byte[] p_bytes_now = System.Text.Encoding.UTF8.GetBytes(p_date_time.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'"));
            // Amounts are turned into text by ABConvert.ToString, so the digits and decimal
            // separator are whatever that conversion produces.
            byte[] p_bytes_amount = System.Text.Encoding.UTF8.GetBytes(ABConvert.ToString(dr["bill_amount"]));
            byte[] p_bytes_tax_amount = System.Text.Encoding.UTF8.GetBytes(ABConvert.ToString(dr["tax_amount_total"]));

            // One record per field, with tag numbers 1 to 5 written in ascending order, so a
            // reader can find each field by its tag.
            List<byte> p_byte_result = new List<byte>();
            p_byte_result.AddRange(getBytes(1, p_bytes_sell));
            p_byte_result.AddRange(getBytes(2, p_bytes_tax_id));
            p_byte_result.AddRange(getBytes(3, p_bytes_now));
            p_byte_result.AddRange(getBytes(4, p_bytes_amount));
            p_byte_result.AddRange(getBytes(5, p_bytes_tax_amount));

            // Base64 turns the binary record stream into text, which matches the string that
            // ResultType declares.
            return Convert.ToBase64String(p_byte_result.ToArray());
        }

        /// <summary>
        /// Wraps a value as one tag byte, one length byte and then the raw bytes. For id 2 and a
        /// 3-byte value, the result is 5 bytes: 02, 03, then the three value bytes. The length is
        /// cast to byte, so only its low 8 bits are kept: a 300-byte value stores 44 as its length,
        /// but all 300 bytes are still copied.
        /// </summary>
        private byte[] getBytes(int id, byte[] value)
        {
            byte[] p_result = new byte[2 + value.Length];
            p_result[0] = (byte)id;
            p_result[1] = (byte)value.Length;
            value.CopyTo(p_result, 2);
            return p_result;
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
        /// The formatted form is just the first operand's text; null operands give an empty string.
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
