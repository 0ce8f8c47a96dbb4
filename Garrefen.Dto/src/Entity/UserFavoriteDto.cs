/*
 * Links a user to a favourite podcast, keeping the podcast's name and description beside its id.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public class UserFavoriteDto : IDto
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int PodcastId { get; set; }
        public string PodcastName { get; set; }
        public string PodcastDescription { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
    }
}
