/*
 * Defines a message that carries only an RSAddress.
 */
using DataRepositoryShared;

namespace ALNEVIO.RSProduction.Framework.Infrastructure.Messages
{
    public class ShowDetailsViewMessage
    {
        public RSAddress Address { get; set; }
    }
}
