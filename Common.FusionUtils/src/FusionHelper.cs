/*
 * Writes the files the Fusion scripts read, starts Fusion and opens the pipes that carry the
 * scripts' data, units, progress and images. EditDesignInFusion writes the room-update files, then
 * awaits LaunchFusion, then waits for the exit event that LaunchFusion wires to the process.
 * LaunchFusion refuses to start when the executable is missing, when a process of the same name
 * runs, or when the installed scripting library's major or minor version differs. Each XML read or
 * write goes through ReadXml or WriteXml, which turn any failure into FileReadFailed or
 * FileWriteFailed carrying the path and the original message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Common.FusionUtils.Serialized;
using Common.UI;
using Common.Utils;
using ZALRIRO.Common.Utils;

namespace Common.FusionUtils
{
    /// <summary>
    /// The main program's side of the scripts: writes the files they read, starts Fusion and
    /// listens on the pipes they send over.
    /// </summary>
    public static class FusionHelper
    {
        // The pipes the scripts send over (FusionScriptBase); FusionPipe adds the user name.
        private const string DataPipeName = "fusion_data_pipe";
        private const string ProgressPipeName = "fusion_progress_pipe";
        private const string ImagePipeName = "fusion_image_pipe";
        private const string UnitsPipeName = "fusion_units_pipe";

        /// <summary>
        /// The scripting library Fusion loads the scripts with; the installed one must be of the
        /// version the scripts are built against.
        /// </summary>
        private static readonly string ScriptingAssemblyFile = Path.GetFileName(typeof(Fusion.Scripting.Room).Assembly.Location);

        /// <summary>
        /// A missing file is not checked for here, so it surfaces as FileReadFailed.
        /// </summary>
        public static RoomUpdateInfoXml ReadRoomUpdateXML(string filePath)
        {
            return ReadXml<RoomUpdateInfoXml>(filePath);
        }

        public static void WriteRoomUpdateXML(RoomUpdateInfoXml roomUpdateInfo, string filePath)
        {
            WriteXml(roomUpdateInfo, filePath);
        }

        /// <summary>
        /// Null when the design has no file beside its room.
        /// </summary>
        public static BriveMexDesignCom ReadDesignComXML(string filePath)
        {
            // Checking first makes a missing file give null instead of the FileReadFailed that
            // ReadXml would raise.
            if (!File.Exists(filePath))
            {
                return null;
            }

            return ReadXml<BriveMexDesignCom>(filePath);
        }

        public static void WriteDesignComXML(BriveMexDesignCom designCom, string filePath)
        {
            WriteXml(designCom, filePath);
        }

        /// <summary>
        /// The returned pipe is already listening; LaunchFusion shows it being stopped with
        /// StopListening.
        /// </summary>
        public static FusionPipe<FusionDataObject> StartListeningData(Func<FusionDataObject, Task> callback, ILogWriter log)
        {
            return StartListening(DataPipeName, callback, log);
        }

        public static FusionPipe<FusionUnitsCom> StartListeningUnits(Func<FusionUnitsCom, Task> callback, ILogWriter log)
        {
            return StartListening(UnitsPipeName, callback, log);
        }

        public static FusionPipe<ProgressInfoCom> StartListeningProgress(Func<ProgressInfoCom, Task> callback, ILogWriter log)
        {
            return StartListening(ProgressPipeName, callback, log);
        }

        public static FusionPipe<FusionImageCom> StartListeningImage(Func<FusionImageCom, Task> callback, ILogWriter log)
        {
            return StartListening(ImagePipeName, callback, log);
        }

        /// <summary>
        /// Writes the three script files (the closed one only when given), starts Fusion and
        /// completes when Fusion has exited.
        /// </summary>
        public static async Task EditDesignInFusion(RoomUpdateInfoXml fusionOpenedInfo, RoomUpdateInfoXml roomSavedInfo, RoomUpdateInfoXml roomClosedInfo,
            string fusionExecutable, bool openRoomForEdit, Action<Process> onStart)
        {
            WriteRoomUpdateXML(fusionOpenedInfo, Scripts.FusionScriptBase.GetFusionOpenedScriptFile());
            WriteRoomUpdateXML(roomSavedInfo, Scripts.FusionScriptBase.GetRoomSavedScriptFile());
            // Without roomClosedInfo no closed-script file is written at all.
            if (roomClosedInfo != null)
            {
                WriteRoomUpdateXML(roomClosedInfo, Scripts.FusionScriptBase.GetRoomClosedScriptFile());
            }

            // RunContinuationsAsynchronously keeps the code after the final await from running
            // inline on the thread that raises the process's Exited event; TrySetResult ignores
            // any second call.
            var exited = new TaskCompletionSource<bool>(TaskCreationOptions.RunContinuationsAsynchronously);
            // LaunchFusion completes once the process has started, so this await covers only the
            // start. The exit is awaited next. If LaunchFusion throws, the exception propagates
            // and the exit is never awaited.
            await LaunchFusion(false, openRoomForEdit, fusionExecutable, (sender, e) => exited.TrySetResult(true), onStart);
            await exited.Task;
        }

        /// <summary>
        /// Starts Fusion and completes once it runs; fusionExited is raised when it exits.
        /// Throws FileNotFoundException when the executable is missing,
        /// FusionAlreadyRunningException when Fusion already runs and VersionMismatchException
        /// when the installed scripting library is of another version. Fusion runs minimised
        /// unless a room is opened for editing; with showProgress the progress the script sends
        /// is shown in a progress window until it finishes or Fusion exits.
        /// </summary>
        public static async Task LaunchFusion(bool showProgress, bool openRoomForEdit, string fusionExecutable, EventHandler fusionExited, Action<Process> onStart)
        {
            if (!File.Exists(fusionExecutable))
            {
                throw new FileNotFoundException($"Fusion was not found at \"{fusionExecutable}\"", fusionExecutable);
            }

            // Matches by the executable's name without its extension, e.g. "C:\Fusion\Fusion.exe"
            // is looked for as "Fusion". Any process of that name counts, whatever its folder.
            if (Process.GetProcessesByName(Path.GetFileNameWithoutExtension(fusionExecutable)).Any())
            {
                throw new FusionAlreadyRunningException("Fusion is already running");
            }

            var fusionFolder = Path.GetDirectoryName(Path.GetFullPath(fusionExecutable));
            var installedScripting = Path.Combine(fusionFolder, ScriptingAssemblyFile);
            // When the library is absent from Fusion's folder, no version check is made. Only the
            // major and minor parts are compared: 5.2.1 against 5.2.7 passes, 5.3.0 against 5.2.7
            // throws.
            if (File.Exists(installedScripting))
            {
                var currentVersion = FileVersionInfo.GetVersionInfo(installedScripting);
                var requiredVersion = FileVersionInfo.GetVersionInfo(typeof(Fusion.Scripting.Room).Assembly.Location);
                if (currentVersion.FileMajorPart != requiredVersion.FileMajorPart || currentVersion.FileMinorPart != requiredVersion.FileMinorPart)
                {
                    throw new VersionMismatchException($"Fusion's {ScriptingAssemblyFile} is {currentVersion.FileVersion}, {requiredVersion.FileVersion} is required",
                        currentVersion, requiredVersion);
                }
            }

            WindowProgress progressWindow = null;
            FusionPipe<ProgressInfoCom> progressPipe = null;
            if (showProgress)
            {
                progressWindow = new WindowProgress(null, "Fusion");
                var window = progressWindow;
                // The callback updates the window with each report's percent and title and calls
                // Finish when a report is marked finished; no log writer is given for this pipe.
                progressPipe = StartListeningProgress(progress =>
                {
                    window.UpdateProgress(progress.Percent);
                    window.UpdateStatus(progress.Title);
                    if (progress.IsFinished)
                    {
                        window.Finish();
                    }

                    return Task.CompletedTask;
                }, null);
                progressWindow.Show();
            }

            var process = new Process
            {
                StartInfo = new ProcessStartInfo(fusionExecutable)
                {
                    WorkingDirectory = fusionFolder,
                    UseShellExecute = false,
                    WindowStyle = openRoomForEdit ? ProcessWindowStyle.Normal : ProcessWindowStyle.Minimized
                },
                EnableRaisingEvents = true
            };
            // The handler is attached before Start, and EnableRaisingEvents above is what makes
            // Exited fire. progressPipe is set only with showProgress, so progressWindow is never
            // null inside that branch.
            process.Exited += (sender, e) =>
            {
                if (progressPipe != null)
                {
                    progressPipe.StopListening();
                    progressWindow.Finish();
                }

                fusionExited?.Invoke(sender, e);
            };

            try
            {
                // Start runs on the thread pool so the caller's thread is not held while the
                // process launches.
                await Task.Run(() => process.Start());
            }
            catch
            {
                // On a failed start the pipe and window are torn down before rethrowing;
                // fusionExited is not raised in that case.
                progressPipe?.StopListening();
                progressWindow?.Close();
                throw;
            }

            // Runs only after a successful start, handing over the live Process.
            onStart?.Invoke(process);
        }

        private static FusionPipe<T> StartListening<T>(string pipeName, Func<T, Task> callback, ILogWriter log)
            where T : SerializableXmlObject<T>
        {
            var pipe = new FusionPipe<T>(pipeName, log);
            pipe.StartListening(callback);
            return pipe;
        }

        /// <summary>
        /// Any exception, whether a missing file, an unreadable stream or XML that does not fit T,
        /// becomes FileReadFailed carrying only the original message.
        /// </summary>
        private static T ReadXml<T>(string filePath)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                using (var stream = File.OpenRead(filePath))
                {
                    return (T)serializer.Deserialize(stream);
                }
            }
            catch (Exception exception)
            {
                throw new FileReadFailed($"Failed to read \"{filePath}\": {exception.Message}");
            }
        }

        private static void WriteXml<T>(T value, string filePath)
        {
            try
            {
                var serializer = new XmlSerializer(typeof(T));
                // File.Create replaces an existing file, so each write starts from an empty file.
                using (var stream = File.Create(filePath))
                {
                    serializer.Serialize(stream, value);
                }
            }
            catch (Exception exception)
            {
                throw new FileWriteFailed($"Failed to write \"{filePath}\": {exception.Message}");
            }
        }
    }
}
