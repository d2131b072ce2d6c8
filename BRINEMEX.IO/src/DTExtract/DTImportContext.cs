/*
 * Extends the base import context with four extra values and lets the generic cloneable interface
 * copy it: Clone runs the copy constructor, which copies the base state and then each extra value.
 */
namespace BRINEMEX.IO.DTExtract
{
  using BRINEMEX.Infrastructure.Interfaces;
  using BRINEMEX.Infrastructure.Interfaces.Misc;



  class DTImportContext : BRINEMEX.IO.Conversions.ImportContext, ICloneable_<DTImportContext>
  {
    /// <summary>
    /// The extra values keep their defaults: 0, an empty string, 0 and 0.
    /// </summary>
    public DTImportContext(BRINEMEX.Infrastructure.Interfaces.Providers.IImportContext other) : base(other)
    { }

    public DTImportContext(DTImportContext other) : base(other)
    {
      this.ApplicantCount = other.ApplicantCount;
      this.Accountant = other.Accountant;
      this.CompressedFlag = other.CompressedFlag;
      this.FileID = other.FileID;
    }

    /// <summary>
    /// Number of Applicants in group
    /// </summary>
    public int ApplicantCount { get; set; }

    public string Accountant { get; set; } = string.Empty;

    public byte CompressedFlag { get; set; }

    public uint FileID { get; set; }

    DTImportContext ICloneable_<DTImportContext>.Clone()
    {
      return new DTImportContext(this);
    }
  }
} // end ns
