/*
 * Three project-scoped base classes, each layered on a different Common.Caching base: async
 * program cache, plain cache and program cache. Each stores the project ID given at construction
 * and hands out field service clients for that project through WS.GetFieldService, so subclasses
 * never pass the ID themselves.
 */
using Common.Caching;
using Field.Service;
using Field.Services;

namespace Field.Caching
{
    public abstract class FieldAsyncProgramCacheBase : AsyncProgramCacheBase
    {
        /// <summary>
        /// Set once in the constructor; the private setter keeps subclasses from pointing the cache
        /// at another project.
        /// </summary>
        protected int ProjectID { get; private set; }

        protected FieldAsyncProgramCacheBase(int projectID, ExtendedSQLiteConnection database)
            : base(database)
        {
            this.ProjectID = projectID;
        }

        /// <summary>
        /// A null timeout is passed straight through to WS.GetFieldService.
        /// </summary>
        protected FieldServiceMobileClient GetFieldService(int? timeOutSeconds = null)
        {
            return WS.GetFieldService(ProjectID, timeOutSeconds);
        }

        /// <summary>
        /// Same call as GetFieldService but with 600 in the timeout argument, for requests expected
        /// to run long.
        /// </summary>
        protected FieldServiceMobileClient GetFieldSlowService()
        {
            return WS.GetFieldService(ProjectID, 600);
        }
    }

    public class FieldCacheBase : CacheBase
    {
        protected int ProjectID { get; private set; }

        protected FieldCacheBase(int projectID, ExtendedSQLiteConnection database)
            : base(database)
        {
            ProjectID = projectID;
        }

        protected FieldServiceMobileClient GetFieldService(int? timeOutSeconds = null)
        {
            return WS.GetFieldService(ProjectID, timeOutSeconds);
        }

        protected FieldServiceMobileClient GetFieldSlowService()
        {
            return WS.GetFieldService(ProjectID, 600);
        }
    }

    public abstract class FieldProgramCacheBase : ProgramCacheBase
    {
        protected int ProjectID { get; private set; }

        protected FieldProgramCacheBase(int projectID, ExtendedSQLiteConnection database)
            : base(database)
        {
            ProjectID = projectID;
        }

        protected FieldServiceMobileClient GetFieldService(int? timeOutSeconds = null)
        {
            return WS.GetFieldService(ProjectID, timeOutSeconds);
        }

        protected FieldServiceMobileClient GetFieldSlowService()
        {
            return WS.GetFieldService(ProjectID, 600);
        }
    }
}
