/*
 * Builds the single AutoMapper IMapper that the app uses to convert between server DTOs and local
 * model objects. Initialize must run before Mapper is read, because the field stays null until
 * then. Calling it again replaces the mapper with a new one.
 */
using AutoMapper;
using Garrefen.Dto.Entity;
using Garrefen.Dto.Transient;
using Garrefen.Dto.Validation;
using Garrefen.Mobile.Model.Entity;
using Garrefen.Mobile.Model.Transient;
using Garrefen.Mobile.ViewModels;

namespace Garrefen.Mobile.Helpers
{
    public class AutoMapperHelper
    {
        public static IMapper Mapper;
        public static void Initialize()
        {
            // Each CreateMap(...).ReverseMap() registers both directions, so DTO to model and
            // model to DTO both work, with members matched by AutoMapper's name conventions.
            Mapper = new MapperConfiguration(configure => {
                configure.CreateMap<AchievementTypeDto, AchievementType>()
                         .ReverseMap();

                configure.CreateMap<PromotionDto, Promotion>()
                         .ReverseMap();

                configure.CreateMap<PodcastDto, Podcast>()
                         .ReverseMap();

                configure.CreateMap<PodcastDataDto, PodcastData>()
                         .ReverseMap();

                configure.CreateMap<PodcastGroup, PodcastGroupDto>()
                         .ReverseMap();

                configure.CreateMap<UserDto, User>()
                         .ReverseMap();

                configure.CreateMap<UserAchievementDto, UserAchievement>()
                         .ReverseMap();

                configure.CreateMap<UserFavoriteDto, UserFavorite>()
                         .ReverseMap();

                configure.CreateMap<UserSettingDto, UserSetting>()
                         .ReverseMap();

                configure.CreateMap<UserStatisticDto, UserStatistic>()
                         .ReverseMap();

                configure.CreateMap<SyncTimeDto, SyncTime>()
                         .ReverseMap();

                configure.CreateMap<ThumbnailDto, Thumbnail>()
                         .ReverseMap();

                // Purchase receipts map straight to the in-app billing plugin's purchase type, and
                // subscription plans map to their list view model rather than to an entity.
                configure.CreateMap<PurchaseReceiptDto, Plugin.InAppBilling.InAppBillingPurchase>()
                         .ReverseMap();

                configure.CreateMap<SubscriptionPlanDto, SubscriptionPlanItemViewModel>()
                         .ReverseMap();
            }).CreateMapper();
        }
    }
}
