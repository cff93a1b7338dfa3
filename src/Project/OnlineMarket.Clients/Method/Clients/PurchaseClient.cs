/*
 * Wraps the payment API's order operations: registering an order, querying it, paying it,
 * reversing it, and building a browser payment link. Each method reads Sector, Key and related
 * values from the shared MethodConfig and signs a fixed subset of parameters with
 * SignatureHandler. It then sends a POST through the base RestClient with every value as a query
 * parameter and logs the result. Exceptions are caught and returned inside a RestResponse with
 * ErrorException and ErrorMessage set, so callers inspect the response rather than catch.
 * GetPurchaseLink only builds a URL and sends nothing.
 */
using RestSharp;
using System;
using Clients.Method.Base;
using Clients.Method.Handlers;
using Clients.Method.Interfaces;
using Clients.Method.Models;
using LazyCache;
using Serilog;
using RestClientExtensions = Clients.General.Extensions.RestClientExtensions;

namespace Clients.Method.Clients
{
    public class PurchaseClient : BaseMethodClient, IPurchaseClient
    {
        public PurchaseClient(MethodAuthenticator authenticator, MethodConfig configuration, ILogger logger, IAppCache appCache)
            : base(authenticator, configuration, logger, appCache)
        {
            Logger.Debug(
                "[{Client}] При инициализации клиента был передан следующий конфиг: {@Config}",
			    nameof(PurchaseClient),
                ConfigWithoutKey(configuration));
        }

        /// <summary>
        /// Copies every config field except Key into an anonymous object, so the signing key never
        /// reaches the structured log output.
        /// </summary>
        private static object ConfigWithoutKey(MethodConfig configuration)
        {
            return new { configuration.Server, configuration.Sector, configuration.Currency, configuration.LifePeriod, configuration.MtdRef, configuration.TablesMtdRef };
        }

        /// <summary>
        /// Queries an order by id. Only sector, id and key are signed; mode is always sent as 1 but
        /// is left out of the signature. A null logger is passed to Execute here, while Register
        /// and Reverse pass Logger.
        /// </summary>
        public RestResponse<Order> GetOrder(int registerId)
        {
            try
            {
                var sector = Configuration.Sector;
                var key = Configuration.Key;
                var mode = 1;
                var signature = SignatureHandler.GetSignature(sector, registerId, key);

                var request = new RestRequest
                {
                    Resource = "webapi/Order",
                    Method = RestSharp.Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                }.AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("id", registerId, true)
                .AddQueryParameter("mode", mode, true);

                var response = RestClientExtensions.Execute<Order>(RestClient, request, null);
                // Logs the raw response body, not the deserialized Order.
                Logger.Information("Проверка информации по платежу {RegisterId}: {@Order}", registerId, response.Content);
                return response;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "{ErrorMessage}", exception.Message);
                // Data stays null in this response, so callers see the failure only through
                // ErrorException and ErrorMessage.
                return new RestResponse<Order>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// Builds the payment page URL without sending anything, using the same resource and signed
        /// parameters (sector, id, key) as Purchase.
        /// </summary>
        public string GetPurchaseLink(int registerId)
        {
            var sector = Configuration.Sector;
            var key = Configuration.Key;
            var signature = SignatureHandler.GetSignature(sector, registerId, key);

            // Setting Path replaces any path already present in Server. The query is assembled by
            // string interpolation, so for sector 7 and id 42 it reads
            // signature=<sig>&sector=7&id=42.
            var uriBuilder = new UriBuilder(Configuration.Server)
            {
                Path = "webapi/Purchase",
                Query = $"signature={signature}&sector={sector}&id={registerId}",
            };
            var link = uriBuilder.Uri.ToString();
            Logger.Information("Платежная ссылка для заказа {OrderId}: {Link}", registerId, link);
                
            return link;
        }
        
        /// <summary>
        /// Posts the purchase for an order; the body is not deserialized, so callers get a plain
        /// RestResponse.
        /// </summary>
        public RestResponse Purchase(int registerId)
        {
            try
            {
                var sector = Configuration.Sector;
                var key = Configuration.Key;
                var signature = SignatureHandler.GetSignature(sector, registerId, key);

                var request = new RestRequest
                {
                    Resource = "webapi/Purchase",
                    Method = RestSharp.Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                }.AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("id", registerId, true);

                return RestClientExtensions.Execute(RestClient, request, null);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "{ErrorMessage}", exception.Message);
                return new RestResponse
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
        
        /// <summary>
        /// Registers a new order for amount in the configured currency. The signature covers
        /// sector, amount, currency and key in that order; description, life_period and mtd_ref are
        /// sent unsigned.
        /// </summary>
        public RestResponse<Order> Register(int amount, string description, string? mtdRef = null)
        {
            Logger.Debug(
                "[{Client}] В методе регистрации платежа задейстовован конфиг: {@Config}",
                nameof(PurchaseClient),
                ConfigWithoutKey(Configuration));
            try
            {
                // Widening to long leaves the signature unchanged, since ToString yields the same
                // digits.
                long sector = Configuration.Sector;
                var currency = Configuration.Currency;
                var lifePeriod = Configuration.LifePeriod;
                var key = Configuration.Key;
                var signature = SignatureHandler.GetSignature(sector, amount, currency, key);

                var request = new RestRequest
                {
                    Resource = "webapi/Register",
                    Method = RestSharp.Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                }.AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("amount", amount, true)
                .AddQueryParameter("currency", currency, true)
                .AddQueryParameter("description", description, true)
                .AddQueryParameter("life_period", lifePeriod, true);

                // mtd_ref is sent only when the caller passes a non-empty value; the config's
                // MtdRef and TablesMtdRef are not consulted here.
                if (!string.IsNullOrEmpty(mtdRef))
                {
                    request.AddQueryParameter("mtd_ref", mtdRef, true);
                }

                // The logged URI includes the signature and every query value but not the key,
                // which only enters the hash.
                Logger.Debug(
                    "[{Client}] Uri запроса перед отправкой: {Uri}",
                    nameof(PurchaseClient),
                    RestClient.BuildUri(request).ToString());

                var response = RestClientExtensions.Execute<Order>(RestClient, request, Logger);
                Logger.Information("Регистрация платежа: {@Order}", response.Content);
                return response;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "{ErrorMessage}", exception.Message);
                return new RestResponse<Order>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
        
        /// <summary>
        /// Reverses amount on an existing order. The signature covers sector, id, amount, currency
        /// and key. For example, sector 7, id 42, amount 1000, currency 5 and key K give the hashed
        /// string 74210005K.
        /// </summary>
        public RestResponse<Operation> Reverse(int registerId, int amount)
        {
            try
            {
                var sector = Configuration.Sector;
                var currency = Configuration.Currency;
                var key = Configuration.Key;
                var signature = SignatureHandler.GetSignature(sector, registerId, amount, currency, key);

                var request = new RestRequest
                {
                    Resource = "webapi/Reverse",
                    Method = RestSharp.Method.Post,
                    Timeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds
                }.AddQueryParameter("signature", signature, true)
                .AddQueryParameter("sector", sector, true)
                .AddQueryParameter("id", registerId, true)
                .AddQueryParameter("amount", amount, true)
                .AddQueryParameter("currency", currency, true);

                var response = RestClientExtensions.Execute<Operation>(RestClient, request, Logger);
                // Logs the raw response body rather than the parsed Operation.
                Logger.Information("Отмена платежа платежа {RegisterId}: {@Operation}", registerId, response.Content);
                return response;
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "{ErrorMessage}", exception.Message);
                return new RestResponse<Operation>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
    }
}
