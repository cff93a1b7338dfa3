/*
 * Checks that MethodConfig survives an XmlSerializer round trip, including the Guid-keyed
 * TablesMtdRef map, and that the serialized text contains a TableRef element.
 */
using System;
using System.IO;
using System.Xml.Serialization;
using Clients.Method.Models;
using Xunit;

namespace Clients.Tests
{
    public class MethodConfigTests
    {
        [Fact]
        public void XmlRoundTrip_KeepsTablesMtdRef()
        {
            var table = Guid.NewGuid();
            var config = new MethodConfig { Server = "http://127.0.0.1:5080/", Sector = 1, Currency = 643, Key = "test", MtdRef = "shop" };
            // A freshly generated Guid key ensures the lookup after reading can match only this
            // entry.
            config.TablesMtdRef[table] = "table-7";
            var serializer = new XmlSerializer(typeof(MethodConfig));
            var writer = new StringWriter();
            serializer.Serialize(writer, config);

            var read = (MethodConfig)serializer.Deserialize(new StringReader(writer.ToString()))!;

            Assert.Contains("<TableRef>", writer.ToString());
            // Assert.Single with a predicate fails when no entry, or more than one, has the key.
            // Otherwise it returns that entry for the value check.
            Assert.Equal("table-7", Assert.Single(read.TablesMtdRef, kv => kv.Key == table).Value);
            Assert.Equal(config.Server, read.Server);
            Assert.Equal(config.Key, read.Key);
            Assert.Equal(config.MtdRef, read.MtdRef);
        }
    }
}
