namespace Melnovo.Pdms.ProjectCreation
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing;
	using System.IO;
	using System.Windows.Forms;
	using System.Xml.Serialization;

	public class FrmExistingProject : System.Windows.Forms.Form
	{
		private System.Windows.Forms.DataGridView dgExistingProjects;
		private System.Windows.Forms.ComboBox cboFilterCriteria;
		private System.Windows.Forms.TextBox txtFilter;

		private System.Data.DataTable ExistingProjects;

		private System.Windows.Forms.Button btnCancel;
		private bool ShortCutKeyPressed;

		private System.Windows.Forms.ContextMenu cm=new ContextMenu();
		private System.Data.DataRow[] Projects;

		private System.ComponentModel.Container components = null;
		
		///<summary>
		///Constructor
		///</summary>
		public FrmExistingProject()
		{
			InitializeComponent();

			//Tooltips
			ToolTip objThink = new ToolTip();
			objThink.ShowAlways = true;
			objThink.SetToolTip(this.txtFilter, "Project ID / Code");
			objThink.SetToolTip(this.cboFilterCriteria, "Select item to filter Project / Code");
			objThink.SetToolTip(this.btnCancel, "Click to close the form");

			this.Projects = DefaultProjects();

			//Retrive the location of XML file from the evironment variable
			string ProjectListdir=System.Environment.GetEnvironmentVariable("melnovo_Projects_list");
			// Without the environment variable, XmlFileNamePath keeps whatever value ProjectInfo
			// already holds.
			if(!Object.Equals(ProjectListdir,null))
			{
				// For example, a value of C:\Reg gives C:\Reg\PDMS\ProjectInfo.xml.
				ProjectInfo.XmlFileNamePath=Path.Combine(ProjectListdir,"PDMS","ProjectInfo.xml");
			}
			this.ExistingProjects=FillTableForExistingProjects();			

			if(!object.Equals(ExistingProjects,null))
			{
				DataGridTableStyle ts;
				ts = DataGridFormat(this.ExistingProjects);

				this.dgExistingProjects.DataSource=ExistingProjects;				
			}						

			cboFilterCriteria.Items.Add("Project");
			cboFilterCriteria.Items.Add("Code");
			cboFilterCriteria.SelectedIndex=0;	
					
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		# region Windows Form Designer generated code

		/// <summary>
		/// This method is required for Windows Forms designer support. Do not change the contents of this method with the code editor</summary>
		private void InitializeComponent()
		{
			this.dgExistingProjects = new System.Windows.Forms.DataGridView();
			this.dgExistingProjects.ContextMenu=cm;
			this.dgExistingProjects.MouseDown+=new MouseEventHandler(dgExistingProjects_MouseDown);
			cm.MenuItems.Add("Delete");

			cm.MenuItems[0].Click+=new EventHandler(DeletePojectClick);

			
			this.dgExistingProjects.BackgroundColor=Color.Gray;
			this.dgExistingProjects.BackColor=Color.Gray;

			this.cboFilterCriteria = new System.Windows.Forms.ComboBox();

			this.txtFilter = new System.Windows.Forms.TextBox();

			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.dgExistingProjects)).BeginInit();
			this.SuspendLayout();
							
			this.dgExistingProjects.Anchor = ((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right);
			this.dgExistingProjects.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(255)), ((System.Byte)(255)), ((System.Byte)(192)));
			this.dgExistingProjects.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dgExistingProjects.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dgExistingProjects.DataMember = "";
			this.dgExistingProjects.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.dgExistingProjects.ForeColor = System.Drawing.SystemColors.ControlText;
			this.dgExistingProjects.Location = new System.Drawing.Point(0, 34);
			this.dgExistingProjects.Name = "dgExistingProjects";
			this.dgExistingProjects.ReadOnly = true;
						
			this.dgExistingProjects.Size = new System.Drawing.Size(849, 285);
			this.dgExistingProjects.TabIndex = 2;			
						
			this.cboFilterCriteria.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboFilterCriteria.ItemHeight = 12;
			this.cboFilterCriteria.Location = new System.Drawing.Point(10, 9);
			this.cboFilterCriteria.MaxDropDownItems = 2;
			this.cboFilterCriteria.Name = "cboFilterCriteria";
			this.cboFilterCriteria.Size = new System.Drawing.Size(115, 20);
			this.cboFilterCriteria.TabIndex = 0;
			this.cboFilterCriteria.SelectedIndexChanged += new System.EventHandler(this.cboFilterCriteria_SelectedIndexChanged);
			
			this.txtFilter.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.txtFilter.Location = new System.Drawing.Point(125, 9);
			this.txtFilter.MaxLength = 120;
			this.txtFilter.Name = "txtFilter";
			this.txtFilter.Size = new System.Drawing.Size(192, 21);
			this.txtFilter.TabIndex = 1;
			this.txtFilter.TextChanged += new System.EventHandler(this.txtFilter_TextChanged);
			this.txtFilter.KeyDown +=new KeyEventHandler(txtFilter_KeyDown);					
			this.txtFilter.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtFilter_KeyPress);
			
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.btnCancel.Location = new System.Drawing.Point(922, 9);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(86, 21);
			this.btnCancel.TabIndex = 7;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(64)), ((System.Byte)(64)), ((System.Byte)(64)));
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(849, 294);
			
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.txtFilter);
			this.Controls.Add(this.cboFilterCriteria);						
			this.Controls.Add(this.dgExistingProjects);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Location = new System.Drawing.Point(200, 175);
			this.MaximizeBox = false;
			this.Name = "FrmExistingProject";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Existing Projects";
			((System.ComponentModel.ISupportInitialize)(this.dgExistingProjects)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		#endregion
	
		# region Event handlers
		/// <summary>
		/// Event handler to display the context menu when right button of the mouse is is clicked for delete option
		/// </summary>
		private void dgExistingProjects_MouseDown(object sender,MouseEventArgs e)
		{
			// Opens the menu at the click point relative to the grid.
			if ( e.Button == MouseButtons.Right )
			{
				cm.Show(this.dgExistingProjects, e.Location);
			}

		}
		
		/// <summary>
		/// Event handler to delete the entire proj folder and the data from project list XML file
		/// </summary>
		private void DeletePojectClick(object sender,EventArgs e)
		{ 
			List<string> DeletedProjects=new List<string>();
			// Walks the selection from last to first so that removing a row from ExistingProjects
			// does not shift the index of a selected row still to be read.
			for(int i=this.dgExistingProjects.SelectedRows.Count-1;i>=0;i--)
			{
				
				// Column 3 is Folder and column 0 is Project, by the column order set in
				// FillTableForExistingProjects; reordering those columns breaks this lookup.
				// The row is the one the grid shows, from ExistingProjects or a filtered copy.
				DataRow projRow=((DataRowView)this.dgExistingProjects.SelectedRows[i].DataBoundItem).Row;
				string projPath=projRow[3].ToString();
				string projName =projRow[0].ToString();  
				if(Directory.Exists(projPath))
				{
					// Asks once per selected project; a project whose folder is missing is skipped
					// without asking and stays in the register.
					System.Windows.Forms.DialogResult result= System.Windows.Forms.MessageBox.Show(this.dgExistingProjects,"Delete this Proj?", "Warning",System.Windows.Forms.MessageBoxButtons.YesNo);			
					if(result==System.Windows.Forms.DialogResult.Yes)
					{				
						Directory.Delete(projPath,true); 
						// Removes the project from ExistingProjects and, after a filter, from the
						// copied table that the grid shows.
						foreach(DataRow existing in this.ExistingProjects.Select())
						{
							if(existing[3].ToString()==projPath) this.ExistingProjects.Rows.Remove(existing);
						}
						if(projRow.RowState!=DataRowState.Detached) projRow.Table.Rows.Remove(projRow);
						DeletedProjects.Add(projName);
					}
				}
				
			}
			// Only projects whose folder was deleted are in DeletedProjects; if none were, the
			// register is still read and written back unchanged.
			FileInfo fInfo = new FileInfo(ProjectInfo.XmlFileNamePath);
			if ( fInfo.Exists)
			{
				XmlSerializer serializer = new XmlSerializer(typeof(XmlProjectList));	
				TextReader  reader = new StreamReader(ProjectInfo.XmlFileNamePath);
				XmlProjectList PratoList = (XmlProjectList)serializer.Deserialize(reader);
				reader.Close();				
				for(int j=PratoList.Project.Length-1;j>=0;j--)
				{	
					// Matches on the Project field, so every register entry sharing a deleted
					// project's name is a candidate for removal.
					if(DeletedProjects.Contains(PratoList.Project[j].Project))
					{
						PratoList.DelItem(j);
					}
				}
				// Overwrites the register file in place with the reduced list.
				StreamWriter writer = new StreamWriter(ProjectInfo.XmlFileNamePath);				
				serializer.Serialize(writer,PratoList); 
				writer.Close();		
				
			}			
		}
		/// <summary>
		/// Event handler for close button
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();			
		}

		/// <summary>
		/// Event handler for Filter button
		/// </summary>
		private void btnFilter_Click(object sender, System.EventArgs e)
		{
			this.Filter();						
		}

		/// <summary>
		/// Event handler for Filter text box, to filter when enter key is pressed
		/// </summary>
		private void txtFilter_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Ctrl shortcuts are already carried out in KeyDown; the matching KeyPress is
			// swallowed here so its control character is not typed into the box.
			if(ShortCutKeyPressed)
			{
				e.Handled=true;
				ShortCutKeyPressed=false;
			}
			else if(e.KeyChar=='\r')
			{
				// Filtering on Enter repeats what TextChanged already did, so Enter only refreshes
				// the grid.
				this.Filter();
			}		
		}

		/// <summary>
		/// Event handler for Filter text box, for filtering automatically when keys are pressed
		/// </summary>
		private void txtFilter_TextChanged(object sender, System.EventArgs e)
		{
			this.Filter();
		}

		/// <summary>
		/// Event handler for Filter criteria combo box while selecting, for filtering automatically 
		/// when new criteria for filtering is choosed
		/// </summary>
		private void cboFilterCriteria_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.Filter();
		}


		/// <summary>
		/// Event handler for Filter text box while key is down, to look for most among
		/// the shortcut keys and perform their equivalent activity with the text box
		/// </summary>

		private void txtFilter_KeyDown(object sender,KeyEventArgs e)
		{
			this.TextBoxShortCut((TextBox)sender,e); 
		}

		#endregion

		# region User defined functions
		/// <summary>
		/// to fill the table for existing projects depends on environment variable
		/// </summary>
		private System.Data.DataTable FillTableForExistingProjects()
		{			
								
			System.Data.DataTable ProjectList=new DataTable("ProjectList");			
			
			ProjectList.Columns.Add(new DataColumn("Project"));
			ProjectList.Columns.Add(new DataColumn("Number"));
			ProjectList.Columns.Add(new DataColumn("Code"));
			ProjectList.Columns.Add(new DataColumn("Folder"));
			ProjectList.Columns.Add(new DataColumn("Name"));
			ProjectList.Columns.Add(new DataColumn("Description"));

			//Retrieve the existing projects from Project info XI file						
			if(!Object.Equals(ProjectInfo.XmlFileNamePath,null))
			{
				FileInfo fInfo=new FileInfo(ProjectInfo.XmlFileNamePath);			
				if (fInfo.Exists)
				{						
					XmlSerializer serializer = new XmlSerializer(typeof(XmlProjectList));	
					TextReader reader = new StreamReader(ProjectInfo.XmlFileNamePath);
					XmlProjectList PratoList = (XmlProjectList)serializer.Deserialize(reader);
					reader.Close();
					// An empty register gives an empty table with columns, so the grid still shows
					// headers.
					if(PratoList.Project.Length!=0)
					{
						// Reads the register from last to first, so the grid lists the newest
						// entries at the top if entries are appended.
						for(int i=PratoList.Project.Length-1;i>=0;i--)
						{	
							// Entries whose folder no longer exists on disk are left out of the
							// grid but stay in the register.
							if(!Directory.Exists(PratoList.Project[i].ProjectPath))
							{continue;}
																												
							System.Data.DataRow ProjectRow=ProjectList.NewRow();	
							ProjectRow["Project"]=PratoList.Project[i].Project;
							ProjectRow["Number"]=PratoList.Project[i].ProjectNumber;
							ProjectRow["Code"]=PratoList.Project[i].ProjectCode;
							ProjectRow["Folder"]=PratoList.Project[i].ProjectPath;
							// Name and Description may be absent from the XML; they are stored as
							// empty strings so filtering and display never see null.
							ProjectRow["Name"]=(PratoList.Project[i].ProjectName==null)?string.Empty:PratoList.Project[i].ProjectName;
							ProjectRow["Description"]=(PratoList.Project[i].ProjectDescription==null)?string.Empty:PratoList.Project[i].ProjectDescription;
							
							ProjectList.Rows.Add(ProjectRow);							
						}
					}					
				}
			}

			return ProjectList;
		}		

		/// <summary>
		/// to format the DataGrid
		/// </summary>
		private static DataGridTableStyle DataGridFormat(DataTable table)
		{
			// Builds a DataGridTableStyle for the older DataGrid control; the grid here is a
			// DataGridView, and the constructor does not use the result.
			DataGridTableStyle ts = new DataGridTableStyle();
			foreach (DataColumn dc in table.Columns)
			{

				DataGridTextBoxColumn CSDataGrid = new DataGridTextBoxColumn();
				CSDataGrid.MappingName = dc.ColumnName;
				CSDataGrid.HeaderText = dc.Caption;
				switch(dc.ColumnName.ToString())
				{
					case "Project":
						CSDataGrid.Width=60;
						break;
					case "Number":
						CSDataGrid.Width=115;
						break;
					case "Code":
						CSDataGrid.Width=35;  
						break;
					case "Folder":
						CSDataGrid.Width=200;
						break;
					case "Name":
						CSDataGrid.Width=200;
						break;
					default:
						CSDataGrid.Width=200;
						break;

				}				
				ts.GridColumnStyles.Add(CSDataGrid);			
			}
			ts.MappingName = table.TableName;
			ts.AlternatingBackColor = Color.FromArgb(251, 251, 255);
			ts.BackColor = Color.White;
			return ts;
		}

		/// <summary>
		/// To remove the cut, copy, paste context menu from the text box
		/// </summary>
		private static void OverrideContextMenu(System.Windows.Forms.DataGrid dg)
		{
			DataTable table = (DataTable)dg.DataSource;
			foreach(DataColumn dc in table.Columns)
			{
				// Assumes the grid has a first table style holding a column style for every
				// DataTable column.
				DataGridTextBoxColumn tb = (DataGridTextBoxColumn) dg.TableStyles[0].GridColumnStyles[dc.ColumnName];
				tb.TextBox.ContextMenu = new ContextMenu();
			}
		}

		/// <summary>
		/// To fill the table with matching project ID /Code
		/// </summary>
		private static System.Data.DataTable FillTableForFilter(System.Data.DataRow[] rows)
		{	
			// Builds a new table with the same six columns so the grid keeps its layout while
			// showing only the matching rows.
			System.Data.DataTable objThink=new DataTable("ProjectList");
			
			objThink.Columns.Add(new DataColumn("Project"));
			objThink.Columns.Add(new DataColumn("Number"));
			objThink.Columns.Add(new DataColumn("Code"));
			objThink.Columns.Add(new DataColumn("Folder"));
			objThink.Columns.Add(new DataColumn("Name"));
			objThink.Columns.Add(new DataColumn("Description"));
			
			for(int i=0;i<rows.Length;i++)
			{
				System.Data.DataRow ThinkRow=objThink.NewRow();				
				ThinkRow["Project"]=rows[i]["Project"];
				ThinkRow["Number"]=rows[i]["Number"];
				ThinkRow["Code"]=rows[i]["Code"];
				ThinkRow["Folder"]=rows[i]["Folder"];
				ThinkRow["Name"]=rows[i]["Name"];
				ThinkRow["Description"]=rows[i]["Description"];
				objThink.Rows.Add(ThinkRow);
			}
			return objThink;
		}

		/// <summary>
		/// To filter the cooresponding criteria ,either Project ID / Code
		/// </summary>
		private void Filter()
		{

			if(!object.Equals(ExistingProjects,null))
			{
							
				// Blank or whitespace-only text shows the full, unfiltered table again.
				if(txtFilter.Text.Trim().Length >0)
				{
					try
					{		      
				
						System.Data.DataRow[] rows=null;
						// Doubles single quotes so the text stays inside the quoted
						// DataTable.Select literal; for example O'Neil becomes O''Neil.
						string FilterText=txtFilter.Text.Replace("'","''");

						//Choose the cooresponding criteria to filter
						if(cboFilterCriteria.Text=="Project")
						{						
							// Prefix match: typing AB matches AB, ABC000 and so on.
							string ProjectExpression="Project LIKE '"+FilterText+"%'";						
							rows=ExistingProjects.Select(ProjectExpression);
						}
						else if(cboFilterCriteria.Text=="Code")
						{
							string CodeExpression="Code LIKE '"+FilterText+"%'";							
							rows=ExistingProjects.Select(CodeExpression);
						}

						//To fill the table with matching project ID / Code
						if(!object.Equals(rows,null))
						{
							System.Data.DataTable objThink=FillTableForFilter(rows);

							this.dgExistingProjects.DataSource=objThink;
						}				
					}
					catch
					{
						//To show empty grid for Expressions wrongly formed
						System.Data.DataTable objThink=new DataTable("ProjectList");
			
						objThink.Columns.Add(new DataColumn("Project"));
						objThink.Columns.Add(new DataColumn("Number"));
						objThink.Columns.Add(new DataColumn("Code"));
						objThink.Columns.Add(new DataColumn("Folder"));
						objThink.
							Columns.Add(new DataColumn("Name"));
						objThink.Columns.Add(new DataColumn("Description"));

						this.dgExistingProjects.DataSource=objThink;
					}
				}
				else
				{
					this.dgExistingProjects.DataSource=ExistingProjects;
				}
			}
		}
		/// <summary>
		/// Functionality to perform the shortcut keys on the textbox
		/// </summary>
		private void TextBoxShortCut(TextBox txtbox,KeyEventArgs e)
		{
			// Each handled shortcut sets ShortCutKeyPressed, which txtFilter_KeyPress reads and
			// clears.
			if(e.Control)// Check whether any Shortcut key is pressed
			{
				switch(e.KeyCode.ToString())
				{
					case "X":
						txtbox.Cut();
						ShortCutKeyPressed=true;
						break;
					case "C":
						txtbox.Copy();
						ShortCutKeyPressed=true;
						break;
					case "V":
						txtbox.Paste();
						ShortCutKeyPressed=true;
						break;
					case "A":
						txtbox.SelectAll();
						ShortCutKeyPressed=true;
						break;
					case "Z":
						txtbox.Undo();
						ShortCutKeyPressed=true;
						break;
				}

			}		
			
		}

		/// <summary>
		/// To contain default projects from the environment
		/// </summary>
		private static System.Data.DataRow[] DefaultProjects()
		{
			System.Data.DataTable dt=new System.Data.DataTable("DefaultProject");
			dt.Columns.Add(new DataColumn("Project"));
			dt.Columns.Add(new DataColumn("Path"));
			
			System.Collections.IDictionary d = Environment.GetEnvironmentVariables();
			//Get the the environment variables which map to projects
			foreach (DictionaryEntry de in d)
			{
				// Only environment variables whose names are 6 or 8 characters long are taken as
				// possible projects.
				if (de.Key.ToString().Length==6 || de.Key.ToString().Length==8)
				{
					System.Data.DataRow dr=dt.NewRow();
					dr["Project"]=de.Key;
					dr["Path"]=de.Value;
					dt.Rows.Add(dr);
				}
			}

			//Select the projects ending with 000 or 000ID
			string strExpression="Project LIKE '%000' or Project LIKE '%000ID'";
			System.Data.DataRow[] rows=dt.Select(strExpression);

			if(rows.Length>0)
			{
				return rows;
			}
			else
			{
				// Returns null rather than an empty array when no variable matches.
				return null;
			}

		}
		#endregion
	}
}
