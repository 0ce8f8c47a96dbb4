/*
 * Holds one audit record: request and response text, caller IP and email, API version and update
 * time.
 */
using System;

namespace Garrefen.Dto.Entity
{
    public class AuditDto : IDto
    {
        public int Id { get; set; }
        public DateTimeOffset UpdatedDate { get; set; }
        public string Request { get; set; }
        public string UserIpAddress { get; set; }
        public string Email { get; set; }
        public string ApiVersion { get; set; }
        public string Response { get; set; }
    }
}
