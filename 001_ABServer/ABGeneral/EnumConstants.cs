// Constant holders of ABGeneral (classes with constant fields, not enums).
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
