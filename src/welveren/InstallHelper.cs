/*
 * Installs, updates and removes data archives and map boundary files, and downloads and launches a
 * self-updater, reporting progress through static events and properties. A caller builds an
 * InstallBatch, or gets one from CreateUpdateBatch, and Install turns each data and map task into
 * an InstallationTask of three closures: install, cleanup and revert. Install runs every install
 * closure in order, then every cleanup, and on failure reverts every task it started. Existing
 * files are moved to a .bak backup and deleted only by cleanup. The progress properties,
 * CurrentFileName and the cancellation source are shared by every download loop, so together they
 * describe a single running operation.
 */
using Lanvedor.Compression.Rac;
using Lanvedor.Reports;
using Lanvedor.Reports.Core;
using MiscUtils;
using System.Buffers;
using System.Diagnostics;
using System.IO.Compression;
using System.Reflection;

namespace welveren {
    internal static class InstallHelper {

        /// <summary>
        /// Set by each download loop and reset to empty at the start of each task, so progress
        /// handlers can show which file is being written.
        /// </summary>
        public static string CurrentFileName { get; private set; } = string.Empty;

        /// <summary>
        /// One boundary file for a summary level: download it to targetFile when install is true,
        /// or delete it and clear its registry path when false.
        /// </summary>
        internal sealed record InstallMapTask(string summaryLevelId, string targetFile, bool install);
             
        /// <summary>
        /// One data archive for a product version; each subtask selects a dataset part by dataset
        /// name and summary level, to be downloaded into the archive or, when install is false,
        /// stripped from it.
        /// </summary>
        internal sealed record InstallDataTask(string versionKey, string targetFile, InstallDataSubtask[] subtasks);

        internal sealed record InstallDataSubtask(string datasetName, string summaryLevelId, bool install);

        internal sealed record InstallBatch(InstallDataTask[] dataTasks, InstallMapTask[] mapTasks);

        /// <summary>
        /// The three actions share state captured when the task is built; estimatedSize only sets
        /// the task's share of OverallProgress.
        /// </summary>
        internal sealed record InstallationTask(Action install, Action cleanup, Action revert, long estimatedSize);

        /// <summary>
        /// Created when DownloadAndRunUpdater or Install starts, and disposed and nulled when it
        /// ends. Its token reaches only the chunk reads, so cancellation takes effect at the next
        /// read and surfaces as OperationCanceledException.
        /// </summary>
        private static CancellationTokenSource? csrc;

        /// <summary>
        /// The class is static, so every event is raised with typeof(InstallHelper) as sender;
        /// handlers run synchronously on the installing thread, between chunk writes.
        /// </summary>
        internal static event EventHandler InstallationStarted;
        internal static event EventHandler InstallationFinished;
        internal static event EventHandler InstallationCancelled;
        internal static event EventHandler InstallationProgress;
        internal static event EventHandler<Exception>? InstallationFailed;

        /// <summary>
        /// Has no effect when no download or installation is running, because csrc is null then.
        /// </summary>
        public static void Cancel() {
            csrc?.Cancel();
        }

        /// <summary>
        /// Capped at 100 because the byte count can run past the expected total when that total is
        /// only an estimate.
        /// </summary>
        public static int CurrentFileProgress
            => Math.Min(100, (int)(CurrentTaskProgress * 100.0));

        /// <summary>
        /// Completed weights plus the running task's fraction; e.g. weights 0.75 and 0.25 with the
        /// second task 40% done give 100 * (0.75 + 0.25 * 0.4) = 85.
        /// </summary>
        public static int OverallProgress
            => (int)(100.0 * (CompletedTasksWeight + CurrentTaskWeight * CurrentTaskProgress));

        private static double CurrentTaskWeight { get; set; }

        private static double CompletedTasksWeight { get; set; }

        private static double CurrentTaskProgress { get; set; }

