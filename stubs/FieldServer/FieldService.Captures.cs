// Stands in for the app's service: captures. Photo albums and 360° photos (capture location points whose photos went
// to the binary store first), site walks (a recorded video uploaded in parts, then committed with where it starts and
// ends), the project item's access levels that let the app offer them, and the lists and points the app reads back.
// The real service cuts a walk's video into 360° frames along its path; this one can't decode video, so each path
// point of a committed walk (its start and its end) holds one 360° image: a blank equirectangular JPEG made here and
// stored in the binary store like the other capture photos.
using System;
using System.Collections.Generic;
using System.Linq;
using Field.Service;
using Field.Utilities.ExtensionMethods;
using RalsaRo.Geometry3D;

namespace FieldServer
{
	public partial class FieldService
	{
		partial void SetCaptureFlags(ProjectItem item)
		{
			item.CapturePhotoAlbumAccessLevel = project.CapturePhotoAlbumAccess;
			item.Capture360AccessLevel = project.Capture360Access;
			item.SiteWalkAccessLevel = project.SiteWalkAccess;
		}

		APP_CaptureAccessLevelEnum CaptureAccess(CaptureTypeEnum type)
		{
			switch (type)
			{
				case CaptureTypeEnum.Photo:
					return project.CapturePhotoAlbumAccess;
				case CaptureTypeEnum.Image360:
					return project.Capture360Access;
				case CaptureTypeEnum.SiteWalk:
					return project.SiteWalkAccess;
				default:
					return APP_CaptureAccessLevelEnum.NoAccess;
			}
		}

		void CheckCaptureWrite(CaptureTypeEnum type)
		{
			if (CaptureAccess(type) != APP_CaptureAccessLevelEnum.WriteAccess)
				throw new CommandFailure(AccessViolation, "no write access to " + type + " captures in project " + project.ID);
		}

		IEnumerable<ServerCapturePoint> VisibleCapturePoints()
		{
			return project.CapturePoints.Concat(project.SiteWalks.SelectMany(w => w.Path))
				.Where(p => CaptureAccess(p.Type) != APP_CaptureAccessLevelEnum.NoAccess);
		}

		public ResponseListAPP_CaptureCompactItem GetCaptureCompactItems()
		{
			return new ResponseListAPP_CaptureCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = VisibleCapturePoints().OrderByDescending(p => p.Modified).Select(CompactCapture).ToList(),
			};
		}

