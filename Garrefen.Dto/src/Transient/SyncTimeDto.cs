/*
 * Pairs an Id with an update timestamp.
 */
using System;

namespace Garrefen.Dto.Transient
{
    public class SyncTimeDto : IDto
    {
        public int Id { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
