/*
 * Runs a modal advanced-search dialog that edits a SearchData across three tabs: name, contents,
 * file type and status; a list of schema-attribute criteria; and date and size limits. Initialize
 * must run before the dialog is shown. It registers the peer, sets up autocomplete and the
 * location combo, and fills only the tab currently selected. The other tabs are filled the first
 * time they are selected, and the Is*Fill flags record which tabs have been filled.
 * UpdateSearchData reads every tab back into a SearchData, filling any tab not yet shown from
 * searchData first. Search Now, Save and Open all go through it or through Initialize, and the
 * ePeer chosen by searchData.PeerIdx supplies the schemas behind the attribute menu.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using LansaRel.Events;
using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Controls.Utility;
using LansaRel.Win32;

namespace LansaRel.Explorer
{
    /// <summary>
    /// Dialog form whose public searchData field is both its input, through Initialize, and its
    /// output after Search Now.
    /// </summary>
    public class AdvanceSearchForm : System.Windows.Forms.Form
    {
        private MainMenu mainMenuASrch;
        private System.Windows.Forms.MenuItem menuItemOpen;
        private System.Windows.Forms.MenuItem menuItemSave;
        private System.Windows.Forms.MenuItem menuItemExit;
        private Label labelLocatedIn;
        private TreeComboBox comboBoxLocation;
        private TabPage tabPageGeneral;
        private TabPage tabPageLansaRel;
        private TabPage tabPageMore;
        private Button buttonStopSearch;
        private Button buttonNewSearch;
        private Label labelNamed;
        private Label labelOfType;
        private Label labelContaining;
        private Label labelStatus;
        private ComboBox comboBoxStatus;
        private Button buttonSearchNow;
        private Label labelCriteria;
        private Button buttonRemove;
        private Label labelDefineMore;
        private Label labelCondition;
        private Label labelValue;
        private Button buttonAddToList;
        private ComboBox comboBoxDate;
        private CheckBox checkBoxDate;
        private ComboBox comboBoxSize;
        private CheckBox checkBoxSize;
        private RadioButton radioDurMonth;
        private RadioButton radioDurDay;
        private NumericUpDown numericUpDownSize;
        private NumericUpDown numericUpDownDay;
        private DateTimePicker dateTimePickerFrom;
        private Label labelMonth;
        private Label labelDay;
        private DateTimePicker dateTimePickerTo;
        private Label labelAnd;
        private RadioButton radioBetween;
        private Label labelKiloByte;
        private System.ComponentModel.Container components;
        /// <summary>
        /// True once InitGeneralTab has copied searchData into the first tab. Until then the tab's
        /// controls hold designer placeholders, so they must not be read.
        /// </summary>
        private bool IsGeneralFill;
        /// <summary>
        /// Same lazy-fill marker for the criteria tab, set by InitLansaRelTab.
        /// </summary>
        private bool IsLansaRelFill;
        /// <summary>
        /// Same lazy-fill marker for the date and size tab, set by InitMoreTab.
        /// </summary>
        private bool IsMoreFill;
        private TextBox textBoxContain;
        private TextBox textBoxName;
        private TabControl tabControlAdvcSearch;
        private ListBox listBoxCriteria;
        private TextBox textBoxValue;
        private ComboBox comboBoxAttCondition;
        private NumericUpDown numericUpDownMonth;
        private TreeComboBox comboBoxOfType;
        /// <summary>
        /// Shared search state read by every Init*Tab method and written by UpdateSearchData,
        /// comboBoxLocation_SelectedIndexChanged and menuItemOpen_Click.
        /// </summary>
        public SearchData searchData;
        private Label label1;
        private Label label2;
        private Button buttonCancel;
        private CheckBox checkBoxAttributes;
        private TextBox textBoxAttribute;
        private System.Windows.Forms.ContextMenu contextMenuAttribute;
        private GroupBox groupBox2;
        private GroupBox groupBox1;
        private GroupBox groupBox3;
        /// <summary>
        /// Maps a file type display name to one or more extensions joined by backslashes, built by
        /// FillComboBoxFileType and read when the selected type is saved.
        /// </summary>
        private Hashtable fileTypeMap;
        /// <summary>
        /// Typed-history helpers attached to the name and contents text boxes in Initialize. Each
        /// one is bound to its own registry path.
        /// </summary>
        private AutoComplete autoCompleteName;
        private AutoComplete autoCompleteContaining;
        private Label labelValueAnd;
        private TextBox textBoxValueTo;
        private DateTimePicker dtPickerValueTo;
        private DateTimePicker dtPickerValueFrom;
        private System.Windows.Forms.MenuItem menuItemFile;
        private System.Windows.Forms.MenuItem menuItemHelp;
        private System.Windows.Forms.MenuItem menuItemHelpTopics;
        private System.Windows.Forms.MenuItem menuItem2;
        private GroupBox groupBox4;

        /// <summary>
        /// Looked up again on every access, so it follows any later change to searchData.PeerIdx,
        /// for example after the location combo switches peers.
        /// </summary>
        private EPeer ePeer { get { return EPeers.GetPeer(searchData.PeerIdx); } }

        public AdvanceSearchForm()
        {
            InitializeComponent();
            comboBoxLocation.hImageList = Global.himlSmall;

            // Each true entry in this table becomes one pixel of the image shown on the attributes
            // button. Row y and column x map to pixel (x, y).
            bool[][] elements = { 
                    new bool[] {true, true, true, true, true, true, true},
                    new bool[] {false, true, true, true, true, true, false},
                    new bool[] {false, false, true, true, true, false, false},
                    new bool[] {false, false, false, true, false, false, false}
                            };

            // The bitmap is 7 by 4 to match the table's four rows of seven entries. Pixels left
            // false keep the bitmap's default transparent colour.
            Bitmap bmapAtt = new Bitmap(7, 4);
            for (int y = 0; y < 4; y++)
            {
                for (int x = 0; x < 7; x++)
                    if (elements[y][x])
                        bmapAtt.SetPixel(x, y, SystemColors.WindowText);
            }
            checkBoxAttributes.Image = bmapAtt;
            checkBoxAttributes.ImageAlign = ContentAlignment.MiddleRight;
            comboBoxOfType.hImageList = Global.himlSmall;
            // This separator group box is shown only when the operating system is earlier than XP.
            groupBox4.Visible = !SystemEnvironment.OSIsXPOrLater;
            fileTypeMap = new Hashtable();

            // Replaces the designer placeholder captions with texts taken from RC, so the captions
            // set in InitializeComponent never reach the user.
            this.Text = RC.SearchDialog.AdvanceSearchTitle;
            menuItemFile.Text = RC.SearchDialog.File;
            menuItemOpen.Text = RC.SearchDialog.Open;
            menuItemSave.Text = RC.SearchDialog.Save;
            menuItemExit.Text = RC.SearchDialog.Exit;

            menuItemHelp.Text = RC.SearchDialog.Help;
            menuItemHelpTopics.Text = RC.ContextMenu.HelpTopics;

            this.labelLocatedIn.Text = RC.SearchDialog.Located;

            this.tabPageGeneral.Text = RC.SearchDialog.General;
            this.tabPageLansaRel.Text = RC.SearchDialog.LansaRel;
            this.tabPageMore.Text = RC.SearchDialog.MoreChoices;

            this.buttonSearchNow.Text = RC.SearchDialog.SearchNow;
            this.buttonStopSearch.Text = RC.SearchDialog.StopSearch;
            this.buttonNewSearch.Text = RC.SearchDialog.NewSearch;

            this.labelNamed.Text = RC.SearchDialog.Named;
            this.labelContaining.Text = RC.SearchDialog.Containing;
            this.labelOfType.Text = RC.SearchDialog.OfType;
            this.labelStatus.Text = RC.SearchDialog.Status;

            this.labelCriteria.Text = RC.SearchDialog.CritariaLabel;
            this.buttonRemove.Text = RC.Labels.Remove;
            this.labelDefineMore.Text = RC.SearchDialog.DefineMore;
            this.checkBoxAttributes.Text = RC.SearchDialog.Attributes;
            this.labelCondition.Text = RC.SearchDialog.Condition;
            this.labelValue.Text = RC.SearchDialog.Value;
            this.labelValueAnd.Text = RC.SearchDialog.ValueAnd;
            this.buttonAddToList.Text = RC.SearchDialog.AddToList;

            this.checkBoxDate.Text = RC.SearchDialog.Date;
            this.radioBetween.Text = RC.SearchDialog.Between;
            this.labelAnd.Text = RC.SearchDialog.And;
            this.radioDurMonth.Text = RC.SearchDialog.DuringPrevious;
            this.radioDurDay.Text = RC.SearchDialog.DuringPrevious;
            this.labelMonth.Text = RC.SearchDialog.Month;
            this.labelDay.Text = RC.SearchDialog.Day;

            this.checkBoxSize.Text = RC.SearchDialog.Size;
            this.labelKiloByte.Text = RC.SearchDialog.KiloByte;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenuASrch = new System.Windows.Forms.MainMenu();
            this.menuItemFile = new System.Windows.Forms.MenuItem();
            this.menuItemOpen = new System.Windows.Forms.MenuItem();
            this.menuItemSave = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.menuItemExit = new System.Windows.Forms.MenuItem();
            this.menuItemHelp = new System.Windows.Forms.MenuItem();
            this.menuItemHelpTopics = new System.Windows.Forms.MenuItem();
            this.labelLocatedIn = new System.Windows.Forms.Label();
            this.comboBoxLocation = new LansaRel.Controls.TreeComboBox();
            this.tabControlAdvcSearch = new System.Windows.Forms.TabControl();
            this.tabPageGeneral = new System.Windows.Forms.TabPage();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.comboBoxStatus = new System.Windows.Forms.ComboBox();
            this.labelStatus = new System.Windows.Forms.Label();
            this.textBoxContain = new System.Windows.Forms.TextBox();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.labelOfType = new System.Windows.Forms.Label();
            this.comboBoxOfType = new LansaRel.Controls.TreeComboBox();
            this.labelContaining = new System.Windows.Forms.Label();
            this.labelNamed = new System.Windows.Forms.Label();
            this.tabPageLansaRel = new System.Windows.Forms.TabPage();
            this.labelValueAnd = new System.Windows.Forms.Label();
            this.textBoxAttribute = new System.Windows.Forms.TextBox();
            this.checkBoxAttributes = new System.Windows.Forms.CheckBox();
            this.buttonAddToList = new System.Windows.Forms.Button();
            this.comboBoxAttCondition = new System.Windows.Forms.ComboBox();
            this.labelValue = new System.Windows.Forms.Label();
            this.labelCondition = new System.Windows.Forms.Label();
            this.labelDefineMore = new System.Windows.Forms.Label();
            this.buttonRemove = new System.Windows.Forms.Button();
            this.listBoxCriteria = new System.Windows.Forms.ListBox();
            this.labelCriteria = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.textBoxValue = new System.Windows.Forms.TextBox();
            this.textBoxValueTo = new System.Windows.Forms.TextBox();
            this.dtPickerValueFrom = new System.Windows.Forms.DateTimePicker();
            this.dtPickerValueTo = new System.Windows.Forms.DateTimePicker();
            this.tabPageMore = new System.Windows.Forms.TabPage();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.labelAnd = new System.Windows.Forms.Label();
            this.dateTimePickerTo = new System.Windows.Forms.DateTimePicker();
            this.labelKiloByte = new System.Windows.Forms.Label();
            this.labelDay = new System.Windows.Forms.Label();
            this.labelMonth = new System.Windows.Forms.Label();
            this.dateTimePickerFrom = new System.Windows.Forms.DateTimePicker();
            this.numericUpDownSize = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownDay = new System.Windows.Forms.NumericUpDown();
            this.numericUpDownMonth = new System.Windows.Forms.NumericUpDown();
            this.comboBoxSize = new System.Windows.Forms.ComboBox();
            this.checkBoxSize = new System.Windows.Forms.CheckBox();
            this.radioDurMonth = new System.Windows.Forms.RadioButton();
            this.radioDurDay = new System.Windows.Forms.RadioButton();
            this.radioBetween = new System.Windows.Forms.RadioButton();
            this.comboBoxDate = new System.Windows.Forms.ComboBox();
            this.checkBoxDate = new System.Windows.Forms.CheckBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.buttonSearchNow = new System.Windows.Forms.Button();
            this.buttonStopSearch = new System.Windows.Forms.Button();
            this.buttonNewSearch = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.contextMenuAttribute = new System.Windows.Forms.ContextMenu();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.tabControlAdvcSearch.SuspendLayout();
            this.tabPageGeneral.SuspendLayout();
            this.tabPageLansaRel.SuspendLayout();
            this.tabPageMore.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDay)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMonth)).BeginInit();
            this.SuspendLayout();
            // 
            // mainMenuASrch
            // 
            this.mainMenuASrch.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                        this.menuItemFile,
                        this.menuItemHelp});
            // 
            // menuItemFile
            // 
            this.menuItemFile.Index = 0;
            this.menuItemFile.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                        this.menuItemOpen,
                        this.menuItemSave,
                        this.menuItem2,
                        this.menuItemExit});
            this.menuItemFile.Text = "&File";
            // 
            // menuItemOpen
            // 
            this.menuItemOpen.Index = 0;
            this.menuItemOpen.Text = "&Open";
            this.menuItemOpen.Click += new EventHandler(this.menuItemOpen_Click);
            // 
            // menuItemSave
            // 
            this.menuItemSave.Index = 1;
            this.menuItemSave.Text = "&Save";
            this.menuItemSave.Click += new EventHandler(this.menuItemSave_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Index = 2;
            this.menuItem2.Text = "-";
            // 
            // menuItemExit
            // 
            this.menuItemExit.Index = 3;
            this.menuItemExit.Text = "E&xit";
            this.menuItemExit.Click += new EventHandler(this.menuItemExit_Click);

            this.menuItemHelp.Index = 1;
            this.menuItemHelp.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
                this.menuItemHelpTopics});
            this.menuItemHelp.Text = "&Help";

            this.menuItemHelpTopics.Index = 0;
            this.menuItemHelpTopics.Text = "HelpToics";
            this.menuItemHelpTopics.Click += new EventHandler(menuItemHelpTopics_Click);
            // 
            // labelLocatedIn
            // 
            this.labelLocatedIn.Location = new System.Drawing.Point(8, 8);
            this.labelLocatedIn.Name = "labelLocatedIn";
            this.labelLocatedIn.Size = new System.Drawing.Size(96, 23);
            this.labelLocatedIn.TabIndex = 0;
            this.labelLocatedIn.Text = "label1";
            this.labelLocatedIn.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxLocation
            // 
            this.comboBoxLocation.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxLocation.Location = new System.Drawing.Point(104, 8);
            this.comboBoxLocation.Name = "comboBoxLocation";
            this.comboBoxLocation.Size = new System.Drawing.Size(144, 21);
            this.comboBoxLocation.TabIndex = 1;
            this.comboBoxLocation.SelectedIndexChanged += new System.EventHandler(this.comboBoxLocation_SelectedIndexChanged);
            // 
            // tabControlAdvcSearch
            // 
            this.tabControlAdvcSearch.Controls.Add(this.tabPageGeneral);
            this.tabControlAdvcSearch.Controls.Add(this.tabPageLansaRel);
            this.tabControlAdvcSearch.Controls.Add(this.tabPageMore);
            this.tabControlAdvcSearch.Location = new System.Drawing.Point(8, 32);
            this.tabControlAdvcSearch.Name = "tabControlAdvcSearch";
            this.tabControlAdvcSearch.SelectedIndex = 0;
            this.tabControlAdvcSearch.Size = new System.Drawing.Size(332, 312);
            this.tabControlAdvcSearch.TabIndex = 3;
            this.tabControlAdvcSearch.SelectedIndexChanged += new System.EventHandler(this.tabControlASearch_SelectedIndexChanged);
            // 
            // tabPageGeneral
            // 
            this.tabPageGeneral.Controls.Add(this.groupBox2);
            this.tabPageGeneral.Controls.Add(this.comboBoxStatus);
            this.tabPageGeneral.Controls.Add(this.labelStatus);
            this.tabPageGeneral.Controls.Add(this.textBoxContain);
            this.tabPageGeneral.Controls.Add(this.textBoxName);
            this.tabPageGeneral.Controls.Add(this.labelOfType);
            this.tabPageGeneral.Controls.Add(this.comboBoxOfType);
            this.tabPageGeneral.Controls.Add(this.labelContaining);
            this.tabPageGeneral.Controls.Add(this.labelNamed);
            this.tabPageGeneral.Location = new System.Drawing.Point(4, 22);
            this.tabPageGeneral.Name = "tabPageGeneral";
            this.tabPageGeneral.Size = new System.Drawing.Size(324, 286);
            this.tabPageGeneral.TabIndex = 0;
            this.tabPageGeneral.Text = "tabPage1";
            // 
            // groupBox2
            // 
            this.groupBox2.FlatStyle = FlatStyle.Popup;
            this.groupBox2.Location = new System.Drawing.Point(8, 99);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(312, 7);
            this.groupBox2.TabIndex = 6;
            this.groupBox2.TabStop = false;
            // 
            // comboBoxStatus
            // 
            this.comboBoxStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxStatus.Location = new System.Drawing.Point(115, 120);
            this.comboBoxStatus.Name = "comboBoxStatus";
            this.comboBoxStatus.Size = new System.Drawing.Size(168, 21);
            this.comboBoxStatus.TabIndex = 8;
            // 
            // labelStatus
            // 
            this.labelStatus.Location = new System.Drawing.Point(10, 120);
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.TabIndex = 7;
            this.labelStatus.Text = "label4";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textBoxContain
            // 
            this.textBoxContain.Location = new System.Drawing.Point(115, 40);
            this.textBoxContain.Name = "textBoxContain";
            this.textBoxContain.Size = new System.Drawing.Size(168, 20);
            this.textBoxContain.TabIndex = 3;
            this.textBoxContain.Text = "textBox2";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(115, 16);
            this.textBoxName.MaxLength = 254;
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(168, 20);
            this.textBoxName.TabIndex = 1;
            this.textBoxName.Text = "textBox1";
            // 
            // labelOfType
            // 
            this.labelOfType.Location = new System.Drawing.Point(10, 64);
            this.labelOfType.Name = "labelOfType";
            this.labelOfType.TabIndex = 4;
            this.labelOfType.Text = "label3";
            this.labelOfType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboBoxOfType
            // 
            this.comboBoxOfType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxOfType.Location = new System.Drawing.Point(115, 64);
            this.comboBoxOfType.Name = "comboBoxOfType";
            this.comboBoxOfType.Size = new System.Drawing.Size(168, 21);
            this.comboBoxOfType.Sorted = true;
            this.comboBoxOfType.TabIndex = 5;
            this.comboBoxOfType.DropDown += new System.EventHandler(this.comboBoxOfType_DropDown);
            // 
            // labelContaining
            // 
            this.labelContaining.Location = new System.Drawing.Point(10, 40);
            this.labelContaining.Name = "labelContaining";
            this.labelContaining.TabIndex = 2;
            this.labelContaining.Text = "label2";
            this.labelContaining.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // labelNamed
            // 
            this.labelNamed.Location = new System.Drawing.Point(10, 16);
            this.labelNamed.Name = "labelNamed";
            this.labelNamed.TabIndex = 0;
            this.labelNamed.Text = "label1";
            this.labelNamed.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // tabPageLansaRel
            // 
            this.tabPageLansaRel.Controls.Add(this.labelValueAnd);
            this.tabPageLansaRel.Controls.Add(this.textBoxAttribute);
            this.tabPageLansaRel.Controls.Add(this.checkBoxAttributes);
            this.tabPageLansaRel.Controls.Add(this.buttonAddToList);
            this.tabPageLansaRel.Controls.Add(this.comboBoxAttCondition);
            this.tabPageLansaRel.Controls.Add(this.labelValue);
            this.tabPageLansaRel.Controls.Add(this.labelCondition);
            this.tabPageLansaRel.Controls.Add(this.labelDefineMore);
            this.tabPageLansaRel.Controls.Add(this.buttonRemove);
            this.tabPageLansaRel.Controls.Add(this.listBoxCriteria);
            this.tabPageLansaRel.Controls.Add(this.labelCriteria);
            this.tabPageLansaRel.Controls.Add(this.groupBox1);
            this.tabPageLansaRel.Controls.Add(this.textBoxValue);
            this.tabPageLansaRel.Controls.Add(this.textBoxValueTo);
            this.tabPageLansaRel.Controls.Add(this.dtPickerValueFrom);
            this.tabPageLansaRel.Controls.Add(this.dtPickerValueTo);
            this.tabPageLansaRel.Location = new System.Drawing.Point(4, 22);
            this.tabPageLansaRel.Name = "tabPageLansaRel";
            this.tabPageLansaRel.Size = new System.Drawing.Size(324, 286);
            this.tabPageLansaRel.TabIndex = 1;
            this.tabPageLansaRel.Text = "tabPage2";
            // 
            // labelValueAnd
            // 
            this.labelValueAnd.Location = new System.Drawing.Point(206, 232);
            this.labelValueAnd.Name = "labelValueAnd";
            this.labelValueAnd.Size = new System.Drawing.Size(23, 16);
            this.labelValueAnd.TabIndex = 11;
            this.labelValueAnd.Text = "and";
            this.labelValueAnd.Visible = false;
            // 
            // textBoxAttribute
            // 
            this.textBoxAttribute.Location = new System.Drawing.Point(8, 204);
            this.textBoxAttribute.Name = "textBoxAttribute";
            this.textBoxAttribute.Size = new System.Drawing.Size(128, 20);
            this.textBoxAttribute.TabIndex = 5;
            this.textBoxAttribute.Text = "";
            this.textBoxAttribute.TextChanged += new System.EventHandler(this.textBoxAttribute_TextChanged);
            // 
            // checkBoxAttributes
            // 
            this.checkBoxAttributes.Appearance = System.Windows.Forms.Appearance.Button;
            this.checkBoxAttributes.AutoCheck = false;
            this.checkBoxAttributes.FlatStyle = FlatStyle.Flat;
            this.checkBoxAttributes.Location = new System.Drawing.Point(8, 180);
            this.checkBoxAttributes.Name = "checkBoxAttributes";
            this.checkBoxAttributes.Size = new System.Drawing.Size(80, 22);
            this.checkBoxAttributes.TabIndex = 4;
            this.checkBoxAttributes.Text = "checkBoxAttributes";
            this.checkBoxAttributes.KeyPress += new KeyPressEventHandler(this.checkBoxAttributes_KeyPress);
            this.checkBoxAttributes.KeyUp += new KeyEventHandler(this.checkBoxAttributes_KeyUp);
            this.checkBoxAttributes.MouseDown += new MouseEventHandler(this.checkBoxAttributes_MouseDown);
            // 
            // buttonAddToList
            // 
            this.buttonAddToList.Location = new System.Drawing.Point(243, 256);
            this.buttonAddToList.Name = "buttonAddToList";
            this.buttonAddToList.TabIndex = 14;
            this.buttonAddToList.Text = "AddToList";
            this.buttonAddToList.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonAddToList.Click += new System.EventHandler(this.buttonAddToList_Click);
            // 
            // comboBoxAttCondition
            // 
            this.comboBoxAttCondition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxAttCondition.Enabled = false;
            this.comboBoxAttCondition.Location = new System.Drawing.Point(137, 204);
            this.comboBoxAttCondition.Name = "comboBoxAttCondition";
            this.comboBoxAttCondition.Size = new System.Drawing.Size(90, 21);
            this.comboBoxAttCondition.TabIndex = 7;
            this.comboBoxAttCondition.SelectedIndexChanged += new System.EventHandler(this.comboBoxAttCondition_SelectedIndexChanged);
            // 
            // labelValue
            // 
            this.labelValue.Location = new System.Drawing.Point(230, 188);
            this.labelValue.Name = "labelValue";
            this.labelValue.Size = new System.Drawing.Size(86, 16);
            this.labelValue.TabIndex = 8;
            this.labelValue.Text = "label5";
            // 
            // labelCondition
            // 
            this.labelCondition.Location = new System.Drawing.Point(137, 188);
            this.labelCondition.Name = "labelCondition";
            this.labelCondition.Size = new System.Drawing.Size(100, 16);
            this.labelCondition.TabIndex = 6;
            this.labelCondition.Text = "label4";
            // 
            // labelDefineMore
            // 
            this.labelDefineMore.AutoSize = true;
            this.labelDefineMore.Location = new System.Drawing.Point(8, 164);
            this.labelDefineMore.Name = "labelDefineMore";
            this.labelDefineMore.Size = new System.Drawing.Size(35, 16);
            this.labelDefineMore.TabIndex = 3;
            this.labelDefineMore.Text = "label2";
            // 
            // buttonRemove
            // 
            this.buttonRemove.Enabled = false;
            this.buttonRemove.Location = new System.Drawing.Point(243, 143);
            this.buttonRemove.Name = "buttonRemove";
            this.buttonRemove.TabIndex = 2;
            this.buttonRemove.Text = "Remove";
            this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
            // 
            // listBoxCriteria
            // 
            this.listBoxCriteria.HorizontalScrollbar = true;
            this.listBoxCriteria.Location = new System.Drawing.Point(8, 32);
            this.listBoxCriteria.Name = "listBoxCriteria";
            this.listBoxCriteria.Size = new System.Drawing.Size(310, 108);
            this.listBoxCriteria.TabIndex = 1;
            this.listBoxCriteria.SelectedIndexChanged += new System.EventHandler(this.listBoxCriteria_SelectedIndexChanged);
            // 
            // labelCriteria
            // 
            this.labelCriteria.Location = new System.Drawing.Point(8, 8);
            this.labelCriteria.Name = "labelCriteria";
            this.labelCriteria.Size = new System.Drawing.Size(248, 16);
            this.labelCriteria.TabIndex = 0;
            this.labelCriteria.Text = "label1";
            // 
            // groupBox1
            // 
            this.groupBox1.FlatStyle = FlatStyle.Popup;
            this.groupBox1.Location = new System.Drawing.Point(8, 170);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(310, 7);
            this.groupBox1.TabIndex = 3;
            this.groupBox1.TabStop = false;
            // 
            // textBoxValue
            // 
            this.textBoxValue.Enabled = false;
            this.textBoxValue.Location = new System.Drawing.Point(230, 204);
            this.textBoxValue.MaxLength = 254;
            this.textBoxValue.Name = "textBoxValue";
            this.textBoxValue.Size = new System.Drawing.Size(86, 20);
            this.textBoxValue.TabIndex = 10;
            this.textBoxValue.Text = "textBox3";
            this.textBoxValue.KeyPress += new KeyPressEventHandler(this.textBoxValue_KeyPress);
            this.textBoxValue.TextChanged += new System.EventHandler(this.textBoxValue_TextChanged);
            // 
            // textBoxValueTo
            // 
            this.textBoxValueTo.Location = new System.Drawing.Point(230, 230);
            this.textBoxValueTo.MaxLength = 254;
            this.textBoxValueTo.Name = "textBoxValueTo";
            this.textBoxValueTo.Size = new System.Drawing.Size(86, 20);
            this.textBoxValueTo.TabIndex = 13;
            this.textBoxValueTo.Text = "textBox3";
            this.textBoxValueTo.Visible = false;
            this.textBoxValueTo.KeyPress += new KeyPressEventHandler(this.textBoxValue_KeyPress);
            this.textBoxValueTo.TextChanged += new System.EventHandler(this.textBoxValue_TextChanged);
            // 
            // dtPickerValueFrom
            // 
            this.dtPickerValueFrom.Format = DateTimePickerFormat.Short;
            this.dtPickerValueFrom.Location = new System.Drawing.Point(230, 204);
            this.dtPickerValueFrom.Name = "dtPickerValueFrom";
            this.dtPickerValueFrom.Size = new System.Drawing.Size(90, 20);
            this.dtPickerValueFrom.TabIndex = 9;
            this.dtPickerValueFrom.Visible = false;
            this.dtPickerValueFrom.ValueChanged += new System.EventHandler(this.dtPickerValueFrom_ValueChanged);
            // 
            // dtPickerValueTo
            // 
            this.dtPickerValueTo.Format = DateTimePickerFormat.Short;
            this.dtPickerValueTo.Location = new System.Drawing.Point(230, 229);
            this.dtPickerValueTo.Name = "dtPickerValueTo";
            this.dtPickerValueTo.Size = new System.Drawing.Size(90, 20);
            this.dtPickerValueTo.TabIndex = 12;
            this.dtPickerValueTo.Visible = false;
            this.dtPickerValueTo.ValueChanged += new System.EventHandler(this.dtPickerValueFrom_ValueChanged);
            // 
            // tabPageMore
            // 
            this.tabPageMore.Controls.Add(this.groupBox3);
            this.tabPageMore.Controls.Add(this.labelAnd);
            this.tabPageMore.Controls.Add(this.dateTimePickerTo);
            this.tabPageMore.Controls.Add(this.labelKiloByte);
            this.tabPageMore.Controls.Add(this.labelDay);
            this.tabPageMore.Controls.Add(this.labelMonth);
            this.tabPageMore.Controls.Add(this.dateTimePickerFrom);
            this.tabPageMore.Controls.Add(this.numericUpDownSize);
            this.tabPageMore.Controls.Add(this.numericUpDownDay);
            this.tabPageMore.Controls.Add(this.numericUpDownMonth);
            this.tabPageMore.Controls.Add(this.comboBoxSize);
            this.tabPageMore.Controls.Add(this.checkBoxSize);
            this.tabPageMore.Controls.Add(this.radioDurMonth);
            this.tabPageMore.Controls.Add(this.radioDurDay);
            this.tabPageMore.Controls.Add(this.radioBetween);
            this.tabPageMore.Controls.Add(this.comboBoxDate);
            this.tabPageMore.Controls.Add(this.checkBoxDate);
            this.tabPageMore.Controls.Add(this.label1);
            this.tabPageMore.Controls.Add(this.label2);
            this.tabPageMore.Location = new System.Drawing.Point(4, 22);
            this.tabPageMore.Name = "tabPageMore";
            this.tabPageMore.Size = new System.Drawing.Size(324, 286);
            this.tabPageMore.TabIndex = 2;
            this.tabPageMore.Text = "tabPage3";
            // 
            // groupBox3
            // 
            this.groupBox3.FlatStyle = FlatStyle.Popup;
            this.groupBox3.Location = new System.Drawing.Point(8, 176);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(310, 7);
            this.groupBox3.TabIndex = 14;
            this.groupBox3.TabStop = false;
            // 
            // labelAnd
            // 
            this.labelAnd.Location = new System.Drawing.Point(80, 80);
            this.labelAnd.Name = "labelAnd";
            this.labelAnd.Size = new System.Drawing.Size(48, 16);
            this.labelAnd.TabIndex = 4;
            this.labelAnd.Text = "label4";
            // 
            // dateTimePickerTo
            // 
            this.dateTimePickerTo.Format = DateTimePickerFormat.Short;
            this.dateTimePickerTo.Location = new System.Drawing.Point(144, 80);
            this.dateTimePickerTo.Name = "dateTimePickerTo";
            this.dateTimePickerTo.Size = new System.Drawing.Size(160, 20);
            this.dateTimePickerTo.TabIndex = 5;
            // 
            // labelKiloByte
            // 
            this.labelKiloByte.Enabled = false;
            this.labelKiloByte.Location = new System.Drawing.Point(240, 194);
            this.labelKiloByte.Name = "labelKiloByte";
            this.labelKiloByte.Size = new System.Drawing.Size(56, 22);
            this.labelKiloByte.TabIndex = 18;
            this.labelKiloByte.Text = "label3";
            // 
            // labelDay
            // 
            this.labelDay.Location = new System.Drawing.Point(240, 146);
            this.labelDay.Name = "labelDay";
            this.labelDay.Size = new System.Drawing.Size(56, 22);
            this.labelDay.TabIndex = 13;
            this.labelDay.Text = "label2";
            // 
            // labelMonth
            // 
            this.labelMonth.Location = new System.Drawing.Point(240, 114);
            this.labelMonth.Name = "labelMonth";
            this.labelMonth.Size = new System.Drawing.Size(56, 21);
            this.labelMonth.TabIndex = 8;
            this.labelMonth.Text = "label1";
            // 
            // dateTimePickerFrom
            // 
            this.dateTimePickerFrom.Format = DateTimePickerFormat.Short;
            this.dateTimePickerFrom.Location = new System.Drawing.Point(144, 48);
            this.dateTimePickerFrom.Name = "dateTimePickerFrom";
            this.dateTimePickerFrom.Size = new System.Drawing.Size(160, 20);
            this.dateTimePickerFrom.TabIndex = 3;
            // 
            // numericUpDownSize
            // 
            this.numericUpDownSize.Enabled = false;
            this.numericUpDownSize.Location = new System.Drawing.Point(192, 192);
            this.numericUpDownSize.Name = "numericUpDownSize";
            this.numericUpDownSize.Size = new System.Drawing.Size(48, 20);
            this.numericUpDownSize.Increment = new decimal(new int[] {
                                                                         10,
                                                                         0,
                                                                         0,
                                                                         0});
            this.numericUpDownSize.ThousandsSeparator = true;
            this.numericUpDownSize.TabIndex = 17;
            // 
            // numericUpDownDay
            // 
            this.numericUpDownDay.Location = new System.Drawing.Point(191, 144);
            this.numericUpDownDay.Name = "numericUpDownDay";
            this.numericUpDownDay.Size = new System.Drawing.Size(48, 20);
            this.numericUpDownDay.TabIndex = 11;
            // 
            // numericUpDownMonth
            // 
            this.numericUpDownMonth.Location = new System.Drawing.Point(191, 112);
            this.numericUpDownMonth.Name = "numericUpDownMonth";
            this.numericUpDownMonth.Size = new System.Drawing.Size(48, 20);
            this.numericUpDownMonth.TabIndex = 7;
            // 
            // comboBoxSize
            // 
            this.comboBoxSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxSize.Enabled = false;
            this.comboBoxSize.ItemHeight = 13;
            this.comboBoxSize.Location = new System.Drawing.Point(68, 192);
            this.comboBoxSize.Name = "comboBoxSize";
            this.comboBoxSize.Size = new System.Drawing.Size(120, 21);
            this.comboBoxSize.TabIndex = 16;
            // 
            // checkBoxSize
            // 
            this.checkBoxSize.FlatStyle = FlatStyle.System;
            this.checkBoxSize.Location = new System.Drawing.Point(8, 192);
            this.checkBoxSize.Name = "checkBoxSize";
            this.checkBoxSize.Size = new System.Drawing.Size(56, 24);
            this.checkBoxSize.TabIndex = 15;
            this.checkBoxSize.Text = "check";
            this.checkBoxSize.CheckedChanged += new System.EventHandler(this.RefreshMoreTab);
            // 
            // radioDurMonth
            // 
            this.radioDurMonth.FlatStyle = FlatStyle.System;
            this.radioDurMonth.Location = new System.Drawing.Point(64, 112);
            this.radioDurMonth.Name = "radioDurMonth";
            this.radioDurMonth.Size = new System.Drawing.Size(128, 24);
            this.radioDurMonth.TabIndex = 6;
            this.radioDurMonth.Text = "radioButton3";
            this.radioDurMonth.CheckedChanged += new EventHandler(this.OnRadioCheckedChange);
            // 
            // radioDurDay
            // 
            this.radioDurDay.FlatStyle = FlatStyle.System;
            this.radioDurDay.Location = new System.Drawing.Point(64, 144);
            this.radioDurDay.Name = "radioDurDay";
            this.radioDurDay.Size = new System.Drawing.Size(128, 24);
            this.radioDurDay.TabIndex = 10;
            this.radioDurDay.Text = "radioButton2";
            this.radioDurDay.CheckedChanged += new EventHandler(this.OnRadioCheckedChange);
            // 
            // radioBetween
            // 
            this.radioBetween.FlatStyle = FlatStyle.System;
            this.radioBetween.Location = new System.Drawing.Point(64, 48);
            this.radioBetween.Name = "radioBetween";
            this.radioBetween.Size = new System.Drawing.Size(80, 24);
            this.radioBetween.TabIndex = 2;
            this.radioBetween.Text = "radio";
            this.radioBetween.CheckedChanged += new EventHandler(this.OnRadioCheckedChange);
            // 
            // comboBoxDate
            // 
            this.comboBoxDate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDate.ItemHeight = 13;
            this.comboBoxDate.Location = new System.Drawing.Point(64, 16);
            this.comboBoxDate.Name = "comboBoxDate";
            this.comboBoxDate.Size = new System.Drawing.Size(121, 21);
            this.comboBoxDate.TabIndex = 1;
            // 
            // checkBoxDate
            // 
            this.checkBoxDate.FlatStyle = FlatStyle.System;
            this.checkBoxDate.Location = new System.Drawing.Point(8, 16);
            this.checkBoxDate.Name = "checkBoxDate";
            this.checkBoxDate.Size = new System.Drawing.Size(56, 24);
            this.checkBoxDate.TabIndex = 0;
            this.checkBoxDate.Text = "check";
            this.checkBoxDate.CheckedChanged += new System.EventHandler(this.RefreshMoreTab);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(248, 144);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(56, 16);
            this.label1.TabIndex = 17;
            this.label1.Text = "label2";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(248, 112);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.TabIndex = 9;
            this.label2.Text = "label1";
            // 
            // buttonSearchNow
            // 
            this.buttonSearchNow.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonSearchNow.Enabled = false;
            this.buttonSearchNow.Location = new System.Drawing.Point(344, 34);
            this.buttonSearchNow.Name = "buttonSearchNow";
            this.buttonSearchNow.Size = new System.Drawing.Size(88, 23);
            this.buttonSearchNow.TabIndex = 4;
            this.buttonSearchNow.Text = "Search";
            this.buttonSearchNow.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonSearchNow.Click += new System.EventHandler(this.buttonSearchNow_Click);
            // 
            // buttonStopSearch
            // 
            this.buttonStopSearch.Location = new System.Drawing.Point(344, 128);
            this.buttonStopSearch.Name = "buttonStopSearch";
            this.buttonStopSearch.Size = new System.Drawing.Size(88, 23);
            this.buttonStopSearch.TabIndex = 7;
            this.buttonStopSearch.Text = "Stop";
            this.buttonStopSearch.Visible = false;
            this.buttonStopSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            // 
            // buttonNewSearch
            // 
            this.buttonNewSearch.Location = new System.Drawing.Point(344, 64);
            this.buttonNewSearch.Name = "buttonNewSearch";
            this.buttonNewSearch.Size = new System.Drawing.Size(88, 23);
            this.buttonNewSearch.TabIndex = 5;
            this.buttonNewSearch.Text = "New";
            this.buttonNewSearch.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNewSearch.Click += new System.EventHandler(this.buttonNewSearch_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(344, 96);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(88, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Click += new EventHandler(this.menuItemExit_Click);
            // 
            // groupBox4
            // 
            this.groupBox4.Location = new System.Drawing.Point(0, 0);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(440, 7);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            // 
            // AdvanceSearchForm
            // 
            this.AcceptButton = this.buttonSearchNow;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(440, 347);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.tabControlAdvcSearch);
            this.Controls.Add(this.buttonNewSearch);
            this.Controls.Add(this.buttonStopSearch);
            this.Controls.Add(this.buttonSearchNow);
            this.Controls.Add(this.comboBoxLocation);
            this.Controls.Add(this.labelLocatedIn);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Menu = this.mainMenuASrch;
            this.MinimizeBox = false;
            this.Name = "AdvanceSearchForm";
            this.ShowInTaskbar = false;
            this.Text = "AdvanceSearchForm";
            this.tabControlAdvcSearch.ResumeLayout(false);
            this.tabPageGeneral.ResumeLayout(false);
            this.tabPageLansaRel.ResumeLayout(false);
            this.tabPageMore.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownSize)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownDay)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownMonth)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion


        /// <summary>
        /// Prepares the dialog for one SearchData and fills the tab currently selected. It is also
        /// called again from menuItemOpen_Click with a freshly loaded SearchData.
        /// </summary>
        public void Initialize(SearchData searchData)
        {
            // An explicit peer puts the dialog into a bound mode. The peer is registered and its
            // index stored, the File and Help menus are removed, and the search button is
            // relabelled OK.
            if (searchData.Peer != null)
            {
                searchData.PeerIdx = EPeers.AddPeer(searchData.Peer, searchData.Peer.Name, false);
                Menu.MenuItems.Clear();
                this.buttonSearchNow.Text = RC.Labels.OK;
                // A zero MainFolderFlag means no folder was chosen, so a default is picked from
                // the peer. The default instance gets DocumentSpace, a remote peer gets
                // RemoteSpace, and any other peer gets LocalSpace.
                if (searchData.MainFolderFlag == 0)
                {
                    if (searchData.Peer.IsDefaultInstance)
                        searchData.MainFolderFlag = FolderFlag.DocumentSpace;
                    else if (searchData.Peer.IsRemote)
                        searchData.MainFolderFlag = FolderFlag.RemoteSpace;
                    else
                        searchData.MainFolderFlag = FolderFlag.LocalSpace;
                }
            }
            // Uses the text box window handles, so these helpers are created here rather than in
            // the constructor. Each text box keeps a separate history.
            autoCompleteName = new AutoComplete(this.textBoxName.Handle,
                                                @"Software\TORTEZA\LansaRel\TypedValues\Search\Name");
            autoCompleteContaining = new AutoComplete(this.textBoxContain.Handle,
                                                @"Software\TORTEZA\LansaRel\TypedValues\Search\Contain");
            this.searchData = searchData;
            // Replaces the list with a new ArrayList holding the same items. Adding or removing
            // criteria in the dialog therefore does not change the list object the caller passed
            // in.
            this.searchData.CriteriaItems = new ArrayList(searchData.CriteriaItems);
            SearchControl.FillComboBoxLocation(searchData, comboBoxLocation);
            // All flags are cleared first, so a second call, such as from Open, makes every tab
            // reload from the new searchData the next time it is shown.
            this.IsGeneralFill = IsLansaRelFill = IsMoreFill = false;
            switch (tabControlAdvcSearch.SelectedIndex)
            {
                case 0:
                    InitGeneralTab();
                    break;
                case 1:
                    InitLansaRelTab();
                    break;
                case 2:
                    InitMoreTab();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Copies name, contents, file type and status from searchData into the first tab.
        /// </summary>
        private void InitGeneralTab()
        {
            IsGeneralFill = true;
            textBoxName.Text = searchData.Name;
            textBoxContain.Text = searchData.Contain;
            // The "all types" entry is added only once, at index 0. FillComboBoxFileType depends
            // on the count being exactly 1 to decide that registry types still need loading.
            if (comboBoxOfType.Items.Count == 0)
            {
                comboBoxOfType.AddItem(" " + RC.SearchDialog.AllTypes, -1);
            }
            // FileType holds backslash-separated extensions. Only the first extension is passed to
            // the shell, with the normal-file attribute and USEFILEATTRIBUTES, so no real file is
            // needed, and the type name comes back in szTypeName.
            if (searchData.FileType != "")
            {
                string[] exts = searchData.FileType.Split(new char[] { '\\' });
                Win32.Shell.SHFILEINFO shinfo = new Win32.Shell.SHFILEINFO();
                Win32.Shell.API.SHGetFileInfo(exts[0], 128, ref shinfo,
                    Marshal.SizeOf(shinfo.GetType()), Win32.Shell.SHGFI.SHGFI_TYPENAME | Win32.Shell.SHGFI.SHGFI_USEFILEATTRIBUTES);
                // The registry types must be loaded before the lookup. Otherwise only the "all
                // types" entry would exist and the search would always fall back to index 0.
                FillComboBoxFileType();
                // If no entry matches the shell type name exactly, the selection falls back to
                // "all types".
                int itemIndex = comboBoxOfType.FindStringExact(shinfo.szTypeName, 0);
                if (itemIndex == -1)
                    comboBoxOfType.SelectedIndex = 0;
                else
                    comboBoxOfType.SelectedIndex = itemIndex;
            }
            else
                comboBoxOfType.SelectedIndex = 0;

            // The first status entry means any status. The selected index is DocStatus + 1, so a
            // DocStatus of -1 selects that first entry, and UpdateSearchData subtracts 1 again.
            if (comboBoxStatus.Items.Count == 0)
            {
                comboBoxStatus.Items.Add(RC.SearchDialog.AllStatus);
                comboBoxStatus.Items.Add(eEnums.Get(eDocumentStatus.CheckedIn));
                comboBoxStatus.Items.Add(eEnums.Get(eDocumentStatus.CheckedOut));
                comboBoxStatus.Items.Add(eEnums.Get(eDocumentStatus.Finalized));
            }
            comboBoxStatus.SelectedIndex = (searchData.DocStatus + 1);
        }

        /// <summary>
        /// Rebuilds the criteria list and the attribute context menu from the current peer's
        /// schemas, then clears the condition and value editor.
        /// </summary>
        private void InitLansaRelTab()
        {
            IsLansaRelFill = true;
            InitCriteriaList();
            contextMenuAttribute.MenuItems.Clear();
            // Schemas of Internal type and the one whose ID is "File" are skipped. The variable s
            // counts only the schemas that are kept, so the sort below runs over the first s
            // slots.
            int s = 0, j = 0, nbSchema = ePeer.Schemas.Count;
            ESchema[] sorted = new ESchema[nbSchema];
            int[] order = new int[nbSchema];
            foreach (ESchema schema1 in ePeer.Schemas)
            {
                if (schema1.Type == eSchemaType.Internal || schema1.ID == "File")
                    continue;
                // Sort keys work like this. An explicit DisplayOrder is used as it is, and a
                // System schema with -1 gets 200. Any other -1 gets 100 + s, read after s++ has
                // already run: the third kept schema (s = 2) gets key 103.
                sorted[s] = schema1;
                if (schema1.DisplayOrder == -1 && schema1.Type == eSchemaType.System)
                    order[s++] = 200;
                else
                    order[s++] = (schema1.DisplayOrder == -1 ? (100 + s) : schema1.DisplayOrder);
            }
            nbSchema = s;
            // Sorts the keys and, in parallel, the schemas over the first nbSchema entries only.
            // The unused tail of both arrays stays out of the sort.
            Array.Sort(order, sorted, 0, nbSchema);
            for (s = 0; s < nbSchema; s++)
            {
                ESchema schema = sorted[s];
                // Schemas with no properties get no menu entry. Each other schema gets a submenu
                // with one AttributeMenuItem per property, and the property's position is stored
                // as its index.
                if (schema.Properties.Count > 0)
                {
                    // When FullDisplayName is set, each item's caption is prefixed with the schema
                    // label and a colon, for example "Label:Prop".
                    string text = schema.FullDisplayName ? schema.Label + ":" : "";
                    int x = this.contextMenuAttribute.MenuItems.Count;
                    this.contextMenuAttribute.MenuItems.Add(schema.Label);
                    int nbProp = 0;
                    foreach (LansaRel.Core.Schema.PropSpec prop in schema.Properties)
                    {
                        AttributeMenuItem it = new AttributeMenuItem(text + prop.Label,
                            new EventHandler(OnAttMenuClick), searchData.PeerIdx, schema.Index, nbProp, prop.Type);
                        this.contextMenuAttribute.MenuItems[x].MenuItems.Add(it);
                        nbProp++;
                    }
                }
            }
            // Clears the value editor and disables Add and Remove, so no stale attribute from
            // another peer can be added.
            textBoxAttribute.Text = textBoxValue.Text = textBoxValueTo.Text = "";
            dtPickerValueFrom.Value = dtPickerValueTo.Value = DateTime.Now;
            buttonAddToList.Enabled = buttonRemove.Enabled = false;
        }


        /// <summary>
        /// Copies the date and size criteria from searchData into the third tab and sets the ranges
        /// of the numeric boxes.
        /// </summary>
        private void InitMoreTab()
        {
            IsMoreFill = true;
            if (comboBoxDate.Items.Count == 0)
            {
                comboBoxDate.Items.Add(RC.SearchDialog.Modified);
                comboBoxDate.Items.Add(RC.SearchDialog.Created);
                comboBoxDate.Items.Add(RC.SearchDialog.Accessed);
            }
            comboBoxDate.SelectedIndex = searchData.DateType;
            // Month and day counts start at 1, and the size box allows 0 up to 2147483646. These
            // ranges apply before the stored values are written into the boxes.
            numericUpDownMonth.Minimum = 1;
            numericUpDownDay.Minimum = 1;
            numericUpDownSize.Minimum = 0;

            numericUpDownMonth.Maximum = 4000;
            numericUpDownDay.Maximum = 120000;
            numericUpDownSize.Maximum = 2147483646;

            if (comboBoxSize.Items.Count == 0)
            {
                comboBoxSize.Items.Add(RC.SearchDialog.AtLeast);
                comboBoxSize.Items.Add(RC.SearchDialog.AtMost);
            }
            comboBoxSize.SelectedIndex = searchData.SizeType;
            // Checks the radio button that matches the stored mode. Any other value leaves the
            // radio buttons as they were.
            switch (searchData.DateTypeCondition)
            {
                case (int)SearchControl.SearchMode.Between:
                    radioBetween.Checked = true;
                    break;
                case (int)SearchControl.SearchMode.LastMonth:
                    radioDurMonth.Checked = true;
                    break;
                case (int)SearchControl.SearchMode.LastDay:
                    radioDurDay.Checked = true;
                    break;
            }
            dateTimePickerFrom.Value = searchData.DateFrom;
            dateTimePickerTo.Value = searchData.DateTo;
            // The stored numbers are written as text into the up-down boxes. UpdateSearchData
            // reads them back through Value.
            numericUpDownMonth.Text = searchData.DurMonth.ToString();
            numericUpDownDay.Text = searchData.DurDay.ToString();
            numericUpDownSize.Text = searchData.SizeValue.ToString();
            checkBoxDate.Checked = searchData.HasDateCriteria;
            checkBoxSize.Checked = searchData.HasSizeCriteria;
            // Called directly so the enabling rules apply even when setting the check boxes raised
            // no CheckedChanged event.
            RefreshMoreTab(null, null);
        }

        /// <summary>
        /// Enables the date controls from checkBoxDate and the size controls from checkBoxSize. It
        /// then lets OnRadioCheckedChange narrow the date controls to the selected radio button.
        /// </summary>
        private void RefreshMoreTab(object sender, EventArgs e)
        {
            bool enabled = checkBoxDate.Checked;
            comboBoxDate.Enabled = enabled;
            radioBetween.Enabled = radioDurMonth.Enabled = radioDurDay.Enabled = enabled;
            numericUpDownMonth.Enabled = enabled;
            numericUpDownDay.Enabled = enabled;
            // The size line below runs afterwards, so checkBoxSize, not checkBoxDate, decides the
            // final state of numericUpDownSize.
            numericUpDownSize.Enabled = enabled;
            dateTimePickerFrom.Enabled = dateTimePickerTo.Enabled = enabled;
            labelDay.Enabled = labelMonth.Enabled = labelAnd.Enabled = enabled;

            enabled = checkBoxSize.Checked;
            comboBoxSize.Enabled = numericUpDownSize.Enabled = labelKiloByte.Enabled = enabled;

            // Must run last. Otherwise the blanket enable above would leave the month, day and
            // between controls enabled whatever radio button is chosen.
            this.OnRadioCheckedChange(null, null);
        }

        /// <summary>
        /// Fills each tab the first time it is selected. It also resets Enter to trigger Search
        /// Now, since Add to list may have taken Enter on the criteria tab.
        /// </summary>
        private void tabControlASearch_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.AcceptButton = this.buttonSearchNow;

            if (this.tabControlAdvcSearch.TabPages[tabControlAdvcSearch.SelectedIndex] == this.tabPageGeneral)
            {
                if (IsGeneralFill == false)
                    InitGeneralTab();
            }
            else if (this.tabControlAdvcSearch.TabPages[tabControlAdvcSearch.SelectedIndex] == this.tabPageLansaRel)
            {
                if (IsLansaRelFill == false)
                    InitLansaRelTab();
            }
            else if (this.tabControlAdvcSearch.TabPages[tabControlAdvcSearch.SelectedIndex] == this.tabPageMore)
            {
                if (IsMoreFill == false)
                    InitMoreTab();
            }
        }

        /// <summary>
        /// Fills the list from searchData.CriteriaItems. An empty list shows a prompt string and is
        /// disabled. That disabled state is how AddToList and UpdateSearchData tell the prompt
        /// apart from real criteria.
        /// </summary>
        private void InitCriteriaList()
        {
            listBoxCriteria.Enabled = true;
            listBoxCriteria.Items.Clear();
            if (searchData.CriteriaItems.Count == 0)
            {
                listBoxCriteria.Items.Add(RC.SearchDialog.AddCriteriaLabel);
                listBoxCriteria.Enabled = buttonRemove.Enabled = false;
            }
            else
            {
                foreach (CriteriaItem cit in searchData.CriteriaItems)
                {
                    listBoxCriteria.Items.Add(cit);
                }
            }
        }

        /// <summary>
        /// Turns the attribute, condition and value editor into a CriteriaItem and appends it, but
        /// only if ValidateValues passes.
        /// </summary>
        private void buttonAddToList_Click(object sender, EventArgs e)
        {
            if (ValidateValues())
            {

                // A disabled list holds only the prompt string, so the prompt is cleared before
                // the first real item goes in.
                if (!this.listBoxCriteria.Enabled)
                {
                    listBoxCriteria.Enabled = true;
                    listBoxCriteria.Items.Clear();
                }
                object oValue = textBoxValue.Text;
                AttributeItem att = (AttributeItem)textBoxAttribute.Tag;
                // Two attributes store an internal value rather than the text the user sees. A
                // file-extension label becomes the matching schema ID, if one is found, and an
                // access-level name becomes its number as a string. buttonRemove_Click reverses
                // both conversions.
                if (att.SchemaIdx == ePeer.FILESchemaIdx && att.PropIdx == ePeer.FILEExtensionIdx)
                {
                    ESchema schm = ePeer.GetESchemaByLabel(oValue.ToString());
                    if (schm != null)
                        oValue = schm.ID;
                }
                else if (att.SchemaIdx == ePeer.EDMSSchemaIdx && att.PropIdx == ePeer.EDMSAccessLevelPropIdx)
                {
                    oValue = ePeer.GetAccessLevel(oValue.ToString()).ToString();
                }
                object oToValue = textBoxValueTo.Text;
                // For a DateTime condition the DateTime values from the pickers replace the text
                // box strings.
                if (((CriteriaCondition)comboBoxAttCondition.SelectedItem).Type == eSchemaPropSpecType.DateTime)
                {
                    oValue = dtPickerValueFrom.Value;
                    oToValue = dtPickerValueTo.Value;
                }
                CriteriaItem item = new CriteriaItem((AttributeItem)textBoxAttribute.Tag,
                    oValue, oToValue, comboBoxAttCondition.SelectedIndex);
                // Selecting the new item raises SelectedIndexChanged, which enables Remove.
                listBoxCriteria.SelectedIndex = listBoxCriteria.Items.Add(item);
                ResetValue();
            }
        }

        /// <summary>
        /// Clears the editor after an item is added. The condition list is emptied, Add is
        /// disabled, Enter goes back to Search Now, and focus returns to the attributes button.
        /// </summary>
        private void ResetValue()
        {
            textBoxValue.Text = textBoxValueTo.Text = "";
            dtPickerValueFrom.Value = dtPickerValueTo.Value = DateTime.Now;
            textBoxValue.Visible = true;
            dtPickerValueFrom.Visible = false;
            comboBoxAttCondition.Items.Clear();
            textBoxAttribute.Text = "";
            buttonAddToList.Enabled = false;
            this.AcceptButton = this.buttonSearchNow;
            this.checkBoxAttributes.Focus();
        }

        
        /// <summary>
        /// Takes the selected criterion out of the list and loads it back into the editor, so
        /// Remove followed by Add to list works as an edit.
        /// </summary>
        private void buttonRemove_Click(object sender, EventArgs e)
        {
            int idx = listBoxCriteria.SelectedIndex;
            CriteriaItem crit = (CriteriaItem)listBoxCriteria.Items[idx];
            // The tag is set before the text. Setting the text raises
            // textBoxAttribute_TextChanged, which reads the tag as an AttributeItem to check it,
            // refills the condition list and clears the values. For that reason the condition and
            // values are restored only after this step.
            textBoxAttribute.Tag = crit;
            textBoxAttribute.Text = crit.AttributeStringLabel;
            // Restoring the condition index raises comboBoxAttCondition_SelectedIndexChanged,
            // which shows or hides the second value control to match.
            comboBoxAttCondition.SelectedIndex = crit.Condition.Index;
            comboBoxAttCondition.Enabled = buttonAddToList.Enabled = true;
            if (crit.PropType == eSchemaPropSpecType.DateTime)
            {
                if (crit.Condition.HasValue)
                    dtPickerValueFrom.Value = (DateTime)crit.Value;
                if (crit.Condition.HasToValue)
                    dtPickerValueTo.Value = (DateTime)crit.ToValue;
            }
            else
            {
                if (crit.Condition.HasValue)
                {
                    string value = crit.Value.ToString();
                    // Converts a stored schema ID back to its label and a stored access-level
                    // number back to its name, the reverse of buttonAddToList_Click.
                    if (crit.SchemaIdx == ePeer.FILESchemaIdx &&
                        crit.PropIdx == ePeer.FILEExtensionIdx)
                    {
                        ESchema schm = ePeer.GetESchema(value);
                        if (schm != null)
                            value = schm.Label;
                    }
                    else if (crit.SchemaIdx == ePeer.EDMSSchemaIdx &&
                        crit.PropIdx == ePeer.EDMSAccessLevelPropIdx)
                        value = ePeer.GetAccessLevel(Convert.ToInt32(value));

                    textBoxValue.Text = value;
                }
                if (crit.Condition.HasToValue)
                    textBoxValueTo.Text = crit.ToValue.ToString();
            }
            // Enter now re-adds the criterion that was just taken out.
            this.AcceptButton = this.buttonAddToList;
            listBoxCriteria.Items.RemoveAt(idx);
            // When the last real item is removed, the prompt comes back and the list is disabled.
            // Otherwise the same index, or the one before it, is selected: removing index 2 of 3
            // selects index 1.
            if (listBoxCriteria.Items.Count == 0)
            {
                listBoxCriteria.Enabled = false;
                listBoxCriteria.Items.Add(RC.SearchDialog.AddCriteriaLabel);
            }
            else
                listBoxCriteria.SelectedIndex = idx < listBoxCriteria.Items.Count ? idx : idx - 1;
        }

        /// <summary>
        /// Copies every tab into srchData. Any tab not yet filled is first loaded from
        /// this.searchData, so values the user never saw still come through unchanged.
        /// </summary>
        private void UpdateSearchData(ref SearchData srchData)
        {
            srchData.PeerIdx = this.searchData.PeerIdx;

            //General Sheet
            if (!IsGeneralFill)
                InitGeneralTab();
            srchData.Name = textBoxName.Text;
            srchData.Contain = textBoxContain.Text;

            // Index 0 means all types and gives an empty FileType. Any other entry is looked up by
            // its display text in fileTypeMap to get its backslash-joined extensions.
            srchData.FileType = "";
            if (comboBoxOfType.SelectedIndex > 0)
                srchData.FileType = fileTypeMap[comboBoxOfType.SelectedItem.ToString()].ToString();

            // Undoes the +1 offset from InitGeneralTab, so the "all status" entry becomes -1.
            srchData.DocStatus = comboBoxStatus.SelectedIndex - 1;
            srchData.MainFolderFlag = searchData.MainFolderFlag;

            //Tab LansaRel Sheet
            if (!IsLansaRelFill)
                InitLansaRelTab();
            srchData.CriteriaItems.Clear();
            // Only an enabled list holds real criteria. When disabled it holds just the prompt
            // string, so no criteria are copied.
            if (listBoxCriteria.Enabled)
            {
                foreach (CriteriaItem item in listBoxCriteria.Items)
                {
                    srchData.CriteriaItems.Add(item);
                }
            }

            //Tab More Sheet
            if (!IsMoreFill)
                InitMoreTab();
            srchData.HasDateCriteria = checkBoxDate.Checked;
            srchData.DateType = comboBoxDate.SelectedIndex;
            // Only the fields of the chosen date mode are written. The fields of the other modes
            // keep whatever srchData already held.
            if (checkBoxDate.Checked)
            {
                if (this.radioBetween.Checked)
                {
                    srchData.DateTypeCondition = (int)SearchControl.SearchMode.Between;
                    srchData.DateFrom = this.dateTimePickerFrom.Value;
                    srchData.DateTo = this.dateTimePickerTo.Value;
                }
                else if (this.radioDurMonth.Checked)
                {
                    srchData.DateTypeCondition = (int)SearchControl.SearchMode.LastMonth;
                    srchData.DurMonth = (int)this.numericUpDownMonth.Value;
                }
                else if (this.radioDurDay.Checked)
                {
                    srchData.DateTypeCondition = (int)SearchControl.SearchMode.LastDay;
                    srchData.DurDay = (int)this.numericUpDownDay.Value;
                }
            }

            srchData.HasSizeCriteria = checkBoxSize.Checked;
            // The size type and value are written only when the size check box is ticked.
            if (checkBoxSize.Checked)
            {
                srchData.SizeType = comboBoxSize.SelectedIndex;
                srchData.SizeValue = (int)numericUpDownSize.Value;
            }
        }

        /// <summary>
        /// Saves the current dialog state to a file. A new SearchData is reset first, so fields
        /// that UpdateSearchData leaves alone hold Reset's defaults instead of the values from the
        /// form's searchData.
        /// </summary>
        private void menuItemSave_Click(object sender, EventArgs e)
        {
            SearchData searchData = new SearchData();
            searchData.Reset();
            this.UpdateSearchData(ref searchData);
            searchData.Save(this.Handle);
        }

        /// <summary>
        /// The button's DialogResult is OK, so the dialog closes after this handler copies the
        /// controls into searchData for the caller to read.
        /// </summary>
        private void buttonSearchNow_Click(object sender, EventArgs e)
        {
            this.UpdateSearchData(ref searchData);
        }

        /// <summary>
        /// Loads the registry file types the first time the list opens and shows a wait cursor
        /// while it does.
        /// </summary>
        private void comboBoxOfType_DropDown(object sender, EventArgs e)
        {
            Cursor oldc = Cursor.Current;
            Cursor.Current = Cursors.WaitCursor;
            FillComboBoxFileType();
            Cursor.Current = oldc;
        }

        /// <summary>
        /// Fills the type combo from HKEY_CLASSES_ROOT. Each subkey starting with '.' is an
        /// extension whose default value names a class key, and that key's default value is the
        /// display type name.
        /// </summary>
        private void FillComboBoxFileType()
        {
            // A count of exactly 1 means only the "all types" entry is present, so the registry
            // scan runs once per dialog.
            if (comboBoxOfType.Items.Count == 1)
            {
                string type;
                object s;
                object o;
                RegistryKey sysRKey;
                RegistryKey keyClassesRoot = Registry.ClassesRoot;
                string[] subKeyName = keyClassesRoot.GetSubKeyNames();
                Win32.Shell.SHFILEINFO shinfo = new Win32.Shell.SHFILEINFO();
                foreach (string key in subKeyName)
                {
                    if (key.IndexOf('.') == 0)
                    {
                        sysRKey = keyClassesRoot.OpenSubKey(key);
                        s = sysRKey.GetValue("");
                        if (s != null)
                        {
                            RegistryKey ss = Registry.ClassesRoot.OpenSubKey(s.ToString());
                            if (ss != null)
                            {
                                o = ss.GetValue("");
                                if (o != null)
                                {
                                    type = o.ToString();
                                    if (type != "")
                                    {
                                        // Single quotes in the extension are doubled before it is
                                        // stored in the map.
                                        string ext = key.Replace("'", "''");
                                        // The first extension seen for a type name adds a combo
                                        // entry with its small system-icon index. Later extensions
                                        // with the same type name are appended with a backslash,
                                        // so ".htm" followed by ".html" gives ".htm\.html".
                                        if (!fileTypeMap.ContainsKey(type))
                                        {
                                            Win32.Shell.API.SHGetFileInfo(key,
                                                128, ref shinfo, Marshal.SizeOf(shinfo.GetType()),
                                                Win32.Shell.SHGFI.SHGFI_USEFILEATTRIBUTES |
                                                Win32.Shell.SHGFI.SHGFI_SYSICONINDEX | Win32.Shell.SHGFI.SHGFI_SMALLICON);
                                            comboBoxOfType.AddItem(type, shinfo.iIcon);
                                            fileTypeMap[type] = ext;
                                        }
                                        else
                                        {
                                            string extType = fileTypeMap[type].ToString();
                                            extType = extType + '\\' + ext;
                                            fileTypeMap.Remove(type);
                                            fileTypeMap[type] = extType;
                                        }
                                    }
                                }
                                ss.Close();
                            }
                        }
                        sysRKey.Close();
                    }
                }
            }
        }

        /// <summary>
        /// Reacts to a location choice. It enables searching, works out which peer the location
        /// belongs to, and stores the location's folder flag.
        /// </summary>
        private void comboBoxLocation_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.buttonSearchNow.Enabled = true;
            TreeComboBox.Item cboi = (TreeComboBox.Item)comboBoxLocation.SelectedItem;
            int idx = searchData.PeerIdx;
            // The DocumentSpace location maps to peer 0, and a peer-space location is looked up by
            // its text. Any other location maps to the default peer when no explicit peer was
            // given, and otherwise keeps the current index.
            if ((int)cboi.Tag == FolderFlag.DocumentSpace)
                idx = 0;
            else if (FolderFlag.IsPeerSpaceNoDocumentSpace((int)cboi.Tag))
                idx = EPeers.FindPeer(cboi.Text);
            else if (searchData.Peer == null)
                idx = EPeers.FindPeer(EPeers.DefaultPeerName);
            // Criteria refer to schema and property indexes of a single peer. Changing the peer
            // therefore clears them and rebuilds the attribute menu.
            if (searchData.PeerIdx != idx)
            {
                searchData.PeerIdx = idx;
                // A peer that cannot be found (-1) has its location removed. Both the selection
                // and the peer index then fall back to 0.
                if (searchData.PeerIdx == -1)
                {
                    comboBoxLocation.Items.RemoveAt(comboBoxLocation.SelectedIndex);
                    comboBoxLocation.SelectedIndex = searchData.PeerIdx = 0;
                }
                searchData.CriteriaItems.Clear();
                InitLansaRelTab();
            }
            searchData.MainFolderFlag = (int)cboi.Tag;
        }

        /// <summary>
        /// Lets the user pick a saved search file. On a successful load it replaces searchData and
        /// reinitializes the dialog from it.
        /// </summary>
        private void menuItemOpen_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofDialog = new OpenFileDialog();

            ofDialog.DefaultExt = "fss";
            Win32.Shell.SHFILEINFO shinfo = new Win32.Shell.SHFILEINFO();
            Win32.Shell.API.SHGetFileInfo(".fss", 0, ref shinfo, Marshal.SizeOf(typeof(Win32.Shell.SHFILEINFO)),
             Win32.Shell.SHGFI.SHGFI_TYPENAME | Win32.Shell.SHGFI.SHGFI_USEFILEATTRIBUTES);

            // The filter caption is the shell's type name for the .fss extension. ofDialog_FileOk
            // then rejects any file with a different extension.
            ofDialog.Filter = shinfo.szTypeName + " files (*.fss)|*.fss";
            ofDialog.FileOk += new System.ComponentModel.CancelEventHandler(this.ofDialog_FileOk);
            if (ofDialog.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                SearchData sd = new SearchData();
                if (sd.LoadFromXMLFile(ofDialog.FileName))
                {
                    this.searchData = sd;
                    this.searchData.CriteriaItems = new ArrayList(sd.CriteriaItems);
                    // Initialize fills only the selected tab, so the criteria and date/size tabs
                    // are then loaded explicitly. The first tab is loaded later if it was not the
                    // one selected.
                    Initialize(searchData);
                    InitLansaRelTab();
                    InitMoreTab();
                }

                Cursor.Current = Cursors.Default;
            }
        }

        private void menuItemHelpTopics_Click(object sender, EventArgs e)
        {
            Utility.ShowHelp("ca_locating_search_HT.htm");
        }

        private void comboBoxAttributes_SelectedIndexChanged(object sender, EventArgs e)
        {
            textBoxValue.Text = "";
        }

        /// <summary>
        /// Shared by the Exit menu item and the Cancel button.
        /// </summary>
        private void menuItemExit_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Asks for confirmation only if something is already set. Filled tabs are checked through
        /// their controls and unfilled tabs through searchData. Choosing Cancel in the message box
        /// stops the reset.
        /// </summary>
        private void buttonNewSearch_Click(object sender, EventArgs e)
        {
            if ((textBoxName.Text != "" || textBoxContain.Text != "" || 
                comboBoxOfType.SelectedIndex > 0 || comboBoxStatus.SelectedIndex > 0 ||
                (IsLansaRelFill && listBoxCriteria.Enabled || (!IsLansaRelFill && searchData.CriteriaItems.Count > 0)) ||
                (IsMoreFill && (checkBoxDate.Checked || checkBoxSize.Checked)) || 
                (!IsMoreFill && (searchData.HasDateCriteria || searchData.HasSizeCriteria))) && 
                (MessageBox.Show(RC.SearchDialog.NewSearchPrompt, RC.MainLayout.LansaRel, 
                MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) != DialogResult.OK))
                return;
            // Resets searchData and reloads all three tabs from the cleared state.
            searchData.Reset();
            InitGeneralTab();
            InitLansaRelTab();
            InitMoreTab();
        }

        /// <summary>
        /// The attributes check box has AutoCheck off and acts as a menu button. A mouse press
        /// opens the schema menu.
        /// </summary>
        private void checkBoxAttributes_MouseDown(object sender, MouseEventArgs e)
        {
            ShowAttributesMenu();
        }

        private void checkBoxAttributes_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Space or a newline opens the menu. Any other key leaves the button unchecked.
            if (e.KeyChar == ' ' || e.KeyChar == '\n')
                ShowAttributesMenu();
            else
                checkBoxAttributes.Checked = false;
        }

        /// <summary>
        /// Makes sure the button never stays drawn as pressed after a key is released.
        /// </summary>
        private void checkBoxAttributes_KeyUp(object sender, KeyEventArgs e)
        {
            checkBoxAttributes.Checked = false;
        }

        /// <summary>
        /// Opens the attribute menu just below the button, in tabPageLansaRel coordinates, and
        /// draws the button pressed for the duration of the Show call.
        /// </summary>
        private void ShowAttributesMenu()
        {
            Point point;
            Point ptAttB = this.checkBoxAttributes.Location;
            point = new Point(ptAttB.X, checkBoxAttributes.Location.Y + checkBoxAttributes.Size.Height);
            this.checkBoxAttributes.Checked = true;
            this.contextMenuAttribute.Show(this.tabPageLansaRel, point);
            this.checkBoxAttributes.Checked = false;
        }

        /// <summary>
        /// The tag is set before the text, so the TextChanged check finds a matching AttributeItem.
        /// The condition list is then rebuilt for the property's type.
        /// </summary>
        private void OnAttMenuClick(object sender, EventArgs e)
        {
            AttributeMenuItem item = sender as AttributeMenuItem;
            textBoxAttribute.Tag = item.Attribute;
            textBoxAttribute.Text = item.Attribute.ToString();
            OnAttributeChanged(item.Attribute.PropType);
        }

        /// <summary>
        /// Refills the conditions for the given property type and selects the first one. It then
        /// shows the date picker for DateTime properties or the text box for any other type, hides
        /// the opposite pair, and clears both values.
        /// </summary>
        private void OnAttributeChanged(eSchemaPropSpecType currentType)
        {
            comboBoxAttCondition.BeginUpdate();
            comboBoxAttCondition.Items.Clear();
            for (int x = 0; x < CriteriaConditions.CountOf(currentType); x++)
                comboBoxAttCondition.Items.Add(new CriteriaCondition(currentType, x));
            comboBoxAttCondition.Enabled = true;
            // Selecting index 0 raises comboBoxAttCondition_SelectedIndexChanged, which enables
            // the value control and shows or hides the second value control.
            comboBoxAttCondition.SelectedIndex = 0;
            comboBoxAttCondition.EndUpdate();
            comboBoxAttCondition.Select();
            Control CtrlToActivate = (currentType == eSchemaPropSpecType.DateTime) ? dtPickerValueFrom : textBoxValue;
            Control CtrlToDeactivate = (currentType == eSchemaPropSpecType.DateTime) ? textBoxValue : dtPickerValueFrom;
            Control CtrlToToDeactivate = (currentType == eSchemaPropSpecType.DateTime) ? textBoxValueTo : dtPickerValueTo;
            CtrlToActivate.Visible = true;
            CtrlToDeactivate.Visible = CtrlToToDeactivate.Visible = false;
            textBoxValue.Text = textBoxValueTo.Text = "";
            dtPickerValueFrom.Value = dtPickerValueTo.Value = DateTime.Now;
        }

        /// <summary>
        /// Returns false when a value the condition needs is empty, or when a Number condition's
        /// value or second value cannot be converted to a decimal. For example, a between-Number
        /// condition with "10" and an empty second value fails.
        /// </summary>
        private bool ValidateValues()
        {
            bool result = true;
            Control CtrlToActivate = (((CriteriaCondition)comboBoxAttCondition.SelectedItem).Type == eSchemaPropSpecType.DateTime)
                            ? dtPickerValueFrom : textBoxValue;
            Control CtrlToActivateTo = (((CriteriaCondition)comboBoxAttCondition.SelectedItem).Type == eSchemaPropSpecType.DateTime)
                                         ? dtPickerValueTo : textBoxValueTo;
            if (((CriteriaCondition)comboBoxAttCondition.SelectedItem).HasValue && CtrlToActivate.Text == "" ||
                    ((CriteriaCondition)comboBoxAttCondition.SelectedItem).HasToValue && CtrlToActivateTo.Text == "")
            {
                result = false;
            }
            else if (((CriteriaCondition)comboBoxAttCondition.SelectedItem).Type == eSchemaPropSpecType.Number)
            {
                try
                {
                    if (((CriteriaCondition)comboBoxAttCondition.SelectedItem).HasValue)
                        Convert.ToDecimal(CtrlToActivate.Text);
                    if (((CriteriaCondition)comboBoxAttCondition.SelectedItem).HasToValue)
                        Convert.ToDecimal(CtrlToActivateTo.Text);
                }
                catch
                {
                    result = false;
                }
            }
            return result;
        }

        /// <summary>
        /// Resolves the typed attribute text to an AttributeItem in the tag. It accepts
        /// "Schema:Property", or a bare property name, and returns false for empty text or for text
        /// with more than one colon.
        /// </summary>
        private bool ValidateTextBoxAttribute()
        {
            String s = textBoxAttribute.Text;
            string[] strs = s.Split(new char[] { ':' });
            bool result = false;
            if (strs.Length == 2)
            {
                // If the current tag already matches both labels, it returns true without
                // replacing the tag or rewriting the text.
                AttributeItem att = (AttributeItem)textBoxAttribute.Tag;
                if (att != null)
                {
                    ESchema eschema1 = (ESchema)ePeer.Schemas[att.SchemaIdx];
                    if (eschema1.Label == strs[0] && ((LansaRel.Core.Schema.PropSpec)eschema1.Properties[att.PropIdx]).Label == strs[1])
                        return true;
                }
                ESchema eschema = ePeer.GetESchemaByLabel(strs[0]);
                if (eschema != null)
                {
                    int pidx = eschema.GetPropIdxByLabel(strs[1]);
                    if (pidx != -1)
                    {
                        // Stores a new AttributeItem for the match and rewrites the box with the
                        // tag's text, which raises TextChanged again.
                        textBoxAttribute.Tag = new AttributeItem(searchData.PeerIdx,
                            eschema.Index, pidx, ((LansaRel.Core.Schema.PropSpec)eschema.Properties[pidx]).Type);
                        textBoxAttribute.Text = textBoxAttribute.Tag.ToString();
                        result = true;
                    }
                }
            }
            else if (textBoxAttribute.Text.Trim() != "" && strs.Length == 1)
            {
                // A bare property name is searched schema by schema in attribute-menu order, and
                // the first schema that has a property with that label wins.
                for (int x = 0; x < contextMenuAttribute.MenuItems.Count; x++)
                {
                    ESchema eschema = ePeer.GetESchemaByLabel(contextMenuAttribute.MenuItems[x].Text);
                    if (eschema != null)
                    {
                        int pidx = eschema.GetPropIdxByLabel(strs[0]);
                        if (pidx != -1)
                        {
                            textBoxAttribute.Tag = new AttributeItem(searchData.PeerIdx,
                                eschema.Index, pidx, ((LansaRel.Core.Schema.PropSpec)eschema.Properties[pidx]).Type);
                            textBoxAttribute.Text = textBoxAttribute.Tag.ToString();
                            result = true;
                            break;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Each group of date controls is enabled only while its radio button is checked and the
        /// date check box is ticked.
        /// </summary>
        private void OnRadioCheckedChange(object sender, EventArgs e)
        {
            labelAnd.Enabled = dateTimePickerFrom.Enabled = dateTimePickerTo.Enabled = radioBetween.Checked && checkBoxDate.Checked;
            numericUpDownMonth.Enabled = labelMonth.Enabled = radioDurMonth.Checked && checkBoxDate.Checked;
            numericUpDownDay.Enabled = labelDay.Enabled = radioDurDay.Checked && checkBoxDate.Checked;
        }

        /// <summary>
        /// Matches the value editor to the chosen condition. The first value control is enabled
        /// only if the condition takes a value, and "and" with the second control is shown only if
        /// it takes a second one.
        /// </summary>
        private void comboBoxAttCondition_SelectedIndexChanged(object sender, EventArgs e)
        {
            CriteriaCondition crit = ((CriteriaCondition)comboBoxAttCondition.SelectedItem);

            Control CtrlToActivate = (crit.Type == eSchemaPropSpecType.DateTime)
                            ? dtPickerValueFrom : textBoxValue;
            Control CtrlToActivateTo = (crit.Type == eSchemaPropSpecType.DateTime)
                ? dtPickerValueTo : textBoxValueTo;

            CtrlToActivate.Enabled = crit.HasValue;
            labelValueAnd.Visible = CtrlToActivateTo.Visible = crit.HasToValue;

            // Add to list is enabled only when the current values pass ValidateValues, and then
            // Enter triggers it.
            buttonAddToList.Enabled = this.ValidateValues();
            if (buttonAddToList.Enabled == true)
                this.AcceptButton = this.buttonAddToList;
        }

        /// <summary>
        /// Remove needs a selection. After a removal, the selection set in buttonRemove_Click keeps
        /// it enabled.
        /// </summary>
        private void listBoxCriteria_SelectedIndexChanged(object sender, EventArgs e)
        {
            this.buttonRemove.Enabled = listBoxCriteria.SelectedIndex != -1;
        }

        /// <summary>
        /// Compares the chosen file's extension with ".fss", ignoring case. Setting Cancel keeps
        /// the open dialog up after the error message.
        /// </summary>
        private void ofDialog_FileOk(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (string.Compare(Path.GetExtension(((OpenFileDialog)sender).FileName), ".fss", true) != 0)
            {
                MessageBox.Show(RC.Messages.InvalidfssExt, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Handles both date pickers: when Add is already enabled, changing a date makes Enter
        /// trigger it.
        /// </summary>
        private void dtPickerValueFrom_ValueChanged(object sender, EventArgs e)
        {
            if (buttonAddToList.Enabled == true)
                this.AcceptButton = this.buttonAddToList;
        }

        /// <summary>
        /// A resolvable attribute rebuilds the condition list for its type. Otherwise the condition
        /// and value controls are disabled and the second value row is hidden.
        /// </summary>
        private void textBoxAttribute_TextChanged(object sender, EventArgs e)
        {
            if (ValidateTextBoxAttribute())
            {
                OnAttributeChanged(((AttributeItem)textBoxAttribute.Tag).PropType);
            }
            else
            {
                comboBoxAttCondition.Enabled =
                    textBoxValue.Enabled = dtPickerValueFrom.Enabled = false;
                textBoxValueTo.Visible =
                    dtPickerValueTo.Visible = labelValueAnd.Visible = false;
                buttonAddToList.Enabled = false;
            }
        }

        /// <summary>
        /// For Number conditions only digits and control keys such as backspace get through, so a
        /// minus sign or decimal point cannot be typed.
        /// </summary>
        private void textBoxValue_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (((CriteriaCondition)comboBoxAttCondition.SelectedItem).Type ==
                eSchemaPropSpecType.Number)
                if (!Char.IsDigit(e.KeyChar) && !Char.IsControl(e.KeyChar)) e.Handled = true;

        }

        /// <summary>
        /// Handles both value boxes but always checks textBoxValue, and textBoxValueTo only when
        /// the condition takes a second value. Each checked box must be non-empty and, for Number
        /// conditions, digits only: "12a" fails.
        /// </summary>
        private void textBoxValue_TextChanged(object sender, EventArgs e)
        {
            TextBox txtbx = (TextBox)sender;
            CriteriaCondition curCond = (CriteriaCondition)comboBoxAttCondition.SelectedItem;
            if (curCond != null)
            {
                bool result = textBoxValue.Text != "";

                if (result && curCond.Type == eSchemaPropSpecType.Number)
                {
                    for (int x = 0; x < textBoxValue.Text.Length; x++)
                    {
                        Char car = textBoxValue.Text[x];
                        result = result && Char.IsDigit(car);
                    }
                }

                if (result && curCond.HasToValue)
                {
                    result = result && textBoxValueTo.Text != "";
                    if (result && curCond.Type == eSchemaPropSpecType.Number)
                    {
                        for (int x = 0; x < textBoxValueTo.Text.Length; x++)
                        {
                            Char car = textBoxValueTo.Text[x];
                            result = result && Char.IsDigit(car);
                        }
                    }
                }

                // A valid value still leaves Add disabled unless the attribute text resolves to a
                // known schema property.
                buttonAddToList.Enabled = this.ValidateTextBoxAttribute() ? result : false;
                if (buttonAddToList.Enabled == true)
                    this.AcceptButton = this.buttonAddToList;
            }
        }

        /// <summary>
        /// Attribute menu entry that carries the AttributeItem built from the peer, schema index,
        /// property position and type passed in.
        /// </summary>
        internal class AttributeMenuItem : System.Windows.Forms.MenuItem
        {
            private AttributeItem attItem;

            public AttributeItem Attribute
            {
                get { return attItem; }
            }

            public AttributeMenuItem(string text, EventHandler onClick, int peerIdx, int schemaID, int propID, eSchemaPropSpecType propType)
            {
                attItem = new AttributeItem(peerIdx, schemaID, propID, propType);
                Text = text;
                // The handler passed in, OnAttMenuClick here, receives this item as sender and
                // reads its Attribute.
                Click += onClick;
            }
        }
    }
}
