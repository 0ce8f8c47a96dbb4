/*
 * Lets code treat any DTO carrying thumbnail and background image collections alike.
 */
using System.Collections.Generic;

namespace Garrefen.Dto.Entity
{
    public interface IDtoWithThumbnail : IDto
    {
        ICollection<ThumbnailDto> Backgrounds { get; set; }
        ICollection<ThumbnailDto> Thumbnails { get; set; }
    }
}
