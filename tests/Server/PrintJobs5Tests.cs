/*
 * Drives the host's print-format endpoints for sales invoices (vtype 6) through the shared company
 * fixture and checks what comes back as JSON, PDF text or database rows. Layout supplies the
 * base64 report layout each saved format carries, Print builds the GetDocumentPrint query, Listed
 * finds a format in the company's list, and Printed checks an answer and turns its DocumentFile
 * bytes into a searchable string. Formats are saved under fresh GUID ids so tests sharing the
 * company do not collide, while the shared format is addressed by a fixed id. Most tests save a
 * sales invoice first and print it by its id.
 */
using System;
using System.Linq;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Integration;
using Xunit;

namespace Tests.Server
{
    /// <summary>
    /// Print formats through the host: a format of the company's own for sales invoices saved, listed, made the
    /// default, previewed on the latest invoice, printed with and deleted; the shared sample previews; the offline
    /// utility's move, pull and check of shared formats; the desktop's print query.
    /// </summary>
    [Collection("Company")]
    public class PrintJobs5Tests
    {
        /// <summary>
        /// xUnit hands the same fixture to every class of the Company collection, so formats,
        /// defaults and settings saved here stay in the company other tests use.
        /// </summary>
        private readonly CompanyFixture company;

        public PrintJobs5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        /// <summary>
        /// Builds a one-element report layout with the given report name and A5 paper, UTF-8
        /// encoded and then base64 encoded, the form format_data is sent in; the first test
        /// compares GetPrintFormatDetail's format_data with it verbatim.
        /// </summary>
        private static string Layout(string name)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes("<?xml version=\"1.0\" encoding=\"utf-8\"?><XtraReportsLayoutSerializer Ref=\"1\" " +
                "ControlType=\"DevExpress.XtraReports.UI.XtraReport\" Name=\"" + name + "\" PaperKind=\"A5\" />"));
        }

        /// <summary>
        /// Fails the test unless the answer reports success, then maps each number of the
        /// DocumentFile array to the char with the same code, one char per byte, so ids and markers
        /// such as %PDF can be found with Contains and StartsWith; e.g. bytes 0x25 0x50 give "%P".
        /// </summary>
        private static string Printed(JObject answer)
        {
            CompanyFixture.Ok(answer);
            return new string(answer["DocumentFile"].Select(b => (char)(int)b).ToArray());
        }

        /// <summary>
        /// A blank format leaves format_id empty, which the tests expect to print with the default
        /// format; callers swap copies=1, fileType=PDF and digital_signature_selected=false with
        /// Replace, so those exact substrings must stay in this query.
        /// </summary>
        private string Print(string sale, string format)
        {
            return "GetDocumentPrint?voucher_id=" + sale + "&format_id=" + format + "&vtype=SALES_INVOICE&copies=1&fileType=PDF&digital_signature_selected=false";
        }

        /// <summary>
        /// Returns the row of the company's format list whose id matches, or null when it is
        /// absent, which is how deletion and refused saves are checked; SingleOrDefault throws if
        /// the id appears twice.
        /// </summary>
        private JToken Listed(string format)
        {
            return JArray.Parse(company.CallOk("ABDataService", "GetPrintFormatList?vtype=6&sub_type=0")).SingleOrDefault(r => (string)r["id"] == format);
        }

        /// <summary>
        /// Order matters: the blank-format print relies on the format having been made the default
        /// first, and the checks after deletion rely on the earlier print having shown its id.
        /// </summary>
        [Fact]
        public void Own_invoice_format_is_saved_listed_made_default_previewed_printed_and_deleted()
        {
            // Sets the company's GST number, which the preview is later expected to carry.
            JobDocuments.CompanyGstin(company);
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            string format = Guid.NewGuid().ToString(), layout = Layout("MyInvoice");
            // A freshly saved company format reports predefined 0 in the list.
            company.CallOk("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = format, name = "My invoice", vtype = 6, print_type = 2, format_data = layout });
            Assert.Equal(0, (int)Listed(format)["predefined"]);

            company.CallOk("ABUtilityService", "UpdateDefaultPrintFormat?entry_type=SalesInvoice&format_id=" + format);
            // After UpdateDefaultPrintFormat the list flags the format with is_default 1.
            Assert.Equal(1, (int)Listed(format)["is_default"]);
            // The detail endpoint hands format_data back exactly as saved; GetPrintFormatDetailNew
            // answers with the format id in Message instead.
            Assert.Equal(layout, (string)JObject.Parse(company.CallOk("ABUtilityService", "GetPrintFormatDetail?vtype=6&vid=&format_id=" + format))["format_data"]);
            Assert.Equal(format, (string)company.Call("ABUtilityService", "GetPrintFormatDetailNew?vtype=6&vid=&format_id=" + format)["Message"]);

            // IDValue names the sales invoice the host would preview with.
            string latest = (string)company.Call("ABDataService", "GetTopOneVIDForPrintPreview?vtype=SalesInvoice")["IDValue"];
            // the latest by date and save time (another test's sale saved in the same second ties with this one)
            Func<string, string> saved = vid => company.Scalar("select max(concat(vdate, ' ', updated_at)) from log_transaction where company_id = @c and vtype = 6" + vid);
            // Compares the newest vdate-and-updated_at string over every sales invoice of the
            // company with the same string restricted to the chosen invoice, so the check passes
            // for whichever of the tied invoices the host picks.
            Assert.Equal(saved(""), saved(" and vid = '" + latest + "'"));
            // The preview is expected to carry the format id and the company's name and GST number
            // as stored in ent_company.
            string preview = Printed(company.Call("ABUtilityService", "GetSampleDocumentPreview?format_id=" + format + "&voucher_id=" + latest + "&vtype=SALES_INVOICE"));
            Assert.Contains(format, preview);
            Assert.Contains(company.Scalar("select company_name from ent_company where id = @c"), preview);
            Assert.Contains(company.Scalar("select vat_gst_no from ent_company where id = @c"), preview);
            // A blank format_id now prints with the new default, so its id appears in the PDF.
            Assert.Contains(format, Printed(company.Call("ABUtilityService", Print(sale[0], ""))));

            // Once deleted, the format leaves the list, printing by its id answers DataNotFound
            // instead of a file, and the blank-format print no longer shows its id.
            company.CallOk("ABUtilityService", "DeleteDocumentPrintFormat?vtype=6&format_id=" + format);
            Assert.Null(Listed(format));
            Assert.Equal((int)APIReturnCode.DataNotFound, (int)company.Call("ABUtilityService", Print(sale[0], format))["ReturnCode"]);
            Assert.DoesNotContain(format, Printed(company.Call("ABUtilityService", Print(sale[0], ""))));
        }

        /// <summary>
        /// The first format names the second as next_format_id; printing with the first yields both
        /// ids, printing the second alone with copies=3 is counted by pages, and fileType=Image
        /// returns image bytes.
        /// </summary>
        [Fact]
        public void A_format_chained_to_a_second_prints_both_copies_print_again_and_an_image_prints()
        {
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString();
            // The second format is saved before the first, so next_format_id already points at a
            // stored format when the first is saved.
            company.CallOk("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = second, name = "Office copy", vtype = 6, print_type = 2, format_data = Layout("Office") });
            company.CallOk("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = first, name = "Buyer copy", vtype = 6, print_type = 2, next_format_id = second, format_data = Layout("Buyer") });
            string pdf = Printed(company.Call("ABUtilityService", Print(sale[0], first)));
            Assert.Contains(first, pdf);
            Assert.Contains(second, pdf);
            pdf = Printed(company.Call("ABUtilityService", Print(sale[0], second).Replace("copies=1", "copies=3")));
            // Splitting on "/Type /Page " with its trailing space leaves "/Type /Pages" out, and n
            // markers give n+1 pieces: three page markers give 4 pieces, and 4 - 1 = 3.
            Assert.Equal(3, pdf.Split(new[] { "/Type /Page " }, StringSplitOptions.None).Length - 1);
            // The chain runs forward only: printing the second does not bring in the first.
            Assert.DoesNotContain(first, pdf);
            // With fileType=Image the file is expected to begin with these two bytes rather than a
            // PDF header.
            Assert.StartsWith("\xFF\xD8", Printed(company.Call("ABUtilityService", Print(sale[0], second).Replace("fileType=PDF", "fileType=Image"))));
        }

        /// <summary>
        /// Sets up company-level signing end to end, then prints the same invoice twice signed and
        /// once unsigned.
        /// </summary>
        [Fact]
        public void Invoice_printed_with_the_company_certificate_comes_back_signed()
        {
            // Makes a throwaway RSA-2048 key pair and a self-signed X.509 certificate with
            // BouncyCastle: issuer and subject are the same name and the certificate is signed
            // with the pair's own private key.
            var keys = new Org.BouncyCastle.Crypto.Generators.RsaKeyPairGenerator();
            keys.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), 2048));
            var pair = keys.GenerateKeyPair();
            var certificate = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            // The tick count gives each run a different serial number.
            certificate.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.ValueOf(DateTime.Now.Ticks));
            certificate.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Asha Traders"));
            certificate.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=Asha Traders"));
            // Valid from a day back to a year ahead, so the certificate is already in force when
            // the host signs.
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddYears(1));
            certificate.SetPublicKey(pair.Public);
            var store = new Org.BouncyCastle.Pkcs.Pkcs12StoreBuilder().Build();
            // The PKCS#12 store holds the private key under the alias company with the certificate
            // as its one-entry chain; it is saved with the same password later sent with the file,
            // which the host needs to open it.
            store.SetKeyEntry("company", new Org.BouncyCastle.Pkcs.AsymmetricKeyEntry(pair.Private), new[] { new Org.BouncyCastle.Pkcs.X509CertificateEntry(
                certificate.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", pair.Private))) });
            var pfx = new System.IO.MemoryStream();
            store.Save(pfx, "pfx-secret".ToCharArray(), new Org.BouncyCastle.Security.SecureRandom());

            string query = "enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId;
            // Read-modify-write: the whole general setup is fetched and sent back with only
            // digital_signature_required changed, so the other settings are kept.
            JObject setup = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyGeneralSetup?" + query));
            setup["digital_signature_required"] = (int)ABDigitalSignature.COMPANY_LEVEL;
            company.CallOk("ABConfigurationService", "Update_CompanyGeneralSetup?" + query + "&country=IN", setup);
            company.CallOk("ABConfigurationService", "SaveUpdate_DigitalSignatureSetup", new JObject { ["password"] = "pfx-secret",
                ["attachments"] = new JArray(new JObject { ["file_name"] = "company.pfx", ["base64string_attachment"] = Convert.ToBase64String(pfx.ToArray()) }) });
            string user = (string)company.LoggedIn["user_id"];
            // The user's allow_digital_signature permission is turned on the same
            // read-modify-write way, for this one company.
            JObject permission = JObject.Parse(company.CallOk("ABConfigurationService", "Display_UserPermission?user_id=" + user + "&company_id=" + company.CompanyId));
            permission["allow_digital_signature"] = true;
            company.CallOk("ABConfigurationService", "SaveUpdate_UserPermission?is_new_mode=false&user_id=" + user + "&company_id_list=" + Uri.EscapeDataString("[\"" + company.CompanyId + "\"]") + "&edit_company_id=" + company.CompanyId, permission);
            const string shared = "00000000-0000-4000-8000-000000000006";
            // Makes the shared format the default for vtype 6 and maps a signature box onto it at
            // x 350, y 60, 200 wide and 50 high.
            company.CallOk("ABConfigurationService", "SaveUpdate_PrintConfiguration?voucher_type=6", new JObject { ["default_format"] = new JObject { ["id"] = shared }, ["default_no_of_copies"] = 1,
                ["digi_sign_mapping"] = new JArray(new JObject { ["format"] = new JObject { ["id"] = shared }, ["xlocation"] = 350, ["ylocation"] = 60, ["height"] = 50, ["width"] = 200 }) });

            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // Signing twice checks that a second signed print of the same invoice also works; each
            // answer holds a PDF signature byte range starting at offset 0 and names the file as
            // the invoice id plus _sign.pdf.
            for (int i = 0; i < 2; i++)
            {
                JObject answer = company.Call("ABUtilityService", Print(sale[0], shared).Replace("digital_signature_selected=false", "digital_signature_selected=true"));
                Assert.Contains("/ByteRange [0 ", Printed(answer));
                Assert.Equal(sale[0] + "_sign.pdf", (string)answer["IDValue"]);
            }
            // With digital_signature_selected=false the same format prints without any signature.
            Assert.DoesNotContain("/ByteRange", Printed(company.Call("ABUtilityService", Print(sale[0], shared))));
        }

        /// <summary>
        /// A format naming itself as next format is refused with this message, and entry_type=ALL
        /// is refused as the target of a default.
        /// </summary>
        [Fact]
        public void A_format_chained_to_itself_and_a_default_for_no_menu_are_refused()
        {
            string format = Guid.NewGuid().ToString();
            JObject answer = company.Call("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = format, next_format_id = format, name = "Loop", vtype = 6, format_data = Layout("Loop") });
            Assert.Equal("Next format cannot be same as format itself", (string)answer["Message"]);
            Assert.Equal((int)APIReturnCode.InvalidInput, (int)company.Call("ABUtilityService", "UpdateDefaultPrintFormat?entry_type=ALL&format_id=" + format)["ReturnCode"]);
            // The refused save left nothing in the list.
            Assert.Null(Listed(format));
        }

        /// <summary>
        /// Sample previews of the shared format with no voucher id must be PDFs that lack this
        /// company's GST number.
        /// </summary>
        [Fact]
        public void Sample_previews_are_built_for_the_shared_formats_and_carry_no_company_of_a_tenant()
        {
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            Printed(company.Call("ABUtilityService", Print(sale[0], "")));
            CompanyFixture.Ok(company.Call("ABUtilityService", "GetSampleDocumentPrint"));
            // Runs twice so a second preview of the same format is also checked.
            for (int i = 0; i < 2; i++)
            {
                string preview = Printed(company.Call("ABUtilityService", "GetSampleDocumentPreview?format_id=00000000-0000-4000-8000-000000000006&voucher_id=&vtype=SALES_INVOICE"));
                Assert.StartsWith("%PDF", preview);
                Assert.DoesNotContain(company.Scalar("select vat_gst_no from ent_company where id = @c"), preview);
            }
        }

        /// <summary>
        /// A format written straight into ab_print_format is moved out by
        /// InsertPrintFormatInEnterprise, then pulled and marked through the offline utility
        /// endpoints.
        /// </summary>
        [Fact]
        public void Offline_utility_moves_a_desktop_format_to_the_shared_ones_pulls_it_and_marks_it_bad()
        {
            string format = Guid.NewGuid().ToString(), name = "zz desktop " + format.Substring(0, 8);
            // Inserted with SQL rather than SavePrintFormat so the row sits in ab_print_format
            // itself; the name carries the id's first 8 chars.
            company.Scalar("insert into ab_print_format (id, name, vtype, print_type, format_data) values ('" + format + "', '" + name + "', 6, 2, '<x/>')");
            CompanyFixture.Ok(company.Call("ABDataService", "InsertPrintFormatInEnterprise"));
            // After the move the row is gone from ab_print_format and shows in the offline utility
            // list with inactive 0.
            Assert.Equal("0", company.Scalar("select count(*) from ab_print_format where id = '" + format + "'"));
            Assert.Contains(JArray.Parse(company.CallOk("ABUtilityService", "GetPrintFormatInOfflineUtility")), r => (string)r["id"] == format && (int)r["inactive"] == 0);

            // Every listed id but the new one is sent as id_exist, so the pull should return only
            // the format the caller lacks; Single fails on none or more.
            string others = string.Join(",", JArray.Parse(company.CallOk("ABUtilityService", "GetPrintFormatInOfflineUtility")).Select(r => (string)r["id"]).Where(id => id != format));
            JArray pulled = (JArray)JObject.Parse(company.CallOk("ABUtilityService", "GetConstantDataFromServerPrintFormatOnly?id_exist=" + others))["Table"];
            Assert.Equal(format, (string)pulled.Single()["id"]);

            // Marks the format bad with is_format_good=false, a new name and a note sent as a JSON
            // string body; afterwards it has inactive 1, new_name Checked, and is absent from the
            // default format list for vtype 6.
            CompanyFixture.Ok(company.Call("ABUtilityService", "SavePrintFormatFromOfflineUtility?id=" + format + "&is_format_good=false&new_name=Checked", new JValue("Does not load")));
            JToken marked = JArray.Parse(company.CallOk("ABUtilityService", "GetPrintFormatInOfflineUtility")).Single(r => (string)r["id"] == format);
            Assert.Equal(1, (int)marked["inactive"]);
            Assert.Equal("Checked", (string)marked["new_name"]);
            Assert.DoesNotContain(JArray.Parse(company.CallOk("ABDataService", "GetDefaultPrintFormatList?vtype=6&sub_type=0")), r => (string)r["id"] == format);
        }

        /// <summary>
        /// GetAllPrintFormat writes formats out as PDF files in a folder beside the host's
        /// executable; its answer is not checked.
        /// </summary>
        [Fact]
        public void Every_format_of_the_databases_is_laid_out_into_a_file_of_its_own()
        {
            string format = Guid.NewGuid().ToString(), name = "Extract " + format.Substring(0, 8);
            company.CallOk("ABUtilityService", "SavePrintFormat", new AbPrintFormat { id = format, name = name, vtype = 6, print_type = 2, format_data = Layout("Extract") });
            company.Call("ABUtilityService", "GetAllPrintFormat");
            // The format is deleted before the file is looked up, so the file written earlier must
            // outlive the deletion.
            company.CallOk("ABUtilityService", "DeleteDocumentPrintFormat?vtype=6&format_id=" + format);
            // The pattern ends in _<enterprise id>_<format name>.pdf, and the name holds a fresh
            // id fragment, so Single expects exactly one matching file.
            string file = System.IO.Directory.GetFiles(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(company.Host.Exe), "FILE_REPORT_TYPE_PRINT_FORMAT", "0006", "Custom"),
                "*_" + company.LoggedIn["enterprise_id"] + "_" + name + ".pdf").Single();
            Assert.StartsWith("%PDF", System.IO.File.ReadAllText(file));
        }

        /// <summary>
        /// Runs raw SQL on the company's online database through the desktop print endpoint.
        /// </summary>
        [Fact]
        public void Desktop_print_query_runs_on_the_company_database()
        {
            string[] sale = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            // The SQL goes as a JSON string body; rows come back as XML text in Message, one
            // element per column such as <id>...</id>.
            JObject answer = company.Call("ABDataService", "GetDataForDocumentPrintInDesktopOnline?company_id=" + company.CompanyId + "&dbType=Online",
                new JValue("select id, vtype from tr_invoice where id = '" + sale[0] + "'"));
            Assert.Equal((int)APIReturnCode.Success, (int)answer["ReturnCode"]);
            Assert.Contains("<id>" + sale[0] + "</id>", (string)answer["Message"]);
            // A query matching no row answers with the message Blank Dataset.
            Assert.Equal("Blank Dataset", (string)company.Call("ABDataService", "GetDataForDocumentPrintInDesktopOnline?company_id=" + company.CompanyId + "&dbType=Online",
                new JValue("select id from tr_invoice where id = '" + Guid.NewGuid() + "'"))["Message"]);
        }
    }
}
