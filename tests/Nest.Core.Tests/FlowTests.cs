using System;
using System.Collections.Generic;
using Nest.Core.Domain;
using Nest.Core.Flows;
using Xunit;

namespace Nest.Core.Tests
{
    public class FlowTests
    {
        [Fact]
        public void ContextTickRunsTheGameFlowThroughEachWait()
        {
            var context = new Context();
            var steps = new List<string>();
            var ready = false;

            IEnumerator<IFlowResponse> Inner()
            {
                yield return new WaitUntil(() => ready);
                steps.Add("ready");
            }

            IEnumerator<IFlowResponse> Flow()
            {
                steps.Add("start");
                yield return new WaitForTicks(2);
                steps.Add("waited");
                yield return new Coroutine(Inner());
                yield return new WaitForSeconds(TimeSpan.FromMilliseconds(1));
                steps.Add("done");
            }

            var flow = new Unit(context).StartCoroutine(Flow());
            context.Tick();
            Assert.Equal(new[] {"start"}, steps);
            context.Tick();
            context.Tick();
            Assert.Equal(new[] {"start", "waited"}, steps);
            context.Tick();
            context.Tick();
            Assert.Equal(2, steps.Count);

            ready = true;
            context.Tick();
            Assert.Equal(new[] {"start", "waited", "ready"}, steps);
            System.Threading.Thread.Sleep(50);
            context.Tick();
            Assert.True(flow.IsDone);
            Assert.Equal("done", steps[3]);
            Assert.Empty(context.Coroutines);
        }

        [Fact]
        public void StoppedCoroutineNoLongerMoves()
        {
            var context = new Context();
            var count = 0;
            Coroutine self = null;

            IEnumerator<IFlowResponse> Flow()
            {
                while (true)
                {
                    if (++count == 2) self.Stop();
                    yield return null;
                }
            }

            self = context.StartCoroutine(Flow());
            for (var i = 0; i < 4; i++) context.Tick();

            Assert.Equal(2, count);
            Assert.True(self.IsDone);
            Assert.Empty(context.Coroutines);
        }
    }
}
