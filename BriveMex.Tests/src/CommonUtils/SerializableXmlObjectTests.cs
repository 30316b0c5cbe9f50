/*
 * Round-trips a message type through the XML serialization base class, and checks what Deserialize
 * does on broken input. PipeMessage is also the payload of the FusionPipe tests.
 */
using System;
using Common.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUtils
{
    public class PipeMessage : SerializableXmlObject<PipeMessage>
    {
        public string Text { get; set; }
        public int Number { get; set; }
        public SerializableDictionary<int, string> Names { get; set; }
    }

    [TestClass]
    public class SerializableXmlObjectTests
    {
        [TestMethod]
        public void SerializedObjectDeserializesToTheSameValues()
        {
            // Text holds <, > and &, so the round trip also covers escaping, and Names covers
            // SerializableDictionary.
            var message = new PipeMessage
            {
                Text = "Room <1> & co",
                Number = 42,
                Names = new SerializableDictionary<int, string> { { 1, "Kitchen" }, { 2, "Bath" } }
            };

            var copy = PipeMessage.Deserialize(message.Serialize());

            Assert.AreEqual("Room <1> & co", copy.Text);
            Assert.AreEqual(42, copy.Number);
            Assert.AreEqual(2, copy.Names.Count);
            Assert.AreEqual("Bath", copy.Names[2]);
        }

        [TestMethod]
        public void MalformedXmlThrowsInvalidOperation()
        {
            Exception caught = null;
            // Catching and then using IsInstanceOfType also accepts types derived from
            // InvalidOperationException. If nothing throws, caught stays null and the check fails
            // too.
            try
            {
                PipeMessage.Deserialize("<PipeMessage><Text>open");
            }
            catch (Exception ex)
            {
                caught = ex;
            }

            Assert.IsInstanceOfType(caught, typeof(InvalidOperationException));
        }
    }
}
