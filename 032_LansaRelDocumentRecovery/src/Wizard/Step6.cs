/*
 * Runs the recovery step of a wizard. When the step is shown, a background thread copies
 * recoverable items from a peer into the folder chosen in Step3: document metadata and versions,
 * My Workspace and in-tray files, and schema XML. Selections come from Step2 and Step4, and
 * MakeQuery turns them into an RDQL search. Folders and file names are built by MakeProperPath,
 * MakePropPath, NormalizePathFast and MakeFileNameRepeat to stay within maxPathLength. Progress
 * updates are marshalled to the UI thread, and failures and truncations are appended to
 * DocumentRecovery.log. Two UI timers count elapsed seconds and poll for the thread's end, then
 * SetTotals fills the totals exposed to later steps.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.IO;
using File = System.IO.File;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;

using FCore = LansaRel.Core;
using FExplorer = LansaRel.Explorer;
using LansaRel.Explorer;
using static LansaRel.Core.Peers;
using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Win32.Shell;
using LansaRel.Win32;

using System.Diagnostics;
using LansaRel.Controls;


namespace LansaRel.DocumentRecovery.Wizard
{
	/// <summary>
    /// This Class provides all functionalities in  Sixth Step of the wizard. 
    /// This class is derived from BaseStep class
	/// </summary>
	internal class Step6 : BaseStep
	{

		#region Constructor 

		/// <summary>
        /// Cosntructor of Step6 class.
		/// </summary>
		public Step6 ()
		{
			// Must run before InitiateText, which writes to lblProgressBar, and that label is
			// created here.
			InitializeComponent ();
			InitiateText ();
		}

		#endregion 

		#region Destructor 

		/// <summary>
		/// Destructor of class Step6.
		/// </summary>

		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on an explicit dispose; the base class is
			// always called.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#endregion

		#region Initiate text in Text boxes
            
		//Initiate defualt texts
		private void InitiateText()
		{
			// The label shows the connecting text until DoRecovery switches it to the copying text
			// once a peer is found.
			Description.Text = RC.Step6.Description;	
			StepTitle = RC.Step6.Title;
			lblProgressBar.Text = RC.Step6.Connectting;
		}

		#endregion

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.lblProgressBar = new System.Windows.Forms.Label();
			this.SuspendLayout();

			// 
			// Description
			// 
			this.Description.Name = "Description";
			// 
			// progressBar1
			// 
			this.progressBar.Location = new System.Drawing.Point(8, 80);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(470, 23);
			this.progressBar.TabIndex = 2;
			// 
			// lblProgressBar
			// 
			this.lblProgressBar.Location = new System.Drawing.Point(8, 64);
			this.lblProgressBar.Name = "lblProgressBar";
			this.lblProgressBar.Size = new System.Drawing.Size(456, 16);
			this.lblProgressBar.TabIndex = 1;
			this.lblProgressBar.Text = "lblProgressBar";
			// 
			// Step6
			// 
			this.Controls.Add(this.lblProgressBar);
			this.Controls.Add(this.progressBar);
			this.Name = "Step6";
			this.NextStep = "Step7";
			this.ShowStep += new ShowStepEventHandler(this.Step6_ShowStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.progressBar, 0);
			this.Controls.SetChildIndex(this.lblProgressBar, 0);
			this.ResumeLayout(false);

		}
		#endregion

		#region properties

		/// <summary>
		/// Number of Ordinary entries written by MakeLog, which are the logged failures of the run;
		/// it is only final after the thread ends.
		/// </summary>
		public int FailedNum
		{
			get
			{
				return failedNum;
			}
		}
		/// <summary>
		/// Null until SetTotals runs; afterwards it is the shell-formatted elapsed time.
		/// </summary>
		public string TotalTime 
		{
			get 
			{
				return totalTimeStr;
			}
		}
		/// <summary>
		/// Set by SetTotals from docNumCopied, which counts copied version files and copied
		/// workspace and in-tray files, not distinct documents.
		/// </summary>
		public string TotalDoc 
		{
			get 
			{
				return totalDocStr;
			}
		}
		/// <summary>
		/// Set by SetTotals from schemasCopied, which counts only the Application and Business
		/// schemas written.
		/// </summary>
		public string TotalSchemas 
		{
			get 
			{
				return totalSchemasStr;
			}
		}

		#endregion

		#region RecoveryThread

		/// <summary>
		/// Runs each time the step is shown and refreshes the Step3 and Step4 settings, but the
		/// thread and timers are created only on the first show. The fields must be set before
		/// Start, because DoRecovery reads them from the worker thread.
		/// </summary>
		private void Step6_ShowStep(object sender, System.EventArgs e)
		{
			Wizard.NextEnabled = false;
			Wizard.AllowClose = AllowClose.AskCancelThread;
			Step3 step3 = (this.Wizard.GetStep("Step3")) as Step3;
			rootPath = step3.DestinationPath;
			maxPathLength = step3.MaxPathLength;
			reservedLocations = step3.ReservedLocations;
			Step4 step4 = (this.Wizard.GetStep("Step4")) as Step4;
			askedDefaulViewBy = step4.AskedDefaulViewBy;
			if(recoveryThread == null)
			{
				// DoRecovery runs on this worker thread, so it may touch controls only through the
				// Invoke wrappers below.
				recoveryThread = new System.Threading.Thread (new ThreadStart(DoRecovery));
				recoveryThread.Start();
				elapsedTimer = new System.Windows.Forms.Timer();
				// elapsedTimer ticks once per second, so totalTimeInt holds elapsed whole seconds.
				elapsedTimer.Interval = 1000;
				elapsedTimer.Tick += new EventHandler(OnElapsedTick);
				elapsedTimer.Start(); 
				// No Interval is set, so this timer polls at the Windows Forms default of 100 ms.
				CheckEndThreadTimer= new System.Windows.Forms.Timer();
				CheckEndThreadTimer.Tick += new EventHandler(OnTimer);
				CheckEndThreadTimer.Start();
			}
		}

		#endregion

		#region CheckEndThread

		/// <summary>
		/// Runs on the UI thread. The timer is stopped while the cancel prompt is open, so time
		/// spent in the prompt is not counted.
		/// </summary>
		private void OnElapsedTick (object sender, EventArgs e) 
		{ 
			totalTimeInt ++;
		}

		/// <summary>
		/// Stopping the timer before OnNext ensures this tick advances the wizard only once after
		/// the thread finishes.
		/// </summary>
		private void OnTimer (object sender, EventArgs e) 
		{
			if(recoveryThread != null && !recoveryThread.IsAlive)
			{
				SetTotals();
				CheckEndThreadTimer.Stop();
				OnNext();
			}
		}

		#endregion

		#region OnCancel

		/// <summary>
		/// The worker is suspended so that copying pauses while the prompt is open. It is resumed
		/// before Abort because Abort on a suspended thread raises ThreadStateException in the
		/// caller. Abort raises ThreadAbortException inside DoRecovery, which logs the message.
		/// </summary>
		protected override void OnCancel()
		{
			recoveryThread.Suspend();
			elapsedTimer.Stop();
			if(MessageBox.Show(RC.Messages.QuitPrompt, RC.Labels.WizardTitle,
				MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly) == DialogResult.Yes)
			{
				recoveryThread.Resume();
				recoveryThread.Abort();
				SetTotals();
				OnNext();
			}
			else
			{
				recoveryThread.Resume();
				elapsedTimer.Start();
			}
		}
		#endregion

		#region total times, docs, etc

		private void SetTotals()
		{
			// The buffer is pre-filled with 255 spaces so the native call has room to write into
			// it. The elapsed seconds are multiplied by 1000 because the shell function takes
			// milliseconds, so 75 seconds is passed as 75000. Any failure leaves the string as
			// spaces.
			try
			{
				totalTimeStr = new string(' ',255);
				Win32.Shell.API.StrFromTimeInterval(totalTimeStr, 255, totalTimeInt*1000, 3);	
			}
			catch{}
			totalDocStr = docNumCopied.ToString() + RC.Step6.Documents;
			totalSchemasStr = schemasCopied.ToString() + RC.Step6.Files;
			// Publishes the copied count globally so code outside this step can read it.
			GlobalDefinition.recoverdDocsCount = docNumCopied;
		}
		
		private void SetProgressBarLabel(string label)
		{
			// Called from the worker thread. Invoke blocks until the UI thread re-enters this
			// method, where InvokeRequired is false and the label is set directly. The two methods
			// below use the same pattern.
			if(this.InvokeRequired)
			{
				this.Invoke (new DelegateSetProgressBarLabel(SetProgressBarLabel), new object[] {label});
				return;
			}
			lblProgressBar.Text = label;
		}
		
		private void InitProgressBar(int progressBarMaximum)
		{
			if(this.InvokeRequired)
			{
				this.Invoke (new DelegateInitProgressBar(InitProgressBar), new object[] {progressBarMaximum});
				return;
			}

			progressBar.Visible = true;
			// The bar runs from 1, and the maximum is clamped to at least 1, so a count of 0 gives
			// a 1..1 bar instead of throwing. PerformStep then adds 1 per call and stops at
			// Maximum.
			progressBar.Minimum = 1;
			progressBar.Maximum = (progressBarMaximum > 0 ? progressBarMaximum : 1);
			progressBar.Value = 1;
			progressBar.Step = 1;
		}
		
		private void ProgressBarPerformStep()
		{
			if(this.InvokeRequired)
			{
				this.Invoke (new DelegateProgressBarPerformStep(ProgressBarPerformStep));
				return;
			}
			
			progressBar.PerformStep();
		}
		#endregion

		#region This is where the recovery thread really begins :-)

		private void DoRecovery()
		{
			// The cursor is changed from the worker thread and reset at the end, except when the
			// thread is aborted.
			Cursor.Current = Cursors.WaitCursor;
			MakeLog(RC.LogFile.DRStart,LogMode.Start);
			// An empty lock only waits until any current holder of GlobalDefinition.lockVar
			// releases it, so the peer is read only after that.
			lock (GlobalDefinition.lockVar)
			{
			}

			ePeer = GlobalDefinition.ePeer;
			// Without a peer the thread returns early with nothing copied. OnTimer then still
			// advances the wizard, with totals built from zero counts.
			if(ePeer == null || ePeer.Peer == null)
			{
				MessageBox.Show(string.Format(RC.Messages.PeerNotAvailable, System.Environment.MachineName), RC.Labels.WizardTitle, 
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return;
			}
			SetProgressBarLabel(RC.Step6.Copying);
			try
			{
				bool documentSpaceAsked = false;
				bool shredderAsked = false;
				bool schemasAsked = false;
				bool myWorkspaceAsked = false;
				bool inBOXAsked = false;
				string destinationPath = rootPath;
				Step2 step2 = (this.Wizard.GetStep("Step2")) as Step2;
                // When callFormCmd is set, the Step2 selections are ignored, all five flags stay
                // false, and the query and document IDs prepared in GlobalDefinition are used as
                // they are.
                if (!GlobalDefinition.callFormCmd)
                {
                    // AskFrom is a bit mask: 1 Document Space, 2 Shredder, 4 My Workspace, 8
                    // in-tray, 16 schemas. For example, 21 = 16 + 4 + 1 selects schemas, My
                    // Workspace and Document Space.
                    documentSpaceAsked = ((step2.AskFrom & 1) == 1);
                    shredderAsked = ((step2.AskFrom & 2) == 2);
                    myWorkspaceAsked = ((step2.AskFrom & 4) == 4);
                    inBOXAsked = ((step2.AskFrom & 8) == 8);
                    schemasAsked = ((step2.AskFrom & 16) == 16);

                    // '&' is removed from the label text because Windows Forms uses it as a
                    // mnemonic marker. The in-tray folder is later nested under this workspace
                    // path.
                    destinationPath += '\\' + RC.Step2.MyWorkspace.Replace("&", "");
                    GlobalDefinition.rdqlQuery = MakeQuery(documentSpaceAsked, shredderAsked, step2.AdvancedOptions, step2.AdvancedData);
                }
                // With an empty query no search runs and docIDs keeps whatever GlobalDefinition
                // already holds.
                if (GlobalDefinition.rdqlQuery != "")
				{
					RDF documents = ePeer.Peer.Documents.Search(GlobalDefinition.rdqlQuery, null);
					GlobalDefinition.docIDs = documents.Subjects;
				}
				int count = 0;
				RDF activities = null;
				RDF trayFiles = null;
				// The progress maximum counts one per document, except that a single document
				// counts as 2. Workspace activities, tray files and every enumerated schema are
				// then added.
				if (GlobalDefinition.docIDs.Count > 0)
					count += GlobalDefinition.docIDs.Count <= 1 ? 2 : GlobalDefinition.docIDs.Count;
				if(myWorkspaceAsked)
				{
					activities = ePeer.Peer.Activities.Search(FCore.eAction.Open, FCore.eActivityType.ActiveOnly);
					count += activities.Subjects.Count;
				}
				if(inBOXAsked)
				{
					trayFiles = ePeer.Peer.Activities.Search(FCore.eAction.Receive, FCore.eActivityType.ActiveOnly);
					count += trayFiles.Subjects.Count;
				}
				if(schemasAsked)
				{
					FCore.Enumerator schemas = ePeer.Peer.Schemas.Enum();
					count += schemas.GetArrayList().Count;
				}
				
				InitProgressBar(count);

				Step4 step4 = this.Wizard.GetStep("Step4") as Step4;
				
				// Pairs of schema and property indexes are flattened in view-by order. Both arrays
				// are read until a -1 sentinel, so each must end with -1. MakeProperPath uses
				// these pairs to nest folders.
				if(askedDefaulViewBy)
				{
					int schemaIdx;
					int propIdx;
					schemaPropOrder = new ArrayList();
					for(int i=0; (schemaIdx = ePeer.SchemasViewByOrder[i])!=-1; i++)
					{
						ESchema schema = (ESchema)ePeer.Schemas[schemaIdx];
						for(int j=0; (propIdx = schema.PropertiesViewbyOrder[j])!=-1; j++)
						{
							schemaPropOrder.Add(new ViewByItem(schemaIdx, propIdx));
						}
					}
				}
				//	For Document Space and Shredder, get also TrayFile documents among other documents of Document Space
				foreach(object docID in GlobalDefinition.docIDs)
				{
					Document document = null;
					try
					{
						document = ePeer.Peer.Documents.Get(Convert.ToInt32(docID));

						// Documents that fail to load and those named "~~~" are skipped, and they
						// do not advance the progress bar.
						if(document != null && document.Name != "~~~")		// exlusion of peers
						{
							string truncatedPath = "";
							// MakeProperPath creates the document's own folder and returns its
							// path. The flag controls whether version truncations below are logged
							// again.
							bool truncated = MakeProperPath (document, out truncatedPath);
							
							string destination = truncatedPath  + '\\' + Path.GetFileNameWithoutExtension(document.Name) + ".xml";
							string DocDescriptionName = document.Name;
							// If the metadata path is too long, the name is cut from index
							// maxPathLength - folderLength - 8. For example, with max 100 and a
							// folder of 80, "QuarterlyReportSummary.docx" loses "ortSummary.docx"
							// and becomes "QuarterlyRep_.xml". Replace swaps every occurrence of
							// that tail.
							if(maxPathLength < destination.Length)
								DocDescriptionName = DocDescriptionName.Replace( DocDescriptionName.Substring(maxPathLength-truncatedPath.Length-8), "_");
							
							destination = truncatedPath  + '\\' + Path.GetFileNameWithoutExtension(DocDescriptionName) + ".xml";
							StreamWriter output = File.CreateText(destination);
							output.Write(((RDF)document.Metadata).Xml);
							output.Close();
							
							SetProgressBarLabel (RC.Step6.Copying + document.Name	);
							// Each version is copied as "name version extension". If the trimmed
							// version is "2", "plan.doc" becomes "plan 2 .doc", because
							// GetExtension keeps the dot.
							foreach (FCore.Version version in document.EnumVersions(GlobalDefinition.eVersion).GetArrayList())
							{
								// Declared inside the loop, so it resets for every version; each
								// failed version logs its own message.
								bool versionTruncated = false;
								try
								{
									string versionNumber = FCore.Version.Trim(version.DocumentVersion);
									string completeName = string.Format("{0} {1} {2}", Path.GetFileNameWithoutExtension(document.Name), versionNumber, Path.GetExtension (document.Name));
									string fPath = truncatedPath + '\\' + completeName;
									// If the path is too long, the base name is dropped, leaving
									// "version extension". If it is still too long and the
									// extension is longer than 3 characters, the extension's tail
									// is replaced by "_".
									if (fPath.Length > maxPathLength)
									{
										string docExtension = Path.GetExtension(document.Name);
										completeName = string.Format("{0} {1}", FCore.Version.Trim(versionNumber), docExtension);
										string fPath1 = truncatedPath + '\\' + completeName;
										if (docExtension.Length > 3 && fPath1.Length  > maxPathLength)
										{
											docExtension = docExtension.Replace( docExtension.Substring(docExtension.Length - (maxPathLength - fPath1.Length)), "_");
											completeName = string.Format("{0} {1}", versionNumber, docExtension);
										}
										if (!truncated)
											MakeTruncLog(new TruncInfo(document.Name, fPath, truncatedPath + '\\' + completeName));
									}
									
									// The count rises once per version file that was copied, so
									// one document can add several.
									if(version.File.CopyTo (truncatedPath + '\\' + completeName))
										docNumCopied ++;
								}
								catch(System.Exception e) 
								{
									if(!versionTruncated)
									{
										versionTruncated = true;
										MakeLog (e.Message);
									}
								}
							}
							// One progress step per document, taken only after all its versions.
							ProgressBarPerformStep();
						}
					}
					catch(System.Exception e) 
					{
						// This catch covers the load and folder failures. The logged name is
						// missing when Get itself threw, because document is still null then.
						MakeLog (e.Message, document); 
					}
				}

				if(myWorkspaceAsked)	//	My Workspace
				{
					try
					{
						string dstPath = destinationPath;
						// If the workspace folder leaves less than reservedLocations - 7
						// characters of room, it is cut at maxPathLength - reservedLocations + 7.
						// For example, max 260 and reserved 40 cut it at index 227.
						if (maxPathLength < (dstPath.Length + reservedLocations -7) )
							dstPath = dstPath.Replace( dstPath.Substring(maxPathLength-reservedLocations+7), "");

						string n = "";
						int i = 1;
						// The plain name is tried first; after that " (2)", " (3)" and so on are
						// tried until no directory of that name exists, so earlier recoveries are
						// not merged.
						while(Directory.Exists(dstPath + n))
							n = string.Format (" ({0})", (i = i+1));
						dstPath += n;

						foreach(int subject in activities.Subjects)
						{
							FCore.Activity act = ePeer.Peer.Activities.Get(activities, subject);
							try
							{
								SetProgressBarLabel (RC.Step6.Copying + act.DocName);
								// The file is copied from the local path the activity maps to.
								string sourceFile = OpenDocInfo.GetLocalPath(act);
								string rDestination = "";
								// The directory is created from the shortened destination, so a
								// DocName holding subfolders also gets those folders.
								bool recPropTruncated = MakePropPath(dstPath, act.DocName, out rDestination);
								Directory.CreateDirectory(Path.GetDirectoryName(rDestination));
								
								// File.Copy throws when the target exists, so an unused numbered
								// name is chosen first.
								if (File.Exists(rDestination))
								{
									MakeFileNameRepeat(ref rDestination);
								}
								File.Copy(sourceFile, rDestination);	//sourcefile is where this doc is found physically
								// The truncation log records the unshortened workspace path as the
								// intended location.
								string validPath = destinationPath + '\\' + act.DocName;
								if (recPropTruncated)
								{
									MakeTruncLog (new TruncInfo(act.DocName, validPath, rDestination));
								}
								ProgressBarPerformStep();
								docNumCopied ++;
							}
							catch(System.Exception e)
							{
								MakeLog (e.Message);
							}
						}
					}
					catch(System.Exception e)
					{
						MessageBox.Show(e.Message, RC.Labels.WizardTitle, 
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				if(inBOXAsked)	//	inBox
				{
					try
					{
						string dstPath = destinationPath + '\\' + RC.Step2.InTray.Replace("&", "");
						string displayPath = dstPath;
						// If the nested in-tray path is too long, it moves directly under
						// rootPath, and it is cut only if that is still too long.
						if (maxPathLength < (displayPath.Length + reservedLocations -7) )
						{
							displayPath = rootPath + '\\' + RC.Step2.InTray.Replace("&", "");
							if (maxPathLength < (displayPath.Length + reservedLocations -7) )
								displayPath = displayPath.Replace( displayPath.Substring(maxPathLength-reservedLocations+7), "");
						}
						string n= "";
						int i = 1;
						while(Directory.Exists(displayPath + n))	// handle the incident of repeating target directory
							n = string.Format (" ({0})", (i = i+1));
						displayPath += n;
						
					
						foreach(int subject in trayFiles.Subjects)
						{
							FCore.Activity act = ePeer.Peer.Activities.Get(trayFiles, subject);
							// Declared outside the try so the catch can log its name. The source
							// comes from LocalPeer when DIDTemp is negative, otherwise it is
							// fetched from the peer by activity ID.
							Document doc = null;
							try
							{
								SetProgressBarLabel (RC.Step6.Copying + act.DocName);
								//retrieving original document, the trayFile
								if (act.DIDTemp < 0)
									doc = LocalPeer.Documents.Get(act.DIDTemp);	
								else
									doc = ePeer.Peer.Documents.Fetch(act.ID);
								//constructing destination path
								string rDestination = "";
								bool recPropTruncated = MakePropPath(displayPath, act.DocName, out rDestination);
								if(File.Exists(rDestination))
									MakeFileNameRepeat(ref rDestination);
									
								doc.GetVersion(null).File.CopyTo(rDestination); //get appropriate version of inTray File
								// The log records dstPath, the intended nested path, even when
								// displayPath was used instead.
								string validPath = dstPath + '\\' + act.DocName;
								if (recPropTruncated)
								{
									MakeTruncLog (new TruncInfo(act.DocName, validPath, rDestination));
								}

								ProgressBarPerformStep();
								docNumCopied ++;
							}
							catch(System.Exception e)
							{
								MakeLog (e.Message, doc);
							}
						}
					}
					catch(System.Exception e)
					{
						MessageBox.Show(e.Message, RC.Labels.WizardTitle, 
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}

				// Only Application and Business schemas are written, each into a folder named
				// after its type under the Schemas folder. Other types are skipped without a
				// progress step.
				if (schemasAsked)
				{
					try
					{
						// Folder for Schemas under the root path
						string dstPath = rootPath + '\\' + RC.Step2.Schemas.Replace("&", "");
						FCore.Enumerator schemas = ePeer.Peer.Schemas.Enum();
						while(schemas.MoveNext())
						{
							FCore.Schema schema = (FCore.Schema)schemas.Current;
							switch(schema.Type)
							{
								case FCore.eSchemaType.Application : case FCore.eSchemaType.Business :
									try
									{
										SetProgressBarLabel (RC.Step6.Copying + schema.Label);
										
										// Folder for Properties and Relations inside the Schemas folder
										string display = dstPath = dstPath + '\\' + schema.Type.ToString();
										if (maxPathLength < (display.Length + reservedLocations -7) )
											display = display.Replace( display.Substring(maxPathLength-reservedLocations+7), "");

										if(!Directory.Exists(display))
											Directory.CreateDirectory(display);
										string rDestination = "";
										bool recPropTruncated = MakePropPath(display, schema.Label + ".xml", out rDestination);
										if(File.Exists(rDestination))
											MakeFileNameRepeat(ref rDestination);
											
										StreamWriter write = File.CreateText(rDestination);	//schema label is filename
										write.Write(schema.GetSchemaXml());
										write.Close();
										string validPath = dstPath + '\\' + schema.Label + ".xml";
										if (recPropTruncated)
										{
											MakeTruncLog (new TruncInfo(schema.Label + ".xml", validPath, rDestination));
										}

										// This reset must run before the next schema; otherwise
										// its type folder would nest under this one.
										dstPath = rootPath + '\\' + RC.Step2.Schemas.Replace("&", "");	//restore destination path
										ProgressBarPerformStep();
										schemasCopied ++;
									}
									catch(System.Exception e)
									{
										MakeLog (e.Message);
									}
									break;
							}
						}
					}
					catch(System.Exception e)
					{
						MessageBox.Show(e.Message, RC.Labels.WizardTitle, 
							MessageBoxButtons.OK, MessageBoxIcon.Hand);
					}
				}
				// On normal completion the totals are set here, and OnTimer sets them again. The
				// End entry also writes the failure count.
				SetTotals();
				MakeLog(RC.LogFile.DRFinished, LogMode.End);
			}
			catch(ThreadAbortException e) 
			{
				// In the .NET Framework a ThreadAbortException is raised again at the end of this
				// catch, so the cursor reset below is skipped after a cancel.
				MakeLog(e.Message); 
			}
			catch(System.Exception e) 
			{
				// Other unexpected errors end the run with a message box, and no End entry is
				// written to the log.
				MessageBox.Show(e.Message, RC.Labels.WizardTitle, 
					MessageBoxButtons.OK, MessageBoxIcon.Hand);
			}
			Cursor.Current = Cursors.Default;
		}
		#endregion
	
		/// <summary>
		/// This method is called to create folders regarding user defined options to recover the documents.
		/// </summary>
		/// <param name="doc"> Document object that should be recovered</param>
		/// <param name="destination"> The folder created for the document</param>
		/// <returns></returns>
		private bool MakeProperPath(Document doc, out string destination)
		{
			// Builds the document's folder as rootPath, then the Document Space or Shredder folder
			// (or GlobalDefinition.source), then either view-by property folders or the shell type
			// name, then a per-document folder. It creates the folder and returns its path through
			// destination.
			bool truncated = false;
			bool inlineTruncated = false;
			destination = "";
			string destinationPart = "";
			if(askedDefaulViewBy)
			{
				ESchema schema;
				string folderProp;
				int propIdx;
				bool thisSchemaOrderAvailable =	true;
				// Each property value becomes a folder level. The first empty value stops the walk
				// and marks the order unavailable, but folders already appended stay. For example,
				// "Sales" then "North" gives "\Sales\North".
				foreach (ViewByItem it in schemaPropOrder)
				{
					schema = (ESchema)ePeer.Schemas[it.SchemaIdx]; //any (nonproperty) file in DS should have these properties, else document not indexed object probably
					folderProp = doc.GetPropertyValue(schema.ID,((FCore.Schema.PropSpec)schema.Properties[it.PropIdx]).ID);
					if (folderProp != null && folderProp != "")
						destinationPart += '\\' + folderProp;
					else
					{
						thisSchemaOrderAvailable = false;
						break;
					}
				}
				if (thisSchemaOrderAvailable)
				{
					// The extension is mapped to a type name; if one exists, the schema label and
					// its own view-by property values are appended until the -1 sentinel or an
					// empty value.
					string typeName = ePeer.Peer.DocumentsType.Get(doc.Extension);
					if (typeName != null && typeName != "")
					{
						schema = (ESchema)ePeer.Schemas[ePeer.GetESchemaIdx(typeName)];//if extension is unknown, schema is undefined
						destinationPart += '\\' + schema.Label;
						int it=0;
						while ((propIdx = schema.PropertiesViewbyOrder[it]) != -1)
						{
							folderProp = doc.GetPropertyValue(schema.ID,((FCore.Schema.PropSpec)schema.Properties[propIdx]).ID);
							if (folderProp == null || folderProp == "")
							{
								break;
							}
							destinationPart += '\\' + folderProp;
							it++;
						}
					}
					
				}

				// The EDMS Path value is appended in every view-by case, and then the leading
				// backslash is removed.
				folderProp = doc.GetPropertyValue("EDMS", "Path");
				if(folderProp != null && folderProp != "")
					destinationPart += '\\' + folderProp;
				if (destinationPart != "")
					destinationPart = destinationPart.Remove(0,1);
			}
			else
			{
				SHFILEINFO shfi = new SHFILEINFO();
				// SHGFI_USEFILEATTRIBUTES lets the shell return the type name from the extension
				// alone, so no file has to exist.
				Win32.Shell.API.SHGetFileInfo( Path.GetExtension(doc.Name), Win32.Shell.API.FILE_ATTRIBUTE_NORMAL, ref shfi, Marshal.SizeOf(shfi.GetType()), Win32.Shell.API.SHGFI_TYPENAME | Win32.Shell.API.SHGFI_USEFILEATTRIBUTES);
				
				destinationPart = shfi.szTypeName;
			}
			string parentPath = "";		//	document is either from DS or MSDelete

			if(GlobalDefinition.callFormCmd)
			{
				parentPath = GlobalDefinition.source;
			}
			else
			{
				// Shredded documents go under the Shredder label, and all others go under Document
				// Space.
				parentPath = (doc.Deleted == FCore.eDelete.Shred) ? RC.Step2.Shredder.Replace("&", "") : RC.Step2.DocumentSpace.Replace("&", "");
			}

			// Invalid characters are removed; if any were removed, the intended and cleaned paths
			// are logged.
			destination = rootPath + '\\' + NormalizePathFast (parentPath + '\\' + destinationPart, out truncated);
			if(truncated)
			{
				truncated = false;
				MakeTruncLog(new TruncInfo(doc.Name, (rootPath + '\\' + parentPath + '\\') + destinationPart, destination  + '\\'));
			}
			destinationPart = destination;

			// If less than reservedLocations of room remains, the path is cut at maxPathLength -
			// reservedLocations. For example, max 260, reserved 60 and a 230-character path keep
			// the first 200 characters.
			if ((maxPathLength - destinationPart.Length) < reservedLocations)
			{
				destinationPart = destinationPart.Replace( destinationPart.Substring(maxPathLength - reservedLocations), "");
				truncated = true;
			}
			
			if(! Directory.Exists(destinationPart))
				Directory.CreateDirectory(destinationPart);
			
			string name = Path.GetFileName(doc.Name);
			string end = "";
			int k=1;
			string namePath = destinationPart + '\\' + name + end;
			// The name is shortened to leave 18 characters of room. For example, max 260, a folder
			// of 230 and "LongDocumentName.pdf" give excess 9, so the tail from index 11 is
			// replaced and the name becomes "LongDocumen_".
			if ((maxPathLength - namePath.Length) < 18)
			{
				name = name.Replace( name.Substring(name.Length - (namePath.Length - (maxPathLength - 18))), "_");
				truncated = true;
			}
			// " (2)", " (3)" and so on are tried until no folder with that name exists.
			while( Directory.Exists (destinationPart + '\\' + name + end))
				end = string.Format (" ({0})", (k = k+1));

			destination += '\\' + Path.GetFileName(doc.Name);

			if (string.Compare(end, "9") > 0 )
				destinationPart = destinationPart + '\\' + end;
			else
				destinationPart = destinationPart + '\\' + name + end;

			// Doubled separators, for example from an empty property part, are collapsed before
			// the directory is created.
			destinationPart = destinationPart.Replace ("\\\\", "\\");
			Directory.CreateDirectory(destinationPart);
			destination = destination.Replace ("\\\\", "\\");
			
			if(truncated)
			{
				MakeTruncLog (new TruncInfo(doc.Name, destination + '\\', destinationPart  + '\\'));
				inlineTruncated = true;
			}
			destination = destinationPart;
			if(truncated)
				return inlineTruncated;
			else
				return true;
		}

		/// <summary>
		/// This method is called to normalize the path of the document and
		/// replace the invalid chars that may be cause a problem with file system
		/// </summary>
		/// <param name="path"></param>
		/// <param name="truncated">Whether the path gets truncated or not </param>
		/// <returns></returns>
		private string NormalizePathFast(string path, out bool truncated)
		{
			// The invalid-name list is copied with '\\' blanked out, so backslashes survive as
			// separators while ':', '*' and the others are removed.
			char[] invalidFIleNameChars = Path.GetInvalidFileNameChars();
			for(int i = 0; i< invalidFIleNameChars.Length; i++)
			{
				if (invalidFIleNameChars[i] == '\\')
					invalidFIleNameChars[i] = '\0';
			}
			int badCharPos;
			truncated = false;
			// Characters are removed one at a time. For example, "Sales\\Q1:Q2" becomes
			// "Sales\\Q1Q2" and truncated is set to true.
			while ((badCharPos = path.IndexOfAny(invalidFIleNameChars)) != -1 )
			{	
				path = path.Remove(badCharPos,1);
				truncated = true;
			}	
			return path;
		}

		/// <summary>
		/// This method is called to create an unique name for a folder name.
		/// </summary>
		/// <param name="destination"> The destination path to be corrected. </param>
		private void MakeFileNameRepeat(ref string destination)
		{
			// The unchanged path is tried first; after that " (2)", " (3)" and so on are tried
			// until File.Exists is false. The result is written back through the ref parameter.
			string end = "";
			int index = 1;
			string fileName = Path.GetFileNameWithoutExtension (destination);
			string fileExtension = Path.GetExtension(destination);
			string _destination = Path.GetDirectoryName(destination);
			destination = _destination + '\\' + fileName + end + fileExtension;
			while(File.Exists(destination))
			{
				end = string.Format (" ({0})", (index = index+1));
				if (string.Compare(end, "9") > 0 )
					destination = _destination + '\\' + end + fileExtension;
				else
					destination = _destination + '\\' + fileName + end + fileExtension;
			}
			if (string.Compare(end, "9") > 0 )
				destination = _destination + '\\' + end + fileExtension;
			else
				destination = _destination + '\\' + fileName + end + fileExtension;
		}

		/// <summary>
		/// This method is called to make proper path for files other than the documents in 
		/// Document Space and shredder like files that are in My Workspace.
		/// </summary>
		/// <param name="originalDir"> Original directory </param>
		/// <param name="fileName"> Name of the original file </param>
		/// <param name="destination"> new modified destination </param>
		/// <returns></returns>
		private bool MakePropPath(string originalDir, string fileName, out string destination)
		{
			// Shortens fileName only when originalDir plus the name reaches maxPathLength, and
			// returns true when it did.
			bool truncated = false;
			
			string originalPath = originalDir + '\\' + fileName;
			string fileNameEdited = fileName;
			if((maxPathLength - originalPath.Length) < 1)
			{
				// Throws when the directory part alone leaves fewer than 12 characters. The
				// callers' per-item catch logs it as a failure.
				if((maxPathLength - (originalPath.Length - fileName.Length)) < 12)	// a time when the original folder of document is already deeply exceeded
					throw(new System.IO.PathTooLongException());
				
				string fileNameOnly = Path.GetFileNameWithoutExtension (fileNameEdited);
				string fileExtension = Path.GetExtension(fileNameEdited);
				// For example, with max 100, a directory of 80 and "meeting-minutes.txt", the tail
				// from index 8 becomes "_". The result is "meeting-_.txt", at 94 characters.
				if((maxPathLength - originalPath.Length) < 6)
					fileNameEdited = fileNameEdited.Replace (fileNameEdited.Substring(fileNameOnly.Length - (originalPath.Length - maxPathLength + 6 + 1)),"_");
				// If still too long, the extension is cut after its first three characters.
				if((maxPathLength - (originalDir + '\\' + fileNameEdited + fileExtension).Length) < 0)
					fileExtension = fileExtension.Replace( fileExtension.Substring(3), "_");
				fileNameEdited += fileExtension;
				
				truncated = true;
			}
			destination = originalDir + '\\' + fileNameEdited;

			return truncated;
		}

		#region TRUNCATED LOG

		/// <summary>
		/// Holds a document name, the path it should have had, and the shortened path actually
		/// used, for one log entry.
		/// </summary>
		internal class TruncInfo
		{
			public string DocName;
			public string FullPath;
			public string TruncPath;

			public TruncInfo(string DocName, string fullPath, string truncPath)
			{
				this.DocName = DocName;
				this.FullPath = fullPath;
				this.TruncPath = truncPath;
			}
		}

		/// <summary>
		/// Appends a four-line entry to DocumentRecovery.log under rootPath. Any write error is
		/// ignored, and truncations do not count as failures.
		/// </summary>
		private void MakeTruncLog(TruncInfo tInfo)
		{
			try
			{
				TextWriter write = File.AppendText(rootPath + '\\' + "DocumentRecovery.log");
				write.WriteLine(string.Format(RC.LogFile.TruncateNotify, tInfo.DocName));
				write.WriteLine(RC.LogFile.FullPath + tInfo.FullPath);
				write.WriteLine(RC.LogFile.TruncatedTO + tInfo.TruncPath);
				write.WriteLine("-------------------------------------------------------------");
				
				write.Close();
			}
			catch {}
		}

		#endregion

		#region LOG

		private void MakeLog(string message)
		{
			MakeLog(message,LogMode.Ordinary);
		}
		private void MakeLog(string message, Document doc)
		{
			MakeLog(message,LogMode.Ordinary, doc);
		}
		private void MakeLog(string message, LogMode logMode)
		{
			MakeLog(message,logMode,null);
		}

		/// <summary>
		/// Each call reopens and closes the log in append mode. Start and End lines carry a
		/// timestamp. Every Ordinary entry increments failedNum, and End writes that count first
		/// when it is nonzero.
		/// </summary>
		private void MakeLog(string message, LogMode logMode, Document doc)
		{
			try
			{
				TextWriter write = File.AppendText(rootPath + '\\' + "DocumentRecovery.log");
				DateTime dt = DateTime.Now;
				switch(logMode)
				{
					case LogMode.Start :
						write.WriteLine(message + "     " + dt);
						break;
					case LogMode.End :
						if(failedNum>0)
							write.WriteLine(string.Format(RC.LogFile.FailedInstances, failedNum.ToString()));
						write.WriteLine(message + "     " + dt);
						break;
					case LogMode.Ordinary :
						write.WriteLine(RC.LogFile.Date + dt);
						if(doc != null) 
							write.WriteLine("Name: " + doc.Name);
						write.WriteLine(RC.LogFile.Message + message);
						failedNum++;
						break;
				}
				write.WriteLine("-------------------------------------------------------------");
				write.Close();
			}
			catch {}
		}
		private enum LogMode{Start, End, Ordinary};
		#endregion

		#region Creating Query From information provided by user

		private string MakeQuery(bool documentSpaceAsked, bool shredderAsked, bool advancedOptions, AdvancedDataInf advancedData)
		{
			// Returns an empty string unless Document Space or Shredder was chosen, which makes
			// DoRecovery skip the search.
			if(documentSpaceAsked || shredderAsked)
			{
				RDQL rdql = new RDQL(0);
				
				// Every query selects the file name and excludes documents named "~~~".
				rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILENamePropIdx, RDQLStm.Select);		//ANDing file name Exists
				rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILENamePropIdx, "~~~", RDQLCond.NotEqual);	//ANDing file name not Exists
				
				// Builds a quoted IN list of eDelete values; choosing both areas gives "'x', 'y'"
				// with the two enum integers.
				string deleted = "";
				if(documentSpaceAsked)
					deleted = "'" + ((int)eDelete.UnShred).ToString() + "'";
				if(shredderAsked)
				{
					if(deleted != "")
						deleted += ", ";
					deleted += "'" + ((int)eDelete.Shred).ToString() + "'";
				}
				if(deleted != "")
					rdql.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, deleted, RDQLCond.IN);	//ANDing Deleted Existance, Document Space, Shredded File

				if(advancedOptions)
				{
					if(advancedData.name != "")
						rdql.AddStatement(ePeer.FILESchemaIdx, ePeer.FILENamePropIdx, advancedData.name, RDQLCond.Like);
					// Dates are compared as FILETIME strings (ToFileTime, local time converted to
					// UTC ticks). Each range runs from the start of one day to 23:59:59 of the end
					// day.
					if(advancedData.chkDate)
					{
						DateTime dt = DateTime.Now;
						//filter for one day
						DateTime today = new DateTime(dt.Year, dt.Month, dt.Day);
						DateTime dayEnd = new DateTime(dt.Year, dt.Month, dt.Day, 23, 59, 59);
						//filter for a period of time
						DateTime dtFrom = new DateTime(advancedData.timePickerFrom.Year, advancedData.timePickerFrom.Month, advancedData.timePickerFrom.Day);	
						DateTime dtTo = new DateTime(advancedData.timePickerTo.Year, advancedData.timePickerTo.Month, advancedData.timePickerTo.Day, 23, 59, 59);
						int propId=0;
						switch(advancedData.comboDateIndex)
						{
							// 0 selects last-write time, 1 creation time and 2 last-access time;
							// any other index leaves propId at 0.
							case 0: propId = ePeer.FILELastWriteTimePropIdx; break;
							case 1: propId = ePeer.FILECreationTimePropIdx; break;
							case 2: propId = ePeer.FILELastAccessTimePropIdx; break;
						}
						if(advancedData.rdioBetween)
						{
							// If the From date is after the To date, the two conditions are
							// swapped, so the filter still covers the days between them.
							bool sortOrder = (dtFrom.ToFileTime() <= dtTo.ToFileTime());
							rdql.AddStatement(ePeer.FILESchemaIdx, propId, dtFrom.ToFileTime().ToString(), sortOrder ? RDQLCond.GTE : RDQLCond.LTE);
							rdql.AddStatement(ePeer.FILESchemaIdx, propId, dtTo.ToFileTime().ToString(), sortOrder ? RDQLCond.LTE : RDQLCond.GTE);
						}
						else if(advancedData.rdioDurMonth)
						{
							// Covers the last N months up to the end of today; the day option
							// below does the same with days.
							rdql.AddStatement(ePeer.FILESchemaIdx, propId, today.AddMonths(-1*advancedData.numUpDownMonth).ToFileTime().ToString(), RDQLCond.GTE);
							rdql.AddStatement(ePeer.FILESchemaIdx, propId, dayEnd.ToFileTime().ToString(), RDQLCond.LTE);
						}
						else if(advancedData.rdioDurDay)
						{
							rdql.AddStatement(ePeer.FILESchemaIdx, propId, today.AddDays(-1*advancedData.numUpDownDay).ToFileTime().ToString(), RDQLCond.GTE);
							rdql.AddStatement(ePeer.FILESchemaIdx, propId, dayEnd.ToFileTime().ToString(), RDQLCond.LTE);
						}
					}
				}
				return rdql.Query;
			}
			else
				return "";
		}

		#endregion
		//Member Declarations
		private delegate void DelegateInitProgressBar(int progressBarMaximum);
		/// <summary>
		/// Used with Invoke so worker-thread progress updates run on the UI thread.
		/// </summary>
		private delegate void DelegateProgressBarPerformStep();
		private delegate void DelegateSetProgressBarLabel(string label);

	
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Label lblProgressBar;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Created on the first show, and checked by OnTimer and OnCancel.
		/// </summary>
		private System.Threading.Thread recoveryThread;
		/// <summary>
		/// Polls for the worker's end; it is stopped when the end is seen.
		/// </summary>
		private System.Windows.Forms.Timer CheckEndThreadTimer;
		
		private System.Windows.Forms.Timer elapsedTimer;

		private FExplorer.EPeer ePeer;
		/// <summary>
		/// (schema, property) index pairs built at the start of DoRecovery and read by
		/// MakeProperPath.
		/// </summary>
		private System.Collections.ArrayList schemaPropOrder;
		
		private int failedNum;
		/// <summary>
		/// Elapsed whole seconds, incremented on the UI thread and read by SetTotals.
		/// </summary>
		private int totalTimeInt;
		/// <summary>
		/// Written by the worker thread and read by SetTotals after the thread ends or is aborted.
		/// </summary>
		private int docNumCopied;
		private int schemasCopied;
		private string totalTimeStr;
		private string totalDocStr;
		private string totalSchemasStr;
		/// <summary>
		/// Destination folder from Step3; it also holds DocumentRecovery.log.
		/// </summary>
		private string rootPath;
		/// <summary>
		/// Room, in characters, that path shortening keeps free below maxPathLength for deeper
		/// folders and file names.
		/// </summary>
		private int reservedLocations;
		private int maxPathLength;
		private bool askedDefaulViewBy;
	}
}
