/*
 * Envelope for one sync message: a type string, the item, account, event and car ids as strings,
 * and its Payload.
 */
namespace BeldeVel.DataManagement.ApiClientWrapper.Models
{
    public class SyncableMessage
    {
        public string MessageType { get; set; }

        public string ItemId { get; set; }

        public string AccountId { get; set; }

        public string EventId { get; set; }

        public string CarId { get; set; }

        public Payload Payload { get; set; }
    }
}
