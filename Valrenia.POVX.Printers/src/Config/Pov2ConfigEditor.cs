/*
 * Keeps a working copy of the config that callers edit through three value objects, each guarding
 * reads and writes with a lock handed in by the owner. A setter checks its restriction, replaces
 * the whole immutable config with one field changed, and raises ConfigChanged only when the value
 * really changed. IsModified compares the working value with the sync manager's LastKnownConfig,
 * and HasChanges ORs the three results. ApplyChanges passes the working copy to the sync manager,
 * ResetChanges reloads it from there or from defaults, and a ConfigSynced event from the manager
 * is forwarded as ConfigChanged.
 */
using System;
using Valrenia.POVX.Logs;

namespace Valrenia.POVX.Printers.Config
{
	public class Pov2ConfigEditor : IPov2ConfigEditor
	{
		private readonly IPov2ConfigSyncManager syncManager;
		/// <summary>
		/// Shared with the code that created the editor, so edits here and that code's config
		/// updates exclude each other.
		/// </summary>
		private readonly object _configLock;
		private Pov2Config config;

		public Pov2ConfigEditor(IPov2ConfigSyncManager syncManager, object configLock, Pov2Config config)
		{
			this.syncManager = syncManager;
			this._configLock = configLock;
			this.config = config;

			// Forwarding manager syncs lets listeners re-read values after the remote state
			// changes.
			syncManager.ConfigSynced += OnConfigSynced;
			PowerOffTime = new PowerOffTimeImpl(this);
			FeedLength = new FeedLengthImpl(this);
			Language = new LanguageImpl(this);
		}

		public event EventHandler ConfigChanged;

		private void OnConfigSynced(object sender, EventArgs e)
		{
			ConfigChanged?.Invoke(this, null);
		}

		private void OnValueChanged() 
		{
			PLog.VTM("");
			ConfigChanged?.Invoke(this, null);
		}

		private Pov2Config GetLastKnownConfig()
		{
			return syncManager.LastKnownConfig;
		}

		/// <summary>
		/// The working copy is read and handed over under the lock, so a concurrent setter cannot
		/// swap it mid-call; the event is raised after the lock is released.
		/// </summary>
		public void ApplyChanges()
		{
			lock (_configLock)
			{
				syncManager.ApplyConfig(config);
			}
			ConfigChanged?.Invoke(this, null);
		}

		public void ResetChanges()
		{
			lock (_configLock)
			{
				// Falling back to defaults keeps config non-null even before anything has been
				// synced.
				config = syncManager.LastKnownConfig ?? Pov2Config.BuildDefault();
			}
			ConfigChanged?.Invoke(this, null);
		}

		public IConfigurableValue<int, MinMaxIntRestriction> PowerOffTime { get; }
		public IConfigurableValue<int, MinMaxIntRestriction> FeedLength { get; }
		public IConfigurableValue<string, IOptionsRestriction<string>> Language { get; }

		public bool HasChanges
		{
			get
			{
				lock (_configLock)
				{
					// Each IsModified takes the same lock again, which works because Monitor locks
					// are reentrant on one thread.
					return PowerOffTime.IsModified || FeedLength.IsModified || Language.IsModified;
				}
			}
		}

		private class PowerOffTimeImpl : IConfigurableValue<int, MinMaxIntRestriction>
		{
			private readonly Pov2ConfigEditor editor;
			public PowerOffTimeImpl(Pov2ConfigEditor editor)
			{
				this.editor = editor;
			}

			public MinMaxIntRestriction Restriction { get; } = Pov2Config.AutoOffRestriction;
			public IConfigurablePresentation Presentation { get; } = new ConfigurableValuePresentation("Auto off time", "sec");

			public int Value
			{
				get
				{
					lock (editor._configLock)
					{
						return editor.config.AutoOffTime;
					}
				}

				set
				{
					// The restriction check comes before the lock, so the config is only replaced
					// once the check has returned.
					Restriction.ThrowIfViolates(value);
					lock (editor._configLock)
					{
						var current = editor.config;
						// Setting the value it already has returns early, so no ConfigChanged is
						// raised.
						if (current.AutoOffTime == value) return;

						editor.config = new Pov2Config(value, current.FeedLength, current.Language);
					}
					// Raised after the lock is released, as in ApplyChanges.
					editor.OnValueChanged();
				}
			}

			public bool IsModified
			{
				get
				{
					lock (editor._configLock)
					{
						var config = editor.GetLastKnownConfig();
						// With no known config every field counts as modified; otherwise, for
						// example, known 120 against working 600 gives true and 600 against 600
						// gives false.
						return config == null || config.AutoOffTime != Value;
					}
				}
			}
		}

		private class FeedLengthImpl : IConfigurableValue<int, MinMaxIntRestriction>
		{
			private readonly Pov2ConfigEditor editor;
			public FeedLengthImpl(Pov2ConfigEditor editor)
			{
				this.editor = editor;
			}

			public MinMaxIntRestriction Restriction { get; } = Pov2Config.FeedLengthRestriction;
			public IConfigurablePresentation Presentation { get; } = new ConfigurableValuePresentation("Feed length", "px (1/8mm)");

			public int Value
			{
				get
				{
					lock (editor._configLock)
					{
						return editor.config.FeedLength;
					}
				}

				set
				{
					Restriction.ThrowIfViolates(value);
					lock (editor._configLock)
					{
						var current = editor.config;
						if (current.FeedLength == value) return;

						editor.config = new Pov2Config(current.AutoOffTime, value, current.Language);
					}
					editor.OnValueChanged();
				}
			}

			public bool IsModified
			{
				get
				{
					lock (editor._configLock)
					{
						var config = editor.GetLastKnownConfig();
						// Same rule as the auto-off time: true with no known config, otherwise
						// true when the feed lengths differ.
						return config == null || config.FeedLength != Value;
					}
				}
			}
		}

		private class LanguageImpl : IConfigurableValue<string, IOptionsRestriction<string>>
		{
			private readonly Pov2ConfigEditor editor;
			public LanguageImpl(Pov2ConfigEditor editor)
			{
				this.editor = editor;
			}

			public IOptionsRestriction<string> Restriction { get; } = Pov2Config.LanguageRestriction;
			public IConfigurablePresentation Presentation { get; } = new ConfigurableValuePresentation("Language", "");

			public string Value
			{
				get
				{
					lock (editor._configLock)
					{
						return editor.config.Language;
					}
				}

				set
				{
					Restriction.ThrowIfViolates(value);
					lock (editor._configLock)
					{
						var current = editor.config;
						if (current.Language == value) return;

						editor.config = new Pov2Config(current.AutoOffTime, current.FeedLength, value);
					}
					editor.OnValueChanged();
				}
			}

			public bool IsModified
			{
				get
				{
					lock (editor._configLock)
					{
						var config = editor.GetLastKnownConfig();
						// Language names are compared with the ordinal, case-sensitive string
						// operator, so a name differing only in case counts as modified.
						return config == null || config.Language != Value;
					}
				}
			}
		}

	}

}
