/*
 * Tests PythonRunner. A variables dictionary is read by scripts and gets their assignments back.
 * Typed runs either convert the script's last value or return it unchanged. Printed output is
 * logged through the ILogWriter registered in Services, and script errors are thrown for
 * FormatException to render. The class runs serially because one test registers a log writer in
 * the shared Services registry.
 */
using System;
using System.Collections.Generic;
using Common.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using ZALRIRO.Common.Utils;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    [DoNotParallelize]
    public class PythonRunnerTests
    {
        [TestMethod]
        public void ScriptReadsVariablesWritesThemBackAndReturnsItsValue()
        {
            // half starts as an int 0. After the first script it holds whatever Python assigned to
            // it.
            var variables = new Dictionary<string, object> { { "width", 7 }, { "half", 0 } };

            PythonRunner.RunScript("half = width / 2", variables);
            // The second run sees the updated half: 7 * 3.5 = 24.5.
            var area = PythonRunner.RunScript<double>("width * half", variables);

            // Python 3 division: 7 / 2 is 3.5, not 3.
            Assert.AreEqual(3.5, (double)variables["half"]);
            Assert.AreEqual(24.5, area);
        }

        // A result that already is of the asked type (object, an interface, the nullable form)
        // comes back as it is; the type converter is only for other types.
        [TestMethod]
        public void TypedRunReturnsAResultThatAlreadyIsOfTheAskedType()
        {
            Assert.AreEqual(7, PythonRunner.RunScript<object>("3 + 4", null));
            Assert.AreEqual(7, PythonRunner.RunScript<int?>("3 + 4", null));
            Assert.AreEqual(7, PythonRunner.RunScript<IComparable>("3 + 4", null));
            // The int result 7 is not a string, so it goes through the type converter and becomes
            // "7".
            Assert.AreEqual("7", PythonRunner.RunScript<string>("3 + 4", null));
        }

        [TestMethod]
        public void PrintedOutputGoesToTheLogBetweenMarkers()
        {
            var log = new RecordingLogWriter();
            Services.Register<ILogWriter>(log);
            try
            {
                PythonRunner.RunScript("print('first')\nprint('second')", null);
            }
            finally
            {
                // Unregistering in finally keeps the recorder from staying registered for later
                // tests even if the script throws.
                Services.Unregister<ILogWriter>();
            }

            // The printed lines sit between the two marker lines, in print order.
            CollectionAssert.AreEqual(new[] { "SCRIPT OUTPUT STARTS", "first", "second", "SCRIPT OUTPUT ENDS" }, log.Lines);
        }

        [TestMethod]
        public void ScriptErrorIsThrownAndFormattedInPythonStyle()
        {
            Exception caught = null;
            try
            {
                PythonRunner.RunScript("1 / 0", null);
            }
            catch (Exception ex)
            {
                caught = ex;
            }

            Assert.IsNotNull(caught);
            // The formatted text names the Python exception type, not only the .NET message.
            StringAssert.Contains(PythonRunner.FormatException(caught), "ZeroDivisionError");
        }

        /// <summary>
        /// Keeps every logged line in order. For exception overloads only Message is kept, and the
        /// mixed overload keeps only its text.
        /// </summary>
        private class RecordingLogWriter : ILogWriter
        {
            public List<string> Lines { get; } = new List<string>();

            public void Information(string message) => Lines.Add(message);

            public void Warning(string message) => Lines.Add(message);

            public void Warning(Exception exception) => Lines.Add(exception.Message);

            public void Error(string message) => Lines.Add(message);

            public void Error(Exception exception) => Lines.Add(exception.Message);

            public void Error(string message, Exception exception) => Lines.Add(message);
        }
    }
}
