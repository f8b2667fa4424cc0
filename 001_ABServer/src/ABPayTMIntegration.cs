/*
 * Connects a payment gateway's link and QR-code features to the server and keeps a record of each
 * one in log_payment_link, keyed by bill id and a link-type code. Generating a link or QR code
 * loads and checks the company's gateway setup through GetSetup, calls the integration layer, then
 * saves a log row. A callback looks up the invoice by its order id. For a proforma invoice it
 * marks the log row paid; for any other invoice it posts a party payment voucher. Verification
 * either returns a transaction id that is already stored or asks the gateway and writes the answer
 * back. Statistics aggregate the same table per link type, and each quoted string value spliced
 * into SQL text goes through SqlValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using ABGeneral;

namespace ABServer
{
    /// <summary>
    /// Stateless helpers: every method works only from its arguments, the database and the gateway
    /// setup it reads on each call.
    /// </summary>
    internal static class ABPayTMIntegration
    {
        /// <summary>
        /// Will call PayTM service to Generate PayTM Link
        /// </summary>
        internal static ABServiceRetObject GeneratePayTMLink(APIExtendedData apiData, Integration.PayTMIntegration.LinkGenerationInput info)
        {
            // GetSetup reports failure through this string rather than through a null setup, so
            // the test below checks the string.
            string strError = "";
            Integration.PayTMIntegration.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, strError);

            // The integration layer returns a wrapper whose Message holds the gateway's raw JSON
            // reply.
            Integration.IntegrationRetObject retForLinkGen = Integration.PayTMIntegration.GenerateLink(setup, info);
            // A null wrapper and a non-OK code both go to ReturnFromIntegration, which turns them
            // into a service result.
            if ((retForLinkGen == null) || (retForLinkGen.ReturnCode != Integration.IntegrationReturnCode.OK))
            {
                return FABDataService.ReturnFromIntegration(retForLinkGen);
            }

            // Only linkId and longUrl are taken from the parsed reply. The caller still receives
            // the wrapper's JsonDataTable at the end.
            Integration.PayTMIntegration.create_link_response resp = Integration.IntegrationConvert.JsonToClass(typeof(Integration.PayTMIntegration.create_link_response), retForLinkGen.Message) as Integration.PayTMIntegration.create_link_response;

            #region Save in log_payment_link

            // The parameters are positional, so their order must match the statement behind
            // SaveLogPaymentLink. The bill id fills both the vid slot and a later string slot, and
            // the long URL is passed with a size of 250.
            List<SetDataInfo> listForSaveInDbase = new List<SetDataInfo>();
            listForSaveInDbase.Add(
                new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLogPaymentLink, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, info.vtype),
                        new QueryParamML(ParamTypeML.Int, AbPaymentLink.PayTM_Link.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, info.bill_id),
                        new QueryParamML(ParamTypeML.String, ""),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(info.amount)),
                        new QueryParamML(ParamTypeML.Guid, info.customer_id),
                        new QueryParamML(ParamTypeML.String, resp.linkId),
                        new QueryParamML(ParamTypeML.String, info.bill_id),
                        new QueryParamML(ParamTypeML.String,resp.longUrl, 250)
                    }));
            // A null result is replaced by a generic failure, so the caller never gets null back
            // from this method.
            ABServiceRetObject retSave = DataAccess.SetData(apiData, listForSaveInDbase);
            if ((retSave == null) || (retSave.ReturnCode != APIReturnCode.OK)) return retSave ?? new ABServiceRetObject(APIReturnCode.ExecuteFailed, "Error");
            #endregion

            // The link is reported as created only after its log row has been written.
            return new ABServiceRetObject(APIReturnCode.OK, "") { JsonDataTable = retForLinkGen.JsonDataTable };
        }

        /// <summary>
        /// Called when PayTM send Callback for generated Link
        /// </summary>
        internal static ABServiceRetObject PayTMLinkGenerationCallback(APIExtendedData apiData, Integration.PayTMIntegration.create_link_callback_response info)
        {
            string strError = "";
            // The gateway's ORDERID is used as the invoice id, which means links must have been
            // created with the invoice id as bill_id. The left join keeps the invoice row even
            // when the party is missing, in which case billing_email is null.
            DataSet DS = FABDataService.GetMisc(apiData, "select i.id, i.vno, i.vtype, i.vdate, i.enterprise_id, i.branch_id, i.party_id, mst_party.billing_email " +
                                                            " from tr_invoice i " +
                                                            " left outer join mst_party on mst_party.id = i.party_id " +
                                                            " where i.company_id = '" + SqlValue(apiData.company_id) + "' " +
                                                            " and i.id = '" + SqlValue(info.ORDERID) + "'", DatabaseType.Online, out strError);
            // No matching invoice within this company means the callback cannot be tied to a bill,
            // so nothing is written.
            if (AbValidateData.IsNotValidDataSet(DS)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, "Invalid Order ID in response");

            // Only the first row is used; the id filter makes more than one unlikely.
            DataRow dr = DS.Tables[0].Rows[0];
            // apiData is overwritten with the invoice's enterprise, so every later call that is
            // given apiData sees that enterprise.
            apiData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);
            // This failure value is only replaced in the voucher branch; the proforma branch
            // returns OK without reading it.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ExecuteFailed, "Error");


            // A proforma invoice gets no accounting entry. Its PayTM link row is simply flagged
            // paid and given the transaction id, matched by vid equal to the order id.
            if (ABConvert.ToInt32(dr["vtype"]) == AbMenuMaster.Proforma_Invoice.GetHashCode())
            {
                List<SetDataInfo> listForSaveInDbase = new List<SetDataInfo>();
                listForSaveInDbase.Add(
                    new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.ReplaceInQuery,"update log_payment_link set payment_received = 1, payment_received_id = '" + SqlValue(info.TXNID) + "' where vid = '" + SqlValue(info.ORDERID) + "' and payment_link_type = " + AbPaymentLink.PayTM_Link.GetHashCode())
                        }));
                DataAccess.SetData(apiData, listForSaveInDbase);
            }
            else
            {
                #region Get Setup
                string strError1 = "";
                // The setup is needed here only for bank_id, which becomes the voucher's cash or
                // bank account.
                Integration.PayTMIntegration.IntegrationSetup setup = GetSetup(apiData, out strError1);
                if (!string.IsNullOrWhiteSpace(strError1)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, strError1);
                #endregion

                #region Party Payment Add
                // The single transaction amount feeds every total below. Currency is fixed to INR
                // at rate 1, so each foreign and local pair is equal. For example, TXNAMOUNT
                // "500.00" gives 500 in all twelve total fields.
                double txnamount = ABConvert.ToDouble(info.TXNAMOUNT);

                // TransactionStatMode None and a new empty voucher numbering object are passed to
                // the save routine as they are.
                AbIPartyPayment payVou = new AbIPartyPayment();
                payVou.common_property.TransactionStatMode = AbTransactionStatMode.None.GetHashCode();
                payVou.id = Guid.NewGuid().ToString();
                payVou.location.id = ABConvert.ToString(dr["branch_id"]);
                payVou.vdate = ABConvert.ToDateTimeString(DateTime.Now);
                payVou.voucher_number = new AbIVoucherNumbering();
                payVou.party.id = ABConvert.ToString(dr["party_id"]);
                payVou.party_email = ABConvert.ToString(dr["billing_email"]);
                payVou.cash_bank.id = setup.bank_id;
                payVou.amount = txnamount;
                payVou.cheque_no = "";
                payVou.bank_ref.id = "";
                payVou.bank_ref_date = ABConvert.ToDateTimeString(DateTime.Now);
                payVou.currency_code = "INR";
                payVou.conversion_rate = 1;
                payVou.fluctuation = 0;
                payVou.salesman.id = "";
                payVou.agent.id = "";
                payVou.total_fc = txnamount;
                payVou.total_lc = txnamount;
                payVou.total_receipt_fc = txnamount;
                payVou.total_receipt_lc = txnamount;
                payVou.net_receipt_fc = txnamount;
                payVou.net_receipt_lc = txnamount;
                payVou.net_bank_receipt_fc = txnamount;
                payVou.net_bank_receipt_lc = txnamount;
                payVou.remark = "Auto payment by PayTM";
                // One detail line settles the whole paid amount against this invoice. It is marked
                // Debit, uses the invoice date as both bill and due date, and has no cash
                // discount.
                AbIPartyPaymentDetail payVouDetail = new AbIPartyPaymentDetail();
                payVouDetail.id = Guid.NewGuid().ToString();
                payVouDetail.bill_no = ABConvert.ToString(dr["vno"]);
                payVouDetail.bill_id = ABConvert.ToString(dr["id"]);
                payVouDetail.bill_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["vdate"]));
                payVouDetail.due_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["vdate"]));
                payVouDetail.bill_amount_fc = txnamount;
                payVouDetail.bill_amount_lc = txnamount;
                payVouDetail.conv_rate = 1;
                payVouDetail.debit_credit = AbDebitCredit.Debit.GetHashCode();
                payVouDetail.adjust_now = txnamount;
                payVouDetail.cash_discount = 0;
                payVouDetail.net_receipt = txnamount;
                payVou.payment_detail.Add(payVouDetail);

                // The voucher is saved as a Party_Payment with the flag true, and the first
                // failure is returned to the gateway caller unchanged.
                retObj = FABDataService.SaveUpdate_PartyPayment(apiData, AbMenuMaster.Party_Payment, true, payVou);
                if (retObj.ReturnCode != APIReturnCode.OK) return retObj;
                #endregion
            }

            return new ABServiceRetObject(APIReturnCode.OK, "");
        }

        /// <summary>
        /// Will call the PayTM Service to verify Payment
        /// </summary>
        internal static ABServiceRetObject VerifyPayment(APIExtendedData apiData, string bill_id, bool  verify_for_link_payment)
        {
            string strError = "";
            string strSql = "";

            #region Get Setup
            string strError1 = "";
            Integration.PayTMIntegration.IntegrationSetup setup = GetSetup(apiData, out strError1);
            if (!string.IsNullOrWhiteSpace(strError1)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, strError1);
            #endregion

            // The flag picks which log rows are read and updated: true means payment-link rows,
            // false means QR-code rows.
            int vtype_payment = AbPaymentLink.PayTM_Link.GetHashCode();
            if (!verify_for_link_payment)
            {
                vtype_payment = AbPaymentLink.QR_Code.GetHashCode();
            }

            #region Get Link ID
            // resp_ref_no is read back as link_id, the reference the gateway call below needs. The
            // stored amount is read as well, for the gateway call and the early return.
            strSql = "select resp_ref_no as link_id, amount, payment_received_id " +
                     " from log_payment_link " +
                     " where company_id = '" + SqlValue(apiData.company_id) + "' " +
                     " and vid = '" + SqlValue(bill_id) + "' " +
                     " and payment_link_type = " + vtype_payment;
            DataSet DS = FABDataService.GetMisc(apiData, strSql, DatabaseType.Online, out strError);
            // A bill with no log row of this type has nothing to verify.
            if (AbValidateData.IsNotValidDataSet(DS)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, "Invalid bill_id");
            #endregion

            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.OK, "");
            DataRow dr = DS.Tables[0].Rows[0];

            // If a transaction id is already stored, the stored values are returned at once and
            // the gateway is not called. Repeated checks on a paid bill therefore never hit the
            // gateway.
            if (!string.IsNullOrWhiteSpace(ABConvert.ToString(dr["payment_received_id"])))
            {
                Integration.PayTMIntegration.PaymentVerification info = new Integration.PayTMIntegration.PaymentVerification();
                info.auth_code = ABConvert.ToString(dr["payment_received_id"]);
                info.amount = ABConvert.ToDouble(dr["amount"]);
                retObj.JsonDataTable = ABConvert.ClassToJson(info);
                return retObj;
            }

            // The stored amount is sent along, so the gateway checks the payment against the
            // recorded amount.
            Integration.IntegrationRetObject retForPayVerify = Integration.PayTMIntegration.VerifyPayment(setup, bill_id, ABConvert.ToString(dr["link_id"]), verify_for_link_payment, ABConvert.ToDouble(dr["amount"]));
            if ((retForPayVerify == null) || (retForPayVerify.ReturnCode != Integration.IntegrationReturnCode.OK))
            {
                return FABDataService.ReturnFromIntegration(retForPayVerify);
            }

            // The reply is parsed with ABConvert.JsonToClass, whereas the generation methods use
            // IntegrationConvert.
            Integration.PayTMIntegration.VerifyPayment_response resp = ABConvert.JsonToClass(typeof(Integration.PayTMIntegration.VerifyPayment_response), retForPayVerify.Message) as Integration.PayTMIntegration.VerifyPayment_response;
            // For links only the transaction id is stored, because the link amount was fixed when
            // it was created. For QR codes the gateway's amount also replaces the stored one.
            if (verify_for_link_payment)
            {
                FABDataService.ExecuteMisc(apiData,
                    "update log_payment_link set payment_received_id = '" + SqlValue(resp.txn_id) + "' " +
                    " where company_id = '" + SqlValue(apiData.company_id) + "' " +
                    " and vid = '" + SqlValue(bill_id) + "' " +
                    " and payment_link_type = " + AbPaymentLink.PayTM_Link.GetHashCode());
            }
            else
            {
                // The amount is formatted with the invariant culture so the SQL always gets a dot
                // as decimal separator. For example, 1234.5 is written as 1234.5, never as 1234,5.
                FABDataService.ExecuteMisc(apiData,
                    "update log_payment_link set amount = " + ABConvert.ToDouble(resp.amount).ToString(System.Globalization.CultureInfo.InvariantCulture) + ", payment_received_id = '" + SqlValue(resp.txn_id) + "' " +
                    " where company_id = '" + SqlValue(apiData.company_id) + "' " +
                    " and vid = '" + SqlValue(bill_id) + "' " +
                    " and payment_link_type = " + AbPaymentLink.QR_Code.GetHashCode());
            }

            // The gateway's message becomes the result text, and the payload has the same shape as
            // the early return above.
            retObj = new ABServiceRetObject(APIReturnCode.OK, resp.message);

            Integration.PayTMIntegration.PaymentVerification info1 = new Integration.PayTMIntegration.PaymentVerification();
            info1.auth_code = resp.txn_id;
            info1.amount = ABConvert.ToDouble(resp.amount);
            retObj.JsonDataTable = ABConvert.ClassToJson(info1);
            return retObj;
        }

        /// <summary>
        /// Will return the Integration Setup
        /// </summary>
        static Integration.PayTMIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string strError )
        {
            // An empty string signals success to every caller.
            strError = "";
            // Empty strings are passed for the two string arguments, together with the integration
            // type that selects this gateway's configuration.
            ABServiceRetObject retObj = FABConfigurationService.Display_Integration_Config(apiData, "", "", Integration.AbIntegrationType.PayTM);
            if ((retObj == null) || (retObj.ReturnCode != APIReturnCode.OK))
            {
                strError = "Integration_Config not found";
                return null;
            }

            // The configuration response carries the gateway setup as JSON in config_value, so it
            // is decoded in two stages.
            AbIIntegrationConfigResponse intRet = ABConvert.JsonToClass(typeof(ABGeneral.AbIIntegrationConfigResponse), retObj.JsonDataTable) as ABGeneral.AbIIntegrationConfigResponse;
            if (intRet == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            Integration.PayTMIntegration.IntegrationSetup setup = ABConvert.JsonToClass(typeof(Integration.PayTMIntegration.IntegrationSetup), intRet.config_value) as Integration.PayTMIntegration.IntegrationSetup;
            if (setup == null)
            {
                strError = "Integration_Config not found";
                return null;
            }

            // Merchant id and key are the only required fields; each missing one gives its own
            // message and a null setup.
            if (string.IsNullOrWhiteSpace(setup.merchant_id))
            {
                strError = "Merchant ID not define in setup";
                return null;
            }

            if (string.IsNullOrWhiteSpace(setup.merchant_key))
            {
                strError = "Merchant Key not define in setup";
                return null;
            }

            // is_production is always forced on, whatever the stored configuration says.
            setup.is_production = true;
            return setup;
        }

        /// <summary>
        /// Will Generate QR Code from Paytm
        /// </summary>
        internal static ABServiceRetObject GeneratePayTMQRCode(APIExtendedData apiData, Integration.PayTMIntegration.QRCodeGenerationInput info)
        {
            string strError = "";
            // Same setup check as link generation; no gateway call is made without a valid setup.
            Integration.PayTMIntegration.IntegrationSetup setup = GetSetup(apiData, out strError);
            if (!string.IsNullOrWhiteSpace(strError)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, strError);

            Integration.IntegrationRetObject retForLinkGen = Integration.PayTMIntegration.GenerateQRCode(setup, info);
            if ((retForLinkGen == null) || (retForLinkGen.ReturnCode != Integration.IntegrationReturnCode.OK))
            {
                return FABDataService.ReturnFromIntegration(retForLinkGen);
            }

            // The whole QR reply is kept, both for the log row and for the value returned to the
            // caller.
            Integration.PayTMIntegration.create_qrcode_response resp = Integration.IntegrationConvert.JsonToClass(typeof(Integration.PayTMIntegration.create_qrcode_response), retForLinkGen.Message) as Integration.PayTMIntegration.create_qrcode_response;

            #region Save in log_payment_link
            // The delete runs first in the same SetData batch, so an earlier QR row for this bill
            // is removed before the new one is inserted. This keeps one QR row per bill for
            // VerifyPayment to read.
            List<SetDataInfo> listForSaveInDbase = new List<SetDataInfo>();

            listForSaveInDbase.Add(
                new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.ExecuteMisc, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.ReplaceInQuery,
                        "Delete from log_payment_link where enterprise_id='" + SqlValue(apiData.enterprise_id) + "' and company_id='" + SqlValue(apiData.company_id) + "' and vid='" + SqlValue(info.bill_id) + "' and payment_link_type = " + AbPaymentLink.QR_Code.GetHashCode() )
                    }));
            listForSaveInDbase.Add(
                new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLogPaymentLink, new QueryParamML[] {
                        new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                        new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                        new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                        new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                        new QueryParamML(ParamTypeML.Int, info.vtype),
                        new QueryParamML(ParamTypeML.Int, AbPaymentLink.QR_Code.GetHashCode()),
                        new QueryParamML(ParamTypeML.Guid, info.bill_id),
                        new QueryParamML(ParamTypeML.String, ""),
                        new QueryParamML(ParamTypeML.Decimal, ABConvert.ToDouble(info.amount)),
                        new QueryParamML(ParamTypeML.Guid, info.customer_id),
                        new QueryParamML(ParamTypeML.String, resp.qrCodeId),
                        new QueryParamML(ParamTypeML.String, info.bill_id),
                        new QueryParamML(ParamTypeML.String, ABConvert.ClassToJson(resp), 250)
                    }));
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.OK, "");
            // The initial OK object is replaced by the save result, which is then returned with
            // the QR reply attached.
            retObj = DataAccess.SetData(apiData, listForSaveInDbase);
            #endregion

            retObj.JsonDataTable = ABConvert.ClassToJson(resp);
            return retObj;
        }

        internal static ABServiceRetObject GetPayTMStastics()
        {
            // GetExtendedData fills this object with the failure when it returns null, so
            // returning it passes that error on.
            ABServiceRetObject retObj = new ABServiceRetObject(APIReturnCode.ExecuteFailed, "Error");
            APIExtendedData apiData = APIExtendedData.GetExtendedData(retObj, false, "");
            if (apiData == null) return retObj;

            // Counts and amounts stay at their defaults when no rows are found.
            Integration.PayTMIntegration.StatsticsInfo info = new Integration.PayTMIntegration.StatsticsInfo();

            string strError = "";
            // The same aggregate is given in two SQL forms, one with CASE and one with IIF. Rows
            // are grouped by link type, so there are at most two, and a row counts as paid once it
            // has a payment_received_id. For example, QR rows of 100, 200 and 50 with only 200
            // paid give Generated 3/350 and Paid 1/200.
            DataSet DS = FABDataService.GetMisc(apiData, new Query(
                "select p.payment_link_type, count(*) as Generated_Count, sum(p.amount) as Generated_Amount, " +
                " sum(case when p.payment_received_id is not null then 1 else 0 end) as Paid_Count, sum(case when p.payment_received_id is not null then p.amount else 0 end) as Paid_Amount " +
                " from log_payment_link p " +
                " where p.enterprise_id = '" + SqlValue(apiData.enterprise_id) + "' " +
                " and p.company_id = '" + SqlValue(apiData.company_id) + "' and p.payment_link_type in (" + AbPaymentLink.PayTM_Link.GetHashCode() + ", " + AbPaymentLink.QR_Code.GetHashCode() + ") group by p.payment_link_type ",
                "select p.payment_link_type, count(*) as Generated_Count, sum(p.amount) as Generated_Amount, " +
                " sum(iif(p.payment_received_id is not null, 1, 0)) as Paid_Count, sum(iif(p.payment_received_id is not null, p.amount, 0)) as Paid_Amount " +
                " from log_payment_link p " +
                " where p.enterprise_id = '" + SqlValue(apiData.enterprise_id) + "' " +
                " and p.company_id = '" + SqlValue(apiData.company_id) + "' and p.payment_link_type in (" + AbPaymentLink.PayTM_Link.GetHashCode() + ", " + AbPaymentLink.QR_Code.GetHashCode() + ") group by p.payment_link_type "
                ), DatabaseType.Online, out strError);

            if (!string.IsNullOrWhiteSpace(strError)) return new ABServiceRetObject(APIReturnCode.ExecuteFailed, strError);

            if (!AbValidateData.IsNotValidDataSet(DS))
            {
                foreach (DataRow dr in DS.Tables[0].Rows)
                {
                    // The filter admits only the two link types, so every row that is not a QR row
                    // fills the link fields.
                    if (ABConvert.ToInt32(dr["payment_link_type"]) == AbPaymentLink.QR_Code.GetHashCode())
                    {
                        info.QRCodeGenerated_Count = ABConvert.ToInt32(dr["Generated_Count"]);
                        info.QRCodeGenerated_Amount = ABConvert.ToDouble(dr["Generated_Amount"]);
                        info.QRCodePaid_Count = ABConvert.ToInt32(dr["Paid_Count"]);
                        info.QRCodePaid_Amount = ABConvert.ToDouble(dr["Paid_Amount"]);
                    }
                    else
                    {
                        info.LinkGenerated_Count = ABConvert.ToInt32(dr["Generated_Count"]);
                        info.LinkGenerated_Amount = ABConvert.ToDouble(dr["Generated_Amount"]);
                        info.LinkPaid_Count = ABConvert.ToInt32(dr["Paid_Count"]);
                        info.LinkPaid_Amount = ABConvert.ToDouble(dr["Paid_Amount"]);
                    }
                }
            }

            retObj.JsonDataTable = ABConvert.ClassToJson(info);
            return AbGeneralFunction.ReturnOK(retObj);
        }

        /// <summary>
        /// Will make a value safe to place inside a quoted SQL literal
        /// </summary>
        static string SqlValue(object value)
        {
            // Null becomes an empty string, and each single quote is doubled so the value stays
            // inside its quoted SQL literal. For example, a'b becomes a''b.
            return (ABConvert.ToString(value) ?? "").Replace("'", "''");
        }
    }
}
