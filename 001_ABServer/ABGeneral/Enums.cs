// Enums of ABGeneral that the server code uses. Where one value stands under several names
// (files were shipped with their own spellings), the extra names are aliases of one member.
using System;

namespace ABGeneral
{
    /// <summary>
    /// Partywise is 0, so a method never set reads as Partywise rather than PaymentAdjusted.
    /// </summary>
    public enum ABAccountingMethod
    {
        Partywise = 0,
        PaymentAdjusted = 1,
    }

    // Why an account was closed, as the CRM reports read ab_accounts.closure_reason: 0-16 as the conversion analysis (3095)
    // names them (NotContactable, DoNotRequire, RequirementDoNotMeet, TooComplicated, PriceHigh, CA_AccountantDenied,
    // BroughtAnotherProduct, Duplicate, TestAccount, LanguageIssue, CallNotPickedAfterDemo, WrongNumber, DemoTaken_WillTakeLater,
    // DoNotRequire_AfterDemo, NeedVisit, NotContactableAfterDemo, JunkLead), under the lead analysis' names in its column order.
    public enum ABAccountsClosureReason
    {
        /// <summary>
        /// None and NotContactable are the same value, 0. A closure_reason of 0 equals both names,
        /// and ToString of it may print either, so reasons are best compared as values, not as
        /// printed names.
        /// </summary>
        None = 0,
        NotContactable = 0,
        NotInterested = 1,
        Mismatch = 2,
        Complicated = 3,
        Price = 4,
        Accountant = 5,
        Others = 6,
        Duplicate = 7,
        Test = 8,
        Language = 9,
        NotContactableDemo = 10,
        WrongNo = 11,
        Later = 12,
        NotInterestedDemo = 13,
        NoVisit = 14,
        Closed = 15,
        Junk = 16,
        // GetDataForAutoSMS's names of the same reasons.
        NotReachable = NotContactable,
        NotInteresting = NotInterested,
        PriceIssue = Price,
        Other = Others,
        MergerWithOtherAccount = Duplicate,
        NoCallsAccepted = NotContactableDemo,
        // GetDataForAutoSMS's names that name none of those reasons plainly.
        CustomerNoIssue = 17,
        /// <summary>
        /// Together with CustomerNoIssue (17), these take 17-21, past the 0-16 whose names the
        /// comment above gives for the reports. An account closed under one of them has a reason
        /// outside that range.
        /// </summary>
        LesliesTrial = 18,
        NoCalls = 19,
        NoSales = 20,
        NotWorthy = 21,
    }

    public enum ABAccountsCommunicationMode
    {
        Whatsapp = 0,
    }

    public enum ABAccountsCommunicationNotContactableReason
    {
        None = 0,
    }

    public enum ABAccountsCommunicationOutcome
    {
        Busy = 0,
    }

    public enum ABAccountsCurrentSolution
    {
        Excel = 0,
        Others = 1,
    }

    public enum ABAccountsIndustry
    {
        /// <summary>
        /// Others is declared as Other, so both names are 0, the value an unset industry reads as.
        /// </summary>
        Other = 0,
        Others = Other,
    }

    public enum ABAccountsProbablity
    {
        Low = 0,
    }

    public enum ABAccountsSource
    {
        /// <summary>
        /// Internal is 0, so a source never set reads as Internal, not Other (1).
        /// </summary>
        Internal = 0,
        Other = 1,
    }

    // An account of the CRM as the CRM reports read ab_accounts.status: 3 Dead (closed, with its closure reason), 4 subscribed, any other in progress.
    public enum ABAccountsStatus
    {
        Dead = 3,
        Subscribed = 4,
        Closed = Dead,
        Not_Interested = Dead,
        /// <summary>
        /// Open (0) and OpenCustomer (5) are among the in-progress statuses. 1 and 2 have no name
        /// here but fall in the same group. Closed and Not_Interested are Dead's 3, so an account
        /// saved under either of them reads as dead.
        /// </summary>
        Open = 0,
        OpenCustomer = 5,
    }

    public enum ABAccountsTaskStatus
    {
        /// <summary>
        /// Closed is 0, so a task status left unset equals Closed, not Pending (1).
        /// </summary>
        Closed = 0,
        Pending = 1,
    }

    public enum ABAdditionalFinancialPosting
    {
        /// <summary>
        /// EXPENSE is 0, the value an unset posting kind reads as. The two clearing members, 3 and
        /// 4, are values of their own beside the three posting heads.
        /// </summary>
        EXPENSE = 0,
        LOGISTIC = 1,
        REVENUE = 2,
        ClearingNotUpdated = 3,
        DispatchClearingNotUpdated = 4,
    }

    public enum ABApplicationType
    {
        MobileApp = 0,
    }

    public enum ABApprovalRequiredAt
    {
        /// <summary>
        /// NONE and NoApproval share 0, the default, so a setup never saved reads as NoApproval.
        /// </summary>
        NONE = 0,
        NoApproval = NONE,
        // The level's number: a voucher is finally approved once its level reaches it.
        LEVEL_1 = 1,
        SingleLevel = LEVEL_1,
        /// <summary>
        /// Worked example: under LEVEL_2 (also DoubleLevel, 2), a voucher at level 1 is not yet
        /// finally approved, and at level 2 it is. Under LEVEL_1 or SingleLevel (1), level 1
        /// already reaches it.
        /// </summary>
        LEVEL_2 = 2,
        DoubleLevel = LEVEL_2,
        // Levels by the workflow's amount ranges.
        AMOUNT = 3,
        As_Per_Workflow = AMOUNT,
    }

    public enum ABAttachmentCategory
    {
        AlertTemplate = 0,
    }

    public enum ABAttendance
    {
        /// <summary>
        /// Daily is 0, so an attendance mode never set reads as Daily. The device and auto modes
        /// follow at 1-4 in declaration order.
        /// </summary>
        Daily = 0,
        DailyOuttimeNotRequired = 1,
        DailyAuto = 2,
        eMTouch = 3,
        eSultan = 4,
    }

    public enum ABAttendanceIntegrationDBType
    {
    }

    public enum ABAttributeBasedExtraCost
    {
        None = 0,
    }

    public enum ABAttributeMasterType
    {
        /// <summary>
        /// Nothing is None's 0. The names EMPLOYEE_MASTER, MASTER_EMPLOYEE, MstEmployee and
        /// mst_employee all resolve to Employee's 6; mst_employee goes through MstEmployee, which
        /// C# resolves to the same 6. MASTER_BRANCH is Location's 9. No member holds 3, 5, 10, 11
        /// or 12 of its own, so a stored 3 casts to an unnamed value whose ToString is "3".
        /// </summary>
        None = 0,
        TextBox = 1,
        AssetFromMaintenance = 2,
        Nothing = None,
        Customer = 4,
        Employee = 6,
        EMPLOYEE_MASTER = Employee,
        IssueFromInvoice = 7,
        ItemMasterAttribute = 8,
        Location = 9,
        MASTER_BRANCH = Location,
        MASTER_EMPLOYEE = Employee,
        MstEmployee = Employee,
        PO_INVOICE = 13,
        ReceiptFromInvoice = 14,
        ReceiptFromPurchase = 15,
        RequisitionFromIssue = 16,
        Vender = 17,
        WorkActivity = 18,
        WorkProject = 19,
        mst_employee = MstEmployee,
    }

    public enum ABBackupRequestStatus
    {
        /// <summary>
        /// Initiated is 0, so a backup request with no status written reads as Initiated.
        /// </summary>
        Initiated = 0,
        Completed = 1,
    }

    public enum ABBankReconciallationOption
    {
        Date = 0,
    }

    public enum ABBarcodeValidation
    {
    }

    public enum ABBillSetupAddDeduct
    {
        /// <summary>
        /// Add, Addition and add are all 0, and Deduct and deduct are 1. Enum.Parse is
        /// case-sensitive unless told otherwise, so the lower-case names let a stored "add" or
        /// "deduct" parse to the same values as the capitalised ones.
        /// </summary>
        Add = 0,
        Deduct = 1,
        Addition = Add,
        add = Add,
        deduct = Deduct,
    }

    public enum ABBillingSetupCalculateOn
    {
        /// <summary>
        /// AccumulatedAmount is 0, the basis an unset setup reads as. The members up to
        /// under_advalaorum (6) are the bases.
        /// </summary>
        AccumulatedAmount = 0,
        Amount = 1,
        GPack_Quantity = 2,
        Pack_Quantity = 3,
        Quantity = 4,
        Taxable = 5,
        under_advalaorum = 6,
        /// <summary>
        /// The lower-case names from here on are aliases of those bases. bill is Amount (1), qty is
        /// Quantity (4) and taxable_total is Taxable (5), so parsing "taxable_total" gives the same
        /// 5 as "Taxable".
        /// </summary>
        bill = Amount,
        grand_pack_qty = GPack_Quantity,
        item_wise_amount = AccumulatedAmount,
        pack_qty = Pack_Quantity,
        qty = Quantity,
        taxable_total = Taxable,
    }

    public enum ABBillingSetupCalculationType
    {
        /// <summary>
        /// Total is 0, the default, and amount is 1. The lower-case amount is not an alias of the
        /// billing basis Amount of ABBillingSetupCalculateOn, which is a separate type.
        /// </summary>
        Total = 0,
        amount = 1,
    }

    public enum ABBillingSetupRateBasedOn
    {
    }

    public enum ABBillingSetupType
    {
        /// <summary>
        /// No member holds 1 or 2. PurchaseVoucher and SalesVoucher are aliases of PurchaseDocument
        /// (3) and SalesDocument (4), so a voucher setup and a document setup of one side are the
        /// same stored number.
        /// </summary>
        ItemWise = 0,
        PurchaseDocument = 3,
        PurchaseVoucher = PurchaseDocument,
        SalesDocument = 4,
        SalesVoucher = SalesDocument,
    }

    public enum ABBudgetActionType
    {
        /// <summary>
        /// Prohibit is 0, so an unset budget action reads as Prohibit.
        /// </summary>
        Prohibit = 0,
        Thrw_No_Warn_OnBudgetAbove = 1,
    }

    public enum ABBudgetExceedControl
    {
        /// <summary>
        /// No_Control is 0, the default, so a setup never saved chooses no budget level.
        /// </summary>
        No_Control = 0,
        // Budgets of ledgers (the ledger's check_budget), per branch where multi-location.
        GLLevel = 1,
        AsPerGLSetting = GLLevel,
        /// <summary>
        /// Every name from here down to the next group is GLLevel's 1. Whichever of them a setup
        /// was saved under, it compares equal to GLLevel, and ToString may print any of them.
        /// </summary>
        Company = GLLevel,
        ControlAccountwise = GLLevel,
        StrictAndDontAllowRececiptsExceedingBudget = GLLevel,
        // Budgets of ledger groups per project.
        ProjectLevel = 2,
        Group = ProjectLevel,
        ControlProjectwise = ProjectLevel,
        RelaxedAndAllowReceiptExceedingBudget = ProjectLevel,
        WithProject = ProjectLevel,
        // Budgets of ledger groups per project and site.
        SiteLevel = 3,
        Project_Site = SiteLevel,
        ControlProjectSitewise = SiteLevel,
        DontCheckForBudget = SiteLevel,
        WithSite = SiteLevel,
        /// <summary>
        /// Display_on_Alert is 4, a value of its own outside the three levels 1-3 and their
        /// aliases.
        /// </summary>
        Display_on_Alert = 4,
    }

    public enum ABBulkUpdateCVMaster
    {
        /// <summary>
        /// Each member names a party master column that a bulk update can change. The short names
        /// (account_no, agent, billing_city and the like) are aliases of the full column names.
        /// Several are declared before the member they point to, which C# allows inside one enum.
        /// </summary>
        bank_branch = 0,
        billing_address = 1,
        cin = 2,
        contact_person = 3,
        credit_limit = 4,
        distance = 5,
        facebook = 6,
        firm_type = 7,
        gst_based_tds = 8,
        gst_category = 9,
        inactive = 10,
        interest_rate = 11,
        is_common = 12,
        linkedin = 13,
        max_credit_days = 14,
        pan = 15,
        shipping_address = 16,
        skype = 17,
        tds_applicable = 18,
        tds_section_id = 19,
        twitter = 20,
        website = 21,
        /// <summary>
        /// account_no is bank_account_no's 27 and agent is agent_id's 24. No member holds 22, 23,
        /// 25 or 28 of its own, so those numbers cast to unnamed values.
        /// </summary>
        account_no = bank_account_no,
        agent = agent_id,
        agent_id = 24,
        allow_mobile = allow_mobile_access,
        allow_mobile_access = 26,
        bank_account_no = 27,
        bank_bank = bank_name,
        bank_name = 29,
        bank_rtgs_no = 30,
        barcode_rate = 31,
        /// <summary>
        /// batch_rate_category is barcode_rate's 31, so either name picks the same field, and 32
        /// has no member of its own.
        /// </summary>
        batch_rate_category = barcode_rate,
        billing_address_city = 33,
        billing_address_country = 34,
        billing_address_email = 35,
        billing_address_latitude = 36,
        billing_address_longitude = 37,
        billing_address_phone = 38,
        billing_address_pin = 39,
        billing_address_state = 40,
        /// <summary>
        /// The billing_ short names map onto billing_address_ members 33-40, so billing_city and
        /// billing_address_city both carry 33. The 41-48 they stand at have no member of their own.
        /// </summary>
        billing_city = billing_address_city,
        billing_country = billing_address_country,
        billing_email = billing_address_email,
        billing_latitude = billing_address_latitude,
        billing_longitude = billing_address_longitude,
        billing_phone = billing_address_phone,
        billing_pin = billing_address_pin,
        billing_state = billing_address_state,
        customer_on_watch = 49,
        gst = 50,
        gst_effect_from = gst_effective_from,
        gst_effective_from = 52,
        /// <summary>
        /// gstin is gst's 50, so an update asked for by either name carries the same number.
        /// gst_effect_from likewise is gst_effective_from's 52.
        /// </summary>
        gstin = gst,
        is_subparty = 54,
        issub_party = is_subparty,
        mobile_access_password = 56,
        mobile_password = mobile_access_password,
        on_watch = customer_on_watch,
        party_category = party_category_id,
        party_category_id = 60,
        payment_term = payment_term_id,
        payment_term_id = 62,
        price_category = price_category_id,
        price_category_id = 64,
        root_map_id = 65,
        rout_map = root_map_id,
        rtgs_no = bank_rtgs_no,
        sales_employee = sales_executive_id,
        sales_executive_id = 69,
        shipping_address_city = 70,
        shipping_address_country = 71,
        shipping_address_email = 72,
        shipping_address_latitude = 73,
        shipping_address_longitude = 74,
        shipping_address_phone = 75,
        shipping_address_pin = 76,
        shipping_address_same = 77,
        shipping_address_state = 78,
        /// <summary>
        /// The shipping_ short names map onto shipping_address_ members 70-78. For example,
        /// shipping_same is shipping_address_same's 77.
        /// </summary>
        shipping_city = shipping_address_city,
        shipping_country = shipping_address_country,
        shipping_email = shipping_address_email,
        shipping_latitude = shipping_address_latitude,
        shipping_longitude = shipping_address_longitude,
        shipping_phone = shipping_address_phone,
        shipping_pin = shipping_address_pin,
        shipping_same = shipping_address_same,
        shipping_state = shipping_address_state,
        tax_style = 88,
        tds_style = tax_style,
        territory = territory_id,
        territory_id = 91,
        transporter = transporter_id,
        transporter_id = 93,
        /// <summary>
        /// udf_1 to udf_5 are udf_list_1 to udf_list_5 (99-103), so both naming styles pick the
        /// same five fields.
        /// </summary>
        udf_1 = udf_list_1,
        udf_2 = udf_list_2,
        udf_3 = udf_list_3,
        udf_4 = udf_list_4,
        udf_5 = udf_list_5,
        udf_list_1 = 99,
        udf_list_2 = 100,
        udf_list_3 = 101,
        udf_list_4 = 102,
        udf_list_5 = 103,
        under_ledger = under_ledger_id,
        under_ledger_id = 105,
        under_party = under_party_id,
        under_party_id = 107,
    }

    public enum ABBulkUpdateEmpMaster
    {
        /// <summary>
        /// Every name in this list has a number of its own, 0-113 without gaps, in the order
        /// declared. No name is an alias of another here.
        /// </summary>
        anniversary = 0,
        blood_group = 1,
        card_no = 2,
        city_type = 3,
        dl_no = 4,
        dl_valid_upto = 5,
        dob = 6,
        emergency_contact_name = 7,
        esi_applicable = 8,
        esi_no = 9,
        esi_start_date = 10,
        father_name = 11,
        joining_date = 12,
        left_date = 13,
        lwf_applicable = 14,
        marital_status = 15,
        mother_name = 16,
        nationality = 17,
        notice_days = 18,
        overtime_applicable = 19,
        passport_no = 20,
        passport_valid_upto = 21,
        permanent_address = 22,
        pf_applicable = 23,
        pf_no = 24,
        pf_start_date = 25,
        probation_months = 26,
        relation = 27,
        religion = 28,
        salary_wages = 29,
        sex = 30,
        sourcing = 31,
        spouse_name = 32,
        swift_code = 33,
        visa_valid_upto = 34,
        /// <summary>
        /// Names that look alike are still separate members. aadhar_card_no is 35 and aadhar_no 36,
        /// pan is 68 and pan_no 69, and uan is 100 and uan_no 101. A check for one name does not
        /// catch the other.
        /// </summary>
        aadhar_card_no = 35,
        aadhar_no = 36,
        ac_holder_name = 37,
        account_name = 38,
        account_no = 39,
        allow_mobile = 40,
        allow_mobile_access = 41,
        bank = 42,
        bank_ac_no = 43,
        bank_bank = 44,
        /// <summary>
        /// bank_banrch (45) and bank_branch (46) are two separate values, as are confirmation_date
        /// (50) and conformation_date (51).
        /// </summary>
        bank_banrch = 45,
        bank_branch = 46,
        cell_no = 47,
        civil_id = 48,
        civil_id_no = 49,
        confirmation_date = 50,
        conformation_date = 51,
        current_address = 52,
        current_city = 53,
        current_country = 54,
        current_email = 55,
        current_latitude = 56,
        current_longitude = 57,
        current_phone = 58,
        current_pin = 59,
        current_state = 60,
        emailid = 61,
        emergency_contact_email = 62,
        emergency_contact_mobile = 63,
        emergency_contact_phone = 64,
        emergency_contact_relation = 65,
        mobile_access_password = 66,
        mobile_password = 67,
        pan = 68,
        pan_no = 69,
        permanent_address_city = 70,
        permanent_address_country = 71,
        permanent_address_email = 72,
        permanent_address_latitude = 73,
        permanent_address_longitude = 74,
        permanent_address_phone = 75,
        permanent_address_pin = 76,
        permanent_address_state = 77,
        permanent_city = 78,
        permanent_country = 79,
        permanent_email = 80,
        permanent_latitude = 81,
        permanent_longitude = 82,
        permanent_phone = 83,
        permanent_pin = 84,
        permanent_state = 85,
        phone_no = 86,
        prof_tax_applicable = 87,
        pt_applicable = 88,
        skill_set = 89,
        skills = 90,
        temp_address = 91,
        temp_address_city = 92,
        temp_address_country = 93,
        temp_address_email = 94,
        temp_address_latitude = 95,
        temp_address_longitude = 96,
        temp_address_phone = 97,
        temp_address_pin = 98,
        temp_address_state = 99,
        uan = 100,
        uan_no = 101,
        /// <summary>
        /// udf_1 to udf_5 (102-106) and udf_list_1 to udf_list_5 (107-111) are ten distinct values
        /// here. In ABBulkUpdateCVMaster the same pairs are aliases of each other.
        /// </summary>
        udf_1 = 102,
        udf_2 = 103,
        udf_3 = 104,
        udf_4 = 105,
        udf_5 = 106,
        udf_list_1 = 107,
        udf_list_2 = 108,
        udf_list_3 = 109,
        udf_list_4 = 110,
        udf_list_5 = 111,
        voter_card_no = 112,
        voter_no = 113,
    }

