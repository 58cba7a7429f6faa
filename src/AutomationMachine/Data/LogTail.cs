using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Timers;

namespace AutomationMachine.Data
{
    public class LogTail : IDisposable
    {
        private const string FileSearchFilter = "*.log";
        private const long RefreshInterval = 5000;
        public const string SystemScheduledLogFileName = "SystemScheduled";

        private readonly FileSystemWatcher _watcher;
        private readonly Timer _timer;

        private string Path { get; set; }
        private DisplayLogAction DisplayLog { get; set; }

        /// <summary>
        /// Read and written from the watcher, timer and caller threads, so it is a concurrent one.
        /// </summary>
        private readonly IDictionary<string, long> _offsets = new ConcurrentDictionary<string, long>();

        private readonly IDisposable _subscription;
        /// <summary>
        /// Lets Start push the newest file into the same buffered stream as the watcher events.
        /// </summary>
        private readonly Subject<FileSystemEventArgs> _firstFileSubject = new Subject<FileSystemEventArgs>();

        /// <summary>
        /// Delegate to display a collection of log lines
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="lines"></param>
        /// <param name="prepend">True to insert the lines before data already displayed. Prepend lines act as a group and as a group, are displayed before data already displayed</param>
        public delegate void DisplayLogAction(string fileName, IEnumerable<string> lines, bool prepend);

        /// <summary>
        /// Create LogTail object for the given directory. All files under the given directory will be watched for changes.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="displayLogAction"></param>
        public LogTail(string path, DisplayLogAction displayLogAction)
        {
            Path = path;
            DisplayLog = displayLogAction;

            _watcher = new FileSystemWatcher(path, FileSearchFilter);

            //Using rx to buffer fast file-system events that would often be fired more than once (for example, when writing to file)
            _subscription = Observable.Merge(Observable.Merge(Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>
                                                        (add => _watcher.Created += add, remove => _watcher.Created -= remove).Select(e => e.EventArgs),
                                           Observable.FromEventPattern<FileSystemEventHandler, FileSystemEventArgs>
                                                        (add => _watcher.Changed += add, remove => _watcher.Changed -= remove).Select(e => e.EventArgs)),
                                    _firstFileSubject)
                            .Buffer(TimeSpan.FromMilliseconds(500))
                            .Subscribe( //Subscribe call 'Action<IList<FileSystemEventArgs>>' 
                                async argList =>
                                {
                                    foreach (var eventArgs in argList.GroupBy(e => e.FullPath).Select(g=>g.First()))
                                        await WatcherOnChanged(eventArgs);     
                                });

            _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.Size | NotifyFilters.LastWrite | NotifyFilters.CreationTime;

            _timer = new Timer(RefreshInterval);
            _timer.Elapsed += TimerOnElapsed;
        }

        /// <summary>
        /// Start monitoring log files
        /// </summary>
        public void Start()
        {
            // Shows the newest log at once instead of waiting for it to change.
            var newestFile = GetNewestFile();
            if (newestFile != null && !string.IsNullOrEmpty(newestFile.DirectoryName))
            {
                _firstFileSubject.OnNext(new FileSystemEventArgs(WatcherChangeTypes.All, newestFile.DirectoryName, newestFile.Name));
            }
            _timer.Start();
            _watcher.EnableRaisingEvents = true;
        }

        private async Task WatcherOnChanged(FileSystemEventArgs fileSystemEventArgs)
        {
            var lines =  await ReadLines(fileSystemEventArgs.FullPath);

            DisplayLogLines(fileSystemEventArgs.Name, lines);
        }

        /// <summary>
        /// Stop monitoring log files
        /// </summary>
        public void Stop()
        {
            _timer.Stop();
            _watcher.EnableRaisingEvents = false;
        }

        /// <summary>
        /// Gets the newest file in the directory we're watching.
        /// </summary>
        /// <returns></returns>
        private FileInfo GetNewestFile(bool ignoreSystemScheduled = false)
        {
            var logDirectory = new DirectoryInfo(Path);

            if (!ignoreSystemScheduled)
                return logDirectory.GetFiles(FileSearchFilter).OrderByDescending(f => f.LastWriteTime).FirstOrDefault();

            // Skips files whose names start with the SystemScheduled prefix and takes the newest
            // of the rest.
            return logDirectory.GetFiles(FileSearchFilter).OrderByDescending(f => f.LastWriteTime).Where(f => !f.Name.StartsWith(SystemScheduledLogFileName)).FirstOrDefault();
        }

        /// <summary>
        /// Display the newest file unless it's a SystemScheduled log file.
        /// </summary>
        public async void IgnoreSystemScheduledEvent()
        {
            var lastFile = GetNewestFile(true);
            if (lastFile != null)
            {
                var lines = await ReadLines(lastFile.FullName);
                DisplayLogLines(lastFile.Name, lines, true);
            }
        }

        /// <summary>
        /// Read all the lines from the file, starting at offset
        /// </summary>
        /// <param name="filePath">Full path to the file to read</param>
        /// <returns></returns>
        private async Task<List<string>> ReadLines(string filePath)
        {
            var lines = new List<string>();
            // A file deleted or locked before it is opened gives no lines.
            try
            {
                // The file is shared for read and write so a log still being written can be read.
                using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (var reader = new StreamReader(fileStream))
                    {
                        var offset = GetOffset(filePath);
                        //Reset starting offset if the file is smaller then offset (file was overwritten from start)
                        if (offset > reader.BaseStream.Length)
                            offset = 0;
                        if (offset < reader.BaseStream.Length)
                        {
                            reader.BaseStream.Seek(offset, SeekOrigin.Begin);
                            string line;
                            while ((line = await reader.ReadLineAsync()) != null)
                            {
                                // The stream position is recorded after every line, so the next
                                // read goes on from where this one stopped; the reader's buffering
                                // can move the position past the current line.
                                SetOffset(filePath, reader.BaseStream.Position);
                                // Lines that are only whitespace or null characters are not shown.
                                if (!string.IsNullOrEmpty(line.Trim().Trim('\0'))) //Ignore empty lines that are due to flush 
                                    lines.Add(line);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return lines;
        }

        private void DisplayLogLines(string fileName, IReadOnlyCollection<string> lines, bool prepend = false)
        {
            if (lines.Count == 0) return;
            // The display delegate runs on the thread that read the lines, in the order they were
            // read, so it has to marshal to the UI itself.
            DisplayLog(fileName, lines, prepend);
        }

        /// <summary>
        /// Checks whether the tracked log files still exist
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="elapsedEventArgs"></param>
        private void TimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            try
            {
                // The offsets dictionary is read here on a timer thread while reads may change it.
                foreach (var item in _offsets.Keys.Select(p => new FileInfo(p)))
                {
                    item.Exists.ToString();
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// Sets the currentt offset for the file being read
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="offset"></param>
        private void SetOffset(string filePath, long offset)
        {
            if (_offsets.ContainsKey(filePath))
            {
                _offsets[filePath] = offset;
            }
            else
            {
                _offsets.Add(filePath, offset);
            }
        }

        /// <summary>
        /// Gets the last offset for the given file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        private long GetOffset(string filePath)
        {
            long offset = 0;
            if (_offsets.ContainsKey(filePath))
            {
                offset = _offsets[filePath];
            }

            return offset;
        }

        /// <summary>
        /// Releases the subscription, the watcher and the timer.
        /// </summary>
        public void Dispose()
        {
            _watcher.Dispose();
            _timer.Dispose();
            if (_subscription != null)
                _subscription.Dispose();
            if (_firstFileSubject != null)
                _firstFileSubject.Dispose();
        }
    }
}
