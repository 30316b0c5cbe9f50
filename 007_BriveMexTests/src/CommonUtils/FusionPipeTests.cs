using System;
using System.Threading.Tasks;
using Common.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    public class FusionPipeTests
    {
        [TestMethod]
        public async Task ClientSendsObjectsToTheListeningServer()
        {
            var pipeName = "BriveMexTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var server = new FusionPipe<PipeMessage>(pipeName, null);
            var first = new TaskCompletionSource<PipeMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            var second = new TaskCompletionSource<PipeMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.StartListening(message =>
            {
                if (!first.TrySetResult(message))
                {
                    second.TrySetResult(message);
                }
                return Task.CompletedTask;
            });

            try
            {
                var client = new FusionPipe<PipeMessage>(pipeName, null);
                client.SendObject(new PipeMessage { Text = "Room 1", Number = 1 });
                var received = await first.Task.WaitAsync(TimeSpan.FromSeconds(30));
                Assert.AreEqual("Room 1", received.Text);

                // After a message the server opens a fresh instance for the next sender.
                client.SendObject(new PipeMessage { Text = "Room 2", Number = 2 });
                received = await second.Task.WaitAsync(TimeSpan.FromSeconds(30));
                Assert.AreEqual(2, received.Number);
            }
            finally
            {
                server.StopListening();
            }
        }
    }
}
