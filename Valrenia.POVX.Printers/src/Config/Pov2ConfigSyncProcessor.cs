/*
 * Drives background config sync with one printer, started by callers and by every connection state
 * change. RunConfigSyncTask asks the state provider whether an upload of pending config or a
 * download is needed, requests or releases the connection through its token, and starts
 * SyncConfigAsync only when connected and able to send. The task uploads the pending config if
 * there is one, otherwise downloads the printer's values with defaults for invalid ones, then
 * reports the result to the provider. A continuation clears the recorded task and checks again, so
 * passes repeat until nothing is required and the connection is then released.
 */
using Valrenia.POVX.Logs;
using Valrenia.POVX.Printers.Connection;
using System.Threading.Tasks;

namespace Valrenia.POVX.Printers.Config
{
	public class Pov2ConfigSyncProcessor
	{
		/// <summary>
		/// One token per processor ties each release to the matching connection request.
		/// </summary>
		private readonly IConnectionToken connectionToken;
		private readonly object _taskLock = new object();
		private readonly string address;
		private readonly IConnectionManager connectionManager;
		private readonly IPov2AsyncConfigApi asyncConfigApi;
		private readonly IConfigSyncStateProvider syncStateProvider;
		/// <summary>
		/// Guarded by _taskLock; set when a task starts and cleared by that task's continuation.
		/// </summary>
		private Task syncTask;

		public Pov2ConfigSyncProcessor(string address, IConnectionManager connManager, IPov2AsyncConfigApi asyncConfigApi, IConfigSyncStateProvider provider)
		{
			connectionToken = new GuidConnectionToken(this);
			this.address = address;
			this.connectionManager = connManager;
			this.asyncConfigApi = asyncConfigApi;
			this.syncStateProvider = provider;
			this.connectionManager.ChangedConnectionState += OnConnectionStateChanged;
		}

		/// <summary>
		/// When a connection that was requested comes up, this is what starts the deferred sync.
		/// </summary>
		private void OnConnectionStateChanged(object sender, ChangedConnectionStateEventArgs args)
		{
			PLog.VTM("");
			RunConfigSyncTask();
		}

		private bool IsSyncRequired()
		{
			return syncStateProvider.IsDownsyncRequired || syncStateProvider.PendingConfig != null;
		}

		public void RunConfigSyncTask()
		{
			PLog.VTM("");
			lock (_taskLock)
			{
				// A recorded task that is not canceled blocks a new start even after it has
				// finished, until its continuation clears the field.
				if (syncTask != null && !syncTask.IsCanceled)
				{
					PLog.VTM("SyncTask already running: " + syncTask.Status);
					return;
				}

				if (!IsSyncRequired())
				{
					PLog.VTM("ConfigSync is not required, releasing connection");
					connectionManager.ReleaseConnection(connectionToken);
					return;
				}

				PLog.VTM("ConfigSync is required, requesting connection");
				// The connection is requested before its state is checked; if it is not ready yet
				// this returns and the next state change calls back in.
				connectionManager.RequestConnection(connectionToken);
				if (!connectionManager.IsConnected || !connectionManager.CanSendData)
				{
					PLog.VTM("Will restart after connection...");
					return;
				}

				PLog.VTM("Connection available, processing...");
				if (syncTask != null && !syncTask.IsCanceled)
				{
					PLog.VTM("SyncTask already running: " + syncTask.Status);
					return;
				}

				var task = Task.Run(async delegate
				{
					try
					{
						PLog.VT("SyncTask started");
						await SyncConfigAsync();
					}
					catch (System.Exception ex)
					{
						PLog.VT($"SyncTask failed: {ex}");
						// Rethrown so the task ends faulted; the continuation runs either way and
						// logs the exception.
						throw ex;
					}
					finally
					{
						PLog.VT("SyncTask finished");
					}
				});
				// No continuation options are given, so this runs after success, fault or cancel
				// alike.
				task.ContinueWith(delegate
				{
					PLog.VT($"SyncTask continuation");
					PLog.VT($"ST.Status={task?.Status} ?={task != null}");
					PLog.VT($"ST.Exception={task?.Exception}");
					OnSyncTaskFinished(task);
				});
				PLog.VTM("Assigning syncTask = task");
				syncTask = task;
			}
		}

