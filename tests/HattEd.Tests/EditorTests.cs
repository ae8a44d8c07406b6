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
	const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_MOUSEMOVE = 0x200, WM_LBUTTONDOWN = 0x201,
		WM_LBUTTONUP = 0x202, WM_RBUTTONDOWN = 0x204;

	readonly string dir = Path.Combine(Path.GetTempPath(), "hatted" + Guid.NewGuid().ToString("N"));
	readonly string oldDir = Directory.GetCurrentDirectory();
	readonly HattEdWindow w;

	public EditorTests()
	{
		// Projects are saved beside the editor's folder: ..\<mod>\<project>.
		Directory.CreateDirectory(Path.Combine(dir, "editor"));
		Directory.SetCurrentDirectory(Path.Combine(dir, "editor"));
		IConsole before = GameConsole.GConsole;
		w = new HattEdWindow();
		w.WindowState = FormWindowState.Normal;
		w.Show();
		Pump();
		// The console thread's form replaces GameConsole's console. Mono's drawing is not safe
		// with several such threads in one process, so the thread is ended as closing the editor
		// ends it once its console is up.
		for (int i = 0; i < 100 && GameConsole.GConsole == before; i++)
			Thread.Sleep(50);
		console = GameConsole.GConsole;
		Get<Thread>(w, "consoleThread").Abort();
	}

	readonly IConsole console;

	public void Dispose()
	{
		// Not closed: closing the editor ends the whole application (Application.Exit).
		w.Hide();
		Directory.SetCurrentDirectory(oldDir);
		Directory.Delete(dir, true);
	}

	static T Get<T>(object o, string name)
	{
		return (T)o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(o);
	}

	static void Call(object o, string name, params object[] args)
	{
		o.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(o, args);
	}

	static void Pump()
	{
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
		Type xplat = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
		MethodInfo post = xplat.GetMethods(BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
			.First(m => m.Name == "PostMessage" && m.GetParameters().Length == 4 && m.GetParameters()[0].ParameterType == typeof(IntPtr));
		Type msgType = post.GetParameters()[1].ParameterType;
		post.Invoke(null, new object[] { c.Handle, Enum.ToObject(msgType, msg), (IntPtr)wParam, (IntPtr)((y << 16) | (x & 0xFFFF)) });
		Pump();
	}

	// Moves the real pointer, as the user's mouse does.
	static void MoveCursor(Control c, int x, int y)
	{
		Cursor.Position = c.PointToScreen(new System.Drawing.Point(x, y));
		Pump();
	}

	// Answers the next modal dialog of type T: fill sets its fields, then its OK (or Cancel) button is pressed.
	static void Answer<T>(Action<T> fill, bool ok = true) where T : Form
	{
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 50;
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

	static C Field<C>(Form f, string name) where C : Control
	{
		return (C)f.Controls.Find(name, true)[0];
	}

	void NewProject(int width, int height)
	{
		Answer<NewProjectForm>(f =>
		{
			Field<TextBox>(f, "modName").Text = "testmod";
			Field<TextBox>(f, "projectName").Text = "testmap";
			Field<NumericUpDown>(f, "mapWidth").Value = width;
			Field<NumericUpDown>(f, "mapHeight").Value = height;
			Field<NumericUpDown>(f, "spacing").Value = 4;
		});
		Call(Get<ToolHat.ToolHatButton>(w, "toolHatButton1"), "OnClick", EventArgs.Empty);
		Frame();
	}

	// One pass of the editor's frame loop, as Run makes it.
	void Frame()
	{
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
		Vector3 hit;
		Assert.True(w.worldManager.IntersectTerrain(x, y, 3000, out hit));
		return hit.Y;
	}

	[Fact]
	public void StartShowsTheWindowWithItsArtAndTheConsoleThread()
	{
		Assert.NotNull(w.Icon);
		Assert.True(Get<ImageList>(w, "tbImageList").Images.Count >= 9);
		Assert.Equal(2, Get<ImageList>(w, "objImageList").Images.Count);
		Assert.NotNull(Get<ToolHat.ToolHatButton>(w, "toolHatButton3").MyIcon);
		Assert.False(Get<TabControl>(w, "tabControl1").Visible);
		Assert.IsType<ConsoleForm>(console);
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
		Call(w, "toolBar1_ButtonClick", bar, new ToolBarButtonClickEventArgs(bar.Buttons[0]));
		Assert.Equal(33, w.worldManager.Width);
		Assert.Equal(17, w.worldManager.Height);
		Assert.True(Get<TabControl>(w, "tabControl1").Visible);
		Assert.Same(w.worldManager, Get<PropertyGrid>(w, "propertyGridTerrain").SelectedObject);
	}

	[Fact]
	public void RaiseBrushLiftsTheTerrainWhileTheLeftButtonIsHeldOverTheView()
	{
		NewProject(64, 64);
		Control view = Get<Control>(w, "mainView");
		int x = view.Width / 2, y = view.Height * 3 / 4;
		float before = HeightAt(x, y);
		Get<RadioButton>(w, "rdRaise").PerformClick();
		Post(view, WM_MOUSEMOVE, 0, x, y);
		Post(view, WM_LBUTTONDOWN, 1, x, y);
		Assert.True(view.Focused);
		Frame();
		float raised = HeightAt(x, y);
		Assert.True(raised > before);
		Post(view, WM_LBUTTONUP, 0, x, y);
		Frame();
		Assert.Equal(raised, HeightAt(x, y));
	}

	[Fact]
	public void SaveMapThenToolHatOpenProjectBringsTheWorldBack()
	{
		NewProject(40, 24);
		w.worldManager.RaiseTerrain(280, 450, 200, 50);
		float height = HeightAt(280, 450);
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
		Assert.Equal(height, HeightAt(280, 450), 3);
	}

	[Fact]
	public void SelectedVerticesRiseWhileUpIsHeldAndTheViewTurnsToWireframe()
	{
		NewProject(32, 32);
		Control view = Get<Control>(w, "mainView");
		Get<RadioButton>(w, "rdSelectVertices").PerformClick();
		Assert.Equal(Microsoft.DirectX.Direct3D.FillMode.WireFrame, w.worldManager.DrawMode);
		float before = HeightAt(view.Width / 2, view.Height * 3 / 4);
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
		w.IM.ReadMouseState();
		MoveCursor(view, 130, 100);
		Frame();
		float yaw = w.camera.Yaw;
		Assert.True(yaw > 0);
		// The frame put the cursor back where the drag began: that is no movement of the mouse.
		Pump();
		Frame();
		Assert.Equal(yaw, w.camera.Yaw);

		float z = w.camera.Position.Z;
		Post(view, WM_KEYDOWN, (int)Keys.W, 0, 0);
		Frame();
		Post(view, WM_KEYUP, (int)Keys.W, 0, 0);
		Assert.NotEqual(z, w.camera.Position.Z);
		Assert.False(w.IM.ReadKeyboardInput()[Key.W]);
	}

	[Fact]
	public void ScatterAsksAnAmountAndPlacesThatManyObjects()
	{
		NewProject(32, 32);
		EntityType type = w.entTypeList.AddType("rock.ini");
		Get<TreeView>(w, "typeView").Nodes.Clear();
		typeof(HattEdWindow).GetField("selectedEntType", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(w, type);
		Answer<frmScatterObjects>(f => Field<NumericUpDown>(f, "amountBox").Value = 7);
		Get<MenuItem>(w, "scatterObjects").PerformClick();
		Assert.Equal(7, w.worldManager.Scene.Entities.Count);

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
		Assert.Contains("rock", Get<ListBox>(w, "layerList").Items.Cast<object>());

		Answer<AddLayerForm>(f => Field<TextBox>(f, "layerName").Text = "other", false);
		Call(Get<Button>(w, "btnAddLayer"), "OnClick", EventArgs.Empty);
		Assert.Null(w.worldManager.GetLayer("other"));
	}
}
