/*
 * Records game results: trigger events, object creation and destruction, and value changes. Each
 * result goes both into a queue that GetAndClearRecentResults drains for
 * Context.UpdateResultReceivers and onto a stack that keeps them. Value changes are caught by
 * listeners attached, via reflection, to the value-wrapper fields of players and objects and to
 * the attributes of objects, so later changes queue results with no further calls. Trigger
 * parameters are filtered and converted to serializable forms before they are stored.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Nest.Core.Domain.Data;
using Nest.Core.Domain.Messages;
using Attribute = Nest.Core.Domain.Data.Attribute;

namespace Nest.Core.Domain
{
    public class ResultsHandler {
        private readonly ConcurrentStack<Result> resultStack = new ConcurrentStack<Result>();
        /// <summary>
        /// A first-in-first-out queue, so receivers get results in the order they were added.
        /// </summary>
        public ConcurrentQueue<Result> LatestResultStack { get; } = new ConcurrentQueue<Result>();

        public List<Result> GetAndClearRecentResults() {

            if (LatestResultStack.Count == 0) return new List<Result>();
            List<Result> results = new List<Result>();
            
            // Keeps dequeuing until the queue is empty, so results added during the drain are
            // collected too; null entries are skipped.
            while(!LatestResultStack.IsEmpty) {
                LatestResultStack.TryDequeue(out Result recent);
                if (recent == null) continue;
                results.Add(recent);
            }

            return results;
            
        }

        private void AddResult(Result result) {
            LatestResultStack.Enqueue(result);
            // Also pushed onto resultStack, which the drain leaves untouched.
            resultStack.Push(result);
        }

        public void Trigger(string eventName, NestObject triggerSource, object[] parameters) {
            AddResult(GenerateTriggerResult(eventName, triggerSource, parameters));
        }

        public void RegisterPlayer(Player p) {
            CreateAutoResults(p);
        }
        
        public void CreateObject(NestObject nestObject) {
            AddResult(GenerateObjectCreatedResult(nestObject));
            CreateAutoResults(nestObject);
        }

        public void DestroyObject(NestObject nestObject) {
            AddResult(GenerateObjectDestroyedResult(nestObject));
        }

        private void CreateAutoResults(Player p) {
            // Reads public and non-public instance fields; private fields declared on base classes
            // are not returned by GetFields on the runtime type.
            p.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                .Where(f => f.GetValue(p) is IEventValueWrapper).ToList()
                .ForEach(f => ProcessFieldInfo(p, f));
        }
        
        private void CreateAutoResults(NestObject nestObject) {
            nestObject.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy)
                .Where(f => f.GetValue(nestObject) is IEventValueWrapper).ToList()
                .ForEach(f => ProcessFieldInfo(nestObject, f));
            
            // Attributes present at creation get listeners as well as the wrapper fields.
            nestObject.Attributes.Values.ToList().ForEach(a => RegisterValueWrapperEvent(nestObject, a.Value));
        }

        private void ProcessFieldInfo(Player p, FieldInfo f) {
            IEventValueWrapper wrapper = (IEventValueWrapper) f.GetValue(p);
            // Reads wrapper.Value when the listener fires, whereas the object listener uses the
            // value passed in.
            wrapper.AddListener(val => AddResult(new Result {
                ResultData = new ValueChangeResultData {
                    ComponentId = p.Id,
                    ValueName = wrapper.Name,
                    Value = wrapper.Value
                },
                ResultType = (int) ResultType.ValueChange
            }));
            // Writing the wrapper back matters for a value-type wrapper: GetValue returned a boxed
            // copy, and without this the listener would be lost.
            f.SetValue(p, wrapper);
        }
        
        private void ProcessFieldInfo(NestObject nestObject, FieldInfo f) {
            IEventValueWrapper wrapper = (IEventValueWrapper) f.GetValue(nestObject);
            RegisterValueWrapperEvent(nestObject, wrapper);
            f.SetValue(nestObject, wrapper);
        }

        public void RegisterAttribute(NestObject nestObject, Attribute attr) {
            // Uses the attribute's Name and the new value passed to OnValueChange; each call adds
            // one more handler.
            attr.Value.OnValueChange += val => AddResult(new Result {
                ResultData = new ValueChangeResultData {
                    ComponentId = nestObject.Id,
                    ValueName = attr.Name,
                    Value = val
                },
                ResultType = (int) ResultType.ValueChange
            });
        }

        private void RegisterValueWrapperEvent(NestObject nestObject, IEventValueWrapper wrapper) {
            wrapper.AddListener(val => AddResult(new Result {
                ResultData = new ValueChangeResultData {
                    ComponentId = nestObject.Id,
                    ValueName = wrapper.Name,
                    Value = val
                },
                ResultType = (int) ResultType.ValueChange
            }));
        }

        private Result GenerateObjectDestroyedResult(NestObject nestObject) {
            return new Result((int) ResultType.ObjectDestroyed) {
                ResultData = new NestObjectDestroyedData {
                    NestObjectId = nestObject.Id
                }
            };
        }

        private Result GenerateObjectCreatedResult(NestObject nestObject) {
            return new Result((int) ResultType.ObjectCreated) {
                ResultData = nestObject
            };
        }

        private Result GenerateTriggerResult(string eventName, NestObject triggerSource, object[] parameters) {
            // Example: parameters ("hit", null, 3) become ("hit", 3); a null array gives an empty
            // one below.
            object[] serializableParameters = parameters?.ToList().Where(IsSerializableParameter).Select(SerializeParameter).ToArray();
            return new Result {
                ResultType = (int) ResultType.Event,
                ResultData = new TriggerData {
                    TriggerSourceEntityId = triggerSource != null ? triggerSource.Id : 0,
                    TriggerType = eventName,
                    Parameters = serializableParameters ?? new object[] { }
                }
            };
        }

        public static bool IsSerializableParameter(object o) {
            if (o == null) return false;

            // Enum and decimal values are not primitive, so they fail this test unless they
            // implement INestSerializable; any IEnumerable passes, and its elements are filtered
            // in SerializeParameter.
            return o.GetType().IsPrimitive ||
                   o is string ||
                   o is bool ||
                   o is MessageData ||
                   o is INestSerializable
                   || o is List<int>
                   || o is System.Collections.IEnumerable;
        }

        public static object SerializeParameter(object o) {
            // Strings are returned before the switch because string is IEnumerable and would
            // otherwise become an array of chars.
            if (o is string) return o;
            switch (o) {
                // Checked before IEnumerable, so a serializable collection sends its own
                // MessageData.
                case INestSerializable result: return result.MessageData;
                // Recursion flattens nested collections into nested object arrays: a list holding
                // "a", null and 2 becomes {"a", 2}.
                case System.Collections.IEnumerable objects: return objects.Cast<object>().Where(obj => IsSerializableParameter(obj)).Select(SerializeParameter).ToArray();
                default: return o;
            }
        }
    }
}
