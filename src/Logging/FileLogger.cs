/*
 * Writes each message raised through Logger to its own file, from construction until OnStopLogging
 * unhooks it.
 */
using System.IO;

namespace Nest.Core.Logging
{
    public class FileLogger
    {
        private readonly Stream fileStream;
        private readonly StreamWriter streamWriter;

        public string Filename { get; }
        public FileLogger(string filename = null)
        {
            if (string.IsNullOrEmpty(filename))
            {
                // With no name given, the file goes under a Logs folder, named after the local
                // time to the second.
                filename = "Logs" + Path.DirectorySeparatorChar + "log" + System.DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            }
            // The extension is added and the whole path lower-cased, so capitalised folder names
            // become lower case as well.
            Filename = (filename + ".nlg").ToLower();
            string directory = Path.GetDirectoryName(Filename);
            if (!string.IsNullOrEmpty(directory)) Directory.CreateDirectory(directory);
            // FileMode.Create replaces any existing file of that name.
            fileStream = new FileStream(Filename, FileMode.Create);
            streamWriter = new StreamWriter(fileStream);
            Logger.OnLog += OnLog;
            Logger.OnStopLogging += OnStopLogging;
        }

        private void OnLog(string log, int logLevel)
        {
            streamWriter.WriteLine(log);
        }

        public void OnStopLogging()
        {
            // The handlers are removed before the writer closes, so later log calls do not write
            // to a closed stream.
            Logger.OnLog -= OnLog;
            Logger.OnStopLogging -= OnStopLogging;
            streamWriter.Close();
            fileStream.Close();
        }
    }
}
