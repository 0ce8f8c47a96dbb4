/*
 * Local model of one data item of a podcast, with its type, a path, raw bytes, an availability
 * region and the owning podcast.
 */
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class PodcastData : IModifiedEntity, IBaseEntity
    {
        public int Id { get; set; }
        public int PodcastId { get; set; }
        public string DataType { get; set; }
        public string Path { get; set; }
        public byte[] Data { get; set; }
        public string AvailabilityRegion { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }

        public virtual Podcast Podcast { get; set; }
    }
}
