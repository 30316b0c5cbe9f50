using Common.DataModel.Interfaces;
using BriveMex.DataModel.Entities;
using BriveMex.DataModel.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore;

namespace BriveMex.DataModel.Helpers
{
	/// <summary>
	/// Holds the lock on one TEntity row for the lifetime of this instance: the constructor takes
	/// it and Dispose clears it, so use it in a using block.
	/// </summary>
	public class EntityLock<TEntity> : IDisposable where TEntity : Common.DataModel.Models.EntityBase, ILockSupport
	{
		IDataContextFactory _dataContextFactory;
		int _userId;
		int _entityId;

		public EntityLock(IDataContextFactory dataContextFactory, int userId, int entityId)
		{
			_dataContextFactory = dataContextFactory;
			_userId = userId;
			_entityId = entityId;
			GetLockForEntity(_dataContextFactory, _userId, _entityId);
		}
		/// <summary>
		/// Sets LockedById to userId on the row, or throws EntityLockedException when another user,
		/// validly logged in, holds it and EntityDeletedException when the row does not exist.
		/// </summary>
		public static void GetLockForEntity(IDataContextFactory dataContextFactory, int userId, int entityId)
		{
			using (IDataContext context = dataContextFactory.GetContext(false))
			{
				TEntity entity = context.GetQuery<TEntity>().FirstOrDefault(x => x.Id == entityId); ;
				if (entity == null)
				{
					throw new EntityDeletedException(null);
				}

				// Holders found not validly logged in go here, so their locks count as free and
				// can be taken over.
				List<int> ignoreUserIds = new List<int>();

				//check if entity is locked by another user which is validly logged in
				bool IsLockedByOther() => entity.LockedById.HasValue && (entity.LockedById.Value != userId) && !ignoreUserIds.Contains(entity.LockedById.Value);

				bool repeat = false;
				do
				{
					repeat = false;
					bool triedToWriteToDb = false;
					if (IsLockedByOther() == false)
					{
						try
						{
							// If the row is already locked by userId, the lock is simply written
							// again.
							entity.LockedById = userId;

							context.SaveChanges(false, true, false, 10);
						}
						catch (DbUpdateConcurrencyException e)
						{
							triedToWriteToDb = true;
							//probably another user has gotten to write to the db just before us

							var entry = e.Entries.Single();
							var databaseValues = entry.GetDatabaseValues();
							if (databaseValues == null)
							{
								//entity has been deleted
								throw new EntityDeletedException(entry);
							}
							// Loading the database values into both original and current values
							// makes the next check see the real LockedById, and the next save
							// compares against fresh values.
							entry.OriginalValues.SetValues(databaseValues);
							entry.CurrentValues.SetValues(databaseValues);
						}
					}
					if (triedToWriteToDb || IsLockedByOther())
					{
						if (IsLockedByOther()) //check: other user might just have released the lock
						{
							var otherUser = context.GetQuery<User>().FirstOrDefault(x => x.Id == entity.LockedById);

							if(otherUser == null)
							{
								ignoreUserIds.Add(entity.LockedById.Value);
								repeat = true;
							}
							else if (!otherUser.IsLoggedInValidly)
							{
								ignoreUserIds.Add(otherUser.Id);
								repeat = true;
							}
							else
							{
								throw new EntityLockedException(otherUser);
							}
						}
						else//write failed with a conflict, but the lock is no longer held by another user
						{
							repeat = true;
						}
					}
				} while (repeat);
			}
		}
		/// <summary>
		/// Clears the lock whatever user holds it; a missing row is ignored.
		/// </summary>
		public static void UnlockEntity(IDataContextFactory dataContextFactory, int entityId)
		{
			using(IDataContext context = dataContextFactory.GetContext(false))
			{
				var entity = context.GetQuery<TEntity>().FirstOrDefault(x => x.Id == entityId);
				if (entity == null) return;
				entity.LockedById = null;
				context.SaveChanges(true, true, false, 10);
			}
		}
		public void Dispose()
		{
			UnlockEntity(_dataContextFactory, _entityId);
		}
	}
	/// <summary>
	/// Carries the user holding the lock.
	/// </summary>
	public class EntityLockedException : Exception
	{
		public User User { get; }
		public EntityLockedException(User user)
		{
			this.User = user;
		}
	}
}
