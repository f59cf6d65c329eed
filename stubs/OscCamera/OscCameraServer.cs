// Stands in for a 360° camera (a RICOH THETA on its own Wi-Fi) as the app's SharedOscClient reaches it over the Open
// Spherical Camera HTTP API: GET /osc/info, POST /osc/state, /osc/commands/execute (camera.setOptions, getOptions,
// takePicture, startCapture, stopCapture, listFiles, delete), /osc/commands/status, and GET /files/<folder>/<name>
// (?type=thumb: its thumbnail).
// An HttpListener on 127.0.0.1; the options it is given are kept, and each picture or video it takes is a small
// generated file (a JPEG gradient; a video whose tail holds the motion data block the app checks for).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using StbImageWriteSharp;

namespace OscCamera
{
	/// <summary>
	/// An HttpListener loop hands each request to Answer on the thread pool. File downloads are
	/// looked up under the lock and served outside it, while every other route reads and changes
	/// shared state under a lock on the files list. That state is the files, the options,
	/// shootingSince and the parked command results, and the public members take the same lock.
	/// takePicture stores its file at once and parks its done result under a numbered id, which one
	/// status call hands back and removes. startCapture and stopCapture bracket a recording whose
	/// rounded seconds become the video's record time. The storage figures come from the summed
	/// file sizes.
	/// </summary>
	public sealed class OscCameraServer : IDisposable
	{
		public const int DefaultPort = 54780;
		const string Folder = "/files/100RICOH/";
		/// <summary>Bytes a second of video takes, for the remaining video seconds.</summary>
		const long VideoBytesPerSecond = 7 * 1024 * 1024;

		readonly HttpListener listener = new HttpListener();
		readonly List<CameraFile> files = new List<CameraFile>();
		readonly Dictionary<string, JObject> finished = new Dictionary<string, JObject>();
		readonly JObject options;
		int nextFileNumber = 1;
		int nextCommandID = 1;
		DateTime? shootingSince;

		/// <summary>Where the camera answers, e.g. http://127.0.0.1:54780/.</summary>
		public string Address { get; }

		public string Model = "RICOH THETA X";
		public string SerialNumber = "12345678";
		public double BatteryLevel = 0.8;
		/// <summary>The size of each video the camera records.</summary>
		public int VideoLength = 256 * 1024;
		public long TotalSpace = 64L * 1024 * 1024 * 1024;
		/// <summary>While set, the storage cannot be read: every file download fails (404) though the files are listed.</summary>
		public bool FilesUnreadable;

		/// <summary>The body of every command executed, in order.</summary>
		public readonly List<string> Commands = new List<string>();

		/// <summary>Where each request and its answer are written (the console start sets it), or null.</summary>
		public TextWriter Log { get; set; }

		OscCameraServer(int port)
		{
			Address = "http://127.0.0.1:" + port + "/";
			options = new JObject
			{
				["captureMode"] = "image",
				["offDelay"] = 600,
				["sleepDelay"] = 180,
				["_wlanFrequency"] = 2.4,
				["_cameraControlSource"] = "camera",
				["fileFormat"] = new JObject { ["type"] = "jpeg", ["width"] = 64, ["height"] = 32 },
			};
			listener.Prefixes.Add(Address);
			listener.Start();
			Task.Run(Serve);
		}

