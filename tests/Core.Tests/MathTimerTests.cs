/*
 * Checks Frustrum culling queries against the fixed camera that Screen sets up on a ScreenManager,
 * and checks HPTimer frame timing. The first test builds a full-view frustum and refreshes it with
 * UpdateFrustrum, while the second passes a screen rectangle to the constructor and queries it
 * directly. The timer test measures a real sleep, so it depends on the wall clock.
 */
using System;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using MathLib;
using Microsoft.DirectX;
using ScreenLib;
using Xunit;

public class FrustrumTests
{
	// A 400x300 view looking down +Z from the origin, 90 degrees of vertical field, clip 1..100.
	static ScreenManager Screen()
	{
		Control view = new Control();
		view.ClientSize = new Size(400, 300);
		ScreenManager screen = new ScreenManager(view);
		screen.SetFov((float)Math.PI / 2, 1f, 100f);
		screen.device.Transform.View = Matrix.LookAtLH(new Vector3(0, 0, 0), new Vector3(0, 0, 1), new Vector3(0, 1, 0));
		return screen;
	}

	[Fact]
	public void DeviceFrustrumSortsBoxesPointsSpheresAndTriangles()
	{
		ScreenManager screen = Screen();
		Frustrum f = new Frustrum(screen.device, new Vector3(), 0, 0, 400, 300);
		f.UpdateFrustrum(screen.device);
		// With a 90-degree vertical field and a 400x300 view, the view at Z = 10 spans Y from -10
		// to 10 and X from about -13.3 to 13.3, so X = 20 is outside.
		Assert.True(f.PointInFrustrum(new Vector3(0, 0, 10)));
		Assert.False(f.PointInFrustrum(new Vector3(0, 0, -10)));
		Assert.False(f.PointInFrustrum(new Vector3(0, 0, 200)));
		Assert.False(f.PointInFrustrum(new Vector3(20, 0, 10)));
		// The side plane runs along X = 4/3 Z, so at Z = 10 a centre at X = 16 lies 1.6 units
		// beyond it, inside radius 5, while a centre at X = 25 lies 7 units beyond it.
		Assert.True(f.SphereInFrustrum(new Vector3(16, 0, 10), 5));
		Assert.False(f.SphereInFrustrum(new Vector3(25, 0, 10), 5));
		// Results are 2 for a box wholly inside, 1 for one crossing a plane and 0 for one wholly
		// outside.
		Assert.Equal(2, f.BoxInFrustrum(new Vector3(-1, -1, 9), new Vector3(1, 1, 11)));
		Assert.Equal(1, f.BoxInFrustrum(new Vector3(10, -1, 9), new Vector3(20, 1, 11)));
		Assert.Equal(0, f.BoxInFrustrum(new Vector3(30, -1, 9), new Vector3(40, 1, 11)));
		Assert.True(f.TriangleInFrustrum(new Vector3[] { new Vector3(0, 0, 10), new Vector3(50, 0, 10), new Vector3(0, 50, 10) }));
		// No corner inside, but the triangle spans the whole view.
		Assert.True(f.TriangleInFrustrum(new Vector3[] { new Vector3(-100, -100, 10), new Vector3(100, -100, 10), new Vector3(0, 100, 10) }));
		Assert.False(f.TriangleInFrustrum(new Vector3[] { new Vector3(30, 0, 10), new Vector3(40, 0, 10), new Vector3(30, 5, 10) }));
	}

	[Fact]
	public void ScreenRectangleFrustrumHoldsOnlyWhatTheRectangleCovers()
	{
		ScreenManager screen = Screen();
		// The middle half of the view: at Z = 10 it spans X from -6.7 to 6.7 and Y from -5 to 5.
		Frustrum f = new Frustrum(screen.device, new Vector3(), 100, 75, 300, 225);
		Assert.True(f.PointInFrustrum(new Vector3(0, 0, 10)));
		Assert.True(f.PointInFrustrum(new Vector3(-6, 4, 10)));
		Assert.False(f.PointInFrustrum(new Vector3(8, 0, 10)));
		Assert.False(f.PointInFrustrum(new Vector3(0, -6, 10)));
		Assert.False(f.PointInFrustrum(new Vector3(0, 0, -10)));
		// 10 units past the far plane: a sphere of radius 5 is out.
		Assert.False(f.SphereInFrustrum(new Vector3(0, 0, 110), 5));
	}
}

public class HPTimerTests
{
	[Fact]
	public void MeasuresASleepAndCapsTheSafeFrameTime()
	{
		HPTimer timer = new HPTimer();
		timer.Start();
		Thread.Sleep(150);
		timer.Stop();
		Assert.InRange(timer.LastFrameTime, 0.14, 1.0);
		Assert.Equal(timer.LastFrameTime, timer.TimeElapsed);
		// The cap is compared as a float widened to double, whose value differs slightly from 0.1.
		Assert.Equal((double)0.1f, timer.SafeFrameTime);
	}
}
