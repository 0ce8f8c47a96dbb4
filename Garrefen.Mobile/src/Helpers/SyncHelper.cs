/*
 * Requests server data for local tables that are still empty, each step running only when the
 * device reports internet access. DownloadGroupsAndPodcasts calls the podcast group service when
 * PodcastGroup has no rows. DownloadUserData works only for a user already stored locally, and
 * asks for favorites, achievements and settings for whichever of those tables is empty. Both
 * methods open their own GarrefenContext and swallow any exception, so a failed sync leaves the
 * tables as they were.
 */
using Garrefen.Mobile.DataAccess;
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.Services;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Garrefen.Mobile.Helpers
{
    public class SyncHelper
    {
        public static async Task DownloadGroupsAndPodcasts()
        {
            // Anything short of full Internet access, ConstrainedInternet included, returns at
            // once without opening the database.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }

            try
            {
                using (var db = new GarrefenContext())
                {
                    // Any existing group row skips the request, so this runs against an empty
                    // table only and does not refresh.
                    if (!await db.PodcastGroup.AnyAsync())
                    {
                        var podcastGroups = await DependencyService.Get<PodcastGroupService>().GetAllPodcastGroupsAsync(false);
                        podcastGroups.Any();
                    }
                    return;
                }
            }
            catch (Exception) { }
        }

        public static async Task DownloadUserData()
        {
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                return;
            }

            try
            {
                using (var db = new GarrefenContext())
                {
                    // Without a local User row for Settings.UserId, none of the three requests is
                    // made; after ClearSettings that id is 0.
                    var user = await db.User.FirstOrDefaultAsync(u => u.Id == Settings.UserId);
                    
                    if(user != null)
                    {
                        // Each check counts rows of any user and runs on its own, so a table that
                        // already holds rows is not refetched while the others still are.
                        if (!db.UserFavorite.Any())
                        {
                            await DependencyService.Get<UserFavoriteService>().GetUserFavoritesAsync(Settings.UserId);
                        }

                        if (!db.UserAchievement.Any())
                        {
                            await DependencyService.Get<UserAchievementService>().UserAchievementsAsync(Settings.UserId, false);
                        }

                        if(!db.UserSetting.Any())
                        {
                            await DependencyService.Get<UserSettingService>().GetUserSettingsAsync(Settings.UserId);
                        }
                    }                       
                    return;
                }
            }
            catch (Exception) { }
        }
    }
}
