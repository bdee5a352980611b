/*
 * Names the five states a game can be in, Waiting first.
 */
namespace Nest.Core.Domain
{
    public enum GameState
    {
        Waiting,
        Started,
        Finished,
        Cancelled,
        Abandoned
    }
}
