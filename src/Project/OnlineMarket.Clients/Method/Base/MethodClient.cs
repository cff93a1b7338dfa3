/*
 * Sets up the shared HTTP client that the payment web API clients build on. MethodAuthenticator is
 * attached to the client and runs for its requests, but it leaves them unchanged, because
 * PurchaseClient signs each request through query parameters instead. BaseMethodClient builds one
 * RestClient per instance from MethodConfig.Server with Newtonsoft JSON serialization. It keeps
 * the config, logger and cache for derived clients to read.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using Clients.Method.Models;
using LazyCache;
using RestSharp;
using RestSharp.Authenticators;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using Client = RestSharp.RestClient;

namespace Clients.Method.Base
{
    public class MethodAuthenticator : IAuthenticator
    {
        public ILogger Logger { get; }
        public MethodConfig Configuration { get; }

        public MethodAuthenticator(MethodConfig configuration, ILogger logger)
        {
            Configuration = configuration;
            Logger = logger;
        }

        /// <summary>
        /// Returns an already completed task and adds nothing to the request.
        /// </summary>
        public ValueTask Authenticate(Client client, RestRequest request)
        {
            try
            {
                return new ValueTask(Task.CompletedTask);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "Authentication failed: {ErrorMessage}", exception.Message);
                return new ValueTask(Task.FromException(exception));
            }
        }
    }

    public abstract class BaseMethodClient
    {
        public Client RestClient { get; private set; } = null!;
        public MethodConfig Configuration { get; private set; } = null!;
        public ILogger Logger { get; private set; } = null!;
        public IAppCache AppCache { get; private set; } = null!;

        protected BaseMethodClient(MethodAuthenticator authenticator, MethodConfig configuration, ILogger logger, IAppCache appCache)
        {
            Configuration = configuration;
            Logger = logger;
            AppCache = appCache;
            // This is a process-wide static setting, so each construction turns Nagle off for all
            // later connections, not only for this client.
            ServicePointManager.UseNagleAlgorithm = false;
            // Server must be an absolute URI, and new Uri throws on null or relative text out of
            // the constructor. With ThrowOnDeserializationError false, an unreadable body gives a
            // response with null Data instead of an exception.
            var options = new RestClientOptions
            {
                BaseUrl = new Uri(Configuration.Server),
                MaxTimeout = (int)TimeSpan.FromSeconds(30).TotalMilliseconds,
                FollowRedirects = true,
                MaxRedirects = 2,
                ThrowOnDeserializationError = false,
                Expect100Continue = true
            };
            RestClient = new Client(options)
            {
                Authenticator = authenticator,
            };
            RestClient.UseNewtonsoftJson();
        }
    }
}
