using Valrenia.POVX.Printers.Print;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanroTor.Core.Commands;

namespace LanroTor.Core.Labels
{
	/// <summary>
	/// Builds a separator strip. For BarCode, CutLine and Slash this is a single XT command; otherwise it is bitmap
	/// data that can also be merged onto a label.
	/// </summary>
	public class LineLabel : AbstractLabel, IMergeable
	{
		SplitLineEnum _lineEnum;
		public SplitLineEnum LineType
		{
			get
			{
				return this._lineEnum;
			}
		}
		int _lineWidth;
		int _lineHeigth;

		private byte[] _data;
		public LineLabel(SplitLineEnum splitLineEnum, int lineHeigth)
		{
			this._lineEnum = splitLineEnum;
			this._lineHeigth = lineHeigth;
			// Defaults to a strip one column long.
			this._lineWidth = 1;
			ConstructLabel();
		}

		public LineLabel(SplitLineEnum splitLineEnum, int lineWidth, int lineHeigth)
		{
			this._lineEnum = splitLineEnum;
			this._lineHeigth = lineHeigth;
			this._lineWidth = lineWidth;
			ConstructLabel();
		}

		public override void ConstructLabel()
		{
			// For BarCode, CutLine and Slash, _data is never set, so MergeLabelTo would throw on these types.
			if (_lineEnum == SplitLineEnum.BarCode || _lineEnum == SplitLineEnum.CutLine || _lineEnum == SplitLineEnum.Slash)
			{
				CommandQueue = new ConcurrentQueue<AbstractCommand>();
                CommandQueue.Enqueue(new GeneralCommand("XT"));
			}
			else
			{
				// _lineHeigth/8 bytes per column times _lineWidth columns; a height that is not a
				// multiple of 8 drops its remaining rows.
				int lineBytes = _lineWidth * (_lineHeigth / 8);
				byte[] lineBytesArray = new byte[lineBytes];
				for (int i = 0; i < lineBytes; i++)
				{
					switch (this._lineEnum)
					{
						case SplitLineEnum.DotLine:
							// 17 is 00010001, which sets every fourth bit down the column. NoLine
							// clears every bit and SolideLine fills them all.
							lineBytesArray[i] = 17;
							break;
						case SplitLineEnum.NoLine:
							lineBytesArray[i] = 0;
							break;
						case SplitLineEnum.SolideLine:
							lineBytesArray[i] = 255;
							break;
						default:
							lineBytesArray[i] = 0;
							break;
					}
				}
				this._data = lineBytesArray;
				SingleLabel singleLabelLine = new SingleLabel(0, 0, _lineHeigth, this._lineWidth, lineBytesArray);
                CommandQueue = new ConcurrentQueue<AbstractCommand>();
                // The queue is taken from the SingleLabel, which replaces the empty queue created
                // on the line above.
                CommandQueue = singleLabelLine.CommandQueue;
			}
		}
		public void MergeLabelTo(SingleLabel label)
		{
			if (label != null)
			{
				// Height counts columns, so the strip adds _lineWidth to it.
				label.Height += this._lineWidth;
				var temp = new byte[this._data.Length + label.Data.Length];
				label.Data.CopyTo(temp, 0);
				this._data.CopyTo(temp, label.Data.Length);
				label.Data = temp;
			}
		}
	}
}
