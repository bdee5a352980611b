using System;

namespace Nest.Core.Domain {
    public class Trigger {
        public Delegate Task { get; set; }
        public NestObject TriggerSource { get; set; }
        public Context Context { get; set; }
        
        /// <summary>
        /// Arguments must match the delegate's signature. Any failure is wrapped in a plain
        /// Exception that carries the cause's message and stack trace as text, and the cause as
        /// its InnerException: what the task itself threw, not the invocation's wrapper.
        /// </summary>
        public virtual object Invoke(params object[] parameters) {
            if (Context == null) throw new InvalidOperationException("Must first assign context to game taskType");
            try {
                return Task.DynamicInvoke(parameters); 
            }
            catch (Exception e) {
                Exception cause = (e as System.Reflection.TargetInvocationException)?.InnerException ?? e;
                throw new Exception("Task failed to execute [" + cause.Message + "," + cause.StackTrace + "]", cause);
            }
        }

    }
}
