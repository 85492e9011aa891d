// Classes do XML de cancelamento de nota do web service CECAM (ISSECancelaNFe), no estilo gerado pelo xsd.exe.
using System.Xml.Serialization;

namespace nfse_CancelaNFe
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class ISSECancelaNFe
    {
        public ISSECancelaNFeHeader Header;
        public ISSECancelaNFeFiltro Filtro;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSECancelaNFeHeader
    {
        public string Versao;
        public string CNPJCPFPrestador;
        public string Chave;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSECancelaNFeFiltro
    {
        public decimal NumeroNF;
        public string ChaveValidacao;
        public string MotivoCancelamento;
    }
}
