/*
 * Holds one monochrome label as Height rows of packed pixels, with Width / 8 bytes per row. It
 * turns Data into a queue of SG commands, each carrying at most 1920 bytes. Merging and
 * minimum-length padding change Data and Height in place, but only padding rebuilds the queue
 * itself. Splitting copies rows into two new labels.
 */
using Valrenia.POVX.Logs;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using LanroTor.Core.Commands;
using LanroTor.Core.Utils;

namespace LanroTor.Core.Labels
{
    public class SingleLabel : AbstractLabel, IMergeable
	{
		public int Xoffset { get; }
		public int Yoffset { get; }
		public int Width { get; }
		public int Height { get; set; }
		public byte[] Data { get; set; }

		public SingleLabel(int xOffset, int yOffset, int width, int height, byte[] data, bool skipConstructLabel = false)
		{
			PLog.VTM($"Created SingleLabel: {width}x{height}: [{data.Length}]");
			this.Xoffset = xOffset;
			this.Yoffset = yOffset;
			this.Width = width;
			this.Height = height;
			this.Data = data;
            // With skipConstructLabel true, CommandQueue stays null until ConstructLabel is
            // called.
            if (!skipConstructLabel)
            {
                this.ConstructLabel();
            }
        }

        #region private method
        /// <summary>
        /// 按一定规则切割SingleLabel类中数据，分割成若干SG指命列表
        /// </summary>
        /// <returns>切割后的SG指令列表</returns>
        private ParameterizedCommand[] SplitToSGCommands()
		{
			// An empty label yields no chunks, which ConstructLabel turns into an empty queue.
			if (this.Height == 0) return null;
			// Rows per chunk: with Width 384 each row is 48 bytes, so 1920 / 48 gives 40 rows; a
			// Width below 8 makes the divisor zero.
			int sgMaxRowsNumber = 1920 / (this.Width / 8);   //BM-JW302指命限制大小
			int[] hArray = GetHArray(sgMaxRowsNumber);
			int length = 0;
			ParameterizedCommand[] sgArray = new ParameterizedCommand[hArray.Length];
			for (int i = 0; i < hArray.Length; i++)
			{
				// Each chunk takes the next hArray[i] rows from the running offset, so the chunks
				// cover Data in order without gaps.
				int bufferLength = hArray[i] * (this.Width / 8);
				byte[] sgBuffer = DataTransferHelper.SubArray(this.Data, length, length + bufferLength);
				sgArray[i] = ParameterizedCommandBuilder.SGCommandBuilder(Xoffset, Yoffset, Width, hArray[i], sgBuffer);
				length = length + bufferLength;
			}
			return sgArray;
		}

		/// <summary>
		/// Ceiling division: Height 100 with 40 rows per chunk gives 3 chunks.
		/// </summary>
		private int GetSGNumber(int sgColumn)
		{
			if (this.Height % sgColumn == 0)
			{
				return this.Height / sgColumn;
			}
			else
				return this.Height / sgColumn + 1;
		}

		/// <summary>
		/// Every chunk but the last is full and the last takes the rest, so Height 100 gives 40,
		/// 40, 20.
		/// </summary>
		private int[] GetHArray(int sgColumn)
		{
			int counter = GetSGNumber(sgColumn);
			int[] hArray = new int[counter];
			for (int i = 0; i < counter; i++)
			{
				if (i != counter - 1)
				{
					hArray[i] = sgColumn;
				}
				else
				{
					hArray[i] = this.Height - (counter - 1) * sgColumn;
				}
			}
			return hArray;
		}
		#endregion
		public override void ConstructLabel()
		{
			var sgCommandList = new ConcurrentQueue<AbstractCommand>();
			var sgCommands = SplitToSGCommands();
			if (sgCommands != null)
			{
				foreach (var sgCmd in sgCommands)
				{
					sgCommandList.Enqueue(sgCmd);
				}
			}
			CommandQueue = sgCommandList;
		}

		/// <summary>
		/// Appends this label's bytes after the target's and adds this Height to the target's.
		/// Widths are not compared, and the target's CommandQueue keeps its old commands until its
		/// ConstructLabel runs again.
		/// </summary>
		public void MergeLabelTo(SingleLabel label)
		{
			if (label != null)
			{
				label.Height += this.Height;
				var temp = new byte[this.Data.Length + label.Data.Length];
				label.Data.CopyTo(temp, 0);
				this.Data.CopyTo(temp, label.Data.Length);
				label.Data = temp;
			}
		}

		public void GuaranteeMinimumLength()
		{
			// Pads a short label to at least 56 rows with blank rows at both ends, rounding an odd
			// shortfall up: Height 45 is 11 short, gets 6 rows on each side and ends at 57.
			if (this.Height < 56)
			{
				Console.WriteLine("The label length with margin is less than min length:" + 7.ToString() + "mm");
				int complementLength = 56 - this.Height;
				int complementOneSide;
				if (complementLength % 2 == 0)
				{
					complementOneSide = complementLength / 2;
				}
				else
				{
					complementOneSide = (complementLength + 1) / 2;
				}
				int tmpLength = complementOneSide * this.Width / 8;
				var temp = new byte[tmpLength];
				var tempData = new byte[this.Data.Length + tmpLength * 2];
				temp.CopyTo(tempData, 0);
				this.Data.CopyTo(tempData, tmpLength);
				temp.CopyTo(tempData, this.Data.Length + tmpLength);
				this.Height += complementOneSide * 2;
				this.Data = tempData;
				ConstructLabel();
			}
		}


		/// <summary>
		/// split the label into two parts, 1 dot = 8 bits
		/// label partation executed after each print 
		/// 
		/// 定长标签切割位完成打印后调用
		/// </summary>
		/// <param name="physicalMargin"></param>
		/// <param name="generateLeftLabel"></param>
		/// <param name="skipConstructLabel"></param>
		/// <returns></returns>

		internal SingleLabel[] SplitTwoLabels(int physicalMargin, bool generateLeftLabel = true, bool skipConstructLabel = false)
		{
			// Returns the first physicalMargin rows and the remaining rows as two new labels;
			// Width 384, Height 100 and margin 10 give 480 and 4320 bytes. An entry stays null
			// when its byte count is zero, or for the first when generateLeftLabel is false.
			SingleLabel[] divideLabel = new SingleLabel[2];
			int leftOff = (this.Width / 8) * physicalMargin;
			int rightOff = (this.Width / 8) * (this.Height - physicalMargin);
			if (generateLeftLabel && leftOff > 0)
			{
				byte[] temp = new byte[leftOff];
				Array.Copy(this.Data, temp, leftOff);
				divideLabel[0] = new SingleLabel(this.Xoffset, this.Yoffset, this.Width, physicalMargin, temp, skipConstructLabel);
			}
			if (rightOff > 0)
			{
				byte[] temp = new byte[rightOff];
				Array.Copy(this.Data, leftOff, temp, 0, rightOff);
				divideLabel[1] = new SingleLabel(this.Xoffset, this.Yoffset, this.Width, this.Height - physicalMargin, temp, skipConstructLabel);
			}
			return divideLabel;
		}
	}
}
