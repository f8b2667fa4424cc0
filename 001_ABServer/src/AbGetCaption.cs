/*
 * Provides a custom criteria function that takes a company id, a caption type and a sequence
 * number, looks up a configurable caption in the company's setup tables, and returns it as a
 * string. Register and UnRegister add this class's single static instance to, or remove it from,
 * DevExpress CriteriaOperator's custom function list. Register must run before any expression that
 * calls AbGetCaption is evaluated. Evaluate checks the operands and resolves the company's API
 * data. It then builds one SELECT for the requested caption type, runs it through
 * FABDataService.GetMisc and reads the caption column of the first row. Bad input, an unmatched
 * type or an empty result gives an empty string instead of an exception.
 */
namespace ABServer
{
    using ABGeneral;
    using DevExpress.Data.Filtering;
    using System;
    using System.Data;
    using System.Drawing.Printing;

    public class AbGetCaption : ICustomFunctionOperatorBrowsable, ICustomFunctionOperator, ICustomFunctionOperatorFormattable
    {
        /// <summary>
        /// Expressions call the function by this name, which Name returns. Renaming it stops
        /// existing expressions that use the old name from resolving to this class.
        /// </summary>
        private const string FunctionName = "AbGetCaption";
        /// <summary>
        /// Register and UnRegister both pass this one shared object, so every registration uses the
        /// same instance.
        /// </summary>
        private static readonly AbGetCaption m_Instance = new AbGetCaption();
        public AbGetCaption()
        {

        }