        /// <summary>
        /// Downloads the update package as a zip, extracts it to a fresh temporary folder and
        /// starts its update.cmd; returns true once that process has started. Failures and
        /// cancellation raise the matching event and are rethrown.
        /// </summary>
        internal static bool DownloadAndRunUpdater() {
            var chunk = Array.Empty<byte>();
            try {
                // The chunk is rented from the shared pool and returned in finally; starting it as
                // an empty array gives finally something to return.
                chunk = ArrayPool<byte>.Shared.Rent(64 * 1024);
                CompletedTasksWeight = 0.0;
                // The update is the only task, so it carries the whole weight and OverallProgress
                // follows the download fraction.
                CurrentTaskWeight = 1.0;

                var uri = @"https://downloads.example/data/?update";

                csrc = new CancellationTokenSource();
                using var response = Program.GetResponse(uri);

                if (!response.IsSuccessStatusCode)
                    throw new Exception(response.ReasonPhrase);

                using Stream source = response.Content.ReadAsStream();

                var archiveFilename = Path.GetTempFileName();
                using (FileStream target = new(archiveFilename, FileMode.Create)) {
                    var bytesRead = 0;
                    // Without a Content-Length header a fixed byte count is used as the total, so
                    // the reported fraction can be off.
                    var expectedBytes = response.Content.Headers.ContentLength ?? 100000000L;
                    var totalBytesRead = 0L;
                    CurrentFileName = Path.GetFileName(@"update.zip");
                    // Each read is awaited synchronously with the token, and every chunk is
                    // written and reported before the next read.
                    while ((bytesRead = source.ReadAsync(chunk, 0, chunk.Length, csrc.Token).GetAwaiter().GetResult()) != 0) {
                        totalBytesRead += bytesRead;
                        target.Write(chunk, 0, bytesRead);
                        CurrentTaskProgress = totalBytesRead * 1.0 / expectedBytes;
                        InstallationProgress?.Invoke(typeof(InstallHelper), EventArgs.Empty);
                    }
                }

                // A random folder name keeps these extracted files apart from any earlier
                // extraction; the zip is deleted once extracted.
                var workingDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(workingDir);
                ZipFile.ExtractToDirectory(archiveFilename, workingDir);
                File.Delete(archiveFilename);

                // Null and empty entries are filtered out, so both --arg and the key are dropped
                // when no product key is set. The script's console is hidden unless verbose mode
                // is on.
                var startInfo = new ProcessStartInfo() {
                    Arguments = string.Join(" ", new string?[] {
                        @"--pid", Process.GetCurrentProcess().Id.ToString(),
                        @"--exe", Util.Quote(System.Windows.Forms.Application.ExecutablePath, ' ', '"'),
                        string.IsNullOrEmpty(Program.arguments.productKey) ? null : @"--arg",
                        Program.arguments.productKey
                    }.Where(s => !string.IsNullOrEmpty(s))),
                    FileName = Path.Combine(workingDir, @"update.cmd"),
                    UseShellExecute = false,
                    Verb = string.Empty,
                    CreateNoWindow = !Program.arguments.verbose
                };
                // If Process.Start returns null, the method falls through to return false.
                if (Process.Start(startInfo) != null)
                    return true;
            }
            catch (OperationCanceledException) {
                InstallationCancelled?.Invoke(typeof(InstallHelper), EventArgs.Empty);
                throw;
            }
            catch(Exception ex) { 
                InstallationFailed?.Invoke(typeof(InstallHelper), ex);
                throw;
            }
            finally {
                // Disposing and nulling the source makes a later Cancel call a no-op.
                csrc?.Dispose();
                csrc = null;
                ArrayPool<byte>.Shared.Return(chunk);
            }
            return false;
        }

