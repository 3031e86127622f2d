/*
 * Hosts one record in a user control: a toolbar with save, download and close buttons sits above a
 * split view, and the left navigation pane lists five views whose window is swapped into the right
 * panel on selection. The three Load overloads replace or reload the record, set its name, size
 * and preview state, then RefreshData makes every view reload. Save and Close first raise Saving
 * or Closing, whose handlers can veto by returning false, and raise Saved or Closed afterwards. A
 * record loaded from a stream is a preview: saving is disabled, and CheckPreview lets views offer
 * the download and abort an edit.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Drawing;
using LansaRel.Record;
using LansaRel.Win32;
using LansaRel.Win32.User;
using LansaRel.Record.Viewer;
using LansaRel.Controls.Outlook;

namespace LansaRel.Record.Viewer
{
public class LansaRelRecordView : UserControl
{
    /// <summary>
    /// The record every view reads through this control; Load() swaps in a fresh instance, while
    /// the other Load overloads reload this same one.
    /// </summary>
    internal LansaRelRecord lansaRelRecord;

    /// <summary>
    /// A handler returning false stops Close before any save prompt, and Close then returns false.
    /// </summary>
    public delegate bool OnClosing();
    public event OnClosing Closing;

    public delegate void OnClosed();
    public event OnClosed Closed;

    /// <summary>
    /// A handler returning false stops either Save overload before anything is written, and Saved
    /// is not raised.
    /// </summary>
    public delegate bool OnSaving();
    public event OnSaving Saving;

    public delegate void OnSaved();
    public event OnSaved Saved;

    public delegate bool OnDownloadSource();
    public event OnDownloadSource DownloadSource;

    /// <summary>
    /// True only after Load(Stream, ...); it disables the Save button, and with it the Ctrl+S
    /// shortcut, and enables the download button.
    /// </summary>
    private bool isPreview = false;
    private string recordName;
    private long recordSize;

    private IContainer components;
    private SplitContainer splitContainer1;
    private NavigationPane navigationPane1;
    private ImageList imageListSmall;
    private ImageList imageListLarge;
    private ToolStrip toolStrip;
    private ToolStripButton toolStripButtonSave;
    private ToolStripButton toolStripButtonClose;
    private ToolStripButton toolStripButtonDownload;

    public int DisplayItemCount
    {
        get { return navigationPane1.DisplayItemCount; }
        set { navigationPane1.DisplayItemCount = value; }
    }
   
    /// <summary>
    /// The file is loaded only when the path is non-null and exists; otherwise the view starts with
    /// an empty record.
    /// </summary>
    public LansaRelRecordView(string filePath) {
      lansaRelRecord = new LansaRelRecord();
      if (filePath != null && File.Exists(filePath)) {
            lansaRelRecord.Load(filePath);
      }
      Init();
   }

    public LansaRelRecordView() {
        lansaRelRecord = new LansaRelRecord();
        Init();
    }

    /// <summary>
    /// The save and download images may fail to load without effect, but the five image-list icons
    /// are unguarded, so a missing file throws out of the constructor. Image index n belongs to
    /// pane item n in both lists.
    /// </summary>
    private void Init()
    {
        InitializeComponent();

        try
        {
            this.toolStripButtonSave.Image = new Icon(RC.IconPath + "Save.ico").ToBitmap();
            this.toolStripButtonDownload.Image = new Icon(RC.IconPath + "InTrayFull.ico").ToBitmap();
        }
        catch
        {
        }

        imageListSmall.Images.Add(new Icon(RC.IconPath + "Files.ico"));
        imageListSmall.Images.Add(new Icon(RC.IconPath + "OpenFolder.ico"));
        imageListSmall.Images.Add(new Icon(RC.IconPath + "Audit.ico"));
        imageListSmall.Images.Add(new Icon(RC.IconPath + "Templates.ico"));
        imageListSmall.Images.Add(new Icon(RC.IconPath + "History.ico"));

        imageListLarge.Images.Add(new Icon(RC.IconPath + "Files.ico"));
        imageListLarge.Images.Add(new Icon(RC.IconPath + "OpenFolder.ico"));
        imageListLarge.Images.Add(new Icon(RC.IconPath + "Audit.ico"));
        imageListLarge.Images.Add(new Icon(RC.IconPath + "Templates.ico"));
        imageListLarge.Images.Add(new Icon(RC.IconPath + "History.ico"));

        // Item order fixes the indices: Save refreshes item 0 as the record view, and SelectPane
        // callers rely on these positions.
        navigationPane1.Items.Add(new NavigationPane.Item(RC.MainLayout.Record, 0, 0, new RecordControl(this)));
        navigationPane1.Items.Add(new NavigationPane.Item(RC.MainLayout.Documents, 1, 1, new FilesControl(this)));
        navigationPane1.Items.Add(new NavigationPane.Item(RC.MainLayout.Facts, 2, 2, new FactsControl(this)));
        navigationPane1.Items.Add(new NavigationPane.Item(RC.MainLayout.Classification, 3, 3, new MetadataControl(this)));
        navigationPane1.Items.Add(new NavigationPane.Item(RC.MainLayout.History, 4, 4, new HistoryControl(this)));

        navigationPane1.Items[0].Selected = true;
        navigationPane1.DisplayItemCount = 4;

        // Removes the menu mnemonic marker so tooltips read plainly, e.g. "&Save" becomes "Save".
        this.toolStripButtonSave.ToolTipText = RC.ContextMenu.Save.Replace("&", "");
        this.toolStripButtonDownload.ToolTipText = RC.ContextMenu.OpenForEdit.Replace("&", "");
        this.toolStripButtonClose.ToolTipText = RC.ContextMenu.Close.Replace("&", "");
   }

    private void navigationPane1_SelectedIndexChanged(object sender, EventArgs args)
    {

        // Every pane item's control must implement ICustomView or this cast throws; a new view
        // window is built on each selection.
        Control control = ((ICustomView)navigationPane1.SelectedItem.UserControl).CreateViewWindow();

        // Panel2 holds at most one view, so the previous one at index 0 is removed before the new
        // one is added.
        if (splitContainer1.Panel2.Controls.Count > 0)
        {
            splitContainer1.Panel2.Controls.RemoveAt(0);
        }

        splitContainer1.Panel2.Controls.Add(control);
        control.Dock = DockStyle.Fill;
        control.Focus();
    }

    /// <summary>
    /// Ctrl+S: a WM_KEYDOWN for S while GetKeyState reports Control down (negative, high bit set).
    /// Returning false after saving lets the key message continue its normal routing.
    /// </summary>
    protected override bool ProcessKeyPreview(ref Message msg)
    {
        if (toolStripButtonSave.Enabled &&
            msg.Msg == (int)WM.WM_KEYDOWN && msg.WParam == (IntPtr)(int)Keys.S &&
            Win32.User.API.GetKeyState((int)Keys.ControlKey) < 0)
        {
            Save();
            return false;
        }
        return base.ProcessKeyPreview(ref msg);
    }

    public void Load()
    {
        // Discards the current record and starts an untitled, empty one of size 0.
        lansaRelRecord.Close();
        lansaRelRecord = new LansaRelRecord();
        this.recordName = RC.Labels.Untitled;
        this.recordSize = 0L;
        toolStripButtonDownload.Enabled = isPreview = false;
        RefreshData();
    }

    public void Load(string filePath)
    {
        lansaRelRecord.Load(filePath);
        // Name and size come from the file, e.g. "C:\x\a.fsrc" gives name "a.fsrc" and its length
        // in bytes.
        this.recordName = Path.GetFileName(filePath);
        this.recordSize = new FileInfo(filePath).Length;
        toolStripButtonDownload.Enabled = isPreview = false;
        RefreshData();
    }

    /// <summary>
    /// A stream has no path, so the caller supplies name and size, and the record is marked as a
    /// preview.
    /// </summary>
    public void Load(Stream stream, string name, long size)
    {
        lansaRelRecord.Load(stream);
        this.recordName = name;
        this.recordSize = size;
        toolStripButtonDownload.Enabled = isPreview = true;
        RefreshData();
    }

    /// <summary>
    /// No-op for a normal record. For a preview it offers the download, ignoring any exception from
    /// the handlers, and then throws OperationCanceledException whatever the answer, so the calling
    /// edit always stops.
    /// </summary>
    internal void CheckPreview()
    {
        if (isPreview)
        {
            if (MessageBox.Show(RC.Messages.PreviewPrompt, RC.MainLayout.RecordViewer, MessageBoxButtons.YesNo, 
                MessageBoxIcon.Warning) == DialogResult.Yes)
            {
                try 
                {
                    InvokeDownloadSource();
                }
                catch
                {
                }
            }
            throw new OperationCanceledException();
        }
    }

    public bool IsPreview { get { return isPreview; } }

    public string RecordName
    {
        get { return recordName; }
    }

    public long RecordSize
    {
        get { return recordSize; }
    }

    public string FilePath
    {
        get { return lansaRelRecord.FilePath; }
    }

    public void Save()
    {
        if (Saving != null && !Saving())
        {
            return;
        }

        // Writes only when there are unsaved changes or no path yet; an unchanged record with a
        // path skips straight to Saved.
        if (IsChanged || lansaRelRecord.FilePath.Length == 0) {

            if (lansaRelRecord.FilePath == null || lansaRelRecord.FilePath.Length == 0)
            {
                // With no path the user picks one, filtered to *.fsrc; cancelling the dialog
                // returns without raising Saved.
                SaveFileDialog dlg = new SaveFileDialog();
                dlg.Filter = RC.Labels.LansaRelRecord + "|*.fsrc";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    lansaRelRecord.Save(dlg.FileName);
                }
                else
                {
                    return;
                }
            }

            lansaRelRecord.Save();

            // Refresh the record data in RecordControl.
            ((ICustomView)navigationPane1.Items[0].UserControl).RefreshData();
        }
        if (Saved != null)
        {
            Saved();
        }
    }

    /// <summary>
    /// Writes to the given path regardless of IsChanged, then refreshes the record view.
    /// </summary>
    public void Save(string filePath)
    {
        if (Saving != null && !Saving())
        {
            return;
        }

        lansaRelRecord.Save(filePath);

        // Refresh the record data in RecordControl.
        ((ICustomView)navigationPane1.Items[0].UserControl).RefreshData();

        if (Saved != null)
        {
            Saved();
        }
    }

   public bool Close(bool cancelAble) {
        if (Closing != null && !Closing())
        {
            return false;
        }

        if (IsChanged)
        {
            // A record with no path gets the generic prompt; otherwise the prompt is formatted
            // with the file name.
            string prompt = (FilePath == null || FilePath.Length == 0) ? RC.Messages.SaveNewPrompt : 
                string.Format(RC.Messages.SavePrompt, Path.GetFileName(FilePath));

            // With cancelAble false only Yes or No is offered; a cancelled or refused save still stops the close.
            DialogResult dlgRes = MessageBox.Show(prompt, RC.MainLayout.RecordViewer, cancelAble ? MessageBoxButtons.YesNoCancel :
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dlgRes == DialogResult.Cancel)
            {
                return false;
            }
            else if (dlgRes == DialogResult.Yes)
            {
                Save();
                if (IsChanged)
                {
                    return false;
                }
            }
        }

        // Reached once nothing is unsaved or the user declined saving; the record is closed before
        // Closed is raised.
        lansaRelRecord.Close();

        if (Closed != null)
        {
            Closed();
        }

        return true;
   }

   public bool IsChanged {
        get { return lansaRelRecord.IsChange; }
   }

    /// <summary>
    /// Switches the pane first so the named entry is selected in the view that is now shown.
    /// </summary>
    internal void SelectPane(int index, string name)
    {
        this.navigationPane1.SelectedIndex = index;
        ((ICustomView)this.navigationPane1.SelectedItem.UserControl).SelectItem(name);
    }

    /// <summary>
    /// Re-enables Save unless previewing, then each view reloads from the current record.
    /// </summary>
    private void RefreshData()
    {
        toolStripButtonSave.Enabled = !isPreview;

        foreach (NavigationPane.Item item in navigationPane1.Items)
        {
            ((ICustomView)item.UserControl).RefreshData();
        }
    }

    private void toolStripButtonClose_Click(object sender, EventArgs e)
    {
        this.Close(true);
    }

    private void toolStripButtonSave_Click(object sender, EventArgs e)
    {
        Save();
    }

    private void toolStripButtonDownload_Click(object sender, EventArgs e)
    {
        InvokeDownloadSource();
    }

    /// <summary>
    /// Returns false when no handler is attached; callers here ignore the result.
    /// </summary>
    private bool InvokeDownloadSource()
    {
        return (DownloadSource != null && DownloadSource());
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.components = new Container();
        this.splitContainer1 = new SplitContainer();
        this.navigationPane1 = new NavigationPane();
        this.imageListLarge = new ImageList(this.components);
        this.imageListSmall = new ImageList(this.components);
        this.toolStrip = new ToolStrip();
        this.toolStripButtonSave = new ToolStripButton();
        this.toolStripButtonDownload = new ToolStripButton();
        this.toolStripButtonClose = new ToolStripButton();
        this.splitContainer1.Panel1.SuspendLayout();
        this.splitContainer1.SuspendLayout();
        this.toolStrip.SuspendLayout();
        this.SuspendLayout();

        // splitContainer1
        this.splitContainer1.Dock = DockStyle.Fill;
        this.splitContainer1.FixedPanel = FixedPanel.Panel1;
        this.splitContainer1.Location = new Point(3, 23);
        this.splitContainer1.Name = "splitContainer1";
        this.splitContainer1.Panel1.Controls.Add(this.navigationPane1);
        this.splitContainer1.Size = new Size(494, 374);
        this.splitContainer1.SplitterDistance = 180;
        this.splitContainer1.TabIndex = 0;

        // navigationPane1
        this.navigationPane1.BorderStyle = BorderStyle.FixedSingle;
        this.navigationPane1.Dock = DockStyle.Fill;
        this.navigationPane1.HeaderVisible = true;
        this.navigationPane1.LargeImageList = this.imageListLarge;
        this.navigationPane1.Location = new Point(0, 0);
        this.navigationPane1.MinimumSize = new Size(40, 80);
        this.navigationPane1.Name = "navigationPane1";
        this.navigationPane1.SelectedIndex = -1;
        this.navigationPane1.Size = new Size(180, 374);
        this.navigationPane1.SmallImageList = this.imageListSmall;
        this.navigationPane1.TabIndex = 0;
        this.navigationPane1.SelectedIndexChanged += new NavigationPane.SelectedIndexChangedHandler(this.navigationPane1_SelectedIndexChanged);

        // imageListLarge
        this.imageListLarge.ColorDepth = ColorDepth.Depth32Bit;
        this.imageListLarge.ImageSize = new Size(24, 24);
        this.imageListLarge.TransparentColor = Color.Transparent;

        // imageListSmall
        this.imageListSmall.ColorDepth = ColorDepth.Depth32Bit;
        this.imageListSmall.ImageSize = new Size(16, 16);
        this.imageListSmall.TransparentColor = Color.Transparent;

        // toolStrip
        this.toolStrip.AutoSize = false;
        this.toolStrip.CanOverflow = false;
        this.toolStrip.GripMargin = new Padding(0);
        this.toolStrip.GripStyle = ToolStripGripStyle.Hidden;
        this.toolStrip.Items.AddRange(new ToolStripItem[] {
            this.toolStripButtonSave,
            this.toolStripButtonDownload,
            this.toolStripButtonClose});
        this.toolStrip.Location = new Point(3, 3);
        this.toolStrip.Name = "toolStrip";
        this.toolStrip.Size = new Size(494, 20);
        this.toolStrip.TabIndex = 1;
        this.toolStrip.Text = "toolStrip1";

        // toolStripButtonSave
        this.toolStripButtonSave.AutoSize = false;
        this.toolStripButtonSave.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.toolStripButtonSave.ImageTransparentColor = Color.Magenta;
        this.toolStripButtonSave.Name = "toolStripButtonSave";
        this.toolStripButtonSave.Size = new Size(18, 18);
        this.toolStripButtonSave.Text = "toolStripButton1";
        this.toolStripButtonSave.ToolTipText = "Save";
        this.toolStripButtonSave.Click += new EventHandler(this.toolStripButtonSave_Click);

        // toolStripButtonDownload
        this.toolStripButtonDownload.AutoSize = false;
        this.toolStripButtonDownload.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.toolStripButtonDownload.Enabled = false;
        this.toolStripButtonDownload.ImageTransparentColor = Color.Magenta;
        this.toolStripButtonDownload.Name = "toolStripButtonDownload";
        this.toolStripButtonDownload.Size = new Size(18, 18);
        this.toolStripButtonDownload.Text = "toolStripButton1";
        this.toolStripButtonDownload.ToolTipText = "Download";
        this.toolStripButtonDownload.Click += new EventHandler(this.toolStripButtonDownload_Click);

        // toolStripButtonClose
        this.toolStripButtonClose.Alignment = ToolStripItemAlignment.Right;
        this.toolStripButtonClose.AutoSize = false;
        this.toolStripButtonClose.DisplayStyle = ToolStripItemDisplayStyle.Image;
        this.toolStripButtonClose.Image = Properties.Resources.Close;
        this.toolStripButtonClose.ImageTransparentColor = Color.Magenta;
        this.toolStripButtonClose.Name = "toolStripButtonClose";
        this.toolStripButtonClose.Size = new Size(18, 18);
        this.toolStripButtonClose.Text = "toolStripButton2";
        this.toolStripButtonClose.ToolTipText = "Close";
        this.toolStripButtonClose.Click += new EventHandler(this.toolStripButtonClose_Click);

        // LansaRelRecordView
        this.AutoScaleDimensions = new SizeF(6F, 13F);
        this.AutoScaleMode = AutoScaleMode.Font;
        this.Controls.Add(this.splitContainer1);
        this.Controls.Add(this.toolStrip);
        this.Name = "LansaRelRecordView";
        this.Padding = new Padding(3);
        this.Size = new Size(500, 400);
        this.splitContainer1.Panel1.ResumeLayout(false);
        this.splitContainer1.ResumeLayout(false);
        this.toolStrip.ResumeLayout(false);
        this.toolStrip.PerformLayout();
        this.ResumeLayout(false);
    }
}

}
