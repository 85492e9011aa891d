// Exemplo de programa integrador (host): faz a parte do integrador e nada mais.
// Uso: exemplo <operacao> [pedido.xml] [url]
// Cria o plugin como nfsecomum.IPluginSolucao, le do arquivo o envelope Beltaro*Envio da operacao,
// chama o plugin com a url (sem certificado em http) e imprime a resposta.
using System;
using System.IO;
using System.Xml.Serialization;

namespace exemplo
{
    class Program
    {
        /// <summary>
        /// Returns 1 when no operation is given or the name is unknown, and 0 after printing the
        /// reply. Exceptions from reading the file or from the plugin are not caught, so they end
        /// the process.
        /// </summary>
        static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.Error.WriteLine("uso: exemplo <operacao> [pedido.xml] [url]");
                return 1;
            }
            // Held as the interface type, so each call below goes through IPluginSolucao rather
            // than through members particular to plugin_cecam.
            nfsecomum.IPluginSolucao plugin = new plugins.plugin_cecam();
            // The URL is the third argument. With two arguments or fewer, the plugin receives an
            // empty string, not null.
            string url = args.Length > 2 ? args[2] : "";
            string resposta = null;

            // Names are matched exactly and case-sensitively. Versao and RetornaURLs read no file;
            // every other case reads args[1] and throws IndexOutOfRangeException if it is absent.
            switch (args[0])
            {
                case "Versao":
                    plugin.Versao(ref resposta);
                    break;
                case "RetornaURLs":
                    string homologacao = null;
                    plugin.RetornaURLs(ref resposta, ref homologacao);
                    // Production comes first and homologation follows on the next line. A null
                    // homologation concatenates as empty text.
                    resposta += Environment.NewLine + homologacao;
                    break;
                case "EnviarLoteRps":
                    plugin.BeltaroEnviarLoteRps(Le<nfsetipos.BeltaroEnviarLoteRpsEnvio>(args[1]), url, null, ref resposta);
                    break;
                case "EnviarLoteRpsSincrono":
                    // The values 1 and 0 go to the interface's tentativas and intervalo
                    // parameters; no certificate is passed here or in the other calls.
                    plugin.BeltaroEnviarLoteRpsSincrono(Le<nfsetipos.BeltaroEnviarLoteRpsEnvio>(args[1]), url, null, 1, 0, ref resposta);
                    break;
                case "ConsultarLoteRps":
                    plugin.BeltaroConsultarLoteRps(Le<nfsetipos.BeltaroConsultarLoteRpsEnvio>(args[1]), url, null, ref resposta);
                    break;
                case "ConsultarNfseRps":
                    plugin.BeltaroConsultarNfseRps(Le<nfsetipos.BeltaroConsultarNfseRpsEnvio>(args[1]), url, null, ref resposta);
                    break;
                case "ConsultarNfse":
                    plugin.BeltaroConsultarNfse(Le<nfsetipos.BeltaroConsultarNfseEnvio>(args[1]), url, null, ref resposta);
                    break;
                case "CancelarNfse":
                    plugin.BeltaroCancelarNfse(Le<nfsetipos.BeltaroCancelarNfseEnvio>(args[1]), url, null, ref resposta);
                    break;
                default:
                    Console.Error.WriteLine("operacao desconhecida: " + args[0]);
                    return 1;
            }
            // If the plugin never assigned resposta, it is still null and an empty line is
            // printed.
            Console.WriteLine(resposta);
            return 0;
        }

        /// <summary>
        /// Deserializes the whole file as T with a new XmlSerializer. The root element must match
        /// T's XmlRoot name and namespace, or Deserialize throws InvalidOperationException.
        /// </summary>
        static T Le<T>(string arquivo)
        {
            // using closes the file even when deserialization throws.
            using (Stream pedido = File.OpenRead(arquivo))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(pedido);
            }
        }
    }
}
