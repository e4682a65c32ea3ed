/*
 * A GeneralCommand subtype whose type marks an XT sent for manual cutting.
 */
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands
{
    public class ManualXTCommand: GeneralCommand
    {
        public ManualXTCommand(string name) : base(name) { }
    }
}
