/*
 * Hosts a map editor window that edits terrain heights, placed objects and texture layers of a
 * world drawn with Managed Direct3D. Main builds the window and calls Run, a hand-written loop.
 * Once a project exists, each pass reads DirectInput keyboard and mouse state in CheckInput,
 * advances the world, and draws a frame in FullRender, then pumps Windows messages. Toolbar, menu
 * and radio-button handlers mostly just set editMode. CheckInput and the mouse handlers then turn
 * the current mode and the pointer position into calls on worldManager and its Scene. Mouse events
 * write shared fields (mousePoint, drag corners, button flags) that the per-frame code reads, and
 * the camera and world exist only after a project is created or opened.
 */
namespace hatted {
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;

using System.Threading;

using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Microsoft.DirectX.DirectInput;
using DirectX = Microsoft.DirectX;

using DebugLib;
using World;
using SHilScriptCSharp;
using ScreenLib;
using MathLib;


	/// <summary>
	/// Main editor form. It owns the Direct3D screen, the input manager, the camera and the world,
	/// and drives them from its own frame loop rather than from Application.Run.
	/// </summary>
	public class HattEdWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ImageList tbImageList;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MainMenu mainMenu;
		private testControl.EventBox mainView;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TreeView typeView;
		private System.Windows.Forms.Panel panel1;
		private ToolHat.ToolHatButton toolHatButton1;
		private ToolHat.ToolHatButton toolHatButton2;
		private ToolHat.ToolHatButton toolHatButton3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.StatusBar statusBar1;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.GroupBox OptionsGroup;
		private System.Windows.Forms.NumericUpDown radiusSpinner;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.NumericUpDown pressureSpinner;
		private System.Windows.Forms.Panel panel4;
		private System.Windows.Forms.TabPage tabSurfaceMap;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.PropertyGrid propertyGridTerrain;
		private System.Windows.Forms.PropertyGrid propertyGridObjects;
		private System.Windows.Forms.MenuItem menuItem12;
		private System.Windows.Forms.MenuItem menuItem14;
		private System.Windows.Forms.Button btnAddType;
		private System.Windows.Forms.Button btnRemoveType;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.ImageList objImageList;
		private System.Windows.Forms.NumericUpDown numberPaintRadius;
		private System.Windows.Forms.Button btnGenerateSurfaceMap;
		private System.Windows.Forms.ContextMenu objectTypeContext;
		private System.Windows.Forms.MenuItem scatterObjects;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.StatusBarPanel statusBarPanel1;
		private System.Windows.Forms.Label statusLabel;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.MenuItem menuImportColormap;
		private System.Windows.Forms.MenuItem menuImportObjects;
		private System.Windows.Forms.MenuItem mnuImportObjectList;
		private System.Windows.Forms.ToolBar toolBar1;
		private System.Windows.Forms.ToolBarButton tbNewProject;
		private System.Windows.Forms.ToolBarButton tbOpenProject;
		private System.Windows.Forms.ToolBarButton tbSaveProject;
		private System.Windows.Forms.RadioButton rdSelectVertices;
		private System.Windows.Forms.RadioButton rdCarve;
		private System.Windows.Forms.RadioButton rdRaise;
		private System.Windows.Forms.RadioButton rdSmooth;
		private System.Windows.Forms.RadioButton rdFlatten;
		private System.Windows.Forms.RadioButton rdErase;
		private System.Windows.Forms.RadioButton rdOverlay1;
		private System.Windows.Forms.RadioButton rdSelect;
		private System.Windows.Forms.RadioButton rdMove;
		private System.Windows.Forms.RadioButton rdRaiseLower;
		private System.Windows.Forms.RadioButton rdInsertObject;
		private System.Windows.Forms.RadioButton rdRotateYaw;
		private System.Windows.Forms.RadioButton rdRotatePitch;
		private System.Windows.Forms.MenuItem menuImportObjectsXML;
		private System.Windows.Forms.MenuItem mnuAtmosphere;
		private System.Windows.Forms.RadioButton rdNone;
		private System.Windows.Forms.PropertyGrid layerProperties;
		private System.Windows.Forms.ListBox layerList;
		private System.Windows.Forms.Button btnAddLayer;
		private System.Windows.Forms.Button btnRemoveLayer;
		private System.Windows.Forms.Button buttonLayerUp;
		private System.Windows.Forms.Button buttonLayerDown;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.MenuItem menuExpandMap;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label9;
		private System.Windows.Forms.ContextMenu menuDrawMode;
		private System.Windows.Forms.ToolBarButton tbSeperator1;
        private ToolBarButton tbDrawMode;
        private MenuItem menuDrawModeWireframe;
        private MenuItem menuDrawModeTextured;
        private MenuItem menuDrawModeOverlay;
		private System.ComponentModel.IContainer components;

		// mapeditor
		public DebugLib.WinFormsProgress progress;

		// moved from screenmanager
		public ScreenLib.ScreenManager screen;
		/// <summary>
		/// Direct3D font built from winFont in the constructor; FullRender uses it for the debug
		/// readout and the ToolInfo line.
		/// </summary>
		public Microsoft.DirectX.Direct3D.Font		font;
		public HPTimer						FrameTimer;
		public State							scriptState;
		public System.Drawing.Font					winFont;

		public Microsoft.DirectX.Direct3D.VertexBuffer TriVB;
        

		// mouse position
		public bool mouseInFrame;

		// Entity type list
		public EntityTypeList entTypeList;

		// sphere mesh.
		public Microsoft.DirectX.Direct3D.Mesh sphereMesh;

		// input.
		public InputManager IM;
		/// <summary>
		/// Snapshots read at the start of each CheckInput call. FullRender and the mouse-up handler
		/// read the same snapshot later in that loop pass.
		/// </summary>
		public KeyboardState keyState;
		public MouseState mouseState;

		/// <summary>
		/// Console form created by ShowConsole and published through GameConsole.GConsole.
		/// </summary>
		DebugLib.ConsoleForm console;
		/// <summary>
		/// Set by the first Closing event so that repeated Closing events do no further work.
		/// </summary>
		bool closing;


		/// <summary>
		/// Drag-selection corners in mainView client pixels. MouseDown sets startDrag; MouseUp sets
		/// endDrag and reorders both so that startDrag is the top-left corner.
		/// </summary>
		public Point startDrag;
		public Point endDrag;
		/// <summary>
		/// Last pointer position over mainView, updated by MouseMove. Per-frame brushes, ray casts
		/// and the cursor use this rather than the DirectInput position.
		/// </summary>
		public Point mousePoint;
		/// <summary>
		/// mouseDown is true only during a left drag in a select mode, and it makes FullRender draw
		/// the selection rectangle. rMouseDown marks a right drag that turns the camera.
		/// </summary>
		public bool mouseDown;
		public bool rMouseDown;

		// Savedcursor is used when the alt-key is held down.
		// the cursor is reset to its old position to prevent
		// the mouse sensitivity fisaco in the original release.
		Point savedCursor;

		// Edit mode.
		enum EditMode {GenericObject,GenericTerrain,SelectVertices,Carve,Raise, Smooth, Flatten, SelectEnt,AddEnt,MoveEnt,RaiseLowerEnt,RotateEnt,PitchEnt,PaintGround,PaintOverlay1,PaintOverlay2, PaintOverlay3};
		/// <summary>
		/// Current tool. It starts at GenericObject, the first enum value. Handlers change it;
		/// CheckInput, FullRender and the mouse handlers branch on it every frame.
		/// </summary>
		EditMode editMode;

		/// <summary>
		/// Created by NewProject or OpenProject and null until then, which the save paths check
		/// before use.
		/// </summary>
		public WorldManager worldManager;
		public Camera3D camera;
		/// <summary>
		/// One-line help for the active tool, drawn along the bottom of the view by FullRender.
		/// Several tool handlers leave it unchanged.
		/// </summary>
		public string ToolInfo;

		/// <summary>
		/// Target height for the Flatten tool, sampled by Ctrl-clicking the terrain. It stays 0
		/// until it is first sampled.
		/// </summary>
		float flattenLevel;

        /// <summary>
        /// Assigned from the new-project or open-project dialog before NewProject or OpenProject
        /// runs. While it is null, Run does no per-frame work.
        /// </summary>
        private ProjectDesc projectDesc;
		/// <summary>
		/// Type chosen in typeView and used when inserting or scattering objects. It is null when
		/// an untagged node such as the root is selected.
		/// </summary>
		EntityType selectedEntType;
		// Convert physical size measurements to screen dimensions
		[System.Runtime.InteropServices.DllImport("gdi32.dll")] 
		private static extern int GetDeviceCaps(
			IntPtr hdc, // handle of device context
			int nIndex  // index of capability to retrieve
			);

		public HattEdWindow()
		{
			// Must run first, because the progress reporter and the ScreenManager below wrap
			// controls that InitializeComponent creates.
			InitializeComponent();

			progress = new WinFormsProgress(progressBar,statusLabel);
			screen = new ScreenManager(mainView);
			FrameTimer = new HPTimer();
			IM = new InputManager(this);
			winFont = new System.Drawing.Font("Tahoma",8.25f);
			// The Direct3D font and the unit sphere (radius 1, 16 slices and 16 stacks) both need
			// screen.device, so they come after the ScreenManager. RenderCursor scales the sphere
			// into the brush cursor.
			font = new Microsoft.DirectX.Direct3D.Font(screen.device,winFont);
			sphereMesh = Mesh.Sphere(screen.device,1.0f,16,16);
			entTypeList = new EntityTypeList();

			ShowConsole();
		}


		/// <summary>
		/// The console is shown on the main window's thread and runs in its message loop: under
		/// Mono, a second UI thread shares libgdiplus and Xlib unsafely. GameConsole.GConsole is
		/// pointed at it so other code can write to it.
		/// </summary>
		public void ShowConsole()
		{
			console = new ConsoleForm();
			GameConsole.GConsole = console;
			console.Show();
		}
		
		/// <summary>
		/// Builds an empty world sized by projectDesc, sets up lighting and material, and shows the
		/// tool tabs. projectDesc must already be set, and both callers assign it first.
		/// </summary>
		public void NewProject(string projectName)
		{
			// A fresh camera raised 10 units replaces any previous one, and the world below
			// replaces any previous world.
			camera = new Camera3D();
			camera.Position.Y = 10;
			scriptState = new State();

			// The projectName becomes the directory in which 
			// the level data is contained. It corresponds to a .ini file in the root 
			// of the game

			worldManager = new WorldManager(screen,progress,projectDesc.Width,projectDesc.Height,projectDesc.Spacing);
			// Fills layerList from the new world's layers so that the texturing tab matches it.
			worldManager.SyncLayerList(layerList);
			propertyGridTerrain.SelectedObject = worldManager;

			// Setup a light.
			screen.device.Lights[0].Enabled = true;
			// A white directional light pointing straight down (0,-1,0), then white ambient light
			// and a material with gray ambient and white diffuse. OpenProject repeats the same
			// device setup.
			screen.device.Lights[0].Diffuse = Color.White;
			screen.device.Lights[0].Type = LightType.Directional;
			screen.device.Lights[0].Direction = new DirectX.Vector3(0,-1,0);

			// Setup ambient light
			screen.device.RenderState.Ambient = Color.White;

			// Setup material
			Microsoft.DirectX.Direct3D.Material mat = new Microsoft.DirectX.Direct3D.Material();
			mat.Ambient = Color.Gray;
			mat.Diffuse = Color.White;
			screen.device.Material = mat;

			// The tab panel is hidden in the designer until a project exists, so the tools cannot
			// be used without a world.
			tabControl1.Visible = true;
		}

