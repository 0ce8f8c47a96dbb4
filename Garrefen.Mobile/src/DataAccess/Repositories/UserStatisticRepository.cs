/*
 * Reads a user's statistics, optionally only those dated after a given time, and builds a sync
 * marker from the latest Date; user 0 matches no rows.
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
    public class UserStatisticRepository : EntityRepository<UserStatistic>
    {
        public UserStatisticRepository(GarrefenContext context) : base(context) { }

		public async Task<List<UserStatistic>> GetUserStatisticsAsync(int userId, DateTimeOffset? time = null)
		{
            // The time comparison is strict, so a statistic whose Date equals time exactly is left
            // out; for example, passing a row's own Date excludes that row.
            if(time != null)
            {            
                return await GetAll().Where(x => x.UserId == userId && userId != 0 && x.Date > time.Value).ToListAsync();
            }
            else
            {
			    return await GetAll().Where(x => x.UserId == userId && userId != 0).ToListAsync();
            }
        }

		public async Task<SyncTime> GetUserStatisticsTimeAsync(int userId)
		{

			// The marker's UpdatedDate is filled from each statistic's Date, so the newest dated
			// statistic supplies both the date and the Id.
			return await GetAll()
				   .Where(t => t.UserId == userId && userId != 0)
				   .OrderByDescending(x => x.Date)
				   .Select(x => new SyncTime { UpdatedDate = x.Date, Id = x.Id })
				   .FirstOrDefaultAsync();
		}
	}
}
