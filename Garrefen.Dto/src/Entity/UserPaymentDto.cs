/*
 * Records a user's payment for a subscription, with optional date and amount and the linked
 * SubscriptionDto.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public class UserPaymentDto : IDto
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int SubscriptionId { get; set; }
        public DateTimeOffset? Date { get; set; }
        public decimal? Amount { get; set; }
        
        public SubscriptionDto Subscription { get; set; }
    }
}
