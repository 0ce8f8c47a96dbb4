/*
 * Local model linking a user to a favorite podcast, with the time the link was created.
 */
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class UserFavorite : IBaseEntity
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int PodcastId { get; set; }
        public DateTimeOffset CreatedDate { get; set; }

        public virtual Podcast Podcast { get; set; }
        public virtual User User { get; set; }
    }
}
