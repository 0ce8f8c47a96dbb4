/*
 * Serves podcast groups to the app by combining the podcastgroups API with a local repository
 * cache. GetPodcastGroupVMsAsync seeds the cache with every group when the repository is empty,
 * then asks GetPodcastGroupChildrenAsync for a parent's children. That method compares the
 * server's children timestamp with the local one and downloads and caches the children only when
 * the server is newer; otherwise it reads them from the repository. The results are filtered to
 * active groups, turned into view models ordered by Order, and the last one is flagged. The list
 * methods catch every exception and return whatever they hold at that point, usually null.
 */
using Garrefen.Dto;
using Garrefen.Dto.Entity;
using Garrefen.Dto.QueryExtensions;
using Garrefen.Dto.Transient;
using Garrefen.Mobile.DataAccess.Repositories;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.Model.Transient;
using Garrefen.Mobile.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
	/// <summary>
	/// This is a class for working with data
	/// </summary>
	public class PodcastGroupService : BaseDataService<PodcastGroupDto, PodcastGroup>
	{
		/// <summary>
		/// Api URL
		/// </summary>
		protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/podcastgroups";

		public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
		{
			await base.InitializeAsync(initializeDatabase);
			// Built after base initialization because the repository needs _context.
			_repository = new PodcastGroupRepository(_context);
			return _isInitialized;
		}

		public override async Task<PodcastGroupDto> GetItemAsync(int id, bool downloadContent = false)
		{
			await InitializeAsync();
			return await SynchroniseItemAsync(id, false, downloadContent);
		}

		public async Task<IEnumerable<PodcastGroupDto>> GetAllPodcastGroupsAsync(bool forceRefresh = false)
		{
			List<PodcastGroupDto> groupDtos = null;
			try
			{
				await InitializeAsync();
				var uri = $"{ApiUrl}/all";
				groupDtos = await RequestApiAsync<List<PodcastGroupDto>>(uri);

				// Each returned group is passed to SaveItemToCacheAsync, so this call also fills
				// the local store.
				foreach (var p in groupDtos)
				{
					await SaveItemToCacheAsync(p);
				}
			}
			catch (Exception exception)
			{
			}
			return groupDtos;
		}

		public override async Task<IEnumerable<PodcastGroupDto>> GetItemsAsync(bool forceRefresh = false)
		{
			List<PodcastGroupDto> groupDtos = null;
			try
			{
				await InitializeAsync();
				var uri = ApiUrl;
				// Unlike GetAllPodcastGroupsAsync, nothing fetched here is passed to the cache.
				groupDtos = await RequestApiAsync<List<PodcastGroupDto>>(uri);
			}
			catch (Exception exception)
			{
			}
			return groupDtos;
		}

		public async Task<List<PodcastGroupItemViewModel>> GetPodcastGroupVMsAsync(int parentId, bool forceRefresh = false)
		{
			try
			{
				await InitializeAsync();
				var repo = _repository as PodcastGroupRepository;
				// An empty repository is seeded with every group so the children lookup below has
				// local data to fall back on; the Any result is discarded.
				if (!repo.GetAll().Any())
				{
					(await GetAllPodcastGroupsAsync())?.Any();
				}
				var podcastGroups = await GetPodcastGroupChildrenAsync(parentId, forceRefresh);
				var podcastGroupVMs = podcastGroups?
					.Where(x => x.Active)
					.Select(x => new PodcastGroupItemViewModel
					{
						Id = x.Id,
						ParentId = x.ParentId,
						Order = x.Order,
						Name = x.Name,
						Description = x.Description,
						Active = x.Active,
						AccessType = x.AccessType,
						IsPaid = x.AccessType == AccessType.Paid,
						CreatedDate = x.CreatedDate,
						UpdatedDate = x.UpdatedDate,
						ThumbnailId = x.Thumbnails.FirstOrDefault()?.Id,
						BackgroundId = x.Backgrounds.FirstOrDefault()?.Id,
						ThumbnailUri = x.Thumbnails.FirstOrDefault()?.Path,
						BackgroundUri = x.Backgrounds.FirstOrDefault()?.Path,
						Label = "",
						IsNew = x.New,
						HasChildGroups = x.HasChildGroups
					}).OrderBy(x => x.Order)
					.ToList();

				// After ordering, only the final view model gets IsLast; for orders 1, 2 and 5,
				// the group with order 5 is flagged. An empty or null list flags nothing.
				var last = podcastGroupVMs?.Any() == true ? podcastGroupVMs.Last() : null;
				if (last != null)
					last.IsLast = true;

				return podcastGroupVMs;
			}
			catch (Exception exception)
			{
			}
			return null;
		}

		public async Task<List<PodcastGroupDto>> GetPodcastGroupChildrenAsync(int parentId, bool forceRefresh = false)
		{
			List<PodcastGroupDto> groupDtos = null;
			try
			{
				await InitializeAsync();
				if (IsInternetConnected())
				{
					// The local and server change times decide whether the children are downloaded
					// again.
					var localTime = await (_repository as PodcastGroupRepository).GetChildrenTimeAsync(parentId);
					var uriTime = $"{ApiUrl}/{parentId}/children/time";
					var apiTime = await RequestApiAsync<SyncTimeDto>(uriTime);

					if (apiTime != null)
					{
						// Times are compared in whole Unix seconds, so a server time of 12.9 s
						// against a local 12.4 s counts as unchanged and no request is made.
						if (localTime == null || localTime.UpdatedDate.ToUnixTimeSeconds() < apiTime.UpdatedDate.ToUnixTimeSeconds())
						{
							var queryString = QueryParametersHelper.PrepareQuery(QueryParameters.Active, QueryOptions.Sort, QueryOptions.Order);
							var uriChildren = $"{ApiUrl}/{parentId}/children{queryString}";
							groupDtos = await RequestApiAsync<List<PodcastGroupDto>>(uriChildren);
						}
					}
				}
				// This branch runs with no downloaded list when offline, when the server time is
				// missing or not newer, or when the server returned no children. The repository
				// copy is then mapped, and an empty repository result leaves null.
				if (groupDtos == null || groupDtos.Count <= 0)
				{
					var groups = await (_repository as PodcastGroupRepository).GetChildrenAsync(parentId);
					if (groups != null && groups.Count > 0)
					{
						groupDtos = Mapper.Map<List<PodcastGroupDto>>(groups);
					}
				}
				else
				{
					// Only freshly downloaded children are written to the cache.
					foreach (var p in groupDtos)
					{
						await SaveItemToCacheAsync(p);
					}
				}
			}
			catch (Exception exception)
			{
			}
			return groupDtos;
		}
	}
}
