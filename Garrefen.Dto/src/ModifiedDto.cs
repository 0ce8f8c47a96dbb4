/*
 * Adds created and updated timestamps to DTOs, both as an interface and as a BaseDto subclass.
 */
using System;

namespace Garrefen.Dto
{
    public interface IModifiedDto : IDto
    {
        DateTimeOffset CreatedDate { get; set; }
        DateTimeOffset UpdatedDate { get; set; }
    }

    /// <summary>
    /// Does not declare IModifiedDto, so its instances are not assignable to that interface despite
    /// having the same members.
    /// </summary>
    public class ModifiedDto : BaseDto
    {
        public DateTimeOffset CreatedDate { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
    }
}
