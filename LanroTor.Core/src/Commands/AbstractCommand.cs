using System;
using System.Text;
using System.Threading.Tasks;
using LanroTor.Core.Printers;
using LanroTor.Core.Printers.Responses;

namespace LanroTor.Core.Commands
{
    /// <summary>
    /// Base for everything written to a printer. Data holds the exact bytes sent, and Name is only
    /// used in logs.
    /// </summary>
    public abstract class AbstractCommand
    {
        /// <summary>
        /// Name of the command used for logs
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// Data of the command to be sent
        /// </summary>
        public byte[] Data { get; set; }
        /// <summary>
        /// Label Type Used When the msg was sent
        /// </summary>
        public MaterialTypeEnum LabelTypeUsed { get; private set; }

        public AbstractCommand()
        {
        }
        public AbstractCommand(string name, byte[] data)
        {
            Name = name;
            Data = data;
            // A new command starts with LabelTypeUsed set to Invalid. Only SetLabelTypeUsed
            // changes it afterwards.
            LabelTypeUsed = MaterialTypeEnum.Invalid;
        }
        /// <summary>
        /// Represent data as wirtten in printer
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Data must be set first, because Encoding.GetString throws on a null array.
            return Encoding.ASCII.GetString(Data);
        }

        public virtual async Task<LanroTorResponse> ExecuteAsync(LanrotorAbstractConnectionModule lanrotorAbstractConnectionModule)
        {
            return await lanrotorAbstractConnectionModule.SendCommandAsync(this);
        }


        /// <summary>
        /// Returns the same instance so the call can be chained right after construction.
        /// </summary>
        public AbstractCommand SetLabelTypeUsed(MaterialTypeEnum materialTypeEnum)
        {
            this.LabelTypeUsed = materialTypeEnum;
            return this;
        }
    }
}