		/// <summary>
		/// Starts answering on the port; 0 picks a free one.
		/// </summary>
		public static OscCameraServer Start(int port = DefaultPort)
		{
			return new OscCameraServer(port == 0 ? FreePort() : port);
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			var port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		/// <summary>The files in the camera's storage, oldest first.</summary>
		public IReadOnlyList<CameraFile> Files
		{
			get { lock (files) return files.ToList(); }
		}

		public bool IsShooting
		{
			get { lock (files) return shootingSince != null; }
		}

		/// <summary>An option as the camera holds it (set by camera.setOptions), or null.</summary>
		public JToken Option(string name)
		{
			lock (files) return options[name]?.DeepClone();
		}

		public void SetOption(string name, JToken value)
		{
			lock (files) options[name] = value;
		}

		/// <summary>Puts a file into the camera's storage, as if the camera had made it; gives its URL.</summary>
		public string AddFile(string name, byte[] data, int recordTime = 0, int frameRate = 0)
		{
			lock (files)
				return Url(Store(name, data, recordTime, frameRate));
		}

		/// <summary>Removes a file from the storage (by its URL); false when there is none.</summary>
		public bool RemoveFile(string fileUrl)
		{
			lock (files)
				return files.RemoveAll(f => Url(f) == fileUrl) > 0;
		}

		public string Url(CameraFile file) => Address.TrimEnd('/') + file.Path;

		CameraFile Store(string name, byte[] data, int recordTime, int frameRate)
		{
			var file = new CameraFile
			{
				Path = Folder + name,
				Name = name,
				IsVideo = name.EndsWith(".MP4", StringComparison.OrdinalIgnoreCase),
				Data = data,
				Created = DateTime.Now,
				RecordTime = recordTime,
				FrameRate = frameRate,
			};
			files.RemoveAll(f => f.Path == file.Path);
			files.Add(file);
			return file;
		}

		async Task Serve()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await listener.GetContextAsync();
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				_ = Task.Run(() => Answer(context));
			}
		}

