using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DVDVideoSoft.AppFx;
using DVDVideoSoft.Controls;
namespace FreeAllConverter
{

	public sealed partial class Main : DvsMain
	{
		#region Windows Form Designer generated code

		/// <summary>
		/// Names and resource keys come from Resources2.ResourceIds lookups, and layout stays
		/// suspended until every control is added.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			components = new Container();
			ComponentResourceManager resources = new ComponentResourceManager(typeof(Main));
			folderBrowserDialog = new FolderBrowserDialog();
			addFilesDialog = new OpenFileDialog();
			fileListMenu = new ContextMenuStrip(components);
			clearStateMenuItem = new ToolStripMenuItem();
			programsMenuItem = new ToolStripMenuItem();
			separator1 = new ToolStripSeparator();
			openFolderMenuItem = new ToolStripMenuItem();
			separator2 = new ToolStripSeparator();
			actionMenuItem = new ToolStripMenuItem();
			updateMenuItem = new ToolStripMenuItem();
			deleteMenuItem = new ToolStripMenuItem();
			separator3 = new ToolStripSeparator();
			convertMenuItem = new ToolStripMenuItem();
			separator4 = new ToolStripSeparator();
			selectAllMenuItem = new ToolStripMenuItem();
			importMenuItem = new ToolStripMenuItem();
			menuSeparator = new ToolStripSeparator();
			contextMenuItem = new ToolStripMenuItem();
			separator5 = new ToolStripSeparator();
			audioTrackMenu = new ToolStripMenuItem();
			logMenuItem = new ToolStripMenuItem();
			extraMenuItem = new ToolStripMenuItem();
			saveDialog = new SaveFileDialog();
			openDialog = new OpenFileDialog();
			refreshTimer = new System.Windows.Forms.Timer(components);
			toolTip = new ToolTip(components);
			settingsButton = new Button();
			addFilesButton = new Button();
			clearListButton = new Button();
			extraButton = new Button();
			browseOutputButton = new Button();
			refreshTimer2 = new System.Windows.Forms.Timer(components);
			topLine = new Label();
			presetCombo = new DoubleCombo();
			categoryComboBox = new ComboBox();
			captionLabel = new Label();
			bottomLine = new Label();
			actionButton = new Button();
			fileList = new SkinListView();
			columnHeader1 = new ColumnHeader();
			columnHeader2 = new ColumnHeader();
			updateButton = new Button();
			resetButton = new Button();
			convertButton = new Button();
			outputFolderBox = new TextBox();
			autoTagButton = new Button();
			extensionButton = new Button();
			outputFolderLabel = new Label();
			presetDescriptionBox = new TextBox();
			fileListMenu.SuspendLayout();
			SuspendLayout();
			addFilesDialog.Multiselect = true;
			addFilesDialog.RestoreDirectory = true;
			fileListMenu.Items.AddRange(new ToolStripItem[19]
			{
				clearStateMenuItem,
				programsMenuItem,
				separator1,
				openFolderMenuItem,
				separator2,
				actionMenuItem,
				updateMenuItem,
				deleteMenuItem,
				separator3,
				convertMenuItem,
				separator4,
				selectAllMenuItem,
				importMenuItem,
				menuSeparator,
				contextMenuItem,
				separator5,
				audioTrackMenu,
				logMenuItem,
				extraMenuItem
			});
			fileListMenu.Name = Resources2.ResourceIds.GetString(5520);
			resources.ApplyResources(fileListMenu, Resources2.ResourceIds.GetString(5552));
			fileListMenu.Opening += new CancelEventHandler(MenuOpening);
			clearStateMenuItem.Name = Resources2.ResourceIds.GetString(5584);
			resources.ApplyResources(clearStateMenuItem, Resources2.ResourceIds.GetString(5620));
			clearStateMenuItem.Click += new EventHandler(ClearState);
			programsMenuItem.Name = Resources2.ResourceIds.GetString(5656);
			resources.ApplyResources(programsMenuItem, Resources2.ResourceIds.GetString(5722));
			separator1.Name = Resources2.ResourceIds.GetString(5788);
			resources.ApplyResources(separator1, Resources2.ResourceIds.GetString(5830));
			openFolderMenuItem.Name = Resources2.ResourceIds.GetString(5872);
			resources.ApplyResources(openFolderMenuItem, Resources2.ResourceIds.GetString(5940));
			openFolderMenuItem.Click += new EventHandler(OpenSelectedFolder);
			separator2.Name = Resources2.ResourceIds.GetString(6008);
			resources.ApplyResources(separator2, Resources2.ResourceIds.GetString(6050));
			actionMenuItem.Name = Resources2.ResourceIds.GetString(6092);
			resources.ApplyResources(actionMenuItem, Resources2.ResourceIds.GetString(6130));
			actionMenuItem.Click += new EventHandler(ctlMain_SelectAll_Click);
			updateMenuItem.Name = Resources2.ResourceIds.GetString(6168);
			resources.ApplyResources(updateMenuItem, Resources2.ResourceIds.GetString(6200));
			updateMenuItem.Click += new EventHandler(UpdateItemList);
			deleteMenuItem.Name = Resources2.ResourceIds.GetString(6232);
			resources.ApplyResources(deleteMenuItem, Resources2.ResourceIds.GetString(6270));
			deleteMenuItem.Click += new EventHandler(RefreshSelectedItems);
			separator3.Name = Resources2.ResourceIds.GetString(6308);
			resources.ApplyResources(separator3, Resources2.ResourceIds.GetString(6350));
			convertMenuItem.Name = Resources2.ResourceIds.GetString(6392);
			resources.ApplyResources(convertMenuItem, Resources2.ResourceIds.GetString(6438));
			convertMenuItem.Click += new EventHandler(OnAutoTagClick);
			separator4.Name = Resources2.ResourceIds.GetString(6484);
			resources.ApplyResources(separator4, Resources2.ResourceIds.GetString(6526));
			selectAllMenuItem.Name = Resources2.ResourceIds.GetString(6568);
			resources.ApplyResources(selectAllMenuItem, Resources2.ResourceIds.GetString(6604));
			selectAllMenuItem.Click += new EventHandler(ExportListToFile);
			importMenuItem.Name = Resources2.ResourceIds.GetString(6640);
			resources.ApplyResources(importMenuItem, Resources2.ResourceIds.GetString(6694));
			importMenuItem.Click += new EventHandler(ImportFileList);
			menuSeparator.Name = Resources2.ResourceIds.GetString(6748);
			resources.ApplyResources(menuSeparator, Resources2.ResourceIds.GetString(6790));
			contextMenuItem.Name = Resources2.ResourceIds.GetString(6832);
			resources.ApplyResources(contextMenuItem, Resources2.ResourceIds.GetString(6878));
			contextMenuItem.Click += new EventHandler(PlayPreviewAudio);
			separator5.Name = Resources2.ResourceIds.GetString(6924);
			resources.ApplyResources(separator5, Resources2.ResourceIds.GetString(7000));
			audioTrackMenu.Name = Resources2.ResourceIds.GetString(7076);
			resources.ApplyResources(audioTrackMenu, Resources2.ResourceIds.GetString(7138));
			logMenuItem.Name = Resources2.ResourceIds.GetString(7200);
			resources.ApplyResources(logMenuItem, Resources2.ResourceIds.GetString(7256));
			logMenuItem.Click += new EventHandler(ReportLog);
			extraMenuItem.Name = Resources2.ResourceIds.GetString(7312);
			resources.ApplyResources(extraMenuItem, Resources2.ResourceIds.GetString(7376));
			extraMenuItem.Click += new EventHandler(OnIgnoredEvent);
			saveDialog.DefaultExt = Resources2.ResourceIds.GetString(7440);
			resources.ApplyResources(saveDialog, Resources2.ResourceIds.GetString(7450));
			openDialog.DefaultExt = Resources2.ResourceIds.GetString(7490);
			resources.ApplyResources(openDialog, Resources2.ResourceIds.GetString(7500));
			refreshTimer.Tick += new EventHandler(OnTimerTick);
			resources.ApplyResources(settingsButton, Resources2.ResourceIds.GetString(7540));
			settingsButton.Name = Resources2.ResourceIds.GetString(7574);
			toolTip.SetToolTip(settingsButton, resources.GetString(Resources2.ResourceIds.GetString(7608)));
			settingsButton.UseVisualStyleBackColor = true;
			settingsButton.Click += new EventHandler(OnPresetEditClick);
			resources.ApplyResources(addFilesButton, Resources2.ResourceIds.GetString(7658));
			addFilesButton.Name = Resources2.ResourceIds.GetString(7686);
			toolTip.SetToolTip(addFilesButton, resources.GetString(Resources2.ResourceIds.GetString(7714)));
			addFilesButton.UseVisualStyleBackColor = true;
			addFilesButton.Click += new EventHandler(MoveSelectedItems);
			resources.ApplyResources(clearListButton, Resources2.ResourceIds.GetString(7758));
			clearListButton.Name = Resources2.ResourceIds.GetString(7790);
			toolTip.SetToolTip(clearListButton, resources.GetString(Resources2.ResourceIds.GetString(7822)));
			clearListButton.UseVisualStyleBackColor = true;
			clearListButton.Click += new EventHandler(OnFileListChanged);
			resources.ApplyResources(extraButton, Resources2.ResourceIds.GetString(7870));
			extraButton.Name = Resources2.ResourceIds.GetString(7898);
			toolTip.SetToolTip(extraButton, resources.GetString(Resources2.ResourceIds.GetString(7926)));
			extraButton.UseVisualStyleBackColor = true;
			extraButton.Click += new EventHandler(OpenOutputFolder);
			resources.ApplyResources(browseOutputButton, Resources2.ResourceIds.GetString(7970));
			browseOutputButton.Name = Resources2.ResourceIds.GetString(7998);
			toolTip.SetToolTip(browseOutputButton, resources.GetString(Resources2.ResourceIds.GetString(8026)));
			browseOutputButton.UseVisualStyleBackColor = true;
			browseOutputButton.Click += new EventHandler(BrowseOutputFolder);
			refreshTimer2.Tick += new EventHandler(refreshTimer2_Tick);
			topLine.BackColor = SystemColors.ControlDarkDark;
			resources.ApplyResources(topLine, Resources2.ResourceIds.GetString(8070));
			topLine.Name = Resources2.ResourceIds.GetString(8100);
			presetCombo.DrawMode = DrawMode.OwnerDrawVariable;
			presetCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			presetCombo.DynamicItemHeight = true;
			resources.ApplyResources(presetCombo, Resources2.ResourceIds.GetString(8130));
			presetCombo.FormattingEnabled = true;
			presetCombo.Line1Font = new Font(Resources2.ResourceIds.GetString(8154), 8.1f);
			presetCombo.Line2Font = new Font(Resources2.ResourceIds.GetString(8170), 7.9f);
			presetCombo.Name = Resources2.ResourceIds.GetString(8186);
			presetCombo.PreciseHeight = 30;
			presetCombo.SelectedIndexChanged += new EventHandler(OnPresetChanged);
			categoryComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			resources.ApplyResources(categoryComboBox, Resources2.ResourceIds.GetString(8210));
			categoryComboBox.FormattingEnabled = true;
			categoryComboBox.Name = Resources2.ResourceIds.GetString(8240);
			categoryComboBox.Tag = "";
			categoryComboBox.SelectionChangeCommitted += new EventHandler(RefreshLayoutState);
			resources.ApplyResources(captionLabel, Resources2.ResourceIds.GetString(8270));
			captionLabel.BackColor = Color.Transparent;
			captionLabel.Name = Resources2.ResourceIds.GetString(8300);
			bottomLine.BackColor = SystemColors.ControlDarkDark;
			resources.ApplyResources(bottomLine, Resources2.ResourceIds.GetString(8330));
			bottomLine.Name = Resources2.ResourceIds.GetString(8360);
			resources.ApplyResources(actionButton, Resources2.ResourceIds.GetString(8390));
			actionButton.Name = Resources2.ResourceIds.GetString(8414);
			actionButton.UseVisualStyleBackColor = true;
			actionButton.Click += new EventHandler(OnShowPreferences);
			fileList.AllowDrop = true;
			fileList.Columns.AddRange(new ColumnHeader[2]
			{
				columnHeader1,
				columnHeader2
			});
			fileList.ContextMenuStrip = fileListMenu;
			fileList.DrawBackgroundImage = true;
			fileList.FullRowSelect = true;
			fileList.HeaderStyle = ColumnHeaderStyle.None;
			fileList.HideSelection = false;
			resources.ApplyResources(fileList, Resources2.ResourceIds.GetString(8438));
			fileList.Name = Resources2.ResourceIds.GetString(8462);
			fileList.UseCompatibleStateImageBehavior = false;
			fileList.View = View.Details;
			fileList.SelectedIndexChanged += new EventHandler(OnRefreshTick);
			fileList.DragDrop += new DragEventHandler(OnFileDrop);
			fileList.DragEnter += new DragEventHandler(OnFileDragEnter);
			fileList.MouseUp += new MouseEventHandler(OnFileListMouseClick);
			resources.ApplyResources(columnHeader1, Resources2.ResourceIds.GetString(8486));
			resources.ApplyResources(columnHeader2, Resources2.ResourceIds.GetString(8516));
			resources.ApplyResources(updateButton, Resources2.ResourceIds.GetString(8546));
			updateButton.Name = Resources2.ResourceIds.GetString(8574);
			updateButton.UseVisualStyleBackColor = true;
			updateButton.Click += new EventHandler(UpdateItemList);
			resetButton.BackColor = SystemColors.Control;
			resources.ApplyResources(resetButton, Resources2.ResourceIds.GetString(8602));
			resetButton.Name = Resources2.ResourceIds.GetString(8634);
			resetButton.UseVisualStyleBackColor = true;
			resetButton.Click += new EventHandler(ClearState);
			resources.ApplyResources(convertButton, Resources2.ResourceIds.GetString(8666));
			convertButton.Name = Resources2.ResourceIds.GetString(8690);
			convertButton.UseVisualStyleBackColor = true;
			convertButton.Click += new EventHandler(StartConversion);
			outputFolderBox.BackColor = SystemColors.Window;
			resources.ApplyResources(outputFolderBox, Resources2.ResourceIds.GetString(8714));
			outputFolderBox.Name = Resources2.ResourceIds.GetString(8750);
			outputFolderBox.Leave += new EventHandler(ValidateOutputFolder);
			resources.ApplyResources(autoTagButton, Resources2.ResourceIds.GetString(8786));
			autoTagButton.Name = Resources2.ResourceIds.GetString(8810);
			autoTagButton.UseVisualStyleBackColor = true;
			autoTagButton.Click += new EventHandler(OnAutoTagClick);
			resources.ApplyResources(extensionButton, Resources2.ResourceIds.GetString(8834));
			extensionButton.Name = Resources2.ResourceIds.GetString(8870);
			extensionButton.UseVisualStyleBackColor = true;
			extensionButton.Click += new EventHandler(OnOutputExtensionChanged);
			resources.ApplyResources(outputFolderLabel, Resources2.ResourceIds.GetString(8906));
			outputFolderLabel.BackColor = Color.Transparent;
			outputFolderLabel.Name = Resources2.ResourceIds.GetString(8932);
			resources.ApplyResources(presetDescriptionBox, Resources2.ResourceIds.GetString(8958));
			presetDescriptionBox.Name = Resources2.ResourceIds.GetString(8980);
			presetDescriptionBox.ReadOnly = true;
			AutoScaleMode = AutoScaleMode.None;
			resources.ApplyResources(this, Resources2.ResourceIds.GetString(9002));
			Controls.Add(presetDescriptionBox);
			Controls.Add(topLine);
			Controls.Add(settingsButton);
			Controls.Add(presetCombo);
			Controls.Add(addFilesButton);
			Controls.Add(clearListButton);
			Controls.Add(categoryComboBox);
			Controls.Add(captionLabel);
			Controls.Add(bottomLine);
			Controls.Add(actionButton);
			Controls.Add(fileList);
			Controls.Add(updateButton);
			Controls.Add(resetButton);
			Controls.Add(convertButton);
			Controls.Add(outputFolderBox);
			Controls.Add(extraButton);
			Controls.Add(autoTagButton);
			Controls.Add(browseOutputButton);
			Controls.Add(extensionButton);
			Controls.Add(outputFolderLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Name = Resources2.ResourceIds.GetString(9016);
			Activated += new EventHandler(StartQueuedProcessing);
			Load += new EventHandler(ApplyThemeOnLoad);
			Shown += new EventHandler(OnLoad);
			HelpRequested += new HelpEventHandler(HandleHelpRequested);
			fileListMenu.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
