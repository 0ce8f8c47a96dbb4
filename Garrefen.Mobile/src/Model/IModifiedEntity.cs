/*
 * Entity contract that adds a settable last-updated timestamp with offset.
 */
using System;

namespace Garrefen.Mobile.Model
{
    public interface IModifiedEntity : IBaseEntity
    {
        DateTimeOffset UpdatedDate { get; set; }
    }
}
