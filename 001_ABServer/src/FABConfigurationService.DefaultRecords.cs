/*
 * Builds the standard records a new company is seeded with and appends each one to the caller's
 * lstSetData list as a SetDataInfo with positional query parameters. Tax codes depend on the
 * company's country, and the leave and receipt types are fixed. Each AddEditDelete master menu
 * gets its default rows and, unless its case clears a flag, a default-master link. CreateCOA
 * supplies the accounts that the closing cost-centre rows attach to. Five ids are fixed up front
 * and one state id is picked up while states are seeded, so rows built in different menu cases can
 * point at each other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ABServer.DataAccess;
using ABGeneral;
using Integration;

namespace ABServer
{
    static internal partial class FABConfigurationService
    {
        /// <summary>
        /// This method only appends to lstSetData, in this order: tax rows, whatever
        /// Save_GhanaTaxcodeMapping adds, three leave types, three receipt types, the per-menu
        /// rows, whatever CreateCOA adds, then cost centres. enterprise_id and company_id go out as
        /// Guid parameters on every row. CompanyBasicInfo supplies the country, address, state name
        /// and chart-of-accounts template, and currency is read only when the CURRENCY menu is
        /// seeded. A null CompanyBasicInfo or address fails at the first country comparison.
        /// </summary>
        internal static void InsertDefaultRecords(APIExtendedData apiData, string enterprise_id, string company_id, AbICompanyBasicInformation CompanyBasicInfo, AbCurrency currency, List<SetDataInfo> lstSetData)
        {
            // Enum.GetValues returns the members sorted by their numeric value, not in declaration
            // order. The switch below therefore visits the menus in that sorted order, and the
            // cross-menu dependency noted at spDefault_State relies on it.
            Array values = Enum.GetValues(typeof(ABGeneral.AbMenuMaster)).Cast<ABGeneral.AbMenuMaster>().Distinct().ToArray();

            // These ids are fixed before any row is built so rows can point at each other
            // whichever menu is visited first. The POS counter references the warehouse, cash
            // party and cash customer. The city references the state, and the branch and warehouse
            // reference the city and the company's state (the default state when none matched).
            var mstDefault_State = Guid.NewGuid().ToString();
            // This id is kept outside the menu loop, where company_object_id is recreated on each
            // pass. That lets the branch and warehouse rows name the default city whether CITY is
            // visited before or after them.
            var mstDefault_City = Guid.NewGuid().ToString();
            // The WAREHOUSE case uses this as its own row id, and the POS counter sends it as its
            // warehouse, so both agree whichever runs first.
            var mstDefault_Warehouse = Guid.NewGuid().ToString();
            // This id becomes the id of the "Cash Sales" party row and of PARTY_MASTER's
            // default-master link, and the POS counter row sends it too. If PARTY_MASTER does not
            // pass the workflow filter, the counter still sends this id although no party row is
            // built here.
            var mstDefault_CashParty = Guid.NewGuid().ToString();
            // The "Cash Sales" customer and CUSTOMER_MASTER's link use this id in the same way,
            // and the POS counter sends it as its cash customer.
            var mstDefault_CashCustomer = Guid.NewGuid().ToString();

            // This is filled only inside the STATE case, by matching address.state_name.
            // CUSTOMER_MASTER and PARTY_MASTER fall back to it when address.state is not a valid
            // GUID; BRANCH and WAREHOUSE take it as their state. If any of those menus is visited
            // before STATE, or no listed state name matches, the fallback is the empty string.
            var spDefault_State = "";
            // The tax loop below never reads sr_no. Its first reader is the leave-type loop, which
            // sets it to 1 again before use.
            var sr_no = 1;

            // Every country starts with the zero-rate "NIL Rated" entry; the country-specific
            // codes are appended after it.
            var lst_tax = new List<tax_info>();
            // NIL Rated is the one code every country receives. With mapping type None it never
            // yields a mapping row, whichever branch follows.
            lst_tax.Add(new tax_info("NIL Rated", "NA", 0, 0, 0, 0, 0, 0, ABMappingType.None));
            // The country checks are exact, case-sensitive string compares on the stored code, so
            // "in" would not match "IN" and would fall through to the Ghana, Nigeria and fallback
            // checks. Ghana and Nigeria are decided by FABDataService helpers rather than by a
            // literal here.
            if (CompanyBasicInfo.address.country == "IN")
            {
                // For "IN" the two split rates after the total always add up to it: 12 = 6 + 6, 18
                // = 9 + 9, 28 = 14 + 14, 40 = 20 + 20, and 5 = 2.50 + 2.50. Exempted and Non-GST
                // carry zero throughout.
                lst_tax.Add(new tax_info("TAX@12%", "T-12", 12, 6, 6, 0, 0, 0, ABMappingType.None));
                lst_tax.Add(new tax_info("TAX@18%", "T-18", 18, 9, 9, 0, 0, 0, ABMappingType.None));
                lst_tax.Add(new tax_info("TAX@28%", "T-28", 28, 14, 14, 0, 0, 0, ABMappingType.None));
                lst_tax.Add(new tax_info("TAX@40%", "T-40", 40, 20, 20, 0, 0, 0, ABMappingType.None));
                // TAX@5% under "IN" carries 2.50 and 2.50 after its total of 5, whereas the
                // fallback TAX@5% for other countries carries zeros in those places.
                lst_tax.Add(new tax_info("TAX@5%", "T-5", 5, 2.50, 2.50, 0, 0, 0, ABMappingType.None));
                lst_tax.Add(new tax_info("Exempted", "Ex", 0, 0, 0, 0, 0, 0, ABMappingType.None));
                // Codes go out at size 20 and names at size 50 in the SaveTax row. The longest
                // code in these lists is "NonGST", at six characters.
                lst_tax.Add(new tax_info("Non-GST", "NonGST", 0, 0, 0, 0, 0, 0, ABMappingType.None));
            }
            else if (FABDataService.IsGhanaCase(CompanyBasicInfo.address.country))
            {
                // A mapping type other than None makes this code also get a taxcode mapping row
                // further down. Ghana and Nigeria entries use it; the "IN" list and the fallback
                // list do not.
                lst_tax.Add(new tax_info("Standard", "T-15", 15, 0, 0, 2.50, 2.50, 1, ABMappingType.NonGSTInput));
                // Ghana's Flat code is "T-3", with a total of 3 and a 1 in the sixth numeric
                // argument, and it maps to NonGSTInputFlat. Nigeria repeats this entry exactly.
                lst_tax.Add(new tax_info("Flat", "T-3", 3, 0, 0, 0, 0, 1, ABMappingType.NonGSTInputFlat));
                // Ghana's Exempted entry uses code "T-0", not the "Ex" used under "IN". Unlike
                // IN's Exempted it carries the NonGSTExempt mapping type, so it does get a mapping
                // row.
                lst_tax.Add(new tax_info("Exempted", "T-0", 0, 0, 0, 0, 0, 0, ABMappingType.NonGSTExempt));
            }
            else if (FABDataService.IsNigeriaCase(CompanyBasicInfo.address.country))
            {
                // Nigeria's list is Ghana's without the Standard "T-15" entry. That gives three
                // tax rows, counting NIL Rated, and two mapping rows.
                lst_tax.Add(new tax_info("Flat", "T-3", 3, 0, 0, 0, 0, 1, ABMappingType.NonGSTInputFlat));
                lst_tax.Add(new tax_info("Exempted", "T-0", 0, 0, 0, 0, 0, 0, ABMappingType.NonGSTExempt));
            }
            else
            {
                // Any country other than IN, Ghana or Nigeria gets a single 5% code with no split
                // rates and no mapping.
                lst_tax.Add(new tax_info("TAX@5%", "T-5", 5, 0, 0, 0, 0, 0, ABMappingType.None));
            }
            // Despite its name, this list collects mappings for whichever branch above ran. Under
            // the Nigeria branch it ends with two entries.
            var lst_GhanaTaxcodeMapping = new List<AbIGhanaTaxcodeMapping>();
            // Rows are queued in list order, giving eight tax rows for "IN", four for Ghana, three
            // for Nigeria and two for any other country. Each SaveTax row sends the TAX menu
            // value, then the total and split rates, then eleven null Guid references. The three
            // remaining rates go last.
            foreach (var tax in lst_tax)
            {
                // The id is generated before the save row so that the mapping row built just below
                // can reference the same tax record.
                var mstDefault_Tax = Guid.NewGuid().ToString();

                // Each tax row is timestamped with DateTime.Now at the moment it is built, so rows
                // queued in one run can differ slightly in time.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveTax,
                    new QueryParamML[] { 
                            new QueryParamML(ParamTypeML.Guid,mstDefault_Tax),
                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid,enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,company_id),
                            new QueryParamML(ParamTypeML.String,tax.name,50),
                            new QueryParamML(ParamTypeML.Int,AbMenuMaster.TAX.GetHashCode()),
                            new QueryParamML(ParamTypeML.String,tax.code,20),
                            new QueryParamML(ParamTypeML.Decimal,tax.rate),
                            new QueryParamML(ParamTypeML.Int,0),
                            new QueryParamML(ParamTypeML.Int,0),
                            new QueryParamML(ParamTypeML.Decimal,tax.central_gst_rate),
                            new QueryParamML(ParamTypeML.Decimal,tax.state_gst_rate),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Guid,null),
                            new QueryParamML(ParamTypeML.Decimal,0),
                            new QueryParamML(ParamTypeML.Int,1),
                            new QueryParamML(ParamTypeML.Decimal,tax.gh_get_fund_rate),
                            new QueryParamML(ParamTypeML.Decimal,tax.gh_nhil_rate),
                            new QueryParamML(ParamTypeML.Decimal,tax.gh_covid_rate)
                    }
                ));
                // Only codes with a mapping type are collected. The mapping stores the type's
                // numeric value together with the tax id saved above.
                if (tax.ghana_mapping_type != ABMappingType.None)
                {
                    // One mapping object is made per mapped code. Its taxcode member is not
                    // assigned here; the id is written into the object the new mapping already
                    // holds, so the mapping points at the SaveTax row queued just above.
                    AbIGhanaTaxcodeMapping oTaxcodeMapping = new AbIGhanaTaxcodeMapping();
                    oTaxcodeMapping.mapping_type = tax.ghana_mapping_type.GetHashCode();
                    oTaxcodeMapping.taxcode.id = mstDefault_Tax;
                    // Mappings are collected in tax-list order, so for Ghana the Standard mapping
                    // comes first, then Flat, then Exempted.
                    lst_GhanaTaxcodeMapping.Add(oTaxcodeMapping);
                }
            }
            // The mapping save is skipped when nothing was collected, which is the case for "IN"
            // and the fallback country branch.
            if (lst_GhanaTaxcodeMapping.Count > 0)
            {
                // This call receives the same lstSetData, so anything it appends comes after every
                // SaveTax row and before the leave-type rows.
                Save_GhanaTaxcodeMapping(apiData, lst_GhanaTaxcodeMapping, lstSetData);
            }
            // Each entry is "name|leave type value". The name must not contain '|', because Split
            // would then shift the numeric part into another field.
            List<string> lst = new List<string>();
            // GetHashCode on an int-based enum returns its underlying value. Here that number is
            // written into the text and parsed back with ABConvert.ToInt32 in the loop below.
            // Casual Leave becomes serial 1, code "0001", with the
            // ALLOWED_DENIED_UPTO_ENTITLED_LEAVE type.
            lst.Add("Casual Leave|" + AbLeaveType.ALLOWED_DENIED_UPTO_ENTITLED_LEAVE.GetHashCode());
            // Earned Leave becomes serial 2 and code "0002", with the OPENING_BALANCE type.
            lst.Add("Earned Leave|" + AbLeaveType.OPENING_BALANCE.GetHashCode());
            // Unpaid Leave becomes serial 3 and code "0003", with the NO_LIMIT type.
            lst.Add("Unpaid Leave|" + AbLeaveType.NO_LIMIT.GetHashCode());

            // sr_no is reset here because it is shared across sections; leave types get serials
            // 1..3 and codes formatted with D4, giving "0001".."0003".
            sr_no = 1;

            // Every company gets these three leave types, since no country or menu check applies.
            // They are saved under the LEAVE_MANAGEMENT menu value rather than LEAVE_TYPE.
            foreach (var item in lst)
            {
                // Split on '|' yields exactly two fields here; arr[1] is the numeric leave type
                // value.
                var arr = item.Split("|".ToCharArray());
                // Parameters carry no names, only a type, a value and sometimes a size, so each
                // save query reads them by position. Adding, dropping or reordering an entry
                // shifts every later value. Here the name is capped at 100 and is followed by the
                // D4 code, an empty string, the serial, the parsed leave type, EXISTING_EMPLOYEE,
                // three zeros and the menu value.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveLeaveType,
                    new QueryParamML[] { 
                            new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid,enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,company_id),
                            new QueryParamML(ParamTypeML.String,arr[0],100),
                            new QueryParamML(ParamTypeML.String,sr_no.ToString("D4")),
                            new QueryParamML(ParamTypeML.String,""),
                            new QueryParamML(ParamTypeML.Int,sr_no),
                            new QueryParamML(ParamTypeML.Int,ABConvert.ToInt32(arr[1])),
                            new QueryParamML(ParamTypeML.Int,AbLeaveApplicable.EXISTING_EMPLOYEE.GetHashCode()),
                            new QueryParamML(ParamTypeML.Int,0),
                            new QueryParamML(ParamTypeML.Int,0),
                            new QueryParamML(ParamTypeML.Int,0),
                            new QueryParamML(ParamTypeML.Int,AbMenuMaster.LEAVE_MANAGEMENT.GetHashCode())
                    }
                ));
                
                // After the third entry sr_no is 4. The UNIT_TYPE case resets it instead of
                // continuing from there.
                sr_no++;
            }

            // One list is reused for three fixed tables. Clearing it here drops the leave entries,
            // so the receipt loop sees only its own three.
            lst.Clear();
            // Each entry is "name|code|serial|tender type value". Cash is tagged with the ALL
            // tender type, while the other two carry their own specific types.
            lst.Add("Cash|0001|1|" + ABTenderType.ALL.GetHashCode());
            // Credit Card gets code "0002", serial 2 and the CREDIT_CARD tender type.
            lst.Add("Credit Card|0002|2|" + ABTenderType.CREDIT_CARD.GetHashCode());
            // PayTM gets code "0003", serial 3 and the PAYTM tender type.
            lst.Add("PayTM|0003|3|" + ABTenderType.PAYTM.GetHashCode());

            // The three receipt types are added for every company with no country check. They get
            // no default-master link because they lie outside the menu loop.
            foreach (var item in lst)
            {
                // The split yields four fields. The code in arr[1] is sent as text, while the
                // serial and tender type in arr[2] and arr[3] are parsed to integers.
                var arr = item.Split("|".ToCharArray());
                // The name and code go out at size 50. They are followed by the serial, the tender
                // type, an empty Guid value, the RECEIPT_TYPE menu value and two Bool zeros.
                lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveReceiptType,
                    new QueryParamML[] { 
                            new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid,enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,company_id),
                            new QueryParamML(ParamTypeML.String,arr[0],50),
                            new QueryParamML(ParamTypeML.String,arr[1],50),
                            new QueryParamML(ParamTypeML.Int,ABConvert.ToInt32(arr[2])),
                            new QueryParamML(ParamTypeML.Int,ABConvert.ToInt32(arr[3])),
                            new QueryParamML(ParamTypeML.Guid,""),
                            new QueryParamML(ParamTypeML.Int,AbMenuMaster.RECEIPT_TYPE.GetHashCode()),
                            new QueryParamML(ParamTypeML.Bool,0),
                            new QueryParamML(ParamTypeML.Bool,0)
                    }
                ));
            }

            // values is typed Array, so each element comes out boxed and is unboxed to int here.
            // iOption is therefore the menu's number, which several cases and the default-master
            // row send as the menu value. The Distinct call above means a member sharing its
            // number with another is visited once.
            foreach (int iOption in values)
            {
                // The enum form is what the workflow check, the id swaps and the switch compare
                // against.
                AbMenuMaster oAbMenuMasterOption = (AbMenuMaster)iOption;
                // Only menus whose workflow type is AddEditDelete get seed rows or a
                // default-master link. All other menu values are skipped entirely.
                if (ABConvertBusiness.ToWorkFlowType(oAbMenuMasterOption.GetHashCode()) == AbMenuWorkFlowType.AddEditDelete)
                {
                    // The flag is reset to true on every pass, so a case that clears it affects
                    // only that menu's default-master row.
                    bool blCorrectutMenu = true;
                    // By default each menu gets a fresh id. The menus below instead reuse the
                    // ids fixed at the top, so that references made by other rows resolve.
                    string company_object_id = Guid.NewGuid().ToString();

                    // The explicit if-chain only swaps in the shared ids. The actual rows for
                    // these menus are built in the switch cases that follow.
                    if (oAbMenuMasterOption == AbMenuMaster.STATE)
                    {
                        // STATE's default-master link and its "Default" state entry share this id.
                        company_object_id = mstDefault_State;
                    }
                    else if (oAbMenuMasterOption == AbMenuMaster.CITY)
                    {
                        // CITY's single row and its default-master link both take this id, which
                        // branch and warehouse also send as their city.
                        company_object_id = mstDefault_City;
                    }
                    else if (oAbMenuMasterOption == AbMenuMaster.WAREHOUSE)
                    {
                        // The WAREHOUSE row and its link take the id that the POS counter sends as
                        // its warehouse.
                        company_object_id = mstDefault_Warehouse;
                    }
                    else if (oAbMenuMasterOption == AbMenuMaster.PARTY_MASTER)
                    {
                        // The "Cash Sales" party row and PARTY_MASTER's link share this id.
                        company_object_id = mstDefault_CashParty;
                    }
                    else if (oAbMenuMasterOption == AbMenuMaster.CUSTOMER_MASTER)
                    {
                        // The "Cash Sales" customer row and CUSTOMER_MASTER's link share this id.
                        company_object_id = mstDefault_CashCustomer;
                    }
                    else if (oAbMenuMasterOption == AbMenuMaster.OrganizationState)
                    {
                        // The company's own state (STATE, a lower value, is visited first), as the branch and warehouse take it.
                        company_object_id = AbValidateData.IsValidGUID(spDefault_State) ? spDefault_State : mstDefault_State;
                    }

                    // Most rows begin with the id, DateTime.Now, enterprise_id and company_id, but
                    // the state, applicable-country and default-master rows use other orders. A
                    // menu with no case here adds no rows but keeps the flag set. So
                    // OrganizationState, if it passes the workflow filter, still gets a
                    // default-master link to the state id chosen above. With "IN", a state_name of
                    // "Kerala" and STATE already visited, that link points at Kerala's row.
                    switch (oAbMenuMasterOption)
                    {
                        case AbMenuMaster.POS_COUNTER:
                            // This writes back into the caller's CompanyBasicInfo, so after this
                            // method returns the caller sees the new counter id. It is set only if
                            // POS_COUNTER passes the AddEditDelete filter.
                            CompanyBasicInfo.default_counter_id = company_object_id;
                            // The counter is named "Default" and sends the shared warehouse, cash
                            // party and cash customer ids, plus the PURCHASE exchange value. It
                            // sends the CGST_SGST tax style for every country, since nothing in
                            // this case checks the country. Its other references are null and its
                            // flags false.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SavePOSCounter,
                                    new QueryParamML[]{ 
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Guid,mstDefault_Warehouse),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Int,ABTaxStyle.CGST_SGST.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Guid,mstDefault_CashParty),
                                        new QueryParamML(ParamTypeML.Guid,mstDefault_CashCustomer),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Int,ABPOSExchange.PURCHASE.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.Decimal,0)
                                    }
                            ));
                            break;
                        case AbMenuMaster.CUSTOMER_MASTER:
                            {
                                // The company's own state id is preferred when it parses as a
                                // GUID. Otherwise the state picked in the STATE case is used,
                                // which is "" if that case has not run yet or found no match.
                                string customer_state_id = AbValidateData.IsValidGUID(CompanyBasicInfo.address.state) ? CompanyBasicInfo.address.state : spDefault_State;
                                // The address, country, pin, phone, email and coordinates are
                                // copied from the company with sizes 200, 10, 50, 50, 100 and 20.
                                // The address appears twice, and city_name goes out at size 500.
                                // The city is sent as address.city as it is, without the GUID test
                                // applied to the state. A valid address.state is used directly; a
                                // state of "" gives way to the value picked while seeding states.
                                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveCustomer,
                                        new QueryParamML[]{
                                            new QueryParamML(ParamTypeML.Guid,company_object_id),
                                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid,company_id),
                                            new QueryParamML(ParamTypeML.String,"Cash Sales"),
                                            new QueryParamML(ParamTypeML.Int,0),
                                            new QueryParamML(ParamTypeML.Date,null),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Int,0),
                                            new QueryParamML(ParamTypeML.Date,null),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.address,200),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country,10),
                                            new QueryParamML(ParamTypeML.Guid,customer_state_id),
                                            new QueryParamML(ParamTypeML.Guid,CompanyBasicInfo.address.city),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.pin,50),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.phone,50),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.email,100),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.longitude,20),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.latitude,20),
                                            new QueryParamML(ParamTypeML.Int,AbMenuMaster.CUSTOMER_MASTER.GetHashCode()),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.city_name,500),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.address,200),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Decimal,0),
                                            new QueryParamML(ParamTypeML.Guid,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,"")
                                        }
                                ));
                            }
                            break;
                        // The cash party mirrors the cash customer under the PARTY_MASTER menu,
                        // with code "Def001" and the INDIVIDUAL firm type.
                        case AbMenuMaster.PARTY_MASTER:
                            {
                                // This uses the same fallback rule as the cash customer, so both
                                // cash-sales records resolve to the same state id.
                                string party_state_id = AbValidateData.IsValidGUID(CompanyBasicInfo.address.state) ? CompanyBasicInfo.address.state : spDefault_State;
                                // The address is cut to 200 with ABConvert.LeftString rather than
                                // given a size, the country goes unsized, and pin is capped at 10
                                // rather than the customer's 50. The same nine address fields
                                // appear as two consecutive blocks separated by a Bool true. Later
                                // values set the GST category to UNREGISTERED and the tax style to
                                // CGST_SGST, again with no country check.
                                lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveParty,
                                        new QueryParamML[]{
                                            new QueryParamML(ParamTypeML.Guid,company_object_id),
                                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                            new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                            new QueryParamML(ParamTypeML.Guid,company_id),
                                            new QueryParamML(ParamTypeML.String,"Cash Sales"),
                                            new QueryParamML(ParamTypeML.String,"Def001"),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Int,1),
                                            new QueryParamML(ParamTypeML.String,"Cash Sales"),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Int,AbFirmType.INDIVIDUAL.GetHashCode()),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,ABConvert.LeftString(CompanyBasicInfo.address.address,200)),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country),
                                            new QueryParamML(ParamTypeML.Guid,party_state_id),
                                            new QueryParamML(ParamTypeML.Guid,CompanyBasicInfo.address.city),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.pin,10),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.phone,50),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.email,100),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.longitude,20),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.latitude,20),
                                            new QueryParamML(ParamTypeML.Bool,true),
                                            new QueryParamML(ParamTypeML.String,ABConvert.LeftString(CompanyBasicInfo.address.address,200)),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country),
                                            new QueryParamML(ParamTypeML.Guid,party_state_id),
                                            new QueryParamML(ParamTypeML.Guid,CompanyBasicInfo.address.city),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.pin,10),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.phone,50),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.email,100),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.longitude,20),
                                            new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.latitude,20),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Decimal,0),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Binary,null),
                                            new QueryParamML(ParamTypeML.Int,AbMenuMaster.PARTY_MASTER.GetHashCode()),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Date,null),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Int,AbPartyGSTCategory.UNREGISTERED.GetHashCode()),
                                            new QueryParamML(ParamTypeML.Decimal,0),
                                            new QueryParamML(ParamTypeML.Decimal,0),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Int,ABTaxStyle.CGST_SGST.GetHashCode()),
                                            new QueryParamML(ParamTypeML.Bool,false),
                                            new QueryParamML(ParamTypeML.Guid,null),
                                            new QueryParamML(ParamTypeML.Int,0),
                                            new QueryParamML(ParamTypeML.Int,0),
                                            new QueryParamML(ParamTypeML.Int,0),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.String,""),
                                            new QueryParamML(ParamTypeML.Int,0),
                                            new QueryParamML(ParamTypeML.Int,1)
                                        }
                                ));
                            }
                            break;
                        // Unit types come from GSPIntegrationService rather than a list here, so
                        // the number of unit rows depends on what that call returns.
                        case AbMenuMaster.UNIT_TYPE:
                            {
                                // The keys are unit codes, and each value is sent beside its code
                                // at size 30. Rows, and so their serials, follow the dictionary's
                                // enumeration order.
                                Dictionary<string, string> dic_units = GSPIntegrationService.GetDefaultItemUnits(true);
                                // sr_no is reset again so unit serials start at 1 regardless of
                                // the earlier leave-type loop. Unit 3 gets code "0003".
                                sr_no = 1;
                                // Each key yields one row with serial sr_no and code sr_no in D4
                                // form, so a fifth key gets 5 and "0005".
                                foreach (var unit_code in dic_units.Keys)
                                {
                                    // decimal_places starts at 0 for each unit before the KGS
                                    // check.
                                    int decimal_places = 0;
                                    // KGS is the only unit stored with 3 decimal places; every
                                    // other unit allows whole quantities only.
                                    if (unit_code == "KGS")
                                    {
                                        decimal_places = 3;
                                    }
                                    // Only a unit whose code is exactly "Default" takes
                                    // company_object_id as its id and gets the Bool true; all
                                    // others get fresh ids. If the dictionary has no "Default"
                                    // key, no unit row carries company_object_id, while the
                                    // default-master row at the end of this pass still sends it.
                                    // The code is sent twice, at size 50 and at size 5.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveUnitType,
                                            new QueryParamML[]{
                                                new QueryParamML(ParamTypeML.Guid,unit_code == "Default" ? company_object_id : Guid.NewGuid().ToString()),
                                                new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                                new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid,company_id),
                                                new QueryParamML(ParamTypeML.String,unit_code,50),
                                                new QueryParamML(ParamTypeML.Int,AbMenuMaster.UNIT_TYPE.GetHashCode()),
                                                new QueryParamML(ParamTypeML.String,sr_no.ToString("D4")),
                                                new QueryParamML(ParamTypeML.Int,sr_no),
                                                new QueryParamML(ParamTypeML.Bool,unit_code == "Default"),
                                                new QueryParamML(ParamTypeML.String,""),
                                                new QueryParamML(ParamTypeML.Int,decimal_places),
                                                new QueryParamML(ParamTypeML.String,dic_units[unit_code],30),
                                                new QueryParamML(ParamTypeML.String,unit_code,5)
                                            }
                                    ));
                                    sr_no++;
                                }
                            }
                            break;
                        case AbMenuMaster.DEPARTMENT:
                            // This is the common single-row form: company_object_id as the id,
                            // name "Default", code "0001" and serial 1, which the default-master
                            // row then links to DEPARTMENT. Here the menu value comes before the
                            // code, and a trailing Int 0 ends the row.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveDepartment,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.DEPARTMENT.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Int,0)
                                    }
                            ));
                            break;
                        case AbMenuMaster.BRAND:
                            // The brand row follows the "Default", "0001" and 1 form. It puts the
                            // menu value after the serial, an empty Guid value and a Bool, and
                            // ends with a null Binary.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveBrand,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.BRAND.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Binary,null)
                                    }
                            ));
                            break;
                        case AbMenuMaster.ITEM_CATEGORY:
                            // The item-category row orders its fields like the department row,
                            // with a null Binary where the department has an Int 0.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveItemCategory,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.ITEM_CATEGORY.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Binary,null)
                                    }
                            ));
                            break;
                        case AbMenuMaster.LEAD_STAGE:
                            // Lead stages get three rows with new ids each and no default-master
                            // link, because no single stage id stands for the menu. The
                            // AbLeadStage values are stored beside the codes "001" to "003".
                            blCorrectutMenu = false;
                            // The first stage is "Open", with the three-digit code "001" rather
                            // than the four-digit "0001" used by the single default rows.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveStageMaster,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Open"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.LEAD_STAGE.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"001"),
                                        new QueryParamML(ParamTypeML.Int,AbLeadStage.OPEN.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,0)
                                    }
                            ));
                            // The second stage, "Closed - Lost", takes CLOSED_LOST and a new GUID,
                            // so no other row here refers to it.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveStageMaster,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Closed - Lost"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.LEAD_STAGE.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"002"),
                                        new QueryParamML(ParamTypeML.Int,AbLeadStage.CLOSED_LOST.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,0)
                                    }
                            ));
                            // "Closed - Win" ends the three stages. Nothing else in this method
                            // references any stage id.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveStageMaster,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Closed - Win"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.LEAD_STAGE.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"003"),
                                        new QueryParamML(ParamTypeML.Int,AbLeadStage.CLOSED_WIN.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,0)
                                    }
                            ));
                            break;
                        case AbMenuMaster.TICKET_STATUS:
                            // Ticket statuses are stored through the same stage-master save as
                            // lead stages. They are told apart only by the TICKET_STATUS menu
                            // value, and they use the literal values 1 and 2.
                            blCorrectutMenu = false;
                            // This row uses the same field layout as the lead-stage rows, with
                            // "Open", code "001" and status 1 under the TICKET_STATUS menu value.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveStageMaster,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Open"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.TICKET_STATUS.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,0)
                                    }
                            ));
                            // The second ticket status is "Closed", with code "002" and status 2.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveStageMaster,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Closed"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.TICKET_STATUS.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"002"),
                                        new QueryParamML(ParamTypeML.Int,2),
                                        new QueryParamML(ParamTypeML.Bool,0)
                                    }
                            ));
                            break;
                        // Both category menus share one save. Passing iOption as the menu value is
                        // what keeps a customer category separate from a supplier category.
                        case AbMenuMaster.CUSTOMER_CATEGORY:
                        case AbMenuMaster.SUPPLIER_CATEGORY:
                            // company_object_id is a fresh GUID on each pass. So the customer and
                            // supplier category rows get different ids even though they share this
                            // code path, and each default-master link points at its own row.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SavePartyCategory,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,iOption),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false)
                                    }
                            ));
                            break;
                        // Sales and purchase price categories are distinguished the same way, by
                        // passing iOption as the menu value.
                        case AbMenuMaster.PRICE_CATEGORY:
                        case AbMenuMaster.PURCHASE_PRICE_CATEGORY:
                            // This has the same shape as the party-category row: "Default",
                            // iOption, "0001", serial 1 and false. Each of the two menus gets its
                            // own fresh id and link.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SavePriceCategory,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,iOption),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false)
                                    }
                            ));
                            break;
                        // Each of the four document-category menus gets its own "Default" row,
                        // distinguished by iOption.
                        case AbMenuMaster.DOCUMENT_CATEGORY_SALES:
                        case AbMenuMaster.DOCUMENT_CATEGORY_PURCHASE:
                        case AbMenuMaster.DOCUMENT_CATEGORY_INVENTORY:
                        case AbMenuMaster.DOCUMENT_CATEGORY_POS:
                            // After the common fields, each document-category row adds three Int
                            // zeros, an empty string and three empty Guid values.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveDocumentCategory,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,iOption),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Guid,"")
                                    }
                            ));
                            break;
                        case AbMenuMaster.DESIGNATION:
                            // The designation row uses the party-category layout, with DESIGNATION
                            // as a fixed menu value.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveDesignation,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.DESIGNATION.GetHashCode()),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false)
                                    }
                            ));
                            break;
                        case AbMenuMaster.PAYMENT_TERMS:
                            // Unlike the other default rows, payment terms put the code "0001" and
                            // serial 1 last, after the menu value and a run of Bool and Int
                            // settings.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SavePaymentTerms,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.PAYMENT_TERMS.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1)
                                    }
                            ));
                            break;
                        case AbMenuMaster.SKILLSET:
                            // The skill-set row sends the name, code and serial before the menu
                            // value, then false, true and two empty strings.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveSkillSet,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.SKILLSET.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,"")
                                    }
                            ));
                            break;
                        case AbMenuMaster.CITY:
                            // The default city links to mstDefault_State, which is the id of the
                            // "Default" row written in the STATE case.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveCity,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.CITY.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Guid,mstDefault_State),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Bool,false)
                                    }
                            ));
                            break;
                        case AbMenuMaster.PROJECT_MASTER:
                            // The project row sends the "Default", "0001" and 1 trio, the
                            // PROJECT_MASTER value, two false flags, a null reference and zeros.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveProject,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.PROJECT_MASTER.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Guid,null),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Decimal,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0)
                                    }
                            ));
                            break;
                        case AbMenuMaster.AGENT_BROKER:
                            // This row passes iOption, which in this case equals AGENT_BROKER's
                            // value. Other single-menu cases write the enum's value directly.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveAgent_Broker,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Int,iOption),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.Decimal,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0)
                                    }
                            ));
                            break;
                        case AbMenuMaster.EMPLOYEE_SHIFT:
                            // The shift runs from 09:00 to 18:00 on the date the method runs, each
                            // time built from DateTime.Now's year, month and day. A run on any day
                            // gives that day at 09:00:00 and 18:00:00. Like the agent row, it
                            // sends iOption as the menu value.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveUpdate_EmployeeShift,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Int,iOption),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.DateTime,new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 9, 0, 0)),
                                        new QueryParamML(ParamTypeML.DateTime,new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0))
                                    }
                            ));
                            break;
                        // The applicable-country row has no default-master link, so the flag is
                        // cleared after the row is added.
                        case AbMenuMaster.COUNTRY:
                            // The applicable-country row takes a fresh id and the country code at
                            // size 20. It then sends company_id before enterprise_id, the reverse
                            // of most rows, and the save reads them by position.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveApplicableCountries,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country,20),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id)
                                    }
                            ));
                            blCorrectutMenu = false;
                            break;
                        // The currency row is built from the currency argument, so currency must
                        // be non-null whenever this menu passes the workflow filter.
                        case AbMenuMaster.CURRENCY:
                            // The currency row takes a fresh GUID instead of company_object_id. It
                            // sends the code and name at size 100, the symbol at 20 and the
                            // decimal digits as an Int.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveCurrency,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,Guid.NewGuid().ToString()),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,currency.code,100),
                                        new QueryParamML(ParamTypeML.String,currency.currency_symbol,20),
                                        new QueryParamML(ParamTypeML.String,currency.name,100),
                                        new QueryParamML(ParamTypeML.Int,currency.decimal_digit)
                                    }
                            ));
                            blCorrectutMenu = false;
                            break;
                        case AbMenuMaster.STATE:
                            {
                                // Entries are "name|number" strings, split below the same way as
                                // the other fixed tables.
                                List<string> lst_state = new List<string>();
                                // "Default" is always added, with number 99, so every country gets
                                // at least the default state that mstDefault_State refers to.
                                lst_state.Add("Default|99");
                                // The "IN" list adds 38 entries, so with Default the STATE case
                                // queues 39 rows. "AE" gives eight rows and any other country one.
                                if (CompanyBasicInfo.address.country == "IN")
                                {
                                    // For "IN" each entry is "name|two-digit state number". The
                                    // number becomes both the sort value and the D4 code, for
                                    // example "07" gives 7 and "0007". Because of the fallback,
                                    // every other country except "AE" gets only the default state.
                                    lst_state.Add("Jammu and Kashmir|01");
                                    lst_state.Add("Himachal Pradesh|02");
                                    lst_state.Add("Punjab|03");
                                    lst_state.Add("Chandigarh|04");
                                    lst_state.Add("Uttarakhand|05");
                                    lst_state.Add("Haryana|06");
                                    lst_state.Add("Delhi|07");
                                    lst_state.Add("Rajasthan|08");
                                    lst_state.Add("Uttar Pradesh|09");
                                    lst_state.Add("Bihar|10");
                                    lst_state.Add("Sikkim|11");
                                    lst_state.Add("Arunachal Pradesh|12");
                                    lst_state.Add("Nagaland|13");
                                    lst_state.Add("Manipur|14");
                                    lst_state.Add("Mizoram|15");
                                    lst_state.Add("Tripura|16");
                                    lst_state.Add("Meghalaya|17");
                                    lst_state.Add("Assam|18");
                                    lst_state.Add("West Bengal|19");
                                    lst_state.Add("Jharkhand|20");
                                    lst_state.Add("Odisha|21");
                                    lst_state.Add("Chhattisgarh|22");
                                    lst_state.Add("Madhya Pradesh|23");
                                    lst_state.Add("Gujarat|24");
                                    // No entry uses 25; this one is 26 and gives code "0026". At
                                    // 36 characters its name fits the size-50 name parameter.
                                    lst_state.Add("Dadra & Nagar Haveli and Daman & Diu|26");
                                    lst_state.Add("Maharashtra|27");
                                    // Both "Andhra Pradesh(Old)" (28) and "Andhra Pradesh" (37)
                                    // are listed. Because the name must match state_name exactly,
                                    // "Andhra Pradesh" selects the 37 row, and only "Andhra
                                    // Pradesh(Old)" selects this one.
                                    lst_state.Add("Andhra Pradesh(Old)|28");
                                    lst_state.Add("Karnataka|29");
                                    lst_state.Add("Goa|30");
                                    lst_state.Add("Lakshadweep|31");
                                    lst_state.Add("Kerala|32");
                                    lst_state.Add("Tamil Nadu|33");
                                    lst_state.Add("Puducherry|34");
                                    lst_state.Add("Andaman and Nicobar Islands|35");
                                    lst_state.Add("Telangana|36");
                                    lst_state.Add("Andhra Pradesh|37");
                                    lst_state.Add("Ladakh|38");
                                    // "Other Territory" gets 97 and code "0097", the highest
                                    // number below Default's 99.
                                    lst_state.Add("Other Territory|97");
                                }
                                else if (CompanyBasicInfo.address.country == "AE")
                                {
                                    // For "AE" the seven entries are numbered 1 to 7, giving codes
                                    // "0001" to "0007".
                                    lst_state.Add("Abu Dhabi|1");
                                    // For a company in "AE" with state_name "Dubai",
                                    // spDefault_State is set to this entry's new id. Its branch
                                    // and warehouse then point at Dubai when STATE is visited
                                    // before them.
                                    lst_state.Add("Dubai|2");
                                    lst_state.Add("Sharjah|3");
                                    lst_state.Add("Ajman|4");
                                    lst_state.Add("Umm Al Quwain|5");
                                    lst_state.Add("Ras Al Khaimah|6");
                                    lst_state.Add("Fujairah|7");
                                }
                                foreach (var state in lst_state)
                                {
                                    // state_arr[1] is parsed with ABConvert.ToInt32 for both the
                                    // D4 code and the sort number, so "Default|99" gives 99 and
                                    // "0099".
                                    var state_arr = state.Split("|".ToCharArray());
                                    // Only the "Default" entry reuses company_object_id, which for
                                    // STATE is mstDefault_State. That keeps the city, branch and
                                    // warehouse rows pointing at a state row that exists. Every
                                    // other state gets its own new id.
                                    string state_id = state_arr[0] == "Default" ? company_object_id : Guid.NewGuid().ToString();
                                    // The match is an exact, case-sensitive string compare against
                                    // address.state_name. If several entries matched, the last one
                                    // would win, and a state_name of "Default" would select the
                                    // shared default state.
                                    if (state_arr[0] == CompanyBasicInfo.address.state_name)
                                    {
                                        spDefault_State = state_id;
                                    }
                                    // Here the name (size 50) and country (size 10) come before
                                    // enterprise_id and company_id, unlike most rows. The code
                                    // string goes out at size 50, and the Bool is false for every
                                    // state, Default included.
                                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveState,
                                            new QueryParamML[]{
                                                new QueryParamML(ParamTypeML.Guid,state_id),
                                                new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                                new QueryParamML(ParamTypeML.String,state_arr[0],50),
                                                new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country.Replace(Guid.Empty.ToString(), ""),10),
                                                new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                                new QueryParamML(ParamTypeML.Guid,company_id),
                                                new QueryParamML(ParamTypeML.Int,AbMenuMaster.STATE.GetHashCode()),
                                                new QueryParamML(ParamTypeML.String,string.Format("{0:D4}", ABConvert.ToInt32(state_arr[1])),50),
                                                new QueryParamML(ParamTypeML.Int,ABConvert.ToInt32(state_arr[1])),
                                                new QueryParamML(ParamTypeML.Bool,false)
                                            }
                                    ));
                                }
                            }
                            break;
                        // Item and asset groups share the item-group save and differ only by the
                        // iOption menu value.
                        case AbMenuMaster.ITEM_GROUP:
                        case AbMenuMaster.ASSET_GROUP:
                            // Item and asset groups both send "Default" twice, Guid.Empty as a
                            // reference, several Decimal 1 values among the trailing defaults, and
                            // iOption as the menu value.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMstItemGroup,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.Guid,Guid.Empty),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Int,iOption),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Binary,null),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Decimal,1),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Decimal,1),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Decimal,1),
                                        new QueryParamML(ParamTypeML.Decimal,1),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Decimal,0),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Bool,0),
                                        new QueryParamML(ParamTypeML.Bool,0),
                                        new QueryParamML(ParamTypeML.Bool,0),
                                        new QueryParamML(ParamTypeML.Bool,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Bool,0),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.Int,0)
                                    }
                            ));
                            break;
                        case AbMenuMaster.BRANCH:
                            // With "IN", a state_name of "Gujarat" and STATE visited first,
                            // spDefault_State holds Gujarat's id and the branch takes it. With no
                            // matching name it stays "", fails IsValidGUID, and the branch takes
                            // the Default state. Unlike the cash customer and party, the branch
                            // ignores address.state and address.city and names the default city.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveBranch,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country),
                                        new QueryParamML(ParamTypeML.Guid,AbValidateData.IsValidGUID(spDefault_State) ? spDefault_State : mstDefault_State),
                                        new QueryParamML(ParamTypeML.Guid,mstDefault_City),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.Bool,false),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.BRANCH.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Guid,""),
                                        new QueryParamML(ParamTypeML.Int,0),
                                        new QueryParamML(ParamTypeML.String,"")
                                    }
                            ));
                            break;
                        case AbMenuMaster.WAREHOUSE:
                            // The warehouse uses the branch's state and city rule, so when STATE
                            // is visited before both they name the same state. Its id is the one
                            // the POS counter sends.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveWarehouse,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,"0001"),
                                        new QueryParamML(ParamTypeML.Int,1),
                                        new QueryParamML(ParamTypeML.String,"Default"),
                                        new QueryParamML(ParamTypeML.String,CompanyBasicInfo.address.country),
                                        new QueryParamML(ParamTypeML.Guid,AbValidateData.IsValidGUID(spDefault_State) ? spDefault_State : mstDefault_State),
                                        new QueryParamML(ParamTypeML.Guid,mstDefault_City),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.Bool,true),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.WAREHOUSE.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Guid,Guid.Empty),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.String,""),
                                        new QueryParamML(ParamTypeML.Binary,null)
                                    }
                            ));
                            break;
                        case AbMenuMaster.MAPPING_CODE:
                            // The mapping-code row is the one seeded row named "Mapping Code"
                            // rather than "Default", and it carries no code or serial.
                            lstSetData.Add(new SetDataInfo(DatabaseType.Online, SetQuerySubType.SaveMappingCode,
                                    new QueryParamML[]{
                                        new QueryParamML(ParamTypeML.Guid,company_object_id),
                                        new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                                        new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                        new QueryParamML(ParamTypeML.Guid,company_id),
                                        new QueryParamML(ParamTypeML.String,"Mapping Code"),
                                        new QueryParamML(ParamTypeML.Int,AbMenuMaster.MAPPING_CODE.GetHashCode()),
                                        new QueryParamML(ParamTypeML.Bool,false)
                                    }
                            ));
                            break;
                        // These menus get neither a seed row nor a default-master link.
                        case AbMenuMaster.BOOK_MASTER:
                        // These cases only clear the flag. Taking a menu out of this list, while
                        // it passes the workflow filter, would give it a default-master row whose
                        // id is a fresh GUID that no other row uses.
                        case AbMenuMaster.ACCOUNT_GROUP:
                        case AbMenuMaster.ACCOUNT_LEDGER:
                        case AbMenuMaster.BATCH_MASTER:
                        case AbMenuMaster.BILL_RECONCILIATION:
                        case AbMenuMaster.BATCH_MASTER_ITEMWISE:
                        case AbMenuMaster.ITEM_MASTER:
                        case AbMenuMaster.ITEM_OPENING_BALANCE:
                        case AbMenuMaster.MEDIA_TYPE:
                        case AbMenuMaster.DATE_WISE_EXCHANGE_RATE:
                        case AbMenuMaster.TDS_TCS:
                        case AbMenuMaster.COMPANY_DETAILS:
                        case AbMenuMaster.LEAD_MASTER:
                        case AbMenuMaster.SOURCE:
                        case AbMenuMaster.BUSINESS_ACTIVITY:
                        case AbMenuMaster.COLOR:
                        case AbMenuMaster.SHIPING_DETAIL:
                        case AbMenuMaster.NOTIFICATION_CATEGORY:
                        case AbMenuMaster.USER_GROUP:
                        case AbMenuMaster.EMPLOYEE_DETAILS:
                        case AbMenuMaster.APPROVAL_LEVELS:
                        case AbMenuMaster.TRANSPORT:
                        // LEAVE_TYPE is listed here, so the leave types queued before the loop get
                        // no default-master link.
                        case AbMenuMaster.LEAVE_TYPE:
                        case AbMenuMaster.WORD_TEMPLATES:
                        case AbMenuMaster.MARKETING_CAMPAIGN:
                        case AbMenuMaster.LEAD_RATING_SCORING:
                        case AbMenuMaster.MARKETING_COMMUNICATON_ENGINE:
                        case AbMenuMaster.CRM_DEADLINE:
                        case AbMenuMaster.CRM_CUSTOM_TEMPLATES:
                        case AbMenuMaster.EMAIL_SENDWITH_SENDGRID:
                        case AbMenuMaster.CUSTOMER_AUTO_ASSIGNMENT:
                        case AbMenuMaster.WORD_AUTOMATE:
                        case AbMenuMaster.WORD_TEMPATE_SCREEN:
                            blCorrectutMenu = false;
                            break;

                    }
                    // Any AddEditDelete menu that leaves the flag true gets a SaveDefaultMaster
                    // row pairing the menu value with company_object_id. That includes menus with
                    // no case in the switch, whose id is then a fresh GUID not used by any other
                    // row here. Cases that set the flag false (lead stage, ticket status, country,
                    // currency and the long pass-through list) get no such row.
                    if (blCorrectutMenu)
                    {
                        // The field order here is id, menu number, enterprise_id, company_id, and
                        // DateTime.Now last. For CITY this row pairs CITY's number with
                        // mstDefault_City. For UNIT_TYPE it pairs it with the id of the "Default"
                        // unit, if the dictionary held one.
                        lstSetData.Add(new SetDataInfo(
                            DatabaseType.Online,
                            DataAccess.SetQuerySubType.SaveDefaultMaster,
                            new QueryParamML[]{ 
                                new QueryParamML(ParamTypeML.Guid,company_object_id),
                                new QueryParamML(ParamTypeML.Int,iOption),
                                new QueryParamML(ParamTypeML.Guid,enterprise_id),
                                new QueryParamML(ParamTypeML.Guid,company_id),
                                new QueryParamML(ParamTypeML.DateTime,DateTime.Now)
                    }));
                    }
                }
            }

            // The keys are account control codes, and the values are the account ids that the
            // cost-centre rows send as Guid references.
            Dictionary<string, string> dic_cost_center = new Dictionary<string, string>();
            // dic_cost_center is empty before this call and is only read afterwards, so the
            // account control codes used for cost centres come from whatever CreateCOA adds to it.
            CreateCOA(apiData, enterprise_id, company_id, CompanyBasicInfo.coa_template, CompanyBasicInfo.address.country, dic_cost_center, lstSetData);

            // The list is cleared again, so it holds only the eleven cost-centre entries.
            lst.Clear();
            // Each entry is "title|code|serial|account control code". The title is sent with size
            // 50 and the code with size 4, so a code like "0011" fits exactly. Two entries share
            // control code 42220011 and so attach to the same account.
            lst.Add("Postage & Courier Expenses|0001|1|42210015");
            lst.Add("Food & Bevegares|0002|2|42220011");
            lst.Add("General & Miscellaneous Expenses|0003|3|42210013");
            lst.Add("Repair & Maintanance|0004|4|42210018");
            lst.Add("Out Station / Daily Allowance|0005|5|42110008");
            lst.Add("Room Rent, Hotel Expenses|0006|6|42220011");
            lst.Add("Car / Scooter Fuel & Repair Expenses|0007|7|42210027");
            lst.Add("Tea & Refreshment|0008|8|42120001");
            lst.Add("Conveyance Expense|0009|9|42210006");
            lst.Add("Tour & Travelling - Staff|0010|10|42220010");
            lst.Add("Printing & Stationery|0011|11|42210016");

            // Entries are handled in list order and each is looked up on its own, so a missing
            // code for one entry does not affect the others.
            foreach (var item in lst)
            {
                var arr = item.Split("|".ToCharArray());
                string title = arr[0];
                string code = arr[1];
                // The serial comes from the entry itself rather than the shared sr_no, so skipped
                // entries leave gaps. If only entries 1 and 3 match, their rows carry serials 1
                // and 3.
                int sr_no_ledger = ABConvert.ToInt32(arr[2]);
                // The control code is kept as text because dic_cost_center is keyed by string. Its
                // default comparer makes the lookup an exact ordinal match.
                string account_control_code = arr[3];

                // A cost centre is added only when the chart of accounts supplied an account for
                // its control code. Any entry whose code is absent is skipped without error, so a
                // template lacking these codes yields fewer cost centres.
                if (dic_cost_center.ContainsKey(account_control_code))
                {
                    // This index is reached only after ContainsKey succeeded, so it does not throw
                    // KeyNotFoundException.
                    string account_control_id = dic_cost_center[account_control_code];
                    // Each cost centre gets a fresh id, its title at size 50, the matched account
                    // id, the COST_CENTRE menu value, its four-character code, its serial and a
                    // Bool zero. No default-master link is made for cost centres.
                    lstSetData.Add(new SetDataInfo(DatabaseType.Online, DataAccess.SetQuerySubType.SaveAccountCostCenter,
                        new QueryParamML[] { 
                            new QueryParamML(ParamTypeML.Guid,Guid.NewGuid()),
                            new QueryParamML(ParamTypeML.DateTime,DateTime.Now),
                            new QueryParamML(ParamTypeML.Guid,enterprise_id),
                            new QueryParamML(ParamTypeML.Guid,company_id),
                            new QueryParamML(ParamTypeML.String,title,50),
                            new QueryParamML(ParamTypeML.Guid,account_control_id),
                            new QueryParamML(ParamTypeML.Int,AbMenuMaster.COST_CENTRE.GetHashCode()),
                            new QueryParamML(ParamTypeML.String,code,4),
                            new QueryParamML(ParamTypeML.Int,sr_no_ledger),
                            new QueryParamML(ParamTypeML.Bool,0)
                    }
                    ));
                }
            }
        }
    }
}
