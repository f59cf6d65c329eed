using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Common.Extensions;
using Common.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Common.Models
{
    /// <summary>
    /// Talks to a 360 camera over the Open Spherical Camera HTTP API on the camera's own Wi-Fi:
    /// /osc/info, /osc/state and /osc/commands/execute (camera.setOptions, camera.getOptions,
    /// camera.startCapture, camera.stopCapture, camera.listFiles, camera.delete). A command the
    /// camera answers with "inProgress" is followed through /osc/commands/status.
    /// </summary>
    public class SharedOscClient : IDisposable
    {
        /// <summary>
        /// Where the camera answers; a setting, so runs and tests can point it elsewhere.
        /// </summary>
        public static string CameraAddress { get; set; } = "http://192.168.1.1";

        /// <summary>
        /// Power-off and sleep delays (seconds) the camera gets back after a recording.
        /// </summary>
        public static int OffDelaySeconds = 600;
        public static int SleepDelaySeconds = 180;

        const int Never = 65535;

        readonly HttpClient client;

        public Camera360 Camera { get; }

        /// <summary>
        /// The last error talking to the camera; null while all went well.
        /// </summary>
        public Exception CameraConnectionException { get; private set; }

        public SharedOscClient(Camera360 camera)
        {
            Camera = camera;
            client = new HttpClient { BaseAddress = new Uri(CameraAddress), Timeout = TimeSpan.FromSeconds(20) };
        }

        /// <summary>
        /// The camera model a serial number belongs to ("YN..." is a Z1).
        /// </summary>
        public static Camera360 GetCameraModel(string serialNumber)
        {
            return serialNumber != null && serialNumber.StartsWith("YN") ? Camera360.ThetaZ1 : Camera360.ThetaV;
        }

        /// <summary>
        /// Checks the camera answers and sets it up for photos or video; false (and
        /// CameraConnectionException) when it cannot be reached.
        /// </summary>
        public async Task<bool> Init(CaptureType captureType)
        {
            try
            {
                await GetJson("/osc/info");
                await SetOptions(new JObject { ["captureMode"] = captureType == CaptureType.Video ? "video" : "image" });
                CameraConnectionException = null;
                return true;
            }
            catch (Exception e)
            {
                CameraConnectionException = e;
                return false;
            }
        }

        /// <summary>
        /// The camera's description (/osc/info), or the text "error" when it cannot be read.
        /// </summary>
        public async Task<object> GetInfo()
        {
            try
            {
                return await GetJson("/osc/info");
            }
            catch (Exception e)
            {
                CameraConnectionException = e;
                return "error";
            }
        }

        /// <summary>
        /// The connected camera's name: "YR" (THETA X) or "YN" followed by its serial number.
        /// </summary>
        public async Task<string> GetConnectedCameraName()
        {
            var info = await GetJson("/osc/info");
            var prefix = info.Value<string>("model") == "RICOH THETA X" ? "YR" : "YN";
            return prefix + info.Value<string>("serialNumber");
        }

        /// <summary>
        /// The model of the camera the phone is connected to; null when none answers.
        /// </summary>
        public async Task<Camera360?> TryGetCamera()
        {
            try
            {
                var info = await GetJson("/osc/info");
                switch (info.Value<string>("model"))
                {
                    case "RICOH THETA X":
                        return Camera360.RicohThetaX;
                    case "RICOH THETA Z1":
                        return Camera360.RicohThetaZ1;
                    case "RICOH THETA V":
                        return Camera360.ThetaV;
                    default:
                        return Camera360.MissingModel;
                }
            }
            catch (Exception e)
            {
                CameraConnectionException = e;
                return null;
            }
        }

        public async Task<CaptureStateJson> GetState()
        {
            var response = await PostJson("/osc/state", new JObject());
            return (response["state"] as JObject)?.ToObject<CaptureStateJson>() ?? new CaptureStateJson();
        }

        public async Task<int> GetRemainingVideoSeconds()
        {
            var options = await GetOptions("remainingVideoSeconds");
            return options.Value<int?>("remainingVideoSeconds") ?? 0;
        }

        public async Task<List<VideoFileJson>> GetCameraVideos()
        {
            var result = await Execute("camera.listFiles", new JObject { ["fileType"] = "video", ["entryCount"] = 1000, ["maxThumbSize"] = 640, ["_detail"] = true });
            return (result["results"]?["entries"] as JArray)?.ToObject<List<VideoFileJson>>() ?? new List<VideoFileJson>();
        }

        /// <summary>
        /// Deletes the videos; the camera's answer has "state" "done" when it worked.
        /// </summary>
        public async Task<object> DeleteVideo(List<string> fileUrls)
        {
            return await Execute("camera.delete", new JObject { ["fileUrls"] = new JArray(fileUrls ?? new List<string>()) });
        }

        public async Task<bool> Is5GHzEnabled()
        {
            var options = await GetOptions("_wlanFrequency");
            return (options.Value<double?>("_wlanFrequency") ?? 2.4) >= 5;
        }

        public Task SetWlanFrequency5() => SetOptions(new JObject { ["_wlanFrequency"] = 5.0 });

        public Task SetWlanFrequency24() => SetOptions(new JObject { ["_wlanFrequency"] = 2.4 });

        /// <summary>
        /// Keeps the camera from sleeping or switching off (during a recording or transfer).
        /// </summary>
        public Task DisablePowerOffModes() => SetOptions(new JObject { ["offDelay"] = Never, ["sleepDelay"] = Never });

        public Task EnablePowerOffModes() => SetOptions(new JObject { ["offDelay"] = OffDelaySeconds, ["sleepDelay"] = SleepDelaySeconds });

        public async Task SetOptionsForRecording()
        {
            await SetOptions(new JObject { ["captureMode"] = "video" });
            await DisablePowerOffModes();
        }

        public async Task StartCapture()
        {
            await Execute("camera.startCapture", null);
        }

        public async Task StopCapture()
        {
            await Execute("camera.stopCapture", null);
        }

        /// <summary>
        /// Stops the recording and gathers what the camera says about the new video: its URL,
        /// size, frame rate and length (from the camera's file list), the options, state and
        /// device info. Null when the camera names no new video.
        /// </summary>
        public async Task<RecordingResult> StopCaptureWithResults()
        {
            var stopResult = await Execute("camera.stopCapture", null);
            var results = stopResult["results"] as JObject;
            var fileUrl = (results?["fileUrls"] as JArray)?.FirstOrDefault()?.Value<string>() ?? results?.Value<string>("fileUrl");
            if (string.IsNullOrEmpty(fileUrl))
                return null;

            var files = await Execute("camera.listFiles", new JObject { ["fileType"] = "video", ["entryCount"] = 1000, ["maxThumbSize"] = 0, ["_detail"] = true });
            var entry = (files["results"]?["entries"] as JArray)?.OfType<JObject>().FirstOrDefault(e => e.Value<string>("fileUrl") == fileUrl);
            var options = await GetOptions("captureMode", "fileFormat", "remainingVideoSeconds", "remainingSpace", "totalSpace");

            return new RecordingResult
            {
                Client = this,
                FileUrl = fileUrl,
                FileExtension = Path.GetExtension(new Uri(fileUrl, UriKind.RelativeOrAbsolute).IsAbsoluteUri ? new Uri(fileUrl).LocalPath : fileUrl),
                FileSizeInBytes = entry?.Value<long?>("size") ?? 0,
                VideoFps = entry?.Value<int?>("_frameRate") ?? 0,
                RecordingDurationInSeconds = entry?.Value<double?>("_recordTime") ?? 0,
                RemainingVideoSeconds = options.Value<int?>("remainingVideoSeconds") ?? 0,
                AllOptions = new JObject { ["options"] = options },
                State = await PostJson("/osc/state", new JObject()),
                DeviceInfo = await GetInfo(),
            };
        }

        /// <summary>
        /// Takes a photo and gives the URL of the new file on the camera.
        /// </summary>
        public async Task<string> TakePicture()
        {
            var result = await Execute("camera.takePicture", null);
            return result["results"]?.Value<string>("fileUrl");
        }

        /// <summary>
        /// Gives the control of the camera (and its display) back to the camera itself.
        /// </summary>
        public async void EnableCameraDisplay()
        {
            try
            {
                await SetOptions(new JObject { ["_cameraControlSource"] = "camera" });
            }
            catch (Exception e)
            {
                CameraConnectionException = e;
            }
        }

        /// <summary>
        /// Opens a file on the camera (fileUrl as the camera lists it) for reading.
        /// </summary>
        public Task<Stream> GetFileStream(string fileUrl)
        {
            return client.GetStreamAsync(fileUrl);
        }

        Task SetOptions(JObject options)
        {
            return Execute("camera.setOptions", new JObject { ["options"] = options });
        }

        async Task<JObject> GetOptions(params string[] names)
        {
            var result = await Execute("camera.getOptions", new JObject { ["optionNames"] = new JArray(names) });
            return result["results"]?["options"] as JObject ?? new JObject();
        }

        /// <summary>
        /// Runs a command and waits for its end; an "error" answer throws with the camera's
        /// message.
        /// </summary>
        async Task<JObject> Execute(string name, JObject parameters)
        {
            var body = new JObject { ["name"] = name };
            if (parameters != null)
                body["parameters"] = parameters;
            var result = await PostJson("/osc/commands/execute", body);
            while (result.Value<string>("state") == "inProgress")
            {
                await Task.Delay(500);
                result = await PostJson("/osc/commands/status", new JObject { ["id"] = result.Value<string>("id") });
            }
            if (result.Value<string>("state") == "error")
                throw new InvalidOperationException(result["error"]?.Value<string>("message") ?? name + " failed");
            return result;
        }

        async Task<JObject> GetJson(string path)
        {
            try
            {
                var text = await client.GetStringAsync(path);
                return JObject.Parse(text);
            }
            catch (Exception e)
            {
                CameraConnectionException = e;
                throw;
            }
        }

        async Task<JObject> PostJson(string path, JObject body)
        {
            try
            {
                using (var content = new StringContent(body.ToString(Formatting.None), Encoding.UTF8, "application/json"))
                using (var response = await client.PostAsync(path, content))
                {
                    var text = await response.Content.ReadAsStringAsync();
                    return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
                }
            }
            catch (Exception e)
            {
                CameraConnectionException = e;
                throw;
            }
        }

        public void Dispose()
        {
            client.Dispose();
        }
    }
}
