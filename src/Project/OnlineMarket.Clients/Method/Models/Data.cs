/*
 * JSON shape of a link response: a success flag plus an optional data object holding link,
 * nspkLink and an optional sbpOperationId.
 */
using Newtonsoft.Json;

namespace Clients.Method.Models
{
    public class Data
    {
        [JsonProperty("data")] public LinkData? LinkData { get; set; }

        [JsonProperty("success")] public bool Success { get; set; }
    }

    public class LinkData
    {
        [JsonProperty("sbpOperationId")] public string? OperationId { get; set; }

        [JsonProperty("link")] public string Link { get; set; } = null!;
        
        [JsonProperty("nspkLink")] public string NspkLink { get; set; } = null!;
    }
}
