/*
 * Shows a borderless preview window for the DWG template files found under a configured folder,
 * with four tabs: the drawing itself, its file dependencies, its text styles and its dimension
 * styles. On load the folder is scanned recursively into a combo box, and the selected file is
 * read into a Teigha Database, rendered through a GDI graphics device bound to a panel, and has
 * its style and dependency tables copied into list views. Two sample drawings next to the
 * executable are loaded into their own databases and devices, and clicking a style in a list
 * applies it to every matching entity there so the preview panel shows the effect. Mouse drag pans
 * and the wheel zooms the main view, and each device redraws from its panel's Paint handler.
 */
using System;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.GraphicsInterface;
using Teigha.GraphicsSystem;
using Teigha.Runtime;
using Teigha.Geometry;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using DevComponents.DotNetBar;

namespace QualeVio.DWG
{
    public class DwgPreview : Form
    {
        /// <summary>
        /// Win32 DwmEnableComposition from the Desktop Window Manager library; the argument selects
        /// whether composition is turned on or off.
        /// </summary>
        [DllImport("dwmapi.dll", EntryPoint = "DwmEnableComposition")]
        protected static extern uint Win32DwmEnableComposition(uint uCompositionAction);
        
        /// <summary>
        /// Passing 0 asks the Desktop Window Manager to turn desktop composition off.
        /// </summary>
        private  void DisableAero()
        {
            Win32DwmEnableComposition(0);
        }

        /// <summary>
        /// Holds the path of the drawing being opened; OpenFile copies the combo box text into its
        /// FileName and reads that value back.
        /// </summary>
        private OpenFileDialog openFileDialog = new OpenFileDialog();
        /// <summary>
        /// Teigha runtime services; the constructor creates them and installs the host services
        /// before any Database is built in Load.
        /// </summary>
        Services dd;
        /// <summary>
        /// GDI surface on the drawing panel whose HDC is handed to the main graphics device; the
        /// two lines that follow hold that device and the database it draws.
        /// </summary>
        Graphics graphics;
        LayoutHelperDevice helperDevice;
        Database database;
        LayoutManager lm;
        /// <summary>
        /// True between mouse down and mouse up on the drawing tab; while set, mouse moves pan the
        /// view and location holds the last pointer position.
        /// </summary>
        bool canPan = false;
        Point location;
        /// <summary>
        /// Four-tab container; tab indices 0 to 3 (drawing, dependencies, text styles, dim styles)
        /// are fixed by CreateContainer and used by index throughout.
        /// </summary>
        private DevComponents.DotNetBar.TabControl Container = new DevComponents.DotNetBar.TabControl();
        /// <summary>
        /// Surface, device and sample database for the text style preview; the three Dim fields
        /// below play the same role for dimension styles.
        /// </summary>
        Graphics TextGraphics;
        LayoutHelperDevice TextHelperDevice;
        Database TextDatabase;
        Graphics DimGraphics;
        LayoutHelperDevice DimHelperDevice;
        Database DimDatabase;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// True while the title label is held down; point is the press position in label
        /// coordinates used to drag the borderless form.
        /// </summary>
        bool isMove;
        Point point;
        ListView listView1;
        ColumnHeader ColID;
        ColumnHeader ColFeature;
        ColumnHeader ColFileName;
        ColumnHeader ColFoundPath;
        ColumnHeader ColFullFileName;
        ColumnHeader ColFingerprintGuid;
        ColumnHeader ColVersionGuid;
        ColumnHeader ColTimeStamp;
        ColumnHeader ColFileSize;
        ColumnHeader ColAffectsGraphics;
        ColumnHeader ColReferenceCount;

        ListView TextStyleView;
        ColumnHeader TextStyleID;
        ColumnHeader TextStyleName;
        Panel TextStyleArea;

        /// <summary>
        /// Name of the text style last clicked in TextStyleView; Ctrl+C in that list copies it to
        /// the clipboard.
        /// </summary>
        public string CurrentTextStyle;

        ListView DimStyleView;
        ColumnHeader DimStyleID;
        ColumnHeader DimStyleName;
        Panel DimStyleArea;

        /// <summary>
        /// Name of the dimension style last clicked in DimStyleView; copied by Ctrl+C in that list.
        /// </summary>
        public string CurrentDimStyle;
        public Panel DwgArea;
        public ComboBox AllDwgFile;

        public DwgPreview()
        {
            // Builds all controls first, because the handlers hooked below reach
            // Container.Tabs[0].AttachedControl, which InitializeComponent assigns.
            InitializeComponent();
                        

            dd = new Services();
            // Host services must be in place before any Database is constructed; OpenFile and the
            // sample loaders all create databases after this.
            HostApplicationServices.Current = new HostAppServ(dd);

            this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.Form1_MouseWheel);
            Load += new System.EventHandler(this.DwgPreview_Load);
            Paint += new System.Windows.Forms.PaintEventHandler(this.DwgPreview_Paint);
            FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DwgPreview_FormClosing);

