/*
 * Translates generic NFS-e requests (nfsetipos types) into a municipal web service's own XML
 * formats, calls that service through a SOAP proxy, and maps its replies back into generic
 * response XML returned through ref parameters. Each Beltaro* entry point builds the service
 * object with a Converte*Envio method, serializes it to UTF-8 text, validates it against an XSD,
 * calls the proxy, deserializes the reply and maps it with a Converte*Resposta method. State
 * between calls lives in files under a relative "lotes" folder. Sending a lot writes the
 * configurator key, a per-RPS control file and a per-note file. Later consultations and
 * cancellation read them, so a lot must be sent first.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Serialization;
using System.Text;

namespace plugins
{
    public class plugin_cecam : nfsecomum.IPluginSolucao
    {
        /// <summary>
        /// Value handed back by Versao; the longer VERSAO string only appears in the log line
        /// written at the start of each entry point.
        /// </summary>
        const string VERSAONOVA = "2";
        const string VERSAO = "v2 11/07/2017";

        /// <summary>
        /// Appended to the URL only in BeltaroEnviarLoteRps; every other call uses the URL exactly
        /// as given.
        /// </summary>
        const string NAMESPACE = "";
        const string CABECALHO = "";
        /// <summary>
        /// Version code written into every request header built here and also passed as the last
        /// argument of each proxy call.
        /// </summary>
        const string VERSAO_ENVIO = "002";

        /// <summary>
        /// Reports the plugin version through the ref parameter, overwriting whatever the caller's
        /// variable held.
        /// </summary>
        public void Versao(ref string versao)
        {
            versao = VERSAONOVA;
        }

        /// <summary>
        /// Production and homologation receive the same endpoint, so the environment is told apart
        /// only by the Ambiente flag on each request, never by URL.
        /// </summary>
        public void RetornaURLs(ref string producao, ref string homologacao)
        {
            producao = @"http://www2.MUNICIPIO.UF.gov.br:8080/issweb/webservices/wsisseletronico.asmx";
            homologacao = producao;
        }

        /// <summary>
        /// Server certificate callback installed for https URLs. It logs the certificate name and
        /// accepts the connection only when the TLS stack reported no policy errors, so a name
        /// mismatch or an untrusted chain makes the proxy call fail.
        /// </summary>
        private static bool ValidaCertificado(System.Object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            nfsecomum.Log.WriteLine("Validando certificado: " + certificate.GetName());
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Sends one lot; only the first RPS of the lot is converted. The reply is deserialized as
        /// nfse_Retorno.Retorno, and ConverteEnviarLoteRpsResposta both builds the generic response
        /// and writes the control files that BeltaroEnviarLoteRpsSincrono, the consultations and
        /// cancellation depend on. Any exception raised along the way propagates to the caller, and
        /// resposta keeps its previous value because it is assigned only at the very end.
        /// </summary>
        public void BeltaroEnviarLoteRps(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_cecam BeltaroEnviarLoteRps " + VERSAO);
                        
            // Conversion reads ComplementoLote, ComplementoServicos and ComplementoRps besides the
            // lot itself, so those parts of envio must be filled before calling.
            nfse_NFEletronica.NFEEletronica dados = ConverteEnviarLoteRpsEnvio(envio);
            // The request is serialized into a memory buffer and read back as a string. 512000 is
            // only the initial capacity; the stream grows if the XML is larger.
            Stream arqRequest = new MemoryStream(512000);
            XmlSerializer serializerRequest =  new XmlSerializer(typeof(nfse_NFEletronica.NFEEletronica));
            serializerRequest.Serialize(arqRequest, dados);
            // Rewinds before reading; otherwise Read would start at the end of the written data
            // and copy nothing.
            arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
            byte[] bufferRequest = new byte[arqRequest.Length];
            arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
            string stringRequest = System.Text.Encoding.UTF8.GetString(bufferRequest);
            nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + stringRequest);


            // Round-tripping through XmlDocument lets the request be schema-checked locally, so an
            // invalid lot is rejected before any network traffic.
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(stringRequest);
            // The text actually sent is the OuterXml of the parsed document, not the raw
            // serializer output.
            stringRequest = xmldoc.OuterXml;
            nfsecomum.ValidadorXml.ValidaXML("", "nfse_cecamNFEletronica.xsd", xmldoc);

            proxy_cecam.wsISSEletronico ws = new proxy_cecam.wsISSEletronico();

            ws.Url = url + NAMESPACE;
            // These ServicePointManager settings are process-wide and affect any other HTTP
            // traffic in the host. Turning Expect100Continue off sends the body immediately
            // instead of waiting for a 100-continue reply.
            System.Net.ServicePointManager.Expect100Continue = false;
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

            // The client certificate and validation callback are set only for https URLs; plain
            // http calls go without them. The callback is assigned globally and stays installed
            // after this call returns.
            if (url.StartsWith("https"))
            {
                System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidaCertificado;
                ws.ClientCertificates.Add(certificado);
            }

            string stringResponse;
            // Homologation ("h") goes to the service's test method; any other Ambiente value
            // issues the real lot. Both calls take the prestador's CPF/CNPJ, the request XML and
            // the version code.
            if (envio.Ambiente == "h") //chama metodo para validar apenas o XML
            {
                stringResponse = ws.EnviarLoteNotaFiscalDeTeste(envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, stringRequest, VERSAO_ENVIO);
            }
            else
            {
                stringResponse = ws.EnviarLoteNotaFiscal(envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, stringRequest, VERSAO_ENVIO);            
            }

            nfsecomum.Log.WriteLine("RESPOSTA\r\n" + stringResponse);

            // The reply text is re-encoded to UTF-8 bytes in a fresh stream so XmlSerializer can
            // read it. A reply that is not a valid Retorno document throws here.
            arqRequest =  new MemoryStream(512000);
            bufferRequest = System.Text.Encoding.UTF8.GetBytes(stringResponse);
            arqRequest.Write(bufferRequest, 0, bufferRequest.Length);
            arqRequest.Seek(0, System.IO.SeekOrigin.Begin);

            XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_Retorno.Retorno));
            nfse_Retorno.Retorno retornoCecam = (nfse_Retorno.Retorno)serializer.Deserialize(arqRequest);

            // envio is passed along because the response and the control files need data the
            // service reply does not carry: RPS number, series, emission date and, in
            // homologation, the lot number.
            nfsetipos.EnviarLoteRpsResposta retornoGenerico = ConverteEnviarLoteRpsResposta(retornoCecam, envio);

            // The generic response is serialized in the same way and decoded to the string handed
            // back through resposta.
            arqRequest = new MemoryStream(512000);
            serializerRequest = new XmlSerializer(typeof(nfsetipos.EnviarLoteRpsResposta));
            serializerRequest.Serialize(arqRequest, retornoGenerico);
            arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
            bufferRequest = new byte[arqRequest.Length];
            arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
            resposta = System.Text.Encoding.UTF8.GetString(bufferRequest);
        }

        /// <summary>
        /// Sends the lot through BeltaroEnviarLoteRps, then discards that response. It replaces it
        /// with a ConsultarLoteRpsResposta rebuilt by LeArquivoControle from the control file the
        /// send just wrote, so the caller gets the note data or the errors in one call.
        /// </summary>
        public void BeltaroEnviarLoteRpsSincrono(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_cecam BeltaroEnviarLoteRpsSincrono " + VERSAO);

            //Recepção de Lote de Notas Sincrono v2.02 nao implementado nessa versao v2
            BeltaroEnviarLoteRps(envio, url, certificado, ref resposta);
 
            // Builds the same key that ConverteEnviarLoteRpsResposta uses for the control file
            // name: CPF/CNPJ, series, and RPS number parsed as long so leading zeros drop.
            // Example: CNPJ 12345678000199, series A and number "0042" give 12345678000199.A.42. A
            // non-numeric number throws FormatException.
            string chaveAcesso = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item+"."+
                                 envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie + "." + long.Parse(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);
          
            // Even when the send threw nothing but the service returned errors, this reads the
            // "erro" file and returns those messages with Situacao 3.
            resposta = LeArquivoControle(chaveAcesso, "ConsultarLoteRpsResposta");
        }


        /// <summary>
        /// Never calls the web service. In production the reply is rebuilt from the control file
        /// named CPF/CNPJ.Protocolo. The Protocolo returned by a successful send is series.number,
        /// so this key matches the file that send wrote.
        /// </summary>
        public void BeltaroConsultarLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_cecam BeltaroConsultarLoteRps " + VERSAO);
            if (envio.Ambiente == "h")     // cecam nao implementou em hom
            {
                // Homologation gets a fixed generic error reply with Situacao 3 and code E97.
                resposta = "<ConsultarLoteRpsResposta xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><Situacao>3</Situacao><ListaMensagemRetorno><MensagemRetorno><Codigo>E97</Codigo><Mensagem>Método não implementado</Mensagem><Correcao></Correcao></MensagemRetorno></ListaMensagemRetorno></ConsultarLoteRpsResposta>";
            }
            else
            {
                // Example: prestador 12345678000199 and protocol A.42 select the file
                // lotes\12345678000199.A.42.
                string chaveAcesso = envio.ConsultarLoteRpsEnvio.Prestador.CpfCnpj.Item + "." + envio.ConsultarLoteRpsEnvio.Protocolo;

                resposta = LeArquivoControle(chaveAcesso, "ConsultarLoteRpsResposta");
            }
        }

        /// <summary>
        /// Looks up a note by RPS. ConverteConsultarNfseRpsEnvio reads the configurator key and the
        /// lot number from the control files, the service's ConsultarNotaFiscal is called with a
        /// lot filter, and ConverteConsultarNfseRpsResposta maps the reply and refreshes the
        /// per-note file. Homologation returns a not-implemented reply.
        /// </summary>
        public void BeltaroConsultarNfseRps(nfsetipos.BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_cecam BeltaroConsultarNfseRps " + VERSAO);
            if (envio.Ambiente == "h")
            {
                resposta = nfsecomum.Rotinas.OperacaoNaoImplementada("ConsultarNfseRps");
            }
            else
            {
                // Control-file read failures inside this conversion are only logged, so the
                // request can still be built with missing key or lot values and is then validated
                // and sent.
                nfse_ConsultaNota.ISSEConsultaNota dados = ConverteConsultarNfseRpsEnvio(envio.ConsultarNfseRpsEnvio);
                Stream arqRequest = new MemoryStream(512000);
                XmlSerializer serializerRequest = new XmlSerializer(typeof(nfse_ConsultaNota.ISSEConsultaNota));
                serializerRequest.Serialize(arqRequest, dados);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] bufferRequest = new byte[arqRequest.Length];
                arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
                string stringRequest = System.Text.Encoding.UTF8.GetString(bufferRequest);
                nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + stringRequest);

                 // Validated against the consultation XSD before the call; a schema failure stops
                 // here without contacting the service.
                 XmlDocument xmldoc = new XmlDocument();
                 xmldoc.LoadXml(stringRequest);
                 nfsecomum.ValidadorXml.ValidaXML("", "nfse_cecamConsultaNota.xsd", xmldoc);

                proxy_cecam.wsISSEletronico ws = new proxy_cecam.wsISSEletronico();

                ws.Url = url;
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                if (url.StartsWith("https"))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidaCertificado;
                    ws.ClientCertificates.Add(certificado);
                }
               
                // Same proxy method as BeltaroConsultarNfse; only the filter inside the request
                // differs, a lot here and a note number there.
                string stringResponse = ws.ConsultarNotaFiscal(envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item, stringRequest, VERSAO_ENVIO);

                nfsecomum.Log.WriteLine("RESPOSTA\r\n" + stringResponse);

                arqRequest = new MemoryStream(512000);
                bufferRequest = System.Text.Encoding.UTF8.GetBytes(stringResponse);
                arqRequest.Write(bufferRequest, 0, bufferRequest.Length);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);

                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno));
                nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno retornoCecam;
                retornoCecam = (nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno)serializer.Deserialize(arqRequest);

                // The prestador CPF/CNPJ is passed so the response converter can write the
                // per-note control file that cancellation later reads.
                nfsetipos.ConsultarNfseRpsResposta retornoGenerico = ConverteConsultarNfseRpsResposta(retornoCecam, envio.ConsultarNfseRpsEnvio.Prestador.CpfCnpj.Item);

                arqRequest = new MemoryStream(512000);
                serializerRequest = new XmlSerializer(typeof(nfsetipos.ConsultarNfseRpsResposta));
                serializerRequest.Serialize(arqRequest, retornoGenerico);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
                bufferRequest = new byte[arqRequest.Length];
                arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
                resposta = System.Text.Encoding.UTF8.GetString(bufferRequest);
                nfsecomum.Log.WriteLine("RESPOSTA convertida\r\n" + stringResponse);                
            }
        }

        /// <summary>
        /// Looks up a single note by number. ConverteConsultarNfseEnvio uses only the initial
        /// number for both ends of the range. Homologation returns a not-implemented reply.
        /// </summary>
        public void BeltaroConsultarNfse(nfsetipos.BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_cecam BeltaroConsultarNfse " + VERSAO);
            if (envio.Ambiente == "h")
            {
                resposta = nfsecomum.Rotinas.OperacaoNaoImplementada("ConsultarNfse");
            }
            else
            {
                // The configurator key comes from lotes\<CPF/CNPJ>, so at least one lot must have
                // been sent for this prestador first.
                nfse_ConsultaNota.ISSEConsultaNota dados = ConverteConsultarNfseEnvio(envio.ConsultarNfseFaixaEnvio);
                Stream arqRequest = new MemoryStream(512000);
                XmlSerializer serializerRequest = new XmlSerializer(typeof(nfse_ConsultaNota.ISSEConsultaNota));
                serializerRequest.Serialize(arqRequest, dados);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] bufferRequest = new byte[arqRequest.Length];
                arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
                string stringRequest = System.Text.Encoding.UTF8.GetString(bufferRequest);
                nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + stringRequest);

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(stringRequest);
                nfsecomum.ValidadorXml.ValidaXML("", "nfse_cecamConsultaNota.xsd", xmldoc);

                proxy_cecam.wsISSEletronico ws = new proxy_cecam.wsISSEletronico();

                ws.Url = url;
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                if (url.StartsWith("https"))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidaCertificado;
                    ws.ClientCertificates.Add(certificado);
                }

                // The request is sent under the prestador CPF/CNPJ taken from the range
                // consultation.
                string stringResponse = ws.ConsultarNotaFiscal(envio.ConsultarNfseFaixaEnvio.Prestador.CpfCnpj.Item, stringRequest, VERSAO_ENVIO);

                nfsecomum.Log.WriteLine("RESPOSTA\r\n" + stringResponse);

                arqRequest = new MemoryStream(512000);
                bufferRequest = System.Text.Encoding.UTF8.GetBytes(stringResponse);
                arqRequest.Write(bufferRequest, 0, bufferRequest.Length);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);

                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno));
                nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno retornoCecam;
                retornoCecam = (nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno)serializer.Deserialize(arqRequest);

                // Unlike the RPS lookup, this path does not write the per-note control file.
                nfsetipos.ConsultarNfseFaixaResposta retornoGenerico = ConverteConsultarNfseResposta(retornoCecam);

                arqRequest = new MemoryStream(512000);
                serializerRequest = new XmlSerializer(typeof(nfsetipos.ConsultarNfseFaixaResposta));
                serializerRequest.Serialize(arqRequest, retornoGenerico);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
                bufferRequest = new byte[arqRequest.Length];
                arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
                resposta = System.Text.Encoding.UTF8.GetString(bufferRequest);
                nfsecomum.Log.WriteLine("RESPOSTA convertida\r\n" + stringResponse);                
            }
        }

        /// <summary>
        /// Cancels a note using the configurator key and validation key stored by earlier sends or
        /// RPS lookups. If either control file cannot be read, ConverteCancelarNfseEnvio returns a
        /// request with only Versao and CNPJCPFPrestador in its header and no Filtro. That request
        /// then goes through the same serialize, validate and send steps.
        /// </summary>
        public void BeltaroCancelarNfse(nfsetipos.BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta)
        {
            nfsecomum.Log.WriteLine("plugin_cecam BeltaroCancelarNfse " + VERSAO);
            if (envio.Ambiente == "h")
            {
                resposta = nfsecomum.Rotinas.OperacaoNaoImplementada("CancelarNfse");
            }
            else
            {
                // The note number inside the request is expected to carry four leading characters
                // before the digits; see ConverteCancelarNfseEnvio.
                nfse_CancelaNFe.ISSECancelaNFe dados = ConverteCancelarNfseEnvio(envio.CancelarNfseEnvio);
                Stream arqRequest = new MemoryStream(512000);
                XmlSerializer serializerRequest = new XmlSerializer(typeof(nfse_CancelaNFe.ISSECancelaNFe));
                serializerRequest.Serialize(arqRequest, dados);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
                byte[] bufferRequest = new byte[arqRequest.Length];
                arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
                string stringRequest = System.Text.Encoding.UTF8.GetString(bufferRequest);
                nfsecomum.Log.WriteLine("ENVIO convertido\r\n" + stringRequest);

                XmlDocument xmldoc = new XmlDocument();
                xmldoc.LoadXml(stringRequest);
                nfsecomum.ValidadorXml.ValidaXML("", "nfse_cecamCancelaNFe.xsd", xmldoc);

                proxy_cecam.wsISSEletronico ws = new proxy_cecam.wsISSEletronico();

                ws.Url = url;
                System.Net.ServicePointManager.Expect100Continue = false;
                System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12 | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls;

                if (url.StartsWith("https"))
                {
                    System.Net.ServicePointManager.ServerCertificateValidationCallback = ValidaCertificado;
                    ws.ClientCertificates.Add(certificado);
                }
               
                // The CPF/CNPJ passed to the service comes from the note identification in the
                // cancellation request, not from a separate prestador field.
                string stringResponse = ws.CancelarNotaFiscalEletronica(envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item, stringRequest, VERSAO_ENVIO);

                nfsecomum.Log.WriteLine("RESPOSTA\r\n" + stringResponse);

                arqRequest = new MemoryStream(512000);
                bufferRequest = System.Text.Encoding.UTF8.GetBytes(stringResponse);
                arqRequest.Write(bufferRequest, 0, bufferRequest.Length);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);

                XmlSerializer serializer = new System.Xml.Serialization.XmlSerializer(typeof(nfse_CancelaNFeRetorno.ISSECancelaNFeRetorno));
                nfse_CancelaNFeRetorno.ISSECancelaNFeRetorno retornoCecam;
                retornoCecam = (nfse_CancelaNFeRetorno.ISSECancelaNFeRetorno)serializer.Deserialize(arqRequest);

                // envio is passed so the success confirmation can echo the requested note's
                // identification back to the caller.
                nfsetipos.CancelarNfseResposta retornoGenerico = ConverteCancelarNfseResposta(retornoCecam, envio);

                arqRequest = new MemoryStream(512000);
                serializerRequest = new XmlSerializer(typeof(nfsetipos.CancelarNfseResposta));
                serializerRequest.Serialize(arqRequest, retornoGenerico);
                arqRequest.Seek(0, System.IO.SeekOrigin.Begin);
                bufferRequest = new byte[arqRequest.Length];
                arqRequest.Read(bufferRequest, 0, (int)arqRequest.Length);
                resposta = System.Text.Encoding.UTF8.GetString(bufferRequest);

                nfsecomum.Log.WriteLine("RESPOSTA convertida\r\n" + stringResponse);
            }
        }

        /// <summary>
        /// Returns the not-implemented reply for this operation without using any of its arguments.
        /// </summary>
        private string ConsultarSituacaoLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado)
        {
            return nfsecomum.Rotinas.OperacaoNaoImplementada("ConsultarSituacaoLoteRps");
        }

#region "Funcoes de Ajuda"

        /// <summary>
        /// Maps null to an empty string so XmlSerializer writes the element (empty) instead of
        /// leaving it out; any other value, including whitespace, passes through.
        /// </summary>
        private string MudaNullVazio(string psDado)
        {
            if (psDado == null)
            {
                return "";
            }
            return psDado;
        }

        /// <summary>
        /// Truncates to at most piTam characters and maps null to empty. Example: a 45-character
        /// bairro with piTam 40 keeps its first 40 characters; a 12-character one is returned
        /// unchanged. Length counts UTF-16 chars, not bytes.
        /// </summary>
        private string  FormataTamanho(string psDado,int piTam)
        {
            if (psDado == null)
                return "";
            if (psDado.Length > piTam)
                return psDado.Substring(0, piTam);
            return psDado;
        }
#endregion

        /// <summary>
        /// Builds a request with exactly one DadosNotaFiscal taken from ListaRps[0]; further RPS in
        /// the lot are not converted. ListaRps, Servico.Valores,
        /// ComplementoLote.DadosPrestador.Endereco and at least one ComplementoServicos entry must
        /// be present. Otherwise a NullReferenceException or IndexOutOfRangeException is thrown.
        /// </summary>
        private nfse_NFEletronica.NFEEletronica ConverteEnviarLoteRpsEnvio(nfsetipos.BeltaroEnviarLoteRpsEnvio orig)
        {
            nfsetipos.tcLoteRps origDados = orig.EnviarLoteRpsEnvio.LoteRps;
            nfse_NFEletronica.NFEEletronica envio = new nfse_NFEletronica.NFEEletronica();
            envio.Header = new nfse_NFEletronica.NFEEletronicaHeader();

            envio.Header.Versao = VERSAO_ENVIO;
            envio.Header.CNPJCPFPrestador = origDados.CpfCnpj.Item;
            // Key taken from the lot's complementos; it is an empty string when none is named
            // chaveconfigurador.
            envio.Header.Chave = BuscaChaveConfigurador(orig);

            envio.DadosNotaFiscal = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscal[1];
            envio.DadosNotaFiscal[0] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscal();
            nfse_NFEletronica.NFEEletronicaDadosNotaFiscal orignf = envio.DadosNotaFiscal[0];

            // The RPS number goes into ID exactly as received, without the long conversion used
            // for control file names.
            orignf.ID = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero;
            orignf.NumeroNF = "0000000000"; //Numero do quando e NF substituta
            orignf.SituacaoNF = "N";
            orignf.TipoNF = "P";

            nfsecomum.Log.WriteLine("TOMADOR NULO " + (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador == null));
            // With a tomador, its fields are copied and some normalized. Bairro is cut to 40
            // characters, the CEP is formatted as 00000-000, and a null complemento or e-mail
            // becomes an empty string. Contato may be null, hence the ?. before Email.
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador != null)
            {
                orignf.CNPJCPFTomador = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.IdentificacaoTomador.CpfCnpj.Item;
                orignf.NomeTomador = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.RazaoSocial;
                // Unknown or missing state codes fall back to TO inside SelecionaUfTomador.
                orignf.UFTomador = SelecionaUfTomador(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Uf);
                orignf.CidadeTomador = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.CodigoMunicipio.ToString();
                orignf.EnderecoTomador = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Endereco;
                orignf.NumeroTomador = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Numero;
                orignf.ComplementoTomador = MudaNullVazio(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Complemento);
                orignf.BairroTomador = FormataTamanho(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Bairro,40);
                orignf.CEPTomador = FormataCep(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Cep);
                orignf.EmailTomador = MudaNullVazio(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Contato?.Email);
            }
            else
            {
                // Without a tomador, constant placeholder values fill the tomador fields,
                // including a zero city code and a zero CEP; UFTomador is left unassigned.
                orignf.CNPJCPFTomador = "11111111111";
                orignf.NomeTomador = "";
                orignf.CidadeTomador = "0000000";
                orignf.EnderecoTomador = "";
                orignf.NumeroTomador = "";
                orignf.ComplementoTomador = "";
                orignf.BairroTomador = "";
                orignf.CEPTomador = "00000-000";
                orignf.EmailTomador = "";
            }
            // All complementos' Observacao values are concatenated with no separator and cut to
            // 200 characters. Example: "abc" and "def" give "abcdef". A null Observacao adds
            // nothing, since string concatenation treats null as empty.
            if (orig.ComplementoRps != null)
            {
                string observacaoRps = "";

                for (int i = 0; i < orig.ComplementoRps.Length; i++)
                {
                    observacaoRps+=orig.ComplementoRps[i].Observacao;
                }
                if (observacaoRps.Length > 200)
                    orignf.Observacao = observacaoRps.Substring(0, 200);
                else
                    orignf.Observacao = observacaoRps;

            }
            else
            {
                orignf.Observacao = "";
            }
            // The substitute note field gets the same zero-filled value as NumeroNF above.
            orignf.NFSubstituta = "0000000000"; // Numero da NF quando é substituta

            // The Simples Nacional rate is filled only when OptanteSimplesNacional is 1; otherwise
            // the field is left unassigned.
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.OptanteSimplesNacional == 1)
            {
                orignf.ValorAliquotaSimplesNacional = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.Aliquota;
            }

            // Place-of-service address fields start with placeholders and are overwritten only in
            // the third branch below, which copies the tomador's address.
            orignf.CidadeLocalPrestacao = "0000000";
            orignf.EnderecoLocalPrestacao = "";
            orignf.NumeroLocalPrestacao = "";
            orignf.ComplementoLocalPrestacao = "";
            orignf.BairroLocalPrestacao = "";
            orignf.CEPLocalPrestacao = "00000-000";

            // Three cases for the place of service. When the service municipality equals the
            // prestador's, Item1 is used with the prestador's address. With no tomador, Item4
            // carries only the service municipality and rate. Otherwise Item4 is described by the
            // tomador's address. The order matters: the third branch dereferences Tomador, so the
            // null check must come before it.
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.CodigoMunicipio == orig.ComplementoLote.DadosPrestador.Endereco.CodigoMunicipio)
            {
                orignf.LocalPrestacao = nfse_NFEletronica.NFEEletronicaDadosNotaFiscalLocalPrestacao.Item1;
                orignf.DescricaoLocalPrestacao = orig.ComplementoLote.DadosPrestador.Endereco.Endereco;
                orignf.DescricaoLocalPrestacaoComplementar = MudaNullVazio(orig.ComplementoLote.DadosPrestador.Endereco.Complemento);
            }
            else if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador == null)
            {
                //sem tomador o local de prestacao fica so com o municipio do servico
                orignf.LocalPrestacao = nfse_NFEletronica.NFEEletronicaDadosNotaFiscalLocalPrestacao.Item4;
                // Only the municipality code and rate are set in this case; the address fields
                // keep the placeholders assigned above.
                orignf.DescricaoLocalPrestacaoComplementar = "";
                orignf.CidadeLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.CodigoMunicipio.ToString();
                orignf.ValorAliquotaLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.Aliquota;
            }
            else
            {
                orignf.LocalPrestacao = nfse_NFEletronica.NFEEletronicaDadosNotaFiscalLocalPrestacao.Item4;
                orignf.DescricaoLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Endereco;
                orignf.DescricaoLocalPrestacaoComplementar = MudaNullVazio(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Complemento);
                orignf.UFLocalPrestacao = SelecionaUfLocalPrestacao(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Uf);
                orignf.CidadeLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.CodigoMunicipio.ToString();
                 orignf.ValorAliquotaLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.Aliquota;
                orignf.EnderecoLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Endereco;
                orignf.NumeroLocalPrestacao = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Numero;
                // Complemento is cut to 30 characters and bairro to 40; FormataTamanho already
                // turns a null complemento into an empty string.
                orignf.ComplementoLocalPrestacao = FormataTamanho(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Complemento, 30);
                orignf.BairroLocalPrestacao = FormataTamanho(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Bairro, 40);
                orignf.CEPLocalPrestacao = FormataCep(origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Tomador.Endereco.Cep);
            }

            // TipoDocumento comes from the local integrador_nfse.xml configuration for this
            // CPF/CNPJ, defaulting to 003 when nothing matches.
            orignf.TipoDocumento = BuscaTipoDocumento(origDados.CpfCnpj.Item);

            //apenas um item nota fiscal(servico), concatenando todas as discriminacoes com "; " entre elas.
            orignf.DadosItensNotaFiscal = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosItensNotaFiscal();
            // Only one item is sent. Its activity code comes from the first RPS and its text
            // merges every ComplementoServicos entry.
            orignf.DadosItensNotaFiscal.ItemAtividade=origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.CodigoTributacaoMunicipio.ToString();
            // Example with two services "A"/"obs1" and "B"/"obs2": the text becomes "A obs1; B
            // obs2", then is cut to 1800 characters. A null Observacao leaves a trailing space
            // before the separator.
            string discriminacao = orig.ComplementoServicos[0].Servico.Discriminacao+" "+orig.ComplementoServicos[0].Observacao;

            for (int j = 1; j< orig.ComplementoServicos.Length; j++)
            {
                 discriminacao += "; "+ orig.ComplementoServicos[j].Servico.Discriminacao + " " + orig.ComplementoServicos[j].Observacao;
            }
            orignf.DadosItensNotaFiscal.TextoItem = FormataTamanho(discriminacao,1800);
            // The item value is the service value minus both discounts. Example: 1000.00 with
            // 50.00 unconditional and 25.00 conditional discount gives 925.00.
            orignf.DadosItensNotaFiscal.ValorItem = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorServicos - origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoIncondicionado - origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.DescontoCondicionado;
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.IssRetido == 1)
            {
                orignf.DadosItensNotaFiscal.Retido = nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosItensNotaFiscalRetido.S;
            }
            else
            {
                orignf.DadosItensNotaFiscal.Retido = nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosItensNotaFiscalRetido.N;
            }
            // Country code 1058 is written as the word Brasil; any other code is sent as the raw
            // code.
            if (orig.ComplementoServicos[0].Servico.CodigoPais == "1058")
            {
                orignf.DadosItensNotaFiscal.Pais = "Brasil";
            }
            else
            {
                orignf.DadosItensNotaFiscal.Pais = orig.ComplementoServicos[0].Servico.CodigoPais;
            }
            // Taxes are counted first so the array gets exactly one slot per tax sent. These six
            // conditions must stay identical to the ones in the fill block below, or slots end up
            // null or the index overflows. Example: PIS 6.50, COFINS 30.00 and a non-withheld ISS
            // give qtdImpostos 2.
            int qtdImpostos = 0;
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis > 0)
            {
                qtdImpostos++;
            }
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll > 0)
            {
                qtdImpostos++;
            }
            // ISS counts only when it is withheld (IssRetido 1); a positive but non-withheld ISS
            // is not listed as a tax.
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIss > 0 && origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.IssRetido == 1)
            {
                qtdImpostos++;
            }
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins > 0)
            {
                qtdImpostos++;
            }
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss > 0)
            {
                qtdImpostos++;
            }
            if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr > 0)
            {
                qtdImpostos++;
            }

            // With no positive tax the array stays unassigned, so no tax element is serialized.
            if (qtdImpostos > 0)
            {
                orignf.DadosImpostosNotaFiscal = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal[qtdImpostos];

                // cont walks the slots in the fixed order PIS, CSLL, ISS, COFINS, INSS, IRRF. In
                // the example above, PIS lands in slot 0 and COFINS in slot 1.
                int cont = 0;
                if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis > 0)
                {
                    orignf.DadosImpostosNotaFiscal[cont] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal();
                    orignf.DadosImpostosNotaFiscal[cont].Imposto = "PIS";
                    orignf.DadosImpostosNotaFiscal[cont].ValorImposto = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorPis;
                    cont++;
                }
                if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll > 0)
                {
                    orignf.DadosImpostosNotaFiscal[cont] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal();
                    orignf.DadosImpostosNotaFiscal[cont].Imposto = "CSLL";
                    orignf.DadosImpostosNotaFiscal[cont].ValorImposto = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCsll;
                    cont++;
                }
                if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIss > 0 && origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.IssRetido == 1)
                {
                    orignf.DadosImpostosNotaFiscal[cont] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal();
                    orignf.DadosImpostosNotaFiscal[cont].Imposto = "ISS";
                    orignf.DadosImpostosNotaFiscal[cont].ValorImposto = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIss;
                    cont++;
                }
                if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins > 0)
                {
                    orignf.DadosImpostosNotaFiscal[cont] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal();
                    orignf.DadosImpostosNotaFiscal[cont].Imposto = "COFINS";
                    orignf.DadosImpostosNotaFiscal[cont].ValorImposto = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorCofins;
                    cont++;
                }
                if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss > 0)
                {
                    orignf.DadosImpostosNotaFiscal[cont] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal();
                    orignf.DadosImpostosNotaFiscal[cont].Imposto = "INSS";
                    orignf.DadosImpostosNotaFiscal[cont].ValorImposto = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorInss;
                    cont++;
                } 
                if (origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr > 0)
                {
                    orignf.DadosImpostosNotaFiscal[cont] = new nfse_NFEletronica.NFEEletronicaDadosNotaFiscalDadosImpostosNotaFiscal();
                    orignf.DadosImpostosNotaFiscal[cont].Imposto = "IRRF";
                    orignf.DadosImpostosNotaFiscal[cont].ValorImposto = origDados.ListaRps[0].InfDeclaracaoPrestacaoServico.Servico.Valores.ValorIr;
                    cont++;
                }
            }
            return envio;
        }

        //preenchendo nfse de retorno com dados de retorno e com os oriundos da integradora
        private nfsetipos.EnviarLoteRpsResposta ConverteEnviarLoteRpsResposta(nfse_Retorno.Retorno orig, nfsetipos.BeltaroEnviarLoteRpsEnvio envio)
        {
            //criando diretorio para deixar controle do lote para ser usado na consulta posteriormente
            if (!Directory.Exists("lotes"))
            {
                // The path is relative, so the folder is created under the process's current
                // directory; every control file read elsewhere uses the same lotes\ prefix.
                Directory.CreateDirectory("lotes");
            }

            // Besides mapping the reply, this persists state for later calls. lotes\<CPF/CNPJ>
            // holds the configurator key. lotes\<CPF/CNPJ>.<series>.<RPS number> holds either
            // "erro" followed by code and message lines, or "ok" followed by RPS number, series,
            // note number, lot, ID, emission date and validation key. LeArquivoControle and
            // ConverteConsultarNfseRpsEnvio read them back in that order.
            string pathArquivo;
            StreamWriter sw;
            pathArquivo = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item;
            // The key file is rewritten on every send, so consultations and cancellation use the
            // key from the most recent lot of this CPF/CNPJ.
            sw = new StreamWriter("lotes\\" + pathArquivo);
            sw.WriteLine(BuscaChaveConfigurador(envio));
            sw.Close();

            // numrps doubles as the Protocolo returned to the caller and as the file-name suffix,
            // so BeltaroConsultarLoteRps can find the file from the protocol alone.
            string numrps = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie + "." + long.Parse(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero);
            pathArquivo = envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item +"."+ numrps;
            // Opened before the reply is inspected and overwritten if it exists, so resending the
            // same RPS replaces the earlier result.
            sw = new StreamWriter("lotes\\"+pathArquivo);

            

            nfsetipos.ListaMensagemRetorno origLista = new nfsetipos.ListaMensagemRetorno();
            nfsetipos.EnviarLoteRpsResposta dest = new nfsetipos.EnviarLoteRpsResposta();
            //Itens respostas para os retornos de erro (1) e ok(3)
            if (orig.Erro!=null)
            {
                // An error reply carries only the message list; a success reply has three items:
                // lot number, receipt date and protocol.
                dest.Items = new Object[1];
                dest.ItemsElementName = new nfsetipos.ItemsChoiceType3[1];
            }
            else
            {
                dest.Items = new Object[3];
                dest.ItemsElementName = new nfsetipos.ItemsChoiceType3[3];
            }

            // Runs once with i = 0, so only the first note of the reply is recorded in the control
            // file and the per-note file.
            for (int i = 0; i < 1; i++)
            {
                if (orig.Erro != null)
                {
                    dest.ItemsElementName[i] = nfsetipos.ItemsChoiceType3.ListaMensagemRetorno;
                    dest.Items[i] = new nfsetipos.ListaMensagemRetorno();
                    ConverteListaMensagemRetornoEnvio(orig, (nfsetipos.ListaMensagemRetorno)dest.Items[i]);

                    origLista = (nfsetipos.ListaMensagemRetorno)dest.Items[i];
                    // Error layout: the line "erro", then one code line and one message line per
                    // message. LeArquivoControle reads at most ten such pairs back.
                    sw.WriteLine("erro");
                    for (int j = 0; j <= origLista.MensagemRetorno.Length - 1; j++ )
                    {
                        sw.WriteLine(origLista.MensagemRetorno[j].Codigo);
                        sw.WriteLine(origLista.MensagemRetorno[j].Mensagem);
                    }
                    
                }
                else
                {
                    // Each pass fills slot j with the lot number and re-sets slots 1 and 2. With
                    // one returned note, j is 0 and the three slots end up lot, receipt date and
                    // protocol.
                    for (int j = 0; j < orig.NotaFiscal.Length; j++)
                    {
                        dest.ItemsElementName[j] = nfsetipos.ItemsChoiceType3.NumeroLote;
                        // Homologation reports the request's own lot number; production reports
                        // the lot returned by the service.
                        if (envio.Ambiente == "h")
                        {
                            dest.Items[j] = envio.EnviarLoteRpsEnvio.LoteRps.NumeroLote;
                        }
                        else
                        {
                            dest.Items[j] = orig.NotaFiscal[j].Lote.ToString();
                        }
                        
                        // The receipt date is the RPS emission date from the request, not a time
                        // from the service.
                        dest.ItemsElementName[1] = nfsetipos.ItemsChoiceType3.DataRecebimento;
                        dest.Items[1] = envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.DataEmissao;
                        dest.ItemsElementName[2] = nfsetipos.ItemsChoiceType3.Protocolo;
                        dest.Items[2] = numrps;
                    }
                    // Success layout, read line by line elsewhere: ok, RPS number without leading
                    // zeros, series, note number, lot, ID, emission date as yyyy-MM-ddTHH:mm:ss,
                    // validation key.
                    sw.WriteLine("ok");
                    sw.WriteLine(long.Parse(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Numero));
                    sw.WriteLine(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.IdentificacaoRps.Serie);
                    sw.WriteLine(orig.NotaFiscal[i].NumeroNF);
                    sw.WriteLine(orig.NotaFiscal[0].Lote);
                    sw.WriteLine(orig.NotaFiscal[i].ID);
                    sw.WriteLine(envio.EnviarLoteRpsEnvio.LoteRps.ListaRps[0].InfDeclaracaoPrestacaoServico.Rps.DataEmissao.ToString("yyyy-MM-ddTHH:mm:ss"));
                    sw.WriteLine(orig.NotaFiscal[i].ChaveValidacao);
                    sw.Close();
                    // Also writes lotes\<CPF/CNPJ>.nro.<note number>, which cancellation reads for
                    // the validation key.
                    SalvaArqChaveValidacao(envio.EnviarLoteRpsEnvio.LoteRps.CpfCnpj.Item, orig.NotaFiscal[i].NumeroNF.ToString(), orig.NotaFiscal[i].ID, orig.NotaFiscal[i].ChaveValidacao);
                }
            }
            // Closes the writer on the error path; on the success path it was already closed
            // above, and repeating Close has no effect.
            sw.Close();

            return dest;
        }

        /// <summary>
        /// Maps a consultation reply to a lot response. Errors give Situacao 3 with the messages;
        /// note data gives Situacao 4 with only the first note. When neither is present, only a log
        /// line is written and the response is returned with no Item.
        /// </summary>
        public nfsetipos.ConsultarLoteRpsResposta ConverteConsultarLoteRpsResposta(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno orig)
        {
            nfsetipos.ConsultarLoteRpsResposta resposta = new nfsetipos.ConsultarLoteRpsResposta();
            if (orig.Erro != null) //Retorno de erro
            {
                resposta.Situacao = 3;
                resposta.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoConsRps(orig, (nfsetipos.ListaMensagemRetorno)resposta.Item);
            }
            else
            {
                // Only DadosNotaFiscal[0] is converted even if the service returned several notes.
                if (orig.DadosNotaFiscal != null)//Retorno de Dados da nota, caso exista mais de uma preencher uma lista.
                {
                    resposta.Situacao = 4;
                    resposta.Item = new nfsetipos.ConsultarLoteRpsRespostaListaNfse();
                    nfsetipos.tcCompNfse[] auxlista = new nfsetipos.tcCompNfse[1];
                    auxlista[0] = new nfsetipos.tcCompNfse();
                    auxlista[0].Nfse = new nfsetipos.tcNfse();
                    auxlista[0].Nfse.versao = "2.00";
                    auxlista[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                    nfsetipos.tcInfNfse nfseDest = auxlista[0].Nfse.InfNfse;
                    ConverteNfse(orig.DadosNotaFiscal[0], nfseDest);
                    ((nfsetipos.ConsultarLoteRpsRespostaListaNfse)resposta.Item).CompNfse = auxlista;
                }
                else
                {
                    nfsecomum.Log.WriteLine("ERRO: resposta não identificada");
                }
            }
            return resposta;
        }

        /// <summary>
        /// Builds a consultation filtered by lot. The key comes from lotes\&lt;CPF/CNPJ&gt; and the
        /// lot from the RPS control file. Read failures are only logged, so the request can leave
        /// Chave unset or Lote unassigned.
        /// </summary>
        public nfse_ConsultaNota.ISSEConsultaNota ConverteConsultarNfseRpsEnvio(nfsetipos.ConsultarNfseRpsEnvio orig)
        {
            nfse_ConsultaNota.ISSEConsultaNota envio = new nfse_ConsultaNota.ISSEConsultaNota();
            envio.Header = new nfse_ConsultaNota.ISSEConsultaNotaHeader();

            envio.Header.Versao = VERSAO_ENVIO;
            envio.Header.CNPJCPFPrestador = orig.Prestador.CpfCnpj.Item;
            //---- preencher dados de controle da chave
            string pathArquivo = "lotes\\" + orig.Prestador.CpfCnpj.Item;
            string chaveConfigurador;

            // A missing key file leaves Header.Chave unassigned; the lookup continues.
            try
            {
                //lendo o BD para pegar chave do configurador
                StreamReader sr;
                sr = new StreamReader(pathArquivo);
                chaveConfigurador = sr.ReadLine();
                sr.Close();
                envio.Header.Chave = chaveConfigurador;
            }
            catch
            {
                nfsecomum.Log.WriteLine("ERRO: ao ler arquivo de controle para pegar chave " + pathArquivo);
            }

            // The same name the send path builds: series plus the number parsed as long. A
            // non-numeric RPS number throws here, outside any try.
            pathArquivo = pathArquivo + "." + orig.IdentificacaoRps.Serie + "." + long.Parse(orig.IdentificacaoRps.Numero);
            string lote = "";

            try
            {
                //lendo o BD para pegar o numero do lote
                StreamReader sr;
                sr = new StreamReader(pathArquivo);
                string linha= sr.ReadLine();
                // On an ok file, the RPS number, series and note number lines are skipped and the
                // fifth line is taken as the lot. Example file: ok, 42, A, 1234, 987 gives lote
                // 987.
                if (linha == "ok")
                {
                    linha = sr.ReadLine();
                    linha = sr.ReadLine();
                    linha = sr.ReadLine();
                    lote = sr.ReadLine();
                }
                else
                {
                    // An erro file leaves lote empty, so decimal.Parse below fails and that is
                    // logged too.
                    nfsecomum.Log.WriteLine("ERRO: arquivo " + pathArquivo + " com erro no retorno.");
                }
                    
                sr.Close();
            }
            catch
            {
                nfsecomum.Log.WriteLine("ERRO: ao ler arquivo de controle \"" + pathArquivo + "\" para consultar por RPS");
            }

            // Note numbers, reference and document type are sent as zeros, leaving the lot as the
            // only non-zero criterion.
            envio.Filtro = new nfse_ConsultaNota.ISSEConsultaNotaFiltro();

            envio.Filtro.NumeroNFInicial = 0;
            envio.Filtro.NumeroNFFinal = 0;            
            envio.Filtro.Referencia = "000000";
            envio.Filtro.TipoDocumento = "000";
            try
            {
                envio.Filtro.Lote = decimal.Parse(lote);
            }
            catch
            {
                nfsecomum.Log.WriteLine("ERRO: ao converter o número do lote \"" + lote + "\" do arquivo de controle: \"" + pathArquivo + "\"");
            }

            return envio;
        }

        /// <summary>
        /// Maps only the first returned note. Before mapping, it refreshes
        /// lotes\&lt;CPF/CNPJ&gt;.nro.&lt;note number&gt; with the reply's lot and validation key
        /// so a later cancellation finds them. An empty reply is only logged and returns a response
        /// with no Item.
        /// </summary>
        public nfsetipos.ConsultarNfseRpsResposta ConverteConsultarNfseRpsResposta(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno orig, string psCnpjPrestador)
        {
            nfsetipos.ConsultarNfseRpsResposta resposta = new nfsetipos.ConsultarNfseRpsResposta();
            if (orig.Erro != null) //Retorno de erro
            {
                resposta.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoRps(orig, (nfsetipos.ListaMensagemRetorno)resposta.Item);
            }
            else
            {
                if (orig.DadosNotaFiscal != null)//Retorno de Dados da nota, caso exista mais de uma preencher uma lista.
                {
                    nfsetipos.tcCompNfse auxCompNfse = new nfsetipos.tcCompNfse();
                    auxCompNfse.Nfse = new nfsetipos.tcNfse();
                    auxCompNfse.Nfse.InfNfse = new nfsetipos.tcInfNfse();
                    nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetornoDadosNotaFiscal auxorigDados = orig.DadosNotaFiscal[0];

                    nfsetipos.tcInfNfse auxnfseDest = auxCompNfse.Nfse.InfNfse;

                    // Writing here needs the lotes folder, which only a previous send creates.
                    SalvaArqChaveValidacao(psCnpjPrestador, auxorigDados.NumeroNF.ToString(), auxorigDados.Lote, auxorigDados.ChaveValidacao);

                    ConverteNfse(auxorigDados, auxnfseDest);
                    resposta.Item = auxCompNfse;
                }
                else
                {
                    nfsecomum.Log.WriteLine("ERRO: retorno vazio");
                }
            }

            return resposta;
        }

        /// <summary>
        /// Queries by note number. The first four characters of NumeroNfseInicial are dropped and
        /// the rest is parsed, so the configurator key file must also exist for the prestador.
        /// </summary>
        public nfse_ConsultaNota.ISSEConsultaNota ConverteConsultarNfseEnvio(nfsetipos.ConsultarNfseFaixaEnvio orig)
        {
            nfse_ConsultaNota.ISSEConsultaNota envio = new nfse_ConsultaNota.ISSEConsultaNota();
            envio.Header = new nfse_ConsultaNota.ISSEConsultaNotaHeader();

            envio.Header.Versao = VERSAO_ENVIO;
            envio.Header.CNPJCPFPrestador = orig.Prestador.CpfCnpj.Item;
            //---- preencher dados de controle da chave
            string pathArquivo = "lotes\\" + orig.Prestador.CpfCnpj.Item;
            string chaveConfigurador;

            try
            {
                //lendo o BD para pegar chave do configurador
                StreamReader sr;
                sr = new StreamReader(pathArquivo);
                chaveConfigurador = sr.ReadLine();
                sr.Close();
                envio.Header.Chave = chaveConfigurador;
            }
            catch
            {
                nfsecomum.Log.WriteLine("ERRO: ao ler arquivo de controle para pegar chave " + pathArquivo);
            }

            envio.Filtro = new nfse_ConsultaNota.ISSEConsultaNotaFiltro();

            // Example: "XXXX0000123" becomes "0000123" and then 123. A string shorter than four
            // characters, or a non-numeric remainder, throws.
            envio.Filtro.NumeroNFInicial = decimal.Parse(orig.Faixa.NumeroNfseInicial.Substring(4));
            // The final number copies the initial one, so the range covers a single note.
            envio.Filtro.NumeroNFFinal = envio.Filtro.NumeroNFInicial;
            envio.Filtro.Referencia = "000000";
            envio.Filtro.TipoDocumento = "000";
            // Lot 0 with zero reference and document type leaves the note number as the criterion.
            envio.Filtro.Lote = 0;

            return envio;
        }


        /// <summary>
        /// Errors become a message list; otherwise only the first returned note is mapped. When the
        /// reply has neither, Item is left unset.
        /// </summary>
        public nfsetipos.ConsultarNfseFaixaResposta ConverteConsultarNfseResposta(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno orig)
        {
            nfsetipos.ConsultarNfseFaixaResposta resposta = new nfsetipos.ConsultarNfseFaixaResposta();
            if (orig.Erro != null) //Retorno de erro
            {
                resposta.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoConsNum(orig, (nfsetipos.ListaMensagemRetorno)resposta.Item);
            }
            else if (orig.DadosNotaFiscal != null) //Retorno de Dados da nota, caso exista mais de uma preencher uma lista.
            {                
                resposta.Item = new nfsetipos.ConsultarNfseFaixaRespostaListaNfse();
                nfsetipos.tcCompNfse[] auxlista = new nfsetipos.tcCompNfse[1];
                auxlista[0] = new nfsetipos.tcCompNfse();
                auxlista[0].Nfse = new nfsetipos.tcNfse();
                auxlista[0].Nfse.versao = "2.00";
                auxlista[0].Nfse.InfNfse = new nfsetipos.tcInfNfse();
                nfsetipos.tcInfNfse nfseDest = auxlista[0].Nfse.InfNfse;
                ConverteNfse(orig.DadosNotaFiscal[0], nfseDest);
                ((nfsetipos.ConsultarNfseFaixaRespostaListaNfse)resposta.Item).CompNfse = auxlista;
            }
            return resposta;
        }

        /// <summary>
        /// Needs two control files: lotes\&lt;CPF/CNPJ&gt; for the configurator key and
        /// lotes\&lt;CPF/CNPJ&gt;.nro.&lt;note&gt; for the validation key. If either read fails, it
        /// returns early with only the header version and CPF/CNPJ filled.
        /// </summary>
        public nfse_CancelaNFe.ISSECancelaNFe ConverteCancelarNfseEnvio(nfsetipos.CancelarNfseEnvio orig)
        {
            nfse_CancelaNFe.ISSECancelaNFe envio = new nfse_CancelaNFe.ISSECancelaNFe();
            envio.Header = new nfse_CancelaNFe.ISSECancelaNFeHeader();

            envio.Header.Versao = VERSAO_ENVIO;
            envio.Header.CNPJCPFPrestador = orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;

            //preenchendo header de cancelar nota com chave de acesso ao BD para cancelar nota

            string pathArquivo = "lotes\\" + orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;
            string chaveConfigurador = "";

            try
            {
                //lendo o BD para pegar chave do configurador
                StreamReader sr;
                sr = new StreamReader(pathArquivo);
                chaveConfigurador = sr.ReadLine();
                sr.Close();
            }
            catch
            {
                nfsecomum.Log.WriteLine("ERRO: ao ler arquivo de controle para pegar chave " + pathArquivo);
                //termina execução sem cancelar a nota caso arquivo de controle não seja encontrado
                return envio;

            }

            // The note number is the request's Numero minus its first four characters, parsed as
            // int to match the name SalvaArqChaveValidacao builds. Example: "XXXX00000000123"
            // gives the suffix .nro.123. Values beyond int range throw.
            pathArquivo = "lotes\\" + orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item + "." + "nro." + int.Parse(orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Substring(4));
            string chaveValidacao = "";

            try
            {
                //lendo o BD para pegar chave de Validacao
                StreamReader sr;
                sr = new StreamReader(pathArquivo);
                // The first line of the .nro file is the lot and is skipped; the validation key is
                // on the second.
                sr.ReadLine();
                chaveValidacao = sr.ReadLine();
                sr.Close();
            }
            catch
            {
                nfsecomum.Log.WriteLine("ERRO: ao ler arquivo de controle para pegar Chave de Validacao" + pathArquivo);
                //termina execução sem cancelar a nota caso arquivo de controle não seja encontrado
                return envio;
            }

            // Chave is set only after both files were read, so an early return leaves it
            // unassigned.
            envio.Header.Chave = chaveConfigurador;

            envio.Filtro = new nfse_CancelaNFe.ISSECancelaNFeFiltro();

            // The same digits are parsed as decimal here for the request filter.
            envio.Filtro.NumeroNF = decimal.Parse(orig.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Substring(4));
            envio.Filtro.ChaveValidacao = chaveValidacao;
            envio.Filtro.MotivoCancelamento = "Erro no preenchimento da nota."; // este campo e obrigatorio

            return envio;
        }

        /// <summary>
        /// On success, builds a confirmation that echoes the requested identification, fixes the
        /// cancellation code at 2 and stamps the current local time. The note number is rebuilt
        /// from the reply.
        /// </summary>
        public nfsetipos.CancelarNfseResposta ConverteCancelarNfseResposta(nfse_CancelaNFeRetorno.ISSECancelaNFeRetorno orig, nfsetipos.BeltaroCancelarNfseEnvio envio)
        {
            nfsetipos.CancelarNfseResposta resposta = new nfsetipos.CancelarNfseResposta();
            if (orig.Erro != null) //Retorno de erro
            {
                resposta.Item = new nfsetipos.ListaMensagemRetorno();
                ConverteListaMensagemRetornoCanc(orig, (nfsetipos.ListaMensagemRetorno)resposta.Item);
            }
            else
            {
                // A single cancellation entry is returned, matching the single note sent for
                // cancellation.
                nfsetipos.RetCancelamento auxretCancelamento = new nfsetipos.RetCancelamento();
                auxretCancelamento.NfseCancelamento = new nfsetipos.tcCancelamentoNfse[1];
                auxretCancelamento.NfseCancelamento[0] = new nfsetipos.tcCancelamentoNfse();
                auxretCancelamento.NfseCancelamento[0].versao = "2.00";
                nfsetipos.tcConfirmacaoCancelamento confirmacaoCancelamento = new nfsetipos.tcConfirmacaoCancelamento();
                confirmacaoCancelamento.Pedido = new nfsetipos.tcPedidoCancelamento();
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento = new nfsetipos.tcInfPedidoCancelamento();

                //codigo de cancelamento fixado como 2 (cliente)
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.CodigoCancelamento = 2;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.CodigoCancelamentoSpecified = true;

                //Identificação da Nota Fiscal.
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse = new nfsetipos.tcIdentificacaoNfse();

                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj = new nfsetipos.tcCpfCnpj();
                // Always tagged as CNPJ, whatever the length of the copied value.
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.ItemElementName = nfsetipos.ItemChoiceType.Cnpj;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CpfCnpj.Item;

                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.InscricaoMunicipal;
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.CodigoMunicipio;
                //numero da nota completado a esquerda com "0" ate 11 digitos, precedido dos 4 primeiros caracteres do numero enviado
                string id = envio.CancelarNfseEnvio.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero.Substring(0, 4) + orig.NotaFiscal.NumeroNF.ToString().PadLeft(11, '0');
                // Example: request number "XXXX00000000123" and reply NumeroNF 123 give
                // "XXXX00000000123" again: four prefix characters plus 11 padded digits.
                confirmacaoCancelamento.Pedido.InfPedidoCancelamento.IdentificacaoNfse.Numero = id;

                // The confirmation time is the local clock at conversion, not a time taken from
                // the service reply.
                confirmacaoCancelamento.DataHora = DateTime.Now;

                auxretCancelamento.NfseCancelamento[0].Confirmacao = confirmacaoCancelamento;
                resposta.Item = auxretCancelamento;
            }

            return resposta;
        }

        /// <summary>
        /// Builds a lot-filtered consultation from an explicit lot number. Unlike the other
        /// builders, it does not catch a missing key file, so the file-open exception reaches the
        /// caller.
        /// </summary>
        public nfse_ConsultaNota.ISSEConsultaNota ConverteConsultarLoteRpsEnvio(nfsetipos.ConsultarLoteRpsEnvio orig, int piLote)
        {
            nfse_ConsultaNota.ISSEConsultaNota envio = new nfse_ConsultaNota.ISSEConsultaNota();
            envio.Header = new nfse_ConsultaNota.ISSEConsultaNotaHeader();

            envio.Header.Versao = VERSAO_ENVIO;
            envio.Header.CNPJCPFPrestador = orig.Prestador.CpfCnpj.Item;

            StreamReader sr;
            sr = new StreamReader("lotes\\" + orig.Prestador.CpfCnpj.Item);
            string chave = sr.ReadLine();
            sr.Close();

            envio.Header.Chave = chave;

            envio.Filtro = new nfse_ConsultaNota.ISSEConsultaNotaFiltro();
            envio.Filtro.Lote = piLote;
            envio.Filtro.NumeroNFFinal = 0;
            envio.Filtro.NumeroNFInicial = 0;
            envio.Filtro.Referencia = "000000";
            // The document type comes from configuration here, while the other consultation
            // builders send 000.
            envio.Filtro.TipoDocumento = BuscaTipoDocumento(envio.Header.CNPJCPFPrestador);
            return envio;
        }

        /// <summary>
        /// Copies each service error into a message: ID becomes Codigo, the error text becomes
        /// Mensagem, and Correcao is always empty. dest must already exist; with no errors its list
        /// is left untouched.
        /// </summary>
        private void ConverteListaMensagemRetornoEnvio(nfse_Retorno.Retorno orig, nfsetipos.ListaMensagemRetorno dest)
        {

            if (orig.Erro != null)
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.Erro.Length];

                for (int i = 0; i < orig.Erro.Length; i++)
                {
                    dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                    dest.MensagemRetorno[i].Codigo = orig.Erro[i].ID;
                    dest.MensagemRetorno[i].Mensagem = orig.Erro[i].Erro;
                    dest.MensagemRetorno[i].Correcao = "";
                }
            }
        }

        /// <summary>
        /// Same mapping as ConverteListaMensagemRetornoEnvio, applied to the consultation reply
        /// type.
        /// </summary>
        private void ConverteListaMensagemRetornoConsRps(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.Erro != null)
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.Erro.Length];

                for (int i = 0; i < orig.Erro.Length; i++)
                {
                    dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                    dest.MensagemRetorno[i].Codigo = orig.Erro[i].ID;
                    dest.MensagemRetorno[i].Mensagem = orig.Erro[i].Erro;
                    dest.MensagemRetorno[i].Correcao = "";
                }
            }
        }

        /// <summary>
        /// Same mapping again for the consultation reply, used by the number-range lookup.
        /// </summary>
        private void ConverteListaMensagemRetornoConsNum(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.Erro != null)
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.Erro.Length];

                for (int i = 0; i < orig.Erro.Length; i++)
                {
                    dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                    dest.MensagemRetorno[i].Codigo = orig.Erro[i].ID;
                    dest.MensagemRetorno[i].Mensagem = orig.Erro[i].Erro;
                    dest.MensagemRetorno[i].Correcao = "";
                }
            }
        }

        /// <summary>
        /// Same mapping for cancellation replies, plus one translation that lets callers tell an
        /// already-cancelled note from other failures.
        /// </summary>
        private void ConverteListaMensagemRetornoCanc(nfse_CancelaNFeRetorno.ISSECancelaNFeRetorno orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.Erro != null)
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.Erro.Length];

                for (int i = 0; i < orig.Erro.Length; i++)
                {
                    dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                    dest.MensagemRetorno[i].Codigo = orig.Erro[i].ID;
                    dest.MensagemRetorno[i].Mensagem = orig.Erro[i].Erro;
                    dest.MensagemRetorno[i].Correcao = "";
                    
                    //nota ja cancelada retorna codigo 0, convertido para E79
                    if (dest.MensagemRetorno[i].Codigo == "0")
                    {
                        // A code 0 with any other message stays 0.
                        if (dest.MensagemRetorno[i].Mensagem.Contains("se encontra cancelada"))
                        {
                             dest.MensagemRetorno[i].Codigo = "E79";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same mapping for the consultation reply, used by the RPS lookup.
        /// </summary>
        private void ConverteListaMensagemRetornoRps(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetorno orig, nfsetipos.ListaMensagemRetorno dest)
        {
            if (orig.Erro != null)
            {
                dest.MensagemRetorno = new nfsetipos.tcMensagemRetorno[orig.Erro.Length];

                for (int i = 0; i < orig.Erro.Length; i++)
                {
                    dest.MensagemRetorno[i] = new nfsetipos.tcMensagemRetorno();
                    dest.MensagemRetorno[i].Codigo = orig.Erro[i].ID;
                    dest.MensagemRetorno[i].Mensagem = orig.Erro[i].Erro;
                    dest.MensagemRetorno[i].Correcao = "";
                }
            }
        }
        /// <summary>
        /// Fills a generic note from one service record: number, verification code (also used as
        /// Id), emission date, liquid value, service address, RPS and tomador. Many optional values
        /// are marked not specified so XmlSerializer leaves them out.
        /// </summary>
        private void ConverteNfse(nfse_ConsultaNotaRetorno.ISSEConsultaNotaRetornoDadosNotaFiscal dados, nfsetipos.tcInfNfse nfseDest)
        {
            nfseDest.Id = dados.ChaveValidacao;

            DateTime dtConv;
            nfseDest.Numero = dados.NumeroNF.ToString();

            nfseDest.CodigoVerificacao = dados.ChaveValidacao;
            // Emission is turned to text and parsed back with the current culture. If parsing
            // fails, DataEmissao keeps its default, which then also flows into the RPS date and
            // Competencia.
            if (System.DateTime.TryParse(dados.Emissao.ToString(), out dtConv)) { nfseDest.DataEmissao = dtConv; }
            nfseDest.NfseSubstituida = null;
            nfseDest.OutrasInformacoes = null;

            nfseDest.ValoresNfse = new nfsetipos.tcValoresNfse();
            nfseDest.ValoresNfse.BaseCalculoSpecified = false;
            nfseDest.ValoresNfse.AliquotaSpecified = false;
            nfseDest.ValoresNfse.ValorIssSpecified = false;
  
            // The liquid value is the item value minus the sum of all listed taxes, and it is set
            // only when taxes exist. Example: item 925.00 with PIS 6.50 and COFINS 30.00 gives
            // 888.50.
            if (dados.DadosImpostosNotaFiscal != null)
            {
                decimal auxValorTotalImpostos = 0;
                int tamImpNfe = dados.DadosImpostosNotaFiscal.Length;

                for (int j = 0; j < tamImpNfe; j++)
                {
                    auxValorTotalImpostos += dados.DadosImpostosNotaFiscal[j].ValorImposto;
                }
                nfseDest.ValoresNfse.ValorLiquidoNfse = dados.DadosItensNotaFiscal.ValorItem - auxValorTotalImpostos;
            }

            nfseDest.ValorCreditoSpecified = false; 

            nfseDest.EnderecoPrestadorServico = new nfsetipos.tcEndereco();
            // The place-of-service address fields fill the prestador address; each goes through
            // ToString, so a null field throws NullReferenceException.
            nfseDest.EnderecoPrestadorServico.Endereco = dados.EnderecoLocalPrestacao.ToString();
            nfseDest.EnderecoPrestadorServico.Numero = dados.NumeroLocalPrestacao.ToString();
            nfseDest.EnderecoPrestadorServico.Complemento = dados.ComplementoLocalPrestacao.ToString();
            nfseDest.EnderecoPrestadorServico.Bairro = dados.BairroLocalPrestacao.ToString();
            nfseDest.EnderecoPrestadorServico.Uf = dados.UFLocalPrestacao.ToString();
            nfseDest.EnderecoPrestadorServico.CodigoPaisSpecified = false;
            nfseDest.EnderecoPrestadorServico.Cep = dados.CEPLocalPrestacao.ToString();

            nfseDest.DeclaracaoPrestacaoServico = new nfsetipos.tcDeclaracaoPrestacaoServico();
            nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico = new nfsetipos.tcInfDeclaracaoPrestacaoServico();
            
            nfsetipos.tcInfDeclaracaoPrestacaoServico tDest = nfseDest.DeclaracaoPrestacaoServico.InfDeclaracaoPrestacaoServico;
            tDest.Rps = new nfsetipos.tcInfRps();
            // The RPS date reuses the note's emission date, which the reply does not give
            // separately.
            tDest.Rps.DataEmissao = nfseDest.DataEmissao;

            //os dados de retorno não possuem campo "RpsSubstituido" por isso esta null
            tDest.Rps.Status = 1;
            tDest.Rps.RpsSubstituido = null;
            // Competencia also reuses that date.
            tDest.Competencia = tDest.Rps.DataEmissao;

            tDest.Servico = new nfsetipos.tcDadosServico();
            nfsetipos.tcDadosServico servicoDest = tDest.Servico;

            tDest.Servico.Valores = new nfsetipos.tcValoresDeclaracaoServico();
            nfsetipos.tcValoresDeclaracaoServico valoresDest = servicoDest.Valores;

            //fixar valores padronizados
            valoresDest.ValorDeducoesSpecified = false;
            valoresDest.ValorPisSpecified = false;
            valoresDest.ValorCofinsSpecified = false;
            valoresDest.ValorInssSpecified = false;
            valoresDest.ValorIrSpecified = false;
            valoresDest.ValorCsllSpecified = false;
            valoresDest.OutrasRetencoesSpecified = false;
            valoresDest.ValorIssSpecified = false;
            valoresDest.AliquotaSpecified=false;
            valoresDest.DescontoIncondicionadoSpecified=false;
            valoresDest.DescontoCondicionadoSpecified = false;

            // The country is fixed to 1058 for every note, regardless of the reply.
            servicoDest.CodigoPais = "1058";
            servicoDest.MunicipioIncidenciaSpecified=false;
            servicoDest.NumeroProcesso = null;

            tDest.Tomador = new nfsetipos.tcDadosTomador();
            tDest.Tomador.IdentificacaoTomador=new nfsetipos.tcIdentificacaoTomador();
            tDest.Tomador.IdentificacaoTomador.CpfCnpj = new nfsetipos.tcCpfCnpj();
            // A 14-character value is taken as a CNPJ, any other length as a CPF. Example:
            // 12345678000199 becomes Cnpj, 12345678909 becomes Cpf.
            tDest.Tomador.IdentificacaoTomador.CpfCnpj.ItemElementName = (dados.CNPJCPFTomador.ToString().Length == 14) 
                 ? nfsetipos.ItemChoiceType.Cnpj : nfsetipos.ItemChoiceType.Cpf ;
            tDest.Tomador.IdentificacaoTomador.CpfCnpj.Item = dados.CNPJCPFTomador.ToString(); 

            tDest.Tomador.RazaoSocial = dados.NomeTomador;
            tDest.Tomador.Endereco = new nfsetipos.tcEndereco();

            tDest.Tomador.Endereco.Endereco = dados.EnderecoTomador;
            tDest.Tomador.Endereco.Numero=dados.NumeroTomador;
            tDest.Tomador.Endereco.Complemento=dados.ComplementoTomador;
            tDest.Tomador.Endereco.Bairro = dados.BairroTomador;
            tDest.Tomador.Endereco.Uf=dados.UFTomador;
            
            // Contato is created only when the reply has an e-mail, so no empty contact element
            // appears otherwise.
            if (dados.EmailTomador != null)
            {
                tDest.Tomador.Contato = new nfsetipos.tcContato();
                tDest.Tomador.Contato.Email = dados.EmailTomador;
            }
        }
        /// <summary>
        /// Scans the lot's complementos for the name "chaveconfigurador" in any letter case. With
        /// duplicates the last match wins; with none, or with no ComplementoLote, the result is an
        /// empty string. A null Complemento array or a null Nome throws.
        /// </summary>
        public static string BuscaChaveConfigurador(nfsetipos.BeltaroEnviarLoteRpsEnvio envio)
        {
            string chaveConfigurador = "";
            //buscando chave do configurador
            if (envio.ComplementoLote != null)
            {
                for (int i = 0; i < envio.ComplementoLote.Complemento.Length; i++)
                {
                    if (envio.ComplementoLote.Complemento[i].Nome.ToLower() == "chaveconfigurador")
                    {
                        chaveConfigurador = envio.ComplementoLote.Complemento[i].Valor;
                        nfsecomum.Log.WriteLine("Chave no Configurador: " + chaveConfigurador);
                    }
                }
            }

            return chaveConfigurador;
        }

        /// <summary>
        /// Reads integrador_nfse.xml from the working directory on every call; a missing file
        /// throws. It treats the second top-level node as the root. For each child whose first
        /// child's text equals the CPF/CNPJ, it checks complemento children whose first child is
        /// "tipodocumento" and takes the last child's text. Without a match the result is 003.
        /// </summary>
        public static string BuscaTipoDocumento(string pscnpj)
        {
            string xmlconfig = "integrador_nfse.xml";
            string tipoDocumento = "003";
            XmlDocument XDoc = new XmlDocument();
            // With no resolver, no external resources such as DTDs are fetched while loading.
            XDoc.XmlResolver = null;
            XDoc.Load(xmlconfig);

            //Pegando o Elemento Raiz CLIENTES Empresas
            XmlNode raiz = XDoc.FirstChild.NextSibling;

            //percorre o nó Empresa
            foreach (XmlNode emp in raiz)
            {
                // Busca empresa por CPF/CNPJ
                if (emp.FirstChild.InnerText == pscnpj)
                {
                    // When several complementos match, the last one read wins.
                    foreach (XmlNode sub in emp)
                    {
                        if (sub.LocalName.ToLower() == "complemento")
                        {
                           
                                // This name test is case-sensitive, unlike the element-name test
                                // just above.
                                if (sub.FirstChild.InnerText == "tipodocumento")
                                    tipoDocumento = sub.LastChild.InnerText;

                        }
                    }
                }
            }
            return tipoDocumento;
            
        }

        /// <summary>
        /// Pads to eight digits with leading zeros and inserts a hyphen after the fifth.
        /// </summary>
        public static string FormataCep(string psCep)
        {
            // Example: "1310100" becomes "01310100" and then "01310-100". Longer input keeps only
            // the first eight characters in the 5-hyphen-3 layout; null throws.
            string auxCep = psCep.PadLeft(8, '0');
            return auxCep.Substring(0, 5) + "-" + auxCep.Substring(5, 3);
        }

        //Funcao que simula o retorno do ws de consulta
        public static string LeArquivoControle(string psNomeArquivo, string psNomeTagPai)
        {
            //COPIANDO PARA VARIAVEL USADA NA FUNCAO BuscaTipoDocumento
            string psCnpjPrestador = psNomeArquivo.Split('.')[0];

            // Builds a generic response XML from a control file instead of calling the service. An
            // ok file yields a Situacao 4 note list with number, verification code, dates and RPS
            // identification. An erro file yields up to ten messages, with Situacao 3 only for
            // ConsultarLoteRpsResposta. A missing or unreadable file yields a single E99 message.
            string resposta;
            try
            {
                psNomeArquivo = "lotes\\" + psNomeArquivo;
                nfsecomum.Log.WriteLine("arquivo de controle: " + psNomeArquivo);
                // The inner try/finally closes the reader on every return path. Any exception,
                // including one from BuscaTipoDocumento, falls through to the outer catch and
                // becomes the E99 reply.
                StreamReader sr = new StreamReader(psNomeArquivo);
                try
                {
                    string linha = sr.ReadLine();

                    //Caso o Status = OK
                    if (linha == "ok")
                    {
                        // Fields are read in exactly the order ConverteEnviarLoteRpsResposta
                        // writes them; the lot and ID lines are read only to advance the reader.
                        string nrps = sr.ReadLine();
                        string serierps = sr.ReadLine();
                        string nota = sr.ReadLine();
                        string lote = sr.ReadLine();
                        string id = sr.ReadLine();
                        string dataemissao = sr.ReadLine();
                        string chaveval = sr.ReadLine();

                        // Tipo is the configured document type with leading zeros trimmed; for
                        // example, 003 becomes 3. The emission date line fills the note date, the
                        // RPS date and Competencia alike.
                        return "<" + psNomeTagPai + " xmlns=\"http://www.abrasf.org.br/nfse.xsd\">"+
                        "<Situacao>4</Situacao>"+
                        "<ListaNfse>"+
                        "<CompNfse>"+
                        "<Nfse>"+
                        "<InfNfse>"+
                        "<Numero>"+nota+"</Numero>"+
                        "<CodigoVerificacao>"+chaveval+"</CodigoVerificacao>"+
                        "<DataEmissao>"+dataemissao+"</DataEmissao>"+
                        "<DeclaracaoPrestacaoServico>"+
                        "<InfDeclaracaoPrestacaoServico>"+
                        "<Rps>"+
                        "<IdentificacaoRps>"+
                        "<Numero>"+nrps+"</Numero>"+
                        "<Serie>"+serierps+"</Serie>"+
                        "<Tipo>"+BuscaTipoDocumento(psCnpjPrestador).TrimStart('0')+"</Tipo>"+
                        "</IdentificacaoRps>"+
                        "<DataEmissao>"+dataemissao+"</DataEmissao>" +
                        " <Status>0</Status>"+
                        "</Rps>"+
                        "<Competencia>"+dataemissao+"</Competencia>"+
                        "</InfDeclaracaoPrestacaoServico>"+
                        "</DeclaracaoPrestacaoServico>"+
                        "</InfNfse>"+
                        "</Nfse>" +
                        "</CompNfse>"+
                        "</ListaNfse>"+
                        "</" + psNomeTagPai + ">";
                    }

                    // Any first line other than ok is treated as an error file; the next two lines
                    // are the first code and message.
                    string codigo = sr.ReadLine();
                    string erro = sr.ReadLine();

                    // The error reply's root element is written without a namespace attribute,
                    // unlike the ok reply above.
                    resposta = "<" + psNomeTagPai + ">";
                    //no retorno em caso de erro o WS retorna o <Situacao>
                    if (psNomeTagPai == "ConsultarLoteRpsResposta")
                        resposta += "<Situacao>3</Situacao>";

                    resposta += "<ListaMensagemRetorno>"+
                                   "<MensagemRetorno>"+
                                     "<Codigo>" + codigo + "</Codigo>"+
                                     "<Mensagem>" + System.Security.SecurityElement.Escape(erro) + "</Mensagem>"+
                                     "<Correcao></Correcao>"+
                                   "</MensagemRetorno>";

                    // Reads at most nine more pairs, ten messages in total, and stops early at end
                    // of file.
                    for (int i = 2; i <= 10; i++)
                    {
                        codigo = sr.ReadLine();
                        if (codigo == null)//chegou do fim
                            break;
                        erro = sr.ReadLine();

                        resposta += "<MensagemRetorno>" +
                                     "<Codigo>" + codigo + "</Codigo>" +
                                     "<Mensagem>" + System.Security.SecurityElement.Escape(erro) + "</Mensagem>" +
                                     "<Correcao></Correcao>" +
                                   "</MensagemRetorno>";
                    }
                    resposta += "</ListaMensagemRetorno>"+
                                          "</" + psNomeTagPai + ">";

                    return resposta;
                }
                finally
                {
                    sr.Close();
                }
            }
            catch
            {
                // The message quotes the full relative path of the control file.
                resposta = "<" + psNomeTagPai + ">" +
                            "<ListaMensagemRetorno>" +
                               "<MensagemRetorno>" +
                                 "<Codigo>E99</Codigo>" +
                                 "<Mensagem>ERRO: arquivo de controle \"" + psNomeArquivo + "\" nao encontrado</Mensagem>" +
                                 "<Correcao></Correcao>" +
                               "</MensagemRetorno>" +
                             "</ListaMensagemRetorno>" +
                           "</" + psNomeTagPai + ">";
                return resposta;
            }
        }        
       
        /// <summary>
        /// Maps a two-letter state code to the enum. Matching is case-sensitive, and any unknown,
        /// lower-case or null value falls back to TO.
        /// </summary>
        private nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador SelecionaUfTomador(string psUF)
        {
            switch (psUF)
            {
                case "AC":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.AC;
                case "AL":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.AL;
                case "AM":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.AM;
                case "AP":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.AP;
                case "BA":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.BA;
                case "CE":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.CE;
                case "DF":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.DF;
                case "ES":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.ES;
                case "GO":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.GO;
                case "MA":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.MA;
                case "MG":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.MG;
                case "MS":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.MS;
                case "MT":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.MT;
                case "PA":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.PA;
                case "PB":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.PB;
                case "PE":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.PE;
                case "PI":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.PI;
                case "PR":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.PR;
                case "RJ":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.RJ;
                case "RN":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.RN;
                case "RO":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.RO;
                case "RR":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.RR;
                case "RS":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.RS;
                case "SC":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.SC;
                case "SE":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.SE;
                case "SP":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.SP;
                case "TO":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.TO;
                default:
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFTomador.TO;
            }
        }

        /// <summary>
        /// Same mapping for the place-of-service enum, with the same TO fallback.
        /// </summary>
        private nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao SelecionaUfLocalPrestacao(string psUF)
        {
            switch (psUF)
            {
                case "AC":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.AC;
                case "AL":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.AL;
                case "AM":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.AM;
                case "AP":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.AP;
                case "BA":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.BA;
                case "CE":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.CE;
                case "DF":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.DF;
                case "ES":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.ES;
                case "GO":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.GO;
                case "MA":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.MA;
                case "MG":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.MG;
                case "MS":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.MS;
                case "MT":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.MT;
                case "PA":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.PA;
                case "PB":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.PB;
                case "PE":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.PE;
                case "PI":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.PI;
                case "PR":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.PR;
                case "RJ":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.RJ;
                case "RN":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.RN;
                case "RO":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.RO;
                case "RR":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.RR;
                case "RS":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.RS;
                case "SC":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.SC;
                case "SE":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.SE;
                case "SP":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.SP;
                case "TO":
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.TO;
                default:
                    return nfse_NFEletronica.NFEEletronicaDadosNotaFiscalUFLocalPrestacao.TO;
            }
        }

        /// <summary>
        /// Writes lotes\&lt;CPF/CNPJ&gt;.nro.&lt;note number&gt; with the lot on line one and the
        /// validation key on line two, overwriting earlier content. The lotes folder must already
        /// exist; only ConverteEnviarLoteRpsResposta creates it.
        /// </summary>
        private static void SalvaArqChaveValidacao(string psCnpj, string psNumeroNF, string psLote, string psChaveValidacao)
        {
            string pathArquivo;
            StreamWriter sw;
            // psNumeroNF must parse as int, so leading zeros are dropped and a fractional form or
            // a value beyond int range throws. Example: CNPJ 12345678000199 and note "00123" give
            // lotes\12345678000199.nro.123.
            pathArquivo = "lotes\\" + psCnpj + ".nro." + int.Parse(psNumeroNF);
            sw = new StreamWriter(pathArquivo);
            sw.WriteLine(psLote);
            sw.WriteLine(psChaveValidacao);

            sw.Close();
        }
    }
}
