/*
 * Defines an image record that can belong to a podcast, podcast group, user achievement or
 * promotion. It carries bytes or a path, content type, timestamps, and a nullable key and
 * navigation property for each owner and role. ThumbnailObjectTypes enumerates the four owner
 * kinds.
 */
using Garrefen.Dto.Entity;
using System;

namespace Garrefen.Dto.Entity
{
    public enum ThumbnailObjectTypes
    {
        Podcast = 0,
        PodcastGroup = 1,
        /// <summary>
        /// The member is spelled UserAchievment, so converting the enum to or from its name uses
        /// that exact text.
        /// </summary>
        UserAchievment = 2,
        Promotion = 3
    }

    public class ThumbnailDto : IModifiedDto
    {
        public int Id { get; set; }
        public string ContentType { get; set; }
        public string Path { get; set; }
        public byte[] ImageData { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        /// <summary>
        /// Each owner type has separate thumbnail and background keys, so a record's role follows
        /// from which key is set. Nothing here stops several being set at once.
        /// </summary>
        public int? PromotionThumbnailId { get; set; }
        public int? PromotionBackgroundId { get; set; }
        public int? PodcastGroupThumbnailId { get; set; }
        public int? PodcastGroupBackgroundId { get; set; }
        public int? PodcastThumbnailId { get; set; }
        public int? PodcastBackgroundId { get; set; }
        public int? UserAchievementThumbnailId { get; set; }
        public int? UserAchievementBackgroundId { get; set; }
        /// <summary>
        /// Navigation properties pair with the keys above; for example, PodcastThumbnails goes with
        /// PodcastThumbnailId.
        /// </summary>
        public PromotionDto PromotionThumbnail { get; set; }
        public PromotionDto PromotionBackground { get; set; }
        public PodcastGroupDto PodcastGroupThumbnails { get; set; }
        public PodcastGroupDto PodcastGroupBackgrounds { get; set; }
        public PodcastDto PodcastThumbnails { get; set; }
        public PodcastDto PodcastBackgrounds { get; set; }
        public UserAchievementDto UserAchievementThumbnails { get; set; }
        public UserAchievementDto UserAchievementBackgrounds { get; set; }
    }
}
