/*
 * Lets an editor read the last known config, apply a new one and be told of syncs.
 */
using System;

namespace Valrenia.POVX.Printers.Config
{
	public interface IPov2ConfigSyncManager
	{
		Pov2Config LastKnownConfig { get; }
		event EventHandler ConfigSynced;
		void ApplyConfig(Pov2Config config);
	}
}
