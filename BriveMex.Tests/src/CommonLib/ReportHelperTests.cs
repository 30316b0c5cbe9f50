/*
 * Checks that ReportHelper.Initialize sets its static current user, context, project, order and
 * design from the given ids, and leaves DeliveryBatch null when the batch id is 0. Data is created
 * in one context and read back through a second, which the helper must expose as the same instance
 * it was given.
 */
using System;
using BriveMex.CommonLib.Helpers;
using BriveMex.DataModel.Entities;
using BriveMex.Tests.DataModel;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.CommonLib
{
    [TestClass]
    public class ReportHelperTests
    {
        [TestMethod]
        public void InitializeGivesTheReportsProjectOrderAndDesignAndNoBatchForIdZero()
        {
            int projectId, orderId, designId;
            User user;
            using (var context = TestDatabase.Factory.GetContext())
            {
                var order = TestData.CreateOrder(context);
                var design = TestData.CreateDesign(context, order);
                // The user is asserted by reference later, so Initialize must keep the very object
                // passed to it.
                user = TestData.CreateUser(context, true, DateTime.Now);
                projectId = order.ProjectId;
                orderId = order.Id;
                designId = design.Id;
            }

            // Initialize returns a disposable, which the using statement disposes once the
            // assertions finish.
            using (var context = TestDatabase.Factory.GetContext())
            using (ReportHelper.Initialize(user, context, projectId, orderId, designId, 0))
            {
                Assert.AreSame(user, ReportHelper.CurrentUser);
                Assert.AreSame(context, ReportHelper.Context);
                Assert.AreEqual(projectId, ReportHelper.Project.Id);
                Assert.AreEqual(orderId, ReportHelper.Order.Id);
                Assert.AreEqual(designId, ReportHelper.Design.Id);
                // A batch id of 0 gives no batch rather than a failed lookup.
                Assert.IsNull(ReportHelper.DeliveryBatch);
            }
        }
    }
}
