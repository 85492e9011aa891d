// Proxy SOAP 1.1 do web service CECAM (wsISSEletronico), no estilo gerado pelo wsdl.exe.
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace proxy_cecam
{
    [System.ComponentModel.DesignerCategory("code")]
    [WebServiceBinding(Name = "wsISSEletronicoSoap", Namespace = "http://tempuri.org/")]
    public partial class wsISSEletronico : SoapHttpClientProtocol
    {
        /// <summary>
        /// This attribute fixes the SOAPAction header and a literal, wrapped body. The request is
        /// an EnviarLoteNotaFiscal element in the tempuri namespace, with one child element per
        /// parameter.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/EnviarLoteNotaFiscal", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string EnviarLoteNotaFiscal(string cnpjcpfprestador, string xmlNotas, string versao)
        {
            // Invoke sends the request and blocks until the reply arrives. The array order must
            // match the parameter order, and a SOAP fault surfaces as a SoapException instead of
            // results.
            object[] results = this.Invoke("EnviarLoteNotaFiscal", new object[] { cnpjcpfprestador, xmlNotas, versao });
            // results[0] holds the content of the EnviarLoteNotaFiscalResult element, the only
            // value returned.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Same shape as EnviarLoteNotaFiscal, but with its own action and wrapper name.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/EnviarLoteNotaFiscalDeTeste", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string EnviarLoteNotaFiscalDeTeste(string cnpjcpfprestador, string xmlNotas, string versao)
        {
            object[] results = this.Invoke("EnviarLoteNotaFiscalDeTeste", new object[] { cnpjcpfprestador, xmlNotas, versao });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Same three-string shape; xmlNotas here carries the query XML.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ConsultarNotaFiscal", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string ConsultarNotaFiscal(string cnpjcpfprestador, string xmlNotas, string versao)
        {
            object[] results = this.Invoke("ConsultarNotaFiscal", new object[] { cnpjcpfprestador, xmlNotas, versao });
            return ((string)(results[0]));
        }

        /// <summary>
        /// Same three-string shape; xmlNotas here carries the cancellation XML.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CancelarNotaFiscalEletronica", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string CancelarNotaFiscalEletronica(string cnpjcpfprestador, string xmlNotas, string versao)
        {
            object[] results = this.Invoke("CancelarNotaFiscalEletronica", new object[] { cnpjcpfprestador, xmlNotas, versao });
            return ((string)(results[0]));
        }
    }
}
