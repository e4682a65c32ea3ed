/*
 * Base for label types; each fills its printer command queue when ConstructLabel runs.
 */
using System.Collections.Concurrent;
using LanroTor.Core.Commands;

namespace LanroTor.Core.Labels
{
	public abstract class AbstractLabel
	{
		public ConcurrentQueue<AbstractCommand> CommandQueue { get; set; }
		public abstract void ConstructLabel();
	}
}
