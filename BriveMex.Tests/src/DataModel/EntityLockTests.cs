/*
 * Checks how EntityLock claims a design's LockedById for a user. The lock is held for the life of
 * the lock object. It is refused while the holder is logged in. It is taken over when the holder's
 * activity is stale or the holder's row is gone. It fails on a design that does not exist. Every
 * check reads LockedById through a fresh context, so it sees only what reached the database.
 */
using System;
using System.Linq;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Helpers;
using Common.DataModel.Interfaces;
using Microsoft.EntityFrameworkCore;
using Microsoft.VisualStudio.TestTools.UnitTesting;

namespace BriveMex.Tests.DataModel
{
    [TestClass]
    public class EntityLockTests
    {
        private static IDataContextFactory Factory => TestDatabase.Factory;

        /// <summary>
        /// Saves a new order, a design for it and a logged-in user active now, then sets the
        /// design's lock holder, which stays null unless an existing user id is passed. Only the
        /// ids are returned, because the context is disposed on return.
        /// </summary>
        private static (int DesignId, int UserId) CreateDesignAndUser(int? lockedById = null)
        {
            using (var context = Factory.GetContext())
            {
                var design = TestData.CreateDesign(context, TestData.CreateOrder(context));
                var user = TestData.CreateUser(context, true, DateTime.Now);
                design.LockedById = lockedById;
                context.SaveChanges();
                return (design.Id, user.Id);
            }
        }

        /// <summary>
        /// Reads the current holder in its own short-lived context, so no tracked copy hides a
        /// change made by EntityLock.
        /// </summary>
        private static int? LockedBy(int designId)
        {
            using (var context = Factory.GetContext())
            {
                return context.GetQuery<Design>().Single(x => x.Id == designId).LockedById;
            }
        }

        [TestMethod]
        public void EntityLockHoldsTheLockUntilDisposed()
        {
            var (designId, userId) = CreateDesignAndUser();
            // Creating the lock takes it and disposing it releases it, so LockedById is the user
            // inside the block and null after it.
            using (new EntityLock<Design>(Factory, userId, designId))
            {
                Assert.AreEqual(userId, LockedBy(designId));
            }
            Assert.IsNull(LockedBy(designId));
        }

        [TestMethod]
        public void LockHeldByLoggedInUserIsRefused()
        {
            int holderId;
            using (var context = Factory.GetContext())
            {
                // The holder is created logged in and active now, so it counts as still present.
                holderId = TestData.CreateUser(context, true, DateTime.Now).Id;
            }
            var (designId, userId) = CreateDesignAndUser(holderId);
            // The exception carries the holder, so a caller can tell who has the design.
            var e = Assert.ThrowsExactly<EntityLockedException>(() => EntityLock<Design>.GetLockForEntity(Factory, userId, designId));
            Assert.AreEqual(holderId, e.User.Id);
            // A refused attempt leaves the holder's lock in place.
            Assert.AreEqual(holderId, LockedBy(designId));
        }

        [TestMethod]
        public void LockHeldByUserNoLongerLoggedInIsTakenOver()
        {
            int holderId;
            using (var context = Factory.GetContext())
            {
                // Last active ten minutes ago: past the 60 s timeout.
                holderId = TestData.CreateUser(context, true, DateTime.Now.AddMinutes(-10)).Id;
            }
            var (designId, userId) = CreateDesignAndUser(holderId);
            // GetLockForEntity, unlike the using block above, is not disposed here, so the lock
            // stays with the new user for the assertion.
            EntityLock<Design>.GetLockForEntity(Factory, userId, designId);
            Assert.AreEqual(userId, LockedBy(designId));
        }

        [TestMethod]
        public void LockHeldByMissingUserIsTakenOver()
        {
            var (designId, userId) = CreateDesignAndUser();
            using (var context = Factory.GetContext())
            {
                // Leaves a lock by a user row that no longer exists, which the foreign key
                // would refuse.
                context.Database.OpenConnection();
                // FOREIGN_KEY_CHECKS is a session variable, so the connection is opened first and
                // all three statements run on that one session.
                context.Database.ExecuteSqlRaw("SET FOREIGN_KEY_CHECKS = 0");
                // The {0} and {1} placeholders go in as parameters. int.MaxValue stands for a user
                // id that no row is expected to have.
                context.Database.ExecuteSqlRaw("UPDATE `Design` SET LockedById = {0} WHERE Id = {1}", int.MaxValue, designId);
                context.Database.ExecuteSqlRaw("SET FOREIGN_KEY_CHECKS = 1");
            }
            EntityLock<Design>.GetLockForEntity(Factory, userId, designId);
            Assert.AreEqual(userId, LockedBy(designId));
        }

        [TestMethod]
        public void LockOnMissingEntityThrowsEntityDeleted()
        {
            // Design id int.MaxValue is not expected to exist, so the lock must report the entity
            // as deleted instead of locking it.
            Assert.ThrowsExactly<EntityDeletedException>(() => EntityLock<Design>.GetLockForEntity(Factory, 1, int.MaxValue));
        }
    }
}
