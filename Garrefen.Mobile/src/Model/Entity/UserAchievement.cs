/*
 * Local model of an achievement earned by a user, with an optional podcast and an optional numeric
 * value.
 */
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class UserAchievement : IModifiedEntity
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int AchievementTypeId { get; set; }
        public int? PodcastId { get; set; }
        public int? AchievementValue { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }

        public virtual User User { get; set; }
    }
}
