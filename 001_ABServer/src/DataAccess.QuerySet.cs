/*
 * Groups a list of SetDataInfo entries with one MySQL connection and transaction in a private
 * holder nested in DataAccess.
 */
using ABGeneral;
using MySql.Data.MySqlClient;
using MySql.Data.Types;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Web;

namespace ABServer
{
    partial class DataAccess
    {
        /// <summary>
        /// The class has no constructor or initializers, so all three fields start null until
        /// assigned.
        /// </summary>
        private class QuerySet
        {            
            internal List<SetDataInfo> lstSetDataInfo;
            internal MySqlConnection connection;
            internal MySqlTransaction trans;
        }
    }
}
