/*
 * Supplies hard-coded Indian state payroll deductions: a labour welfare fund rule chosen by a
 * four-digit string state code and effective date, and monthly profession tax slabs chosen by an
 * integer state code. When that integer code is zero, it is looked up from the state's id in the
 * online database. GetProfessionTaxAmountMmonthly gets the slab list from
 * GetProfessionTaxSlabMonthly, serializes it to JSON for the caller, then returns the amount of
 * the first slab whose range holds the income. Date thresholds are tested newest first, so the
 * latest schedule that applies wins, and the methods keep no state of their own between calls.
 */
using System;
using System.Collections.Generic;
using ABGeneral;
using MySql.Data.MySqlClient;

namespace ABServer {

	internal static partial class FABHRPayroll {

	/// <summary>
	/// Returns a fresh rule on each call, or null for any state code not listed, so callers must
	/// check for null. EffectiveFrom picks the schedule by date and, for some states, by month;
	/// calculate_on is read only for codes 0024 and 0027, and employee_per is non-zero only for
	/// 0006, at 0.20.
	/// </summary>
	internal static ABHR_LWFRule GetHR_LWFRule(string state_code, DateTime EffectiveFrom, double calculate_on) {
		ABHR_LWFRule o = new ABHR_LWFRule();
		switch (state_code) {
		default: //nothing found
			return null;
		case "0003": //Andhra Pradesh
			o.employee_maximum_amount=5;
			o.employer_maximum_amount=20;
			o.employee_per=0;
			break;
		case "0004"://Arunanchal Pradesh.
			o.employee_maximum_amount=5;
			o.employer_maximum_amount=20;
			o.employee_per=0;
			break;
		case "0006"://Chandigarh.
			// Thresholds run newest first, so the order matters: an EffectiveFrom of 2022-05-10
			// fails the 2023 test, passes the 2020-12-28 test and gets 25 and 50; swapping the
			// branches would let the older rule shadow the newer one.
			if (EffectiveFrom >= new DateTime(2023,01,01)) { //from 2023 onwards
				o.employee_maximum_amount = 31;
				o.employer_maximum_amount = 62;
				o.employee_per = 0.20;
			} else if (EffectiveFrom >= new DateTime(2020,12,28)) { //from 2021 onwards
				o.employee_maximum_amount = 25;
				o.employer_maximum_amount = 50;
				o.employee_per = 0.20;
			} else {
				o.employee_maximum_amount = 10;
				o.employer_maximum_amount = 20;
				o.employee_per = 0.20;
			}
			break;
		case "0007"://Chattisgarh.
			o.employee_maximum_amount=0.75;
			o.employer_maximum_amount=2.25;
			o.employee_per=0;
			break;
		case "0019"://Haryana
			// Only the employer amount changes across the threshold, from 6 before 2020-12-28 to
			// 15 on or after it; the employee amount stays 3.
			if (EffectiveFrom >= new DateTime(2020,12,28)) { //from 2021 onwards
				o.employee_maximum_amount=3;
				o.employer_maximum_amount=15;
				o.employee_per=0;
			} else {
				o.employee_maximum_amount=3;
				o.employer_maximum_amount=6;
				o.employee_per=0;
			}
			break;
		case "0022"://Karnataka
			o.employee_maximum_amount=15;
			o.employer_maximum_amount=45;
			o.employee_per=0;
			break;
		case "0023"://Kerala
			o.employee_maximum_amount=10;
			o.employer_maximum_amount=30;
			o.employee_per=0;
			break;
		case "0024"://Madhya Pradesh.
			// The income test comes before the month test, so income above 3500 yields zero in
			// every month; exactly 3500 in June or December yields 6 and 12, and any other month
			// yields zero.
			if (calculate_on > 3500) {
				o.employee_maximum_amount=0;
				o.employer_maximum_amount=0;
			} else if ((EffectiveFrom.Month == 6) || (EffectiveFrom.Month == 12)) {
				o.employee_maximum_amount=6;
				o.employer_maximum_amount=12;
			} else {
				o.employee_maximum_amount=0;
				o.employer_maximum_amount=0;
			}
			// Set once after the branches because none of them assigns it.
			o.employee_per=0;
			break;
		case "0027"://Maharashtra
			// Three schedules, newest first. From July 2024 only the month counts. Between
			// 2020-12-28 and June 2024 both income and month count: calculate_on 5000 gives 12 and
			// 18 in June, 13 and 18 in December, and zero otherwise. Earlier dates get a flat 18
			// and 54 in any month.
			if (EffectiveFrom >= new DateTime(2024,07,01)) { //from 2024 July onwards
				if ((EffectiveFrom.Month == 6) || (EffectiveFrom.Month == 12)) {
					o.employee_maximum_amount = 25;
					o.employer_maximum_amount = 75;
				} else {
					o.employee_maximum_amount = 0;
					o.employer_maximum_amount = 0;
				}
				o.employee_per = 0;
			} else if (EffectiveFrom >= new DateTime(2020,12,28)) { //from 2021 onwards
				if (calculate_on <= 3000) {
					if ((EffectiveFrom.Month == 6) || (EffectiveFrom.Month == 12)) {
						o.employee_maximum_amount = 6;
						o.employer_maximum_amount = 18;
					} else {
						o.employee_maximum_amount = 0;
						o.employer_maximum_amount = 0;
					}
				} else {
					if (EffectiveFrom.Month == 6) {
						o.employee_maximum_amount = 12;
						o.employer_maximum_amount = 18;
					} else if (EffectiveFrom.Month == 12) {
						o.employee_maximum_amount = 13;
						o.employer_maximum_amount = 18;
					} else {
						o.employee_maximum_amount = 0;
						o.employer_maximum_amount = 0;
					}
				}
				o.employee_per = 0;
			} else {
				o.employee_maximum_amount=18;
				o.employer_maximum_amount=54;
				o.employee_per=0;
			}
			break;
		case "0028"://Manipur
			o.employee_maximum_amount=30;
			o.employer_maximum_amount=70;
			o.employee_per=0;
			break;
		case "0029"://Meghalaya
			o.employee_maximum_amount=20;
			o.employer_maximum_amount=40;
			o.employee_per=0;
			break;
		case "0030": //Mizoram
			if (EffectiveFrom >= new DateTime(2020,12,28)) { //from 2021 onwards
				o.employee_maximum_amount = 120;
				o.employer_maximum_amount = 360;
				o.employee_per = 0;
			} else {
				o.employee_maximum_amount = 120;
				o.employer_maximum_amount = 360;
				o.employee_per = 0;
			}
			break;
		case "0032"://Nagaland
			o.employee_maximum_amount=50;
			o.employer_maximum_amount=50;
			o.employee_per=0;
			break;
		case "0033"://Odissa
			o.employee_maximum_amount=20;
			o.employer_maximum_amount=40;
			o.employee_per=0;
			break;
		case "0036"://Punjab
			o.employee_maximum_amount=2;
			o.employer_maximum_amount=5;
			o.employee_per=0;
			break;
		}
		// Every listed case breaks here with o filled in; only the default case returns null.
		return o;
	}

