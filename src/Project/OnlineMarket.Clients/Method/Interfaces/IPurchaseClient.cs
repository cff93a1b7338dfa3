using Clients.Method.Models;
using RestSharp;

namespace Clients.Method.Interfaces;

public interface IPurchaseClient
{
    RestResponse Purchase(int registerid);
    
    RestResponse<Order> Register(int amount, string description, string? mtdRef = null);
    RestResponse<Order> GetOrder(int registerid);
    
    RestResponse<Operation> Reverse(int registerId, int amount);
    string GetPurchaseLink(int registerId);
}
