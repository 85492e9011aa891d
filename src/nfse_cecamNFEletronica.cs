// Classes do XML de envio de notas do web service CECAM (NFEEletronica), no estilo gerado pelo xsd.exe.
using System.Xml.Serialization;

namespace nfse_NFEletronica
{
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class NFEEletronica
    {
        public NFEEletronicaHeader Header;
        /// <summary>
        /// Fields serialize in declaration order, so every DadosNotaFiscal follows Header. Each
        /// array entry becomes one element directly under the root.
        /// </summary>
        [XmlElement("DadosNotaFiscal")]
        public NFEEletronicaDadosNotaFiscal[] DadosNotaFiscal;
    }

    [XmlType(AnonymousType = true)]
    public partial class NFEEletronicaHeader
    {
        public string Versao;
        public string CNPJCPFPrestador;
        public string Chave;
    }

    [XmlType(AnonymousType = true)]
    public partial class NFEEletronicaDadosNotaFiscal
    {
        public string ID;
        /// <summary>
        /// Number-like fields such as NumeroNF are strings, so they are written exactly as set.
        /// String fields left null are omitted, while empty strings give empty elements.
        /// </summary>
        public string NumeroNF;
        public string SituacaoNF;
        public string TipoNF;
        public string CNPJCPFTomador;
        public string NomeTomador;
        /// <summary>
        /// UFTomador is a non-nullable enum with no Specified companion, so it is always written.
        /// An unset value goes out as AC, its first member.
        /// </summary>
        public NFEEletronicaDadosNotaFiscalUFTomador UFTomador;
        public string CidadeTomador;
        public string EnderecoTomador;
        public string NumeroTomador;
        public string ComplementoTomador;
        public string BairroTomador;
        public string CEPTomador;
        public string EmailTomador;
        public string Observacao;
        public string NFSubstituta;
        /// <summary>
        /// Always written as well; an unset value is Item1, which appears as the text 1.
        /// </summary>
        public NFEEletronicaDadosNotaFiscalLocalPrestacao LocalPrestacao;
        public string DescricaoLocalPrestacao;
        public string DescricaoLocalPrestacaoComplementar;
        /// <summary>
        /// Decimal fields are always written, with 0 when never set.
        /// </summary>
        public decimal ValorAliquotaLocalPrestacao;
        public NFEEletronicaDadosNotaFiscalUFLocalPrestacao UFLocalPrestacao;
        public string CidadeLocalPrestacao;
        public string EnderecoLocalPrestacao;
        public string NumeroLocalPrestacao;
        public string ComplementoLocalPrestacao;
        public string BairroLocalPrestacao;
        public string CEPLocalPrestacao;
        public decimal ValorAliquotaSimplesNacional;
        public string TipoDocumento;
        public NFEEletronicaDadosNotaFiscalDadosItensNotaFiscal DadosItensNotaFiscal;
        [XmlElement("DadosImpostosNotaFiscal")]
        public NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal[] DadosImpostosNotaFiscal;
    }

    [XmlType(AnonymousType = true)]
    public enum NFEEletronicaDadosNotaFiscalUFTomador
    {
        /// <summary>
        /// Members serialize by name, so SP is written as the text SP. Text that matches no member
        /// makes deserialization throw.
        /// </summary>
        AC, AL, AM, AP, BA, CE, DF, ES, GO, MA, MG, MS, MT, PA, PB, PE, PI, PR, RJ, RN, RO, RR, RS, SC, SE, SP, TO,
    }

    [XmlType(AnonymousType = true)]
    public enum NFEEletronicaDadosNotaFiscalUFLocalPrestacao
    {
        AC, AL, AM, AP, BA, CE, DF, ES, GO, MA, MG, MS, MT, PA, PB, PE, PI, PR, RJ, RN, RO, RR, RS, SC, SE, SP, TO,
    }

    [XmlType(AnonymousType = true)]
    public enum NFEEletronicaDadosNotaFiscalLocalPrestacao
    {
        /// <summary>
        /// XmlEnum maps Item1 to the text 1 and Item4 to the text 4. Only these two values can be
        /// written or read.
        /// </summary>
        [XmlEnum("1")]
        Item1,
        [XmlEnum("4")]
        Item4,
    }

    [XmlType(AnonymousType = true)]
    public partial class NFEEletronicaDadosNotaFiscalDadosItensNotaFiscal
    {
        public string ItemAtividade;
        public string TextoItem;
        public decimal ValorItem;
        /// <summary>
        /// An unset Retido is written as S, since S is the first member and therefore the default
        /// value.
        /// </summary>
        public NFEEletronicaDadosNotaFiscalDadosItensNotaFiscalRetido Retido;
        public string Pais;
    }

    [XmlType(AnonymousType = true)]
    public enum NFEEletronicaDadosNotaFiscalDadosItensNotaFiscalRetido
    {
        S,
        N,
    }

    [XmlType(AnonymousType = true)]
    public partial class NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal
    {
        /// <summary>
        /// One DadosImpostosNotaFiscal element per tax, with the tax name in Imposto and the amount
        /// in ValorImposto.
        /// </summary>
        public string Imposto;
        public decimal ValorImposto;
    }
}
