using Garrefen.Mobile.Model;

namespace Garrefen.Mobile.ViewModels
{
    /// <summary>
    /// One subscription plan as the plans list shows it; it is also the entity type of
    /// SubscriptionPlanService, which never caches plans.
    /// </summary>
    public class SubscriptionPlanItemViewModel : BaseViewModel, IBaseEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ThumbnailUri { get; set; }
        public int? Period { get; set; }
        public string PeriodUnit { get; set; }
        public string ProductSku { get; set; }
        public bool Permanent { get; set; }
    }
}
