/*
 * Fetches a user's achievements, preferring the server and falling back to the local database, and
 * copies server results into that database. UserAchievementsAsync drives the flow. It initializes
 * the service, which installs a UserAchievementRepository, and asks the API when online. It then
 * either reads the cached rows or upserts each downloaded achievement through
 * SaveAchievementToLocalCacheAsync, and a single SaveAsync commits them. Single items go through
 * the base class's synchronisation, and the all-items listing throws.
 */
using AutoMapper;
using Garrefen.Dto.Entity;
using Garrefen.Mobile.DataAccess.Repositories;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    public class UserAchievementService : BaseDataService<UserAchievementDto, UserAchievement>
    {
        /// <summary>
        /// All user endpoints hang off this root; achievements live at
        /// {ApiUrl}/{userId}/achievements.
        /// </summary>
        protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/users";

        /// <summary>
        /// Initialize service
        /// </summary>
        /// <param name="initializeDatabase"></param>
        public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
        {
            await base.InitializeAsync(initializeDatabase);
            // Replaces the repository on each call, so the casts to UserAchievementRepository
            // below depend on InitializeAsync having run first.
            _repository = new UserAchievementRepository(_context);
            return _isInitialized;
        }

        public override async Task<UserAchievementDto> GetItemAsync(int id, bool downloadContent = false)
        {
            await InitializeAsync();

            return await SynchroniseItemAsync(id, true, downloadContent);
        }

        public override Task<IEnumerable<UserAchievementDto>> GetItemsAsync(bool forceRefresh = false)
        {
            // Achievements are only listed per user, through UserAchievementsAsync.
            throw new NotSupportedException("This method is not supported in UserStore");
        }

        /// <summary>
        /// Get user achievements
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="forceRefresh"></param>
        /// <returns></returns>
        public async Task<IEnumerable<UserAchievementDto>> UserAchievementsAsync(int userId, bool forceRefresh = false)
        {
            List<UserAchievementDto> achievementsDtos = null;
            try
            {
                await InitializeAsync();

                //user achievements from api
                if (IsInternetConnected())
                {
                    var url = $"{ApiUrl}/{userId}/achievements";
                    achievementsDtos = await RequestApiAsync<List<UserAchievementDto>>(url);
                }

                //if not got from api, try getting from local cache
                if (achievementsDtos == null || achievementsDtos.Count <= 0)
                {
                    // Reached when offline, or when the API returns null or an empty list. If the
                    // cache is also empty, the result stays null rather than becoming an empty
                    // list.
                    var achievements = await (_repository as UserAchievementRepository).GetUserAchievementsAsync(userId);
                    if (achievements != null && achievements.Count > 0)
                    {
                        achievementsDtos = Mapper.Map<List<UserAchievementDto>>(achievements);
                    }
                }
                else
                {
                    //save locally
                    foreach (var dto in achievementsDtos)
                    {
                        // Each upsert leaves its change uncommitted; the single SaveAsync after
                        // the loop commits every added or changed row together.
                        await SaveAchievementToLocalCacheAsync(userId, dto);
                    }

                    await _repository.SaveAsync();
                }
            }
            catch (Exception ex)
            {
            }

            // Null when neither source had achievements or when any step threw.
            return achievementsDtos;
        }

        /// <summary>
        /// Saves the local cache.
        /// </summary>
        /// <param name="userId">The user identifier to save; otherwise, the achievement won't be loaded by
        /// GetUserAchievementsAsync</param>
        /// <param name="dto">The achievement Dto</param>
        private async Task SaveAchievementToLocalCacheAsync(int userId, UserAchievementDto dto)
        {
            // Rows are matched on user and achievement type only, so each type has one row per
            // user. For example, a later download with type 3 and value 10 overwrites the existing
            // type-3 row, and PodcastId is set only when a row is created.
            var achievement = await (_repository as UserAchievementRepository).GetUserAchievementAsync(userId, dto.AchievementTypeId);
            if (achievement == null)
            {
                achievement = new UserAchievement
                {
                    UserId = userId,
                    PodcastId = dto.PodcastId,
                    AchievementValue = dto.AchievementValue,
                    AchievementTypeId = dto.AchievementTypeId,
                    UpdatedDate = DateTimeOffset.UtcNow
                };

                // Added but not committed; the caller's SaveAsync persists it.
                await _repository.AddAsync(achievement);
            }
            else
            {
                achievement.AchievementValue = dto.AchievementValue;
                achievement.UpdatedDate = DateTimeOffset.UtcNow;
            }
        }
    }
}
