/*
 * Requires a MessageData form; DataBucket supplies its own through an implicit conversion.
 */
using Nest.Core.Domain.Messages;

namespace Nest.Core.Domain.Data
{
    public interface INestSerializable
    {
        MessageData MessageData { get; }
    }

}
