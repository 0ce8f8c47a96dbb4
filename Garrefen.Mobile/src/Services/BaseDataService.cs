/*
 * A generic base for services that mirror an API resource at ApiUrl into a local EF Core cache
 * (GarrefenContext reached through IEntityRepository), mapping between DTOs and entities with the
 * shared AutoMapper instance. Reads are served from the cache and refreshed from the API when the
 * device is online and the server's UpdatedDate is newer. Writes change the cache first and then
 * send the change to the API when online. InitializeAsync creates the context and repositories
 * once per instance, and most public methods call it first. SaveItemToCacheAsync, UpdateItemAsync
 * and SaveThumbnailsAsync use the repositories without calling it, so an earlier call must have
 * done so. The data methods catch exceptions and report them as null or false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

using AutoMapper;

using Microsoft.EntityFrameworkCore;

using Newtonsoft.Json;

using Garrefen.Dto;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Transient;

using Garrefen.Mobile.Services.Base;

using Garrefen.Mobile.DataAccess;
using Garrefen.Mobile.Model;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;

namespace Garrefen.Mobile.Services
{
    public abstract class BaseDataService<TDto, TEntity> : ApiServiceBase, IDataService<TDto, TEntity>
        where TDto : class, IDto
        where TEntity : class, IBaseEntity
    {
        protected readonly IMapper Mapper = AutoMapperHelper.Mapper;
        /// <summary>
        /// One serializer is reused by every RequestApiAsync call on this instance.
        /// </summary>
        protected readonly JsonSerializer _serializer = new JsonSerializer();

        /// <summary>
        /// Guards the one-time creation of the context and repositories. The API setup in
        /// InitializeAsync still runs on every call.
        /// </summary>
        protected bool _isInitialized;

        protected abstract string ApiUrl { get; }
        protected GarrefenContext _context { get; private set; }
        /// <summary>
        /// A repository assigned before initialization is kept, because the null checks in
        /// InitializeAsync only fill in missing ones.
        /// </summary>
        protected IEntityRepository<TEntity> _repository { get; set; }
        protected IEntityRepository<Thumbnail> _thumbnailRepository { get; set; }
        

        public virtual async Task<TDto> GetItemAsync(int id, bool downloadContent = false) {
            return await SynchroniseItemAsync(id, downloadContent: downloadContent);
        }

        public virtual async Task<bool> InitializeAsync(bool initializeDatabase = true) {
            await base.InitializeApiServiceAsync();

            // A first call with initializeDatabase false still sets the flag, so a later call with
            // true creates neither the context nor the repositories.
            if (!_isInitialized) {
                if (initializeDatabase) {
                    _context = new GarrefenContext();

                    if (_repository == null) {
                        _repository = new EntityRepository<TEntity>(_context);
                    }

                    if (_thumbnailRepository == null) {
                        _thumbnailRepository = new EntityRepository<Thumbnail>(_context);
                    }
                }

                _isInitialized = true;
            }

            return _isInitialized;
        }

        /// <summary>
        /// Issues a GET and deserializes the body as a stream. A non-2xx response returns
        /// default(T), which is null for DTOs, without reading the body. Transport exceptions
        /// propagate to the caller.
        /// </summary>
        protected async Task<T> RequestApiAsync<T>(string apiEndpoint) {
            T result = default(T);

            using (var response = await ApiClient.GetAsync(apiEndpoint)) {
                if (response.IsSuccessStatusCode) {
                    using (var stream = await response.Content.ReadAsStreamAsync())
                    using (var reader = new StreamReader(stream))
                    using (var json = new JsonTextReader(reader)) {
                        result = _serializer.Deserialize<T>(json);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Works cache first. A cached item is compared with the server's {id}/time at whole-second
        /// precision: server 100s against local 90s re-downloads the item and updates it; local
        /// newer with twoWay set pushes it via UpdateItemAsync; equal times return the cached copy.
        /// An item not in the cache is fetched and added.
        /// </summary>
        public virtual async Task<TDto> SynchroniseItemAsync(int id, bool twoWay = false, bool downloadContent = false) {
            TDto dto = null;

            try {
                await InitializeAsync(initializeDatabase: true);

                var updateRequired = false;

                var entity = await _repository.GetAsync(id);

                if (entity != null) {
                    dto = Mapper.Map<TDto>(entity);

                    // Offline, the cached copy is returned without any server check.
                    if (!IsInternetConnected()) return dto;

                    var syncTimeApiEndpoint = $"{ApiUrl}/{id}/time";

                    var syncTimeDto = await RequestApiAsync<SyncTimeDto>(syncTimeApiEndpoint);

                    if (syncTimeDto != null) {
                        // Only DTOs that implement IModifiedDto are ever refreshed. For other
                        // types, a cached copy is returned as it stands.
                        if (dto is IModifiedDto modifiedDto) {
                            if (syncTimeDto.UpdatedDate.ToUnixTimeSeconds() > modifiedDto.UpdatedDate.ToUnixTimeSeconds()) {
                                updateRequired = true;
                            } else if (twoWay && syncTimeDto.UpdatedDate.ToUnixTimeSeconds() < modifiedDto.UpdatedDate.ToUnixTimeSeconds()) {
                                await UpdateItemAsync(dto);
                            }
                        }
                    }
                }

                if (updateRequired || dto == null) {
                    var apiEndpoint = $"{ApiUrl}/{id}";

                    dto = await RequestApiAsync<TDto>(apiEndpoint);

                    if (dto != null) {
                        entity = Mapper.Map<TEntity>(dto);

                        // updateRequired implies the entity was already cached, so the entity is
                        // updated rather than added.
                        if (updateRequired) {
                            _repository.Update(entity);
                        } else {
                            await _repository.AddAsync(entity);
                        }

                        await _repository.SaveAsync();
                    }
                }
            } catch (Exception e) {
            }

            return dto;
        }

        /// <summary>
        /// Upserts one DTO. An existing row is replaced only when both sides carry UpdatedDate and
        /// the incoming one is newer by at least a second. Thumbnails and backgrounds are saved
        /// only on that replace path.
        /// </summary>
        public async Task<bool> SaveItemToCacheAsync(TDto dto) {
            var success = false;

            try {
                if (await _repository.AnyAsync(dto.Id)) {
                    var entity = await _repository.GetAsync(dto.Id);

                    if (entity is IModifiedEntity modifiedEntity && dto is IModifiedDto modifiedDto) {
                        if (modifiedEntity.UpdatedDate.ToUnixTimeSeconds() < modifiedDto.UpdatedDate.ToUnixTimeSeconds()) {
                            _repository.ReplaceLocal(entity, Mapper.Map<TEntity>(dto));
                            await _repository.SaveAsync();

                            if (dto is IDtoWithThumbnail dtoWithThumbnail) {
                                await SaveThumbnailsAsync(dtoWithThumbnail.Thumbnails);
                                await SaveThumbnailsAsync(dtoWithThumbnail.Backgrounds);
                            }
                        }
                    }
                } else {
                    var entity = Mapper.Map<TEntity>(dto);

                    if (entity is PodcastGroup podcastGroup) {
                        // A ParentId of 0 from the DTO is stored as null, meaning no parent.
                        if (podcastGroup.ParentId == 0) podcastGroup.ParentId = null;
                    }

                    await _repository.AddAsync(entity);
                    await _repository.SaveAsync();
                }

                // Reports true even when the existing row was older-or-equal and therefore left
                // untouched.
                success = true;
            } catch (Exception e) {
            }

            return success;
        }

        /// <summary>
        /// Replaces the cached row and then PUTs the DTO to {ApiUrl}/{id}. Offline, the local
        /// change stays but the method returns false.
        /// </summary>
        public virtual async Task<bool> UpdateItemAsync(TDto dto) {
            var success = false;

            try {
                var entity = await _repository.GetAsync(dto.Id);

                _repository.ReplaceLocal(entity, Mapper.Map<TEntity>(dto));
                await _repository.SaveAsync();

                if (IsInternetConnected()) {
                    var content = new StringContent(JsonConvert.SerializeObject(dto), System.Text.Encoding.UTF8, "application/json");
                    var apiEndpoint = $"{ApiUrl}/{dto.Id}";

                    var response = await ApiClient.PutAsync(apiEndpoint, content);

                    if (response.IsSuccessStatusCode)
                        success = true;
                }
            } catch (Exception e) {
            }

            return success;
        }

        /// <summary>
        /// Reads the local cache after pulling the API's latest items into it when online.
        /// </summary>
        public virtual async Task<IEnumerable<TDto>> GetItemsAsync(bool forceRefresh = false) {
            IEnumerable<TDto> dtos = null;

            try {
                // The pull's result is ignored, so offline or after a failed pull this still
                // returns whatever is cached.
                await PullLatestAsync();

                dtos = Mapper.Map<List<TDto>>(await _repository.GetAll().ToListAsync());
            } catch (Exception e) {
            }

            return dtos;
        }

        /// <summary>
        /// Adds to the cache and then POSTs to ApiUrl. Returns true only for a 2xx response, so
        /// offline it returns false even though the item is saved locally.
        /// </summary>
        public virtual async Task<bool> AddItemAsync(TDto dto) {
            var success = false;

            try {
                await InitializeAsync(initializeDatabase: true);

                await _repository.AddAsync(Mapper.Map<TEntity>(dto));
                await _repository.SaveAsync();

                if (IsInternetConnected()) {
                    var content = new StringContent(JsonConvert.SerializeObject(dto), System.Text.Encoding.UTF8, "application/json");

                    var response = await ApiClient.PostAsync(ApiUrl, content);

                    if (response.IsSuccessStatusCode)
                        success = true;
                }
            } catch (Exception e) {
            }

            return success;
        }

        /// <summary>
        /// Deletes from the cache first, then calls DELETE on the API. The result follows the same
        /// rule as AddItemAsync.
        /// </summary>
        public virtual async Task<bool> DeleteItemAsync(int id) {
            var success = false;

            try {
                await InitializeAsync(initializeDatabase: true);

                await _repository.DeleteAsync(id);
                await _repository.SaveAsync();

                if (IsInternetConnected()) {
                    var response = await ApiClient.DeleteAsync($"{ApiUrl}/{id}");

                    if (response.IsSuccessStatusCode)
                        success = true;
                }
            } catch (Exception e) {
            }

            return success;
        }

        /// <summary>
        /// Saves every item the API lists into the local cache; false when offline or nothing
        /// came back.
        /// </summary>
        public virtual async Task<bool> PullLatestAsync() {
            var success = false;

            try {
                await InitializeAsync(initializeDatabase: true);

                if (IsInternetConnected()) {
                    var dtos = await RequestApiAsync<List<TDto>>(ApiUrl);

                    if (dtos != null) {
                        foreach (var dto in dtos) {
                            // Each item is upserted on its own. A failure there returns false
                            // inside SaveItemToCacheAsync and does not stop the loop or change
                            // success.
                            await SaveItemToCacheAsync(dto);
                        }

                        success = true;
                    }
                }
            } catch (Exception e) {
            }

            return success;
        }

        /// <summary>
        /// Applies the same newer-wins upsert to each thumbnail, saving after each one. A failure
        /// part way leaves the earlier thumbnails saved, and a null collection throws and returns
        /// false.
        /// </summary>
        public async Task<bool> SaveThumbnailsAsync(ICollection<ThumbnailDto> thumbnails) {
            var result = false;

            try {
                foreach (var dto in thumbnails) {
                    if (await _thumbnailRepository.AnyAsync(dto.Id)) {
                        var entity = await _thumbnailRepository.GetAsync(dto.Id);

                        if (entity is IModifiedEntity modifiedEntity && dto is IModifiedDto modifiedDto) {
                            if (modifiedEntity.UpdatedDate.ToUnixTimeSeconds() < modifiedDto.UpdatedDate.ToUnixTimeSeconds()) {
                                _thumbnailRepository.ReplaceLocal(entity, Mapper.Map<Thumbnail>(dto));
                                await _thumbnailRepository.SaveAsync();
                            }
                        }
                    } else {
                        await _thumbnailRepository.AddAsync(Mapper.Map<Thumbnail>(dto));
                        await _thumbnailRepository.SaveAsync();
                    }
                }

                result = true;
            } catch (Exception e) {
            }

            return result;
        }

        /// <summary>
        /// Disposes the context created in InitializeAsync before the base class cleans up.
        /// </summary>
        public override void Dispose() {
            if (_context != null) _context.Dispose();

            base.Dispose();
        }
    }
}