        /// <summary>
        /// Adds the shared instance to CriteriaOperator's global list of custom functions. Call it
        /// before parsing or evaluating expressions that use AbGetCaption.
        /// </summary>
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
                // The editor shows this text. The operand order it gives matches the order
                // Evaluate reads: company id, then type, then sequence.
                return "This function Retrive Dynamic Caption From Setup: Input (company_id, type, sequence)";
            }
        }
        /// <summary>
        /// Returns the caption text. It returns an empty string in these cases: fewer than three
        /// operands, a company id that converts to Guid.Empty, no API data, an unmatched caption
        /// type, a serial caption with a sequence outside 1 to 3, or a result that AbValidateData
        /// rejects.
        /// </summary>
        public object Evaluate(params object[] operands)
        {
            // This check comes before operands[2] is read, so a null or short array returns early
            // instead of throwing.
            if (operands == null || operands.Length < 3)
            {
                return string.Empty;
            }

            string functionResultMessage = string.Empty;

            string company_id = ABGeneral.ABConvert.ToString(operands[0]);
            // The second operand is converted to int and then cast to ABCaptionType. A number that
            // matches no branch below reaches the final else and returns empty.
            ABCaptionType type = (ABCaptionType)(ABGeneral.ABConvert.ToInt32(operands[1]));
            // Only the custom field, billing, serial and salary branches use sequence. The label
            // branches ignore it.
            int sequence = ABGeneral.ABConvert.ToInt32(operands[2]);

            // A company id that converts to Guid.Empty stops here, before any data service call.
            if (ABGeneral.ABConvert.ToGuid(company_id) == Guid.Empty)
            {
                return string.Empty;
            }
            // The APIData resolved from the company id is the connection context that GetMisc
            // later receives. If it is null, the method returns empty without querying.
            APIExtendedData APIData = FABDataService.GetAPIData(company_id);
            if (APIData == null)
            {
                return string.Empty;
            }

            string sql_command = "";
            string sqlstring= "";

            // Each branch must produce exactly one output column named or aliased caption, because
            // the last line reads Rows[0]["caption"]. Each branch puts the company id between
            // SINGLE_QUOTES to form a string literal.
            if (type == ABCaptionType.Location)
            {
                // Location, SalesCustomer and VendorPurchase each read a single label column from
                // the company's setup row, so sequence plays no part in these three.
                sqlstring = "select location_label as caption from con_setup_general where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES;
            }
            else if (type == ABCaptionType.SalesCustomer)
            {
                sqlstring = "select customer_label as caption from con_setup_sales where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES;
            }
            
            else if (type == ABCaptionType.CustomField)
            {
                // All custom field types query con_setup_custom_fields and differ only in the
                // ABCustomFieldsType number they filter on. For example, CustomFieldPC with
                // sequence 2 filters on type = (int)ABCustomFieldsType.PC and sequence = 2.
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES + 
                            " and type = " + (int)ABCustomFieldsType.Master + 
                            " and sequence = "+sequence;
            }
            else if (type == ABCaptionType.CustomFieldPC)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.PC +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldHRMasterWages)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.HRMasterWages +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.BillingDetail)
            {
                // Billing captions come from con_setup_billing. The voucher type chooses sales or
                // purchase, and is_item_wise = 1 selects the item-wise (detail) caption at the
                // given sequence.
                sqlstring = "select caption from con_setup_billing where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES + " and type = " + ((int)ABBillingSetupType.SalesVoucher) +
                            " and is_item_wise = 1" + 
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.BillingMaster)
            {
                // Same table and voucher type as BillingDetail, but is_item_wise = 0 selects the
                // voucher-level (master) caption.
                sqlstring = "select caption from con_setup_billing where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES + " and type = " + ((int)ABBillingSetupType.SalesVoucher) +
                            " and is_item_wise = 0" +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.VendorPurchase)
            {
                // Reads vendor_label from the purchase setup and ignores sequence.
                sqlstring = "select vendor_label as caption from con_setup_purchase where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES;
            }
            else if (type == ABCaptionType.CustomFieldPE)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.PE +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldHRMasterLeave)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.HRMasterLeave +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.BillingDetailPurchase)
            {
                // The purchase-voucher counterpart of BillingDetail: it selects the item-wise row
                // at this sequence.
                sqlstring = "select caption from con_setup_billing where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES + 
                            " and type = " + (int)ABBillingSetupType.PurchaseVoucher +
                            " and is_item_wise = 1" +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.BillingMasterPurchase)
            {
                // The purchase-voucher counterpart of BillingMaster: it selects the non-item-wise
                // row at this sequence.
                sqlstring = "select caption from con_setup_billing where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABBillingSetupType.PurchaseVoucher +
                            " and is_item_wise = 0" +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldCASH)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.CASH +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldSR)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.SR +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldIssuClaim)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.IssuClaim +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldRedemption)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.CustRedemption +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldIncident)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.Incident +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldItem)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.Item +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldSrvIssue)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.SrvIssue +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldJobCrd)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.JobCard +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.CustomFieldCourier)
            {
                sqlstring = "select caption from con_setup_custom_fields where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and type = " + (int)ABCustomFieldsType.Courier +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.ItemSerialCaption)
            {
                // Serial captions are stored as three columns of one row, not as separate rows, so
                // sequence chooses the column. For example, sequence 2 reads serial_2_caption.
                if (sequence == 1)
                {
                    sqlstring = "select serial_1_caption as caption from con_setup_inventory where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES;
                }
                else if (sequence == 2)
                {
                    sqlstring = "select serial_2_caption as caption from con_setup_inventory where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES;
                }
                else if (sequence == 3)
                {
                    sqlstring = "select serial_3_caption as caption from con_setup_inventory where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES;
                }
                else
                {
                    // Any sequence other than 1, 2 or 3 returns empty without running a query.
                    return string.Empty;
                }
            }
            else if (type == ABCaptionType.SalaryDescription)
            {
                // SalaryDescription and SalaryAlias read the same con_setup_hr_salary row for the
                // sequence. The first returns its description column and the second its alias
                // column.
                sqlstring = "select description as caption from con_setup_hr_salary where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and sequence = " + sequence;
            }
            else if (type == ABCaptionType.SalaryAlias)
            {
                sqlstring = "select alias as caption from con_setup_hr_salary where company_id = " + ABCharConstantData.SINGLE_QUOTES + company_id + ABCharConstantData.SINGLE_QUOTES +
                            " and sequence = " + sequence;
            }
            else
            {
                // Caption types with no branch return before any query is built or run.
                return string.Empty;
            }

            // Runs the chosen query against DatabaseType.Online with the APIData resolved above.
            // The command text comes back through the out parameter.
            DataSet ds = FABDataService.GetMisc(APIData, sqlstring, DatabaseType.Online, out sql_command, true);
            // Whatever AbValidateData.IsNotValidDataSet rejects returns empty. The next line
            // assumes at least one table with at least one row.
            if (AbValidateData.IsNotValidDataSet(ds))
            {
                return String.Empty;
            }
            // Only the first row is read. If several setup rows match, the rest are ignored.
            return ABConvert.ToString(ds.Tables[0].Rows[0]["caption"]);
        }
        /// <summary>
        /// Exactly three operands are accepted, which matches MinOperandCount and MaxOperandCount.
        /// </summary>
        public bool IsValidOperandCount(int count)
        {
            if (count == 3)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Operand positions are counted from 0: company Guid, caption type, then sequence int.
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
                // This checks for the ABCaptionType type itself. An operand whose static type is
                // int fails this check, even though Evaluate would convert it through int.
                if (type == typeof(ABCaptionType))
                {
                    return true;
                }
                return false;
            }
            if (operandIndex == 2)
            {
                if (type == typeof(int))
                {
                    return true;
                }
                return false;
            }
            // Indexes above 2 are not checked here. IsValidOperandCount already limits calls to
            // three operands.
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
                return 3;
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
        /// <summary>
        /// The result type is string no matter what operand types are passed, which matches every
        /// return path in Evaluate.
        /// </summary>
        public Type ResultType(params Type[] operands)
        {
            return typeof(string);
        }

        

        /// <summary>
        /// Formatting returns the first operand's text unchanged and drops the type and sequence
        /// arguments. A null array yields an empty string.
        /// </summary>
        public string Format(Type providerType, params string[] operands)
        {
            if (operands == null)
            {
                return string.Empty;
            }
            return operands[0];
        }
    }
}
