/*
 * Gives tax_info a constructor that sets its name, code, overall rate, central and state GST
 * rates, the three gh_ rates and a mapping type in one call.
 */
using ABGeneral;
using Integration;
using System.ServiceModel.Web;

namespace ABServer
{
    static partial class FABConfigurationService
    {
        partial class tax_info
        {
            /// <summary>
            /// Each argument is copied into the field of the same name. Only the mapping type is
            /// optional, and it defaults to ABMappingType.ABOnly when omitted.
            /// </summary>
            public tax_info(string _name, string _code, double _rate, double _central_gst_rate, double _state_gst_rate, double _gh_get_fund_rate, double _gh_nhil_rate, double _gh_covid_rate, ABMappingType _ghana_mapping_type = ABGeneral.ABMappingType.ABOnly)
            {
                name = _name;
                code = _code;
                rate = _rate;
                central_gst_rate = _central_gst_rate;
                state_gst_rate = _state_gst_rate;
                gh_get_fund_rate = _gh_get_fund_rate;
                gh_nhil_rate = _gh_nhil_rate;
                gh_covid_rate = _gh_covid_rate;
                ghana_mapping_type = _ghana_mapping_type;
            }
        }
    }
}
