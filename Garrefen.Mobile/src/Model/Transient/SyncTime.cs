/*
 * Holds an id together with the time it was last updated.
 */
using System;

namespace Garrefen.Mobile.Model.Transient
{
    public class SyncTime : IBaseEntity
    {
        public int Id { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
