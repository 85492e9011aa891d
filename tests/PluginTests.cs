/*
 * Checks the plugin answers that need no reachable service: the version and URL pair, the four
 * operations asked in homologation, and a lot query in a fresh work folder. Each test calls the
 * plugin through the inherited field and parses the returned XML with the base class helpers.
 */
using System.Xml.Linq;
using Xunit;

namespace plugin_cecam.tests
{
    // Operacoes que o plugin responde sem chamar o web service.
    public class PluginTests : PastaDeTrabalho
    {
        static readonly XNamespace Abrasf = "http://www.abrasf.org.br/nfse.xsd";

        [Fact]
        public void VersaoEUrls()
        {
            string versao = null, producao = null, homologacao = null;
            plugin.Versao(ref versao);
            plugin.RetornaURLs(ref producao, ref homologacao);

            // The plugin fills its ref arguments, and both environments are expected to share one
            // URL ending in the CECAM service path.
            Assert.Equal("2", versao);
            Assert.EndsWith("/issweb/webservices/wsisseletronico.asmx", producao);
            Assert.Equal(producao, homologacao);
        }

        [Fact]
        public void HomologacaoNaoImplementadaRespondeE97()
        {
            string consultaLote = null, consultaRps = null, consultaNfse = null, cancelamento = null;
            // An empty URL and a null last argument are passed, so these answers come from the
            // plugin alone; Ambiente "h" selects homologation.
            plugin.BeltaroConsultarLoteRps(new nfsetipos.BeltaroConsultarLoteRpsEnvio { Ambiente = "h" }, "", null, ref consultaLote);
            plugin.BeltaroConsultarNfseRps(new nfsetipos.BeltaroConsultarNfseRpsEnvio { Ambiente = "h" }, "", null, ref consultaRps);
            plugin.BeltaroConsultarNfse(new nfsetipos.BeltaroConsultarNfseEnvio { Ambiente = "h" }, "", null, ref consultaNfse);
            plugin.BeltaroCancelarNfse(new nfsetipos.BeltaroCancelarNfseEnvio { Ambiente = "h" }, "", null, ref cancelamento);

            Assert.Equal(Abrasf + "ConsultarLoteRpsResposta", Raiz(consultaLote).Name);
            Assert.Equal(Abrasf + "ConsultarNfseRpsResposta", Raiz(consultaRps).Name);
            Assert.Equal(Abrasf + "ConsultarNfseResposta", Raiz(consultaNfse).Name);
            Assert.Equal(Abrasf + "CancelarNfseResposta", Raiz(cancelamento).Name);
            // Valores collects every Codigo at any depth, so each answer must carry exactly one
            // message, E97.
            foreach (string resposta in new[] { consultaLote, consultaRps, consultaNfse, cancelamento })
                Assert.Equal(new[] { "E97" }, Valores(resposta, "Codigo"));
        }

        [Fact]
        public void ConsultarLoteSemArquivoDeControleRespondeE99()
        {
            string resposta = null;
            // The fresh work folder holds only integrador_nfse.xml and no control file from an
            // earlier send, and the plugin answers that case with a single E99.
            plugin.BeltaroConsultarLoteRps(Pedido<nfsetipos.BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps"), "", null, ref resposta);

            Assert.Equal("ConsultarLoteRpsResposta", Raiz(resposta).Name.LocalName);
            Assert.Equal(new[] { "E99" }, Valores(resposta, "Codigo"));
        }
    }
}
