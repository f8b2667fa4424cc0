// Constant holders of ABGeneral (classes with constant fields, not enums), and enum names that
// DataAccess.QueryFragments.cs writes for enums declared under another name.
global using ABNatureType = ABGeneral.AbLedgerNature;
global using ABCashBankType = ABGeneral.AbCashBankType;
namespace ABGeneral
{
    public static class Constants
    {
        // Messages that go back in ABServiceRetObject.Message.
        public const string RetMSG_Error = "Error";
        public const string RetMSG_DataNotExist = "DataNotExist";
    }

    public static class ABCharConstantData
    {
        // Pasted around values in SQL text: a single quote.
        public const string SINGLE_QUOTES = "'";
    }
}
