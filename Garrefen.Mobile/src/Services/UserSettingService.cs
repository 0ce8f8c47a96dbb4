/*
 * Reads and writes named per-user settings, caching them in the local database and syncing them
 * with the server. The typed getters look a name up through GetUserSettingAsync, which loads the
 * whole set through GetUserSettingsAsync. That method downloads the server list only when the
 * server's sync time is newer than the local one; otherwise it serves the cache.
 * SaveUserSettingsAsync writes changes locally and then uploads every local setting. All local
 * writes pass through SaveSettingToLocalCacheAsync, which commits each setting as it goes.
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
    public class UserSettingService : BaseDataService<UserSettingDto, UserSetting>
    {
        protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/users";

        /// <summary>
        /// Initialize service
        /// </summary>
        /// <param name="initializeDatabase"></param>
        public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
        {
            await base.InitializeAsync(initializeDatabase);
            // Installs the settings repository that every cast to UserSettingRepository below
            // depends on.
            _repository = new UserSettingRepository(_context);
            return _isInitialized;
        }

        public async Task<bool> GetBooleanValueAsync(int userId, string settingName)
        {
            bool value = false;
            var setting = await GetUserSettingAsync(userId, settingName);
            if (setting != null)
            {
                // bool.TryParse accepts "True" or "true"; text such as "yes" or "1" yields false.
                // The default is used only when no setting exists at all.
                bool.TryParse(setting.Value, out value);
            }
            else if (Settings.DefaultValues.ContainsKey(settingName))
            {
                // The default must be stored as a boxed bool, since this cast unboxes it outside
                // any try block.
                value = (bool)Settings.DefaultValues[settingName];
            }

            return value;
        }

        public async Task<int> GetIntegerValueAsync(int userId, string settingName)
        {
            int value = 0;
            var setting = await GetUserSettingAsync(userId, settingName);
            if (setting != null)
            {
                // Non-numeric text such as "abc" gives 0, not the default; "42" gives 42.
                int.TryParse(setting.Value, out value);
            }
            else if (Settings.DefaultValues.ContainsKey(settingName))
            {
                // The default must be a boxed int, since unboxing needs the exact type.
                value = (int)Settings.DefaultValues[settingName];
            }

            return value;
        }

        public async Task<string> GetStringValueAsync(int userId, string settingName)
        {
            string value = null;
            var setting = await GetUserSettingAsync(userId, settingName);
            if (setting != null)
            {
                value = setting.Value;
            }
            else if (Settings.DefaultValues.ContainsKey(settingName))
            {
                // A default that is not a string becomes null through the as cast.
                value = Settings.DefaultValues[settingName] as string;
            }

            return value;
        }

        /// <summary>
        /// Get user setting
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="settingName"></param>
        /// <returns></returns>
        public async Task<UserSettingDto> GetUserSettingAsync(int userId, string settingName)
        {
            UserSettingDto dto = null;
            try
            {
                // Each lookup loads the full settings set, which may reach the server, so reading
                // three settings makes three such passes.
                var userSettingDtos = await GetUserSettingsAsync(userId);
                if (userSettingDtos != null)
                {
                    // Names match with case-sensitive ordinal equality, and the first match wins.
                    dto = userSettingDtos.FirstOrDefault(s => s.Name == settingName);
                }
            }
            catch (Exception ex)
            {
            }

            return dto;
        }

        /// <summary>
        /// Get user settings
        /// </summary>
        /// <param name="userId"></param>
        /// <returns></returns>
        public async Task<IEnumerable<UserSettingDto>> GetUserSettingsAsync(int userId)
        {
            List<UserSettingDto> settingsDtos = null;
            try
            {
                await InitializeAsync();

                //get latest user settings if connection available
                if (IsInternetConnected())
                {
                    //get local time
                    var localTime = await (_repository as UserSettingRepository).GetUserSettingsTimeAsync(userId);
                    var url = $"{ApiUrl}/{userId}/settings/time";

                    //get the server time
                    var serverTime = await RequestApiAsync<SyncTimeDto>(url);
                    // Downloads only when the server time is strictly newer in whole seconds, or
                    // when no local time exists; equal times keep the cache.
                    if (serverTime != null &&
                        (localTime == null || localTime.UpdatedDate.ToUnixTimeSeconds() < serverTime.UpdatedDate.ToUnixTimeSeconds()))
                    {
                        //get user settings from api
                        url = $"{ApiUrl}/{userId}/settings";
                        settingsDtos = await RequestApiAsync<List<UserSettingDto>>(url);
                    }
                }

                //if not got from api, try getting from local cache
                if (settingsDtos == null || settingsDtos.Count <= 0)
                {
                    // Reached when offline, when the cache is current, or when the download is
                    // null or empty. An empty cache leaves the result null.
                    var settings = await (_repository as UserSettingRepository).GetUserSettingsAsync(userId);
                    if (settings != null && settings.Count > 0)
                    {
                        settingsDtos = Mapper.Map<List<UserSettingDto>>(settings);
                    }
                }
                else
                {
                    //save locally
                    foreach (var dto in settingsDtos)
                    {
                        // Each downloaded setting is upserted and committed one at a time. The
                        // returned list is the server's, not a merge with local rows.
                        await SaveSettingToLocalCacheAsync(userId, dto);
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return settingsDtos;
        }

        /// <summary>
        /// Save user settings
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="settingDtos"></param>
        /// <returns></returns>
        public async Task<bool> SaveUserSettingsAsync(int userId, List<UserSettingDto> settingDtos)
        {
            // True once saved locally, unless the upload to the server then fails.
            var result = false;
            try
            {
                await InitializeAsync();

                // Update the user setting in the local db.
                foreach (var dto in settingDtos)
                {
                    // The local write comes first, so the change is kept even when offline or when
                    // the upload fails.
                    await SaveSettingToLocalCacheAsync(userId, dto);
                }
                result = true;

                // Then send all the local user settings to the server.
                if (IsInternetConnected())
                {
                    // Uploads every local setting for the user, not just those passed in.
                    var settings = await (_repository as UserSettingRepository).GetUserSettingsAsync(userId);
                    if (settings.Any())
                    {
                        var messageDtos = Mapper.Map<List<UserSettingDto>>(settings);
                        var content = new System.Net.Http.StringContent(JsonConvert.SerializeObject(messageDtos), System.Text.Encoding.UTF8, "application/json");
                        var url = $"{ApiUrl}/{userId}/settings";
                        using (var response = await ApiClient.PostAsync(url, content))
                            result = response.IsSuccessStatusCode;
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return result;
        }

        /// <summary>
        /// Save setting to the db
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="dto"></param>
        /// <returns></returns>
        private async Task SaveSettingToLocalCacheAsync(int userId, UserSettingDto dto)
        {
            // Rows are matched by user and name, so writes through this method keep at most one
            // row per name for each user.
            var setting = await (_repository as UserSettingRepository).GetUserSettingAsync(userId, dto.Name);
            if (setting == null)
            {
                setting = new UserSetting
                {
                    UserId = userId,
                    Name = dto.Name,
                    Value = dto.Value,
                    UpdatedDate = DateTimeOffset.UtcNow
                };

                await _repository.AddAsync(setting);
            }
            else
            {
                setting.Value = dto.Value;
                setting.UpdatedDate = DateTimeOffset.UtcNow;
            }

            // Commits on every call, unlike the achievement and favorite caches, so saving n
            // settings makes n commits.
            await _repository.SaveAsync();
        }

        public override Task<UserSettingDto> GetItemAsync(int id, bool downloadContent = false)
        {
            throw new NotSupportedException("This method is not supported in UserStore");
        }

        public override Task<IEnumerable<UserSettingDto>> GetItemsAsync(bool forceRefresh = false)
        {
            throw new NotSupportedException("This method is not supported in UserStore");
        }
    }
}
