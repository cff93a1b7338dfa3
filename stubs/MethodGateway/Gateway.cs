// Заглушка платёжного шлюза Method: заказы в памяти, оплату не проводит
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Clients.Stubs.MethodGateway
{
    public class Gateway : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<int, XElement> _orders = new Dictionary<int, XElement>();
        private readonly int _sector;
        private readonly string _key;
        private int _operations;

        public Gateway(string prefix, int sector, string key)
        {
            _listener.Prefixes.Add(prefix);
            _sector = sector;
            _key = key;
        }

        public void Start()
        {
            _listener.Start();
            _ = Task.Run(Listen);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                var (status, contentType, body) = Answer(context.Request);
                context.Response.StatusCode = (int)status;
                context.Response.ContentType = $"{contentType}; charset=utf-8";
                context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body));
                context.Response.Close();
            }
        }

        private (HttpStatusCode, string, string) Answer(HttpListenerRequest request)
        {
            var query = request.QueryString;
            var path = request.Url!.AbsolutePath;
            // Подписываемые поля каждого запроса, в том порядке, в каком их подписывает PurchaseClient
            var fields = path switch
            {
                "/webapi/Register" => new[] { "amount", "currency" },
                "/webapi/Order" or "/webapi/Purchase" => new[] { "id" },
                "/webapi/Reverse" => new[] { "id", "amount", "currency" },
                _ => null
            };
            if (fields == null || request.HttpMethod != "POST" && !(request.HttpMethod == "GET" && path == "/webapi/Purchase"))
            {
                return Error(HttpStatusCode.NotFound, "Неизвестный запрос");
            }
            _orders.TryGetValue(int.TryParse(query["id"], out var id) ? id : 0, out var order);
            var error = query["sector"] != _sector.ToString() ? "Неизвестный сектор"
                : query["signature"] != Sign(fields.Prepend("sector").Select(field => query[field]))
                    ? "Неверная подпись"
                    : order == null && path != "/webapi/Register" ? "Заказ не найден" : null;
            if (error != null)
            {
                return Error(HttpStatusCode.BadRequest, error);
            }

            switch (path)
            {
                case "/webapi/Register":
                    id = _orders.Count + 1;
                    order = new XElement("order",
                        new XElement("id", id),
                        new XElement("state", "REGISTERED"),
                        new XElement("inprogress", 0),
                        new XElement("date", Date()),
                        new XElement("amount", query["amount"]),
                        new XElement("currency", query["currency"]),
                        new XElement("life_period", query["life_period"]),
                        new XElement("description", query["description"]));
                    _orders.Add(id, order);
                    return (HttpStatusCode.OK, "application/xml", order.ToString());
                case "/webapi/Order":
                    return (HttpStatusCode.OK, "application/xml", order!.ToString());
                case "/webapi/Purchase":
                    return (HttpStatusCode.OK, "text/html",
                        $"<html><body><h1>Заказ {id}</h1><p>Сумма: {order!.Element("amount")!.Value}</p>" +
                        $"<p>{WebUtility.HtmlEncode(order.Element("description")!.Value)}</p></body></html>");
                default:
                    order!.SetElementValue("state", "CANCELED");
                    var operation = new XElement("operation",
                        new XElement("order_id", id),
                        new XElement("order_state", order.Element("state")!.Value),
                        new XElement("id", ++_operations),
                        new XElement("date", Date()),
                        new XElement("state", "REVERSE"));
                    return (HttpStatusCode.OK, "application/xml", operation.ToString());
            }
        }

        // Правило подписи шлюза: base64 от шестнадцатеричной записи MD5 непустых значений и ключа
        private string Sign(IEnumerable<string?> values)
        {
            var text = string.Concat(values.Append(_key));
            var hash = Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(hash));
        }

        private static string Date()
        {
            return DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
        }

        private static (HttpStatusCode, string, string) Error(HttpStatusCode status, string description)
        {
            return (status, "application/xml", new XElement("error", new XElement("description", description)).ToString());
        }
    }
}
