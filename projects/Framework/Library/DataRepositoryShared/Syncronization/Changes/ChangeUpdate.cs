/*
 * Data holder for one change event: an ID, integer event type, date and message.
 */
using System;

namespace Library.DataRepositoryShared.Syncronization.Changes {

    public class ChangeUpdate {
        public Guid ChangeID { get; set; }
        public int EventType { get; set; }
        public DateTime EventDate { get; set; }
        public string Message { get; set; }

    }
}
