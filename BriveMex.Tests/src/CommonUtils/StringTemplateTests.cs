/*
 * Renders templates against one registered variable and one registered function, and checks the
 * output text. Braces hold either a dotted path from a variable, with indexers, or a function call
 * marked by ! with comma-separated quoted arguments.
 */
using System.Collections.Generic;
using System.Linq;
using Common.Utils;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonUtils
{
    [TestClass]
    public class StringTemplateTests
    {
        public class Line
        {
            public string Name { get; set; }
        }

        public class Offer
        {
            public string Customer { get; set; }
            public List<Line> Lines { get; set; }
        }

        private static StringTemplate CreateTemplate()
        {
            var template = new StringTemplate();
            template.AddVariable("Offer", new Offer
            {
                Customer = "Harbour & Sons",
                Lines = new List<Line> { new Line { Name = "Sink" }, new Line { Name = "Oven" } }
            });
            template.AddFunc("Join", args => string.Join("+", args));
            return template;
        }

        [TestMethod]
        public void RenderFillsVariablePathsAndFunctions()
        {
            // Lines[1] is the second line, Oven, and Join gets the arguments a and b.
            var text = CreateTemplate().Render("{Offer.Customer}: {Offer.Lines[1].Name}, {!Join,'a','b'}");

            Assert.AreEqual("Harbour & Sons: Oven, a+b", text);
        }

        [TestMethod]
        public void RenderMarksUnknownFunctionsAndLeavesUnknownPathsEmpty()
        {
            var text = CreateTemplate().Render("[{!Missing}] [{Offer.Nothing}] [{Other}]");

            // An unknown function is marked in the output, while a missing property and an
            // unregistered variable both render as nothing.
            Assert.AreEqual("[Func 'Missing' not found] [] []", text);
        }

        [TestMethod]
        public void RenderEscapesXmlWhenAsked()
        {
            var text = CreateTemplate().Render("<b>{Offer.Customer}</b>", escapeXmlSpecialChars: true);

            // Only the substituted value is escaped; the template's literal <b> markup is kept.
            Assert.AreEqual("<b>Harbour &amp; Sons</b>", text);
        }
    }
}
