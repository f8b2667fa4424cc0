/*
 * Wraps RazorPayIntegration calls with the company's stored state. Linked-account steps read the
 * con_setup_razorpay row through GetAccount and need its account_id before doing anything else.
 * They write back all four stored fields through SaveAccount, carrying over the ones they do not
 * change. Every payout kind builds a contact and a fund account and goes through Payout, which
 * takes the keys and the RazorpayX account from the integration setup and converts rupees to
 * paisa. Paid callbacks rebuild a caller context from abid, and PaymentReceived marks the link
 * paid and then posts a party receipt.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using ABGeneral;
using Integration;

namespace ABServer
{
    /// <summary>
    /// The company's side of Razorpay: its linked account (business, stakeholders, products,
    /// terms, KYC documents) kept in con_setup_razorpay, payouts from its RazorpayX account to
    /// vendors, cards and links, the paid callbacks of its payment links and invoices, which post
    /// the receipt against the bill, and the counts of its links. Reads are keyed by ids checked
    /// as GUIDs and passed as parameters; writes go through the parameterized queries
    /// SaveUpdate_Integration_Razropay, SaveRazorpayContact and UpdatePaymentLinkStatus.
    /// </summary>
    internal static class ABRazorPayIntegration
    {
        /// <summary>
        /// Normalises an id to the GUID text ABConvert.ToGuid gives before it is bound as a Guid
        /// parameter; every id read in a query here passes through it.
        /// </summary>
        static string Id(object value)
        {
            return ABConvert.ToGuid(value).ToString();
        }

        /// <summary>
        /// Reads the company's Razorpay setup in two JSON steps: the integration config row, then
        /// its config_value as the setup class. A config call that does not return OK, or a null at
        /// either step, gives null with error set; error stays empty whenever a setup is returned.
        /// </summary>
        static RazorPayIntegration.IntegrationSetup GetSetup(APIExtendedData apiData, out string error)
        {
            error = "";
            ABServiceRetObject ret = FABConfigurationService.Display_Integration_Config(apiData, "", "", AbIntegrationType.RazorPay);
            AbIIntegrationConfigResponse config = ret == null || ret.ReturnCode != APIReturnCode.OK ? null : ABConvert.JsonToClass(typeof(AbIIntegrationConfigResponse), ret.JsonDataTable) as AbIIntegrationConfigResponse;
            RazorPayIntegration.IntegrationSetup setup = config == null ? null : ABConvert.JsonToClass(typeof(RazorPayIntegration.IntegrationSetup), config.config_value) as RazorPayIntegration.IntegrationSetup;
            if (setup == null)
                error = "Integration_Config not found";
            return setup;
        }

        /// <summary>
        /// The company's linked account row, or null when none is made yet.
        /// </summary>
        static DataRow GetAccount(APIExtendedData apiData)
        {
            string error;
            // Only the first row for the enterprise and company is used; an empty result gives
            // null, which Column turns into blank values.
            DataSet ds = FABDataService.GetMiscParam(apiData, "select * from con_setup_razorpay where enterprise_id = @1 and company_id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, Id(apiData.enterprise_id)), new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)));
            return AbValidateData.IsNotValidDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        /// <summary>
        /// Writes every stored field at once, so callers pass the current stakeholder, product and
        /// terms values for the fields they do not change. With no row yet a new id is made;
        /// otherwise the existing row's id is passed again. The lengths 50 and 250 bound the id
        /// texts.
        /// </summary>
        static ABServiceRetObject SaveAccount(APIExtendedData apiData, DataRow old, string account_id, string stakeholder_id, string product_id, bool tnc_accepted)
        {
            List<SetDataInfo> set = new List<SetDataInfo>();
            set.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveUpdate_Integration_Razropay,
                new QueryParamML(ParamTypeML.Guid, old == null ? Guid.NewGuid().ToString() : ABConvert.ToString(old["id"])),
                new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.String, account_id, 50),
                new QueryParamML(ParamTypeML.String, stakeholder_id, 250),
                new QueryParamML(ParamTypeML.String, product_id, 250),
                new QueryParamML(ParamTypeML.Bool, tnc_accepted)));
            return DataAccess.SetData(apiData, set);
        }

        static string Column(DataRow row, string name)
        {
            // A null row or a column the result lacks both read as blank, so a company with no
            // account row gets an empty account_id and its callers return NoAccount.
            return row == null || !row.Table.Columns.Contains(name) ? "" : ABConvert.ToString(row[name]);
        }

        static ABServiceRetObject NoAccount()
        {
            return new ABServiceRetObject(APIReturnCode.Error, "Razorpay account not created");
        }

        internal static ABServiceRetObject CreateAccount(APIExtendedData apiData, RazorPayIntegration.AccountsDetail info)
        {
            if (info == null)
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: info");
            DataRow account = GetAccount(apiData);
            // A stored account_id blocks a second account, and the message names it.
            if (!string.IsNullOrWhiteSpace(Column(account, "account_id")))
                return new ABServiceRetObject(APIReturnCode.Error, "Razorpay account already created: " + Column(account, "account_id"));
            IntegrationRetObject ret = RazorPayIntegration.CreateAccount(info);
            if (ret.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(ret);
            // On success Razorpay's reply message is the new account id. It is stored with blank
            // stakeholders and products and with the terms not accepted, then returned as IDValue.
            ABServiceRetObject saved = SaveAccount(apiData, account, ret.Message, "", "", false);
            if (saved.ReturnCode != APIReturnCode.OK)
                return saved;
            return new ABServiceRetObject(APIReturnCode.OK, "") { IDValue = ret.Message };
        }

        internal static ABServiceRetObject CreateStakeholder(APIExtendedData apiData, List<RazorPayIntegration.StakeholderDetail> lst_info)
        {
            if (lst_info == null || lst_info.Count == 0)
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: lst_info");
            // Stakeholders need a linked account first; a company with no row or a blank
            // account_id gets NoAccount.
            DataRow account = GetAccount(apiData);
            string account_id = Column(account, "account_id");
            if (string.IsNullOrWhiteSpace(account_id))
                return NoAccount();
            List<string> ids = new List<string>();
            foreach (RazorPayIntegration.StakeholderDetail s in lst_info)
            {
                // Stakeholders are made one by one under the stored account; the first failure
                // returns Razorpay's error at once, before SaveAccount runs.
                IntegrationRetObject ret = RazorPayIntegration.CreateStakeholder(s, account_id);
                if (ret.ReturnCode != IntegrationReturnCode.Success)
                    return FABDataService.ReturnFromIntegration(ret);
                ids.Add(ret.Message);
            }
            // The ids are kept in order, so Stakeholder1 and Stakeholder2 documents find theirs.
            ABServiceRetObject saved = SaveAccount(apiData, account, account_id, string.Join(",", ids), Column(account, "product_id"), ABConvert.ToBool(Column(account, "tnc_accepted")));
            if (saved.ReturnCode != APIReturnCode.OK)
                return saved;
            // The stored stakeholder_id is replaced by this call's ids joined with commas, e.g.
            // two stakeholders give "idA,idB", which UploadDocument splits back by position.
            return new ABServiceRetObject(APIReturnCode.OK, "") { IDValue = string.Join(",", ids) };
        }

        internal static ABServiceRetObject AddProduct(APIExtendedData apiData, RazorPayIntegration.ProductDetail info)
        {
            // At least one of the two products must be chosen; both false is refused before any
            // lookup.
            if (info == null || (!info.payment_gateway && !info.payment_link))
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: no product chosen");
            DataRow account = GetAccount(apiData);
            string account_id = Column(account, "account_id");
            if (string.IsNullOrWhiteSpace(account_id))
                return NoAccount();
            List<string> ids = new List<string>();
            // The two-slot array keeps a fixed order, gateway first and then links, and a null
            // slot marks a product not chosen; e.g. only payment_link set sends just
            // "payment_links".
            foreach (string product in new[] { info.payment_gateway ? "payment_gateway" : null, info.payment_link ? "payment_links" : null })
            {
                if (product == null)
                    continue;
                IntegrationRetObject ret = RazorPayIntegration.AddProduct(product, account_id);
                if (ret.ReturnCode != IntegrationReturnCode.Success)
                    return FABDataService.ReturnFromIntegration(ret);
                ids.Add(ret.Message);
            }
            // product_id is replaced by the ids of this call only, while the stakeholders and the
            // terms flag are carried over from the row.
            ABServiceRetObject saved = SaveAccount(apiData, account, account_id, Column(account, "stakeholder_id"), string.Join(",", ids), ABConvert.ToBool(Column(account, "tnc_accepted")));
            if (saved.ReturnCode != APIReturnCode.OK)
                return saved;
            return new ABServiceRetObject(APIReturnCode.OK, "") { IDValue = string.Join(",", ids) };
        }

        internal static ABServiceRetObject FetchTermCondition(APIExtendedData apiData)
        {
            string account_id = Column(GetAccount(apiData), "account_id");
            if (string.IsNullOrWhiteSpace(account_id))
                return NoAccount();
            // The terms come back as Razorpay gave them, converted by ReturnFromIntegration.
            return FABDataService.ReturnFromIntegration(RazorPayIntegration.FetchTermCondition(account_id));
        }

        internal static ABServiceRetObject RazorpayTermConditionAction(APIExtendedData apiData, bool accepted)
        {
            DataRow account = GetAccount(apiData);
            string account_id = Column(account, "account_id");
            if (string.IsNullOrWhiteSpace(account_id))
                return NoAccount();
            IntegrationRetObject ret = RazorPayIntegration.RazorpayTermConditionAction(account_id, accepted);
            if (ret.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(ret);
            // The answer is stored only after Razorpay takes it, and accepted is saved as given,
            // so sending false also stores false in tnc_accepted.
            return SaveAccount(apiData, account, account_id, Column(account, "stakeholder_id"), Column(account, "product_id"), accepted);
        }

        /// <summary>
        /// Each attachment is a KYC document: its description names the document type (an
        /// account document such as gst_certificate, or a stakeholder one such as personal_pan,
        /// optionally ending in "2" for the second stakeholder).
        /// </summary>
        internal static ABServiceRetObject UploadDocument(APIExtendedData apiData, List<AbAttachment> attachments)
        {
            if (attachments == null || attachments.Count == 0)
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: attachments");
            DataRow account = GetAccount(apiData);
            string account_id = Column(account, "account_id");
            if (string.IsNullOrWhiteSpace(account_id))
                return NoAccount();
            // The stored ids in order: index 0 is the first stakeholder and index 1 the second;
            // empty entries are dropped.
            string[] stakeholders = Column(account, "stakeholder_id").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (AbAttachment a in attachments)
            {
                string sub_type = (a.description ?? "").Trim();
                // A trailing 2 marks the second stakeholder: "personal_pan2" gives sub_type
                // "personal_pan" with second set. The account document names are checked first,
                // and the 2 only changes the target for stakeholder types.
                bool second = sub_type.EndsWith("2");
                sub_type = sub_type.TrimEnd('2');
                RazorPayIntegration.UploadDocumentDetail doc = new RazorPayIntegration.UploadDocumentDetail { sub_type = sub_type };
                if (Enum.IsDefined(typeof(RazorPayIntegration.AccountDocumentType), sub_type))
                    doc.document_type = RazorPayIntegration.DocumentType.Account;
                else if (Enum.IsDefined(typeof(RazorPayIntegration.StakeholderDocumentType), sub_type))
                    doc.document_type = second ? RazorPayIntegration.DocumentType.Stakeholder2 : RazorPayIntegration.DocumentType.Stakeholder1;
                else
                    return new ABServiceRetObject(APIReturnCode.Error, "Unknown document type: " + a.description);
                // Stakeholder2 needs two stored ids and Stakeholder1 one; account documents need
                // none and are sent with a blank stakeholder id.
                int index = doc.document_type == RazorPayIntegration.DocumentType.Stakeholder2 ? 1 : 0;
                if (doc.document_type != RazorPayIntegration.DocumentType.Account && stakeholders.Length <= index)
                    return new ABServiceRetObject(APIReturnCode.Error, "Stakeholder not created for " + a.description);

                // Raw bytes are used before the base64 text; an empty result from both stops the
                // whole upload at this document.
                byte[] bytes = a.attachment ?? ABConvert.Base64StringToByteArray(a.base64string_attachment);
                if (bytes == null || bytes.Length == 0)
                    return new ABServiceRetObject(APIReturnCode.Error, "Blank document: " + a.file_name);
                // The file goes into the temp folder under a random prefix with only the file-name
                // part of file_name, so concurrent uploads do not share a path and any folder part
                // is dropped.
                doc.file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + "_" + Path.GetFileName(a.file_name ?? "document"));
                File.WriteAllBytes(doc.file, bytes);
                try
                {
                    IntegrationRetObject ret = RazorPayIntegration.UploadDocument(doc, account_id, stakeholders.Length > index ? stakeholders[index] : "");
                    if (ret.ReturnCode != IntegrationReturnCode.Success)
                        return FABDataService.ReturnFromIntegration(ret);
                }
                finally
                {
                    // The temp copy is removed whether the upload succeeds, returns an error or
                    // throws.
                    File.Delete(doc.file);
                }
            }
            // Documents go up in the given order and the first failure returns, so documents
            // before it stay uploaded; the count here is of all attachments given.
            return new ABServiceRetObject(APIReturnCode.OK, attachments.Count + " documents uploaded");
        }

        static int Paisa(double amount)
        {
            // Converts rupees to whole paisa, rounding halves away from zero: 10.5 gives 1050, and
            // 0.125 gives 12.5 and then 13. An int holds at most 2,147,483,647 paisa.
            return (int)Math.Round(amount * 100, MidpointRounding.AwayFromZero);
        }

        /// <summary>
        /// The company's Razorpay setup payouts are made with: its keys, and the RazorpayX account
        /// (merchant_id) they are made from.
        /// </summary>
        static RazorPayIntegration.IntegrationSetup PayoutSetup(APIExtendedData apiData, out string error)
        {
            // Beyond what GetSetup needs, a payout also needs merchant_id, which is used as the
            // account_number payouts are drawn from.
            RazorPayIntegration.IntegrationSetup setup = GetSetup(apiData, out error);
            if (setup == null)
                return null;
            if (string.IsNullOrWhiteSpace(setup.merchant_id))
            {
                error = "RazorpayX account number (merchant_id) not set";
                return null;
            }
            return setup;
        }

        /// <summary>
        /// The statement of a RazorpayX account, read with the keys of the company's setup.
        /// </summary>
        internal static ABServiceRetObject GetAccountStatement(APIExtendedData apiData, string account_no)
        {
            string error;
            RazorPayIntegration.IntegrationSetup setup = GetSetup(apiData, out error);
            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.Error, error);
            // account_no is passed as given and only the keys come from the setup, so merchant_id
            // need not be set for a statement.
            return FABDataService.ReturnFromIntegration(RazorPayIntegration.GetAccountStatement(account_no, setup.api_key, setup.secret_api_key));
        }

        static ABServiceRetObject Payout(APIExtendedData apiData, RazorPayIntegration.ContactDetail contact, RazorPayIntegration.FundAccountDetail fund, double amount, RazorPayIntegration.PayoutMode mode, RazorPayIntegration.PayoutPurpose purpose, string reference_id, string narration)
        {
            // A zero or negative amount stops before the setup is read.
            if (amount <= 0)
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: amount");
            string error;
            RazorPayIntegration.IntegrationSetup setup = PayoutSetup(apiData, out error);
            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.Error, error);
            // Currency is fixed to INR. The narration keeps only letters, digits and spaces, so
            // "Bill payment A&B Ltd." becomes "Bill payment A B Ltd".
            RazorPayIntegration.PayoutDetail pay = new RazorPayIntegration.PayoutDetail
            {
                account_number = setup.merchant_id,
                amount_in_paisa = Paisa(amount),
                currency = "INR",
                mode = mode,
                purpose = purpose,
                reference_id = reference_id,
                narration = Regex.Replace(narration ?? "", "[^A-Za-z0-9 ]", " ").Trim()
            };
            // Contact, fund account and payout go in one composite call. The outcome is logged
            // with its reference and amount before the code is checked, so failures are logged
            // too. On success the reply message is the payout id, returned in IDValue.
            IntegrationRetObject ret = RazorPayIntegration.PayoutComposite(contact, fund, pay, setup.api_key, setup.secret_api_key);
            ABLogger.LogInfo(apiData, MethodBase.GetCurrentMethod(), "Payout " + reference_id + " " + amount + ": " + ret.ReturnCode + " " + ret.Message, "RazorPay_");
            if (ret.ReturnCode != IntegrationReturnCode.Success)
                return FABDataService.ReturnFromIntegration(ret);
            return new ABServiceRetObject(APIReturnCode.OK, "Payout " + ret.Message + " made") { IDValue = ret.Message };
        }

        /// <summary>
        /// Pays a vendor's bill into the bank account of the vendor's master, and keeps the
        /// Razorpay contact made for the vendor.
        /// </summary>
        internal static ABServiceRetObject RazorpayVendorPayout(APIExtendedData apiData, string vendor_id, string bill_id, double amount, RazorPayIntegration.PayoutMode pay_mode)
        {
            if (!AbValidateData.IsValidGUID(vendor_id))
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: vendor_id");
            string error;
            // The vendor must belong to the caller's company; bank_rtgs_no serves as the IFSC of
            // the fund account.
            DataSet ds = FABDataService.GetMiscParam(apiData, "select name, billing_email, billing_phone, bank_account_no, bank_rtgs_no from mst_party where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)), new QueryParamML(ParamTypeML.Guid, Id(vendor_id)));
            if (AbValidateData.IsNotValidDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.Error, "Vendor not found");
            DataRow v = ds.Tables[0].Rows[0];
            // Both bank account and IFSC must be present before any Razorpay call is made.
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(v["bank_account_no"])) || string.IsNullOrWhiteSpace(ABConvert.ToString(v["bank_rtgs_no"])))
                return new ABServiceRetObject(APIReturnCode.Error, "Bank account or IFSC of the vendor is blank");
            RazorPayIntegration.ContactDetail contact = new RazorPayIntegration.ContactDetail
            {
                name = ABConvert.ToString(v["name"]),
                email = ABConvert.ToString(v["billing_email"]),
                phone = ABConvert.ToString(v["billing_phone"]),
                type = RazorPayIntegration.ContactType.vendor,
                reference_id = vendor_id
            };
            RazorPayIntegration.FundAccountDetail fund = new RazorPayIntegration.FundAccountDetail
            {
                account_type = RazorPayIntegration.FundAccountType.bank_account,
                name = contact.name,
                account_no = ABConvert.ToString(v["bank_account_no"]),
                ifsc = ABConvert.ToString(v["bank_rtgs_no"])
            };
            // bill_id goes to Razorpay as the payout's reference_id, and the narration names the
            // vendor.
            ABServiceRetObject ret = Payout(apiData, contact, fund, amount, pay_mode, RazorPayIntegration.PayoutPurpose.vendor_bill, bill_id, "Bill payment " + contact.name);
            if (ret.ReturnCode == APIReturnCode.OK)
            {
                // The contact record is written only after a successful payout and keeps the
                // vendor, bill, amount and payout id; this write's own result is not returned, so
                // the caller sees the payout's result.
                List<SetDataInfo> set = new List<SetDataInfo>();
                set.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveRazorpayContact,
                    new QueryParamML(ParamTypeML.Guid, Guid.NewGuid()),
                    new QueryParamML(ParamTypeML.DateTime, DateTime.Now),
                    new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                    new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                    new QueryParamML(ParamTypeML.Guid, vendor_id),
                    new QueryParamML(ParamTypeML.Guid, bill_id),
                    new QueryParamML(ParamTypeML.Decimal, amount),
                    new QueryParamML(ParamTypeML.String, ret.IDValue, 50)));
                DataAccess.SetData(apiData, set);
            }
            return ret;
        }

        /// <summary>
        /// Pays the month's GST (integrated, central and state) to the company's own GST
        /// payment account (the bank details of the setup's bank ledger).
        /// </summary>
        internal static ABServiceRetObject RazorpayTaxPayout(APIExtendedData apiData, double igst_amount, double cgst_amount, double sgst_amount, RazorPayIntegration.PayoutMode pay_mode)
        {
            string error;
            RazorPayIntegration.IntegrationSetup setup = GetSetup(apiData, out error);
            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.Error, error);
            // The payee account is the setup's bank ledger, with rtgs_no read as ifsc; a bank_id
            // that is not a GUID reads as no ledger.
            DataRow ledger = Ledger(apiData, setup.bank_id);
            if (ledger == null)
                return new ABServiceRetObject(APIReturnCode.Error, "Bank ledger of the Razorpay setup not found");
            AbICompanyBasicInformation company = ServerStatic.GetCompanyBasicSetup(apiData);
            // The company is its own payee, keyed by its GST number.
            RazorPayIntegration.ContactDetail contact = new RazorPayIntegration.ContactDetail { name = company.company_name, type = RazorPayIntegration.ContactType.self, reference_id = company.vat_gst_no };
            RazorPayIntegration.FundAccountDetail fund = new RazorPayIntegration.FundAccountDetail { account_type = RazorPayIntegration.FundAccountType.bank_account, name = company.company_name, account_no = ABConvert.ToString(ledger["bank_acct_no"]), ifsc = ABConvert.ToString(ledger["ifsc"]) };
            // The three heads are paid as one sum and listed in the narration. The reference is
            // "GST " plus the current month and year as MMyyyy, e.g. a payout in March gets "GST
            // 03" followed by the year.
            return Payout(apiData, contact, fund, igst_amount + cgst_amount + sgst_amount, pay_mode, RazorPayIntegration.PayoutPurpose.payout, "GST " + DateTime.Now.ToString("MMyyyy"),
                "GST IGST " + igst_amount + " CGST " + cgst_amount + " SGST " + sgst_amount);
        }

        static DataRow Ledger(APIExtendedData apiData, string ledger_id)
        {
            // Anything but a GUID gives null without running a query.
            if (!AbValidateData.IsValidGUID(ledger_id))
                return null;
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select name, bank_acct_no, rtgs_no as ifsc from mst_ledger where company_id = @1 and id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)), new QueryParamML(ParamTypeML.Guid, Id(ledger_id)));
            return AbValidateData.IsNotValidDataSet(ds) ? null : ds.Tables[0].Rows[0];
        }

        internal static ABServiceRetObject RazorpayCreditcardPayout(APIExtendedData apiData, string credit_card_gl_id, string card_no, string name_on_card, double amount, RazorPayIntegration.PayoutMode pay_mode)
        {
            // Every non-digit is stripped before the length check, so "1234-5678-9012-3456" gives
            // 16 digits, within the allowed 12 to 19.
            string digits = Regex.Replace(card_no ?? "", "[^0-9]", "");
            if (digits.Length < 12 || digits.Length > 19)
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid Input: card_no");
            RazorPayIntegration.ContactDetail contact = new RazorPayIntegration.ContactDetail { name = name_on_card, type = RazorPayIntegration.ContactType.self, reference_id = credit_card_gl_id };
            RazorPayIntegration.FundAccountDetail fund = new RazorPayIntegration.FundAccountDetail { account_type = RazorPayIntegration.FundAccountType.card, name = name_on_card, account_no = digits };
            // Only the last four digits reach the narration, e.g. "Card bill 3456"; the card's
            // ledger id is the reference.
            return Payout(apiData, contact, fund, amount, pay_mode, RazorPayIntegration.PayoutPurpose.utility_bill, credit_card_gl_id, "Card bill " + digits.Substring(digits.Length - 4));
        }

        /// <summary>
        /// Sends a payout link for each detail from the bank account of debit_gl_id; the payee
        /// fills in their own account. IDValue carries the link ids.
        /// </summary>
        internal static ABServiceRetObject RazorpayPaymentLink(APIExtendedData apiData, string debit_gl_id, List<RazorPayIntegration.PayoutLinkDetail> details)
        {
            string error;
            RazorPayIntegration.IntegrationSetup setup = PayoutSetup(apiData, out error);
            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.Error, error);
            List<string> ids = new List<string>();
            // Each detail passed in is filled in place: the RazorpayX account, INR when no
            // currency is given, and debit_gl_id when there is no receipt number. The first failed
            // link returns its error, and IDValue is set only when every link succeeds.
            foreach (RazorPayIntegration.PayoutLinkDetail d in details)
            {
                d.account_number = setup.merchant_id;
                if (string.IsNullOrWhiteSpace(d.currency))
                    d.currency = "INR";
                if (string.IsNullOrWhiteSpace(d.receipt_no))
                    d.receipt_no = debit_gl_id;
                IntegrationRetObject ret = RazorPayIntegration.PayoutLink(d, setup.api_key, setup.secret_api_key);
                if (ret.ReturnCode != IntegrationReturnCode.Success)
                    return FABDataService.ReturnFromIntegration(ret);
                ids.Add(ret.Message);
            }
            // IDValue joins the link ids with commas in the order of details.
            return new ABServiceRetObject(APIReturnCode.OK, ids.Count + " payout links sent") { IDValue = string.Join(",", ids) };
        }

        /// <summary>
        /// Pays TDS or TCS to the company's own tax payment account, with the challan's heads
        /// in the narration.
        /// </summary>
        internal static ABServiceRetObject RazorpayTDSPayout(APIExtendedData apiData, RazorPayIntegration.PayoutTDSDetail info)
        {
            // All seven heads must add up to total_amount within 0.01: heads summing to 1020
            // accept a total of 1020.005 and refuse 1020.02.
            double total = info.tax_amount + info.interest + info.surcharge + info.edu_cess + info.fees + info.penalty + info.other;
            if (Math.Abs(total - info.total_amount) > 0.01)
                return new ABServiceRetObject(APIReturnCode.Error, "Total " + info.total_amount + " is not the sum of its heads " + total);
            string error;
            RazorPayIntegration.IntegrationSetup setup = GetSetup(apiData, out error);
            if (setup == null)
                return new ABServiceRetObject(APIReturnCode.Error, error);
            DataRow ledger = Ledger(apiData, setup.bank_id);
            if (ledger == null)
                return new ABServiceRetObject(APIReturnCode.Error, "Bank ledger of the Razorpay setup not found");
            AbICompanyBasicInformation company = ServerStatic.GetCompanyBasicSetup(apiData);
            // The company is its own payee, keyed by its TAN, and the mode is fixed to NEFT.
            RazorPayIntegration.ContactDetail contact = new RazorPayIntegration.ContactDetail { name = company.company_name, type = RazorPayIntegration.ContactType.self, reference_id = company.tan };
            RazorPayIntegration.FundAccountDetail fund = new RazorPayIntegration.FundAccountDetail { account_type = RazorPayIntegration.FundAccountType.bank_account, name = company.company_name, account_no = ABConvert.ToString(ledger["bank_acct_no"]), ifsc = ABConvert.ToString(ledger["ifsc"]) };
            // The reference is tax_type, a space, the month in two digits and ass_year, so TDS for
            // month 4 gives "TDS 04" followed by the year.
            return Payout(apiData, contact, fund, info.total_amount, RazorPayIntegration.PayoutMode.NEFT, RazorPayIntegration.PayoutPurpose.payout,
                info.tax_type + " " + info.ass_month.ToString("D2") + info.ass_year, info.tax_type + " " + info.tax_for + " " + info.ass_month + " " + info.ass_year);
        }

        /// <summary>
        /// Whether the customer paid the bill's Razorpay link (as the paid callback recorded it);
        /// JsonDataTable carries the payment id and amount.
        /// </summary>
        internal static ABServiceRetObject VerifyPayment(APIExtendedData apiData, string bill_id, bool verify_for_link_payment)
        {
            if (!AbValidateData.IsValidGUID(bill_id))
                return new ABServiceRetObject(APIReturnCode.Error, "Invalid bill_id");
            string error;
            // The link is looked up by bill (vid) and Razorpay type; with several rows only the
            // first is read.
            DataSet ds = FABDataService.GetMiscParam(apiData, "select amount, payment_received_id from log_payment_link where company_id = @1 and vid = @2 and payment_link_type = @3",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)), new QueryParamML(ParamTypeML.Guid, Id(bill_id)), new QueryParamML(ParamTypeML.Int, AbPaymentLink.RazorPay.GetHashCode()));
            if (AbValidateData.IsNotValidDataSet(ds))
                return new ABServiceRetObject(APIReturnCode.Error, "No Razorpay link for this bill");
            DataRow dr = ds.Tables[0].Rows[0];
            if (string.IsNullOrWhiteSpace(ABConvert.ToString(dr["payment_received_id"])))
                return new ABServiceRetObject(APIReturnCode.Error, "Payment not received yet");
            // A link counts as paid once the callback has filled payment_received_id; the PayTM
            // verification class carries that id as auth_code, together with the link amount.
            PayTMIntegration.PaymentVerification info = new PayTMIntegration.PaymentVerification { auth_code = ABConvert.ToString(dr["payment_received_id"]), amount = ABConvert.ToDouble(dr["amount"]) };
            return new ABServiceRetObject(APIReturnCode.OK, "") { JsonDataTable = ABConvert.ClassToJson(info) };
        }

        /// <summary>
        /// Links generated and paid: in all, in the month to date and in the year to date.
        /// </summary>
        internal static ABServiceRetObject GetRazorPayStastics()
        {
            ABServiceRetObject ret = new ABServiceRetObject(APIReturnCode.Error, "Error");
            // The caller's context comes from the request; when it cannot be built, ret is
            // returned as it stands.
            APIExtendedData apiData = APIExtendedData.GetExtendedData(ret, false, "");
            if (apiData == null)
                return ret;
            string error;
            DataSet ds = FABDataService.GetMiscParam(apiData, "select updated_at, amount, payment_received_id from log_payment_link where enterprise_id = @1 and company_id = @2 and payment_link_type = @3",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, Id(apiData.enterprise_id)), new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)), new QueryParamML(ParamTypeML.Int, AbPaymentLink.RazorPay.GetHashCode()));
            // A query error returns here; an empty result still returns all-zero figures.
            if (!string.IsNullOrWhiteSpace(error))
                return new ABServiceRetObject(APIReturnCode.Error, error);
            RazorPayIntegration.StatsticsInfo info = new RazorPayIntegration.StatsticsInfo();
            DateTime now = DateTime.Now;
            DateTime month = new DateTime(now.Year, now.Month, 1);
            // The year runs from the 1st of April: in April or later it starts in the current
            // calendar year, and from January to March in the previous one.
            DateTime year = new DateTime(now.Month >= 4 ? now.Year : now.Year - 1, 4, 1);
            if (!AbValidateData.IsNotValidDataSet(ds))
            {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    double amount = ABConvert.ToDouble(dr["amount"]);
                    // Both windows compare the link's updated_at, and a paid link counts in both
                    // the generated and the paid figures.
                    DateTime at = ABConvert.ToDateTime(dr["updated_at"]);
                    bool paid = !string.IsNullOrWhiteSpace(ABConvert.ToString(dr["payment_received_id"]));
                    info.LinkGenerated_Count++; info.LinkGenerated_Amount += amount;
                    if (at >= month) { info.LinkGenerated_Count_MTD++; info.LinkGenerated_Amount_MTD += amount; }
                    if (at >= year) { info.LinkGenerated_Count_YTD++; info.LinkGenerated_Amount_YTD += amount; }
                    if (!paid)
                        continue;
                    info.LinkPaid_Count++; info.LinkPaid_Amount += amount;
                    if (at >= month) { info.LinkPaid_Count_MTD++; info.LinkPaid_Amount_MTD += amount; }
                    if (at >= year) { info.LinkPaid_Count_YTD++; info.LinkPaid_Amount_YTD += amount; }
                }
            }
            ret.JsonDataTable = ABConvert.ClassToJson(info);
            return AbGeneralFunction.ReturnOK(ret);
        }

        /// <summary>
        /// The company of a callback: abid is "company_id|user_id|db_name|vtype", as the link
        /// was made with.
        /// </summary>
        internal static APIExtendedData CallbackContext(string abid)
        {
            // The fields are split on the bar: company id first (a GUID), then user id, then the
            // database name, which may hold only letters, digits and underscores. Fewer than three
            // parts give null.
            string[] parts = (abid ?? "").Split('|');
            if (parts.Length < 3 || !AbValidateData.IsValidGUID(parts[0]) || !Regex.IsMatch(parts[2], "^[A-Za-z0-9_]+$"))
                return null;
            APIExtendedData apiData = new APIExtendedData { company_id = parts[0], user_id = parts.Length > 1 ? parts[1] : "", db_name = parts[2] };
            // The receipt is posted as the user who made the link, with the role that user has in
            // the company (as a login takes it: CheckUserInDataDB and the role's super admin flag).
            string error;
            // When the user is not found in the company, the context is still returned, with no
            // role, no default location and no super admin flag.
            DataSet ds = DataAccess.GetData(apiData, DatabaseType.Online, DataAccess.GetQuerySubType.CheckUserInDataDB, out error,
                new QueryParamML(ParamTypeML.String, apiData.company_id), new QueryParamML(ParamTypeML.String, apiData.user_id));
            if (!ABConvert.IsEmptyDataSet(ds))
            {
                apiData.user_role_id = ABConvert.ToString(ds.Tables[0].Rows[0]["user_role_id"]);
                apiData.default_location_id = ABConvert.ToString(ds.Tables[0].Rows[0]["default_location_id"]);
                DataSet role = FABDataService.GetMiscParam(apiData, "select is_super_admin from mst_user_role where id = @1", DatabaseType.Online, out error,
                    new QueryParamML(ParamTypeML.Guid, Id(apiData.user_role_id)));
                // A user is super admin only when the role row holds 1; a missing role row means
                // false.
                apiData.is_super_admin = !ABConvert.IsEmptyDataSet(role) && ABConvert.ToInt32(role.Tables[0].Rows[0]["is_super_admin"]) == 1;
            }
            return apiData;
        }

        internal static string RazorPayPaymentLinkPaidCallBack(string razorpay_payment_id, string razorpay_payment_link_id, string razorpay_payment_link_reference_id, string razorpay_payment_link_status, string abid)
        {
            APIExtendedData apiData = CallbackContext(abid);
            // An unusable callback is logged and still answered "Success", with nothing recorded
            // for it.
            if (apiData == null || !AbValidateData.IsValidGUID(razorpay_payment_link_reference_id))
            {
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Invalid callback abid " + abid + " reference " + razorpay_payment_link_reference_id, "RazorPay_");
                return "Success";
            }
            // The link's reference id is taken as the bill id the link was made for.
            return PaymentReceived(apiData, razorpay_payment_link_reference_id, razorpay_payment_id, razorpay_payment_link_status);
        }

        internal static string RazorPayInvoicePaidCallBack(string razorpay_payment_id, string razorpay_invoice_id, string razorpay_invoice_status, string razorpay_invoice_receipt, string razorpay_signature, string abid)
        {
            APIExtendedData apiData = CallbackContext(abid);
            // The invoice id may hold only letters, digits and underscores before it reaches the
            // lookup.
            if (apiData == null || !Regex.IsMatch(razorpay_invoice_id ?? "", "^[A-Za-z0-9_]+$"))
                return "Invalid callback";
            string error;
            RazorPayIntegration.IntegrationSetup setup = GetSetup(apiData, out error);
            if (setup == null)
                return error;
            // Only a callback Razorpay signed with the company's secret is taken.
            if (!RazorPayIntegration.VerifySignature(razorpay_invoice_id, razorpay_invoice_receipt, razorpay_invoice_status, razorpay_payment_id, razorpay_signature, setup.secret_api_key))
            {
                // A signature that does not match is logged, and nothing is looked up or posted.
                ABLogger.LogInfo(null, MethodBase.GetCurrentMethod(), "Signature mismatch for invoice " + razorpay_invoice_id, "RazorPay_");
                return "Invalid signature";
            }
            // The bill is found through the invoice id stored as resp_ref_no on the company's
            // Razorpay link.
            DataSet ds = FABDataService.GetMiscParam(apiData, "select vid from log_payment_link where company_id = @1 and resp_ref_no = @2 and payment_link_type = @3",
                DatabaseType.Online, out error, new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)), new QueryParamML(ParamTypeML.String, razorpay_invoice_id), new QueryParamML(ParamTypeML.Int, AbPaymentLink.RazorPay.GetHashCode()));
            if (AbValidateData.IsNotValidDataSet(ds))
                return "Invoice not found";
            return PaymentReceived(apiData, ABConvert.ToString(ds.Tables[0].Rows[0]["vid"]), razorpay_payment_id, razorpay_invoice_status);
        }

        /// <summary>
        /// Records a paid link against its bill and, for a bill that is not a proforma, posts
        /// the receipt from the party into the setup's bank.
        /// </summary>
        static string PaymentReceived(APIExtendedData apiData, string bill_id, string payment_id, string status)
        {
            // Any status but paid, in any letter case, leaves everything unchanged and still
            // answers Success.
            if (!string.Equals(status, "paid", StringComparison.OrdinalIgnoreCase))
                return "Success";
            string error;
            // The inner join needs a Razorpay link row for the bill, and the receipt posts that
            // link's amount.
            DataSet ds = FABDataService.GetMiscParam(apiData, "select i.id, i.vno, i.vtype, i.vdate, i.enterprise_id, i.branch_id, i.party_id, mst_party.billing_email, l.amount "
                + " from tr_invoice i left outer join mst_party on mst_party.id = i.party_id "
                + " inner join log_payment_link l on l.vid = i.id and l.payment_link_type = @3 where i.company_id = @1 and i.id = @2", DatabaseType.Online, out error,
                new QueryParamML(ParamTypeML.Guid, Id(apiData.company_id)), new QueryParamML(ParamTypeML.Guid, Id(bill_id)), new QueryParamML(ParamTypeML.Int, AbPaymentLink.RazorPay.GetHashCode()));
            if (AbValidateData.IsNotValidDataSet(ds))
                return "Bill not found";
            DataRow dr = ds.Tables[0].Rows[0];
            // The callback context has no enterprise id, so it is taken from the bill before the
            // writes below.
            apiData.enterprise_id = ABConvert.ToString(dr["enterprise_id"]);

            List<SetDataInfo> set = new List<SetDataInfo>();
            set.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.UpdatePaymentLinkStatus,
                new QueryParamML(ParamTypeML.Guid, apiData.enterprise_id),
                new QueryParamML(ParamTypeML.Guid, apiData.company_id),
                new QueryParamML(ParamTypeML.Guid, bill_id),
                new QueryParamML(ParamTypeML.Int, AbPaymentLink.RazorPay.GetHashCode()),
                new QueryParamML(ParamTypeML.String, payment_id, 50)));
            // The link is marked paid before the receipt is built; if a later step fails, the link
            // stays paid and that step's message is returned instead of Success.
            ABServiceRetObject ret = DataAccess.SetData(apiData, set);
            if (ret.ReturnCode != APIReturnCode.OK)
                return ret.Message;
            // A proforma invoice stops after the link update, with no receipt posted.
            if (ABConvert.ToInt32(dr["vtype"]) == AbMenuMaster.Proforma_Invoice.GetHashCode())
                return "Success";

            // The setup is needed only here, for the bank the receipt goes into.
            RazorPayIntegration.IntegrationSetup setup = GetSetup(apiData, out error);
            if (setup == null)
                return error;
            double amount = ABConvert.ToDouble(dr["amount"]);
            // The receipt is a new party payment in INR at rate 1 into the setup's bank. Every
            // total is set to the link amount, and the Razorpay payment id serves as its cheque
            // number.
            AbIPartyPayment receipt = new AbIPartyPayment();
            receipt.common_property.TransactionStatMode = AbTransactionStatMode.None.GetHashCode();
            receipt.id = Guid.NewGuid().ToString();
            receipt.location.id = ABConvert.ToString(dr["branch_id"]);
            receipt.vdate = ABConvert.ToDateTimeString(DateTime.Now);
            receipt.voucher_number = new AbIVoucherNumbering();
            receipt.party.id = ABConvert.ToString(dr["party_id"]);
            receipt.party_email = ABConvert.ToString(dr["billing_email"]);
            receipt.cash_bank.id = setup.bank_id;
            receipt.amount = amount;
            receipt.cheque_no = payment_id;
            receipt.bank_ref_date = ABConvert.ToDateTimeString(DateTime.Now);
            receipt.currency_code = "INR";
            receipt.conversion_rate = 1;
            receipt.total_fc = receipt.total_lc = receipt.total_receipt_fc = receipt.total_receipt_lc = amount;
            receipt.net_receipt_fc = receipt.net_receipt_lc = receipt.net_bank_receipt_fc = receipt.net_bank_receipt_lc = amount;
            receipt.remark = "Auto payment by Razorpay " + payment_id;
            // One detail line adjusts the whole amount against the bill as a debit, with the
            // bill's date used as both bill date and due date.
            AbIPartyPaymentDetail line = new AbIPartyPaymentDetail();
            line.id = Guid.NewGuid().ToString();
            line.bill_no = ABConvert.ToString(dr["vno"]);
            line.bill_id = bill_id;
            line.bill_date = line.due_date = ABConvert.ToDateTimeString(ABConvert.ToDateTime(dr["vdate"]));
            line.bill_amount_fc = line.bill_amount_lc = line.adjust_now = line.net_receipt = amount;
            line.conv_rate = 1;
            line.debit_credit = AbDebitCredit.Debit.GetHashCode();
            receipt.payment_detail.Add(line);
            // The receipt is saved as new under Party_Payment; the answer is Success only when the
            // save returns OK.
            ret = FABDataService.SaveUpdate_PartyPayment(apiData, AbMenuMaster.Party_Payment, true, receipt);
            return ret.ReturnCode == APIReturnCode.OK ? "Success" : ret.Message;
        }
    }
}
