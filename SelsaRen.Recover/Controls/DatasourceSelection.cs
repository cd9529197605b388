/*
 * Lets the user choose the data sources for a recovery from a tree with three levels: one group
 * per source type, the files of that type, and the backup sets inside each backup file. When the
 * connection or the auto-add option changes, the tree is rebuilt. The database's transaction logs,
 * plus its known backup devices when the option is on, are checked on thread-pool workers. Each
 * valid source is added under a shared lock while a progress bar and Cancel button are shown.
 * Files picked with the Add button are probed on the UI thread instead. Check marks are kept both
 * in the tree and on the wrappers and are copied each way on every refresh and check change; on
 * validation the checked wrappers become the project's source list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SelsaRen.Engine;
using SelsaRen.Log;
using static SelsaRen.Log.Database;
using SelsaRen.Recover.Classes;
using SelsaRen.Recover.Properties;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Data;
using DevExpress.XtraTreeList.Nodes;

namespace SelsaRen.Recover.Controls
{
	/// <summary>
	/// Datasource selection for the Recover wizard
	/// </summary>
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Class GUI")]
	public class DatasourceSelection : WizardBase
	{
		/// <summary>
		/// Root list for the virtual tree. Each element is a top-level group wrapper for one source
		/// type, and the tree asks this object for cell values and child lists through the
		/// interface members below.
		/// </summary>
		private class TreeDatasource : List<DataSourceWrapper>, TreeList.IVirtualTreeListData
		{
			/// <summary>
			/// Files each wrapper under the group for its type and creates the group on first use.
			/// A new online transaction log group is inserted at index 0 so it stays first, while
			/// other groups are appended in the order they first appear. For example, adding a
			/// backup file and then an online log gives the order: online log group, backup file
			/// group.
			/// </summary>
			public void AddWrapper(DataSourceWrapper wrapper)
			{
				DataSourceWrapper parentWrapper = null;

				foreach (DataSourceWrapper item in this)
				{
					if (item.Type == wrapper.Type)
					{
						parentWrapper = item;
						break;
					}
				}

				if (parentWrapper == null)
				{
					parentWrapper = new DataSourceWrapper(wrapper.Type);

					switch (wrapper.Type)
					{
						case SourceType.OnlineTransactionLog:
							Insert(0, parentWrapper);
							break;
						default:
							Add(parentWrapper);
							break;
					}
				}

				parentWrapper.AddChild(wrapper);
			}

			#region IVirtualTreeListData members

			/// <summary>
			/// Only the Caption column gets a value; the remove column stays empty because it only
			/// shows the button editor.
			/// </summary>
			void TreeList.IVirtualTreeListData.VirtualTreeGetCellValue(VirtualTreeGetCellValueInfo e)
			{
				DataSourceWrapper wrapper = e.Node as DataSourceWrapper;
				if (wrapper != null)
				{
					if (e.Column.FieldName.Equals("Caption"))
						e.CellData = wrapper.Caption;
				}
			}

			/// <summary>
			/// Leaves with no children leave e.Children unset, so the tree shows them without an
			/// expand button.
			/// </summary>
			void TreeList.IVirtualTreeListData.VirtualTreeGetChildNodes(VirtualTreeGetChildNodesInfo e)
			{
				DataSourceWrapper wrapper = e.Node as DataSourceWrapper;
				if (wrapper != null && wrapper.HasChildren)
				{
					e.Children = wrapper.Children;
				}
			}

			/// <summary>
			/// Nothing is written back; apart from check marks, which the event handlers copy to
			/// the wrappers, the tree is read-only.
			/// </summary>
			void TreeList.IVirtualTreeListData.VirtualTreeSetCellValue(VirtualTreeSetCellValueInfo e)
			{
			}

			#endregion
		}

		/// <summary>
		/// One tree node. The constructor used sets its level: a type group, a file with its source
		/// type and name, or a backup set with its database name, set type and position.
		/// </summary>
		private class DataSourceWrapper
		{
			public enum TreeLevel
			{
				Top,
				File,
				Backupset
			}

			/// <summary>
			/// Group node whose caption is the display name of its source type.
			/// </summary>
			public DataSourceWrapper(SourceType type)
			{
				Level = TreeLevel.Top;
				Type = type;
				Caption = GetSourceTypeString(Type);
			}

			/// <summary>
			/// File node shown by its full file name.
			/// </summary>
			public DataSourceWrapper(SourceProperties source)
			{
				Level = TreeLevel.File;
				Type = source.Type;
				Filename = source.FileName;
				Caption = Filename;
			}

			/// <summary>
			/// Backup set node, always of type BackupFile. Its caption joins the set type text,
			/// server, database and end date, and any unlisted set type is shown as unknown.
			/// </summary>
			public DataSourceWrapper(IBackup backup)
			{
				Level = TreeLevel.Backupset;
				Type = SourceType.BackupFile;
				Database = backup.DatabaseName;
				BackupSetType = backup.Type;

				string backuptype;
				switch (BackupSetType)
				{
					case SelsaRen.Engine.BackupType.Database:
						backuptype = GuiStrings.BackupTypeDatabase;
						break;
					case SelsaRen.Engine.BackupType.TransactionLog:
						backuptype = GuiStrings.BackupTypeTransactionLog;
						break;
					case SelsaRen.Engine.BackupType.File:
						backuptype = GuiStrings.BackupTypeFile;
						break;
					case SelsaRen.Engine.BackupType.DifferentialDatabase:
						backuptype = GuiStrings.BackupTypeDifferentialDatabase;
						break;
					case SelsaRen.Engine.BackupType.DifferentialFile:
						backuptype = GuiStrings.BackupTypeDifferentialFile;
						break;
					case SelsaRen.Engine.BackupType.Partial:
						backuptype = GuiStrings.BackupTypePartial;
						break;
					case SelsaRen.Engine.BackupType.DifferentialPartial:
						backuptype = GuiStrings.BackupTypeDifferentialPartial;
						break;
					default:
						backuptype = GuiStrings.BackupTypeUnknown;
						break;
				}

				Caption = string.Format("{0} ({1} - {2}) on {3}", backuptype, backup.ServerName, backup.DatabaseName, backup.EndDate);
				// The position identifies the set inside its file; GetSelectedSources passes it on
				// in BackupSetPositions.
				Position = backup.Position;
			}

			/// <summary>
			/// Mirrored from the tree by UpdateCheckedFromUI and pushed back to it by
			/// UpdateCheckedFromDataSource.
			/// </summary>
			public bool Checked { get; set; }

			public string Caption { get; set; }

			public TreeLevel Level { get; private set; }

			public SourceType Type { get; private set; }
			
			public string Filename { get; private set; }
			
			public string Database { get; private set; }
			
			public uint Position { get; private set; }
			
			public SelsaRen.Engine.BackupType? BackupSetType { get; set; }
			
			public List<DataSourceWrapper> Children { get; protected set; }
			
			/// <summary>
			/// False both when no child was ever added and when every child was removed;
			/// RemoveDatasource relies on this to drop empty parents.
			/// </summary>
			public bool HasChildren { get { return Children != null && Children.Count > 0; } }

			/// <summary>
			/// The child list is created lazily, so Children stays null on leaves.
			/// </summary>
			public void AddChild(DataSourceWrapper wrapper)
			{
				if (Children == null)
					Children = new List<DataSourceWrapper>();
				
				Children.Add(wrapper);
			}

			/// <summary>
			/// Types without a case here, such as Unknown, get an empty caption.
			/// </summary>
			private static string GetSourceTypeString(SourceType type)
			{
				switch (type)
				{
					case SourceType.OnlineTransactionLog:
						return GuiStrings.OnlineTransactionLog;
					case SourceType.BackupFile:
						return GuiStrings.BackupFile;
					case SourceType.DetachedTransactionLog:
						return GuiStrings.DetachedTransactionLog;
					case SourceType.DetachedDataFile:
						return GuiStrings.DetachedDataFile;
					case SourceType.DatabaseSnapshot:
						return GuiStrings.DatabaseSnapshot;
				}

				return "";
			}
		}

		/// <summary>
		/// Connection settings seen at the last Initialize; they are compared with the project's
		/// current settings to decide whether the tree must be rebuilt.
		/// </summary>
		private ConnectionProperties m_connectionProperties = new ConnectionProperties();

		/// <summary>
		/// Value of the auto-add option at the last rebuild, compared the same way.
		/// </summary>
		private bool m_automaticallyAddSources;
        // Datasource
        private TreeDatasource m_dataSource;

		/// <summary>
		/// Time of the last tree refresh in DateTime ticks, used to throttle refreshes while a
		/// check runs.
		/// </summary>
		private long m_lastRefreshTicks;

        // Synchronise progress
        private readonly object m_lock = new object();
        /// <summary>
        /// Number of finished work items in the current check, shown as the progress bar position.
        /// </summary>
        private int m_progressCount;
        /// <summary>
        /// Ticks of the last progress update, used to limit updates to one per 20 ms.
        /// </summary>
        private long m_progressTicks;
        
        // Cancel
        private int m_cancel;
        /// <summary>
        /// Work items of the current generation that are still queued or running; the item that
        /// brings this to zero finishes the progress.
        /// </summary>
        private int m_checkSourcePendingWorkItems;
        /// <summary>
        /// Set when progress finishes; while it is set, the Cancel button does nothing.
        /// </summary>
        private bool m_checkingFinished;
        /// <summary>
        /// Raised on each rebuild. A work item compares the value it was queued with against this
        /// one, so items from an abandoned rebuild neither add sources nor touch the counters.
        /// </summary>
        private int m_checkGeneration;

		// Designer
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// Virtual tree bound to m_dataSource; its check marks are the ones NodeSelected reads.
		/// </summary>
		private TreeList tlMain;
		private SimpleButton btnCancel;
		private LabelControl lblWarning;
		private ProgressBarControl pgProgress;
		private TableLayoutPanel tlpProgress;
		private TableLayoutPanel tlpButtons;
		private SimpleButton btnAdd;
		/// <summary>
		/// Button editor in the remove column; its click removes the focused node.
		/// </summary>
		private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit ribeRemove;
		private TreeListColumn tlcCaption;
		private ImageCollection imageCollection;
		private TreeListColumn tlcRemove;

		/// <summary>
		/// Ctor
		/// </summary>
		public DatasourceSelection()
		{
			InitializeComponent();

			// Seeding the stored option here means UpdateConnectionProperties reports it as
			// changed only when it is toggled after this control is created.
			m_automaticallyAddSources = RecoverCommon.RootOptions.LoadAddtionalSources;
			tlMain.OptionsView.ShowColumns = false;

			// UI init
			ApplyUILanguage();
			InitImages();

			// Starts with the warning hidden and the Add button shown; the progress row appears
			// only while sources are being checked.
			lblWarning.Visible = false;
			tlpProgress.Visible = false;
			tlpButtons.Visible = true;
		}

		#region Properties

		/// <summary>
		/// Dialog title
		/// </summary>
		public override string HeaderText
		{
			get
			{
				// Backup recovery asks for the backup itself, while other recovery types ask for
				// sources in addition to the database.
				if (Model.Project.RecoveryType == RecoverType.DataFromBackup)
					return GuiStrings.SpecifyBackupSource;

				return GuiStrings.SpecifyAdditionalDataSources;
			}
		}

		#endregion

		#region Button events

		/// <summary>
		/// Add new datasource
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void btnAdd_Click(object sender, System.EventArgs e)
		{
			AddSource();
			// FinishProgress runs even though no progress was started, so the tree is refreshed
			// with the new files, the button row stays visible and the database-name warning is
			// recomputed.
			FinishProgress();
		}

		/// <summary>
		/// Cancel current check
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			// Cancel counts only while a check runs. Workers that see m_cancel at one or more skip
			// their remaining work but still count down, so the progress still finishes.
			if (!m_checkingFinished)
			{
				Interlocked.Increment(ref m_cancel);
				btnCancel.Enabled = false;
			}
		}

		/// <summary>
		/// Remove selected datasource
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		[SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "SelsaRen.Common.UI.Forms.MetroMessage.Question(System.Windows.Forms.IWin32Window,System.String,System.Windows.Forms.MessageBoxButtons)")]
		private void ribeRemove_Click(object sender, EventArgs e)
		{
			// The remove button acts on the focused node, not on the checked nodes.
			DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(tlMain.FocusedNode) as DataSourceWrapper;

			if (wrapper == null)
				return;

			// Online logs come from the database itself and cannot be removed.
			if (wrapper.Type == SourceType.OnlineTransactionLog)
				return;

			DialogResult result = SelsaRen.Common.UI.Forms.MetroMessage.Question(Parent, GuiStrings.RemoveSelectedLogs, MessageBoxButtons.YesNoCancel);
			// Both No and Cancel keep the node.
			if (result != DialogResult.Yes)
				return;

			// RefreshDataSource must follow so the tree drops the node. The warning is recomputed
			// because the removed node may have been the only one from another database.
			RemoveDatasource(m_dataSource, wrapper);
			RefreshDataSource();
			UpdateWarning();
		}

		#endregion

		#region Checks

		/// <summary>
		/// Check if the datasource is valid
		/// </summary>
		/// <returns>result</returns>
		public override bool ValidateAndSaveData()
		{
			// A checked node at any level lets validation continue.
			if (tlMain.GetAllCheckedNodes().Count > 0)
			{
				// Backup recovery also needs a checked full database backup set, so a checked file
				// that holds only log backup sets is refused.
				if (Model.Project.RecoveryType == RecoverType.DataFromBackup)
				{
					if (!IsAtLeastOneFullBackupSelected())
					{
						SelsaRen.Common.UI.Forms.MetroMessage.Warning(this, GuiStrings.OneFullBackupRequired, MessageBoxButtons.OK);
						return false;
					}
				}
				
				// Save checked sources
				Model.Project.Sources = GetSelectedSources();

				return true;
			}

			// With nothing checked, delete and drop recoveries ask for a backup or log, and backup
			// recovery asks for a full backup. Other recovery types are refused without a message.
			switch (Model.Project.RecoveryType)
			{
				// If we delete or drop, only 1 source can be active
				case RecoverType.DataDelete:
				case RecoverType.DataDrop:
					SelsaRen.Common.UI.Forms.MetroMessage.Warning(this, GuiStrings.OneBackupOrLdfRequired, MessageBoxButtons.OK);
					break;
				case RecoverType.DataFromBackup:
					SelsaRen.Common.UI.Forms.MetroMessage.Warning(this, GuiStrings.OneFullBackupRequired, MessageBoxButtons.OK);
					break;
			}

			return false;
		}

		/// <summary>
		/// Check if any selected backups is from different database
		/// </summary>
		/// <returns>result</returns>
		private bool CheckAllSourcesForDatabaseName()
		{
			// The first non-empty database name among checked backup sets becomes the reference.
			// Later checked sets with an empty name are ignored, and any other name that differs,
			// ignoring case, gives false. For example, checked sets named Sales, empty and sales
			// pass, while Sales and Stock fail.
			string databaseName = string.Empty;

			foreach (DataSourceWrapper serverWrapper in m_dataSource)
			{
				// Only the backup file group holds backup sets, so the other groups are skipped.
				if (serverWrapper.Type == SourceType.BackupFile)
				{
					// Get all checked backup sets
					foreach (DataSourceWrapper sourceWrapper in serverWrapper.Children)
					{
						foreach (DataSourceWrapper backupSetWrapper in sourceWrapper.Children)
						{
							if (NodeSelected(backupSetWrapper))
							{
								if (string.IsNullOrEmpty(databaseName))
									databaseName = backupSetWrapper.Database;
								else if (!string.IsNullOrEmpty(backupSetWrapper.Database) && string.Compare(databaseName, backupSetWrapper.Database, StringComparison.InvariantCultureIgnoreCase) != 0)
									return false;
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Check if the specified source already exists
		/// </summary>
		/// <param name="filename">source filename</param>
		/// <returns>true if exists</returns>
		private bool SourceAlreadyExists(string filename)
		{
			// Compares against every file node under every group, ignoring case, so the same path
			// cannot be added twice even under another source type.
			foreach (DataSourceWrapper serverWrapper in m_dataSource)
			{
				if (serverWrapper.Level == DataSourceWrapper.TreeLevel.Top && serverWrapper.HasChildren)
				{
					foreach (DataSourceWrapper sourceWrapper in serverWrapper.Children)
					{
						if (string.Compare(sourceWrapper.Filename, filename, true) == 0)
							return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Check the source for error (by attach database or checking backup file)
		/// </summary>
		/// <param name="source">source</param>
		/// <returns>result</returns>
		private bool CheckSourceForError(SourceProperties source)
		{
			// Without a database there is nothing to check against, so the source is accepted as
			// it is.
			try
			{
				// If the database is unknown, return true and add it to the tree
				if (Model.Project.Database == null)
					return true;

				// Any exception thrown here marks the source as invalid, and the exception itself
				// is dropped.
				Utility.CheckSource(Model.Project.Database, source.Type, source.FileName);
				return true;
			}
			catch
			{
				// Invalid source
			}

			return false;
		}

		#endregion

		#region Initialization

		/// <summary>
		/// Initialize datasource
		/// </summary>
		protected override void Initialize()
		{
			// Rebuilding only when the connection or the auto-add option changed keeps the user's
			// tree and check marks when the wizard comes back to this page.
			if (UpdateConnectionProperties())
			{
				InitDataSources();
			}
		}

		/// <summary>
		/// Initialize the datasource tree
		/// </summary>
		private void InitDataSources()
		{
			// The tree is detached before m_dataSource is replaced, so it never reads a list that
			// workers are about to fill.
			tlMain.DataSource = null;
			// Build new DataSource
			m_dataSource = new TreeDatasource();
			// Reset here because a previous run may have been abandoned with items still counted;
			// its items see an older generation and leave this tree and its count alone.
			m_checkSourcePendingWorkItems = 0;
			// The new generation is copied to a local, so each queued lambda carries the value it
			// was queued with.
			int generation = ++m_checkGeneration;

			// Backup recovery starts with an empty tree, and the user adds the backup files.
			if (Model.Project.RecoveryType != RecoverType.DataFromBackup)
			{
				List<SelectedItem<SourceProperties>> sources = GetSourcesFromDatabase();
				StartProgress(sources.Count);

				foreach (SelectedItem<SourceProperties> item in sources)
				{
					// The counter is raised before queuing, so a fast worker cannot bring it to
					// zero while later items are still being queued.
					Interlocked.Increment(ref m_checkSourcePendingWorkItems);
					ThreadPool.QueueUserWorkItem(state => CheckSource(state, generation), item);
				}
			}

			// Attached at once, so sources appear as workers add them, through the throttled
			// refreshes in UpdateProgress and the final one in FinishProgress.
			tlMain.DataSource = m_dataSource;
			RefreshDataSource();
		}

		/// <summary>
		/// Initialize datasource images
		/// </summary>
		private void InitImages()
		{
			// The order here fixes the indexes used in tlMain_GetStateImage: 2 online log, 3
			// detached file, 4 snapshot, 5 backup file, 6 warning.
			imageCollection.Clear();
			imageCollection.AddImage(Resources.Delete_small);
			imageCollection.AddImage(Resources.Folder_Add_small);
			imageCollection.AddImage(Resources.Log_File_small);
			imageCollection.AddImage(Resources.Log_File_Detached_small);
			imageCollection.AddImage(Resources.Database_Snapshot_small);
			imageCollection.AddImage(Resources.Backupsets_small);
			imageCollection.AddImage(Resources.Warning_small);
		}

		/// <summary>
		/// Get transaction logs from database
		/// </summary>
		/// <returns>list of sources</returns>
		private List<SelectedItem<SourceProperties>> GetSourcesFromDatabase()
		{
			// Keyed by the lower-cased path, so a file listed twice, or listed both as a log and
			// as a backup device, appears once.
			Dictionary<string, SelectedItem<SourceProperties>> dict = new Dictionary<string, SelectedItem<SourceProperties>>();
			// Logs go in first and preselected, so a path that is also a backup device stays an
			// online log.
			foreach (string tlog in Model.Project.Database.TransactionLogs)
			{
				if (!dict.ContainsKey(tlog.ToLowerInvariant()))
				{
					SourceProperties file = new SourceProperties(SourceType.OnlineTransactionLog, tlog);
					dict.Add(file.FileName.ToLowerInvariant(), new SelectedItem<SourceProperties>(true, file));
				}
			}

			// Get default backup source
			if (RecoverCommon.RootOptions.LoadAddtionalSources)
			{
				// Log backup devices are read before full backup devices, and both are added
				// unselected.
				GetSourcesFromBackups(Model.Project.Database.TransactionLogBackupDevicesInformation, dict);
				GetSourcesFromBackups(Model.Project.Database.DatabaseBackupDevicesInformation, dict);
			}

			return dict.Values.ToList();
		}

		/// <summary>
		/// Get sources from existing backups
		/// </summary>
		/// <param name="backupInfo">backup info</param>
		/// <param name="sources">sources</param>
		private void GetSourcesFromBackups(ReadOnlyCollection<BackupDeviceInformation> backupInfo, Dictionary<string, SelectedItem<SourceProperties>> sources)
		{
			// Existing keys are left alone, so the first type seen for a path wins.
			foreach (BackupDeviceInformation backup in backupInfo)
			{
				if (!sources.ContainsKey(backup.physicalDeviceName.ToLowerInvariant()))
				{
					SourceProperties source = new SourceProperties(SourceType.BackupFile, backup.physicalDeviceName);
					// Backup devices start unchecked, so the user has to choose them.
					SelectedItem<SourceProperties> selectedSource = new SelectedItem<SourceProperties>(false, source);
					sources.Add(backup.physicalDeviceName.ToLowerInvariant(), selectedSource);
				}
			}
		}

		#endregion

        #region Analysis

		/// <summary>
		/// Check one source
		/// </summary>
		/// <param name="state">source to check</param>
		/// <param name="generation">generation of the tree the source was queued for</param>
		private void CheckSource(object state, int generation)
		{
			// Runs on a thread-pool thread, once per queued source.
			try
			{
				// Skips all work once Cancel was pressed or the tree was rebuilt; the finally
				// block still runs.
				if (m_cancel >= 1 || generation != m_checkGeneration)
					return;

				// Get source
				SelectedItem<SourceProperties> item = (SelectedItem<SourceProperties>)state;
				SourceProperties source = item.Item;

				// An invalid source is dropped without a message but still counts as done.
				if (!CheckSourceForError(source))
					return;

				// Checked again after the slow source check, so a cancel or rebuild during that
				// check still keeps the source out.
				if (m_cancel >= 1 || generation != m_checkGeneration)
					return;

				AddSource(item);
			}
			finally
			{
				// The finally block runs on every path, so each queued item counts once toward the
				// progress. Items from an older generation leave this generation's counters alone.
				if (generation == m_checkGeneration)
				{
					Interlocked.Increment(ref m_progressCount);
					Interlocked.Decrement(ref m_checkSourcePendingWorkItems);

					// Only the item that brings the count to zero finishes the progress.
					if (m_checkSourcePendingWorkItems == 0)
					{
						FinishProgress();
					}
					else if (DateTime.Now.Ticks - m_progressTicks >= 200000 /* 20ms */)
					{
						// For example, items finishing 5 ms and 30 ms after the last update: the
						// first is skipped, and the second moves the bar.
						m_progressTicks = DateTime.Now.Ticks;
						UpdateProgress(m_progressCount);
					}
				}
			}
		}

		/// <summary>
		/// Let the user pick files and add them as datasources
		/// </summary>
		private void AddSource()
		{
			// Runs on the UI thread, so each picked file is probed synchronously without a
			// progress display.
			List<string> files = new List<string>();

			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				// After the backup location was reset, the dialog opens in the SQL instance's
				// backup folder; otherwise it opens in the folder used last.
				if (Model.Project.Database != null && RecoverCommon.ResetBackupLocation)
					dialog.InitialDirectory = RecoverCommon.GetSqlInstanceBackupFolder(Model.Project.Database.ServerInstanceName);
				else
					dialog.InitialDirectory = RecoverCommon.RootOptions.LastBackupPath;

				StringBuilder filter = new StringBuilder();
				// Backup recovery offers only backup files, while other types also offer the
				// delete-recovery filter.
				if (Model.Project.RecoveryType == RecoverType.DataFromBackup)
				{
					filter.Append(GuiStrings.AdditionalDatasourcesBakFilesOnlyFilter);
				}
				else
				{
					filter.Append(GuiStrings.AdditionalDatasourcesBackupFilesFilter);
					filter.Append("|");
					filter.Append(GuiStrings.AdditionalSourcesDataDeleteFilter);
				}
				filter.Append(GuiStrings.AdditionalDataSourcesAllFilesFilter);

				dialog.Multiselect = true;
				dialog.Filter = filter.ToString();

				if (dialog.ShowDialog(Parent) != DialogResult.OK)
					return;

				// The folder of the picked file is remembered and the reset flag cleared, so the
				// next dialog opens there.
				RecoverCommon.RootOptions.LastBackupPath = Path.GetDirectoryName(dialog.FileName);
				RecoverCommon.ResetBackupLocation = false;

				files.AddRange(dialog.FileNames);
			}

			if (files.Count == 0)
				return;

			foreach (string file in files)
			{
				// Files already in the tree are skipped without a message.
				if (SourceAlreadyExists(file))
					continue;

				// Try backup first, then detached log, otherwise unknown
				SourceProperties source = new SourceProperties(SourceType.BackupFile, file);
				// Probe order: a file that checks as a backup becomes a backup file; otherwise one
				// that checks as a detached log becomes that; anything else is added as Unknown.
				// Without a database every file passes on the first try as a backup file.
				if (!CheckSourceForError(source))
				{
					source = new SourceProperties(SourceType.DetachedTransactionLog, file);
					if (!CheckSourceForError(source))
						source = new SourceProperties(SourceType.Unknown, file);
				}

				// Added checked, since the user picked it.
				AddSource(new SelectedItem<SourceProperties>(true, source));
			}
		}

		/// <summary>
		/// Calculate results for one datasource
		/// </summary>
		/// <param name="selectedSource">datasource</param>
		private void AddSource(SelectedItem<SourceProperties> selectedSource)
		{
			// Called from worker threads and from the UI thread; only the final add to
			// m_dataSource is done under the lock.
			SourceProperties source = selectedSource.Item;

			DataSourceWrapper wrapper = new DataSourceWrapper(source);
			wrapper.Checked = selectedSource.Selected;

			if (source.Type == SourceType.BackupFile)
			{
				// Every set in a backup file becomes a child. A set starts checked only when its
				// position is in the source's BackupSetPositions.
				IBackupSource backupSource = Log.Engine.CreateBackupSource(source.FileName);
				// A backup file with no sets is not added at all.
				if (backupSource.Empty)
				{
					// There are no backup sets; a work item shows this on the UI thread
					Invoke(new Action(() => SelsaRen.Common.UI.Forms.MetroMessage.Warning(this, string.Format(GuiStrings.NoBackupsSets, source.FileName), MessageBoxButtons.OK)));
					return;
				}

				foreach (IBackup backup in backupSource)
				{
					DataSourceWrapper childWrapper = new DataSourceWrapper(backup);
					childWrapper.Checked = source.BackupSetPositions.Contains(backup.Position);
					wrapper.AddChild(childWrapper);
				}
			}

			// The lock keeps the list from changing while RefreshDataSource rebinds the tree and
			// walks it.
			lock (m_lock)
			{
				m_dataSource.AddWrapper(wrapper);
			}
		}

        /// <summary>
        /// Refresh datasource of the tree control
        /// </summary>
        /// <param name="ticks">current ticks</param>
        private void RefreshDataSource(long ticks = 0)
        {
            // Returns when less than the given number of ticks has passed since the last refresh.
            // With the default 0 it always refreshes. UpdateProgress passes 2 s, so with the last
            // refresh at T, a call at T + 1.5 s is skipped and one at T + 2.5 s goes ahead.
            if (DateTime.Now.Ticks - ticks < m_lastRefreshTicks)
                return;
            
            // Holding m_lock here keeps workers from adding wrappers while the tree reads the
            // list.
            lock (m_lock)
            {
                tlMain.BeginUpdate();
                tlMain.RefreshDataSource();
                tlMain.ExpandAll();
                // All marks are cleared and then rebuilt from the wrappers, so the wrappers'
                // Checked values decide what the tree shows.
                tlMain.UncheckAll();
                tlMain.BestFitColumns();

                UpdateCheckedFromDataSource(tlMain.Nodes);
                
                tlMain.EndUpdate();
				// The time is stamped after the refresh, so the throttle counts from its end.
				m_lastRefreshTicks = DateTime.Now.Ticks;
			}
        }

		/// <summary>
		/// Remove datasource
		/// </summary>
		/// <param name="datasource">datasource</param>
		/// <param name="source">source</param>
		/// <returns>result</returns>
		private bool RemoveDatasource(List<DataSourceWrapper> datasource, DataSourceWrapper source)
		{
			// Depth-first search for the exact wrapper instance. It returns right after a removal,
			// so the loop never continues over a changed list.
			foreach (DataSourceWrapper wrapper in datasource)
			{
				if (wrapper == source)
				{
					datasource.Remove(source);
					return true;
				}

				if (wrapper.HasChildren && RemoveDatasource(wrapper.Children, source))
				{
					// A parent left with no children is removed too, cascading upward. Removing
					// the only set of a backup file removes the file, and if that was the group's
					// only file, the group goes as well.
					if (!wrapper.HasChildren) datasource.Remove(wrapper);
					return true;
				}
			}

			return false;
		}

        #endregion

		#region Progress

		/// <summary>
        /// Start progress
        /// </summary>
        /// <param name="max">maxium value</param>
        private void StartProgress(int max)
        {
            // The progress row replaces the button row, so no files can be added during a check.
            tlpProgress.Visible = true;
            tlpButtons.Visible = false;

            pgProgress.Properties.Minimum = 0;
            pgProgress.Properties.Maximum = max;
            pgProgress.Position = 0;
            pgProgress.ShowProgressInTaskBar = true;

            btnCancel.Enabled = true;
            m_checkingFinished = false;
            // Counters and the cancel flag start over for each check, and clearing
            // m_checkingFinished lets Cancel work again.
            m_cancel = 0;
            m_progressCount = 0;
        }

        /// <summary>
        /// Update progress
        /// </summary>
        /// <param name="progress">current progress</param>
        private void UpdateProgress(int progress)
        {
            // Called from worker threads; Invoke runs the update on the UI thread and waits for
            // it.
            if (InvokeRequired)
            {
                Invoke(new Action<int>(UpdateProgress), progress);
                return;
            }

			pgProgress.Position = progress;
			
			// During a check the tree is refreshed at most every 2 s.
			RefreshDataSource(20000000) /* 2s */;
        }

		/// <summary>
        /// Finish progress
        /// </summary>
        private void FinishProgress()
        {
            // The last worker calls this too, so it also marshals to the UI thread.
            if (InvokeRequired)
            {
                Invoke(new Action(FinishProgress));
                return;
            }
			
            pgProgress.ShowProgressInTaskBar = false;
            tlpProgress.Visible = false;
            tlpButtons.Visible = true;

			RefreshDataSource();

			// After this, Cancel does nothing until the next check starts.
			m_checkingFinished = true;
			UpdateWarning();
		}

		/// <summary>
		/// Progress custom displaytext
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void pgProgress_CustomDisplayText(object sender, DevExpress.XtraEditors.Controls.CustomDisplayTextEventArgs e)
		{
			// Percentage from position and maximum, truncated toward zero: 3 of 8 done gives 37.5,
			// shown as 37.
			int percent = (int)((float)pgProgress.Position / pgProgress.Properties.Maximum * 100);
			e.DisplayText = string.Format(GuiStrings.ReadingLogs, percent);
		}

		#endregion

		#region Helper methods

		/// <summary>
		/// Update check states from UI
		/// </summary>
		/// <param name="nodes">TreeList nodes</param>
		private void UpdateCheckedFromUI(TreeListNodes nodes)
		{
			// Copies each node's check mark into its wrapper at every level.
			foreach (TreeListNode node in nodes)
			{
				DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(node) as DataSourceWrapper;
				if (wrapper != null)
				{
					wrapper.Checked = node.Checked;

					if (node.HasChildren)
					{
						UpdateCheckedFromUI(node.Nodes);
					}
				}
			}
		}

		/// <summary>
		/// Update check states from datasource
		/// </summary>
		/// <param name="nodes">TreeList nodes</param>
		private void UpdateCheckedFromDataSource(TreeListNodes nodes)
		{
			foreach (TreeListNode node in nodes)
			{
				DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(node) as DataSourceWrapper;
				if (wrapper != null)
				{
					// Only leaves get a state from their wrapper. Parents are walked but not set
					// here, so their own Checked value is not applied.
					if (node.HasChildren)
					{
						UpdateCheckedFromDataSource(node.Nodes);
					}
					else
					{
						tlMain.SetNodeCheckState(node, (wrapper.Checked ? CheckState.Checked : CheckState.Unchecked), true);
					}
				}
			}
		}

		/// <summary>
		/// Check if node is selected
		/// </summary>
		/// <param name="wrapper">datasource wrapper</param>
		/// <returns>result</returns>
		private bool NodeSelected(DataSourceWrapper wrapper)
		{
			// Scans every checked node on each call and matches by wrapper instance.
			foreach (TreeListNode node in tlMain.GetAllCheckedNodes())
			{
				DataSourceWrapper nodeWrapper = tlMain.GetDataRecordByNode(node) as DataSourceWrapper;
				if (nodeWrapper == wrapper)
					return true;
			}

			return false;
		}

		/// <summary>
		/// Update checked state on child nodes
		/// </summary>
		/// <param name="node">TreeList node</param>
		/// <param name="check">result</param>
		private void UpdateChecked(TreeListNode node, bool check)
		{
			// Sets the wrapper of this node and of all its descendants to the same value.
			DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(node) as DataSourceWrapper;

			if (wrapper == null)
				return;
			
			wrapper.Checked = check;

			if (node.HasChildren)
			{
				foreach (TreeListNode child in node.Nodes)
				{
					UpdateChecked(child, check);
				}
			}
		}

		/// <summary>
		/// Update connection properties info
		/// </summary>
		/// <returns>result</returns>
		private bool UpdateConnectionProperties()
		{
			// If no database, return true since we need to update the sources
			if (Model.Project.Database == null)
			{
				// Without a database, the sources are rebuilt on each Initialize.
				return true;
			}

			ConnectionProperties cp = Model.Project.Database.Properties;
			// Additional options, user name and password compare exactly, while application,
			// database and server names ignore case.
			bool update = 
				string.Compare(m_connectionProperties.additionalOptions, cp.additionalOptions, StringComparison.Ordinal) != 0 ||
				string.Compare(m_connectionProperties.application, cp.application, StringComparison.OrdinalIgnoreCase) != 0 ||
				string.Compare(m_connectionProperties.database, cp.database, StringComparison.OrdinalIgnoreCase) != 0 ||
				string.Compare(m_connectionProperties.password, cp.password, StringComparison.Ordinal) != 0 ||
				string.Compare(m_connectionProperties.server, cp.server, StringComparison.OrdinalIgnoreCase) != 0 ||
				string.Compare(m_connectionProperties.user, cp.user, StringComparison.Ordinal) != 0 ||
				m_connectionProperties.caseSensitive != cp.caseSensitive ||
				m_connectionProperties.ntAuthentication != cp.ntAuthentication ||
				m_automaticallyAddSources != RecoverCommon.RootOptions.LoadAddtionalSources;

			// The current values are stored whether or not they changed, so the next call compares
			// against these.
			m_connectionProperties = cp;
			m_automaticallyAddSources = RecoverCommon.RootOptions.LoadAddtionalSources;

			return update;
		}

        /// <summary>
        /// Get selected sources
        /// </summary>
        /// <returns>list of sources</returns>
        private List<SelectedItem<SourceProperties>> GetSelectedSources()
        {
            // Every file node goes into the list, selected or not, together with its selection
            // flag.
            List<SelectedItem<SourceProperties>> sources = new List<SelectedItem<SourceProperties>>();

            foreach (DataSourceWrapper serverWrapper in m_dataSource)
            {
                foreach (DataSourceWrapper sourceWrapper in serverWrapper.Children)
                {
					// A file counts as selected when its own node is checked or, for a backup
					// file, when any of its sets is checked. The positions of checked sets are
					// collected.
					bool bSelected = NodeSelected(sourceWrapper);
					SourceProperties props = new SourceProperties(sourceWrapper.Type, sourceWrapper.Filename);
					if (sourceWrapper.Type == SourceType.BackupFile && sourceWrapper.HasChildren)
					{
						foreach (DataSourceWrapper backupWrapper in sourceWrapper.Children)
						{
							if (NodeSelected(backupWrapper))
							{
								props.BackupSetPositions.Add(backupWrapper.Position);
								bSelected = true;
							}
						}
					}

                    sources.Add(new SelectedItem<SourceProperties>(bSelected, props));
                }
            }
            return sources;
        }

		#region Helper methods

		/// <summary>
		/// Check if at least one full backup is selected
		/// </summary>
		/// <returns>result</returns>
		private bool IsAtLeastOneFullBackupSelected()
		{
			// Only a checked set of type Database counts as full; differential, log, file and
			// partial sets do not.
			foreach (DataSourceWrapper serverWrapper in m_dataSource)
			{
				foreach (DataSourceWrapper sourceWrapper in serverWrapper.Children)
				{
					if (sourceWrapper.Type == SourceType.BackupFile && sourceWrapper.HasChildren)
					{
						foreach (DataSourceWrapper backupSetWrapper in sourceWrapper.Children)
						{
							if (NodeSelected(backupSetWrapper))
							{
								if (backupSetWrapper.BackupSetType == SelsaRen.Engine.BackupType.Database)
									return true;
							}
						}
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Update datasource warning
		/// </summary>
		private void UpdateWarning()
		{
			// Shown when the checked backup sets name more than one database.
			lblWarning.Visible = !CheckAllSourcesForDatabaseName();
		}

		#endregion

		#region UI events

		/// <summary>
		/// Node is checked
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void tlMain_AfterCheckNode(object sender, DevExpress.XtraTreeList.NodeEventArgs e)
		{
			// Recursive checking can also change children and parents, so the whole tree is copied
			// back rather than only e.Node.
			UpdateCheckedFromUI(tlMain.Nodes);
			UpdateWarning();
		}

		/// <summary>
		/// Draw checkbox for logs only (Backup files and online)
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		[SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times")]
		private void tlMain_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
		{
			DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(e.Node) as DataSourceWrapper;
			// Caption cells draw normally. The remove cell is suppressed by setting Handled unless
			// the node is a file other than an online log, so the button appears only on removable
			// files.
			if (wrapper == null || e.Column.FieldName.Equals("Caption"))
				return;
			
			if (wrapper.Level == DataSourceWrapper.TreeLevel.File && wrapper.Type != SourceType.OnlineTransactionLog)
				return;

			e.Handled = true;
		}

		/// <summary>
		/// Update image for selected item
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void tlMain_GetStateImage(object sender, DevExpress.XtraTreeList.GetStateImageEventArgs e)
		{
			DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(e.Node) as DataSourceWrapper;
			if (wrapper == null)
				return;

			// Group nodes get no image.
			if (wrapper.Level == DataSourceWrapper.TreeLevel.Top)
				return;

			switch (wrapper.Type)
			{
				case SourceType.OnlineTransactionLog:
					e.NodeImageIndex = 2;
					break;
				case SourceType.DetachedTransactionLog:
				case SourceType.DetachedDataFile:
					e.NodeImageIndex = 3;
					break;
				case SourceType.DatabaseSnapshot:
					e.NodeImageIndex = 4;
					break;
				case SourceType.BackupFile:
					e.NodeImageIndex = 5;
					break;
				default:
					// Unknown and any unlisted type show the warning image.
					e.NodeImageIndex = 6;
					break;
			}
		}

		/// <summary>
		/// Update cell style
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void tlMain_NodeCellStyle(object sender, GetCustomNodeCellStyleEventArgs e)
		{
			DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(e.Node) as DataSourceWrapper;
			if (wrapper == null)
				return;

			if (wrapper.Level == DataSourceWrapper.TreeLevel.Top)
			{
				// Group rows are drawn in italics to set them apart from files and backup sets.
				e.Appearance.FontStyleDelta = System.Drawing.FontStyle.Italic;
			}
		}

		/// <summary>
		/// Don't allow editor to show
		/// </summary>
		/// <param name="sender">event sender</param>
		/// <param name="e">event arguments</param>
		private void tlMain_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DataSourceWrapper wrapper = tlMain.GetDataRecordByNode(tlMain.FocusedNode) as DataSourceWrapper;
			if (wrapper == null)
				return;

			// The remove editor opens only on file nodes that are not online logs, the same nodes
			// where the button is drawn.
			if (wrapper.Level == DataSourceWrapper.TreeLevel.File && wrapper.Type != SourceType.OnlineTransactionLog)
				return;

			e.Cancel = true;
		}

		#endregion

		#endregion

		/// <summary>
		/// Apply language
		/// </summary>
		private void ApplyUILanguage()
		{
			// Texts come from GuiStrings and replace the designer defaults.
			lblWarning.Text = GuiStrings.SelectedBackupWarning;
			btnAdd.Text = GuiStrings.AddFile;
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed</param>
		protected override void Dispose(bool disposing)
		{
			// Disposes the designer container, which owns the image collection.
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			SerializableAppearanceObject serializableAppearanceObject1 = new SerializableAppearanceObject();
			SerializableAppearanceObject serializableAppearanceObject2 = new SerializableAppearanceObject();
			SerializableAppearanceObject serializableAppearanceObject3 = new SerializableAppearanceObject();
			SerializableAppearanceObject serializableAppearanceObject4 = new SerializableAppearanceObject();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DatasourceSelection));
			this.tlMain = new TreeList();
			this.tlcCaption = new TreeListColumn();
			this.tlcRemove = new TreeListColumn();
			this.ribeRemove = new DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit();
			this.imageCollection = new ImageCollection(this.components);
			this.btnCancel = new SimpleButton();
			this.lblWarning = new LabelControl();
			this.pgProgress = new ProgressBarControl();
			this.tlpProgress = new TableLayoutPanel();
			this.tlpButtons = new TableLayoutPanel();
			this.btnAdd = new SimpleButton();
			((System.ComponentModel.ISupportInitialize)(this.tlMain)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.ribeRemove)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.imageCollection)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pgProgress.Properties)).BeginInit();
			this.tlpProgress.SuspendLayout();
			this.tlpButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// tlMain
			// 
			this.tlMain.ActiveFilterEnabled = false;
			this.tlMain.BestFitVisibleOnly = true;
			this.tlMain.Columns.AddRange(new TreeListColumn[] {
				this.tlcCaption,
				this.tlcRemove});
			this.tlMain.Cursor = Cursors.Default;
			this.tlMain.DataMember = "Children";
			this.tlMain.Dock = DockStyle.Fill;
			this.tlMain.Location = new System.Drawing.Point(0, 0);
			this.tlMain.Name = "tlMain";
			this.tlMain.OptionsBehavior.AllowExpandOnDblClick = false;
			this.tlMain.OptionsBehavior.AllowRecursiveNodeChecking = true;
			this.tlMain.OptionsBehavior.ShowToolTips = false;
			this.tlMain.OptionsClipboard.AllowCopy = DefaultBoolean.False;
			this.tlMain.OptionsCustomization.AllowBandMoving = false;
			this.tlMain.OptionsCustomization.AllowBandResizing = false;
			this.tlMain.OptionsCustomization.AllowColumnMoving = false;
			this.tlMain.OptionsCustomization.AllowColumnResizing = false;
			this.tlMain.OptionsCustomization.AllowQuickHideColumns = false;
			this.tlMain.OptionsCustomization.ShowBandsInCustomizationForm = false;
			this.tlMain.OptionsFilter.AllowFilterEditor = false;
			this.tlMain.OptionsMenu.EnableColumnMenu = false;
			this.tlMain.OptionsMenu.EnableFooterMenu = false;
			this.tlMain.OptionsMenu.ShowAutoFilterRowItem = false;
			this.tlMain.OptionsSelection.EnableAppearanceFocusedCell = false;
			this.tlMain.OptionsSelection.EnableAppearanceFocusedRow = false;
			this.tlMain.OptionsSelection.MultiSelect = true;
			this.tlMain.OptionsView.FocusRectStyle = DrawFocusRectStyle.None;
			this.tlMain.OptionsView.ShowCheckBoxes = true;
			this.tlMain.OptionsView.ShowHorzLines = false;
			this.tlMain.OptionsView.ShowIndicator = false;
			this.tlMain.OptionsView.ShowPreview = true;
			this.tlMain.OptionsView.ShowVertLines = false;
			this.tlMain.ParentFieldName = "";
			this.tlMain.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
				this.ribeRemove});
			this.tlMain.ShowButtonMode = ShowButtonModeEnum.ShowAlways;
			this.tlMain.Size = new System.Drawing.Size(617, 371);
			this.tlMain.StateImageList = this.imageCollection;
			this.tlMain.TabIndex = 0;
			this.tlMain.GetStateImage += new GetStateImageEventHandler(this.tlMain_GetStateImage);
			this.tlMain.NodeCellStyle += new GetCustomNodeCellStyleEventHandler(this.tlMain_NodeCellStyle);
			this.tlMain.AfterCheckNode += new NodeEventHandler(this.tlMain_AfterCheckNode);
			this.tlMain.CustomDrawNodeCell += new CustomDrawNodeCellEventHandler(this.tlMain_CustomDrawNodeCell);
			this.tlMain.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.tlMain_ShowingEditor);
			// 
			// tlcCaption
			// 
			this.tlcCaption.Caption = "Name";
			this.tlcCaption.FieldName = "Caption";
			this.tlcCaption.MinWidth = 52;
			this.tlcCaption.Name = "tlcCaption";
			this.tlcCaption.OptionsColumn.AllowEdit = false;
			this.tlcCaption.OptionsColumn.AllowSort = false;
			this.tlcCaption.Visible = true;
			this.tlcCaption.VisibleIndex = 0;
			this.tlcCaption.Width = 600;
			// 
			// tlcRemove
			// 
			this.tlcRemove.ColumnEdit = this.ribeRemove;
			this.tlcRemove.MinWidth = 24;
			this.tlcRemove.Name = "tlcRemove";
			this.tlcRemove.OptionsFilter.AllowFilter = false;
			this.tlcRemove.UnboundType = UnboundColumnType.Bound;
			this.tlcRemove.Visible = true;
			this.tlcRemove.VisibleIndex = 1;
			this.tlcRemove.Width = 24;
			// 
			// ribeRemove
			// 
			serializableAppearanceObject1.BackColor = System.Drawing.Color.Transparent;
			serializableAppearanceObject1.Options.UseBackColor = true;
			serializableAppearanceObject2.BackColor = System.Drawing.Color.Transparent;
			serializableAppearanceObject2.Options.UseBackColor = true;
			serializableAppearanceObject3.BackColor = System.Drawing.Color.Transparent;
			serializableAppearanceObject3.Options.UseBackColor = true;
			serializableAppearanceObject4.BackColor = System.Drawing.Color.Transparent;
			serializableAppearanceObject4.Options.UseBackColor = true;
			this.ribeRemove.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
				new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, true, true, false, ImageLocation.MiddleCenter, Resources.Delete_small, new KeyShortcut(Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, true)});
			this.ribeRemove.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.ribeRemove.Name = "ribeRemove";
			this.ribeRemove.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.HideTextEditor;
			this.ribeRemove.Click += new System.EventHandler(this.ribeRemove_Click);
			// 
			// imageCollection
			// 
			this.imageCollection.ImageStream = ((ImageCollectionStreamer)(resources.GetObject("imageCollection.ImageStream")));
			// 
			// btnCancel
			// 
			this.btnCancel.Dock = DockStyle.Fill;
			this.btnCancel.Image = Resources.Stop_small;
			this.btnCancel.Location = new System.Drawing.Point(539, 3);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblWarning
			// 
			this.lblWarning.Appearance.FontSizeDelta = 1;
			this.lblWarning.Appearance.Image = Resources.Warning_small;
			this.lblWarning.AutoSizeMode = LabelAutoSizeMode.Vertical;
			this.lblWarning.Dock = DockStyle.Bottom;
			this.lblWarning.ImageAlignToText = ImageAlignToText.LeftCenter;
			this.lblWarning.Location = new System.Drawing.Point(0, 371);
			this.lblWarning.Name = "lblWarning";
			this.lblWarning.Padding = new Padding(0, 0, 0, 5);
			this.lblWarning.Size = new System.Drawing.Size(617, 25);
			this.lblWarning.TabIndex = 4;
			this.lblWarning.Text = "Selected backup sets do not belong to the same database. This may result in incorrect recovery results";
			// 
			// pgProgress
			// 
			this.pgProgress.Dock = DockStyle.Fill;
			this.pgProgress.Location = new System.Drawing.Point(3, 3);
			this.pgProgress.Name = "pgProgress";
			this.pgProgress.Properties.PercentView = false;
			this.pgProgress.Properties.ShowTitle = true;
			this.pgProgress.Properties.Step = 1;
			this.pgProgress.Size = new System.Drawing.Size(530, 23);
			this.pgProgress.TabIndex = 5;
			this.pgProgress.CustomDisplayText += new DevExpress.XtraEditors.Controls.CustomDisplayTextEventHandler(this.pgProgress_CustomDisplayText);
			// 
			// tlpProgress
			// 
			this.tlpProgress.AutoSize = true;
			this.tlpProgress.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpProgress.ColumnCount = 2;
			this.tlpProgress.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			this.tlpProgress.ColumnStyles.Add(new ColumnStyle());
			this.tlpProgress.Controls.Add(this.btnCancel, 1, 0);
			this.tlpProgress.Controls.Add(this.pgProgress, 0, 0);
			this.tlpProgress.Dock = DockStyle.Bottom;
			this.tlpProgress.Location = new System.Drawing.Point(0, 424);
			this.tlpProgress.Name = "tlpProgress";
			this.tlpProgress.RowCount = 1;
			this.tlpProgress.RowStyles.Add(new RowStyle());
			this.tlpProgress.Size = new System.Drawing.Size(617, 29);
			this.tlpProgress.TabIndex = 6;
			// 
			// tlpButtons
			// 
			this.tlpButtons.AutoSize = true;
			this.tlpButtons.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			this.tlpButtons.ColumnCount = 3;
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
			this.tlpButtons.ColumnStyles.Add(new ColumnStyle());
			this.tlpButtons.Controls.Add(this.btnAdd, 1, 0);
			this.tlpButtons.Dock = DockStyle.Bottom;
			this.tlpButtons.Location = new System.Drawing.Point(0, 396);
			this.tlpButtons.Name = "tlpButtons";
			this.tlpButtons.RowCount = 1;
			this.tlpButtons.RowStyles.Add(new RowStyle());
			this.tlpButtons.Size = new System.Drawing.Size(617, 28);
			this.tlpButtons.TabIndex = 7;
			// 
			// btnAdd
			// 
			this.btnAdd.AutoSize = true;
			this.btnAdd.Dock = DockStyle.Fill;
			this.btnAdd.Image = Resources.Database_Add_small;
			this.btnAdd.Location = new System.Drawing.Point(3, 3);
			this.btnAdd.Name = "btnAdd";
			this.btnAdd.Size = new System.Drawing.Size(62, 22);
			this.btnAdd.TabIndex = 2;
			this.btnAdd.Text = "Add file";
			this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
			// 
			// DatasourceSelection
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tlMain);
			this.Controls.Add(this.lblWarning);
			this.Controls.Add(this.tlpButtons);
			this.Controls.Add(this.tlpProgress);
			this.Name = "DatasourceSelection";
			this.Size = new System.Drawing.Size(617, 453);
			((System.ComponentModel.ISupportInitialize)(this.tlMain)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.ribeRemove)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.imageCollection)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pgProgress.Properties)).EndInit();
			this.tlpProgress.ResumeLayout(false);
			this.tlpButtons.ResumeLayout(false);
			this.tlpButtons.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
