using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using BriveMex.CommonLib.Helpers;
using BriveMex.MainUI.Helpers;
using BriveMex.Tests.DataModel;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using Microsoft.CodeAnalysis;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using TemplateEngine.Docx.ReportProcessor;

namespace BriveMex.Tests.MainUI
{
    [TestClass]
    public class ReportTests
    {
        /// <summary>
        /// CustomClassCompiler's constructor can't run here: it names the WPF App type
        /// (PresentationFramework is not on Linux), takes its references from the entry assembly
        /// (the program's; here the test host) and reads the template under a Windows path. The test
        /// starts behind it with what it sets up: the references of the program's assembly that load
        /// here plus the ones it adds, and the shipped template (copied beside the tests) with the
        /// same three positions.
        /// </summary>
        private static CustomClassCompiler CreateCompiler()
        {
            var compiler = (CustomClassCompiler)RuntimeHelpers.GetUninitializedObject(typeof(CustomClassCompiler));
            void Set(string field, object value) =>
                typeof(CustomClassCompiler).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(compiler, value);
            var assemblies = typeof(CustomClassCompiler).Assembly.GetReferencedAssemblies().Select(x =>
            {
                try { return Assembly.Load(x).Location; } catch (FileNotFoundException) { return null; }
            }).Where(x => x != null).ToList();
            assemblies.Add(typeof(object).Assembly.Location);
            assemblies.Add(Assembly.Load("netstandard, Version=2.0.0.0, Culture=neutral, PublicKeyToken=cc7b13ffcd2ddd51").Location);
            assemblies.Add(typeof(Microsoft.CSharp.RuntimeBinder.RuntimeBinderException).Assembly.Location);
            assemblies.Add(typeof(Castle.Core.ProxyServices).Assembly.Location);
            var code = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "ReportCode.cs"));
            Set("_compiledMethods", new Dictionary<ValueTuple<Type, Type, string>, Func<object, object, object, object, Dictionary<string, object>, object>>());
            Set("_references", assemblies.Select(x => MetadataReference.CreateFromFile(x)).ToArray());
            Set("_customReferences", new List<string>());
            Set("_code", code);
            Set("_usingStartIndex", code.IndexOf("namespace ") - 2);
            Set("_parametersStartIndex", code.IndexOf('(') + 1);
            Set("_codeStartIndex", code.IndexOf("return") + 7);
            return compiler;
        }

        private static Paragraph Field(string tag) =>
            new Paragraph(new SdtRun(new SdtProperties(new Tag { Val = tag }), new SdtContentRun(new Run(new Text("?")))));

        /// <summary>
        /// The path of ReportCommand.CreateReport from its lazy-loading context on. ValueParameters
        /// and the progress dialog need the MainViewModel and the WPF dispatcher, so the test takes
        /// the context from the factory as ValueParameters does and looks each value up with the
        /// call ReportCommand.GetMissingValue makes. A template with the order's name, the project's
        /// number, the customer, the user, a material count and the order's designs repeated.
        /// </summary>
        [TestMethod]
        public void ReportTemplateFillsFromTheOrderAndItsDesigns()
        {
            int projectId, orderId;
            string number, customer;
            BriveMex.DataModel.Entities.User user;
            using (var context = TestDatabase.Factory.GetContext())
            {
                var order = TestData.CreateOrder(context, "Kitchen order");
                TestData.CreateDesign(context, order, "Island");
                TestData.CreateDesign(context, order, "Wall");
                user = TestData.CreateUser(context, true, DateTime.Now);
                projectId = order.ProjectId;
                orderId = order.Id;
                number = order.Project.Number.ToString();
                customer = order.Customer.Name;
            }

            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".docx");
            using (var document = WordprocessingDocument.Create(path, DocumentFormat.OpenXml.WordprocessingDocumentType.Document))
            {
                document.AddMainDocumentPart().Document = new Document(new Body(
                    Field("Order.Name"), Field("Project.Number"), Field("Order.Customer.Name"), Field("CurrentUser.Username"),
                    Field("Order.GetMaterials().Count"),
                    new SdtBlock(new SdtProperties(new Tag { Val = "Order.Designs" }), new SdtContentBlock(Field("Design.Name")))));
            }

            var compiler = CreateCompiler();
            var errors = new List<string>();
            using (var context = TestDatabase.Factory.GetContext(false, true))
            using (ReportHelper.Initialize(user, context, projectId, orderId, -1, -1))
            using (var report = ReportProcessor.Open(path))
            {
                report.Modify((cc, parent, current, p) => compiler.GetValueMethod(parent, current, cc.Key).Invoke(parent, current, parent, current, null),
                    (e, p) => errors.Add(e.Message), (object)null);
            }

            Assert.AreEqual("", string.Join(Environment.NewLine, errors));
            using (var filled = WordprocessingDocument.Open(path, false))
            {
                var lines = filled.MainDocumentPart.Document.Body.Descendants<Paragraph>()
                    .Where(x => x.Parent is Body || x.Parent is SdtContentBlock).Select(x => x.InnerText).ToList();
                CollectionAssert.AreEqual(new[] { "Kitchen order", number, customer, user.Username, "1", "Island", "Wall" }, lines);
            }
            File.Delete(path);
        }
    }
}
