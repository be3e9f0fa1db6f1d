/*
 * Bridges calls from a hosted web page to the client runtime, with each public method handing its
 * arguments to one of the runtimeContext managers. Methods that take a promiseId reply by invoking
 * the page's resolvePromise script function on the stored WebBrowser, passing that id and a
 * result. showScreenSharing instead replies later through Callback and showScreenSharingCallback.
 * Most methods catch exceptions and log them under the module name, so those failures do not reach
 * the caller, and resolvePromise is then not called. File operations serialize with camel-case
 * names; the other methods use default Newtonsoft settings.
 */
namespace Intel.Alrovel.Windows.Core.Module.Html
{
    using Intel.Alrovel.Common.Command;
    using Intel.Alrovel.Common.Configuration;
    using Intel.Alrovel.Common.Display;
    using Intel.Alrovel.Common.Logging;
    using Intel.Alrovel.Windows.Core.Context.Client;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using System.Windows.Controls;

    /// <summary>
    /// ComVisible makes the class and its public members reachable through COM, which WPF's
    /// WebBrowser requires of an object it exposes to page script.
    /// </summary>
    [ComVisible(true)]
    public class JsLibrary
    {
        private readonly Guid moduleId;
        private readonly Guid userId;
        private readonly string moduleName;
        private readonly ClientCoreRuntimeContext runtimeContext;
        public Guid ViewId { get; set; }

        /// <summary>
        /// runtimeContext is mandatory and throws ArgumentNullException when null. browser is
        /// stored without a check, and every InvokeScript reply goes through it.
        /// </summary>
        public JsLibrary(Guid moduleId, string moduleName, Guid userId, ClientCoreRuntimeContext runtimeContext,
            WebBrowser browser)
        {
            this.moduleId = moduleId;
            this.userId = userId;
            this.moduleName = moduleName;
            this.runtimeContext = runtimeContext ?? throw new ArgumentNullException("runtimeContext");
            _browser = browser;
        }

        /// <summary>
        /// Camel-case property names, used only by the file-manager methods below. For example, a
        /// result property MaxSize would reach the page as maxSize.
        /// </summary>
        JsonSerializerSettings _settingsSerializer = new JsonSerializerSettings()
        {
            ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver()
        };

        WebBrowser _browser;

        #region [public methods]

        /// <summary>
        /// message is a dynamic script object, so every field read is late-bound: a missing or
        /// wrongly typed member throws at runtime. Each read is caught on its own, so each field
        /// falls back independently instead of the whole message being dropped.
        /// </summary>
        public void sendMessage(dynamic message)
        {
            // Fill out all the fields if known

            Message msg = new Message
            {
                SourceId = userId,

                SourceModuleId = moduleId,
            };

            // There is no fallback here: a missing DataType leaves the Message default.
            try
            {
                msg.DataType = message.DataType;
            }
            catch { }

            // The numeric priority is cast to MessagePriority; if it is absent or not convertible,
            // Notify is used.
            try
            {
                msg.Priority = (MessagePriority)message.Priority;
            }
            catch
            {
                msg.Priority = MessagePriority.Notify;
            }

            // If Base64Data is missing or not valid base64, Data stays unset and the message is
            // still sent.
            try
            {
                //in the html module bytes are sent to us base64 encoded
                msg.Data = Convert.FromBase64String(message.Base64Data);
            }
            catch { }

            // The target user is always the broadcast id; only the target module is chosen by the
            // page.
            msg.TargetId = MessageConstants.TargetBroadcastId;

            // Falls back to the sender's own module when TargetModuleId is absent or unparsable.
            // For example, "abc" makes Guid.Parse throw FormatException, and the message goes to
            // moduleId.
            try
            {
                msg.TargetModuleId = Guid.Parse(message.TargetModuleId);
            }
            catch
            {
                msg.TargetModuleId = moduleId;
            }

            // The result of TrySendMessage is not passed back to the page.
            runtimeContext.MessageSender.TrySendMessage(msg);
        }

        /// <summary>
        /// Opens the sharing dialog with Callback as the completion delegate; the page learns the
        /// outcome only when Callback runs.
        /// </summary>
        public void showScreenSharing(bool multiDisplaySupported)
        {
            runtimeContext.DisplayManager.TryShowSharingDialogForImage(new SharingSelectorEventDelegate(Callback),
                multiDisplaySupported, string.Empty, string.Empty, null, true, null);
        }

        /// <summary>
        /// Pushes the dialog outcome to the page function showScreenSharingCallback as JSON, with
        /// property names as declared. There is no exception handling, so a serialization or script
        /// error propagates to whoever invoked the delegate.
        /// </summary>
        public void Callback(SharingDialogArgs sharingDialogArgs)
        {
            var json = JsonConvert.SerializeObject(sharingDialogArgs);
            _browser.InvokeScript("showScreenSharingCallback", json);
        }

        /// <summary>
        /// Serializes the whole LafManager object as the theme. Unlike the later promise methods
        /// there is no try/catch, so a failure propagates out of the call.
        /// </summary>
        public void getTheme(string promiseId)
        {
            var json = JsonConvert.SerializeObject(runtimeContext.LafManager);
            _browser.InvokeScript("resolvePromise", promiseId, json);
        }

        public void logMessage(string message, LogLevel severity)
        {
            runtimeContext.LogManager.LogMessage(severity, "HTML module - " + moduleName + " ", message);
        }

        public void logMessageConsole(string message)
        {
            Console.WriteLine("HTML module - " + moduleName + "-" + message);
        }

