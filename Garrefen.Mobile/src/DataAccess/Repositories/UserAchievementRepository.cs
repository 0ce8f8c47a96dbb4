/*
 * Reads a user's achievement rows from the base repository's GetAll query: one row for an
 * achievement type, the full list, or a sync marker taken from the most recently updated row.
 */
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.Model.Transient;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garrefen.Mobile.DataAccess.Repositories
{
    public class UserAchievementRepository : EntityRepository<UserAchievement>
    {
        public UserAchievementRepository(GarrefenContext context) : base(context) { }

        public async Task<UserAchievement> GetUserAchievementAsync(int userId, int typeId)
        {
			// The userId != 0 term makes user 0 match no rows, so that case returns the default.
			// When several rows share a type, the first row the store returns is used.
			return await GetAll().Where(x => x.UserId == userId && userId != 0 && x.AchievementTypeId == typeId).FirstOrDefaultAsync();
        }

		public async Task<List<UserAchievement>> GetUserAchievementsAsync(int userId)
		{
			return await GetAll().Where(x => x.UserId == userId && userId != 0).ToListAsync();
        }

        public async Task<SyncTime> GetUserAchievementsTimeAsync(int userId)
        {
            
			return await GetAll()
                .Where(t => t.UserId == userId && userId != 0)
                .OrderByDescending(x => x.UpdatedDate)
				.Select(x => new SyncTime { UpdatedDate = x.UpdatedDate, Id = x.Id })
				.FirstOrDefaultAsync();
        }
    }
}
