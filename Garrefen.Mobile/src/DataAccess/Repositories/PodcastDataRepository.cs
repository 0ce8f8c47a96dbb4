/*
 * Reads PodcastData rows through the shared EntityRepository base and adds a lookup by the id of
 * the owning podcast.
 */
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace Garrefen.Mobile.DataAccess.Repositories
{
    public class PodcastDataRepository : EntityRepository<PodcastData>
    {
        public PodcastDataRepository(GarrefenContext context)
            : base(context)
        {
        }

        public async Task<PodcastData> GetByPodcastIdAsync(int podcastId)
        {
            // Returns null when no row has this PodcastId. With no ordering, which of several
            // matching rows comes back is not defined.
            return await GetAll().FirstOrDefaultAsync(t => t.PodcastId == podcastId);
        }
    }
}
