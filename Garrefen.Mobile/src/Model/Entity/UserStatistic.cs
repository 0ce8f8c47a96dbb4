/*
 * Local model of one statistic value of a user for a podcast, identified by a statistic type id
 * and dated.
 */
using System;

namespace Garrefen.Mobile.Model.Entity
{
    public class UserStatistic : IBaseEntity
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public int StatisticTypeId { get; set; }
        public int PodcastId { get; set; }
        public decimal StatisticValue { get; set; }
        public DateTimeOffset Date { get; set; }

        public virtual Podcast Podcast { get; set; }
        public virtual User User { get; set; }
    }
}