    public enum ABBulkUpdateItemMaster
    {
        /// <summary>
        /// Item master fields 0-62 in declaration order, each with its own number. AskUDF is 0, the
        /// value an unset field choice reads as.
        /// </summary>
        AskUDF = 0,
        GarItem_Type = 1,
        IGSTInputNotApplicable = 2,
        MRP = 3,
        Markup_Percentage = 4,
        PrintBarcode = 5,
        Serial_Tracking = 6,
        Skip_Multi_MRP_ConcurrentStock = 7,
        VAT_TaxCode = 8,
        Weigh_Scale_barcode = 9,
        attribute_1 = 10,
        attribute_2 = 11,
        attribute_3 = 12,
        attribute_4 = 13,
        attribute_5 = 14,
        barcode = 15,
        barcode_prefix = 16,
        batchwise_rate = 17,
        brand = 18,
        dealer_rate = 19,
        drug_type = 20,
        einvoice_description = 21,
        group = 22,
        gst_classification = 23,
        inactive = 24,
        input_dimension = 25,
        inventory_account_name = 26,
        is_batchwise = 27,
        is_rm_item = 28,
        item_category = 29,
        maximum_level = 30,
        min_rate = 31,
        minimum_level = 32,
        pack_barcode = 33,
        pack_unit = 34,
        procurement = 35,
        project_attribute = 36,
        purchase_account_name = 37,
        purchase_description = 38,
        purchase_misc_charges_per_unit_1 = 39,
        purchase_misc_charges_per_unit_2 = 40,
        purchase_misc_charges_per_unit_3 = 41,
        purchase_rate = 42,
        rack_box = 43,
        ratePer = 44,
        ratePerPur = 45,
        sales_account_name = 46,
        sales_description = 47,
        sales_misc_charges_per_unit_1 = 48,
        sales_misc_charges_per_unit_2 = 49,
        sales_misc_charges_per_unit_3 = 50,
        sales_rate = 51,
        separate_pack_unit = 52,
        stock_2_pack = 53,
        stock_unit = 54,
        subitem_applicable = 55,
        type = 56,
        udf_1 = 57,
        udf_2 = 58,
        udf_3 = 59,
        udf_4 = 60,
        udf_5 = 61,
        wholesale_rate = 62,
    }

    public enum ABBulkUpdatePOSCustmerMaster
    {
        /// <summary>
        /// POS customer fields 0-22, each distinct. ACCOUNTNO is 0, the default, and the lower-case
        /// fields come last.
        /// </summary>
        ACCOUNTNO = 0,
        ADDRESS = 1,
        BANK_NAME = 2,
        CITY = 3,
        COUNTRY = 4,
        DOB = 5,
        EMAIL = 6,
        IFSC_CODE = 7,
        LATTITUDE = 8,
        LONGITUDE = 9,
        LOYALTY_CARD_TYPE = 10,
        OPENING_LOYALITY_POINTS = 11,
        OTHER_AREA = 12,
        PASSWORD = 13,
        PHONE = 14,
        PIN = 15,
        REFERAL_CODE = 16,
        SHIPPING_ADDRESS = 17,
        SPOUSE_NAME = 18,
        STATE = 19,
        anniversary = 20,
        cardno = 21,
        gender = 22,
    }

    public enum ABBulkUpdateSubItemMaster
    {
        /// <summary>
        /// This list shares field names with the item list (MRP, barcode, sales_rate and others)
        /// but not their numbers. MRP is 3 for items and 0 here, and barcode 15 there and 7 here,
        /// so a number names a field only together with its enum.
        /// </summary>
        MRP = 0,
        Markup_Percentage = 1,
        attribute_1 = 2,
        attribute_2 = 3,
        attribute_3 = 4,
        attribute_4 = 5,
        attribute_5 = 6,
        barcode = 7,
        inactive = 8,
        item_id = 9,
        min_rate = 10,
        purchase_misc_charges_per_unit_1 = 11,
        purchase_misc_charges_per_unit_2 = 12,
        purchase_misc_charges_per_unit_3 = 13,
        purchase_rate = 14,
        ratePer = 15,
        ratePerPur = 16,
        sales_misc_charges_per_unit_1 = 17,
        sales_misc_charges_per_unit_2 = 18,
        sales_misc_charges_per_unit_3 = 19,
        sales_rate = 20,
    }

    public enum ABBusinessItemType
    {
        /// <summary>
        /// Cashew is 0, so an item business type never set reads as Cashew. The jewellery kinds are
        /// separate values 4, 7, 8, 9 and 10.
        /// </summary>
        Cashew = 0,
        GarmentsItem = 1,
        Stock = 2,
        Apparels = 3,
        FINISHED_JEWELLERY = 4,
        Fabric = 5,
        GenericMRP = 6,
        GoldJeweller = 7,
        GoldJewellerProdAgainstOrder = 8,
        RAW_JEWELLERY = 9,
        SEMI_FINISHED_JEWELLERY = 10,
    }

    public enum ABBusinessType
    {
        /// <summary>
        /// BUSINESS_AND_CONSTRUCTION is 0, the value an unset business type reads as.
        /// </summary>
        BUSINESS_AND_CONSTRUCTION = 0,
        ConsumerDurableDealership = 1,
        EPCProjectWithProjectSite = 2,
        JEWELLERY_SHOP = 3,
        OPTICAL_SHOP = 4,
    }

    public enum ABCRMCommunicationStatus
    {
        Connected = 0,
    }

    // A CRM filter narrowed to partners or digital users; left unset (0) it narrows nothing.
    public enum ABCRMPartnerDigital
    {
        /// <summary>
        /// Since no member holds 0, Enum.IsDefined is false for an unset filter and its ToString
        /// prints "0". Digital (1) and Digital_only (2) are separate values, as are NonDigital (3)
        /// and Partner_only (4).
        /// </summary>
        Digital = 1,
        Digital_only = 2,
        NonDigital = 3,
        Partner_only = 4,
    }

    // What a CRM task or appointment is about (related_to_id): a contact or a lead, as the CRM screens join it.
    public enum ABCRMRelatedToType
    {
        /// <summary>
        /// Contact is 0, so an unset related-to kind reads as Contact, not Lead.
        /// </summary>
        Contact = 0,
        Lead = 1,
    }

    public enum ABCRMUserType
    {
        /// <summary>
        /// None is 0, so a user with no CRM role set reads as None. The roles follow at 1-21 in
        /// declaration order, each with its own number.
        /// </summary>
        None = 0,
        Partner = 1,
        Enterprise = 2,
        ITTeamLeadInfra = 3,
        Presales = 4,
        Sales = 5,
        TeamLeadSupport = 6,
        FieldManager = 7,
        ITDirector = 8,
        ITTeamLeadDevelopment = 9,
        RegionHead = 10,
        TeamLeadSales = 11,
        AccountsManager = 12,
        BA = 13,
        BranchManager = 14,
        CRM = 15,
        CRMAdmin = 16,
        CRMManager = 17,
        Developer = 18,
        Development = 19,
        ItInfra = 20,
        Support = 21,
    }

    public enum ABCRM_Collaborator
    {
        /// <summary>
        /// _1_None is the same 1 as Collaborator, and no member holds 0. The default value
        /// therefore matches neither Collaborator nor Owner (2).
        /// </summary>
        Collaborator = 1,
        _1_None = Collaborator,
        Owner = 2,
    }

    // Contact type of a CRM contact, stored as a number; 5 is other (_5_Other in ABDataService_CRM.cs).
    public enum ABCRM_ContactType
    {
        Customer = 0,
        Vendor = 1,
        Employee = 2,
        Lead = 3,
        Prospect = 4,
        _5_Other = 5,
        /// <summary>
        /// CRM_LEAD_CONTACT_TYPE_INTERNAL is Employee's 2. 6 has no member of its own, and Other is
        /// _5_Other's 5.
        /// </summary>
        CRM_LEAD_CONTACT_TYPE_INTERNAL = Employee,
        Company = 7,
        CrmContact = 8,
        DomesticIndividual = 9,
        POS_Customer = 10,
        Other = _5_Other,
    }

    public enum ABCRM_MailingPreference
    {
        /// <summary>
        /// NotSelected is the default 0. The residence names are four separate values: Residence 1,
        /// CRM_MAILING_PREFERENCE_RESIDENCE 2, ResidentialAddress 4 and residence_address 5.
        /// Matching one does not match the others.
        /// </summary>
        NotSelected = 0,
        Residence = 1,
        CRM_MAILING_PREFERENCE_RESIDENCE = 2,
        OfficeAddress = 3,
        ResidentialAddress = 4,
        residence_address = 5,
    }

    public enum ABCaptionType
    {
        /// <summary>
        /// Caption kinds 0-23 in declaration order, each distinct. The CustomField variants hold
        /// 4-17, and BillingDetail is the default 0.
        /// </summary>
        BillingDetail = 0,
        BillingDetailPurchase = 1,
        BillingMaster = 2,
        BillingMasterPurchase = 3,
        CustomField = 4,
        CustomFieldCASH = 5,
        CustomFieldCourier = 6,
        CustomFieldHRMasterLeave = 7,
        CustomFieldHRMasterWages = 8,
        CustomFieldIncident = 9,
        CustomFieldIssuClaim = 10,
        CustomFieldItem = 11,
        CustomFieldJobCrd = 12,
        CustomFieldPC = 13,
        CustomFieldPE = 14,
        CustomFieldRedemption = 15,
        CustomFieldSR = 16,
        CustomFieldSrvIssue = 17,
        ItemSerialCaption = 18,
        Location = 19,
        SalaryAlias = 20,
        SalaryDescription = 21,
        SalesCustomer = 22,
        VendorPurchase = 23,
    }

    public enum ABCashBankReceiptPaymentOption
    {
    }

    public enum ABCessApplicable
    {
        /// <summary>
        /// None is 0, so a cess setting never saved reads as None rather than Manual (1).
        /// </summary>
        None = 0,
        Manual = 1,
    }

    public enum ABChartPallet
    {
        /// <summary>
        /// CyanSky is 0, so a chart with no palette set reads as CyanSky. The others follow at 1-16
        /// in declaration order.
        /// </summary>
        CyanSky = 0,
        ColSemiContrast = 1,
        ColDodgerBlue = 2,
        ColMarinaPalette = 3,
        Edge = 4,
        AshesofRoses = 5,
        BrownLand = 6,
        ColBulBluesh = 7,
        ColDarkBrownish = 8,
        ColDeepWater = 9,
        ColHighlandBrownish = 10,
        ColPallet09 = 11,
        ColRedBicolour = 12,
        Fiji = 13,
        Mojo = 14,
        SalesPallet = 15,
        Yellow = 16,
    }

    public enum ABCheckBatchExpiryInSales
    {
        NoCheck = 0,
    }

    public enum ABCheckItemDuplicityBasedOn
    {
        StyleColorSize = 0,
    }

    public enum ABClientType
    {
        /// <summary>
        /// Desktop (0) and Dekstop (4) are separate values, so a client sending 4 does not compare
        /// equal to Desktop. Desktop is also the default.
        /// </summary>
        Desktop = 0,
        Mobile = 1,
        Web = 2,
        Other = 3,
        Dekstop = 4,
    }

    public enum ABCommunicationMode
    {
        /// <summary>
        /// This is not a flags enum. SMS | WhatsApp happens to equal All (3), but Email is 0, so
        /// OR-ing it changes nothing and a bitwise test cannot detect it. All is a value of its
        /// own, tested by equality.
        /// </summary>
        Email = 0,
        SMS = 1,
        WhatsApp = 2,
        All = 3,
    }

    public enum ABContractRevenueRecognition
    {
    }

    public enum ABConversion
    {
        /// <summary>
        /// True is 1 and no member holds 0, so the default value of this type has no name.
        /// </summary>
        True = 1,
    }

    public enum ABCouponCalculateOn
    {
        FixedAmount = 0,
    }

    public enum ABCouponUsage
    {
        SingleUse = 0,
    }

    public enum ABCreditCardType
    {
    }

    public enum ABCustomFieldValueType
    {
        /// <summary>
        /// Record is 0, so a custom field value type never set reads as Record. The scalar kinds
        /// Bool, DateTime, Number and Text follow at 2-5.
        /// </summary>
        Record = 0,
        AttributeValue = 1,
        Bool = 2,
        DateTime = 3,
        Number = 4,
        Text = 5,
    }

    public enum ABCustomFieldsType
    {
        /// <summary>
        /// ItemMaster is 0, the default kind. The numbers 22, 23, 29-31, 33, 37, 38, 42, 43 and
        /// 46-48 have no member of their own, because the names at those places are aliases.
        /// </summary>
        ItemMaster = 0,
        LedgerDocument = 1,
        Employee = 2,
        FixedAsset = 3,
        InventoryDocument = 4,
        ItemDocument = 5,
        ItemMasterAttribute = 6,
        PurchaseDocument = 7,
        SubItemMasterAttribute = 8,
        Timesheet = 9,
        VendorMaster = 10,
        ApplicableOnFixedAsset = 11,
        ApplicableOnItem = 12,
        ApplicableOnItemMaster = 13,
        ApplicableOnJobCard = 14,
        ApplicableOnLedger = 15,
        ApplicableOnSubItem = 16,
        CASH = 17,
        Courier = 18,
        CustRedemption = 19,
        Customers = 20,
        Documents = 21,
        /// <summary>
        /// FixedAssetAttribute and FixedAssets are FixedAsset's 3, and PartyMaster further on is
        /// Customers' 20. Item is 28 but Items is ItemDocument's 5, so the singular and the plural
        /// name different values. Ledger is LedgerDocument's 1, not ApplicableOnLedger's 15.
        /// </summary>
        FixedAssetAttribute = FixedAsset,
        FixedAssets = FixedAsset,
        HRMasterLeave = 24,
        HRMasterWages = 25,
        Incident = 26,
        IssuClaim = 27,
        Item = 28,
        ItemDocumentAttribute = ItemDocument,
        ItemMasterAttributes = ItemMasterAttribute,
        Items = ItemDocument,
        JobCard = 32,
        Ledger = LedgerDocument,
        Master = 34,
        PC = 35,
        PE = 36,
        POSCustomerMaster = PosCustomer,
        PartyMaster = Customers,
        PosCustomer = 39,
        ProjectDocument = 40,
        SR = 41,
        SalesDocument = Documents,
        Service = ServiceItemDescription,
        ServiceItemDescription = 44,
        SrvIssue = 45,
        SubItemMaster = SubItemMasterAttribute,
        SubItemMasterAttributes = SubItemMasterAttribute,
        TimeSheet = Timesheet,
    }

    public enum ABCustomerCareUrgency
    {
        /// <summary>
        /// The values rise with severity from Low 0 to Critical 3, so a comparison such as urgency
        /// &gt;= High selects High and Critical. Low is the default.
        /// </summary>
        Low = 0,
        Medium = 1,
        High = 2,
        Critical = 3,
    }

    public enum ABCustomerComplaintStatus
    {
        /// <summary>
        /// Open is 0, so a complaint with no status written reads as Open. The values rise 0-3
        /// toward Closed.
        /// </summary>
        Open = 0,
        InProgress = 1,
        Resolved = 2,
        Closed = 3,
    }

    public enum ABDBMode
    {
        /// <summary>
        /// MySQL is 0, so a mode left unset reads as MySQL, not MDB.
        /// </summary>
        MySQL = 0,
        MDB = 1,
    }

    public enum ABDashboardFigure
    {
        Actual = 0,
    }

    public enum ABDayOfWeek
    {
        /// <summary>
        /// None and SELECT share 0 and Sunday is 1, one above System.DayOfWeek, where Sunday is 0.
        /// A direct cast of Sunday (1) to System.DayOfWeek gives Monday.
        /// </summary>
        None = 0,
        SELECT = None,
        Sunday = 1,
    }

    public enum ABDefaultLedger
    {
        /// <summary>
        /// Most members number in declaration order, but some stand apart. _2_SundryDebtors holds 2
        /// from the end of the list, BankCharges is 123, mst_gl_payroll_liability 124, Interest
        /// 125, and SalaryAccount and WagesAccount are 200 and 201.
        /// </summary>
        EXCHANGE_DIFFERENCE = 0,
        LABOUR_PROVISION = 1,
        SalesOrRevenue = 3,
        MAT_SITE = 4,
        PurchaseScheme = 5,
        SaleScheme = 6,
        ADVANCE_LABOUR = 7,
        EXPENSE = 8,
        PurchaseExpense = 9,
        RETENTION_ADVANCE = 10,
        REVENUE = 11,
        ACCRU_RETENTION1 = 12,
        ACCRU_RETENTION2 = 13,
        ACCRU_RETENTION3 = 14,
        CESS_PURCHASE = 15,
        CESS_SALES = 16,
        CHA = 17,
        CHA_PROV = 18,
        CUSTOM_DUTY = 19,
        CUSTOM_DUTY_PROV = 20,
        DEFAULT_PURCHASE_CREDITORS = 21,
        DEFAULT_SALES_DEBTORS = 22,
        ESI_EMPLOYEE = 23,
        FREIGHT = 24,
        FREIGHT_PROV = 25,
        INSURANCE = 26,
        INSURANCE_PROV = 27,
        LWF_EMPLOYEE = 28,
        OTHER = 29,
        OTHER_PROV = 30,
        PF_EMPLOYEE = 31,
        RETENTION1 = 32,
        RETENTION2 = 33,
        RETENTION3 = 34,
        STATE_CESS_PURCHASE = 35,
        STATE_CESS_SALES = 36,
        AdvanceAmount = 37,
        Bonus = 38,
        BankCharges = 123, // the bank charges of a party receipt or payment (the registration's Bank Charges ledger)
        CGSTOutputTaxLedger = 39,
        CGSTReverseChargeLedger = 40,
        CGST_PURCHASE = 41,
        CGST_SALES = 42,
        Capital = 43,
        Cash = 44,
        CashInHand = 45,
        Creditors = 46,
        CustomerReceivableAmount = 47,
        DEFAULT_PURCHASE_DEFAULT = 48,
        DEFAULT_SALES_DEFAULT = 49,
        DIFFERENCE_IN_OPENING_BALANCE_ACCOUNT = 50,
        Debtors = 51,
        Deduction_PT = 52,
        DefaultCustomer = 53,
        DepositAmount = 54,
        ESI_EMPLOYER = 55,
        ExciseDutyPayableAmount = 56,
        ExportAdvanceAmount = 57,
        ExportReceivableAmount = 58,
        Finance = 59,
        GST_ON_NON_BOND_EXPORT = 60,
        GST_PAID_ON_IMPORT = 61,
        GstBalanceLedger = 62,
        IGSTInputTaxLedger = 63,
        IGSTOutputTaxLedger = 64,
        IGSTReverseChargeLedger = 65,
        IGST_PURCHASE = 66,
        IGST_SALES = 67,
        ImportPurchase = 68,
        Indemnity_Provision = 69,
        Interest = 125, // the delay interest of a party receipt or payment (the registration's Interest Received ledger)
        Indemnity_Service = 70,
        Inventory = 71,
        InventoryAssets = 72,
        LWF_EMPLOYER = 73,
        Ledger_Closing_Summary = 74,
        Loan = 75,
        MaterialPayableAmount = 76,
        NetProfitLoss = 77,
        OTHER_CESS_PURCHASE = 78,
        OTHER_CESS_SALES = 79,
        OT_Payment = 80,
        OpeningStockAccount = 81,
        OpeningStockAccount_OLD = 82,
        OperatorReceivableAmount = 83,
        PF_EMPLOYER = 84,
        PartyContractAdditionalBill = 85,
        PartyContractAdv = 86,
        PartyContractRetention = 87,
        PartyContractprenLess = 88,
        PartyDeliveryNoteNotInvoiced = 89,
        PartyGrnNotInvoiced = 90,
        /// <summary>
        /// Purchase, PurchaseAccounts, PurchaseCode, PurchaseLedger and Purchase_Account are all
        /// PurchaseAccount's 92. The numbers 91 and 93-96 therefore name no ledger of their own;
        /// the same holds for SalesAccount's 106 and for 107-109 after it.
        /// </summary>
        Purchase = PurchaseAccount,
        PurchaseAccount = 92,
        PurchaseAccounts = PurchaseAccount,
        PurchaseCode = PurchaseAccount, // the purchase ledger a LANRERIA bill's lines post to
        PurchaseLedger = PurchaseAccount,
        Purchase_Account = PurchaseAccount,
        RoundOff = 97,
        SGSTInputTaxLedger = 98,
        SGSTOutputTaxLedger = 99,
        SGSTReverseChargeLedger = 100,
        SGST_PURCHASE = 101,
        SGST_SALES = 102,
        Salary = 103,
        SalaryAccount = 200, // 200 and up only set the salary or wages posting ledger (CreateCOA)
        Salary_Leave = 105,
        SalesAccount = 106,
        SalesAccounts = SalesAccount,
        SalesLedger = SalesAccount,
        Sales_Account = SalesAccount,
        ShortExcess = 110,
        StockAmount = 111,
        Sundry_Creaditors = 112,
        Sundry_Debtors = 113,
        SupplierContractAdditionalBill = 114,
        SupplierContractAdv = 115,
        SupplierContractRetention = 116,
        SupplierContractprenLess = 117,
        SupplierPayableAmount = 118,
        TDS_Salary = 119,
        TaxLedger = 120,
        VPF_EMPLOYEE = 121,
        /// <summary>
        /// Wages is 122 and WagesAccount 201, separate values, as are Salary 103 and SalaryAccount
        /// 200. 104 has no member of its own.
        /// </summary>
        Wages = 122,
        WagesAccount = 201,
        /// <summary>
        /// _2_SundryDebtors (2) is a value of its own, separate from Sundry_Debtors (113) and
        /// Debtors (51). None of the three is an alias of another.
        /// </summary>
        _2_SundryDebtors = 2,
        mst_gl_payroll_liability = 124,
    }

