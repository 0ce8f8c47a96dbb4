/*
 * Describes a promotion with name, description, active flag, timestamps and two image collections.
 */
using System;
using System.Collections.Generic;

namespace Garrefen.Dto.Entity
{
    public class PromotionDto : IModifiedDto, IDtoWithThumbnail
    {
        public PromotionDto()
        {
            // Both image sets start as empty HashSets, so new instances never expose null
            // collections.
            Thumbnails = new HashSet<ThumbnailDto>();
            Backgrounds = new HashSet<ThumbnailDto>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public ICollection<ThumbnailDto> Thumbnails { get; set; }
        public ICollection<ThumbnailDto> Backgrounds { get; set; }
    }
}
