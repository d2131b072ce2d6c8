/*
 * Builds diagnostic locations, with one mutable object serving both as the fluent builder and as
 * the ILocation it returns. The static helpers take a fresh instance from Builder, attach a
 * structure or value item and call BuildLocation. BuildLocation derives the TOC path, field path
 * and applicant ID from the item's live link, unless a field path was already set. It then drops
 * the item references and returns the builder itself, or null when it ends with neither path.
 */
using System.Linq;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Extensions;
namespace BRINEMEX.DDM.Evaluation.Diagnostics
{
    internal class DiagnosticLocationBuilder : BRINEMEX.Infrastructure.Interfaces.ILocation, ILocationBuilder
    {
        /// <summary>
        /// Applicant and plan both default to 1, so a location built without an applicant keeps 1.
        /// SetApplicantID cannot set a value below that.
        /// </summary>
        protected DiagnosticLocationBuilder()
        {
            ApplicantID = 1;
            PlanID = 1; //The only entity
        }

        /// <summary>
        /// Copies the four location values. No structure or value item is carried over.
        /// </summary>
        internal DiagnosticLocationBuilder(BRINEMEX.Infrastructure.Interfaces.ILocation other)
        {
            ApplicantID = other.ApplicantID;
            PlanID = other.PlanID; //The only entity
            GetTocPath = other.GetTocPath;
            GetFieldPath = other.GetFieldPath;
        }

        /// <summary>
        /// Gets an <see cref="ILocationBuilder"/> instance.
        /// </summary>
        internal static ILocationBuilder Builder
        {
            get
            {
                // A new builder is created on every read because BuildLocation returns the builder
                // itself as the location. Sharing one instance would let later builds change
                // earlier results.
                return new DiagnosticLocationBuilder();
            }
        }

        /// <summary>
        /// Builds a Location object from a StructureItem.
        /// </summary>
        /// <param name="item">The <see cref="BRINEMEX.Infrastructure.Interfaces.IStructureItem"/> instance.</param>
        /// <returns>A <see cref="BRINEMEX.Infrastructure.Interfaces.ILocation"/> instanced upon success, <see langword="null"/> otherwise.</returns>
        internal static BRINEMEX.Infrastructure.Interfaces.ILocation BuildStructureItemLocation(BRINEMEX.Infrastructure.Interfaces.IStructureItem item)
        {
            BRINEMEX.Infrastructure.Interfaces.ILocation retVal = null;
            if (item != null)
            {
                // Returns null for a null item, or when BuildLocation finds neither a TOC path nor
                // a field path.
                retVal = Builder.SetStructureItem(item).BuildLocation();
            }

            return retVal;
        }

        /// <summary>
        /// Builds a Location object from a ValueItem.
        /// </summary>
        /// <param name="item">The <see cref="BRINEMEX.Infrastructure.Interfaces.IValueItem"/> instance.</param>
        /// <returns>A <see cref="BRINEMEX.Infrastructure.Interfaces.ILocation"/> instanced upon success, <see langword="null"/> otherwise.</returns>
        internal static BRINEMEX.Infrastructure.Interfaces.ILocation BuildValueItemLocation(BRINEMEX.Infrastructure.Interfaces.IValueItem item)
        {
            BRINEMEX.Infrastructure.Interfaces.ILocation retVal = null;
            if (item != null)
            {
                retVal = Builder.SetValueItem(item).BuildLocation();
            }

            return retVal;
        }

        /// <summary>
        /// Gets ApplicantID
        /// </summary>
        public short ApplicantID { get; private set; }

        /// <summary>
        /// Gets PlanID
        /// </summary>
        public short PlanID { get; private set; }

        /// <summary>
        /// Gets GetTocPath
        /// </summary>
        public BRINEMEX.Infrastructure.Interfaces.IdentifierPath GetTocPath { get; private set; }

        /// <summary>
        /// Gets GetFieldPath
        /// </summary>
        public BRINEMEX.Infrastructure.Interfaces.IdentifierPath GetFieldPath { get; private set; }

        public override string ToString()
        {
            return IDT.PrintLocation(this);
        }

        /// <summary>
        /// Returns null when IDT.ParseLocation gives null. Otherwise the parsed object's four
        /// values are copied into a new builder, so the result is always a
        /// DiagnosticLocationBuilder.
        /// </summary>
        public static BRINEMEX.Infrastructure.Interfaces.ILocation FromString(string s)
        {
            BRINEMEX.Infrastructure.Interfaces.ILocation retVal = null;
            BRINEMEX.Infrastructure.Interfaces.ILocation pInitializer = IDT.ParseLocation(s);
            if (pInitializer != null)
            {
                retVal = new DiagnosticLocationBuilder()
                {
                    ApplicantID = pInitializer.ApplicantID, PlanID = pInitializer.PlanID, GetTocPath = pInitializer.GetTocPath, GetFieldPath = pInitializer.GetFieldPath
                };
            }

            return retVal;
        }

        /// <summary>
        /// Sets the ApplicantID property.
        /// </summary>
        public ILocationBuilder SetApplicantID(short applicantID)
        {
            // IDs below 1 are ignored and the previous value stays. SetApplicantID(0) on a fresh
            // builder leaves 1, while SetApplicantID(3) sets 3.
            if (applicantID >= 1)
            {
                ApplicantID = applicantID;
            }

            return this;
        }

