/*
 * Wraps the current binary record as a jurisdiction ('J') tax data item. It accepts only record
 * IDs strictly between the jurisdiction start and end markers. The constructor turns the ID into a
 * jurisdiction enum number, takes the value from the record's first field, and resolves the
 * jurisdiction through the reader's keyword dictionary; Read then returns the finished object.
 */
using System;
using BRINEMEX.Infrastructure;
using BRINEMEX.Infrastructure.Keywords;
using System.Diagnostics;


namespace BRINEMEX.Keywords.Binary
{
    [DebuggerDisplay("{_DebuggerDisplay,nq}")]
    class BinaryAltJData : BinaryBaseReader, IAltJData
    {
        internal BinaryAltJData(IBinaryRecordReader reader)
            : base(reader)
        {
            // Both bounds are exclusive, so the start marker itself is rejected and EnumID is at
            // least 1 before the tax-mode shift.
            if (IsAltJ(Reader.Current.ID) == false)
                throw new InvalidOperationException();

            this.EnumID = reader.Current.ID-ReservedKeywordID.JURISDICTION_START;

            // Outside Individual mode the number is shifted by one: ID = start + 3 gives EnumID 4
            // instead of 3, and the jurisdiction lookup below uses the shifted value.
            if (reader.KeywordDictionary.TaxMode != Infrastructure.Enums.TaxTypeEnum.Individual)
                this.EnumID += 1;

            this.Value = reader.Current.Field1;
            this.Jurisdiction = reader.KeywordDictionary.GetJurisdiction(this.EnumID);
        }

        public static bool IsAltJ(int ID)
        {
            return ID > ReservedKeywordID.JURISDICTION_START && ID < ReservedKeywordID.JURISDICTION_END;
        }

        internal static ITaxDataItem Read(IBinaryRecordReader reader)
        {
            return new BinaryAltJData(reader).Read();
        }

        #region ITaxDataItem Members

        public override Char Type
        {
            get { return 'J'; }
        }

        #endregion



        #region JKeywordRow Members

        public int EnumID
        {
            get;
            private set;
        }


        public Infrastructure.Enums.TaxJurisdiction Jurisdiction
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }



        #endregion

        public override ITaxDataItem Read()
        {
            return this;
        }


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected override string _DebuggerDisplay
        {
            get
            {
                return String.Format("{0}{1} \"{2}\"", Type, EnumID, Value);
            }
        }
    }
}
