/*
 * Local model of a promotion, with an active flag and its background and thumbnail images.
 */
using System;
using System.Collections.Generic;

namespace Garrefen.Mobile.Model.Entity
{
    public class Promotion : IModifiedEntity, IEntityWithThumbnail
    {
        /// <summary>
        /// Both image collections start empty so a new promotion can be filled without null checks.
        /// </summary>
        public Promotion()
        {
            Backgrounds = new HashSet<Thumbnail>();
            Thumbnails = new HashSet<Thumbnail>();
        }
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public virtual ICollection<Thumbnail> Backgrounds { get; set; }
        public virtual ICollection<Thumbnail> Thumbnails { get; set; }
    }
}