	/// <summary>
	/// Builds one state's slab table as of as_on, listed in ascending order of lower bound. An
	/// unknown state gives an empty list, and so does an as_on earlier than every threshold of a
	/// state whose schedules all start at a date. GetProfessionTaxAmountMmonthly turns an empty
	/// list into zero tax. for_women is read only in case 27.
	/// </summary>
	internal static   List<ProfessionalTaxInfo> GetProfessionTaxSlabMonthly(APIExtendedData apiData, DateTime as_on,int state_code, string state_id, bool for_women) {
		List<ProfessionalTaxInfo> l=new List<ProfessionalTaxInfo>();
		// Serves as the open upper bound of each state's top slab, large enough that any income
		// falls at or below it.
		double dmax = 9999999999d;
		string pSQLStatement;
		// A zero state_code means the caller supplies only state_id, so the code_no of the
		// matching mst_state row is used instead. A null state_id is escaped as an empty string.
		// If the query returns no usable data, state_code stays zero, the default case is taken
		// and the list stays empty.
		if (state_code == 0) {
			System.Data.DataSet ds = FABDataService.GetMisc(apiData,
				"select code_no from mst_state where id = '" + MySqlHelper.EscapeString(state_id ?? "") + "'", DatabaseType.Online, out pSQLStatement, true);
			if (!AbValidateData.IsNotValidDataSet(ds)) { //found
				// Only the first row is read if several rows match.
				state_code = ABConvert.ToInt32(ds.Tables[0].Rows[0]["code_no"]);
			}
		}
		switch (state_code) {
		default : //nothing found
			break;
		case 10: //Karnataka
			// Every date test uses >= against midnight of the threshold day, so an as_on on that
			// day already takes the newer schedule.
			if (as_on>=new DateTime(2022,9,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,300000,0000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,300001,500000,1000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,500001,1000000,2000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,1000001,dmax,2500d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,25000,0000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001,41666,83.33d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,41667,83333,166d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,83334,dmax,208.33d,0,0d));
			}
			break;
		case 11: //Kerela
			l.Add(new ProfessionalTaxInfo(state_code,state_id,0,20000,0000d,0,0d));
			l.Add(new ProfessionalTaxInfo(state_code,state_id,20001,30000,125.00d,0,0d));
			l.Add(new ProfessionalTaxInfo(state_code,state_id,30001,40000,150.00d,0,0d));
			l.Add(new ProfessionalTaxInfo(state_code,state_id,40001,dmax,200.00d,0,0d));
			break;
		// The newer schedule replaces six slabs with three, each lower bound one above the
		// previous upper bound.
		case 16: // Meghalaya
			if (as_on>=new DateTime(2022,9,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,7500,0000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,7501,15000,1800d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001,dmax,2496.00d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,5000,0000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,5001,7000,70d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,7001,9000,120d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,9001,12000,140d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12001,15000,190d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001,dmax,208d,0,0d));
			}
			break;
		case 17: //Maharashtra.
			if (as_on>=new DateTime(2022,9,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,50000,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,50001,75000.00d,200.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,75001,100000.00d,300.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,100001,150000.00d,500.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,150001,200000.00d,750.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,200001,250000.00d,1000.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,250001,300000.00d,1250.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,300001,350000.00d,1500.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,350001,400000.00d,1800.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,400001,450000.00d,2100.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,450001,500000.00d,2400.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,500001,dmax,2500.00d,3,212.00d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,4166,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,4167,6250,16.50,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,6251,8333,25.00,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,8334,12500,41.50d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12501,16666,62.50d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,16667,20833,83.30d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20834,25000,104.16d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001,29166,125.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,29167,33333,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,33334,37500,175.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,37501,41666,200.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,41667,dmax,208.00d,3,212.00d));
			}
			break;
		case 18: //Odessa/Odisha
			// Odisha has a single schedule, so an as_on before 2017-04-01 yields no slabs and
			// therefore zero tax.
			if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,10000,0000d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10001,14999.00d,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15000,24999.00d,180.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25000,dmax,208.00d,3,212.00d));
			}
			break;
		case 19: //Punjab
			if (as_on>=new DateTime(2022,9,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,10000,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10001,15000.00d,110.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001,25000.00d,130.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001,40000.00d,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,40001.00d,dmax,200.00d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,8500.00d,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,8501.00d,10000.00d,90.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10001,15000.00d,110.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001,25000.00d,130.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001,40000.00d,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,40001.00d,dmax,200.00d,0,0d));
			}
			break;
		case 20: //Rajasthan
			if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00d,25000.00d,000.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001.00d,41666.00d,100.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,41667.00d,66666.00d,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,66667.00d,83333.00d,175.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,83334.00d,dmax,208.00d,3,212.00d));
			}
			break;
		case 21: //Sikkim
			if (as_on>=new DateTime(2022,9,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,13333.333333333334,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,13333.416666666666,25000.000000000000,125.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25000.083333333332,dmax,200.00d,3,300.00d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0000.00d,13304.00d,00.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,13305.00d,25000.00d,125.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001.00d,dmax,200.00d,3,300.00d));
			}
			break;
		case 22://Tamil Nadu
			// Three schedules are checked newest first. From 2024-02-14 the table has four slabs
			// instead of five, and the top one starts just above 20833.33 rather than just above
			// 25000.
			if (as_on>=new DateTime(2024,02,14,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,12500,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12500.083333333334,16666.666666666668,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,16666.75,20833.333333333332,200.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20833.416666666668,dmax,208.00d,0,0d));
            } else if (as_on>=new DateTime(2022,9,1,0,0,0)) {
                l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,12500.00,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12500.083333333334,16666.666666666668,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,16666.75,20833.333333333332,180.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20833.416666666668,25000.00,190.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25000.083333333332,dmax,200.00d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,12500.00,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12501.00,16667.00d,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,16668.00,20833.00d,180.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20834.00,25000.00d,190.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,25001.00d,dmax,200.00d,0,0d));
			}
			break;
		case 23: //Telangana
			if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,12500,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12501,14999.00d,125.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15000,dmax,208.00d,3,212.00d));
			}
			break;
		case 24: //Tripura
			// Two dated schedules; an as_on before 2017-04-01 matches neither and leaves the list
			// empty.
			if (as_on>=new DateTime(2022,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,12000.00,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12001.00,dmax,200.00d,0,0d));
			} else if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0,5999.00,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,6000,8999.00d,80.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,9000,11999.00,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12000,dmax,200.00d,0,0d));
			}
			break;
		case 27: //West Bengal
			if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				// Women get a zero band up to 10000, while others pay 175 between 7501 and 10000;
				// both tables share the same top slab.
				if(for_women) {
					l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,10000.00,0,0,0d));
					l.Add(new ProfessionalTaxInfo(state_code,state_id,10001,dmax,200.00d,2,300.00d));
				} else {
					l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,7500.00,0,0,0d));
					l.Add(new ProfessionalTaxInfo(state_code,state_id,7501,10000.00,175.00d,0,0d));
					l.Add(new ProfessionalTaxInfo(state_code,state_id,10001,dmax,200.00d,2,300.00d));
				}
			}
			break;
		case 28: //Andhra Pradesh
			if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,15000,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001,20000.00d,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20001,dmax,200.00d,0,0d));
			}
			break;
		case 29: //Arunanchal Pradesh
			if (as_on>=new DateTime(2017,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,15000,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001,dmax,200.00d,0,0d));
			}
			break;
		case 32: //Telangana BIG MESS
			if (as_on>=new DateTime(2022,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,1999.00,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,2000.00,2999.8333333333335,20.0d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,3000.00,4999.8333333333330,30.0d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,5000.00,7499.8333333333330,50.0d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,7500.00,9999.8333333333340,75.0d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10000.00,12499.8333333333340,100.0d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12500.00,16666.5000000000000,125.0d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,16666.666666666668,20833.1666666666680,166.66666666666666d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20833.3333333333320,dmax,208.33333333333334d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,1999.00,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,2000.00,2999.00,20.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,3000.00,4999.00,30.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,5000.00,7499.00,50.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,7500.00,9999.00,75.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10000.00,12499.00,100.00d,0,0d));
                l.Add(new ProfessionalTaxInfo(state_code,state_id,12500.00,16666.00,125.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,16667.00,20833.00,166.67d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20834.00,dmax,208.00d,0,0d));
			}
			break;
		case 33://Telangana BIG MESS
			// From 2018-04-01 the six slabs are contiguous; earlier dates use the list below,
			// whose two top slabs overlap and rely on list order.
			if (as_on>=new DateTime(2018,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,3500.00,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,3501.00,5000.00,22.50,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,5001.00,7500.00,52.50d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,7501.00,10000.0,115.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10001.00,12500.00,171.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,12501.0,dmax,208.00d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,3500.00,0.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,3501.00,5000.00,16.66d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,5001.00,9000.00,40.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,9001.00,10000.00,85.00d,0,0d));
				// This slab covers 10001 to 12500 and, being earlier in list order, wins over the
				// next entry. Matching above 12500 falls through to the next entry.
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10001.00,12500.00d,126.67d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,10001.00,dmax,182.50d,0,0d));
			}
			break;
		case 36: //Himachal Pradesh
			// The newer schedule splits the older single taxed slab at 20000, so incomes from
			// 15001 to 20000 drop from 200 to 150.
			if (as_on>=new DateTime(2022,4,1,0,0,0)) {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,15000.00,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001.00,20000.00,150.00d,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,20001.00,dmax,200.00d,0,0d));
			} else {
				l.Add(new ProfessionalTaxInfo(state_code,state_id,0.00,15000.00,0,0,0d));
				l.Add(new ProfessionalTaxInfo(state_code,state_id,15001.00,dmax,200.00d,0,0d));
			}
			break;
		}
		// The list is never null, only possibly empty.
		return l;
	}


    /// <summary>
    /// Returns zero with json_data empty when the state has no slabs for as_on. Otherwise json_data
    /// holds the whole slab list, even when no slab matches. For example, Kerala (11) with
    /// calculate_on 35000 skips the first two slabs and stops at the one built as 30001 to 40000,
    /// returning its tax_amount.
    /// </summary>
    internal static  double GetProfessionTaxAmountMmonthly(APIExtendedData apiData, DateTime as_on, int for_month, int state_code, string state_id, double calculate_on, bool for_women, out string json_data) {
		json_data="";
		List<ProfessionalTaxInfo> l = GetProfessionTaxSlabMonthly(apiData,as_on,state_code, state_id,for_women);
		if (l.Count<=0) {
			return 0;
		}
		// Serialized before matching so the caller receives the exact table the amount was drawn
		// from.
		json_data=ABConvert.ClassToJson(l); // save it before sending
        // Scans in list order and returns on the first slab whose inclusive range holds
        // calculate_on, so where slabs overlap the earlier entry wins.
        foreach(ProfessionalTaxInfo x in l) {
			if (x.from_amount <= calculate_on && x.to_amount>=calculate_on ) {
				// The special amount replaces the regular one only when all four tests pass. A
				// for_month of 0, a slab whose special_month is 0, or a zero special_amount all
				// fall back to tax_amount.
				if (for_month!= 0 && x.special_month!=0 && for_month==x.special_month && x.special_amount !=0) {
					return x.special_amount;
				} else {
					return x.tax_amount;
				}
			}
		}
		// Reached when no slab encloses calculate_on, for instance a negative value below a lowest
		// bound of zero.
		return 0;
	}
	}
}
