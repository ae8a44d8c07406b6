/*
 * Drives the HattEd editor end to end. Each test gets a fresh window and its own temp folder,
 * starts a project through the New Project dialog, and then acts through toolbar and menu clicks,
 * dialogs answered from timers, and window messages posted to the 3D view. Frame runs one pass of
 * input, simulation and rendering, so posted input takes effect before the assertions read the
 * world, camera or scene. Reflection reaches the private controls, handlers and toolkit internals
 * that a user would only reach through the screen. Dispose hides the window, restores the working
 * directory and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DebugLib;
using hatted;
using Microsoft.DirectX;
using Microsoft.DirectX.DirectInput;
using World;
using Xunit;

// The editor as its user drives it: the window, its buttons and menus, the dialogs answered
// through their fields, and input posted to the 3D view as the window system would deliver it.
public class EditorTests : IDisposable
{
	/// <summary>
	/// Standard window message codes, given to Post as the message number.
	/// </summary>
	const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201,
		WM_LBUTTONUP = 0x202, WM_RBUTTONDOWN = 0x204;

	/// <summary>
	/// xUnit builds a new instance for every test, so each test gets its own folder under a fresh
	/// GUID and its own window.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "hatted" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Kept so Dispose can restore the working directory that the constructor changes.
	/// </summary>
	readonly string oldDir = Directory.GetCurrentDirectory();
	readonly HattEdWindow w;

	public EditorTests()
	{
		// Projects are saved beside the editor's folder: ..\<mod>\<project>.
		Directory.CreateDirectory(Path.Combine(dir, "editor"));
		// Relative project paths then resolve against dir, so a project lands in
		// dir/<mod>/<project>.
		Directory.SetCurrentDirectory(Path.Combine(dir, "editor"));
		// Mono's file dialogs start in the desktop folder and stop at a message box where it is missing.
		Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.Desktop));
		// Showing the window and pumping lets its handles and first layout messages be processed
		// before any test posts input.
		w = new HattEdWindow();
		w.WindowState = FormWindowState.Normal;
		w.Show();
		Pump();
	}

	public void Dispose()
	{
		// Not closed: closing the editor ends the whole application (Application.Exit).
		w.Hide();
		// The process leaves dir before the whole tree is deleted.
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	/// <summary>
	/// Reads a public or private instance field by name and casts it to T. A wrong name makes
	/// GetField return null, so the read throws.
	/// </summary>
	static T Get<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	/// <summary>
	/// Only non-public instance methods are found, because the flags omit Public. This is how
	/// private click handlers and OnClick are invoked.
	/// </summary>
	static void Call(object o, string name, params object[] args)
	{
		o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
	}

	static void Pump()
	{
		// Five rounds of DoEvents with short sleeps let posted messages and pending paints run
		// before the caller continues.
		for (int i = 0; i < 5; i++)
		{
			Application.DoEvents();
			Thread.Sleep(5);
		}
	}

	// Mono's own PostMessage: the message goes through the queue, the message filters and the
	// control's WndProc like one made from an X event.
	static void Post(Control c, int msg, int wParam, int x, int y)
	{
		// XplatUI is a non-public toolkit type, found by its name in the WinForms assembly.
		Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		MethodInfo post = xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
			.First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4 && m.GetParameters()[0].ParameterType == typeof(IntPtr));
		// The message parameter's enum type is read from the chosen overload, so the int code can
		// be converted to it.
		Type msgType = post.GetParameters()[1].ParameterType;
		// lParam packs y into the high 16 bits and x into the low 16, so x = 100, y = 100 gives
		// 6553700. wParam carries the held buttons: 1 for left and 2 for right.
		post.Invoke(null, new object[] { c.Handle, Enum.ToObject(msgType, msg), (IntPtr)wParam, (IntPtr)((y << 16) | (x & 0xFFFF)) });
		Pump();
	}

	// Moves the real pointer, as the user's mouse does.
	static void MoveCursor(Control c, int x, int y)
	{
		// The view-relative point is turned into screen coordinates, because Cursor.Position is in
		// screen space.
		Cursor.Position = c.PointToScreen(new System.Drawing.Point(x, y));
		Pump();
	}

	// Answers the next modal dialog of type T: fill sets its fields, then its OK (or Cancel) button is pressed.
	static void Answer<T>(Action<T> fill, bool ok = true) where T : Form
	{
		// The timer must be started before the click that opens the dialog. ShowDialog runs its
		// own message loop, and the tick fires inside that loop. If no such dialog ever opens, the
		// timer keeps ticking.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 50;
		// The timer stops before filling, so it answers only one dialog. The cast assumes the form
		// sets AcceptButton and CancelButton.
		timer.Tick += delegate
		{
			foreach (Form f in Application.OpenForms)
				if (f is T && f.Visible)
				{
					timer.Stop();
					fill((T)f);
					((Button)(ok ? f.AcceptButton : f.CancelButton)).PerformClick();
					return;
				}
		};
		timer.Start();
	}

	// Answers the next file dialog with the file, as typing its name and pressing Open does.
	static void AnswerFile(string file)
	{
		// Works like Answer, but finds the file dialog's window by its class name "DialogForm".
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 50;
		timer.Tick += delegate
		{
			foreach (Form f in Application.OpenForms)
				if (f.GetType().Name == "DialogForm" && f.Visible)
				{
					timer.Stop();
					// The name is typed into the FileDialog's private file-name box, reached
					// through the window's "owner" field, and then the window's accept button is
					// pressed.
					FieldInfo name = typeof(FileDialog).GetField("fileNameComboBox", BindingFlags.Instance | BindingFlags.NonPublic);
					((ComboBox)name.GetValue(Get<FileDialog>(f, "owner"))).Text = file;
					((Button)f.AcceptButton).PerformClick();
					return;
				}
		};
		timer.Start();
	}

	// An object type's .ini naming a tetrahedron 2 units across (.s3d: header, one part:
	// vertices with uv, normals, triangles; no materials). Types are named relative to the
	// editor's own folder, so the name climbs from there to the root.
	string Type(string name, string type)
	{
		string types = Path.Combine(dir, "types"), mesh = Path.Combine(types, "box.s3d"), up = "";
		Directory.CreateDirectory(types);
		// Each vertex is written as x, y, z followed by two zero texture coordinates.
		using (BinaryWriter b = new BinaryWriter(File.Create(mesh)))
		{
			foreach (int i in new int[] { 0x31443353, 1, 0, 4, 4, 4, -1 })
				b.Write(i);
			foreach (float[] v in new float[][] { new float[] { -1, 0, -1 }, new float[] { 1, 0, -1 }, new float[] { 0, 0, 1 }, new float[] { 0, 2, 0 } })
				foreach (float f in new float[] { v[0], v[1], v[2], 0, 0 })
					b.Write(f);
			// Twelve floats give four normals of (0, 1, 0), because only every second of each
			// three is 1.
			for (int i = 0; i < 12; i++)
				b.Write(i % 3 == 1 ? 1f : 0f);
			// Four triangles of three indices each cover the tetrahedron's four faces.
			foreach (int i in new int[] { 0, 1, 2, 0, 1, 3, 1, 2, 3, 2, 0, 3 })
				b.Write(i);
		}
		File.WriteAllText(Path.Combine(types, name + ".ini"), "[properties]\ntype=" + type + "\n[graphics]\nobject=" + mesh + "\n");
		// One "..\\" is added per ancestor of the start-up folder. For /a/b/c the loop runs for
		// /a/b/c, /a/b and /a, giving three before the parent of / is null.
		for (string d = Application.StartupPath; Path.GetDirectoryName(d) != null; d = Path.GetDirectoryName(d))
			up += "..\\";
		// Trimming the leading '/' of the absolute path makes it hang off the climbed prefix, so
		// the name stays relative to the editor's folder.
		return up + Path.Combine(types, name + ".ini").TrimStart('/');
	}

	static C Field<C>(Form f, string name) where C : Control
	{
		// Searches all nested children and takes the first match. An empty result throws, so a
		// renamed control fails the test at once.
		return (C)f.Controls.Find(name, true)[0];
	}

	void NewProject(int width, int height)
	{
		// The dialog answer is queued first, because the button click blocks in the modal dialog
		// until the timer answers it.
		Answer<NewProjectForm>(f =>
		{
			Field<TextBox>(f, "modName").Text = "testmod";
			Field<TextBox>(f, "projectName").Text = "testmap";
			Field<NumericUpDown>(f, "mapWidth").Value = width;
			Field<NumericUpDown>(f, "mapHeight").Value = height;
			Field<NumericUpDown>(f, "spacing").Value = 4;
		});
		// The tool-hat button's protected OnClick is called as a real click would call it, and
		// then one frame runs on the new world.
		Call(Get<ToolHat.ToolHatButton>(w, "toolHatButton1"), "OnClick", EventArgs.Empty);
		Frame();
	}

	// One pass of the editor's frame loop, as Run makes it.
	void Frame()
	{
		// The sleep and the message pump sit between Start and Stop, so they fall inside the timed
		// span of the frame.
		w.FrameTimer.Start();
		w.CheckInput();
		w.RunSimulation();
		w.FullRender();
		Thread.Sleep(20);
		Application.DoEvents();
		w.FrameTimer.Stop();
	}

	float HeightAt(int x, int y)
	{
		return Hit(x, y).Y;
	}

	Vector3 Hit(int x, int y)
	{
		Vector3 hit;
		// The assertion makes a pick that misses the terrain fail the test instead of returning an
		// unset vector.
		Assert.True(w.worldManager.IntersectTerrain(x, y, 3000, out hit));
		return hit;
	}

	// The Objects tab with one of its tools chosen, as clicking them does.
	Control ObjectTool(string radio)
	{
		// Index 1 is the Objects tab. PerformClick on the radio button selects the tool as the
		// user's click would.
		Get<TabControl>(w, "tabControl1").SelectedIndex = 1;
		Get<RadioButton>(w, radio).PerformClick();
		return Get<Control>(w, "mainView");
	}

	[Fact]
	public void StartShowsTheWindowWithItsArtAndTheConsole()
	{
		Assert.NotNull(w.Icon);
		// The toolbar list needs at least nine images, while the object list must hold exactly
		// two.
		Assert.True(Get<ImageList>(w, "tbImageList").Images.Count >= 9);
		Assert.Equal(2, Get<ImageList>(w, "objImageList").Images.Count);
		Assert.NotNull(Get<ToolHat.ToolHatButton>(w, "toolHatButton3").MyIcon);
		Assert.False(Get<TabControl>(w, "tabControl1").Visible);
		// The window's constructor is expected to attach a visible ConsoleForm as the shared
		// console, so writes reach its text box.
		ConsoleForm console = Assert.IsType<ConsoleForm>(GameConsole.GConsole);
		Assert.True(console.Visible);
		GameConsole.WriteLine("shown");
		Assert.EndsWith("shown\n", Field<RichTextBox>(console, "consoleBox").Text);
	}

	[Fact]
	public void ClosingTheWindowEndsTheEditorWithItsConsole()
	{
		Form console = (Form)GameConsole.GConsole;
		w.Close();
		// Created turns false once the window and its console have been destroyed.
		Assert.False(w.Created);
		Assert.False(console.Created);
	}

	[Fact]
	public void NewProjectFromTheToolbarMakesAFlatWorldOfTheAskedSize()
	{
		Answer<NewProjectForm>(f =>
		{
			Field<NumericUpDown>(f, "mapWidth").Value = 33;
			Field<NumericUpDown>(f, "mapHeight").Value = 17;
		});
		ToolBar bar = Get<ToolBar>(w, "toolBar1");
		// The private toolbar handler is invoked directly, with the first button as the one
		// clicked.
		Call(w, "toolBar1_ButtonClick", bar, new ToolBarButtonClickEventArgs(bar.Buttons[0]));
		Assert.Equal(33, w.worldManager.Width);
		Assert.Equal(17, w.worldManager.Height);
		Assert.True(Get<TabControl>(w, "tabControl1").Visible);
		Assert.Same(w.worldManager, Get<PropertyGrid>(w, "propertyGridTerrain").SelectedObject);
		// The Objects tab (the second) picks objects, the Terrain tab (the first) no terrain tool.
		Get<TabControl>(w, "tabControl1").SelectedIndex = 1;
		Assert.Equal("GenericObject", Get<object>(w, "editMode").ToString());
		Get<TabControl>(w, "tabControl1").SelectedIndex = 0;
		Assert.Equal("GenericTerrain", Get<object>(w, "editMode").ToString());
	}

	[Fact]
	public void RaiseBrushLiftsTheTerrainWhileTheLeftButtonIsHeldOverTheView()
	{
		NewProject(64, 64);
		Control view = Get<Control>(w, "mainView");
		int x = view.Width / 2, y = view.Height * 3 / 4;
		float before = HeightAt(x, y);
		Get<RadioButton>(w, "rdRaise").PerformClick();
		// The pointer is moved over the point before the press, so the view sees where the brush
		// is.
		Post(view, WM_MOUSEMOVE, 0, x, y);
		Post(view, WM_LBUTTONDOWN, 1, x, y);
		// Pressing the left button on the view must give it focus, which keyboard input depends
		// on.
		Assert.True(view.Focused);
		Frame();
		float raised = HeightAt(x, y);
		Assert.True(raised > before);
		Post(view, WM_LBUTTONUP, 0, x, y);
		Frame();
		// Once the button is released, a further frame must leave the height exactly as it was.
		Assert.Equal(raised, HeightAt(x, y));
	}

	[Fact]
	public void SaveMapThenToolHatOpenProjectBringsTheWorldBack()
	{
		// With no project yet there is nothing to save.
		Call(Get<ToolHat.ToolHatButton>(w, "toolHatButton3"), "OnClick", EventArgs.Empty);
		NewProject(40, 24);
		w.worldManager.RaiseTerrain(280, 450, 200, 50);
		float height = HeightAt(280, 450);
		// Saving writes the project beside the editor folder, which here is dir/testmod/testmap.
		Get<MenuItem>(w, "menuItem3").PerformClick();
		Assert.True(Directory.Exists(Path.Combine(dir, "testmod", "testmap")));

		WorldManager saved = w.worldManager;
		Answer<OpenProject>(f =>
		{
			Field<TextBox>(f, "modBox").Text = "testmod";
			Field<TextBox>(f, "projectBox").Text = "testmap";
		});
		Call(Get<ToolHat.ToolHatButton>(w, "toolHatButton2"), "OnClick", EventArgs.Empty);
		Assert.NotSame(saved, w.worldManager);
		Assert.Equal(40, w.worldManager.Width);
		Assert.Equal(24, w.worldManager.Height);
		// The height is compared to three decimal places after the reload.
		Assert.Equal(height, HeightAt(280, 450), 3);
	}

	[Fact]
	public void SelectedVerticesRiseWhileUpIsHeldAndTheViewTurnsToWireframe()
	{
		NewProject(32, 32);
		Control view = Get<Control>(w, "mainView");
		Get<RadioButton>(w, "rdSelectVertices").PerformClick();
		// Choosing vertex selection switches the draw mode to wireframe at once, before any click.
		Assert.Equal(Microsoft.DirectX.Direct3D.FillMode.WireFrame, w.worldManager.DrawMode);
		float before = HeightAt(view.Width / 2, view.Height * 3 / 4);
		// The drag runs from the left edge at mid-height to the bottom-right corner, so it covers
		// the lower half of the view, where the probe point (width/2, 3/4 height) lies.
		Post(view, WM_LBUTTONDOWN, 1, 1, view.Height / 2);
		Frame();
		Post(view, WM_LBUTTONUP, 0, view.Width - 1, view.Height - 1);
		Post(view, WM_KEYDOWN, (int)Keys.Up, 0, 0);
		Frame();
		Assert.True(HeightAt(view.Width / 2, view.Height * 3 / 4) > before);
	}

	[Fact]
	public void RightDragTurnsTheCameraAndWMovesItForward()
	{
		NewProject(32, 32);
		Control view = Get<Control>(w, "mainView");
		MoveCursor(view, 100, 100);
		Post(view, WM_RBUTTONDOWN, 2, 100, 100);
		// The mouse is read once at the start point, so the frame's reading sees the 30-pixel move
		// to the right.
		w.IM.ReadMouseState();
		MoveCursor(view, 130, 100);
		Frame();
		float yaw = w.camera.Yaw;
		Assert.True(yaw > 0);
		// The frame put the cursor back where the drag began: that is no movement of the mouse.
		Pump();
		Frame();
		// A second frame with the cursor back at its start must leave the yaw unchanged.
		Assert.Equal(yaw, w.camera.Yaw);

		float z = w.camera.Position.Z;
		Post(view, WM_KEYDOWN, (int)Keys.W, 0, 0);
		Frame();
		Post(view, WM_KEYUP, (int)Keys.W, 0, 0);
		Assert.NotEqual(z, w.camera.Position.Z);
		// After the key-up, the keyboard state must report W as released.
		Assert.False(w.IM.ReadKeyboardInput()[Key.W]);
	}

	[Fact]
	public void ScatterAsksAnAmountAndPlacesThatManyObjects()
	{
		NewProject(32, 32);
		EntityType type = w.entTypeList.AddType("rock.ini");
		Get<TreeView>(w, "typeView").Nodes.Clear();
		// The type is set as the current selection through the private field, and the cleared tree
		// gives no other node to choose.
		typeof(HattEdWindow).GetField("selectedEntType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w, type);
		Answer<frmScatterObjects>(f => Field<NumericUpDown>(f, "amountBox").Value = 7);
		Get<MenuItem>(w, "scatterObjects").PerformClick();
		Assert.Equal(7, w.worldManager.Scene.Entities.Count);

		// Cancelling the dialog must place nothing, so the count stays at 7.
		Answer<frmScatterObjects>(f => Field<NumericUpDown>(f, "amountBox").Value = 5, false);
		Get<MenuItem>(w, "scatterObjects").PerformClick();
		Assert.Equal(7, w.worldManager.Scene.Entities.Count);
	}

	[Fact]
	public void ExpandMapResizesTheWorldKeepingItsHeights()
	{
		NewProject(32, 32);
		w.worldManager.RaiseTerrain(280, 450, 200, 50);
		float height = HeightAt(280, 450);
		// Only the width is changed, so the height must stay 32 and the raised spot keep its
		// height.
		Answer<ResizeMap>(f => Field<NumericUpDown>(f, "mapWidth").Value = 48);
		Get<MenuItem>(w, "menuExpandMap").PerformClick();
		Assert.Equal(48, w.worldManager.Width);
		Assert.Equal(32, w.worldManager.Height);
		Assert.Equal(height, HeightAt(280, 450), 3);
	}

	[Fact]
	public void AddLayerMakesTheLayerAskedForAndCancelAddsNone()
	{
		NewProject(32, 32);
		string texture = Path.Combine(dir, "ground.bmp");
		new System.Drawing.Bitmap(4, 4).Save(texture, System.Drawing.Imaging.ImageFormat.Bmp);
		Answer<AddLayerForm>(f =>
		{
			Field<TextBox>(f, "layerName").Text = "rock";
			Field<TextBox>(f, "textureFile").Text = texture;
			Field<ComboBox>(f, "texGenRule").SelectedItem = TexGen.Slope;
			Field<NumericUpDown>(f, "layerSize").Value = 64;
		});
		Call(Get<Button>(w, "btnAddLayer"), "OnClick", EventArgs.Empty);
		TerrainLayer layer = w.worldManager.GetLayer("rock");
		Assert.Equal(TexGen.Slope, layer.TexGenMode);
		Assert.Equal(64, layer.Width);
		// The new layer's name must also appear in the layer list.
		Assert.Contains("rock", Get<ListBox>(w, "layerList").Items.Cast<object>());

		Answer<AddLayerForm>(f => Field<TextBox>(f, "layerName").Text = "other", false);
		Call(Get<Button>(w, "btnAddLayer"), "OnClick", EventArgs.Empty);
		Assert.Null(w.worldManager.GetLayer("other"));
	}

	[Fact]
	public void AddTypeGroupsTypesByTheirTypeStringAndRemoveTypeDeletesItsObjects()
	{
		NewProject(32, 32);
		TreeView tree = Get<TreeView>(w, "typeView");
		// Add Type names the chosen .ini relative to the editor's folder.
		string chosen = Path.Combine(dir, "rock.ini");
		File.WriteAllText(chosen, "[properties]\ntype=stone\n");
		AnswerFile(chosen);
		Call(w, "btnAddType_Click", null, EventArgs.Empty);
		string added = w.entTypeList.typeList.Keys.Cast<string>().Single();
		// The stored key may use backslashes. Once they are turned into '/', GetFullPath resolves
		// it against the editor folder and must get back to the chosen file.
		Assert.Equal(chosen, Path.GetFullPath(added.Replace('\\', '/')));
		// The tree nests root, then type group, then type, and the type node's Tag holds the same
		// key.
		Assert.Equal(added, tree.Nodes[0].Nodes[0].Nodes[0].Tag);

		// The list and the tree are both cleared, so only the three generated types are grouped
		// next.
		w.entTypeList.typeList.Clear();
		tree.Nodes[0].Nodes.Clear();
		EntityType rock = w.entTypeList.AddType(Type("rock", "stone"));
		EntityType boulder = w.entTypeList.AddType(Type("boulder", "stone"));
		w.entTypeList.AddType(Type("tree", "plant"));
		w.entTypeList.FillTreeView(tree);
		TreeNode stone = tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "stone");
		// The names are sorted because the test does not check their order in the tree.
		Assert.Equal(new[] { "boulder", "rock" }, stone.Nodes.Cast<TreeNode>().Select(n => n.Text).OrderBy(n => n));
		Assert.Single(tree.Nodes[0].Nodes.Cast<TreeNode>().Single(n => n.Text == "plant").Nodes);

		Entity kept = w.worldManager.Scene.AddEnt(boulder, new Vector3(20, 0, 20));
		w.worldManager.Scene.AddEnt(rock, new Vector3(30, 0, 30));
		w.worldManager.Scene.AddEnt(rock, new Vector3(40, 0, 40));
		// The root names no type: nothing is removed.
		tree.SelectedNode = tree.Nodes[0];
		Call(w, "btnRemoveType_Click", null, EventArgs.Empty);
		// With the root selected, all three objects must remain.
		Assert.Equal(3, w.worldManager.Scene.Entities.Count);
		tree.SelectedNode = stone.Nodes.Cast<TreeNode>().Single(n => n.Text == "rock");
		Call(w, "btnRemoveType_Click", null, EventArgs.Empty);
		// Removing rock deletes both rock objects and keeps only the boulder.
		Assert.Equal(new[] { kept }, w.worldManager.Scene.Entities.Cast<Entity>());
		Assert.False(w.entTypeList.typeList.ContainsValue(rock));
		Assert.DoesNotContain("rock", tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => n.Text));
	}

	[Fact]
	public void InsertObjectPlacesTheSelectedTypeWhereTheLeftClickMeetsTheTerrain()
	{
		NewProject(64, 64);
		w.entTypeList.AddType(Type("rock", "stone"));
		Control view = ObjectTool("rdInsertObject");
		TreeView tree = Get<TreeView>(w, "typeView");
		w.entTypeList.FillTreeView(tree);
		// The first type node under the first group is selected, which is the only type added.
		tree.SelectedNode = tree.Nodes[0].Nodes[0].Nodes[0];
		int x = view.Width * 3 / 4, y = view.Height * 3 / 4;
		Post(view, WM_LBUTTONDOWN, 1, x, y);
		Post(view, WM_LBUTTONUP, 0, x, y);
		Entity e = w.worldManager.Scene.Entities.Cast<Entity>().Single();
		Assert.Equal("stone", e.Type.Type);
		Assert.Equal(Hit(x, y).X, e.Location.X, 3);
		Assert.Equal(Hit(x, y).Z, e.Location.Z, 3);
	}

	[Fact]
	public void ARectangleSelectsTheObjectsInsideItAndDeleteRemovesThem()
	{
		NewProject(64, 64);
		EntityType rock = w.entTypeList.AddType(Type("rock", "stone"));
		Control view = ObjectTool("rdSelect");
		int x = view.Width * 5 / 8, y = view.Height * 3 / 4;
		Entity inside = w.worldManager.Scene.AddEnt(rock, Hit(x, y));
		Entity outside = w.worldManager.Scene.AddEnt(rock, Hit(view.Width * 7 / 8, y));
		// The rectangle is dragged from bottom-right to top-left, 40 pixels each way around the
		// inside object, so a reversed drag must still select it.
		Post(view, WM_LBUTTONDOWN, 1, x + 40, y + 40);
		Post(view, WM_LBUTTONUP, 0, x - 40, y - 40);
		Assert.True(inside.Selected);
		Assert.False(outside.Selected);

		// The Delete key takes effect in the frame, which removes only the selected object.
		Post(view, WM_KEYDOWN, (int)Keys.Delete, 0, 0);
		Frame();
		Post(view, WM_KEYUP, (int)Keys.Delete, 0, 0);
		Assert.Equal(new[] { outside }, w.worldManager.Scene.Entities.Cast<Entity>());
	}

	[Fact]
	public void HeldLeftButtonMovesRaisesAndTurnsTheSelectedObjects()
	{
		NewProject(64, 64);
		EntityType rock = w.entTypeList.AddType(Type("rock", "stone"));
		Control view = ObjectTool("rdMove");
		int x = view.Width * 3 / 4, y = view.Height * 3 / 4;
		Entity moved = w.worldManager.Scene.AddEnt(rock, new Vector3(20, 0, 20));
		Entity still = w.worldManager.Scene.AddEnt(rock, new Vector3(30, 0, 20));
		// Only this object is selected, so the other must keep its X of 30.
		moved.Selected = true;
		Post(view, WM_LBUTTONDOWN, 1, x, y);
		Post(view, WM_LBUTTONUP, 0, x, y);
		Assert.Equal(Hit(x, y).X, moved.Location.X, 3);
		Assert.Equal(Hit(x, y).Z, moved.Location.Z, 3);
		Assert.Equal(30, still.Location.X);

		// Mouse up raises the selection a quarter unit per unit of movement; right turns it
		// 0.01 radian of yaw per unit, down 0.01 radian of pitch.
		ObjectTool("rdRaiseLower");
		// A move of 40 pixels up at a quarter per unit gives a height offset of 10, and the
		// object's Y becomes the terrain height plus 10.
		Drag(view, x, y, 0, -40);
		Assert.Equal(10, moved.HeightOffset, 3);
		Assert.Equal(Hit(x, y).Y + 10, moved.Location.Y, 3);
		ObjectTool("rdRotateYaw");
		// A move of 30 to the right at 0.01 per unit gives a yaw of 0.3.
		Drag(view, x, y, 30, 0);
		Assert.Equal(0.3f, moved.Rotation.Y, 3);
		ObjectTool("rdRotatePitch");
		// A move of 20 down at 0.01 per unit gives a pitch of 0.2.
		Drag(view, x, y, 0, 20);
		Assert.Equal(0.2f, moved.Rotation.X, 3);
		Assert.Equal(0, still.HeightOffset + still.Rotation.Y + still.Rotation.X);
	}

	// Holds the left button at x, y and moves the mouse by dx, dy over one frame.
	void Drag(Control view, int x, int y, int dx, int dy)
	{
		// The pointer is placed before the press so the press is at x, y, and the mouse is read
		// once to fix the start.
		Post(view, WM_MOUSEMOVE, 0, x, y);
		Post(view, WM_LBUTTONDOWN, 1, x, y);
		// This reading is the baseline, so the frame measures only the dx, dy move made with the
		// button held (wParam 1).
		w.IM.ReadMouseState();
		Post(view, WM_MOUSEMOVE, 1, x + dx, y + dy);
		Frame();
		Post(view, WM_LBUTTONUP, 0, x + dx, y + dy);
		Frame();
	}

	[Fact]
	public void ImportsReadObjectsTypesHeightsAndXmlObjectsFromTheChosenFiles()
	{
		NewProject(32, 16);
		// .mob: "M4DO", type and object counts, 128-byte type names, then type index, x and y as
		// fractions of the map (y = 0 the far edge) and yaw in degrees per object.
		string mob = Path.Combine(dir, "objects.mob");
		using (BinaryWriter b = new BinaryWriter(File.Create(mob)))
		{
			b.Write(1329869901);
			// The file holds two type names and one object.
			b.Write(2);
			b.Write(1);
			foreach (string t in new string[] { "rock.ini", "tree.ini" })
				b.Write(System.Text.Encoding.ASCII.GetBytes(t.PadRight(128, '\0')));
			// Type index 1 picks tree.ini, and the position is 0.25 across and 0.25 from the far
			// edge.
			b.Write(1);
			b.Write(0.25f);
			b.Write(0.25f);
			b.Write(90f);
		}
		TreeView tree = Get<TreeView>(w, "typeView");
		w.entTypeList.AddType(Type("boulder", "stone"));
		w.entTypeList.FillTreeView(tree);
		AnswerFile(mob);
		Get<MenuItem>(w, "menuImportObjects").PerformClick();
		// Afterwards the tree holds exactly the file's two type names, and the boulder type added
		// earlier is not among them.
		Assert.Equal(new[] { "rock.ini", "tree.ini" }, tree.Nodes[0].Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).Select(n => (string)n.Tag).OrderBy(t => t));
		Entity e = w.worldManager.Scene.Entities.Cast<Entity>().Single();
		Assert.Equal("tree.ini", e.Type.RelativePath);
		// The map is 32 by 16 cells with spacing 4, so it spans 128 by 64 units. X is 0.25 × 128 =
		// 32, and Z is (1 − 0.25) × 64 = 48, because y counts from the far edge.
		Assert.Equal(new Vector3(0.25f * 32 * 4, 0, 0.75f * 16 * 4), e.Location);
		// 90 degrees of yaw is stored as π/2 radians.
		Assert.Equal(Math.PI / 2, e.Rotation.Y, 4);

		w.worldManager.Scene.Entities.Clear();
		AnswerFile(mob);
		Get<MenuItem>(w, "mnuImportObjectList").PerformClick();
		// The object-list import registers the file's types but places no objects.
		Assert.Equal(new[] { "rock.ini", "tree.ini" }, w.entTypeList.typeList.Keys.Cast<string>().OrderBy(k => k));
		Assert.Empty(w.worldManager.Scene.Entities);

		// The image's top row is the far edge of the map.
		string bmp = Path.Combine(dir, "heights.bmp");
		using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(2, 2))
		{
			// Only the top row is set to grey 90, and the bottom row keeps the Bitmap's default
			// black.
			image.SetPixel(0, 0, System.Drawing.Color.FromArgb(90, 90, 90));
			image.SetPixel(1, 0, System.Drawing.Color.FromArgb(90, 90, 90));
			image.Save(bmp, System.Drawing.Imaging.ImageFormat.Bmp);
		}
		AnswerFile(bmp);
		Get<MenuItem>(w, "menuItem14").PerformClick();
		Vector3 normal;
		// Z = 60 lies near the far edge of the 64-unit-deep map and takes the top row's 90, while
		// Z = 0 takes the bottom row's 0.
		Assert.Equal(90, w.worldManager.GetTerrainHeight(60, 60, out normal), 3);
		Assert.Equal(0, w.worldManager.GetTerrainHeight(60, 0, out normal), 3);

		EntityType rock = w.entTypeList.AddType(Type("rock", "stone"));
		w.worldManager.Scene.AddEnt(rock, new Vector3(8, 0, 12));
		// Saving writes objects.mb2 into the project folder, and the XML import then reads that
		// file back.
		Get<MenuItem>(w, "menuItem3").PerformClick();
		AnswerFile(Path.Combine(dir, "testmod", "testmap", "objects.mb2"));
		Get<MenuItem>(w, "menuImportObjectsXML").PerformClick();
		// The imported rock is added beside the one already in the scene and must share its
		// EntityType instance.
		Assert.Equal(2, w.worldManager.Scene.Entities.Count);
		e = (Entity)w.worldManager.Scene.Entities[1];
		Assert.Same(rock, e.Type);
		Assert.Equal(18, e.Location.Y, 3);
		Assert.Equal(12, e.Location.Z);
	}

	[Fact]
	public void AtmosphereDialogEditsTheWorldsAtmosphereAndDrawModeMenuSetsTheFillMode()
	{
		NewProject(32, 32);
		Get<MenuItem>(w, "mnuAtmosphere").PerformClick();
		AtmosphereDialog dialog = Application.OpenForms.OfType<AtmosphereDialog>().Single();
		PropertyGrid grid = Field<PropertyGrid>(dialog, "atmosphereProperties");
		Assert.Same(w.worldManager.Atmos, grid.SelectedObject);
		Assert.Same(w.worldManager.Atmos.skyBox, Field<PropertyGrid>(dialog, "skyProperties").SelectedObject);
		// FogStart is set through its property descriptor, as an edit in the grid would set it,
		// before the dialog is accepted.
		System.ComponentModel.TypeDescriptor.GetProperties(grid.SelectedObject)["FogStart"].SetValue(grid.SelectedObject, 250f);
		((Button)dialog.AcceptButton).PerformClick();
		Assert.Equal(250f, w.worldManager.Atmos.FogStart);

		Get<MenuItem>(w, "menuDrawModeWireframe").PerformClick();
		Assert.Equal(Microsoft.DirectX.Direct3D.FillMode.WireFrame, w.worldManager.DrawMode);
		Get<MenuItem>(w, "menuDrawModeTextured").PerformClick();
		Assert.Equal(Microsoft.DirectX.Direct3D.FillMode.Solid, w.worldManager.DrawMode);
	}
}