		public ResponseAPP_CaptureLocationPoint GetCaptureLocationPoint(int captureLocationPointID)
		{
			var point = VisibleCapturePoints().FirstOrDefault(p => p.ID == captureLocationPointID)
				?? throw new CommandFailure(InvalidInput, "unknown capture location point " + captureLocationPointID);
			return new ResponseAPP_CaptureLocationPoint
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_CaptureLocationPoint
				{
					ID = point.ID,
					Guid = point.Guid,
					Name = point.Name,
					Location2 = ViewLocation(point.Location),
					Items = point.Items.ToList(),
					Modified = point.Modified,
				},
			};
		}

		/// <summary>
		/// A new point (or the one with the same ID or Guid, so a resent outbox action is not stored twice) with the
		/// photos posted: each uploaded to the binary store by this user (or sent inline), of one capture type the
		/// user may add. Photos the point already has (same Guid) are kept as they are.
		/// </summary>
		public ResponseAPP_CaptureCompactItem CommitCaptureLocationPoint2(APP_PostCaptureLocationPoint postCaptureLocationPoint)
		{
			var post = postCaptureLocationPoint ?? throw new CommandFailure(InvalidInput, "no capture location point");
			var point = post.ID != 0
				? project.CapturePoints.FirstOrDefault(p => p.ID == post.ID) ?? throw new CommandFailure(InvalidInput, "unknown capture location point " + post.ID)
				: project.CapturePoints.FirstOrDefault(p => post.Guid != null && p.Guid == post.Guid);
			var items = post.Items ?? new List<APP_PostCaptureItem>();
			if (point == null && items.Count == 0)
				throw new CommandFailure(InvalidInput, "a capture location point needs a photo");
			var type = point?.Type ?? items[0].Type;
			if (items.Any(i => i.Type != type))
				throw new CommandFailure(InvalidInput, "the photos of a capture location point are of one type");
			CheckCaptureWrite(type);
			if (point == null && post.Location == null)
				throw new CommandFailure(InvalidInput, "a capture location point needs a location");

			var added = new List<APP_CaptureItem>();
			foreach (var item in items.Where(i => i.Guid == null || point?.Items.Any(kept => kept.Guid == i.Guid) != true))
			{
				var slot = CaptureSlot(item);
				var url = serviceBaseUrl() + ServerHost.FilesPath + slot.Guid;
				added.Add(new APP_CaptureItem
				{
					ID = Data.NextCaptureID(),
					Guid = item.Guid ?? Guid.NewGuid().ToString(),
					Type = type,
					ImageURL = url,
					ThumbnailURL = url,
					CreationDate = item.CreationDate,
				});
			}

			if (point == null)
			{
				point = new ServerCapturePoint { ID = Data.NextCaptureID(), Guid = post.Guid ?? Guid.NewGuid().ToString(), Type = type, Location = post.Location };
				project.CapturePoints.Add(point);
			}
			else if (post.LocationChanged && post.Location != null)
				point.Location = post.Location;
			if (!string.IsNullOrWhiteSpace(post.Name))
				point.Name = post.Name;
			point.Items.AddRange(added);
			point.Modified = DateTime.UtcNow;
			return new ResponseAPP_CaptureCompactItem { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = CompactCapture(point) };
		}

		/// <summary>
		/// The binary store slot that holds a posted photo: the one this user uploaded it into, or a new one for the
		/// bytes sent inline.
		/// </summary>
		UploadSlot CaptureSlot(APP_PostCaptureItem item)
		{
			if (item.BinaryStoreGuid != null)
			{
				if (!Data.UploadSlots.TryGetValue(item.BinaryStoreGuid, out var uploaded) || uploaded.Owner != user || uploaded.Data == null)
					throw new CommandFailure(InvalidInput, "no uploaded file " + item.BinaryStoreGuid);
				return uploaded;
			}
			if (item.ImageBytes == null || item.ImageBytes.Length == 0)
				throw new CommandFailure(InvalidInput, "a photo without its file");
			return Data.StoreFile(user, item.Guid + ".jpg", item.ImageBytes);
		}

		#region Site walks

		public ResponseListAPP_SiteWalkCompactItem GetSiteWalkCaptureCompactItems()
		{
			var walks = project.SiteWalkAccess == APP_CaptureAccessLevelEnum.NoAccess ? new List<ServerSiteWalk>() : project.SiteWalks;
			return new ResponseListAPP_SiteWalkCompactItem
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = walks.OrderByDescending(w => w.Created).Select(w => new APP_SiteWalkCompactItem
				{
					ID = w.ID,
					CreationDate = w.Created,
					PathCapturePoints = w.Path.Select(CompactCapture).ToList(),
				}).ToList(),
			};
		}

		/// <summary>
		/// The walk's path from its start to its end, looking along it; a point with a frame is shown in the sphere viewer.
		/// </summary>
		public ResponseAPP_SiteWalk GetSiteWalkCapturePath2(int id)
		{
			var walk = project.SiteWalkAccess == APP_CaptureAccessLevelEnum.NoAccess ? null : project.SiteWalks.FirstOrDefault(w => w.ID == id);
			if (walk == null)
				throw new CommandFailure(InvalidInput, "unknown site walk " + id);
			var start = World(walk.Start);
			var along = World(walk.End) - start;
			var direction = along.Length() > 0 ? along * (1.0 / along.Length()) : new Double3(1, 0, 0);
			return new ResponseAPP_SiteWalk
			{
				Result = RemoteResponseExecutionResultEnum.Success,
				TimeStamp = DateTime.UtcNow,
				Value = new APP_SiteWalk
				{
					PathID = walk.ID,
					Name = walk.Path[0].Name,
					Path2 = walk.Path.Select(p => new APP_SiteWalkPoint
					{
						WorldPosition = World(p.Location),
						ViewDir = direction,
						RotationQuaternion = new Double4(0, 0, 0, 1),
						CaptureLocationPointID = p.ID,
						VisibleInSphereViewer = p.Items.Count > 0,
					}).ToList(),
				},
			};
		}

		static Double3 World(APP_PostLocation location) => new Double3(location.WorldX ?? 0, location.WorldY ?? 0, location.WorldZ ?? 0);

		/// <summary>
		/// One part of a walk's video, kept under the walk's Guid and the part's name (a part sent again replaces it).
		/// </summary>
		public RemoteResponse UploadCaptureSiteWalkFilePart(string siteWalkGuid, APP_CaptureSiteWalkFilePart filePart)
		{
			CheckCaptureWrite(CaptureTypeEnum.SiteWalk);
			if (string.IsNullOrEmpty(siteWalkGuid) || string.IsNullOrEmpty(filePart?.FileName) || filePart.FilePart == null)
				throw new CommandFailure(InvalidInput, "a site walk part needs its walk, name and bytes");
			if (filePart.FilePartLength != 0 && filePart.FilePartLength != filePart.FilePart.Length)
				throw new CommandFailure(InvalidInput, "the part " + filePart.FileName + " is not " + filePart.FilePartLength + " bytes long");
			if (!project.SiteWalkParts.TryGetValue(siteWalkGuid, out var parts))
				project.SiteWalkParts[siteWalkGuid] = parts = new Dictionary<string, byte[]>();
			parts[filePart.FileName] = filePart.FilePart;
			return new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
		}

		public ResponseBoolean DoesCaptureSiteWalkFilePartExist(string siteWalkGuid, string fileName, long fileLength)
		{
			var exists = siteWalkGuid != null && fileName != null && project.SiteWalkParts.TryGetValue(siteWalkGuid, out var parts)
				&& parts.TryGetValue(fileName, out var part) && part.LongLength == fileLength;
			return new ResponseBoolean { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow, Value = exists };
		}

		/// <summary>
		/// A walk whose every part was uploaded, from its start to its end location; committed again (same Guid) it is
		/// not stored twice.
		/// </summary>
		public RemoteResponse CommitCaptureSiteWalk2(APP_PostCaptureSiteWalk postCaptureSiteWalk)
		{
			CheckCaptureWrite(CaptureTypeEnum.SiteWalk);
			var post = postCaptureSiteWalk ?? throw new CommandFailure(InvalidInput, "no site walk");
			if (post.ProjectID != 0 && post.ProjectID != project.ID)
				throw new CommandFailure(AccessViolation, "the site walk belongs to project " + post.ProjectID);
			var reply = new RemoteResponse { Result = RemoteResponseExecutionResultEnum.Success, TimeStamp = DateTime.UtcNow };
			if (string.IsNullOrEmpty(post.Guid))
				throw new CommandFailure(InvalidInput, "a site walk needs a Guid");
			if (project.SiteWalks.Any(w => w.Guid == post.Guid))
				return reply;
			if (post.StartCommentLocation == null || post.EndCommentLocation == null)
				throw new CommandFailure(InvalidInput, "a site walk needs a start and an end location");
			var names = post.FileParts?.Select(p => p.FileName).ToList() ?? new List<string>();
			if (names.Count == 0)
				throw new CommandFailure(InvalidInput, "a site walk needs its video");
			project.SiteWalkParts.TryGetValue(post.Guid, out var parts);
			var missing = names.FirstOrDefault(n => parts == null || !parts.ContainsKey(n));
			if (missing != null)
				throw new CommandFailure(InvalidInput, "the part " + missing + " was not uploaded");

			var now = DateTime.UtcNow;
			var walk = new ServerSiteWalk
			{
				ID = Data.NextCaptureID(),
				Guid = post.Guid,
				Author = user,
				Start = post.StartCommentLocation,
				End = post.EndCommentLocation,
				MetadataJson = post.MetadataJson,
				FileNames = names,
				VideoLength = names.Sum(n => parts[n].LongLength),
				Created = now,
			};
			var name = "SiteWalk " + now.ToString("yyyy-MM-dd HH:mm");
			foreach (var location in new[] { walk.Start, walk.End })
			{
				var point = new ServerCapturePoint { ID = Data.NextCaptureID(), Guid = Guid.NewGuid().ToString(), Name = name, Type = CaptureTypeEnum.SiteWalk, Location = location, Modified = now, SiteWalkPathParentID = walk.ID };
				point.Items.Add(WalkFrame(point, now));
				walk.Path.Add(point);
			}
			project.SiteWalks.Add(walk);
			return reply;
		}

		/// <summary>The blank grey equirectangular JPEG (2:1) every path point's frame shows.</summary>
		static readonly byte[] BlankWalkFrame = TileServer.Encode(Enumerable.Repeat((byte)128, 64 * 32 * 3).ToArray(), 64, 32, false);

		/// <summary>
		/// A path point's 360° frame, in place of the one cut from the video: a blank equirectangular JPEG in the binary
		/// store, served under files/ like the other capture photos.
		/// </summary>
		APP_CaptureItem WalkFrame(ServerCapturePoint point, DateTime created)
		{
			var url = serviceBaseUrl() + ServerHost.FilesPath + Data.StoreFile(user, point.Guid + ".jpg", BlankWalkFrame).Guid;
			return new APP_CaptureItem
			{
				ID = Data.NextCaptureID(),
				Guid = Guid.NewGuid().ToString(),
				Type = CaptureTypeEnum.SiteWalk,
				ImageURL = url,
				ThumbnailURL = url,
				CreationDate = created.ToSimpleDateTime(),
			};
		}

		#endregion

		APP_CaptureCompactItem CompactCapture(ServerCapturePoint point)
		{
			var location = point.Location;
			return new APP_CaptureCompactItem
			{
				ID = point.ID,
				Name = point.Name,
				Type = point.Type,
				Modified = point.Modified,
				ThumbnailUrl = point.Items.FirstOrDefault()?.ThumbnailURL,
				CountString = point.Items.Count.ToString(),
				SiteWalkPathParentID = point.SiteWalkPathParentID,
				Location = new LocationCompactItem
				{
					LocationTypeID = location.LocationType,
					DrawingExternalID = location.DrawingExternalID,
					LevelExternalID = location.LevelExternalID,
					RoomExternalID = location.RoomExternalID,
					BuildingBaseID = location.BuildingBaseID,
					View2U = location.MapU,
					View2V = location.MapV,
					View3X = location.CamX ?? 0,
					View3Y = location.CamY ?? 0,
					View3Z = location.CamZ ?? 0,
					Target3X = location.TargetX ?? location.WorldX,
					Target3Y = location.TargetY ?? location.WorldY,
					Target3Z = location.TargetZ ?? location.WorldZ,
					Latitude = location.Latitude,
					Longitude = location.Longitude,
					Zones = new List<string>(),
				},
			};
		}

		static APP_ViewLocation ViewLocation(APP_PostLocation location)
		{
			return new APP_ViewLocation
			{
				LocationTypeID = location.LocationType,
				DrawingID = location.DrawingID == 0 ? (int?)null : location.DrawingID,
				DrawingExternalID = location.DrawingExternalID,
				LevelExternalID = location.LevelExternalID,
				RoomExternalID = location.RoomExternalID,
				Latitude = location.Latitude,
				Longitude = location.Longitude,
				MapU = location.MapU,
				MapV = location.MapV,
				ZoomLevel = location.ZoomLevel,
				View3X = location.CamX,
				View3Y = location.CamY,
				View3Z = location.CamZ,
				Target3X = location.TargetX ?? location.WorldX,
				Target3Y = location.TargetY ?? location.WorldY,
				Target3Z = location.TargetZ ?? location.WorldZ,
				Click3X = location.ClickX ?? location.WorldX,
				Click3Y = location.ClickY ?? location.WorldY,
				Click3Z = location.ClickZ ?? location.WorldZ,
				ViewBIMElements = new List<ViewBIMElement>(),
				PeeledUniqueIDs = location.PeeledUniqueIDs ?? new List<string>(),
				GridIntersection = location.GridIntersection,
				BuildingID = location.BuildingID,
				BuildingBaseID = location.BuildingBaseID,
				ModuleText = location.ModuleText,
				LocationText = location.LocationText,
			};
		}
	}
}
