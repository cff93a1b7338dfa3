/*
 * Runs PurchaseClient end to end against the in-memory gateway stub, with sector 1 and key "test".
 * xUnit builds a new instance for each test, so every test gets its own stub on a fresh loopback
 * port and its own order ids. Each test creates a client through CreateClient, registers an order,
 * then calls the operation under test. Log messages are collected in a list so tests can check
 * that the key never appears in them, and a wrong key exercises the error path.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Clients.Method.Base;
using Clients.Method.Clients;
using Clients.Method.Enums;
using Clients.Method.Models;
using Clients.Stubs.MethodGateway;
using LazyCache;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Clients.Tests
{
    public class PurchaseClientTests : IDisposable
    {
        private readonly string _server;
        private readonly Gateway _gateway;
        private readonly LogSink _log = new LogSink();

        public PurchaseClientTests()
        {
            // Binding to port 0 lets the OS choose a free port. The listener is stopped at once so
            // the stub can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            _server = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}/";
            listener.Stop();
            // Sector 1 and key "test" must match the defaults in CreateClient, otherwise the
            // sector or signature checks reject every request.
            _gateway = new Gateway(_server, 1, "test");
            _gateway.Start();
        }

        public void Dispose()
        {
            // Disposing the stub closes its HttpListener, which also ends its listening loop.
            _gateway.Dispose();
        }

        private PurchaseClient CreateClient(string key = "test")
        {
            var config = new MethodConfig { Server = _server, Sector = 1, Currency = 643, Key = key };
            // The Debug minimum level is needed because requests and responses are logged at
            // Debug. Without it the sink would stay empty and the key check in
            // Register_ReturnsRegisteredOrder would pass without testing anything.
            var logger = new LoggerConfiguration().MinimumLevel.Debug().WriteTo.Sink(_log).CreateLogger();
            return new PurchaseClient(new MethodAuthenticator(config, logger), config, logger, new CachingService());
        }

        [Fact]
        public void Register_ReturnsRegisteredOrder()
        {
            var order = CreateClient().Register(15000, "Order 42").Data!;

            Assert.True(order.Id > 0);
            Assert.Equal(OrderState.REGISTERED, order.State);
            Assert.Equal(15000, order.Amount);
            Assert.Equal("Order 42", order.Description);
            // The key is searched in quotes because RenderMessage writes string property values
            // quoted. A key logged as a property would therefore appear as "test".
            Assert.DoesNotContain(_log, message => message.Contains("\"test\""));
        }

        [Fact]
        public void GetOrder_ReturnsRegisteredOrder()
        {
            var client = CreateClient();
            var id = client.Register(15000, "Order 42").Data!.Id;

            var order = client.GetOrder(id).Data!;

            Assert.Equal(id, order.Id);
            Assert.Equal(OrderState.REGISTERED, order.State);
            Assert.Equal("Order 42", order.Description);
        }

        [Fact]
        public void GetPurchaseLink_OpensOrderPage()
        {
            var client = CreateClient();
            var id = client.Register(15000, "Order 42").Data!.Id;

            using var http = new HttpClient();
            // The link is opened with a plain GET, which the stub accepts only on the purchase
            // path.
            var page = http.GetStringAsync(client.GetPurchaseLink(id)).Result;

            Assert.Contains($"Заказ {id}", page);
            Assert.Contains("Order 42", page);
        }

        [Fact]
        public void Purchase_ReturnsOrderPage()
        {
            var client = CreateClient();
            var id = client.Register(15000, "Order 42").Data!.Id;

            var response = client.Purchase(id);

            Assert.True(response.IsSuccessful);
            Assert.Contains($"Заказ {id}", response.Content);
        }

        [Fact]
        public void Reverse_CancelsOrder()
        {
            var client = CreateClient();
            var id = client.Register(15000, "Order 42").Data!.Id;

            // Reversing the full 15000 must leave the order CANCELED, both in the returned
            // operation and in a fresh GetOrder.
            var operation = client.Reverse(id, 15000).Data!;

            Assert.Equal(id, operation.OrderId);
            Assert.Equal(OrderState.CANCELED, operation.OrderState);
            Assert.Equal(OrderState.CANCELED, client.GetOrder(id).Data!.State);
        }

        [Fact]
        public void WrongKey_GetsUnsuccessfulResponseWithoutData()
        {
            // A key that differs from the stub's breaks the signature, so the stub returns 400
            // with an error element and Data stays null.
            var response = CreateClient("wrong").Register(15000, "Order 42");

            Assert.False(response.IsSuccessful);
            Assert.Null(response.Data);
            Assert.Contains("<error>", response.Content);
        }

        /// <summary>
        /// Stores each event's rendered message so the assertions can search the log as plain text.
        /// </summary>
        private class LogSink : List<string>, ILogEventSink
        {
            public void Emit(LogEvent logEvent) => Add(logEvent.RenderMessage());
        }
    }
}
