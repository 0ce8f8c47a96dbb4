/*
 * Records a user's listening statistics locally and pushes the ones the server has not yet seen.
 * AddUserStatisticsAsync drops short sessions, then stores and commits the new row. When online,
 * it asks the server for its last sync time and posts every local statistic the repository returns
 * for that time. The dto of the new row is returned whether or not the upload succeeds. Null means
 * the value was filtered out or something threw.
 */
using AutoMapper;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Transient;
using Garrefen.Mobile.DataAccess.Repositories;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    public class UserStatisticService : BaseDataService<UserStatisticDto, UserStatistic>
    {
        protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/users";
        /// <summary>
        /// The minimum value for a Session statistic to be kept. Values below it are dropped
        /// before touching the database.
        /// </summary>
        private readonly int _sessionThreshold = 60;

        /// <summary>
        /// Initialize service
        /// </summary>
        /// <param name="initializeDatabase"></param>
        public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
        {
            await base.InitializeAsync(initializeDatabase);
            _repository = new UserStatisticRepository(_context);
            return _isInitialized;
        }

        public override async Task<UserStatisticDto> GetItemAsync(int id, bool downloadContent = false)
        {
            await InitializeAsync();

            return await SynchroniseItemAsync(id, true, downloadContent);
        }

        public override Task<IEnumerable<UserStatisticDto>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotSupportedException("This method is not supported in UserStore");
        }

        /// <summary>
        /// Add user statistics
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="podcastId"></param>
        /// <param name="type"></param>
        /// <param name="date"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        public async Task<UserStatisticDto> AddUserStatisticsAsync(int userId, int podcastId, StatisticTypeName type, DateTimeOffset date, decimal value)
        {
            // Only save listend sessions over the session threshold.
            if (type == StatisticTypeName.Session && value < _sessionThreshold)
            {
                // A Session of 45 returns null here without initializing anything; a Session of 60
                // or more is kept, and other types are never filtered. The decimal value is
                // compared with 60 converted to decimal.
                return null;
            }

            UserStatisticDto statisticsDto = null;
            try
            {
                await InitializeAsync();

                // Save statistics to the local database
                var userStatistic = new UserStatistic
                {
                    PodcastId = podcastId,
                    UserId = userId,
                    StatisticTypeId = (int)type,
                    StatisticValue = value,
                    Date = date
                };

                // Saved before any network work, so the statistic is kept locally even when
                // offline or when the upload fails.
                await _repository.AddAsync(userStatistic);
                await _repository.SaveAsync();

                // Mapped after SaveAsync, so any value the database assigns on save appears in the
                // returned dto.
                statisticsDto = Mapper.Map<UserStatisticDto>(userStatistic);

                if (IsInternetConnected())
                {
                    // Get sync time
                    var url = $"{ApiUrl}/{userId}/statistics/time";
                    var syncTimeDto = await RequestApiAsync<SyncTimeDto>(url);

                    // Get unsynced statistics
                    var unsyncedStatistics = await (_repository as UserStatisticRepository).GetUserStatisticsAsync(userId, syncTimeDto?.UpdatedDate);
                    // With no server time, the repository receives null, and its result alone
                    // decides what is uploaded.
                    if (unsyncedStatistics.Any())
                    {
                        // Save statistics to the server.
                        var statisticsDtos = Mapper.Map<List<UserStatisticDto>>(unsyncedStatistics);
                        url = $"{ApiUrl}/{userId}/statistics";

                        var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(statisticsDtos), System.Text.Encoding.UTF8, "application/json");
                        // The response is not checked and nothing marks the rows as sent, so the
                        // next call's server time decides what goes up again.
                        await ApiClient.PostAsync(url, content);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return statisticsDto;
        }
    }
}
