/*
 * Carries the PD command's test pattern code, two ASCII digits chosen by PDCommandBuilder, used as
 * the parameter value.
 */
using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands.ParameterData
{
    public class PDParameterData : AbstractParameterData
    {
        public byte[] TestCode { get; set; }

        public PDParameterData(byte[] testCode)
        {
            TestCode = testCode;
            Name = "PD";
            Value = TestCode;
        }
    }
}
