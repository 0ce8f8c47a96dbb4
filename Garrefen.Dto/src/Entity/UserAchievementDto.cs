/*
 * Records one achievement value for a user, optionally tied to a podcast, with AchievementTypeName
 * naming the type ids.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public enum AchievementTypeName
    {
        /// <summary>
        /// Numbering starts at 1, so an AchievementTypeId of 0 casts to no named member.
        /// </summary>
        CurrentStreak = 1,
        LongestStreak = 2,
        MedianSessionTime = 3,
        SessionsTotal = 4,
        TimeTotal = 5,
        MedianMonthSessions = 6,
    }

    public class UserAchievementDto : IModifiedDto
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int AchievementTypeId { get; set; }
        public int? PodcastId { get; set; }
        public int? AchievementValue { get; set; }
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
