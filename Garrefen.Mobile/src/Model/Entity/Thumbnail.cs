/*
 * Local model of one stored image, with its content type, path, raw bytes and last-update time.
 */
using Garrefen.Dto.Entity;
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class Thumbnail : IModifiedEntity
    {
        public Thumbnail()
        {
        }
        public int Id { get; set; }
        public string ContentType { get; set; }
        public string Path { get; set; }
        public byte[] ImageData { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        /// <summary>
        /// Each nullable id ties the image to one owner in one role: thumbnail or background of a
        /// promotion, podcast group, podcast or user achievement. The navigation properties below
        /// match these ids, except the two user-achievement ids, which have none.
        /// </summary>
        public int? PromotionThumbnailId { get; set; }       
        public int? PromotionBackgroundId { get; set; }
        public int? PodcastGroupThumbnailId { get; set; }
        public int? PodcastGroupBackgroundId { get; set; }
        public int? PodcastThumbnailId { get; set; }
        public int? PodcastBackgroundId { get; set; }
        public int? UserAchievementThumbnailId { get; set; }
        public int? UserAchievementBackgroundId { get; set; }

        public virtual Promotion PromotionThumbnail { get; set; }
        public virtual Promotion PromotionBackground { get; set; }
        public virtual PodcastGroup PodcastGroupThumbnail { get; set; }
        public virtual PodcastGroup PodcastGroupBackground { get; set; }
        public virtual Podcast PodcastThumbnail { get; set; }
        public virtual Podcast PodcastBackground { get; set; }
    }
}
