/*
 * Carries either a created search job or the reason it could not be created; `Failed` is true
 * exactly when no job is present.
 */
namespace CALBEREL.Atlas.VDir.VDSearchService
{
    public class CreateSearchJobResult<T> where T : VDJobSearch
    {
        public T Job { get; private set; }
        public string ErrorMessage { get; private set; }

        /// <summary>
        /// Failure depends only on `Job`, so `CreateSucceeded(null)` would also read as failed.
        /// </summary>
        public bool Failed { get { return Job == null; } }

        public static CreateSearchJobResult<T> CreateFailed(string errorMessage)
        {
            return new CreateSearchJobResult<T> { ErrorMessage = errorMessage };
        }

        public static CreateSearchJobResult<T> CreateSucceeded(T job)
        {
            return new CreateSearchJobResult<T> { Job = job, ErrorMessage = string.Empty };
        }

        /// <summary>
        /// Private, so results can only come from the two factory methods.
        /// </summary>
        private CreateSearchJobResult()
        { }
    }
}
