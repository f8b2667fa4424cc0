// Names under which some files write classes that other files declare under another name: one class, two names.
// CompanyGeneralSetup and CompanyGeneralInfo hold what ServerStatic.GetCompanyGeneralSetup returns,
// CompanyInventoryInfo what GetCompanyInventorySetup returns, ABLedger what AbIFinanceSetup.GetDefaultLedger returns
// (read elsewhere as an AbIIDValue).
global using CompanyGeneralSetup = ABGeneral.AbICompanyGeneralSetup;
global using CompanyGeneralInfo = ABGeneral.AbICompanyGeneralSetup;
global using CompanyInventoryInfo = ABGeneral.AbIInventorySetup;
global using ABLedger = ABGeneral.AbIIDValue;
// The GST return figures are the GSP client's class; files that import it by "using static" and
// the service contract, which does not, name the same class.
global using GSTRReturnFileFigure = Integration.GSPIntegrationService.GSTRReturnFileFigure;
// A company's image path is named by its code: the basic information GetCompanyBasicSetup returns.
global using ABIPathInfo = ABGeneral.AbICompanyBasicInformation;
// The financial periods of a book (FABUtilityService.GetFinancialPeriodList).
global using ABPeriodList = System.Collections.Generic.List<ABGeneral.ABPeriod>;
