/*
 * Queries podcast groups as a tree keyed by ParentId, with root groups having a null parent. Group
 * id 0 stands for the root level, and the time query gives the newest change among a group's
 * children for syncing.
 */
using System.Collections.Generic;
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Threading.Tasks;
using Garrefen.Mobile.Model.Transient;

namespace Garrefen.Mobile.DataAccess.Repositories
{
    public class PodcastGroupRepository : EntityRepository<PodcastGroup>
    {
        public PodcastGroupRepository(GarrefenContext context)
            : base(context)
        {
        }

        /// <summary>
        /// groupId 0 becomes a ParentId of null, so GetChildrenAsync(0) returns the active root
        /// groups. Inactive groups are left out, and thumbnails, backgrounds and one level of child
        /// groups are loaded.
        /// </summary>
        public async Task<List<PodcastGroup>> GetChildrenAsync(int groupId)
        {
            return await GetAll()
                .Include(t => t.Thumbnails)
                .Include(t => t.Backgrounds)
                .Include(t => t.ChildPodcastGroups).Where(t => t.ParentId == (groupId == 0 ? (int?)null : (int?)groupId) && t.Active)
                .ToListAsync();
        }

        /// <summary>
        /// Inactive children count here too. The result is the id and UpdatedDate of the most
        /// recently updated child, or null when the group has no children.
        /// </summary>
        public async Task<SyncTime> GetChildrenTimeAsync(int groupId)
        {
            return await GetAll().Where(t => t.ParentId == (groupId == 0 ? (int?)null : (int?)groupId))
                .OrderByDescending(x => x.UpdatedDate)
                .Select(x => new SyncTime { UpdatedDate = x.UpdatedDate, Id = x.Id })
                .FirstOrDefaultAsync();
        }


        /// <summary>
        /// Returns every root group whether active or not, with thumbnails and backgrounds but no
        /// children.
        /// </summary>
        public async Task<List<PodcastGroup>> GetMainGroupsAsync()
        {
            return await GetAll()
                .Include(t => t.Thumbnails)
                .Include(t => t.Backgrounds).Where(t => t.ParentId == null)
                .ToListAsync();
        }
    }
}