    public enum ABDefaultLedgerGroup
    {
        /// <summary>
        /// CostOfMaterial (1) and CostOfMaterials (2) are distinct values, not aliases, as are
        /// CostOfService (4) and CostOfServices (5).
        /// </summary>
        CostOfManpower = 0,
        CostOfMaterial = 1,
        CostOfMaterials = 2,
        CostOfOtherCost = 3,
        CostOfService = 4,
        CostOfServices = 5,
        OtherCost = 6,
    }

    public enum ABDeliveryDateInOrder
    {
    }

    public enum ABDigitalSignature
    {
        /// <summary>
        /// None (0), ABNone (1) and No (5) are three different values. COMPANY_LEVEL is the one
        /// name that shares a number, ABPFX's 2, and 3 has no member of its own.
        /// </summary>
        None = 0,
        ABNone = 1,
        ABPFX = 2,
        COMPANY_LEVEL = ABPFX, // the company's own certificate (PFX): GetDigitalSignatureInfo writes it, GetDocumentPrint signs with it
        ENTERPRISE_LEVEL = 4,
        No = 5,
        Signzy = 6,
    }

    public enum ABDisplayLastRate
    {
    }

    public enum ABDocumentEvent
    {
        /// <summary>
        /// None is 0, the event an unset trigger reads as. Each of the other events holds its own
        /// number, 1-13.
        /// </summary>
        None = 0,
        AUTOMATIC = 1,
        ON_FINAL_APPROVAL = 2,
        Default = 3,
        ON_CREATION = 4,
        ON_EDITING = 5,
        On_Save = 6,
        PendingForApproval = 7,
        Cancelled = 8,
        Created = 9,
        Send_EInvoiceGenerated = 10,
        Send_EInvoice_Cancelled = 11,
        Send_EwayBillGenerated = 12,
        Update = 13,
    }

    public enum ABEnterpriseAnalysisOption
    {
        /// <summary>
        /// Active is 0, the option an unset analysis reads as. The two InRange options (4, 5) are
        /// separate from NewSubscribed (3).
        /// </summary>
        Active = 0,
        Expired = 1,
        LowActivity = 2,
        NewSubscribed = 3,
        NewSubscribedInRange = 4,
        SubscriptionEndingInRange = 5,
    }

    public enum ABEnterpriseCreationMode
    {
        /// <summary>
        /// CHARTERD_ACCOUNTANT is 0, so an unset creation mode reads as it, not as NORMAL (5).
        /// </summary>
        CHARTERD_ACCOUNTANT = 0,
        PARTNER = 1,
        CUSTOM = 2,
        DOCTOR = 3,
        EVENT_ORGANIZER = 4,
        NORMAL = 5,
    }

    public enum ABExpManDateFormat
    {
        MM_YYYY = 0,
        MonthYear = 1,
    }

    public enum ABFeedbackFrom
    {
        Visitor = 0,
    }

    public enum ABFreeQtyOption
    {
        Plus = 0,
    }

    public enum ABGSTITCReversalReason
    {
        /// <summary>
        /// Numbered 0-4 in declaration order, so P7H is 4 and the numbers do not follow the letters
        /// of the names.
        /// </summary>
        P7A = 0,
        P7B = 1,
        P7C = 2,
        P7D = 3,
        P7H = 4,
    }

    public enum ABGstr3BITC
    {
        /// <summary>
        /// Counting starts at 1, so no member holds 0, and 11, 13, 14 and 17 have no member either.
        /// The five underscore names after the comment below are aliases of INVOICE_ members and
        /// add no numbers.
        /// </summary>
        INVOICE_ADVANCE_PAYMENT = 1,
        INVOICE_ITC_Not_applicable = 2,
        INVOICE_JOBWORK = 3,
        INVOICE_SERVICE = 4,
        INVOICE_TAX = 5,
        INVOICE_TAX_AND_CHEQUE = 6,
        INVOICE_TAX_EXPOBORT = 7,
        INVOICE_TAX_IMPORT_GOODS = 8,
        INVOICE_TAX_IMPORT_SERVICE = 9,
        INVOICE_TAX_SEZ = 10,
        _AsPerRules42_43 = 12,
        _InwardSuppliesfromISD = 15,
        _InwardSupplyliableReverseCharge = 16,
        _Others = 18,
        _asperSection17_5 = 19,
        // The keys of GSTR-3B's rows 4A(5), 4A(1), 4A(2), 4C and 4D (FABReportModifyDataset.Gstr3B.cs),
        // under the ITC filter's names of the same lines (FABReportService.GetITCFilter).
        _AllOtherITC = INVOICE_TAX,
        _ImportsofGoods = INVOICE_TAX_IMPORT_GOODS,
        /// <summary>
        /// _ImportsofService takes INVOICE_SERVICE's 4. INVOICE_TAX_IMPORT_SERVICE (9) stays a
        /// value of its own.
        /// </summary>
        _ImportsofService = INVOICE_SERVICE,
        _NetITCAvailable = INVOICE_TAX_AND_CHEQUE,
        _Ineligible = INVOICE_ITC_Not_applicable,
    }

    public enum ABInterBranchIssueRateBasedOn
    {
    }

    public enum ABInternalCRMSalesAnaysisGroupOn
    {
        /// <summary>
        /// Accounts_Manager is 0, so a sales analysis with no grouping set groups by it.
        /// </summary>
        Accounts_Manager = 0,
        Industry = 1,
        Managers_City = 2,
        Partner_Name = 3,
        Product_Type = 4,
        UTM = 5,
    }

    public enum ABInternalCRMSalesAnaysisSource
    {
        /// <summary>
        /// Digital_Sales is 0, the source an unset analysis reads as, and Partner_Sales is 4.
        /// </summary>
        Digital_Sales = 0,
        Direct = 1,
        Executive = 2,
        Manager = 3,
        Partner_Sales = 4,
        Pi = 5,
    }

    public enum ABInvoiceAgainstContract
    {
        NONE = 0,
        Skip = 1,
    }

    public enum ABIssueToProdFloorTreatAs
    {
        IssueOfMaterials = 0,
    }

    public enum ABItemCodingConfiguration
    {
        /// <summary>
        /// Manual is declared as MANUAL, so both spellings parse to 0, the default. NameCode is the
        /// one other value, 1.
        /// </summary>
        MANUAL = 0,
        NameCode = 1,
        Manual = MANUAL,
    }

    public enum ABItemDocumentAttributeInputAs
    {
        /// <summary>
        /// The line-level attribute and barcode distributions each come as a pair, with and without
        /// amount calculation (0 and 1, 2 and 3). SelectionBox is 4.
        /// </summary>
        LineLevelAttributeDistribution = 0,
        LineLevelAttributeDistributionWithoutAmountCalculation = 1,
        LineLevelBarcodeDistribution = 2,
        LineLevelBarcodeDistributionWithoutAmountCalculation = 3,
        SelectionBox = 4,
    }

    public enum ABItemMiscSlabBasedOn
    {
    }

    public enum ABItemProcurementType
    {
        PROCURED = 0,
    }

    public enum ABItemSelection
    {
        Description = 0,
    }

    public enum ABItemType
    {
        /// <summary>
        /// COSMETIC is 0, so an item type never set reads as COSMETIC.
        /// </summary>
        COSMETIC = 0,
        MEDICINES = 1,
        PATHOLOGY = 2,
        RADIOLOGY = 3,
        SURGICALS = 4,
    }

    public enum ABLastSalesRateOption
    {
    }

    public enum ABLeaveAccruedDeduct
    {
        Accrued = 0,
    }

    // The days a month's leave is deducted from (HR other setup): the working days (0, unnamed), the setup's
    // no_of_days (FixedNoOfDays, the monthly attendance's save; EmployeeSetup, its display) or the whole month.
    public enum ABLeaveDeductionBasedOn
    {
        EmployeeSetup = 1,
        FixedNoOfDays = EmployeeSetup,
        /// <summary>
        /// FullMonth and LeaveMonth share 2. EmployeeSetup and FixedNoOfDays share 1, so a setup
        /// saved by either the save or the display compares equal.
        /// </summary>
        FullMonth = 2,
        LeaveMonth = FullMonth,
    }

    // Licence mode of an offline installation (ent licence register_for). 0 is no licence mode:
    // APIExtendedData's switch names every mode and keeps its "default(ABLicenseMode)" branch for
    // the unset one, so an unset or absent mode is none of the granted modes.
    public enum ABLicenseMode
    {
        None = 0,
        Boss = 1,
        CVSS = 2,
        CVSSPOS = 3,
        Executive = 4,
        Offline = 5,
        POS = 6,
    }

    public enum ABLinkType
    {
        USER_ACTIVATE = 0,
    }

    public enum ABMainRightTypeMaster
    {
        /// <summary>
        /// The names match ABRightTypeMaster's Documents_ aliases, but the numbers differ.
        /// Documents_Delete is 2 here and 39 there, so a value cast between the two types changes
        /// the right.
        /// </summary>
        Documents_BulkDelete = 0,
        Documents_Cancel = 1,
        Documents_Delete = 2,
        Documents_Display = 3,
        Documents_Edit = 4,
        Documents_Export = 5,
        Documents_New = 6,
        Documents_Print = 7,
        Documents_Schedule = 8,
    }

    // The level outstanding bills are kept at (finance setup manage_outstanding_at); a new
    // company keeps them per voucher.
    public enum ABManageOutstandingAt
    {
        Voucher = 0,
        Party = 1,
        SubParty = 2,
        Branch = 3,
    }

    public enum ABMappingType
    {
        /// <summary>
        /// None is 0, the default. LocationNGoddown and Warehouse_Vinculum are Vinculum_Warehouse's
        /// 4, so all three names read one kind of mapping row. 10 and 14 have no member of their
        /// own, and Location_Warehouse (11) is a separate kind.
        /// </summary>
        None = 0,
        ChildCompanyVsCustomer = 1,
        NonGSTExempt = 2,
        NonGSTInputFlat = 3,
        Vinculum_Warehouse = 4,
        ab_customer_exp_tds_deductee_id = 5,
        ABOnly = 6,
        Ghana_Input_Taxcode = 7,
        Ghana_Output_Taxcode = 8,
        Ghana_Suspension = 9,
        LocationNGoddown = Vinculum_Warehouse, // the Vinculum invoice finds its warehouse under it
        Location_Warehouse = 11,
        NonGSTInput = 12,
        SuggestedItem = 13,
        Warehouse_Vinculum = Vinculum_Warehouse, // the mapping's display reads it under this name
    }

    public enum ABMessageType
    {
        /// <summary>
        /// Similar names are separate values. Normal is 1 and Normal_Message 2, OTP 3 and
        /// One_Time_Password 5, SMS 8, SMS_Alert 9 and SMS_Transactional 14. A message typed OTP
        /// does not compare equal to One_Time_Password.
        /// </summary>
        None = 0,
        Normal = 1,
        Normal_Message = 2,
        OTP = 3,
        Marketing = 4,
        One_Time_Password = 5,
        Share_Document = 6,
        Test = 7,
        SMS = 8,
        SMS_Alert = 9,
        Journal_Entry = 10,
        Loyality_OTP = 11,
        PartnerNotification = 12,
        Registration = 13,
        SMS_Transactional = 14,
        Transactional = 15,
        Voucher = 16,
        Whatsapp_Message = 17,
    }

    public enum ABMobItemSelectionMode
    {
        Default = 0,
    }

    public enum ABNegativeOverTimeEnum
    {
    }

    public enum ABNoOfSrFields
    {
        One = 0,
    }

    public enum ABNotificationSendTo
    {
        /// <summary>
        /// Lower-case recipients 0-8 in declaration order, each distinct.
        /// assigned_authorized_approver is the default 0.
        /// </summary>
        assigned_authorized_approver = 0,
        branch = 1,
        customer = 2,
        employee = 3,
        reporting_to_employee = 4,
        reporting_to_sales_executive = 5,
        sales_executive = 6,
        updated_user = 7,
        warehouse = 8,
    }

    public enum ABNotificationSystem
    {
        /// <summary>
        /// None is 0, so no notification system is chosen until a value is saved.
        /// </summary>
        None = 0,
        Configuration = 1,
        First_System = 2,
    }

    public enum ABOffCompensateMode
    {
        AccruedLeave = 0,
    }

    public enum ABOverTimeEnum
    {
    }

    public enum ABPOSDayWiseTenderSummaryOption
    {
    }

    public enum ABPOSExchange
    {
        PURCHASE = 0,
    }

    public enum ABPOSSalesReturn
    {
        /// <summary>
        /// NO is 0, so a POS sales return option never set reads as NO.
        /// </summary>
        NO = 0,
        Return = 1,
        SalesReceipts = 2,
    }

    public enum ABPartnerCategory
    {
        customer = 0,
    }

    public enum ABPartnerType
    {
        /// <summary>
        /// customer is 0, so an unset partner type reads as customer, not normal (4).
        /// </summary>
        customer = 0,
        ca = 1,
        doctor = 2,
        event_organizer = 3,
        normal = 4,
    }

    public enum ABPaySuppressHolidayWOffFor
    {
    }

    public enum ABPaymentStageOption
    {
        /// <summary>
        /// None (0) and NoPayment (2) are distinct values. Retention (10) stands apart from
        /// RETENTION_1 to RETENTION_3 (4-6), and Advance is ADVANCE's 7.
        /// </summary>
        None = 0,
        NORMAL = 1,
        NoPayment = 2,
        Pay = 3,
        RETENTION_1 = 4,
        RETENTION_2 = 5,
        RETENTION_3 = 6,
        ADVANCE = 7,
        Additional = 8,
        LessAdvance = 9,
        Retention = 10,
        Advance = ADVANCE,
    }

    public enum ABPickAndPackOption
    {
        FromParty = 0,
        Master = 1,
    }

    public enum ABPivotColumnPosition
    {
        NONE = 0,
        Unknown = 1,
    }

    public enum ABPlaceHolder
    {
        /// <summary>
        /// Similar names are separate values: ref_no is 0 and Ref_No 27, party_name 3 and
        /// Party_Name 25, Company 11 and Company_Name 6, PartyBalance 21 and Party_Balance 22.
        /// Enum.Parse without ignoreCase tells ref_no from Ref_No, but with ignoreCase the two
        /// spellings are no longer told apart.
        /// </summary>
        ref_no = 0,
        customer_name = 1,
        ref_amount = 2,
        party_name = 3,
        shipping_company_name = 4,
        shipping_url = 5,
        Company_Name = 6,
        Document_Date = 7,
        Loyality_Points_Balance = 8,
        Ref_Date = 9,
        shipping_date = 10,
        Company = 11,
        CompanyPhone = 12,
        Company_Mobile = 13,
        Document_Amount = 14,
        Document_Narration = 15,
        Document_No = 16,
        Email_Send_TO = 17,
        Location_Name = 18,
        Location_Phone = 19,
        LoyaltyPointBalance = 20,
        PartyBalance = 21,
        Party_Balance = 22,
        Party_City_Name = 23,
        Party_Code = 24,
        Party_Name = 25,
        Party_State_Name = 26,
        Ref_No = 27,
        Sms_Send_To = 28,
        shipping_tracking_no = 29,
        v_date = 30,
    }

