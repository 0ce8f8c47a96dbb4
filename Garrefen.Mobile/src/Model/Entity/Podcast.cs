/*
 * Local model of a podcast. It belongs to one PodcastGroup through PodcastGroupId and owns
 * collections of data items, statistics, favorites, backgrounds and thumbnails.
 */
using System;
using System.Collections.Generic;
using Garrefen.Dto.Entity;

namespace Garrefen.Mobile.Model.Entity
{
    public class Podcast : IModifiedEntity, IEntityWithThumbnail
    {
        /// <summary>
        /// Starts every collection as an empty HashSet so a new instance can be added to or
        /// enumerated without null checks; PodcastGroup itself stays null until set.
        /// </summary>
        public Podcast()
        {
            PodcastData = new HashSet<PodcastData>();
            UserStatistics = new HashSet<UserStatistic>();
            UserFavorites = new HashSet<UserFavorite>();
            Backgrounds = new HashSet<Thumbnail>();
            Thumbnails = new HashSet<Thumbnail>();
        }

        public int Id { get; set; }
        public int PodcastGroupId { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Author { get; set; }
        public string Narrator { get; set; }
        public bool Active { get; set; }
        public bool New { get; set; }
        public AccessType AccessType { get; set; }
        /// <summary>
        /// Nullable, so a podcast may have no duration set.
        /// </summary>
        public int? Duration { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }

        public virtual PodcastGroup PodcastGroup { get; set; }
        public virtual ICollection<PodcastData> PodcastData { get; set; }
        public virtual ICollection<UserStatistic> UserStatistics { get; set; }
        public virtual ICollection<UserFavorite> UserFavorites { get; set; }
        /// <summary>
        /// Both lists hold Thumbnail objects; each Thumbnail records its role through
        /// PodcastBackgroundId or PodcastThumbnailId.
        /// </summary>
        public virtual ICollection<Thumbnail> Backgrounds { get; set; }
        public virtual ICollection<Thumbnail> Thumbnails { get; set; }
    }
}
