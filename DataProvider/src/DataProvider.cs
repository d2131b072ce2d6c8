/*
 * Keeps a map from filing GUID to an IFileProvider and serves create, read, update and delete
 * calls for a filing's XML tree: the filing header, its Applicant elements, each applicant's Plan
 * elements with their Data and Log children, and snapshots held by the provider. Each data call
 * resolves the provider through GetProvider, which loads the file on first use, then works on the
 * XDocument under the provider's XlmLock-style reader/writer lock (XmlLock), taking a read lock
 * for queries and a write lock for changes. Changes call SetDirty on the provider; some of them
 * also start a background thread that persists the filing under a read lock once the write lock is
 * released. Registration methods guard the map with one object lock, while the data methods read
 * the map without it.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Enums;
using BRINEMEX.Infrastructure.Interfaces;
using BRINEMEX.Infrastructure.Interfaces.Providers;
using BRINEMEX.Portable.Domain;
using BRINEMEX.Utilities;
using BRINEMEX.Factory;
using BRINEMEX.Factory.Helpers;
using System.Xml.Linq;


namespace DataProvider
{
   /// <summary>
   /// MEF exports this one class under both contracts, and the Shared policy makes a container hand
   /// the same instance to importers of IDataProvider and of IFileController, so both see the same
   /// provider map.
   /// </summary>
   [Export(typeof(IDataProvider)), Export(typeof(IFileController))]
   [PartCreationPolicy(CreationPolicy.Shared)]
   public class DataProvider : IDataProvider, IFileController, IDisposable
   {
      /// <summary>
      /// Disposes every registered provider but leaves the entries in the map.
      /// </summary>
      public void Dispose()
      {
         // clean up
         foreach (var provider in fileHandlers)
         {
            provider.Value.Dispose();
         }
      }

      /// <summary>
      /// Guards fileHandlers in the add, replace, remove and lookup methods; GetProvider,
      /// BackgroundPersist, PersistAllProviders and FlushAllProviders touch the map without taking
      /// it.
      /// </summary>
      private readonly object lockHandlers = new object();
      /// <summary>
      /// The map owns the providers for Dispose; FlushAllProviders and ReplaceFileProvider drop
      /// entries without disposing them.
      /// </summary>
      Dictionary<Guid, IFileProvider> fileHandlers = new Dictionary<Guid, IFileProvider>();

      #region File Interface      

      /// <summary>
      /// Refuses a second provider for a filing ID already in the map and reports that by returning
      /// false rather than throwing.
      /// </summary>
      public bool AddFileProvider(Guid filingID, IFileProvider provider)
      {
         lock (lockHandlers)
         {
            if (fileHandlers.ContainsKey(filingID))
               return false;

            fileHandlers.Add(filingID, provider);
            return true;
         }
      }

      /// <summary>
      /// Only swaps a provider for an ID that is already registered; an unknown ID returns false
      /// and adds nothing.
      /// </summary>
      public bool ReplaceFileProvider(Guid filingID, IFileProvider provider)
      {
         lock (lockHandlers)
         {
            if (!fileHandlers.ContainsKey(filingID))
               return false;

            // The displaced provider leaves the map here without a Dispose call.
            fileHandlers.Remove(filingID);
            fileHandlers.Add(filingID, provider);
            return true;
         }
      }

      /// <summary>
      /// Returns false for an unknown ID; a removed provider is not disposed.
      /// </summary>
      public bool RemoveFileProvider(Guid filingID)
      {
         lock (lockHandlers)
         {
            if (!fileHandlers.ContainsKey(filingID))
               return false;

            fileHandlers.Remove(filingID);
            return true;
         }
      }

      /// <summary>
      /// Unlike GetProvider, this lookup never loads the file, and a missing ID is reported as a
      /// critical exception through ExceptionReporter before null is returned.
      /// </summary>
      public IFileProvider GetFileProvider(Guid filing)
      {
         lock (lockHandlers)
         {
            if (!fileHandlers.ContainsKey(filing))
            {
               ExceptionReporter.ReportException(ExceptionSeverity.Critical, new Exception("FileProvider not loaded: " + filing), true);
               return null;
            }

            return fileHandlers[filing];
         }
      }

      /// <summary>
      /// ElementAtOrDefault returns null for an index past the end or below zero; the position
      /// follows the dictionary's enumeration order, which is not sorted by ID.
      /// </summary>
      public IFileProvider GetIndexedProvider(int i)
      {
         lock (lockHandlers)
         {
            return fileHandlers.Values.ElementAtOrDefault(i);
         }
      }

      /// <summary>
      /// Persists each provider in turn on the caller's thread, with no XmlLock taken here.
      /// </summary>
      public void PersistAllProviders()
      {
         foreach (var provider in fileHandlers.Values)
            provider.PersistFiling();
      }

      /// <summary>
      /// Empties the map without disposing the providers, so later calls for those IDs find no
      /// provider.
      /// </summary>
      public void FlushAllProviders()
      {
         fileHandlers.Clear();
      }

      /// <summary>
      /// Looking up a missing key yields a default KeyValuePair whose Value is null, so an unknown
      /// ID returns null instead of throwing; a known provider whose FilingXML is still null has
      /// LoadFile called first, so callers get a loaded tree.
      /// </summary>
      IFileProvider GetProvider(Guid filingID)
      {
         var selection = fileHandlers.Where(x => x.Key == filingID).FirstOrDefault();

         if (selection.Value != null)
         {
            if (selection.Value.FilingXML == null)
               selection.Value.LoadFile();
         }

         return selection.Value;
      }

      /// <summary>
      /// Each call starts its own thread and returns at once, so the caller does not wait for the
      /// write to storage.
      /// </summary>
      void StartPersist(Guid filingID)
      {
         var job = new Thread(() => BackgroundPersist(filingID));
         job.Start();
      }

      /// <summary>
      /// Holding the read lock lets persisting overlap other readers while keeping writers out
      /// until PersistFiling returns.
      /// </summary>
      void BackgroundPersist(Guid filingID)
      {
         var selection = fileHandlers.Where(x => x.Key == filingID).FirstOrDefault();
         selection.Value.XmlLock.EnterReadLock();
         try
         { selection.Value.PersistFiling(); }
         finally
         { selection.Value.XmlLock.ExitReadLock(); }
      }

      #region IFiling
      public IFilingData GetFiling(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);

         // An unknown filing ID has no provider and reads as no filing.
         if (file == null || ((file.FilingID == Guid.Empty) && (file.FilingXML == null)))
            return null;

         // Header fields are copied into a new xFiling while the read lock is held, so the
         // returned object does not point into the XML tree.
         xFiling filingData = new xFiling();
         file.XmlLock.EnterReadLock();
         try
         {
            XElement filingElement = file.FilingXML.Element("Filing");
            // The id, type and year attributes are parsed strictly, so a missing or malformed
            // value throws from here; the other fields tolerate missing attributes.
            filingData.FilingID = Guid.Parse(filingElement.Attribute("id").Value);
            filingData.TaxType = (TaxTypeEnum)Enum.Parse(typeof(TaxTypeEnum), filingElement.Attribute("type").Value);
            filingData.TaxYear = Int16.Parse(filingElement.Attribute("year").Value);
            filingData.Version = XmlFormatter.StringValue(filingElement.Attribute("version"));
            filingData.NextFilingID = XmlFormatter.GuidValue(filingElement.Attribute("next"));
            filingData.PrevFilingID = XmlFormatter.GuidValue(filingElement.Attribute("prev"));
            // Missing dates fall back in a chain: no date attribute gives the current UTC time,
            // and no mfD attribute copies DateCreated, so a header with neither reads both as the
            // same current time.
            filingData.DateCreated = XmlFormatter.DateValue(filingElement.Attribute("date")) ?? DateTime.UtcNow;
            filingData.DateModified = XmlFormatter.DateValue(filingElement.Attribute("mfD")) ?? filingData.DateCreated;
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return filingData;
      }

      /// <summary>
      /// Builds a fresh header document and loads it into the provider, replacing any tree
      /// GetProvider may already have loaded for that ID.
      /// </summary>
      public bool AddFiling(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            file.LoadFileFromXml(CreateFileXml(request));
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }

         // Persisting starts only after the write lock is released, because BackgroundPersist
         // needs a read lock.
         StartPersist(request.FilingID);
         return true;
      }

      /// <summary>
      /// Works as an upsert: if the provider has no tree or no Filing element, a new header is
      /// built from the request first, then every attribute is overwritten from data.
      /// </summary>
      public bool UpdateFiling(IDataRequest request, IFilingData data)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            if (file.FilingXML == null || file.FilingXML.Element("Filing") == null)
               file.LoadFileFromXml(CreateFileXml(request));

            XElement filingElement = file.FilingXML.Element("Filing");
            // The id comes from the request, not from data, so the header keeps the ID the
            // provider is registered under.
            filingElement.SetAttributeValue("id", request.FilingID.ToString());
            filingElement.SetAttributeValue("type", data.TaxType.ToString());
            filingElement.SetAttributeValue("year", data.TaxYear.ToString());
            filingElement.SetAttributeValue("version", data.Version);
            filingElement.SetAttributeValue("next", Conversion.ConvertToString(data.NextFilingID));
            filingElement.SetAttributeValue("prev", Conversion.ConvertToString(data.PrevFilingID));
            filingElement.SetAttributeValue("date", Conversion.ConvertToString(data.DateCreated));
            filingElement.SetAttributeValue("mfD", Conversion.ConvertToString(data.DateModified));

            // RefreshFilingInfo runs after the attributes change so the provider can pick up the
            // new header values; this method sets the file dirty but does not start a background
            // persist.
            file.RefreshFilingInfo();
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return true;
      }

      public bool DeleteFiling(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            // A tree without a Filing element returns false before the write lock is released by
            // the finally block.
            if (file.FilingXML.Element("Filing") == null)
               return false;

            throw new NotImplementedException();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
      }

      /// <summary>
      /// The new header carries id, type, year, the configured version and two creation stamps;
      /// next and prev links are left out until UpdateFiling sets them.
      /// </summary>
      XDocument CreateFileXml(IDataRequest request)
      {
         XDocument fileDoc = new XDocument(new XElement("Filing"));
         XElement filing = fileDoc.Element("Filing");
         filing.Add(new XAttribute("id", request.FilingID.ToString()));
         filing.Add(new XAttribute("type", request.TaxType.ToString()));
         filing.Add(new XAttribute("year", request.TaxYear.ToString()));
         filing.Add(new XAttribute("version", ConfigValues.Instance.Version));
         // The date and mfD stamps read the clock separately, so they can differ by a few ticks.
         filing.Add(new XAttribute("date", Conversion.ConvertToString(DateTime.UtcNow)));
         filing.Add(new XAttribute("mfD", Conversion.ConvertToString(DateTime.UtcNow)));
         return fileDoc;
      }
      #endregion

      #region IApplicant
      /// <summary>
      /// An unknown filing ID yields an empty list rather than null, unlike GetFiling.
      /// </summary>
      public IEnumerable<IApplicantData> GetApplicants(IDataRequest request)
      {
         List<IApplicantData> list = new List<IApplicantData>();
         var file = GetProvider(request.FilingID);
         if (file == null)
            return list;
         file.XmlLock.EnterReadLock();
         try
         {
            if (file != null)
            {
               XElement filingElement = file.FilingXML.Element("Filing");
               // Descendants finds Applicant elements at any depth under Filing, while the
               // single-applicant methods only look at direct children.
               foreach (XElement applicant in filingElement.Descendants("Applicant"))
               {
                  // Missing attributes fall back: no global gives Guid.Empty, no crD gives the
                  // current UTC time, and no mfD copies DateCreated.
                  xApplicant app = new xApplicant
                  {
                     GlobalID = XmlFormatter.GuidValue(applicant.Attribute("global")) ?? Guid.Empty,
                     ApplicantID = XmlFormatter.ShortValue(applicant.Attribute("id")).Value,
                     Name = XmlFormatter.StringValue(applicant.Attribute("name")),
                     Ident = XmlFormatter.StringValue(applicant.Attribute("ident")),
                     Date = XmlFormatter.StringValue(applicant.Attribute("date")),
                     IsRemoved = false,
                     DateCreated = XmlFormatter.DateValue(applicant.Attribute("crD")) ?? DateTime.UtcNow
                  };
                  app.DateModified = XmlFormatter.DateValue(applicant.Attribute("mfD")) ?? app.DateCreated;
                  list.Add(app);
               }
            }
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return list;
      }

      /// <summary>
      /// Returns null when no applicant matches; the early return inside try still exits the read
      /// lock through finally.
      /// </summary>
      public IApplicantData GetApplicant(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         xApplicant app = null;
         file.XmlLock.EnterReadLock();
         try
         {
            // An applicant matches when its id attribute, read as a short, equals the request's
            // ApplicantID; the first match wins, so a later element with the same id is never
            // reached.
            XElement applicant = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (applicant == null)
               return null;

            app = new xApplicant
            {
               GlobalID = XmlFormatter.GuidValue(applicant.Attribute("global")) ?? Guid.Empty,
               ApplicantID = XmlFormatter.ShortValue(applicant.Attribute("id")).Value,
               Name = XmlFormatter.StringValue(applicant.Attribute("name")),
               Ident = XmlFormatter.StringValue(applicant.Attribute("ident")),
               Date = XmlFormatter.StringValue(applicant.Attribute("date")),
               IsRemoved = false,
               DateCreated = XmlFormatter.DateValue(applicant.Attribute("crD")) ?? DateTime.UtcNow
            };
            app.DateModified = XmlFormatter.DateValue(applicant.Attribute("mfD")) ?? app.DateCreated;
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return app;
      }

      /// <summary>
      /// Returns false when an applicant with the requested id already exists, so duplicates are
      /// not created here.
      /// </summary>
      public bool AddApplicant(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var filingElement = file.FilingXML.Element("Filing");
            var applicant = filingElement.Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (applicant != null)
               return false;

            // The new applicant gets a fresh global GUID and current-time stamps but no name or
            // ident until UpdateApplicant fills them in.
            applicant = new XElement("Applicant",
                new XAttribute("global", Conversion.ConvertToString(Guid.NewGuid())),
                new XAttribute("id", Conversion.ConvertToString(request.ApplicantID)),
                new XAttribute("date", Conversion.ConvertToString(DateTime.UtcNow)));
            applicant.Add(new XAttribute("crD", Conversion.ConvertToString(DateTime.UtcNow)));
            applicant.Add(new XAttribute("mfD", Conversion.ConvertToString(DateTime.UtcNow)));
            filingElement.Add(applicant);
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         StartPersist(request.FilingID);
         return true;
      }

      /// <summary>
      /// Upserts: an applicant missing from the tree is created with the requested id before data
      /// is written onto it.
      /// </summary>
      public bool UpdateApplicant(IDataRequest request, IApplicantData data)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var filingElement = file.FilingXML.Element("Filing");
            var applicant = filingElement.Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (applicant == null)
            {
               applicant = new XElement("Applicant",
                   new XAttribute("global", Conversion.ConvertToString(Guid.NewGuid())),
                   new XAttribute("id", Conversion.ConvertToString(request.ApplicantID)),
                   new XAttribute("date", Conversion.ConvertToString(DateTime.UtcNow)));
               filingElement.Add(applicant);
            }

            // The global attribute is overwritten from data, so the GUID generated just above for
            // a new element does not survive; the date attribute is left as it was.
            applicant.SetAttributeValue("global", Conversion.ConvertToString(data.GlobalID));
            applicant.SetAttributeValue("name", Conversion.ConvertToString(data.Name));
            applicant.SetAttributeValue("ident", Conversion.ConvertToString(data.Ident));
            applicant.SetAttributeValue("crD", Conversion.ConvertToString(data.DateCreated));
            applicant.SetAttributeValue("mfD", Conversion.ConvertToString(data.DateModified));

            // Only sets the file dirty; unlike AddApplicant and DeleteApplicant, no background
            // persist is started.
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }

         return true;
      }

      /// <summary>
      /// Returns false when no applicant with the requested id exists; otherwise the element and
      /// all its Plan children go with it.
      /// </summary>
      public bool DeleteApplicant(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var applicant = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (applicant == null)
               return false;

            applicant.Remove();
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }

         StartPersist(request.FilingID);
         return true;
      }
      #endregion

      #region IPlan
      /// <summary>
      /// Every returned item takes its ApplicantID from the request, and only the first applicant
      /// with that id is searched for Plan elements.
      /// </summary>
      public IEnumerable<IPlanData> GetPlans(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         List<IPlanData> list = new List<IPlanData>();
         file.XmlLock.EnterReadLock();
         try
         {
            foreach (XElement plan in file.FilingXML.Element("Filing")
                 .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id")))).Elements("Plan"))
            {
               xPlan pData = new xPlan
               {
                  ApplicantID = request.ApplicantID,
                  PlanID = XmlFormatter.ShortValue(plan.Attribute("id")).Value,
                  IsRemoved = false,
                  DateModified = XmlFormatter.DateValue(plan.Attribute("date")) ?? DateTime.MaxValue
               };
               list.Add(pData);
            }
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return list;
      }

      /// <summary>
      /// Returns null when the applicant exists but has no Plan with the requested id.
      /// </summary>
      public IPlanData GetPlan(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         xPlan plan = null;
         file.XmlLock.EnterReadLock();
         try
         {
            var ele = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))))
                .Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (ele == null)
               return null;

            plan = new xPlan
            {
               ApplicantID = request.ApplicantID,
               PlanID = request.PlanID,
               IsRemoved = false,
               DateModified = XmlFormatter.DateValue(ele.Attribute("date")) ?? DateTime.MaxValue
            };
            // Stored dates before the year 2000 read as the current UTC time: a stamp in 1999
            // becomes now, while a missing date stays DateTime.MaxValue because its year is 9999.
            if (plan.DateModified.Year < 2000)
               plan.DateModified = DateTime.UtcNow;
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return plan;
      }

      /// <summary>
      /// An existing plan with the requested id is left as it is, yet the file is still set dirty,
      /// persisted and true returned.
      /// </summary>
      public bool AddPlan(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var app = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            var plan = app.Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
            {
               // A new plan starts with its id, a current-time stamp written through
               // Conversion.DateStamp, and an empty Data child for UpdateData to replace.
               plan = new XElement("Plan",
                   new XAttribute("id", Conversion.ConvertToString(request.PlanID)),
                   new XAttribute("date", Conversion.DateStamp(DateTime.UtcNow)),
                    new XElement("Data")
                   );
               app.Add(plan);
            }
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }

         StartPersist(request.FilingID);
         return true;
      }

      /// <summary>
      /// Upserts on the plan id and writes only the date attribute from data.DateModified; Data and
      /// Log children are left untouched.
      /// </summary>
      public bool UpdatePlan(IDataRequest request, IPlanData data)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var app = file.FilingXML.Element("Filing").Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            var plan = app.Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
            {
               plan = new XElement("Plan",
                      new XAttribute("id", Conversion.ConvertToString(request.PlanID)),
                      new XAttribute("date", Conversion.DateStamp(data.DateModified)),
                    new XElement("Data")
                   );
               app.Add(plan);
            }
            else
            {
               plan.SetAttributeValue("date", Conversion.DateStamp(data.DateModified));
            }
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return true;
      }

      /// <summary>
      /// Returns false when the plan is missing; a removed Plan takes its Data and Log children
      /// with it.
      /// </summary>
      public bool DeletePlan(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var plan = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))))
                .Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
               return false;

            plan.Remove();
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }

         StartPersist(request.FilingID);
         return true;
      }

      /// <summary>
      /// Returns null when the plan is missing; otherwise the plan's Data child is handed to
      /// KeywordFactory.ReadDataXml for decoding.
      /// </summary>
      public IEnumerable<IStructureData> GetPlanData(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         IEnumerable<IStructureData> data = new IStructureData[] { };
         file.XmlLock.EnterReadLock();
         try
         {
            var plan = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id")))).Elements("Plan")
                .FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
               return null;

            data = KeywordFactory.ReadDataXml(plan.Element("Data"));
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return data;
      }

      /// <summary>
      /// Replaces the plan's first Data element with a freshly serialized one; returns false when
      /// the plan is missing.
      /// </summary>
      public bool UpdateData(IDataRequest request, IEnumerable<IStructureItem> data)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var plan = file.FilingXML.Element("Filing").Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id")))).Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
               return false;

            var oldData = plan.Elements("Data").FirstOrDefault();
            if (oldData != null)
               oldData.Remove();

            // The new Data element is appended, so it ends up after any Log child in the plan.
            plan.Add(KeywordFactory.SerializeAllStruture(data));
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return true;
      }

      /// <summary>
      /// Same replace-and-append steps as the overload above, taking IStructureData instead of
      /// IStructureItem.
      /// </summary>
      public bool UpdateData(IDataRequest request, IEnumerable<IStructureData> data)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var plan = file.FilingXML.Element("Filing").Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id")))).Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
               return false;

            var oldData = plan.Elements("Data").FirstOrDefault();
            if (oldData != null)
               oldData.Remove();

            plan.Add(KeywordFactory.SerializeAllStruture(data));
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return true;
      }
      #endregion IPlan

      #region IEvents
      /// <summary>
      /// Two empty cases differ: a missing plan returns null, while a plan without a Log child
      /// returns an empty list.
      /// </summary>
      public IEnumerable<IEventData> GetEvents(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         List<IEventData> evtList = new List<IEventData>();
         file.XmlLock.EnterReadLock();
         try
         {
            var plan = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))))
                .Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
               return null;

            var evts = plan.Element("Log");
            if (evts == null)
               return evtList;

            foreach (XElement evt in evts.Elements("Event"))
            {
               // Type and status are stored as byte values and cast back to their enums here,
               // matching the byte casts AddEvent writes; the event text is the element's inner
               // value.
               IEventData evtData = EventFactory.CreateFrom(
                   Guid.Parse(XmlFormatter.StringValue(evt.Attribute("id"))),
                   Conversion.ConvertStamp(XmlFormatter.StringValue(evt.Attribute("date"))),
                   (EventType)XmlFormatter.ByteSafe(evt.Attribute("type")).Value,
                   (EventStatus)XmlFormatter.ByteSafe(evt.Attribute("status")).Value,
                   XmlFormatter.StringValue(evt.Attribute("name")),
                   XmlFormatter.StringValue(evt.Attribute("param")),
                   XmlFormatter.StringValue(evt.Attribute("arr")),
                   evt.Value,
                   XmlFormatter.StringValue(evt.Attribute("desc"))
                   );
               evtList.Add(evtData);
            }
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return evtList;
      }

      /// <summary>
      /// Returns false when the plan is missing; the Log child is created on the first event, so
      /// callers need not add it.
      /// </summary>
      public bool AddEvent(IDataRequest request, IEventData data)
      {
         var file = GetProvider(request.FilingID);
         file.XmlLock.EnterWriteLock();
         try
         {
            var plan = file.FilingXML.Element("Filing")
                .Elements("Applicant").FirstOrDefault(x => request.ApplicantID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))))
                .Elements("Plan").FirstOrDefault(x => request.PlanID.Equals(XmlFormatter.ShortValue(x.Attribute("id"))));
            if (plan == null)
               return false;

            if (plan.Element("Log") == null)
            {
               plan.Add(new XElement("Log"));
            }
            XElement evt = new XElement("Event");
            evt.Add(new XAttribute("id", data.EventID));
            evt.Add(new XAttribute("date", Conversion.DateStamp(data.DateStamp)));
            evt.Add(new XAttribute("type", Conversion.ConvertToString((byte)data.Type)));
            evt.Add(new XAttribute("status", Conversion.ConvertToString((byte)data.Status)));
            // Name, param, arr and desc attributes are written only when non-empty, so a null and
            // an empty string store the same way.
            if (!String.IsNullOrEmpty(data.Name))
               evt.Add(new XAttribute("name", data.Name));
            if (!String.IsNullOrEmpty(data.Param))
               evt.Add(new XAttribute("param", data.Param));
            if (!String.IsNullOrEmpty(data.Array))
               evt.Add(new XAttribute("arr", data.Array));
            // A null message is stored as empty text, keeping the element's value defined for
            // GetEvents.
            evt.Value = data.Message ?? "";
            if (!String.IsNullOrEmpty(data.Description))
               evt.Add(new XAttribute("desc", data.Description));

            plan.Element("Log").Add(evt);
            file.SetDirty();
            // Besides SetDirty, the provider's SysDirty flag is raised; no background persist is
            // started here.
            file.SysDirty = true;
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return true;
      }

      #endregion IEvents

      #region ISnapshots

      /// <summary>
      /// Snapshots are read from the provider itself, not from the filing tree, but under the same
      /// read lock as other queries.
      /// </summary>
      public IEnumerable<ISnapshotData> GetSnapshots(IDataRequest request)
      {
         var file = GetProvider(request.FilingID);
         IEnumerable<ISnapshotData> snaps = null;
         file.XmlLock.EnterReadLock();
         try
         {
            snaps = file.GetSnapshots();
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return snaps;
      }

      public ISnapshotData GetSnapshot(IDataRequest request, Guid snapshotID)
      {
         var file = GetProvider(request.FilingID);
         ISnapshotData snp = null;
         file.XmlLock.EnterReadLock();
         try
         {
            snp = file.GetSnapshot(snapshotID);
         }
         finally
         { file.XmlLock.ExitReadLock(); }
         return snp;
      }

      /// <summary>
      /// Marks the file dirty even when the provider's AddSnapShot returns false.
      /// </summary>
      public bool AddSnapShot(IDataRequest request, ISnapshotData snapshot)
      {
         var file = GetProvider(request.FilingID);
         bool retVal = false;
         file.XmlLock.EnterWriteLock();
         try
         {
            retVal = file.AddSnapShot(snapshot);
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return retVal;
      }

      /// <summary>
      /// Marks the file dirty whatever DeleteSnapShot returns, and passes its result through.
      /// </summary>
      public bool DeleteSnapShot(IDataRequest request, Guid snapshotID)
      {
         var file = GetProvider(request.FilingID);
         bool retVal = false;
         file.XmlLock.EnterWriteLock();
         try
         {
            retVal = file.DeleteSnapShot(snapshotID);
            file.SetDirty();
         }
         finally
         { file.XmlLock.ExitWriteLock(); }
         return retVal;
      }

      #endregion ISnapshots

      # endregion File Interface ****************

      /// <summary>
      /// Goes through GetFileProvider, so an unknown ID is reported as a critical exception and
      /// returns null, and the file is not loaded just to read its name.
      /// </summary>
      public string GetFilingName(IDataRequest request)
      {
         var provider = GetFileProvider(request.FilingID);
         if (provider == null)
            return null;

         return provider.PermFileName;
      }
   }
}
