/*
 * Tests the static Messenger. Send calls the listeners registered for a message in registration
 * order and returns the first non-null reply without calling later listeners. Messages match by
 * instance, not by name, and Unregister removes a listener even after it was registered twice.
 * Each test uses its own Message so registrations from other tests cannot reach it.
 */
using System.Collections.Generic;
using Common.UI.MVVM;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUI
{
    [TestClass]
    public class MessengerTests
    {
        private class Listener : IListener
        {
            private readonly object _reply;

            public Listener(object reply)
            {
                _reply = reply;
            }

            public List<object> Received { get; } = new List<object>();

            /// <summary>
            /// Records the parameter before replying, so a call shows up even when the reply is
            /// null.
            /// </summary>
            public object ReceiveMessage(Message message, object param)
            {
                Received.Add(param);
                return _reply;
            }
        }

        [TestMethod]
        public void SendReturnsTheFirstReplyAndStopsThere()
        {
            var message = new Message("SendReturnsTheFirstReply");
            var silent = new Listener(null);
            var answering = new Listener("answer");
            var later = new Listener("too late");
            Messenger.Register(silent, message);
            Messenger.Register(answering, message);
            Messenger.Register(later, message);

            var reply = Messenger.Send(message, 42);

            Assert.AreEqual("answer", reply);
            CollectionAssert.AreEqual(new object[] { 42 }, silent.Received);
            CollectionAssert.AreEqual(new object[] { 42 }, answering.Received);
            // The answering listener's reply ends the call sequence before this one.
            Assert.AreEqual(0, later.Received.Count);
        }

        [TestMethod]
        public void MessagesWithTheSameNameAreDifferentKeys()
        {
            var registered = new Message("Same");
            var other = new Message("Same");
            var listener = new Listener("reply");
            Messenger.Register(listener, registered);

            // A different instance with the same name has no listeners, so Send returns null.
            Assert.IsNull(Messenger.Send(other, null));
            Assert.AreEqual(0, listener.Received.Count);
        }

        [TestMethod]
        public void UnregisteredListenerReceivesNothing()
        {
            var message = new Message("Unregister");
            var listener = new Listener("reply");
            Messenger.Register(listener, message);
            // Registering twice and then unregistering once still leaves no listener.
            Messenger.Register(listener, message);
            Messenger.Unregister(listener, message);

            Assert.IsNull(Messenger.Send(message, null));
            Assert.AreEqual(0, listener.Received.Count);
        }
    }
}
