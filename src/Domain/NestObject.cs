using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Nest.Core.Domain
{
    [Serializable]
    public class NestObject : DataBucket, INestSerializable
    {
        public enum ObjectAttributes
        {
            OwnerId
        }

        private PlayerActor owner;

        /// <summary>
        /// Gets or sets the owner of this NestObject.
        ///
        /// If a player actor is set, the actor's Id will be added to the attributes under the key OwnerId. If an the OwnerId cannot be determined, it will be 0.
        /// </summary>
        public PlayerActor Owner
        {
            // Setting null is ignored, so an owner once set can't be cleared.
            get => owner;
            set
            {
                if (value == null) return;
                owner = value;
                // Keeps the OwnerId attribute in step with the actor's Id.
                UpdateValue(ObjectAttributes.OwnerId.ToString(), owner.Id);
            }
        }

        private Context context;

        /// <summary>
        /// This should never be null. If so, it will probably throw several errors down the line.
        /// </summary>
        public Context Context
        {
            get => context;
            set
            {
                // Null or the same context is ignored, so registration and the cached-trigger
                // replay happen once per new context.
                if (value == null) return;
                if (context == value) return;
                context = value;
                context.RegisterNestObject(this);
                // Triggers raised before a context existed are replayed in the order raised,
                // before OnReceiveContext runs.
                TriggerCache.ForEach(t => this.Trigger(t.Type, t.Parameters));
                TriggerCache.Clear();
                OnReceiveContext();
            }
        }

        public NestObject(Context context = null, string name = "", PlayerActor owner = null) : base(-1, name)
        {
            // Context is set first, so the OwnerId attribute created below is already registered
            // with that context.
            Context = context;
            // OwnerId starts at 0 so the attribute exists before an owner is known; the Owner
            // setter then only updates it.
            UpdateValue(ObjectAttributes.OwnerId.ToString(), 0);
            if (owner != null)
                Owner = owner;
        }

        public override Data.Attribute UpdateValue(string key, object value)
        {
            // Null values are stored as "". Existing keys only update, so they are never
            // registered with the results handler again.
            if (HasAttribute(key)) return base.UpdateValue(key, value ?? "");
            var attr = base.UpdateValue(key, value ?? "");
            // Merge into global result for attributes or cache for later use;
            Context?.ResultsHandler.RegisterAttribute(this, attr);
            // Fires once on creation so listeners see the initial value.
            attr.Value.TriggerUpdate();
            return attr;
        }

        /// <summary>
        /// Triggers the event of <see cref="T"/> in the current context.
        /// </summary>
        public void Trigger<T>(params object[] parameters) where T: System.Delegate
        {
            Trigger(typeof(T), parameters);
        }

        /// <summary>
        /// Triggers an event of <see cref="type"/> in the current context. Where <see cref="type"/> is a subclass of <see cref="System.Delegate"></see>
        /// </summary>
        public void Trigger(Type type, params object[] parameters)
        {
            if (Context != null)
            {
                Context.Trigger(type, this, parameters);
            } 
            else
            {
                // Cached triggers keep their parameters as given and are sent when a context is
                // assigned.
                TriggerCache.Add(new TriggerCacheItem(type, parameters));
            }
        }

        public Coroutine StartCoroutine(IEnumerator<IFlowResponse> flow)
        {
            // Requires Context to be set.
            return Context.StartCoroutine(flow);
        }

        public void Destroy()
        {
            // Requires Context to be set. Destruction is handed to the context, which reaches
            // OnDestroy through Remove.
            Context.DestroyNestObject(this);
        }

        internal void Remove()
        {
            OnDestroy();
        }

        internal void Create()
        {
            OnCreate();
        }

        internal void Tick()
        {
            OnTick();
        }

        /// <summary>
        /// This function will only be called if the Context is set (it should not be null).
        /// </summary>
        protected virtual void OnReceiveContext() { }

        /// <summary>
        /// This function will only be called if the Context is set (it should not be null).
        /// </summary>
        protected virtual void OnCreate() { }

        /// <summary>
        /// This function will only be called if the Context is set (it should not be null).
        /// </summary>
        protected virtual void OnDestroy() { }

        /// <summary>
        /// This function will only be called if the Context is set (it should not be null).
        /// </summary>
        protected virtual void OnTick() { }

        private struct TriggerCacheItem
        {
            public Type Type;
            public object[] Parameters;
            public TriggerCacheItem(Type type, object[] parameters)
            {
                Type = type;
                Parameters = parameters;
            }
        }

        private List<TriggerCacheItem> TriggerCache = new List<TriggerCacheItem>();

        /// <summary>
        /// Implicitly converts the NestObject to a MessageData type to be sent over the network.
        /// </summary>
        public static implicit operator MessageData(NestObject nestObject)
        {
            var msg = new NestObjectData()
            {
                Name = nestObject.Name,
                Id = nestObject.Id,
                Attributes = Data.Attribute.ConstructAttributes(nestObject).Union(nestObject.Attributes.Values).ToList()
            };

            foreach (var keyPair in nestObject.Attributes)
            {
                // Copies each attribute's current value into the message. The copy reflects the
                // values at conversion time.
                msg.UpdateValue(keyPair.Key, keyPair.Value.Value.Value);
            }

            return msg;
        }

        public MessageData MessageData => this;
    }
}
