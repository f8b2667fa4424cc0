/*
 * Declares the nested partial class GSTR2B inside TaxPro, giving it a public parameterless
 * constructor with an empty body.
 */
using System.ServiceModel.Web;

namespace ABServer
{
    internal static partial class ABGSPIntegrationService
    {
        internal partial class TaxPro
        {
            #region GSTR2B

            internal partial class GSTR2B
            {
                /// <summary>
                /// Construction sets no state and takes no input.
                /// </summary>
                public GSTR2B()
                {
                }
            }
            #endregion
        }
    }
}
