// Classes do XML de retorno do cancelamento de nota do web service CECAM (ISSECancelaNFeRetorno), no estilo gerado pelo xsd.exe.
using System.Xml.Serialization;

namespace nfse_CancelaNFeRetorno
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class ISSECancelaNFeRetorno
    {
        [XmlElement("Erro")]
        public ISSECancelaNFeRetornoErro[] Erro;
        public ISSECancelaNFeRetornoNotaFiscal NotaFiscal;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSECancelaNFeRetornoErro
    {
        public string ID;
        public string Erro;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSECancelaNFeRetornoNotaFiscal
    {
        public decimal NumeroNF;
    }
}
