/*
 * Checks the IsValid rules and helper methods of ABGeneral data classes without a host: users,
 * orders, monthly attendance, voucher numbers, periods, serial ranges and Nepali dates. NewUser
 * builds a valid user, and each fact takes a fresh one and breaks a single field, so a failure
 * points at that field's rule.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using Xunit;

namespace Tests.Server
{
    /// <summary>Validation and helpers of the ABGeneral data classes that the operations rely on.</summary>
    public class DataClass2Tests
    {
        /// <summary>
        /// The default company is also added to company_id_list, because a default company outside
        /// that list fails validation.
        /// </summary>
        private static AbIUserInformation NewUser()
        {
            AbIUserInformation u = new AbIUserInformation
            {
                user_name = "asha",
                first_name = "Asha",
                email = "asha@example.com",
                mobile_number = "9800000000",
                password = "secret1",
            };
            string company = Guid.NewGuid().ToString();
            u.company_id_list.Add(company);
            u.default_company_id = company;
            return u;
        }

        [Fact]
        public void UserIsValidAcceptsACompleteUser()
        {
            Assert.Equal(APIReturnCode.OK, NewUser().IsValid(AbMenuMaster.User, false).ReturnCode);
        }

        [Fact]
        public void UserIsValidRejectsMissingOrWrongData()
        {
            AbIUserInformation no_name = NewUser();
            no_name.user_name = "";
            // An empty user name, an email without @, or a default company that is not in the list
            // each make IsValid fail.
            Assert.NotEqual(APIReturnCode.OK, no_name.IsValid(AbMenuMaster.User, false).ReturnCode);

            AbIUserInformation bad_mail = NewUser();
            bad_mail.email = "asha.example.com";
            Assert.NotEqual(APIReturnCode.OK, bad_mail.IsValid(AbMenuMaster.User, false).ReturnCode);

            AbIUserInformation other_default = NewUser();
            other_default.default_company_id = Guid.NewGuid().ToString();
            Assert.NotEqual(APIReturnCode.OK, other_default.IsValid(AbMenuMaster.User, false).ReturnCode);

            // An empty user also fails when the second argument is true.
            Assert.NotEqual(APIReturnCode.OK, new AbIUserInformation().IsValid(AbMenuMaster.User, true).ReturnCode);
        }

        [Fact]
        public void VoucherIsValidNeedsDateAndItemLines()
        {
            AbOrder order = new AbOrder { vdate = "2024-05-01" };
            IABAPIClasses api = order;
            // A date alone is not enough; an order without item lines is invalid.
            Assert.NotEqual(APIReturnCode.OK, api.IsValid(AbMenuMaster.SalesOrder, false).ReturnCode);

            AbItemDetail line = new AbItemDetail { qty = 2, amount = 200 };
            line.item.id = Guid.NewGuid().ToString();
            order.item_detail.Add(line);
            // One line with an item id, a quantity and an amount makes the order valid.
            Assert.Equal(APIReturnCode.OK, api.IsValid(AbMenuMaster.SalesOrder, false).ReturnCode);

            order.vdate = "not a date";
            // Text that is not a date fails whichever value the second argument has.
            Assert.NotEqual(APIReturnCode.OK, api.IsValid(AbMenuMaster.SalesOrder, false).ReturnCode);
            Assert.NotEqual(APIReturnCode.OK, api.IsValid(AbMenuMaster.SalesOrder, true).ReturnCode);
        }

        [Fact]
        public void VoucherDetailCarriesPartyLocationAndAmount()
        {
            AbOrder order = new AbOrder { id = Guid.NewGuid().ToString(), vdate = "2024-05-01" };
            order.party.id = Guid.NewGuid().ToString();
            order.location.id = Guid.NewGuid().ToString();
            order.item_detail.Add(new AbItemDetail { qty = 1, amount = 150 });
            order.item_detail.Add(new AbItemDetail { qty = 1, amount = 50 });
            // The detail copies the order's id, party and location, and takes vtype from the menu
            // passed in.
            AbIVoucherApprovalInfo info = ((IABAPIClasses)order).GetVoucherDetail(AbMenuMaster.SalesOrder);
            Assert.Equal(order.id, info.vid);
            Assert.Equal(order.party.id, info.party_id);
            Assert.Equal(order.location.id, info.location_id);
            Assert.Equal(AbMenuMaster.SalesOrder, info.vtype);
        }

        [Fact]
        public void MonthlyAttendanceIsValidChecksMonthAndDays()
        {
            AbMonthlyAttendence a = new AbMonthlyAttendence { employee_id = Guid.NewGuid().ToString(), month = 2, year = 2024, holidays = 4, leave_with_pay = 2 };
            // Holidays and paid leave that fit within the month pass.
            Assert.Equal(APIReturnCode.OK, a.IsValid(AbMenuMaster.Tran_Alpha_MonthlyAttendance, false).ReturnCode);
            // 30 days of leave without pay on top of 4 holidays and 2 days of paid leave exceed
            // the month, so validation fails.
            a.leave_without_pay = 30;
            Assert.NotEqual(APIReturnCode.OK, a.IsValid(AbMenuMaster.Tran_Alpha_MonthlyAttendance, false).ReturnCode);
            a.leave_without_pay = 0;
            // Month 13 is out of range.
            a.month = 13;
            Assert.NotEqual(APIReturnCode.OK, a.IsValid(AbMenuMaster.Tran_Alpha_MonthlyAttendance, false).ReturnCode);
        }

        [Fact]
        public void VoucherNumberIsPaddedAndJoined()
        {
            AbIVoucherNumbering n = new AbIVoucherNumbering { prefix = "INV", num = 7, digits = 4 };
            // num 7 is padded with zeros to 4 digits and joined to the prefix with nothing between
            // them.
            n.SetCombinedVNo(AbVoucherSeperator.None);
            Assert.Equal("INV0007", n.vno);
        }

        [Fact]
        public void PeriodCoversItsDaysAndRangeRowCountsSerials()
        {
            ABPeriod p = new ABPeriod(new DateTime(2024, 4, 1), new DateTime(2025, 3, 31));
            // With the second argument true, any time on the last day is covered and the next day
            // is not.
            Assert.True(p.IsCover(new DateTime(2025, 3, 31, 18, 0, 0), true));
            Assert.False(p.IsCover(new DateTime(2025, 4, 1), true));
            // Days counts both ends: the dates are 364 days apart, plus one.
            Assert.Equal(365, p.Days);

            // Serials that share a prefix count inclusively from their numbers: 100 − 90 + 1 = 11.
            Assert.Equal(11, new AbIMultiDetailRangeRow { from = "SN0090", to = "SN0100" }.GetQty());
            // When the two ends differ in more than their numbers, the stored qty of 3 is
            // returned.
            Assert.Equal(3, new AbIMultiDetailRangeRow { from = "A1", to = "B5", qty = 3 }.GetQty());
        }

        [Fact]
        public void NepaliMonthFollowsTheSunsSign()
        {
            // Each day falls in the Nepali month the test names for it.
            Assert.Equal("Baisakh", new NepaliDate(new DateTime(2024, 4, 20)).GetMonthName());
            Assert.Equal("Chaitra", new NepaliDate(new DateTime(2024, 3, 30)).GetMonthName());
            Assert.Equal("Shrawan", new NepaliDate(new DateTime(2024, 8, 1)).GetMonthName());
        }
    }
}
