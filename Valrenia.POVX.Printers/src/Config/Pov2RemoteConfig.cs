/*
 * Joins the editor, the sync processor and the printer's last known state. Editor applies go
 * through the private sync manager into PendingConfigChanges for the processor to upload, while
 * RequestUpdate calls are counted and served as downloads through SyncStateProvider. A finished
 * download creates the editor on first use, records the printer config and sync time, and clears
 * the request count; a finished upload clears the pending config only if it still equals the
 * uploaded one. _syncLock guards the request count, sync time and pending config, while
 * _configLock guards the printer config and editor and is also the editor's lock.
 */
using System;
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Connection;
using Valrenia.POVX.Printers.Status;

namespace Valrenia.POVX.Printers.Config
{
	public class Pov2RemoteConfig : IPov2RemoteConfig
	{
		private readonly Pov2ConfigSyncManager editorSyncManager;
		private readonly SyncStateProvider syncStateProvider;
		private readonly Pov2ConfigSyncProcessor configSyncProcessor;
		private readonly object _configLock = new object();
		private readonly object _syncLock = new object();
		/// <summary>
		/// Zero until the first download completes, which is how HasUpdatedConfig tells whether one
		/// has happened.
		/// </summary>
		private long lastSyncTime;
		/// <summary>
		/// RequestUpdate calls not yet matched by CancelUpdate; any positive count means a download
		/// is needed.
		/// </summary>
		private int syncRequestCount = 0;

		private Pov2Config LastKnownPrinterConfig { get; set; }

		public Pov2RemoteConfig(string address, IConnectionManager connectionManager, IPov2AsyncConfigApi asyncConfigApi)
		{
			editorSyncManager = new Pov2ConfigSyncManager(this);
			syncStateProvider = new SyncStateProvider(this);
			configSyncProcessor = new Pov2ConfigSyncProcessor(address, connectionManager, asyncConfigApi, syncStateProvider);
		}

		public bool UpdateRequested
		{
			get
			{
				lock (_syncLock)
				{
					return syncRequestCount > 0;
				}
			}
		}

		public long LastSyncTime
		{
			get
			{
				lock (_syncLock)
				{
					return lastSyncTime;
				}
			}
			private set
			{
				lock (_syncLock)
				{
					lastSyncTime = value;
				}
			}
		}

		public bool HasUpdatedConfig
		{
			get
			{
				lock (_syncLock)
				{
					return lastSyncTime > 0;
				}
			}
		}

		public object LastSyncError => null;

		private Pov2Config PendingConfigChanges { get; set; }

		public bool HasPendingChanges
		{
			get
			{
				lock (_syncLock)
				{
					return PendingConfigChanges != null;
				}
			}
		}

		/// <summary>
		/// Null until the first download or ResetToDefaults.
		/// </summary>
		public IPov2ConfigEditor Editor { get; private set; }

		public event EventHandler SyncStateChanged;

		public void CancelPendingChanges()
		{
			PLog.VTM("");
			lock (_syncLock)
			{
				PendingConfigChanges = null;
			}

			// Rechecks so the processor can release the connection when nothing else needs
			// syncing.
			configSyncProcessor.RunConfigSyncTask();
			SyncStateChanged?.Invoke(this, null);
		}

		public void RequestUpdate()
		{
			PLog.VTM("");
			lock (_syncLock)
			{
				syncRequestCount++;
			}

			configSyncProcessor.RunConfigSyncTask();
		}

		public void CancelUpdate()
		{
			PLog.VTM("");
			var shouldSync = false;
			lock (_syncLock)
			{
				if (syncRequestCount > 0)
					syncRequestCount--;
				// Only dropping to zero triggers a check, which releases the connection unless an
				// upload is still pending.
				shouldSync = syncRequestCount == 0;
			}

			if (shouldSync)
				configSyncProcessor.RunConfigSyncTask();
		}

