/*
 * Holds a user's subscription state: an active flag, an expiry date and an optional grace period
 * whose unit is an integer.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public class SubscriptionDto : IDto
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public bool Active { get; set; }
        public DateTimeOffset ExpiryDate { get; set; }
        public int? GracePeriod { get; set; }
        public int? GracePeriodUnit { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
