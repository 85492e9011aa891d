using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace plugin_cecam.tests
{
    // Chama o plugin como o integrador: pela interface nfsecomum.IPluginSolucao, numa pasta de trabalho nova.
    public class PluginTests : IDisposable
    {
        protected static readonly XNamespace Abrasf = "http://www.abrasf.org.br/nfse.xsd";
        protected readonly nfsecomum.IPluginSolucao plugin = new plugins.plugin_cecam();
        readonly string pastaAnterior = Environment.CurrentDirectory;

        public PluginTests()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "plugin_cecam_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            Environment.CurrentDirectory = pasta;
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = pastaAnterior;
        }

        protected static string[] Codigos(string resposta)
        {
            return XDocument.Parse(resposta).Descendants().Where(e => e.Name.LocalName == "Codigo").Select(e => e.Value).ToArray();
        }

        protected static nfsetipos.tcIdentificacaoPrestador Prestador(string cnpj)
        {
            return new nfsetipos.tcIdentificacaoPrestador { CpfCnpj = new nfsetipos.tcCpfCnpj { Item = cnpj, ItemElementName = nfsetipos.ItemChoiceType.Cnpj } };
        }

        [Fact]
        public void VersaoEUrls()
        {
            string versao = null, producao = null, homologacao = null;
            plugin.Versao(ref versao);
            plugin.RetornaURLs(ref producao, ref homologacao);

            Assert.Equal("2", versao);
            Assert.EndsWith("/issweb/webservices/wsisseletronico.asmx", producao);
            Assert.Equal(producao, homologacao);
        }

        [Fact]
        public void HomologacaoNaoImplementadaRespondeE97()
        {
            string consultaLote = null, consultaRps = null, consultaNfse = null, cancelamento = null;
            plugin.BeltaroConsultarLoteRps(new nfsetipos.BeltaroConsultarLoteRpsEnvio { Ambiente = "h" }, "", null, ref consultaLote);
            plugin.BeltaroConsultarNfseRps(new nfsetipos.BeltaroConsultarNfseRpsEnvio { Ambiente = "h" }, "", null, ref consultaRps);
            plugin.BeltaroConsultarNfse(new nfsetipos.BeltaroConsultarNfseEnvio { Ambiente = "h" }, "", null, ref consultaNfse);
            plugin.BeltaroCancelarNfse(new nfsetipos.BeltaroCancelarNfseEnvio { Ambiente = "h" }, "", null, ref cancelamento);

            Assert.Equal(Abrasf + "ConsultarLoteRpsResposta", XDocument.Parse(consultaLote).Root.Name);
            Assert.Equal(Abrasf + "ConsultarNfseRpsResposta", XDocument.Parse(consultaRps).Root.Name);
            Assert.Equal(Abrasf + "ConsultarNfseResposta", XDocument.Parse(consultaNfse).Root.Name);
            Assert.Equal(Abrasf + "CancelarNfseResposta", XDocument.Parse(cancelamento).Root.Name);
            foreach (string resposta in new[] { consultaLote, consultaRps, consultaNfse, cancelamento })
                Assert.Equal(new[] { "E97" }, Codigos(resposta));
        }

        [Fact]
        public void ConsultarLoteSemArquivoDeControleRespondeE99()
        {
            var envio = new nfsetipos.BeltaroConsultarLoteRpsEnvio
            {
                Ambiente = "p",
                ConsultarLoteRpsEnvio = new nfsetipos.ConsultarLoteRpsEnvio { Prestador = Prestador("12345678000195"), Protocolo = "A.99" }
            };
            string resposta = null;
            plugin.BeltaroConsultarLoteRps(envio, "", null, ref resposta);

            Assert.Equal("ConsultarLoteRpsResposta", XDocument.Parse(resposta).Root.Name.LocalName);
            Assert.Equal(new[] { "E99" }, Codigos(resposta));
        }
    }
}
