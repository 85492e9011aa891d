// Classes do XML de retorno do envio de notas do web service CECAM (Retorno), no estilo gerado pelo xsd.exe.
using System.Xml.Serialization;

namespace nfse_Retorno
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class Retorno
    {
        [XmlElement("Erro")]
        public RetornoErro[] Erro;
        [XmlElement("NotaFiscal")]
        public RetornoNotaFiscal[] NotaFiscal;
    }

    [XmlType(AnonymousType = true)]
    public partial class RetornoErro
    {
        public string ID;
        public string Erro;
    }

    [XmlType(AnonymousType = true)]
    public partial class RetornoNotaFiscal
    {
        public string ID;
        public decimal NumeroNF;
        public decimal Lote;
        public string ChaveValidacao;
    }
}
