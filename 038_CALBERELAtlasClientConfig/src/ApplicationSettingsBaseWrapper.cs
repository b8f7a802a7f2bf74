/*
 * Lets derived settings classes pass a settings key to the ApplicationSettingsBase constructor.
 */
using System.Configuration;

namespace CALBEREL.Atlas.ClientConfig
{
  public abstract class ApplicationSettingsBaseWrapper: ApplicationSettingsBase
  {
    protected ApplicationSettingsBaseWrapper(string aSettingsKey) : base(aSettingsKey)
    {
    }
  }
}
