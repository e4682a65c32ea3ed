/*
 * Builds a blank margin of all-zero bytes that can become printer commands through an equal-sized
 * SingleLabel or be appended to another label's data. Appending grows the target's Height by the
 * margin height but does not rebuild the target's commands.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanroTor.Core.Commands;

namespace LanroTor.Core.Labels
{
	public class MarginLabel : AbstractLabel, IMergeable
	{
		readonly int _width;
		readonly int _height;
		byte[] _data;


		public MarginLabel(int width, int height)
		{
			this._width = width;
			this._height = height;
			ConstructLabel();
		}

		public override void ConstructLabel()
		{
			// Width 384 and height 16 give 16 * 384 / 8 = 768 zero bytes.
			int iHeight = this._height * this._width / 8;
			var tempData = new byte[iHeight];
			this._data = tempData;
			var label = new SingleLabel(0, 0, this._width, this._height, tempData);
            CommandQueue = label.CommandQueue;
		}


		public void MergeLabelTo(SingleLabel label)
		{
			if (label != null)
			{
				label.Height += this._height;

				var temp = new byte[this._data.Length + label.Data.Length];
				label.Data.CopyTo(temp, 0);
				this._data.CopyTo(temp, label.Data.Length);
				label.Data = temp;
			}
		}
	}
}
