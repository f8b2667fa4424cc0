/*
 * Reads a CSV-like bank statement, sent as base64, into statement lines through the company's
 * Gemini integration, using a local Gemini server that accepts only the keys added to
 * router.Gemini.Keys. Each test first saves a key with SaveUpdate_Integration_Config under
 * IntType=GeminiAgent and then posts the file to GetBankStatementThroughGemini. The second test
 * also saves the lines it gets back under a fresh bank id and reads them again as pending.
 */
using System;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>
    /// A bank statement file read into statement lines through the company's Gemini setup (against the Gemini stand-in).
    /// </summary>
    [Collection("Company")]
    public class BankStatementJob5Tests
    {
        private readonly CompanyFixture company;

        public BankStatementJob5Tests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void Bank_statement_file_is_read_into_its_lines_with_the_company_key()
        {
            var router = new StandInRouter(Console.Out);
            router.Gemini.Keys.Add("gm-key-5");
            JObject file = new JObject
            {
                ["file_name"] = "statement.txt",
                ["base64string_attachment"] = Convert.ToBase64String(Encoding.UTF8.GetBytes("Date,Type,Amount,Cheque,Narration,Ref\n02/12/2026,CR,4500.00,,NEFT ASHA TRADERS,N1234\n03/12/2026,DR,25,,CHARGES,C77\n")),
            };
            using (StandInServer gemini = OutsideServices.Start(company, router, "gemini_url"))
            {
                // Saves the given key before every read, so each read uses the key saved just
                // before it. The body is a JSON string holding the serialized {api_key} object,
                // not the object itself.
                Func<string, JObject> read = key =>
                {
                    company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=GeminiAgent", JToken.FromObject(JsonConvert.SerializeObject(new { api_key = key })));
                    return company.Call("ABDataService", "GetBankStatementThroughGemini", file);
                };
                JArray lines = JArray.Parse(CompanyFixture.Ok(read("gm-key-5")));
                // CR maps to debit_credit 1 and DR to 0, and 4500.00 cast to double prints as
                // 4500, so the first CSV row yields "02/12/2026 1 4500 N1234".
                Assert.Equal("02/12/2026 1 4500 N1234|03/12/2026 0 25 C77", string.Join("|", lines.Select(l => (string)l["txn_date"] + " " + (int)l["debit_credit"] + " " + (double)l["amount"] + " " + (string)l["trans_id"])));
                // gm-other was never added to the key list, so this read fails and its message
                // carries the server's refusal.
                Assert.Contains("API key not valid", (string)read("gm-other")["Message"]);
            }
        }

        [Fact]
        public void Bank_statement_lines_read_through_Gemini_keep_their_dates_and_are_pending()
        {
            var router = new StandInRouter(Console.Out);
            router.Gemini.Keys.Add("gm-key-79");
            // A new Guid as the bank id keeps the pending query below limited to the two lines
            // saved here.
            string bank = Guid.NewGuid().ToString(), text = "Date,Type,Amount,Cheque,Narration,Ref\n15/12/2026,CR,1200,,NEFT RAVI,G1\n15/12/2026,DR,300.5,445566,CHQ,G2\n";
            using (StandInServer gemini = OutsideServices.Start(company, router, "gemini_url"))
            {
                company.CallOk("ABConfigurationService", "SaveUpdate_Integration_Config?bank_id=&user_id=&IntType=GeminiAgent", JToken.FromObject(JsonConvert.SerializeObject(new { api_key = "gm-key-79" })));
                JArray lines = JArray.Parse(company.CallOk("ABDataService", "GetBankStatementThroughGemini", new JObject { ["file_name"] = "st79.txt", ["base64string_attachment"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(text)) }));
                company.CallOk("ABDataService", "SaveBankStatement?bank_id=" + bank + "&branch_id=", lines);
            }
            string pending = company.CallOk("ABDataService", "GetPendingBankStatement?bank_gl_id=" + bank + "&branch_id=&from_date=2026-12-15&to_date=2026-12-15");
            // The day-first 15/12/2026 must come back as 2026-12-15. The null check covers an
            // empty answer, and OrderBy makes the check independent of the order the lines come
            // back in.
            Assert.Equal("G1 2026-12-15|G2 2026-12-15", string.Join("|", JArray.Parse(pending ?? "[]").Select(l => (string)l["trans_id"] + " " + ((DateTime)l["value_date"]).ToString("yyyy-MM-dd")).OrderBy(x => x)));
        }
    }
}
