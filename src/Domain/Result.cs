/*
 * One message for result receivers: a fresh random Id, a numeric type taken from ResultType, and a
 * data payload.
 */
using System;
using Nest.Core.Domain.Messages;

namespace Nest.Core.Domain {
    [Serializable]
    public class Result {
        public int Id;
        public int ResultType;
        public MessageData ResultData;
        
        public Result() {
            Id = Util.RNG.NextId;
        }

        /// <summary>
        /// Chains to the parameterless constructor, so a typed result also gets a fresh Id.
        /// </summary>
        public Result(int resultType) : this() {
            ResultType = resultType;
        }

        public override string ToString() {
            return $"[Result#{Id} ({ResultType})] {ResultData}";
        }
    }
}
