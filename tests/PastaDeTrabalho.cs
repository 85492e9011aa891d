using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Xunit;

// o plugin usa caminhos relativos a pasta de trabalho, que e do processo inteiro
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace plugin_cecam.tests
{
    // Cada teste chama o plugin como o integrador (por nfsecomum.IPluginSolucao), numa pasta de trabalho nova
    // com o integrador_nfse.xml do exemplo.
    public abstract class PastaDeTrabalho : IDisposable
    {
        protected readonly nfsecomum.IPluginSolucao plugin = new plugins.plugin_cecam();
        readonly string pastaAnterior = Environment.CurrentDirectory;
        readonly string pasta;

        protected PastaDeTrabalho()
        {
            pasta = Path.Combine(Path.GetTempPath(), "plugin_cecam_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            File.Copy(Exemplo("integrador_nfse.xml"), Path.Combine(pasta, "integrador_nfse.xml"));
            Environment.CurrentDirectory = pasta;
        }

        public virtual void Dispose()
        {
            Environment.CurrentDirectory = pastaAnterior;
            Directory.Delete(pasta, true);
        }

        static string Exemplo(string arquivo)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "exemplo", arquivo);
        }

        // le o pedido de exemplo da operacao, como o exemplo de integrador o le
        protected static T Pedido<T>(string operacao)
        {
            using (Stream pedido = File.OpenRead(Exemplo(operacao + ".xml")))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(pedido);
            }
        }

        protected static XElement Raiz(string resposta)
        {
            return XDocument.Parse(resposta).Root;
        }

        // valores dos elementos com esse nome local, em qualquer nivel da resposta
        protected static string[] Valores(string resposta, string nome)
        {
            return Raiz(resposta).Descendants().Where(e => e.Name.LocalName == nome).Select(e => e.Value).ToArray();
        }
    }
}
