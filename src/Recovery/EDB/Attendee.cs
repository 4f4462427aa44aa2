namespace Jaldenex.Prinovex.net
{
    /// <summary>
    /// One attendee of an appointment, decoded from its recipient blob.
    /// </summary>
    public class Attendee
    {
        public string Name { get; set; }
        public string EmailID { get; set; }
        /// <summary>
        /// Recipient kind as stored: 1 required (To), 2 optional (Cc), 3 resource (Bcc).
        /// </summary>
        public byte AttendeeType { get; set; }
    }
}
