/*
 * Describes a data record attached to a podcast: a path or raw bytes, an optional duration, an
 * availability region and timestamps.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public enum PodcastDataTypes
    {
        Content = 0,
        Thumbnail = 1,
    }

    public class PodcastDataDto : IModifiedDto
    {
        public int Id { get; set; }
        public int PodcastId { get; set; }
        /// <summary>
        /// DataType is a string, so its type does not bind it to PodcastDataTypes. The enum only
        /// names Content as 0 and Thumbnail as 1.
        /// </summary>
        public string DataType { get; set; }
        public string Path { get; set; }
        public byte[] Data { get; set; }
        public int? Duration { get; set; }
        public string AvailabilityRegion { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
