// Пример: регистрация заказа, проверка, платежная ссылка, оплата и отмена через PurchaseClient
// Аргументы: адрес шлюза, сектор, ключ, сумма в копейках, описание
using System;
using Clients.Method.Base;
using Clients.Method.Clients;
using Clients.Method.Models;
using LazyCache;
using Serilog;

// All five arguments are required: a missing one throws IndexOutOfRangeException, and a
// non-numeric sector or amount makes int.Parse throw. The currency is fixed at 643.
var config = new MethodConfig { Server = args[0], Sector = int.Parse(args[1]), Key = args[2], Currency = 643 };
var amount = int.Parse(args[3]);
var logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
var client = new PurchaseClient(new MethodAuthenticator(config, logger), config, logger, new CachingService());

var register = client.Register(amount, args[4]);
// A null Data means no order was read back. The status code is printed together with either the
// body or the transport error message, and the process exits with code 1.
if (register.Data == null)
{
    Console.WriteLine($"Register: {(int)register.StatusCode} {register.Content}{register.ErrorMessage}");
    return 1;
}
var id = register.Data.Id;
Console.WriteLine($"Register: id={id} state={register.Data.State}");
// None of the later steps checks for failure. The null-conditional accesses print blanks instead
// of throwing.
var order = client.GetOrder(id).Data;
Console.WriteLine($"GetOrder: id={order?.Id} state={order?.State} amount={order?.Amount} description={order?.Description}");
Console.WriteLine($"GetPurchaseLink: {client.GetPurchaseLink(id)}");
var purchase = client.Purchase(id);
Console.WriteLine($"Purchase: {(int)purchase.StatusCode} {purchase.StatusCode}");
// Reverse is called for the full registered amount after Purchase. The final GetOrder shows the
// order state that results.
var operation = client.Reverse(id, amount).Data;
Console.WriteLine($"Reverse: operation={operation?.Id} order={operation?.OrderId} state={operation?.State} order_state={operation?.OrderState}");
Console.WriteLine($"GetOrder: id={id} state={client.GetOrder(id).Data?.State}");
return 0;
