/*
 * Declares a single-member sub-error code and a service result code: 0 for error, 8000 for
 * success.
 */
using SendGrid;
using SendGrid.Helpers.Mail;
using RestSharp;
using Newtonsoft.Json;
using ABGeneral;

namespace ABServer
{
    public enum LANRERIASubErrorCode
    {
        Nothing
    }

    public enum LANRERIAServiceError : int
    {
        Error = 0,
        Success = 8000,
    }
}
