// Substituto (stand-in) do web service municipal CECAM (wsISSEletronico), que nao se alcanca daqui.
// Escuta em http://localhost:<porta>/ (qualquer caminho) e responde, em SOAP 1.1, as quatro operacoes
// que o plugin chama, fazendo o trabalho de verdade sobre o XML recebido e guardando as notas em
// memoria enquanto roda. Nao e o servico do municipio e nao compartilha classes com o plugin.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Linq;

namespace cecam
{
    public class Servico
    {
        static readonly XNamespace Soap = "http://schemas.xmlsoap.org/soap/envelope/";
        static readonly XNamespace Tempuri = "http://tempuri.org/";

        class Nota
        {
            public XElement Dados;
            public int NumeroNF;
            public int Lote;
            public string ChaveValidacao;
            public DateTime Emissao;
            public bool Cancelada;
        }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, List<Nota>> notasPorPrestador = new Dictionary<string, List<Nota>>();
        int ultimoLote;

        public Servico(int porta)
        {
            listener.Prefixes.Add("http://localhost:" + porta + "/");
        }

        public static void Main(string[] args)
        {
            int porta = args.Length > 0 ? int.Parse(args[0]) : 8080;
            new Servico(porta).Inicia();
            Console.WriteLine("CECAM (substituto) escutando em http://localhost:" + porta + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public void Inicia()
        {
            listener.Start();
            new Thread(Atende) { IsBackground = true }.Start();
        }

        public void Para()
        {
            listener.Close();
        }

        void Atende()
        {
            while (listener.IsListening)
            {
                HttpListenerContext contexto;
                try { contexto = listener.GetContext(); }
                catch { return; }

                XElement corpo;
                try
                {
                    XElement operacao = XDocument.Load(contexto.Request.InputStream).Root.Element(Soap + "Body").Elements().First();
                    string nome = operacao.Name.LocalName, resultado;
                    lock (notasPorPrestador)
                    {
                        resultado = Executa(nome, (string)operacao.Element(Tempuri + "cnpjcpfprestador"), (string)operacao.Element(Tempuri + "xmlNotas"));
                    }
                    corpo = new XElement(Tempuri + (nome + "Response"), new XElement(Tempuri + (nome + "Result"), resultado));
                }
                catch (Exception e)
                {
                    contexto.Response.StatusCode = 500;
                    corpo = new XElement(Soap + "Fault", new XElement("faultcode", "soap:Server"), new XElement("faultstring", e.Message));
                }
                XElement envelope = new XElement(Soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", Soap), new XElement(Soap + "Body", corpo));
                byte[] bytes = Encoding.UTF8.GetBytes(envelope.ToString(SaveOptions.DisableFormatting));
                contexto.Response.ContentType = "text/xml; charset=utf-8";
                contexto.Response.ContentLength64 = bytes.Length;
                contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
                contexto.Response.Close();
            }
        }

        string Executa(string operacao, string cnpjcpfprestador, string xmlNotas)
        {
            string raiz = operacao.StartsWith("EnviarLote") ? "Retorno" : operacao == "ConsultarNotaFiscal" ? "ISSEConsultaNotaRetorno" : "ISSECancelaNFeRetorno";
            XElement pedido;
            try { pedido = XDocument.Parse(xmlNotas).Root; }
            catch (Exception e) { return Erro(raiz, "1", "XML invalido: " + e.Message); }

            List<Nota> notas;
            if (!notasPorPrestador.TryGetValue(cnpjcpfprestador ?? "", out notas))
                notasPorPrestador[cnpjcpfprestador ?? ""] = notas = new List<Nota>();

            switch (operacao)
            {
                case "EnviarLoteNotaFiscal": return EnviaLote(pedido, cnpjcpfprestador, notas, true);
                case "EnviarLoteNotaFiscalDeTeste": return EnviaLote(pedido, cnpjcpfprestador, notas, false);
                case "ConsultarNotaFiscal": return Consulta(pedido, notas);
                case "CancelarNotaFiscalEletronica": return Cancela(pedido, notas);
                default: throw new InvalidOperationException("operacao desconhecida: " + operacao);
            }
        }

        string EnviaLote(XElement pedido, string cnpjcpfprestador, List<Nota> notas, bool guarda)
        {
            XElement header = pedido.Element("Header");
            if (header == null || (string)header.Element("CNPJCPFPrestador") != cnpjcpfprestador)
                return Erro("Retorno", "2", "CNPJ/CPF do prestador do XML difere do informado");
            if (string.IsNullOrEmpty((string)header.Element("Chave")))
                return Erro("Retorno", "3", "Chave de acesso nao informada");

            List<XElement> dados = pedido.Elements("DadosNotaFiscal").ToList();
            foreach (XElement nota in dados)
            {
                if (((decimal?)nota.Element("DadosItensNotaFiscal")?.Element("ValorItem") ?? 0) <= 0)
                    return Erro("Retorno", "4", "Valor do item da nota " + (string)nota.Element("ID") + " deve ser maior que zero");
            }

            int lote = ultimoLote + 1, numero = notas.Count;
            if (guarda)
                ultimoLote = lote;
            XElement retorno = new XElement("Retorno");
            foreach (XElement dadosNota in dados)
            {
                Nota nota = new Nota { Dados = dadosNota, NumeroNF = ++numero, Lote = lote, ChaveValidacao = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpper(), Emissao = DateTime.Now };
                if (guarda)
                    notas.Add(nota);
                retorno.Add(new XElement("NotaFiscal", new XElement("ID", (string)dadosNota.Element("ID")), new XElement("NumeroNF", nota.NumeroNF),
                                         new XElement("Lote", nota.Lote), new XElement("ChaveValidacao", nota.ChaveValidacao)));
            }
            return retorno.ToString();
        }

        string Consulta(XElement pedido, List<Nota> notas)
        {
            if (string.IsNullOrEmpty((string)pedido.Element("Header")?.Element("Chave")))
                return Erro("ISSEConsultaNotaRetorno", "3", "Chave de acesso nao informada");

            XElement filtro = pedido.Element("Filtro");
            decimal lote = (decimal?)filtro?.Element("Lote") ?? 0;
            decimal inicial = (decimal?)filtro?.Element("NumeroNFInicial") ?? 0;
            decimal final = (decimal?)filtro?.Element("NumeroNFFinal") ?? 0;
            List<Nota> achadas = notas.Where(n => lote > 0 ? n.Lote == lote : n.NumeroNF >= inicial && n.NumeroNF <= final).ToList();
            if (achadas.Count == 0)
                return Erro("ISSEConsultaNotaRetorno", "5", "Nenhuma nota fiscal encontrada para o filtro informado");

            XElement retorno = new XElement("ISSEConsultaNotaRetorno");
            foreach (Nota nota in achadas)
            {
                XElement dados = new XElement(nota.Dados);
                dados.SetElementValue("NumeroNF", nota.NumeroNF);
                dados.Add(new XElement("Lote", nota.Lote), new XElement("ChaveValidacao", nota.ChaveValidacao),
                          new XElement("Emissao", nota.Emissao.ToString("yyyy-MM-ddTHH:mm:ss")));
                retorno.Add(dados);
            }
            return retorno.ToString();
        }

        string Cancela(XElement pedido, List<Nota> notas)
        {
            XElement filtro = pedido.Element("Filtro");
            decimal numero = (decimal?)filtro?.Element("NumeroNF") ?? 0;
            Nota nota = notas.FirstOrDefault(n => n.NumeroNF == numero);
            if (nota == null)
                return Erro("ISSECancelaNFeRetorno", "6", "Nota fiscal " + numero + " nao encontrada");
            if ((string)filtro.Element("ChaveValidacao") != nota.ChaveValidacao)
                return Erro("ISSECancelaNFeRetorno", "7", "Chave de validacao da nota fiscal " + numero + " nao confere");
            if (nota.Cancelada)
                return Erro("ISSECancelaNFeRetorno", "0", "A nota fiscal " + numero + " ja se encontra cancelada");

            nota.Cancelada = true;
            return new XElement("ISSECancelaNFeRetorno", new XElement("NotaFiscal", new XElement("NumeroNF", numero))).ToString();
        }

        static string Erro(string raiz, string id, string texto)
        {
            return new XElement(raiz, new XElement("Erro", new XElement("ID", id), new XElement("Erro", texto))).ToString();
        }
    }
}
