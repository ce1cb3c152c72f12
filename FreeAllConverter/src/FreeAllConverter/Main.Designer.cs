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
			addFilesMenuItem = new ToolStripMenuItem();
			programsMenuItem = new ToolStripMenuItem();
			menuSeparatorOne = new ToolStripSeparator();
			openFolderMenuItem = new ToolStripMenuItem();
			menuSeparatorTwo = new ToolStripSeparator();
			selectAllMenuItem = new ToolStripMenuItem();
			removeMenuItem = new ToolStripMenuItem();
			clearListMenuItem = new ToolStripMenuItem();
			menuSeparatorThree = new ToolStripSeparator();
			editTagsMenuItem = new ToolStripMenuItem();
			menuSeparatorFour = new ToolStripSeparator();
			exportListMenuItem = new ToolStripMenuItem();
			importMenuItem = new ToolStripMenuItem();
			menuSeparator = new ToolStripSeparator();
			playMenuItem = new ToolStripMenuItem();
			menuSeparatorSix = new ToolStripSeparator();
			audioTrackMenu = new ToolStripMenuItem();
			reportLogMenuItem = new ToolStripMenuItem();
			extraMenuItem = new ToolStripMenuItem();
			saveDialog = new SaveFileDialog();
			openDialog = new OpenFileDialog();
			closeTimer = new System.Windows.Forms.Timer(components);
			toolTip = new ToolTip(components);
			editPresetsButton = new Button();
			upButton = new Button();
			downButton = new Button();
			openOutputFolderButton = new Button();
			browseOutputButton = new Button();
			selectionTimer = new System.Windows.Forms.Timer(components);
			topLine = new Label();
			presetCombo = new DoubleCombo();
			categoryComboBox = new ComboBox();
			captionLabel = new Label();
			bottomLine = new Label();
			optionsButton = new Button();
			fileList = new SkinListView();
			nameColumn = new ColumnHeader();
			durationColumn = new ColumnHeader();
			removeButton = new Button();
			addFilesButton = new Button();
			convertButton = new Button();
			outputFolderBox = new TextBox();
			editTagsButton = new Button();
			nameFormatButton = new Button();
			outputFolderLabel = new Label();
			presetDescriptionBox = new TextBox();
			fileListMenu.SuspendLayout();
			SuspendLayout();
			addFilesDialog.Multiselect = true;
			addFilesDialog.RestoreDirectory = true;
			fileListMenu.Items.AddRange(new ToolStripItem[19]
			{
				addFilesMenuItem,
				programsMenuItem,
				menuSeparatorOne,
				openFolderMenuItem,
				menuSeparatorTwo,
				selectAllMenuItem,
				removeMenuItem,
				clearListMenuItem,
				menuSeparatorThree,
				editTagsMenuItem,
				menuSeparatorFour,
				exportListMenuItem,
				importMenuItem,
				menuSeparator,
				playMenuItem,
				menuSeparatorSix,
				audioTrackMenu,
				reportLogMenuItem,
				extraMenuItem
			});
			fileListMenu.Name = Resources2.ResourceIds.GetString(5520);
			resources.ApplyResources(fileListMenu, Resources2.ResourceIds.GetString(5552));
			fileListMenu.Opening += new CancelEventHandler(MenuOpening);
			addFilesMenuItem.Name = Resources2.ResourceIds.GetString(5584);
			resources.ApplyResources(addFilesMenuItem, Resources2.ResourceIds.GetString(5620));
			addFilesMenuItem.Click += new EventHandler(OnAddFilesClick);
			programsMenuItem.Name = Resources2.ResourceIds.GetString(5656);
			resources.ApplyResources(programsMenuItem, Resources2.ResourceIds.GetString(5722));
			menuSeparatorOne.Name = Resources2.ResourceIds.GetString(5788);
			resources.ApplyResources(menuSeparatorOne, Resources2.ResourceIds.GetString(5830));
			openFolderMenuItem.Name = Resources2.ResourceIds.GetString(5872);
			resources.ApplyResources(openFolderMenuItem, Resources2.ResourceIds.GetString(5940));
			openFolderMenuItem.Click += new EventHandler(OpenSelectedFolder);
			menuSeparatorTwo.Name = Resources2.ResourceIds.GetString(6008);
			resources.ApplyResources(menuSeparatorTwo, Resources2.ResourceIds.GetString(6050));
			selectAllMenuItem.Name = Resources2.ResourceIds.GetString(6092);
			resources.ApplyResources(selectAllMenuItem, Resources2.ResourceIds.GetString(6130));
			selectAllMenuItem.Click += new EventHandler(SelectAllItems);
			removeMenuItem.Name = Resources2.ResourceIds.GetString(6168);
			resources.ApplyResources(removeMenuItem, Resources2.ResourceIds.GetString(6200));
			removeMenuItem.Click += new EventHandler(RemoveSelectedItems);
			clearListMenuItem.Name = Resources2.ResourceIds.GetString(6232);
			resources.ApplyResources(clearListMenuItem, Resources2.ResourceIds.GetString(6270));
			clearListMenuItem.Click += new EventHandler(ClearList);
			menuSeparatorThree.Name = Resources2.ResourceIds.GetString(6308);
			resources.ApplyResources(menuSeparatorThree, Resources2.ResourceIds.GetString(6350));
			editTagsMenuItem.Name = Resources2.ResourceIds.GetString(6392);
			resources.ApplyResources(editTagsMenuItem, Resources2.ResourceIds.GetString(6438));
			editTagsMenuItem.Click += new EventHandler(OnEditTagsClick);
			menuSeparatorFour.Name = Resources2.ResourceIds.GetString(6484);
			resources.ApplyResources(menuSeparatorFour, Resources2.ResourceIds.GetString(6526));
			exportListMenuItem.Name = Resources2.ResourceIds.GetString(6568);
			resources.ApplyResources(exportListMenuItem, Resources2.ResourceIds.GetString(6604));
			exportListMenuItem.Click += new EventHandler(ExportListToFile);
			importMenuItem.Name = Resources2.ResourceIds.GetString(6640);
			resources.ApplyResources(importMenuItem, Resources2.ResourceIds.GetString(6694));
			importMenuItem.Click += new EventHandler(ImportFileList);
			menuSeparator.Name = Resources2.ResourceIds.GetString(6748);
			resources.ApplyResources(menuSeparator, Resources2.ResourceIds.GetString(6790));
			playMenuItem.Name = Resources2.ResourceIds.GetString(6832);
			resources.ApplyResources(playMenuItem, Resources2.ResourceIds.GetString(6878));
			playMenuItem.Click += new EventHandler(PlayPreviewAudio);
			menuSeparatorSix.Name = Resources2.ResourceIds.GetString(6924);
			resources.ApplyResources(menuSeparatorSix, Resources2.ResourceIds.GetString(7000));
			audioTrackMenu.Name = Resources2.ResourceIds.GetString(7076);
			resources.ApplyResources(audioTrackMenu, Resources2.ResourceIds.GetString(7138));
			reportLogMenuItem.Name = Resources2.ResourceIds.GetString(7200);
			resources.ApplyResources(reportLogMenuItem, Resources2.ResourceIds.GetString(7256));
			reportLogMenuItem.Click += new EventHandler(ReportLog);
			extraMenuItem.Name = Resources2.ResourceIds.GetString(7312);
			resources.ApplyResources(extraMenuItem, Resources2.ResourceIds.GetString(7376));
			extraMenuItem.Click += new EventHandler(OnIgnoredEvent);
			saveDialog.DefaultExt = Resources2.ResourceIds.GetString(7440);
			resources.ApplyResources(saveDialog, Resources2.ResourceIds.GetString(7450));
			openDialog.DefaultExt = Resources2.ResourceIds.GetString(7490);
			resources.ApplyResources(openDialog, Resources2.ResourceIds.GetString(7500));
			closeTimer.Tick += new EventHandler(OnCloseTimerTick);
			resources.ApplyResources(editPresetsButton, Resources2.ResourceIds.GetString(7540));
			editPresetsButton.Name = Resources2.ResourceIds.GetString(7574);
			toolTip.SetToolTip(editPresetsButton, resources.GetString(Resources2.ResourceIds.GetString(7608)));
			editPresetsButton.UseVisualStyleBackColor = true;
			editPresetsButton.Click += new EventHandler(OnPresetEditClick);
			resources.ApplyResources(upButton, Resources2.ResourceIds.GetString(7658));
			upButton.Name = Resources2.ResourceIds.GetString(7686);
			toolTip.SetToolTip(upButton, resources.GetString(Resources2.ResourceIds.GetString(7714)));
			upButton.UseVisualStyleBackColor = true;
			upButton.Click += new EventHandler(MoveSelectedItemsUp);
			resources.ApplyResources(downButton, Resources2.ResourceIds.GetString(7758));
			downButton.Name = Resources2.ResourceIds.GetString(7790);
			toolTip.SetToolTip(downButton, resources.GetString(Resources2.ResourceIds.GetString(7822)));
			downButton.UseVisualStyleBackColor = true;
			downButton.Click += new EventHandler(MoveSelectedItemsDown);
			resources.ApplyResources(openOutputFolderButton, Resources2.ResourceIds.GetString(7870));
			openOutputFolderButton.Name = Resources2.ResourceIds.GetString(7898);
			toolTip.SetToolTip(openOutputFolderButton, resources.GetString(Resources2.ResourceIds.GetString(7926)));
			openOutputFolderButton.UseVisualStyleBackColor = true;
			openOutputFolderButton.Click += new EventHandler(OpenOutputFolder);
			resources.ApplyResources(browseOutputButton, Resources2.ResourceIds.GetString(7970));
			browseOutputButton.Name = Resources2.ResourceIds.GetString(7998);
			toolTip.SetToolTip(browseOutputButton, resources.GetString(Resources2.ResourceIds.GetString(8026)));
			browseOutputButton.UseVisualStyleBackColor = true;
			browseOutputButton.Click += new EventHandler(BrowseOutputFolder);
			selectionTimer.Tick += new EventHandler(OnSelectionTimerTick);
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
			categoryComboBox.SelectionChangeCommitted += new EventHandler(OnCategoryCommitted);
			resources.ApplyResources(captionLabel, Resources2.ResourceIds.GetString(8270));
			captionLabel.BackColor = Color.Transparent;
			captionLabel.Name = Resources2.ResourceIds.GetString(8300);
			bottomLine.BackColor = SystemColors.ControlDarkDark;
			resources.ApplyResources(bottomLine, Resources2.ResourceIds.GetString(8330));
			bottomLine.Name = Resources2.ResourceIds.GetString(8360);
			resources.ApplyResources(optionsButton, Resources2.ResourceIds.GetString(8390));
			optionsButton.Name = Resources2.ResourceIds.GetString(8414);
			optionsButton.UseVisualStyleBackColor = true;
			optionsButton.Click += new EventHandler(OnShowPreferences);
			fileList.AllowDrop = true;
			fileList.Columns.AddRange(new ColumnHeader[2]
			{
				nameColumn,
				durationColumn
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
			fileList.SelectedIndexChanged += new EventHandler(OnFileListSelectionChanged);
			fileList.DragDrop += new DragEventHandler(OnFileDrop);
			fileList.DragEnter += new DragEventHandler(OnFileDragEnter);
			fileList.MouseUp += new MouseEventHandler(OnFileListMouseClick);
			resources.ApplyResources(nameColumn, Resources2.ResourceIds.GetString(8486));
			resources.ApplyResources(durationColumn, Resources2.ResourceIds.GetString(8516));
			resources.ApplyResources(removeButton, Resources2.ResourceIds.GetString(8546));
			removeButton.Name = Resources2.ResourceIds.GetString(8574);
			removeButton.UseVisualStyleBackColor = true;
			removeButton.Click += new EventHandler(RemoveSelectedItems);
			addFilesButton.BackColor = SystemColors.Control;
			resources.ApplyResources(addFilesButton, Resources2.ResourceIds.GetString(8602));
			addFilesButton.Name = Resources2.ResourceIds.GetString(8634);
			addFilesButton.UseVisualStyleBackColor = true;
			addFilesButton.Click += new EventHandler(OnAddFilesClick);
			resources.ApplyResources(convertButton, Resources2.ResourceIds.GetString(8666));
			convertButton.Name = Resources2.ResourceIds.GetString(8690);
			convertButton.UseVisualStyleBackColor = true;
			convertButton.Click += new EventHandler(StartConversion);
			outputFolderBox.BackColor = SystemColors.Window;
			resources.ApplyResources(outputFolderBox, Resources2.ResourceIds.GetString(8714));
			outputFolderBox.Name = Resources2.ResourceIds.GetString(8750);
			outputFolderBox.Leave += new EventHandler(ValidateOutputFolder);
			resources.ApplyResources(editTagsButton, Resources2.ResourceIds.GetString(8786));
			editTagsButton.Name = Resources2.ResourceIds.GetString(8810);
			editTagsButton.UseVisualStyleBackColor = true;
			editTagsButton.Click += new EventHandler(OnEditTagsClick);
			resources.ApplyResources(nameFormatButton, Resources2.ResourceIds.GetString(8834));
			nameFormatButton.Name = Resources2.ResourceIds.GetString(8870);
			nameFormatButton.UseVisualStyleBackColor = true;
			nameFormatButton.Click += new EventHandler(OnNameFormatClick);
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
			Controls.Add(editPresetsButton);
			Controls.Add(presetCombo);
			Controls.Add(upButton);
			Controls.Add(downButton);
			Controls.Add(categoryComboBox);
			Controls.Add(captionLabel);
			Controls.Add(bottomLine);
			Controls.Add(optionsButton);
			Controls.Add(fileList);
			Controls.Add(removeButton);
			Controls.Add(addFilesButton);
			Controls.Add(convertButton);
			Controls.Add(outputFolderBox);
			Controls.Add(openOutputFolderButton);
			Controls.Add(editTagsButton);
			Controls.Add(browseOutputButton);
			Controls.Add(nameFormatButton);
			Controls.Add(outputFolderLabel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			Name = Resources2.ResourceIds.GetString(9016);
			Activated += new EventHandler(StartQueuedProcessing);
			Load += new EventHandler(ApplyThemeOnLoad);
			Shown += new EventHandler(OnMainShown);
			HelpRequested += new HelpEventHandler(HandleHelpRequested);
			fileListMenu.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion
	}
}