		/// <summary>
		/// Same setup as NewProject, except that the world is loaded from the named mod and project
		/// and is given entTypeList. That list's types are then shown in typeView.
		/// </summary>
		public void OpenProject(string modname, string projectname)
		{
			camera = new Camera3D();
			camera.Position.Y = 10;
			scriptState = new State();
 
			// The projectName becomes the directory in which 
			// the level data is contained. It corresponds to a .ini file in the root 
			// of the game
			worldManager = new WorldManager(screen,progress,modname,projectname,entTypeList);
			worldManager.SyncLayerList(layerList);
			propertyGridTerrain.SelectedObject = worldManager;

			// Setup a light.
			screen.device.Lights[0].Enabled = true;
			screen.device.Lights[0].Diffuse = Color.White;
			screen.device.Lights[0].Type = LightType.Directional;
			screen.device.Lights[0].Direction = new DirectX.Vector3(0,-1,0);

			// Setup ambient light
			screen.device.RenderState.Ambient = Color.White;

			// Setup material
			Microsoft.DirectX.Direct3D.Material mat = new Microsoft.DirectX.Direct3D.Material();
			mat.Ambient = Color.Gray;
			mat.Diffuse = Color.White;
			screen.device.Material = mat;

			tabControl1.Visible = true;

			entTypeList.FillTreeView(typeView);
			typeView.ExpandAll();
		}

		/// <summary>
		/// Sets Cancel when the window is minimized or when either side is below one pixel; for
		/// example, a 0 by 600 size is rejected.
		/// </summary>
		public void EnvironmentResized(object sender,CancelEventArgs e)
		{
			if (this.WindowState == FormWindowState.Minimized)
				e.Cancel = true;
			// This makes sure the window is at least one pixel wide and tall.
			if (this.Size.Height < 1 || this.Size.Width < 1)
				e.Cancel = true;
		}

