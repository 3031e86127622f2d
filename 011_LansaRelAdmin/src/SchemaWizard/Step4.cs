/*
 * The final schema wizard page turns the chosen source into a schema and previews it. It runs the
 * XSL transform selected in Step3 over Step1's file or URL, sets the label and ordering fields in
 * the result, and builds a Schema from it. It shows that schema as a tree and enables Next only if
 * the build succeeded. OnFinish adds the schema to the peer's schemas. For Application schemas, it
 * also maps the file extension from Step1 to the new schema ID.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using System.IO;
using File = System.IO.File;
using LansaRel.Controls;
using LansaRel.Util;
using Schemas = LansaRel.Core.Schemas;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Win32;
using LansaRel.Rdf;

namespace LansaRel.Admin.SchemaWizard
{
	public class Step4 : LansaRel.Controls.BaseStep
	{
		private System.Windows.Forms.TreeView treeView;        
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The schema built by the last successful LoadTreeView; OnFinish adds it to the peer.
		/// </summary>
		private LansaRel.Core.Schema eSchema;
		private System.Windows.Forms.Label step_Description;
		private System.Windows.Forms.ImageList imageList1;
		/// <summary>
		/// Copied from the wizard's SchemaType on each show; it decides the ordering values and
		/// whether OnFinish registers a file extension.
		/// </summary>
		private LansaRel.Core.eSchemaType type;

		public Step4()
		{
			InitializeComponent();
			Load_Resources();
		}	
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}
		private void Load_Resources()
		{          
			StepDescription = RC.SchemaWizardDialogs.Page4Description;
			this.step_Description.Text = RC.SchemaWizardDialogs.Page4Description;
			this.StepTitle=RC.SchemaWizardDialogs.Page4StepTitle;
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Step4));
			this.treeView = new System.Windows.Forms.TreeView();
			this.step_Description = new System.Windows.Forms.Label();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// treeView
			// 
			this.treeView.ImageList = imageList1;
			this.treeView.Location = new System.Drawing.Point(24, 48);
			this.treeView.Name = "treeView";
			this.treeView.Size = new System.Drawing.Size(432, 168);
			this.treeView.TabIndex = 1;
			// 
			// step_Description
			// 
			this.step_Description.Location = new System.Drawing.Point(24, 16);
			this.step_Description.Name = "step_Description";
			this.step_Description.Size = new System.Drawing.Size(424, 32);
			this.step_Description.TabIndex = 16;
			this.step_Description.Text = "step_Description";
			// 
			// imageList1
			// 
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// Step4
			// 
			this.Controls.Add(this.treeView);
			this.Controls.Add(this.step_Description);
			this.IsFinished = true;
			this.Name = "Step4";
			this.NextStep = "FINISHED";
			this.PreviousStep = "Step3";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step4_ShowStep);
			this.Controls.SetChildIndex(this.step_Description, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.treeView, 0);
			this.ResumeLayout(false);

		}
		#endregion

		private void Step4_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
		{            
			this.type = ((Admin.SchemaWizard.SchemaWizard)base.Wizard).SchemaType;
			Step3 step3 = (Step3)base.Wizard.GetStep("Step3");
			// Next stays disabled unless LoadTreeView returns a schema, so a failed transform
			// blocks finishing.
			base.Wizard.NextEnabled=false;
			string xslt = step3.XslFile;			
			xslt = LansaRel.Core.Environment.Path.Config + "xsl\\"+xslt;			
			string schemaName = (step3.txtSchemaName.Text != null)?step3.txtSchemaName.Text:step3.ID;
			eSchema = LoadTreeView(step3.Content, xslt, schemaName);
			if (eSchema != null)
			{
				base.Wizard.NextEnabled=true;
			}
		}		

		protected override void OnFinish()
		{
			// With no peer, OnFinish returns without calling base.OnFinish.
			if (GlobalDefinitions.peerInfo.Peer == null)
				return;

			Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			this.Cursor = Cursors.WaitCursor;
			try
			{					
				eSchema.Type = this.type;
				schemas.Add(eSchema);
				if (this.type == eSchemaType.Application)
				{
					Step1 step1 = (Step1) base.Wizard.GetStep ("Step1");
					string fileExt = step1.txtExtension.Text;
					// The extension is normalised to start with a dot, so "xml" and ".xml" both
					// become ".xml".
					if (!fileExt.StartsWith ("."))
					{
						fileExt = "." + fileExt;
					}
					GlobalDefinitions.peerInfo.Peer.DocumentsType.Set (fileExt, eSchema.ID);                    
				}
			}
			catch (Exception exc)
			{
				MessageBox.Show(
					exc.Message, 
					RC.MainLayout.LansaRel,            
					MessageBoxButtons.OK, 
					MessageBoxIcon.Error 
					);            
			}
			this.Cursor = Cursors.Default;
			this.Wizard.AllowClose = AllowClose.OK_ONLY;
			base.OnFinish();
		}
		private LansaRel.Core.Schema LoadTreeView(string Xml, string xslt, string schemaName)
		{              
			// The tree is rebuilt from scratch each time the page is shown.
			treeView.Nodes.Clear();
			LansaRel.Core.Schema s = null;
			XmlDocument xmlDocument = new XmlDocument();

			Step1 step1 = (Step1)base.Wizard.GetStep("Step1");
			string Urn = "";
			string FullPath = "";
			// The transform reads the source directly from Step1's file or URL; with neither
			// chosen, no schema is produced.
			if (step1.FromFile)
			{      
				FullPath = step1.FileName;				
			}
			else if (step1.FromUrl)
			{     
				FullPath = step1.Url;								
			}
			else
			{
				return null;
			}

			XslTransform xTransSchema = new XslTransform();
			XmlResolver resolver=null;			
			xTransSchema.Load(xslt);
			
			// create tmp file
			string tempFile = System.IO.Path.GetTempFileName();
			Cursor.Current = Cursors.WaitCursor;
			XmlElement xEL=null;
			// Application schemas get -1 for both orders; other types start at 0 and Business
			// schemas are adjusted below.
			int viewByOrder = (int)((this.type == eSchemaType.Application) ? -1 : 0);
			int displayOrder = (int)((this.type == eSchemaType.Application) ? -1 : 0);
			try
			{				
				xTransSchema.Transform(FullPath, tempFile, resolver);
				xmlDocument.Load(tempFile);
				xEL = xmlDocument.DocumentElement;

				if (Urn != "")
				{
					xEL["rdf:Urn"].InnerText = Urn;					
				}
				xEL["rdfs:label"].InnerText = schemaName;
				xEL["fs:ViewByOrder"].InnerText = viewByOrder.ToString();
				xEL["fs:DisplayOrder"].InnerText = displayOrder.ToString();
			}		
			catch 
			{
				MessageBox.Show(RC.Messages.InputFileInvalidSchema,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Error);
				return null;
			}
			Cursor.Current = Cursors.Default;
			// for folders, place the new schema after the highest view and display orders already in use
			if (this.type == eSchemaType.Business)
			{
				// Each order ends as one more than the highest among existing Business schemas, or
				// 0 if there are none; existing orders 0 and 2 give 3 in either visiting order.
				Enumerator enumerator = GlobalDefinitions.peerInfo.Peer.Schemas.Enum();
				while (enumerator.MoveNext())
				{
					LansaRel.Core.Schema schema = (LansaRel.Core.Schema)enumerator.Current;
					if (schema.Type == eSchemaType.Business)
					{
						if (schema.ViewByOrder >= viewByOrder)
						{
							viewByOrder =  schema.ViewByOrder + 1;
						}
						if (schema.DisplayOrder >= displayOrder)
						{
							displayOrder =  schema.DisplayOrder + 1;
						}
					}
				}
			}
			// The values are written again here because the Business adjustment happens after the
			// first write.
			xEL["fs:ViewByOrder"].InnerText = viewByOrder.ToString();
			xEL["fs:DisplayOrder"].InnerText = displayOrder.ToString();
			try 
			{
				xmlDocument.Save(tempFile);
				StreamReader sr = new StreamReader(tempFile);
				s = new LansaRel.Core.Schema(sr.ReadToEnd());
				sr.Close();
				
			}		
			catch (Exception exc)
			{
				treeView.Nodes.Add(exc.Message);
				MessageBox.Show(exc.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Error);			
				return null;
			}
			try
			{
				// Failure to delete the temporary file is ignored and does not stop the preview.
				File.Delete(tempFile);
			}
			catch {}
			// Node 0 holds the schema summary, and node 1 holds one child per property.
			treeView.Nodes.Add("RDF");
			treeView.Nodes[0].Nodes.Add("ID:"+s.ID);
			treeView.Nodes[0].Nodes.Add("Type:"+s.Type);
			treeView.Nodes[0].Nodes.Add("Description:"+s.Description);
			treeView.Nodes[0].Nodes.Add("URN:"+s.Urn);
			treeView.Nodes[0].Nodes.Add("DisplayName:"+s.Label);
			Enumerator enu = s.EnumProps();
			int cont=0;
			treeView.Nodes.Add(RC.Labels.Properties.Replace("&",""));
			
			while (enu.MoveNext())
			{
				string PropName  = (string)enu.Current;
				treeView.Nodes[1].Nodes.Add(PropName);
				string strInfo = s.GetProp(PropName).Label;
				// cont matches the index of the property node just added under node 1, so its
				// details attach to the right child.
				treeView.Nodes[1].Nodes[cont].Nodes.Add("DisplayName:"+strInfo);
				strInfo = s.GetProp(PropName).Type.ToString();
				treeView.Nodes[1].Nodes[cont].Nodes.Add("Type:"+strInfo);
				strInfo = s.GetProp(PropName).IsReadonly.ToString();
				treeView.Nodes[1].Nodes[cont].Nodes.Add("ReadonlyFlag:"+strInfo);					
				cont++;
			}
			return s;			
		}
	}
}