            // Pan handlers go on the tab 0 panel rather than the form, so dragging pans only while
            // the drawing tab's panel receives the mouse.
            Container.Tabs[0].AttachedControl.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DwgPreview_MouseMove);
            Container.Tabs[0].AttachedControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DwgPreview_MouseDown);
            Container.Tabs[0].AttachedControl.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DwgPreview_MouseUp);

        }

        /// <summary>
        /// Depth-first walk: every .dwg in a directory is added before its subdirectories are
        /// visited, so Res lists each folder's files ahead of those in nested folders. The
        /// extension is lowercased, so ".DWG" and ".Dwg" match too. A directory that cannot be
        /// listed throws out of the whole walk.
        /// </summary>
        public void SearchAllDwgFile(string path,List<string> Res)
        {
            DirectoryInfo Dir = new DirectoryInfo(path);
            FileInfo[] directFile = Dir.GetFiles();
            for(int i=0;i<directFile.Length;i++)
            {
                if(directFile[i].Extension.ToLower()==".dwg")
                {
                    Res.Add(directFile[i].FullName);
                }
            }

            DirectoryInfo[] Dirs = Dir.GetDirectories();
            for (int i = 0; i < Dirs.Length; i++)
            {
                SearchAllDwgFile(Dirs[i].FullName, Res);
            }
        }

        // Add the list of DWG-file to the combo box
        public bool SearchAllDwgFile()
        {
            // An empty or missing template path returns false without touching the combo box,
            // which makes Load show a message and close the form.
            string path = ConvertNodeToControl._DwgTemplatePath;
            if (path == "" || !Directory.Exists(path))
                return false;
            List<string> Reses = new List<string>();
            SearchAllDwgFile(path, Reses);
            for(int i=0;i<Reses.Count;i++)
            {
                AllDwgFile.Items.Add(Reses[i]);
            }
            // Items are added before this check, so an empty result leaves the combo box empty and
            // returns false.
            if (Reses.Count == 0)
                return false;
            // SelectedIndex is set before the handler is attached, so selecting the first file
            // here does not trigger OpenFile; Load opens it explicitly.
            AllDwgFile.SelectedIndex = 0;
            AllDwgFile.SelectedIndexChanged += new System.EventHandler(AllDwgFile_SelectedIndexChanged);
            return true;
        }

        /// <summary>
        /// Switching files disposes the current device and surface before OpenFile builds new ones
        /// for the chosen drawing.
        /// </summary>
        private void AllDwgFile_SelectedIndexChanged(object sender,EventArgs e)
        {
            //Destroy Current Dwg;
            if (helperDevice != null)
                helperDevice.Dispose();
            if (graphics != null)
                graphics.Dispose();
            OpenFile();
        }

        // Applies the given text and dim styles to all entities of the database
        public void ApplyStyle(Database pDb, ObjectId? TextStyleId, ObjectId? DimStyle)
        {
            // Visits every block table record, so model space, each paper space layout and every
            // block definition are all covered. A null style id skips that style, letting callers
            // apply only text or only dimension styles in one pass.
            using (BlockTable bt = pDb.BlockTableId.GetObject(OpenMode.ForRead) as BlockTable)
            {
                foreach (ObjectId btrId in bt)
                {
                    using (BlockTableRecord btr = btrId.GetObject(OpenMode.ForRead) as BlockTableRecord)
                    {
                        foreach (ObjectId id in btr)
                        {
                               if (TextStyleId != null)
                            {
                                ApplyTextStyle(id, TextStyleId);
                            }

                            if (DimStyle != null)
                            {
                                ApplyDimStyle(id, DimStyle);
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the entity for write with openErased false and forceOpenOnLockedLayer true, so
        /// entities on locked layers are also restyled. Only objects whose runtime class is exactly
        /// AcDbMText or AcDbText are changed; every other entity is left as is. TextStyleId must
        /// hold a value, which ApplyStyle guarantees by checking for null first.
        /// </summary>
        public void ApplyTextStyle(ObjectId id,ObjectId? TextStyleId)
        {
            using (Entity entity = id.GetObject(OpenMode.ForWrite, false, true) as Entity)
            {
                string str = entity.GetRXClass().Name;
                if (str == "AcDbMText")
                {                    
                        (entity as MText).TextStyleId = TextStyleId.Value;
                }else if (str == "AcDbText")
                {
                        (entity as DBText).TextStyleId = TextStyleId.Value;                    
                }
            }
        }

        /// <summary>
        /// The class name is lowercased before comparison, and only rotated and three-point angular
        /// dimensions get the new style; aligned, radial and other dimension types are not matched.
        /// Dimid must hold a value, as checked in ApplyStyle.
        /// </summary>
        public void ApplyDimStyle(ObjectId id, ObjectId? Dimid)
        {
            using(Entity entity=id.GetObject(OpenMode.ForWrite,false,true) as Entity)
            {
                string str = entity.GetRXClass().Name.ToLower();
                if(str=="acdbrotateddimension"||str  =="acdb3pointangulardimension")
                {
                    (entity as Dimension).DimensionStyle = Dimid.Value;
                }
            }
        }


    /// <summary>
    /// Releasing any button ends panning.
    /// </summary>
    private void DwgPreview_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            canPan = false;
        }

        private void DwgPreview_MouseDown(object sender, MouseEventArgs e)
        {
            // Any button starts panning; location anchors the first delta measured in MouseMove.
            canPan = true;
            location = e.Location;
        }

        private void DwgPreview_MouseMove(object sender, MouseEventArgs e)
        {
            if (canPan)
            {
                // Each move pans by the pixel delta since the previous event, then resets the
                // anchor, so deltas never accumulate. Example: anchor (100,100), pointer at
                // (104,97) pans by (4,-3) and makes (104,97) the new anchor.
                using (Teigha.GraphicsSystem.View v = helperDevice.ActiveView)
                {
                    dolly(v, e.Location.X - location.X, e.Location.Y - location.Y);
                    location = e.Location;
                    // Invalidating the form raises Paint, which calls helperDevice.Update to
                    // redraw the moved view.
                    this.Invalidate();
                }
            }
        }

        private void DwgPreview_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Frees the main drawing's surface, device and layout manager; the sample previews are
            // freed separately by ReleaseText and ReleaseDim.
            Release();
        }

        private void DwgPreview_Paint(object sender, PaintEventArgs e)
        {
            if (helperDevice != null)
            {
                try
                {
                    // Update renders the device straight into the panel window; nothing is drawn
                    // with e.Graphics.
                    helperDevice.Update();
                }
                catch(System.Exception ex)
                {
                    // A failed render writes the exception text onto the panel surface at
                    // (150,150) instead of throwing out of the Paint handler.
                    graphics.DrawString(ex.ToString(), new Font("Arial", 16), new SolidBrush(Color.Black), new PointF(150, 150));
                }
            }
        }

        private void DwgPreview_Load(object sender, EventArgs e)
        {

            // No configured folder or no .dwg files found: shows the message and closes before any
            // database is created.
            if(!SearchAllDwgFile())
            {
                MessageBox.Show(this, "未指定图框文件搜索路径");
                this.Close();
                return;
            }

            // The chosen drawing is opened first, so it becomes the working database; the sample
            // style databases are loaded after it.
            OpenFile();
            // Creates two external database for the previews of the
            // Text and Dim styles

            InitialTextStyleDatabase();
            InitialDimStyleDatabase();
        }

        // Convenience function to do a simple pan operation
        private void dolly(Teigha.GraphicsSystem.View pView, int x, int y)
        {
            // The pixel delta is negated and mapped back through the inverse of screen times
            // projection into view space. Being a vector, it picks up no translation, so moving
            // the pointer 5 pixels right dollies the camera by the view-space length of 5 pixels
            // to the left.
            Vector3d pan = new Vector3d(-x, -y, 0);
            pan = pan.TransformBy((pView.ScreenMatrix * pView.ProjectionMatrix).Inverse());
            pView.Dolly(pan);
        }

        // Mousewheel event to zoom the dwg-display
        private void Form1_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            using (Teigha.GraphicsSystem.View v = helperDevice.ActiveView)
            {
                // Converts the view position to device pixels so the pointer's offset from it can
                // be measured.
                Point3d p = v.Position;
                p = p.TransformBy(v.WorldToDeviceMatrix);
                int nX = (int)p.X;
                int nY = (int)p.Y;

                int xmove = e.X - nX;
                int ymove = e.Y - nY;

                // Zoom about the pointer: shift by the pointer's offset, scale, then shift back by
                // the same pixel offset so the drawing point under the pointer stays roughly where
                // it was. Example: pointer (400,300), view position at (300,200) gives offsets
                // (100,100), so the view shifts by (-100,-100), zooms, then shifts by (100,100).
                dolly(v, -xmove, -ymove);
                // Scroll up multiplies by 1/0.9 (about 1.111) and scroll down by 0.9, so one notch
                // each way returns the view to its original scale.
                v.Zoom(e.Delta > 0 ? 1.1111111111111112 : 0.9);
                dolly(v, xmove, ymove);

                this.Invalidate();
            }
        }

        // Add external dependencies of a drawing to the listview
        private void FindDepends()
        {
            // Rebuilds the dependency list from scratch each time a drawing is opened.
            listView1.Items.Clear();
            FileDependencyManager FDM = database.FileDependencyManager;
            if (FDM != null)
            {
                FDM.IteratorInitialize(string.Format(""), false, false, true);

                int nIdx = 0;
                // IteratorNext yields entry indices and returns 0 when no entries remain, which
                // ends the loop.
                while ((nIdx = FDM.IteratorNext) != 0)
                {
                    FileDependencyInfo FDI = FDM.GetEntry(nIdx);

                    // Subitems are added in the same order as the eleven columns created in
                    // CreateFileDepends: index, feature, names, paths, GUIDs, timestamp, size,
                    // graphics flag and reference count.
                    ListViewItem it = new ListViewItem(FDI.Index.ToString());
                    it.SubItems.Add(FDI.Feature);
                    it.SubItems.Add(FDI.FileName);
                    it.SubItems.Add(FDI.FoundPath);
                    it.SubItems.Add(FDI.FullFileName);
                    it.SubItems.Add(FDI.FingerprintGuid);
                    it.SubItems.Add(FDI.VersionGuid);
                    it.SubItems.Add(FDI.TimeStamp.ToString());
                    it.SubItems.Add(FDI.FileSize.ToString());
                    it.SubItems.Add(FDI.IsAffectsGraphics.ToString());
                    it.SubItems.Add(FDI.ReferenceCount.ToString());
                    listView1.Items.Add(it);
                }
            }
        }

        // Fills in all the TextStyles in the drawing in the listview
        public void DumpTextStyles()
        {
            // Cleared and refilled per opened drawing, so the list always shows the current
            // database's text styles.
            TextStyleView.Items.Clear();
            using (TextStyleTable tt = database.TextStyleTableId.GetObject(OpenMode.ForRead) as TextStyleTable)
            {
                foreach (ObjectId id in tt)
                {

                    // Traverse the textstyle table in the drawing and add
                    // all textstyles that have a name.
                    using (TextStyleTableRecord ttr = id.GetObject(OpenMode.ForRead) as TextStyleTableRecord)
                    {
                        // Unnamed records are skipped, and numbering uses the running item count,
                        // so IDs stay consecutive (1, 2, 3...) even when some records are skipped.
                        if (ttr.Name != "")
                        {
                            int it = TextStyleView.Items.Count + 1;
                            TextStyleView.Items.Add(it.ToString());
                            TextStyleView.Items[it - 1].SubItems.Add(ttr.Name);
                            // The record's ObjectId is stored in Tag; TextStyleView_MouseClick
                            // reads it back to apply the style.
                            TextStyleView.Items[it - 1].Tag = id;
                        }
                    }
                }
            }
        }

        // Fills in all the DimnStyles in the drawing in the listview
        public void DumpDimStyles()
        {
            DimStyleView.Items.Clear();
            using (DimStyleTable tt = database.DimStyleTableId.GetObject(OpenMode.ForRead) as DimStyleTable)
            {
                foreach (ObjectId id in tt)
                {
                    // Traverse the dimstyle table in the drawing and add
                    // all dimstyles.
                    using (DimStyleTableRecord ttr = id.GetObject(OpenMode.ForRead) as DimStyleTableRecord)
                    {
                        // Every dimension style record is listed, numbered from 1 by the current
                        // item count, with its ObjectId in Tag for DimStyleView_MouseClick.
                        int it = DimStyleView.Items.Count + 1;

                        DimStyleView.Items.Add(it.ToString());
                        DimStyleView.Items[it - 1].SubItems.Add(ttr.Name);
                        DimStyleView.Items[it - 1].Tag = id;

                    }
                }
            }
        }

        // Opens the DWG file selected in the combo box.
        private void OpenFile()
        {

            // The dialog is only used to hold the path; the file name comes from the combo box
            // text.
            openFileDialog.FileName = AllDwgFile.Text;
            bool f = true;
            // Arguments false, false create an empty database with no default objects, which
            // ReadDwgFile then fills.
            database = new Database(false, false);
            
            try
            {
                Cursor = Cursors.WaitCursor;
                // Opened read-only with sharing allowed, so other programs can keep the template
                // open.
                database.ReadDwgFile(openFileDialog.FileName, FileOpenMode.OpenForReadAndAllShare, false, "");
                Cursor = Cursors.Arrow;
            }
            catch (System.Exception ex)
            {
                Cursor = Cursors.Arrow;
                MessageBox.Show(ex.Message);
                // On a read failure the message is shown and no lists, graphics or working
                // database are updated.
                f = false;
            }
            if (f)
            {
                Text = "预览-[" + openFileDialog.FileName + "]";
                // The loaded drawing becomes the host's working database before its tables are
                // dumped and its graphics built.
                HostApplicationServices.WorkingDatabase = database;

                DumpTextStyles();
                DumpDimStyles();
                initializeGraphics();

                this.Invalidate();
            }

        }

        // Release all graphics-resources
        public void Release()
        {
            // Each member is checked for null, so calling this before any drawing was opened does
            // nothing.
            if (graphics != null)
                graphics.Dispose();
            if (helperDevice != null)
                helperDevice.Dispose();
            if (lm!= null)
                lm.Dispose();
        }

        // Initialize all the graphics members 
        // and dispay the current drawing
        private void initializeGraphics()
        {
            try
            {
                // This surface supplies the HDC passed to the device; it is only disposed by
                // Release or when the file changes.
                graphics = Graphics.FromHwnd(DwgArea.Handle);

                // Loads the GDI graphics module from the executable's directory; the module,
                // device and property dictionary are disposed when these blocks end, leaving
                // helperDevice as the object in use.
                using (GsModule module = SystemObjects.DynamicLinker.LoadModule(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "WinGDI_3.03_9.txv"), false, true) as GsModule)
                {
                    using (Device dev = module.CreateDevice())
                    {
                        using (Dictionary p = dev.Properties)
                        {
                            // Each property is set only if the device exposes it, so devices
                            // lacking a key are configured with the rest.
                            if (p.Contains("WindowHWND"))
                                p.AtPut("WindowHWND", new RxVariant((int)DwgArea.Handle));
                            if (p.Contains("WindowHDC"))
                                p.AtPut("WindowHDC", new RxVariant(graphics.GetHdc()));
                            if (p.Contains("DoubleBufferEnabled"))
                                p.AtPut("DoubleBufferEnabled", new RxVariant(true));
                            if (p.Contains("EnableSoftwareHLR"))
                                p.AtPut("EnableSoftwareHLR", new RxVariant(true));
                            if (p.Contains("DiscardBackFaces"))
                                p.AtPut("DiscardBackFaces", new RxVariant(true));
                        }

                        // The context renders the opened database with a GS model;
                        // SetupActiveLayoutViews creates the device views for the drawing's active
                        // layout.
                        ContextForDbDatabase dgnContext = new ContextForDbDatabase(database);
                        dgnContext.UseGsModel = true;
                        helperDevice = LayoutHelperDevice.SetupActiveLayoutViews(dev, dgnContext);

                        helperDevice.ActiveView.Mode = RenderMode.Wireframe;
                    }

                }

                // Palette, size, full invalidation and an update run in this order so the first
                // frame is drawn at the panel's size with the dark palette.
                helperDevice.SetLogicalPalette(Device.DarkPalette);
                resize();
                helperDevice.Model.Invalidate(InvalidationHint.kInvalidateAll);
                helperDevice.Update();

                // Dependencies are listed only after graphics setup succeeds; an exception skips
                // them and is shown in a message box.
                FindDepends();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        // Resize the graphicsarea
        private void resize()
        {
            if (helperDevice != null)
            {
                // Bounds is in parent coordinates; offsetting by Location turns it into a
                // rectangle at (0,0) of the same size. Example: Bounds (0,30,960,540) becomes
                // (0,0,960,540), which OnSize expects relative to the panel's own window.
                Rectangle b = DwgArea.Bounds;
                b.Offset(-DwgArea.Location.X, -DwgArea.Location.Y);
                helperDevice.OnSize(b);
                this.Invalidate();
            }
            // Each device is resized only if it has been created, so this is called from all three
            // initializers regardless of which devices already exist.
            if (TextHelperDevice != null)
            {
                Rectangle b = TextStyleArea.Bounds;

                // Compensate for the location of the imagebox
                b.Offset(-TextStyleArea.Location.X, -TextStyleArea.Location.Y);
                TextHelperDevice.OnSize(b);
                this.Invalidate();
            }
            if (DimHelperDevice != null)
            {
                Rectangle b = DimStyleArea.Bounds;

                // Compensate for the location of the imagebox
                b.Offset(-DimStyleArea.Location.X, -DimStyleArea.Location.Y);
                DimHelperDevice.OnSize(b);
                this.Invalidate();
            }

        }

        private void InitialTextStyleDatabase()
        {
            // The sample drawing text.dwg is read with write access and no sharing, since clicking
            // a style rewrites its text entities. A missing or unreadable file throws out of this
            // method and therefore out of Load.
            TextDatabase = new Database(false, false);

            string str = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "text.dwg");

            TextDatabase.ReadDwgFile(str, FileOpenMode.OpenForReadAndWriteNoShare, false, "");
            InitializeTextGraphics();


            // Paint and click handlers are attached only after the device exists, so neither can
            // run against an unbuilt preview.
            TextStyleArea.Paint += new System.Windows.Forms.PaintEventHandler(this.TextStyleArea_Paint);
            TextStyleView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.TextStyleView_MouseClick);
            this.Invalidate();
        }




        // Selecting a style-entry in listStyleView
        // changes background text.
        private void TextStyleView_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // GetItemAt returns null when the click misses every row, which leaves the preview
            // unchanged.
            ListViewItem LSE = TextStyleView.GetItemAt(e.X, e.Y);
            if(LSE!=null)
            {
                // Subitem 1 is the Name column filled by DumpTextStyles, and Tag is the ObjectId
                // stored there.
                CurrentTextStyle = LSE.SubItems[1].Text;
                ObjectId TextStyleId = (ObjectId)LSE.Tag;
                // Only the text style is applied; null for the dimension style skips dimensions.
                ApplyStyle(TextDatabase, TextStyleId, null);
                TextStyleArea.Invalidate();
            }
        }

        // Called when paint is needed
        private void TextStyleArea_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (TextHelperDevice != null)
            {
                try
                {
                    // Render failures in the preview are swallowed so a bad frame never stops
                    // painting.
                    TextHelperDevice.Update();
                }
                catch (System.Exception)
                {
                }
            }
        }


        // Similar to InitializeGraphics, but for the listView
        private void ReInitializeTextGraphics(object sender, Teigha.DatabaseServices.LayoutEventArgs e)
        {
            // The device is disposed before the surface whose HDC it draws into, then both are
            // rebuilt for the text preview panel.
            TextHelperDevice.Dispose();
            TextGraphics.Dispose();
            InitializeTextGraphics();
        }

        public void ReleaseText()
        {
            // Null checks make this a no-op if the text preview was never set up.
            if (TextGraphics != null)
                TextGraphics.Dispose();
            if (TextHelperDevice != null)
                TextHelperDevice.Dispose();
        }

        /// <summary>
        /// Builds the text preview device the same way as initializeGraphics, except it renders
        /// flat shaded and does not list dependencies or force an initial update.
        /// </summary>
        private void InitializeTextGraphics()
        {
            try
            {
                TextGraphics = Graphics.FromHwnd(TextStyleArea.Handle);
                using (GsModule module = SystemObjects.DynamicLinker.LoadModule(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "WinGDI_3.03_9.txv"), false, true) as GsModule)
                {
                    using (Device dev = module.CreateDevice())
                    {
                        using (Dictionary p = dev.Properties)
                        {
                            if (p.Contains("WindowHWND"))
                                p.AtPut("WindowHWND", new RxVariant((int)(IntPtr)TextStyleArea.Handle));
                            if (p.Contains("WindowHDC"))
                                p.AtPut("WindowHDC", new RxVariant(TextGraphics.GetHdc()));
                            if (p.Contains("DoubleBufferEnabled"))
                                p.AtPut("DoubleBufferEnabled", new RxVariant(true));
                            if (p.Contains("EnableSoftwareHLR"))
                                p.AtPut("EnableSoftwareHLR", new RxVariant(true));
                            if (p.Contains("DiscardBackFaces"))
                                p.AtPut("DiscardBackFaces", new RxVariant(true));
                        }

                        ContextForDbDatabase dgnContext = new ContextForDbDatabase(TextDatabase);
                        dgnContext.UseGsModel = true;
                        TextHelperDevice = LayoutHelperDevice.SetupActiveLayoutViews(dev, dgnContext);
                        // Flat shading, unlike the wireframe main view.
                        TextHelperDevice.ActiveView.Mode = RenderMode.FlatShaded;
                    }

                }

                TextHelperDevice.SetLogicalPalette(Device.DarkPalette);
                resize();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }

        // Similar to textGraphics, commented

        private void InitialDimStyleDatabase()
        {
            // Same steps as the text preview, using Dim.dwg beside the executable; it also opens
            // without sharing and throws out of Load if unreadable.
            DimDatabase = new Database(false, false);
            string str = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Dim.dwg");
            DimDatabase.ReadDwgFile(str, FileOpenMode.OpenForReadAndWriteNoShare, false, "");

            InitializeDimGraphics();

            DimStyleArea.Paint += new System.Windows.Forms.PaintEventHandler(this.DimStyleArea_Paint);
            DimStyleView.MouseClick += new System.Windows.Forms.MouseEventHandler(this.DimStyleView_MouseClick);

            this.Invalidate();
        }

        // Similar to textstyles, commented

        private void DimStyleView_MouseClick(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Null when the click misses every row; otherwise subitem 1 holds the style name and
            // Tag the ObjectId set by DumpDimStyles.
            ListViewItem LSE = DimStyleView.GetItemAt(e.X, e.Y);
            if (LSE != null)
            {
                CurrentDimStyle = LSE.SubItems[1].Text;
                ObjectId DimStyleId = (ObjectId)LSE.Tag;
                // Passes null for the text style so only dimensions are restyled.
                ApplyStyle(DimDatabase,null , DimStyleId);
                DimStyleArea.Invalidate();
            }

        }

        // Similar to textstyles, commented

        private void DimStyleArea_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            if (DimHelperDevice != null)
            {
                try
                {
                    // Exceptions are ignored here just as for the text preview.
                    DimHelperDevice.Update();
                }
                catch (System.Exception)
                {
                }
            }
        }

        // Similar to textstyles, commented

        private void ReInitializeDimGraphics(object sender, Teigha.DatabaseServices.LayoutEventArgs e)
        {
            // Disposes the device before its surface, then rebuilds the dimension preview.
            DimHelperDevice.Dispose();
            DimGraphics.Dispose();
            InitializeDimGraphics();
        }


        public void ReleaseDim()
        {
            // Safe to call before InitializeDimGraphics has run, because both members are
            // null-checked.
            if (DimGraphics != null)
                DimGraphics.Dispose();
            if (DimHelperDevice != null)
                DimHelperDevice.Dispose();
        }

        private void InitializeDimGraphics()
        {
            try
            {
                // Mirrors InitializeTextGraphics for the dimension preview panel, but with a
                // wireframe view.
                DimGraphics = Graphics.FromHwnd(DimStyleArea.Handle);

                using (GsModule module = SystemObjects.DynamicLinker.LoadModule(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "WinGDI_3.03_9.txv"), false, true) as GsModule)
                {
                    using (Device dev = module.CreateDevice())
                    {
                        using (Dictionary p = dev.Properties)
                        {
                            if (p.Contains("WindowHWND"))
                                p.AtPut("WindowHWND", new RxVariant((int)(IntPtr)DimStyleArea.Handle));
                            if (p.Contains("WindowHDC"))
                                p.AtPut("WindowHDC", new RxVariant(DimGraphics.GetHdc()));
                            if (p.Contains("DoubleBufferEnabled"))
                                p.AtPut("DoubleBufferEnabled", new RxVariant(true));
                            if (p.Contains("EnableSoftwareHLR"))
                                p.AtPut("EnableSoftwareHLR", new RxVariant(true));
                            if (p.Contains("DiscardBackFaces"))
                                p.AtPut("DiscardBackFaces", new RxVariant(true));
                        }

                        ContextForDbDatabase dgnContext = new ContextForDbDatabase(DimDatabase);
                        dgnContext.UseGsModel = true;
                        DimHelperDevice = LayoutHelperDevice.SetupActiveLayoutViews(dev, dgnContext);
                        DimHelperDevice.ActiveView.Mode = RenderMode.Wireframe;
                    }

                }

                DimHelperDevice.SetLogicalPalette(Device.DarkPalette);
                resize();
            }
            catch (System.Exception ex)
            {
                System.Windows.Forms.MessageBox.Show(ex.ToString());
            }
        }



        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; Teigha objects are freed through
            // Release, ReleaseText and ReleaseDim.
            if ((disposing) && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Form1_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // e.Location is relative to the title label, which moves with the form, so the form
            // shifts by how far the pointer has left the press point. Example: pressed at (50,10),
            // now at (60,12) moves the form by (10,2), after which the pointer is back at (50,10)
            // in label terms.
            if (isMove)
            {
                Point p = e.Location;
                int xmove = p.X - point.X;
                int ymove = p.Y - point.Y;
                this.Location = new Point(this.Location.X + xmove, this.Location.Y + ymove);
            }
        }

        private void Form1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isMove = false;
            point = e.Location;
        }

        private void Form1_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            isMove = true;
            point = e.Location;
        }

        private void Btn_MouseEnter(object sender, System.EventArgs e)
        {
            (new ToolTip { ShowAlways = true }).SetToolTip((Control)sender, ((Control)sender).Tag.ToString());
        }

        private void CreateCloseButton()
        {
            Button closebtn = new Button();
            closebtn.MouseEnter += new EventHandler(Btn_MouseEnter);
            closebtn.Tag = "确认";
            closebtn.Width = 30;
            closebtn.Height = 30;
            // A 30 by 30 button at the top-right corner of the borderless form, inside the title
            // bar area.
            closebtn.Left = this.Width - 30;
            closebtn.Top = 0;
            closebtn.BackgroundImage = Properties.Resources.closebtn;
            closebtn.BackgroundImageLayout = ImageLayout.Stretch;
            closebtn.FlatStyle = FlatStyle.Popup;
            closebtn.ForeColor = Color.Transparent;
            closebtn.BackColor = Color.Transparent;
            closebtn.FlatAppearance.BorderSize = 0;
            closebtn.FlatAppearance.MouseOverBackColor = Color.Transparent;
            closebtn.FlatAppearance.MouseDownBackColor = Color.Transparent;
            closebtn.BringToFront();
            // Added before the caption label in CreateTitle, so it has a lower control index and
            // sits above the label.
            this.Controls.Add(closebtn);
            closebtn.Click += new EventHandler(CloseBtn_Click);
        }

        private void CloseBtn_Click(Object sender,EventArgs e)
        {
            // Hides rather than closes, so FormClosing and Release do not run and the loaded
            // drawing stays in memory for the next Show.
            this.Hide();
        }

        private void CreateTitle(string caption)
        {
            // The close button is created first so it is stacked above the full-width caption
            // label.
            CreateCloseButton();
            Label CaptionLabel = new Label();
            CaptionLabel.Width = this.Width;
            CaptionLabel.Left = 0;
            CaptionLabel.Height = 30;
            CaptionLabel.Text = " " + caption;
            CaptionLabel.TextAlign = ContentAlignment.MiddleLeft;
            CaptionLabel.BackColor = Color.FromArgb(80, 80, 80);
            CaptionLabel.ForeColor = Color.White;
            CaptionLabel.Font = new System.Drawing.Font("黑体", 12F, FontStyle.Bold);
            // The label acts as the title bar of the borderless form; its mouse handlers drag the
            // window.
            CaptionLabel.MouseDown += new MouseEventHandler(Form1_MouseDown);
            CaptionLabel.MouseUp += new MouseEventHandler(Form1_MouseUp);
            CaptionLabel.MouseMove += new MouseEventHandler(Form1_MouseMove);
            this.Controls.Add(CaptionLabel);
        }

        private void CreateFileDepends(Point pt,Size size)
        {
            listView1 = new System.Windows.Forms.ListView();
            ColID = new System.Windows.Forms.ColumnHeader();
            ColFeature = new System.Windows.Forms.ColumnHeader();
            ColFileName = new System.Windows.Forms.ColumnHeader();
            ColFoundPath = new System.Windows.Forms.ColumnHeader();
            ColFullFileName = new System.Windows.Forms.ColumnHeader();
            ColFingerprintGuid = new System.Windows.Forms.ColumnHeader();
            ColVersionGuid = new System.Windows.Forms.ColumnHeader();
            ColTimeStamp = new System.Windows.Forms.ColumnHeader();
            ColFileSize = new System.Windows.Forms.ColumnHeader();
            ColAffectsGraphics = new System.Windows.Forms.ColumnHeader();
            ColReferenceCount = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ColID,
            this.ColFeature,
            this.ColFileName,
            this.ColFoundPath,
            this.ColFullFileName,
            this.ColFingerprintGuid,
            this.ColVersionGuid,
            this.ColTimeStamp,
            this.ColFileSize,
            this.ColAffectsGraphics,
            this.ColReferenceCount});
            this.listView1.Location = pt;
            this.listView1.Name = "listView1";
            this.listView1.Size = size;
            this.listView1.TabIndex = 0;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = System.Windows.Forms.View.Details;
            this.listView1.Scrollable = true;
            this.listView1.FullRowSelect = true;
            // 
            // ColID
            // 
            this.ColID.Text = "ID";
            this.ColID.Width = 30;
            // 
            // ColFeature
            // 
            this.ColFeature.Text = "Feature";
            this.ColFeature.Width = 100;
            // 
            // ColFileName
            // 
            this.ColFileName.Text = "File Name";
            this.ColFileName.Width = 100;
            // 
            // ColFoundPath
            // 
            this.ColFoundPath.Text = "Found Path";
            this.ColFoundPath.Width = 150;
            // 
            // ColFullFileName
            // 
            this.ColFullFileName.Text = "Full File Name";
            this.ColFullFileName.Width = 150;
            // 
            // ColFingerprintGuid
            // 
            this.ColFingerprintGuid.Text = "Fingerprint Guid";
            this.ColFingerprintGuid.Width = 100;
            // 
            // ColVersionGuid
            // 
            this.ColVersionGuid.Text = "Version Guid";
            this.ColVersionGuid.Width = 100;
            // 
            // ColTimeStamp
            // 
            this.ColTimeStamp.Text = "Time Stamp";
            this.ColTimeStamp.Width = 100;
            // 
            // ColFileSize
            // 
            this.ColFileSize.Text = "File Size";
            this.ColFileSize.Width = 100;
            // 
            // ColAffectsGraphics
            // 
            this.ColAffectsGraphics.Text = "Affects Graphics";
            this.ColAffectsGraphics.Width = 50;
            // 
            // ColReferenceCount
            // 
            this.ColReferenceCount.Text = "Reference Count";
            this.ColReferenceCount.Width = 50;
            // The list is placed on a panel attached to tab 1; CreateContainer must already have
            // added that tab.
            TabControlPanel p = new TabControlPanel();
            p.TabItem = Container.Tabs[1];
            p.AutoSize = true;
            p.Location = new Point(0, 30);
            p.Controls.Add(listView1);
            Container.Controls.Add(p);
            Container.Tabs[1].AttachedControl = p;
            this.ResumeLayout(false);
        }

        private void CreateTextStyle(Point pt,Size size)
        {
            TextStyleView = new System.Windows.Forms.ListView();
            TextStyleView.View = System.Windows.Forms.View.Details;
            TextStyleView.Scrollable = true;
            TextStyleView.Size = size;
            TextStyleView.FullRowSelect = true;
            TextStyleID = new System.Windows.Forms.ColumnHeader();
            TextStyleName = new System.Windows.Forms.ColumnHeader();
            TextStyleID.Text = "ID";
            TextStyleID.Width = 50;
            TextStyleName.Text = "Name";
            TextStyleName.Width = 200;
            this.TextStyleView.Columns.Add(this.TextStyleID);
            this.TextStyleView.Columns.Add(this.TextStyleName);
            this.TextStyleView.MultiSelect = false;
            
            // Ctrl+C in the list copies the last clicked style name.
            TextStyleView.KeyDown += new KeyEventHandler(TextStyleView_KeyDown);
            TextStyleArea = new Panel();
            TextStyleArea.Location = new Point(pt.X + size.Width);
            TextStyleArea.Size = size;
            // List and preview panel share one tab page attached to tab 2.
            TabControlPanel p = new TabControlPanel();
            p.TabItem = Container.Tabs[2];
            p.AutoSize = true;
            p.Location = new Point(0, 30);
            p.Controls.Add(this.TextStyleView);
            p.Controls.Add(this.TextStyleArea);
            Container.Controls.Add(p);
            Container.Tabs[2].AttachedControl = p;
        }

        private void TextStyleView_KeyDown(object sender,KeyEventArgs e)
        {
            // CompareTo equals 0 only when Control is the sole modifier, so Ctrl+Shift+C does not
            // copy; nothing is copied before a style has been clicked.
            if(e.Modifiers.CompareTo(Keys.Control)==0&&e.KeyCode==Keys.C&&!string.IsNullOrEmpty(CurrentTextStyle))
            {
                Clipboard.SetText(CurrentTextStyle);
            }
        }

        private void CreateDimStyle(Point pt,Size size)
        {
            DimStyleView = new System.Windows.Forms.ListView();
            DimStyleView.View = System.Windows.Forms.View.Details;
            DimStyleView.Scrollable = true;
            DimStyleView.Size = size;
            DimStyleView.FullRowSelect = true;
            
            DimStyleView.MultiSelect = false;

            DimStyleID = new System.Windows.Forms.ColumnHeader();
            DimStyleName = new System.Windows.Forms.ColumnHeader();
            DimStyleID.Text = "ID";
            DimStyleID.Width = 50;
            DimStyleName.Text = "Name";
            DimStyleName.Width = 200;
            this.DimStyleView.Columns.Add(this.DimStyleID);
            this.DimStyleView.Columns.Add(this.DimStyleName);
            DimStyleView.KeyDown += new KeyEventHandler(DimStyleView_KeyDown);
            DimStyleArea = new Panel();
            DimStyleArea.Location = new Point(pt.X + size.Width);
            DimStyleArea.Size = size;
            // Same layout as the text style tab, attached to tab 3.
            TabControlPanel p = new TabControlPanel();
            p.TabItem = Container.Tabs[3];
            p.AutoSize = true;
            p.Location = new Point(0, 30);
            p.Controls.Add(this.DimStyleView);
            p.Controls.Add(this.DimStyleArea);
            Container.Controls.Add(p);
            Container.Tabs[3].AttachedControl = p;
        }

        private void DimStyleView_KeyDown(object sender,KeyEventArgs e)
        {
            // Same rule as TextStyleView_KeyDown: exactly Control plus C, and only after a
            // dimension style has been clicked.
            if (e.Modifiers.CompareTo(Keys.Control) == 0 && e.KeyCode == Keys.C && !string.IsNullOrEmpty(CurrentDimStyle))
            {
                Clipboard.SetText(CurrentDimStyle);
            }
        }

        private void CreateContainer(Point pt,Size s)
        {
            Container.Location = pt;
            Container.Size = s;
            Container.AutoSize = true;
            // Tabs are added in a fixed order, giving the indices 0 to 3 that InitializeComponent,
            // CreateFileDepends, CreateTextStyle and CreateDimStyle rely on.
            TabItem ti = new TabItem();
            ti.Text = "图框文件";
            Container.Tabs.Add(ti);
            TabItem ti1 = new TabItem();
            ti1.Text = "文件依赖";
            Container.Tabs.Add(ti1);
            TabItem ti2 = new TabItem();
            ti2.Text = "文字样式";
            Container.Tabs.Add(ti2);
            TabItem ti3 = new TabItem();
            ti3.Text = "标注样式";
            Container.Tabs.Add(ti3);
            this.Controls.Add(Container);

            Container.SelectedTabChanged += new DevComponents.DotNetBar.TabStrip.SelectedTabChangedEventHandler(Container_SelectedTabChanged);

        }

        private void Container_SelectedTabChanged(object sender,TabStripTabChangedEventArgs e)
        {
            // Repaints the form when the tab changes so the main device redraws.
            this.Invalidate();
        }

        /// <summary>
        /// Builds the half-screen borderless form in order: title bar, tab container, then the
        /// drawing tab with its panel, label and file combo box, then the other three tabs. The
        /// container must exist before any tab page is attached, and tab 0's page must be attached
        /// before the constructor hooks its mouse events.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Text = "预览";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.None;
            this.BackColor = Color.FromArgb(40, 40, 40);
            int width = Screen.PrimaryScreen.Bounds.Width;
            int height = Screen.PrimaryScreen.Bounds.Height;
            Size = new Size(width / 2, height / 2);
            CreateTitle(this.Text);

            CreateContainer(new Point(0, 30), new Size(this.Width, this.Height - 30));

            DwgArea = new Panel();
            DwgArea.Enabled = false;
            DwgArea.Size = new Size(width / 2, height / 2);
            DwgArea.Top = 30;
            Label l = new Label();
            l.Text = "所有图框";
            l.TextAlign = ContentAlignment.BottomCenter;
            l.AutoSize = true;
            TabControlPanel p = new TabControlPanel();
           
            p.TabItem = Container.Tabs[0];
            p.AutoSize = true;
            p.Location = new Point(0, 30);
            p.Controls.Add(DwgArea);
            p.Controls.Add(l);
            AllDwgFile = new ComboBox();
            AllDwgFile.Left = l.Width + 10;
            AllDwgFile.Width = DwgArea.Width - l.Width - 10;
            p.Controls.Add(AllDwgFile);
            Container.Controls.Add(p);
            Container.Tabs[0].AttachedControl = p;
            CreateFileDepends(new Point(0, 0), new Size(DwgArea.Width, this.Height));
            CreateTextStyle(new Point(0, 0), new Size(DwgArea.Width / 2, this.Height));
            CreateDimStyle(new Point(0, 0), new Size(DwgArea.Width / 2, this.Height));
        }

    }
}
