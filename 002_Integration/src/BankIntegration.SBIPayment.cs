/*
 * Turns one PaymentTransactionRequest into a funds-transfer request body, serializes it to JSON
 * and passes it to postData with the Payment URL type, returning postData's result.
 */
using System.Collections.Generic;

namespace Integration
{
    public static partial class BankIntegration
    {
        public static partial class SBI
        {
            /// <summary>
            /// Does no validation: every value is copied from info as given, so any missing field
            /// goes into the payload unchanged.
            /// </summary>
            public static IntegrationRetObject MakeSinglePayment(PaymentTransactionRequest info)
            {
                // Property names here become the JSON keys exactly as spelled, so renaming one
                // changes the request format; paymentType and oTPEnabled are fixed values.
                dynamic request = new
                {
                    aggregatorID = info.aggregator_id,
                    paymentType = "FUNDS_TRANSFER",
                    debitAccountNumber = info.debit_Account_Number,
                    creditAmount = info.credit_Amount,
                    remarks = info.remarks,
                    reqRefNumber = info.req_Refno,
                    aPIReqRefNo = info.aPI_Req_RefNo,
                    yBAPIOTPRefNum = info.OTP_Refno,
                    corpOTPRefNo = info.corp_otp_refno,
                    OTP = info.otp,
                    corpOTPMobNo = info.corp_otp_mobile,
                    creditMap = new List<dynamic>()
                    {
                        new
                        {
                            // The credit list always holds exactly one entry, and its creditAmount
                            // repeats the top-level creditAmount taken from the same field.
                            creditAccountNumber = info.credit_Account_Number,
                            creditAmount = info.credit_Amount,
                            IFSCCode = info.IFSC,
                            purposeCode = info.purpose_Code,
                            otherPurposeCode = info.other_Purpose_Code,
                            mmid = info.mmid,
                            beneficiaryMobileNumber = info.beneficiary_Mobile,
                            beneficiaryName = info.beneficiary_Name
                        }
                    },
                    oTPEnabled = "Y",
                    paymentDate = info.payment_Date,
                    scheduleStatus = info.schedule_status,
                    instructionPriority = info.instruction_priority,
                    gstin = info.gstin
                };

                // Default Newtonsoft settings write null fields as JSON nulls rather than omitting
                // them.
                string reqJJSON = Newtonsoft.Json.JsonConvert.SerializeObject(request);
                return postData(reqJJSON, urltype.Payment);
            }
        }
    }
}
