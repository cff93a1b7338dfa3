/*
 * Holds the payment API settings and the XML-mapped response types. MethodConfig can be read by
 * XmlSerializer: its Guid-keyed TablesMtdRef dictionary is hidden from the serializer and exposed
 * as an array of TableRefItem pairs, converted on each get and set. Operation and Order map the
 * server's XML elements by name, with states parsed as OrderState.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Clients.Method.Enums;
using System.Xml.Serialization;

namespace Clients.Method.Models
{
    public class MethodConfig
    {
        public string Server { get; set; } = null!;
        public int Sector { get; set; }
        public int Currency { get; set; }
        /// <summary>
        /// Used when the setting is absent; PurchaseClient sends it as life_period when registering
        /// an order.
        /// </summary>
        public int LifePeriod { get; set; } = 420;
        public string Key { get; set; } = null!;
        public string? MtdRef { get; set; }

        /// <summary>
        /// XmlSerializer cannot handle a Dictionary, so this property is skipped and the array
        /// property below carries its contents.
        /// </summary>
        [XmlIgnore]
        public Dictionary<Guid, string> TablesMtdRef { get; set; } = new Dictionary<Guid, string>();

        /// <summary>
        /// The getter builds a new array on every read, so editing its elements leaves the
        /// dictionary unchanged. The setter replaces the dictionary and turns null into an empty
        /// one. ToDictionary throws ArgumentException if a Guid repeats.
        /// </summary>
        [XmlArray("TablesMtdRef"), XmlArrayItem("TableRef"), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
        public TableRefItem[] TablesMtdRefSerializable
        {
            get { return TablesMtdRef.Select(kv => new TableRefItem { Key = kv.Key, Value = kv.Value }).ToArray(); }
            set { TablesMtdRef = value == null ? new Dictionary<Guid, string>() : value.ToDictionary(x => x.Key, x => x.Value); }
        }
    }
    
    public class TableRefItem
    {
        public Guid Key { get; set; }
        public string Value { get; set; } = null!;
    }
    
    #region Сериализуемые типы

    /// <summary>
    /// Maps an operation XML element; both OrderState and State are parsed as OrderState names.
    /// </summary>
    [XmlRoot("operation")]
    public class Operation
    {
        [XmlElement("order_id")]
        public int OrderId { get; set; }
        [XmlElement("order_state")]
        public OrderState OrderState { get; set; }
        [XmlElement("id")]
        public int Id { get; set; }
        [XmlElement("date")]
        public string Date { get; set; } = null!;
        [XmlElement("state")]
        public OrderState State { get; set; }
    }
    
    [XmlRoot("order")]
    public class Order
    {
        [XmlElement("id")]
        public int Id { get; set; }
        [XmlElement("state")]
        public OrderState State { get; set; }
        [XmlElement("inprogress")]
        public int InProgress { get; set; }
        [XmlElement("date")]
        public string Date { get; set; } = null!;
        [XmlElement("amount")]
        public int Amount { get; set; }
        [XmlElement("currency")] 
        public int Currency { get; set; }
        [XmlElement("life_period")]
        public int LifePeriod { get; set; }
        [XmlElement("reference")]
        public string? Reference { get; set; }
        [XmlElement("description")]
        public string Description { get; set; } = null!;
        [XmlElement("url")]
        public string? Url { get; set; }
        /// <summary>
        /// Read from a parameters element that contains parameter items, each holding a name and a
        /// value.
        /// </summary>
        [XmlArray("parameters"),XmlArrayItem("parameter")]
        public OrderParameter[] Parameters { get; set; } = null!;
        [XmlElement("signature")]
        public string Signature { get; set; } = null!;
    }

    public class OrderParameter
    {
        [XmlElement("name")]
        public string Name { get; set; } = null!;
        [XmlElement("value")]
        public string Value { get; set; } = null!;
    }
    #endregion
}
