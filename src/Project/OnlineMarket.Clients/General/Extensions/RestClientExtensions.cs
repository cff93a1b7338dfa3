/*
 * Sends RestSharp requests and logs each exchange at Debug: the method and full URI going out, and
 * the status and body coming back. The generic Execute calls the plain one, so both log the same
 * way, and then turns a successful XML reply into a model of type T.
 */
using System.IO;
using System.Xml.Serialization;
using RestSharp;
using Serilog;

namespace Clients.General.Extensions
{
    public static class RestClientExtensions
    {
        public static RestResponse Execute(RestClient client, RestRequest request, ILogger? logger)
        {
            // Passing a null logger turns off all logging. Otherwise the whole response body is
            // written to the debug log.
            logger?.Debug(
                "[{Client}] Отправка запроса {Method} {Uri}",
                nameof(RestClientExtensions),
                request.Method,
                client.BuildUri(request).ToString());
            var response = client.Execute(request);
            logger?.Debug(
                "[{Client}] Получен ответ {StatusCode}: {Content}",
                nameof(RestClientExtensions),
                response.StatusCode,
                response.Content);
            return response;
        }

        public static RestResponse<T> Execute<T>(RestClient client, RestRequest request, ILogger? logger)
        {
            // Data is filled only for a successful response with a non-empty body. In every other
            // case the caller must read Content, StatusCode or ErrorMessage. A body that does not
            // fit T makes XmlSerializer throw InvalidOperationException, which is not caught here.
            var response = RestResponse<T>.FromResponse(Execute(client, request, logger));
            if (response.IsSuccessful && !string.IsNullOrEmpty(response.Content))
            {
                // Шлюз отвечает в XML, модели размечены атрибутами System.Xml.Serialization
                using var reader = new StringReader(response.Content);
                response.Data = (T?)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            return response;
        }
    }
}
