/*
 * Builds a funds-transfer payment request that carries OTP fields from a
 * PaymentTransactionRequest, serializes it to JSON and hands it to postData with the Payment URL
 * type, returning that call's result unchanged.
 */
using System.Collections.Generic;
using System.Dynamic;
using Newtonsoft.Json;

namespace Integration
{
    public static partial class BankIntegration
    {

        public static partial class SBI
        {
            public static IntegrationRetObject OtpRequest(PaymentTransactionRequest info)
            {
                // Json.NET writes an ExpandoObject's members as JSON properties named exactly as
                // assigned, so the spelling and casing here (aPIReqRefNo, OTP, yBAPIOTPRefNum) are
                // the field names sent.
                dynamic data = new ExpandoObject();
                data.aggregatorID = info.aggregator_id;
                data.paymentType = "FUNDS_TRANSFER";
                data.debitAccountNumber = info.debit_Account_Number;
                data.creditAmount = info.credit_Amount;
                data.remarks = info.remarks;
                data.reqRefNumber = info.req_Refno;
                data.aPIReqRefNo = info.aPI_Req_RefNo;
                data.yBAPIOTPRefNum = info.OTP_Refno;
                data.corpOTPRefNo = info.corp_otp_refno;
                data.OTP = info.otp;
                data.corpOTPMobNo = info.corp_otp_mobile;

                // The credit entry repeats creditAmount, so info.credit_Amount appears both at the
                // top level and inside the entry.
                dynamic credit = new ExpandoObject();
                credit.creditAccountNumber = info.credit_Account_Number;
                credit.creditAmount = info.credit_Amount;
                credit.IFSCCode = info.IFSC;
                credit.purposeCode = info.purpose_Code;
                credit.otherPurposeCode = info.other_Purpose_Code;
                credit.mmid = info.mmid;
                credit.beneficiaryMobileNumber = info.beneficiary_Mobile;
                credit.beneficiaryName = info.beneficiary_Name;

                // creditMap is always a one-element list, so each request pays a single
                // beneficiary.
                data.creditMap = new List<object>() { credit };
                // OTP is marked enabled for every request, whatever the OTP fields hold.
                data.oTPEnabled = "Y";
                data.paymentDate = info.payment_Date;
                data.scheduleStatus = info.schedule_status;
                data.instructionPriority = info.instruction_priority;
                data.gstin = info.gstin;

                string requestJson = JsonConvert.SerializeObject(data);
                return postData(requestJson, urltype.Payment);
            }
        }
    }
}
