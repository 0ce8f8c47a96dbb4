/*
 * Local model of a podcast group, which can nest: ParentId and ParentPodcastGroup point to the
 * parent, ChildPodcastGroups lists the children, and Podcasts holds the group's own podcasts.
 */
using Garrefen.Dto.Entity;
using System;
using System.Collections.Generic;

namespace Garrefen.Mobile.Model.Entity
{
    public class PodcastGroup : IModifiedEntity, IEntityWithThumbnail
    {
        /// <summary>
        /// The collections start empty so new groups need no null checks; ParentPodcastGroup stays
        /// null until set.
        /// </summary>
        public PodcastGroup()
        {
            Podcasts = new HashSet<Podcast>();
            ChildPodcastGroups = new HashSet<PodcastGroup>();
            Backgrounds = new HashSet<Thumbnail>();
            Thumbnails = new HashSet<Thumbnail>();
        }
        public int Id { get; set; }
        public int? ParentId { get; set; }
        public int Order { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool Active { get; set; }
        public bool New { get; set; }
        public AccessType AccessType { get; set; }
        /// <summary>
        /// Stored on its own, apart from ChildPodcastGroups; nothing in this class keeps the two in
        /// step.
        /// </summary>
        public bool HasChildGroups { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }

        public virtual ICollection<Podcast> Podcasts { get; set; }
        public virtual ICollection<PodcastGroup> ChildPodcastGroups { get; set; }
        public virtual PodcastGroup ParentPodcastGroup { get; set; }
        public virtual ICollection<Thumbnail> Backgrounds { get; set; }
        public virtual ICollection<Thumbnail> Thumbnails { get; set; }
    }
}