    // Printable documents. A stored vtype (an AbMenuMaster number) is cast to this enum and back,
    // so a print menu has the number of its AbMenuMaster menu where one exists (the kitchen order
    // ticket is the POS kitchen order, the price lists the item price menus, the project BOQ and
    // request the project's BOQ and material request, ...); print-only kinds count from 100000.
    public enum ABPrintMenuMaster
    {
        SUBSCRIPTION_LICENSE = 100000,
        BILL_OF_MATERIAL_DIRECT_ENTRY = 100001,
        CRM_MANAGE_CONTACT = 100002,
        /// <summary>
        /// Cast members take whatever number their AbMenuMaster member holds. Changing that
        /// member's number changes the vtype these prints store and read back.
        /// </summary>
        JOBWORK_ISSUE = (int)AbMenuMaster.AbJobWorkIssue,
        JOBWORK_RECEIPT = (int)AbMenuMaster.JobworkReceipt,
        /// <summary>
        /// POS_SALES_INVOICE and POSInvoice (further on) are both AbMenuMaster.POSInvoice, so they
        /// are one value under two names, and ToString of it may print either.
        /// </summary>
        POS_SALES_INVOICE = (int)AbMenuMaster.POSInvoice,
        BILL_OF_MATERIAL = (int)AbMenuMaster.BILL_OF_MATERIAL,
        /// <summary>
        /// The print-only literals run from 100000 to 100089 in declaration order. A number such as
        /// 100003-100006, skipped here, is held by no literal in this enum.
        /// </summary>
        Barcode = 100007,
        CUSTOMER_MASTER = (int)AbMenuMaster.Customer,
        EMPLY_MASTER = (int)AbMenuMaster.EmployeeMaster,
        EXPORT_INVOICE = (int)AbMenuMaster.EXPORT_INVOICE,
        GST_OUTWARD_SUPPLY = 100011,
        ITEM_MASTER = (int)AbMenuMaster.Item,
        ITEM_PRODUCTION = 100013,
        JOBWORK_PRODUCTION_RATE = 100014,
        JOBWORK_PRODUCTION_RATE_MDB = 100015,
        JOB_CANCEL = 100016,
        JOB_INVOICE = (int)AbMenuMaster.JobInvoice,
        MATERIAL_ISSUE_CHALLAN = (int)AbMenuMaster.MaterialIssue,
        MATERIAL_RECEIPT_CHALLAN = 100019,
        PURCHASE_ORDER = (int)AbMenuMaster.PurchaseOrder,
        SALES_INVOICE = (int)AbMenuMaster.SalesInvoice,
        SALES_ORDER = (int)AbMenuMaster.SalesOrder,
        SERVICE_INVOICE = (int)AbMenuMaster.SERVICEINVOICE,
        STOCK_ADJUSTMENT_RECEIPT = 100024,
        SUPPLIER_MASTER = (int)AbMenuMaster.Supplier,
        AGENT_COMMISSION_VOUCHER = 100026,
        ASSET_FLOOR_TRANSFER = 100027,
        ASSET_TO_ITEM_TRANSFER = (int)AbMenuMaster.Asset_To_Inventory,
        All = (int)AbMenuMaster.ALL,
        BANK_PAYMENT = (int)AbMenuMaster.BankPayment,
        BANK_RECEIPT = (int)AbMenuMaster.BankReceipt,
        CASH_PAYMENT = (int)AbMenuMaster.CashPayment,
        CASH_RECEIPT = (int)AbMenuMaster.CashReceipt,
        CLOSING_VOUCHER = (int)AbMenuMaster.Closing_Voucher,
        CONSIGNMENT_SALE_CHALLAN = 100034,
        CONTRACT_EMP_REMARK = (int)AbMenuMaster.EmployeeRemark,
        CREDIT_PDC = 100036,
        CRM_DOWNLOAD_PARTNER_CERTIFICATE = 100037,
        CRM_LEAD = (int)AbMenuMaster._150_CRM_LEAD,
        DEBIT_PDC = 100039,
        DELIVERY_CHALLAN = (int)AbMenuMaster.DeliveryChallan,
        EMPLOYEE_TIMESHEET = (int)AbMenuMaster.FormEmployeeTimesheet,
        END_OF_SERVICE = 100041,
        EXPENSE_CLAIM = (int)AbMenuMaster.ExpenseClaim,
        EXPENSE_JOURNAL = (int)AbMenuMaster.ExpenseJournalVoucher,
        FLOOR_STOCK_ADJUSTMENT = 100044,
        FLOOR_STOCK_TRANSFER = (int)AbMenuMaster.ProductionFloorTransfer,
        FNB_INVOICE = 100046,
        GROSS_PROJECT_BOQ = (int)AbMenuMaster.FormProjectMaterialBOQ,
        GROSS_PROJECT_CONSUMPTION = 100048,
        GROSS_PROJECT_CUSTOMERACCOUNT = 100049,
        GROSS_PROJECT_REQUEST = (int)AbMenuMaster.ProjectMaterialRequest,
        GST_ADJUSTMENT_VOUCHER = (int)AbMenuMaster.GSTAdjustmentVoucher,
        GST_ITC_REVERSAL = (int)AbMenuMaster.VOU_ITC_REVERSAL,
        HOTEL_INVOICE = 100053,
        INTER_BRANCH_DISPATCH_CHALLAN = (int)AbMenuMaster.InterbranchChallan,
        INTER_BRANCH_INVOICE = 100055,
        INTER_BRANCH_ORDER = 100056,
        INTER_BRANCH_STOCK_TRANSFER = (int)AbMenuMaster.INTER_BRANCH_STOCK_TRANSFER,
        INVENTORY_TO_ASSET = (int)AbMenuMaster.Inventory_To_Asset,
        ITEM_ASSET = 100059,
        ITEM_WEIGHMENT = (int)AbMenuMaster.mst_item_weighment,
        JOBBER_PAYMENT = 100061,
        JOBCARD = (int)AbMenuMaster.JobCard,
        JOBCARD_EMPLOYEE = 100063,
        JOBCARD_MATERIAL = (int)AbMenuMaster.FormJobcardMaterial,
        JOURNAL_VOUCHER_CREDITNOTE = 100065,
        /// <summary>
        /// JOURNAL and JOURNAL_VOUCHER come from two AbMenuMaster members (JournalVoucher and
        /// ACC_JOURNAL), so they are separate prints unless those members hold one number.
        /// </summary>
        JOURNAL = (int)AbMenuMaster.JournalVoucher,
        JOURNAL_VOUCHER = (int)AbMenuMaster.ACC_JOURNAL,
        LEAVE_APPLICATION = (int)AbMenuMaster.LEAVE_APPLICATION,
        LEAVE_ENCASH_LEAVE = (int)AbMenuMaster.FormEmployeeLeaveEncashment,
        PAYMENT = (int)AbMenuMaster.Payment,
        PAYMENT_VOUCHER = 321, // a party payment's print (tr_payment), its predefined format's number; the payment voucher menu is the stored PAYMENT
        POSInvoice = (int)AbMenuMaster.POSInvoice,
        POS_ALTERATION_DELIVERY = (int)AbMenuMaster.POSAlterationDelivery,
        POS_ALTERATION_ORDER = (int)AbMenuMaster.POSAlterationOrder,
        POS_DAY_START_CLOSE = 100072,
        POS_ORDER = (int)AbMenuMaster.POSOrder,
        POS_RECEIPT_VOUCHER = (int)AbMenuMaster.POSPaymentReceipt,
        PO_INVOICE = 100075,
        PRODUCTION_ISSUE = (int)AbMenuMaster.PRODUCTION_ISSUE,
        PRODUCTION_REQUEST = 100077,
        PURCHASE_CREDIT_NOTE = (int)AbMenuMaster.PURCHASE_CREDIT_NOTE,
        PURCHASE_DEBIT_NOTE = (int)AbMenuMaster.PURCHASEDEBITNOTE,
        PURCHASE_INVOICE = (int)AbMenuMaster.PurchaseInvoice,
        PURCHASE_PRICELIST = (int)AbMenuMaster.ITEM_PRICE_PURCHASE,
        PURCHASE_REQUISITION = (int)AbMenuMaster.PurchaseRequisition,
        RECEIPT_VOUCHER = (int)AbMenuMaster.Receipt,
        RESTAURANT_KOT = (int)AbMenuMaster.PosKitchenOrder,
        RTV_TRANSFER = 100082,
        SALES = (int)AbMenuMaster.Sales,
        SALES_CREDIT_NOTE = (int)AbMenuMaster.SALESCREDITNOTE,
        SALES_DEBIT_NOTE = (int)AbMenuMaster.SALES_DEBIT_NOTE,
        SALES_ESTIMATE = (int)AbMenuMaster.Estimate,
        SALES_MARKETPLACE_INVOICE = 100086,
        SALES_PRICELIST = (int)AbMenuMaster.ITEM_PRICE_SALES,
        STOCK_ADJUSTMENT_ISSUE = 100088,
        STOCK_TRANSFER_CHALLAN = 100089,
        TRANSACTION_MENU = (int)AbMenuMaster.TransactionMenu,
        TRANSFER_JOURNAL = (int)AbMenuMaster.TRANSFER_JOURNAL_VOUCHER,
    }

    public enum ABPrintType
    {
        /// <summary>
        /// BANK_CHEQUE is 0, so a print type never set reads as BANK_CHEQUE.
        /// </summary>
        BANK_CHEQUE = 0,
        BARCODE = 1,
        BUILT_IN_FORMAT = 2,
        POS_INVOICE_WITHDISPATCHDETAIL = 3,
    }

    public enum ABProductionProcessBasedOn
    {
        ITEM = 0,
    }

    public enum ABProjectAttribute
    {
        /// <summary>
        /// Activity is 0, the default attribute. Project, Site and WorkOrder follow at 1-3.
        /// </summary>
        Activity = 0,
        Project = 1,
        Site = 2,
        WorkOrder = 3,
    }

    public enum ABProjectCostTrackingBasedOn
    {
        Activity = 0,
        InventorySetting = 1,
        InvoiceIssued = 2,
        ItemIssued = 3,
        Task = 4,
        Workorder = 5,
    }

    // 0, a new company's, as ABPurchaseStockPostingOn's: its returns post their stock, a return's lines made from a goods return note's not again.
    public enum ABPurchaseReturnStockPostingOn
    {
        WHILE_INVOICING_AND_TRANSFER = 0,
        Both = WHILE_INVOICING_AND_TRANSFER,
        /// <summary>
        /// No member holds 1 of its own, because Both stands at that place as an alias of 0. A
        /// stored 1 casts to an unnamed value.
        /// </summary>
        GoodReturnNotes = 2,
        PurchaseReturn = 3,
        WHILE_INVOICING = 4,
        WHILE_TRANSFER = 5,
    }

    // Where the purchase and sales setups post stock (stock_posting). Registration writes none, so a new company holds 0:
    // its bills post their stock (IsStockUpdate), a bill's lines made from a goods receipt's or challan's not again (Both, FABStockPosting.AvoidPosting).
    public enum ABPurchaseStockPostingOn
    {
        WHILE_INVOICING_AND_TRANSFER = 0,
        FIRST_DOCUMENT = 1,
        INVOICE = 2,
        ON_BILL = 3,
        ON_GRN = 4,
        GRN = 5,
        Both = WHILE_INVOICING_AND_TRANSFER,
        /// <summary>
        /// 6 has no member of its own. GRN (5), GRNOnly (7) and GoodReceiptNotes (8) are three
        /// different values, as are INVOICE (2) and ON_BILL (3).
        /// </summary>
        GRNOnly = 7,
        GoodReceiptNotes = 8,
        Line = 9,
        PurchaseVoucher = 10,
        WHILE_INVOICING = 11,
        WHILE_TRANSFER = 12,
    }

    public enum ABRateBasedOn
    {
        SubItem = 0,
    }

    public enum ABRating
    {
        /// <summary>
        /// The values rise from Poor 1 to Excellent 5, so a numeric comparison ranks ratings. None,
        /// 0, lies below Poor and is what an unrated row reads as.
        /// </summary>
        None = 0,
        Poor = 1,
        Average = 2,
        Good = 3,
        VeryGood = 4,
        Excellent = 5,
    }

    public enum ABReasonForIssueNote
    {
        /// <summary>
        /// None is 0, so an issue note with no reason set reads as None.
        /// </summary>
        None = 0,
        No_Need_for_IRN = 1,
        Ordinary = 2,
        OtherReasons = 3,
        SupplementaryInvoice = 4,
    }

    public enum ABRegisterFor
    {
        Business = 0,
    }

    public enum ABReportGridColumnType
    {
        /// <summary>
        /// text is 0, so a grid column with no type set reads as text. _currency (2) is the one
        /// type with a leading underscore.
        /// </summary>
        text = 0,
        number = 1,
        _currency = 2,
        bool_status = 3,
        date = 4,
        date_time = 5,
    }

    public enum ABRightTypeMaster
    {
        /// <summary>
        /// Only Common_DataRight (0) and AdminAllowed (1) sit below 19. The numbers 2-18, 24, 26,
        /// 28-32, 36 and 37 have no member of their own. The upper-case names and the Documents_
        /// names are all aliases of Master, Transaction, Report or Menu members.
        /// </summary>
        Common_DataRight = 0,
        AdminAllowed = 1,
        AdministrativeRight = AdminAllowed,
        BULK_DELETE_TRANSACTION = TransactionBulkDelete,
        // The right GetObjectRights grants every menu of her modules, a master's and a document's alike (Common_DataRight only a
        // document's), is the menu's being available to the user (MenuAvailable of her saved menu rights): the right a menu is displayed by.
        Common_MasterSkip = MenuVisible,
        DELETE_MASTER = MasterDelete,
        DELETE_TRANSACTION = TransactionDelete,
        Documents_BulkDelete = TransactionBulkDelete,
        Documents_Delete = TransactionDelete,
        Documents_Edit = TransactionModify,
        Documents_Export = TransactionExport,
        Documents_New = TransactionNew,
        Documents_Print = TransactionPrint,
        Documents_Schedule = TransactionSchedule,
        EXPORT_MASTER = MasterExport,
        EXPORT_REPORT = ReportExport,
        EXPORT_TRANSACTION = TransactionExport,
        MODIFY_MASTER = MasterModify,
        MODIFY_TRANSACTION = TransactionModify,
        MasterDelete = 19,
        MasterExport = 20,
        MasterModify = 21,
        MasterNew = 22,
        MasterPrint = 23,
        Master_Edit = MasterModify,
        /// <summary>
        /// Master_Import is the one Master_ name with a number of its own, 25. Master_Edit,
        /// Master_Delete, Master_New and Master_Print are aliases.
        /// </summary>
        Master_Import = 25,
        MenuAvailable = MenuVisible,
        MenuVisible = 27,
        NEW_MASTER = MasterNew,
        NEW_TRANSACTION = TransactionNew,
        PRINT_MASTER = MasterPrint,
        PRINT_REPORT = ReportPrint,
        PRINT_TRANSACTION = TransactionPrint,
        ReportExport = 33,
        ReportPrint = 34,
        ReportSchedule = 35,
        SCHEDULE_REPORT = ReportSchedule,
        SCHEDULE_TRANSACTION = TransactionSchedule,
        TransactionBulkDelete = 38,
        TransactionDelete = 39,
        TransactionExport = 40,
        TransactionModify = 41,
        TransactionNew = 42,
        TransactionPrint = 43,
        TransactionSchedule = 44,
        Master_Delete = MasterDelete,
        Master_New = MasterNew,
        Master_Print = MasterPrint,
        Report_Export = ReportExport,
        Report_Print = ReportPrint,
        Report_Schedule = ReportSchedule,
    }

    public enum ABSMSType
    {
        /// <summary>
        /// OTP_SIGN_IN is 0, the SMS type an unset value reads as. The OTP kinds are separate
        /// values 0, 3-6 and 22.
        /// </summary>
        OTP_SIGN_IN = 0,
        CHANGE_PASSWORD = 1,
        LOYALTY_PWD_CHANGE_OTP = 2,
        OTP_CRM_Login = 3,
        OTP_CUSTOM = 4,
        OTP_PROFILE_UPDATE = 5,
        OTP_User_Login = 6,
        ASSIGN_ACCOUNT_MANAGER = 7,
        CALL_COMING_SOON = 8,
        CALVERIA_NEW_LEAD = 9,
        CLOSE_ATTEMPTED = 10,
        COMPANY_CREATE_SUCCESS = 11,
        DIRECT_LEAD_ALLOCATION_A = 12,
        EnquiryManualReceipt = 13,
        Enterprise_TrialCreation = 14,
        ForgotPasswordOTP = 15,
        HOT_ENQUIRY = 16,
        INTERESTED_CUST_NOT_CONNECTED = 17,
        NEW_LEAD_ALLOCATED = 18,
        NEW_PARTNER_CREDENTIALS = 19,
        NEW_PARTNER_JOIN_REQUEST = 20,
        NEW_PARTNER_JOIN_REQUEST_CONFIRMATION = 21,
        OTP_PASSWORD_RESET = 22,
        PARTNER_LEAD_ALLOCATION_A = 23,
        PAYMENT_REMINDER_A = 24,
        PAYMENT_REMINDER_B = 25,
        POST_REGISTRATION_FOLLOWUP = 26,
        /// <summary>
        /// PaymentReminder and PaymentReminderWithLink are PAYMENT_REMINDER_A's 24 and
        /// PAYMENT_REMINDER_B's 25. The 27 and 28 they stand at have no member of their own.
        /// </summary>
        PaymentReminder = PAYMENT_REMINDER_A,
        PaymentReminderWithLink = PAYMENT_REMINDER_B,
        RATING_GOOD = 29,
        RATING_MODARATE = 30,
        RATING_POOR = 31,
        REGISTRATION_SUCCESS = 32,
        SMS_CRM_TICKETCLOSE = 33,
        SMS_CRM_TICKETCONFIRMED = 34,
        SMS_CRM_TICKETESCALATE = 35,
        SMS_CRM_TICKETGENERATED = 36,
        SMS_CRM_TICKETRESOLVE = 37,
        SUPPORT_CLOSE_FUTURE = 38,
        SUPPORT_CLOSE_INCOMPLETE = 39,
        SUPPORT_DEVELOPMENT = 40,
        TICKET_CLOSE_CONFIRMATION = 41,
        TRAINING_COMPLETION_CONFIRMATION = 42,
        TRAINING_FINAL_COMPLETION_CONFIRMATION = 43,
        ZENBERO_PATRON_CONTEST_CONGRATS_MESSAGE = 44,
    }

    public enum ABSalaryComoponentType
    {
        /// <summary>
        /// Basic is 0, so a salary component type never set reads as Basic.
        /// </summary>
        Basic = 0,
    }

    public enum ABSalaryPostingBranch
    {
        SingleBranch = 0,
    }

    public enum ABSalaryWages
    {
        Salary = 0,
        Both = 1,
    }

    public enum ABSalesExecutiveOption
    {
        /// <summary>
        /// None and NONE share 0, but no is 1, a separate value. A setup stored as "no" does not
        /// compare equal to None. AbSalesExecutiveOption is this type under another name.
        /// </summary>
        None = 0,
        no = 1,
        NONE = None,
    }

    // 0, a new company's, as ABSalesStockPostingOn's: its returns post their stock, a return's lines made from a return challan's not again.
    public enum ABSalesReturnStockPostingOn
    {
        WHILE_INVOICING_AND_TRANSFER = 0,
        Both = WHILE_INVOICING_AND_TRANSFER,
        /// <summary>
        /// 1 has no member of its own, because Both stands at that place as an alias of 0.
        /// </summary>
        CreditNote = 2,
        SalesReturn = 3,
        WHILE_INVOICING = 4,
        WHILE_TRANSFER = 5,
    }

    // 0, a new company's, as ABPurchaseStockPostingOn's.
    public enum ABSalesStockPostingOn
    {
        WHILE_INVOICING_AND_TRANSFER = 0,
        Both = WHILE_INVOICING_AND_TRANSFER,
        FIRST_DOCUMENT = 2,
        PACKING_LIST = 3,
        TAX_INVOICE = 4,
        /// <summary>
        /// NONE here is 5, not the default 0. A new company's 0 is WHILE_INVOICING_AND_TRANSFER, so
        /// a setup never saved does not read as NONE. 1 has no member.
        /// </summary>
        NONE = 5,
        DeliveryChallan = 6,
        DeliveryNote = 7,
        ON_BILL = 8,
        ON_DELIVERY = 9,
        SalesVoucher = 10,
        WHILE_INVOICING = 11,
        WHILE_TRANSFER = 12,
    }

    public enum ABSalesmanCommissionAmountType
    {
    }

    public enum ABSalesmanCommissionRateOn
    {
    }

    public enum ABSerialGenerationBasedOn
    {
        BarcodePrefix = 0,
    }

    public enum ABSerialInputAs
    {
    }

    public enum ABSpecificationInputType
    {
        TextBoxOnly = 0,
    }

    public enum ABStockValuationLevel
    {
        /// <summary>
        /// Item is 0, the default level. The other three levels are distinct values 1-3.
        /// </summary>
        Item = 0,
        ItemLocation = 1,
        ItemWarehouse = 2,
        LocationWarehouse = 3,
    }

    public enum ABStockValuationMethod
    {
        /// <summary>
        /// FIFO is 0, so an unset method reads as FIFO. WeightedAverage (2), AVERAGE_R3 (3),
        /// MovingAverage (4) and AVERAGE (5) are four distinct values.
        /// </summary>
        FIFO = 0,
        LIFO = 1,
        WeightedAverage = 2,
        AVERAGE_R3 = 3,
        MovingAverage = 4,
        AVERAGE = 5,
    }

    public enum ABStockValueInBS
    {
        Seperate_WIP_AccountInBS = 0,
    }

    public enum ABSubscriptionProductType
    {
        /// <summary>
        /// Trial is 0, the default product. The case variants at the end are aliases: BASIC is
        /// Basic 1, Advanced is ADVANCED 2, Enterprise is ENTERPRISE 5 and Offline is OffLine 7.
        /// Offline_Multi (8), Offline_Multi_Location (9) and OfflineLite (24) stay separate, as do
        /// CA (3) and CA_SUBSCRIPTION (18).
        /// </summary>
        Trial = 0,
        Basic = 1,
        ADVANCED = 2,
        CA = 3,
        CUSTOMER_SAP = 4,
        ENTERPRISE = 5,
        EnterpriseCAACPremier = 6,
        OffLine = 7,
        Offline_Multi = 8,
        Offline_Multi_Location = 9,
        STARTER = 10,
        ABBoss = 11,
        ABCVSS = 12,
        ABCVSSPOS = 13,
        ABExecutive = 14,
        ABPOS = 15,
        ABWeb = 16,
        BASIC_HR_PAYROLL = 17,
        CA_SUBSCRIPTION = 18,
        HR_PAYROLL_ADDON_MODULE = 19,
        HR_PAYROLL_MINIERP = 20,
        Mobile_App = 21,
        Mobile_App_Add_On = 22,
        Neo = 23,
        OfflineLite = 24,
        PARTNER = 25,
        PARTNER_ADVANCED = 26,
        PARTNER_INSTANT = 27,
        Premier = 28,
        Premier5q = 29,
        Premium = 30,
        Smart = 31,
        BASIC = Basic,
        Advanced = ADVANCED,
        Enterprise = ENTERPRISE,
        Offline = OffLine,
    }

    public enum ABSupportCategory
    {
        New = 0,
    }

    public enum ABSupportStatus
    {
        /// <summary>
        /// New is 0, the status an unset ticket reads as. Closed (2), ClosedwithBD (3) and
        /// ClosedwithoutBD (4) are separate values, so a test for Closed alone does not catch the
        /// other two. Open (6) and ReOpen (7) differ likewise.
        /// </summary>
        New = 0,
        InProgress = 1,
        Closed = 2,
        ClosedwithBD = 3,
        ClosedwithoutBD = 4,
        Escalated = 5,
        Open = 6,
        ReOpen = 7,
        Request = 8,
        Resolved = 9,
        ResponseSent = 10,
        UnderObservation = 11,
    }

    public enum ABSupportType
    {
        Demo = 0,
        Service = 1,
    }

    public enum ABTaskPriority
    {
        /// <summary>
        /// The values rise with priority from Low 0 to High 2, so comparisons order them. Low is
        /// the default.
        /// </summary>
        Low = 0,
        Normal = 1,
        High = 2,
    }

    public enum ABTaskStatus
    {
        /// <summary>
        /// Cancelled is 0, so a task with no status written reads as Cancelled. Saved is 3.
        /// </summary>
        Cancelled = 0,
        Closed = 1,
        Completed = 2,
        Saved = 3,
    }

    public enum ABTaxBehaviourType
    {
        /// <summary>
        /// ExclusiveforTax is 0, the default. INCLUDE (1) and Tax_Inclusive (3) are separate
        /// values, as are Normal (2) and plus (5).
        /// </summary>
        ExclusiveforTax = 0,
        INCLUDE = 1,
        Normal = 2,
        Tax_Inclusive = 3,
        INCLUDED_OTHER_CHARGES = 4,
        plus = 5,
    }

