/*
 * Declares shared contracts: a game flow given as an enumerator of ticking responses that report
 * when they are done, a receiver of result lists known by Id, enums for visibility and result
 * kinds, and the named value wrapper that ModVar implements and ConstructAttributes looks for.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Dynamic;
using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;

namespace Nest.Core.Domain {

    public interface IGameFlow
    {
        IEnumerator<IFlowResponse> GameFlow { get; }
    }

    public interface IFlowResponse
    {
        bool IsDone { get; }
        void Tick();
    }

    public interface IResultReceiver
    {
        int Id { get; }
        void ReceiveResults(List<Result> results);
    }
    
    public enum VisibilityMask
    {
        Public,
        Owned,
        Condition,
        ObserverOnly,
        Hidden
    }

    public enum ResultType
    {
        ObjectCreated,
        ValueChange,
        ObjectDestroyed,
        Players,
        Event
    }

    public interface IEventValueWrapper
    {
        string Name { get; }
        object Value { get; }
        void AddListener(Action<object> listener);      
        void TriggerUpdate();
    }
}
