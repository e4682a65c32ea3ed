using LanroTor.Core.Utils;

namespace LanroTor.Core.Commands.Compress
{
}