		private void OnDownSyncCompleted(Pov2Config config)
		{
			PLog.VTM("");
			bool hasChanges = false;
			lock (_configLock)
			{
				if (Editor == null)
				{
					// The first download seeds the editor with the printer's config.
					Editor = new Pov2ConfigEditor(editorSyncManager, _configLock, config);
				}
				else
				{
					// Read before LastKnownPrinterConfig is replaced, so it reflects edits
					// measured against the earlier known state.
					hasChanges = Editor.HasChanges;
				}

				LastKnownPrinterConfig = config;
			}

			lock (_syncLock)
			{
				lastSyncTime = new TimestampGenerator().GetUtcTimestampMs();
				// One download settles all outstanding requests, so three RequestUpdate calls are
				// cleared together.
				syncRequestCount = 0;
			}

			if (hasChanges)
				editorSyncManager.OnConfigSynced(hasChanges);
			SyncStateChanged?.Invoke(this, null);
		}

		public void ResetToDefaults()
		{
			PLog.VTM("");
			lock (_configLock)
			{

				// Both branches build a new editor at defaults, so any earlier editor no longer
				// backs the Editor property.
				if (Editor == null)
				{
					Editor = new Pov2ConfigEditor(editorSyncManager, _configLock, Pov2Config.BuildDefault());
				}
				else
				{
					Editor = new Pov2ConfigEditor(editorSyncManager, _configLock, Pov2Config.BuildDefault());
				}
			}
		}

		private void ApplyChanges(Pov2Config config)
		{
			PLog.VTM("");
			lock (_syncLock)
			{
				// A later call overwrites any earlier pending config that has not been uploaded
				// yet.
				PendingConfigChanges = config;
			}

			configSyncProcessor.RunConfigSyncTask();
		}

		private void OnChangesApplied(Pov2Config appliedConfig)
		{
			PLog.VTM("");
			bool changesApplied = false;
			lock (_syncLock)
			{
				// Check if pending config is differ from current
				// (Another ApplyConfig() call may set another pending config during async update!)
				if (appliedConfig.Equals(PendingConfigChanges))
				{
					PendingConfigChanges = null;
					changesApplied = true;
				}
			}

			lock (_configLock)
			{
				// Save last known printer state.
				LastKnownPrinterConfig = appliedConfig;
			}

			if (!changesApplied) // Re-run config sync to apply latest pending changes (if exist)
			{
				PLog.VTM("Most recent changes were not applied, re-running config sync.");
				configSyncProcessor.RunConfigSyncTask();
			}
			SyncStateChanged?.Invoke(this, null);
		}

		/// <summary>
		/// Pending changes win, so the editor treats just-applied edits as unmodified before the
		/// upload ends; the result is null if nothing has been downloaded or applied.
		/// </summary>
		private Pov2Config GetEffectiveConfig()
		{
			lock (_syncLock)
			{
				if (PendingConfigChanges != null)
				{
					return PendingConfigChanges;
				}
			}

			lock (_configLock)
			{
				return LastKnownPrinterConfig;
			}
		}

		private class Pov2ConfigSyncManager : IPov2ConfigSyncManager
		{
			private readonly Pov2RemoteConfig remoteConfig;
			public Pov2ConfigSyncManager(Pov2RemoteConfig remoteConfig)
			{
				this.remoteConfig = remoteConfig;
			}

			public Pov2Config LastKnownConfig => remoteConfig.GetEffectiveConfig();
			public event EventHandler ConfigSynced;
			public void ApplyConfig(Pov2Config config) => remoteConfig.ApplyChanges(config);

			/// <summary>
			/// The event's sender is the remote config, not this manager.
			/// </summary>
			public void OnConfigSynced(bool hasChanges)
			{
				ConfigSynced?.Invoke(remoteConfig, null);
			}

		}

		private class SyncStateProvider : Pov2ConfigSyncProcessor.IConfigSyncStateProvider
		{
			private readonly Pov2RemoteConfig remoteConfig;
			public SyncStateProvider(Pov2RemoteConfig remoteConfig)
			{
				this.remoteConfig = remoteConfig;
			}
			public Pov2Config PendingConfig
			{
				get
				{
					lock (remoteConfig._syncLock)
					{
						return remoteConfig.PendingConfigChanges;
					}
				}
			}

			/// <summary>
			/// A download is needed while any RequestUpdate call remains unmatched.
			/// </summary>
			public bool IsDownsyncRequired => remoteConfig.UpdateRequested;

			public void OnSyncCompleted(bool isApplied, Pov2Config config)
			{
				PLog.VTM($"isApplied={isApplied}");
				if (isApplied)
				{
					remoteConfig.OnChangesApplied(config);
				}
				else
				{
					remoteConfig.OnDownSyncCompleted(config);
				}
			}
		}
	}

}
