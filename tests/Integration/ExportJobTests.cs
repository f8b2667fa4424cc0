using System;
using System.IO;
using ABGeneral;
using Newtonsoft.Json.Linq;
using StandIns;
using Tests.Server;
using Xunit;

namespace Tests.Integration
{
    /// <summary>Returns and exports to outside services through the running host, each against its stand-in.</summary>
    [Collection("Company")]
    public class ExportJobTests
    {
        private readonly CompanyFixture company;

        public ExportJobTests(CompanyFixture company)
        {
            this.company = company;
        }

        [Fact]
        public void ExpressTDS_account_signed_up_with_its_OTP_opens_the_returns_of_the_companys_TAN()
        {
            string tag = Guid.NewGuid().ToString("N");
            string mobile = "9" + (Math.Abs(tag.GetHashCode()) % 1000000000).ToString("D9");
            string tan = "BLRA" + (Math.Abs(tag.GetHashCode()) % 90000 + 10000) + "E";
            JObject basic = JObject.Parse(company.CallOk("ABConfigurationService", "Display_CompanyBasicSetup?company_id=" + company.CompanyId));
            basic["tan"] = tan;
            company.CallOk("ABConfigurationService", "Update_CompanyBasicSetup?enterprise_id=" + company.LoggedIn["enterprise_id"] + "&company_id=" + company.CompanyId, basic);
            StandInRouter router = new StandInRouter(TextWriter.Null);
            using (StandInServer tds = OutsideServices.Start(company, router, "express_tds_url"))
            {
                string verification = company.CallOk("ABDataService", "ExpressTDS_GetOTPForSignup?mobile_no=" + mobile + "&email=tds." + tag + "@example.com");
                JObject setup = new JObject { ["mobile_no"] = mobile, ["email"] = "tds." + tag + "@example.com", ["full_name"] = "Asha Rao", ["password"] = "Tds#" + tag.Substring(0, 8) };

                // A mistyped OTP signs nothing up.
                string otp = router.ExpressTds.SentOtp[mobile];
                JObject refused = company.Call("ABDataService", "ExpressTDS_Signup?otp=" + (otp == "111111" ? "222222" : "111111") + "&otp_verification_id=" + verification, setup);
                Assert.NotEqual((int)APIReturnCode.Success, (int)refused["ReturnCode"]);
                Assert.Contains("Invalid OTP", (string)refused["Message"]);
                Assert.Empty(router.ExpressTds.Accounts);

                company.CallOk("ABDataService", "ExpressTDS_Signup?otp=" + otp + "&otp_verification_id=" + verification, setup);
                Assert.Equal((string)basic["company_name"], router.ExpressTds.Accounts[mobile].Organization);
                Assert.False(string.IsNullOrEmpty(company.CallOk("ABDataService", "ExpressTDS_Login")));

                // The account's deductor of the company's TAN gives the page of its returns, and is kept for the next calls.
                router.ExpressTds.Accounts[mobile].Deductors.Add(new JObject { ["id"] = "ded" + tag.Substring(0, 6), ["tan"] = tan, ["name"] = "Asha Rao" });
                string page = company.CallOk("ABDataService", "ExpressTDS_GetTDSReturnDetail");
                Assert.EndsWith("/app/deductors/ded" + tag.Substring(0, 6) + "/returns", page);
                Assert.Equal("ded" + tag.Substring(0, 6), company.Scalar("select deductor_id from con_setup_general where company_id = @c"));
            }
        }
    }
}
