/*
 * Contract for a service that serves DTOs backed by one entity type. It lists items with optional
 * forced refresh, gets items by id with optional content download, and adds, updates or deletes
 * them with success flags. It also covers initialization and pulling the latest data.
 */
using Garrefen.Dto;
using Garrefen.Mobile.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
    public interface IDataService<TDto, TEntity> 
        where TDto : class, IDto
        where TEntity : class, IBaseEntity
    {
        Task<IEnumerable<TDto>> GetItemsAsync(bool forceRefresh = false);
        Task<TDto> GetItemAsync(int id, bool downloadContent = false);
        Task<bool> AddItemAsync(TDto item);
        Task<bool> UpdateItemAsync(TDto item);
        Task<bool> DeleteItemAsync(int id);

        Task<bool> InitializeAsync(bool initializeDatabase);
        Task<bool> PullLatestAsync();
    }
}