		void Answer(HttpListenerContext context)
		{
			try
			{
				var path = context.Request.Url.AbsolutePath;
				string body;
				using (var reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					body = reader.ReadToEnd();
				if (context.Request.HttpMethod == "GET" && path.StartsWith("/files/"))
				{
					CameraFile file;
					lock (files)
						file = files.FirstOrDefault(f => f.Path == path);
					Log?.WriteLine("GET " + path + ": " + (file == null ? "404" : file.Data.Length + " bytes"));
					if (file == null || FilesUnreadable)
						Reply(context, 404, Error("invalidParameterValue", "no file " + path));
					else if (context.Request.QueryString["type"] == "thumb")
						Reply(context, 200, Photo(file.Data.Length), "image/jpeg");
					else
						Reply(context, 200, file.Data, file.IsVideo ? "video/mp4" : "image/jpeg");
					return;
				}

				JObject answer;
				lock (files)
				{
					if (context.Request.HttpMethod == "GET" && path == "/osc/info")
						answer = Info();
					else if (context.Request.HttpMethod != "POST")
						answer = null;
					else if (path == "/osc/state")
						answer = State();
					else if (path == "/osc/commands/execute")
					{
						Commands.Add(body);
						answer = Execute(JObject.Parse(body));
					}
					else if (path == "/osc/commands/status")
						answer = Status(JObject.Parse(body).Value<string>("id"));
					else
						answer = null;
				}
				Log?.WriteLine(context.Request.HttpMethod + " " + path + " " + body + ": " + (answer?.ToString(Formatting.None) ?? "404"));
				if (answer == null)
					Reply(context, 404, Error("unknownCommand", "nothing at " + path));
				else
					Reply(context, answer["error"] != null ? 400 : 200, answer);
			}
			catch (Exception e)
			{
				try
				{
					Reply(context, 400, Error("invalidParameterValue", e.Message));
				}
				catch (Exception)
				{
				}
			}
		}

		JObject Info()
		{
			return new JObject
			{
				["manufacturer"] = "RICOH",
				["model"] = Model,
				["serialNumber"] = SerialNumber,
				["firmwareVersion"] = "2.00.0",
				["supportUrl"] = "",
				["gps"] = false,
				["gyro"] = true,
				["uptime"] = Environment.TickCount / 1000,
				["api"] = new JArray("/osc/info", "/osc/state", "/osc/commands/execute", "/osc/commands/status"),
				["endpoints"] = new JObject { ["httpPort"] = new Uri(Address).Port, ["httpUpdatesPort"] = new Uri(Address).Port },
				["apiLevel"] = new JArray(2),
			};
		}

		JObject State()
		{
			return new JObject
			{
				["fingerprint"] = "FIG_" + files.Count + (shootingSince != null ? "_S" : ""),
				["state"] = new JObject
				{
					["batteryLevel"] = BatteryLevel,
					["_batteryState"] = "disconnect",
					["_captureStatus"] = shootingSince != null ? "shooting" : "idle",
					["_recordedTime"] = shootingSince != null ? (int)(DateTime.UtcNow - shootingSince.Value).TotalSeconds : 0,
					["_recordableTime"] = OptionValue("remainingVideoSeconds"),
					["_latestFileUrl"] = files.Count > 0 ? Url(files[files.Count - 1]) : "",
					["storageUri"] = "http://127.0.0.1/files/",
				},
			};
		}

		JObject Execute(JObject command)
		{
			var name = command.Value<string>("name");
			var parameters = command["parameters"] as JObject ?? new JObject();
			switch (name)
			{
				case "camera.setOptions":
					foreach (var option in (parameters["options"] as JObject ?? new JObject()).Properties())
						options[option.Name] = option.Value;
					return Done(name, null);
				case "camera.getOptions":
					var values = new JObject();
					foreach (var optionName in (parameters["optionNames"] as JArray ?? new JArray()).Values<string>())
					{
						var value = OptionValue(optionName);
						if (value != null)
							values[optionName] = value;
					}
					return Done(name, new JObject { ["options"] = values });
				case "camera.takePicture":
					if (shootingSince != null || options.Value<string>("captureMode") != "image")
						return Error("disabledCommand", "the camera is not in image mode");
					// Every picture is a 64×32 generated JPEG seeded with the file number,
					// whatever size fileFormat names; a real camera shoots at its set resolution.
					var photo = Store(NextName(".JPG"), Photo(nextFileNumber), 0, 0);
					// A picture takes a moment: it is followed through /osc/commands/status.
					var id = (nextCommandID++).ToString(CultureInfo.InvariantCulture);
					finished[id] = Done(name, new JObject { ["fileUrl"] = Url(photo) });
					return new JObject { ["name"] = name, ["state"] = "inProgress", ["id"] = id, ["progress"] = new JObject { ["completion"] = 0.5 } };
				case "camera.startCapture":
					if (shootingSince != null || options.Value<string>("captureMode") != "video")
						return Error("disabledCommand", "the camera is not in video mode or already recording");
					shootingSince = DateTime.UtcNow;
					return Done(name, null);
				case "camera.stopCapture":
					if (shootingSince == null)
						return Error("disabledCommand", "the camera is not recording");
					var seconds = Math.Max(1, (int)Math.Round((DateTime.UtcNow - shootingSince.Value).TotalSeconds));
					shootingSince = null;
					var video = Store(NextName(".MP4"), Video(VideoLength, nextFileNumber), seconds, FrameRate);
					return Done(name, new JObject { ["fileUrls"] = new JArray(Url(video)) });
				case "camera.listFiles":
					return Done(name, ListFiles(parameters));
				case "camera.delete":
					var urls = (parameters["fileUrls"] as JArray ?? new JArray()).Values<string>().ToList();
					if (urls.Any(url => !files.Any(f => Url(f) == url)))
						return Error("invalidParameterValue", "no such file");
					files.RemoveAll(f => urls.Contains(Url(f)));
					return Done(name, null);
				default:
					return Error("unknownCommand", "unknown command " + name);
			}
		}

		int FrameRate => (options["fileFormat"] as JObject)?.Value<int?>("_frameRate") ?? 30;

		JToken OptionValue(string name)
		{
			long used = files.Sum(f => (long)f.Data.Length);
			switch (name)
			{
				case "remainingSpace":
					return TotalSpace - used;
				case "totalSpace":
					return TotalSpace;
				case "remainingVideoSeconds":
					return (int)((TotalSpace - used) / VideoBytesPerSecond);
				case "remainingPictures":
					return (int)((TotalSpace - used) / (4 * 1024 * 1024));
				case "fileFormat":
					return options.Value<string>("captureMode") == "video"
						? new JObject { ["type"] = "mp4", ["width"] = 3840, ["height"] = 1920, ["_codec"] = "H.264/MPEG-4 AVC", ["_frameRate"] = FrameRate }
						: options["fileFormat"]?.DeepClone();
				default:
					return options[name]?.DeepClone();
			}
		}

		JObject ListFiles(JObject parameters)
		{
			var type = parameters.Value<string>("fileType") ?? "all";
			var start = parameters.Value<int?>("startPosition") ?? 0;
			var count = parameters.Value<int?>("entryCount") ?? 100;
			var thumbs = (parameters.Value<int?>("maxThumbSize") ?? 0) > 0;
			var listed = files.Where(f => type == "all" || (type == "video") == f.IsVideo).Reverse().ToList();
			return new JObject
			{
				["entries"] = new JArray(listed.Skip(start).Take(count).Select(f =>
				{
					var entry = new JObject
					{
						["name"] = f.Name,
						["fileUrl"] = Url(f),
						["size"] = f.Data.Length,
						["dateTimeZone"] = f.Created.ToString("yyyy:MM:dd HH:mm:ss", CultureInfo.InvariantCulture) + f.Created.ToString("zzz", CultureInfo.InvariantCulture),
						["width"] = f.IsVideo ? 3840 : 64,
						["height"] = f.IsVideo ? 1920 : 32,
						["isProcessed"] = true,
						["previewUrl"] = "",
					};
					if (f.IsVideo)
					{
						entry["_recordTime"] = f.RecordTime;
						entry["_frameRate"] = f.FrameRate;
					}
					if (thumbs)
						entry["thumbnail"] = Convert.ToBase64String(Photo(f.Data.Length));
					return entry;
				})),
				["totalEntries"] = listed.Count,
			};
		}

		JObject Status(string id)
		{
			if (id == null || !finished.Remove(id, out var result))
				return Error("invalidParameterValue", "unknown command id " + id);
			return result;
		}

		string NextName(string extension) => "R" + (10000 + nextFileNumber++).ToString("D7", CultureInfo.InvariantCulture) + extension;

		static JObject Done(string name, JObject results)
		{
			var done = new JObject { ["name"] = name, ["state"] = "done" };
			if (results != null)
				done["results"] = results;
			return done;
		}

		static JObject Error(string code, string message)
		{
			return new JObject { ["state"] = "error", ["error"] = new JObject { ["code"] = code, ["message"] = message } };
		}

		/// <summary>
		/// A small equirectangular JPEG (64×32), its colours drawn from the seed.
		/// </summary>
		public static byte[] Photo(int seed)
		{
			const int width = 64, height = 32;
			var pixels = new byte[width * height * 3];
			for (int y = 0; y < height; y++)
				for (int x = 0; x < width; x++)
				{
					int i = (y * width + x) * 3;
					pixels[i] = (byte)(x * 4 + seed * 37);
					pixels[i + 1] = (byte)(y * 8);
					pixels[i + 2] = (byte)(seed * 91);
				}
			using (var stream = new MemoryStream())
			{
				new ImageWriter().WriteJpg(pixels, width, height, ColorComponents.RedGreenBlue, stream, 90);
				return stream.ToArray();
			}
		}

		/// <summary>
		/// A video of the given length: filler, then the camera's motion data (from "RDTA" to "@mod", about 12 000
		/// characters of gyroscope and accelerometer samples) and a short trailer.
		/// </summary>
		public static byte[] Video(int length, int seed)
		{
			var motion = new StringBuilder("RDTA");
			for (int sample = 0; motion.Length < 12000; sample++)
				motion.Append(string.Format(CultureInfo.InvariantCulture, "{0},{1:0.000},{2:0.000},-9.810;", sample * 10, Math.Sin(sample / 10.0), Math.Cos(sample / 10.0)));
			motion.Append("@mod");
			var tail = Encoding.ASCII.GetBytes(motion.ToString() + "THETA-META-END");
			var bytes = new byte[Math.Max(length, tail.Length + 64)];
			// Apart from the leading ftyp bytes and the tail, the contents are random filler, so
			// the file is not a playable MP4 the way a real camera's recording is.
			new Random(seed).NextBytes(bytes);
			Encoding.ASCII.GetBytes("\0\0\0\x18ftypmp42").CopyTo(bytes, 0);
			// The filler holds no marker of its own.
			for (int i = 12; i < bytes.Length - tail.Length; i++)
				if (bytes[i] == (byte)'@' || bytes[i] == (byte)'R')
					bytes[i] = 0;
			tail.CopyTo(bytes, bytes.Length - tail.Length);
			return bytes;
		}

		static void Reply(HttpListenerContext context, int status, JObject answer)
		{
			Reply(context, status, Encoding.UTF8.GetBytes(answer.ToString(Formatting.None)), "application/json; charset=utf-8");
		}

		static void Reply(HttpListenerContext context, int status, byte[] bytes, string contentType)
		{
			context.Response.StatusCode = status;
			context.Response.ContentType = contentType;
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