        /// <summary>
        /// If any install step throws or is cancelled, the matching event is raised, every task
        /// started so far is reverted in finally, including the one that failed, and the exception
        /// is rethrown. Shortcuts are touched only after all cleanups.
        /// </summary>
        internal static void Install(ProductVersion? ver, InstallBatch batch, 
            bool createStartMenuShortcut, bool createDesktopShortcut, bool revertOnError) {

            CurrentFileName = string.Empty;
            CompletedTasksWeight = 0.0;
            InstallationStarted?.Invoke(typeof(InstallHelper), EventArgs.Empty);

            // The plan is built once, so the same task objects are installed and later cleaned up.
            var installationPlan = CreateInstallationPlan(batch);
            var installedTasks = new List<InstallationTask>();
            // Each task weighs its share of the total estimate; e.g. estimates 300 and 100 give
            // weights 0.75 and 0.25. Math.Max keeps an all-zero batch from dividing by zero, and
            // every weight is then 0.
            var estimatesBatchSize = installationPlan.Sum(task => task.estimatedSize);
            var pendingTasks = installationPlan.Select(task =>
                (task, weight: task.estimatedSize * 1.0 / Math.Max(1L, estimatesBatchSize))).ToList();
            csrc = new CancellationTokenSource();
            try {
                foreach (var task in pendingTasks) {
                    CurrentFileName = string.Empty;
                    CurrentTaskProgress = 0.0;
                    CurrentTaskWeight = task.weight;
                    // Added before install runs, so a task that fails part way through is still
                    // reverted.
                    installedTasks.Add(task.task);
                    task.task.install();
                    CompletedTasksWeight += task.weight;
                    InstallationProgress?.Invoke(typeof(InstallHelper), EventArgs.Empty);
                }

                // A failing cleanup is logged and does not stop the rest; no-op tasks are
                // included.
                foreach (var task in installationPlan) {
                    try {
                        task.cleanup();
                    }
                    catch (Exception ex) {
                        Program.LogError(ex);
                    }
                }
                // Emptying the list marks the batch as done, so the revert loop in finally does
                // nothing after success.
                installedTasks.Clear();
                // Each shortcut is created when requested and otherwise deleted, with delete
                // errors ignored.
                if (ver is not null) {
                    if (createDesktopShortcut)
                        CreateShortcut(ver, Program.GetDesktopShortcutName(ver));
                    else
                        try {
                            File.Delete(Program.GetDesktopShortcutName(ver)); 
                        } catch  {
                        }
                    if(createStartMenuShortcut)
                        CreateShortcut(ver, Program.GetStartMenuShortcutName(ver));
                    else
                        try {
                            File.Delete(Program.GetStartMenuShortcutName(ver));
                        } catch {
                        }
                }
                InstallationFinished?.Invoke(typeof(InstallHelper), EventArgs.Empty);
            }
            catch (OperationCanceledException) {
                InstallationCancelled?.Invoke(typeof(InstallHelper), EventArgs.Empty);
                throw;
            }
            catch (Exception ex) {
                InstallationFailed?.Invoke(typeof(InstallHelper), ex);
                throw;
            }
            finally {
                // After a failure installedTasks still holds every started task, and each revert
                // is tried in start order, with its errors logged.
                csrc.Dispose();
                csrc = null;
                foreach (var task in installedTasks) {
                    try {
                        task.revert();
                    }
                    catch (Exception ex2) {
                        Program.LogError(ex2);
                    }
                }
            }
        }

        /// <summary>
        /// All data tasks come first, then all map tasks. Each one is built eagerly here, so
        /// archives are inspected before anything is installed.
        /// </summary>
        private static InstallationTask[] CreateInstallationPlan(InstallBatch batch)
            => [.. EnumerateInstallationTasks(batch)];

