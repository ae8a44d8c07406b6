/*
 * xUnit tests that load the generated mesh files on fresh ScreenManagers. They check group bounds
 * and index offsets, ray and frustum tests, and the caching done by the mesh, imposter and texture
 * managers. They also check render-target switching and the bone hierarchy and skinning of
 * S4DMesh. Draw calls made without asserts pass as long as they don't throw.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using ScreenLib;
using Xunit;
using Part = MeshFiles.Part;
using BoneRec = MeshFiles.BoneRec;

public class S3DMeshTests
{
	// Group 0: a 2x2 quad in y=0 around the origin, material 0. Group 1: a triangle at x 0..2, y 2..4.
	static readonly Part Quad = new Part { xyz = new float[] { -1, 0, -1, 1, 0, -1, 1, 0, 1, -1, 0, 1 }, tris = new int[] { 0, 1, 2, 0, 2, 3 }, material = 0 };
	static readonly Part Tri = new Part { xyz = new float[] { 0, 2, 0, 0, 4, 0, 2, 4, 0 }, tris = new int[] { 0, 1, 2 } };

	/// <summary>
	/// Allows 1e-4 either way for float results.
	/// </summary>
	static void Near(float expected, float actual)
	{
		Assert.InRange(actual, expected - 1e-4f, expected + 1e-4f);
	}

	[Fact]
	public void TwoGroupsAndAMaterialLoadWithBoundsAndOffsetIndices()
	{
		ScreenManager screen = MeshFiles.Screen();
		// This header id is the one the loader accepts; MeshManagerCachesByPathAndABadIdThrows
		// passes another and expects a throw.
		S3DMesh mesh = new S3DMesh(screen, MeshFiles.S3D(0x31443353, 1, Quad, Tri));

		Assert.Equal(2, mesh.meshGroup.Count);
		S3DMeshGroup tri = (S3DMeshGroup)mesh.meshGroup[1];
		// Tri spans x 0..2 and y 2..4, so its box centre is (1,3,0), and a corner vertex such as
		// (0,2,0) lies sqrt(1+1) = sqrt 2 from it.
		Assert.Equal(new Vector3(1, 3, 0), tri.center);
		Near((float)Math.Sqrt(2), tri.radius);
		Assert.Equal(-1, tri.materialIndex);
		// The mesh box joins both groups: the minimum comes from Quad; the maximum x and y come
		// from Tri and the maximum z from Quad.
		Assert.Equal(new Vector3(-1, 0, -1), mesh.Box.min);
		Assert.Equal(new Vector3(2, 4, 1), mesh.Box.max);
		Assert.Equal(new Vector3(0.5f, 1.5f, 0), mesh.Center);
		// The centre (0.5,1.5,0) lies sqrt(0.25+2.25) = sqrt 2.5 from either group's centre;
		// adding a group radius of sqrt 2 encloses both spheres.
		Near((float)(Math.Sqrt(2.5) + Math.Sqrt(2)), mesh.BoundingRadius);
		// The missing texture file leaves the texture null, but the material colour still loads.
		Assert.Null(mesh.materialList[0].texture);
		Assert.Equal(Color.Red.ToArgb(), mesh.materialList[0].material.Diffuse.ToArgb());

		ArrayList v = mesh.GetRawVertices();
		// Quad's 4 vertices come first, then Tri's 3, so Tri's last vertex is at index 6.
		Assert.Equal(7, v.Count);
		Assert.Equal(new Vector3(2, 4, 0), v[6]);
		// Tri's indices 0,1,2 are shifted by Quad's 4 vertices to 4,5,6.
		Assert.Equal(new short[] { 0, 1, 2, 0, 2, 3, 4, 5, 6 }, (short[])mesh.GetRawIndices().ToArray(typeof(short)));
		// A 16-bit index buffer keeps 16-bit indices.
		ScreenIndexBuffer ib = new ScreenIndexBuffer(screen, 3, false);
		ib.Fill(new short[] { 4, 5, 6 });
		Assert.Equal(new short[] { 4, 5, 6 }, ib.IB.Lock(0, LockFlags.None));

		// Both draws are checked only for running without an exception.
		mesh.Draw(true);
		tri.DrawBoundingSphere(screen);
	}

	[Fact]
	public void PhotonCollisionMovesTheRayIntoModelSpace()
	{
		S3DMesh mesh = new S3DMesh(MeshFiles.Screen(), MeshFiles.S3D(0x31443353, 1, Quad, Tri));
		// The mesh moves to x 9..12. A ray from x 10.5 lands on Quad at model x 0.5. A ray from x
		// 0.5 lands at model x -9.5, outside both groups.
		Matrix m = Matrix.Translation(10, 0, 0);
		Assert.True(mesh.PhotonCollision(m, new Vector3(10.5f, 5, -0.5f), new Vector3(0, -10, 0)));
		Assert.False(mesh.PhotonCollision(m, new Vector3(0.5f, 5, -0.5f), new Vector3(0, -10, 0)));
	}

	[Fact]
	public void VisibleTestsSpheresAndAccurateCheckTestsTriangles()
	{
		ScreenManager screen = MeshFiles.Screen();
		// Camera at z -10 looking at the origin with a 60 degree field of view. UpdateFrustrum
		// rebuilds the planes from these settings.
		screen.LoadViewMatrix(Matrix.LookAtLH(new Vector3(0, 0, -10), new Vector3(0, 0, 0), new Vector3(0, 1, 0)));
		screen.SetFov((float)Math.PI / 3);
		screen.UpdateFrustrum(new Vector3(0, 0, -10));
		S3DMesh mesh = new S3DMesh(screen, MeshFiles.S3D(0x31443353, 1, Quad, Tri));
		Assert.True(mesh.Visible(Matrix.Identity, screen.frustrum));
		Assert.True(mesh.AccurateVisibleCheck(Matrix.Identity, screen.frustrum));
		// Moved to z -50, the mesh lies behind the camera.
		Assert.False(mesh.Visible(Matrix.Translation(0, 0, -50), screen.frustrum));

		// A lone vertex in view stretches the sphere over the view, but the only triangle is off to the side.
		Part wide = new Part { xyz = new float[] { 0, 0, 0, 100, 0, 0, 101, 0, 0, 100, 1, 0 }, tris = new int[] { 1, 2, 3 } };
		// No materials. Vertex 0 sits at the origin and is used by no triangle; the only triangle
		// sits around x 100.
		S3DMesh side = new S3DMesh(screen, MeshFiles.S3D(0x31443353, 0, wide));
		Assert.True(side.Visible(Matrix.Identity, screen.frustrum));
		// The triangle check looks only at real triangles, and x 100 is far outside a 60 degree
		// view from 10 units away.
		Assert.False(side.AccurateVisibleCheck(Matrix.Identity, screen.frustrum));
	}

	[Fact]
	public void MeshManagerCachesByPathAndABadIdThrows()
	{
		ScreenManager screen = MeshFiles.Screen();
		string file = MeshFiles.S3D(0x31443353, 0, Tri);
		// The manager caches by file path. Loading the same path again gives the same object,
		// while a new file with identical content gives a new one.
		S3DMesh first = screen.MM.FromS3DMeshFile(file);
		Assert.Same(first, screen.MM.FromS3DMeshFile(file));
		Assert.NotSame(first, screen.MM.FromS3DMeshFile(MeshFiles.S3D(0x31443353, 0, Tri)));
		// Any header id other than the accepted one makes the constructor throw FileLoadException.
		Assert.Throws<FileLoadException>(() => new S3DMesh(screen, MeshFiles.S3D(0x31443453, 0, Tri)));
	}

	[Fact]
	public void ImposterIsBakedOncePerMesh()
	{
		ScreenManager screen = MeshFiles.Screen();
		S3DMesh a = new S3DMesh(screen, MeshFiles.S3D(0x31443353, 1, Quad, Tri));
		S3DMesh b = new S3DMesh(screen, MeshFiles.S3D(0x31443353, 0, Tri));
		// GetImposter bakes a mesh once and keeps it keyed by mesh, so two meshes leave two
		// entries.
		Imposter ia = screen.IM.GetImposter(a);
		Assert.Same(ia, screen.IM.GetImposter(a));
		Assert.NotSame(ia, screen.IM.GetImposter(b));
		Assert.Equal(2, screen.IM.hash.Count);
		// Mesh a reaches from y 0 to y 4.
		Assert.Equal(4f, ia.Height);

		// Far vegetation queues cards on its imposter, and DrawAll flushes every imposter's batch.
		Camera3D camera = new Camera3D();
		ia.WriteVertices(camera, new Vector3(0, 0, 10), 0.5f);
		screen.IM.DrawAll(screen);

		// 45 degree steps give 8 views in a 3 x 3 grid; turned by -45 degrees the object shows its
		// last view, column 1 and row 2.
		Imposter eight = new Imposter(screen, a, 45, 32);
		eight.WriteVertices(camera, new Vector3(0, 0, 10), -(float)Math.PI / 4);
		eight.DrawCached();
		// The private VB field is read through reflection to see the card that was queued.
		ScreenVertexBuffer vb = (ScreenVertexBuffer)typeof(Imposter).GetField("VB", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(eight);
		ImposterVertex[] card = (ImposterVertex[])vb.VB.Lock(0, LockFlags.None);
		// With a 3-wide grid, column 1 starts at tu 1/3 and row 2 at tv 2/3. The card's sixth
		// vertex reaches the bottom of that row at tv 1.
		Near(1 / 3f, card[0].tu);
		Near(2 / 3f, card[0].tv);
		Near(1, card[5].tv);
	}

	[Fact]
	public void ATextureDrawnIntoUsesItsOwnDepthUntilTheScreenIsRestored()
	{
		ScreenManager screen = MeshFiles.Screen();
		ScreenTexture target = new ScreenTexture(screen, 8, 8, Format.A8R8G8B8, true);
		ScreenTexture depth = new ScreenTexture(screen, 8, 8, Format.A8R8G8B8, true);
		// Taken before the switch, so the restore can be compared against it.
		Surface screenDepth = screen.device.DepthStencilSurface;
		screen.SaveRenderTarget();
		// The second texture acts as the depth buffer: its level-0 surface becomes the device's
		// depth surface until RestoreRenderTarget.
		screen.LoadRenderTarget(target, depth);
		Assert.Same(depth.DXT.GetSurfaceLevel(0), screen.device.DepthStencilSurface);
		screen.RestoreRenderTarget();
		Assert.Same(screenDepth, screen.device.DepthStencilSurface);
	}
}

public class S4DMeshTests
{
	[Fact]
	public void BonesLoadIntoAHierarchyAndChildrenFollowTheirParentsKeyFrames()
	{
		ScreenManager screen = MeshFiles.Screen();
		// All three vertices belong to bone 1, which is "body", because the child is passed first.
		Part tri = new Part { xyz = new float[] { 0, 0, 0, 0, 1, 0, 1, 1, 0 }, tris = new int[] { 0, 1, 2 }, bones = new int[] { 1, 1, 1 } };
		BoneRec child = new BoneRec { name = "arm", parent = "body", y = 2, keys = new float[][] { new float[] { 0, 0, 1, 0 } } };
		BoneRec root = new BoneRec { name = "body", parent = "", x = 1, yaw = (float)Math.PI / 2,
			keys = new float[][] { new float[] { 9, 9, 9, 0 }, new float[] { 0, 0, 3, 0 } } };
		// Parent links are resolved by name, so the child can come before its parent in the file.
		S4DMesh mesh = new S4DMesh(screen, MeshFiles.S4D(tri, child, root));

		Bone arm = (Bone)mesh.BoneList[0];
		Assert.Equal("body", mesh.RootBone.Name);
		Assert.Same(mesh.RootBone, arm.Parent);
		Assert.Equal(new object[] { arm }, mesh.RootBone.BoneList.ToArray());
		// Each base vertex keeps the bone index from its file record.
		Assert.Equal(1, mesh.meshGroup[0].baseVertices[2].boneIndex);
		// The dynamic buffer is sized to match, so skinned copies of every vertex fit.
		Assert.Equal(mesh.meshGroup[0].VB.Size, mesh.meshGroup[0].DynamicVB.Size);

		// Frame 5 is clamped to each bone's last key: the child's key (0,0,1), its place (0,2,0),
		// the root's key (0,0,3), the root's yaw of 90 degrees and place (1,0,0) take the origin to (5,2,0).
		mesh.RootBone.UpdateMatrixCache(Matrix.Identity, 5);
		Vector3 p = Vector3.TransformCoordinate(new Vector3(0, 0, 0), arm.cachedMatrix);
		Assert.InRange((p - new Vector3(5, 2, 0)).Length(), 0, 1e-4f);

		// A root with no key frames leaves its child to follow its own: the arm's key 1 (0,0,3).
		BoneRec bare = new BoneRec { name = "body", parent = "", keys = new float[0][] };
		// An all-zero key serves as frame 0.
		child.keys = new float[][] { new float[4], new float[] { 0, 0, 3, 0 } };
		S4DMesh still = new S4DMesh(screen, MeshFiles.S4D(tri, child, bare));
		still.RootBone.UpdateMatrixCache(Matrix.Identity, 1);
		p = Vector3.TransformCoordinate(new Vector3(0, 0, 0), ((Bone)still.BoneList[0]).cachedMatrix);
		Assert.InRange((p - new Vector3(0, 2, 3)).Length(), 0, 1e-4f);

		// Vertices stand in their bone's space. At frame 1 the still root's vertex stays and the
		// arm's follows the arm's key frame: its key (0,0,1) and place (0,2,0) take it to (0,2,1).
		tri.bones = new int[] { 1, 1, 0 };
		tri.xyz = new float[] { 0, 0, 0, 1, 0, 0, 0, 0, 0 };
		BoneRec steady = new BoneRec { name = "body", parent = "", keys = new float[][] { new float[4], new float[4] } };
		child.keys = new float[][] { new float[4], new float[] { 0, 0, 1, 0 } };
		S4DMesh moving = new S4DMesh(screen, MeshFiles.S4D(tri, child, steady));
		// The frame is set before drawing. UpdateAnimation then writes skinned positions into
		// DynamicVB, which is read back below.
		moving.animFrame = 1;
		moving.Draw(screen);
		moving.meshGroup[0].UpdateAnimation(moving);
		moving.meshGroup[0].DrawSkinned(screen);
		S4DMeshVertex[] drawn = (S4DMeshVertex[])moving.meshGroup[0].DynamicVB.VB.Lock(0, LockFlags.None);
		// The root adds nothing, so vertex 1 stays at its file position.
		Assert.Equal(new Vector3(1, 0, 0), drawn[1].v);
		Assert.Equal(new Vector3(0, 2, 1), drawn[2].v);
	}
}

public class TextureManagerTests
{
	[Fact]
	public void LoadedImagesAreCachedAndMissingOnesGiveNull()
	{
		ScreenManager screen = MeshFiles.Screen();
		string file = Path.GetTempFileName() + ".bmp";
		new Bitmap(8, 4).Save(file, System.Drawing.Imaging.ImageFormat.Bmp);
		// The texture manager loads the image and caches it by path; a path that doesn't exist
		// gives null instead of throwing.
		ScreenTexture t = screen.TM.ReserveSpace(file);
		Assert.Equal(8, t.Width);
		Assert.Same(t, screen.TM.ReserveSpace(file));
		Assert.Null(screen.TM.ReserveSpace(file + ".missing"));
		// The managed copy keeps the loaded width.
		Assert.Equal(8, t.MakeManagedTexture().Width);
	}
}
