// Заглушка платёжного шлюза Method: запуск с адресом, сектором и его ключом
using System;
using System.Threading;
using Clients.Stubs.MethodGateway;

using var gateway = new Gateway(args[0], int.Parse(args[1]), args[2]);
gateway.Start();
Console.WriteLine($"Заглушка шлюза Method слушает {args[0]}, сектор {args[1]}");
Thread.Sleep(Timeout.Infinite);