        private static IEnumerable<InstallationTask> EnumerateInstallationTasks(InstallBatch batch) {
            foreach(var dt in batch.dataTasks)
                yield return CreateInstallationTask(dt);
            foreach (var mt in batch.mapTasks)
                yield return CreateInstallationTask(mt);
        }
        /// <summary>
        /// Compares the existing archive's entry sizes with the schema's compressed sizes to pick
        /// the parts to download. It also gathers patterns for the entries to drop when the archive
        /// is rebuilt from its .bak backup.
        /// </summary>
        private static InstallationTask CreateInstallationTask(InstallDataTask task) {
            var chunk = new byte[64 * 1024];
            // With no subtasks nothing changes, so a no-op task of weight 0 is returned.
            if (task.subtasks.Length == 0)
                return new(() => { }, () => { }, () => { }, 0);
            // Null when the archive is missing or unreadable, in which case every requested part
            // is downloaded.
            using var rac = OpenArchive(task.targetFile);
            // map each dataset part to its compressed size
            var archiveEntryToSize = Program.schema.ProductVersions[task.versionKey]
                .datasets.SelectMany(ss => ss.parts.Select(p => new {
                    entryName = $"{ss.name}!!{p.summaryLevel}", size = p.compressedSize
                })).ToDictionary(t => t.entryName, t => t.size);

            // A requested part is skipped when its entries already add up to the schema's
            // compressed size; e.g. with 500 expected, 500 present is skipped, but 480 or 0
            // present is downloaded. A part unknown to the schema throws KeyNotFoundException
            // here.
            var installParts = task.subtasks.Where(t => t.install)
                .Where(t => rac == null || 
                    rac.Entries.FilterEntries(t.datasetName, t.summaryLevelId, e => e.Name)
                    .Sum(e => e.CompressedSize) != archiveEntryToSize[$"{t.datasetName}!!{t.summaryLevelId}"])
                .ToList();
            // Old entries are kept only if they match none of these patterns: parts being removed,
            // and parts being downloaded again, so only the fresh copies of those remain.
            var disallowedFilePatterns = task.subtasks.Where(t => !t.install).Concat(installParts)
                .SelectMany(t => LanvedorReportsUtils.CreatePatternList(t.datasetName, t.summaryLevelId)).ToList();
            disallowedFilePatterns.Sort(StringComparer.Ordinal);

            // Only downloaded parts count, so a task that only strips parts has weight 0.
            var size = installParts.Sum(t => archiveEntryToSize[$"{t.datasetName}!!{t.summaryLevelId}"]);

            // The archive is closed now so install can move the file; after this rac is only
            // tested for null.
            rac?.Dispose();
            // Set by install and read by cleanup and revert.
            bool useBak = false;
            string bak = string.Empty;
            Action install = () => {
                useBak = File.Exists(task.targetFile);
                if (useBak) {
                    bak = Path.ChangeExtension(task.targetFile, ".bak");
                    MoveFile(task.targetFile, bak);
                }

                if (installParts.Count > 0) {
                    // The filter lists every part to fetch as dataset!!summaryLevel, separated by
                    // semicolons, so a single response carries all of them.
                    var request = $"{"https://downloads.example/data/"}?key={task.versionKey}&filter="+
                        $"{string.Join(";", installParts.Select(t => $"{t.datasetName}!!{t.summaryLevelId}"))}";
                    using var response = Program.GetResponse(request);

                    if (!response.IsSuccessStatusCode)
                        throw new Exception(response.ReasonPhrase);

                    using Stream source = response.Content.ReadAsStream();
                    Directory.CreateDirectory(Path.GetDirectoryName(task.targetFile));
                    using (FileStream target = new(task.targetFile, FileMode.Create)) {
                        var bytesRead = 0;
                        // Without Content-Length, the summed compressed sizes of the requested
                        // parts serve as the expected total.
                        var expectedBytes = response.Content.Headers.ContentLength ?? size;
                        var totalBytesRead = 0L;
                        CurrentFileName = task.targetFile;
                        while ((bytesRead = source.ReadAsync(chunk, 0, chunk.Length, csrc.Token).GetAwaiter().GetResult()) != 0) {
                            totalBytesRead += bytesRead;
                            target.Write(chunk, 0, bytesRead);
                            CurrentTaskProgress = totalBytesRead * 1.0 / expectedBytes;
                            InstallationProgress?.Invoke(typeof(InstallHelper), EventArgs.Empty);
                        }
                    }

                    // An old archive that could not be opened (an invalid file) has nothing to keep.
                    if (useBak && rac != null) {
                        // Backup entries that match no disallowed pattern are merged into the
                        // freshly downloaded archive, so parts that were neither removed nor
                        // refreshed carry over.
                        using var target = RacFile2.OpenWrite(task.targetFile);
                        using var saved = RacFile2.OpenRead(bak);
                        target.Merge(saved, true, name => !LanvedorReportsUtils.TestEntryName(name, disallowedFilePatterns));
                    }
                }
                else if(useBak) {
                    using var source = RacFile2.OpenRead(bak);
                    using var target = new FileStream(task.targetFile, FileMode.Create);
                    using var subset = source.GetSubset(name => !LanvedorReportsUtils.TestEntryName(name, disallowedFilePatterns));
                    subset.CopyTo(target);
                }
            };
            // Runs only after the whole batch has installed: records the archive path for the
            // version key and drops the backup.
            Action cleanup = () => {
                Program.registrySettings.SetPath(task.versionKey, task.targetFile);
                if (useBak) 
                    File.Delete(bak);
            };
            // Restores the backup over the target, or deletes the target when no earlier file
            // existed.
            Action revert = () => {
                if (useBak)
                    MoveFile(bak, task.targetFile);
                else
                    File.Delete(task.targetFile);
            };
            return new(install, cleanup, revert, size);
        }
        /// <summary>
        /// File.Move that replaces the target (net48's File.Move can't).
        /// </summary>
        private static void MoveFile(string source, string target) {
            // The overwrite flag lets a backup replace a partly written target; if the copy
            // throws, the source stays in place.
            File.Copy(source, target, true);
            File.Delete(source);
        }

