namespace ABGeneral
{
    /// <summary>
    /// The query parameter under its ABGeneral name: the same thing as ABServer.QueryParamML (the
    /// one DataAccess reads), so an array of these passes wherever DataAccess takes its parameters.
    /// </summary>
    internal class QueryParamML : ABServer.QueryParamML
    {
        internal QueryParamML(ParamTypeML paramType, object paramValue, int MaxLength = 0)
            : base(paramType, paramValue, MaxLength)
        {
        }
    }
}
