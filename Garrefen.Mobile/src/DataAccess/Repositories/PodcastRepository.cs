/*
 * Reads podcasts through the base repository's GetAll query and, when a per-user favorite flag is
 * needed, through raw SQL run by the context's PodcastDtoPreSql. Each list method has a matching
 * Time method that returns the Id and date of the most recently updated matching row as a SyncTime
 * marker. DropNewFlagToPodcastsAsync loads podcasts through GetNewPodcastsAsync, changes them in
 * memory and then calls SaveAsync once.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.Model.Transient;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System;

namespace Garrefen.Mobile.DataAccess.Repositories
{
    public class PodcastRepository : EntityRepository<Podcast>
    {
   
        public PodcastRepository(GarrefenContext context) : base(context) { }

        /// <summary>
        /// Only active podcasts of the group are returned, with their Thumbnails and Backgrounds
        /// collections loaded; an unknown group id gives an empty list.
        /// </summary>
        public async Task<List<Podcast>> GetGroupPodcastsAsync(int podcastGroupId)
        {
            return await GetAll()
                .Include(t => t.Thumbnails)
                .Include(t => t.Backgrounds)
                .Where(t => t.PodcastGroupId == podcastGroupId && t.Active)
                .ToListAsync();
        }

        public async Task<List<PodcastDto>> GetGroupPodcastsWithFavsAsync(int podcastGroupId, int userId)
        { 
            // The query has two branches joined by UNION. The first keeps rows whose favorite row
            // is absent or belongs to this user, with IsFavorite falling back to 0 through ifnull.
            // The second keeps rows that have this user's favorite and takes IsFavorite from
            // f.Active. The Backgrounds and Images joins can repeat a podcast once per image or
            // background, but none of their columns is selected, so UNION merges those identical
            // rows.
            var query = "select p.Id, p.UpdatedDate, p.CreatedDate, p.Name, p.ParentName, p.Summary, p.LanguageId, p.PodcastGroupId, p.CategoryId, p.PrimaryColor, p.SecondaryColor, p.TextColor, p.Duration, p.DurationInSeconds, p.DownloadCount, p.StartDate, p.EndDate, p.Author, p.New, p.FileName, p.AudioUrl, p.Url, p.Active, ifnull(f.Active,0) as IsFavorite, p.AvailableTranscriptions, p.HasTranscription from Podcasts p left outer join Backgrounds b on p.Id = b.PodcastId left outer join Images i on p.Id = i.PodcastId left outer join UserFavorites f on p.Id = f.PodcastId where p.PodcastGroupId = " + podcastGroupId + " and p.Active = 1 and (f.UserId = " + userId + "  or f.UserId IS NULL) " +
	            "union select p.Id, p.UpdatedDate, p.CreatedDate, p.Name, p.ParentName, p.Summary, p.LanguageId, p.PodcastGroupId, p.CategoryId, p.PrimaryColor, p.SecondaryColor, p.TextColor, p.Duration, p.DurationInSeconds, p.DownloadCount, p.StartDate, p.EndDate, p.Author, p.New, p.FileName, p.AudioUrl, p.Url, p.Active, f.Active as IsFavorite, p.AvailableTranscriptions, p.HasTranscription from Podcasts p left outer join Backgrounds b on p.Id = b.PodcastId left outer join Images i on p.Id = i.PodcastId right outer join UserFavorites f on p.Id = f.PodcastId where p.PodcastGroupId = " + podcastGroupId + " and p.Active = 1 and f.UserId = " + userId + "; ";

			return await this.Context.PodcastDtoPreSql(query).ToListAsync();
        }

        /// <summary>
        /// Unlike GetGroupPodcastsAsync, this has no Active filter, so an inactive podcast with the
        /// latest UpdatedDate sets the marker; a group with no podcasts gives the default SyncTime.
        /// </summary>
        public async Task<SyncTime> GetGroupPodcastsTimeAsync(int podcastGroupId)
        {
            return await GetAll()
                .Where(t => t.PodcastGroupId == podcastGroupId)
                .OrderByDescending(x => x.UpdatedDate)
                .Select(x => new SyncTime { UpdatedDate = x.UpdatedDate, Id = x.Id })
                .FirstOrDefaultAsync();
        }
        
        /// <summary>
        /// This is the same two-branch query as the group version without the group filter, so it
        /// yields active podcasts of every group with this user's IsFavorite value, and podcasts
        /// the user has not favorited appear with IsFavorite 0.
        /// </summary>
        public async Task<List<PodcastDto>> GetUserFavoritePodcastsDtoAsync(int userId)
        {
            var query = "select p.Id, p.UpdatedDate, p.CreatedDate, p.Name, p.ParentName, p.Summary, p.LanguageId, p.PodcastGroupId, p.CategoryId, p.PrimaryColor, p.SecondaryColor, p.TextColor, p.Duration, p.DurationInSeconds, p.DownloadCount, p.StartDate, p.EndDate, p.Author, p.New, p.FileName, p.AudioUrl, p.Url, p.Active, ifnull(f.Active,0) as IsFavorite, p.AvailableTranscriptions, p.HasTranscription from Podcasts p left outer join Backgrounds b on p.Id = b.PodcastId left outer join Images i on p.Id = i.PodcastId left outer join UserFavorites f on p.Id = f.PodcastId where p.Active = 1 and (f.UserId = " + userId + "  or f.UserId IS NULL) " +
	            "union select p.Id, p.UpdatedDate, p.CreatedDate, p.Name, p.ParentName, p.Summary, p.LanguageId, p.PodcastGroupId, p.CategoryId, p.PrimaryColor, p.SecondaryColor, p.TextColor, p.Duration, p.DurationInSeconds, p.DownloadCount, p.StartDate, p.EndDate, p.Author, p.New, p.FileName, p.AudioUrl, p.Url, p.Active, f.Active as IsFavorite, p.AvailableTranscriptions, p.HasTranscription from Podcasts p left outer join Backgrounds b on p.Id = b.PodcastId left outer join Images i on p.Id = i.PodcastId right outer join UserFavorites f on p.Id = f.PodcastId where p.Active = 1 and f.UserId = " + userId + "; ";

			return await this.Context.PodcastDtoPreSql(query).ToListAsync();
        }
        
        public async Task<SyncTime> GetUserFavoritePodcastsTimeAsync(int userId)
        {
            var query = "select p.Id, p.UpdatedDate, p.CreatedDate, p.Name, p.ParentName, p.Summary, p.LanguageId, p.PodcastGroupId, p.CategoryId, p.PrimaryColor, p.SecondaryColor, p.TextColor, p.Duration, p.DurationInSeconds, p.DownloadCount, p.StartDate, p.EndDate, p.Author, p.New, p.FileName, p.AudioUrl, p.Url, p.Active, ifnull(f.Active,0) as IsFavorite, p.AvailableTranscriptions, p.HasTranscription from Podcasts p left outer join Backgrounds b on p.Id = b.PodcastId left outer join Images i on p.Id = i.PodcastId left outer join UserFavorites f on p.Id = f.PodcastId where p.Active = 1 and (f.UserId = " + userId + "  or f.UserId IS NULL) " +
	            "union select p.Id, p.UpdatedDate, p.CreatedDate, p.Name, p.ParentName, p.Summary, p.LanguageId, p.PodcastGroupId, p.CategoryId, p.PrimaryColor, p.SecondaryColor, p.TextColor, p.Duration, p.DurationInSeconds, p.DownloadCount, p.StartDate, p.EndDate, p.Author, p.New, p.FileName, p.AudioUrl, p.Url, p.Active, f.Active as IsFavorite, p.AvailableTranscriptions, p.HasTranscription from Podcasts p left outer join Backgrounds b on p.Id = b.PodcastId left outer join Images i on p.Id = i.PodcastId right outer join UserFavorites f on p.Id = f.PodcastId where p.Active = 1 and f.UserId = " + userId + "; ";

			// The ordering and projection are applied to the rows the SQL returns, so the row with
			// the newest UpdatedDate supplies the marker.
			return await this.Context.PodcastDtoPreSql(query).OrderByDescending(x => x.UpdatedDate).Select(x => new SyncTime { UpdatedDate = x.UpdatedDate, Id = x.Id }).FirstOrDefaultAsync();
        }
       

        /// <summary>
        /// A podcast is returned only when both Active and New are true; its group is not
        /// considered.
        /// </summary>
        public async Task<List<Podcast>> GetNewPodcastsAsync()
        {
            return await GetAll()
                .Include(t => t.Thumbnails)
                .Include(t => t.Backgrounds)
                .Where(t => t.Active && t.New)
                .ToListAsync();
        }

        /// <summary>
        /// The marker is taken over the same Active and New set that GetNewPodcastsAsync returns.
        /// </summary>
        public async Task<SyncTime> GetNewPodcastsTimeAsync()
        {
            return await GetAll()
                .Where(x => x.Active&& x.New)
                .OrderByDescending(x => x.UpdatedDate)
                .Select(x => new SyncTime { UpdatedDate = x.UpdatedDate, Id = x.Id })
                .FirstOrDefaultAsync();
        }
        /// <summary>
        /// Clears New on each active new podcast whose Id is not in exclude, then saves once if
        /// anything changed. For example, with new podcasts 1, 2 and 3 and exclude [2], podcasts 1
        /// and 3 get New set to false and SaveAsync runs once.
        /// </summary>
        public async Task DropNewFlagToPodcastsAsync(List<int> exclude)
        {
            bool updateRequired = false;

            var podcasts = await GetNewPodcastsAsync();
            // exclude is read only when new podcasts exist, so an empty result never touches it.
            if (podcasts.Any())
            {
                podcasts = podcasts.Where(p => !exclude.Contains(p.Id)).ToList();
            }

            foreach (var podcast in podcasts)
            {                
                podcast.New = false;
                updateRequired = true;
            }

            // updateRequired is set only inside the loop, so no save happens when every new
            // podcast is excluded or none exist.
            if (updateRequired)
            {
                await SaveAsync();
            }
        }
    }
}
