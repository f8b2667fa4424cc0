/*
 * Bundles what a set query needs: SetDataInfo pairs a database type and set-query subtype with a
 * list of QueryParamML values. Each QueryParamML converts its value by parameter type when
 * constructed, and Query holds MySQL and MDB text for one statement.
 */
using System;
using ABGeneral;


namespace ABServer
{
    internal class SetDataInfo
    {
        internal ABGeneral.DatabaseType dbType = ABGeneral.DatabaseType.Online;
        internal DataAccess.SetQuerySubType setQuerySubType;
        internal QueryParamML[] objParameters;
        /// <summary>
        /// The constructor does not set this, so it stays empty unless assigned afterwards.
        /// </summary>
        internal string db_name = "";
        public SetDataInfo(ABGeneral.DatabaseType dbType, DataAccess.SetQuerySubType querySubType, params QueryParamML[] fieldList)
        {
            this.dbType = dbType;
            setQuerySubType = querySubType;
            objParameters = fieldList;
        }


    }

    internal partial class QueryParamML
    {
        internal string m_ParamName = string.Empty;
        internal ParamTypeML m_ParamType;
        internal object m_ParamValue;
        internal QueryParamML(ParamTypeML paramType, object paramValue, int MaxLength = 0)
        {
            if (paramType == ParamTypeML.Text)
            {
                // Text values become strings here, and the literal text "u000du000a" becomes a
                // real CR LF before any truncation below.
                paramValue = ABGeneral.ABConvert.ToString(paramValue).Replace("u000du000a", "\r\n");
            }

            m_ParamType = paramType;
            if (paramType == ParamTypeML.Int)
            {
                m_ParamValue = ABGeneral.ABConvert.ToInt32(paramValue);
            }
            else
                if (paramType == ParamTypeML.Decimal)
            {
                m_ParamValue = ABGeneral.ABConvert.ToDouble(paramValue);
            }
            else m_ParamValue = paramValue;

            // Truncation applies only to Text with a positive MaxLength, so the default 0 keeps
            // the full string.
            if (paramType == ParamTypeML.Text && MaxLength > 0)
            {
                m_ParamValue = ABGeneral.ABConvert.LeftString(ABGeneral.ABConvert.ToString(m_ParamValue), MaxLength);
            }
        }

    }
    internal class Query
    {
        public string MYSqlQuery = "";
        public string MDBQuery = "";
        public Query(string mysql, string mdb)
        {
            MYSqlQuery = mysql;
            MDBQuery = mdb;
        }
        /// <summary>
        /// Uses the same text for both MySQL and MDB.
        /// </summary>
        public Query(string mysql)
        {
            MYSqlQuery = mysql;
            MDBQuery = mysql;
        }
    }
}
