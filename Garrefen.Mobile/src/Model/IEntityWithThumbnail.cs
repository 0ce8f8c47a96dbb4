/*
 * Entity contract that adds two Thumbnail collections, one for backgrounds and one for thumbnails.
 */
using Garrefen.Mobile.Model.Entity;
using System.Collections.Generic;

namespace Garrefen.Mobile.Model
{
    public interface IEntityWithThumbnail : IBaseEntity
    {
        ICollection<Thumbnail> Backgrounds { get; set; }
        ICollection<Thumbnail> Thumbnails { get; set; }
    }
}
