/*
 * Lists known plan names as constants and defines a subscription plan with SKU, period, flags and
 * thumbnails.
 */
using System.Collections.Generic;

namespace Garrefen.Dto.Entity
{
    /// <summary>
    /// These constants are not tied to SubscriptionPlanDto.Name by type. Any comparison relies on
    /// exact text such as "10 Days Free".
    /// </summary>
    public class SubscriptionPlanName
    {
        public const string OneMonthFree = "One Month Free";
        public const string Permanent = "Permanent";
        public const string Yearly = "Yearly";
        public const string ThreeMonths = "Three Months";
        public const string Monthly = "Monthly";
        public const string SixMonths = "Six Months";
        public const string CorporatePermanent = "Corporate Permanent";
        public const string TenDaysFree = "10 Days Free";
    }
    /// <summary>
    /// Has Thumbnails but no Backgrounds, so it does not implement IDtoWithThumbnail. The
    /// constructor only creates the Thumbnails set.
    /// </summary>
    public class SubscriptionPlanDto : IDto
    {
        public SubscriptionPlanDto()
        {
            Thumbnails = new HashSet<ThumbnailDto>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string ProductSku { get; set; }
        /// <summary>
        /// Period is nullable, and its unit is stored as text here but as an int in
        /// SubscriptionDto.
        /// </summary>
        public int? Period { get; set; }
        public string PeriodUnit { get; set; }
        public bool Permanent { get; set; }
        public bool Free { get; set; }
        public bool ShowOnList { get; set; }
        public ICollection<ThumbnailDto> Thumbnails { get; set; }
    }
}
