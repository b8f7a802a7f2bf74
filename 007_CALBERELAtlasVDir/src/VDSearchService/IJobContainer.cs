/*
 * Contract for a holder that can remove a given search job.
 */
namespace CALBEREL.Atlas.VDir.VDSearchService
{
  internal interface IJobContainer
  {
    void RemoveJob(ISearchJobContact a_job);
  }
}
