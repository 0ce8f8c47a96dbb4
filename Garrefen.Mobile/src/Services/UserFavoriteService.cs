/*
 * Keeps a user's favorite podcasts in step between the local database and the server.
 * GetUserFavoritesAsync reads the local list and, when online, compares the server and local sync
 * times. If the server list is newer it is downloaded and missing rows are added locally;
 * otherwise local favorites created after the server time are posted up. SetUserFavoritesAsync
 * adds or removes one favorite locally first and then mirrors that change to the server. Both
 * initialize the service first, which installs the UserFavoriteRepository the casts rely on, and
 * both return what they hold so far when an exception occurs.
 */
using AutoMapper;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Transient;
using Garrefen.Mobile.DataAccess.Repositories;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    public class UserFavoriteService : BaseDataService<UserFavoriteDto, UserFavorite>
    {
        protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/users";

        /// <summary>
        /// Initialize service
        /// </summary>
        /// <param name="initializeDatabase"></param>
        public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
        {
            await base.InitializeAsync(initializeDatabase);
            // Installs the favorites repository; the casts to UserFavoriteRepository need this to
            // have run.
            _repository = new UserFavoriteRepository(_context);
            return _isInitialized;
        }

        public override Task<UserFavoriteDto> GetItemAsync(int id, bool downloadContent = false)
        {
            throw new NotSupportedException("This method is not supported in UserStore");
        }

        public override Task<IEnumerable<UserFavoriteDto>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotSupportedException("This method is not supported in UserStore");
        }

        /// <summary>
        /// Get user favorites
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<List<UserFavoriteDto>> GetUserFavoritesAsync(int userId)
        {
            // Starts empty rather than null, so an offline caller with no cache gets an empty
            // list.
            var favoriteDtos = new List<UserFavoriteDto>();
            try
            {
                await InitializeAsync();

                // Get the favorites from local cache first
                var localFavorites = await (_repository as UserFavoriteRepository).GetUserFavoritesAsync(userId);
                if (localFavorites != null)
                {
                    favoriteDtos = Mapper.Map<List<UserFavoriteDto>>(localFavorites);
                }

                // If not connected, we return favoriteDtos as is
                if (!IsInternetConnected())
                {
                    // When offline, the local cache is the whole answer and nothing is
                    // synchronised.
                    return favoriteDtos;
                }

                // Need to check download latest server favorites
                bool updateRequired = false;

                // Get server favorites time
                var url = $"{ApiUrl}/{userId}/favorites/time";
                // Null when the request yields nothing; in that case the download branch is
                // skipped.
                var serverTime = await RequestApiAsync<SyncTimeDto>(url);

                // Get local favorites time
                var localTime = await (_repository as UserFavoriteRepository).GetUserFavoritesTimeAsync(userId);

                // If server time is more recent than local time then need update
                if (serverTime != null && (localTime == null || localTime.UpdatedDate.ToUnixTimeSeconds() < serverTime.UpdatedDate.ToUnixTimeSeconds()))
                {
                    // Times are compared in whole Unix seconds, so 10:00:00.2 and 10:00:00.9 count
                    // as equal and trigger no download. A missing local time always counts as
                    // older.
                    updateRequired = true;
                }
                else
                {
                    // Send local user favorites that are more recent than the server to the server.
                    var modifiedFavDtos = favoriteDtos;
                    // With no server time, every local favorite is sent. Otherwise only favorites
                    // created after the server time go up: with a server time of 09:00, one
                    // created at 09:30 is sent and one from 08:45 is not.
                    if (serverTime != null)
                    {
                        modifiedFavDtos = modifiedFavDtos.Where(f => f.CreatedDate > serverTime.UpdatedDate).ToList();
                    }

                    url = $"{ApiUrl}/{userId}/favorites";
                    var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(modifiedFavDtos), System.Text.Encoding.UTF8, "application/json");
                    // The response is ignored; the method goes on to return the local list
                    // whatever the upload outcome.
                    await ApiClient.PostAsync(url, content);
                }

                // Get the server user favorites to refresh the local cache if required.
                if (updateRequired == true || favoriteDtos == null)
                {
                    url = $"{ApiUrl}/{userId}/favorites";
                    // Falls back to the local list when the download yields null, so a failed
                    // fetch does not empty the result.
                    favoriteDtos = await RequestApiAsync<List<UserFavoriteDto>>(url) ?? favoriteDtos;

                    // Save the favorites locally.
                    if (favoriteDtos != null && favoriteDtos.Any())
                    {
                        foreach (var fav in favoriteDtos)
                        {
                            // Only favorites missing locally are added. Local rows absent from the
                            // server list stay in the database, while the returned list is the
                            // server's.
                            await SaveUserFavoriteToLocalCacheAsync(userId, fav.PodcastId);
                        }

                        await _repository.SaveAsync();
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return favoriteDtos;
        }

        /// <summary>
        /// Save user favorite to local cache
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="podcastId"></param>
        /// <returns></returns>
        private async Task<UserFavorite> SaveUserFavoriteToLocalCacheAsync(int userId, int podcastId)
        {
            // Searches the repository's full set with synchronous LINQ and reuses any row matching
            // both user and podcast, so repeated calls add no duplicate.
            var favorite = _repository.GetAll().FirstOrDefault(f => f.UserId == userId && f.PodcastId == podcastId);
            if (favorite == null)
            {
                // CreatedDate is local time from DateTime.Now. This is the value
                // GetUserFavoritesAsync later compares with the server time when choosing what to
                // upload.
                favorite = new UserFavorite()
                {
                    PodcastId = podcastId,
                    UserId = userId,
                    CreatedDate = DateTime.Now
                };

                // Added without saving; callers commit with SaveAsync.
                await _repository.AddAsync(favorite);
            }

            return favorite;
        }

        /// <summary>
        /// Set user favorites
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="podcastId"></param>
        /// <returns></returns>
        public async Task<UserFavoriteDto> SetUserFavoritesAsync(int userId, int podcastId, bool value)
        {
            UserFavoriteDto dto = null;
            try
            {
                // A zero user or podcast id returns null before touching the database or the
                // network.
                if (userId == 0 || podcastId == 0)
                {
                    return dto;
                }

                await InitializeAsync();

                // Set only when the local table changes. It also gates both the commit and the
                // server call, so adding an existing favorite or removing a missing one sends no
                // request.
                bool saveRequired = false;

                // Save to the local database
                var local = await _repository.GetAll().FirstOrDefaultAsync(f => f.UserId == userId && f.PodcastId == podcastId);

                // Add to local if doesn't already exist and value is true
                if (local == null && value == true)
                {
                    local = await SaveUserFavoriteToLocalCacheAsync(userId, podcastId);
                    saveRequired = true;
                }

                // Remove from local if does exist and value is false
                if (local != null && value == false)
                {
                    // Marks the row for deletion; local stays non-null, so the mapping below still
                    // runs.
                    _repository.Delete(local);
                    saveRequired = true;
                }

                if (saveRequired)
                {
                    await _repository.SaveAsync();
                }

                if (local != null)
                {
                    dto = Mapper.Map<UserFavoriteDto>(local);
                }

                // Make a post to the server
                if (IsInternetConnected())
                {
                    var url = $"{ApiUrl}/{userId}/favorites";
                    if (saveRequired)
                    {
                        if (value == true)
                        {                             
                            // The endpoint takes a list, so the single favorite is wrapped in one.
                            string json = JsonConvert.SerializeObject(new List<UserFavoriteDto> { dto });
                            using (var content = new StringContent(json, System.Text.Encoding.UTF8, "application/json"))
                            using (var response = await ApiClient.PostAsync(url, content)) ;
                        }
                        else
                        {
                            // A removal goes to a per-podcast URL as a DELETE rather than a POST.
                            url = $"{ApiUrl}/{userId}/favorites/{podcastId}";
                            using (var response = await ApiClient.DeleteAsync(url)) ;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return dto;
        }
    }
}
