/*
 * An import event for carry-forward data. Its factories name the event "CFPerm" for permanent data
 * or "CFCalc" for calculated data, and pass the given version on to ImportEvent.
 */
namespace BRINEMEX.IO
{
    public class CarryForwardImportEvent : ImportEvent
    {
        #region Classes Interface
        public static CarryForwardImportEvent CreatePerm(string version)
        {
            return new CarryForwardImportEvent(PermanentData, version);
        }

        public static CarryForwardImportEvent CreateCalc(string version)
        {
            return new CarryForwardImportEvent(CalculatedData, version);
        }
        #endregion

        #region Interface
        public const string PermanentData = "CFPerm";
        public const string CalculatedData = "CFCalc";
        #endregion

        #region Constructors
        /// <summary>
        /// This public parameterless constructor sets no name or version of its own.
        /// </summary>
        public CarryForwardImportEvent()
        {
        }

        protected CarryForwardImportEvent(string name, string version)
            : base(name, version)
        {
        }
        #endregion
    }
}
