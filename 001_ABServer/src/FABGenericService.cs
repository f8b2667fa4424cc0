/*
 * Server-side helpers for company subscription and master data: they read and update a company's
 * SMS balance, buy a WhatsApp Web plan and log the attempt, check whether a master record's name
 * clashes with another in the same company, and map a partner data row into an ABPartnerInfo.
 * Reads either build SQL text with values passed through EscapeSql or, in the city check, use
 * numbered @ parameters, and go to FABDataService.GetMisc or GetMiscParam. Writes are queued as
 * SetDataInfo items and run by DataAccess.SetData. Problems found by the checks come back as
 * ABServiceRetObject values carrying OtherServerError.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ABGeneral;
using System.Data;
using System.Net.Mail;
using System.Reflection;
using System.Linq.Expressions;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using MySql.Data.MySqlClient;

namespace ABServer
{
    internal static class FABGenericService
    {
        #region MINISTRY API        

        /// <summary>
        /// Reads sms_balance_count from the static database for one company. When no row is found,
        /// or the data set is otherwise not valid, the result stays 0, so a caller cannot tell a
        /// missing subscription from an empty balance. A null company_id is concatenated as an
        /// empty string, so the query then matches company_id = ''.
        /// </summary>
        internal static int GetSMSBalance( string company_id )
        {
            int iSmsBalanceCount = 0;

            string sSubError = "";
            DataSet ds = FABDataService.GetMisc( null, "select sms_balance_count  from ent_subscription  where company_id = '" + EscapeSql( company_id ) + "'", 
                DatabaseType.Static, out sSubError );
            if ( !AbValidateData.IsNotValidDataSet( ds ) )
                iSmsBalanceCount = ABConvert.ToInt32( ds.Tables[0].Rows[0]["sms_balance_count"] );

            return iSmsBalanceCount;
        }

        /// <summary>
        /// Queues one UpdateSMSCount job on the static database, with the company id as a Guid
        /// parameter and message_count as an int, and runs it with no extended data. The SQL that
        /// runs, and how the count changes the balance, are set by that query subtype. The
        /// ABServiceRetObject from SetData is returned as is.
        /// </summary>
        internal static ABServiceRetObject UpdataSMSBalance( string company_id, int message_count )
        {
            List<SetDataInfo> al = new List<SetDataInfo>();
            al.Add( new SetDataInfo( DatabaseType.Static, DataAccess.SetQuerySubType.UpdateSMSCount, new QueryParamML[] {
                            new QueryParamML( ParamTypeML.Guid, company_id ),
                            new QueryParamML( ParamTypeML.Int, message_count )
                } ) );

            return DataAccess.SetData( null, al );
        }

        #region WhatsApp Web
        internal static ABServiceRetObject WhatsAppWeb_PurchasePlan( string company_id, string plan_id )
        {
            // Only null is rejected here. An empty or unknown company_id passes this check and is
            // caught by the lookup below.
            if ( company_id == null )
                return new ABServiceRetObject( APIReturnCode.OtherServerError, "Invalid Input: company_id" );

            if ( plan_id == null )
                return new ABServiceRetObject( APIReturnCode.OtherServerError, "Invalid Input: plan_id" );

            ABServiceRetObject retObj = new ABServiceRetObject( APIReturnCode.OtherServerError, "Error" );

            try
            {
                string sResult = "";
                // The company row is joined to its enterprise so that db_name is known. The
                // APIExtendedData built from it is what GetCompanyGeneralSetup and the later log
                // write need to reach the company's data.
                DataSet ds = FABDataService.GetMisc( null, "select c.code as company_code, c.id as company_id, c.enterprise_id, e.db_name  from ent_company c " +
                                        " left outer join ent_enterprise e on e.id = c.enterprise_id " +
                                        " where c.id = '" + EscapeSql( company_id ) + "'", DatabaseType.Static, out sResult );

                if ( AbValidateData.IsNotValidDataSet( ds ) )
                    return new ABServiceRetObject( APIReturnCode.OtherServerError, "Invalid company_id" );

                DataRow dr = ds.Tables[0].Rows[0];
                APIExtendedData extData = new APIExtendedData();
                extData.company_code = ABConvert.ToString( dr["company_code"] );
                extData.company_id = ABConvert.ToString( dr["company_id"] );
                extData.enterprise_id = ABConvert.ToString( dr["enterprise_id"] );
                extData.db_name = ABConvert.ToString( dr["db_name"] );

                // whatsapp_user_name from the company's general setup names the account the plan
                // is bought for.
                AbICompanyGeneralSetup AbComSetup = ServerStatic.GetCompanyGeneralSetup( extData );

                var iResult = Integration.WhatsAppIntegration.PurchasePlan( new Integration.WhatsAppIntegration.WebPurchasePlanInfo()
                {
                    customerUsername = AbComSetup.whatsapp_user_name,
                    note = "",
                    plan = plan_id
                } );

                List<SetDataInfo> al = new List<SetDataInfo>();
                // The logged flag runs opposite to a true/false sense: 0 means the integration
                // reported Sucesss, and any other return code is logged as 1.
                int iSuccess = iResult.ReturnCode == Integration.IntegrationReturnCode.Sucesss ? 0 : 1;
                al.Add( new SetDataInfo( DatabaseType.Static, DataAccess.SetQuerySubType.LogWhatsAppPurchase, new QueryParamML[] {
                    new QueryParamML( ParamTypeML.Guid, Guid.NewGuid() ),
                    new QueryParamML( ParamTypeML.DateTime, System.DateTime.Now ),
                    new QueryParamML( ParamTypeML.Guid, extData.enterprise_id ),
                    new QueryParamML( ParamTypeML.Guid, extData.company_id ),
                    new QueryParamML( ParamTypeML.String, plan_id ),
                    new QueryParamML( ParamTypeML.Int, iSuccess )
                } ) );
                // The log write's result is not checked, so a failed log does not change what the
                // caller gets back. The purchase outcome comes only from iResult.
                DataAccess.SetData( extData, al );

                return FABDataService.ReturnFromIntegration( iResult );
            }
            catch ( Exception ex )
            {
                // Any exception, including one from the lookup or the setup read, is logged and
                // turned into OtherServerError carrying the method name and the message.
                ABLogger.LogException( null, System.Reflection.MethodBase.GetCurrentMethod(), ex, ex.Message, "" );
                return new ABServiceRetObject( APIReturnCode.OtherServerError, "API: WhatsAppWeb_PurchasePlan" + Environment.NewLine + ex.Message.ToString() );
            }
        }        
        #endregion

        #endregion

        /// <summary>
        /// Reports whether another record of master_type in the same company already has this name.
        /// The id &lt;&gt; clause leaves out the record being saved, so an update that keeps its
        /// own name is not a clash. The result is Success when there is no clash or no check
        /// applies, and OtherServerError with a message when a clash is found or the query fails.
        /// </summary>
        internal static ABServiceRetObject IsDuplicateMasterName( APIExtendedData apiData, AbMenuMaster master_type, string id,
            string name, int attribute_index = 0, string parent_id = "" )
        {
            // Masters without a table name are not checked at all.
            string sTable = FABUtilityService.GetTableName( master_type, false );
            if ( sTable == "" )
                return new ABServiceRetObject( APIReturnCode.Success, "" );

            string sId = EscapeSql( id );
            string sName = EscapeSql( name );
            string sParentId = EscapeSql( parent_id );

            string sSql = "";
            switch ( master_type )
            {
                // For these types, a clash is on name alone within the enterprise, the company and
                // the master type.
                case AbMenuMaster.ListOtherMaster:
                case AbMenuMaster.ListGLAccount:
                case AbMenuMaster.ListJLAccount:
                case AbMenuMaster.ListPartner:
                case AbMenuMaster.ListCashAccount:
                case AbMenuMaster.ListBank:
                case AbMenuMaster.ListInventory:
                case AbMenuMaster.ListWH:
                    sSql = " select id from " + sTable + " where enterprise_id = '" + apiData.enterprise_id + "' " +
                        " and company_id = '" + apiData.company_id + "' and master_type = " + master_type.GetHashCode() + " and name = '" + sName + "' and id <> '" + sId + "'";
                    break;

                // For these types, a clash also needs the sequence column to equal
                // attribute_index. The same name at sequence 0 and at sequence 1 therefore does
                // not clash.
                case AbMenuMaster.ListLocation:
                case AbMenuMaster.ListBookingItem:
                case AbMenuMaster.ListBookingType:
                case AbMenuMaster.ListJournalType:
                case AbMenuMaster.ListUOM:
                    sSql = " select id from " + sTable + " where enterprise_id = '" + apiData.enterprise_id + "' " +
                        " and company_id = '" + apiData.company_id + "' and master_type = " + master_type.GetHashCode() + " and name = '" + sName + "' and sequence = " +
                        attribute_index + " and id <> '" + sId + "'";
                    break;

                // Categories clash only under the same parent_id. With the default "" parent, the
                // query compares against parent_id = ''.
                case AbMenuMaster.ListCategory:
                    sSql = " select id from " + sTable + " where enterprise_id = '" + apiData.enterprise_id + "' " +
                        " and company_id = '" + apiData.company_id + "' and master_type = " + master_type.GetHashCode() + " and parent_id = '" + sParentId +
                        "'  and name = '" + sName + "' and id <> '" + sId + "'";
                    break;

                // The city check runs here with parameters and returns at once on an error or a
                // clash. When no clash is found, it breaks with sSql still empty, so the check
                // below returns Success.
                case AbMenuMaster.City:
                    // A city clashes with another of the same name under the same state (its parent).
                    DataSet dsCity = FABDataService.GetMiscParam( apiData, "select id from mst_city where company_id = @1 and state_id = @2 and name = @3 and id <> @4", DatabaseType.Online,
                        out string cityError, new QueryParamML( ParamTypeML.Guid, apiData.company_id ), new QueryParamML( ParamTypeML.Guid, parent_id ),
                        new QueryParamML( ParamTypeML.String, name ), new QueryParamML( ParamTypeML.String, ABConvert.ToString( id ) ) );
                    if ( !string.IsNullOrWhiteSpace( cityError ) ) return new ABServiceRetObject( APIReturnCode.OtherServerError, cityError );
                    if ( !AbValidateData.IsNotValidDataSet( dsCity ) ) return new ABServiceRetObject( APIReturnCode.OtherServerError, "Master with name '" + name + "' already exist" );
                    break;
            }

            // Any master_type not listed in the switch also lands here and passes.
            if ( sSql == "" )
                return new ABServiceRetObject( APIReturnCode.Success, "" );

            string errorMessage = "";
            DataSet ds = FABDataService.GetMisc( apiData, sSql, DatabaseType.Online, out errorMessage );
            if ( !string.IsNullOrWhiteSpace( errorMessage ) )
                return new ABServiceRetObject( APIReturnCode.OtherServerError, errorMessage );

            if ( !AbValidateData.IsNotValidDataSet( ds ) )
                return new ABServiceRetObject( APIReturnCode.OtherServerError, "Master with name '" + name + "' already exist" );

            return new ABServiceRetObject( APIReturnCode.Success, "" );
        }

        /// <summary>
        /// Builds an ABPartnerInfo from one partner row. Address text, longitude and latitude are
        /// always set to empty, and the rating is derived from two counters.
        /// </summary>
        internal static ABPartnerInfo SetPartnerInfo( DataRow dr )
        {
            ABPartnerInfo aInfo = new ABPartnerInfo();
            // The parts are joined with single spaces whatever they hold, so an empty title gives
            // a name that starts with a space.
            aInfo.name = ABConvert.ToString( dr["title"] ) + ' ' + ABConvert.ToString( dr["first_name"] ) + ' ' + ABConvert.ToString( dr["last_name"] );
            aInfo.code = ABConvert.ToString( dr["partner_code"] );
            // The row's id column is the value stored in enterprise_id.
            aInfo.enterprise_id = ABConvert.ToString( dr["id"] );
            aInfo.partner_type = ABConvert.ToInt32( dr["partner_type"] );
            aInfo.category = ABConvert.ToInt32( dr["partner_ab_category"] );
            aInfo.address = new ABAddressInfo();
            aInfo.address.address = string.Empty;
            aInfo.address.city = ABConvert.ToString( dr["city"] );
            aInfo.address.state = ABConvert.ToString( dr["state"] );
            aInfo.address.country = ABConvert.ToString( dr["country"] );
            aInfo.address.pin = ABConvert.ToString( dr["pincode"] );
            aInfo.address.longitude = string.Empty;
            aInfo.address.latitude = string.Empty;
            aInfo.address.email = ABConvert.ToString( dr["email_user_id"] );
            aInfo.address.phone = ABConvert.ToString( dr["phone_no"] );
            aInfo.rated_by_user_count = ABConvert.ToInt32( dr["user_count"] );
            // The rating is the average of total_rating over user_count; for example, a total of
            // 17 over 4 users gives 4.25. With no raters it is set to 0.0 instead of dividing by
            // zero.
            if ( ABConvert.ToInt32( dr["user_count"] ) == 0 )
                aInfo.rating = 0.0;
            else
                aInfo.rating = ABConvert.ToDouble( dr["total_rating"] ) / ABConvert.ToDouble( dr["user_count"] );

            return aInfo;
        }

        /// <summary>
        /// Escapes a value with MySqlHelper.EscapeString for use inside quoted SQL text. Null
        /// passes through as null, which string concatenation then treats as empty.
        /// </summary>
        private static string EscapeSql( string value )
        {
            return value == null ? null : MySqlHelper.EscapeString( value );
        }
    }
}