        /// <summary>
        /// Returns null both for a missing file and for one that fails to open; only the second
        /// case is logged.
        /// </summary>
        private static RacArchive2 OpenArchive(string archive) {
            try { 
                return File.Exists(archive) ? RacFile2.OpenRead(archive) : null;
            }
            catch(Exception ex) {
                Program.LogError(ex);
                return null;
            }
        }

        /// <summary>
        /// Unlike the data task, install writes the registry path itself; the old file is kept as
        /// .bak until cleanup.
        /// </summary>
        private static InstallationTask CreateInstallationTask(InstallMapTask task) {
            var chunk = new byte[64 * 1024];
            var summaryLevelInformation = Program.schema.SummaryLevels[task.summaryLevelId];
            // The expected length is 0 when removing, or when the schema has no boundary file.
            var size = task.install ? summaryLevelInformation.boundariesFile?.fileSize ?? 0L : 0L;

            // When removing, size is 0, so a missing file still yields a task, and its install
            // clears the registry path.
            if (File.Exists(task.targetFile) && new FileInfo(task.targetFile).Length == size)
                return new(() => { }, () => { }, () => { }, 0);

            bool useBak = false;
            string bak = string.Empty;
            Action install = () => {
                if (task.install) {
                    // Without a boundary file in the schema, install returns early and useBak
                    // stays false.
                    if (summaryLevelInformation.boundariesFile is null)
                        return;
                    useBak = File.Exists(task.targetFile);
                    if (useBak) {
                        bak = Path.ChangeExtension(task.targetFile, ".bak");
                        MoveFile(task.targetFile, bak);
                    }

                    var request = @"https://downloads.example/data/?key=" + task.summaryLevelId;
                    using var response = Program.GetResponse(request);

                    if (!response.IsSuccessStatusCode)
                        throw new Exception(response.ReasonPhrase);

                    Directory.CreateDirectory(Path.GetDirectoryName(task.targetFile));
                    using (Stream source = response.Content.ReadAsStream())
                    using (FileStream target = new(task.targetFile, FileMode.Create)) {
                        var bytesRead = 0;
                        var expectedBytes = response.Content.Headers.ContentLength ?? size;
                        var totalBytesRead = 0L;
                        CurrentFileName = task.targetFile;
                        while ((bytesRead = source.ReadAsync(chunk, 0, chunk.Length, csrc.Token).GetAwaiter().GetResult()) != 0) {
                            totalBytesRead += bytesRead;
                            target.Write(chunk, 0, bytesRead);
                            CurrentTaskProgress = totalBytesRead * 1.0 / expectedBytes;
                            InstallationProgress?.Invoke(typeof(InstallHelper), EventArgs.Empty);
                        }
                    }

                    Program.registrySettings.SetPath(task.summaryLevelId, task.targetFile);
                }
                else {
                    // Removal keeps no backup, and revert leaves the file deleted.
                    File.Delete(task.targetFile);
                    Program.registrySettings.SetPath(task.summaryLevelId, null);
                }
            };
            // useBak is set only on the install path, and bak stays empty otherwise.
            Action cleanup = () => {
                if(task.install & useBak)
                    File.Delete(bak);
            };
            Action revert = () => {
                if (task.install & useBak)
                    MoveFile(bak, task.targetFile);
            };
            return new(install, cleanup, revert, size);
        }

        /// <summary>
        /// Points the shortcut at this executable, with the version key as its argument and
        /// "edition - tag" as its description. It goes through the WScript.Shell COM object; errors
        /// are logged, and an unknown edition key skips creation.
        /// </summary>
        internal static void CreateShortcut(ProductVersion ver, string fileName) {
            var processPath = System.Windows.Forms.Application.ExecutablePath;

            try {
                Type? t = Type.GetTypeFromProgID(@"WScript.Shell") ?? throw new Exception();
                object? p = Activator.CreateInstance(t) ?? throw new Exception();

                if (processPath is not null && Program.schema.ProductEditions
                    .TryGetValue(ver.editionKey, out var ed)) {
                    Path.GetDirectoryName(fileName)?.Callback(dir => { 
                        Directory.CreateDirectory(dir); 
                    });

                    // Deleting first makes CreateShortcut start from a blank shortcut instead of
                    // one loaded from an existing file.
                    File.Delete(fileName);
                    var s = (Program.IWshShortcut)(t.InvokeMember(@"CreateShortcut",
                        BindingFlags.InvokeMethod, null, p, [fileName]) ?? throw new Exception());

                    s.Description = ed.name + @" - " + ver.tag;
                    s.TargetPath = processPath;
                    s.Arguments = ver.key;
                    s.Save();
                }
            }
            catch(Exception ex) {
                Program.LogError(ex);
            }
        }

