/*
 * Appointment data carrying a company status text with a fixed identifier. It compares equal only
 * to other items of the same type.
 */
using System;
using System.Runtime.Serialization;

namespace CALBEREL.Atlas.UserPresence
{
  [Serializable]
  [DataContract]
  public class AUPCompanyStatusText : AUPAppointmentData
  {
    public const string IDENTIFIER = "CompanyStatusText";

    public AUPCompanyStatusText() : base()
    {
    }

    public override string Identifier
    {
      get { return IDENTIFIER; }
    }

    /// <summary>
    /// The type check comes first, so other data kinds with equal base content never match.
    /// </summary>
    public override bool CompareContent (object a_other)
    {
      return (a_other is AUPCompanyStatusText) && base.CompareContent (a_other);
    }

    public override bool CompareActiveData (object a_other)
    {
      return (a_other is AUPCompanyStatusText) && base.CompareActiveData (a_other);
    }

    /// <summary>
    /// An empty Value gives a dedicated resource text. Otherwise the label, the quoted value and
    /// the enabled or disabled text are joined. A null Value is not equal to string.Empty and so
    /// takes the formatted branch.
    /// </summary>
    public override string ToString()
    {
      if (Value != string.Empty) {
        return new Resource.ATFormatString ("{0}{1}{2}", ResX.Ids_CompanyStatusText, "'"+ Value + "' ",
          Enabled ? ResX.Ids_AUPDataObjectIsEnabled : ResX.Ids_AUPDataObjectIsDisabled).Value;
      }
      return ResX.Ids_CompanyStatusTextIsEmpty;
    }
  }
}
