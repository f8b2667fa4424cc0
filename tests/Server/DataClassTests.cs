/*
 * Builds ABGeneral data objects in memory, runs SetDefaultValuesAndCleanData on them and then
 * IsValid, and checks both what cleaning changed and what validation accepts; no host or database
 * takes part. Each test cleans before it validates, because the assertions rely on cleaned values
 * such as trimmed text, changed letter case and lists that were filled in. The sign-up cases share
 * one builder, so each failing case differs from a valid request by one field only.
 */
using System.Collections.Generic;
using ABGeneral;
using Xunit;

namespace Tests.Server
{
    /// <summary>Validation and cleaning of the ABGeneral data classes that the operations rely on.</summary>
    public class DataClassTests
    {
        /// <summary>
        /// Returns a new, complete sign-up on every call, so a test can spoil one field without
        /// touching the others; the email has spaces and capitals so that cleaning has something to
        /// change.
        /// </summary>
        private static AbICreateEnterprise SignUp()
        {
            return new AbICreateEnterprise
            {
                email_user_id = " Owner@Example.com ",
                password = "secret1",
                first_name = "Asha",
                last_name = "Rao",
                business_name = "Rao Traders",
                contact_number = "+919800000000",
                country = "IN",
            };
        }

        [Fact]
        public void RegistrationIsValidAcceptsACompleteSignUp()
        {
            AbICreateEnterprise e = SignUp();
            // Cleaning trims and lowercases the email and fills enterprise_name from
            // business_name, so IsValid runs on the cleaned values that the next assertions check.
            e.SetDefaultValuesAndCleanData();
            Assert.True(e.IsValid());
            Assert.Equal("owner@example.com", e.email_user_id);
            Assert.Equal("Rao Traders", e.enterprise_name);
        }

        [Fact]
        public void RegistrationIsValidRejectsMissingOrWrongData()
        {
            // Each bad copy is cleaned before IsValid so that only its one spoiled field can fail
            // it: a mail with no at sign, a three-letter password, a null first name, and a phone
            // number containing letters.
            AbICreateEnterprise bad_mail = SignUp();
            bad_mail.email_user_id = "owner.example.com";
            bad_mail.SetDefaultValuesAndCleanData();
            Assert.False(bad_mail.IsValid());

            AbICreateEnterprise short_password = SignUp();
            short_password.password = "abc";
            short_password.SetDefaultValuesAndCleanData();
            Assert.False(short_password.IsValid());

            AbICreateEnterprise no_name = SignUp();
            no_name.first_name = null;
            no_name.SetDefaultValuesAndCleanData();
            Assert.False(no_name.IsValid());

            AbICreateEnterprise bad_phone = SignUp();
            bad_phone.contact_number = "98-abc";
            bad_phone.SetDefaultValuesAndCleanData();
            Assert.False(bad_phone.IsValid());
        }

        [Fact]
        public void CurrencyRatesNeedADateAndPositiveRates()
        {
            // The currency code is given in lowercase; cleaning turns it into "USD", as the second
            // assertion checks.
            AbCurrencyConversionRate rate = new AbCurrencyConversionRate
            {
                effective_from = "2024-04-01",
                rate_detail = new List<AbCurrencyConversionRateDetail> { new AbCurrencyConversionRateDetail { currency_code = "usd", rate = 83.2 } },
            };
            rate.SetDefaultValuesAndCleanData();
            Assert.Equal(APIReturnCode.OK, rate.IsValid(AbMenuMaster.CurrencyConversionRate, false).ReturnCode);
            Assert.Equal("USD", rate.rate_detail[0].currency_code);

            // A zero rate must fail; the rate is set back to 83.2 before effective_from is
            // blanked, so that the second failure comes from the empty date alone.
            rate.rate_detail[0].rate = 0;
            Assert.NotEqual(APIReturnCode.OK, rate.IsValid(AbMenuMaster.CurrencyConversionRate, false).ReturnCode);
            rate.rate_detail[0].rate = 83.2;
            rate.effective_from = "";
            Assert.NotEqual(APIReturnCode.OK, rate.IsValid(AbMenuMaster.CurrencyConversionRate, false).ReturnCode);
        }

        [Fact]
        public void AgeingBracketsAreStoredAsSixLimits()
        {
            AbICompanyGeneralSetup setup = new AbICompanyGeneralSetup();
            // SetAgeing pads a comma list to six limits with zeros, so "30,60,90" gives 30, 60,
            // 90, 0, 0, 0, and GetAgeingString writes all six back.
            List<int> ageing = setup.SetAgeing("30,60,90");
            Assert.Equal(new List<int> { 30, 60, 90, 0, 0, 0 }, ageing);
            Assert.Equal("30,60,90,0,0,0", setup.GetAgeingString(ageing));

            setup.base_currency_code = "INR";
            // With the base currency set, only the ageing changes between the two IsValid calls:
            // limits out of order (60 before 30) fail, and after SetDefaultAgeing on the same list
            // the setup passes.
            setup.customer_ageing = setup.SetAgeing("60,30");
            Assert.NotEqual(APIReturnCode.OK, setup.IsValid().ReturnCode);
            setup.SetDefaultAgeing(setup.customer_ageing);
            Assert.Equal(APIReturnCode.OK, setup.IsValid().ReturnCode);
        }

        [Fact]
        public void CleaningFillsTextListsAndPositions()
        {
            AbIExpenseClaimProcess claim = new AbIExpenseClaimProcess();
            claim.cheque_no = "  123 ";
            claim.ledger_attribute_list = null;
            // Cleaning trims cheque_no to "123" and replaces the null ledger_attribute_list with
            // five entries whose ids are empty strings; the claim still has none of its required
            // data, so IsValid does not return OK.
            claim.SetDefaultValuesAndCleanData();
            Assert.Equal("123", claim.cheque_no);
            Assert.Equal(5, claim.ledger_attribute_list.Count);
            Assert.Equal("", claim.ledger_attribute_list[4].id);
            Assert.NotEqual(APIReturnCode.OK, claim.IsValid(AbMenuMaster.ExpenseClaimProcess, false).ReturnCode);
        }
    }
}
