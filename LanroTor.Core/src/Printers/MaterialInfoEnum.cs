/*
 * Names material settings; PICommandBuilder takes one of these values as its first argument.
 */
namespace LanroTor.Core.Printers
{
    public enum MaterialInfoEnum
    {
        DIECUT_START_POS_ADDR,

        HPT_STARTPOS,

        DIECUT_LABEL_CUTPOS_ADDR,
    }
}
