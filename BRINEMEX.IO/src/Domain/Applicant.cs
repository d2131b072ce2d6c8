/*
 * Holds one applicant's identifying fields and a set of plans keyed by plan ID, guarded by a
 * ReaderWriterLockSlim that every plan-set method takes. An applicant is either created fresh with
 * a new GlobalID or rebuilt from stored data, and Sync later overwrites its fields and reconciles
 * the plan set against a refreshed list. RemovePlan, and Sync for plans flagged removed, mark a
 * plan removed and clean it up but keep its entry. Sync drops plans missing from the refresh, and
 * Cleanup empties the whole set.
 */
using static BRINEMEX.Infrastructure.ConfigValues;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;

namespace BRINEMEX.IO.Domain
{
  public class Applicant : IApplicant
  {

    public Applicant(short applicantID, IPlan plan = null)
    {
      this.globalID = System.Guid.NewGuid();
      this.applicantID = applicantID;

      Name = null;
      Ident = null;
      Date = null;
      IsRemoved = false;

      this.dateCreated = System.DateTime.UtcNow;
      DateModified = System.DateTime.UtcNow;
      LastSync = System.DateTime.UtcNow;
      LastSyncCheck = LastSync;

      if (plan != null) AddPlan(plan);
    }

    public Applicant(IApplicantData source)
    {

      globalID = source.GlobalID;
      applicantID = source.ApplicantID;

      Name = source.Name;
      Ident = source.Ident;
      Date = source.Date;
      IsRemoved = source.IsRemoved;

      this.dateCreated = source.DateCreated;
      DateModified = source.DateModified;

      // UpdateIdentifiers stamps DateModified with the current UTC time, so the DateModified
      // copied from source just above does not survive construction.
      UpdateIdentifiers(source.Name, source.Ident, source.Date);
      LastSync = System.DateTime.UtcNow;
      LastSyncCheck = LastSync;
    }


    #region IApplicant
    public System.Guid GlobalID { get { return globalID; } }
    private readonly System.Guid globalID;

    public short ApplicantID { get { return applicantID; } }
    private readonly short applicantID;

    public string Name { get; private set; }
    public string Ident { get; private set; }
    public string Date { get; private set; }
    public bool IsRemoved { get; set; }

    public System.DateTime DateCreated { get { return dateCreated; } }
    private readonly System.DateTime dateCreated;
    public System.DateTime DateModified { get; set; }
    public System.DateTime LastSync { get; private set; }
    public System.DateTime LastSyncCheck { get; set; }

    public System.DateTime Sync(IApplicantData data, IEnumerable<IPlanData> refresh)
    {
      DateModified = data.DateModified;

      Name = data.Name;
      Ident = data.Ident;
      Date = data.Date;
      IsRemoved = data.IsRemoved;

      // With a null refresh only the scalar fields change and the plan set is left as it is.
      if (refresh != null)
        try
        {
          lockPlans.EnterWriteLock();

          foreach (IPlanData pd in refresh)
          {
            // A known plan ID only takes the incoming IsRemoved flag, and a plan flagged removed
            // is cleaned up but stays in the dictionary; an unknown ID gets a new Plan built from
            // the data.
            if (planDictionary.ContainsKey(pd.PlanID))
            {
              IPlan p = planDictionary[pd.PlanID];
              p.IsRemoved = pd.IsRemoved;
              if (p.IsRemoved)
              {
                p.Cleanup();
              }
            }
            else
              planDictionary.Add(pd.PlanID, new Plan(pd));
          }
          // Plans whose ID is absent from refresh are dropped and cleaned up; ToList snapshots
          // them first so the dictionary can change inside the loop. Example: local plans 1, 2, 3
          // and refresh 1, 3 removes plan 2.
          foreach (var q in Plans.Where(q => !refresh.Any(p => p.PlanID == q.PlanID)).ToList())
          {
            planDictionary.Remove(q.PlanID);
            q.Cleanup();
          }
        }
        finally
        {
          lockPlans.ExitWriteLock();
        }

      LastSync = DateTime.UtcNow;
      return LastSync;
    }

    /// <summary>
    /// Plans hands out the live dictionary values without locking, so this lock is what a caller
    /// holds around enumerating them.
    /// </summary>
    public ReaderWriterLockSlim LockPlans { get { return lockPlans; } }

    public IEnumerable<IPlan> Plans { get { return planDictionary.Values; } }

    #endregion
    private readonly ReaderWriterLockSlim lockPlans = new ReaderWriterLockSlim();
    private readonly System.Collections.Generic.Dictionary<int, IPlan> planDictionary = new Dictionary<int, IPlan>();

    #region Other functions

    public void UpdateIdentifiers(string name, string ident, string date)
    {
      DateModified = DateTime.UtcNow;
      Name = name;
      Ident = ident;
      Date = date;
    }

    public bool HasPlans()
    {
      lockPlans.EnterReadLock();
      try
      {
        return planDictionary.Any();
      }
      finally
      {
        lockPlans.ExitReadLock();
      }
    }

    public bool HasPlan(int planID)
    {
      lockPlans.EnterReadLock();
      try
      {
        return planDictionary.ContainsKey(planID);
      }
      finally
      {
        lockPlans.ExitReadLock();
      }
    }

    public bool AddPlan(IPlan plan)
    {
      lockPlans.EnterWriteLock();
      try
      {
        // A duplicate plan ID revives the stored plan by clearing IsRemoved and the passed
        // instance is not kept; the method returns true either way.
        if (planDictionary.ContainsKey(plan.PlanID))
        {
          planDictionary[plan.PlanID].IsRemoved = false;
        }
        else
          planDictionary.Add(plan.PlanID, plan);
      }
      finally
      {
        lockPlans.ExitWriteLock();
      }

      return true;
    }

    public bool RemovePlan(int planID)
    {
      lockPlans.EnterWriteLock();
      try
      {
        // Returns false only for an unknown ID. A known plan is flagged removed and cleaned up but
        // keeps its entry, so HasPlan still reports it.
        if (!planDictionary.Keys.Contains(planID))
          return false;

        IPlan toRemove = planDictionary[planID];
        toRemove.IsRemoved = true;
        toRemove.Cleanup();
      }
      finally
      {
        lockPlans.ExitWriteLock();
      }
      return true;
    }

    #endregion

    public void Cleanup()
    {
      lockPlans.EnterWriteLock();
      try
      {
        // Each plan is cleaned up before the dictionary is cleared, all under the write lock.
        foreach (IPlan plan in Plans)
        {
          plan.Cleanup();
        }
        planDictionary.Clear();
      }
      finally
      {
        lockPlans.ExitWriteLock();
      }
    }

  }

}
