/*
 * Represents one filing of a tax type and year that owns applicants keyed by applicant ID, a queue
 * of pending messages with a log of drained ones, a cached calculation result tagged with a level,
 * and an optional lazily loaded set of shared globals. The applicant set, the message set and the
 * calc cache each have their own ReaderWriterLockSlim, exposed as a property. Sync copies filing
 * fields from data and reconciles applicants against a refreshed list. Cleanup tears down
 * applicants, any globals already loaded, the DDM data and the calc cache.
 */
using static BRINEMEX.Infrastructure.ConfigValues;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Calc;

namespace BRINEMEX.IO.Domain
{
  public class Filing : IFiling, ICleanable
  {

    /// <summary>
    /// A filing built this way has no shared globals.
    /// </summary>
    public Filing(System.Guid filingID, TaxTypeEnum taxType, short taxYear)
    {
      this.filingID = filingID;
      this.taxType = taxType;
      this.taxYear = taxYear;

      // Version comes from Instance; dateCreated is never assigned on this path, so DateCreated
      // holds the default DateTime.
      this.Version = Instance.Version;
      this.PrevFilingID = null;
      this.NextFilingID = null;
      LastSync = DateTime.UtcNow;
      LastSyncCheck = LastSync;
    }

    public Filing(IFilingData source, Lazy<IEnumerable<IGlobalLive>> globals)
    {
      // The globals are not loaded here; they load on the first read of SharedGlobals.
      sharedGlobals = globals;
      filingID = source.FilingID;
      taxType = source.TaxType;
      taxYear = source.TaxYear;

      this.Version = source.Version;
      this.PrevFilingID = source.PrevFilingID;
      this.NextFilingID = source.NextFilingID;

      this.dateCreated = source.DateCreated;
      DateModified = source.DateModified;
      LastSync = DateTime.UtcNow;
      LastSyncCheck = LastSync;
    }


    #region IFiling

    public System.Guid FilingID { get { return filingID; } }
    private readonly System.Guid filingID;
    public TaxTypeEnum TaxType { get { return taxType; } }
    private readonly TaxTypeEnum taxType;
    public short TaxYear { get { return taxYear; } }
    private readonly short taxYear;

    public string Version { get; set; }
    public Guid? NextFilingID { get; set; }
    public Guid? PrevFilingID { get; set; }

    public System.DateTime DateCreated { get { return this.dateCreated; } }
    private readonly System.DateTime dateCreated;
    public System.DateTime DateModified { get; set; }
    public System.DateTime LastSync { get; private set; }
    public System.DateTime LastSyncCheck { get; set; }


    public System.DateTime Sync(IFilingData data, IEnumerable<IApplicantData> refresh)
    {
      DateModified = data.DateModified;
      NextFilingID = data.NextFilingID;
      PrevFilingID = data.PrevFilingID;
      Version = data.Version;

      if (refresh != null)
        try
        {
          lockApplicants.EnterWriteLock();

          foreach (IApplicantData ad in refresh)
          {
            // Applicants are matched by ApplicantID. With the same GlobalID the local object is
            // kept and only IsRemoved is copied; a different GlobalID means the slot now holds
            // another applicant, so the old one is cleaned up and replaced by one built from the
            // data.
            if (applicantDictionary.ContainsKey(ad.ApplicantID))
            {
              IApplicant local = applicantDictionary[ad.ApplicantID];
              if (local.GlobalID == ad.GlobalID)
              {
                local.IsRemoved = ad.IsRemoved;
              }
              else
              {
                local.Cleanup();
                applicantDictionary[ad.ApplicantID] = new Applicant(ad);
              }
            }
            else
              applicantDictionary.Add(ad.ApplicantID, new Applicant(ad));
          }
          // Local applicants whose ID is absent from refresh are removed from the dictionary and
          // cleaned up.
          foreach (var q in Applicants.Where(q => !refresh.Any(p => p.ApplicantID == q.ApplicantID)))
          {
            applicantDictionary.Remove(q.ApplicantID);
            q.Cleanup();
          }
        }
        finally
        {
          lockApplicants.ExitWriteLock();
        }

      LastSync = DateTime.UtcNow;
      return LastSync;
    }

    #endregion


    public ReaderWriterLockSlim LockApplicants { get { return lockApplicants; } }
    private readonly ReaderWriterLockSlim lockApplicants = new ReaderWriterLockSlim();
    private System.Collections.Generic.Dictionary<int, IApplicant> applicantDictionary = new Dictionary<int, IApplicant>();

    /// <summary>
    /// Sorted by ApplicantID and read without taking lockApplicants.
    /// </summary>
    public IEnumerable<IApplicant> Applicants { get { return applicantDictionary.Values.OrderBy(q => q.ApplicantID); } }

    public bool HasApplicants()
    {

      lockApplicants.EnterReadLock();
      try
      {
        return applicantDictionary.Any();
      }
      finally
      {
        lockApplicants.ExitReadLock();
      }
    }

    public bool HasApplicant(int applicantID)
    {
      lockApplicants.EnterReadLock();
      try
      {
        return applicantDictionary.ContainsKey(applicantID);
      }
      finally
      {
        lockApplicants.ExitReadLock();
      }
    }

