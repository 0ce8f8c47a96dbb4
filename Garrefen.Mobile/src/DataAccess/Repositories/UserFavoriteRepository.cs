/*
 * Lists a user's favorites and builds a sync marker for them; user 0 matches no rows in either
 * query.
 */
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.Model.Transient;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garrefen.Mobile.DataAccess.Repositories
{
    public class UserFavoriteRepository : EntityRepository<UserFavorite>
    {
        public UserFavoriteRepository(GarrefenContext context) : base(context) { }

        public async Task<List<UserFavorite>> GetUserFavoritesAsync(int userId)
        {
			return await GetAll().Where(x => x.UserId == userId && userId != 0).ToListAsync();
        }
        public async Task<SyncTime> GetUserFavoritesTimeAsync(int userId)
        {

			// Favorites are ordered by CreatedDate, and that date is copied into the marker's
			// UpdatedDate field, so the marker is the newest created favorite.
			return await GetAll()
				   .Where(t => t.UserId == userId && userId != 0)
				   .OrderByDescending(x => x.CreatedDate)
				   .Select(x => new SyncTime { UpdatedDate = x.CreatedDate, Id = x.Id })
				   .FirstOrDefaultAsync();
        }
    }
}