        /// <summary>
        /// data must be a JSON object whose values convert to strings; for example {"a":"1"}
        /// becomes the single pair (a, 1). Nested objects or malformed JSON throw and are logged.
        /// The JSON literal null leaves settings null, so the foreach throws and that is logged as
        /// well.
        /// </summary>
        public void logTelemetryEvent(string data)
        {
            try
            {
                var settings = Newtonsoft.Json.JsonConvert
                    .DeserializeObject<Dictionary<string, string>>(data);

                var logSettings = new List<KeyValuePair<string, string>>();

                foreach (var pair in settings)
                {
                    logSettings.Add(pair);
                }

                runtimeContext.TelemetryManager.LogTelemetryEvent(moduleId, logSettings);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - logTelemetryEvent",
                    "HTML module - " + moduleName + " ",
                    ex);
            }
        }

        /// <summary>
        /// Sends the session context as JSON. On failure only a log entry is written, and
        /// resolvePromise is not called.
        /// </summary>
        public void getContext(string promiseId)
        {
            try
            {
                var json = JsonConvert.SerializeObject(runtimeContext.SessionContext);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - getContext ",
                    "HTML module - " + moduleName + " ",
                    ex);
            }
        }

        public void updateToolMenu(string text, string image)
        {
            try
            {
                runtimeContext.FeatureModuleManager.UpdateToolMenu(moduleId, userId, text, image);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - updateToolMenu", "HTML module - " + moduleName + " ",
                    ex);
            }
        }

        public void setNumberNotification(int number)
        {
            try
            {
                runtimeContext.FeatureModuleManager.SetNumberNotification(moduleId, number);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule", "HTML module - " + moduleName + " ",
                    ex);
            }
        }

        /// <summary>
        /// The only method that returns a value directly; an exception is logged and reported as
        /// false.
        /// </summary>
        public bool blinkMenuButton()
        {
            try
            {
                return runtimeContext.FeatureModuleManager.BlinkMenuButton(moduleId, userId);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule",
                    "HTML module - " + moduleName + " ",
                    ex);
                return false;
            }
        }

        public void getMaxMessageSize(string promiseId)
        {
            try
            {
                // Wraps the number so the page receives an object such as {"value": 500} rather
                // than a bare number.
                var json = JsonConvert.SerializeObject(new { value = runtimeContext.MessageRouter.CurrentMessageSize });

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - getMaxMessageSize ",
                    "HTML module - " + moduleName + " ",
                    ex);
            }          
        }

        /// <summary>
        /// nextHours is passed through to the calendar manager unchecked.
        /// </summary>
        public void getAppointmentList(string promiseId, int nextHours)
        {
            try
            {
                var obj = runtimeContext.CalendarManager.GetAppointmentList(nextHours);
                var json = JsonConvert.SerializeObject(obj);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - getAppointmentList", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void getCurrentAppointments(string promiseId)
        {
            try
            {
                var obj = runtimeContext.CalendarManager.GetCurrentAppointments();
                var json = JsonConvert.SerializeObject(obj);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - getCurrentAppointments", "HTML module - " + moduleName + " ", ex);
            }
        }

        /// <summary>
        /// The result is passed to resolvePromise as is, not serialized to JSON like the other
        /// replies.
        /// </summary>
        public void isCalendarAvailable(string promiseId)
        {
            try
            {
                var obj = runtimeContext.CalendarManager.IsCalendarAvailable();

                _browser.InvokeScript("resolvePromise", promiseId, obj);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - isCalendarAvailable", "HTML module - " + moduleName + " ", ex);
            }
        }

        /// <summary>
        /// The file methods below share one shape: call FileManager, serialize the result with
        /// camel-case names, then resolve the promise.
        /// </summary>
        public void createFile(string promiseId, string fileName)
        {
            try
            {
                var obj = runtimeContext.FileManager.CreateFile(fileName);
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - create file", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void writeToFile(string promiseId, string fileHandleId, string base64Chunk64)
        {
            try
            {
                Guid fileHandle;
                // The TryParse result is ignored, so an unparsable id leaves fileHandle at its
                // default value and WriteToFile still runs with it. The chunk is passed on still
                // base64-encoded.
                Guid.TryParse(fileHandleId, out fileHandle);
                var obj = runtimeContext.FileManager.WriteToFile(fileHandle, base64Chunk64);
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId, json);

            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - write file", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void closeFile(string promiseId, string fileHandleId)
        {
            try
            {
                Guid fileHandle;
                // The id is handled the same way as in writeToFile; openFolder and deleteFile
                // repeat this pattern.
                Guid.TryParse(fileHandleId, out fileHandle);
                var obj = runtimeContext.FileManager.CloseFile(fileHandle);
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - close file", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void openFolder(string promiseId, string fileHandleId)
        {
            try
            {
                Guid fileHandle;
                Guid.TryParse(fileHandleId, out fileHandle);
                var obj = runtimeContext.FileManager.OpenFolder(fileHandle);
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId , json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - open folder", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void deleteFile(string promiseId, string fileHandleId)
        {
            try
            {
                Guid fileHandle;
                Guid.TryParse(fileHandleId, out fileHandle);
                var obj = runtimeContext.FileManager.DeleteFile(fileHandle);
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - delete file", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void getFileTransferConfiguration(string promiseId)
        {
            try
            {
                var obj = runtimeContext.FileManager.GetFileTransferConfiguration();
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - get file transfer configuration", "HTML module - " + moduleName + " ", ex);
            }
        }

        public void getMaxFileSize(string promiseId)
        {
            try
            {
                var obj = runtimeContext.FileManager.GetMaxFileSize();
                var json = JsonConvert.SerializeObject(obj, _settingsSerializer);

                _browser.InvokeScript("resolvePromise", promiseId, json);
            }
            catch (Exception ex)
            {
                runtimeContext.LogManager.LogException("JsModule - get max file size", "HTML module - " + moduleName + " ", ex);
            }
        }

        #endregion

    }
}
