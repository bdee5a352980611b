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
            
            if (enumerator == null || !enumerator.MoveNext())
            {
                IsDone = true;
                return;
            }
            
            enumerator.Current.Tick();
        }
    }
}
