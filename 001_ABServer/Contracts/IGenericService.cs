// Contract of GenericService: every public method of the class, generated from its source files.
// Bindings, as they work on Mono 6.8's WebServiceHost: JSON in and out. Simple parameters (string, numbers, bool,
// Guid, DateTime, enums) go in the UriTemplate query string; an operation with no other is a WebGet. One complex
// parameter (class, List<>, DataTable, byte[], ...) is the Bare body of a WebInvoke POST: Mono fails on a wrapped
// body of two or more parameters. Where an operation has two or more complex parameters, the bulkiest one (DataTable
// or byte[], then a list of objects, then an object, then a list of simple values) is the body, and each other one
// goes in the query string as JSON text, read by JsonQueryStringConverter, which the host adds to every endpoint
// through JsonWebHttpBehavior (JsonWebHttpBehavior.cs). A query variable left out arrives as its type's
// default (null, 0, false, the enum's 0), not as the C# default value. An out parameter makes the response wrapped
// ({"<Op>Result": ...}); Mono's WebServiceHost leaves the out value itself out of the reply.
// A string parameter that carries data of any length (json_data, jsondata, JSONData, json, input_json, result_json,
// json_table, dt_json, input, query, text, file_data, description) is the body, as a JSON string ("..."), before
// any complex parameter: Mono drops a request line over about 16 KB.
using System;
using System.Collections.Generic;
using System.Data;
using System.ServiceModel;
using System.ServiceModel.Web;
using ABGeneral;
using Integration;

namespace ABServer
{
    [ServiceContract]
    public interface IGenericService
    {
        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "StartQueryTracing?company_code={company_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject StartQueryTracing(string company_code);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "StopQueryTracing?company_code={company_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject StopQueryTracing(string company_code);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "ShowQueryTracing?company_code={company_code}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ShowQueryTracing(string company_code);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetIPAddress", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetIPAddress();

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "post_blog", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject post_blog(AbIBlogInformation blog_info);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateBlogReadCounter?blog_id={blog_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateBlogReadCounter(string blog_id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateBlogApprovalStatus?blog_id={blog_id}&approval_status={approval_status}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateBlogApprovalStatus(string blog_id, int approval_status);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetBlogList?blog_type={blog_type}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetBlogList(int blog_type);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTopNBlogs?blog_type={blog_type}&no_of_blog={no_of_blog}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTopNBlogs(int blog_type, int no_of_blog);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetLatestBlogs?blog_type={blog_type}&no_of_blog={no_of_blog}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetLatestBlogs(int blog_type, int no_of_blog);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTestQuestion?partner_id={partner_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTestQuestion(string partner_id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetWebnairsSchedule", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetWebnairsSchedule();

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Display_WebnairsRegistration?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Display_WebnairsRegistration(string id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "Delete_WebnairsRegistration?id={id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject Delete_WebnairsRegistration(string id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetList_WebnairsRegistration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetList_WebnairsRegistration();

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveTestAnswer?partner_id={partner_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveTestAnswer(string partner_id, List<AbITestAnswer> answer_list);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetTestResult?result_id={result_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetTestResult(string result_id);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveEnquiry", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveEnquiry(AbIEnquiry Enquiry);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveQuestion", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveQuestion(AbIQuestion question);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveAnswer", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveAnswer(AbIAnswer answer);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "WhatsAppWeb_Register", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject WhatsAppWeb_Register(WhatsAppIntegration.WebRegisterInfo info);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "WhatsAppWeb_MobileLinkage", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject WhatsAppWeb_MobileLinkage();

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "WhatsAppWeb_StatusChecking", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject WhatsAppWeb_StatusChecking();

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "SaveTrainingRegistration", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject SaveTrainingRegistration(AbITrainingInfo training_info);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdateTrainingConfirmation?training_id={training_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdateTrainingConfirmation(string training_id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetQuestionWithAnswer?question_id={question_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetQuestionWithAnswer(string question_id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "GetSMSBalance?company_id={company_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetSMSBalance(string company_id);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "UpdataSMSBalance?company_id={company_id}&message_count={message_count}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject UpdataSMSBalance(string company_id, int message_count);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "WhatsAppWeb_PurchasePlan?company_id={company_id}&plan_id={plan_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject WhatsAppWeb_PurchasePlan(string company_id, string plan_id);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "GetCRMReport", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject GetCRMReport(ABCRMFilter filter);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "CRMTrn_SaveTrainingFeedback", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CRMTrn_SaveTrainingFeedback(CRMTrn_TrainingFeedbackInfo info);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "CRMTrn_GetTopicForTrainingFeedback?enterprise_id={enterprise_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject CRMTrn_GetTopicForTrainingFeedback(string enterprise_id);

        // src/GenericService.cs
        [OperationContract]
        [WebInvoke(Method = "POST", UriTemplate = "ChatbotInfoUpdate", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject ChatbotInfoUpdate(ABChatbotInputNew info_new);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "IVR_ClickToCall?user_id={user_id}&from_phone_no={from_phone_no}&to_phone_no={to_phone_no}&callback_url={callback_url}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject IVR_ClickToCall(string user_id, string from_phone_no, string to_phone_no, string callback_url);

        // src/GenericService.cs
        [OperationContract]
        [WebGet(UriTemplate = "VerifyUserAgentID?user_id={user_id}", BodyStyle = WebMessageBodyStyle.Bare, RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        ABServiceRetObject VerifyUserAgentID(string user_id);
    }
}
