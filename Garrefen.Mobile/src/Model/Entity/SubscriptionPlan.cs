/*
 * Local model of a subscription plan tied to a store SKU, with flags for permanent, free and
 * listed plans; the period and its unit are optional.
 */
namespace Garrefen.Mobile.Model.Entity
{
    public class SubscriptionPlan : IBaseEntity
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductSku { get; set; }
        public bool Permanent { get; set; }
        public bool Free { get; set; }
        public bool ShowOnList { get; set; }

        public int? Period { get; set; }
        public PeriodUnit? PeriodUnit { get; set; }
    }
}
