/*
 * Looks up a user's settings, either by name or as a list, and builds a sync marker from the most
 * recently updated setting; user 0 matches no rows in any of these queries.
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
    public class UserSettingRepository : EntityRepository<UserSetting>
    {
        public UserSettingRepository(GarrefenContext context) : base(context) { }
        public async Task<UserSetting> GetUserSettingAsync(int userId, string name)
        {
			// A name that is not found, or user 0, gives the default. When a name appears more
			// than once, whichever matching row comes first is returned.
			return await GetAll().Where(x => x.UserId == userId && userId != 0 && x.Name == name).FirstOrDefaultAsync();
        }
        public async Task<List<UserSetting>> GetUserSettingsAsync(int userId)
        {
			return await GetAll().Where(x => x.UserId == userId && userId != 0).ToListAsync();
        }

		public async Task<SyncTime> GetUserSettingsTimeAsync(int userId)
		{

			return await GetAll()
				   .Where(t => t.UserId == userId && userId != 0)
				   .OrderByDescending(x => x.UpdatedDate)
				   .Select(x => new SyncTime { UpdatedDate = x.UpdatedDate, Id = x.Id })
				   .FirstOrDefaultAsync();
		}
	}
}