    public enum ABTaxConfiguration
    {
        /// <summary>
        /// _0None and _1IntraInter hold the same 0 and 1 as ABTaxStyle's _0None and _1_IntraInter,
        /// so for these two a number moves between the types unchanged.
        /// </summary>
        _0None = 0,
        _1IntraInter = 1,
    }

    public enum ABTaxInSalesPurchase
    {
        NONE = 0,
        GST = 1,
        Automatic = 2,
        Allow = 3,
        // Set for an Indian company at registration: it is under GST.
        Manual = GST,
        /// <summary>
        /// Allow is 3 and 4 has no member of its own, because Manual stands at that place as an
        /// alias of 1. NotApplicable (5) and NONE (0) are separate values.
        /// </summary>
        NotApplicable = 5,
        YES = 6,
    }

    // Tax style of a document, stored as a number: 0 none, 1 intra/inter state (ABDataService_CRM.cs names them _0None and _1_IntraInter).
    public enum ABTaxStyle
    {
        _0None = 0,
        _1_IntraInter = 1,
        Inclusive = 2,
        Exclusive = 3,
        Extra = 4,
        Exempted = 5,
        Fixed = 6,
        GST_TDS_1 = 7,
        JobWork = 8,
        /// <summary>
        /// All the inclusive names (TaxInclusive, InPrice, INCLUSIVE) are Inclusive's 2. All the
        /// exclusive ones (ExTax, EXCLUSIVE, TaxExcluded, TaxExclusive) are Exclusive's 3, and
        /// CGST_SGST is _1_IntraInter's 1.
        /// </summary>
        TaxInclusive = Inclusive,
        InPrice = Inclusive,
        CGST_SGST = _1_IntraInter,
        ExTax = Exclusive,
        INCLUSIVE = Inclusive,
        EXCLUSIVE = Exclusive,
        TaxExcluded = Exclusive,
        TaxExclusive = Exclusive,
    }

    public enum ABTenderType
    {
        // The cash tender: made as ALL with a new company, found as Cash, CASH and All.
        ALL = 4,
        Cash = ALL,
        All = ALL,
        CASH = ALL,
        /// <summary>
        /// No member holds 0, 1 or 2, so the default 0 is no named tender. The named tenders are 3
        /// and 5-11, beside the cash tender at 4.
        /// </summary>
        EMPLOYEE = 3,
        CREDIT_CARD = 5,
        ChequeOnPayment = 6,
        Credit = 7,
        Loyalty = 8,
        ONACCOUNT = 9,
        PAYTM = 10,
        PaymentTerms = 11,
    }

    public enum ABTimesheetBillingOption
    {
    }

    public enum ABTimesheetInputMode
    {
        /// <summary>
        /// OnlyEmployeeMultipleDays is 0, the default mode. Its shift variant is 2.
        /// </summary>
        OnlyEmployeeMultipleDays = 0,
        MultipleEmployeeMultipleDays = 1,
        OnlyEmployeeMultipleDays_Shift = 2,
    }

    public enum ABTrainingLevelStatus
    {
        /// <summary>
        /// The values rise with progress from Pending 0 to Completed 2. Pending is the default.
        /// </summary>
        Pending = 0,
        InProgress = 1,
        Completed = 2,
    }

    public enum ABTransactionActionType
    {
        // The sync and the split read 2 in log_edit as a deletion (ABUtilityService.cs, .8.cs).
        Add = 0,
        Modify = 1,
        Delete = 2,
        RemarkUpdation = 3,
    }

    public enum ABTreatMultidetailAs
    {
    }

    public enum ABUnitOption
    {
        /// <summary>
        /// NONE is 0, the default. Similar-sounding options are separate values: OnlyStockUnit 7,
        /// SingleStockingUnit 10 and StockUnitOnly 11, and likewise GPack 2 and GrandPackUnit 5.
        /// </summary>
        NONE = 0,
        Both = 1,
        GPack = 2,
        AllThreeUnits = 3,
        Different_Grand_Pack_Unit = 4,
        GrandPackUnit = 5,
        No_Pack_Unit = 6,
        OnlyStockUnit = 7,
        Pack = 8,
        PrimaryUnit = 9,
        SingleStockingUnit = 10,
        StockUnitOnly = 11,
    }

    public enum ABWarehouseOption
    {
        None = 0,
        /// <summary>
        /// 1 has no member. Since the flag is the option being non-zero,
        /// ALLOW_TO_CHANGE_WAREHOUSE__ROW_WISE (2) and ALL_TRANSACTION_SAME_WAREHOUSE (3) both turn
        /// manage_warehouse on, and every none-style name below, being 0, turns it off.
        /// </summary>
        ALLOW_TO_CHANGE_WAREHOUSE__ROW_WISE = 2,
        ALL_TRANSACTION_SAME_WAREHOUSE = 3,
        NONE = None,
        none = None,
        // Warehouses not managed (the inventory setup's flag manage_warehouse is the option's being non-zero):
        // the opening saves put the default warehouse and narrow nothing by it, the balance, report and pull
        // filters and the line check leave the warehouse out.
        NoWarehouse = None,
        DO_NOT_MANAGE_WAREHOUSE = None,
        NotApplicable = None,
        SingleWarehouse = None,
        UNMANAGED = None,
        no = None,
        // Registration's option (FABEnterpriseService.cs): a line's own warehouse, the header's where it has none.
        Item_detail = ALLOW_TO_CHANGE_WAREHOUSE__ROW_WISE,
        // GetItemBalanceForList narrows to the warehouse asked under it: the lines' several warehouses.
        MultipleWarehouse = ALLOW_TO_CHANGE_WAREHOUSE__ROW_WISE,
    }

    public enum ABWarehouseType
    {
        /// <summary>
        /// NonSaleable is 0, so a warehouse type never set reads as NonSaleable.
        /// </summary>
        NonSaleable = 0,
        ReceiveFromCustomer = 1,
        SendToSupplier = 2,
    }

    public enum ABWhatsAppSendType
    {
        /// <summary>
        /// Normal is 0, so a WhatsApp send with no type set reads as Normal.
        /// </summary>
        Normal = 0,
        AsWabaCampaign = 1,
        FB_WABA = 2,
    }

    public enum ABZoomLevelFromFinStatement
    {
        Voucher = 0,
    }

    public enum AbApprovalStatus
    {
        /// <summary>
        /// NotApplicable is the default 0. The upper-case and spelled-out names further on are
        /// aliases: APPROVED is Approved 1; PENDING, Pending_Approval and PENDING_FOR_APPROVAL are
        /// Pending 2; NotApproved is REJECTED 3; NONE, NotAvailable, NA and NOT_APPLICABLE are 0.
        /// New (4), Open (5) and Posted (6) stand alone.
        /// </summary>
        NotApplicable = 0,
        Approved = 1,
        Pending = 2,
        REJECTED = 3,
        New = 4,
        Open = 5,
        Posted = 6,
        APPROVED = Approved,
        NONE = NotApplicable,
        PENDING = Pending,
        NotAvailable = NotApplicable,
        NA = NotApplicable,
        Pending_Approval = Pending,
        PENDING_FOR_APPROVAL = Pending,
        NOT_APPLICABLE = NotApplicable,
        NotApproved = REJECTED,
    }

    public enum AbApprovalType
    {
        // No advancement: what a level with no advancement rows reads.
        None = 0,
        EMPLOYEEWISE = 1,
        LOCATIONWISE = 2,
        // The approvers of the document's location (the rows Save_ApprovalAdvancement keeps).
        LocationWiseUsers = LOCATIONWISE,
        /// <summary>
        /// 3 has no member of its own, because LocationWiseUsers stands at that place as an alias
        /// of LOCATIONWISE's 2. LocationWise and Locationwise are 2 as well.
        /// </summary>
        SALES_EXECUTIVEWISE = 4,
        SelectedUsers = 5,
        AllUsers = 6,
        LocationWise = LOCATIONWISE,
        Locationwise = LOCATIONWISE,
    }

    public enum AbAttachmentMode
    {
        /// <summary>
        /// NoAttachment, NONE and Off are all None's 0, the default, so an unset mode reads as
        /// None. ToFIle (1) is the only other value.
        /// </summary>
        None = 0,
        ToFIle = 1,
        NoAttachment = None,
        NONE = None,
        Off = None,
    }

    public enum AbBarcodeMultiplier
    {
        Multiple = 0,
    }

    public enum AbBarcodeTypeNew
    {
        BARCODE_FROM_ET_BARCODE = 0,
        BARCODE_FROM_ITEM_LEDGER_SERIALNO = 1,
        BARCODE_FROM_ITEM_LEDGER_TAGNO = 2,
        BARCODE_FROM_ITEM_MASTER_ITEM = 3,
        BARCODE_FROM_ITEM_MASTER_SUB_ITEM = 4,
        /// <summary>
        /// DEFAULT is 6 and no member holds 5. Voucher and Stock below are DEFAULT's 6.
        /// </summary>
        DEFAULT = 6,
        // One kind of label under the names of its three steps: the lines listed to choose from
        // (GetVoucherDetailListNew), a format's sample (by the table its ids come from) and the
        // label data printed for those ids (GetBarcodePrintData).
        Barcode = BARCODE_FROM_ET_BARCODE,
        Et_BarCode = BARCODE_FROM_ET_BARCODE,
        Mrp = BARCODE_FROM_ITEM_LEDGER_SERIALNO,
        Et_StockDetail = BARCODE_FROM_ITEM_LEDGER_SERIALNO,
        Jewellery = BARCODE_FROM_ITEM_LEDGER_TAGNO,
        Et_JewelleryProcessDetail = BARCODE_FROM_ITEM_LEDGER_TAGNO,
        Item = BARCODE_FROM_ITEM_MASTER_ITEM,
        MST_Item = BARCODE_FROM_ITEM_MASTER_ITEM,
        SubItem = BARCODE_FROM_ITEM_MASTER_SUB_ITEM,
        MST_SubItem = BARCODE_FROM_ITEM_MASTER_SUB_ITEM,
        Voucher = DEFAULT,
        Stock = DEFAULT,
    }

    public enum AbBarcodeVoucherType
    {
        /// <summary>
        /// Order is 0, so a barcode voucher type never set reads as Order. Each type holds its own
        /// number, 0-13.
        /// </summary>
        Order = 0,
        Stock = 1,
        BOMProduction = 2,
        CreditNote = 3,
        Delivery = 4,
        DirectInvoiceSupplier = 5,
        ET_BARCODE = 6,
        InvoiceCustomer = 7,
        InvoiceSupplier = 8,
        JewellerySoldIn = 9,
        JewellerySoldOut = 10,
        Job = 11,
        MaterialAdjustment = 12,
        ProductionFloorMaterial = 13,
    }

    public enum AbBatchDetailAttribute
    {
        ExpDate = 0,
        ManDate = 1,
        Rate = 2,
        Unit = 3,
    }

    public enum AbBatchRateCategory
    {
    }

    public enum AbBillOutstandingType
    {
        /// <summary>
        /// BillOutstanding is 0, the default. Bill (2) and Normal (3) are separate values.
        /// </summary>
        BillOutstanding = 0,
        Against = 1,
        Bill = 2,
        Normal = 3,
    }

    public enum AbCOATemplate
    {
        /// <summary>
        /// PROPRIETARY is 0, so a chart-of-accounts template never chosen reads as PROPRIETARY.
        /// </summary>
        PROPRIETARY = 0,
        PARTNERSHIP = 1,
        CarnivalMiddleEast = 2,
    }

    public enum AbCVSS_ReportType
    {
        Ledger = 0,
        BillOutstanding = 1,
        InvoiceList = 2,
        PendingOrder = 3,
    }

    public enum AbCalculatePurchaseMarkup
    {
    }

    public enum AbCashBankType
    {
        /// <summary>
        /// None is 0, the default. BANK and CASH are aliases of Bank 2 and Cash 1. ABCashBankType
        /// names this same type, so values pass between the two names unchanged.
        /// </summary>
        None = 0,
        Cash = 1,
        Bank = 2,
        BANK = Bank,
        CASH = Cash,
    }

    public enum AbCessCalculation
    {
    }

    public enum AbCheckUniqueRefNo
    {
    }

    public enum AbCommunicationModule
    {
        AccountingModule = 0,
    }

    public enum AbCopyCompanyMode
    {
        /// <summary>
        /// InvoiceSetupOnly is 0, so a copy mode never set reads as InvoiceSetupOnly. The master
        /// and transaction combinations are 1-4.
        /// </summary>
        InvoiceSetupOnly = 0,
        InvoiceMasterAndOpening = 1,
        InvoiceMasterAndTransaction = 2,
        InvoiceMasterOnly = 3,
        InvoiceMasterTransactionAndOpening = 4,
    }

    public enum AbCountryCodeEnum
    {
        IN = 0,
    }

    public enum AbCourierGSTRType
    {
        Monthly = 0,
        Quarterly = 1,
    }

    public enum AbCurrencyStyle
    {
        /// <summary>
        /// CONTINENTAL is 0, the default style, and WESTERN is 1.
        /// </summary>
        CONTINENTAL = 0,
        WESTERN = 1,
    }

    public enum AbCurrencyWordMapping
    {
        /// <summary>
        /// LakhCrore is 0, so amounts in words take that grouping when nothing is set.
        /// MillionBillion is 1.
        /// </summary>
        LakhCrore = 0,
        MillionBillion = 1,
    }

    public enum AbCustomerFeedback_AutoManual
    {
        Auto = 0,
    }

    public enum AbCustomerFeedback_Type
    {
        Not_Using_After_45_Day = 0,
        Not_Using_After_90_Days = 1,
    }

    public enum AbDashboardKeyFigureGroup
    {
        /// <summary>
        /// None is 0, the default. 16 has no member, and SaleReturn is SalesReturn's 18. TopParty
        /// follows at 19.
        /// </summary>
        None = 0,
        CashBank = 1,
        CashInHand = 2,
        CurrentAssetsLiability = 3,
        Employees = 4,
        ExpenseMTD = 5,
        ExpenseYTD = 6,
        HRCost = 7,
        Invoices = 8,
        LastSync = 9,
        Masters = 10,
        Payables = 11,
        Purchase = 12,
        ReceivableMoreThan60Days = 13,
        ReceivableWithin30Days = 14,
        Receivables = 15,
        Sales = 17,
        SalesReturn = 18,
        SaleReturn = SalesReturn,
        TopParty = 19,
    }

    public enum AbDashboardKeyFigures
    {
        /// <summary>
        /// The first 39 members (0-38) are the figures. The lower-case names after them are aliases
        /// of those figures under short keys; for example, sales_ftd is DailySales 12 and coll_mtd
        /// is MonthlyCollection 17. The exceptions are inventory_value 56, items_below_min_level 58
        /// and party_balance 59, which hold numbers of their own, so 39-55 and 57 have no member.
        /// </summary>
        ActiveEmployee = 0,
        BankBalance = 1,
        CashBalance = 2,
        CashBankBalance = 3,
        CurrentAssets = 4,
        CurrentLiabilities = 5,
        CurrentManPowerCost = 6,
        CurrentManPowerSalary = 7,
        CurrentManPowerWages = 8,
        DailyCollection = 9,
        DailyPayments = 10,
        DailyPurchase = 11,
        DailySales = 12,
        DailySalesReturn = 13,
        InvestmentCapital = 14,
        JoinInMonth = 15,
        LeftInMonth = 16,
        MonthlyCollection = 17,
        MonthlyDirectExpense = 18,
        MonthlyExpense = 19,
        MonthlyIndirectExpense = 20,
        MonthlyPayments = 21,
        MonthlyPurchase = 22,
        MonthlySales = 23,
        MonthlySalesReturn = 24,
        NoOfCustomers = 25,
        NoOfInvoice_MTD = 26,
        NoOfInvoice_Today = 27,
        NoOfInvoice_YTD = 28,
        NoOfItems = 29,
        NoOfVendors = 30,
        Payables = 31,
        Receivables = 32,
        YTDDirectExpense = 33,
        YTDExpense = 34,
        YTDIndirectExpense = 35,
        YTDPurchase = 36,
        YTDSales = 37,
        YTDSalesReturn = 38,
        capital_investment = InvestmentCapital,
        coll_ftd = DailyCollection,
        coll_mtd = MonthlyCollection,
        curr_asset = CurrentAssets,
        curr_cash = CashBalance,
        curr_cashorbank = CashBankBalance,
        curr_liability = CurrentLiabilities,
        customer_cnt = NoOfCustomers,
        emp_active = ActiveEmployee,
        emp_join_thismonth = JoinInMonth,
        emp_left_thismonth = LeftInMonth,
        expense_direct_mtd = MonthlyDirectExpense,
        expense_direct_ytd = YTDDirectExpense,
        expense_indirect_mtd = MonthlyIndirectExpense,
        expense_indirect_ytd = YTDIndirectExpense,
        expense_mtd = MonthlyExpense,
        expense_ytd = YTDExpense,
        inventory_value = 56,
        item_cnt = NoOfItems,
        items_below_min_level = 58,
        party_balance = 59,
        pay_ftd = DailyPayments,
        pay_mtd = MonthlyPayments,
        purchase_ftd = DailyPurchase,
        purchase_mtd = MonthlyPurchase,
        purchase_ytd = YTDPurchase,
        sales_cnt_ftd = NoOfInvoice_Today,
        sales_cnt_mtd = NoOfInvoice_MTD,
        sales_cnt_ytd = NoOfInvoice_YTD,
        sales_ftd = DailySales,
        sales_mtd = MonthlySales,
        sales_ytd = YTDSales,
        salesreturn_ftd = DailySalesReturn,
        salesreturn_mtd = MonthlySalesReturn,
        salesreturn_ytd = YTDSalesReturn,
        vendor_cnt = NoOfVendors,
        bank_balance = BankBalance,
        payables = Payables,
        receivables = Receivables,
    }

    public enum AbDashboardWidgetArea
    {
        keyfigures = 0,
    }

    public enum AbDashboardWidgetDataType
    {
        /// <summary>
        /// None is 0, so a widget with no data type set reads as None.
        /// </summary>
        None = 0,
        Grid = 1,
        LastWeek = 2,
        Last12Month = 3,
        Graph = 4,
        Last12MonthBucket = 5,
    }

    public enum AbDashboardWidgetType
    {
        /// <summary>
        /// None is 0, the default. Each widget kind holds its own number, 1-28.
        /// </summary>
        None = 0,
        CashInflowOutflowLast6Month = 1,
        LastMonthAnalysisDirectExpense = 2,
        AreaChart = 3,
        BarVertical = 4,
        CVSS_ExecutiveProductivity = 5,
        CVSS_PendingPayment = 6,
        CVSS_RetailerPerforming = 7,
        CashBankLedger = 8,
        CustomsOnWatch = 9,
        Debtors = 10,
        ExportCumulativeData = 11,
        FinancialYearAnalysis = 12,
        InteractiveMap = 13,
        Invoice_Sales = 14,
        ItemStockAgeingWiseCounts = 15,
        LastMonthAnalysisOperatingExpenses = 16,
        Payables = 17,
        Purchases = 18,
        ReportBills = 19,
        Sales_Return_Invoice = 20,
        SplineArea = 21,
        StackedLines = 22,
        SyncKeyFigure = 23,
        Top15Expenses = 24,
        Top5TerritorySellers = 25,
        Top6ItemSold = 26,
        TopSellingRecovering = 27,
        UpDownBar = 28,
    }

    public enum AbDataAccessRight
    {
        /// <summary>
        /// Brand and brand are BRAND's 0, and location is Location's 2. Location (2), Branch (3)
        /// and BranchWiseAccess (1) are three separate values.
        /// </summary>
        BRAND = 0,
        BranchWiseAccess = 1,
        Location = 2,
        Branch = 3,
        Deny = 4,
        Territory = 5,
        pos_counter = 6,
        warehouse = 7,
        Brand = BRAND,
        brand = BRAND,
        location = Location,
    }

    public enum AbDataMaintenanceType
    {
        /// <summary>
        /// UpdateCostPriceInSales is 0, the default maintenance type.
        /// </summary>
        UpdateCostPriceInSales = 0,
        UpdateStockBalance = 1,
    }

    // Side of a posting (debit_credit columns): the given SQL counts debit_credit = 0 as
    // receivable (debit) and 1 as payable (credit). C/Cr and D/Dr are the short names.
    public enum AbDebitCredit
    {
        Debit = 0,
        Credit = 1,
        /// <summary>
        /// Worked example: a row with debit_credit 1 parses to Credit, Cr and C alike, and 0 to
        /// Debit, Dr and D. ToString of either value may print any of its names.
        /// </summary>
        C = Credit,
        D = Debit,
        Cr = Credit,
        Dr = Debit,
        DEBIT = Debit,
        CREDIT = Credit,
    }

