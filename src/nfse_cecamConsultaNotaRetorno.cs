// Classes do XML de retorno da consulta de notas do web service CECAM (ISSEConsultaNotaRetorno), no estilo gerado pelo xsd.exe.
using System.Xml.Serialization;

namespace nfse_ConsultaNotaRetorno
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class ISSEConsultaNotaRetorno
    {
        /// <summary>
        /// XmlElement on an array makes each Erro a direct, repeatable child of the root with no
        /// wrapper element. A reply can carry errors, notes, or both, in any count.
        /// </summary>
        [XmlElement("Erro")]
        public ISSEConsultaNotaRetornoErro[] Erro;
        /// <summary>
        /// Each note found is its own DadosNotaFiscal child, read in document order.
        /// </summary>
        [XmlElement("DadosNotaFiscal")]
        public ISSEConsultaNotaRetornoDadosNotaFiscal[] DadosNotaFiscal;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSEConsultaNotaRetornoErro
    {
        public string ID;
        public string Erro;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSEConsultaNotaRetornoDadosNotaFiscal
    {
        /// <summary>
        /// An absent NumeroNF leaves 0, while text that is not a number makes Deserialize throw.
        /// </summary>
        public decimal NumeroNF;
        /// <summary>
        /// Lote and Emissao are kept as plain text, so no number or date format is checked on them.
        /// </summary>
        public string Lote;
        public string ChaveValidacao;
        public string Emissao;
        public string CNPJCPFTomador;
        public string NomeTomador;
        public string UFTomador;
        public string EnderecoTomador;
        public string NumeroTomador;
        public string ComplementoTomador;
        public string BairroTomador;
        public string EmailTomador;
        public string UFLocalPrestacao;
        public string EnderecoLocalPrestacao;
        public string NumeroLocalPrestacao;
        public string ComplementoLocalPrestacao;
        public string BairroLocalPrestacao;
        public string CEPLocalPrestacao;
        /// <summary>
        /// Only ValorItem is read from the item block. The serializer ignores any other children it
        /// does not know.
        /// </summary>
        public ISSEConsultaNotaRetornoDadosNotaFiscalDadosItensNotaFiscal DadosItensNotaFiscal;
        /// <summary>
        /// Taxes repeat, one element per tax, and only ValorImposto is kept from each.
        /// </summary>
        [XmlElement("DadosImpostosNotaFiscal")]
        public ISSEConsultaNotaRetornoDadosNotaFiscalDadosImpostosNotaFiscal[] DadosImpostosNotaFiscal;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSEConsultaNotaRetornoDadosNotaFiscalDadosItensNotaFiscal
    {
        public decimal ValorItem;
    }

    [XmlType(AnonymousType = true)]
    public partial class ISSEConsultaNotaRetornoDadosNotaFiscalDadosImpostosNotaFiscal
    {
        public decimal ValorImposto;
    }
}
