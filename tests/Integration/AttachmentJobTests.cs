/*
 * Saves a text attachment against a newly made sales invoice through the host's ABDataService and
 * reads it back, checking the name, the description and the exact bytes. The invoice id and number
 * returned by JobDocuments.SalesInvoice key both the save query and the display call, so the
 * attachment is tied to this test's own invoice.
 */
using System;
using System.Linq;
using System.Text;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>An attachment of a sales invoice saved through the running host and read back with its content.</summary>
    [Collection("Company")]
    public class AttachmentJobTests
    {
        private readonly CompanyFixture company;

        public AttachmentJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Attachment_of_an_invoice_is_saved_and_read_back()
        {
            string[] invoice = JobDocuments.SalesInvoice(company, OutsideServices.NewGstin("29"));
            byte[] content = Encoding.UTF8.GetBytes("Delivery receipt signed by the buyer on " + DateTime.Today.ToString("dd/MM/yyyy"));
            string save = "Save_Attachment?vid=" + invoice[0] + "&vtype=" + (int)AbMenuMaster.SalesInvoice + "&vno=" + invoice[1];

            // The content goes up as a data URI with a text/plain base64 prefix; the check at the
            // end expects only the decoded payload to be stored.
            company.CallOk("ABDataService", save, new JObject { ["file_name"] = "receipt.txt", ["description"] = "Signed receipt",
                ["base64string_attachment"] = "data:text/plain;base64," + Convert.ToBase64String(content) });
            JObject shown = company.Call("ABDataService", "Display_Attachment?id=" + invoice[0]);
            // Ok(shown) yields JSON text holding the file name and description, parsed apart from
            // the file content.
            JObject info = JObject.Parse(CompanyFixture.Ok(shown));
            Assert.Equal(new[] { "receipt.txt", "Signed receipt" }, new[] { (string)info["file_name"], (string)info["description"] });
            JToken file = shown["DocumentFile"];
            // DocumentFile may come back as a JSON array of byte numbers or as a base64 string;
            // either form becomes a byte array before comparing.
            byte[] read = file.Type == JTokenType.Array ? file.Select(b => (byte)(int)b).ToArray() : Convert.FromBase64String((string)file);
            Assert.Equal(content, read);
        }
    }
}