    public enum AbDimensionAttribute
    {
        /// <summary>
        /// Brand is 0, so a dimension attribute never set reads as Brand.
        /// </summary>
        Brand = 0,
        Color = 1,
        Grade = 2,
        Height = 3,
        Length = 4,
        Quantity = 5,
        Size = 6,
        Width = 7,
    }

    public enum AbDocumentPostAction
    {
        // The status a schedule row takes once posted (0, the table's default, is not done yet).
        IsPost = 1,
    }

    public enum AbDocumentRightBasedAction
    {
        None = 0,
        Display = 1,
        New = 2,
        Edit = 3,
        Delete = 4,
        Print = 5,
        Export = 6,
        Email = 7,
        SMS = 8,
        WhatsApp = 9,
        Cancel = 10,
        BulkDelete = 11,
        Schedule = 12,
        Download = 13,
        Save = 14,
        Save_Draft = 15,
        List = 16,
        Select = 17,
        /// <summary>
        /// VIEW (18), MODIFY (19) and update (20) are values of their own, while View is Display's
        /// 1 and Modify and Update are Edit's 3. View and VIEW, Modify and MODIFY, and Update and
        /// update therefore differ both by case and by value.
        /// </summary>
        VIEW = 18,
        MODIFY = 19,
        update = 20,
        View = Display,
        NONE = None,
        Add = New,
        CanView = Display,
        DisplayMaster = Display,
        SAVE = Save,
        MasterRead = Display,
        Modify = Edit,
        READ = Display,
        Remove = Delete,
        Update = Edit,
        none = None,
    }

    // Status of a document (document_status columns). The given SQL reads a NULL status as 0 and
    // leaves out cancelled and draft documents with "ifnull(document_status, 0) not in (...)",
    // so 0 is a saved, active document; an open, saved or restored document is active again.
    // NoChange (also "unknown") asks the lists for documents of any status.
    public enum AbDocumentStatus
    {
        NoChange = -1,
        ACTIVE = 0,
        Cancelled = 1,
        HOLD = 2,
        Draft = 3,
        Complete = 4,
        Close = 5,
        unknown = NoChange,
        /// <summary>
        /// Hold is HOLD's 2, and unknown is NoChange's -1, the one negative value in the enum.
        /// </summary>
        Hold = HOLD,
        Open = ACTIVE,
        Save = ACTIVE,
        Restored = ACTIVE,
    }

    // The document status as a print shows it: DataAccess.QueryFragments.cs prints its 0 as blank.
    public enum AbDocumentStatusPrint
    {
        None = 0,
    }

    public enum AbECommerceVendorType
    {
        /// <summary>
        /// Amazon is 0, the default vendor, and Amazon_SD (3) is a separate vendor value.
        /// </summary>
        Amazon = 0,
        Flipkart = 1,
        Ajio = 2,
        Amazon_SD = 3,
        EPL_CLOUD = 4,
        FirstCry = 5,
        Meesho = 6,
    }

    public enum AbEmail_AttachmentOption
    {
        /// <summary>
        /// False and _None are NONE's 0, and PDF is ATTACHMENT's 4, not AsPdfFile's 1. The two
        /// PDF-sounding names are different values.
        /// </summary>
        NONE = 0,
        AsPdfFile = 1,
        AsUrl = 2,
        EMAIL_LINK = 3,
        ATTACHMENT = 4,
        False = NONE,
        PDF = ATTACHMENT,
        _None = NONE,
    }

    public enum AbExportVoucherType
    {
        /// <summary>
        /// CHALLAN_Transfer, ChallanPurchase, ChallanSales, LEAD_To_CUSTOMER, Item and
        /// Sales_Jio_Invoice hold literal numbers, not AbMenuMaster's. A cast of one of them to
        /// AbMenuMaster gives whichever menu holds that number.
        /// </summary>
        CHALLAN_Transfer = 0,
        ChallanPurchase = 1,
        ChallanSales = 2,
        Debit_Note = (int)AbMenuMaster.DebitNote,
        // The export casts the kind to AbMenuMaster to filter documents by vtype (parties by master_type): the number its documents are saved under.
        Invoice = (int)AbMenuMaster.SalesInvoice,
        Item = 5,
        LEAD_To_CUSTOMER = 4,
        POSEstimate = (int)AbMenuMaster.POSOrder, // the POS document kept in tr_order, which the order export reads
        POSInvoice = (int)AbMenuMaster.POSInvoice,
        Party = (int)AbMenuMaster.Customer,
        SalesOrder = (int)AbMenuMaster.SalesOrder,
        SalesReturn = (int)AbMenuMaster.SalesReturn,
        Sales_Jio_Invoice = 12,
    }

    public enum AbFilePath
    {
        /// <summary>
        /// Document is 0, the default path kind. ABSecurePath, DIGITAL_SIGN and digital_sign are
        /// one value, 21, and temp is Temp's 35. TempFolder (7), TempDirectory (12) and
        /// temp_location (15) are separate values, and 17 has no member of its own.
        /// </summary>
        Document = 0,
        ABMainServiceErrorLogFilePath = 1,
        ABTempPDFPath = 2,
        Backup = 3,
        DocLink = 4,
        DocumentAttachement = 5,
        Logs_QueryTracing = 6,
        TempFolder = 7,
        WEBSERVICEFOLDER = 8,
        ABReportTemplatePath = 9,
        Config = 10,
        ImagesPos = 11,
        TempDirectory = 12,
        Templates = 13,
        document_template_location = 14,
        temp_location = 15,
        ABGeminiServicePath = 16,
        ABSecurePath = DIGITAL_SIGN, // where the company's certificate is written and signed with
        Attachment = 18,
        BackUpFolder = 19,
        DBBackupServer = 20,
        DIGITAL_SIGN = 21,
        DOCUMENT_FILE = 22,
        DOCUMENT_LINK = 23,
        EXCEL_IMPORT = 24,
        EnterpriseExportScriptPath = 25,
        ExcelImportFormat = 26,
        Export = 27,
        FILE_REPORT_TYPE_PRINT_FORMAT = 28,
        Files = 29,
        GSTR = 30,
        Import = 31,
        ImportExcelFormat = 32,
        OtherFiles = 33,
        PDFDOCDOWNLOAD = 34,
        Temp = 35,
        rdlc = 36,
        sample_rdlc = 37,
        temp_upload = 38,
        temp_url_access_file = 39,
        digital_sign = DIGITAL_SIGN,
        temp = Temp,
    }

    public enum AbFileTypes
    {
        /// <summary>
        /// Image is 0, the default, and Pdf is PDF's 1.
        /// </summary>
        Image = 0,
        PDF = 1,
        Pdf = PDF,
    }

    public enum AbGSTCategory
    {
        EXPORT_SERVICES_WITH_LUT = 0,
    }

    public enum AbGSTMasterType
    {
        /// <summary>
        /// NA is 0, so a GST master type never set reads as NA.
        /// </summary>
        NA = 0,
        Service = 1,
        Unlike = 2,
        abGoods = 3,
    }

    public enum AbGender
    {
        Female = 0,
    }

    public enum AbGetItemInfoCallingFrom
    {
        /// <summary>
        /// None is 0, the default caller. Each named caller holds its own number, 1-10.
        /// </summary>
        None = 0,
        _1_Sales = 1,
        GenerateInvoice = 2,
        API = 3,
        BulkProcess = 4,
        ClassConversion = 5,
        FromInvoice = 6,
        ORDER_PLACEMENT = 7,
        Other_Requirement = 8,
        PosDispatchSave = 9,
        StandardMethod = 10,
    }

    public enum AbICICI_Text
    {
        Failure = 0,
        MyFinToken = 1,
        Success = 2,
        Web_Interface = 3,
    }

    public enum AbImageType
    {
        /// <summary>
        /// Item is 0, the default image type, and Thumb is 1.
        /// </summary>
        Item = 0,
        Thumb = 1,
    }

    public enum AbIncentiveCalculation
    {
        Slab_Amount = 0,
        Count = 1,
    }

    public enum AbIntegrationConfigStatus
    {
        /// <summary>
        /// Counting starts at 1, so no member holds 0. A setup whose status was never written reads
        /// as an unnamed 0, neither Fail nor Enabled.
        /// </summary>
        Fail = 1,
        NotExist = 2,
        Success = 3,
        // A setup is enabled once the bank confirmed it (its stored status Success).
        Enabled = Success,
    }

    public enum AbInvestmentType
    {
        A = 0,
    }

    public enum AbInvoiceType
    {
        /// <summary>
        /// Proforma is 0, the default. Tax_Invoice (2) and TaxInvoice (9) are separate values, as
        /// are NORMAL (6) and ordinary (10).
        /// </summary>
        Proforma = 0,
        Cash = 1,
        Tax_Invoice = 2,
        B2B = 3,
        Credit = 4,
        Multiple = 5,
        NORMAL = 6,
        ReturnNote = 7,
        ServiceNote = 8,
        TaxInvoice = 9,
        ordinary = 10,
    }

    public enum AbItemDrugType
    {
    }

    public enum AbItemListOption
    {
    }

    public enum AbItemMode
    {
        /// <summary>
        /// Goods is 0, the default mode. Bundle (4) and BundleItem (5) are distinct values.
        /// </summary>
        Goods = 0,
        RawMaterialBasedItem = 1,
        Serviceable = 2,
        CompositionBasedItem = 3,
        Bundle = 4,
        BundleItem = 5,
        JobWork = 6,
    }

    public enum AbItemSaltSearchOption
    {
        /// <summary>
        /// ItemName is 0, so a search with no option set searches by item name. Salt (1) and
        /// Salt_for_Item (2) differ.
        /// </summary>
        ItemName = 0,
        Salt = 1,
        Salt_for_Item = 2,
    }

    public enum AbItemType
    {
        /// <summary>
        /// None is 0, the default. SERVICE is Service's 1, but SERVICES is 10, a value of its own.
        /// </summary>
        None = 0,
        Service = 1,
        Expense = 2,
        JobWork = 3,
        PRODUCT = 4,
        Trading = 5,
        Asset = 6,
        EQUIPMENT = 7,
        Material = 8,
        OTHER_MISC = 9,
        SERVICES = 10,
        SERVICE = Service,
    }

    public enum AbJobWorkType
    {
    }

    public enum AbLanguage
    {
        /// <summary>
        /// Original is Default's 0 and ENGLISH is English's 1, so the default language value is not
        /// English.
        /// </summary>
        Default = 0,
        English = 1,
        ENGLISH = English,
        Original = Default,
    }

    public enum AbLeadAnalysisGroupOn
    {
        BusinessType = 0,
        Manager = 1,
        Source = 2,
        State = 3,
    }

    public enum AbLeadStage
    {
        /// <summary>
        /// Declared from high to low, the values still count up from OPEN 1 to CLOSED_LOST 3. No
        /// member holds 0, and _1_OPEN is OPEN's 1.
        /// </summary>
        CLOSED_LOST = 3,
        CLOSED_WIN = 2,
        OPEN = 1,
        _1_OPEN = OPEN,
    }

    public enum AbLeaveApplicable
    {
        Annually = 0,
        EXISTING_EMPLOYEE = 1,
    }

    public enum AbLeaveType
    {
        // The earned leave: registration seeds "Earned Leave" as OPENING_BALANCE, a day worked on a weekly off is
        // credited to EarnedLeave, the month's attendance accrues and lapses it as Earned.
        EarnedLeave = OPENING_BALANCE,
        /// <summary>
        /// OPENING_BALANCE (5) is named before its declaration by the two aliases, which C# allows.
        /// 0 and 2 have no member of their own, so a leave type of 0 is unnamed.
        /// </summary>
        ALLOWED_DENIED_UPTO_ENTITLED_LEAVE = 1,
        Earned = OPENING_BALANCE,
        Marriage = 3,
        NO_LIMIT = 4,
        OPENING_BALANCE = 5,
        Others = 6,
        Paternity = 7,
        Permission = 8,
        ShortLeave = 9,
    }

    // Nature of a ledger group (mst_ledger_group.nature_type holds the number). ABNatureType is this enum under another name:
    // its Asset is the customer (debtor) nature and Liability the supplier (creditor) nature (COAView gives them customer
    // and supplier opening balances; ABUtilityService.OfflineSplit.cs selects nature_type = Customer / Supplier).
    public enum AbLedgerNature
    {
        /// <summary>
        /// Counting starts at 1, so a nature_type of 0 names no member. Creditors, SundryCreditors,
        /// CREDITOR and Liability all resolve to Supplier's 2, and Debtors, SundryDebtors, DEBTOR
        /// and Asset to Customer's 1. Expense 3, DirectExpenses 4, IndirectExpenses 5 and
        /// NORMAL_EXPENSES 11 stay four separate values.
        /// </summary>
        Customer = 1,
        Supplier = 2,
        Expense = 3,
        DirectExpenses = 4,
        IndirectExpenses = 5,
        CASH = 6,
        CashOrBank = 7,
        BANK_ASSET = 8,
        Duties = 9,
        INVESTMENT = 10,
        NORMAL_EXPENSES = 11,
        NORMAL_INCOME = 12,
        Stock = 13,
        CurrentAsset = 14,
        CurrentLiability = 15,
        DIRECT_INCOME = 16,
        FIXED_ASSET = 17,
        LONGTERM_LIABILITY = 18,
        Creditors = Supplier,
        Debtors = Customer,
        INDIRECT_EXPENSES = IndirectExpenses,
        CURRENT_LIABILITY = CurrentLiability,
        DEBTOR = Customer,
        DIRECT_EXPENSES = DirectExpenses,
        SundryCreditors = Supplier,
        SundryDebtors = Customer,
        CREDITOR = Supplier,
        Asset = Customer,
        Liability = Supplier,
    }

    public enum AbLengthMaster
    {
        /// <summary>
        /// The numbers are positions, not lengths: String50 is 0, String45 1 and String70 2, so the
        /// length lies only in the name.
        /// </summary>
        String50 = 0,
        String45 = 1,
        String70 = 2,
    }

    public enum AbLenth
    {
        id = 0,
    }

    public enum AbLicenseUpgradeType
    {
        /// <summary>
        /// AddOnCompany is 0, the default. HR (16) and HR_LICENSE (17) are separate upgrade kinds,
        /// as are Enterprise (10) and EnterpriseSecurity (11).
        /// </summary>
        AddOnCompany = 0,
        AddOnLocation = 1,
        AddOnUser = 2,
        Advanced = 3,
        AngelSec = 4,
        BankReconciliation = 5,
        Billmitra = 6,
        Campaign_Zoho = 7,
        ClearTax = 8,
        DigiO = 9,
        Enterprise = 10,
        EnterpriseSecurity = 11,
        EnterpriseWorkFlow = 12,
        Eway = 13,
        FBR = 14,
        F_Marine = 15,
        HR = 16,
        HR_LICENSE = 17,
        IRIS = 18,
        IndianShipping = 19,
        Karvy = 20,
        KotakSec = 21,
        MobileAccess = 22,
        POS = 23,
        Pin_Code_Tag = 24,
        SAP = 25,
        SQL_MULTI_USER = 26,
        Scan2CA = 27,
        Schedule = 28,
        TaxPro = 29,
        TeamHead = 30,
    }

    public enum AbLoanCalculation
    {
        Simple = 0,
    }

    public enum AbLoanCompoundingOn
    {
        /// <summary>
        /// Daily is 0, so a loan with no compounding set reads as Daily. The periods rise to Yearly
        /// 3.
        /// </summary>
        Daily = 0,
        Monthly = 1,
        Quaterly = 2,
        Yearly = 3,
    }

    public enum AbLookupOn
    {
        // A new company's setup names barcode-first lookup Barcode; the lookup knows it by its full order.
        Barcode = 0,
        Barcode_Code_BatchNo_MultiDetail_JwelleryTag = Barcode,
        /// <summary>
        /// No member holds 1 of its own, because Barcode_Code_BatchNo_MultiDetail_JwelleryTag
        /// stands at that place as Barcode's 0. The other four orders are 2-5.
        /// </summary>
        BatchNo_Code_Barcode_MultiDetail_JwelleryTag = 2,
        Code_Barcode_BatchNo_MultiDetail_JwelleryTag = 3,
        JwelleryTag_Code_Barcode_BatchNo_MultiDetail = 4,
        MultiDetail_Code_Barcode_BatchNo_JwelleryTag = 5,
    }

    public enum AbLoyalityCalculateOn
    {
        InclusiveOfTax = 0,
    }

    public enum AbMenuGroup
    {
        /// <summary>
        /// Order is 0, so a menu group never set reads as Order.
        /// </summary>
        Order = 0,
        Delivery = 1,
        Estimate = 2,
        Invoice = 3,
        JobWork = 4,
        Produce = 5,
    }

    // Kind of a menu (ABConvertBusiness.ToWorkFlowType, by AbMenuMaster's ranges); a client sends
    // the number back as the saving mode of menu rights. Files name one kind differently: a
    // document is a transaction or voucher; the menus rights call "Registration" (2001..3000) and
    // the masters that get default rows at company creation ("AddEditDelete") are the masters;
    // the mobile report types ("ReportsOtherOptions") are reports.
    public enum AbMenuWorkFlowType
    {
        Master = 0,
        Transaction = 1,
        Report = 2,
        /// <summary>
        /// 3, 5 and 7 have no member. After Report (2), the kinds jump to Prosess 4, Widget 6,
        /// FileConverter 8 and Page 9.
        /// </summary>
        Prosess = 4,
        Widget = 6,
        FileConverter = 8,
        Page = 9,
        TRANSACTION = Transaction,
        TRANSACTION_VOUCHER = Transaction,
        Voucher = Transaction,
        Document = Transaction,
        Masters = Master,
        Registration = Master,
        AddEditDelete = Master,
        ReportsOtherOptions = Report,
    }

    public enum AbMiscFailLogType
    {
        MAIL = 0,
        SMS = 1,
        WhatsApp = 2,
        MISC_FAIL_OTHER = 3,
        /// <summary>
        /// WHATSAPP_SEND and SMS_SEND are WhatsApp's 2 and SMS's 1, the same numbers as
        /// ABCommunicationMode's SMS and WhatsApp, and MAIL (0) lines up with its Email.
        /// </summary>
        WHATSAPP_SEND = WhatsApp,
        SMS_SEND = SMS,
    }

    public enum AbMiscLogType
    {
        /// <summary>
        /// AttendanceUpdate is 0, the default. The company setup changes follow at 1-10, one per
        /// setup area.
        /// </summary>
        AttendanceUpdate = 0,
        CompanyBasicSetupChanged = 1,
        CompanyFinaceSetupChanged = 2,
        CompanyGeneralSetupChanged = 3,
        CompanyHROtherChanged = 4,
        CompanyHROvertimeChanged = 5,
        CompanyHRSalaryChanged = 6,
        CompanyHRStatutoryChanged = 7,
        CompanyInventorySetupChanged = 8,
        CompanyPurchaseSetupChanged = 9,
        CompanySalesSetupChanged = 10,
    }

    public enum AbMobileDashBoardType
    {
        None = 0,
        CVSSMobile = 1,
    }

    public enum AbModules
    {
        CRM = 0,
        Sales = 1,
        PURCHASE = 2,
        Inventory = 3,
        Production = 4,
        Retail = 5,
        Taxation = 6,
        ApplicationService = 7,
        AssetManagement = 8,
        MobileESS = 9,
        /// <summary>
        /// 10 has no member of its own: after MobileESS (9), the modules go on at CommonMaster 11.
        /// The aliases below fold case and spelling variants onto one module each, such as SALES
        /// and sales, Purchase and purchase, and Financials, Financial and FINANCE.
        /// </summary>
        CommonMaster = 11,
        Core = 12,
        Finance = 13,
        PAYROLL = 14,
        // The POS documents (ToModuleType) are the given code's ApplicationService module (IsIGSTCase reads their POS customer).
        POS = ApplicationService,
        Financials = Finance,
        SALES = Sales,
        Purchase = PURCHASE,
        Financial = Finance,
        HR_Payroll = PAYROLL,
        m_FixedAssets = AssetManagement,
        FINANCE = Finance,
        FIXASSET = AssetManagement,
        purchase = PURCHASE,
        sales = Sales,
    }

