/*
 * Drives LogTail over a TempDir and checks the batches of lines it hands to its callback. The
 * callback queues each batch in a BlockingCollection, and Next waits up to five seconds for the
 * next one, checking its file name and prepend flag.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using AutomationMachine.Data;
using Xunit;

namespace PatchWizard.Tests.AutomationMachine
{
    public class LogTailTests
    {
        const int Timeout = 5000;
        readonly BlockingCollection<(string File, string[] Lines, bool Prepend)> _shown =
            new BlockingCollection<(string, string[], bool)>();

        /// <summary>
        /// ToArray snapshots the lines so the asserts do not depend on the sequence the callback
        /// was given.
        /// </summary>
        LogTail Tail(TempDir t) => new LogTail(t.Path, (f, lines, p) => _shown.Add((f, lines.ToArray(), p)));

        string[] Next(string file = "a.log", bool prepend = false)
        {
            Assert.True(_shown.TryTake(out var shown, Timeout), "no lines shown");
            Assert.Equal((file, prepend), (shown.File, shown.Prepend));
            return shown.Lines;
        }

        [Fact]
        public void Start_ShowsNewestLogThenAppendedLines()
        {
            using (var t = new TempDir())
            {
                t.File("old.log", "x\n");
                // other.txt is the newest file but not a .log, and old.log is older than a.log, so
                // only a.log should be picked.
                File.SetLastWriteTimeUtc(t.File("other.txt", "y\n"), System.DateTime.UtcNow.AddHours(1));
                var log = t.File("a.log", "one\n\ntwo\n");
                File.SetLastWriteTimeUtc(log, System.DateTime.UtcNow.AddMinutes(1));
                using (var tail = Tail(t))
                {
                    tail.Start();
                    // The blank line between one and two is expected to be dropped.
                    Assert.Equal(new[] { "one", "two" }, Next());
                    File.AppendAllText(log, "three\n");
                    Assert.Equal(new[] { "three" }, Next());
                }
            }
        }

        [Fact]
        public void Start_RereadsLogOverwrittenShorterFromItsStart()
        {
            using (var t = new TempDir())
            {
                var log = t.File("a.log", "first line\nsecond line\n");
                using (var tail = Tail(t))
                {
                    tail.Start();
                    Next();
                    // The rewrite is shorter than what was already read, so reading is expected to
                    // restart from the file's beginning rather than the old offset.
                    File.WriteAllText(log, "new\n");
                    Assert.Equal(new[] { "new" }, Next());
                }
            }
        }

        [Fact]
        public void Start_SkipsALogDeletedBeforeItIsRead()
        {
            using (var t = new TempDir())
            {
                var log = t.File("a.log", "one\n");
                using (var tail = Tail(t))
                {
                    tail.Start();
                    // Deleting a.log right after Start and then writing b.log expects the tail to
                    // move on to b.log instead of failing on the missing file.
                    File.Delete(log);
                    t.File("b.log", "two\n");
                    Assert.Equal(new[] { "two" }, Next("b.log"));
                }
            }
        }

        [Fact]
        public void IgnoreSystemScheduledEvent_PrependsNewestOtherLogOnceUntilItChanges()
        {
            using (var t = new TempDir())
            {
                t.File("a.log", "one\n");
                // The scheduled-event log is made the newest, yet a.log, the newest other log, is
                // expected to be the one prepended.
                File.SetLastWriteTimeUtc(t.File(LogTail.SystemScheduledLogFileName + "1.log", "s\n"), System.DateTime.UtcNow.AddMinutes(1));
                using (var tail = Tail(t))
                {
                    tail.IgnoreSystemScheduledEvent();
                    Assert.Equal(new[] { "one" }, Next(prepend: true));
                    tail.IgnoreSystemScheduledEvent();
                    // A second call with no log changed must show nothing within one second.
                    Assert.False(_shown.TryTake(out _, 1000));
                }
            }
        }
    }
}
