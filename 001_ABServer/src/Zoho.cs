/*
 * Sends a GET to the organization URL, parses the JSON reply dynamically and returns the first
 * listed organization's ID, or an empty string.
 */
using System;
using MySql.Data;
using MySql.Data.MySqlClient;
using ABGeneral;
using System.ServiceModel;
using System.Web.Configuration;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Runtime.CompilerServices;
using System.Net.Http;
using System.Linq.Expressions;
using Newtonsoft.Json.Converters;
using Microsoft.CSharp.RuntimeBinder;
using RestSharp;
using System.ServiceModel.Web;

namespace ABServer
{
    internal static partial class ABOtherCompanyInteration
    {
        #region Zoho
        internal partial class Zoho
        {
            private String GetOrganization()
            {
                String url = getUrl(urlType.GetOrganization);

                dynamic d = ABConvert.JsonToDynamicObject(postData(url, "", requestType.Get));
                // The reply must parse, carry a code of zero and list at least one organization;
                // otherwise the method falls through to the empty string.
                if (d != null && d.code == 0 && d.organizations != null && d.organizations.Count > 0)
                {
                    // When several organizations are listed, only the first one's ID is used.
                    return d.organizations[0].organization_id;
                }
                return "";
            }
        }
        #endregion
    }
}