    public enum AbOTPFor
    {
        CALVERIA_LOGIN = 0,
        CUSTOM = 1,
        /// <summary>
        /// Login (2) and UserLogin (9) are separate purposes, as are PasswordReset (6) and
        /// LoginChangePassword (3).
        /// </summary>
        Login = 2,
        LoginChangePassword = 3,
        Loyality = 4,
        PROFILE_UPDATE = 5,
        PasswordReset = 6,
        RedeemPoints = 7,
        SignUp = 8,
        UserLogin = 9,
    }

    public enum AbPOSDeliveryType
    {
        /// <summary>
        /// DIRECT is 0, the default delivery type. HOME_DELIVERY (2) and SelfPickup (4) differ.
        /// </summary>
        DIRECT = 0,
        DineIn = 1,
        HOME_DELIVERY = 2,
        POS = 3,
        SelfPickup = 4,
    }

    public enum AbPOSOrderDeliveryOption
    {
        Take_Away = 0,
    }

    public enum AbPOSOrderPaymentMode
    {
        Cash = 0,
    }

    public enum AbParentDetailLevel
    {
    }

    public enum AbParentDocumentPartyFilterBasedOn
    {
    }

    public enum AbPartnerCategoryMode
    {
        /// <summary>
        /// Referal is 0, so a partner category mode never set reads as Referal.
        /// </summary>
        Referal = 0,
        Alliance = 1,
        Dormant = 2,
    }

    public enum AbPartnerRateType
    {
        International = 0,
    }

    // GST category of a party, stored as a number; 1 is registered (_1_Registered, B2B_1).
    public enum AbPartyGSTCategory
    {
        Normal = 0,
        _1_Registered = 1,
        Composition = 2,
        Export = 3,
        /// <summary>
        /// Normal is 0, the default category, not _1_Registered. Unregistered is UNREGISTERED's 4,
        /// and Composition (2) and Export (3) stand alone.
        /// </summary>
        UNREGISTERED = 4,
        B2B_1 = _1_Registered,
        GSTRegistered = _1_Registered,
        Registered = _1_Registered,
        Unregistered = UNREGISTERED,
    }

    public enum AbPayAttendenceType
    {
        /// <summary>
        /// Absent is 0, the default. Leave (1) and UnPaidLeave (2) are separate values.
        /// </summary>
        Absent = 0,
        Leave = 1,
        UnPaidLeave = 2,
    }

    public enum AbPayDayType
    {
        OffDay = 0,
        WorkingDay = 1,
    }

    public enum AbPayUnpaidLeaveType
    {
        /// <summary>
        /// ByAttendence is 0, so the unpaid leave type reads as it when nothing is set.
        /// </summary>
        ByAttendence = 0,
        ByCount = 1,
        ByLeave = 2,
        ByLiEo = 3,
    }

    public enum AbPaymentLink
    {
        /// <summary>
        /// None and _0_None are 0, the default. The gateway names fold onto three numbers: PhonePe
        /// 2 (PHONE_PE), RazorPay 3 (RAZOR_PAY) and PayTM 4 (PayTM_Link, PAY_TM, Paytm). QR_Code is
        /// 1.
        /// </summary>
        None = 0,
        QR_Code = 1,
        PhonePe = 2,
        RazorPay = 3,
        PayTM = 4,
        PayTM_Link = PayTM,
        PHONE_PE = PhonePe,
        PAY_TM = PayTM,
        Paytm = PayTM,
        RAZOR_PAY = RazorPay,
        _0_None = None,
    }

    public enum AbPaymentStatus
    {
        NONE = 0,
        NOT_PROCESSED = 1,
        PAYMENT_DISBURSE = 2,
    }

    public enum AbPaymentVoucherType
    {
        /// <summary>
        /// AdvancePayment is 0, so a payment voucher type never set reads as AdvancePayment.
        /// </summary>
        AdvancePayment = 0,
        AdvanceReceipt = 1,
        BounceCheque = 2,
        PDC = 3,
    }

    public enum AbPendingApprovalType
    {
        Master = 0,
    }

    public enum AbPendingStatus
    {
        /// <summary>
        /// Pending is 0, the default, and PENDING is its alias. Yes_Pending (5) is a separate
        /// value, so a test for Pending does not match it.
        /// </summary>
        Pending = 0,
        Approved = 1,
        Clear = 2,
        Closed = 3,
        Completed = 4,
        Yes_Pending = 5,
        PENDING = Pending,
    }

    public enum AbProductionLinkedTo
    {
        LinkedToOrderDetail = 0,
        NotLinked = 1,
    }

    public enum AbProjectMaterialCostTracking
    {
        /// <summary>
        /// Site is 0, the default. Site and SiteLevel (8) are separate values, as are Project (5)
        /// and ProjectSite (6).
        /// </summary>
        Site = 0,
        AllDocuments = 1,
        DeliveryPlanning = 2,
        DirectMaterialReceipt = 3,
        PO = 4,
        Project = 5,
        ProjectSite = 6,
        Project_activity = 7,
        SiteLevel = 8,
        Work_order = 9,
    }

    public enum AbProjectStageOption
    {
        Project = 0,
    }

    public enum AbPromotionDiscountOn
    {
        /// <summary>
        /// ItemValue is 0, so a promotion's discount basis reads as ItemValue when unset.
        /// </summary>
        ItemValue = 0,
        Taxable = 1,
    }

    public enum AbPromotionItemLevel
    {
        /// <summary>
        /// The levels widen from Item 0 through ItemGroup 1 and ItemCategory 2 to Brand 3. Item is
        /// the default.
        /// </summary>
        Item = 0,
        ItemGroup = 1,
        ItemCategory = 2,
        Brand = 3,
    }

    public enum AbPromotionType
    {
        /// <summary>
        /// Discount is 0, the default promotion kind. BuyXGetY, BillValueSlab and FreeItemMapping
        /// are 1-3.
        /// </summary>
        Discount = 0,
        BuyXGetY = 1,
        BillValueSlab = 2,
        FreeItemMapping = 3,
    }

    public enum AbPullDocumentOption
    {
        HEADER_WITH_REFERENCE = 0,
        PartialMulti = 1,
        PartialSingle = 2,
    }

    public enum AbPurchaseGSTType
    {
        /// <summary>
        /// None is 0, the default. The values skip 5, 10, 11 and 15, and the aliases below add no
        /// numbers. Import_Service (3) and Import_SEZ (9) are separate from IMPORT's 1.
        /// </summary>
        None = 0,
        IMPORT = 1,
        Tax_Purchase = 2,
        Import_Service = 3,
        RCMEXPENSES = 4,
        GST_Include = 6,
        IMPORTEXPENSES = 7,
        IMPORTOWNGOODS = 8,
        Import_SEZ = 9,
        REVERSE_CHARGE_VIA_ISD = 12,
        Reverse_charge_URD = 13,
        Reverse_charge_registered = 14,
        Scheme = 16,
        // One value under the names of its files: a purchase of goods from abroad (posted as an
        // import, its credit in GSTR-3B's import of goods), and a taxed purchase within the country
        // (GSTR-3B's invoice credit, the Gulf return's standard rated expenses, the purchase a
        // sales order's intra/inter-state sale becomes), the value of a plain sale's B2B.
        Import = IMPORT,
        Import_Goods = IMPORT,
        STANDARD = Tax_Purchase,
        InterStatePurchase = Tax_Purchase,
        IntraStatePurchase = Tax_Purchase,
    }

    public enum AbRatePreference
    {
        // A line made from another document keeps its rates; the one other preference, under the
        // names of its two readers (the bulk documents, the pulls), takes them anew (GetItemInfo).
        parent_document = 0,
        item_master = 1,
        Party_Rate = item_master,
    }

    public enum AbReceiptIssue
    {
        /// <summary>
        /// Receipt is 0, the default, and Issue is 1.
        /// </summary>
        Receipt = 0,
        Issue = 1,
    }

    public enum AbReportControlType
    {
        /// <summary>
        /// PeriodFrom is 0, the default control. The Module...Lookup and PERIOD_ names further on
        /// are aliases; for example, ModuleItemLookup is ITEM's 35 and PERIOD_FROM is PeriodFrom's
        /// 0. 58-65, 70 and 71 therefore have no member of their own.
        /// </summary>
        PeriodFrom = 0,
        PeriodFromTo = 1,
        PeriodTo = 2,
        ABCRM_CONTACT = 3,
        AGENT = 4,
        ASSET_NO = 5,
        CASH_BANK_LEDGER = 6,
        CHKCMBMISC1 = 7,
        CHK_MISC_1 = 8,
        CHK_MISC_2 = 9,
        CMB_MISC_1 = 10,
        CMB_MISC_2 = 11,
        COMPANY = 12,
        CONTRA_CB_GL = 13,
        CONTRA_GL = 14,
        CONTRA_PARTY = 15,
        COUNTER = 16,
        CURRENCY = 17,
        DEPARTMENT = 18,
        DEPRECIATION_RULE = 19,
        DESIGNATION = 20,
        DOCUMENT_APPROVED_STATUS = 21,
        DOCUMENT_CATEGORY = 22,
        DOCUMENT_STATUS = 23,
        DUE_DATE = 24,
        EMPLOYEE = 25,
        FIXED_ASSET_ATTRIBUTE_1 = 26,
        FIXED_ASSET_ATTRIBUTE_2 = 27,
        FIXED_ASSET_ATTRIBUTE_3 = 28,
        FIXED_ASSET_ATTRIBUTE_4 = 29,
        FIXED_ASSET_ATTRIBUTE_5 = 30,
        GENERAL_LEDGER_GROUP = 31,
        GST_NO = 32,
        GST_TYPE = 33,
        HSN_CODE = 34,
        ITEM = 35,
        ITEM_ATTRIBUTE_1 = 36,
        ITEM_ATTRIBUTE_2 = 37,
        ITEM_ATTRIBUTE_3 = 38,
        ITEM_ATTRIBUTE_4 = 39,
        ITEM_ATTRIBUTE_5 = 40,
        ITEM_CATEGORY = 41,
        ITEM_GROUP = 42,
        ITEM_MASTER_ATTRIBUTE_1 = 43,
        ITEM_MASTER_ATTRIBUTE_2 = 44,
        ITEM_MASTER_ATTRIBUTE_3 = 45,
        ITEM_MASTER_ATTRIBUTE_4 = 46,
        ITEM_MASTER_ATTRIBUTE_5 = 47,
        ITEM_TYPE = 48,
        LEDGER = 49,
        LEDGER_ATTRIBUTE_1 = 50,
        LEDGER_ATTRIBUTE_2 = 51,
        LEDGER_ATTRIBUTE_3 = 52,
        LEDGER_ATTRIBUTE_4 = 53,
        LEDGER_ATTRIBUTE_5 = 54,
        LOCATION = 55,
        LOCATION_TO = 56,
        MONTH = 57,
        ModuleItemAttribute01Lookup = ITEM_ATTRIBUTE_1,
        ModuleItemCategoryLookup = ITEM_CATEGORY,
        ModuleItemGroupLookup = ITEM_GROUP,
        ModuleItemLookup = ITEM,
        ModuleItemTypeLookup = ITEM_TYPE,
        ModuleProjectLookup = PROJECT,
        ModuleSiteLookup = SITE,
        ModuleWorkOrderLookup = WORK_ORDER,
        PARTY = 66,
        PARTY_CATEGORY = 67,
        PARTY_LEDGER = 68,
        PENDING = 69,
        PERIOD_FROM = PeriodFrom,
        PERIOD_TO = PeriodTo,
        PROJECT = 72,
        SALARY_WAGES = 73,
        SALESMAN = 74,
        SITE = 75,
        SKIP_ZERO = 76,
        STOCK_LOCATION = 77,
        SUB_ITEM = 78,
        SUB_ITEM_MASTER_ATTRIBUTE_1 = 79,
        SUB_ITEM_MASTER_ATTRIBUTE_2 = 80,
        SUB_ITEM_MASTER_ATTRIBUTE_3 = 81,
        SUB_ITEM_MASTER_ATTRIBUTE_4 = 82,
        SUB_ITEM_MASTER_ATTRIBUTE_5 = 83,
        SUB_LEDGER = 84,
        SUB_PARTY = 85,
        TAX_CODE_IN_SALES_AND_PURCHASE_INVOICE = 86,
        TDS_SECTION = 87,
        TERRITORY = 88,
        TIMESHEET_ATTRIBUTE_1 = 89,
        TIMESHEET_ATTRIBUTE_2 = 90,
        TIMESHEET_ATTRIBUTE_3 = 91,
        TIMESHEET_ATTRIBUTE_4 = 92,
        TIMESHEET_ATTRIBUTE_5 = 93,
        TRANS_AGENT = 94,
        TRANS_SALESMAN = 95,
        TXT_LIST_1 = 96,
        TXT_MISC_1 = 97,
        USER = 98,
        VALUATION_METHOD = 99,
        VOUCHER_NO = 100,
        VTYPE = 101,
        WAREHOUSE = 102,
        WAREHOUSE_TO = 103,
        WORK_ORDER = 104,
        YEAR = 105,
        group_ids = 106,
        master_ids = 107,
        parent_group_ids = 108,
        price_ref_id = 109,
        process_type = 110,
        user_applied_by_id = 111,
        user_avaliable_id = 112,
        user_creator_id = 113,
        user_id = 114,
        user_modifier_id = 115,
        user_wos_id = 116,
    }

    public enum AbReportRightBasedAction
    {
        /// <summary>
        /// The numbers differ from AbDocumentRightBasedAction's: Export is 0 here and 6 there, and
        /// Display is 2 here and 1 there. An action value does not carry across the two types by
        /// cast.
        /// </summary>
        Export = 0,
        Print = 1,
        Display = 2,
        Email = 3,
        Preview = 4,
        SMS = 5,
        Schedule = 6,
    }

    public enum AbReportRowType
    {
        /// <summary>
        /// HEADINGROW is 0, the default. Total is TOTAL's 8, while TotalLine (6) and GROUP_TOTAL
        /// (10) are separate row types.
        /// </summary>
        HEADINGROW = 0,
        Formula = 1,
        Group = 2,
        Normal = 3,
        Filled = 4,
        HeadingOnly = 5,
        TotalLine = 6,
        HeaderLine = 7,
        TOTAL = 8,
        Black = 9,
        GROUP_TOTAL = 10,
        Red = 11,
        HighLight = 12,
        Total = TOTAL,
    }

    public enum AbReportSpecificColumn
    {
        None = 0,
        /// <summary>
        /// AgeingDays0 is 1 but AgeingDays1-6 are 3-8, with TakeHomeSalaryHeader at 2 between them.
        /// Salary10Header is 101, before Salary2Header-Salary9Header at 102-109. A column number
        /// cannot be got from a name's digit by adding a fixed offset.
        /// </summary>
        AgeingDays0 = 1,
        TakeHomeSalaryHeader = 2,
        AgeingDays1 = 3,
        AgeingDays2 = 4,
        AgeingDays3 = 5,
        AgeingDays4 = 6,
        AgeingDays5 = 7,
        AgeingDays6 = 8,
        Agent = 9,
        Billing1Rate = 10,
        Billing1Total = 11,
        Billing1Value = 12,
        Billing2Rate = 13,
        Billing2Total = 14,
        Billing2Value = 15,
        Billing3Rate = 16,
        Billing3Total = 17,
        Billing3Value = 18,
        CostDetails1 = 19,
        CostDetails2 = 20,
        CostDetails3 = 21,
        CustomerHeaders = 22,
        CustomerUDF1Header = 23,
        CustomerUDF2Header = 24,
        CustomerUDF3Header = 25,
        CustomerUDF4Header = 26,
        CustomerUDF5Header = 27,
        DocClassification = 28,
        Document1Header = 29,
        Document2Header = 30,
        Document3Header = 31,
        Document4Header = 32,
        Document5Header = 33,
        DocumentItem1Header = 34,
        DocumentItem2Header = 35,
        DocumentItem3Header = 36,
        DocumentItem4Header = 37,
        DocumentItem5Header = 38,
        DocumentRate1 = 39,
        DocumentRate2 = 40,
        DocumentRate3 = 41,
        DocumentUDF1Header = 42,
        DocumentUDF2Header = 43,
        DocumentUDF3Header = 44,
        DocumentUDF4Header = 45,
        DocumentUDF5Header = 46,
        DocumentValue1 = 47,
        DocumentValue2 = 48,
        DocumentValue3 = 49,
        ESI = 50,
        Employee1Header = 51,
        Employee2Header = 52,
        Employee3Header = 53,
        Employee4Header = 54,
        Employee5Header = 55,
        EmployeeUDF1Header = 56,
        EmployeeUDF2Header = 57,
        EmployeeUDF3Header = 58,
        EmployeeUDF4Header = 59,
        EmployeeUDF5Header = 60,
        FixedAssets1Header = 61,
        FixedAssets2Header = 62,
        FixedAssets3Header = 63,
        FixedAssets4Header = 64,
        FixedAssets5Header = 65,
        FromLocation = 66,
        GSTNo = 67,
        InventoryUDF1Header = 68,
        InventoryUDF2Header = 69,
        InventoryUDF3Header = 70,
        InventoryUDF4Header = 71,
        InventoryUDF5Header = 72,
        Item1Header = 73,
        Item2Header = 74,
        Item3Header = 75,
        Item4Header = 76,
        Item5Header = 77,
        ItemHeaders = 78,
        ItemUDF1Header = 79,
        ItemUDF2Header = 80,
        ItemUDF3Header = 81,
        ItemUDF4Header = 82,
        ItemUDF5Header = 83,
        LWF = 84,
        LinkedSubItem = 85,
        Location = 86,
        ManageProductBrand = 87,
        ManageWarehouseInventoryout = 88,
        OT = 89,
        POInvoiceUDF1Header = 90,
        POInvoiceUDF2Header = 91,
        POInvoiceUDF3Header = 92,
        POInvoiceUDF4Header = 93,
        POInvoiceUDF5Header = 94,
        POSCustomerUDF1Header = 95,
        POSCustomerUDF2Header = 96,
        POSCustomerUDF3Header = 97,
        POSCustomerUDF4Header = 98,
        POSCustomerUDF5Header = 99,
        PT = 100,
        Salary10Header = 101,
        Salary2Header = 102,
        Salary3Header = 103,
        Salary4Header = 104,
        Salary5Header = 105,
        Salary6Header = 106,
        Salary7Header = 107,
        Salary8Header = 108,
        Salary9Header = 109,
        SalesExecutiveInvoices = 110,
        SecondaryPrimaryUnit = 111,
        SerialDetails1 = 112,
        SerialDetails2 = 113,
        SerialDetails3 = 114,
        ServiceDescription1Header = 115,
        ServiceDescription2Header = 116,
        ServiceDescription3Header = 117,
        ServiceDescription4Header = 118,
        ServiceDescription5Header = 119,
        SubItem1Header = 120,
        SubItem2Header = 121,
        SubItem3Header = 122,
        SubItem4Header = 123,
        SubItem5Header = 124,
        TDS = 125,
        TRNCaption = 126,
        TakeHomeSalary = 127,
        TaxInvoice = 128,
        ToLocation = 129,
        VendorUDF1Header = 130,
        VendorUDF2Header = 131,
        VendorUDF3Header = 132,
        VendorUDF4Header = 133,
        VendorUDF5Header = 134,
    }

    public enum AbReportType
    {
        /// <summary>
        /// PartyWise is 0, the default grouping, and WarehouseWise is 3.
        /// </summary>
        PartyWise = 0,
        SubPartyWise = 1,
        SubledgerWise = 2,
        WarehouseWise = 3,
    }

    public enum AbReportViewType
    {
        Print = 0,
    }

    public enum AbRoundOffOption
    {
    }

    public enum AbRoundOffTypes
    {
        /// <summary>
        /// RoundToInteger is 0, so an unset rounding type reads as RoundToInteger.
        /// </summary>
        RoundToInteger = 0,
        Absolute = 1,
    }

    public enum AbSalePurchasePostingGLBasedOn
    {
        Voucher = 0,
    }

