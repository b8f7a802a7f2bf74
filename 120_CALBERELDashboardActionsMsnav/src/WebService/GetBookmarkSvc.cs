// SOAP client proxy of the Dynamics NAV codeunit web service GetBookmarkSvc, in the form the
// wsdl tool generates for a NAV codeunit service.
namespace NAVGetBookmark.WebService
{
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;

    [WebServiceBinding(Name = "GetBookmarkSvc_Binding", Namespace = "urn:microsoft-dynamics-schemas/codeunit/GetBookmarkSvc")]
    public partial class GetBookmarkSvc : SoapHttpClientProtocol
    {
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/codeunit/GetBookmarkSvc:CallGetBookmarkSvc",
            RequestNamespace = "urn:microsoft-dynamics-schemas/codeunit/GetBookmarkSvc",
            ResponseElementName = "CallGetBookmarkSvc_Result",
            ResponseNamespace = "urn:microsoft-dynamics-schemas/codeunit/GetBookmarkSvc",
            Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        [return: XmlElement("return_value")]
        public string CallGetBookmarkSvc(string parameter)
        {
            object[] results = this.Invoke("CallGetBookmarkSvc", new object[] { parameter });
            return (string)results[0];
        }
    }
}
