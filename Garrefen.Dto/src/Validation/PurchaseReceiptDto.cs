/*
 * Carries a purchase receipt with platform, package, product, token, payload, amount, currency,
 * date and user details.
 */
using System;

namespace Garrefen.Dto.Validation
{
    public class PurchaseReceiptDto
    {
        public DevicePlatform Kind { get; set; }
        public string PackageName { get; set; }
        public bool AutoRenewing { get; set; }
        public string Id { get; set; }
        public string ProductId { get; set; }
        public string PurchaseToken { get; set; }
        public string Payload { get; set; }
        public long? PurchaseAmount { get; set; }
        public string PurchaseCurrency { get; set; }
        /// <summary>
        /// A DateTime, not the DateTimeOffset used elsewhere, so its UTC meaning depends on the
        /// value set.
        /// </summary>
        public DateTime TransactionDateUtc { get; set; }
        /// <summary>
        /// A string here, while UserId is an int in ValidationResultDto.
        /// </summary>
        public string UserId { get; set; }
        public string UserEmail { get; set; }
    }

    public enum DevicePlatform
    {
        Ios = 0,
        Android = 1,
        Uwp = 2
    }
}
