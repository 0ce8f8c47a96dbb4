/*
 * Holds one dated statistic value per podcast; Session, numbered 1, is the only listed statistic
 * type.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public enum StatisticTypeName
    {
        Session = 1
    }

    public class UserStatisticDto : IDto
    {
        public int Id { get; set; }
        public int StatisticTypeId { get; set; }
        public int PodcastId { get; set; }
        public decimal StatisticValue { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