    public enum AbSalesGSTType
    {
        /// <summary>
        /// NONE is 0, the default. The base values skip 1, 3, 7, 11, 13, 15, 21, 26, 28 and 30, and
        /// the aliases below add no numbers, so casts of those values name nothing.
        /// </summary>
        NONE = 0,
        Local = 2,
        Export = 4,
        GST_EXPORT_WithIGST = 5,
        GST_SEZ_WithIGST = 6,
        GST_Exclude = 8,
        GST_Include = 9,
        B2C_S = 10,
        DeemedExport = 12,
        ExportWithOutPayment = 14,
        InterState = 16,
        InterState_NonReg = 17,
        InterState_Reg = 18,
        IntraState = 19,
        IntraState_Agri = 20,
        NilRated = 22,
        RCMSALES = 23,
        Reverse_charge_registered = 24,
        Reverse_charge_unregistered = 25,
        SEZUnit = 27,
        Scheme = 29,
        Url = 31,
        // One value under the names of its files. Nothing set: the GSTR-1 dashboard's undefined,
        // a local sale by the buyer's registration and states.
        Undefined = NONE,
        // A sale within the country, to a registered buyer or not: the dashboard's local sale
        // (B2B or B2C by the buyer's GSTIN), the e-invoice's regular supply, the Gulf return's
        // standard rated supply; what the invoice imports (B2B, B2C), the marketplace orders
        // (Unregistered, OtherTerritoryB2C_WithIGST) and the service note (CGST) save.
        B2B = Local,
        /// <summary>
        /// B2C is Local's 2, while B2C_S is 10: two different values. IntraState (19) is also
        /// separate from Local.
        /// </summary>
        B2C = Local,
        STANDARD = Local,
        Unregistered = Local,
        OtherTerritoryB2C_WithIGST = Local,
        CGST = Local,
        EXPORT = Export,
        // Export on payment of IGST: forced inter-state, the export line of the tax summary.
        ExportWithTax = GST_EXPORT_WithIGST,
        // Export under bond without tax: the e-way bill's export, the bonded export's posting.
        EXPORT_BONDED = ExportWithOutPayment,
        // Supply to a SEZ with IGST (forced inter-state; the e-invoice's SEZWP), and without it
        // (its tax left out of the bill; the e-way bill's export).
        SEZ = GST_SEZ_WithIGST,
        /// <summary>
        /// SEZ_UNIT is SEZUnit's 27, a value apart from SEZ's 6.
        /// </summary>
        SEZ_UNIT = SEZUnit,
    }

    public enum AbSalesPurchase
    {
        /// <summary>
        /// DonotKnow is 0, the default, so a side never set reads as neither Sales nor Purchase.
        /// </summary>
        DonotKnow = 0,
        Sales = 1,
        Purchase = 2,
    }

    public enum AbScheduleInterval
    {
        /// <summary>
        /// Quarterly is 0, the default, so the values are not in order of length: Daily 1, Monthly
        /// 2, Weekly 3, Yearly 4.
        /// </summary>
        Quarterly = 0,
        Daily = 1,
        Monthly = 2,
        Weekly = 3,
        Yearly = 4,
    }

    public enum AbServiceGoodsType
    {
        /// <summary>
        /// Goods is 0, the default. Both (1) and Goods_And_Service (2) are separate values.
        /// </summary>
        Goods = 0,
        Both = 1,
        Goods_And_Service = 2,
    }

    public enum AbShippingMode
    {
        /// <summary>
        /// Air (0) and ByAir (1) are separate values, as are ByRoad (3) and RoadTransport (6). Air
        /// is the default.
        /// </summary>
        Air = 0,
        ByAir = 1,
        ByRail = 2,
        ByRoad = 3,
        BySea = 4,
        RoadAndTrain = 5,
        RoadTransport = 6,
        TrainTransport = 7,
    }

    public enum AbStateCessOn
    {
    }

    public enum AbStockComparissionMode
    {
        /// <summary>
        /// LINELEVEL_BARCODE_BASED is 0, the default comparison mode, and ITEM_BASED is 3.
        /// </summary>
        LINELEVEL_BARCODE_BASED = 0,
        SERIALNO_BASED = 1,
        LINELEVEL_BARCODE_AND_ATTR_BASED = 2,
        ITEM_BASED = 3,
    }

    public enum AbSubItemSetup
    {
        /// <summary>
        /// None and NONE share 0, but NA is 1, a value of its own. AbSubItemNo names this same
        /// type, so the same numbers hold under it.
        /// </summary>
        None = 0,
        NA = 1,
        Disable = 2,
        USE_BARCODE_RACK_BOX = 3,
        NONE = None,
    }

    public enum AbSupportTicketLanguage
    {
        English = 0,
    }

    public enum AbTDSDashboardType
    {
        Anamoly = 0,
        ByVendors = 1,
        ByVouchers = 2,
        Expense = 3,
        Summary = 4,
    }

    public enum AbTargetForPurchase
    {
        /// <summary>
        /// The two target-for enums number alike only for Agent, 0. Vendor is 1 for purchases,
        /// while Customer is 1 for sales.
        /// </summary>
        Agent = 0,
        Vendor = 1,
        Vendor_Category = 2,
    }

    public enum AbTargetForSales
    {
        Agent = 0,
        Customer = 1,
        Salesman = 2,
        Customer_Category = 3,
    }

    public enum AbTargetOf
    {
        /// <summary>
        /// GPackQty is 0, the default. Qty (2) and Quantity (6) are separate values, as are Amount
        /// (3) and AmountValue (4).
        /// </summary>
        GPackQty = 0,
        PackQty = 1,
        Qty = 2,
        Amount = 3,
        AmountValue = 4,
        LineAmountValue = 5,
        Quantity = 6,
        Taxable_Amount = 7,
    }

    public enum AbTargetOn
    {
        /// <summary>
        /// None is 0, so a target with no basis set reads as None, and Overall is 1.
        /// </summary>
        None = 0,
        Overall = 1,
        Item = 2,
        Brand = 3,
        Item_Group = 4,
        ItemBrand = 5,
        ItemLabel = 6,
    }

    public enum AbTargetPeriodicity
    {
        /// <summary>
        /// Monthly is 0, the default. The label_ names are aliases (label_Annually is Yearly 4,
        /// label_Monthly Monthly 0, label_Quarterly Quaterly 3), so parsing a label key gives its
        /// periodicity.
        /// </summary>
        Monthly = 0,
        PeriodWise = 1,
        DoNotPrepareInAdvance = 2,
        Quaterly = 3,
        Yearly = 4,
        label_Annually = Yearly,
        label_Monthly = Monthly,
        label_Quarterly = Quaterly,
    }

    public enum AbTourExpenseCategory
    {
    }

    public enum AbTransactionStatMode
    {
        /// <summary>
        /// None is 0, the default. A (2) and Approved (1) are separate values.
        /// </summary>
        None = 0,
        Approved = 1,
        A = 2,
        NEW = 3,
        Original = 4,
    }

    public enum AbTransportationCharges
    {
    }

    public enum AbUnadjustBillPayment
    {
        /// <summary>
        /// Payment is UNADJUST_PAYMENT's 1, and no member holds 0, so the default value names
        /// neither.
        /// </summary>
        UNADJUST_PAYMENT = 1,
        Payment = UNADJUST_PAYMENT,
    }

    public enum AbUpdateAttendanceType
    {
        InTime = 0,
    }

    public enum AbUploadAmazonExcelType
    {
        OrderReport = 0,
        SettlementReport = 1,
    }

    public enum AbUserAccessType
    {
        /// <summary>
        /// Custom is 0, the default access type, not Enterprise (1).
        /// </summary>
        Custom = 0,
        Enterprise = 1,
        Manual = 2,
        MarketPlace = 3,
    }

    public enum AbUserCreationType
    {
        /// <summary>
        /// Business is 0, so a user creation type never set reads as Business.
        /// </summary>
        Business = 0,
        V = 1,
        Accountant = 2,
        Administrator = 3,
        OnlySuperAdmin = 4,
    }

    public enum AbUserDataRightBasedOn
    {
        /// <summary>
        /// All is 0, the default. Users and UserId are User's 1, and UserRole (2) stands alone.
        /// </summary>
        All = 0,
        User = 1,
        UserRole = 2,
        Users = User,
        UserId = User,
    }

    public enum AbUserType
    {
        /// <summary>
        /// Enterprise is 0, so a user type left unset reads as Enterprise.
        /// </summary>
        Enterprise = 0,
        Private = 1,
    }

    // A company's GST registration, as the company data of prints reads it (0 Register, 1 Unregister, 2 CompositeScheme).
    public enum AbVATGSTStatus
    {
        /// <summary>
        /// Registered is the default 0 here, while AbPartyGSTCategory's registered is 1, so the
        /// numbers do not carry across the two types.
        /// </summary>
        Registered = 0,
        Unregistered = 1,
        CompositeScheme = 2,
    }

    public enum AbVoucherAutoPrefixBasedOn
    {
        NothingUsesPrefixOnly = 0,
        User = 1,
    }

    public enum AbVoucherNumericSeries
    {
        /// <summary>
        /// Auto is 0, the default series. Manual is 4, and Automatic_Single_Time (1) is separate
        /// from Auto.
        /// </summary>
        Auto = 0,
        Automatic_Single_Time = 1,
        EnterpriseWise = 2,
        FinancialYear = 3,
        Manual = 4,
    }

    public enum AbVoucherPrefix
    {
        /// <summary>
        /// None (0) and NA (1) are separate values. DateTime and Range are 2 and 3.
        /// </summary>
        None = 0,
        NA = 1,
        DateTime = 2,
        Range = 3,
    }

    public enum AbVoucherReIntializeSeries
    {
        /// <summary>
        /// NoRenitialization (0) and NoReset (1) are two separate values.
        /// </summary>
        NoRenitialization = 0,
        NoReset = 1,
    }

    public enum AbVoucherSeperator
    {
        None = 0,
    }

    public enum AbWABA_Campaign_Param
    {
        /// <summary>
        /// _None is None's 0. Category and Category_Name (4, 5), Company and Company_Name (6, 7),
        /// Ledger and Ledger_Name (10, 11) and Party and Party_Name (14, 15) are pairs of separate
        /// values. Nil (13) is apart from None.
        /// </summary>
        None = 0,
        Document_Date = 1,
        Document_No = 2,
        Branch = 3,
        Category = 4,
        Category_Name = 5,
        Company = 6,
        Company_Name = 7,
        Document_Narration = 8,
        Document_Remark = 9,
        Ledger = 10,
        Ledger_Name = 11,
        Location_Name = 12,
        Nil = 13,
        Party = 14,
        Party_Name = 15,
        _None = None,
    }

    public enum AbYesNo
    {
    }

    public enum AdvanceOperationType
    {
        /// <summary>
        /// Dashboard is 0, the default operation type.
        /// </summary>
        Dashboard = 0,
        AdvanceImport = 1,
        Key_Figures = 2,
        DataSyncSQLClient = 3,
        Reports = 4,
        SyncOperation = 5,
    }

    public enum AutoMailerType
    {
        /// <summary>
        /// Lower-case mailer kinds 0-10 in declaration order. calveria_mismatch is the default 0.
        /// </summary>
        calveria_mismatch = 0,
        inactive1_after_onboarding = 1,
        inactive2_after_onboarding = 2,
        inactive3_after_onboarding = 3,
        inactive_after_trial = 4,
        inprogress_cc = 5,
        inprogress_cc_rejected = 6,
        inprogress_se = 7,
        inprogress_ut = 8,
        not_using_calveria = 9,
        trial_to_paid = 10,
    }

    public enum CustomerSpecific
    {
        /// <summary>
        /// None is 0, so no customer-specific value is chosen until one is set.
        /// </summary>
        None = 0,
        Import_SAP = 1,
        Lornemex = 2,
        POMP = 3,
        BrisaTix = 4,
    }

    public enum DayStartCloseStatusCheckMode
    {
        FromInvoiceDelete = 0,
    }

    public enum EnumeShopHosting
    {
        Easyecom = 0,
    }

    // Master menus of item masters; cast to AbMenuMaster, so each is the number of that menu.
    public enum FAB
    {
        ItemCategory = (int)AbMenuMaster.ITEM_CATEGORY,
        ItemAttribute = (int)AbMenuMaster.ItemAttribute,
        ItemMasterAttribute = (int)AbMenuMaster.ItemMasterAttribute,
        ItemUnit = (int)AbMenuMaster.Item_Unit,
        SubItemMasterAttribute = (int)AbMenuMaster.SubItemMasterAttribute,
        Transporter = (int)AbMenuMaster.FormTransporter,
    }

    // Cast to AbMenuMaster: the document a journal is made for.
    public enum FABJVDocCase
    {
        OpeningStockFromLANRERIA = (int)AbMenuMaster.OpeningStock,
    }

    public enum FigureType
    {
        BaseCurrency = 0,
        Numeric = 1,
    }

    public enum GSTAdjustmentRowType
    {
        /// <summary>
        /// CESS is 0, the default row type. The three GST rows follow at 1-3.
        /// </summary>
        CESS = 0,
        CGST = 1,
        IGST = 2,
        SGST_UGST = 3,
    }

    public enum LeaveIn
    {
        /// <summary>
        /// FullDay is 0, the default, and the two halves are 1 and 2.
        /// </summary>
        FullDay = 0,
        FirstHalf = 1,
        SecondHalf = 2,
    }

    public enum LinkType
    {
        Full = 0,
    }

    // A pair of documents whose pending quantities can be force-closed (GetDocumentPendingForClose,
    // UpdateForceCloseQty): named "<parent>_<current>" after the AbMenuMaster names of the two
    // (ABConvertBusiness.GetParentDocumentForLinkage / GetCurrentDocumentForLinkage read the
    // name). One pair for each parent document the lookup of ABDataService.DocumentClosing.cs knows; the client
    // sends the number.
    public enum LinkageOption
    {
        None = 0,
        /// <summary>
        /// Worked example: AbInvoice_SalesReturn (9) names parent AbInvoice and current
        /// SalesReturn. None, 0, the default, names no pair.
        /// </summary>
        AbEstimate_AbOrder = 1,
        AbRequisition_PurchaseOrder = 2,
        AbOrder_AbDispatch = 3,
        AbDO_AbInvoice = 4,
        AbPurchaseReceipt_PurchaseInvoice = 5,
        AbDispatch_AbInvoice = 6,
        AbPOS_AbPOSInvoice = 7,
        AbFuel_AbFuelIssue = 8,
        AbInvoice_SalesReturn = 9,
        AbMGRequisition_AbMGDispatch = 10,
        AbMGDispatch_AbInvoice = 11,
        AbFuelIssue_AbInvoice = 12,
        AbBranchIssue_InterBranchReceipt = 13,
        AbRetailBranchIssue_InterBranchReceipt = 14,
        AbPOSOrder_AbPOSInvoice = 15,
        AbProductionOrderMaterial_ProductionFloorIssue = 16,
        AbProductionFloorMaterial_ProductionFloorReceipt = 17,
        AbPurchaseOrderMaterial_MaterialReceipt = 18,
        AbJobWorkIssue_AbJobWorkReceive = 19,
        AbJobWorkReceive_JobWorkInwardInvoice = 20,
        AbGatePass_In_JobWorkInwardInvoice = 21,
        AbGatePass_Out_JobWorkOutwardInvoice = 22,
    }

    public enum MailPartnerType
    {
        _None = 0,
    }

    public enum MarketPlaceFAType
    {
        AlignBooksInvoice = 0,
    }

    public enum MarketPlacePaymentType
    {
        MarketPlaceCollection = 0,
    }

    public enum POSOrderStatus
    {
        /// <summary>
        /// ALL is 0, so a POS order filter never set reads as ALL.
        /// </summary>
        ALL = 0,
        Delivered = 1,
    }

    public enum ParamTypeML
    {
        /// <summary>
        /// Guid is 0, the default. INT is Int's 2, and String (1) and Text (7) are separate types,
        /// as are Date (4), DateTime (5) and TimeStamp (10).
        /// </summary>
        Guid = 0,
        String = 1,
        Int = 2,
        Decimal = 3,
        Date = 4,
        DateTime = 5,
        Bool = 6,
        Text = 7,
        Binary = 8,
        MD5ID = 9,
        TimeStamp = 10,
        Any = 11,
        ReplaceInQuery = 12,
        INT = Int,
    }

    public enum PrintOption
    {
        /// <summary>
        /// NoEmail is 0, so a print with no option set sends nothing extra. The send options are
        /// 1-3.
        /// </summary>
        NoEmail = 0,
        SendEmail = 1,
        SendWhatsapp = 2,
        SendSMS = 3,
    }

    public enum ReadWriteMode
    {
        /// <summary>
        /// ReadOnly is Read's 0, the default, so an unset mode reads as Read.
        /// </summary>
        Read = 0,
        Write = 1,
        ReadOnly = Read,
    }

    public enum ReportViewType
    {
        /// <summary>
        /// Detail is 0, the default. Pivot (1) and reportpivot (2) are separate values.
        /// </summary>
        Detail = 0,
        Pivot = 1,
        reportpivot = 2,
    }

    // Posting results, cast to APIReturnCode by FABFinancePosting.TaxPosting.cs.
    public enum RetCode
    {
        LEDGER_NOT_SETUP = (int)APIReturnCode.POSTING_LEDGER_MISSING,
        SUCCESS = (int)APIReturnCode.OK,
    }

    public enum SendFor
    {
        web = 0,
    }

    public enum SyncFor
    {
        /// <summary>
        /// Branch is 0, the default sync scope, and Enterprise is 2.
        /// </summary>
        Branch = 0,
        Company = 1,
        Enterprise = 2,
    }

    public enum TransactionSubType
    {
        /// <summary>
        /// ClosingPL is 0, the default. Closing_Detail (3) and Closing_Summary (4) are separate
        /// from it.
        /// </summary>
        ClosingPL = 0,
        GeneralEntry = 1,
        OpeningClosingRegular = 2,
        Closing_Detail = 3,
        Closing_Summary = 4,
        Short_Excess = 5,
    }

    public enum TrialSubLedgerDetail
    {
        /// <summary>
        /// NONE is 0, the default. SUB_LEDGER_PARTY (1) is a value of its own, not a combination of
        /// PARTY (2) and SUB_LEDGER (3).
        /// </summary>
        NONE = 0,
        SUB_LEDGER_PARTY = 1,
        PARTY = 2,
        SUB_LEDGER = 3,
    }

    public enum URLType
    {
        MasterImageCase = 0,
        JwelleryTagCase = 1,
    }

    // The saves (FABConfigurationService.UserPermissionSave) file rights under one name of each pair and the display
    // (FABConfigurationService.UserPermission) reads them under the other: one value each, in the order the saves list them.
    public enum UserActionType
    {
        TransactionRights = 0,
        /// <summary>
        /// Worked example: a right saved under TransactionRights (0) is read back under
        /// Transaction, the same 0, and ReportRights and Report are both 1.
        /// </summary>
        Transaction = TransactionRights,
        ReportRights = 1,
        Report = ReportRights,
        DashboardList = 2,
        Dashboard = DashboardList,
        DocumentRightBasedAction = 3,
        DocumentAction = DocumentRightBasedAction,
        ReportRightBasedAction = 4,
        ReportAction = ReportRightBasedAction,
    }

    public enum mailtypes
    {
        /// <summary>
        /// Voucher (3) and _Voucher are one value. NEW_PARTNER_JOIN_REQUEST (16) and
        /// INTERNAL_NEW_PARTNER_JOIN_REQUEST (0) are separate, as are TRIAL_REQUEST (22) and
        /// INTERNAL_TRIAL_REQUEST (2).
        /// </summary>
        INTERNAL_NEW_PARTNER_JOIN_REQUEST = 0,
        INTERNAL_POST_REGISTRATION_SUBSCRIBE_NOW = 1,
        INTERNAL_TRIAL_REQUEST = 2,
        Voucher = 3,
        WELCOMEAB = 4,
        Email = 5,
        _CustomerVerification = 6,
        _PartnerCustomerPortal = 7,
        _PartnerVerification = 8,
        Generic = 9,
        einvoice = 10,
        Application = 11,
        BACKUP_COMPANY_DATA = 12,
        Company_connect_to_CVSS = 13,
        ForgotPasswordLoginId = 14,
        NEW_LEAD_ALLOCATED = 15,
        NEW_PARTNER_JOIN_REQUEST = 16,
        NewUserRegistration = 17,
        OTPSend = 18,
        PendingDocument = 19,
        ResendOTP = 20,
        SubscribeSuccess = 21,
        TRIAL_REQUEST = 22,
        User_Welcome_CA = 23,
        _OrderSuccess = 24,
        communication = 25,
        _Voucher = Voucher,
    }

    // Kind of an opening balance row in the opening views of DataAccess.QueryFragments.cs (COAView), written into SQL as a number.
    public enum ABTransactionType
    {
        /// <summary>
        /// No member holds 0, so a number written into the SQL from this enum is 1-5, and a row
        /// kind of 0 matches none of them.
        /// </summary>
        CustomerOpeningBalance = 1,
        SupplierOpeningBalance = 2,
        CashBankOpeningBalance = 3,
        MjvOpeningBalance = 4,
        SjvOpeningBalance = 5,
    }

}
