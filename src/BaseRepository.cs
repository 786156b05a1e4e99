using DAL.Models;

namespace DAL
{
    /// <summary>
    /// Base class of the repositories: keeps the shared DbContext that their calls go through.
    /// </summary>
    public abstract class BaseRepository
    {
        protected readonly DbContext dbContext;

        protected BaseRepository(DbContext dbContext)
        {
            this.dbContext = dbContext;
        }
    }
}
