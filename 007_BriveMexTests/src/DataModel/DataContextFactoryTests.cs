using System.Linq;
using BriveMex.DataModel.Entities;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class DataContextFactoryTests
    {
        [TestMethod]
        public void FactoryCreatesSchemaAndSavesProjectWithHouse()
        {
            var factory = TestDatabase.Factory;
            Assert.IsTrue(factory.DatabaseExists());
            int projectId;
            using (var context = factory.GetContext())
            {
                var state = new ProjectState { Name = "Open" };
                var project = new Project { Name = "Harbour view", Number = 1001, State = state };
                project.Houses = new System.Collections.Generic.List<House> { new House { Name = "A" } };
                context.Add(project);
                context.SaveChanges();
                projectId = project.Id;
            }
            using (var context = factory.GetContext())
            {
                var project = context.GetQuery<Project>().Include(x => x.Houses).Single(x => x.Id == projectId);
                Assert.AreEqual("Harbour view", project.Name);
                Assert.AreEqual("A", project.Houses.Single().Name);
                Assert.IsTrue(project.IsActive);
                Assert.AreNotEqual(default, project.CreatedDate);
            }
        }
    }
}
