/*
 * Joins single labels into one command queue and puts the separator line's commands between
 * neighbouring labels. The queue is built once, in the constructor, from the commands each label
 * holds at that moment.
 */
using Valrenia.POVX.Printers.Print;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanroTor.Core.Commands;

namespace LanroTor.Core.Labels
{
	public class MultiLabel : AbstractLabel
	{
		List<SingleLabel> _singleLabels;
		LineLabel _lineLabel;
		public MultiLabel(List<SingleLabel> singleLabelList, LineLabel splitLine)
		{
			this._singleLabels = singleLabelList;
			this._lineLabel = splitLine;
			ConstructLabel();
		}
		public override void ConstructLabel()
		{
            CommandQueue = new ConcurrentQueue<AbstractCommand>();

            // With labels A, B and C the order is A, line, B, line, C; no separator follows the
            // last label.
            if (this._singleLabels.Count > 1)
            {
                for (int i = 0; i < this._singleLabels.Count; i++)
                {
                    foreach (var item in this._singleLabels[i].CommandQueue)
                    {
                        CommandQueue.Enqueue(item);
                    }
                    if (i != this._singleLabels.Count - 1)
                    {
                        foreach (var item in this._lineLabel.CommandQueue)
                        {
                            CommandQueue.Enqueue(item);
                        }
                    }
                }
            }
            else
            {
                // A single label is copied as it is, and an empty list gives an empty queue.
                foreach (var singleLabel in _singleLabels)
                {
                    foreach (var item in singleLabel.CommandQueue)
                    {
                        CommandQueue.Enqueue(item);
                    }
                }
            }
		}
	}
}
