using System;

namespace BellaTro.Infrastructure.Models
{
    /// <summary>
    /// The contents of an uploaded licence file, as read by MultipartFormDataMediaTypeFormatter.
    /// </summary>
    [Serializable]
    public class LicenseViewModel
    {
        public string Owner { get; set; }

        public string Email { get; set; }

        public DateTime ExpirationDate { get; set; }
    }
}
