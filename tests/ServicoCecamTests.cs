/*
 * Drives the plugin operations that reach the web service against a local CECAM stub, with one
 * fresh stub and work folder per test. The constructor picks a free port, starts cecam.Servico on
 * it and builds the URL; Dispose stops the stub before the base class restores the directory and
 * deletes the folder. Small helpers load the example requests, optionally change one number, call
 * the plugin and return its XML answer. Most tests first send the example lot so the stub holds a
 * note and the plugin writes its control file, then query or cancel and read fields with Valores.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace plugin_cecam.tests
{
    // Operacoes que chamam o web service: o plugin contra o substituto do CECAM (stubs/cecam), iniciado
    // para cada teste numa porta livre do localhost, com os pedidos de exemplo do integrador.
    public class ServicoCecamTests : PastaDeTrabalho
    {
        readonly cecam.Servico servico;
        readonly string url;

        public ServicoCecamTests()
        {
            // Binding the loopback listener to port 0 lets the operating system pick a free port;
            // the number is read back and the listener released so the stub can bind it.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            servico = new cecam.Servico(porta);
            servico.Inicia();
            // The path matches the ending the plugin reports for its own URLs in VersaoEUrls, so
            // the plugin talks to the stub exactly as it would to the real service.
            url = "http://localhost:" + porta + "/issweb/webservices/wsisseletronico.asmx";
        }

        public override void Dispose()
        {
            // The stub stops first, while the work folder still exists; the base then restores the
            // previous directory and deletes the folder.
            servico.Para();
            base.Dispose();
        }

        string EnviarLote(nfsetipos.BeltaroEnviarLoteRpsEnvio envio)
        {
            string resposta = null;
            plugin.BeltaroEnviarLoteRps(envio, url, null, ref resposta);
            return resposta;
        }

        static nfsetipos.BeltaroEnviarLoteRpsEnvio Lote()
        {
            return Pedido<nfsetipos.BeltaroEnviarLoteRpsEnvio>("EnviarLoteRps");
        }

        string ConsultarNfseRps(string numeroRps)
        {
            var envio = Pedido<nfsetipos.BeltaroConsultarNfseRpsEnvio>("ConsultarNfseRps");
            // Only the RPS number of the example request changes, so callers can ask for RPS that
            // were or were not sent.
            envio.ConsultarNfseRpsEnvio.IdentificacaoRps.Numero = numeroRps;
            string resposta = null;
            plugin.BeltaroConsultarNfseRps(envio, url, null, ref resposta);
            return resposta;
        }

        string ConsultarNfse(string numeroNfse)
        {
            var envio = Pedido<nfsetipos.BeltaroConsultarNfseEnvio>("ConsultarNfse");
            envio.ConsultarNfseFaixaEnvio.Faixa.NumeroNfseInicial = numeroNfse;
            string resposta = null;
            plugin.BeltaroConsultarNfse(envio, url, null, ref resposta);
            return resposta;
        }

        string ConsultarLote()
        {
            string resposta = null;
            plugin.BeltaroConsultarLoteRps(Pedido<nfsetipos.BeltaroConsultarLoteRpsEnvio>("ConsultarLoteRps"), url, null, ref resposta);
            return resposta;
        }

        // o local de prestacao enviado volta no endereco do prestador da NFS-e
        static string[] LocalDePrestacao(string resposta)
        {
            // First throws when the answer has no EnderecoPrestadorServico, and the child values
            // come back in element order, so tests compare the whole address as one array.
            return Raiz(resposta).Descendants().First(e => e.Name.LocalName == "EnderecoPrestadorServico").Elements().Select(e => e.Value).ToArray();
        }

        [Fact]
        public void EnviarLoteRpsEmProducao()
        {
            string resposta = EnviarLote(Lote());

            Assert.Equal("EnviarLoteRpsResposta", Raiz(resposta).Name.LocalName);
            Assert.Equal(new[] { "1" }, Valores(resposta, "NumeroLote"));
            Assert.Equal(new[] { "2026-12-10T09:30:00" }, Valores(resposta, "DataRecebimento"));
            Assert.Equal(new[] { "A.1" }, Valores(resposta, "Protocolo"));
        }

        [Fact]
        public void EnviarLoteRpsEmHomologacaoUsaEnvioDeTeste()
        {
            var envio = Lote();
            envio.Ambiente = "h";
            string resposta = EnviarLote(envio);

            // In homologation the lot number in the answer is 101 instead of 1, while the protocol
            // stays A.1.
            Assert.Equal(new[] { "101" }, Valores(resposta, "NumeroLote"));
            Assert.Equal(new[] { "A.1" }, Valores(resposta, "Protocolo"));
            // o envio de teste nao guarda a nota no servico
            Assert.Equal(new[] { "5" }, Valores(ConsultarNfseRps("1"), "Codigo"));
        }

        [Fact]
        public void EnviarLoteRpsSincronoRespondeAConsultaDoLote()
        {
            string resposta = null;
            // The synchronous send uses its own example request, and the plugin answers with a
            // ConsultarLoteRpsResposta rather than a send answer.
            plugin.BeltaroEnviarLoteRpsSincrono(Pedido<nfsetipos.BeltaroEnviarLoteRpsEnvio>("EnviarLoteRpsSincrono"), url, null, 1, 0, ref resposta);

            Assert.Equal("ConsultarLoteRpsResposta", Raiz(resposta).Name.LocalName);
            Assert.Equal(new[] { "4" }, Valores(resposta, "Situacao"));
            // Valores lists every Numero element in document order, so the answer holds two of
            // them, here 1 and 2.
            Assert.Equal(new[] { "1", "2" }, Valores(resposta, "Numero"));

            // numero do RPS com zeros a esquerda
            var comZeros = Pedido<nfsetipos.BeltaroEnviarLoteRpsEnvio>("EnviarLoteRpsSincrono");
            comZeros.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero = "0003";
            plugin.BeltaroEnviarLoteRpsSincrono(comZeros, url, null, 1, 0, ref resposta);
            Assert.Equal(new[] { "4" }, Valores(resposta, "Situacao"));
            // The RPS number sent as 0003 comes back as 3, so leading zeros are not kept in the
            // answer.
            Assert.Equal(new[] { "2", "3" }, Valores(resposta, "Numero"));
        }

        [Fact]
        public void ConsultarLoteRpsRespondeANotaDoArquivoDeControle()
        {
            // The send writes the control file in the work folder that ConsultarLote then reads;
            // without it the query answers E99 as in PluginTests.
            EnviarLote(Lote());
            string resposta = ConsultarLote();

            Assert.Equal(new[] { "4" }, Valores(resposta, "Situacao"));
            Assert.Equal(new[] { "1", "1" }, Valores(resposta, "Numero"));
            Assert.Equal(new[] { "A" }, Valores(resposta, "Serie"));
            Assert.Equal(new[] { "1" }, Valores(resposta, "Tipo"));
            // The verification code is checked against the RPS query's answer for the same note
            // rather than against a literal value.
            Assert.Equal(Valores(ConsultarNfseRps("1"), "CodigoVerificacao"), Valores(resposta, "CodigoVerificacao"));
        }

        [Fact]
        public void ConsultarNfseRpsRespondeANotaComTomadorEValores()
        {
            EnviarLote(Lote());
            string resposta = ConsultarNfseRps("1");

            Assert.Equal("ConsultarNfseRpsResposta", Raiz(resposta).Name.LocalName);
            Assert.Equal("1", Valores(resposta, "Numero")[0]);
            Assert.Equal(new[] { "98765432000110" }, Valores(resposta, "Cnpj"));
            Assert.Equal(new[] { "Tomador Exemplo Ltda" }, Valores(resposta, "RazaoSocial"));
            Assert.Equal(new[] { "943.50" }, Valores(resposta, "ValorLiquidoNfse"));
            Assert.Equal(new[] { "financeiro@tomador.example" }, Valores(resposta, "Email"));
        }

        [Fact]
        public void ConsultarNfsePeloNumero()
        {
            EnviarLote(Lote());
            string resposta = ConsultarNfse("202600000000001");

            Assert.Equal("ConsultarNfseFaixaResposta", Raiz(resposta).Name.LocalName);
            Assert.Equal("1", Valores(resposta, "Numero")[0]);
            Assert.Equal(new[] { "98765432000110" }, Valores(resposta, "Cnpj"));
            Assert.Equal(new[] { "943.50" }, Valores(resposta, "ValorLiquidoNfse"));
        }

        [Fact]
        public void CancelarNfseEDeNovoRespondeE79()
        {
            EnviarLote(Lote());
            var envio = Pedido<nfsetipos.BeltaroCancelarNfseEnvio>("CancelarNfse");
            string cancelamento = null, deNovo = null;
            plugin.BeltaroCancelarNfse(envio, url, null, ref cancelamento);
            // The same request is sent twice: the first cancel carries no Codigo element at all,
            // the second gets E79.
            plugin.BeltaroCancelarNfse(envio, url, null, ref deNovo);

            Assert.Equal(new[] { "202600000000001" }, Valores(cancelamento, "Numero"));
            Assert.Equal(new[] { "2" }, Valores(cancelamento, "CodigoCancelamento"));
            Assert.Empty(Valores(cancelamento, "Codigo"));
            Assert.Equal(new[] { "E79" }, Valores(deNovo, "Codigo"));
        }

        [Fact]
        public void ErroDoServicoNoEnvioViraMensagemEFicaNoControle()
        {
            var envio = Lote();
            // An empty Complemento array makes the stub reject the lot with code 3 and no
            // protocol; the plugin still records the failure in the control file, so the lot query
            // reports Situacao 3 with the same message.
            envio.ComplementoLote.Complemento = new nfsetipos.tcComplemento[0];
            string resposta = EnviarLote(envio);
            string consulta = ConsultarLote();

            Assert.Equal(new[] { "3" }, Valores(resposta, "Codigo"));
            Assert.Empty(Valores(resposta, "Protocolo"));
            Assert.Equal(new[] { "3" }, Valores(consulta, "Situacao"));
            Assert.Equal(Valores(resposta, "Mensagem"), Valores(consulta, "Mensagem"));
        }

        [Fact]
        public void ConsultasQueNadaEncontramRespondemOErroDoServico()
        {
            EnviarLote(Lote());

            // Code 5 is the stub's answer when nothing matches, passed on unchanged for both the
            // NFS-e number query and the RPS query.
            Assert.Equal(new[] { "5" }, Valores(ConsultarNfse("202600000000009"), "Codigo"));
            Assert.Equal(new[] { "5" }, Valores(ConsultarNfseRps("9"), "Codigo"));
        }

        [Fact]
        public void RpsSemTomadorOuSemContatoEServicoForaDoMunicipioDoPrestador()
        {
            // Four RPS numbered 1 to 4 go out in turn: no tomador, service municipality set to the
            // tomador's, both changes at once, and a tomador without contact.
            var semTomador = Lote();
            semTomador.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador = null;
            EnviarLote(semTomador);
            var foraDoMunicipio = Lote();
            var rps = foraDoMunicipio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            rps.Rps.IdentificacaoRps.Numero = "2";
            rps.Servico.CodigoMunicipio = rps.Tomador.Endereco.CodigoMunicipio;
            EnviarLote(foraDoMunicipio);
            var semTomadorFora = Lote();
            rps = semTomadorFora.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            rps.Rps.IdentificacaoRps.Numero = "3";
            rps.Servico.CodigoMunicipio = rps.Tomador.Endereco.CodigoMunicipio;
            rps.Tomador = null;
            // Only the protocol is checked for RPS 3 and 4, showing that a send without tomador or
            // without contact still succeeds.
            Assert.Equal(new[] { "A.3" }, Valores(EnviarLote(semTomadorFora), "Protocolo"));
            var semContato = Lote();
            rps = semContato.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico;
            rps.Rps.IdentificacaoRps.Numero = "4";
            rps.Tomador.Contato = null;
            Assert.Equal(new[] { "A.4" }, Valores(EnviarLote(semContato), "Protocolo"));

            string nota1 = ConsultarNfseRps("1"), nota2 = ConsultarNfseRps("2");
            Assert.Equal(new[] { "11111111111" }, Valores(nota1, "Cpf"));
            // RPS 1 was served in the provider's municipality, so the place comes back as empty
            // fields with 0, AC and 00000-000; RPS 2 was served in the tomador's municipality, so
            // the tomador's address is used.
            Assert.Equal(new[] { "", "", "", "", "0", "AC", "00000-000" }, LocalDePrestacao(nota1));
            Assert.Equal(new[] { "Rua das Flores", "100", "Sala 2", "Jardim", "0", "SP", "01001-000" }, LocalDePrestacao(nota2));
        }
    }
}
