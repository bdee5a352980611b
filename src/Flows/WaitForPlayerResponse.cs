/*
 * Asks a player actor to choose from a list of actions, then runs the chosen action's flow one
 * step per tick. It finishes when that flow ends or when no action comes back. The actor's
 * callback stores the enumerator and sets a flag, and Tick waits for that flag.
 */
using System.Collections.Generic;
using Nest.Core.Domain;

namespace Nest.Core.Flows
{
    public class WaitForPlayerResponse : IFlowResponse
    {
        public bool IsDone { get; private set; }

        private IEnumerator<IFlowResponse> enumerator;

        private bool receivedResponse = false;
        
        public WaitForPlayerResponse(List<PlayerAction> actions, PlayerActor actor)
        {
            actor.RequestAction(actions, (action, objects) =>
            {
                enumerator = action?.Use(objects);
                receivedResponse = true;
            });
        }
        
        void IFlowResponse.Tick()
        {
            if (IsDone || !receivedResponse) return;

            // A step that is not done yet, such as a wait, is ticked again before the action moves on.
            if (enumerator?.Current != null && !enumerator.Current.IsDone)
            {
                enumerator.Current.Tick();
                return;
            }
            
            // A null action leaves the enumerator null, so the flow ends on the next tick.
            // Otherwise the flow ends on the tick after its last step is done.
            if (enumerator == null || !enumerator.MoveNext())
            {
                IsDone = true;
                return;
            }
            
            // A step that has just become current gets its first tick in the same call.
            enumerator.Current?.Tick();
        }
    }
}