        /// <summary>
        /// True when a registered boundary file or an installed data part of this version differs
        /// in size from the schema. Errors, such as an unreadable archive, are logged and count as
        /// no updates.
        /// </summary>
        internal static bool HasUpdates(ProductVersion ver) {
            try {
                return CreateMapUpdateTaskList(ver).Length > 0 ||
                    CreateDataUpdateTask(ver).subtasks.Length > 0;
            }
            catch (Exception ex) { 
                Program.LogError(ex);
                return false;
            }
        }

        internal static InstallBatch CreateUpdateBatch(this ProductVersion ver)
            => new([CreateDataUpdateTask(ver)], CreateMapUpdateTaskList(ver));

        /// <summary>
        /// Subtasks cover parts whose entries are present but differ in total size from the schema;
        /// parts with no entries are left out, so updates add no new parts. Without an existing
        /// archive, no subtasks are returned and the path defaults to the version key's .rac file
        /// under DataFilesLocation.
        /// </summary>
        private static InstallDataTask CreateDataUpdateTask(ProductVersion ver) {
            var archive = Program.registrySettings.GetPath(ver.key);
            
            if (archive is not null && File.Exists(archive)) {
                // Unlike OpenArchive, a read failure here reaches the caller.
                using var rac = RacFile2.OpenRead(archive);
                var matches = ver.datasets.SelectMany(ds => ds.parts.Select(p => (ds.name, p.summaryLevel, p.compressedSize, 
                        size: rac.Entries.FilterEntries(ds.name, p.summaryLevel, e => e.Name).Sum(e => e.CompressedSize))))
                    .Where(t => t.size != 0 && t.size != t.compressedSize)
                    .ToList();
                return new(ver.key, archive, matches.Select(t => new InstallDataSubtask(t.name, t.summaryLevel, true)).ToArray());
            }
            return new(ver.key, archive ?? Path.Combine(Program.registrySettings.DataFilesLocation, $"{ver.key}.rac"), []);
        }

        /// <summary>
        /// Keeps this version's summary levels whose registered boundary file exists and differs in
        /// length from the schema's file size; levels without a boundary file are skipped.
        /// </summary>
        private static InstallMapTask[] CreateMapUpdateTaskList(ProductVersion ver)
            => ProductHelper.GetSummaryLevels(ver).Select(sl => (sl, path: Program.registrySettings.GetPath(sl)))
                .Where(t => t.path is not null && File.Exists(t.path))
                .Where(t => Program.schema.SummaryLevels[t.sl].boundariesFile
                    .Transform(bf => bf is not null && new FileInfo(t.path).Length != bf.fileSize))
                .Select(t => new InstallMapTask(t.sl, t.path, true)).ToArray();

        /// <summary>
        /// Applies the same test to every registered entry whose key is a summary level, whatever
        /// the version.
        /// </summary>
        private static InstallMapTask[] CreateMapUpdateTaskList()
            => Program.registrySettings.InstalledFiles.Where(t => Program.schema.SummaryLevels.ContainsKey(t.Item1))
                .Where(t => t.Item2 is not null && File.Exists(t.Item2))
                .Where(t => Program.schema.SummaryLevels[t.Item1].boundariesFile
                    .Transform(bf => bf is not null && new FileInfo(t.Item2).Length != bf.fileSize))
                .Select(t => new InstallMapTask(t.Item1, t.Item2, true)).ToArray();

        /// <summary>
        /// Registry entries hold both archives and boundary files, told apart by which schema
        /// dictionary has the key. Versions whose archive is missing or has no changed parts are
        /// left out.
        /// </summary>
        internal static InstallBatch CreateUpdateBatch() 
            => new([
                .. Program.registrySettings.InstalledFiles.Where(t => Program.schema.ProductVersions.ContainsKey(t.Item1))
                    .Where(t => t.Item2 is not null && File.Exists(t.Item2))
                    .Select(t => CreateDataUpdateTask(Program.schema.ProductVersions[t.Item1]))
                    .Where(task => task.subtasks.Length > 0)
                ],
                CreateMapUpdateTaskList());
    }
}