		public void CancelButtonDraw(object sender,CancelEventArgs e)
		{
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HattEdWindow));
            this.tbImageList = new System.Windows.Forms.ImageList(this.components);
            this.mainMenu = new System.Windows.Forms.MainMenu();
            this.menuItem1 = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItem4 = new System.Windows.Forms.MenuItem();
            this.menuItem3 = new System.Windows.Forms.MenuItem();
            this.menuItem9 = new System.Windows.Forms.MenuItem();
            this.menuItem8 = new System.Windows.Forms.MenuItem();
            this.menuItem5 = new System.Windows.Forms.MenuItem();
            this.menuItem6 = new System.Windows.Forms.MenuItem();
            this.menuItem7 = new System.Windows.Forms.MenuItem();
            this.mnuAtmosphere = new System.Windows.Forms.MenuItem();
            this.menuExpandMap = new System.Windows.Forms.MenuItem();
            this.menuItem12 = new System.Windows.Forms.MenuItem();
            this.menuImportObjects = new System.Windows.Forms.MenuItem();
            this.mnuImportObjectList = new System.Windows.Forms.MenuItem();
            this.menuItem14 = new System.Windows.Forms.MenuItem();
            this.menuImportColormap = new System.Windows.Forms.MenuItem();
            this.menuImportObjectsXML = new System.Windows.Forms.MenuItem();
            this.menuItem10 = new System.Windows.Forms.MenuItem();
            this.menuItem11 = new System.Windows.Forms.MenuItem();
            this.mainView = new testControl.EventBox();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.rdNone = new System.Windows.Forms.RadioButton();
            this.rdFlatten = new System.Windows.Forms.RadioButton();
            this.rdSmooth = new System.Windows.Forms.RadioButton();
            this.rdRaise = new System.Windows.Forms.RadioButton();
            this.rdCarve = new System.Windows.Forms.RadioButton();
            this.rdSelectVertices = new System.Windows.Forms.RadioButton();
            this.propertyGridTerrain = new System.Windows.Forms.PropertyGrid();
            this.label1 = new System.Windows.Forms.Label();
            this.OptionsGroup = new System.Windows.Forms.GroupBox();
            this.pressureSpinner = new System.Windows.Forms.NumericUpDown();
            this.radiusSpinner = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.rdRotatePitch = new System.Windows.Forms.RadioButton();
            this.rdRotateYaw = new System.Windows.Forms.RadioButton();
            this.rdInsertObject = new System.Windows.Forms.RadioButton();
            this.rdRaiseLower = new System.Windows.Forms.RadioButton();
            this.rdMove = new System.Windows.Forms.RadioButton();
            this.rdSelect = new System.Windows.Forms.RadioButton();
            this.label6 = new System.Windows.Forms.Label();
            this.btnRemoveType = new System.Windows.Forms.Button();
            this.btnAddType = new System.Windows.Forms.Button();
            this.typeView = new System.Windows.Forms.TreeView();
            this.objectTypeContext = new System.Windows.Forms.ContextMenu();
            this.scatterObjects = new System.Windows.Forms.MenuItem();
            this.objImageList = new System.Windows.Forms.ImageList(this.components);
            this.propertyGridObjects = new System.Windows.Forms.PropertyGrid();
            this.tabSurfaceMap = new System.Windows.Forms.TabPage();
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.btnGenerateSurfaceMap = new System.Windows.Forms.Button();
            this.button1 = new System.Windows.Forms.Button();
            this.buttonLayerDown = new System.Windows.Forms.Button();
            this.buttonLayerUp = new System.Windows.Forms.Button();
            this.btnRemoveLayer = new System.Windows.Forms.Button();
            this.btnAddLayer = new System.Windows.Forms.Button();
            this.layerList = new System.Windows.Forms.ListBox();
            this.rdOverlay1 = new System.Windows.Forms.RadioButton();
            this.rdErase = new System.Windows.Forms.RadioButton();
            this.label7 = new System.Windows.Forms.Label();
            this.numberPaintRadius = new System.Windows.Forms.NumericUpDown();
            this.label5 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.layerProperties = new System.Windows.Forms.PropertyGrid();
            this.panel1 = new System.Windows.Forms.Panel();
            this.toolHatButton1 = new ToolHat.ToolHatButton();
            this.toolHatButton2 = new ToolHat.ToolHatButton();
            this.toolHatButton3 = new ToolHat.ToolHatButton();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.statusBarPanel1 = new System.Windows.Forms.StatusBarPanel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusLabel = new System.Windows.Forms.Label();
            this.toolBar1 = new System.Windows.Forms.ToolBar();
            this.tbNewProject = new System.Windows.Forms.ToolBarButton();
            this.tbOpenProject = new System.Windows.Forms.ToolBarButton();
            this.tbSaveProject = new System.Windows.Forms.ToolBarButton();
            this.tbSeperator1 = new System.Windows.Forms.ToolBarButton();
            this.tbDrawMode = new System.Windows.Forms.ToolBarButton();
            this.menuDrawMode = new System.Windows.Forms.ContextMenu();
            this.menuDrawModeWireframe = new System.Windows.Forms.MenuItem();
            this.menuDrawModeTextured = new System.Windows.Forms.MenuItem();
            this.menuDrawModeOverlay = new System.Windows.Forms.MenuItem();
            this.tabControl1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.panel4.SuspendLayout();
            this.OptionsGroup.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pressureSpinner)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.radiusSpinner)).BeginInit();
            this.tabPage1.SuspendLayout();
            this.tabSurfaceMap.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numberPaintRadius)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // tbImageList
            // 
            this.tbImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth16Bit;
            this.tbImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.tbImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("tbImageList.ImageStream")));
            this.tbImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // mainMenu
            // 
            this.mainMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem1,
            this.menuItem5,
            this.menuItem12,
            this.menuItem10});
            // 
            // menuItem1
            // 
            this.menuItem1.Index = 0;
            this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem2,
            this.menuItem4,
            this.menuItem3,
            this.menuItem9,
            this.menuItem8});
            this.menuItem1.Text = "File";
            this.menuItem1.Click += new System.EventHandler(this.menuItem1_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 0;
            this.menuItem2.Text = "New Map";
            // 
            // menuItem4
            // 
            this.menuItem4.Index = 1;
            this.menuItem4.Text = "Open Map";
            // 
            // menuItem3
            // 
            this.menuItem3.Index = 2;
            this.menuItem3.Text = "Save Map";
            this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
            // 
            // menuItem9
            // 
            this.menuItem9.Index = 3;
            this.menuItem9.Text = "-";
            // 
            // menuItem8
            // 
            this.menuItem8.Index = 4;
            this.menuItem8.Text = "Exit";
            // 
            // menuItem5
            // 
            this.menuItem5.Index = 1;
            this.menuItem5.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem6,
            this.menuItem7,
            this.mnuAtmosphere,
            this.menuExpandMap});
            this.menuItem5.Text = "Tools";
            // 
            // menuItem6
            // 
            this.menuItem6.Index = 0;
            this.menuItem6.Text = "Spread Object";
            this.menuItem6.Click += new System.EventHandler(this.menuItem6_Click);
            // 
            // menuItem7
            // 
            this.menuItem7.Index = 1;
            this.menuItem7.Text = "Generate Surface Map";
            // 
            // mnuAtmosphere
            // 
            this.mnuAtmosphere.Index = 2;
            this.mnuAtmosphere.Text = "Atmosphere";
            this.mnuAtmosphere.Click += new System.EventHandler(this.mnuAtmosphere_Click);
            // 
            // menuExpandMap
            // 
            this.menuExpandMap.Index = 3;
            this.menuExpandMap.Text = "Expand Map";
            this.menuExpandMap.Click += new System.EventHandler(this.menuExpandMap_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.Index = 2;
            this.menuItem12.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuImportObjects,
            this.mnuImportObjectList,
            this.menuItem14,
            this.menuImportColormap,
            this.menuImportObjectsXML});
            this.menuItem12.Text = "Import";
            // 
            // menuImportObjects
            // 
            this.menuImportObjects.Index = 0;
            this.menuImportObjects.Text = "Objects";
            this.menuImportObjects.Click += new System.EventHandler(this.ImportObjects_Click);
            // 
            // mnuImportObjectList
            // 
            this.mnuImportObjectList.Index = 1;
            this.mnuImportObjectList.Text = "Object List";
            this.mnuImportObjectList.Click += new System.EventHandler(this.btnImportObjectList_Click);
            // 
            // menuItem14
            // 
            this.menuItem14.Index = 2;
            this.menuItem14.Text = "Height Map";
            this.menuItem14.Click += new System.EventHandler(this.menuItem14_Click);
            // 
            // menuImportColormap
            // 
            this.menuImportColormap.Index = 3;
            this.menuImportColormap.Text = "Colormap";
            // 
            // menuImportObjectsXML
            // 
            this.menuImportObjectsXML.Index = 4;
            this.menuImportObjectsXML.Text = "XML Object List";
            this.menuImportObjectsXML.Click += new System.EventHandler(this.menuImportObjectsXML_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.Index = 3;
            this.menuItem10.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuItem11});
            this.menuItem10.Text = "Objects";
            // 
            // menuItem11
            // 
            this.menuItem11.Index = 0;
            this.menuItem11.Text = "Import Objects";
            // 
            // mainView
            // 
            this.mainView.AllowDrop = true;
            this.mainView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.mainView.Location = new System.Drawing.Point(0, 0);
            this.mainView.Name = "mainView";
            this.mainView.Size = new System.Drawing.Size(558, 574);
            this.mainView.TabIndex = 8;
            this.mainView.TabStop = false;
            this.mainView.Load += new System.EventHandler(this.mainView_Load);
            this.mainView.MouseDown += new System.Windows.Forms.MouseEventHandler(this.mainView_MouseDown);
            this.mainView.MouseUp += new System.Windows.Forms.MouseEventHandler(this.mainView_MouseUp);
            this.mainView.Paint += new System.Windows.Forms.PaintEventHandler(this.mainView_Paint_1);
            this.mainView.MouseEnter += new System.EventHandler(this.mainView_MouseEnter);
            this.mainView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.mainView_KeyUp);
            this.mainView.MouseMove += new System.Windows.Forms.MouseEventHandler(this.mainView_MouseMove);
            this.mainView.MouseLeave += new System.EventHandler(this.mainView_MouseLeave);
            // 
            // tabControl1
            // 
            this.tabControl1.Alignment = System.Windows.Forms.TabAlignment.Left;
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabSurfaceMap);
            this.tabControl1.ImageList = this.tbImageList;
            this.tabControl1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.tabControl1.Location = new System.Drawing.Point(4, 4);
            this.tabControl1.Multiline = true;
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(244, 578);
            this.tabControl1.TabIndex = 15;
            this.tabControl1.Visible = false;
            this.tabControl1.SelectedIndexChanged += new System.EventHandler(this.tabControl1_SelectedIndexChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Location = new System.Drawing.Point(24, 4);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(216, 570);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Terrain";
            // 
            // panel2
            // 
            this.panel2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel2.Controls.Add(this.panel4);
            this.panel2.Location = new System.Drawing.Point(0, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(216, 567);
            this.panel2.TabIndex = 2;
            // 
            // panel4
            // 
            this.panel4.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel4.AutoScroll = true;
            this.panel4.Controls.Add(this.rdNone);
            this.panel4.Controls.Add(this.rdFlatten);
            this.panel4.Controls.Add(this.rdSmooth);
            this.panel4.Controls.Add(this.rdRaise);
            this.panel4.Controls.Add(this.rdCarve);
            this.panel4.Controls.Add(this.rdSelectVertices);
            this.panel4.Controls.Add(this.propertyGridTerrain);
            this.panel4.Controls.Add(this.label1);
            this.panel4.Controls.Add(this.OptionsGroup);
            this.panel4.Location = new System.Drawing.Point(0, 0);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(216, 566);
            this.panel4.TabIndex = 11;
            // 
            // rdNone
            // 
            this.rdNone.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdNone.Checked = true;
            this.rdNone.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdNone.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdNone.ImageIndex = 8;
            this.rdNone.ImageList = this.tbImageList;
            this.rdNone.Location = new System.Drawing.Point(12, 28);
            this.rdNone.Name = "rdNone";
            this.rdNone.Size = new System.Drawing.Size(192, 20);
            this.rdNone.TabIndex = 18;
            this.rdNone.TabStop = true;
            this.rdNone.Text = "Nothing";
            this.rdNone.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdNone.Click += new System.EventHandler(this.rdNone_Click);
            this.rdNone.CheckedChanged += new System.EventHandler(this.rdNone_CheckedChanged);
            // 
            // rdFlatten
            // 
            this.rdFlatten.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdFlatten.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdFlatten.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdFlatten.ImageIndex = 8;
            this.rdFlatten.ImageList = this.tbImageList;
            this.rdFlatten.Location = new System.Drawing.Point(12, 148);
            this.rdFlatten.Name = "rdFlatten";
            this.rdFlatten.Size = new System.Drawing.Size(192, 20);
            this.rdFlatten.TabIndex = 17;
            this.rdFlatten.Text = "Flatten";
            this.rdFlatten.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdFlatten.Click += new System.EventHandler(this.tbFlatten_Click);
            this.rdFlatten.CheckedChanged += new System.EventHandler(this.rdFlatten_CheckedChanged);
            // 
            // rdSmooth
            // 
            this.rdSmooth.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdSmooth.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdSmooth.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdSmooth.ImageIndex = 8;
            this.rdSmooth.ImageList = this.tbImageList;
            this.rdSmooth.Location = new System.Drawing.Point(12, 124);
            this.rdSmooth.Name = "rdSmooth";
            this.rdSmooth.Size = new System.Drawing.Size(192, 20);
            this.rdSmooth.TabIndex = 16;
            this.rdSmooth.Text = "Smooth";
            this.rdSmooth.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdSmooth.Click += new System.EventHandler(this.tbSmooth_Click);
            // 
            // rdRaise
            // 
            this.rdRaise.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdRaise.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdRaise.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdRaise.ImageIndex = 8;
            this.rdRaise.ImageList = this.tbImageList;
            this.rdRaise.Location = new System.Drawing.Point(12, 100);
            this.rdRaise.Name = "rdRaise";
            this.rdRaise.Size = new System.Drawing.Size(192, 20);
            this.rdRaise.TabIndex = 15;
            this.rdRaise.Text = "Raise";
            this.rdRaise.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdRaise.Click += new System.EventHandler(this.tbRaise_Click);
            // 
            // rdCarve
            // 
            this.rdCarve.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdCarve.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdCarve.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdCarve.ImageIndex = 8;
            this.rdCarve.ImageList = this.tbImageList;
            this.rdCarve.Location = new System.Drawing.Point(12, 76);
            this.rdCarve.Name = "rdCarve";
            this.rdCarve.Size = new System.Drawing.Size(192, 20);
            this.rdCarve.TabIndex = 14;
            this.rdCarve.Text = "Carve";
            this.rdCarve.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdCarve.Click += new System.EventHandler(this.tbCarve_Click);
            // 
            // rdSelectVertices
            // 
            this.rdSelectVertices.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdSelectVertices.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdSelectVertices.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdSelectVertices.ImageIndex = 8;
            this.rdSelectVertices.ImageList = this.tbImageList;
            this.rdSelectVertices.Location = new System.Drawing.Point(12, 52);
            this.rdSelectVertices.Name = "rdSelectVertices";
            this.rdSelectVertices.Size = new System.Drawing.Size(192, 20);
            this.rdSelectVertices.TabIndex = 13;
            this.rdSelectVertices.Text = "Select Vertices";
            this.rdSelectVertices.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdSelectVertices.Click += new System.EventHandler(this.tbSelectVertices_Click);
            this.rdSelectVertices.CheckedChanged += new System.EventHandler(this.rdSelectVertices_CheckedChanged);
            // 
            // propertyGridTerrain
            // 
            this.propertyGridTerrain.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left)));
            this.propertyGridTerrain.CommandsVisibleIfAvailable = true;
            this.propertyGridTerrain.HelpVisible = false;
            this.propertyGridTerrain.LargeButtons = false;
            this.propertyGridTerrain.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGridTerrain.Location = new System.Drawing.Point(8, 292);
            this.propertyGridTerrain.Name = "propertyGridTerrain";
            this.propertyGridTerrain.Size = new System.Drawing.Size(200, 269);
            this.propertyGridTerrain.TabIndex = 11;
            this.propertyGridTerrain.Text = "Terrain Properties";
            this.propertyGridTerrain.ToolbarVisible = false;
            this.propertyGridTerrain.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGridTerrain.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(96, 16);
            this.label1.TabIndex = 6;
            this.label1.Text = "Tools:";
            // 
            // OptionsGroup
            // 
            this.OptionsGroup.Controls.Add(this.pressureSpinner);
            this.OptionsGroup.Controls.Add(this.radiusSpinner);
            this.OptionsGroup.Controls.Add(this.label2);
            this.OptionsGroup.Controls.Add(this.label4);
            this.OptionsGroup.Location = new System.Drawing.Point(10, 186);
            this.OptionsGroup.Name = "OptionsGroup";
            this.OptionsGroup.Size = new System.Drawing.Size(200, 102);
            this.OptionsGroup.TabIndex = 10;
            this.OptionsGroup.TabStop = false;
            this.OptionsGroup.Text = "Options";
            // 
            // pressureSpinner
            // 
            this.pressureSpinner.Location = new System.Drawing.Point(16, 72);
            this.pressureSpinner.Name = "pressureSpinner";
            this.pressureSpinner.Size = new System.Drawing.Size(84, 21);
            this.pressureSpinner.TabIndex = 12;
            this.pressureSpinner.Value = new decimal(new int[] {
            50,
            0,
            0,
            0});
            // 
            // radiusSpinner
            // 
            this.radiusSpinner.Increment = new decimal(new int[] {
            50,
            0,
            0,
            0});
            this.radiusSpinner.Location = new System.Drawing.Point(16, 36);
            this.radiusSpinner.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.radiusSpinner.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.radiusSpinner.Name = "radiusSpinner";
            this.radiusSpinner.Size = new System.Drawing.Size(84, 21);
            this.radiusSpinner.TabIndex = 10;
            this.radiusSpinner.Value = new decimal(new int[] {
            200,
            0,
            0,
            0});
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(12, 20);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(100, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "Radius";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(12, 56);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 23);
            this.label4.TabIndex = 13;
            this.label4.Text = "Pressure";
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.rdRotatePitch);
            this.tabPage1.Controls.Add(this.rdRotateYaw);
            this.tabPage1.Controls.Add(this.rdInsertObject);
            this.tabPage1.Controls.Add(this.rdRaiseLower);
            this.tabPage1.Controls.Add(this.rdMove);
            this.tabPage1.Controls.Add(this.rdSelect);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.btnRemoveType);
            this.tabPage1.Controls.Add(this.btnAddType);
            this.tabPage1.Controls.Add(this.typeView);
            this.tabPage1.Controls.Add(this.propertyGridObjects);
            this.tabPage1.Location = new System.Drawing.Point(24, 4);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(216, 570);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Objects";
            // 
            // rdRotatePitch
            // 
            this.rdRotatePitch.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdRotatePitch.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdRotatePitch.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdRotatePitch.ImageIndex = 8;
            this.rdRotatePitch.ImageList = this.tbImageList;
            this.rdRotatePitch.Location = new System.Drawing.Point(12, 148);
            this.rdRotatePitch.Name = "rdRotatePitch";
            this.rdRotatePitch.Size = new System.Drawing.Size(192, 24);
            this.rdRotatePitch.TabIndex = 40;
            this.rdRotatePitch.Text = "Rotate (Pitch)";
            this.rdRotatePitch.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdRotatePitch.Click += new System.EventHandler(this.tbPitchEnt_Click);
            // 
            // rdRotateYaw
            // 
            this.rdRotateYaw.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdRotateYaw.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdRotateYaw.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdRotateYaw.ImageIndex = 8;
            this.rdRotateYaw.ImageList = this.tbImageList;
            this.rdRotateYaw.Location = new System.Drawing.Point(12, 124);
            this.rdRotateYaw.Name = "rdRotateYaw";
            this.rdRotateYaw.Size = new System.Drawing.Size(192, 24);
            this.rdRotateYaw.TabIndex = 39;
            this.rdRotateYaw.Text = "Rotate (Yaw)";
            this.rdRotateYaw.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdRotateYaw.Click += new System.EventHandler(this.tbRotateEnt_Click);
            // 
            // rdInsertObject
            // 
            this.rdInsertObject.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdInsertObject.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdInsertObject.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdInsertObject.ImageIndex = 8;
            this.rdInsertObject.ImageList = this.tbImageList;
            this.rdInsertObject.Location = new System.Drawing.Point(12, 100);
            this.rdInsertObject.Name = "rdInsertObject";
            this.rdInsertObject.Size = new System.Drawing.Size(192, 24);
            this.rdInsertObject.TabIndex = 38;
            this.rdInsertObject.Text = "Insert Object";
            this.rdInsertObject.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdInsertObject.Click += new System.EventHandler(this.tbAddEnt_Click);
            // 
            // rdRaiseLower
            // 
            this.rdRaiseLower.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdRaiseLower.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdRaiseLower.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdRaiseLower.ImageIndex = 8;
            this.rdRaiseLower.ImageList = this.tbImageList;
            this.rdRaiseLower.Location = new System.Drawing.Point(12, 76);
            this.rdRaiseLower.Name = "rdRaiseLower";
            this.rdRaiseLower.Size = new System.Drawing.Size(192, 24);
            this.rdRaiseLower.TabIndex = 37;
            this.rdRaiseLower.Text = "Raise/Lower";
            this.rdRaiseLower.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdRaiseLower.Click += new System.EventHandler(this.tbRaiseLower_Click);
            // 
            // rdMove
            // 
            this.rdMove.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdMove.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdMove.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdMove.ImageIndex = 8;
            this.rdMove.ImageList = this.tbImageList;
            this.rdMove.Location = new System.Drawing.Point(12, 52);
            this.rdMove.Name = "rdMove";
            this.rdMove.Size = new System.Drawing.Size(192, 24);
            this.rdMove.TabIndex = 36;
            this.rdMove.Text = "Move (XZ)";
            this.rdMove.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdMove.Click += new System.EventHandler(this.tbMoveEnt_Click);
            // 
            // rdSelect
            // 
            this.rdSelect.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.rdSelect.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdSelect.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdSelect.ImageIndex = 8;
            this.rdSelect.ImageList = this.tbImageList;
            this.rdSelect.Location = new System.Drawing.Point(12, 28);
            this.rdSelect.Name = "rdSelect";
            this.rdSelect.Size = new System.Drawing.Size(192, 24);
            this.rdSelect.TabIndex = 35;
            this.rdSelect.Text = "Select Object";
            this.rdSelect.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdSelect.Click += new System.EventHandler(this.tbSelectEnts_Click);
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(8, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(104, 12);
            this.label6.TabIndex = 34;
            this.label6.Text = "Tools:";
            // 
            // btnRemoveType
            // 
            this.btnRemoveType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnRemoveType.Location = new System.Drawing.Point(104, 432);
            this.btnRemoveType.Name = "btnRemoveType";
            this.btnRemoveType.Size = new System.Drawing.Size(112, 23);
            this.btnRemoveType.TabIndex = 33;
            this.btnRemoveType.Text = "Remove Type";
            this.btnRemoveType.Click += new System.EventHandler(this.btnRemoveType_Click);
            // 
            // btnAddType
            // 
            this.btnAddType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnAddType.Location = new System.Drawing.Point(2, 432);
            this.btnAddType.Name = "btnAddType";
            this.btnAddType.Size = new System.Drawing.Size(102, 23);
            this.btnAddType.TabIndex = 32;
            this.btnAddType.Text = "Add Type";
            this.btnAddType.Click += new System.EventHandler(this.btnAddType_Click);
            // 
            // typeView
            // 
            this.typeView.AllowDrop = true;
            this.typeView.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.typeView.ContextMenu = this.objectTypeContext;
            this.typeView.FullRowSelect = true;
            this.typeView.HideSelection = false;
            this.typeView.ImageList = this.objImageList;
            this.typeView.Location = new System.Drawing.Point(0, 188);
            this.typeView.Name = "typeView";
            this.typeView.Nodes.AddRange(new System.Windows.Forms.TreeNode[] {
            new System.Windows.Forms.TreeNode("Cached Objects")});
            this.typeView.SelectedImageIndex = 1;
            this.typeView.Size = new System.Drawing.Size(216, 241);
            this.typeView.Sorted = true;
            this.typeView.TabIndex = 14;
            this.typeView.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.typeView_AfterSelect);
            // 
            // objectTypeContext
            // 
            this.objectTypeContext.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.scatterObjects});
            // 
            // scatterObjects
            // 
            this.scatterObjects.Index = 0;
            this.scatterObjects.Text = "Scatter Object On Terrain";
            this.scatterObjects.Click += new System.EventHandler(this.scatterObjects_Click);
            // 
            // objImageList
            // 
            this.objImageList.ImageSize = new System.Drawing.Size(16, 16);
            this.objImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("objImageList.ImageStream")));
            this.objImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // propertyGridObjects
            // 
            this.propertyGridObjects.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.propertyGridObjects.CommandsVisibleIfAvailable = true;
            this.propertyGridObjects.HelpVisible = false;
            this.propertyGridObjects.LargeButtons = false;
            this.propertyGridObjects.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.propertyGridObjects.Location = new System.Drawing.Point(0, 454);
            this.propertyGridObjects.Name = "propertyGridObjects";
            this.propertyGridObjects.Size = new System.Drawing.Size(220, 116);
            this.propertyGridObjects.TabIndex = 26;
            this.propertyGridObjects.Text = "propertyGridObjects";
            this.propertyGridObjects.ToolbarVisible = false;
            this.propertyGridObjects.ViewBackColor = System.Drawing.SystemColors.Window;
            this.propertyGridObjects.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // tabSurfaceMap
            // 
            this.tabSurfaceMap.Controls.Add(this.label9);
            this.tabSurfaceMap.Controls.Add(this.label8);
            this.tabSurfaceMap.Controls.Add(this.btnGenerateSurfaceMap);
            this.tabSurfaceMap.Controls.Add(this.button1);
            this.tabSurfaceMap.Controls.Add(this.buttonLayerDown);
            this.tabSurfaceMap.Controls.Add(this.buttonLayerUp);
            this.tabSurfaceMap.Controls.Add(this.btnRemoveLayer);
            this.tabSurfaceMap.Controls.Add(this.btnAddLayer);
            this.tabSurfaceMap.Controls.Add(this.layerList);
            this.tabSurfaceMap.Controls.Add(this.rdOverlay1);
            this.tabSurfaceMap.Controls.Add(this.rdErase);
            this.tabSurfaceMap.Controls.Add(this.label7);
            this.tabSurfaceMap.Controls.Add(this.numberPaintRadius);
            this.tabSurfaceMap.Controls.Add(this.label5);
            this.tabSurfaceMap.Controls.Add(this.label3);
            this.tabSurfaceMap.Controls.Add(this.layerProperties);
            this.tabSurfaceMap.Location = new System.Drawing.Point(24, 4);
            this.tabSurfaceMap.Name = "tabSurfaceMap";
            this.tabSurfaceMap.Size = new System.Drawing.Size(216, 570);
            this.tabSurfaceMap.TabIndex = 3;
            this.tabSurfaceMap.Text = "Texturing";
            this.tabSurfaceMap.Click += new System.EventHandler(this.tabSurfaceMap_Click);
            // 
            // label9
            // 
            this.label9.Location = new System.Drawing.Point(8, 376);
            this.label9.Name = "label9";
            this.label9.Size = new System.Drawing.Size(100, 16);
            this.label9.TabIndex = 29;
            this.label9.Text = "Update View:";
            // 
            // label8
            // 
            this.label8.Location = new System.Drawing.Point(8, 252);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(100, 16);
            this.label8.TabIndex = 28;
            this.label8.Text = "Layer Properties:";
            // 
            // btnGenerateSurfaceMap
            // 
            this.btnGenerateSurfaceMap.Location = new System.Drawing.Point(8, 424);
            this.btnGenerateSurfaceMap.Name = "btnGenerateSurfaceMap";
            this.btnGenerateSurfaceMap.Size = new System.Drawing.Size(200, 28);
            this.btnGenerateSurfaceMap.TabIndex = 1;
            this.btnGenerateSurfaceMap.Text = "Generate Surface Map";
            this.btnGenerateSurfaceMap.Click += new System.EventHandler(this.btnGenerateSurfaceMap_Click);
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(8, 396);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(200, 28);
            this.button1.TabIndex = 27;
            this.button1.Text = "Generate Lightmap";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // buttonLayerDown
            // 
            this.buttonLayerDown.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonLayerDown.Location = new System.Drawing.Point(188, 168);
            this.buttonLayerDown.Name = "buttonLayerDown";
            this.buttonLayerDown.Size = new System.Drawing.Size(20, 48);
            this.buttonLayerDown.TabIndex = 26;
            this.buttonLayerDown.Text = "¯";
            this.buttonLayerDown.Click += new System.EventHandler(this.buttonLayerDown_Click);
            // 
            // buttonLayerUp
            // 
            this.buttonLayerUp.Font = new System.Drawing.Font("Symbol", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(2)));
            this.buttonLayerUp.Location = new System.Drawing.Point(188, 120);
            this.buttonLayerUp.Name = "buttonLayerUp";
            this.buttonLayerUp.Size = new System.Drawing.Size(20, 48);
            this.buttonLayerUp.TabIndex = 25;
            this.buttonLayerUp.Text = "\xAD";
            this.buttonLayerUp.Click += new System.EventHandler(this.buttonLayerUp_Click);
            // 
            // btnRemoveLayer
            // 
            this.btnRemoveLayer.Location = new System.Drawing.Point(112, 220);
            this.btnRemoveLayer.Name = "btnRemoveLayer";
            this.btnRemoveLayer.Size = new System.Drawing.Size(96, 23);
            this.btnRemoveLayer.TabIndex = 16;
            this.btnRemoveLayer.Text = "Remove Layer";
            this.btnRemoveLayer.Click += new System.EventHandler(this.btnRemoveLayer_Click);
            // 
            // btnAddLayer
            // 
            this.btnAddLayer.Location = new System.Drawing.Point(8, 220);
            this.btnAddLayer.Name = "btnAddLayer";
            this.btnAddLayer.Size = new System.Drawing.Size(104, 23);
            this.btnAddLayer.TabIndex = 15;
            this.btnAddLayer.Text = "Add Layer";
            this.btnAddLayer.Click += new System.EventHandler(this.btnAddLayer_Click);
            // 
            // layerList
            // 
            this.layerList.Location = new System.Drawing.Point(8, 120);
            this.layerList.Name = "layerList";
            this.layerList.Size = new System.Drawing.Size(180, 95);
            this.layerList.TabIndex = 14;
            this.layerList.SelectedIndexChanged += new System.EventHandler(this.layerList_SelectedIndexChanged);
            // 
            // rdOverlay1
            // 
            this.rdOverlay1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdOverlay1.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdOverlay1.ImageIndex = 8;
            this.rdOverlay1.ImageList = this.tbImageList;
            this.rdOverlay1.Location = new System.Drawing.Point(16, 48);
            this.rdOverlay1.Name = "rdOverlay1";
            this.rdOverlay1.Size = new System.Drawing.Size(100, 24);
            this.rdOverlay1.TabIndex = 11;
            this.rdOverlay1.Text = "Draw";
            this.rdOverlay1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdOverlay1.Click += new System.EventHandler(this.tbPaintRoad_Click);
            // 
            // rdErase
            // 
            this.rdErase.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
            this.rdErase.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.rdErase.ImageIndex = 8;
            this.rdErase.ImageList = this.tbImageList;
            this.rdErase.Location = new System.Drawing.Point(16, 24);
            this.rdErase.Name = "rdErase";
            this.rdErase.Size = new System.Drawing.Size(100, 24);
            this.rdErase.TabIndex = 10;
            this.rdErase.Text = "Erase";
            this.rdErase.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.rdErase.Click += new System.EventHandler(this.tbPaintGround_Click);
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(8, 76);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(60, 23);
            this.label7.TabIndex = 9;
            this.label7.Text = "Brush Size:";
            // 
            // numberPaintRadius
            // 
            this.numberPaintRadius.Location = new System.Drawing.Point(68, 76);
            this.numberPaintRadius.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numberPaintRadius.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numberPaintRadius.Name = "numberPaintRadius";
            this.numberPaintRadius.Size = new System.Drawing.Size(56, 21);
            this.numberPaintRadius.TabIndex = 6;
            this.numberPaintRadius.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.numberPaintRadius.Value = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.numberPaintRadius.ValueChanged += new System.EventHandler(this.numberPaintRadius_ValueChanged);
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(8, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(108, 16);
            this.label5.TabIndex = 3;
            this.label5.Text = "Tools:";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(8, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(128, 16);
            this.label3.TabIndex = 2;
            this.label3.Text = "Layers:";
            // 
            // layerProperties
            // 
            this.layerProperties.CommandsVisibleIfAvailable = true;
            this.layerProperties.HelpVisible = false;
            this.layerProperties.LargeButtons = false;
            this.layerProperties.LineColor = System.Drawing.SystemColors.ScrollBar;
            this.layerProperties.Location = new System.Drawing.Point(8, 268);
            this.layerProperties.Name = "layerProperties";
            this.layerProperties.Size = new System.Drawing.Size(200, 104);
            this.layerProperties.TabIndex = 1;
            this.layerProperties.Text = "propertyGrid1";
            this.layerProperties.ToolbarVisible = false;
            this.layerProperties.ViewBackColor = System.Drawing.SystemColors.Window;
            this.layerProperties.ViewForeColor = System.Drawing.SystemColors.WindowText;
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.mainView);
            this.panel1.Location = new System.Drawing.Point(248, 28);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(562, 580);
            this.panel1.TabIndex = 16;
            // 
            // toolHatButton1
            // 
            this.toolHatButton1.Caption = "New Project";
            this.toolHatButton1.Location = new System.Drawing.Point(8, 0);
            this.toolHatButton1.MyIcon = ((System.Drawing.Icon)(resources.GetObject("toolHatButton1.MyIcon")));
            this.toolHatButton1.Name = "toolHatButton1";
            this.toolHatButton1.Pushed = false;
            this.toolHatButton1.Size = new System.Drawing.Size(92, 24);
            this.toolHatButton1.TabIndex = 18;
            this.toolHatButton1.Click += new System.EventHandler(this.toolHatButton1_Click);
            // 
            // toolHatButton2
            // 
            this.toolHatButton2.Caption = "Open Project";
            this.toolHatButton2.Location = new System.Drawing.Point(110, 0);
            this.toolHatButton2.MyIcon = ((System.Drawing.Icon)(resources.GetObject("toolHatButton2.MyIcon")));
            this.toolHatButton2.Name = "toolHatButton2";
            this.toolHatButton2.Pushed = false;
            this.toolHatButton2.Size = new System.Drawing.Size(98, 24);
            this.toolHatButton2.TabIndex = 19;
            this.toolHatButton2.Click += new System.EventHandler(this.toolHatButton2_Click);
            // 
            // toolHatButton3
            // 
            this.toolHatButton3.Caption = "Save Project Files";
            this.toolHatButton3.Location = new System.Drawing.Point(216, 0);
            this.toolHatButton3.MyIcon = ((System.Drawing.Icon)(resources.GetObject("toolHatButton3.MyIcon")));
            this.toolHatButton3.Name = "toolHatButton3";
            this.toolHatButton3.Pushed = false;
            this.toolHatButton3.Size = new System.Drawing.Size(118, 24);
            this.toolHatButton3.TabIndex = 20;
            this.toolHatButton3.Click += new System.EventHandler(this.toolHatButton3_Click);
            this.toolHatButton3.Load += new System.EventHandler(this.toolHatButton3_Load);
            // 
            // statusBar1
            // 
            this.statusBar1.Location = new System.Drawing.Point(0, 608);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Panels.AddRange(new System.Windows.Forms.StatusBarPanel[] {
            this.statusBarPanel1});
            this.statusBar1.ShowPanels = true;
            this.statusBar1.Size = new System.Drawing.Size(810, 20);
            this.statusBar1.TabIndex = 24;
            this.statusBar1.Text = "Status";
            // 
            // statusBarPanel1
            // 
            this.statusBarPanel1.Text = "O_O";
            this.statusBarPanel1.Width = 30;
            // 
            // panel3
            // 
            this.panel3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left));
            this.panel3.Controls.Add(this.tabControl1);
            this.panel3.Location = new System.Drawing.Point(0, 24);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(248, 584);
            this.panel3.TabIndex = 27;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.Location = new System.Drawing.Point(450, 611);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(336, 16);
            this.progressBar.Step = 5;
            this.progressBar.TabIndex = 29;
            // 
            // statusLabel
            // 
            this.statusLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.statusLabel.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.statusLabel.Location = new System.Drawing.Point(36, 611);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.Size = new System.Drawing.Size(410, 16);
            this.statusLabel.TabIndex = 30;
            // 
            // toolBar1
            // 
            this.toolBar1.Appearance = System.Windows.Forms.ToolBarAppearance.Flat;
            this.toolBar1.Buttons.AddRange(new System.Windows.Forms.ToolBarButton[] {
            this.tbNewProject,
            this.tbOpenProject,
            this.tbSaveProject,
            this.tbSeperator1,
            this.tbDrawMode});
            this.toolBar1.DropDownArrows = true;
            this.toolBar1.ImageList = this.tbImageList;
            this.toolBar1.Location = new System.Drawing.Point(0, 0);
            this.toolBar1.Name = "toolBar1";
            this.toolBar1.ShowToolTips = true;
            this.toolBar1.Size = new System.Drawing.Size(810, 28);
            this.toolBar1.TabIndex = 31;
            this.toolBar1.TextAlign = System.Windows.Forms.ToolBarTextAlign.Right;
            this.toolBar1.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar1_ButtonClick);
            // 
            // tbNewProject
            // 
            this.tbNewProject.ImageIndex = 8;
            this.tbNewProject.Text = "New Project";
            // 
            // tbOpenProject
            // 
            this.tbOpenProject.ImageIndex = 5;
            this.tbOpenProject.Text = "Open Project";
            // 
            // tbSaveProject
            // 
            this.tbSaveProject.ImageIndex = 8;
            this.tbSaveProject.Text = "Save Project";
            // 
            // tbSeperator1
            // 
            this.tbSeperator1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
            // 
            // tbDrawMode
            // 
            this.tbDrawMode.DropDownMenu = this.menuDrawMode;
            this.tbDrawMode.Style = System.Windows.Forms.ToolBarButtonStyle.DropDownButton;
            this.tbDrawMode.Text = "Draw Mode";
            // 
            // menuDrawMode
            // 
            this.menuDrawMode.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
            this.menuDrawModeWireframe,
            this.menuDrawModeTextured,
            this.menuDrawModeOverlay});
            // 
            // menuDrawModeWireframe
            // 
            this.menuDrawModeWireframe.Index = 0;
            this.menuDrawModeWireframe.Text = "Wireframe";
            this.menuDrawModeWireframe.Click += new System.EventHandler(this.menuDrawModeWireframe_Click);
            // 
            // menuDrawModeTextured
            // 
            this.menuDrawModeTextured.Index = 1;
            this.menuDrawModeTextured.Text = "Textured";
            this.menuDrawModeTextured.Click += new System.EventHandler(this.menuDrawModeTextured_Click);
            // 
            // menuDrawModeOverlay
            // 
            this.menuDrawModeOverlay.Index = 2;
            this.menuDrawModeOverlay.Text = "Wireframe Overlay";
            this.menuDrawModeOverlay.Click += new System.EventHandler(this.menuDrawModeOverlay_Click);
            // 
            // HattEdWindow
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(810, 628);
            this.Controls.Add(this.toolBar1);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.progressBar);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.statusBar1);
            this.Controls.Add(this.toolHatButton3);
            this.Controls.Add(this.toolHatButton2);
            this.Controls.Add(this.toolHatButton1);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Menu = this.mainMenu;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "HattEdWindow";
            this.Text = "HattEd";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Activated += new System.EventHandler(this.HattEdWindow_Activated);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.HattEdWindow_KeyDown);
            this.Load += new System.EventHandler(this.HattEd_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.HattEdWindow_Closing);
            this.tabControl1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.OptionsGroup.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pressureSpinner)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.radiusSpinner)).EndInit();
            this.tabPage1.ResumeLayout(false);
            this.tabSurfaceMap.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numberPaintRadius)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.statusBarPanel1)).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Construction also creates the Direct3D device and shows the console. Run then blocks
			// until the window is destroyed.
			HattEdWindow sample = new HattEdWindow();

			sample.Run();
			sample = null;
		}

		/// <summary>
		/// Frame loop used instead of Application.Run. While the form exists, each pass runs input,
		/// simulation and rendering, then pumps messages with DoEvents so that the UI and its
		/// handlers stay responsive.
		/// </summary>
		public void Run()
		{
			Form form = this;
			form.Show();

			// Created turns false once the window is destroyed, for example after
			// HattEdWindow_Closing calls Application.Exit.
			while(form.Created)
			{
				// Take time for frame rate stuff
				FrameTimer.Start();

				// camera and worldManager exist only after a project is created or opened, so all
				// per-frame work waits for projectDesc.
				if (projectDesc != null)
				{
					// Process keyboad immediate input
					CheckInput();

					// Process sim
					RunSimulation();
				
					// Draw Everything.
					FullRender();
				}

				// The 1 ms sleep yields the CPU on each pass. It counts toward the measured frame
				// time, because FrameTimer brackets the whole pass.
				System.Threading.Thread.Sleep(1);

				// All WinForms handlers run here, between frames, including the mouse handlers
				// that update mousePoint and editMode.
				Application.DoEvents();

				FrameTimer.Stop();
			}

			// The device is released only after the loop exits, and screen is null afterwards.
			screen.device.Dispose();
			screen = null;
		}

		/// <summary>
		/// Applies the active tool while the 3D view has focus. The left button runs the brush or
		/// object edit, the right button turns the camera, and WASD moves it. Amounts scale with
		/// FrameTimer.LastFrameTime, so the rate of change does not depend on the frame rate.
		/// </summary>
		public void CheckInput()
		{
			keyState = IM.ReadKeyboardInput();
			mouseState = IM.ReadMouseState();

			// Nothing happens while mainView lacks focus or when no keyboard state was read.
			if (mainView.Focused && keyState != null)
			{
				Vector3 terrainHit;

				// There are different things to do, depending on mouse mode.
				if ((mouseState.GetMouseButtons()[0] != 0) && mainView.Focused)
				{
					// Raise and Carve apply time x pressure x 2. With a 0.016 s frame and pressure
					// 50, each frame applies 1.6 within radiusSpinner's radius. Each height edit
					// is followed by RefreshDeviceBuffers so that the change shows in the next
					// draw.
					if (editMode == EditMode.Raise)
					{
						worldManager.RaiseTerrain(mousePoint.X,mousePoint.Y,(float)radiusSpinner.Value,(float)FrameTimer.LastFrameTime*(float)pressureSpinner.Value*2);
						worldManager.RefreshDeviceBuffers();
					}
					else if (editMode == EditMode.Carve)
					{
						worldManager.CarveTerrain(mousePoint.X,mousePoint.Y,(float)radiusSpinner.Value,(float)FrameTimer.LastFrameTime*(float)pressureSpinner.Value*2);
						worldManager.RefreshDeviceBuffers();
					}
					else if (editMode == EditMode.Smooth)
					{
						// Smooth and Flatten apply time x 10 x pressure/100, so pressure 50 at
						// 0.016 s gives 0.08 per frame.
						worldManager.SmoothTerrain(mousePoint.X,mousePoint.Y,(float)radiusSpinner.Value,(float)FrameTimer.LastFrameTime*10.0f*((float)pressureSpinner.Value/100.0f),false);
						worldManager.RefreshDeviceBuffers();
					}
					else if (editMode == EditMode.Flatten)
					{
						// If control is held down, then we sample the height
						if (keyState[Key.LeftControl])
						{
							// Ctrl+click samples the terrain height under the pointer, with the
							// ray limited to the atmosphere's view distance. Nothing is flattened
							// on those frames.
							if (worldManager.IntersectTerrain((float)mousePoint.X,(float)mousePoint.Y,worldManager.Atmos.ViewDistance,out terrainHit))
							{
								flattenLevel = terrainHit.Y;
							}
						}
						else
						{
							worldManager.Flatten(mousePoint.X,mousePoint.Y,(float)radiusSpinner.Value,(float)FrameTimer.LastFrameTime*10.0f*((float)pressureSpinner.Value/100.0f), flattenLevel);
							worldManager.RefreshDeviceBuffers();
						}
					}
					else if (editMode == EditMode.PaintGround)
					{
						// Erase paints channel 0 and Draw paints channel 1 of the selected layer,
						// with numberPaintRadius as the brush size. Unlike the height tools,
						// painting is not followed by a buffer refresh here.
						worldManager.Paint(mousePoint.X,mousePoint.Y,(int)numberPaintRadius.Value, 0, this.layerList.SelectedIndex);
					}
					else if (editMode == EditMode.PaintOverlay1)
					{
						worldManager.Paint(mousePoint.X,mousePoint.Y,(int)numberPaintRadius.Value, 1, this.layerList.SelectedIndex);
					}
					else if (editMode == EditMode.MoveEnt)
					{
						worldManager.Scene.MoveSelectedEnts(mousePoint.X,mousePoint.Y);
					}
					else if (editMode == EditMode.RotateEnt)
					{
						// Rotation uses DirectInput mouse movement, not the pointer, at 0.01 per
						// unit. So 50 units of sideways movement turn the selected objects by 0.5
						// in yaw; Pitch mode uses vertical movement the same way.
						worldManager.Scene.RotateSelectedEnts(((float)mouseState.X)*0.01f, 0.0f,0.0f);
					}
					else if (editMode == EditMode.PitchEnt)
					{
						worldManager.Scene.RotateSelectedEnts(0.0f, ((float)mouseState.Y)*0.01f,0.0f);
					}
					else if (editMode == EditMode.RaiseLowerEnt)
					{
						// Moving the mouse up (negative Y) raises the selected objects by 0.25 per
						// unit.
						worldManager.Scene.RaiseLowerSelectedEnts(-((float)mouseState.Y)*0.25f);
					}
				}
				
				// rMouseDown is set only by a right press inside mainView, so a right drag that
				// starts elsewhere does not turn the camera.
				if ((mouseState.GetMouseButtons()[1] != 0) && mainView.Focused && rMouseDown)
				{
					// Puts the pointer back where the right press happened on every frame, so it
					// stays in place while mouse movement turns the camera.
					Cursor.Position = savedCursor;

					// Modify the camera angles
					camera.Yaw += ((float)mouseState.X)*(float)Math.PI/180 * 0.25f;
					// Each unit of movement adds a quarter degree to yaw or pitch; for example, 8
					// units turn the camera 2 degrees, about 0.035 radians.
					camera.Pitch += ((float)mouseState.Y)*(float)Math.PI/180 * 0.25f;

					// Limit the camera pitch.
					if (camera.Pitch < -Math.PI/2)
					{
						// Pitch is clamped to plus or minus pi/2, straight up or straight down, so
						// the view cannot flip over.
						camera.Pitch = -(float)Math.PI/2;
					}
					if (camera.Pitch > Math.PI/2)
					{
						camera.Pitch = (float)Math.PI/2;
					}
				}

				// Process keystrokes
				Matrix mat = new Matrix();
				// Rotation built from the camera's yaw and pitch, used below to turn the WASD
				// direction into world space.
				mat.RotateYawPitchRoll(camera.Yaw,camera.Pitch,0.0f);
				DirectX.Vector3 forceApplied = new DirectX.Vector3(0,0,0);

				// Special keys.
				if (editMode == EditMode.SelectVertices)
				{
					if (keyState[Key.UpArrow])
					{
						// Up and Down move the selected vertices by time x pressure, for example
						// 0.016 s x 50 = 0.8 per frame.
						worldManager.RaiseSelection((float)FrameTimer.LastFrameTime*(float)pressureSpinner.Value);
						worldManager.RefreshDeviceBuffers();
					}
					if (keyState[Key.DownArrow])
					{
						worldManager.RaiseSelection(-(float)FrameTimer.LastFrameTime*(float)pressureSpinner.Value);
						worldManager.RefreshDeviceBuffers();
					}
				}
				if (editMode == EditMode.SelectEnt)
				{
					if (keyState[Key.Delete])
					{
						// Delete removes the selected objects on every frame the key is held.
						worldManager.Scene.DeleteSelectedEnts();
					}
				}


				// When opposite keys are both held, S overrides W and D overrides A, because the
				// later test writes the same component.
				if (keyState[Key.W])
				{
					forceApplied.Z = 1;
				}
				if (keyState[Key.S])
				{
					forceApplied.Z = -1;
				}
				if (keyState[Key.A])
				{
					forceApplied.X = -1;
				}
				if (keyState[Key.D])
				{
					forceApplied.X = 1;
				}

				// Normalizing keeps diagonal moves as fast as straight ones. W+D gives (1,0,1),
				// normalized to about (0.71,0,0.71); times 500 x 0.016 = 8, that is about 5.7
				// units on each axis before rotation. Because the matrix includes pitch, W moves
				// along the view direction.
				if (forceApplied.Length() > 0)
				{
					forceApplied.Normalize();
					forceApplied *= (float)FrameTimer.LastFrameTime*500;
					forceApplied.TransformCoordinate(mat);
					camera.Position += forceApplied;
				}
			}
		}

		public void RunSimulation()
		{
			// Advances the world once per loop pass with the shared frame timer.
			worldManager.Update(FrameTimer);
		}

		/// <summary>
		/// Highlights the terrain inside a sphere of the given radius around hitLocation using a
		/// stencil volume, then tints those pixels red. It relies on FullRender clearing the
		/// stencil to 0 before each frame.
		/// </summary>
		public void RenderCursor(DirectX.Vector3 hitLocation,float size)
		{
			// Only if we are in the frame.
			if (!mouseInFrame)
				return;

			screen.Push();
			// Translating by hitLocation/size and then scaling by size centres the unit sphere at
			// hitLocation. For size 200 and a hit at (1000,50,400), the translation is (5,0.25,2),
			// which the scaling maps back to (1000,50,400), with radius 200.
			screen.LoadMatrix(DirectX.Matrix.Translation(hitLocation.X/size,hitLocation.Y/size,hitLocation.Z/size) * DirectX.Matrix.Scaling(size,size,size));

			// Depth writes are off, so the volume leaves the depth buffer as the terrain left it.
			screen.device.RenderState.ZBufferWriteEnable = false;
			screen.device.RenderState.StencilEnable = true;
			screen.device.RenderState.ShadeMode = ShadeMode.Flat;

			screen.device.RenderState.StencilFunction = Compare.Always;
			screen.device.RenderState.StencilZBufferFail = StencilOperation.Keep;
			screen.device.RenderState.StencilFail = StencilOperation.Keep;
			screen.device.RenderState.ReferenceStencil = 1;
			screen.device.RenderState.StencilMask = -1;
			screen.device.RenderState.StencilWriteMask = -1;
			screen.device.RenderState.StencilPass = StencilOperation.Keep;
			screen.device.RenderState.StencilZBufferFail = StencilOperation.Increment;
			screen.device.RenderState.AlphaBlendEnable = true;
			// Zero/One blending leaves the colour buffer unchanged, so these two passes write only
			// stencil.
			screen.device.RenderState.SourceBlend = Blend.Zero;
			screen.device.RenderState.DestinationBlend = Blend.One;
			// The two passes draw opposite faces of the sphere. One increments and the other
			// decrements wherever a face fails the depth test, so the counts cancel except where
			// the terrain surface cuts through the sphere, which is left at 1.
			screen.device.RenderState.CullMode = Cull.Clockwise;
			sphereMesh.DrawSubset(0);
			screen.device.RenderState.StencilPass = StencilOperation.Keep;
			screen.device.RenderState.StencilZBufferFail = StencilOperation.Decrement;
			screen.device.RenderState.CullMode = Cull.CounterClockwise;
			sphereMesh.DrawSubset(0);

			screen.device.RenderState.ShadeMode = ShadeMode.Gouraud;
			
			screen.device.RenderState.ZBufferWriteEnable = true;
			// The depth test is off, so the full-view rectangle reaches every pixel. The LessEqual
			// stencil test with reference 1 passes only where the stencil value is at least 1,
			// that is, inside the volume.
			screen.device.RenderState.ZBufferEnable = false;
			screen.device.RenderState.StencilEnable = true;
			screen.device.RenderState.FogEnable = false;
			
			screen.device.RenderState.AlphaBlendEnable = true;
			screen.device.RenderState.SourceBlend = Blend.SourceAlpha;
			screen.device.RenderState.DestinationBlend = Blend.InvSourceAlpha;
			screen.device.RenderState.ReferenceStencil = 1;
			screen.device.RenderState.StencilFunction = Compare.LessEqual;
			screen.device.RenderState.StencilPass = StencilOperation.Keep;
			// Half-transparent red (alpha 128) over the whole view, visible only where the stencil
			// test passed.
			screen.DrawRect(0,0,mainView.Width,mainView.Height,Color.FromArgb(128,255,0,0));

			// Restores depth testing and fog and turns the stencil test off again. Alpha blending
			// is left enabled.
			screen.device.RenderState.ZBufferEnable = true;
			screen.device.RenderState.StencilEnable = false;
			screen.device.RenderState.FogEnable = true;
			screen.device.RenderState.AlphaBlendEnable = true;
			screen.Pop();

		}

		/// <summary>
		/// Linear gray fog that starts at distance 100 and is full at 2000.
		/// </summary>
		public void SetupAtmosphereStates()
		{
			// Fog states.
			screen.device.RenderState.FogEnable = true;
			screen.device.RenderState.FogColor = Color.Gray;
			screen.device.RenderState.FogStart = 100;
			screen.device.RenderState.FogEnd = 2000;
			screen.device.RenderState.FogTableMode = FogMode.Linear;
		}

		/// <summary>
		/// Draws one frame: an underwater pass, the clear, the world and screen.IM, then the brush
		/// cursor, the selection rectangle and the debug text, and finally presents. Returns
		/// without drawing when the device is not usable.
		/// </summary>
		public void FullRender()
		{
			if (screen.BadDevice())
				return;

			// Set screen viewing angle
			screen.SetFov((float)(Math.PI/3.0f));
			// The field of view is set to pi/3 (60 degrees) before the frustum is rebuilt from the
			// camera position.
			screen.UpdateFrustrum(camera.Position);

			// Supports reflective water too.
			worldManager.DrawUnderwater(camera);

			// Clear buffers
			screen.device.Clear(ClearFlags.Target | ClearFlags.ZBuffer | ClearFlags.Stencil, worldManager.Atmos.FogColor, 1.0f, 0);

			// Begin scene drawing
			screen.device.BeginScene();

			// The underwater pass runs before the clear and BeginScene. The clear uses the fog
			// colour and resets the stencil to 0, which RenderCursor needs.
			worldManager.DrawAll(camera);
			screen.IM.DrawAll(screen);

			Vector3 cursorHit;
			// Shown in the debug text, to tell whether the cursor ray hit the terrain this frame.
			bool isCursorActive = false;

			// Cursor draw.
			if (mouseInFrame &&
				worldManager.IntersectTerrain((float)mousePoint.X,(float)mousePoint.Y,3000,out cursorHit) &&
				editMode != EditMode.GenericTerrain)
			{
				// Reached only when the pointer is over the view, a ray within 3000 units hits the
				// terrain, and the mode is not GenericTerrain. Modes other than the brushes below
				// draw with radius 1.
				isCursorActive = true;
				float size = 1;

				if (editMode == EditMode.Raise || 
					editMode == EditMode.Carve || 
					editMode == EditMode.Flatten ||
					editMode == EditMode.Smooth)
				{
					size = (float)radiusSpinner.Value;
				}

				else if (editMode == EditMode.PaintGround ||
						editMode == EditMode.PaintOverlay1 ||
						editMode == EditMode.PaintOverlay2 ||
						editMode == EditMode.PaintOverlay3)
				{
					// Paint brushes are measured in layer cells, with cell size = world width x
					// spacing / layer width. A 256-wide world with spacing 4 and a 512-wide layer
					// gives 2, so brush 5 draws radius 10. With no layer found, the cell size
					// stays 1.
					float cellSize = 1.0f;
					TerrainLayer layer = this.worldManager.GetLayer((string)layerList.SelectedItem);

					if (layer != null)
					{
						cellSize = this.worldManager.Width*this.worldManager.Spacing/layer.Width;
					}

					size = (float)numberPaintRadius.Value*cellSize;
				}

				RenderCursor(cursorHit,size);
			}

			// Select rectangle draw.
			if (this.mouseDown)
			{
				// Selection rectangle from the drag start to the pointer, with a second fill
				// offset by 2 pixels at each corner.
				screen.DrawRect(startDrag.X,startDrag.Y,mousePoint.X,mousePoint.Y,Color.FromArgb(64,Color.DarkBlue));
				screen.DrawRect(startDrag.X+2,startDrag.Y+2,mousePoint.X-2,mousePoint.Y-2,Color.FromArgb(64,Color.Blue));
			}

			// Here's where console.debug stuff can go.
			bool _tabDown = false;
			if (keyState != null)
				_tabDown = keyState[Key.Tab];


			// Debug drawing
			screen.device.RenderState.AlphaBlendEnable = false;
		
			// Alpha blending is turned off before the text is drawn. The frame rate is
			// 1/LastFrameTime truncated to an integer, so 0.02 s shows as 50.
			font.DrawText(null,"Framerate: "+(int)(1.0/FrameTimer.LastFrameTime)+
				"\nC down? "+_tabDown+
				"\nMouse "+mouseState.X+", "+mouseState.Y+", Buttons: " + mouseState.GetMouseButtons()[0]+
				"\n"+Directory.GetCurrentDirectory()+
				"\n"+editMode+
				"\n"+isCursorActive+
				"\nPolygon's drawn: "+screen.polygonsDrawn+
				"\nWidthxHeight: "+screen.device.Viewport.Width+"x"+screen.device.Viewport.Height, 
				ClientRectangle,
				DrawTextFormat.None,
				Color.LightGreen);

			// Tool help is drawn in a strip that starts 20 pixels above the bottom of the view.
			font.DrawText(null,ToolInfo,new Rectangle(new Point(0,this.mainView.ClientRectangle.Height-20),new Size(this.mainView.ClientRectangle.Width,10)),
				DrawTextFormat.None,Color.White);

			// End scene drawing
		
			screen.device.EndScene();
			screen.Present();
		}
		
		private void HattEd_Load(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// A node whose Tag holds a type key selects that type for the property grid and for
		/// insertion. The Cached Objects root and any other untagged node clear the selection.
		/// </summary>
		private void typeView_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			if (e.Node.Tag != null)
			{
				propertyGridObjects.SelectedObject = entTypeList.typeList[(string)e.Node.Tag];
				selectedEntType = (EntityType)entTypeList.typeList[(string)e.Node.Tag];
			}
			else
			{
				propertyGridObjects.SelectedObject = null;
				selectedEntType = null;
			}
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			if (worldManager == null)
				return;
			// Saves under the mod and project names from projectDesc, which is set whenever
			// worldManager exists.
			worldManager.SaveProject(projectDesc.ModName,projectDesc.ProjectName);
		}

		private void HattEdWindow_Activated(object sender, System.EventArgs e)
		{
			// Acquires the input devices again each time the window is activated.
			IM.Acquire();
		}

		private void HattEdWindow_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
		
		}

		private void mainView_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		private void removeButton_Click(object sender, System.EventArgs e)
		{
		
		}

		private void toolHatButton3_Load(object sender, System.EventArgs e)
		{
		
		}

		private void mainView_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Take care of right mouse dragging.
			if (e.Button == MouseButtons.Right)
			{
				// Remembers where the pointer was so that CheckInput can hold it there while the
				// camera turns. Cursor.Hide here is balanced by Cursor.Show on right release.
				rMouseDown = true;
				savedCursor = Cursor.Position;
				Cursor.Hide();
			}

			if (e.Button == MouseButtons.Left)
			{
				if (editMode == EditMode.SelectVertices ||
					editMode == EditMode.SelectEnt)
				{
					// Starts a drag; FullRender draws the rectangle while this flag is true.
					mouseDown = true;

					// Invoke a drag selection.
					startDrag.X = e.X;
					startDrag.Y = e.Y;

					if (editMode == EditMode.SelectVertices)
					{
						// Test of the selection speed.
						HPTimer raytime = new HPTimer();
						Vector3 terrainHit;

						raytime.Start();

						worldManager.IntersectTerrain((float)e.X,(float)e.Y,1000,out terrainHit);

						raytime.Stop();
					}
				}
			}

			if (e.Button == MouseButtons.Left && editMode == EditMode.MoveEnt)
			{
				// A press in Move mode moves the selection to the pointer at once, and holding the
				// button keeps moving it through CheckInput.
				worldManager.Scene.MoveSelectedEnts(e.X,e.Y);
			}
		}


		/// <summary>
		/// Ends right drags, places an object in Insert mode, and turns a left drag in a select
		/// mode into a screen-space frustum that selects vertices or objects.
		/// </summary>
		private void mainView_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			bool footTrig = true;
			if (e.Button == MouseButtons.Right)
			{
				this.rMouseDown = false;
				Cursor.Show();
			}

			Vector3 terrainHit;

			// Add Entity
			if (e.Button == MouseButtons.Left)
			{
				if (editMode == EditMode.AddEnt)
				{
					// An object is added only if a ray within 3000 units hits the terrain and a
					// type is selected.
					if (worldManager.IntersectTerrain((float)e.X,(float)e.Y,3000,out terrainHit) && selectedEntType != null &&footTrig)
					{
						// Add an entity.
						worldManager.Scene.AddEnt(selectedEntType,terrainHit);
					}
				}
			}

			if (e.Button == MouseButtons.Left)
			{
				// Invoke a drag selection.
				if (editMode == EditMode.SelectVertices ||
					editMode == EditMode.SelectEnt)
				{
					mouseDown = false;
				
					// Invoke a drag selection.
					endDrag.X = e.X;
					endDrag.Y = e.Y;

					// Corners are swapped so that startDrag is top-left. A drag from (300,200) to
					// (100,250) becomes (100,200) to (300,250).
					if (endDrag.Y < startDrag.Y)
					{
						int temp = startDrag.Y;
						startDrag.Y = endDrag.Y;
						endDrag.Y = temp;
					}
					if (endDrag.X < startDrag.X)
					{
						int temp = startDrag.X;
						startDrag.X = endDrag.X;
						endDrag.X = temp;
					}
					// Fix an OpenGL rendering bug when the rectangle
					// is too small.
					if (endDrag.X == startDrag.X)
					{
						// A click without movement gives a zero-sized box. Growing it by one
						// pixel, for example to (50,60)-(51,61), keeps the frustum from being
						// empty.
						endDrag.X += 1;
					}
					if (endDrag.Y == startDrag.Y)
					{
						endDrag.Y += 1;
					}

					if (editMode == EditMode.SelectVertices)
					{
						// Shift adds to the vertex selection, Ctrl removes from it, and a plain
						// drag replaces it. Shift wins when both keys are held.
						if ((keyState[Key.LeftShift]) && (footTrig))
						{
							worldManager.AddSelectVertices(
								new Frustrum(screen.device,
								camera.Position,
								startDrag.X,startDrag.Y,
								endDrag.X,endDrag.Y));
						}
						else
						{
							if ((keyState[Key.LeftControl]) && (footTrig))
							{
								worldManager.DeleteSelectVertices(
									new Frustrum(screen.device,
									camera.Position,
									startDrag.X,startDrag.Y,
									endDrag.X,endDrag.Y));
							}
							else
							{
								worldManager.SelectVertices(
									new Frustrum(screen.device,
									camera.Position,
									startDrag.X,startDrag.Y,
									endDrag.X,endDrag.Y));
							}
						}
					}
					else if (editMode == EditMode.SelectEnt)
					{
						// Object selection has no add or remove modifiers; each drag passes a new
						// frustum to SelectEnt.
						worldManager.Scene.SelectEnt(
							new Frustrum(screen.device,
							camera.Position,
							startDrag.X,startDrag.Y,
							endDrag.X,endDrag.Y));
					}
				}
			}
		}

		private void mainView_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			mousePoint.X = e.X;
			mousePoint.Y = e.Y;
		}

		private void mainView_Load(object sender, System.EventArgs e)
		{
		
		}

		private void btnImportObjectList_Click(object sender, System.EventArgs e)
		{
		
			FileLib.INI.ReadString(
				"F:\\velvomex\\game\\maps\\canyon.ini",
				"map",
				"heightmap");

			string curDir = Directory.GetCurrentDirectory();

			OpenFileDialog fileDlg = new OpenFileDialog();

			fileDlg.AddExtension = true;
			fileDlg.CheckFileExists = true;
			fileDlg.DefaultExt = ".mob";
			fileDlg.DereferenceLinks = true;
			fileDlg.Filter = "MOB files (*.mob)|*.mob|All files (*.*)|*.*";

			// Determine if the user has selected a file.
			DialogResult result = fileDlg.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				// The file dialog can change the working directory, so the directory is restored
				// both after a successful pick and after a cancel.
				Directory.SetCurrentDirectory(curDir);

				entTypeList = new EntityTypeList();
				entTypeList.ImportListFromMOB(fileDlg.FileName);
				// Only the root node's children are cleared before FillTreeView adds the types
				// from the new list.
				typeView.Nodes[0].Nodes.Clear();
				entTypeList.FillTreeView(typeView);
				typeView.ExpandAll();
			}

			Directory.SetCurrentDirectory(curDir);
		}

		private void tabControl1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Tab 0 is Terrain and tab 1 is Objects, in the order the pages were added. Selecting
			// Texturing leaves the mode unchanged.
			if (tabControl1.SelectedIndex == 1)
			{
				editMode = EditMode.GenericObject;
				RefreshToolbarButtons();
			}
			if (tabControl1.SelectedIndex == 0)
			{
				propertyGridTerrain.SelectedObject = this.worldManager;
				editMode = EditMode.GenericTerrain;
				RefreshToolbarButtons();
			}
		}


		private void tabObjectButton_Click(object sender, System.EventArgs e)
		{
			// Switches to the first page, the Terrain tab.
			tabControl1.SelectedTab = tabControl1.TabPages[0];
			tabControl1.SelectedIndex = 0;

			this.tabControl1.Refresh();
			RefreshToolbarButtons();
		}

		private void tabSelectTerrainButton_Click(object sender, System.EventArgs e)
		{
			tabControl1.SelectedTab = tabControl1.TabPages[1];
			tabControl1.SelectedIndex = 1;
			this.tabControl1.Refresh();
			RefreshToolbarButtons();
		}

		private void tbSelectVertices_Click(object sender, System.EventArgs e)
		{
			// Vertex selection also switches terrain drawing to wireframe, and choosing another
			// tool does not switch it back.
			worldManager.DrawMode = FillMode.WireFrame;

			editMode = EditMode.SelectVertices;
			ToolInfo = "Select and modify vertices. Up/Down arrows raise and lower vertices. Shift-Click to add vertices, Control-Click to remove.";
		}


		private void tbCarve_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.Carve;
			ToolInfo = "Carves into terrain on left click.";
		}

		private void tbRaise_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.Raise;
			ToolInfo = "Raises terrain on left click.";
		}

		private void tbSmooth_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.Smooth;
			ToolInfo = "Smooths terrain on left click.";
		}

		private void tbFlatten_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.Flatten;
			ToolInfo = "Flattens an area.";
		}

		private void menuItem14_Click(object sender, System.EventArgs e)
		{
			// This is for importing a heightmap into a map.
			string curDir = Directory.GetCurrentDirectory();

			OpenFileDialog fileDlg = new OpenFileDialog();

			fileDlg.AddExtension = true;
			fileDlg.CheckFileExists = true;
			fileDlg.DefaultExt = ".bmp";
			fileDlg.DereferenceLinks = true;
			fileDlg.Filter = "Bitmap files (*.bmp)|*.bmp|All files (*.*)|*.*";

			// Determine if the user has selected a file.
			DialogResult result = fileDlg.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				Directory.SetCurrentDirectory(curDir);
				// Imports the chosen bitmap as a heightmap into the current world, after the
				// working directory is restored.
				worldManager.ImportHeightmap(fileDlg.FileName);
			}

			Directory.SetCurrentDirectory(curDir);
		}

		private void tbAddEnt_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.AddEnt;
		}

		private void tbSelectEnts_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.SelectEnt;
		}

		private void tbMoveEnt_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.MoveEnt;
		}

		private void tbRaiseLower_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.RaiseLowerEnt;
		}

		private void RefreshToolbarButtons()
		{

		}

		private void tbPitchEnt_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.PitchEnt;
		}

		private void tbRotateEnt_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.RotateEnt;
		}

		private void btnAddType_Click(object sender, System.EventArgs e)
		{
			string curdir = Directory.GetCurrentDirectory();

			OpenFileDialog file = new OpenFileDialog();
			file.AddExtension = true;
			file.CheckFileExists = true;
			file.DefaultExt = ".ini";
			file.DereferenceLinks = true;
			file.Filter = "INI files (*.ini)|*.ini|All files (*.*)|*.*";

			// Determine if the user has selected a file.
			DialogResult result = file.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				Directory.SetCurrentDirectory(curdir);

				// Take out the path.
				string fileName = file.FileName;

				// Get rid of the current directory.
				fileName = fileName.Replace(curdir.Substring(0,curdir.LastIndexOf(Path.DirectorySeparatorChar)),"..\\");

				// The parent of the working directory is replaced by a ..\ prefix. With working
				// directory D:\ed\bin and a pick of D:\ed\types\tree.ini, the result is
				// ..\\types\tree.ini. A path outside that parent stays absolute.
				entTypeList.AddType(fileName);
				entTypeList.FillTreeView(typeView);
				typeView.ExpandAll();
			}

			Directory.SetCurrentDirectory(curdir);
		}

		private void btnRemoveType_Click(object sender, System.EventArgs e)
		{
			// Only a type's node (not the root, a group or no node) names a type to remove.
			if (typeView.SelectedNode == null || typeView.SelectedNode.Tag == null)
				return;
			// Remove all entitys of that type
			worldManager.Scene.DeleteEntsOfType((EntityType)entTypeList.typeList[(string)typeView.SelectedNode.Tag]);
			// The type is looked up before it is removed from typeList, and objects of that type
			// leave the scene first.
			entTypeList.typeList.Remove((string)typeView.SelectedNode.Tag);
			typeView.Nodes[0].Nodes.Clear();
			entTypeList.FillTreeView(typeView);
			typeView.ExpandAll();
		}

		private void tabSurfaceMap_Click(object sender, System.EventArgs e)
		{
		
		}

		private void ImportObjects_Click(object sender, System.EventArgs e)
		{
			string curDir = Directory.GetCurrentDirectory();

			OpenFileDialog fileDlg = new OpenFileDialog();

			fileDlg.AddExtension = true;
			fileDlg.CheckFileExists = true;
			fileDlg.DefaultExt = ".mob";
			fileDlg.DereferenceLinks = true;
			fileDlg.Filter = "MOB files (*.mob)|*.mob|All files (*.*)|*.*";

			// Determine if the user has selected a file.
			DialogResult result = fileDlg.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				Directory.SetCurrentDirectory(curDir);
				entTypeList = new EntityTypeList();
				// Starts from an empty type list and lets ImportMOB fill it, passing along the
				// world and the screen.
				entTypeList.ImportMOB(fileDlg.FileName,worldManager,screen);
				typeView.Nodes[0].Nodes.Clear();
				entTypeList.FillTreeView(typeView);
				typeView.ExpandAll();
			}
			Directory.SetCurrentDirectory(curDir);
		}

		private void tbPaintGround_Click(object sender, System.EventArgs e)
		{
			// Erase button; CheckInput paints channel 0 of the selected layer.
			editMode = EditMode.PaintGround;
		}

		private void tbPaintRoad_Click(object sender, System.EventArgs e)
		{
			// Draw button; CheckInput paints channel 1 of the selected layer.
			editMode = EditMode.PaintOverlay1;
		}

		private void numberPaintRadius_ValueChanged(object sender, System.EventArgs e)
		{
		
		}

		private void tbPaintOverlay2_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.PaintOverlay2;
		}

		private void tbPaintOverlay3_Click(object sender, System.EventArgs e)
		{
			editMode = EditMode.PaintOverlay3;
		}

		private void btnGenerateSurfaceMap_Click(object sender, System.EventArgs e)
		{
			worldManager.GenerateSurfaceMap();
		}

	
		private void scatterObjects_Click(object sender, System.EventArgs e)
		{
			frmScatterObjects scatterForm = new frmScatterObjects();

			scatterForm.ShowDialog(this);

			// An amount of 0 from the dialog means nothing is scattered. Otherwise, Scene.Scatter
			// spreads the selected type over the terrain.
			if (scatterForm.amount == 0)
				return;

			worldManager.Scene.Scatter(selectedEntType,scatterForm.amount);
		}

		private void toolHatButton1_Click(object sender, System.EventArgs e)
		{
			NewProjectForm form = new NewProjectForm();
			if(form.ShowDialog() == DialogResult.OK)
			{
				// projectDesc is assigned before NewProject, because NewProject reads its width,
				// height and spacing.
				projectDesc = form.Desc;
				this.NewProject(form.Desc.ProjectName);
			}
		}

		private void toolHatButton2_Click(object sender, System.EventArgs e)
		{
			OpenProject form = new OpenProject();
			if(form.ShowDialog() == DialogResult.OK)
			{
				// A ProjectDesc is built from the chosen names before the world is loaded, so that
				// later saves know where to write.
				projectDesc = new ProjectDesc(form.modName,form.projectName);
				this.OpenProject(form.modName,form.projectName);
			}
		}

		private void toolHatButton3_Click(object sender, System.EventArgs e)
		{
			if (worldManager == null)
				return;
			worldManager.SaveProject(projectDesc.ModName,projectDesc.ProjectName);
		}

		private void toolBar1_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			// Buttons are told apart by their Text, so changing a button's text in the designer
			// changes which branch runs.
			if (e.Button.Text == "New Project")
			{
				NewProjectForm form = new NewProjectForm();
				if (form.ShowDialog() == DialogResult.OK)
				{
					projectDesc = form.Desc;
					this.NewProject(form.Desc.ProjectName);
					// Forces a collection after a new world has replaced the previous one.
					System.GC.Collect();
				}
			}
			else if (e.Button.Text == "Open Project")
			{
				OpenProject form = new OpenProject();
				if (form.ShowDialog() == DialogResult.OK)
				{
					projectDesc = new ProjectDesc(form.modName,form.projectName);
					this.OpenProject(form.modName,form.projectName);
					System.GC.Collect();
				}
			}
			else if (e.Button.Text == "Save Project" && worldManager != null)
			{
				// Save is ignored until a world exists.
				worldManager.SaveProject(projectDesc.ModName,projectDesc.ProjectName);
			}
		}

		private void menuImportObjectsXML_Click(object sender, System.EventArgs e)
		{
			string curDir = Directory.GetCurrentDirectory();

			OpenFileDialog fileDlg = new OpenFileDialog();

			fileDlg.AddExtension = true;
			fileDlg.CheckFileExists = true;
			fileDlg.DefaultExt = ".bmp";
			fileDlg.DereferenceLinks = true;
			fileDlg.Filter = "MB2 files (*.mb2)|*.mb2|All files (*.*)|*.*";

			// Determine if the user has selected a file.
			DialogResult result = fileDlg.ShowDialog(this);
			if (result == DialogResult.OK)
			{
				Directory.SetCurrentDirectory(curDir);
				// Loads object placements from the chosen MB2 file into the world using
				// entTypeList, then rebuilds the tree from that list.
				worldManager.LoadObjects(fileDlg.FileName,entTypeList);
				typeView.Nodes[0].Nodes.Clear();
				entTypeList.FillTreeView(typeView);
				typeView.ExpandAll();
			}
			Directory.SetCurrentDirectory(curDir);
		}

		private void mnuAtmosphere_Click(object sender, System.EventArgs e)
		{
			if (worldManager == null)
				return;

			// Modeless dialog over the world's Atmos settings. Setting Owner keeps it above the
			// editor window.
			AtmosphereDialog dlg = new AtmosphereDialog(worldManager.Atmos);
			dlg.Owner = this;
			dlg.Show();
		}

		private void rdNone_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void rdSelectVertices_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void rdNone_Click(object sender, System.EventArgs e)
		{
			// GenericTerrain also stops FullRender from drawing the brush cursor.
			editMode = EditMode.GenericTerrain;
			ToolInfo = "No tool selected.";
		}

		// Invoke the AddLayerForm and get information for a new layer. add it
		// to the world manager.
		private void btnAddLayer_Click(object sender, System.EventArgs e)
		{
			AddLayerForm form = new AddLayerForm(screen,worldManager);
			form.ShowDialog(this);

			// If null is returned, the user pressed cancel.
			if (form.Result == null)
				return;

			// The name is added to layerList before AddLayer runs. The list holds layer names,
			// which GetLayer and RemoveLayer use for lookup.
			layerList.Items.Add(form.Result.Name);
			worldManager.AddLayer(form.Result);
		}

		private void btnRemoveLayer_Click(object sender, System.EventArgs e)
		{
			// Removes the layer by its selected name, the world's copy first and then the list
			// entry.
			worldManager.RemoveLayer((string)layerList.SelectedItem);
			layerList.Items.Remove(layerList.SelectedItem);
		}

		private void layerList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Shows the selected layer, looked up by its name, in the layer property grid.
			layerProperties.SelectedObject = worldManager.GetLayer((string)layerList.SelectedItem);
		}

		private void buttonLayerUp_Click(object sender, System.EventArgs e)
		{
			// The name is kept because SyncLayerList rebuilds the list in the world's new order.
			// Selecting the name again keeps the moved layer selected, so repeated clicks keep
			// moving it.
			string layerID = (string)layerList.SelectedItem;
			this.worldManager.MoveLayerUp(layerID);
			this.worldManager.SyncLayerList(this.layerList);
			layerList.SelectedItem = layerID;
		}

		private void buttonLayerDown_Click(object sender, System.EventArgs e)
		{
			string layerID = (string)layerList.SelectedItem;
			// Same as moving up, in the other direction.
			this.worldManager.MoveLayerDown(layerID);
			this.worldManager.SyncLayerList(this.layerList);
			layerList.SelectedItem = layerID;
		}

		private void HattEdWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Under Mono, Application.Exit closes the open forms again, which raises Closing
			// again: the work is done the first time only.
			if (closing)
				return;
			// Application.Exit leads to the window being destroyed, so Run's loop sees Created as
			// false and disposes the device.
			closing = true;

			Application.Exit();
		}

		private void mainView_MouseEnter(object sender, System.EventArgs e)
		{
			// Controls the brush cursor: FullRender and RenderCursor draw it only while the
			// pointer is over the view.
			mouseInFrame = true;
		}

		private void mainView_MouseLeave(object sender, System.EventArgs e)
		{
			mouseInFrame = false;
		}

		private void menuItem6_Click(object sender, System.EventArgs e)
		{
			frmScatterObjects form = new frmScatterObjects();
			form.Show();
		}

		/// <summary>
		/// Keyboard shortcuts on key release: Space, Return and M set the mode directly, and the
		/// radio buttons are not updated to match.
		/// </summary>
		private void mainView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			if (e.KeyCode == System.Windows.Forms.Keys.Space)
			{
				editMode = EditMode.GenericObject;
			}
			if (e.KeyCode == System.Windows.Forms.Keys.Return)
			{
				editMode = EditMode.SelectEnt;
			}
			if (e.KeyCode == System.Windows.Forms.Keys.M)
			{
				editMode = EditMode.MoveEnt;
			}
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			// The Generate Lightmap button calls GenerateShadowMap.
			this.worldManager.GenerateShadowMap();
		}

		private void rdFlatten_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void menuItem1_Click(object sender, System.EventArgs e)
		{
		
		}

		private void menuExpandMap_Click(object sender, System.EventArgs e)
		{
			// Invoke a resize dialog to get dimensions.
			ResizeMap dialog = new ResizeMap(worldManager);
			// Modal resize dialog that is given the current world.
			dialog.ShowDialog();
		}

		private void mainView_Paint_1(object sender, System.Windows.Forms.PaintEventArgs e)
		{
		
		}

		private void menuDrawModeWireframe_Click(object sender, System.EventArgs e)
		{
			// The draw-mode menu sets the fill mode the world draws with.
			this.worldManager.DrawMode = FillMode.WireFrame;
		}

		private void menuDrawModeTextured_Click(object sender, System.EventArgs e)
		{
			this.worldManager.DrawMode = FillMode.Solid;
		}

		private void menuDrawModeOverlay_Click(object sender, System.EventArgs e)
		{
			this.worldManager.DrawMode = FillMode.Solid;
		}
	}
}
