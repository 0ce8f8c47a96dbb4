/*
 * Loads a podcast's data record and its binary content, preferring the local repository and
 * falling back to the podcastdata API. Anything it fetches is written back to the repository.
 * Content URLs can be moved to another regional host when the record names an availability region.
 * GetPodcastDataAsync calls InitializeAsync first, so the repository exists before it is queried.
 */
using Garrefen.Dto;
using Garrefen.Dto.Entity;
using Garrefen.Mobile.DataAccess.Repositories;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Model.Entity;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace Garrefen.Mobile.Services
{
	/// <summary>
	/// This is a class for working with data
	/// </summary>
	public class PodcastDataService : BaseDataService<PodcastDataDto, PodcastData>
	{
		/// <summary>
		/// Api URL
		/// </summary>
		protected override string ApiUrl => $"{Settings.BaseApiEndpoint}/podcastdata";

		/// <summary>
		/// Get api content uri
		/// </summary>
		public string GetContentApiUrl(int podcastId) => $"{ApiUrl}/{podcastId}/content";

		/// <summary>
		/// Starts from the default content URL and swaps only its host when Endpoints returns one
		/// for the current and target regions, keeping path and query; any exception leaves the
		/// default URL.
		/// </summary>
		public string GetContentApiUrl(PodcastDataDto podcastDataDto, int podcastId)
		{
			var result = GetContentApiUrl(podcastId);

			try
            {
				string currentRegion = Settings.BaseAzureRegionName;
				string? targetRegion = podcastDataDto?.AvailabilityRegion;

				string? hostForApi = Endpoints.GetHostToRedirectApiToRegion(currentRegion, targetRegion, (exception, message) => { });
				if (hostForApi != null)
                {
					result = new UriBuilder(result) { Host = hostForApi }.Uri.AbsoluteUri;
				}
			}
			catch (Exception)
            {
				
            }

			return result;
		}

		public override async Task<bool> InitializeAsync(bool initializeDatabase = true)
		{
			await base.InitializeAsync(initializeDatabase);
			// The repository is built after base initialization because it needs _context; each
			// call replaces it with a new instance.
			_repository = new PodcastDataRepository(_context);
			return _isInitialized;
		}
	
		public async Task<PodcastDataDto> GetPodcastDataAsync(int podcastId, bool downloadContent = false)
		{
			PodcastDataDto podcastDataDto = null;
			try
			{
				await InitializeAsync();
				var podcastDataLocal = await (_repository as PodcastDataRepository).GetByPodcastIdAsync(podcastId);
				if (podcastDataLocal != null)
				{
					podcastDataDto = await SynchroniseItemAsync(podcastDataLocal.Id, false, downloadContent);
				}

				if (IsInternetConnected())
				{
					// Tracks whether anything came from the API, since the record is written back
					// only in that case.
					bool isApiCalled = false;
					if (podcastDataDto == null)
					{
						var uri = $"{ApiUrl}/{podcastId}/data";
						podcastDataDto = await RequestApiAsync<PodcastDataDto>(uri);
						isApiCalled = true;
					}
					if (podcastDataDto != null && downloadContent)
					{
						if (podcastDataDto.Data == null || podcastDataDto.Data.Length == 0)
						{
							// Uses the default-region URL, not the region-redirected overload.
							var uri = GetContentApiUrl(podcastId);
							using (var response = await ApiClient.GetAsync(uri))
							{
								// Only a successful response's body is stored as content.
								if (response.IsSuccessStatusCode)
								{
									podcastDataDto.Data = await response.Content.ReadAsByteArrayAsync();
									// Also set when the record came from the repository, so a
									// stored record that lacked content is updated with the
									// downloaded bytes.
									isApiCalled = true;
								}
							}
						}
					}
					if (isApiCalled && podcastDataDto != null)
					{
						var podcastDataItem = Mapper.Map<PodcastData>(podcastDataDto);

						// An Id of 0 is treated as not yet stored, so the item is added rather
						// than replaced.
						if (podcastDataLocal == null || podcastDataLocal.Id == 0)
						{
							await _repository.AddAsync(podcastDataItem);
						}
						else
						{
							// ReplaceLocal copies the values at once, so SaveAsync below stores them.
							_repository.ReplaceLocal(podcastDataLocal, podcastDataItem);
						}
						await _repository.SaveAsync();
					}
				}
			}
			catch (Exception exception)
			{
			}
			// Null when neither the repository nor the API yields a record, or when a step throws
			// before one is found.
			return podcastDataDto;
		}
	}
}
