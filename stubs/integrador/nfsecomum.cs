// Substituto (stand-in) das bibliotecas compartilhadas do programa integrador de NFS-e:
// a interface que o integrador usa para chamar os plugins, o log, o validador de XML
// e as rotinas comuns. Nao e o codigo do integrador; apenas permite que o plugin rode.
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Xml;
using System.Xml.Schema;

namespace nfsecomum
{
    public interface IPluginSolucao
    {
        void Versao(ref string versao);
        void RetornaURLs(ref string producao, ref string homologacao);
        void BeltaroEnviarLoteRps(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroEnviarLoteRpsSincrono(nfsetipos.BeltaroEnviarLoteRpsEnvio envio, string url, X509Certificate2 certificado, int tentativas, int intervalo, ref string resposta);
        void BeltaroConsultarLoteRps(nfsetipos.BeltaroConsultarLoteRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfseRps(nfsetipos.BeltaroConsultarNfseRpsEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroConsultarNfse(nfsetipos.BeltaroConsultarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
        void BeltaroCancelarNfse(nfsetipos.BeltaroCancelarNfseEnvio envio, string url, X509Certificate2 certificado, ref string resposta);
    }

    public static class Log
    {
        // grava a linha, com a hora, na saida de erro
        public static void WriteLine(string linha)
        {
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + linha);
        }
    }

    public static class ValidadorXml
    {
        // valida o documento contra o schema de mesmo nome na pasta do programa; cada erro vai para o log
        public static void ValidaXML(string ns, string xsd, XmlDocument doc)
        {
            try
            {
                doc.Schemas.Add(ns, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, xsd));
                doc.Validate((sender, e) => Log.WriteLine("ERRO de validacao (" + xsd + "): " + e.Message));
            }
            catch (Exception e)
            {
                Log.WriteLine("ERRO ao validar com " + xsd + ": " + e.Message);
            }
        }
    }

    public static class Rotinas
    {
        public static string OperacaoNaoImplementada(string operacao)
        {
            return "<" + operacao + "Resposta xmlns=\"http://www.abrasf.org.br/nfse.xsd\"><ListaMensagemRetorno><MensagemRetorno>" +
                   "<Codigo>E97</Codigo><Mensagem>Método não implementado</Mensagem><Correcao></Correcao>" +
                   "</MensagemRetorno></ListaMensagemRetorno></" + operacao + "Resposta>";
        }
    }
}