    public bool AddApplicant(IApplicant applicant)
    {
      lockApplicants.EnterWriteLock();
      try
      {
        // For an occupied ID, IDs below 3 refuse a replacement already flagged removed, and ID 2
        // refuses any replacement while the stored one is not removed. Example: stored ID 2 not
        // removed, adding ID 2 returns false; once it is removed, a non-removed ID 2 replaces it.
        // Higher IDs are always replaced and new IDs always added.
        if (applicantDictionary.ContainsKey(applicant.ApplicantID))
        {
          IApplicant al = applicantDictionary[applicant.ApplicantID];
          if (applicant.ApplicantID < 3
            && applicant.IsRemoved)
            return false;
          if (applicant.ApplicantID == 2
            && !al.IsRemoved)
            return false;

          applicantDictionary[applicant.ApplicantID] = applicant;
        }
        else
          applicantDictionary.Add(applicant.ApplicantID, applicant);
      }
      finally
      {
        lockApplicants.ExitWriteLock();
      }

      return true;
    }

    public bool RemoveApplicant(int applicantID)
    {
      lockApplicants.EnterWriteLock();
      try
      {
        // Returns false only for an unknown ID. The applicant keeps its entry, is flagged removed,
        // and each of its plans goes through RemovePlan, which flags and cleans it.
        if (!applicantDictionary.ContainsKey(applicantID))
          return false;

        IApplicant toRemove = applicantDictionary[applicantID];
        toRemove.IsRemoved = true;
        foreach (IPlan plan in toRemove.Plans)
        {
          toRemove.RemovePlan(plan.PlanID);
        }
      }
      finally
      {
        lockApplicants.ExitWriteLock();
      }
      return true;
    }

    public ReaderWriterLockSlim LockMessages { get { return lockMessages; } }
    private readonly ReaderWriterLockSlim lockMessages = new ReaderWriterLockSlim();
    /// <summary>
    /// nextKey is pre-incremented, so message keys start at 1 and keep rising across drains, and
    /// log stores drained messages under those same keys.
    /// </summary>
    private int nextKey = 0;
    private System.Collections.Generic.Dictionary<int, IMessageBase> log = new Dictionary<int, IMessageBase>();
    private System.Collections.Generic.Dictionary<int, IMessageBase> messages = new Dictionary<int, IMessageBase>();

    public bool AddMessage(IMessageBase message)
    {
      lockMessages.EnterWriteLock();
      try
      {
        messages.Add(++nextKey, message);
      }
      finally
      {
        lockMessages.ExitWriteLock();
      }

      return true;
    }

    public IEnumerable<IMessageBase> GetMessages()
    {
      // Returns an empty list when nothing is queued. Otherwise each queued message is added to
      // the result, moved into log and removed from messages inside the write lock, so each
      // message is returned by only one call.
      if (messages.Keys.Count > 0)
      {
        List<IMessageBase> l = new List<IMessageBase>();

        // Holding the write lock on lockMessages excludes AddMessage while draining.
        lockMessages.EnterWriteLock();
        try
        {
          IMessageBase m;
          foreach (int k in messages.Keys.ToList())
          {
            if (messages.TryGetValue(k, out m))
            {
              l.Add(m);
              log.Add(k, m);
              messages.Remove(k);
            }
          }
        }
        finally
        {
          lockMessages.ExitWriteLock();
        }
        return l;
      }
      else
        return new List<IMessageBase>();
    }


    public IDDMData DDMData { get; set; }

    /// <summary>
    /// cacheLevel tags calcData, and a read at a higher level returns null. Example: after
    /// SetCalcData(d, 3), GetCalcData(3) returns d and GetCalcData(4) returns null. It starts at 0,
    /// so before any set only level 0 passes, returning the initial null.
    /// </summary>
    private byte cacheLevel;
    private ICalcData calcData = null;
    public ReaderWriterLockSlim LockCalcData { get { return lockCalcData; } }
    private readonly ReaderWriterLockSlim lockCalcData = new ReaderWriterLockSlim();

    public ICalcData GetCalcData(byte level)
    {
      if (level > cacheLevel)
        return null;

      lockCalcData.EnterReadLock();
      try
      {
        return calcData;
      }
      finally
      {
        lockCalcData.ExitReadLock();
      }
    }
    /// <summary>
    /// Same result as GetCalcData without touching lockCalcData.
    /// </summary>
    public ICalcData GetCalcDataNoLock(byte level)
    {
      if (level > cacheLevel)
        return null;

      return calcData;
    }

    public void SetCalcData(ICalcData data, byte level)
    {
      lockCalcData.EnterWriteLock();
      try
      {
        calcData = data;
        cacheLevel = level;
      }
      finally
      {
        lockCalcData.ExitWriteLock();
      }
    }
    /// <summary>
    /// Writes the same pair as SetCalcData without taking lockCalcData.
    /// </summary>
    public void SetCalcDataNoLock(ICalcData data, byte level)
    {
      calcData = data;
      cacheLevel = level;
    }


    public IEnumerable<IGlobalLive> SharedGlobals { get { return sharedGlobals.Value; } }
    private Lazy<IEnumerable<IGlobalLive>> sharedGlobals;

    public void Cleanup()
    {
      lockApplicants.EnterWriteLock();
      try
      {
        foreach (IApplicant applicant in Applicants)
        {
          applicant.Cleanup();
        }
        applicantDictionary.Clear();
      }
      finally
      {
        lockApplicants.ExitWriteLock();
      }

      // Globals are torn down only if already loaded, so Cleanup never triggers a load just to
      // discard it, and a filing with no globals is skipped. Each helper link is detached from
      // parent, layout and subscribers before the global's own CleanUp runs.
      if (sharedGlobals != null && sharedGlobals.IsValueCreated)
        foreach (IGlobalLive g in SharedGlobals)
        {
          IGlobalHelper h = g.Link;
          if (h != null)
          {
            h.Parent = null;
            h.Layout = null;
            h.Subscribers.Clear();
          }
          g.CleanUp();
        }

      DDMData = null;
      // Null data at level 10 leaves no cached result: reads at level 10 or below get null, and
      // higher levels fail the level check.
      SetCalcData(null, 10);
    }
  }

}
