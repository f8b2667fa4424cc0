/*
 * Declares urlType, a private enum nested in the partial Zoho class, naming nine kinds of list,
 * detail and organization requests.
 */
using System.Dynamic;
using System.Security.Cryptography.X509Certificates;
using ABGeneral;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace ABServer{    
    internal static partial class ABOtherCompanyInteration
    {        
        internal partial class Zoho
        {   
            enum urlType
            {
                /// <summary>
                /// Values number implicitly from 0 in declaration order, so GetOrganization is 0
                /// and GetPaymentDetail is 8; inserting or reordering members shifts these numbers.
                /// </summary>
                GetOrganization, GetInvoiceList, GetInvoiceDetail, GetCustomerVendorList, GetCustomerVendorData, GetItemList, GetItemData,
                GetPaymentList, GetPaymentDetail
            }
        }
    }
}
