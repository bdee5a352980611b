/*
 * Steps a sequence of flow responses, one step per Tick. The current response is ticked until it
 * reports done, then the enumerator advances, and the coroutine finishes when the enumerator runs
 * out. Because Coroutine is itself a flow response, one coroutine can yield another and wait on it
 * as a single step.
 */
using System.Collections.Generic;

namespace Nest.Core.Domain {
    public class Coroutine: IFlowResponse {
        private readonly IEnumerator<IFlowResponse> gameFlow;
        public bool IsDone { get; private set; }

        private IFlowResponse flowResponse;

        public Context Context { get; set; }

        public Coroutine(IEnumerator<IFlowResponse> flow) {
            gameFlow = flow;
            // For an iterator method, Current is null before the first MoveNext, so the first Tick
            // advances the enumerator directly.
            flowResponse = gameFlow.Current;
        }

        private IEnumerator<IFlowResponse> FlowHandler() {
            while (!IsDone) {
                Tick();
                yield return null;
            }
        }

        public void Tick() {
            // A yielded null waits exactly one tick: the next Tick skips this block and moves on.
            if (flowResponse != null) {
                flowResponse.Tick();
                if (!flowResponse.IsDone) return;
            }

            // Once the current response finishes, the next one is fetched in the same Tick, with
            // no extra wait.
            if (!gameFlow.MoveNext()) {
                IsDone = true;
            }
            else flowResponse = gameFlow.Current;
        }

        public void Stop() {
            IsDone = true;
            Context?.StopCoroutine(this);
        }
    }
}
