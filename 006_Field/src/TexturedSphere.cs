/*
 * Models one panorama point of a site walk for 3D display: a sphere at the walk point, optionally
 * raised to the camera height, whose texture arrives later and which renders only once one is set.
 * SiteWalkPointData pairs a capture location point with raw image bytes.
 */
using System;
using Common.DependencyServices;
using RalsaRo.Geometry3D;
using Field.ViewModels;
using Field.Utilities;
using Field.Controls;

public class SiteWalkPointData
{
	public Field.Service.APP_CaptureLocationPoint CaptureLocationPoint { get; set; }
	public byte[] ImageData { get; set; }
}

public class TexturedSphere : IDisposable
{
	public SiteWalkPathPoint SiteWalkPoint { get; set; }
	public Double3 Position { get; set; }
	public Double4 Orientation { get; set; }

	Texture _Texture;
	public Texture Texture
	{
		get => _Texture;
		// Any assignment, null included, marks the sphere ready and stamps ReadySet with local
		// time.
		set
		{
			_Texture = value;

			Ready = true;
			ReadySet = DateTime.Now;
		}
	}
	public bool Ready { get; set; }
	public DateTime? ReadySet { get; set; }
	public double Scale { get; set; } = 1;

	public TexturedSphere(SiteWalkPathPoint point, bool elevateToCameraHeight = true)
	{
		SiteWalkPoint = point;
		Position = point.Point;

		// Only the height changes. Example: point (2, 0, 5) becomes (2, CameraElevation, 5).
		if (elevateToCameraHeight)
		{
			Position = new Double3(Position.X, SiteWalkSphericalView.CameraElevation, Position.Z);
		}
	}

	/// <summary>
	/// Moves from this sphere's position to the other's over the given duration.
	/// </summary>
	public MovementAnimation AnimateToSphere(TexturedSphere otherSphere, int duration)
		=> MovementAnimation.StartMovementAnimation(duration, Position, otherSphere.Position);

	~TexturedSphere()
	{
		Dispose(true);
	}

	void Dispose(bool disposing)
	{
		if (disposing)
		{
			Texture?.Dispose();
		}
	}

	public void Dispose()
	{
		Dispose(true);
	}

	/// <summary>
	/// Until a texture is set, this draws nothing.
	/// </summary>
	public void RenderSphereIfReady(IOpenGlRenderer renderer, Double4x4 viewProjection, double alpha)
	{
		if (Ready)
		{
			renderer.RenderEquirectangularTexture(viewProjection, Texture, Orientation, Scale, alpha);
		}
	}
}
