/*
 * Defines a podcast entry within a group, with order, flags, Free or Paid access, and collections
 * of thumbnails, backgrounds and podcast data records.
 */
using System;
using System.Collections.Generic;

namespace Garrefen.Dto.Entity
{
    public enum AccessType
    {
        Free = 0,
        Paid = 1
    }

    public class PodcastDto : IModifiedDto, IDtoWithThumbnail
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so Add works on a new instance. These DTOs
        /// don't override equality, so the set drops only a repeat of the same object. Two distinct
        /// objects with equal fields are both kept.
        /// </summary>
        public PodcastDto()
        {
            Thumbnails = new HashSet<ThumbnailDto>();
            Backgrounds = new HashSet<ThumbnailDto>();
            PodcastData = new HashSet<PodcastDataDto>();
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
        public int? Duration { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public ICollection<ThumbnailDto> Thumbnails { get; set; }
        public ICollection<ThumbnailDto> Backgrounds { get; set; }
        public ICollection<PodcastDataDto> PodcastData { get; set; }
        /// <summary>
        /// Favorite and IsDownloaded are standalone flags; nothing here derives them from other
        /// members.
        /// </summary>
        public bool Favorite { get; set; }
        public bool IsDownloaded { get; set; }
    }
}
