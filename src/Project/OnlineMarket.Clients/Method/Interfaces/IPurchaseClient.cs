/*
 * Contract for PurchaseClient's order operations, letting callers depend on it without the
 * RestSharp base class or its configuration.
 */
using Clients.Method.Models;
using RestSharp;

namespace Clients.Method.Interfaces;

public interface IPurchaseClient
{
    RestResponse Purchase(int registerId);
    
    RestResponse<Order> Register(int amount, string description, string? mtdRef = null);
    RestResponse<Order> GetOrder(int registerId);
    
    RestResponse<Operation> Reverse(int registerId, int amount);
    string GetPurchaseLink(int registerId);
}
