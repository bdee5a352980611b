/*
 * Declares a public class in the domain namespace that has no members.
 */
using Nest.Core.Domain;

namespace Nest.Core.Domain
{
    public class APIHandler
    {
    }
}
