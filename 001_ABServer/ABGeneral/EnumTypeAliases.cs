// Enum types that some files name under another name: one enum, two names, so that a value one
// file stores is the value another file compares with. The template and notification mode is the
// communication mode whose numbers the template table's "mode" column holds (Email 0, SMS 1,
// WhatsApp 2); the "NONE" options of the company setups are those setups' own options.
global using ABNotificationMode = ABGeneral.ABCommunicationMode;
global using AbTemplateMode = ABGeneral.ABCommunicationMode;
global using AbSubItemNo = ABGeneral.AbSubItemSetup;
global using AbManageWarehouse = ABGeneral.ABWarehouseOption;
global using AbSalesExecutiveOption = ABGeneral.ABSalesExecutiveOption;
global using AbTaxApplicableInSalesPurchase = ABGeneral.ABTaxInSalesPurchase;
