/*
 * Reports a subscription validation outcome for a user, with grace-period details and the matched
 * plan's SKU, description, list flag and id.
 */
namespace Garrefen.Dto.Validation
{
    public class ValidationResultDto
    {
        public bool IsValid { get; set; }
        /// <summary>
        /// Nullable, so the grace-period state can be unknown as well as true or false.
        /// </summary>
        public bool? IsInGracePeriod { get; set; }
        public int? GracePeriodDaysLeft { get; set; }
        public string ValidationMessage { get; set; }
        public int UserId { get; set; }
        public string SubscriptionPlanProductSku { get; set; }
        public string SubscriptionPlanDescription { get; set; }
        public bool SubscriptionPlanShowOnList { get; set; }
        public int? SubscriptionPlanId { get; set; }
    }
}
