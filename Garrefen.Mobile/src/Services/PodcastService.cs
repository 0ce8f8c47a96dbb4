/*
 * Serves podcast lists to view models by pairing server API calls with a local database cache.
 * Each list fetcher first asks the server for a last-updated time and compares it with the time
 * the repository has stored. It downloads the full list only when the server's time is newer,
 * writes fetched items into the cache, and otherwise reads the list back from the repository. The
 * view-model methods wrap these fetchers: they keep active podcasts, format durations and mark the
 * final item. Every public method calls InitializeAsync first, which sets up the PodcastRepository
 * that the fetchers cast _repository to.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.DataAccess.Repositories;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    /// <summary>
    /// Adds group, favourites and new-podcast queries to the base data service, each with a
    /// server-time check and a cache fallback.
    /// </summary>
    public class PodcastService : BaseDataService<PodcastDto, Podcast>
    {
        /// <summary>
        /// Rebuilt from Settings.BaseApiEndpoint on every read, as are the two URLs below, so all
        /// three follow any change to the endpoint setting.
        /// </summary>
        protected override string ApiUrl
        {
            get
            {
                return Settings.BaseApiEndpoint + "/podcasts";
            }
        }
        private string _podcastGroupsApiUrl
        {
            get
            {
                return Settings.BaseApiEndpoint + "/podcastgroups";
            }
        }
        private string _userFavoritesApiUrl
        {
            get
            {
                return Settings.BaseApiEndpoint + "/userfavorites";
            }
        }

        /// <summary>
        /// Runs the base set-up, then replaces _repository with a PodcastRepository over the same
        /// _context. The fetch methods cast _repository with "as PodcastRepository", which yields
        /// null if this step has not run. Returns the base's _isInitialized flag.
        /// </summary>
        public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
        {
            await base.InitializeAsync(initializeDatabase);

            _repository = new PodcastRepository(_context);

            return _isInitialized;
        }

        /// <summary>
        /// Delegates to the base SynchroniseItemAsync and passes downloadContent through unchanged.
        /// </summary>
        public override async Task<PodcastDto> GetItemAsync(int id, bool downloadContent = false)
        {
            await InitializeAsync();

            return await SynchroniseItemAsync(id, false, downloadContent);
        }

        /// <summary>
        /// Fetches the whole podcast list straight from ApiUrl, with no time check and no cache
        /// fallback; any exception is discarded and null is returned.
        /// </summary>
        public override async Task<IEnumerable<PodcastDto>> GetItemsAsync(bool forceRefresh = false)
        {
            List<PodcastDto> podcastDtos = null;

            try
            {
                await InitializeAsync();

                podcastDtos = await RequestApiAsync<List<PodcastDto>>(ApiUrl);
            }
            catch (Exception)
            {
            }

            return podcastDtos;
        }

        /// <summary>
        /// Formats a length in seconds as minutes:seconds with two-digit seconds. For example, 125
        /// gives 2 minutes and 5 seconds, so "2:05"; 3600 gives "60:00" because minutes are not
        /// split into hours. A null input gives an empty string.
        /// </summary>
        private string GetDuration(int? duration)
        {
            if (duration == null)
            {
                return string.Empty;
            }

            var min = duration / 60;

            return $"{min}:{(duration % 60).Value.ToString("D2")}";
        }

        /// <summary>
        /// Builds group list items ordered by Order. Unlike the other two view-model methods, IsNew
        /// here comes from CreatedDate being later than one month before now, not from the New
        /// flag.
        /// </summary>
        public async Task<IEnumerable<PodcastItemViewModel>> GetPodcastGroupPodcastVMsAsync(int groupId, int userId, bool forceRefresh = false)
        {
            await InitializeAsync();

            // Taken once, so every item is compared with the same cutoff: an item created 20 days
            // ago counts as new, one created 40 days ago does not.
            var monthAgo = DateTimeOffset.UtcNow.AddMonths(-1);

            var podcastDtos = await GetPodcastGroupPodcastsAsync(groupId, userId, forceRefresh);

            // If the fetch returned null, the null-conditional chain stops here and result is
            // null. Inactive podcasts are dropped before mapping.
            var result = podcastDtos?.Where(x => x.Active)
                .Select(x => new PodcastItemViewModel
                {
                    Id = x.Id,
                    ParentId = x.PodcastGroupId,
                    Order = x.Order,
                    Name = x.Name,
                    Description = x.Description,
                    Author = x.Author,
                    Narrator = x.Narrator,
                    Active = x.Active,
                    Duration = GetDuration(x.Duration),
                    IsNew = x.CreatedDate.CompareTo(monthAgo) > 0,
                    Favorite = x.Favorite,
                    IsDownloaded = x.IsDownloaded,
                    AccessType = x.AccessType,
                    IsPaid = x.AccessType == AccessType.Paid,
                    CreatedDate = x.CreatedDate,
                    UpdatedDate = x.UpdatedDate,
                    ThumbnailId = x.Thumbnails?.FirstOrDefault()?.Id,
                    BackgroundId = x.Backgrounds?.FirstOrDefault()?.Id,
                    ThumbnailUri = x.Thumbnails?.FirstOrDefault()?.Path,
                    BackgroundUri = x.Backgrounds?.FirstOrDefault()?.Path,
                    Label = "",
                }).OrderBy(x => x.Order)
                .ToList();

            // Only the final item of the ordered list gets IsLast; a null or empty result is
            // returned as it is.
            if (result != null && result.Any())
            {
                result.Last().IsLast = true;
            }

            return result;
        }

        /// <summary>
        /// Returns a group's podcasts, fetched from the server when its time is newer and read from
        /// the cache otherwise; favourites for userId are joined in only on the cache path.
        /// </summary>
        public async Task<IEnumerable<PodcastDto>> GetPodcastGroupPodcastsAsync(int groupId, int userId, bool forceRefresh = false)
        {
            List<PodcastDto> podcastDtos = null;

            try
            {
                await InitializeAsync();

                // When offline, the server steps are skipped and the list comes from the
                // repository.
                if (IsInternetConnected())
                {
                    var localTime = await (_repository as PodcastRepository).GetGroupPodcastsTimeAsync(groupId);

                    var syncTimeUrl = $"{_podcastGroupsApiUrl}/{groupId}/podcasts/time";

                    var serverTime = await RequestApiAsync<Dto.Transient.SyncTimeDto>(syncTimeUrl);

                    if (serverTime != null)
                    {
                        // Times are compared in whole seconds, so a server time less than a second
                        // newer does not trigger a download; with no stored time the list is
                        // always fetched. If serverTime is null, podcastDtos stays null and the
                        // cache is used.
                        if (localTime == null || localTime.UpdatedDate.ToUnixTimeSeconds() < serverTime.UpdatedDate.ToUnixTimeSeconds())
                        {
                            string query = QueryParametersHelper.PrepareQuery(Dto.QueryExtensions.QueryParameters.None, Dto.QueryExtensions.QueryOptions.Sort, Dto.QueryExtensions.QueryOptions.Filter);

                            var apiUrl = $"{_podcastGroupsApiUrl}/{groupId}/podcasts{query}";

                            podcastDtos = await RequestApiAsync<List<PodcastDto>>(apiUrl);
                        }
                    }
                }

                // A null or empty server result, including the case where no fetch was made, falls
                // back to the repository's group podcasts joined with the user's favourites.
                if (podcastDtos == null || podcastDtos.Count <= 0)
                {
                    podcastDtos = await (_repository as PodcastRepository).GetGroupPodcastsWithFavsAsync(groupId, userId);

                    foreach (var podcastDto in podcastDtos)
                    {
                        // A cached item counts as downloaded when at least one PodcastData entry
                        // has non-empty Data; server items keep the IsDownloaded value they
                        // arrived with.
                        podcastDto.IsDownloaded = podcastDto.PodcastData.Any(x => x.Data != null && x.Data.Length > 0);
                    }
                }
                else
                {
                    // Each fetched item is written to the cache in turn before the server list is
                    // returned.
                    foreach (var podcastDto in podcastDtos)
                    {
                        await SaveItemToCacheAsync(podcastDto);
                    }
                }
            }
            catch (Exception)
            {
            }

            // Any exception above is discarded, so the caller gets null or the list in whatever
            // state it had reached.
            return podcastDtos;
        }

        /// <summary>
        /// Favourites keep the order the fetcher returned them in and take IsNew from the New flag;
        /// Order is not set.
        /// </summary>
        public async Task<IEnumerable<PodcastItemViewModel>> GetUserFavoritePodcastVMsAsync(int userId, bool forceRefresh = false)
        {
            await InitializeAsync();

            var podcastDtos = await GetUserFavoritePodcastsAsync(userId, forceRefresh);

            var result = podcastDtos?.Where(x => x.Active)
                .Select(x => new PodcastItemViewModel
                {
                    Id = x.Id,
                    ParentId = x.PodcastGroupId,
                    Name = x.Name,
                    Description = x.Description,
                    Author = x.Author,
                    Narrator = x.Narrator,
                    Active = x.Active,
                    IsNew = x.New,
                    Favorite = x.Favorite,
                    IsDownloaded = x.IsDownloaded,
                    AccessType = x.AccessType,
                    IsPaid = x.AccessType == AccessType.Paid,
                    Duration = GetDuration(x.Duration),
                    CreatedDate = x.CreatedDate,
                    UpdatedDate = x.UpdatedDate,
                    ThumbnailId = x.Thumbnails?.FirstOrDefault()?.Id,
                    BackgroundId = x.Backgrounds?.FirstOrDefault()?.Id,
                    ThumbnailUri = x.Thumbnails?.FirstOrDefault()?.Path,
                    BackgroundUri = x.Backgrounds?.FirstOrDefault()?.Path,
                    Label = "",
                }).ToList();

            if (result != null && result.Any())
            {
                result.Last().IsLast = true;
            }

            return result;
        }

        /// <summary>
        /// Follows the same time-check-then-fetch flow as the group method, against the user
        /// favourites endpoint. The cache fallback returns the repository's DTOs without
        /// recomputing IsDownloaded.
        /// </summary>
        public async Task<IEnumerable<PodcastDto>> GetUserFavoritePodcastsAsync(int userId, bool forceRefresh = false)
        {
            List<PodcastDto> podcastDtos = null;

            try
            {
                await InitializeAsync();

                if (IsInternetConnected())
                {
                    var localTime = await (_repository as PodcastRepository).GetUserFavoritePodcastsTimeAsync(userId);

                    var syncTimeUrl = $"{_userFavoritesApiUrl}/{userId}/podcasts/time";

                    var serverTime = await RequestApiAsync<Dto.Transient.SyncTimeDto>(syncTimeUrl);

                    if (serverTime != null)
                    {
                        if (localTime == null || localTime.UpdatedDate.ToUnixTimeSeconds() < serverTime.UpdatedDate.ToUnixTimeSeconds())
                        {
                            string query = QueryParametersHelper.PrepareQuery(Dto.QueryExtensions.QueryParameters.None, Dto.QueryExtensions.QueryOptions.Sort, Dto.QueryExtensions.QueryOptions.Filter);

                            var apiUrl = $"{_userFavoritesApiUrl}/{userId}/podcasts{query}";

                            podcastDtos = await RequestApiAsync<List<PodcastDto>>(apiUrl);
                        }
                    }
                }

                if (podcastDtos == null || podcastDtos.Count <= 0)
                {
                    podcastDtos = await (_repository as PodcastRepository).GetUserFavoritePodcastsDtoAsync(userId);
                }
                else
                {
                    foreach (var podcastDto in podcastDtos)
                    {
                        await SaveItemToCacheAsync(podcastDto);
                    }
                }
            }
            catch (Exception)
            {
            }

            return podcastDtos;
        }

        /// <summary>
        /// Keeps active podcasts flagged New, sorts them by UpdatedDate newest first and returns at
        /// most three. With five matches, only the three most recently updated remain, and the
        /// third gets IsLast.
        /// </summary>
        public async Task<IEnumerable<PodcastItemViewModel>> GetNewPodcastsVmAsync(int userId, bool forceRefresh = false)
        {
            await InitializeAsync();

            var podcastDtos = await GetNewPodcastsDtoAsync(userId, forceRefresh);

            var result = podcastDtos?.Where(x => x.Active && x.New)
                .Select(x => new PodcastItemViewModel
                {
                    Id = x.Id,
                    ParentId = x.PodcastGroupId,
                    Name = x.Name,
                    Description = x.Description,
                    Author = x.Author,
                    Narrator = x.Narrator,
                    Active = x.Active,
                    IsNew = x.New,
                    Favorite = x.Favorite,
                    IsDownloaded = x.IsDownloaded,
                    AccessType = x.AccessType,
                    IsPaid = x.AccessType == AccessType.Paid,
                    Duration = GetDuration(x.Duration),
                    CreatedDate = x.CreatedDate,
                    UpdatedDate = x.UpdatedDate,
                    ThumbnailId = x.Thumbnails?.FirstOrDefault()?.Id,
                    BackgroundId = x.Backgrounds?.FirstOrDefault()?.Id,
                    ThumbnailUri = x.Thumbnails?.FirstOrDefault()?.Path,
                    BackgroundUri = x.Backgrounds?.FirstOrDefault()?.Path,
                    Label = "",
                }).OrderByDescending(x => x.UpdatedDate)
                .Take(3)
                .ToList();

            if (result != null && result.Any())
            {
                result.Last().IsLast = true;
            }

            return result;
        }

        /// <summary>
        /// Uses the /new and /new/time paths under ApiUrl; the stored local time is not scoped by
        /// user.
        /// </summary>
        public async Task<IEnumerable<PodcastDto>> GetNewPodcastsDtoAsync(int userId, bool forceRefresh = false)
        {
            List<PodcastDto> podcastDtos = null;

            try
            {
                await InitializeAsync();

                if (IsInternetConnected())
                {
                    var localTime = await (_repository as PodcastRepository).GetNewPodcastsTimeAsync();

                    var syncTimeUrl = ApiUrl + "/new/time";

                    var serverTime = await RequestApiAsync<Dto.Transient.SyncTimeDto>(syncTimeUrl);

                    if (serverTime != null)
                    {
                        if (localTime == null || localTime.UpdatedDate.ToUnixTimeSeconds() < serverTime.UpdatedDate.ToUnixTimeSeconds())
                        {
                            string query = QueryParametersHelper.PrepareQuery(Dto.QueryExtensions.QueryParameters.None, Dto.QueryExtensions.QueryOptions.Sort, Dto.QueryExtensions.QueryOptions.Filter);

                            var apiUrl = ApiUrl + "/new" + query;

                            podcastDtos = await RequestApiAsync<List<PodcastDto>>(apiUrl);
                        }
                    }
                }

                if (podcastDtos == null || podcastDtos.Count <= 0)
                {
                    var podcasts = await (_repository as PodcastRepository).GetNewPodcastsAsync();

                    // Cached entities are mapped to DTOs only when some exist; otherwise
                    // podcastDtos keeps its null or empty server value.
                    if (podcasts != null && podcasts.Any())
                    {
                        podcastDtos = Mapper.Map<List<PodcastDto>>(podcasts);
                    }
                }
                else
                {
                    // Before the fresh list is cached, the new flag is dropped from every cached
                    // podcast not in it, so the cache ends up matching the server's current set.
                    await (_repository as PodcastRepository).DropNewFlagToPodcastsAsync(podcastDtos.Select(p => p.Id).ToList());

                    foreach (var podcastDto in podcastDtos)
                    {
                        await SaveItemToCacheAsync(podcastDto);
                    }
                }
            }
            catch (Exception)
            {
            }

            return podcastDtos;
        }
    }
}