		/// <summary>
		/// The field is cleared under the lock first, or the rerun below would still see the
		/// finished task and return at once.
		/// </summary>
		private void OnSyncTaskFinished(Task task)
		{
			PLog.VTM("Assigning syncTask=null");
			lock (_taskLock)
			{
				syncTask = null;
			}

			// A newer pending config set during an upload, or a new download request, makes this
			// true again and starts another pass.
			if (IsSyncRequired())
			{
				PLog.VTM("Config Sync is still required, restarting sync task");
				RunConfigSyncTask();
				return;
			}

			PLog.VTM("Config Sync is completed, releasing connection");
			connectionManager.ReleaseConnection(connectionToken);
		}

		private async Task SyncConfigAsync()
		{
			// A lost connection returns without reporting, so sync stays required and the
			// continuation's rerun waits for the connection again.
			if (!connectionManager.IsConnected || !connectionManager.CanSendData)
			{
				PLog.VTM("Connection was lost, will retry after reconnect");
				return;
			}
			try
			{
				// Read once per pass; a pending config set during the upload is not sent now, and
				// the provider gets the uploaded config so it can compare the two.
				var pendingConfig = syncStateProvider.PendingConfig;
				await Task.Delay(500);
				bool isApplied;
				Pov2Config printerConfig;
				if (pendingConfig != null) // Need to apply pending changes
				{
					PLog.VTM("Performing config upsync...");
					await asyncConfigApi.SetAutoPowerOffTimeAsync(pendingConfig.AutoOffTime);
					await asyncConfigApi.SetFeedFixedPaperLengthAsync(pendingConfig.FeedLength);
					// An unparsable language name skips only the language write; the pass still
					// reports the pending config as applied.
					if (System.Enum.TryParse(pendingConfig.Language, out LanguageEnum language))
					{
						await asyncConfigApi.SetLanguageAsync(language);
					}
					else
					{
						PLog.VTM($"Unable to parse language as enum: [{pendingConfig.Language}]");
					}
					PLog.VTM("Config upsync completed");
					printerConfig = pendingConfig;
					isApplied = true;
				}
				else if (syncStateProvider.IsDownsyncRequired) // Config need to be synced
				{
					PLog.VTM("Performing calibration fix...");
					await Valrenia.POVX.Printers.Config.Calibration.PerformCalibrationFixAsync(address, asyncConfigApi);
					PLog.VTM("Performing config downsync...");
					var cfgAutoOffTime = await asyncConfigApi.GetAutoPowerOffTimeAsync();
					var cfgFeedLength = await asyncConfigApi.GetFixedFeedPaperLengthAsync();
					var cfgLanguage = await asyncConfigApi.GetLanguageAsync();
					PLog.VTM("Config downsync completed");

					// Device values that fail a restriction become defaults, and the language enum
					// is passed by its name.
					printerConfig = Pov2Config.FromValuesOrDefault(cfgAutoOffTime, cfgFeedLength, cfgLanguage.ToString());
					isApplied = false;
				}
				else
				{
					PLog.VTM("Config sync is not required");
					return;
				}

				// Any exception from the device calls jumps past this, so the state is not updated
				// and the continuation sees sync still required.
				syncStateProvider.OnSyncCompleted(isApplied, printerConfig);
			}
			catch (System.Exception e)
			{
				PLog.VTM($"ConfigSync failed: {e}");
			}
		}

		/// <summary>
		/// OnSyncCompleted gets isApplied true with the uploaded config, or false with the config
		/// built from downloaded values.
		/// </summary>
		public interface IConfigSyncStateProvider
		{
			Pov2Config PendingConfig { get; }
			bool IsDownsyncRequired { get; }
			void OnSyncCompleted(bool isApplied, Pov2Config config);
		}
	}

}
