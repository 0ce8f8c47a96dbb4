/*
 * Describes a podcast group with a parent id, order, flags and access type, holding its podcasts
 * plus thumbnail and background images.
 */
using System;
using System.Collections.Generic;

namespace Garrefen.Dto.Entity
{
    public class PodcastGroupDto : IModifiedDto, IDtoWithThumbnail
    {
        public PodcastGroupDto()
        {
            // Collections start empty so callers can add at once. The public setters can still
            // replace them, including with null.
            Podcasts = new HashSet<PodcastDto>();
            Thumbnails = new HashSet<ThumbnailDto>();
            Backgrounds = new HashSet<ThumbnailDto>();
        }
        public int Id { get; set; }
        public int ParentId { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool New { get; set; }
        public AccessType AccessType { get; set; }
        public bool HasChildGroups { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public ICollection<ThumbnailDto> Thumbnails { get; set; }
        public ICollection<ThumbnailDto> Backgrounds { get; set; }

        /// <summary>
        /// Only Podcasts is virtual, so a derived type may override it while the other collections
        /// stay fixed.
        /// </summary>
        public virtual ICollection<PodcastDto> Podcasts { get; set; }
    }
}
