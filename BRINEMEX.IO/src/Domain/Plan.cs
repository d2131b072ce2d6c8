using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.IO.Domain
{
	/// <summary>
	/// Contains live data for a specific plan, including structure and data.
	/// </summary>
	public class Plan : IPlan
	{

		/// <summary>
		/// The two IDs are fixed at construction; the other fields change under the locks or
		/// through public setters.
		/// </summary>
		private readonly short applicantID;
		private readonly short planID;
		private bool anyEvents = false;

		/// <summary>
		/// Two separate locks let event updates run without blocking readers of the live structure,
		/// and the other way round.
		/// </summary>
		private readonly ReaderWriterLockSlim lockData = new ReaderWriterLockSlim();
		private readonly ReaderWriterLockSlim lockEvents = new ReaderWriterLockSlim();

		/// <summary>
		/// The value is null until SetLiveSession is called, and Sync and Cleanup set it back to
		/// null, so reading LiveData at those times throws.
		/// </summary>
		private Lazy<ILiveSession> liveData;
		private readonly List<IEventData> events = new List<IEventData>();

		public Plan(short applicantID, short planID)
		{
			this.applicantID = applicantID;
			this.planID = planID;
			this.IsRemoved = false;
			this.DateModified = DateTime.UtcNow;
			this.LastSync = DateTime.UtcNow;
			this.LastSyncCheck = LastSync;
		}

		/// <summary>
		/// The sync times start at the moment of construction, not at any time taken from the
		/// source.
		/// </summary>
		public Plan(IPlanData source)
		{
			this.applicantID = source.ApplicantID;
			this.planID = source.PlanID;
			this.IsRemoved = source.IsRemoved;
			this.IsRemoved = source.IsRemoved;
			this.DateModified = source.DateModified;
			this.LastSync = DateTime.UtcNow;
			this.LastSyncCheck = LastSync;
		}

		/// <summary>
		/// Gets the lock object that is used for data/structure level locking.
		/// </summary>
		public ReaderWriterLockSlim LockData => lockData;

		/// <summary>
		/// Gets the lock object that is used for event level locking.
		/// </summary>
		public ReaderWriterLockSlim LockEvents => lockEvents;

		/// <summary>
		/// Gets the applicant ID from the source data.
		/// </summary>
		public short ApplicantID => applicantID;

		/// <summary>
		/// Gets the Plan ID from the source data.
		/// </summary>
		public short PlanID => planID;

		/// <summary>
		/// Indicates if this plan should be removed.
		/// </summary>
		public bool IsRemoved { get; set; }

		/// <summary>
		/// Represents the date presented by the base import data.
		/// </summary>
		public DateTime DateModified { get; set; }

		/// <summary>
		/// Represents the time the this object finished it's own import.
		/// </summary>
		public DateTime LastSync { get; private set; }

		/// <summary>
		/// Represents the time the this object last checked the latest from the data base.
		/// </summary>
		public DateTime LastSyncCheck { get; set; }


		/// <summary>
		/// Imports highlevel plan data.  Should usually be performed in conjunction with 
		/// an update to all plan data, including hierarchy.
		/// </summary>
		/// <param name="data">The base data object from the import.</param>
		/// <returns>Returns the import timestamp for this plan.</returns>
		public DateTime Sync(IPlanData data, IEnumerable<IEventData> refresh)
		{
			// These flags are set before the write lock is taken, so a reader can see the new
			// flags while the old live data is still present.
			this.DateModified = data.DateModified;
			this.IsRemoved = data.IsRemoved;
			// Only a session that exists is cleaned up; after this the plan holds no live data
			// until SetLiveSession is called again.
			lockData.EnterWriteLock();
			try
			{
				if (liveData != null)
				{
					this.LiveData.Cleanup();
					this.liveData = null;
				}
			}
			finally
			{
				lockData.ExitWriteLock();
			}

			// A null refresh leaves the current events as they are. A non-null one, even an empty
			// one, replaces them and marks events as set.
			if (refresh != null)
			{
				// a refresh was requested, do it after and outside the lock
				this.SetEvents(refresh);
			}

			LastSync = DateTime.UtcNow;
			return LastSync;
		}

		/// <summary>
		/// Immediately indicates if data has been set.
		/// </summary>
		/// <returns>Returns a boolean value indicating if the plan data has been set.</returns>
		public bool HasLive()
		{
			// if we are still importing, then yes, we have live data
			// (ideally, this is to avoid deadlocks - we should not be query-ing the database in this case anyway)
			if (this.lockData.IsWriteLockHeld)
			{
				// If this thread holds the write lock, EnterReadLock would throw under the default
				// no-recursion policy, so the check returns early.
				return true;
			}

			lockData.EnterReadLock();
			try
			{
				return this.liveData != null;
			}
			finally
			{
				lockData.ExitReadLock();
			}
		}

		/// <summary>
		/// Indicates if the lazy import has been initialized.
		/// </summary>
		/// <returns>Returns a boolean value indicating if the plan data import has started.</returns>
		public bool LiveInitialized()
		{
			lockData.EnterReadLock();
			try
			{
				// This is true only once the Lazy value has been built, not merely assigned.
				return this.liveData != null && liveData.IsValueCreated;
			}
			finally
			{
				lockData.ExitReadLock();
			}
		}

		/// <summary>
		/// Test method that indicates if events have been imported.
		/// </summary>
		/// <returns>Returns a boolean value indicated if the event data has been set.</returns>
		public bool HasEvents()
		{
			lockEvents.EnterReadLock();
			try
			{
				return this.anyEvents;
			}
			finally
			{
				lockEvents.ExitReadLock();
			}
		}

		public IEnumerable<IEventData> Events => events;

		public ILiveSession LiveData => this.liveData.Value;

		public void SetEvents(IEnumerable<IEventData> data)
		{
			lockEvents.EnterWriteLock();
			// This is set as soon as the write lock is held, so a later call to HasEvents reports
			// true even if the data was null.
			this.anyEvents = true;
			try
			{
				events.Clear();
				if (data != null) events.AddRange(data);
			}
			finally
			{
				lockEvents.ExitWriteLock();
			}
		}

		public bool AddEvent(IEventData data)
		{
			lockEvents.EnterWriteLock();
			this.anyEvents = true;
			try
			{
				// Duplicates and nulls are added without any check, and the call always returns
				// true.
				events.Add(data);
			}
			finally
			{
				lockEvents.ExitWriteLock();
			}

			return true;
		}

		/// <summary>
		/// The constructor is not run here; the Lazy builds the session on the first read of
		/// LiveData.
		/// </summary>
		public void SetLiveSession(Lazy<ILiveSession> constructor)
		{
			this.lockData.EnterWriteLock();
			try
			{
				this.liveData = constructor;
			}
			finally
			{
				this.lockData.ExitWriteLock();
			}
		}

		public bool SetSpecialGroup(IStructureItem item, Func<IEnumerable<IStructureItem>> generate)
		{
			// Only leaf items that belong to the live data can be given generated children.
			// Reading LiveData here throws if no session is set; the read lock keeps Sync and
			// Cleanup from dropping it during the check.
			if (item.Children.Any()) return false;
			LockData.EnterReadLock();
			try
			{
				if (!LiveData.GetData().Any(q => q == item)) return false;
			}
			finally
			{
				LockData.ExitReadLock();
			}

			// The generator runs outside the lock; an empty result still returns true and adds
			// nothing.
			IEnumerable<IStructureItem> items = generate.Invoke();
			if (items.Any())
			{
				LockData.EnterWriteLock();
				try
				{
					foreach (var i in items)
					{
						(item as IStructureLive).AddChild(i);
					}
				}
				finally
				{
					LockData.ExitWriteLock();
				}
			}

			return true;
		}

		/// <summary>
		/// Destroys any imported data to free up memory.
		/// </summary>
		public void Cleanup()
		{
			// A Lazy that was never built is left in place and still holds its constructor; only a
			// built session is cleaned up and dropped.
			if (this.liveData != null && this.liveData.IsValueCreated)
			{
				this.lockData.EnterWriteLock();
				try
				{
					this.LiveData.Cleanup();
					this.liveData = null;
				}
				finally
				{
					this.lockData.ExitWriteLock();
				}
			}

			this.lockEvents.EnterWriteLock();
			try
			{
				this.events.Clear();
			}
			finally
			{
				this.lockEvents.ExitWriteLock();
			}
		}
	}
}
