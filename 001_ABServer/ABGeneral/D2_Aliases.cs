// Names under which some files write classes that other files declare under another name: one class, two names.
// CompanyGeneralSetup and CompanyGeneralInfo hold what ServerStatic.GetCompanyGeneralSetup returns,
// CompanyInventoryInfo what GetCompanyInventorySetup returns, ABLedger what AbIFinanceSetup.GetDefaultLedger returns
// (read elsewhere as an AbIIDValue).
global using CompanyGeneralSetup = ABGeneral.AbICompanyGeneralSetup;
global using CompanyGeneralInfo = ABGeneral.AbICompanyGeneralSetup;
global using CompanyInventoryInfo = ABGeneral.AbIInventorySetup;
global using ABLedger = ABGeneral.AbIIDValue;
