// Classes do XML de consulta de notas do web service CECAM (ISSEConsultaNota), no estilo gerado pelo xsd.exe.
using System.Xml.Serialization;

namespace nfse_ConsultaNota
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class ISSEConsultaNota
    {
        public ISSEConsultaNotaHeader Header;
        public ISSEConsultaNotaFiltro Filtro;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSEConsultaNotaHeader
    {
        public string Versao;
        public string CNPJCPFPrestador;
        public string Chave;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSEConsultaNotaFiltro
    {
        public decimal NumeroNFInicial;
        public decimal NumeroNFFinal;
        public string Referencia;
        public decimal Lote;
        public string TipoDocumento;
    }
}
