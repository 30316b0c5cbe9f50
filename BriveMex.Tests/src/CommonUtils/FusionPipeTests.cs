/*
 * Runs a FusionPipe server and its clients in one process over a named pipe, and checks that sent
 * PipeMessage objects reach the server's callback. Each test makes a random pipe name so that runs
 * never meet each other's servers. It starts listening with a handler that records arrivals into
 * task sources or a queue, sends, and waits with a timeout. The server is stopped in finally, so
 * the pipe is released even when an assertion fails.
 */
using System;
using System.Collections.Concurrent;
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
            // RunContinuationsAsynchronously keeps the awaiting test code from running inline on
            // the listener's thread inside TrySetResult.
            var first = new TaskCompletionSource<PipeMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            var second = new TaskCompletionSource<PipeMessage>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.StartListening(message =>
            {
                // TrySetResult returns false once first is set, so the second message falls
                // through to second.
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
                // WaitAsync throws TimeoutException after 30 seconds instead of hanging when
                // nothing arrives.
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

        [TestMethod]
        public async Task QuickSendsAllArrive()
        {
            var pipeName = "BriveMexTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var server = new FusionPipe<PipeMessage>(pipeName, null);
            // The handler may run off the test thread, so arrivals go into a concurrent queue.
            var received = new ConcurrentQueue<int>();
            var allFive = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            server.StartListening(message =>
            {
                received.Enqueue(message.Number);
                if (received.Count == 5)
                {
                    allFive.TrySetResult(true);
                }
                return Task.CompletedTask;
            });

            try
            {
                // Each send connects, writes and closes while the server may still read the one before.
                for (int i = 1; i <= 5; i++)
                {
                    new FusionPipe<PipeMessage>(pipeName, null).SendObject(new PipeMessage { Text = "Unit", Number = i });
                }
                // A timeout here does not throw; the equivalence check below then fails instead.
                // That check ignores arrival order.
                await Task.WhenAny(allFive.Task, Task.Delay(TimeSpan.FromSeconds(10)));
                CollectionAssert.AreEquivalent(new[] { 1, 2, 3, 4, 5 }, received.ToArray());
            }
            finally
            {
                server.StopListening();
            }
        }
    }
}
