/*
 * Checks how PodcastDataService builds a content URL from BaseApiEndpoint, the item's availability
 * region and the podcast id.
 */
using Garrefen.Dto.Entity;
using Garrefen.Mobile.Helpers;
using Garrefen.Mobile.Services;
using Xunit;

namespace Garrefen.Tests
{
    public class PodcastDataServiceTests
    {
        [Fact]
        public void ContentUrlKeepsApiHostInCurrentRegionAndMovesToItemsRegionOtherwise()
        {
            using (var device = new TestDevice())
            {
                Settings.BaseApiEndpoint = "https://api.example/api";
                var service = new PodcastDataService();

                // For podcast 7, "west europe" keeps api.example, while "Central US" adds "-cus"
                // to the first host label; the /api path and the /podcastdata/7/content suffix
                // stay the same.
                Assert.Equal("https://api.example/api/podcastdata/7/content",
                    service.GetContentApiUrl(new PodcastDataDto { AvailabilityRegion = "west europe" }, 7));
                Assert.Equal("https://api-cus.example/api/podcastdata/7/content",
                    service.GetContentApiUrl(new PodcastDataDto { AvailabilityRegion = "Central US" }, 7));
                // A region the app does not know keeps the API host.
                Assert.Equal("https://api.example/api/podcastdata/7/content",
                    service.GetContentApiUrl(new PodcastDataDto { AvailabilityRegion = "Mars" }, 7));
            }
        }
    }
}
