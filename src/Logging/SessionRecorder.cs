/*
 * Keeps a list of records, counting a repeat on the stored record instead of adding an equal one.
 */
using System.Collections.Generic;
using System.Linq;

namespace Nest.Core.Logging
{
    public class SessionRecorder
    {
        private readonly List<Record> records;

        public Record[] Records => records.ToArray();
        
        public SessionRecorder()
        {
            records = new List<Record>();
        }

        public void AddRecord(Record record)
        {
            // Equality is whatever Equals the record type defines. Without an override, only the
            // same instance counts as a repeat.
            if (records.Any(r => r.Equals(record)))
            {
                records.First(r => r.Equals(record)).TimesRepeated++;
                return;
            }

            records.Add(record);
        }
        
    }
}
