using System;

namespace DataRepositoryShared
{
    /// <summary>
    /// Points at one item of the model by its entity type and id; stored as "EntityType:ID".
    /// </summary>
    public class RSAddress
    {
        public RSAddress() { }

        /// <summary>
        /// Reads the "EntityType:ID" form; an id that is no Guid (the empty address writes -1)
        /// gives Guid.Empty.
        /// </summary>
        public RSAddress(string value)
        {
            var parts = value.Split(':');
            EntityType = Guid.Parse(parts[0]);
            Guid id;
            ID = parts.Length > 1 && Guid.TryParse(parts[1], out id) ? id : Guid.Empty;
        }

        public Guid EntityType { get; set; }
        public Guid ID { get; set; }
    }
}