        /// <summary>
        /// Sets the PlanID property.
        /// </summary>
        public ILocationBuilder SetPlanID(short planID)
        {
            return this;
        }

        /// <summary>
        /// Sets the GetTocPath property.
        /// </summary>
        public ILocationBuilder SetTocPath(BRINEMEX.Infrastructure.Interfaces.IdentifierPath tocPath)
        {
            this.GetTocPath = tocPath;
            return this;
        }
        private BRINEMEX.Infrastructure.Interfaces.IStructureItem _StructureItem;
        /// <summary>
        /// Sets the IStructureItem property.
        /// </summary>
        public ILocationBuilder SetStructureItem(BRINEMEX.Infrastructure.Interfaces.IStructureItem item)
        {
            _StructureItem = item;
            return this;
        }
        private BRINEMEX.Infrastructure.Interfaces.IValueItem _ValueItem;
        /// <summary>
        /// Sets the IValueItem property.
        /// </summary>
        public ILocationBuilder SetValueItem(BRINEMEX.Infrastructure.Interfaces.IValueItem item)
        {
            _ValueItem = item;
            return this;
        }
        /// <summary>
        /// Sets the GetFieldPath property.
        /// </summary>
        public ILocationBuilder SetFixLink(BRINEMEX.Infrastructure.Interfaces.IdentifierPath fixLink)
        {
            this.GetFieldPath = fixLink;
            return this;
        }
        public BRINEMEX.Infrastructure.Interfaces.ILocation BuildLocation()
        {
            // Item data is used only while no field path is set. A path given through SetFixLink,
            // the copy constructor or FromString wins, and the TOC path and applicant are then not
            // derived either.
            if (this.GetFieldPath == null)
            {
                // A structure item takes precedence, so when both items are set the value item is
                // ignored.
                if (_StructureItem != null)
                {
                    // Nothing is derived unless the item is live and its link is a structure
                    // helper. Otherwise the builder's current values stand.
                    if (_StructureItem is BRINEMEX.Infrastructure.Interfaces.IStructureLive __StructureLive)
                    {
                        if (__StructureLive.Link is BRINEMEX.Infrastructure.Interfaces.IStructureHelper __StructureHelper)
                        {
                            if (__StructureHelper.GetTocPage() is BRINEMEX.Infrastructure.Interfaces.ITocHelper __TocHelper)
                            {
                                this.GetTocPath = __TocHelper.GetTocPath();
                            }

                            if (__StructureHelper.GetStructurePath() is BRINEMEX.Infrastructure.Interfaces.IdentifierPath __GetFieldPath)
                            {
                                var __ReachablePathBuilder = new BRINEMEX.Infrastructure.IdentPathBuilder(__GetFieldPath.Start);
                                // Only the leading steps before the first one with Instance 0 are
                                // kept. Steps with instances 2, 1, 0, 3 yield a path of the first
                                // two. The original path's start is reused.
                                __GetFieldPath.GetPath.TakeWhile(p => p.Instance != 0).ToList().ForEach(p => __ReachablePathBuilder.Append(p));
                                this.GetFieldPath = __ReachablePathBuilder.Complete();
                            }

                            // The root's applicant ID passes through SetApplicantID, so a root ID
                            // below 1 leaves the current value in place.
                            SetApplicantID(__StructureHelper.GetRoot().ApplicantID);
                        }
                    }
                }
                else if (_ValueItem != null && _ValueItem is BRINEMEX.Infrastructure.Interfaces.IValueLive __ValueLive)
                {
                    // The value path starts at the container. It takes the parent structure path
                    // when the parent is a structure helper, and it ends with the value's own
                    // field.
                    var __PathBuilder = new BRINEMEX.Infrastructure.IdentPathBuilder(BRINEMEX.Infrastructure.Enums.ExpressionStart.Container);
                    if (__ValueLive.Link is BRINEMEX.Infrastructure.Interfaces.IValueHelper __Link)
                    {
                        if (__Link.Parent is BRINEMEX.Infrastructure.Interfaces.IStructureHelper __Parent)
                        {
                            if (__Parent.GetTocPage() is BRINEMEX.Infrastructure.Interfaces.ITocHelper __TocHelper)
                            {
                                this.SetTocPath(__TocHelper.GetTocPath());
                            }

                            __PathBuilder.Append(__Parent.GetStructurePath());
                        }

                        SetApplicantID(__Link.GetRoot().ApplicantID);
                    }

                    __PathBuilder.Append(IDT.FromField(__ValueLive.ID));
                    // The field path is set even when the link is not a value helper; it then
                    // holds just the container start and the field.
                    this.GetFieldPath = __PathBuilder.Complete();
                    __PathBuilder.Cleanup();
                }
            }

            // Item references are cleared on every call, so a later BuildLocation on the same
            // builder does not derive from them again.
            _StructureItem = null;
            _ValueItem = null;
            // Otherwise the builder itself is returned, so setter calls made after this point
            // change the returned location too.
            if (this.GetFieldPath == null && this.GetTocPath == null)
            {
                return null;
            }

            return this;
        }
    }
}
