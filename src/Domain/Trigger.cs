using System;

namespace Nest.Core.Domain {
    public class Trigger {
        public Delegate Task { get; set; }
        public NestObject TriggerSource { get; set; }
        public Context Context { get; set; }
        
        /// <summary>
        /// Arguments must match the delegate's signature. Any failure is wrapped in a plain
        /// Exception that carries the message and stack trace as text.
        /// </summary>
        public virtual object Invoke(params object[] parameters) {
            if (Context == null) throw new InvalidOperationException("Must first assign context to game taskType");
            try {
                return Task.DynamicInvoke(parameters); 
            }
            catch (Exception e) {
                throw new Exception("Task failed to execute [" + e.Message + "," + e.StackTrace + "]");
            }
        }

    }
}
